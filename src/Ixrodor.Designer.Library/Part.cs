/*
 * Part is a persisted design part that converts to and from its PartData record and derives
 * geometry, sizes, colours and settings from its own values, its material and related items. Most
 * values are held in the base model's property store through GetValue and SetValue. Geometry is
 * kept twice: the transform position and a Points dictionary keyed 0 to 3 that the point accessors
 * read and write. Relations are RelatedItem records holding ids, which the GetRelated methods
 * resolve through the active model. Bay-dependent settings fall back from the part to its first
 * related bay, then the active model, then SettingsManager.
 */
using Ixrodor.Designer.Core;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Collections;

using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using LiteDB;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// The generic arguments tie this model to its PartData record, which MapFromEntity reads and
    /// MapToEntity writes back through Entity.
    /// </summary>
    public class Part : DbEntityModel<Part, PartData>
    {
        public Part()
        { }

        protected Part(PartData entity) : base(entity)
        { }

        protected Part(Part other) : base(other)
        { }

        /// <summary>
        /// The collections are created inside the SuppressEvents scope, so the scope ends after all
        /// three are assigned; the factory methods below write into CustomOptions and rely on it
        /// being non-null here.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            using (this.SuppressEvents())
            {
                CustomOptions = new PartCustomOptions();
                PartMods = new PartModList();
                RelatedItems = new ObservableCollection<RelatedItem>();
                // The handler is attached only to the collection created here; adding or removing
                // an item raises a change for RelatedItems, including each item MapFromEntity
                // adds.
                RelatedItems.CollectionChanged += (s, e) => RaisePropertiesChanged("RelatedItems");
            }
        }

        /// <summary>
        /// Each call gets a new ObjectId, so two parts built from the same arguments never share an
        /// id.
        /// </summary>
        public static Part CreatePart(PartGroups partGroup, Material material = null)
        {
            return new Part
            {
                Id = ObjectId.NewObjectId(),
                PartClass = partGroup,
                Material = material
            };
        }

        /// <summary>
        /// The nested initializer for CustomOptions sets HorizontalType on the instance that
        /// already exists rather than assigning a new one, so it depends on CustomOptions being
        /// non-null at that point.
        /// </summary>
        public static Part CreateHorizontalPart(HorizontalTypes horizontalType, Material material = null)
        {
            return new Part
            {
                Id = ObjectId.NewObjectId(),
                PartClass = PartGroups.Horizontal,
                Material = material,
                CustomOptions =
                {
                    HorizontalType = horizontalType
                }
            };
        }

        /// <summary>
        /// CustomObjectType is a pass-through to CustomOptions, so this also writes into the
        /// existing options object.
        /// </summary>
        public static Part CreateBuildingPart(CustomObjectTypes customObjectType, Material material = null)
        {
            return new Part
            {
                Id = ObjectId.NewObjectId(),
                PartClass = PartGroups.CustomObjects,
                Material = material,
                CustomObjectType = customObjectType
            };
        }

        /// <summary>
        /// A plain property that nothing in this class assigns; SetParentPart records the link
        /// through ParentId and ChildParts instead.
        /// </summary>
        public Part ParentPart { get; set; }

        public Material Material
        {
            get => GetValue<Material>();
            // The callback keeps MaterialId in step with the object, and assigning null also sets
            // MaterialId to null.
            set => SetChildValue(value, () => MaterialId = value?.Id);
        }

        public CustomObject CustomObject
        {
            get => GetValue<CustomObject>();
            set => SetChildValue(value, () => CustomObjectId = value?.Id);
        }

        public ObjectId AssemblyId { get; set; }

        public ObjectId MaterialId { get; set; }

        public ObjectId CustomObjectId { get; set; }

        public ObservableCollection<RelatedItem> RelatedItems
        {
            get => GetValue<ObservableCollection<RelatedItem>>();
            set => SetValue(value);
        }

        /// <summary>
        /// Filled by SetParentPart and not written by MapToEntity, so child links exist only in
        /// memory.
        /// </summary>
        public List<Part> ChildParts { get; set; } = new List<Part>();

        public PartGroups? PartClass
        {
            get => GetValue<PartGroups?>();
            set => SetValue(value);
        }

        public SystemTypes? SystemType
        {
            get => GetValue<SystemTypes?>();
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

        public HideFlags? Visibility
        {
            get => GetValue<HideFlags?>();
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

        public string PlanShapeId
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string View3dEntityId
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public Color? Color3d
        {
            get => GetValue<Color?>();
            set => SetValue(value);
        }

        public Transform Transform
        {
            get => GetValue<Transform>();
            set => SetChildValue(value);
        }

        /// <summary>
        /// Keys used by the point accessors: 0 start, 1 end, 2 top end, 3 top start.
        /// </summary>
        public Dictionary<float, Vector3> Points
        {
            get => GetValue<Dictionary<float, Vector3>>();
            set => SetValue(value);
        }

        public PartCustomOptions CustomOptions
        {
            get => GetValue<PartCustomOptions>();
            set => SetChildValue(value);
        }

        public PartModList PartMods
        {
            get => GetValue<PartModList>();
            set => SetChildValue(value);
        }

        public LoadOptions LoadOptions
        {
            get => GetValue<LoadOptions>();
            set => SetChildValue(value);
        }

        public MaterialInfo MaterialInfo
        {
            get => GetValue<MaterialInfo>();
            set => SetValue(value);
        }

        #region Part Properties

        public virtual Vector3 StartPoint
        {
            // The transform position wins over point 0; a part with neither reads as the origin.
            get => Transform?.Position ?? GetPointAt(0) ?? Vector3.Zero;
            set
            {
                // Both stores are written so the getter returns the same value whichever one it
                // reads; GetTransform creates a missing transform first.
                GetTransform().Position = value;
                SetPointAt(0, value);
            }
        }

        public virtual Vector3 EndPoint
        {
            // With no point 1 the end equals the start, so the segment has zero length.
            get => GetPointAt(1) ?? this.StartPoint;
            set => SetPointAt(1, value);
        }

        public virtual Vector3? TopEndPoint
        {
            get => GetPointAt(2);
            set => SetPointAt(2, value);
        }

        public virtual Vector3? TopStartPoint
        {
            get => GetPointAt(3);
            set => SetPointAt(3, value);
        }

        public double RotationZ
        {
            // Reads 0 when there is no transform or no rotation; the setter creates a missing
            // transform and stores a rotation rebuilt with SetZ.
            get => Transform?.Rotation?.Z ?? 0;
            set => GetTransform().Rotation = Transform.GetRotation().SetZ(value);
        }

        public double RotationY
        {
            get => Transform?.Rotation?.Y ?? 0;
            set => GetTransform().Rotation = Transform.GetRotation().SetY(value);
        }

        public TransformLayout? ParentLayout
        {
            get => Transform?.Layout;
            set => GetTransform().Layout = value;
        }

        /// <summary>
        /// Reads go through the Layout value, but writes go to the separate LayoutCorner and
        /// LayoutSide members of the transform; ParentSide below works the same way.
        /// </summary>
        public LayoutCorners? ParentCorner
        {
            get => ParentLayout?.Corners;
            set => GetTransform().LayoutCorner = value;
        }

        public LayoutSides? ParentSide
        {
            get => ParentLayout?.Sides;
            set => GetTransform().LayoutSide = value;
        }

        public Color CustomColor
        {
            // Order of preference: explicit Color3d, then the material's colour, then a colour
            // chosen from the material group, using group Other when there is no material and
            // Silver as the default.
            get => this.Color3d ?? this.Material?.Color ?? ColorHelper.GetMaterialColor(this.Material?.MaterialGroup ?? MaterialGroup.Other, Color.Silver);
            // Assigning Color.Empty clears the override, so the getter falls back to the material
            // colours.
            set => Color3d = !value.IsEmpty ? value : (Color?)null;
        }

        /// <summary>
        /// Returns 0 when there is no material or the material has no weight.
        /// </summary>
        public double GetWeight() => Material?.Weight?.Result() ?? 0;

        public CustomObjectTypes? CustomObjectType
        {
            get => CustomOptions.CustomObjectType;
            set => CustomOptions.CustomObjectType = value;
        }

        public string DisplayText
        {
            // A null PartClass or material prints as empty text, for example "Horizontal | " for a
            // part without material.
            get { return $"{PartClass} | {Material?.DisplayText}"; }
        }

        public string Display_CustomOptions
        {
            get
            {
                if (CustomOptions.Items.IsNullOrEmpty())
                    return string.Empty;
                // Pairs are joined as key=value, for example two items A:1 and B:2 give "A=1,
                // B=2".
                return string.Join(", ", CustomOptions.Items.Select(x => $"{x.Key}={x.Value}"));
            }
        }

        /// <summary>
        /// HasValue is checked first, so a null Visibility means the part is shown.
        /// </summary>
        public bool HideInAssemblyView => Visibility.HasValue && Visibility.HasFlag(HideFlags.HideInAssemblyView);

        #endregion

        #region Mapping

        /// <summary>
        /// Plain fields and ids are copied first, then the material and custom object are loaded by
        /// id, then the child lists; base.MapFromEntity runs last.
        /// </summary>
        public override void MapFromEntity(PartData entity)
        {
            AssemblyId = entity.assemblyId;
            MaterialId = entity.materialId;
            CustomObjectId = entity.customObjectId;

            // Items are appended to whatever RelatedItems already holds, and each Add raises the
            // RelatedItems change.
            foreach (var item in (entity.relatedItems ?? Enumerable.Empty<RelatedItem>()))
                RelatedItems.Add(item);

            PartClass = entity.partClass;
            SystemType = entity.systemType;
            // A record without an active value maps to true.
            Active = entity.active ?? true;
            Visibility = entity.visibility;
            GroupTag = entity.groupTag;
            PlanShapeId = entity.planShapeId;
            View3dEntityId = entity.view3dEntityId;
            LayerName = entity.layerName;
            Transform = Transform.CreateFrom(entity.transform);
            LoadOptions = LoadOptions.CreateFrom(entity.loadOptions);
            // The colour is stored as an ARGB integer; null keeps the part on its fallback
            // colours.
            Color3d = entity.color == null ? (Color?)null : Color.FromArgb(entity.color.Value);

            // Cleared before filling so the options reflect only the record's entries.
            CustomOptions.Items.Clear();
            if (!entity.customOptions.IsNullOrEmpty())
            {
                foreach (var prop in entity.customOptions)
                {
                    CustomOptions.AddItem(CustomProperty.CreateFrom(prop));
                }
            }

            MaterialInfo = entity.materialInfo;

            if (this.MaterialId != null)
                SetProperty(() => Material, Material.Fetch(this.MaterialId));

            if (entity.customObjectId != null)
                CustomObject = CustomObject.Fetch(entity.customObjectId);

            // Cleared for the same reason as CustomOptions, then rebuilt one PartMod per stored
            // entry.
            PartMods.Items.Clear();
            if (!entity.partMods.IsNullOrEmpty())
            {
                foreach (var mod in entity.partMods)
                {
                    PartMods.AddItem(PartMod.CreateFrom(mod));
                }
            }

            // Points are replaced only when the record has some; otherwise the current dictionary
            // stays as it is.
            if (!entity.points.IsNullOrEmpty())
                Points = entity.points.ToDictionary(x => x.Key, y => y.Value.AsVector3());

            base.MapFromEntity(entity);
        }

        /// <summary>
        /// base.MapToEntity runs first; CustomOptions must map its child entities before
        /// GetEntityModels reads them further down.
        /// </summary>
        public override void MapToEntity()
        {
            base.MapToEntity();

            CustomOptions.MapToChildEntities();

            Entity.active = Active;
            Entity.color = Color3d?.ToArgb();
            Entity.assemblyId = AssemblyId;
            Entity.materialId = MaterialId;
            Entity.customObjectId = CustomObjectId;
            Entity.materialInfo = MaterialInfo;
            Entity.relatedItems = RelatedItems?.ToList();
            Entity.partClass = PartClass;
            Entity.systemType = SystemType;
            Entity.active = Active;
            Entity.visibility = Visibility;
            Entity.groupTag = GroupTag;
            Entity.planShapeId = PlanShapeId;
            Entity.view3dEntityId = View3dEntityId;
            Entity.layerName = LayerName;

            // When Transform is null the entity's transform is left as it was; LoadOptions below
            // follows the same rule.
            if (GetProperty(() => Transform) != null)
                Entity.transform = Transform.MapAndGetEntity();

            // An empty dictionary is stored as null, the same way empty options and mods are.
            if (!Points.IsNullOrEmpty())
                Entity.points = Points.ToDictionary(x => x.Key, y => y.Value.AsValueSet3D());
            else
                Entity.points = null;

            if (CustomOptions.Items.IsNullOrEmpty())
            {
                Entity.customOptions = null;
            }
            else
            {
                // A new list is built on each save, so entries removed from CustomOptions do not
                // survive in the record.
                Entity.customOptions = new CustomPropertyDataList();
                foreach (var item in CustomOptions.GetEntityModels(true))
                    Entity.customOptions.Add(item);
            }

            if (this.PartMods.Items.IsNullOrEmpty())
            {
                Entity.partMods = null;
            }
            else
            {
                Entity.partMods = this.PartMods.GetEntityModels(true)?.ToList();
            }

            if (GetProperty(() => LoadOptions) != null)
                Entity.loadOptions = LoadOptions.MapAndGetEntity();
        }
        #endregion

        /// <summary>
        /// Uses DisplayText, so a part prints as its class and material text.
        /// </summary>
        public override string ToString()
        {
            return DisplayText;
        }

        /// <summary>
        /// Creates and stores an empty Transform on first use, so callers can always write into the
        /// result.
        /// </summary>
        public Transform GetTransform() => Transform ?? (Transform = new Transform());

        /// <summary>
        /// Both lookups delegate to CustomOptions; exactMatch is passed through unchanged.
        /// </summary>
        public bool HasCustomOptionValue(string value, bool exactMatch = false)
        {
            return CustomOptions.HasCustomPropertyValue(value, exactMatch);
        }

        public bool HasCustomOptionKey(string key)
        {
            return CustomOptions.HasCustomPropertyKey(key);
        }

        /// <summary>
        /// A parent with no GroupTag is given its id as the tag, and the child copies that tag, so
        /// a parent and all its children share one group tag.
        /// </summary>
        public void SetParentPart(Part parent)
        {
            if (parent != null)
            {
                if (parent.GroupTag.IsNullOrEmpty())
                    parent.GroupTag = parent.Id.ToString();

                this.ParentId = parent.Id;
                this.GroupTag = parent.GroupTag;

                // Duplicates are not checked, so calling this twice with the same parent adds the
                // child twice.
                parent.ChildParts.Add(this);
            }
            else
            {
                // A null parent only clears ParentId; the GroupTag and any earlier parent's
                // ChildParts entry stay unchanged.
                this.ParentId = null;
            }
        }

        public SystemTypes GetSystemType()
        {
            // Order of preference: the part's own value, the first related bay, the active model,
            // then the SettingsManager setting.
            return SystemType ?? GetRelatedBays().FirstOrDefault()?.SystemType ?? DbContextManager.Default.ActiveModel?.SystemType ?? SettingsManager.SystemType;
        }

        public VerticalNodeTypes GetNodeType()
        {
            // A related bay vertical decides the node type before any bay or model settings are
            // consulted.
            var bayVert = GetRelatedBayVerticals().FirstOrDefault();

            if (bayVert != null)
                return bayVert.NodeType;

            return GetRelatedBays().FirstOrDefault()?.VerticalOptions?.NodeType
                ?? DbContextManager.Default.ActiveModel?.VerticalOptions?.NodeType
                ?? SettingsManager.GetNodeType(GetSystemType());
        }

        public SystemOptions GetSystemOptions()
        {
            return GetRelatedBays().FirstOrDefault()?.SystemOptions
                ?? DbContextManager.Default.ActiveModel?.SystemOptions
                ?? SettingsManager.SystemOptions;
        }

        public string GetManufacturer()
        {
            // An empty manufacturer on the material counts as missing, and the result is never
            // null.
            string ret = this.Material?.Manufacturer;
            if (!ret.IsNullOrEmpty())
                return ret;
            return GetSystemOptions().Manufacturer ?? string.Empty;
        }

        /// <summary>
        /// Uses the material length when there is one, otherwise the start-to-end distance, and
        /// never goes below 1cm; coincident points with no material give 1cm.
        /// </summary>
        public FxValue Length => FxValueExtensions.Max(Material?.Length ?? EndPoint.DistanceTo(StartPoint).ToFxDistance(), "1cm");

        /// <summary>
        /// The lower bound is FxValue.CreateDistance(1) rather than the 1cm string used by Length.
        /// </summary>
        public FxValue RealLength => FxValueExtensions.Max(Material?.ActualLength ?? Length, FxValue.CreateDistance(1));

        public virtual FxValue Width => FxValueExtensions.Max(Material?.Width ?? CustomOptions.Width ?? "1cm", "1cm");

        /// <summary>
        /// Without a material the height is the distance from StartPoint to TopStartPoint (point
        /// 3), with 1cm when that point is missing.
        /// </summary>
        public FxValue Height => FxValueExtensions.Max(Material?.Height ?? TopStartPoint?.DistanceTo(StartPoint).ToFxDistance() ?? "1cm", "1cm");

        public bool IsHorizontal()
        {
            // Any one of the three tests is enough: the part class, a HorizontalUse option, or a
            // horizontal type found from the material.
            return PartClass == PartGroups.Horizontal
                || CustomOptions.HorizontalUse != null
                || MaterialHelper.GetHorizontalType(this.Material) != HorizontalTypes.None;
        }

        public bool IsHorizontalTube()
        {
            // Both tube tests require PartClass Horizontal_Tube; this one also needs the two ends
            // at the same Z within 1.
            return PartClass == PartGroups.Horizontal_Tube
                && MathLib.Eq(StartPoint.Z, EndPoint.Z, 1);
        }

        public bool IsVerticalTube()
        {
            // The ends must coincide in X and Y within 1, meaning the tube runs along Z.
            return PartClass == PartGroups.Horizontal_Tube
                && StartPoint.To2D().IsEqual(EndPoint.To2D(), 1);
        }

        public bool IsBuildingObject()
        {
            // && binds tighter than ||, so a CustomObjects class is enough on its own, while the
            // other case needs both a custom object and the Structure flag.
            return PartClass == PartGroups.CustomObjects
                || CustomObject != null && CustomOptions.CustomObjectType.HasFlag(CustomObjectTypes.Structure);
        }

        public PartGroups GetPartClassBase()
        {
            if (this.PartClass == null)
                return PartGroups.Unknown;

            // Rounds the enum value to the nearest multiple of ten, for example 23 gives 2.3, then
            // 2, then 20, and 27 gives 30.
            var ret = ((int)this.PartClass / 10.0).Round().ToInt() * 10;

            // The rounded value is used only when it is non-zero and defined in PartGroups;
            // otherwise the part's own class is returned.
            if (ret != 0 && Enum.IsDefined(typeof(PartGroups), ret))
                return (PartGroups)ret;

            return this.PartClass.Value;
        }

        public HorizontalTypes GetHorizontalType()
        {
            // Options set on the part override the type found from the material; None is returned
            // when neither gives one.
            return CustomOptions.HorizontalType ?? MaterialHelper.GetHorizontalType(this.Material) ?? HorizontalTypes.None;
        }

        public PlankType GetPlankType() => CustomOptions.PlankType ?? MaterialHelper.GetPlankType(this.Material);

        public Vector3? GetPointAt(float key)
        {
            // Returns null when Points is null; otherwise the result is whatever GetValueOrNull
            // returns for the key.
            return this.Points?.GetValueOrNull(key);
        }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling accessor, for example EndPoint, so
        /// that property and Points are both announced as changed.
        /// </summary>
        private void SetPointAt(float key, Vector3? point, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The dictionary is created on first write, so the null-conditional call below always
            // has a target.
            if (Points == null)
                Points = new Dictionary<float, Vector3>();

            Points?.SetValue(key, point);

            if (!propertyName.IsNullOrEmpty())
                RaisePropertiesChanged(propertyName);

            RaisePropertiesChanged(nameof(Points));
        }

        public IEnumerable<Bay> GetRelatedBays()
        {
            if (RelatedItems.IsNullOrEmpty())
                return Enumerable.Empty<Bay>();

            // Only items carrying a bay id take part; duplicate bay ids are passed on as they are.
            var objIds = RelatedItems.Where(x => x.bayId != null).Select(x => x.bayId);
            // Without an active model the result is empty, and so are all the bay-based lookups
            // built on it.
            return DbContextManager.Default.ActiveModel?.GetOrLoadBays(objIds.ToArray()) ?? Enumerable.Empty<Bay>();
        }

        /// <summary>
        /// Levels are matched by element id first, then by stored index; items that resolve to
        /// neither are skipped.
        /// </summary>
        public IEnumerable<BayLevel> GetRelatedBayLevels()
        {
            var ret = new List<BayLevel>();

            var bays = GetRelatedBays();

            if (bays.IsNullOrEmpty())
                return ret;

            foreach (var element in RelatedItems.Where(x => x.bayId != null).Where(x => x.elementType == RelatedItemType.BayLevel))
            {
                BayLevel level = null;
                var refBay = bays.FirstOrDefault(x => x.Id == element.bayId);

                if (element.id != null)
                    level = refBay.Levels.GetFirst(x => x.Id == element.id);

                // The stored index is used directly as a position in the bay's level list.
                if (level == null && element.index != null)
                    level = refBay.Levels[element.index.Value];

                if (level != null)
                    ret.Add(level);
            }

            return ret;
        }

        /// <summary>
        /// Verticals are matched by id first, then by the corner held in the item's layout.
        /// </summary>
        public IEnumerable<BayVertical> GetRelatedBayVerticals()
        {
            var ret = new List<BayVertical>();

            var bays = GetRelatedBays();

            if (bays.IsNullOrEmpty())
                return ret;

            foreach (var element in RelatedItems.Where(x => x.bayId != null).Where(x => x.elementType == RelatedItemType.BayVertical))
            {
                BayVertical vert = null;
                var refBay = bays.FirstOrDefault(x => x.Id == element.bayId);

                if (element.id != null)
                    vert = refBay.Verticals.GetFirst(x => x.Id == element.id);

                if (vert == null && element.layout?.Corners != null)
                    vert = refBay.Verticals[element.layout.Value.Corners.Value];

                if (vert != null)
                    ret.Add(vert);
            }

            return ret;
        }

        /// <summary>
        /// Faces are matched by id, then by the side in the layout, then by comparing the stored
        /// index with each face's Index.
        /// </summary>
        public IEnumerable<BayFace> GetRelatedBayFaces()
        {
            var ret = new List<BayFace>();

            var bays = GetRelatedBays();

            if (bays.IsNullOrEmpty())
                return ret;

            foreach (var element in RelatedItems.Where(x => x.bayId != null).Where(x => x.elementType == RelatedItemType.BaySide))
            {
                BayFace side = null;
                var refBay = bays.FirstOrDefault(x => x.Id == element.bayId);

                if (element.id != null)
                    side = refBay.SideSettings.GetFirst(x => x.Id == element.id);

                if (side == null && element.layout?.Sides != null)
                    side = refBay.SideSettings[element.layout.Value.Sides.Value];

                if (side == null && element.index != null)
                    side = refBay.SideSettings.GetFirst(x => x.Index == element.index);

                if (side != null)
                    ret.Add(side);
            }

            return ret;
        }

        public IEnumerable<LadderRun> GetRelatedLadderRuns()
        {
            var ret = new List<LadderRun>();

            var bays = GetRelatedBays();
            if (bays.IsNullOrEmpty())
                return ret;

            // Only items with both a bay id and an element id are considered, since runs are
            // matched by id alone.
            foreach (var element in RelatedItems.Where(x => x.bayId != null && x.id != null).Where(x => x.elementType == RelatedItemType.LadderRun))
            {
                LadderRun level = null;
                var refBay = bays.FirstOrDefault(x => x.Id == element.bayId);
                level = refBay.LadderRuns.GetFirst(x => x.Id == element.id);
                if (level != null)
                    ret.Add(level);
            }

            return ret;
        }

        public IEnumerable<CustomObject> GetRelatedCustomObjects()
        {
            if (RelatedItems.IsNullOrEmpty())
                return Enumerable.Empty<CustomObject>();

            // objIds is a deferred query, evaluated again for each candidate the predicate tests.
            var objIds = RelatedItems.Where(x => x.elementType == RelatedItemType.CustomObject).Select(x => x.id);
            return CustomObjectCollection.FetchCustomObjects(x => objIds.Contains(x.id));
        }

        /// <summary>
        /// No duplicate check is made, so the same bay can be listed more than once.
        /// </summary>
        public void AddRelatedBay(Bay bay)
        {
            RelatedItems.Add(new RelatedItem
            {
                bayId = bay.Id,
                elementType = RelatedItemType.Bay,
                className = bay.GetType().Name
            });
        }

        public void AddRelatedElement<T>(T element) where T : IBayElementModel
        {
            // Element.Id is read without a null check, so element must be non-null; a missing
            // parent bay leaves bayId null and the item is then skipped by the bay lookups.
            RelatedItems.Add(new RelatedItem
            {
                bayId = element?.ParentBay?.Id,
                id = element.Id,
                layout = element.ParentLayout,
                elementType = element.ElementType,
                className = element.GetType().Name
            });
        }

        /// <summary>
        /// The item has no bay id, so it is found only through GetRelatedCustomObjects.
        /// </summary>
        public void AddRelatedCustomObject(CustomObject customObject)
        {
            RelatedItems.Add(new RelatedItem
            {
                id = customObject.Id,
                elementType = RelatedItemType.CustomObject,
                className = customObject.GetType().Name
            });
        }

        public void AddRelatedStructure(Structure structure, TransformLayout? alignment = default)
        {
            // Skipped when any related item already has this id, whatever its element type.
            if (RelatedItems.Any(x => x.id == structure.Id))
                return;

            RelatedItems.Add(new RelatedItem
            {
                id = structure.Id,
                layout = alignment,
                elementType = RelatedItemType.Structure,
                className = structure.GetType().Name
            });
        }

        public bool ExcludedFromMetric(MetricsQuantityType metric)
        {
            // All over an empty sequence is true, so a part with no related bays counts as
            // excluded from every metric.
            return this.GetRelatedBays().All(x => x.ExcludedFromMetric(metric));
        }

        public Segment3 GetSegment() => new Segment3(StartPoint, EndPoint);

        /// <summary>
        /// The test ignores direction, for example a part running from p2 to p1 matches; a
        /// zero-length part at p1 matches any pair that contains p1.
        /// </summary>
        public bool BasePointsEqual(Vector3 p1, Vector3 p2, double tol = 1)
        {
            return (this.StartPoint.IsEqual(p1, tol) || this.StartPoint.IsEqual(p2, tol))
                && (this.EndPoint.IsEqual(p1, tol) || this.EndPoint.IsEqual(p2, tol));
        }

        /// <summary>
        /// Points are first rounded to the roundBy grid, so ends closer than about one step share a
        /// hash.
        /// </summary>
        public int GetSegmentHash(double roundBy = 50)
        {
            var rnd = new Segment3(this.StartPoint.RoundBy(roundBy), this.EndPoint.RoundBy(roundBy));
            var hash1 = Exchange.Core.HashCode.Combine(rnd.A.GetHashCode(), rnd.B.GetHashCode());
            var hash2 = Exchange.Core.HashCode.Combine(rnd.B.GetHashCode(), rnd.A.GetHashCode());
            // hash1 and hash2 swap when the segment is reversed, and ordering them by min and max
            // makes A to B and B to A hash the same.
            return Exchange.Core.HashCode.Combine(Math.Min(hash1, hash2), Math.Max(hash1, hash2));
        }
        public bool BasePointsEqual(Part other, double tol = 1)
        {
            return BasePointsEqual(other.StartPoint, other.EndPoint, tol);
        }

        /// <summary>
        /// Moves the transform position, when set, and every stored point by the same offset; the
        /// dictionary is rebuilt and reassigned so the Points setter runs.
        /// </summary>
        public void Translate(Vector3 offset)
        {
            if (this.Transform?.Position != null)
            {
                this.Transform.Position = this.Transform.Position.Value.Translate(offset);
            }
            if (!Points.IsNullOrEmpty())
            {
                Points = Points.ToDictionary(x => x.Key, y => y.Value.Translate(offset));
            }
        }

        public void Translate(double dx, double dy, double dz)
        {
            this.Translate(new Vector3(dx, dy, dz));
        }

        /// <summary>
        /// The offset is the new point minus StartPoint, for example start (10,0,0) moved to the
        /// origin gives (-10,0,0).
        /// </summary>
        public void MoveTo(Vector3 newBasePoint)
        {
            this.Translate(newBasePoint - StartPoint);
        }

        public string GetPartLayerName(string defaultLayer = null)
        {
            if (!this.LayerName.IsNullOrEmpty())
                return this.LayerName;

            // When PartClass is null and there is no material or default, Nullable's ToString
            // gives an empty string.
            return defaultLayer ?? this.Material?.MaterialGroup.ToString() ?? this.PartClass.ToString();
        }

        /// <summary>
        /// Returns defaultValue when there is no material; horizontal parts also show the length
        /// formula in brackets.
        /// </summary>
        public string GetBlockDescription(string defaultValue)
        {
            if (this.Material == null)
                return defaultValue;

            if (this.PartClass == PartGroups.Horizontal)
                return $"{this.Material.MaterialGroup} - {this.Material.Description} ({this.Material.Length.DisplayFormula()})";
            else
                return $"{this.Material.MaterialGroup} - {this.Material.Description}";
        }

        /// <summary>
        /// The material group's numeric value is appended, so a part without a material gets the
        /// value of default(MaterialGroup), which is 0, for example "name-0".
        /// </summary>
        public string GetBlockAltName(string blkName) => blkName + "-" + ((int)(this.Material?.MaterialGroup ?? default(MaterialGroup))).ToString();

        public string FixBlockName(string name)
        {
            // Each of these characters becomes an underscore, for example "a b/c" becomes "a_b_c".
            var badCharacters = " <>/\\\";:?*|,=";
            for (int i = 0; i < badCharacters.Length; i++)
            {
                char c = badCharacters[i];
                name = name.Replace(c, '_');
            }

            // The cleaned name is then cut to at most 250 characters by Left.
            return name.Left(250);
        }
    }
}
