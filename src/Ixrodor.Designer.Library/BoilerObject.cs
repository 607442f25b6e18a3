/*
 * Models a boiler as a building object whose dimensions and options are resolved in layers: a
 * value stored on the base object, then the nested BoilerOptions child, then a global default from
 * SettingsManager. Geometry such as slope heights, bull-nose heights and throat header lines is
 * computed on demand from those resolved values. GetOutlinePoints builds a keyed side profile, and
 * the quad, wall and projection methods build on it. MapToEntity writes the resolved values into
 * the options and serializes them; MapFromEntity rebuilds the options before the base mapping.
 * Change notifications raised inside the options are re-raised on the boiler without their prefix.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.LegacyData;
using LiteDB;
using Ixrodor.Designer.Math3D;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using FluentValidation;
using FluentValidation.Internal;
using FluentValidation.Validators;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    public class BoilerObject : BuildingObject
    {
        /// <summary>
        /// New boilers are tagged with the boiler object type; the protected constructors leave
        /// type handling to the base constructor.
        /// </summary>
        public BoilerObject()
        {
            ObjectType = CustomObjectTypes.Boiler;
        }

        protected BoilerObject(CustomObjectData entity) : base(entity)
        {
        }

        protected BoilerObject(CustomObject other) : base(other)
        {
        }

        /// <summary>
        /// Runs the base setup first, then attaches the boiler validator inside a SuppressEvents
        /// scope that ends with the using block.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            using (SuppressEvents())
            {
                // Create and assign the validator.
                Validator = new BoilerObjectValidator();
                var result = SettingsManager.BoilerSlopeAngle;
            }
        }

        // ------------
        // Methods to create instances
        // ------------
        // From an entity
        public static BoilerObject CreateFrom(CustomObjectData entity)
        {
            return entity == null ? null : new BoilerObject(entity);
        }

        // From another instance
        public static BoilerObject CreateFrom(CustomObject other)
        {
            return other == null ? null : new BoilerObject(other);
        }

        // ------
        // Query-based instance retrieval.
        // ------

        // ...by expression
        public static BoilerObject Fetch(Expression<Func<CustomObjectData, bool>> criteria)
            => CreateFrom(DbEntityModel<CustomObject, CustomObjectData>.FetchEntity(criteria)).Do(x => x.MarkClean());

        // i/e: var BoilerObject = BoilerObject.Fetch(id=>id.Name == "abc");
        public static BoilerObject Fetch(ObjectId id) => Fetch(x => x.id == id);


        #region Base Methods

        /// <summary>
        /// Any property change whose name starts with "BoilerOptions." is re-raised with that
        /// prefix removed, so "BoilerOptions.Height" is also announced as "Height" on the boiler
        /// itself. Changes under the pendants options also refresh HasPendants and
        /// PendantsStartOffset, because both are derived from the pendant list.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            // All child properties that need updating can be accessed here via tree-like property name paths.
            if (e.PropertyName.StartsWith(nameof(BoilerOptions) + "."))
            {
                // e.g. property name: "BoilerOptions.PendantsOptions[1].Quantity" - string.Replace is faster than substring
                RaisePropertiesChanged(e.PropertyName.Replace(nameof(BoilerOptions) + ".", ""));

                if (e.PropertyName.StartsWith("BoilerOptions.PendantsOptions"))
                {
                    RaisePropertiesChanged(nameof(HasPendants));
                    RaisePropertiesChanged(nameof(PendantsStartOffset));
                }
            }
        }

        #endregion
        #region ChildModels

        /// <summary>
        /// SetChildValue is used rather than a plain set, and child changes arrive in
        /// OnPropertyChanged as dotted paths under this name.
        /// </summary>
        public BoilerOptions BoilerOptions
        {
            get => GetValue<BoilerOptions>();
            set => SetChildValue(value);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The start point and BasePoint are the same stored value.
        /// </summary>
        public override Vector3 StartPoint
        {
            get => BasePoint;
            set => BasePoint = value;
        }

        /// <summary>
        /// Resolution order is the value on the base object, then BoilerOptions, then the global
        /// boiler length. The setter writes both the options and the base value, so the two stay
        /// equal after an assignment.
        /// </summary>
        public FxValue Length
        {
            get => base.Length ?? BoilerOptions?.Length ?? SettingsManager.BoilerLength;
            set
            {
                var opt = GetBoilerOptions();
                opt.Length = base.Length = value;
            }
        }

        public FxValue Width
        {
            get => base.Width ?? BoilerOptions?.Width ?? SettingsManager.BoilerWidth;
            set
            {
                var opt = GetBoilerOptions();
                opt.Width = base.Width = value;
            }
        }

        public FxValue Height
        {
            get => base.Height ?? BoilerOptions?.Height ?? SettingsManager.BoilerHeight;
            set
            {
                var opt = GetBoilerOptions();
                opt.Height = base.Height = value;
            }
        }

        /// <summary>
        /// Backed by the base StartElevation. With nothing set it falls back to zero distance
        /// rather than to a global setting.
        /// </summary>
        public FxValue BaseElevation
        {
            get => base.StartElevation ?? BoilerOptions?.BaseElevation ?? FxValue.ZeroDistance;
            set
            {
                var opt = GetBoilerOptions();
                opt.BaseElevation = base.StartElevation = value;
            }
        }

        /// <summary>
        /// Prefers the stored Angle and falls back to RotationZ. The setter keeps both in step,
        /// storing the numeric result of the value in RotationZ.
        /// </summary>
        public FxValue LengthAngle
        {
            get => Angle ?? RotationZ.ToFxAngle();
            set
            {
                Angle = value;
                RotationZ = value.Result(0);
            }
        }

        /// <summary>
        /// Perpendicular to the length direction, a quarter turn (π/2) further round.
        /// </summary>
        public FxValue WidthAngle => LengthAngle + Math.PI / 2;

        /// <summary>
        /// A flat-bottomed boiler reads and writes FlatSlopeAngle, and a sloped one reads and
        /// writes SlopeAngle, each with its own global default. The setter raises SlopeHeight
        /// because that value is derived from the angle.
        /// </summary>
        public FxValue SlopeAngle
        {
            get => FlatBottom ? BoilerOptions?.FlatSlopeAngle ?? SettingsManager.BoilerFlatSlopeAngle : BoilerOptions?.SlopeAngle ?? SettingsManager.BoilerSlopeAngle;
            set
            {
                if (FlatBottom)
                    GetBoilerOptions().FlatSlopeAngle = value;
                else
                    GetBoilerOptions().SlopeAngle = value;
                RaisePropertiesChanged(nameof(SlopeHeight));
            }
        }

        public bool FlatBottom
        {
            // A missing options object or an unset flag both read as false.
            get => BoilerOptions?.FlatBottom == true;
            set => GetBoilerOptions().FlatBottom = value;
        }

        public FxValue? CornerChamfer
        {
            get => BoilerOptions?.CornerChamfer;
            set => GetBoilerOptions().CornerChamfer = value;
        }

        /// <summary>
        /// When no top length is stored, the top spans the same length as the base.
        /// </summary>
        public FxValue TopLength { get => BoilerOptions?.TopLength ?? Length; set => GetBoilerOptions().TopLength = value; }

        public bool AddBullNose
        {
            // When AddBullNose is not stored, the bull nose is assumed to be present whenever the
            // resolved NoseDepth is non-zero.
            get => BoilerOptions?.AddBullNose ?? !NoseDepth.IsEmptyOrZero();
            set => GetBoilerOptions().AddBullNose = value;
        }

        public FxValue NoseStartHeight
        {
            get => BoilerOptions?.NoseStartHeight ?? SettingsManager.BoilerNoseStartHeight;
            set => GetBoilerOptions().NoseStartHeight = value;
        }

        public FxValue NoseTipHeight
        {
            // With no stored tip height, the tip sits a fixed rise above NoseStartHeight: "2m" in
            // metric units and "5ft" otherwise.
            get => BoilerOptions?.NoseTipHeight ?? NoseStartHeight + (SettingsManager.IsMetric ? "2m" : @"5ft");
            set => GetBoilerOptions().NoseTipHeight = value;
        }

        public FxValue NoseTopAngle
        {
            get => BoilerOptions?.NoseTopAngle ?? SettingsManager.BoilerNoseTopAngle;
            set => GetBoilerOptions().NoseTopAngle = value;
        }

        public FxValue NoseDepth
        {
            get => BoilerOptions?.NoseDepth ?? SettingsManager.BoilerNoseDepth;
            set => GetBoilerOptions().NoseDepth = value;
        }

        /// <summary>
        /// With a bull nose and a non-zero top angle, the rise above the tip is (TopLength - Length
        /// + NoseDepth) × tan(angle), capped at Height - NoseTipHeight so the nose top never goes
        /// past the boiler top. For example, with TopLength equal to Length, a 2m depth and a 45°
        /// angle, the rise is 2m, so a 12m tip gives a nose top at 14m.
        /// </summary>
        public FxValue NoseTopHeight =>
            !AddBullNose || NoseTopAngle.IsEmptyOrZero() ? NoseTipHeight : Math.Min((TopLength - Length + NoseDepth) * Math.Tan(NoseTopAngle.Result(0)), Height - NoseTipHeight) + NoseTipHeight;


        /// <summary>
        /// Returns true if one or more <see cref="Pendants"/> is defined.
        /// </summary>
        /// <value> True if contains pendants; otherwise, false.</value>
        public bool HasPendants => !Pendants.IsNullOrEmpty<PendantsOptions>();

        /// <summary>
        /// Gets the collection of children that represents the custom object's Pendants' configuration.
        /// </summary>
        public ObservableCollection<PendantsOptions> Pendants => BoilerOptions?.Pendants?.Items;

        /// <summary>
        /// The flag is set or cleared on the stored visibility, with a missing value treated as no
        /// flags. The setter raises the change itself because the value lives in a nested flags
        /// field.
        /// </summary>
        public bool HidePendants
        {
            get => BoilerOptions?.PendantsVisibility?.HasFlag(HideFlags.Hide) == true;
            set
            {
                var opt = GetBoilerOptions();
                opt.PendantsVisibility = (opt.PendantsVisibility ?? 0).SetFlag(HideFlags.Hide, value);
                RaisePropertiesChanged(nameof(HidePendants));
            }
        }

        /// <summary>
        /// When any pendant has a distance, the smallest of those distances wins over the stored
        /// option. Pendants without a distance are ignored.
        /// </summary>
        public FxValue? PendantsStartOffset
        {
            get
            {
                if (HasPendants)
                {
                    // Calc the PendantsStartOffset from the first Pendants.
                    if (Pendants.Any(x => !x.Distance.IsNullOrEmpty()))
                        return Pendants.Where(x => !x.Distance.IsNullOrEmpty()).Select(x => x.Distance.Value).OrderBy(x => x).FirstOrDefault();
                }

                // Else return boiler opt value.
                return BoilerOptions?.PendantsStartOffset;
            }
            set => GetBoilerOptions().PendantsStartOffset = value;
        }

        /// <summary>
        /// When any pendant has a height, the largest of those heights wins. With no pendants, or
        /// none with a height, the stored option is used, which may be null.
        /// </summary>
        public FxValue? PendantsHeight
        {
            get
            {
                if (HasPendants)
                {
                    // Calc the PendantsHeight from the highest Pendants.
                    if (Pendants.Any(x => !x.Height.IsNullOrEmpty()))
                        return Pendants.Where(x => !x.Height.IsNullOrEmpty()).Select(x => x.Height.Value).OrderBy(x => x).LastOrDefault();
                }

                // Else return boiler opt value.
                return BoilerOptions?.PendantsHeight;
            }
            set => GetBoilerOptions().PendantsHeight = value;
        }

        /// <summary>
        /// A flat bottom forces true, whatever is stored.
        /// </summary>
        public bool SkipFoundingSystem
        {
            get => (BoilerOptions?.SkipFoundingSystem ?? FlatBottom) || FlatBottom;
            set => GetBoilerOptions().SkipFoundingSystem = value;
        }

        public bool AddThroatHeaders
        {
            get => BoilerOptions?.AddThroatHeaders ?? false;
            set => GetBoilerOptions().AddThroatHeaders = value;
        }

        public FxValue BaseBeamSize
        {
            get => BoilerOptions?.BaseBeamSize ?? SettingsManager.BoilerBaseBeamSize;
            set => GetBoilerOptions().BaseBeamSize = value;
        }

        public FxValue ThroatOpening
        {
            get => BoilerOptions?.ThroatOpening ?? SettingsManager.BoilerThroatOpening;
            set => GetBoilerOptions().ThroatOpening = value;
        }

        public FxValue ThroatHeaderSize
        {
            get => BoilerOptions?.ThroatHeaderSize ?? SettingsManager.BoilerThroatHeaderSize;
            set => GetBoilerOptions().ThroatHeaderSize = value;
        }

        public FxValue ThroatHeaderSpacing
        {
            get => BoilerOptions?.ThroatHeaderSpacing ?? SettingsManager.BoilerThroatHeaderSpacing;
            set => GetBoilerOptions().ThroatHeaderSpacing = value;
        }

        /// <summary>
        /// With no stored value, the dance floor height is derived. With pendants it is Height
        /// minus PendantsHeight, where a missing pendant height counts as the default value. With a
        /// bull nose it is NoseStartHeight, unless that is empty or zero. Otherwise it is Height
        /// minus PendantsHeight, or minus 1m when that is null. For example, a 30m boiler with no
        /// pendants and no nose gives 29m.
        /// </summary>
        public FxValue DanceFloorHeight
        {
            get => BoilerOptions?.DanceFloorHeight ?? // If set in the Boiler Options.
                   (HasPendants
                       ? // otherwise, calculate from the boundaries.
                       Height - PendantsHeight.GetValueOrDefault()
                       : AddBullNose
                           ? // Base height on if nose has been added
                           NoseStartHeight.IsEmptyOrZero()
                               ? Height - (PendantsHeight != null ? (FxValue)PendantsHeight : "1m")
                               : NoseStartHeight
                           : Height - (PendantsHeight != null ? (FxValue)PendantsHeight : "1m")
                   );

            set => GetBoilerOptions().DanceFloorHeight = value;
        }

        /// <summary>
        /// The getter is SlopeLength × |tan(SlopeAngle)|. With a 20m length and a 4m throat,
        /// SlopeLength is 8m, so 45° gives 8m. The setter inverts this with Atan2 and stores the
        /// resulting angle, and a zero height maps to a zero angle.
        /// </summary>
        public FxValue SlopeHeight
        {
            get => SlopeAngle.IsEmptyOrZero() ? FxValue.ZeroDistance : SlopeLength * Math.Tan(SlopeAngle).Abs();
            set => SlopeAngle = value.IsEmptyOrZero() ? FxValue.ZeroAngle : Math.Atan2(value, SlopeLength).ToFxAngle();
        }

        /// <summary>
        /// On a flat bottom, a positive slope angle keeps the left end at the base, and a negative
        /// one keeps the right end at the base, as the next property shows.
        /// </summary>
        protected internal FxValue LeftSlopeHeight => FlatBottom && SlopeAngle > 0 ? FxValue.ZeroDistance : SlopeHeight;

        protected internal FxValue RightSlopeHeight => FlatBottom && SlopeAngle < 0 ? FxValue.ZeroDistance : SlopeHeight;

        // The max height when at slope angle accounting for bull nose
        protected internal FxValue ScaffoldHeight => Height - (AddBullNose ? LeftSlopeHeight : RightSlopeHeight.Max(LeftSlopeHeight));

        protected internal FxValue TopElevation => BaseElevation + Height;

        protected internal FxValue NoseStartElevation => BaseElevation + NoseStartHeight;

        protected internal FxValue NoseTipElevation => BaseElevation + NoseTipHeight;

        protected internal FxValue LeftSlopeTopElevation => BaseElevation + LeftSlopeHeight;

        protected internal FxValue RightSlopeTopElevation => BaseElevation + RightSlopeHeight;

        /// <summary>
        /// A sloped bottom has two slopes, one on each side of the central throat, each (Length -
        /// ThroatOpening) / 2 long. A flat bottom uses the whole length.
        /// </summary>
        public FxValue SlopeLength => FlatBottom ? Length : (Length - ThroatOpening.Result(0)) / 2;

        protected internal FxValue MaxSideOffsetValue => Length.Min(Width) / 4.0;

        protected internal FxValue MaxChamferValue => Length.Min(Width) / 2.0;

        #endregion

        #region Methods

        /// <summary>
        /// Each resolved value, including any global default, is written into the options, so
        /// defaults in use at save time are persisted. SlopeAngle is assigned to itself so the
        /// resolved angle goes through its setter into FlatSlopeAngle or SlopeAngle. The options
        /// are serialized into the entity last, after they have been filled in.
        /// </summary>
        public override void MapToEntity()
        {
            base.MapToEntity();

            var opt = GetBoilerOptions();
            opt.Length = Length;
            SlopeAngle = SlopeAngle;
            opt.Width = Width;
            opt.Height = Height;
            opt.BaseElevation = BaseElevation;
            opt.ThroatOpening = ThroatOpening;
            opt.ThroatHeaderSize = ThroatHeaderSize;
            opt.ThroatHeaderSpacing = ThroatHeaderSpacing;
            opt.AddBullNose = AddBullNose;
            opt.NoseDepth = NoseDepth;
            opt.NoseStartHeight = NoseStartHeight;
            opt.NoseTipHeight = NoseTipHeight;
            opt.NoseTopAngle = NoseTopAngle;
            // Nested models are not saved automatically to the base model. We need to serialize them here.
            Entity.boilerOptions = BoilerOptions?.MapAndGetEntity();
        }

        /// <summary>
        /// The options must be rebuilt before the base mapping runs, because the base mapping
        /// leaves the instance marked as not dirty.
        /// </summary>
        public override void MapFromEntity(CustomObjectData entity)
        {
            // Create and assign nested model(s)
            BoilerOptions = BoilerOptions.CreateFrom(entity.boilerOptions);

            // This should always be the last method called because it marks this instance "NonDirty".
            base.MapFromEntity(entity);
        }

        /// <summary>
        /// Creates and attaches an empty options object on first use, so every setter above can
        /// write to it without a null check.
        /// </summary>
        public BoilerOptions GetBoilerOptions() => BoilerOptions ?? (BoilerOptions = new BoilerOptions());

        /// <summary>
        /// Resets the Length, Width, Height and BaseElevation of the template to use the values stored in the Global Preferences.
        /// </summary>
        public void ResetObject()
        {
            base.Length = null;
            base.Width = null;
            base.Height = null;
            base.StartElevation = null;
            if (BoilerOptions != null)
            {
                BoilerOptions.Length = null;
                BoilerOptions.Width = null;
                BoilerOptions.Height = null;
                BoilerOptions.BaseElevation = null;
            }
        }

        /// <summary>
        /// Both directions are taken from StartPoint and rounded.
        /// </summary>
        public Vector3 LengthDirection() => StartPoint.Direction(LengthAngle).Round();

        public Vector3 WidthDirection() => StartPoint.Direction(WidthAngle).Round();

        /// <summary>
        /// Keys order the side profile points. 0.0 is the start at the left slope height and 0.1
        /// and 0.2 are the throat edges. 1.0 is the far end at the right slope height, and 1.1, 1.2
        /// and 1.3 are the nose start, nose tip and nose top. 2.0 is the far end of the top, and
        /// 3.0 is the top above the start.
        /// </summary>
        public Dictionary<double, Vector3> GetOutlinePoints(bool useBaseBeam = false)
        {
            var points = new Dictionary<double, Vector3>();
            if (useBaseBeam)
            {
                // A base beam of zero or empty size falls back to the throat opening for the
                // throat points.
                if (BaseBeamSize.IsEmptyOrZero())
                    useBaseBeam = false;
            }

            points.Add(0.0, BasePoint.OffsetZ(LeftSlopeHeight));
            points.Add(1.0, BasePoint.PolarOffset(Length, LengthAngle).OffsetZ(RightSlopeHeight));
            points.Add(3.0, BasePoint.OffsetZ(Height));
            // Point 2.0 depends on point 3.0, so 3.0 must be added first.
            points.Add(2.0, points[3.0].PolarOffset(TopLength, LengthAngle));
            // The nose area
            if (AddBullNose)
            {
                // Point 1.3 drops from the top level to the nose top height. Point 1.1 is raised
                // from the right slope height to the nose start height.
                points.Add(1.3, points[2.0].OffsetZ(NoseTopHeight - Height));
                points.Add(1.1, points[1.0].OffsetZ(NoseStartHeight - RightSlopeHeight));
                var noseTip = points[1.1].OffsetZ(NoseTipHeight - NoseStartHeight);
                // The tip is lifted to NoseTipHeight, then pulled back toward the start by
                // NoseDepth.
                points.Add(1.2, noseTip.PolarOffset(-NoseDepth, LengthAngle));
            }

            // The point outside the left throat (when present)
            if (!FlatBottom)
            {
                var throatSpacing = useBaseBeam ? BaseBeamSize : ThroatOpening;
                // With the base beam, the throat edge is placed by the beam width and its height
                // is read off the slope. For example, with a 20m length, a 6m beam and a 45° slope
                // with an 8m slope height, the edge is 7m in and 1m up. Without the beam, the
                // throat edge sits at the base.
                var distance = (Length.Result(0) - throatSpacing) / 2;
                var z = useBaseBeam ? SlopeHeight - (distance * Math.Tan(SlopeAngle.Result(0))) : 0.0;
                points.Add(0.1, BasePoint.PolarOffset(distance, LengthAngle).OffsetZ(z));
                points.Add(0.2, points[0.1].PolarOffset(throatSpacing, LengthAngle));
            }

            // The dictionary is rebuilt from its entries sorted by key.
            return points.OrderBy(x => x.Key).ToDictionary(x => x.Key, y => y.Value);
        }

        /// <summary>
        /// Flat bottoms, or a zero header size or spacing, produce no lines.
        /// </summary>
        public List<(Vector3 Start, Vector3 End)> GetThroatHeaderPoints()
        {
            var lines = new List<(Vector3 Start, Vector3 End)>();
            if (FlatBottom || ThroatHeaderSize.IsEmptyOrZero() ||
                ThroatHeaderSpacing.IsEmptyOrZero())
                return lines;

            // The headers are centered along the length, and their height is read off the slope at
            // that distance.
            var distance = (Length - ThroatHeaderSize) / 2;
            var z = SlopeHeight - (distance * Math.Tan(SlopeAngle));
            // The header count is the truncated quotient of Width over the spacing, plus one, and
            // the leftover width is split evenly on both sides. For example, a 10m width with 3m
            // spacing gives 4 headers, starting 0.5m in from the edge.
            var iter = MathLib.Truncate(Width.Result(0) / ThroatHeaderSpacing.Result(0), 0.000001) + 1;
            var offsetXDirection = (Width.Result(0) - (ThroatHeaderSpacing.Result(0) * (iter - 1))) / 2;
            var p1 = BasePoint
                .OffsetZ(z)
                .PolarOffset(distance, LengthAngle)
                .PolarOffset(offsetXDirection, WidthAngle);
            // Each line spans the header size along the length, and the next line starts one
            // spacing further across the width.
            for (var i = 0; i < iter; i++)
            {
                var p2 = p1.PolarOffset(ThroatHeaderSize, LengthAngle);
                lines.Add((p1, p2));
                p1 = p1.PolarOffset(ThroatHeaderSpacing, WidthAngle);
            }

            return lines;
        }

        public Quad3 GetLeftSlopeQuad(bool useBaseBeam = false)
        {
            var pts = GetOutlinePoints(useBaseBeam);
            var list = new List<Vector3>() {pts[0.0]};
            // A flat bottom has no throat points, so the slope runs to the far end at key 1.0.
            list.Add(FlatBottom ? pts[1] : pts[0.1]);
            list.Add(list.Last().PolarOffset(Width, WidthAngle));
            list.Add(pts[0.0].PolarOffset(Width, WidthAngle));
            return new Quad3(list);
        }

        public Quad3 GetRightSlopeQuad(bool useBaseBeam = false)
        {
            // A flat or level bottom has a single slope face, so the left quad is returned.
            if (FlatBottom || SlopeHeight.IsZero())
                return GetLeftSlopeQuad(useBaseBeam);
            var pts = GetOutlinePoints(useBaseBeam);
            var list = new List<Vector3>() {pts[0.2], pts[1.0], pts[1.0].PolarOffset(Width, WidthAngle)};
            list.Add(list.First().PolarOffset(Width, WidthAngle));
            return new Quad3(list);
        }

        /// <summary>
        /// Both walls are vertical panels built from matching segments, one at the start point and
        /// one offset by Width.
        /// </summary>
        public Panel3 GetLeftWall()
        {
            var pts = GetOutlinePoints();
            var endSegment = new Segment3(pts[0.0].PolarOffset(Width, WidthAngle), pts[3.0].PolarOffset(Width, WidthAngle));
            return new Panel3(new Segment3(pts[0.0], pts[3.0]), endSegment);
        }

        public Panel3 GetRightWall()
        {
            var pts = GetOutlinePoints();
            var endSegment = pts[1.0].PolarOffset(Width, WidthAngle);
            return new Panel3(new Segment3(pts[1.0], pts[1.0].SetZ(TopElevation)), new Segment3(endSegment, endSegment.SetZ(TopElevation)));
        }

        /// <summary>
        /// Uses the base-beam outline, keeps the footprint corners 0.0 and 1.0, and extends them
        /// across the width.
        /// </summary>
        public Quad2 GetBoilerProjection()
        {
            var pts = GetOutlinePoints(true);
            var list = new List<Vector2>() {pts[0.0].To2D(), pts[1.0].To2D()};
            list.Add(list.Last().PolarOffset(Width, WidthAngle));
            list.Add(list.First().PolarOffset(Width, WidthAngle));
            return new Quad2(list);
        }

        /// <summary>
        /// Side walls return the plan distance to the matching edge of the projection. Up and Down
        /// return signed vertical differences from the top and base elevations, positive when the
        /// point is above them. Any other direction returns 0.
        /// </summary>
        public double DistanceToWall(Vector3 point, Directions3d wall)
        {
            var map = GetBoilerProjection();
            switch (wall)
            {
                case Directions3d.Back:
                    return map.S4.ShortestLineTo(point.To2D()).Length;
                case Directions3d.Left:
                    return map.S2.ShortestLineTo(point.To2D()).Length;
                case Directions3d.Front:
                    return map.S3.ShortestLineTo(point.To2D()).Length;
                case Directions3d.Right:
                    return map.S1.ShortestLineTo(point.To2D()).Length;
                case Directions3d.Up:
                    return point.Z - TopElevation.Result(0);
                case Directions3d.Down:
                    return point.Z - BaseElevation.Result(0);
                default:
                    return 0;
            }
        }

        #endregion
        #region Validator

        /// <summary>
        /// Adds boiler rules on top of the building object rules. The bull-nose checks apply only
        /// while AddBullNose is true.
        /// </summary>
        private class BoilerObjectValidator : AbstractValidator<BoilerObject>
        {
            public BoilerObjectValidator()
            {
                // Apply base Building Object rules
                Include(new BuildingObject.BuildingObjectValidator());

                RuleFor(x => x.Length)
                    .MustBeInRange("3m", "100m", "Depth");

                RuleFor(x => x.Width)
                    .MustBeInRange("3m", "100m");

                RuleFor(x => x.Thickness)
                    .MustBeInRange("25mm", "1000m").When(x => !x.Thickness.IsNullOrEmpty());

                RuleFor(x => x.Height)
                    .MustBeInRange("3m", "300m");

                When(x => x.AddBullNose, () =>
                {
                    // The nose heights must stay ordered, with the slope top at or below the nose
                    // start, the nose start at or below the tip, and the tip at or below the
                    // boiler top.
                    RuleFor(x => x.NoseStartHeight).Must((x, y) => x.Height >= y)
                        .WithMessage("Bull nose start (E) cannot be above boiler top (A).");

                    RuleFor(x => x.NoseStartHeight)
                        .Must((x, y) => x.NoseTipHeight >= y).WithMessage("Bull nose start (E) must be below the tip elevation (D).");

                    RuleFor(x => x.NoseTipHeight).Must((x, y) => x.Height >= y)
                        .WithMessage("Bull nose tip (D) cannot be above boiler top (A).");

                    RuleFor(x => x.SlopeHeight).Must((x, y) => x.NoseStartHeight >= y)
                        .WithMessage("Slope top (I) cannot be above bull nose start (E).");

                    RuleFor(x => x.NoseTopAngle)
                        .MustBeInRange("0deg", "90deg");

                    // The nose depth must lie between zero and the boiler length.
                    RuleFor(x => x.NoseDepth)
                        .Must((x, y) => y >= 0).WithMessage("Bull nose depth (F) cannot be less than zero.")
                        .Must((x, y) => x.Length >= y).WithMessage("Bull nose depth (F) cannot be more than boiler depth (G).");
                });

                RuleFor(x => x.SlopeHeight).Must((x, y) => x.Height >= y)
                    .WithMessage("Slope top (I) cannot be above boiler top (A).");

                RuleFor(x => x.DanceFloorHeight).Must((x, y) => x.Height >= y)
                    .WithMessage("Dance floor cannot be above boiler top (A).");

                // A null offset is compared as its default value.
                RuleFor(x => x.PendantsStartOffset).Must((x, y) => x.Length >= y.GetValueOrDefault())
                    .WithMessage("Distance to pendants (B) cannot be more than boiler depth (G).");

                // The opening may be at most half the length. For example, a 20m boiler allows at
                // most a 10m opening.
                RuleFor(x => x.ThroatOpening).Must((x, y) => x.ThroatOpening <= x.Length.Result(0) / 2)
                    .WithMessage("Throat opening (L) cannot be more than half the boiler depth (G).");

                // The chamfer may be at most one fifth of the smaller of length and width.
                RuleFor(x => x.CornerChamfer).Must((x, y) => x.CornerChamfer <= Math.Min(x.Length, x.Width) / 5)
                    .WithMessage("Corner chamfer cannot be more than 1/5 of the boiler depth/width.");
            }
        }

        #endregion
    }
}
