/*
 * Holds one persisted custom object as a change-tracked model and copies it to and from its
 * CustomObjectData record. Properties are read and written through the base GetValue and SetValue
 * helpers, and MapFromEntity and MapToEntity translate every field in both directions. Geometry
 * lives in two float-keyed dictionaries, with keys 0 to 3 for start, end, top end and top start.
 * Material-related values read the object's own MaterialInfo first and fall back to the linked
 * Material. CustomObjectCollection loads objects from the repository, and CustomObjectOptions
 * keeps extra typed settings in a custom property list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data;
using Ixrodor.Exchange.Data.Entities;
using LiteDB;
using Newtonsoft.Json;

namespace Ixrodor.Exchange.Library
{
	public class CustomObject : DbEntityModel<CustomObject, CustomObjectData>
	{
		public CustomObject() { }

		protected CustomObject(CustomObjectData entity) : base(entity)
		{

		}

		protected CustomObject(CustomObject other) : base(other)
		{

		}

		protected override void Initialize()
		{
			base.Initialize();

			using (SuppressEvents())
			{
				// Creates empty containers so that later code has something to work on:
				// MapFromEntity clears CustomOptions.Items, and SetElevationAt stores nothing when
				// Elevations is null.
				CustomOptions = new CustomObjectOptions();
				Elevations = new Dictionary<float, double>();
				Points = new Dictionary<float, ValueSet3<double>>();
			}
		}

		public static CustomObject CreateFrom(CustomObjectData entity)
		{
			// A null input gives null rather than an empty model.
			return entity != null ? new CustomObject(entity) : null;
		}

		public static CustomObject CreateFrom(CustomObject other)
		{
			return other != null ? new CustomObject(other) : null;
		}

		public static CustomObject Fetch(Expression<Func<CustomObjectData, bool>> criteria)
		{
			return CreateFrom(FetchEntity(criteria));
		}

		public static CustomObject Fetch(ObjectId id)
		{
			return Fetch(x => x.id == id);
		}
		
		public Material Material
		{
			get => GetValue<Material>();
			// Assigning a material also sets MaterialId to its Id, or to null when the material is
			// cleared.
			set => SetChildValue(value, () => { MaterialId = value?.Id; });
		}

		public ObjectId MaterialId { get; set; }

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
		
		public double? WorkPhase
		{
			get => GetValue<double?>();
			set => SetValue(value);
		}

		public int? Number
		{
			get => GetValue<int?>();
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

		public CustomObjectTypes? ObjectType
		{
			get => GetValue<CustomObjectTypes?>();
			set => SetValue(value);
		}

		public CrossSectionType? SectionType
		{
			get => GetValue<CrossSectionType?>();
			set => SetValue(value);
		}

		public CustomObjectOptions CustomOptions
		{
			get => GetValue<CustomObjectOptions>();
			set => SetChildValue(value);
		}

		public MaterialInfo MaterialInfo
		{
			get => GetValue<MaterialInfo>();
			set => SetChildValue(value);
		}

		public Dictionary<float, double> Elevations
		{
			get => GetValue<Dictionary<float, double>>();
			set => SetValue(value);
		}

		public Dictionary<float, ValueSet3<double>> Points
		{
			get => GetValue<Dictionary<float, ValueSet3<double>>>();
			set => SetValue(value);
		}

		public virtual double? Length
		{
			get => GetValue<double?>();
			set => SetValue(value);
		}

		public virtual double? Width
		{
			get => GetValue<double?>();
			set => SetValue(value);
		}

		public virtual double? Height
		{
			get => GetValue<double?>();
			set => SetValue(value);
		}
		
		public virtual double? Thickness
		{
			get => GetValue<double?>();
			set => SetValue(value);
		}

		public virtual double? RefElevation
		{
			get => GetValue<double?>();
			set => SetValue(value);
		}

		public virtual double? Angle
		{
			get => GetValue<double?>();
			set => SetValue(value);
		}

		public BoilerOptionsData BoilerOptions
		{
			get => GetValue<BoilerOptionsData>();
			set => SetValue(value);
		}

		public double RotationZ
		{
			// Reads 0 when there is no transform or rotation. The setter creates the transform on
			// demand and replaces the rotation with a copy whose Z is changed.
			get => Transform?.Rotation?.Z ?? 0;
			set => GetTransform().Rotation = GetTransform().GetRotation().WithZ(value);
		}

		public ValueSet3<double> BasePoint
		{
			// Without a transform, this returns a new ValueSet3 built from 0 and stores nothing.
			get => Transform?.Position ?? new ValueSet3<double>(0);
			set => GetTransform().Position = value;
		}

		public virtual ValueSet3<double> StartPoint
		{
			// Falls back along a chain: EndPoint uses StartPoint, and StartPoint uses BasePoint.
			// For example, if Points holds only key 0 = (1,2,3), EndPoint also returns (1,2,3).
			get => GetPointAt(0) ?? BasePoint;
			set => SetPointAt(0, value);
		}

		public virtual ValueSet3<double> EndPoint
		{
			get => GetPointAt(1) ?? StartPoint;
			set => SetPointAt(1, value);
		}

		public virtual ValueSet3<double>? TopEndPoint
		{
			get => GetPointAt(2);
			set => SetPointAt(2, value);
		}

		public virtual ValueSet3<double>? TopStartPoint
		{
			get => GetPointAt(3);
			set => SetPointAt(3, value);
		}

		public virtual double? StartElevation
		{
			get => GetElevationAt(0) ?? 0;
			// Stores the elevation, then rewrites the Z of StartPoint. With no stored points and
			// BasePoint (5,5,0), setting 3 writes (5,5,3) under key 0.
			set
			{
				SetElevationAt(0, value);
				StartPoint = StartPoint.WithZ(value);
			}
		}

		public virtual double? EndElevation
		{
			// Falls back to StartElevation, which itself falls back to 0.
			get => GetElevationAt(1) ?? StartElevation;
			set
			{
				SetElevationAt(1, value);
				EndPoint = EndPoint.WithZ(value);
			}
		}

		public virtual double? TopEndElevation
		{
			get => GetElevationAt(2);
			set
			{
				SetElevationAt(2, value);
				// When no top end point is stored, the null-conditional yields null, so only the
				// elevation is kept meaningfully and no point is created from it.
				TopEndPoint = TopEndPoint?.WithZ(value);
			}
		}

		public virtual double? TopStartElevation
		{
			get => GetElevationAt(3);
			set
			{
				SetElevationAt(3, value);
				TopStartPoint = TopStartPoint?.WithZ(value);
			}
		}

		public SystemTypes? SystemType
		{
			// Each value falls back on its own. If MaterialInfo exists but its SystemType is null,
			// the Material's value is returned. Setters below always write to MaterialInfo,
			// creating it if needed, and never to Material.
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
			get => MaterialInfo?.PartNumber ?? Material?.PartNumber;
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

		public override void MapFromEntity(CustomObjectData entity)
		{
			Id = entity.id;
			MaterialId = entity.materialId;
			ParentId = entity.parentId;

			Active = entity.active;
			GroupTag = entity.groupTag;
			LayerName = entity.layerName;
			Number = entity.number;
			// workPhase is stored as text. "1.5" parses to 1.5, and a null or unparsable value
			// becomes null.
			WorkPhase = double.TryParse(entity.workPhase, NumberStyles.Float, CultureInfo.InvariantCulture, out var phase) ? phase : null;

			Transform = Transform.CreateFrom(entity.transform);
			MaterialInfo = Library.MaterialInfo.CreateFrom(entity.materialInfo);

			Length = entity.length;
			Width = entity.width;
			Height = entity.height;
			Thickness = entity.thickness;
			RefElevation = entity.refElevation;
			Angle = entity.angle;

			ObjectType = entity.objectType;
			SectionType = entity.sectionType;

			// The dictionaries are copied so that model edits do not change the entity's
			// instances. Null or empty entity data leaves the current dictionaries in place.
			if (!entity.elevations.IsNullOrEmpty()) Elevations = new Dictionary<float, double>(entity.elevations);
			if (!entity.points.IsNullOrEmpty()) Points = new Dictionary<float, ValueSet3<double>>(entity.points);

			// Cleared first so that mapping the same model again does not duplicate options.
			CustomOptions.Items.Clear();
			if (!entity.customOptions.IsNullOrEmpty())
			{
				foreach (var item in entity.customOptions)
				{
					CustomOptions.AddItem(CustomProperty.CreateFrom(item));
				}
			}

			if (MaterialId != null)
			{
				// Loaded through SetProperty instead of the Material setter, so MaterialId,
				// already taken from the entity, is not rewritten.
				SetProperty(() => Material, Material.Fetch(MaterialId));
			}

			// Points ends up as the entity's own dictionary instance, or null when the entity has
			// none, replacing the copy made above.
			Points = entity.points;
			BoilerOptions = entity.boilerOptions;
			
			// The base mapping runs after all fields are assigned.
			base.MapFromEntity(entity);
		}

		public override void MapToEntity()
		{
			// The first save creates the entity. Later saves reuse and overwrite it.
			Entity = Entity ?? new CustomObjectData();

			base.MapToEntity();

			// Options must be mapped to their child entities before GetEntityModels reads them
			// below.
			CustomOptions.MapToChildEntities();

			Entity.materialId = MaterialId;
			Entity.active = Active;
			// A new ObjectId is assigned on first save and written back to the model, so the model
			// and entity share the same id afterwards.
			Entity.id = Id ?? (Id = ObjectId.NewObjectId());

			Entity.parentId = ParentId;
			Entity.active = Active;
			Entity.groupTag = GroupTag;
			Entity.layerName = LayerName;
			Entity.number = Number;
			// Invariant formatting matches the parse in MapFromEntity, so 1.5 round-trips as
			// "1.5".
			Entity.workPhase = WorkPhase?.ToString(CultureInfo.InvariantCulture);

			Entity.length = Length;
			Entity.width = Width;
			Entity.height = Height;
			Entity.thickness = Thickness;
			Entity.refElevation = RefElevation;
			Entity.angle = Angle;

			Entity.objectType = ObjectType;
			Entity.sectionType = SectionType;

			// When no transform is set, entity.transform keeps whatever value it already had.
			if (GetProperty(() => Transform) != null)
			{
				Entity.transform = Transform.MapAndGetEntity();
			}

			if (GetProperty(() => MaterialInfo) != null)
			{
				Entity.materialInfo = MaterialInfo.MapAndGetEntity();
			}

			// Empty collections are saved as null, which MapFromEntity treats the same as empty.
			Entity.points = Points.IsNullOrEmpty() ? null : Points;
			Entity.elevations = Elevations.IsNullOrEmpty() ? null : Elevations;

			Entity.customOptions = CustomOptions.IsNullOrEmpty()
				? null
				: new List<CustomPropertyData>(CustomOptions.GetEntityModels(true));

			Entity.boilerOptions = BoilerOptions;
		}

		public Transform GetTransform()
		{
			// Creates the transform on first use and keeps it, so repeated calls return the same
			// instance.
			return Transform ?? (Transform = new Transform());
		}

		public MaterialInfo GetMaterialInfo()
		{
			return MaterialInfo ?? (MaterialInfo = new MaterialInfo());
		}

		public ValueSet3<double>? GetPointAt(float key)
		{
			// Returns null when there is no dictionary or no entry for the key.
			return Points?.GetValueOrNull(key);
		}

		/// <summary>
		/// CallerMemberName supplies the calling property, for example "StartPoint". That property
		/// and Points are then both reported as changed. Unlike SetElevationAt, this method
		/// recreates a missing dictionary.
		/// </summary>
		private void SetPointAt(float key, ValueSet3<double>? point, [CallerMemberName] string propertyName = null)
		{
			if (Points == null) Points = new Dictionary<float, ValueSet3<double>>();
			Points?.SetValue(key, point);

			if (!string.IsNullOrEmpty(propertyName))
			{
				RaisePropertiesChanged(propertyName);
			}

			RaisePropertiesChanged(nameof(Points));
		}

		public double? GetElevationAt(float key)
		{
			return Elevations?.GetValueOrNull(key);
		}

		protected void SetElevationAt(float key, double? value, [CallerMemberName] string propertyName = null)
		{
			// With a null Elevations nothing is stored, but the change notifications below are
			// still raised.
			Elevations?.SetValue(key, value);

			if (!string.IsNullOrEmpty(propertyName))
			{
				RaisePropertiesChanged(propertyName);
			}

			RaisePropertiesChanged(nameof(Elevations));
		}
	}

	public class CustomObjectCollection : DbEntityModelCollection<CustomObject, CustomObjectData>
	{
		public static CustomObjectCollection CreateFrom(IEnumerable<CustomObjectData> entities)
		{
			var items = new CustomObjectCollection();
			// Each entity is wrapped by CustomObject.CreateFrom. A null sequence makes the LINQ
			// Select throw.
			items.AddItems(entities.Select(x => CustomObject.CreateFrom(x)));
			return items;
		}

		public override void Load()
		{
			// Load replaces the contents rather than appending to them.
			Items.Clear();

			// With no criteria, every object is loaded. The match-all criteria stays set for later
			// loads.
			if (Criteria == null) Criteria = x => true;
			using (var repo = DbContextManager.Default.GetRepository())
			{
				// ToList runs the query before the repository is disposed at the end of the using
				// block.
				AddItems(repo.CustomObjects.Where(Criteria).ToList().Select(x => CustomObject.CreateFrom(x)));
			}

			// The freshly loaded items are marked as unchanged.
			MarkClean(true);
		}
		static public IEnumerable<CustomObject> FetchAll(Expression<Func<CustomObjectData, bool>> filter = null)
		{
			// A new collection is used for each call, so results are never shared between calls.
			var items = new CustomObjectCollection();
			items.Load(filter);
			return items.Items;
		}
	}

	public class CustomObjectOptions : CustomPropertyList
	{
		/// <summary>
		/// Each option is stored as a custom property in this list rather than as a field.
		/// MapToEntity saves the list into entity.customOptions.
		/// </summary>
		public double? RefLineOffset
		{
			get => GetCustomPropertyValue<double?>();
			set => SetCustomPropertyValue(value);
		}

		public double? StartOffset
		{
			get => GetCustomPropertyValue<double?>();
			set => SetCustomPropertyValue(value);
		}

		public double? EndOffset
		{
			get => GetCustomPropertyValue<double?>();
			set => SetCustomPropertyValue(value);
		}

		public int? CurveSwitch
		{
			get => GetCustomPropertyValue<int?>();
			set => SetCustomPropertyValue(value);
		}

		public double? Radius
		{
			get => GetCustomPropertyValue<double?>();
			set => SetCustomPropertyValue(value);
		}

		public double? EndWidth
		{
			get => GetCustomPropertyValue<double?>();
			set => SetCustomPropertyValue(value);
		}

		public double? SlopeAngle
		{
			get => GetCustomPropertyValue<double?>();
			set => SetCustomPropertyValue(value);
		}

		public VesselCapType? StartCapType
		{
			// Enum options are read through the enum-specific getter, while setters share the same
			// generic path as the numeric options.
			get => GetCustomPropertyEnumValue<VesselCapType>();
			set => SetCustomPropertyValue(value);
		}

		public VesselCapType? EndCapType
		{
			get => GetCustomPropertyEnumValue<VesselCapType>();
			set => SetCustomPropertyValue(value);
		}

		public RotationOrder? RotationOrder
		{
			get => GetCustomPropertyEnumValue<RotationOrder>();
			set => SetCustomPropertyValue(value);
		}
		
		public VerticalAlignment? VerticalAlignment
		{
			get => GetCustomPropertyEnumValue<VerticalAlignment>();
			set => SetCustomPropertyValue(value);
		}

		public HorizontalAlignment? HorizontalAlignment
		{
			get => GetCustomPropertyEnumValue<HorizontalAlignment>();
			set => SetCustomPropertyValue(value);
		}

		public HeadAlignment? HeadAlignment
		{
			get => GetCustomPropertyEnumValue<HeadAlignment>();
			set => SetCustomPropertyValue(value);
		}
	}
}
