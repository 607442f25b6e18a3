/*
 * Offset target codes 0 to 10; Top is an alias of Frame (5), and None sits at 6.
 */
namespace Ixrodor.Designer.LegacyData
{
    public enum eOffsetElementType
    {
        Level = 0,
        Legs = 1,
        DeckLevel = 2,
        Verticals = 3,
        Ledgers = 4,
        Frame = 5,
        Top = Frame,
        None = 6,
        Stair = 7,
        StairShelf = 8,
        Boiler = 9,
        Bracket = 10
    }
}
