using System;
using System.Collections.Generic;
using System.Globalization;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Core
{
    /// <summary>
    /// The units values are shown in, per unit type. The host points DisplayUnitFunc and
    /// DisplaySmallUnitFunc at the user's unit options; without them (or where the options
    /// have no unit) the defaults of the local unit system apply.
    /// </summary>
    public static class DisplayUnits
    {
        // the defaults of UnitOptions.GetDefaults
        private static readonly Dictionary<UnitSystem, Dictionary<UnitType, string>> _displayUnits = new Dictionary<UnitSystem, Dictionary<UnitType, string>>
        {
            [UnitSystem.Metric] = new Dictionary<UnitType, string>
            {
                { UnitType.Distance, "m" }, { UnitType.Angle, "deg" }, { UnitType.Area, "m2" }, { UnitType.Volume, "m3" },
                { UnitType.Mass, "kg" }, { UnitType.Force, "kN" }, { UnitType.Pressure, "kPa" }
            },
            [UnitSystem.US] = new Dictionary<UnitType, string>
            {
                { UnitType.Distance, "ft" }, { UnitType.Angle, "deg" }, { UnitType.Area, "ft2" }, { UnitType.Volume, "ft3" },
                { UnitType.Mass, "lb" }, { UnitType.Force, "kip" }, { UnitType.Pressure, "psf" }
            }
        };

        /// <summary>
        /// Angle and Mass have no small unit here. For those, GetLocalDisplaySmallUnit falls back
        /// to the main display unit.
        /// </summary>
        private static readonly Dictionary<UnitSystem, Dictionary<UnitType, string>> _displaySmallUnits = new Dictionary<UnitSystem, Dictionary<UnitType, string>>
        {
            [UnitSystem.Metric] = new Dictionary<UnitType, string>
            {
                { UnitType.Distance, "cm" }, { UnitType.Area, "cm2" }, { UnitType.Volume, "cm3" }, { UnitType.Force, "N" }, { UnitType.Pressure, "Pa" }
            },
            [UnitSystem.US] = new Dictionary<UnitType, string>
            {
                { UnitType.Distance, "in" }, { UnitType.Area, "in2" }, { UnitType.Volume, "in3" }, { UnitType.Force, "lbf" }, { UnitType.Pressure, "psf" }
            }
        };

        /// <summary>
        /// The unit system of this machine, whose defaults apply where no unit options are set.
        /// </summary>
        public static UnitSystem LocalUnitSystem { get; set; } = RegionInfo.CurrentRegion.IsMetric ? UnitSystem.Metric : UnitSystem.US;

        /// <summary>
        /// When this is unset or returns null, the local defaults below apply.
        /// </summary>
        public static Func<UnitType, string> DisplayUnitFunc { get; set; }

        public static Func<UnitType, string> DisplaySmallUnitFunc { get; set; }

        public static event Action<UnitType, string> DisplayUnitChanged;

        public static event Action<UnitType, string> DisplaySmallUnitChanged;

        public static string GetDisplayUnit(UnitType unitType = UnitType.Distance)
        {
            return DisplayUnitFunc?.Invoke(unitType) ?? GetLocalDisplayUnit(unitType);
        }

        public static string GetLocalDisplayUnit(UnitType unitType = UnitType.Distance)
        {
            // Only Metric and US have entries, so any other LocalUnitSystem throws here. A type
            // missing from the table falls back to the registered base unit.
            return _displayUnits[LocalUnitSystem].GetValueOrDefault(unitType) ?? UnitsHelper.BaseUnits.GetValueOrDefault(unitType);
        }

        public static string GetLocalDisplaySmallUnit(UnitType unitType = UnitType.Distance)
        {
            // Where there is no small unit, the display unit is used, e.g. a US Angle gives "deg".
            return _displaySmallUnits[LocalUnitSystem].GetValueOrDefault(unitType) ?? GetLocalDisplayUnit(unitType);
        }

        public static void SetDefaultDisplayUnits(UnitSystem unitSystem, Dictionary<UnitType, string> units)
        {
            // This changes the shared defaults for every later lookup. Only Metric and US are
            // accepted.
            SetDefaults(_displayUnits[unitSystem], units);
        }

        public static void SetDefaultDisplaySmallUnits(UnitSystem unitSystem, Dictionary<UnitType, string> units)
        {
            SetDefaults(_displaySmallUnits[unitSystem], units);
        }

        private static void SetDefaults(Dictionary<UnitType, string> defaults, Dictionary<UnitType, string> units)
        {
            foreach (var unit in units)
            {
                // Null or empty entries leave the current default in place. Types not yet in the
                // table are added.
                if (!unit.Value.IsNullOrEmpty())
                    defaults[unit.Key] = unit.Value;
            }
        }

        /// <summary>
        /// Formats a value in internal units as a formula in the given unit.
        /// </summary>
        public static string ToFormula(double? value, string unitSymbol, int? dec = null)
        {
            return FormulaHelper.ToFormula(value, unitSymbol, dec);
        }

        /// <summary>
        /// Formats a value in internal units as a formula in the display unit of its type.
        /// </summary>
        public static string ToFormula(double value, UnitType unitType)
        {
            return FormulaHelper.ToFormula(value, GetDisplayUnit(unitType));
        }

        /// <summary>
        /// A distance (mm) as a formula in the display unit.
        /// </summary>
        public static string ToDistanceFx(double value)
        {
            // Distances are always formatted to three decimals.
            return ToFormula(value, GetDisplayUnit(UnitType.Distance), 3);
        }
    }
}
