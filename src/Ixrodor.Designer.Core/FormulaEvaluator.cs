using System;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Core
{
    /// <summary>
    /// Evaluates user formulas; plain numbers are read in the display unit.
    /// </summary>
    public static class FormulaEvaluator
    {
        /// <summary>
        /// The value of a formula in the given unit, or null if it cannot be evaluated.
        /// </summary>
        public static double? Eval(string formula, string unit)
        {
            if (formula.IsNullOrWhiteSpace())
                return null;

            // An unrecognised unit is treated as a distance. A bare number is then read in the
            // distance display unit.
            var unitType = UnitsHelper.GetUnitType(unit) ?? UnitType.Distance;
            return FormulaHelper.Evaluate(formula, DisplayUnits.GetDisplayUnit(unitType), unit);
        }

        /// <summary>
        /// The value of a formula (or number, in the rule's InUnit) in the rule's OutUnit.
        /// Throws when it has no value, units of another type, cannot be evaluated or is out of the rule's range.
        /// </summary>
        public static double? ValidateEval(object value, FormulaValidationRule rule)
        {
            // An FxValue goes through Formula(), so a purely numeric F arrives already in its
            // display form with a unit.
            var formula = value is FxValue fx ? fx.Formula() : value?.ToString();

            if (formula.IsNullOrWhiteSpace())
            {
                // Only an explicit Nullable of true allows a blank value. An unset Nullable counts
                // as required.
                if (rule.Nullable == true)
                    return null;
                throw new ArgumentNullException(nameof(value), "A value is required");
            }

            var unit = FormulaHelper.FindUnitSymbol(formula);
            // Only a unit written in the formula is type-checked. A bare number passes and is read
            // in InUnit.
            if (unit != null && UnitsHelper.GetUnitType(unit) != rule.UnitType)
                throw new ArgumentException($"'{formula}' is not a {rule.UnitType} value", nameof(value));

            var result = FormulaHelper.Evaluate(formula, rule.InUnit, rule.OutUnit);
            if (!result.HasValue)
                throw new FormatException($"'{formula}' is not a valid formula");

            // The range is checked on the result in OutUnit, not in the unit that was typed.
            if (result < rule.MinValue)
                throw new ArgumentOutOfRangeException(nameof(value), result, $"The value must be at least {rule.MinValue}");

            if (result > rule.MaxValue)
                throw new ArgumentOutOfRangeException(nameof(value), result, $"The value must be at most {rule.MaxValue}");

            return result;
        }
    }
}
