namespace Ixrodor.Designer.Core
{
    /// <summary>
    /// Alignment of content on a bay: a side, a corner (two sides) or the centre.
    /// Sides have the bits of eSide; corner names join two eSide names with '_'.
    /// </summary>
    public enum eContentAlignment
    {
        None = 0,
        Front = 1,
        Left = 2,
        Back = 4,
        Right = 8,
        Left_Front = Left | Front,
        Front_Right = Front | Right,
        Back_Left = Back | Left,
        Right_Back = Right | Back,
        /// <summary>
        /// Center has its own bit, so it never equals a side or corner combination.
        /// </summary>
        Center = 16,

        /// <summary>
        /// These aliases share values with the names above, so ToString of such a value may give
        /// either name.
        /// </summary>
        Top = Front,
        Bottom = Back,
        TopLeft = Left_Front,
        TopRight = Front_Right,
        BottomLeft = Back_Left,
        BottomRight = Right_Back
    }
}
