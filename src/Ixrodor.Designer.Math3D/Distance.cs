namespace Ixrodor.Designer.Math3D
{
    public static class Distance
    {
        /// <summary>
        /// Millimetres per inch (25.4), because MathLib lengths are millimetre counts.
        /// </summary>
        public const double INCH_TO_MM = MathLib._1in;
    }
}
