using System;

namespace Ixrodor.Designer.Math3D
{
    public struct Vector2 : IEquatable<Vector2>
    {
        public Vector2(double x, double y)
        {
            X = x;
            Y = y;
        }
        /// <summary>
        /// A null coordinate becomes 0.
        /// </summary>
        public Vector2(double? x, double? y) : this(x ?? 0, y ?? 0) {}

        public double X { get; set; }
        public double Y { get; set; }

        #region Operators
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);
        public static Vector2 operator *(Vector2 v, double f) => new Vector2(v.X * f, v.Y * f);
        public static Vector2 operator *(double f, Vector2 v) => v * f;
        public static bool operator ==(Vector2 a, Vector2 b) => a.Equals(b);
        public static bool operator !=(Vector2 a, Vector2 b) => !a.Equals(b);
        #endregion

        /// <summary>
        /// Exact comparison; IsEqual compares with a tolerance.
        /// </summary>
        public bool Equals(Vector2 other) => X.Equals(other.X) && Y.Equals(other.Y);
        public override bool Equals(object obj) => obj is Vector2 other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(X, Y);

        public double DistanceTo(Vector2 point) => Math.Sqrt((point.X - X).Sqr() + (point.Y - Y).Sqr());
        /// <summary>
        /// Each axis is checked separately, a square box, while IsZero uses radial distance.
        /// </summary>
        public bool IsEqual(Vector2 other, double tol = MathLib.E_04) => X.Eq(other.X, tol) && Y.Eq(other.Y, tol);
        public bool IsZero(double tol = MathLib.E_04) => DistanceTo(new Vector2(0, 0)).Is0(tol);
        public bool IsEmpty() => X.IsEmpty() && Y.IsEmpty();
        public Vector2 Normalize()
        {
            var length = DistanceTo(new Vector2(0, 0));
            // A zero vector is returned unchanged rather than divided by zero, so it yields a zero
            // direction.
            return length == 0 ? this : this * (1 / length);
        }
        public Vector2 VectorTo(Vector2 point) => point - this;
        public Vector2 Translate(Vector2 offset) => this + offset;
        public Vector3 To3D(double z = 0) => new Vector3(X, Y, z);
        public Vector2 SetX(double? x) => new Vector2(x ?? X, Y);
        public Vector2 SetY(double? y) => new Vector2(X, y ?? Y);

        /// <summary>
        /// Moves the point by distance in the direction of angle (radians, from the X axis)
        /// </summary>
        public Vector2 PolarOffset(double? distance, double angle) => new Vector2(X + (distance ?? 0) * Math.Cos(angle), Y + (distance ?? 0) * Math.Sin(angle));

        internal static double Dot(Vector2 a, Vector2 b) => a.X * b.X + a.Y * b.Y;
        /// <summary>
        /// Z component of the 3D cross product; positive when b lies counter-clockwise of a. For
        /// example, (1,0)×(0,1) = 1.
        /// </summary>
        internal static double Cross(Vector2 a, Vector2 b) => a.X * b.Y - a.Y * b.X;
    }
}
