/*
 * Models a dome as a building object whose base diameter is its Width and whose head alignment,
 * kept in the custom options, ties the end point's height to the start point. The constructor sets
 * the type flags, and Initialize installs the validator. The fetch methods build a dome from a
 * stored entity and mark it clean. Reading HeadAlignment infers and stores a value from the two Z
 * values when none is set; setting it moves EndPoint so its Z gap matches Height, then raises a
 * change notification.
 */
using System;
using System.Linq.Expressions;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using FluentValidation;
using LiteDB;

namespace Ixrodor.Designer.Library
{
    public class DomeObject : BuildingObject
    {
        #region Constructors

        public DomeObject()
        {
            // Both the Dome and Building flags are combined with bitwise OR.
            ObjectType = CustomObjectTypes.Dome | CustomObjectTypes.Building;
        }

        protected DomeObject(Data.CustomObjectData entity) : base(entity)
        {
            
        }
        
        protected DomeObject(CustomObject other) : base(other)
        {
            
        }
        
        protected override void Initialize()
        {
            base.Initialize();
            using (SuppressEvents())
            {
                Validator = new DomeObjectValidator();
            }
        }
        
        /// <summary>
        /// A null entity or object yields null instead of a dome.
        /// </summary>
        public static DomeObject CreateFrom(Data.CustomObjectData entity) => entity != null ? new DomeObject(entity) : null;
        public static DomeObject CreateFrom(CustomObject other) => other != null ? new DomeObject(other) : null;

        #endregion

        #region Static Fetch methods

        /// <summary>
        /// CreateFrom returns null when FetchEntity finds nothing; otherwise MarkClean is called on
        /// the new dome through Do.
        /// </summary>
        public static DomeObject Fetch(Expression<Func<Data.CustomObjectData, bool>> criteria) =>
            CreateFrom(FetchEntity(criteria)).Do(x => x.MarkClean());

        public static DomeObject Fetch(ObjectId id) => Fetch(x => x.id == id);
        #endregion
        
        #region Properties
        /// <summary>
        /// Plain alias for Width, so the BaseDiameter rules in the validator constrain Width.
        /// </summary>
        public FxValue? BaseDiameter
        {
            get => Width;
            set => Width = value;
        }
        
        public HeadAlignment HeadAlignment
        {
            get
            {
                // The inferred value is written back, so later reads return it even after the
                // points move. For example, start Z 0m and end Z 3m store StartBelowEnd.
                if (CustomOptions.HeadAlignment == null)
                {
                    // If we don't have a Z offset, we should have a HeadAlignment of HeadAlignment.StartEqualsEnd
                    if (MathLib.Eq(StartPoint.Z, EndPoint.Z))
                    {
                        CustomOptions.HeadAlignment = HeadAlignment.StartEqualsEnd;
                    }
                    // Else the Z offsets decide which is upper and which is lower
                    else if (StartPoint.Z > EndPoint.Z)
                    {
                        CustomOptions.HeadAlignment = HeadAlignment.StartAboveEnd;
                    }
                    else
                    {
                        CustomOptions.HeadAlignment = HeadAlignment.StartBelowEnd;
                    }
                }

                // Never null here, because the branch above assigns a value whenever none is
                // stored.
                return CustomOptions.HeadAlignment.Value;
            }
            set
            {
                // If no change, do nothing
                if (CustomOptions.HeadAlignment == value)
                    return;
                
                // Store it
                CustomOptions.HeadAlignment = value;
                
                // Use the Z offset of the vessel to decide the end point
                // This is basically the same as the "Shape" property of a cylinder.
                // Also this matches alignment with line spec
                switch (value)
                {
                    case HeadAlignment.StartEqualsEnd:
                    { 
                        // When the heights differ, EndPoint is rebuilt from StartPoint with
                        // PolarOffset, using Height and the angle result.
                        if (!MathLib.Eq(StartPoint.Z, EndPoint.Z))
                        {
                            EndPoint = StartPoint.PolarOffset(Height.Result(), Angle.Result(0));
                        }
                        break;
                    }
                    case HeadAlignment.StartBelowEnd:
                    {
                        // Example: start Z 2m, end Z 4m, Height 5m gives a gap of 2, which is not
                        // 5, so EndPoint becomes StartPoint raised by 5 to Z 7m. A correct gap
                        // leaves EndPoint untouched.
                        if (!MathLib.Eq(EndPoint.Z - StartPoint.Z, Height.Result()))
                        { 
                            EndPoint = StartPoint.OffsetZ(Height.Result());
                        }
                        break;
                    }
                    case HeadAlignment.StartAboveEnd:
                    {
                        if (!MathLib.Eq(StartPoint.Z - EndPoint.Z, Height.Result()))
                        {
                            // Mirror of the case above: EndPoint is placed Height below
                            // StartPoint.
                            EndPoint = StartPoint.OffsetZ(-Height.Result());
                        }
                        break;
                    }
                }
                
                // Raised whenever the stored value changed, even if EndPoint already matched and
                // was left alone.
                RaisePropertiesChanged(nameof(HeadAlignment));
            }
        }
        #endregion

        #region Validator class

        private class DomeObjectValidator : AbstractValidator<DomeObject>
        {
            public DomeObjectValidator()
            {
                Include(new BuildingObjectValidator());
                
                RuleFor(x => x.StartElevation)
                    .MustBeInRange("-1000m", "1000m")
                    .When(x => !x.StartElevation.IsNullOrEmpty());

                RuleFor(x => x.Height)
                    .MustBeInRangeAndNotEmpty("10cm", "1000m");
                RuleFor(x => x.BaseDiameter)
                    .MustBeInRangeAndNotEmpty("10cm", "500m");
                
                // Height must not be greater than 5 x Base Diameter
                RuleFor(x => x.Height)
                    .Must((dome, height) => height <= 5 * dome.BaseDiameter)
                    .WithMessage("'Height' must be less than 5 x 'Base Diameter'");
            }
        }
        #endregion
    }
}
