namespace Ixrodor.Designer.Math3D
{
    /// <summary>
    /// Public fields, not properties, so a member of an element can be set in place, e.g. in an
    /// array.
    /// </summary>
    public struct Vector4
    {
        public double X;
        public double Y;
        public double Z;
        public double W;

        public Vector4(double x, double y, double z, double w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }
    }
}
