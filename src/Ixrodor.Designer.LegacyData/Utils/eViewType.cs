namespace Ixrodor.Designer.LegacyData.Utils
{
    public enum eViewType
    {
        None = 0
    }
}
