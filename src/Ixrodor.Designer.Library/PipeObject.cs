/*
 * Defines a pipe as a building object whose dimensions and end caps are stored in the base
 * object's Width, Height, Angle and CustomOptions fields. A nested validator checks ranges and
 * wall thickness, and it checks each value only when that value is set. Start and end points give
 * a straight segment, and its length is the chord used for the elbow geometry. When the pipe is
 * curved, ElbowRadius and CenterDistance come from that chord and the elbow angle, which defaults
 * to 90deg. Fetch loads an entity, wraps it in a PipeObject and marks the result clean.
 */
using System;
using System.Linq.Expressions;
using Asm = Ixrodor.Designer.Core.Assemblies;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Math3D;
using LiteDB;
using FluentValidation;
using Ixrodor.Exchange.Core;
using DbEntity = Ixrodor.Designer.Data.CustomObjectData;

namespace Ixrodor.Designer.Library
{
    public class PipeObject : BuildingObject
    {
        #region Validator

        /// <summary>
        /// Each range rule is skipped when its value is null or empty, so a pipe with unset
        /// dimensions passes those checks.
        /// </summary>
        private class PipeObjectValidator : AbstractValidator<PipeObject>
        {
            public PipeObjectValidator()
            {
                Include(new BuildingObject.BuildingObjectValidator());
                RuleFor(x => x.StartElevation).MustBeInRange("-1000m", "1000m").When(x => !x.StartElevation.IsNullOrEmpty());
                RuleFor(x => x.EndElevation).MustBeInRange("-1000m", "1000m").When(x => !x.EndElevation.IsNullOrEmpty());
                RuleFor(x => x.Length).MustBeInRange("0mm", "1000m").When(x => !x.Length.IsNullOrEmpty());
                RuleFor(x => x.OutsideDiameter).MustBeInRange("10mm", "1000m").When(x => !x.OutsideDiameter.IsNullOrEmpty());
                RuleFor(x => x.InsideDiameter).MustBeInRange("0", "1000m").When(x => !x.InsideDiameter.IsNullOrEmpty());
                // Compares the evaluated values with 0 as the fallback. A diameter difference of
                // 50 leaves 25 on each side, which matches the wall thickness shown in the
                // message. For example, an outside value of 100 allows an inside value of at most
                // 50.
                RuleFor(x => x.InsideDiameter).Must((x, y) => x.InsideDiameter.Result(0) <= x.OutsideDiameter.Result(0) - 50).When(x =>
                    !x.InsideDiameter.IsNullOrEmpty() && !x.OutsideDiameter.IsNullOrEmpty()
                    ).WithMessage($"Inside Diameter must be less than Outside Diameter resulting in a minimum wall thickness of {FxValue.CreateDistance("25mm").DisplayFormula()}");

                // Attached to EndElevation so that the zero-length error is reported on that
                // field, and it runs only once an end elevation is set.
                RuleFor(x => x.EndElevation).Must((x, y) => x.ActualLength > 0).When(x => !x.EndElevation.IsNullOrEmpty())
                    .WithMessage("True Length cannot be zero. For vertical pipes, adjust Start or End elevations to avoid this error.");
            }
        }

        #endregion Validator

        public PipeObject()
        {
            ObjectType = CustomObjectTypes.Pipe;
        }

        protected internal PipeObject(DbEntity model) : base(model)
        {
        }

        protected PipeObject(CustomObject other) : base(other)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();

            // The validator is assigned while events are suppressed, so setting it raises no
            // change notifications.
            using (SuppressEvents())
            {
                Validator = new PipeObjectValidator();
            }
        }

        /// <summary>
        /// Returns null for a null entity instead of building an empty pipe.
        /// </summary>
        public new static PipeObject CreateFrom(DbEntity entity)
        {
            return entity == null ? null : new PipeObject(entity);
        }

        public static PipeObject CreateFrom(CustomObject other)
        {
            return other == null ? null : new PipeObject(other);
        }

        public static new PipeObject Fetch(Expression<Func<DbEntity, bool>> criteria)
        {
            // Marks the fetched object clean so that loading it does not count as an edit.
            return CreateFrom(FetchEntity(criteria)).Do(x => x.MarkClean());
        }

        public static PipeObject Fetch(ObjectId id)
        {
            return Fetch(x => x.id == id);
        }

        public FxValue? RefLineOffset
        {
            get { return CustomOptions.RefLineOffset; }
            set { CustomOptions.RefLineOffset = value; }
        }

        public FxValue? OutsideDiameter
        {
            get { return Width; }
            // Raises the notification under the pipe-specific name, because writing to Width alone
            // would announce only the base property.
            set { base.Width = value; RaisePropertiesChanged(nameof(OutsideDiameter)); }
        }

        /// <summary>
        /// Read-only here. The value comes from the base Height, so it can only be changed through
        /// that property.
        /// </summary>
        public FxValue? InsideDiameter
        {
            get { return base.Height; }
        }

        public VesselCapType? EndCapType
        {
            get { return CustomOptions.EndCapType; }
            set { CustomOptions.EndCapType = value; }
        }

        public FxValue? EndCapHeight
        {
            get { return CustomOptions.EndOffset; }
            set { CustomOptions.EndOffset =value; RaisePropertiesChanged(nameof(EndCapHeight)); }
        }

        public VesselCapType? StartCapType
        {
            get { return CustomOptions.StartCapType; }
            set { CustomOptions.StartCapType = value; }
        }

        public FxValue? StartCapHeight
        {
            get { return CustomOptions.StartOffset; }
            set { CustomOptions.StartOffset = value; RaisePropertiesChanged(nameof(StartCapHeight)); }
        }

        /// <summary>
        /// A new segment is built on each read from the current start and end points, so PipeLength
        /// always reflects the latest points.
        /// </summary>
        public Segment3 PipeSegment => new Segment3(StartPoint, EndPoint);

        public double PipeLength => PipeSegment.Length;

        public bool IsCurvedPipe
        {
            // The stored switch is inverted: 0 means curved and 1 means straight.
            get { return CustomOptions.CurveSwitch == 0; }
            set { CustomOptions.CurveSwitch = value ? 0 : 1; RaisePropertiesChanged(nameof(IsCurvedPipe)); }
        }

        public FxValue? ElbowAngle
        {
            // A null Angle reads as 90deg, so a curved pipe with no angle set still gets a nonzero
            // radius.
            get { return this.Angle ?? FxValue.CreateAngle("90deg"); }
            set { this.Angle = value; RaisePropertiesChanged(nameof(ElbowAngle)); }
        }

        public double ElbowRadius
        {
            get
            {
                // Treats PipeLength as the chord of the arc and uses R = (chord/2) / sin(angle/2),
                // with the angle in radians as Math.Sin expects. For a chord of 2 and an angle of
                // π/2: 1 / sin(π/4) ≈ 1.414. The result is 0 for straight pipes or a zero angle.
                return IsCurvedPipe && !ElbowAngle.IsNullOrEmptyOrZero() ?
                    (PipeLength / 2.0) / Math.Sin(ElbowAngle.Result(0) / 2) : 0;
            }
        }

        public double CenterDistance
        {
            get
            {
                // Subtracts R·cos(angle/2), which is (chord/2)/tan(angle/2), from R. This gives
                // the arc's rise above the chord midpoint. For a chord of 2 and π/2: 1.414 − 1 =
                // 0.414. It is 0 when the pipe is not curved.
                return IsCurvedPipe && !ElbowAngle.IsNullOrEmptyOrZero() ?
                    ElbowRadius - ((PipeLength / 2.0) / Math.Tan(ElbowAngle.Result(0) / 2)) : 0;
            }
        }
    }
}
