namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Sequential values with 1 unused. These are not bits and should not be combined.
    /// </summary>
    public enum eScafUnitTopLimit
    {
        None = 0,
        TopOfVertical = 2,
        TopNode = 3,
        TopLevel = 4,
        TopDeck = 5,
        TopHorizontal = 6,
        Stair = 7,
        Boiler = 8,
        Bridle = 9,
        Bracket = 10,
        Ladder = 11
    }
}
