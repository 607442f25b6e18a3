using System;

namespace Ixrodor.Designer.Math3D
{
    public static class Vector3Ext
    {
        public static Vector3 EmptyValue => VectorFactory.CreateEmptyVector3();

        /// <summary>
        /// Each coordinate is tested on its own by Eq. This is not a distance check such as IsZero
        /// makes on a length.
        /// </summary>
        public static bool IsEqual(this Vector3 a, Vector3 b, double tol = MathLib.E_04) => a.X.Eq(b.X, tol) && a.Y.Eq(b.Y, tol) && a.Z.Eq(b.Z, tol);

        public static Vector3 Mid(this Vector3 a, Vector3 b) => (a + b) * 0.5;

        /// <summary>
        /// Moves the point by distance in the XY plane in the direction of zRotation (radians, from the X axis)
        /// </summary>
        public static Vector3 PolarOffset(this Vector3 point, double? distance, double zRotation)
        {
            // A null distance leaves the point where it is.
            var d = distance ?? 0;
            // Z is kept. E.g. distance 2 at pi/2 adds about (0, 2) to X and Y.
            return new Vector3(point.X + d * Math.Cos(zRotation), point.Y + d * Math.Sin(zRotation), point.Z);
        }

        public static Vector3 Translate(this Vector3 point, double dx, double dy, double dz = 0) => point + new Vector3(dx, dy, dz);

        /// <summary>
        /// A null point starts from EmptyValue, so the result always has a value.
        /// </summary>
        public static Vector3? SetZ(this Vector3? point, double? z) => (point ?? EmptyValue).SetZ(z);

        // plain function form: called as To2D(point) after using static
        public static Vector2 To2D(Vector3 point) => point.To2D();
    }
}
