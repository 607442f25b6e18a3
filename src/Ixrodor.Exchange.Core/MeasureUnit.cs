/*
 * Describes one measurement unit: its system, type, name, main and other symbols, base unit
 * symbol, and the scale factor that Convert multiplies and divides by.
 */
using Newtonsoft.Json;

namespace Ixrodor.Exchange.Core
{
    public struct MeasureUnit : IMeasureUnit
    {
        public UnitSystem UnitSystem { get; set; }
        public UnitType UnitType { get; set; }

        public string Name { get; set; }

        public string Symbol { get; set; }

        public double ScaleFactor { get; set; }

        public string BaseUnitSymbol { get; set; }

        public string[] OtherSymbols { get; set; }
    }
}
