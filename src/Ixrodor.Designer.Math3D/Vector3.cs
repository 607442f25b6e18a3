using System;

namespace Ixrodor.Designer.Math3D
{
    /// <summary>
    /// Mutable struct: setting X, Y or Z on a copy, such as a list item or a property value, leaves
    /// the stored vector as it was. Equality is exact; IsEqual compares with a tolerance.
    /// </summary>
    public struct Vector3 : IEquatable<Vector3>
    {
        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
        /// <summary>
        /// A null z becomes 0, e.g. (1, 2, null) gives (1, 2, 0).
        /// </summary>
        public Vector3(double x, double y, double? z) : this(x, y, z ?? 0) {}

        public static Vector3 Zero => new Vector3(0, 0, 0);

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        #region Operators
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator *(Vector3 v, double f) => new Vector3(v.X * f, v.Y * f, v.Z * f);
        public static Vector3 operator *(double f, Vector3 v) => v * f;
        public static bool operator ==(Vector3 a, Vector3 b) => a.Equals(b);
        public static bool operator !=(Vector3 a, Vector3 b) => !a.Equals(b);
        #endregion

        /// <summary>
        /// Exact compare with no tolerance, so 0.1 + 0.2 does not equal 0.3 here. double.Equals
        /// holds for NaN with NaN, so == holds for two NaN vectors as well.
        /// </summary>
        public bool Equals(Vector3 other) => X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
        public override bool Equals(object obj) => obj is Vector3 other && Equals(other);
        /// <summary>
        /// Built from the same fields as Equals, so equal vectors hash alike. Changing a field of a
        /// vector used as a key changes its hash.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(X, Y, Z);

        public double Magnitude() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public Vector3 Normalize()
        {
            var length = Magnitude();
            // A zero vector comes back unchanged instead of being divided by zero into NaN. E.g.
            // (3, 4, 0) has length 5 and becomes (0.6, 0.8, 0).
            return length == 0 ? this : this * (1 / length);
        }
        /// <summary>
        /// Points from this to point: (1, 1, 0).VectorTo((4, 5, 0)) is (3, 4, 0), so DistanceTo
        /// gives 5.
        /// </summary>
        public Vector3 VectorTo(Vector3 point) => point - this;
        /// <summary>
        /// A zero vector stays zero whatever the distance, because Normalize returns it unchanged.
        /// </summary>
        public Vector3 Along(double distance) => Normalize() * distance;
        public double DistanceTo(Vector3 point) => VectorTo(point).Magnitude();
        public double DistanceTo(Segment3 segment) => DistanceTo(segment.ClosestPointTo(this));
        /// <summary>
        /// Only X and Y are compared; Z is dropped by To2D.
        /// </summary>
        public bool IsXYEqual(Vector3 other, double tol = MathLib.E_04) => To2D().IsEqual(other.To2D(), tol);
        public bool IsZero(double tol = MathLib.E_04) => Magnitude().Is0(tol);
        public Vector2 To2D() => new Vector2(X, Y);
        public Vector3 Translate(Vector3 offset) => this + offset;
        /// <summary>
        /// The Set and Offset methods return a new vector; a null argument keeps the current
        /// coordinate.
        /// </summary>
        public Vector3 OffsetZ(double? dz) => new Vector3(X, Y, Z + (dz ?? 0));
        public Vector3 SetX(double? x) => new Vector3(x ?? X, Y, Z);
        public Vector3 SetY(double? y) => new Vector3(X, y ?? Y, Z);
        public Vector3 SetZ(double? z) => new Vector3(X, Y, z ?? Z);

        /// <summary>
        /// Rotates the point about the vertical axis through the center point (counter-clockwise for positive radians).
        /// </summary>
        public Vector3 RotateZ(double radians, Vector3 center)
        {
            var d = this - center;
            var cos = Math.Cos(radians);
            var sin = Math.Sin(radians);
            // Z is kept. E.g. (1, 0, z) turned by pi/2 about the origin gives (0, 1, z), up to
            // rounding of the cosine.
            return new Vector3(center.X + d.X * cos - d.Y * sin, center.Y + d.X * sin + d.Y * cos, Z);
        }
        public Vector3 Round(int digits = 0) => new Vector3(X.Round(digits), Y.Round(digits), Z.Round(digits));
        public Vector3 RoundBy(double divisor) => new Vector3(X.RoundBy(divisor), Y.RoundBy(divisor), Z.RoundBy(divisor));

        /// <summary>
        /// Removes floating point noise (rounds to <see cref="MathLib.FixRoundingDigits"/> digits)
        /// </summary>
        public Vector3 FixedRound() => new Vector3(X.Fix(), Y.Fix(), Z.Fix());

        /// <summary>
        /// Angle of the vector in the XY plane (radians, from the X axis)
        /// </summary>
        public double XYAngle() => Math.Atan2(Y, X);

        /// <summary>
        /// Unit vector in the XY plane at the given angle (radians, from the X axis)
        /// </summary>
        public Vector3 Direction(double angle) => new Vector3(Math.Cos(angle), Math.Sin(angle), 0);

        internal static double Dot(Vector3 a, Vector3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        /// <summary>
        /// Right-handed: Cross of the X axis (1, 0, 0) with the Y axis (0, 1, 0) gives the Z axis
        /// (0, 0, 1).
        /// </summary>
        internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
    }
}
