using System;

namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Each corner is named after a side followed by the side before it. ToCorners and ToSides find
    /// corners by these names.
    /// </summary>
    [Flags]
    public enum eCorner
    {
        None = 0,
        /// <summary>
        /// Bit values, so several corners can be combined in one value.
        /// </summary>
        Front_Right = 1,
        Left_Front = 2,
        Back_Left = 4,
        Right_Back = 8,
        /// <summary>
        /// The compass names share values with the side-pair names.
        /// </summary>
        SouthEast = Front_Right,
        SouthWest = Left_Front,
        NorthWest = Back_Left,
        NorthEast = Right_Back
    }
}
