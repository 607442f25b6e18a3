/*
 * Holds the unit type, optional bounds and nullability used to check a formula value, and runs the
 * check through FormulaEvaluator.ValidateEval. The two unit properties fall back to the base unit
 * of UnitType when unset, so a rule built only from a UnitType still has input and output units.
 * Evaluation turns any exception into a caller-chosen fallback value.
 */
namespace Ixrodor.Designer.Core
{
    using System;
    using Exchange.Core;

    public class FormulaValidationRule
    {
        /// <summary>
        /// Default bound, in either direction, applied only to Distance rules built from a
        /// UnitType.
        /// </summary>
        private const double MAXDIST = 1000000;

        public UnitType UnitType { get; set; }

        public double? MinValue { get; set; }

        public double? MaxValue { get; set; }

        public bool? Nullable { get; set; }

        private string _InUnit;
        public string InUnit
        {
            get
            {
                // An unset or empty input unit resolves to the base unit for the current UnitType,
                // so changing UnitType later also changes this value.
                if (_InUnit.IsNullOrEmpty())
                    return UnitsHelper.BaseUnits[UnitType];
                return _InUnit;
            }
            set
            {
                this._InUnit = value;
            }
        }

        private string _OutUnit;
        public string OutUnit
        {
            get
            {
                if (_OutUnit.IsNullOrEmpty())
                    return UnitsHelper.BaseUnits[UnitType];
                return _OutUnit;
            }
            set
            {
                this._OutUnit = value;
            }
        }

        /// <summary>
        /// Defaults to Distance but sets no bounds, unlike the UnitType constructor.
        /// </summary>
        public FormulaValidationRule()
        {
            this.UnitType = UnitType.Distance;
        }

        public FormulaValidationRule(UnitType unitType, double? min = null, double? max = null, bool? nullable = null)
        {
            this.UnitType = unitType;
            // For Distance with no min given, the bound becomes -1,000,000; other unit types stay
            // unbounded.
            this.MinValue = min ?? (unitType == UnitType.Distance ? -MAXDIST : (double?)null);
            this.MaxValue = max ?? (unitType == UnitType.Distance ? MAXDIST : (double?)null);
            this.Nullable = nullable;
        }

        public FormulaValidationRule(string inUnit, double? min = null, double? max = null, bool? nullable = null)
        {
            this.InUnit = inUnit;
            // "ft-in" is mapped to Distance directly; an unknown unit also falls back to Distance.
            // Bounds here get no ±MAXDIST default.
            this.UnitType = inUnit == "ft-in" ? UnitType.Distance : UnitsHelper.FindUnit(inUnit)?.UnitType ?? UnitType.Distance;
            this.MinValue = min;
            this.MaxValue = max;
            this.Nullable = nullable;
        }

        /// <summary>
        /// Any exception from validation, whether bad input or out of range, is swallowed and
        /// valueIfError is returned, which is null by default.
        /// </summary>
        public double? Evaluate(object value, double? valueIfError = null)
        {
            try
            {
                return FormulaEvaluator.ValidateEval(value, this);
            }
            catch
            {
                return valueIfError;
            }
        }
    }
}
