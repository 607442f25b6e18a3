namespace Ixrodor.Designer.Math3D
{
    /// <summary>
    /// Plain data; nothing here keeps it normalized.
    /// </summary>
    public struct Quaternion
    {
        public double X;
        public double Y;
        public double Z;
        public double W;
    }
}
