namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Only two groups exist, and Internal is stored as 2000.
    /// </summary>
    public enum eMaterialGroup
    {
        Others = 0,
        Internal = 2000
    }
}
