namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Bit-style values with 4 unused. This enum has no Flags attribute.
    /// </summary>
    public enum eStairSupportType
    {
        None = 0,
        Ledger = 1,
        Transom = 2,
        GapDeck = 8,
        GapCover = 16
    }
}
