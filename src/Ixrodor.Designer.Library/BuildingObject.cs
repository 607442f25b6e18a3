/*
 * Models a building element whose geometry lives in two float-keyed maps, Points and Elevations,
 * using slot 0 for start, 1 for end, 2 for top end and 3 for top start. The named point and
 * elevation properties read and write those slots through the keyed get/set helpers, and setting
 * an elevation also rewrites the Z of the matching point. MapFromEntity and MapToEntity copy the
 * dimensions and both maps between the object and its CustomObjectData, converting points between
 * Vector3 and the stored form. Translate shifts the transform position, every point and every
 * elevation by one offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;

using FluentValidation;

using Newtonsoft.Json;

namespace Ixrodor.Designer.Library
{
    public class BuildingObject : CustomObject
    {
        public BuildingObject() : base()
        {
            ObjectType = CustomObjectTypes.BuildingObject;
        }

        #region Constructors

        protected BuildingObject(CustomObjectData? entity) : base(entity) { }

        protected BuildingObject(CustomObject? other) : base(other) { }

        #endregion

        #region Initialize, Validation, Factory and Fetch Data

        protected override void Initialize()
        {
            base.Initialize();

            using (SuppressEvents())
            {
                // Runs inside a SuppressEvents scope; both maps must exist before any keyed setter
                // runs, since SetPointAt and SetElevationAt skip the write when the map is null.
                Validator = new BuildingObjectValidator();
                CustomOptions = new CustomObjectOptions();
                Elevations = new Dictionary<float, FxValue>();
                Points = new Dictionary<float, Vector3>();
            }
        }

        public static new BuildingObject? CreateFrom(CustomObjectData? entity) => (entity == null) ? null : new BuildingObject(entity);

        public static new BuildingObject? CreateFrom(CustomObject? other) => (other == null) ? null : new BuildingObject(other);

        /// <summary>
        /// Fetch the object based on a filter expression.
        /// </summary>
        public static new BuildingObject? Fetch(Expression<Func<CustomObjectData, bool>> criteria)
        {
            return CreateFrom(FetchEntity(criteria)).Do(x => x.MarkClean(true));
        }

        /// <summary>
        /// Fetch the object based on its id.
        /// </summary>
        public static new BuildingObject? Fetch(LiteDB.ObjectId id)
        {
            return Fetch(x => x.id == id);
        }


        #endregion

        #region Base/Composite Proprerties

        /// <summary>
        /// Keys are the slot numbers used by the elevation properties; SetElevationAt passes null
        /// for an empty value.
        /// </summary>
        public Dictionary<float, FxValue>? Elevations
        {
            get => GetValue<Dictionary<float, FxValue>?>();
            set => SetValue(value);
        }

        public Dictionary<float, Vector3>? Points
        {
            get => GetValue<Dictionary<float, Vector3>?>();
            set => SetValue(value);
        }

        #endregion

        #region Exposed Properties

        public virtual FxValue? Length
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }

        public virtual FxValue? Width
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }

        public virtual FxValue? Height
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }

        public virtual FxValue? Thickness
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }

        public virtual FxValue? RefElevation
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }

        public virtual FxValue? Angle
        {
            get => GetValue<FxValue?>();
            set => SetValue(value);
        }

        #endregion

        #region Composite Properties

        /// <summary>
        /// Built fresh on each read, so it follows the current points; with no points stored both
        /// ends fall back to BasePoint and the segment has zero length.
        /// </summary>
        public Segment3 BaseLine => new Segment3(StartPoint, EndPoint);

        /// <summary>
        /// Derived from the geometry and separate from the stored Length; e.g. a base line from
        /// (0,0,0) to (3,4,0) gives a distance of 5.
        /// </summary>
        public FxValue ActualLength => FxValue.CreateDistance(BaseLine.Length.Round(4));

        #endregion

        #region Geometry Properties

        public virtual Vector3 StartPoint
        {
            // Falls back to BasePoint when slot 0 is unset, and EndPoint in turn falls back to
            // StartPoint.
            get => GetPointAt(0f) ?? BasePoint;
            set => SetPointAt(0f, value);
        }

        public virtual Vector3 EndPoint
        {
            get => GetPointAt(1f) ?? StartPoint;
            set => SetPointAt(1f, value);
        }

        public virtual Vector3? TopEndPoint
        {
            // Top points have no fallback and stay null when unset.
            get => GetPointAt(2f);
            set => SetPointAt(2f, value);
        }

        public virtual Vector3? TopStartPoint
        {
            get => GetPointAt(3f);
            set => SetPointAt(3f, value);
        }

        #endregion

        #region Elevation Properties

        public virtual FxValue? StartElevation
        {
            // Reads default to zero distance, and EndElevation defaults to StartElevation.
            get => GetElevationAt(0f) ?? FxValue.ZeroDistance;
            set
            {
                // After storing the elevation the point is reassigned with its Z replaced, so
                // point and elevation stay in step; if slot 0 was unset this writes the
                // BasePoint-derived position into it.
                SetElevationAt(0f, value);
                StartPoint = StartPoint.SetZ(value.Result());
            }
        }

        public virtual FxValue? EndElevation
        {
            get => GetElevationAt(1f) ?? StartElevation;
            set
            {
                SetElevationAt(1f, value);
                EndPoint = EndPoint.SetZ(value.Result());
            }
        }

        public virtual FxValue? TopEndElevation
        {
            get => GetElevationAt(2f);
            set
            {
                SetElevationAt(2f, value);
                // With ?. an unset top point is not created: the point slot is written with null
                // again and only the elevation slot gains a value.
                TopEndPoint = TopEndPoint?.SetZ(value.Result());
            }
        }

        public virtual FxValue? TopStartElevation
        {
            get => GetElevationAt(3f);
            set
            {
                SetElevationAt(3f, value);
                TopStartPoint = TopStartPoint?.SetZ(value.Result());
            }
        }

        #endregion

        #region Visualization Properties

        public virtual VisShapeType? VisShapeType
        {
            // Kept in CustomOptions rather than in Points or Elevations.
            get => CustomOptions.GetCustomPropertyEnumValue<VisShapeType>();
            set => CustomOptions.SetCustomPropertyValue(value);
        }

        #endregion

        #region Validator 
        protected class BuildingObjectValidator : AbstractValidator<BuildingObject>
        {
            public BuildingObjectValidator() : base()
            {
                // Keeps the base rules, then checks RefElevation within -1000m to 1000m and
                // LayerName at 1 to 255 characters, each only when the value is non-empty, so a
                // missing reference elevation or layer name passes.
                Include(new CustomObjectValidator());

                RuleFor(x => x.RefElevation).MustBeInRange("-1000m", "1000m", "Reference Elevation").When(x => !x.RefElevation.IsNullOrEmpty());

                RuleFor(x => x.LayerName).NotEmpty().Length(1, 255).When(x => !x.LayerName.IsNullOrEmpty());
            }
        }
        #endregion

        #region Model CRUD Methods
        /// <summary>
        /// Map the object from an entity.  Extend to assume your new property changes, if any.
        /// </summary>
        public override void MapFromEntity(CustomObjectData entity)
        {
            // Scalars are copied first, then the maps; a null or empty map in the entity leaves
            // the current map as it was instead of clearing it. Elevations go into a new
            // dictionary so later edits do not write into the entity's map, and points are
            // converted with AsVector3. The base mapping runs last.
            Length = entity.length;
            Width = entity.width;
            Height = entity.height;
            Thickness = entity.thickness;
            RefElevation = entity.refElevation;

            Angle = entity.angle;

            if (!entity.elevations.IsNullOrEmpty())
            {
                Elevations = new Dictionary<float, FxValue>(entity.elevations);
            }

            if (!entity.points.IsNullOrEmpty())
            {
                Points = entity.points.ToDictionary(x => x.Key, y => y.Value.AsVector3());
            }

            base.MapFromEntity(entity);
        }

        /// <summary>
        /// Maps the object to an entity
        /// </summary>
        public override void MapToEntity()
        {
            // Base fields are written first, and the code relies on Entity being non-null
            // afterwards. Empty maps are stored as null on the entity, while non-empty ones are
            // copied into new dictionaries, with points converted by AsValueSet3D.
            base.MapToEntity();

            Entity!.length = Length;
            Entity!.width = Width;
            Entity!.height = Height;
            Entity!.thickness = Thickness;
            Entity!.refElevation = RefElevation;
            Entity!.angle = Angle;

            if (!Elevations.IsNullOrEmpty())
            {
                Entity!.elevations = new Dictionary<float, FxValue>(Elevations);
            }
            else
            {
                Entity!.elevations = null;
            }

            if (!Points.IsNullOrEmpty())
            {
                Entity!.points = Points.ToDictionary(x => x.Key, y => y.Value.AsValueSet3D());
            }
            else
            {
                Entity!.points = null;
            }

        }
        #endregion

        #region CRUD Methods

        public override void Save()
        {
            base.Save();
        }

        #endregion

        #region Key Value Pair Methods

        /// <summary>
        /// Yields null when Points is null; the ?? fallbacks in the point properties depend on a
        /// null result for unset slots.
        /// </summary>
        public Vector3? GetPointAt(float key) => Points?.GetValueOrNull(key);

        protected void SetPointAt(float key, Vector3? point, [CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills propertyName with the calling property's name, e.g.
            // StartPoint, so that property and Points are both announced; when Points is null the
            // write is skipped but the notifications still go out.
            Points?.SetValue(key, point);

            if (!propertyName.IsNullOrEmpty())
            {
                RaisePropertiesChanged(propertyName);
            }

            RaisePropertiesChanged("Points");
        }

        public FxValue? GetElevationAt(float key) => Elevations?.GetValueOrNull(key);

        protected void SetElevationAt(float key, FxValue? value, [CallerMemberName] string propertyName = null)
        {
            // An empty elevation is normalised to null before storing; notification then follows
            // the same pattern as SetPointAt.
            if (value.IsNullOrEmpty())
            {
                value = null;
            }

            Elevations?.SetValue(key, value);

            if (!propertyName.IsNullOrEmpty())
            {
                RaisePropertiesChanged(propertyName);
            }

            RaisePropertiesChanged("Elevations");
        }

        /// <summary>
        /// Searches by value with IsEqual rather than by key, so callers can recover which slot a
        /// point occupies.
        /// </summary>
        public KeyValuePair<float, Vector3>? GetPointEntry(Vector3 point) => Points?.GetValueOrNull(x => x.IsEqual(point));

        public KeyValuePair<float, FxValue>? GetElevationEntry(FxValue elevation) => Elevations?.GetValueOrNull(x => x.IsEq(elevation));

        public FxValue? GetElevationAt(Vector3 point)
        {
            // Maps a point back to its slot and reads the elevation in that same slot; e.g. the
            // end point found under key 1 yields the slot-1 elevation, and a point matching no
            // entry yields null.
            KeyValuePair<float, Vector3>? entry = GetPointEntry(point);

            return entry.HasValue ? Elevations?.GetValueOrNull(entry.Value.Key) : null;
        }

        #endregion

        #region translate

        public virtual void Translate(Vector3 offset)
        {
            // A zero offset returns early, leaving the transform, points and elevations untouched.
            if (offset == Vector3.Zero)
            {
                return;
            }

            // The transform moves only when it has a position.
            if (Transform?.Position.HasValue ?? false)
            {
                Transform.Position = Transform.Position.Value.Translate(offset);
            }

            // Keys are copied with ToList before the loop so the dictionary is not being
            // enumerated while its entries are overwritten.
            foreach(float key in Points.Keys.ToList())
            {
                Points[key] = Points[key].Translate(offset);
            }

            foreach(float key in Elevations.Keys.ToList())
            {
                // Elevations shift by the Z component only; e.g. offset (1,2,3) moves each point
                // by all three components but raises every elevation by 3.
                Elevations[key] = Elevations[key] + offset.Z.ToFxDistance();
            }
        }

        #endregion
    }
}
