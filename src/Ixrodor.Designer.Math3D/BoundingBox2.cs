namespace Ixrodor.Designer.Math3D
{
    public struct BoundingBox2
    {
        /// <summary>
        /// Stores the corners as given; nothing checks that Min ≤ Max.
        /// </summary>
        public BoundingBox2(Vector2 min, Vector2 max)
        {
            Min = min;
            Max = max;
        }

        public Vector2 Min { get; }
        public Vector2 Max { get; }
    }
}
