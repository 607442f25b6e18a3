/*
 * FxValue is an immutable quantity that keeps a formula string (F), a value already converted to
 * an internal base unit (V), and that base unit's symbol (U). Every constructor and factory
 * funnels into Create, which validates the input, converts or evaluates it into the base unit, and
 * returns null when that fails. The static constructor registers the base-unit table with
 * UnitsHelper, and BaseUnitSymbol, UnitType, Result and the arithmetic helpers all read that
 * table. Display methods convert the stored base value into the user's display unit or a requested
 * unit. Arithmetic works on base values and rebuilds a formula in the operand's own unit, and
 * comparisons use tolerances and unit types rather than plain field equality.
 */
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using System;

namespace Ixrodor.Designer.Core
{
    /// <summary>
    /// Represents a value that can be defined by
    /// formula or actual value, and stores as
    /// internal units
    /// </summary>
    public struct FxValue : IEquatable<FxValue>, IComparable<FxValue>
    {
        /// <summary>
        /// Registers the base units before FxValue's own members or constructors run, so that
        /// UnitsHelper.BaseUnits lookups in Create and BaseUnitSymbol find an entry; a
        /// default(FxValue) made without any constructor does not trigger this by itself.
        /// </summary>
        static FxValue()
        {
            SetInternalUnits();
        }

        #region Properties

        /// <summary>
        /// Formula text as given or as generated by Create; a number followed by a space and
        /// ".0000" has that decimal run stripped.
        /// </summary>
        public string F { get; private set; }
        /// <summary>
        /// Value expressed in the base unit U; null only when F alone defines the quantity and it
        /// was never evaluated.
        /// </summary>
        public double? V { get; private set; }
        /// <summary>
        /// Base unit symbol the value V is stored in, for example "mm" for distances or "rad" for
        /// angles, taken from the table in SetInternalUnits.
        /// </summary>
        public string U { get; private set; }

        /// <summary>
        /// Built anew on each read through Create with value 0 and unit "mm".
        /// </summary>
        public static FxValue ZeroDistance { get { return new FxValue("0", 0, "mm"); } }

        public static FxValue ZeroAngle { get { return new FxValue("0", 0, "rad"); } }

        #endregion

        #region Constructors

        /// <summary>
        /// Create an FxValue with a formula, with or without unit symbol.
        /// </summary>
        public FxValue(string fx)
            : this(fx, null, null)
        { }

        /// <summary>
        /// Create an FxValue with a formula with a number part and a symbol, 
        /// and a value that is calculated by the caller.
        /// </summary>
        public FxValue(string fx, double? value)
            : this(fx, value, null)
        { }
        /// <summary>
        /// Create an FxValue with a value and a unit symbol,
        /// and an automatically-generated formula.
        /// </summary>
        public FxValue(double? value, string unitSymbol)
            : this(null, value, unitSymbol)
        { }

        /// <summary>
        /// Create an FxValue with a formula with a number part and a symbol, 
        /// plus an optional calculated value and a unit symbol.
        /// </summary>
        public FxValue(string fx, double? value, string unitSymbol)
        {
            // Create returns null for invalid input, and GetValueOrDefault then leaves every field
            // null, so a failed construction yields a value whose IsEmpty() is true instead of
            // throwing.
            this = Create(fx, value, unitSymbol).GetValueOrDefault();
        }

        /// <summary>
        /// Core factory: needs a formula or a value, derives a formula when only a value is given,
        /// moves the value into the base unit, and evaluates the formula when no value is supplied;
        /// returns null on missing input, mismatched unit types or a failed evaluation.
        /// </summary>
        public static FxValue? Create(string fx, double? value, string unitSymbol)
        {
            // allow pass in fx or value or unit, but must have fx or value .. 
            if (fx.IsNullOrWhiteSpace() && !value.HasValue)
                return null;

            // With no formula, the text is built from the value: 0 becomes "0", while 12.5 with
            // "in" becomes "12.5 in", formatted with the current culture.
            if (fx.IsNullOrEmpty())
            {
                if (!value.HasValue)
                    return null;
                if (value == 0)
                    fx = "0";
                else
                    fx = string.Format("{0} {1}", value, unitSymbol);
            }
            else
            {
                // Only a ".0000" directly followed by a space is removed, so "12.0000 mm" becomes
                // "12 mm" but "12.0000mm" is kept as it is.
                if (fx.Contains(".0000"))
                {
                    //Remove the decimal from whole numbers
                    if (fx == "0.0000")
                        fx = "0";
                    else
                        fx = System.Text.RegularExpressions.Regex.Replace(fx, @"(\.[0]{4} )", " ");
                }
            }

            // THIS IS MOSTLY JUST TO SET THE CORRECT BASE UNIT .. 
            if (!unitSymbol.IsNullOrEmpty())
            {
                // When the supplied unit is not itself a base unit, the value is converted into
                // the base unit and the symbol replaced, so V and U always describe the same unit;
                // a formula-only call leaves the value null here.
                var fxBaseUnit = unitSymbol.GetBaseUnitSymbol();
                if (fxBaseUnit != unitSymbol && value.HasValue)
                {
                    value = FormulaHelper.Convert(
                        value.Value, unitSymbol, fxBaseUnit, 10);

                    unitSymbol = fxBaseUnit;
                }
            }
            else
            {
                // if we don't have a unit symbol, look for one in the formula ..
                unitSymbol = GetBaseUnitSymbol(fx);
            }

            // Reached when neither the argument nor the formula names a unit, so a bare "12" is
            // treated as a distance stored in millimetres.
            if (unitSymbol.IsNullOrEmpty())
                unitSymbol = "mm";  // if no unit type, default to mm

            // Without a value the formula must be evaluated; the unit it is read in comes from the
            // formula itself or, for a bare number, from the user's display unit for this unit
            // type.
            if (!value.HasValue)
            {
                var fxUnit = FormulaHelper.FindUnitSymbol(fx);
                // unitSymbol is never empty at this point because of the "mm" default above, so
                // the first branch runs exactly when the formula carries no unit symbol.
                if (fxUnit.IsNullOrEmpty() && !unitSymbol.IsNullOrEmpty())
                {
                    var unitType = UnitsHelper.GetUnitType(unitSymbol);
                    fxUnit = DisplayUnits.GetDisplayUnit(unitType.GetValueOrDefault());
                }
                else
                {
                    var fxUnitType = fxUnit.GetUnitType();
                    var unitType = unitSymbol.GetUnitType();
                    // A formula whose unit belongs to a different unit type than the target, such
                    // as "30deg" passed to CreateDistance, is rejected.
                    if (fxUnitType != unitType)
                        return null;
                }
                // Evaluation reads the formula in fxUnit and returns the result in the base unit,
                // so V always ends up in U.
                value = FormulaHelper.Evaluate(fx, fxUnit, unitSymbol).Fix();
                if (!value.HasValue)
                    return null;
            }

            return new FxValue
            {
                F = fx,
                V = value,
                U = unitSymbol
            };
        }

        /// <summary>
        /// Leaves the unit symbol null, so Create takes the unit from the formula or falls back to
        /// "mm".
        /// </summary>
        public static FxValue? Create(string formula, double? value)
        {
            return Create(formula, value, null);
        }

        public static FxValue? Create(double? value, string unitSymbol)
        {
            return Create(null, value, unitSymbol);
        }

        /// <summary>
        /// Maps the unit type to its registered base symbol, for example Distance to "mm" and Angle
        /// to "rad", so the typed factories below all produce base-unit values.
        /// </summary>
        public static FxValue? Create(string formula, double? value, Ixrodor.Exchange.Core.UnitType unitType)
        {
            return Create(formula, value, UnitsHelper.BaseUnits[unitType]);
        }

        public static FxValue? CreateDistance(string formula, double? value)
        {
            return FxValue.Create(formula, value, Ixrodor.Exchange.Core.UnitType.Distance);
        }

        public static FxValue? CreateDistance(string formula)
        {
            return CreateDistance(formula, null);
        }

        public static FxValue? CreateDistance(double? value)
        {
            return CreateDistance(null, value);
        }

        /// <summary>
        /// Non-nullable form: a failed Create yields the empty default value instead of null.
        /// </summary>
        public static FxValue CreateDistance(double value)
        {
            return CreateDistance(null, value).GetValueOrDefault();
        }

        public static FxValue? CreateAngle(string formula, double? value)
        {
            return FxValue.Create(formula, value, Ixrodor.Exchange.Core.UnitType.Angle);
        }

        public static FxValue? CreateAngle(string formula)
        {
            return CreateAngle(formula, null);
        }

        public static FxValue? CreateAngle(double? value)
        {
            return CreateAngle(null, value);
        }

        /// <summary>
        /// Converts the radian value to degrees rounded to 4 places for the formula and also passes
        /// the raw radians, so Create does not evaluate the text and V keeps full precision; for
        /// example, pi/2 gives formula "90deg" and V = pi/2.
        /// </summary>
        public static FxValue CreateAngle(double value)
        {
            // format as degrees since we have a parser that will match degrees, but
            // not other units (only can estimate, not calculate - as a remainder)
            return CreateAngle(
                string.Format("{0}deg", MathLib.Round(MathLib.Angles.ToDegrees(value), 4)),
                value).GetValueOrDefault();
        }

        public static FxValue? CreateWeight(string formula, double? value)
        {
            return FxValue.Create(formula, value, Ixrodor.Exchange.Core.UnitType.Weight);
        }

        public static FxValue? CreateWeight(string formula)
        {
            return CreateWeight(formula, null);
        }

        public static FxValue? CreateWeight(double? value)
        {
            return CreateWeight(null, value);
        }

        /// <summary>
        /// Same pattern as the distance and angle versions: the number is taken as already in the
        /// Weight base unit, "kg".
        /// </summary>
        public static FxValue CreateWeight(double value)
        {
            return CreateWeight(null, value).GetValueOrDefault();
        }

        public static FxValue? CreateVolume(string formula, double? value)
        {
            return FxValue.Create(formula, value, Ixrodor.Exchange.Core.UnitType.Volume);
        }

        public static FxValue? CreateVolume(string formula)
        {
            return CreateVolume(formula, null);
        }

        public static FxValue? CreateVolume(double? value)
        {
            return CreateVolume(null, value);
        }

        /// <summary>
        /// The number is taken as already in cubic millimetres, the Volume base unit; failure gives
        /// the empty value.
        /// </summary>
        public static FxValue CreateVolume(double value)
        {
            return CreateVolume(null, value).GetValueOrDefault();
        }

        public static FxValue? CreateArea(string formula, double? value)
        {
            return FxValue.Create(formula, value, Ixrodor.Exchange.Core.UnitType.Area);
        }

        public static FxValue? CreateArea(string formula)
        {
            return CreateArea(formula, null);
        }

        public static FxValue? CreateArea(double? value)
        {
            return CreateArea(null, value);
        }
        /// <summary>
        /// The number is taken as already in square millimetres, the Area base unit; failure gives
        /// the empty value.
        /// </summary>
        public static FxValue CreateArea(double value)
        {
            return CreateArea(null, value).GetValueOrDefault();
        }

        #endregion

        #region Get/Set functions

        /// <summary>
        /// Returns the internal formula with units.
        /// </summary>
        public string Formula()
        {
            // Empty gives ""; a missing formula gives the value and base unit, such as "12.5mm"
            // for V 12.5 and U "mm"; a formula that is only a number is re-rendered in display
            // units; any other formula is returned unchanged.
            return
                this.IsEmpty() ?
                String.Empty :
                String.IsNullOrWhiteSpace(F) ? // handle null like Empty
                    String.Format("{0:G6}{1}", V, U) :
                double.TryParse(F, out double n) ? DisplayFormula() :
                F;
        }
        /// <summary>
        /// Returns the formula in the units found in it.
        /// </summary>
        public string FormulaU()
        {
            // Uses the unit written in the formula when there is one, otherwise the base unit, and
            // converts the stored result into it.
            string symbol = FormulaHelper.FindUnitSymbol(this.Formula()) ?? U;
            var d = ResultIn(symbol);

            // A fixed en-US culture keeps the decimal separator a point whatever the machine
            // culture, so the text can be parsed again as a formula.
            return string.Format(new System.Globalization.CultureInfo("en-US", false), "{0} {1}", d, symbol);

        }

        public string MetricFormula()
        {
            // Joins the metric value and unit produced by ToMetricValueUnit, separated by one
            // space, using the current culture.
            var metric = this.ToMetricValueUnit();
            return string.Format("{0} {1}", metric.Value, metric.Unit);
        }
        /// <summary>
        /// Returns the display-formatted formula.
        /// </summary>
        public string DisplayFormula(int? dec = null)
        {
            // Empty values give "" instead of passing a null result to the formatter.
            if (this.IsEmpty())
                return String.Empty;

            // Formats the base-unit result in the user's display unit for this unit type, with 3
            // decimals unless dec is given.
            return DisplayUnits.ToFormula(
                Result(), DisplayUnits.GetDisplayUnit(UnitType()), dec ?? 3);
        }

        public string ValidationDisplayFormula()
        {
            // Uses 4 decimals, one more than the default display.
            string display_formula = DisplayFormula(4);

            // When the formula's own unit matches the display unit, or there is nothing to show,
            // the display text stands alone; otherwise the formula as typed is appended in
            // parentheses so the user can compare the two.
            if (display_formula.IsNullOrWhiteSpace() ||
                DisplayUnits.GetDisplayUnit(UnitType()).IsEqual(FormulaHelper.FindUnitSymbol(F), true, true))
                return display_formula;
            else
                return display_formula + " (" + F + ")";
        }

        /// <summary>
        /// Returns the display-formatted formula in specified units.
        /// </summary>
        public string DisplayFormula(string unitSymbol, int? dec = null)
        {
            if (this.IsEmpty())
                return String.Empty;

            // A null unitSymbol falls back to the display unit; unlike the other overload, dec is
            // passed through even when null.
            return DisplayUnits.ToFormula(
                Result(), unitSymbol ?? DisplayUnits.GetDisplayUnit(UnitType()), dec);
        }

        /// <summary>
        /// Returns the display-formatted result.
        /// </summary>
        public string DisplayIn(string unit)
        {
            // Formats the converted number followed by a space and the unit, for example "2 in";
            // an empty value shows 0.
            return string.Format("{0} {1}", ResultIn(unit), unit);
        }

        public double? Result()
        {
            if (this.IsEmpty())
                return null;

            // A stored value wins; only when V is null is F evaluated, read against the base unit
            // symbol, so formula-only values are computed on each call.
            return (this.V ?? FormulaEvaluator.Eval(F, BaseUnitSymbol())).Fix();
        }

        public double Result(double defaultValue)
        {
            return this.Result() ?? defaultValue;
        }

        /// <summary>
        /// Converts the base-unit result into the given unit; returns defaultValue without
        /// converting when there is no result.
        /// </summary>
        public double ResultIn(string unit, double defaultValue = 0)
        {
            var value = this.Result();
            if (!value.HasValue)
                return defaultValue;

            // "ft-in" is a display style rather than a unit, so the conversion is done in feet.
            if (unit == "ft-in")
                unit = "ft";

            return FormulaHelper.Convert(
                value.Value, this.BaseUnitSymbol(), unit, 10)
                // defer rounding until display/convert to user's units
                .Fix();
        }

        /// <summary>
        /// Result in the user's display unit for this value's unit type.
        /// </summary>
        public double DisplayResult(double defaultValue = 0)
        {
            return ResultIn(DisplayUnits.GetDisplayUnit(UnitType()), defaultValue);
        }

        public bool IsEmpty()
        {
            // Empty means neither a usable formula nor a value; a value with a blank formula is
            // not empty.
            return (string.IsNullOrWhiteSpace(F) && !V.HasValue);
        }

        public bool IsZero(double tol = .01)
        {
            // Compares the base-unit result with zero within tol, so with the default 0.01 a
            // distance of 0.005 mm counts as zero.
            return Result().Is0(tol);
        }

        public Ixrodor.Exchange.Core.UnitType UnitType()
        {
            // Get unit type from BaseUnitSymbol. If Base Unit is not set then
            // get UnitType from formula.
            return BaseUnitSymbol().GetUnitType().GetValueOrDefault();
        }

        /// <summary>
        /// U when set, otherwise the base unit registered for the unit type found in the formula;
        /// when the formula names no known unit, the enum's default type decides.
        /// </summary>
        public string BaseUnitSymbol()
        {
            return this.U ??
                UnitsHelper.BaseUnits[this.GetUnitTypeFromFormula().GetValueOrDefault()];
        }
        /// <summary>
        /// Returns null when the formula names no unit or its unit type is not known.
        /// </summary>
        private Ixrodor.Exchange.Core.UnitType? GetUnitTypeFromFormula()
        {
            var unit = FormulaHelper.FindUnitSymbol(F);
            return unit.GetUnitType();
        }

        private static string GetBaseUnitSymbol(string formula)
        {
            return FormulaHelper.FindUnitSymbol(formula).GetBaseUnitSymbol();
        }

        /// <summary>
        /// Base units used for every stored value; arithmetic results such as Multiply append "2"
        /// to a base symbol, which gives "mm2", the Area entry here.
        /// </summary>
        private static void SetInternalUnits()
        {
            UnitsHelper.SetBaseUnits(new System.Collections.Generic.Dictionary<Ixrodor.Exchange.Core.UnitType, string>
            {
                {Ixrodor.Exchange.Core.UnitType.Distance, "mm"},
                {Ixrodor.Exchange.Core.UnitType.Angle, "rad"},
                {Ixrodor.Exchange.Core.UnitType.Area, "mm2"},
                {Ixrodor.Exchange.Core.UnitType.Volume, "mm3"},
                {Ixrodor.Exchange.Core.UnitType.Weight, "kg"},
                {Ixrodor.Exchange.Core.UnitType.Force, "N"},
                {Ixrodor.Exchange.Core.UnitType.Power, "W"},
                {Ixrodor.Exchange.Core.UnitType.Pressure, "Pa"},
                {Ixrodor.Exchange.Core.UnitType.Temperature, "°C" },
                {Ixrodor.Exchange.Core.UnitType.Time, "min" }
            });
        }

        #endregion

        #region Object heirarchy methods

        public override string ToString()
        {
            // Includes DisplayFormula, so this text depends on the user's display-unit settings.
            return string.Format("FxValue F: {0} | V: {1:N} | U: {2} D: {3}",
                F, V, U, DisplayFormula());
        }

        /// <summary>
        /// Tolerance-based equality checked in order: two empties are equal; two near-zero values
        /// (within 0.01) are equal whatever their unit types; angles must agree within 0.01
        /// degrees; base results must agree within 1E-6; finally unit types and the unit written in
        /// each formula must match.
        /// </summary>
        public bool Equals(FxValue other)
        {
            if (this.IsEmpty() && other.IsEmpty())
                return true;
            if (this.IsZero() && other.IsZero())
                return true;

            // for angles, compare in degrees ..
            var unitType = this.UnitType();

            if (unitType == Ixrodor.Exchange.Core.UnitType.Angle && !ResultIn("deg").Eq(other.ResultIn("deg"), 0.01))
                return false;

            if (!this.Result(0).Eq(other.Result(0), 1E-6))
                return false;

            // The written unit must match, so "25.4mm" and "1in" are not equal here even when
            // their results agree.
            if (this.UnitType() != other.UnitType() ||
                FormulaHelper.FindUnitSymbol(F) != FormulaHelper.FindUnitSymbol(other.F))
                return false;

            return true;
        }
        /// <summary>
        /// Compares the base-unit result with a plain number; an empty value counts as 0 and a null
        /// number is never equal.
        /// </summary>
        public bool Equals(double? other, double tol = .0001)
        {
            return other.HasValue && this.Result(0).Eq(other.GetValueOrDefault(), tol);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null)) return false;
            if (obj is FxValue)
            {
                return this.Equals((FxValue)obj);
            }
            else
            {
                // Any other object is compared through its text, so a boxed int 5 or the string
                // "5" is compared with the base-unit result using the 0.0001 tolerance.
                return double.TryParse(obj.ToString(), out double d) && this.Equals(d);
            }
        }

        public override int GetHashCode()
        {
            // Built from the raw fields, with a null V hashed as 0 and a null F or U as 0.
            return Ixrodor.Exchange.Core.HashCode.Combine(
                Ixrodor.Exchange.Core.HashCode.Combine(this.V.GetValueOrDefault().GetHashCode(), this.F?.GetHashCode() ?? 0),
                this.U?.GetHashCode() ?? 0);
        }
        #endregion

        #region CompareTo functions

        /// <summary>
        /// Unwraps the nullable; a null argument becomes the empty value, which sorts first.
        /// </summary>
        int CompareTo(FxValue? other)
        {
            return CompareTo(other.GetValueOrDefault());
        }

        /// <summary>
        /// Empty values sort before all others; values of different unit types return -1 whichever
        /// side this is; angles are compared in degrees, others by base results passed through
        /// Fix(6).
        /// </summary>
        public int CompareTo(FxValue other)
        {
            if (this.IsEmpty() && other.IsEmpty())
                return 0;

            if (IsEmpty())
                return -1;

            if (other.IsEmpty())
                return 1;

            var unitType = this.UnitType();
            if (unitType != other.UnitType())
                return -1;

            if (unitType == Ixrodor.Exchange.Core.UnitType.Angle)
                return ResultIn("deg").CompareTo(other.ResultIn("deg"));

            return this.Result(0).Fix(6).CompareTo(other.Result(0).Fix(6));
        }

        /// <summary>
        /// A value sorts after a null number, and results within 0.0001 of the number compare as
        /// equal before the ordering check.
        /// </summary>
        int CompareTo(double? other)
        {
            if (IsEmpty() && !other.HasValue)
                return 0;

            if (!other.HasValue)
                return 1;

            if (IsEmpty())
                return -1;

            if (this.Equals(other, .0001))
                return 0;

            return this.Result(0).Fix(6).CompareTo(other.Value);
        }

        /// <summary>
        /// Null and empty are treated alike and sort first; otherwise the instance comparison
        /// decides.
        /// </summary>
        public static int CompareTo(FxValue? left, FxValue? right)
        {
            if (left.IsNullOrEmpty() && right.IsNullOrEmpty())
                return 0;

            if (left.IsNullOrEmpty() && !right.IsNullOrEmpty())
                return -1;

            if (!left.IsNullOrEmpty() && right.IsNullOrEmpty())
                return 1;

            return left.GetValueOrDefault().CompareTo(right);
        }

        /// <summary>
        /// Used by the operators that compare with a number; a missing number sorts before any
        /// non-empty value.
        /// </summary>
        public static int CompareTo(FxValue? left, double? right)
        {
            if (left.IsNullOrEmpty() && !right.HasValue)
                return 0;

            if (left.IsNullOrEmpty() && !right.HasValue)
                return -1;

            if (!left.IsNullOrEmpty() && !right.HasValue)
                return 1;

            return left.GetValueOrDefault().CompareTo(right);
        }

        public static int CompareTo(double? left, FxValue? right)
        {
            if (!left.HasValue && right.IsNullOrEmpty())
                return 0;

            if (!left.HasValue && !right.IsNullOrEmpty())
                return -1;

            if (left.HasValue && right.IsNullOrEmpty())
                return 1;

            // Compares from the FxValue side and negates the sign, since the instance method only
            // takes the FxValue as this.
            return right.GetValueOrDefault().CompareTo(left) * -1;
        }
        #endregion

        #region Helper functions

        /// <summary>
        /// Unlike IsZero, this uses an exact test, so 0.001 mm is not empty-or-zero.
        /// </summary>
        public bool IsEmptyOrZero()
        {
            return this.IsEmpty() || this.Result(0) == 0;
        }

        #region Common Math helpers

        /// <summary>
        /// Keeps the unit the formula was written in: for a formula in inches the negated formula
        /// is also written in inches, while V holds the negated base value.
        /// </summary>
        public static FxValue Negate(FxValue value)
        {
            // Negative values need to preserve the model value for other
            // values that depend on this one
            var unitSymbol = FormulaHelper.FindUnitSymbol(value.F) ?? value.U ?? "mm";

            // Empty values negate to 0 because Result(0) supplies the default.
            double result = -1 * value.Result(0);

            string f = string.Format("{0}{1}",
                FormulaHelper.ConvertTo(result, unitSymbol, 15), unitSymbol);

            return new FxValue(f, result, value.U ?? unitSymbol.GetBaseUnit()?.Symbol);
        }

        /// <summary>
        /// Empty or zero operands return the other operand unchanged, formula included.
        /// </summary>
        public static FxValue Add(FxValue left, FxValue right)
        {
            if (left.IsEmptyOrZero())
                return right;

            if (right.IsEmptyOrZero())
                return left;

            // The result formula is written in the first unit found among left's formula, right's
            // formula, left's base, right's base, then "mm".
            var unitSymbol = FormulaHelper.FindUnitSymbol(left.F) ??
                FormulaHelper.FindUnitSymbol(right.F) ??
                left.U ?? right.U ?? "mm";

            // Adds base-unit results, so mixed units sum correctly: 10 mm plus 1 in is 10 + 25.4 =
            // 35.4 base units, written back as a millimetre formula.
            double result = left.Result(0) + right.Result(0);

            var f = string.Format("{0}{1}",
                FormulaHelper.ConvertTo(result, unitSymbol, 15), unitSymbol);

            return new FxValue(f, result, left.U ?? right.U ?? unitSymbol.GetBaseUnit()?.Symbol);
        }

        /// <summary>
        /// The number is added directly to the base-unit result, so it must already be in base
        /// units; a distance plus 5 adds 5 mm.
        /// </summary>
        public static FxValue Add(FxValue left, double right)
        {
            var unitSymbol = FormulaHelper.FindUnitSymbol(left.F) ?? left.U ?? "mm";

            double result = left.Result(0) + right;

            var f = string.Format("{0}{1}",
                FormulaHelper.ConvertTo(result, unitSymbol, 15), unitSymbol);

            return new FxValue(f, result, left.U ?? unitSymbol.GetBaseUnit()?.Symbol ?? "mm");
        }

        public static FxValue Add(double left, FxValue right)
        {
            var unitSymbol = FormulaHelper.FindUnitSymbol(right.F) ?? right.U ?? "mm";

            double result = left + right.Result(0);

            var f = string.Format("{0}{1}",
                FormulaHelper.ConvertTo(result, unitSymbol, 15), unitSymbol);

            return new FxValue(f, result, right.U ?? unitSymbol.GetBaseUnit()?.Symbol);
        }

        /// <summary>
        /// Subtracting from an empty or zero left becomes a negated right through the
        /// double-times-FxValue operator.
        /// </summary>
        public static FxValue Subtract(FxValue left, FxValue right)
        {
            if (left.IsEmptyOrZero())
                return -1 * right;

            if (right.IsEmptyOrZero())
                return left;

            var unitSymbol = FormulaHelper.FindUnitSymbol(left.F) ??
                FormulaHelper.FindUnitSymbol(right.F) ??
                left.U ?? right.U ?? "mm";

            double result = left.Result(0) - right.Result(0);

            var f = string.Format("{0}{1}",
                FormulaHelper.ConvertTo(result, unitSymbol, 15), unitSymbol);

            return new FxValue(f, result, left.U ?? right.U ?? unitSymbol.GetBaseUnit()?.Symbol);
        }

        /// <summary>
        /// The number is taken as already in base units, as in the matching Add overload.
        /// </summary>
        public static FxValue Subtract(FxValue left, double right)
        {
            var unitSymbol = FormulaHelper.FindUnitSymbol(left.F) ?? left.U ?? "mm";

            double result = left.Result(0) - right;

            var f = string.Format("{0}{1}",
                FormulaHelper.ConvertTo(result, unitSymbol, 15), unitSymbol);

            return new FxValue(f, result, left.U ?? unitSymbol.GetBaseUnit()?.Symbol ?? "mm");
        }

        public static FxValue Subtract(double left, FxValue right)
        {
            var unitSymbol = FormulaHelper.FindUnitSymbol(right.F) ?? right.U ?? "mm";

            double result = left - right.Result(0);

            var f = string.Format("{0}{1}",
                FormulaHelper.ConvertTo(result, unitSymbol, 15), unitSymbol);

            return new FxValue(f, result, right.U ?? unitSymbol.GetBaseUnit()?.Symbol);
        }

        /// <summary>
        /// Both operands are converted to one unit before multiplying, and the formula gets a "2"
        /// suffix: "2in" times "3in" gives "6in2".
        /// </summary>
        public static FxValue Multiply(FxValue left, FxValue right)
        {
            var unitSymbol = FormulaHelper.FindUnitSymbol(left.F) ??
                FormulaHelper.FindUnitSymbol(right.F) ??
                left.U ?? right.U ?? "mm";

            double result = left.ResultIn(unitSymbol) * right.ResultIn(unitSymbol);

            var f = string.Format("{0}{1}2",
                result, unitSymbol);

            // No value is passed, so Create evaluates the squared formula into the squared base
            // unit, such as "mm2".
            return new FxValue(f, null, (left.U ?? right.U ?? unitSymbol.GetBaseUnit()?.Symbol) + "2");
        }

        /// <summary>
        /// Scales the base-unit result by a plain number and keeps left's unit in the formula.
        /// </summary>
        public static FxValue Multiply(FxValue left, double right)
        {
            var unitSymbol = FormulaHelper.FindUnitSymbol(left.F) ?? left.U ?? "mm";

            double result = left.Result(0) * right;

            var f = string.Format("{0}{1}",
                FormulaHelper.ConvertTo(result, unitSymbol, 15), unitSymbol);

            return new FxValue(f, result, left.U ?? unitSymbol.GetBaseUnit()?.Symbol ?? "mm");
        }

        public static FxValue Multiply(double left, FxValue right)
        {
            var unitSymbol = FormulaHelper.FindUnitSymbol(right.F) ?? right.U ?? "mm";

            double result = left * right.Result(0);

            var f = string.Format("{0}{1}",
                FormulaHelper.ConvertTo(result, unitSymbol, 15), unitSymbol);

            return new FxValue(f, result, right.U ?? unitSymbol.GetBaseUnit()?.Symbol);
        }

        /// <summary>
        /// Both operands are converted to the same unit so the units cancel, leaving a plain ratio:
        /// 50.8 mm divided by 1 in gives 2.
        /// </summary>
        public static double Divide(FxValue left, FxValue right)
        {
            var unitSymbol = FormulaHelper.FindUnitSymbol(left.F) ??
                FormulaHelper.FindUnitSymbol(right.F) ??
                left.U ?? right.U ?? "mm";

            return left.ResultIn(unitSymbol) / right.ResultIn(unitSymbol);
        }

        /// <summary>
        /// Divides the base-unit result by a plain number; a zero divisor follows double division
        /// and gives infinity or NaN.
        /// </summary>
        public static FxValue Divide(FxValue left, double right)
        {
            var unitSymbol = FormulaHelper.FindUnitSymbol(left.F) ?? left.U ?? "mm";

            double result = left.Result(0) / right;

            var f = string.Format("{0}{1}",
                FormulaHelper.ConvertTo(result, unitSymbol, 15), unitSymbol);

            return new FxValue(f, result, left.U ?? unitSymbol.GetBaseUnit()?.Symbol ?? "mm");
        }

        /// <summary>
        /// The number divided by right's base-unit result, labelled with right's unit.
        /// </summary>
        public static FxValue Divide(double left, FxValue right)
        {
            var unitSymbol = FormulaHelper.FindUnitSymbol(right.F) ?? right.U ?? "mm";

            double result = left / right.Result(0);

            var f = string.Format("{0}{1}",
                FormulaHelper.ConvertTo(result, unitSymbol, 15), unitSymbol);

            return new FxValue(f, result, right.U ?? unitSymbol.GetBaseUnit()?.Symbol);
        }
        #endregion

        #region Operators

        public static implicit operator FxValue(string value)
        {
            // A plain number string is read as millimetres, so "12" becomes "12mm"; other text is
            // used as a formula, and text that fails to parse gives an empty value.
            return new FxValue(double.TryParse(value, out double d) ? value + "mm" : value);
        }

        public static implicit operator double?(FxValue? value)
        {
            return value.Result();
        }

        /// <summary>
        /// An empty value converts to 0.
        /// </summary>
        public static implicit operator double(FxValue value)
        {
            return value.Result(0);
        }

        public static FxValue operator -(FxValue value) { return Negate(value); }
        public static FxValue operator +(FxValue left, FxValue right) { return Add(left, right); }
        public static FxValue operator -(FxValue left, FxValue right) { return Subtract(left, right); }
        public static FxValue operator *(FxValue left, FxValue right) { return Multiply(left, right); }
        /// <summary>
        /// Returns a plain double because the units of the two operands cancel.
        /// </summary>
        public static double operator /(FxValue left, FxValue right) { return Divide(left, right); }

        public static FxValue operator +(FxValue left, double right) { return Add(left, right); }
        public static FxValue operator -(FxValue left, double right) { return Subtract(left, right); }
        public static FxValue operator *(FxValue left, double right) { return Multiply(left, right); }
        public static FxValue operator /(FxValue left, double right) { return Divide(left, right); }

        /// <summary>
        /// Addition commutes, so the FxValue-first overload is reused and the result keeps right's
        /// unit.
        /// </summary>
        public static FxValue operator +(double left, FxValue right) { return Add(right, left); }
        public static FxValue operator -(double left, FxValue right) { return Subtract(left, right); }
        public static FxValue operator *(double left, FxValue right) { return Multiply(left, right); }
        public static FxValue operator /(double left, FxValue right) { return Divide(left, right); }



        /// <summary>
        /// Equality operators go through CompareTo, not Equals: different unit types are never ==,
        /// and the tolerances differ from those in Equals.
        /// </summary>
        public static bool operator ==(FxValue left, FxValue right) { return left.CompareTo(right) == 0; }
        public static bool operator !=(FxValue left, FxValue right) { return left.CompareTo(right) != 0; }
        public static bool operator <(FxValue left, FxValue right) { return left.CompareTo(right) < 0; }
        public static bool operator >(FxValue left, FxValue right) { return left.CompareTo(right) > 0; }
        public static bool operator <=(FxValue left, FxValue right) { return left.CompareTo(right) <= 0; }
        public static bool operator >=(FxValue left, FxValue right) { return left.CompareTo(right) >= 0; }

        public static bool operator ==(FxValue left, double right) { return CompareTo(left, right) == 0; }
        public static bool operator !=(FxValue left, double right) { return CompareTo(left, right) != 0; }
        public static bool operator <(FxValue left, double right) { return CompareTo(left, right) < 0; }
        public static bool operator >(FxValue left, double right) { return CompareTo(left, right) > 0; }
        public static bool operator <=(FxValue left, double right) { return CompareTo(left, right) <= 0; }
        public static bool operator >=(FxValue left, double right) { return CompareTo(left, right) >= 0; }

        /// <summary>
        /// The arguments are swapped into the FxValue-first comparison, so &lt; and &gt; are
        /// swapped to keep their meaning.
        /// </summary>
        public static bool operator ==(double left, FxValue right) { return CompareTo(right, left) == 0; }
        public static bool operator !=(double left, FxValue right) { return CompareTo(right, left) != 0; }
        public static bool operator <(double left, FxValue right) { return CompareTo(right, left) > 0; }
        public static bool operator >(double left, FxValue right) { return CompareTo(right, left) < 0; }
        public static bool operator <=(double left, FxValue right) { return CompareTo(right, left) >= 0; }
        public static bool operator >=(double left, FxValue right) { return CompareTo(right, left) <= 0; }



        /// <summary>
        /// When an operand is missing these return an empty FxValue wrapped in the nullable, not
        /// null.
        /// </summary>
        public static FxValue? operator -(FxValue? value) { return value.HasValue ? Negate(value.Value) : default(FxValue); }
        public static FxValue? operator +(FxValue? left, FxValue? right) { return left.HasValue && right.HasValue ? left.Value + right.Value : default(FxValue); }
        public static FxValue? operator -(FxValue? left, FxValue? right) { return left.HasValue && right.HasValue ? left.Value - right.Value : default(FxValue); }
        public static FxValue? operator *(FxValue? left, FxValue? right) { return left.HasValue && right.HasValue ? left.Value * right.Value : default(FxValue); }
        /// <summary>
        /// Division of two quantities is a plain ratio, so a missing operand gives a null double
        /// instead of an empty FxValue.
        /// </summary>
        public static double? operator /(FxValue? left, FxValue? right) { return left.HasValue && right.HasValue ? left.Value / right.Value : (double?)null; }

        public static FxValue? operator +(FxValue? left, double? right) { return left.HasValue && right.HasValue ? left.Value + right.Value : default(FxValue); }
        public static FxValue? operator -(FxValue? left, double? right) { return left.HasValue && right.HasValue ? left.Value - right.Value : default(FxValue); }
        public static FxValue? operator *(FxValue? left, double? right) { return left.HasValue && right.HasValue ? left.Value * right.Value : default(FxValue); }
        public static FxValue? operator /(FxValue? left, double? right) { return left.HasValue && right.HasValue ? left.Value / right.Value : default(FxValue); }

        public static FxValue? operator +(double? left, FxValue? right) { return left.HasValue && right.HasValue ? left.Value + right.Value : default(FxValue); }
        public static FxValue? operator -(double? left, FxValue? right) { return left.HasValue && right.HasValue ? left.Value - right.Value : default(FxValue); }
        public static FxValue? operator *(double? left, FxValue? right) { return left.HasValue && right.HasValue ? left.Value * right.Value : default(FxValue); }
        public static FxValue? operator /(double? left, FxValue? right) { return left.HasValue && right.HasValue ? left.Value / right.Value : default(FxValue); }



        /// <summary>
        /// Nullable comparisons treat null and empty alike, so a null FxValue? == an empty FxValue.
        /// </summary>
        public static bool operator ==(FxValue? left, FxValue? right) { return CompareTo(left, right) == 0; }
        public static bool operator !=(FxValue? left, FxValue? right) { return CompareTo(left, right) != 0; }
        public static bool operator <(FxValue? left, FxValue? right) { return CompareTo(left, right) < 0; }
        public static bool operator >(FxValue? left, FxValue? right) { return CompareTo(left, right) > 0; }
        public static bool operator <=(FxValue? left, FxValue? right) { return CompareTo(left, right) <= 0; }
        public static bool operator >=(FxValue? left, FxValue? right) { return CompareTo(left, right) >= 0; }

        public static bool operator ==(FxValue? left, FxValue right) { return CompareTo(left, right) == 0; }
        public static bool operator !=(FxValue? left, FxValue right) { return CompareTo(left, right) != 0; }
        public static bool operator <(FxValue? left, FxValue right) { return CompareTo(left, right) < 0; }
        public static bool operator >(FxValue? left, FxValue right) { return CompareTo(left, right) > 0; }
        public static bool operator <=(FxValue? left, FxValue right) { return CompareTo(left, right) <= 0; }
        public static bool operator >=(FxValue? left, FxValue right) { return CompareTo(left, right) >= 0; }

        public static bool operator ==(FxValue left, FxValue? right) { return CompareTo(left, right) == 0; }
        public static bool operator !=(FxValue left, FxValue? right) { return CompareTo(left, right) != 0; }
        public static bool operator <(FxValue left, FxValue? right) { return CompareTo(left, right) < 0; }
        public static bool operator >(FxValue left, FxValue? right) { return CompareTo(left, right) > 0; }
        public static bool operator <=(FxValue left, FxValue? right) { return CompareTo(left, right) <= 0; }
        public static bool operator >=(FxValue left, FxValue? right) { return CompareTo(left, right) >= 0; }



        /// <summary>
        /// Routed through the FxValue-and-number comparison, where a missing number sorts before
        /// any non-empty value.
        /// </summary>
        public static bool operator ==(FxValue? left, double? right) { return CompareTo(left, right) == 0; }
        public static bool operator !=(FxValue? left, double? right) { return CompareTo(left, right) != 0; }
        public static bool operator <(FxValue? left, double? right) { return CompareTo(left, right) < 0; }
        public static bool operator >(FxValue? left, double? right) { return CompareTo(left, right) > 0; }
        public static bool operator <=(FxValue? left, double? right) { return CompareTo(left, right) <= 0; }
        public static bool operator >=(FxValue? left, double? right) { return CompareTo(left, right) >= 0; }

        public static bool operator ==(FxValue? left, double right) { return CompareTo(left, right) == 0; }
        public static bool operator !=(FxValue? left, double right) { return CompareTo(left, right) != 0; }
        public static bool operator <(FxValue? left, double right) { return CompareTo(left, right) < 0; }
        public static bool operator >(FxValue? left, double right) { return CompareTo(left, right) > 0; }
        public static bool operator <=(FxValue? left, double right) { return CompareTo(left, right) <= 0; }
        public static bool operator >=(FxValue? left, double right) { return CompareTo(left, right) >= 0; }

        /// <summary>
        /// Compares from the FxValue side and reverses the sign, so a &lt; b keeps its usual
        /// meaning.
        /// </summary>
        public static bool operator ==(double? left, FxValue? right) { return CompareTo(left, right) == 0; }
        public static bool operator !=(double? left, FxValue? right) { return CompareTo(left, right) != 0; }
        public static bool operator <(double? left, FxValue? right) { return CompareTo(left, right) < 0; }
        public static bool operator >(double? left, FxValue? right) { return CompareTo(left, right) > 0; }
        public static bool operator <=(double? left, FxValue? right) { return CompareTo(left, right) <= 0; }
        public static bool operator >=(double? left, FxValue? right) { return CompareTo(left, right) >= 0; }

        public static bool operator ==(double left, FxValue? right) { return CompareTo(left, right) == 0; }
        public static bool operator !=(double left, FxValue? right) { return CompareTo(left, right) != 0; }
        public static bool operator <(double left, FxValue? right) { return CompareTo(left, right) < 0; }
        public static bool operator >(double left, FxValue? right) { return CompareTo(left, right) > 0; }
        public static bool operator <=(double left, FxValue? right) { return CompareTo(left, right) <= 0; }
        public static bool operator >=(double left, FxValue? right) { return CompareTo(left, right) >= 0; }


        #endregion

        #endregion
    }
}
