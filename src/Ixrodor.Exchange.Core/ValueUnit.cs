namespace Ixrodor.Exchange.Core
{
    /// <summary>
    /// A value with its unit symbol, e.g. 1.5 "m".
    /// </summary>
    public struct ValueUnit
    {
        public ValueUnit(double value, string unit)
        {
            Value = value;
            Unit = unit;
        }

        public double Value { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// Value is 0 and Unit is null, so IsEmptyOrZero is true.
        /// </summary>
        public static ValueUnit EmptyValue => new ValueUnit();

        /// <summary>
        /// True when Unit is null or empty, or when Value is zero, whatever the other part holds.
        /// </summary>
        public bool IsEmptyOrZero()
        {
            return Unit.IsNullOrEmpty() || Value == 0;
        }

        /// <summary>
        /// Evaluates a formula in the first unit it names (else the display distance unit); null when it is not valid.
        /// </summary>
        public static ValueUnit? Parse(string expression)
        {
            // The unit found here is given to Evaluate as both of its units.
            var unit = FormulaHelper.FindUnitSymbol(expression) ?? UnitsHelper.GetDisplayUnit(UnitType.Distance);
            var value = FormulaHelper.Evaluate(expression, unit, unit);

            if (!value.HasValue)
                return null;

            return new ValueUnit(value.Value, unit);
        }
    }
}
