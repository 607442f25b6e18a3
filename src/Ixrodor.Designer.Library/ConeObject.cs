/*
 * Models a cone as a building object. Its base diameter reuses the inherited Width, and its top
 * diameter is kept in CustomOptions.EndWidth. Objects come from the public constructor, which sets
 * the Cone object type, or from CreateFrom and Fetch, which wrap a stored entity or another object
 * and give null for null input. HeadAlignment is worked out from the start and end Z values the
 * first time it is read. Setting it moves EndPoint to match. Initialize attaches a nested
 * validator that adds cone-specific ranges to the base building-object rules.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using FluentValidation;
using LiteDB;
using System;
using System.Linq.Expressions;

namespace Ixrodor.Designer.Library
{
    public class ConeObject : BuildingObject
    {
        public ConeObject() : base()
        {
            ObjectType = CustomObjectTypes.Cone;
        }

        protected ConeObject(CustomObjectData entity) : base(entity)
        {
        }

        protected ConeObject(CustomObject other) : base(other)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            using (SuppressEvents())
            {
                Validator = new ConeObjectValidator();
            }
        }

        public static ConeObject CreateFrom(CustomObjectData entity)
        {
            if (entity != null) return new ConeObject(entity);
            return null;
        }

        public static ConeObject CreateFrom(CustomObject other)
        {
            if (other != null) return new ConeObject(other);
            return null;
        }


        public static ConeObject Fetch(Expression<Func<CustomObjectData, bool>> criteria)
        {
            // Nothing matched yields null from CreateFrom; a loaded object is marked clean so it
            // starts out unmodified.
            return CreateFrom(FetchEntity(criteria)).Do(x => x.MarkClean());
        }

        public static ConeObject Fetch(ObjectId id)
        {
            return Fetch(x => x.id == id);
        }

        public override FxValue? StartElevation => base.StartElevation;

        public FxValue? BaseDiameter { get => Width; set => Width = value; }

        /// <summary>
        /// Unlike BaseDiameter, this setter raises its own TopDiameter change notification after
        /// writing EndWidth.
        /// </summary>
        public FxValue? TopDiameter { get => CustomOptions.EndWidth; set { CustomOptions.EndWidth = value; RaisePropertiesChanged("TopDiameter"); } }

        public HeadAlignment HeadAlignment
        {
            get
            {
                // The first read stores a derived default in CustomOptions, so later reads return
                // it unchanged even if the points move. For example, start Z 3000 and end Z 0
                // gives BOTTOM, and equal Z values by MathLib.Eq give MEASUREMENT_LINE.
                if (!CustomOptions.HeadAlignment.HasValue)
                {
                    if (MathLib.Eq(StartPoint.Z, EndPoint.Z, 10d)) CustomOptions.HeadAlignment = HeadAlignment.MEASUREMENT_LINE;
                    else
                    {
                        if (StartPoint.Z > EndPoint.Z) CustomOptions.HeadAlignment = HeadAlignment.BOTTOM;
                        else CustomOptions.HeadAlignment = HeadAlignment.TOP;
                    }
                }
                return CustomOptions.HeadAlignment.Value;
            }
            set
            {
                //3.7.0322 changed so that the EndPoint is modified to be clearer and more intuitive.
                var prev = CustomOptions.HeadAlignment;
                // The comparison is against the stored nullable value, so the first explicit set
                // still runs even when it equals the default the getter would derive.
                if (prev != value)
                {
                    CustomOptions.HeadAlignment = value;
                    switch (value)
                    {
                        case HeadAlignment.MEASUREMENT_LINE:
                            if (!MathLib.Eq(StartPoint.Z, EndPoint.Z, 10d))
                            {
                                // A sloped cone is laid back along the measurement line by placing
                                // EndPoint at StartPoint's PolarOffset of Height in the direction
                                // of Angle.
                                EndPoint = StartPoint.PolarOffset(Height.Result(0), Angle.Result(0));
                            }
                            break;
                        case HeadAlignment.TOP:
                            // EndPoint is rewritten only when it is not already Height above the
                            // start; for example, start Z 0 with Height 2000 puts the end at Z
                            // 2000.
                            if (!MathLib.Eq(EndPoint.Z - StartPoint.Z, Height.Result(0), 10d)) EndPoint = StartPoint.OffsetZ(Height.Result(0));
                            break;
                        case HeadAlignment.BOTTOM:
                            // This is the mirror of TOP: EndPoint is placed Height below
                            // StartPoint unless it already is.
                            if (!MathLib.Eq(StartPoint.Z - EndPoint.Z, Height.Result(0), 10d)) EndPoint = StartPoint.OffsetZ(-Height.Result(0));
                            break;
                    }
                    RaisePropertiesChanged("HeadAlignment");
                }
            }
        }

        private class ConeObjectValidator : AbstractValidator<ConeObject>
        {
            public ConeObjectValidator()
            {
                Include(new BuildingObjectValidator());
                //Bottom Elevation
                RuleFor(x => x.StartElevation).MustBeInRange("-1000m", "1000m").When(x => !x.StartElevation.IsNullOrEmpty());
                //Height
                RuleFor(x => x.Height).MustBeInRangeAndNotEmpty("25mm", "500m");
                // This ties height to base size; for example, a 100mm base diameter allows heights
                // only below 2000mm.
                RuleFor(x => x.Height).Must((x, y) => y < x.BaseDiameter * 20).WithMessage("'Height' must be less than 20 x 'Base Diameter'");
                //Base Diameter
                RuleFor(x => x.BaseDiameter).MustBeInRangeAndNotEmpty("25mm", "500m");
                //Top Diameter
                RuleFor(x => x.TopDiameter).MustBeInRange("0m", "500m");
            }
        }
    }
}
