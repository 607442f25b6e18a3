namespace Ixrodor.Designer.Core
{
    /// <summary>
    /// Model type of the legacy data (no values are read by the code).
    /// </summary>
    public enum eModelType
    {
    }
}
