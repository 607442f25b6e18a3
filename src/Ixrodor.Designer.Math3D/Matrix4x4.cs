namespace Ixrodor.Designer.Math3D
{
    /// <summary>
    /// Double precision 4x4 matrix (row-major fields, as VectorFactory fills them)
    /// </summary>
    public struct Matrix4x4
    {
        /// <summary>
        /// Field Mij holds row i, column j; a default value is all zeros, not the identity.
        /// </summary>
        public double M11, M12, M13, M14;
        public double M21, M22, M23, M24;
        public double M31, M32, M33, M34;
        public double M41, M42, M43, M44;
    }
}
