namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Format of the design data stored inside a drawing.
    /// </summary>
    public enum DesignDataFileType
    {
        /// <summary>
        /// First member, so it is the value an unassigned field of this enum holds.
        /// </summary>
        Unknown,
        Xml,
        Json,
        LiteDb
    }
}
