namespace Ixrodor.Designer.Core
{
    /// <summary>
    /// Defaults of the older (legacy) data model.
    /// </summary>
    public static class Old_Defaults
    {
        /// <summary>
        /// Flags union for mask tests; the array gives the same four sides in the order Front,
        /// Left, Back, Right for iteration.
        /// </summary>
        public static readonly eSide AllBaySides = eSide.Front | eSide.Left | eSide.Back | eSide.Right;

        public static readonly eSide[] AllBaySidesArray = { eSide.Front, eSide.Left, eSide.Back, eSide.Right };
    }
}
