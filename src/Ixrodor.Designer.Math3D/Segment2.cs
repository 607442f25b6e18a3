using System;

namespace Ixrodor.Designer.Math3D
{
    public class Segment2
    {
        public Segment2(Vector2 a, Vector2 b)
        {
            A = a;
            B = b;
        }

        public Vector2 A { get; }
        public Vector2 B { get; }
        public double Length => A.DistanceTo(B);

        /// <summary>
        /// Unit vector from A to B
        /// </summary>
        public Vector2 Direction() => A.VectorTo(B).Normalize();

        /// <summary>
        /// Angle of the segment (radians) from the X axis, or from the reference segment when given;
        /// an angle within degreesTol of zero is returned as zero
        /// </summary>
        public double Angle(Segment2 reference = null, double degreesTol = 0)
        {
            if (reference != null)
            {
                return reference.SignedAngleTo(this, degreesTol);
            }
            var angle = Math.Atan2(B.Y - A.Y, B.X - A.X);
            return MathLib.Angles.IsZero(angle, degreesTol) ? 0 : angle;
        }

        /// <summary>
        /// Turn from this direction to the other's (radians, counter-clockwise positive, -PI..PI);
        /// a turn within degreesTol of zero is returned as zero
        /// </summary>
        public double SignedAngleTo(Segment2 other, double degreesTol = 0)
        {
            var d1 = Direction();
            var d2 = other.Direction();
            var angle = Math.Atan2(Vector2.Cross(d1, d2), Vector2.Dot(d1, d2));
            return MathLib.Angles.IsZero(angle, degreesTol) ? 0 : angle;
        }

        /// <summary>
        /// Angle between the directions of the two segments (radians, 0..PI)
        /// </summary>
        public double AngleTo(Segment2 other) => Math.Abs(SignedAngleTo(other));

        /// <summary>
        /// Fraction along A→B of the point's projection on the line
        /// </summary>
        public double FractionAt(Vector2 point) => Vector2.Dot(point - A, B - A) / (Length * Length);

        /// <summary>
        /// Projection of the point on the (infinite) line through the segment
        /// </summary>
        public Vector2 Project(Vector2 point) => IsPoint(0) ? A : PointAtFraction(FractionAt(point));

        /// <summary>
        /// The fraction is clamped to 0..1, so a point beyond an end maps to that end. A
        /// zero-length segment returns A.
        /// </summary>
        public Vector2 ClosestPointTo(Vector2 point) => IsPoint(0) ? A : PointAtFraction(FractionAt(point).Clamp(0, 1));

        public Segment2 ShortestLineTo(Vector2 point) => new Segment2(ClosestPointTo(point), point);

        /// <summary>
        /// Tests distance to the finite segment, not to its line.
        /// </summary>
        public bool Contains(Vector2 point, double tol = MathLib.E_04) => ClosestPointTo(point).DistanceTo(point) <= tol;

        public bool Contains(Segment2 other, double tol = MathLib.E_04) => Contains(other.A, tol) && Contains(other.B, tol);

        /// <summary>
        /// Not clamped to the segment. For zero length Normalize returns the zero vector, so the
        /// result is A.
        /// </summary>
        public Vector2 PointAtDistance(double distance) => A + Direction() * distance;

        public bool IsPoint(double tol = MathLib.E_04) => Length <= tol;

        /// <summary>
        /// A negative distance shortens from B. A zero-length segment is unchanged.
        /// </summary>
        public Segment2 ExtendBy(double distance) => new Segment2(A, B + Direction() * distance);

        public Segment2 ExtendEnds(double start, double end) => new Segment2(A - Direction() * start, B + Direction() * end);

        /// <summary>
        /// Crossing point of the two segments (of their lines when extend is true); null when parallel or apart
        /// </summary>
        public Vector2? IntersectionWith(Segment2 other, bool extend)
        {
            var r = B - A;
            var s = other.B - other.A;
            // The cross product of the two directions is near zero when they are parallel.
            // Collinear overlapping segments also return null here.
            var denom = Vector2.Cross(r, s);
            if (denom.Is0(1e-12))
            {
                return null;
            }
            // t runs along this segment and u along the other. For example, (0,0)-(2,0) and
            // (1,-1)-(1,1) give denom 4, t = u = 0.5, and the point (1,0).
            var t = Vector2.Cross(other.A - A, s) / denom;
            var u = Vector2.Cross(other.A - A, r) / denom;
            if (!extend && (!t.IsWithin(0, 1) || !u.IsWithin(0, 1)))
            {
                return null;
            }
            return A + r * t;
        }

        public Segment2 Negate() => new Segment2(B, A);

        /// <summary>
        /// Parallel segment at the distance to the left of A→B (to the right for a negative distance)
        /// </summary>
        public Segment2 Offset(double distance)
        {
            var d = Direction();
            // (-d.Y, d.X) is the direction turned 90 degrees counter-clockwise, which is the left
            // side.
            var offset = new Vector2(-d.Y, d.X) * distance;
            return new Segment2(A + offset, B + offset);
        }

        public Segment2 SetA(Vector2 a) => new Segment2(a, B);
        public Segment2 SetB(Vector2 b) => new Segment2(A, b);
        public Segment3 To3D(double z) => new Segment3(A.To3D(z), B.To3D(z));

        /// <summary>
        /// True when both ends of b lie within tol of the line through a
        /// </summary>
        public static bool AreCollinear(Segment2 a, Segment2 b, double tol) => a.Project(b.A).DistanceTo(b.A) <= tol && a.Project(b.B).DistanceTo(b.B) <= tol;

        /// <summary>
        /// Common part of two collinear segments, or the crossing point (as a zero length segment) of two others; null when they do not meet
        /// </summary>
        public static Segment2 GetOverlappingSegment(Segment2 a, Segment2 b)
        {
            if (a.IsPoint(0))
            {
                return b.Contains(a.A) ? new Segment2(a.A, a.A) : null;
            }
            if (!AreCollinear(a, b, MathLib.E_04))
            {
                var point = a.IntersectionWith(b, false);
                return point == null ? null : new Segment2(point.Value, point.Value);
            }
            // Fractions of b's ends along a, clipped to a's 0..1. For example, a (0,0)-(4,0) and b
            // (2,0)-(6,0) give 0.5..1, which is (2,0)-(4,0).
            var t1 = a.FractionAt(b.A);
            var t2 = a.FractionAt(b.B);
            var from = Math.Max(0, Math.Min(t1, t2));
            var to = Math.Min(1, Math.Max(t1, t2));
            if (from.GT(to))
            {
                return null;
            }
            // GT compares with a tolerance, so to may sit just below from. Math.Max stops the
            // result from inverting.
            return new Segment2(a.PointAtFraction(from), a.PointAtFraction(Math.Max(from, to)));
        }

        private Vector2 PointAtFraction(double fraction) => A + (B - A) * fraction;
    }
}
