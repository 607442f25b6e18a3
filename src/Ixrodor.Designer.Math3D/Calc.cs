namespace Ixrodor.Designer.Math3D
{
    public static class Calc
    {
        /// <summary>
        /// Computes sqrt(a² + b²) through MathLib, so 3 and 4 give 5.
        /// </summary>
        public static double Hypotenuse(double a, double b) => MathLib.Hypotenuse(a, b);
    }
}
