namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Power-of-two values, but this enum has no Flags attribute.
    /// </summary>
    public enum eStairwayLandingType
    {
        None = 0,
        StandardBay = 1,
        SideBracket = 2,
        InBayLandingDeck = 4,
        BuiltinLandingDeck = 8
    }
}
