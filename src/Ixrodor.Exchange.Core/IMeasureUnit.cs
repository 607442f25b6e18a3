/*
 * Describes a unit of measure: its system and quantity type, name, main and alternate symbols,
 * scale factor, and the symbol of its base unit.
 */
namespace Ixrodor.Exchange.Core
{
    public interface IMeasureUnit
    {
        UnitSystem UnitSystem { get; set; }
        UnitType UnitType { get; set; }
        string Name { get; set; }
        string Symbol { get; set; }
        double ScaleFactor { get; set; }

        string BaseUnitSymbol { get; set; }

        string[] OtherSymbols { get; set; }
    }
}
