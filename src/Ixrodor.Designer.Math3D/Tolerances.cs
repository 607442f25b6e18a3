namespace Ixrodor.Designer.Math3D
{
    public static class Tolerances
    {
        /// <summary>
        /// Shared linear tolerance for local comparisons.
        /// </summary>
        public const double LinearLocalTolerance = 0.001;
    }
}
