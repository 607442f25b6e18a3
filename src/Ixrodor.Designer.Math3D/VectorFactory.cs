/*
 * Static helpers that build 2-, 3- and 4-component vectors with every component set to
 * Double.Epsilon, and a 4x4 rotation matrix from a quaternion's components.
 */
using System;

namespace Ixrodor.Designer.Math3D
{
    public static class VectorFactory
    {
        /// <summary>
        /// Double.Epsilon is the smallest positive double, so these vectors compare greater than
        /// zero rather than equal to it.
        /// </summary>
        public static Vector2 CreateEmptyVector2()
        {
            return new Vector2(Double.Epsilon, Double.Epsilon);
        }

        public static Vector3 CreateEmptyVector3()
        {
            return new Vector3(Double.Epsilon, Double.Epsilon, Double.Epsilon);
        }

        public static Vector4 CreateEmptyVector4()
        {
            return new Vector4(Double.Epsilon, Double.Epsilon, Double.Epsilon, Double.Epsilon);
        }

        public static Matrix4x4 CreateRotation(Quaternion quaternion)
        {
            // Compute rotation matrix.
            Matrix4x4 returnValue;

            // Each squared and cross product is computed once and reused below; the formula
            // assumes a unit-length quaternion, otherwise the 3x3 block also scales.
            double x2 = quaternion.X * quaternion.X;
            double y2 = quaternion.Y * quaternion.Y;
            double z2 = quaternion.Z * quaternion.Z;
            double xy = quaternion.X * quaternion.Y;
            double zw = quaternion.Z * quaternion.W;
            double zx = quaternion.Z * quaternion.X;
            double yw = quaternion.Y * quaternion.W;
            double yz = quaternion.Y * quaternion.Z;
            double xw = quaternion.X * quaternion.W;
            
            // Example: 90 degrees about Z is (0, 0, 0.7071, 0.7071), giving z2 = zw = 0.5, so M11
            // = 0, M12 = 1, M21 = -1, M22 = 0, M33 = 1.
            returnValue.M11 = 1.0f - 2.0f * (y2 + z2);
            returnValue.M12 = 2.0f * (xy + zw);
            returnValue.M13 = 2.0f * (zx - yw);
            returnValue.M14 = 0.0f;
            
            returnValue.M21 = 2.0f * (xy - zw);
            returnValue.M22 = 1.0f - 2.0f * (z2 + x2);
            returnValue.M23 = 2.0f * (yz + xw);
            returnValue.M24 = 0.0f;
            
            returnValue.M31 = 2.0f * (zx + yw);
            returnValue.M32 = 2.0f * (yz - xw);
            returnValue.M33 = 1.0f - 2.0f * (y2 + x2);
            returnValue.M34 = 0.0f;
            
            // Zero translation and M44 = 1 keep the result a pure rotation in homogeneous form.
            returnValue.M41 = 0.0f;
            returnValue.M42 = 0.0f;
            returnValue.M43 = 0.0f;
            returnValue.M44 = 1.0f;

            return returnValue;
        }
    }
}
