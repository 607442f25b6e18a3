namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Sequential values, not bits. Zero means no toe board.
    /// </summary>
    public enum eToeboardType
    {
        None = 0,
        Steel = 1,
        Wood = 2,
        Alum = 3
    }
}
