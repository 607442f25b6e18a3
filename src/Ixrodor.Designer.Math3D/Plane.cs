namespace Ixrodor.Designer.Math3D
{
    /// <summary>
    /// Plane of points p with Dot(Normal, p) + D = 0
    /// </summary>
    public struct Plane
    {
        public Plane(Vector3 normal, double d)
        {
            Normal = normal;
            D = d;
        }

        public Vector3 Normal { get; }
        public double D { get; }

        public static Plane CreateFromVertices(Vector3 a, Vector3 b, Vector3 c)
        {
            // The normal follows the right-hand rule on a, b, c, so swapping b and c flips it.
            var normal = Vector3.Cross(b - a, c - a).Normalize();
            // D is chosen so that a satisfies Dot(Normal, p) + D = 0.
            return new Plane(normal, -Vector3.Dot(normal, a));
        }

        /// <summary>
        /// tol is a distance only while Normal has unit length.
        /// </summary>
        public bool Contains(Vector3 point, double tol = MathLib.E_04) => (Vector3.Dot(Normal, point) + D).Is0(tol);

        public Plane SetD(double d) => new Plane(Normal, d);
    }
}
