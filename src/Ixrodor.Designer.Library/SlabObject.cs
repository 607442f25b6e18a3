/*
 * Defines a slab as a building object bounded by four corner points, with one elevation for each
 * corner. Both the points and the elevations fall back to earlier values when unset, so a partly
 * defined slab still yields a full quad. E1 and E3 take E0, E2 takes E1, and E0 takes zero. P1 to
 * P3 take P0, which itself takes BasePoint. The nested validator requires a thickness, elevations
 * within range and at least one point. It then builds the quad from P0 to P3 and accepts it only
 * if it is closed, larger than a point and convex in 2D.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Asm = Ixrodor.Designer.Core.Assemblies;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.Math3D;
using FluentValidation;
using LiteDB;
using DbEntity = Ixrodor.Designer.Data.CustomObjectData;
namespace Ixrodor.Designer.Library
{
    public class SlabObject : BuildingObject
    {
        #region Validator

        private class SlabObjectValidator : AbstractValidator<SlabObject>
        {
            public SlabObjectValidator()
            {
                Include(new BuildingObject.BuildingObjectValidator());
                // Thickness is the only value here that must be set. The elevation rules always
                // run, but the E getters never return null because of their fallbacks.
                RuleFor(x => x.Thickness).MustBeInRangeAndNotEmpty("10mm", "1000m");
                RuleFor(x => x.E0).MustBeInRange("-1000m", "1000m");
                RuleFor(x => x.E1).MustBeInRange("-1000m", "1000m");
                RuleFor(x => x.E2).MustBeInRange("-1000m", "1000m");
                RuleFor(x => x.E3).MustBeInRange("-1000m", "1000m");
                RuleFor(x => x.Points).NotEmpty().WithMessage("Corner points are required");
                // Runs only when points exist. An empty list has already failed the NotEmpty rule
                // above, so it is reported once and not twice.
                RuleFor(x => x.Points).Must((x, y) => x.ValidateSlabFace()).When(x => !x.Points.IsNullOrEmpty()).WithMessage("Corner points form an invalid slab shape");
            }
        }

        #endregion Validator

        public SlabObject()
        {
            ObjectType = CustomObjectTypes.Slab;
        }

        protected SlabObject(DbEntity entity) : base(entity)
        {
        }

        protected SlabObject(CustomObject other)
            : base(other)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();

            using (SuppressEvents())
            {
                Validator = new SlabObjectValidator();
            }
        }

        public new static SlabObject CreateFrom(DbEntity entity)
        {
            return entity == null ? null : new SlabObject(entity);
        }

        public static SlabObject CreateFrom(CustomObject other)
        {
            return other == null ? null : new SlabObject(other);
        }

        public static new SlabObject Fetch(Expression<Func<DbEntity, bool>> criteria)
        {
            return CreateFrom(FetchEntity(criteria)).Do(x => x.MarkClean());
        }

        public static SlabObject Fetch(ObjectId id)
        {
            return Fetch(x => x.id == id);
        }

        public FxValue E0
        {
            // With no start elevation the slab sits at zero, and any unset elevations after it
            // inherit that value, which keeps the slab flat.
            get { return StartElevation ?? FxValue.ZeroDistance; }
            set { StartElevation = value; }
        }

        public FxValue E1
        {
            get { return EndElevation ?? E0; }
            set { EndElevation = value; }
        }

        public FxValue E2
        {
            get { return TopEndElevation ?? E1; }
            set { TopEndElevation = value; }
        }

        public FxValue E3
        {
            get { return TopStartElevation ?? E0; }
            set { TopStartElevation = value; }
        }

        public Vector3 P0
        {
            // The first corner falls back to BasePoint, and every later unset corner collapses
            // onto P0.
            get { return GetPointAt(0) ?? BasePoint; }
            set { SetPointAt(0, value, nameof(P0)); }
        }

        public Vector3 P1
        {
            get { return GetPointAt(1) ?? P0; }
            set { SetPointAt(1, value, nameof(P1)); }
        }

        public Vector3 P2
        {
            get { return GetPointAt(2) ?? P0; }
            set { SetPointAt(2, value, nameof(P2)); }
        }

        public Vector3 P3
        {
            get { return GetPointAt(3) ?? P0; }
            set { SetPointAt(3, value, nameof(P3)); }
        }

        public VerticalAlignment? Alignment
        {
            // An unset alignment reads as Bottom, although the stored option stays null.
            get { return CustomOptions.VerticalAlignment ?? VerticalAlignment.Bottom; }
            set { CustomOptions.VerticalAlignment = value; }
        }

        /// <summary>
        /// Gets the slab face. This means the polyline of
        /// positions of the points. It is assumed that the
        /// points are in a planar order.
        /// </summary>
        private Quad3 GetSlabFace()
        {
            // Fewer than two points gives no face, so ValidateSlabFace fails. With exactly two
            // points, P2 and P3 fall back to P0, and the quad becomes P0, P1, P0, P0.
            if (Points.IsNullOrEmpty() || Points.Count < 2)
            {
                return null;
            }

            return new Quad3(P0, P1, P2, P3);
        }

        protected bool ValidateSlabFace()
        {
            var f = GetSlabFace();
            if (f == null) return false;
            // Every check must pass: the quad must be closed, must not collapse to a point within
            // a tolerance of 1.0, and its 2D projection must be convex.
            return f.IsClosed()
                && !f.IsPoint(1.0)
                && f.To2D().IsConvex();
        }
    }
}
