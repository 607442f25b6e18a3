namespace Ixrodor.Designer.Math3D
{
    public static class Vector2Ext
    {
        /// <summary>
        /// Computed on every read: each access calls VectorFactory again.
        /// </summary>
        public static Vector2 EmptyValue => VectorFactory.CreateEmptyVector2();

        public static Vector2 RoundBy(this Vector2 point, double divisor) => new Vector2(point.X.RoundBy(divisor), point.Y.RoundBy(divisor));
    }
}
