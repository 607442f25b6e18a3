/*
 * Keeps a process-wide registry of units keyed by main symbol, and answers lookups from a symbol
 * or name to a unit, its type, its system or its base unit. The static constructor builds it in a
 * fixed order: base-unit symbols first, then the unit table, whose entries read those symbols,
 * then a flat map from every main and alternate symbol to its scale factor. SetBaseUnits swaps the
 * base-unit map and rebuilds only the unit table. A ScaleFactor converts a value into the unit
 * whose factor is 1.0 for its type (m, m2, m3, kg, N, rad, Pa): 2 ft × 0.3048 = 0.6096 m.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixrodor.Exchange.Core
{
    public static class UnitsHelper
    {
        #region Properties

        /// <summary>
        /// Optional override for GetDisplayUnit. While it is null, display units come from
        /// BaseUnits.
        /// </summary>
        public static Func<UnitType, string> DisplayUnitFunc;

        /// <summary>
        /// Keyed by each unit's main symbol only. Alternate symbols are not keys here, so a lookup
        /// by alternate symbol has to go through FindUnit or Match.
        /// </summary>
        public static Dictionary<string, MeasureUnit> UnitsTable { get; private set; } = new Dictionary<string, MeasureUnit>();

        /// <summary>
        /// Flat map from every main and alternate symbol to its scale factor. It is built once from
        /// UnitsTable and is not refreshed by SetBaseUnits or by later InitUnits calls.
        /// </summary>
        public static Dictionary<string, double> ConversionFactors { get; private set; } = new Dictionary<string, double>();

        public static Dictionary<UnitType, string> BaseUnits { get; private set; } = new Dictionary<UnitType, string>();

        /// <summary>
        /// Fixed metric base symbol per quantity type. Unlike BaseUnits, SetBaseUnits leaves it
        /// unchanged.
        /// </summary>
        public static Dictionary<UnitType, string> MetricUnits { get; private set; } = new Dictionary<UnitType, string>();

        #endregion

        #region Constructors

        /// <summary>
        /// The initializers above run first and create empty dictionaries, which the Init methods
        /// then replace.
        /// </summary>
        static UnitsHelper()
        {
            DisplayUnitFunc = null;

            // The order is required: InitUnits indexes BaseUnits for most entries and would throw
            // KeyNotFoundException without it, and InitScaleFactors walks UnitsTable.
            InitBaseUnits();
            InitUnits();
            InitScaleFactors();
        }

        #endregion

        #region Methods

        static void InitBaseUnits()
        {
            // Temperature, Power, Time and Money get base symbols here, but InitUnits adds no
            // Temperature, Power or Money units.
            MetricUnits = new Dictionary<UnitType, string>();

            MetricUnits[UnitType.Distance] = "m";
            MetricUnits[UnitType.Angle] = "deg";
            MetricUnits[UnitType.Area] = "m2";
            MetricUnits[UnitType.Volume] = "m3";
            MetricUnits[UnitType.Mass] = "kg";
            MetricUnits[UnitType.Force] = "N";
            MetricUnits[UnitType.Power] = "W";
            MetricUnits[UnitType.Pressure] = "Pa";
            MetricUnits[UnitType.Temperature] = "°C";
            MetricUnits[UnitType.Time] = "min";
            MetricUnits[UnitType.Money] = "USD";

            // BaseUnits starts as a copy of the entries, so replacing or editing BaseUnits later
            // does not change MetricUnits.
            BaseUnits = new Dictionary<UnitType, string>(MetricUnits);
        }


        /// <summary>
        /// Rebuilds UnitsTable from scratch, with fixed factors and with base symbols read from the
        /// current BaseUnits. BaseUnits must hold Distance, Area, Volume, Mass, Force, Angle and
        /// Pressure. Because the table is replaced first, a missing key stops the build and leaves
        /// the table partly filled. Add throws ArgumentException on a repeated symbol, so each main
        /// symbol must be unique.
        /// </summary>
        public static void InitUnits()
        {
            UnitsTable = new Dictionary<string, MeasureUnit>();

            #region Distance

            // Distance factors are metres per unit: 1 km = 1000 m and 1 in = 0.0254 m.
            UnitsTable.Add("m", Unit("m", "Meters", 1.0, UnitType.Distance, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Distance]));
            UnitsTable.Add("mm", Unit("mm", "Millimeters", 0.001, UnitType.Distance, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Distance]));
            UnitsTable.Add("cm", Unit("cm", "Centimeters", 0.01, UnitType.Distance, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Distance]));
            UnitsTable.Add("km", Unit("km", "Kilometers", 1000.0, UnitType.Distance, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Distance]));
            UnitsTable.Add("pt", Unit("pt", "Points", 0.00035277777777777776, UnitType.Distance, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Distance]));
            UnitsTable.Add("in", Unit("in", "Inches", 0.0254, UnitType.Distance, UnitSystem.US, baseUnit: BaseUnits[UnitType.Distance], otherSymbols: new string[] { "inches", "inch" }));
            UnitsTable.Add("ft", Unit("ft", "Feet", 0.3048, UnitType.Distance, UnitSystem.US, baseUnit: BaseUnits[UnitType.Distance], otherSymbols: new string[] { "feet", "foot" }));
            UnitsTable.Add("yd", Unit("yd", "Yards", 0.9144, UnitType.Distance, UnitSystem.US, baseUnit: BaseUnits[UnitType.Distance], otherSymbols: new string[] { "yard", "yards" }));
            UnitsTable.Add("mi", Unit("mi", "Miles", 1609.344, UnitType.Distance, UnitSystem.US, baseUnit: BaseUnits[UnitType.Distance]));

            #endregion

            #region Area

            // Area factors are the squares of the linear ones: ft2 = 0.3048 × 0.3048 = 0.09290304
            // m2.
            UnitsTable.Add("m2", Unit("m2", "Square-meters", 1.0, UnitType.Area, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Area], otherSymbols: new string[] { "m^2" }));
            UnitsTable.Add("mm2", Unit("mm2", "Square-millimeters", 0.001 * 0.001, UnitType.Area, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Area], otherSymbols: new string[] { "mm^2" }));
            UnitsTable.Add("cm2", Unit("cm2", "Square-centimeters", 0.01 * 0.01, UnitType.Area, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Area], otherSymbols: new string[] { "cm^2" }));
            UnitsTable.Add("km2", Unit("km2", "Square-kilometers", 1000 * 1000.0, UnitType.Area, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Area], otherSymbols: new string[] { "km^2" }));
            UnitsTable.Add("ha", Unit("ha", "Hectares", 10000.0, UnitType.Area, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Area]));

            UnitsTable.Add("in2", Unit("in2", "Square-inches", 0.0254 * 0.0254, UnitType.Area, UnitSystem.US, baseUnit: BaseUnits[UnitType.Area], otherSymbols: new string[] { "in^2" }));
            UnitsTable.Add("ft2", Unit("ft2", "Square-feet", 0.3048 * 0.3048, UnitType.Area, UnitSystem.US, baseUnit: BaseUnits[UnitType.Area], otherSymbols: new string[] { "ft^2" }));
            UnitsTable.Add("yd2", Unit("yd2", "Square-yards", 0.9144 * 0.9144, UnitType.Area, UnitSystem.US, baseUnit: BaseUnits[UnitType.Area], otherSymbols: new string[] { "yd^2" }));
            UnitsTable.Add("mi2", Unit("mi2", "Square-miles", 1609.344 * 1609.344, UnitType.Area, UnitSystem.US, baseUnit: BaseUnits[UnitType.Area], otherSymbols: new string[] { "mi^2" }));
            UnitsTable.Add("acres", Unit("acres", "Acres", 4046.8253334784155, UnitType.Area, UnitSystem.US, baseUnit: BaseUnits[UnitType.Area]));

            #endregion

            #region Volume

            // Volume factors are the cubes of the linear ones: cm3 = 0.01³ = 0.000001 m3. CC and
            // mil below carry the same factor under their own keys.
            UnitsTable.Add("m3", Unit("m3", "Cubic-meters", 1.0, UnitType.Volume, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Volume], otherSymbols: new string[] { "m^3" }));
            UnitsTable.Add("mm3", Unit("mm3", "Cubic-millimeters", 0.001 * 0.001 * 0.001, UnitType.Volume, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Volume], otherSymbols: new string[] { "mm^3" }));
            UnitsTable.Add("cm3", Unit("cm3", "Cubic-centimeters", 0.01 * 0.01 * 0.01, UnitType.Volume, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Volume], otherSymbols: new string[] { "cm^3" }));
            UnitsTable.Add("CC", Unit("CC", "Cubic-centimeters (liquid)", 0.01 * 0.01 * 0.01, UnitType.Volume, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Volume]));
            UnitsTable.Add("mil", Unit("mil", "Milliliters", 0.000001, UnitType.Volume, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Volume]));
            UnitsTable.Add("l", Unit("l", "Liters", 1.0 * 0.001, UnitType.Volume, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Volume]));

            UnitsTable.Add("in3", Unit("in3", "Cubic-inches", 0.0254 * 0.0254 * 0.0254, UnitType.Volume, UnitSystem.US, baseUnit: BaseUnits[UnitType.Volume], otherSymbols: new string[] { "in^3" }));
            UnitsTable.Add("ft3", Unit("ft3", "Cubic-feet", 0.3048 * 0.3048 * 0.3048, UnitType.Volume, UnitSystem.US, baseUnit: BaseUnits[UnitType.Volume], otherSymbols: new string[] { "ft^3" }));
            UnitsTable.Add("yd3", Unit("yd3", "Cubic-yards", 0.9144 * 0.9144 * 0.9144, UnitType.Volume, UnitSystem.US, baseUnit: BaseUnits[UnitType.Volume], otherSymbols: new string[] { "yd^3" }));
            UnitsTable.Add("gal", Unit("gal", "Gallon", 0.003785412, UnitType.Volume, UnitSystem.US, baseUnit: BaseUnits[UnitType.Volume]));

            #endregion

            #region Mass

            // Without a baseUnit argument, Unit sets BaseUnitSymbol to the unit's own symbol, so
            // kg, N, rad and Pa name themselves as base. That matches BaseUnits only while
            // BaseUnits keeps those symbols.
            UnitsTable.Add("kg", Unit("kg", "Kilograms", 1.0, UnitType.Mass, UnitSystem.Metric));
            UnitsTable.Add("g", Unit("g", "Grams", 0.001, UnitType.Mass, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Mass]));
            UnitsTable.Add("ton", Unit("ton", "Tonnes (Metric)", 1000.0, UnitType.Mass, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Mass]));

            UnitsTable.Add("lb", Unit("lb", "Pounds", 0.45359237, UnitType.Mass, UnitSystem.US, baseUnit: BaseUnits[UnitType.Mass], otherSymbols: new string[] { "lbs" }));
            UnitsTable.Add("oz", Unit("oz", "Ounces", 0.028349523125, UnitType.Mass, UnitSystem.US, baseUnit: BaseUnits[UnitType.Mass]));
            UnitsTable.Add("tn", Unit("tn", "Tons (short)", 907.18474, UnitType.Mass, UnitSystem.US, baseUnit: BaseUnits[UnitType.Mass]));

            #endregion

            #region Force
            UnitsTable.Add("N", Unit("N", "Newtons", 1.0, UnitType.Force, UnitSystem.Metric));
            UnitsTable.Add("kN", Unit("kN", "Kilo-Newtons", 1000.0, UnitType.Force, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Force]));
            UnitsTable.Add("kgf", Unit("kgf", "Kilogram-force", 9.80665, UnitType.Force, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Force]));

            UnitsTable.Add("lbf", Unit("lbf", "Pound-force", 4.44822162, UnitType.Force, UnitSystem.US, baseUnit: BaseUnits[UnitType.Force]));
            UnitsTable.Add("kip", Unit("kip", "Kilo-pound-force", 4448.22162, UnitType.Force, UnitSystem.US, baseUnit: BaseUnits[UnitType.Force], otherSymbols: new string[] { "kips" }));

            #endregion

            #region Angle

            // Angle factors are radians per unit: deg = 2π / 360 ≈ 0.0174533.
            UnitsTable.Add("rad", Unit("rad", "Radians", 1.0, UnitType.Angle, UnitSystem.Metric));
            UnitsTable.Add("deg", Unit("deg", "Degrees", 2 * Math.PI / 360, UnitType.Angle, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Angle]));
            UnitsTable.Add("grad", Unit("grad", "Gradians", 0.01570797, UnitType.Angle, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Angle]));
            UnitsTable.Add("min", Unit("min", "Minutes", 0.0002908881, UnitType.Angle, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Angle]));
            UnitsTable.Add("sec", Unit("sec", "Seconds", 4.848135e-06, UnitType.Angle, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Angle]));
            UnitsTable.Add("rev", Unit("rev", "Revolutions", 6.283184, UnitType.Angle, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Angle]));

            #endregion

            #region Pressure

            UnitsTable.Add("Pa", Unit("Pa", "Pascals", 1.0, UnitType.Pressure, UnitSystem.Metric));
            UnitsTable.Add("kPa", Unit("kPa", "Kilo Pascals", 1000.0, UnitType.Pressure, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Pressure]));
            // This unit has the same 1000 factor as kPa. Its slash and caret spellings reach
            // ConversionFactors and Match, but they are not UnitsTable keys.
            UnitsTable.Add("kN_m2", Unit("kN_m2", "Kilo-Newtons per square meter ", 1000.0, UnitType.Pressure, UnitSystem.Metric, baseUnit: BaseUnits[UnitType.Pressure],
                otherSymbols: new string[] { "kN/m^2", "kN_m^2", "kN/m2" }));

            UnitsTable.Add("psf", Unit("psf", "Pound-force per square foot", 47.88010820904455, UnitType.Pressure, UnitSystem.US, baseUnit: BaseUnits[UnitType.Pressure]));
            UnitsTable.Add("psi", Unit("psi", "Pound-force per square inch", 6894.744825494008, UnitType.Pressure, UnitSystem.US, baseUnit: BaseUnits[UnitType.Pressure]));
            UnitsTable.Add("ksi", Unit("ksi", "Kilo-pounds per square inch", 6894744.825494008, UnitType.Pressure, UnitSystem.US, baseUnit: BaseUnits[UnitType.Pressure]));

            #endregion
        }


        /// <summary>
        /// Builds the symbol-to-factor map by adding each unit's main symbol, then each of its
        /// alternate symbols with the same factor.
        /// </summary>
        static void InitScaleFactors()
        {
            ConversionFactors = new Dictionary<string, double>();

            foreach (var kvp in UnitsTable)
            {
                ConversionFactors.Add(kvp.Key, kvp.Value.ScaleFactor);

                //support both new style "m^2" and old style "m2" syntax
                if (!kvp.Value.OtherSymbols.IsNullOrEmpty())
                {
                    // Add throws ArgumentException if an alternate symbol repeats any key already
                    // added, so alternate symbols must be unique across all units and main
                    // symbols.
                    foreach (var otherSymbol in kvp.Value.OtherSymbols)
                        ConversionFactors.Add(otherSymbol, kvp.Value.ScaleFactor);
                }
            }
        }

        /// <summary>
        /// Stores the given dictionary itself rather than a copy, so the caller's later edits show
        /// through. It must hold every type InitUnits reads, or the rebuild throws part way.
        /// ConversionFactors keeps the old entries.
        /// </summary>
        public static void SetBaseUnits(Dictionary<UnitType, string> baseUnits)
        {
            BaseUnits = baseUnits;
            InitUnits();
        }

        /// <summary>
        /// Tests the main symbol, then the name, then each alternate symbol with IsEqual. A null,
        /// empty or whitespace query returns false.
        /// </summary>
        public static bool Match(this MeasureUnit unit, string symbolOrName)
        {
            if (symbolOrName.IsNullOrWhiteSpace())
                return false;

            return unit.Symbol.IsEqual(symbolOrName) ||
                unit.Name.IsEqual(symbolOrName) ||
                (!unit.OtherSymbols.IsNullOrEmpty() && unit.OtherSymbols.Any(x => x.IsEqual(symbolOrName)));
        }

        /// <summary>
        /// Resolves a unit in three passes over the table: a match on main symbol, then on name,
        /// then through Match, where only alternate symbols can still add a hit. A symbol match
        /// therefore wins over a name match on another unit. Example: "kips" matches no symbol or
        /// name and is found in the third pass as kip. Returns null for blank or unknown input.
        /// </summary>
        public static MeasureUnit? FindUnit(string symbolOrName)
        {
            if (symbolOrName.IsNullOrWhiteSpace())
                return null;

            // Any "ft-in" inside the text becomes "ft", so a feet-and-inches label resolves to the
            // feet unit.
            symbolOrName = symbolOrName.Replace("ft-in", "ft");
            // Lifting the values to nullable lets FirstOrDefault return null when nothing matches,
            // instead of a default MeasureUnit that could pass for a real unit.
            var units = UnitsTable.Values.Cast<MeasureUnit?>();

            var value = units.FirstOrDefault(x => x.Value.Symbol.IsEqual(symbolOrName));

            if (!value.HasValue)
            {
                value = units.FirstOrDefault(x => x.Value.Name.IsEqual(symbolOrName));

                if (!value.HasValue)
                {
                    value = units.FirstOrDefault(x => x.Value.Match(symbolOrName));
                }
            }

            return value;
        }

        /// <summary>
        /// Returns a new list on each call. The list is empty for a type with no table entries,
        /// such as Temperature.
        /// </summary>
        public static List<MeasureUnit> GetUnitsOfType(UnitType unitType)
        {
            return UnitsTable.Values.Where(x => x.UnitType == unitType).ToList();
        }


        /// <summary>
        /// A type missing from BaseUnits, or a base symbol that is not a UnitsTable key (as for
        /// Temperature, Power or Money), throws KeyNotFoundException instead of returning null.
        /// </summary>
        public static MeasureUnit? GetBaseUnit(UnitType unitType)
        {
            return UnitsTable[BaseUnits[unitType]];
        }

        public static MeasureUnit? GetBaseUnit(MeasureUnit unit)
        {
            return GetBaseUnit(unit.UnitType);
        }


        /// <summary>
        /// Returns null for blank or unrecognised input. Otherwise it gives the base unit for the
        /// found unit's type and throws as the UnitType overload does.
        /// </summary>
        public static MeasureUnit? GetBaseUnit(this string symbolOrName)
        {
            if (symbolOrName.IsNullOrWhiteSpace())
                return null;

            var unit = FindUnit(symbolOrName);

            if (!unit.HasValue)
                return null;

            return GetBaseUnit(unit.Value.UnitType);
        }

        /// <summary>
        /// Blank input returns null, but non-blank unknown input returns an empty string. The
        /// result comes from BaseUnits and not from the unit's own BaseUnitSymbol field.
        /// </summary>
        public static string GetBaseUnitSymbol(this string symbolOrName)
        {
            if (symbolOrName.IsNullOrWhiteSpace())
                return null;

            var unit = FindUnit(symbolOrName);

            if (!unit.HasValue)
                return string.Empty;

            return BaseUnits[unit.Value.UnitType];
        }

        /// <summary>
        /// "ft-in" is answered directly as Distance. Other input goes through FindUnit, and blank
        /// or unknown input gives null.
        /// </summary>
        public static UnitType? GetUnitType(this string symbolOrName)
        {
            if (symbolOrName.IsNullOrWhiteSpace())
                return null;
            if (symbolOrName.IsEqual("ft-in"))
                return UnitType.Distance;

            var unit = FindUnit(symbolOrName);

            if (!unit.HasValue)
                return null;

            return unit.Value.UnitType;
        }

        /// <summary>
        /// Handles input like GetUnitType: "ft-in" is US, and blank or unknown input gives null.
        /// </summary>
        public static UnitSystem? GetUnitSystem(string symbolOrName)
        {
            if (symbolOrName.IsNullOrWhiteSpace())
                return null;
            if (symbolOrName.IsEqual("ft-in"))
                return UnitSystem.US;

            var unit = FindUnit(symbolOrName);

            if (!unit.HasValue)
                return null;

            return unit.Value.UnitSystem;
        }

        /// <summary>
        /// The override's answer is used unless the override is unset or returns null. Example:
        /// with no override, Distance gives "m". A type missing from BaseUnits throws
        /// KeyNotFoundException.
        /// </summary>
        public static string GetDisplayUnit(UnitType value)
        {
            return DisplayUnitFunc?.Invoke(value) ?? BaseUnits[value];
        }
        #endregion

        #region Func

        /// <summary>
        /// Builds a unit record. When baseUnit is null or empty, the unit becomes its own base.
        /// otherSymbols stays null when it is not given, which InitScaleFactors and Match both
        /// check for.
        /// </summary>
        internal static MeasureUnit Unit(string symbol, string name, double scaleFactor, UnitType unitType, UnitSystem system, string baseUnit = "", string[] otherSymbols = null)
        {
            var result = new MeasureUnit() { Name = name, Symbol = symbol, ScaleFactor = scaleFactor, UnitType = unitType, UnitSystem = system, OtherSymbols = otherSymbols };

            if (baseUnit.IsNullOrEmpty())
                result.BaseUnitSymbol = symbol;
            else
                result.BaseUnitSymbol = baseUnit;

            return result;
        }
        #endregion
    }
}
