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

        /// <summary>
        /// Masks holding every side and every corner, for testing against a combined value.
        /// </summary>
        public static readonly LayoutSides AllLayoutSides = LayoutSides.Front | LayoutSides.Left | LayoutSides.Back | LayoutSides.Right;

        public static readonly LayoutCorners AllLayoutCorners = LayoutCorners.TopLeft | LayoutCorners.TopRight | LayoutCorners.BottomLeft | LayoutCorners.BottomRight;

        /// <summary>
        /// Each shortcut builds a new value with one side or one corner set and every other part
        /// null.
        /// </summary>
        public static TransformLayout L => new TransformLayout { Sides = LayoutSides.Left };
        public static TransformLayout R => new TransformLayout { Sides = LayoutSides.Right };
        public static TransformLayout TL => new TransformLayout { Corners = LayoutCorners.TopLeft };
        public static TransformLayout TR => new TransformLayout { Corners = LayoutCorners.TopRight };
        public static TransformLayout BL => new TransformLayout { Corners = LayoutCorners.BottomLeft };
        public static TransformLayout BR => new TransformLayout { Corners = LayoutCorners.BottomRight };

        /// <summary>
        /// A fresh array on every call, in the order Front, Left, Back, Right, so callers may
        /// change it.
        /// </summary>
        public static LayoutSides[] GetAllLayoutSides() => new[] { LayoutSides.Front, LayoutSides.Left, LayoutSides.Back, LayoutSides.Right };

        /// <summary>
        /// True only when none of the five parts is set, as in default(TransformLayout).
        /// </summary>
        public bool IsEmpty()
        {
            return !Sides.HasValue && !Corners.HasValue && !Direction.HasValue && !Placement.HasValue && !Position.HasValue;
        }

        /// <summary>
        /// This struct overrides neither Equals nor GetHashCode, so ValueType.Equals compares every
        /// part by value.
        /// </summary>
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
