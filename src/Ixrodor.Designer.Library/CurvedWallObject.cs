/*
 * Models a curved wall as a wall whose straight-line Length is the chord of an arc, with a signed
 * Radius kept in CustomOptions. Creation and fetching follow the same pattern as the other
 * building objects: the constructor sets the CurvedWall type, and CreateFrom returns null for null
 * input. CenterDistance is computed from Radius and the chord each time it is read. The nested
 * validator adds a rule that the radius can span the chord.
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
    public class CurvedWallObject : WallObject
    {
        public CurvedWallObject() : base()
        {
            ObjectType = CustomObjectTypes.CurvedWall;
        }

        protected CurvedWallObject(CustomObjectData entity) : base(entity)
        {
        }

        protected CurvedWallObject(CustomObject other) : base(other)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            using (SuppressEvents())
            {
                Validator = new CurvedWallObjectValidator();
            }
        }

        public static CurvedWallObject CreateFrom(CustomObjectData entity)
        {
            if (entity != null) return new CurvedWallObject(entity);
            return null;
        }

        public static CurvedWallObject CreateFrom(CustomObject other)
        {
            if (other != null) return new CurvedWallObject(other);
            return null;
        }

        public static CurvedWallObject Fetch(Expression<Func<CustomObjectData, bool>> criteria)
        {
            return CreateFrom(FetchEntity(criteria)).Do(x => x.MarkClean());
        }

        public static CurvedWallObject Fetch(ObjectId id)
        {
            return Fetch(x => x.id == id);
        }

        /// <summary>
        /// The Straight Line distance between the Start and End Points
        /// </summary>
        public FxValue? ChordLength { get => Length; set { Length = value; RaisePropertiesChanged("ChordLength"); } }

        /// <summary>
        /// Setting Radius announces CenterDistance, because that derived value depends on it.
        /// </summary>
        public FxValue? Radius { get => CustomOptions.Radius; set { CustomOptions.Radius = value; RaisePropertiesChanged("CenterDistance"); } }

        /// <summary>
        /// Perpendicular Distance of the Chord to the center Point of the curve
        /// </summary>
        public double CenterDistance 
        { 
            get
            {
                // A missing or zero radius means no curvature, so the offset is 0.
                if (Radius.IsNullOrEmptyOrZero()) return 0;
                // The offset is |R| minus sqrt(R² − (L/2)²), signed by R. For example, R 5000 with
                // chord 6000 gives 5000 − 4000 = 1000, and R −5000 gives −1000. A radius below
                // half the chord would make the root undefined, which the validator rule rejects.
                return (MathLib.Abs(Radius.Result(0))-Math.Sqrt(MathLib.Pow(Radius.Result(0), 2)-MathLib.Pow(Length.Result(0) / 2, 2))) * MathLib.Sign(Radius.Result(0), 0.0001);
            } 
            set 
            { 
            } 
        }

        #region CurvedWallObjectValidator
        private class CurvedWallObjectValidator : AbstractValidator<CurvedWallObject>
        {
            public CurvedWallObjectValidator()
            {
                Include(new WallObjectValidator());
                // Only the magnitude is checked, so a 6000 chord accepts any radius of 3000 or
                // more, or −3000 or less.
                RuleFor(x => x.Radius).Must((x, y) => MathLib.Abs(x.Radius.Result(0)) >= x.Length.Result(0) / 2).WithMessage("'Radius' absolute value must be greater than or equal to half the 'Chord Length'");
            }
        }
        #endregion
    }
}
