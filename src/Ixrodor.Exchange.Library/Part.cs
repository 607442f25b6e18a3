/*
 * Wraps a stored PartData record as an editable model. It adds material, transform, geometry
 * points and free-form custom options. Factory methods and Fetch produce instances, and
 * MapFromEntity fills one from a record, loading the linked Material and CustomObject by id.
 * MapToEntity writes everything back, assigning an id if the part has none. Material-related
 * properties read MaterialInfo first and fall back to the linked Material, but always write to
 * MaterialInfo. PartCollection loads many parts through a repository query.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data;
using Ixrodor.Exchange.Data.Entities;
using Ixrodor.Exchange.Library.Base;
using Itask = System.Threading.Tasks.Task;
using LiteDB;
using Newtonsoft.Json;
using Point = Ixrodor.Exchange.Core.ValueSet3<double>;

namespace Ixrodor.Exchange.Library
{
    public partial class Part : DbEntityModel<Part, PartData>
    {
        #region Constructors

        public Part() : base()
        {

        }

        protected Part(PartData entity) : base(entity)
        {
        }

        protected Part(Part other) : base(other)
        {
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Runs base initialization first. It then creates empty CustomOptions and Points with
        /// events suppressed, so a fresh part starts without change notifications.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            using (SuppressEvents())
            {
                CustomOptions = new PartCustomOptions();
                Points = new Dictionary<float, Point>();
            }
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Gives each new part a fresh ObjectId at creation rather than waiting for MapToEntity to
        /// assign one.
        /// </summary>
        public static Part CreatePart(PartGroups partGroup, Material material = null)
        {
            return new Part
            {
                Id = ObjectId.NewObjectId(),
                PartGroup = partGroup,
                Material = material
            };
        }

        public static Part CreateHorizontalPart(HorizontalTypes horizontalType, Material material = null)
        {
            Part model = new Part
            {
                Id = ObjectId.NewObjectId(),
                PartGroup = PartGroups.Horizontal,
                Material = material
            };
            // Uses the explicit nameof key because the call is made from outside
            // PartCustomOptions, where the caller's member name would not match the option key. It
            // relies on CustomOptions already existing after construction.
            model.CustomOptions.SetCustomPropertyValue<object>(horizontalType, nameof(PartCustomOptions.HorizontalType));

            return model;
        }

        public static Part CreateBuildingPart(CustomObjectTypes customObjectType, Material material = null)
        {
            return new Part
            {
                Id = ObjectId.NewObjectId(),
                PartGroup = PartGroups.Building,
                Material = material,
                CustomObjectType = customObjectType,
            };
        }

        /// <summary>
        /// Returns null for a null record, so Fetch yields null when no record matches.
        /// </summary>
        public static Part CreateFrom(PartData entity)
        {
            return entity != null ? new Part(entity) : null;
        }

        public static Part CreateFrom(Part other)
        {
            return other != null ? new Part(other) : null;
        }

        #endregion

        #region DB-access methods

        public static Part Fetch(Expression<Func<PartData, bool>> criteria)
        {
            return CreateFrom(FetchEntity(criteria));
        }

        /// <summary>
        /// Delegates to the criteria overload, so a missing id gives null rather than an exception.
        /// </summary>
        public static Part Fetch(ObjectId id)
        {
            return Fetch(x => x.id == id);
        }

        #endregion

        #region Child Properties

        public Material Material
        {
            get => GetValue<Material>();
            // The callback keeps MaterialId in step with the assigned object, clearing it when the
            // material is set to null.
            set => SetChildValue(value, () => MaterialId = value?.Id);
        }

        public CustomObject CustomObject
        {
            get => GetValue<CustomObject>();
            set => SetChildValue(value, () => CustomObjectId = value?.Id);
        }

        #endregion

        #region Data Properties

        public ObjectId ParentPartId { get; set; }
        public ObjectId MaterialId { get; set; }
        public ObjectId CustomObjectId { get; set; }

        public PartGroups? PartGroup
        {
            get => GetValue<PartGroups?>();
            set => SetValue(value);
        }

        public bool? Active
        {
            get => GetValue<bool?>();
            set => SetValue(value);
        }

        public string GroupTag
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string WorkPhase
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string LayerName
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public Transform Transform
        {
            get => GetValue<Transform>();
            set => SetChildValue(value);
        }

        public Dictionary<float, Point> Points
        {
            get => GetValue<Dictionary<float, Point>>();
            set => SetValue(value);
        }

        public PartCustomOptions CustomOptions
        {
            get => GetValue<PartCustomOptions>();
            set => SetChildValue(value);
        }

        public MaterialInfo MaterialInfo
        {
            get => GetValue<MaterialInfo>();
            set => SetChildValue(value);
        }

        #endregion

        #region Member Properties

        /// <summary>
        /// Getting this from the material info will always return the material info value, regardless whether it matches the extension's value
        /// </summary>
        public SystemTypes? SystemType
        {
            // Because the getter falls back to Material, setting this to null in MaterialInfo
            // makes the part show the material's value again rather than no value.
            get => MaterialInfo?.SystemType ?? Material?.SystemType;
            set => GetMaterialInfo().SystemType = value;
        }

        public string Manufacturer
        {

            get => MaterialInfo?.Manufacturer ?? Material?.Manufacturer;
            set => GetMaterialInfo().Manufacturer = value;
        }

        public string PartNumber
        {
            get =>  MaterialInfo?.PartNumber ?? Material?.PartNumber;
            set => GetMaterialInfo().PartNumber = value;
        }

        public string Description
        {
            get => MaterialInfo?.Description ?? Material?.Description;
            set => GetMaterialInfo().Description = value;
        }

        public Color? Color
        {
            get => MaterialInfo?.Color ?? Material?.Color;
            set => GetMaterialInfo().Color = value;
        }

        public MaterialGroup? MaterialGroup
        {
            get => MaterialInfo?.MaterialGroup ?? Material?.MaterialGroup;
            set => GetMaterialInfo().MaterialGroup = value;
        }

        public double? Weight
        {
            get => MaterialInfo?.Weight ?? Material?.Weight;
            set => GetMaterialInfo().Weight = value;
        }

        public double? Density
        {
            get => MaterialInfo?.Density ?? Material?.Density;
            set => GetMaterialInfo().Density = value;
        }

        public virtual Point? StartPoint
        {
            // Transform.Position wins over point key 0. The setter below writes both so the two
            // stay consistent.
            get => Transform?.Position ?? GetPointAt(0);
            set
            {
                GetTransform().Position = value;
                SetPointAt(0, value);
            }
        }

        public virtual Point? EndPoint
        {
            // When key 1 is absent, the part is treated as a single point, so the end equals the
            // start.
            get => GetPointAt(1) ?? StartPoint;
            set => SetPointAt(1, value);
        }

        public virtual Point? TopEndPoint
        {
            get => GetPointAt(2);
            set => SetPointAt(2, value);
        }

        public virtual Point? TopStartPoint
        {
            get => GetPointAt(3);
            set => SetPointAt(3, value);
        }

        public Point? Rotation
        {
            get => Transform?.Rotation;
            set => GetTransform().Rotation = value;
        }

        public Point? Scale
        {
            get => Transform?.Scale;
            set => GetTransform().Scale = value;
        }

        public Color CustomColor // This exists exclusively for relaying color to Neutral Exchange - DB value inserted into MaterialInfo
        {
            // Falls back to ColorHelper for the Material's group, using Other when there is no
            // material and passing Silver as the default.
            get => Color ?? ColorHelper.GetMaterialColor(Material?.MaterialGroup ?? Ixrodor.Exchange.Core.MaterialGroup.Other, System.Drawing.Color.Silver);
            // An empty color clears the stored value, so the getter falls back to the
            // material-based color.
            set => Color = value.IsEmpty ? null : (Color?)value;
        }

        public CustomObjectTypes? CustomObjectType
        {
            get => CustomOptions.CustomObjectType;
            set => CustomOptions.CustomObjectType = value;
        }

        public string DisplayText => $"{PartGroup} | {Material?.DisplayText}";

        public string Display_CustomOptions
        {
            get
            {
                // Renders options as "Key=Value" pairs joined by ", ", for example "Spacing=2,
                // Quantity=4".
                if (CustomOptions.Items.IsNullOrEmpty())
                    return string.Empty;

                return string.Join(", ", CustomOptions.Items.Select(x => $"{x.Key}={x.Value}"));
            }
        }

        #endregion

        #region Entity Mapping

        /// <summary>
        /// Copies scalar fields, rebuilds child objects from their records, and replaces all custom
        /// options. It then issues one fetch each for the linked Material and CustomObject when
        /// their ids are set. The base mapping runs last.
        /// </summary>
        public override void MapFromEntity(PartData entity)
        {
            Id = entity.id;
            ParentId = entity.parentId;
            MaterialId = entity.materialId;
            CustomObjectId = entity.customObjectId;
            PartGroup = entity.partGroup;
            Active = entity.active;
            GroupTag = entity.groupTag;
            LayerName = entity.layerName;
            WorkPhase = entity.workPhase;
            Transform = Transform.CreateFrom(entity.transform);
            MaterialInfo = MaterialInfo.CreateFrom(entity.materialInfo);

            // Clears first so options from an earlier mapping do not survive when the record has
            // none.
            CustomOptions.Items.Clear();
            if (!entity.customOptions.IsNullOrEmpty())
            {
                foreach (CustomPropertyData customPropertyData in entity.customOptions)
                    CustomOptions.AddItem(CustomProperty.CreateFrom(customPropertyData));
            }

            if (entity.materialId != null)
                Material = Material.Fetch(entity.materialId);

            if (entity.customObjectId != null)
                CustomObject = CustomObject.Fetch(entity.customObjectId);

            Points = entity.points;

            base.MapFromEntity(entity);
        }

        /// <summary>
        /// Ensures an Entity exists, then runs base mapping and CustomOptions.MapToChildEntities
        /// before copying fields, so option records are current when gathered below.
        /// </summary>
        public override void MapToEntity()
        {
            if (Entity == null)
                Entity = new PartData();

            base.MapToEntity();
            CustomOptions.MapToChildEntities();

            Entity.active = (bool?)Active;
            // A part without an id gets a new one here, and it is stored on the model too, so
            // repeated calls keep the same id.
            Entity.id = Id ?? (Id = ObjectId.NewObjectId());
            Entity.parentId = ParentId;
            Entity.materialId = MaterialId;
            Entity.customObjectId = CustomObjectId;
            Entity.partGroup = PartGroup;
            Entity.active = Active;
            Entity.groupTag = GroupTag;
            Entity.layerName = LayerName;
            Entity.workPhase = WorkPhase;

            // When Transform or MaterialInfo is unset, the entity's existing value is left
            // untouched rather than cleared.
            if (GetProperty(() => Transform) != null)
                Entity.transform = Transform.MapAndGetEntity();

            if (GetProperty(() => MaterialInfo) != null)
                Entity.materialInfo = MaterialInfo.MapAndGetEntity();

            // Empty collections are stored as null instead of empty containers.
            Entity.points = Points.IsNullOrEmpty() ? null : Points;

            Entity.customOptions = CustomOptions.IsNullOrEmpty() ? null : new List<CustomPropertyData>(CustomOptions.GetEntityModels(true));
        }

        #endregion

        #region Member Methods

        public Transform GetTransform()
        {
            return Transform ?? (Transform = new Transform());
        }

        public MaterialInfo GetMaterialInfo()
        {
            return MaterialInfo ?? (MaterialInfo = new MaterialInfo());
        }

        /// <summary>
        /// Maps a group to its tens group when that group exists. For example, 23 gives floor(23 /
        /// 10) = 2 and modulo = 20, so the result is 20 if 20 is a defined PartGroups value and 23
        /// otherwise. Values below 10 give modulo 0 and are returned unchanged. A null group
        /// returns 0.
        /// </summary>
        public PartGroups GetPartGroupBase()
        {
            if (!PartGroup.HasValue)
                return 0;

            int divisor = (int)Math.Floor((int)PartGroup.Value / 10d);
            int modulo = divisor * 10;

            return (modulo == 0 || !Enum.IsDefined(typeof(PartGroups), modulo)) ? PartGroup.Value : (PartGroups)modulo;
        }

        public Point? GetPointAt(float key)
        {
            // Returns null when Points is null.
            return Points?.GetValueOrNull(key);
        }

        /// <summary>
        /// Creates the dictionary if needed and edits it in place, which bypasses the Points
        /// setter. That is why it raises change events itself for the calling property, named
        /// through CallerMemberName, and for Points.
        /// </summary>
        private void SetPointAt(float key, Point? point, [CallerMemberName]string propertyName = null)
        {
            if (Points == null)
                Points = new Dictionary<float, Point>();
            Points?.SetValue(key, point);

            if (!string.IsNullOrEmpty(propertyName))
                RaisePropertiesChanged(propertyName);
            RaisePropertiesChanged(nameof(Points));
        }

        #endregion
    }

    public class PartCollection : DbEntityModelCollection<Part, PartData>
    {
        public static PartCollection CreateFrom(IEnumerable<PartData> entities)
        {
            PartCollection collection = new PartCollection();
            collection.AddItems(entities.Select(x => Part.CreateFrom(x)));
            return collection;
        }

        /// <summary>
        /// Replaces all items. A null Criteria becomes match-all.
        /// </summary>
        public override void Load()
        {
            Items.Clear();
            if (Criteria == null)
                Criteria = x => true;

            using (var repo = DbContextManager.Default.GetRepository())
            {
                // ToList runs the query while the repository is still open, before it is disposed.
                AddItems(repo.Parts.Where(Criteria).ToList().Select(x => Part.CreateFrom(x)));
            }
            // Marks the freshly loaded items as unchanged, so loading itself does not count as an
            // edit.
            MarkClean(true);
        }

        /// <summary>
        /// Loads a throwaway collection through the filtered Load overload and returns only its
        /// items.
        /// </summary>
        public static IEnumerable<Part> FetchAll(Expression<Func<PartData, bool>> filter =null)
        {
            PartCollection coll= new PartCollection();
            coll.Load(filter);
            return coll.Items;
        }
    }
}
