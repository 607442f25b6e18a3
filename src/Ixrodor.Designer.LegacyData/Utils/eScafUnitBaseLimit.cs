namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Sequential values from 0 to 10. These are not bits and should not be combined.
    /// </summary>
    public enum eScafUnitBaseLimit
    {
        None = 0,
        BaseJack = 1,
        VerticalBottom = 2,
        FirstNode = 3,
        BaseLevel = 4,
        FirstDeck = 5,
        Stair = 6,
        Boiler = 7,
        Bridle = 8,
        Bracket = 9,
        Ladder = 10
    }
}
