namespace Ixrodor.Exchange.Core
{
    /// <summary>
    /// Where an item lies on its parent: sides, corners, direction, placement and position.
    /// </summary>
    public struct TransformLayout
    {
        public LayoutSides? Sides { get; set; }

        public LayoutCorners? Corners { get; set; }

        public Directions3d? Direction { get; set; }

        public LayoutPlacement? Placement { get; set; }

        public LayoutPosition? Position { get; set; }

        public bool IsEmpty()
        {
            return !Sides.HasValue && !Corners.HasValue && !Direction.HasValue && !Placement.HasValue && !Position.HasValue;
        }

        public static bool operator ==(TransformLayout left, TransformLayout right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(TransformLayout left, TransformLayout right)
        {
            return !left.Equals(right);
        }
    }
}
