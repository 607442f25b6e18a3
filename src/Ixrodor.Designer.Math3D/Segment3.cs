using System;

namespace Ixrodor.Designer.Math3D
{
    public class Segment3
    {
        public Segment3(Vector3 a, Vector3 b)
        {
            A = a;
            B = b;
        }

        public Vector3 A { get; }
        public Vector3 B { get; }
        public double Length => A.DistanceTo(B);

        public Vector3 ToVector() => B - A;

        /// <summary>
        /// Direction of the segment in the XY plane (radians, from the X axis)
        /// </summary>
        public double XYAngle() => Math.Atan2(B.Y - A.Y, B.X - A.X);

        /// <summary>
        /// Slope of the segment from the XY plane (radians, positive when B is higher than A)
        /// </summary>
        public double AngleFromXY() => Math.Atan2(B.Z - A.Z, Width());

        /// <summary>
        /// Angle between the directions of the two segments (radians, 0..PI)
        /// </summary>
        public double AngleTo(Segment3 other)
        {
            // Rounding can push the dot product slightly past ±1. The clamp keeps Acos from
            // returning NaN.
            var cos = Vector3.Dot(ToVector().Normalize(), other.ToVector().Normalize());
            return Math.Acos(cos.Clamp(-1, 1));
        }

        /// <summary>
        /// Length projected on the XY plane
        /// </summary>
        public double Width() => A.To2D().DistanceTo(B.To2D());

        /// <summary>
        /// Vertical extent
        /// </summary>
        public double Height() => Math.Abs(B.Z - A.Z);

        public Vector3 MidPoint() => A.Mid(B);

        public Vector3 PointAt(double fraction) => A + ToVector() * fraction;

        public Vector3 PointAtDistance(double distance) => A + ToVector().Normalize() * distance;

        /// <summary>
        /// Projection of the point on the (infinite) line through the segment
        /// </summary>
        public Vector3 Project(Vector3 point) => IsPoint(0) ? A : PointAt(FractionAt(point));

        /// <summary>
        /// Clamped to 0..1, so points past either end map to that end. A zero-length segment
        /// returns A.
        /// </summary>
        public Vector3 ClosestPointTo(Vector3 point) => IsPoint(0) ? A : PointAt(FractionAt(point).Clamp(0, 1));

        public bool Contains(Vector3 point, double tol = MathLib.E_04) => ClosestPointTo(point).DistanceTo(point) <= tol;

        public bool IsPoint(double tol = MathLib.E_04) => Length <= tol;

        public bool IsZero(double tol = MathLib.E_04) => IsPoint(tol);

        public Segment3 ExtendBy(double distance) => new Segment3(A, B + ToVector().Normalize() * distance);

        /// <summary>
        /// Moves both ends outwards by the distance (inwards for a negative one)
        /// </summary>
        public Segment3 ShiftEnds(double distance)
        {
            var d = ToVector().Normalize() * distance;
            return new Segment3(A - d, B + d);
        }

        /// <summary>
        /// A null length keeps the current length. The direction is kept from A.
        /// </summary>
        public Segment3 SetLength(double? length) => new Segment3(A, PointAtDistance(length ?? Length));

        public Segment3 Negate() => new Segment3(B, A);

        /// <summary>
        /// Parallel segment moved in the XY plane by the distance to the right of A→B (to the left for a negative distance):
        /// a bay's sides run clockwise, so a bracket's Offset(-length) lies outside
        /// </summary>
        public Segment3 Offset(double? distance)
        {
            // The XY angle minus 90 degrees points to the right of A→B. Z is unchanged.
            var offset = Vector3.Zero.PolarOffset(distance, XYAngle() - Math.PI / 2);
            return new Segment3(A + offset, B + offset);
        }

        /// <summary>
        /// The segment's vertical extent on the Z axis
        /// </summary>
        public Segment3 ProjectToZ() => new Segment3(new Vector3(0, 0, A.Z), new Vector3(0, 0, B.Z));

        public Segment3 RotateZ(double radians, Vector3 center) => new Segment3(A.RotateZ(radians, center), B.RotateZ(radians, center));

        public Segment3 Translate(double dx, double dy, double dz) => new Segment3(A.Translate(dx, dy, dz), B.Translate(dx, dy, dz));

        public Segment2 To2D() => new Segment2(A.To2D(), B.To2D());

        public static bool AreOverlapping(Segment3 a, Segment3 b) => GetOverlappingSegment(a, b) != null;

        /// <summary>
        /// Common part of two collinear segments; null when they are not collinear or do not meet
        /// </summary>
        public static Segment3 GetOverlappingSegment(Segment3 a, Segment3 b)
        {
            if (a.IsPoint(0))
            {
                return b.Contains(a.A) ? new Segment3(a.A, a.A) : null;
            }
            // Both ends of b must lie within E_04 of a's line. Unlike Segment2, crossing segments
            // give null.
            if (a.Project(b.A).DistanceTo(b.A) > MathLib.E_04 || a.Project(b.B).DistanceTo(b.B) > MathLib.E_04)
            {
                return null;
            }
            var t1 = a.FractionAt(b.A);
            var t2 = a.FractionAt(b.B);
            var from = Math.Max(0, Math.Min(t1, t2));
            var to = Math.Min(1, Math.Max(t1, t2));
            if (from.GT(to))
            {
                return null;
            }
            // Math.Max stops the result from inverting when the tolerant GT let to fall just below
            // from.
            return new Segment3(a.PointAt(from), a.PointAt(Math.Max(from, to)));
        }

        /// <summary>
        /// 0 at A, 1 at B. Divides by the squared length, which is why callers guard with
        /// IsPoint(0).
        /// </summary>
        private double FractionAt(Vector3 point) => Vector3.Dot(point - A, ToVector()) / (Length * Length);
    }
}
