using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixrodor.Designer.Core
{
    /// <summary>
    /// Ext methods for the FxValue struct
    /// </summary>
    public static class FxValueExtensions
    {
        /// <summary>
        /// return true if the value is null or empty, false otherwise
        /// </summary>
        public static bool IsNullOrEmpty(this FxValue? value)
        {
            // A null value and a present but empty value are treated alike, so callers need only
            // this one check.
            if (value.HasValue)
                return value.Value.IsEmpty();
            return true;
        }
        
        /// <summary>
        /// return true if the value is null, empty or zero, false otherwise
        /// </summary>
        public static bool IsNullOrEmptyOrZero(this FxValue? value)
        {
            if (value.HasValue)
                return value.Value.IsEmptyOrZero();
            return true;
        }

        /// <summary>
        /// return the result of the fx value evaluation
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static double? Result(this FxValue? value)
        {
            // An empty value is never evaluated; it gives null, the same as a null value.
            if(!value.IsNullOrEmpty())
                return value.Value.Result();
            return null;
        }

        /// <summary>
        /// Get value in **unit** 
        /// </summary>
        /// <param name="value">The fxValue</param>
        /// <param name="unit">Unit symbol to return value in</param>
        /// <returns>value double in requested unit</returns>
        public static double? ResultIn(this FxValue? value, string unit)
        {
            if (!value.IsNullOrEmpty())
                return value.Value.ResultIn(unit);
            return null;
        }

        /// <summary>
        /// Evaluates value (FxValue) and return the calculation
        /// </summary>
        /// <param name="value">The Fx Value object</param>
        /// <param name="defaultValue">The defult value to return if Fx value is null or empty</param>
        /// <returns>Evaluted value, else default value</returns>
        public static double Result(this FxValue? value, double defaultValue)
        {
            // A null value, or one whose evaluation gives no number, falls back to defaultValue.
            return value?.Result() ?? defaultValue;
        }

        /// <summary>
        /// return the formula string of the fx value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string Formula(this FxValue? value)
        {
            if (!value.IsNullOrEmpty())
                return value.Value.Formula();
            return string.Empty;
        }

        public static string FormulaU(this FxValue? value)
        {
            if (!value.IsNullOrEmpty())
                return value.Value.FormulaU();
            return string.Empty;
        }

        public static string DisplayFormula(this FxValue? fxValue, int? dec = null)
        {
            if (!fxValue.IsNullOrEmpty())
                return fxValue.Value.DisplayFormula(dec);
            return string.Empty;
        }

        /// <summary>
        /// Absolute of the Fx value
        /// </summary>
        /// <param name="value">The fx value</param>
        /// <returns>absolute of the fx value</returns>
        public static FxValue? Abs(this FxValue? value)
        {
            if (value.HasValue)
                return value.Value.Abs();
            return null;
        }
        
        /// <summary>
        /// Absolute of the Fx value
        /// </summary>
        /// <param name="value">The fx value</param>
        /// <returns>absolute of the fx value</returns>
        public static FxValue Abs(this FxValue value)
        {
            // An empty value counts as 0 here and is returned unchanged. A negative value is
            // rebuilt from its absolute number in unit U, so its formula text is not kept: -3 in U
            // becomes 3 in U.
            if (value.Result(0d) >= 0)
                return value;

            return MathLib.Abs(value.Result(0d)).ToFxValue(value.U);
        }

        public static int Sign(this FxValue value)
        {
            // An empty value counts as 0 and so gives a sign of 0.
            return MathLib.Sign(value.Result(0d));
        }

        public static FxValue Min(this FxValue a, FxValue b)
        {
            // When the values compare equal, a is returned.
            return a > b ? b : a;
        }
        public static FxValue Max(this FxValue a, FxValue b)
        {
            return a < b ? b: a;
        }

        public static double Min(this FxValue a, double b)
        {
            // An empty FxValue counts as 0, so Min(empty, 5) is 0 and Max(empty, -5) is 0.
            return MathLib.Min(b, a.Result(0d));
        }
        public static double Max(this FxValue a, double b)
        {
            return MathLib.Max(b, a.Result(0d));
        }

        public static double Min(this double a, FxValue b)
        {
            return MathLib.Min(a, b.Result(0d));
        }
        public static double Max(this double a, FxValue b)
        {
            return MathLib.Max(a, b.Result(0d));
        }

        /// <summary>
        /// Compares evaluated results, not formula text. The default tolerance is 0.01.
        /// </summary>
        public static bool IsEq(this FxValue a, FxValue b,double tol = 0.01)
        {
            return MathLib.Eq(a.Result(), b.Result(), tol);
        }
        public static bool IsEq(this FxValue a, double b, double tol = 0.01)
        {
            return MathLib.Eq(a.Result(), b, tol);
        }
        public static bool IsEq(this double a, FxValue b, double tol = 0.01)
        {
            return MathLib.Eq(a, b.Result(), tol);
        }
        public static bool IsEq(this FxValue? a, FxValue? b, double tol = 0.01)
        {
            // Gives false if either side is null, even when both are null.
            return a.HasValue && b.HasValue && IsEq(a.Value, b.Value, tol);
        }
        public static bool IsEq(this FxValue? a, double? b, double tol = 0.01)
        {
            return a.HasValue && b.HasValue && IsEq(a.Value, b.Value, tol);
        }
        public static bool IsEq(this double? a, FxValue? b, double tol = 0.01)
        {
            return a.HasValue && b.HasValue && IsEq(a.Value, b.Value, tol);
        }
        
        /// <summary>
        /// Convert a double to an FXvalue
        /// </summary>
        public static FxValue ToFxValue(this double num, UnitType unitType = UnitType.Distance)
        {
            // Distance and Angle have their own factories. Any other unit type goes through
            // Create, and a failed create gives default(FxValue) rather than null.
            switch (unitType)
            {
                case UnitType.Distance:
                    return FxValue.CreateDistance(num);
                case UnitType.Angle:
                    return FxValue.CreateAngle(num);
                default:
                    return FxValue.Create(default(string), num, unitType).GetValueOrDefault();
            }
        }
        
        /// <summary>
        /// Convert a double to an FxValue
        /// </summary>
        public static FxValue ToFxValue(this double num, string unitSymbol) => FxValue.Create(num, unitSymbol).GetValueOrDefault();

        /// <summary>
        /// Evaluates the input double and returns a distance FxValue object
        /// </summary>
        /// <param name="num">A double value</param>
        /// <returns>Distance FxValue</returns>
        public static FxValue ToFxDistance(this double num) => FxValue.CreateDistance(num);

        /// <summary>
        /// A null input stays null instead of becoming an empty FxValue.
        /// </summary>
        public static FxValue? ToFxDistance(this double? num) => num.HasValue ? FxValue.CreateDistance(num.Value) : (FxValue?)null;

        /// <summary>
        /// Evaluates the input double and returns a angle FxValue object
        /// </summary>
        /// <param name="num">A double value</param>
        /// <returns>angle FxValue</returns>
        public static FxValue ToFxAngle(this double num) => FxValue.CreateAngle(num);

        /// <summary>
        /// Evaluates the input double and returns a weight FxValue object
        /// </summary>
        /// <param name="num">A double value</param>
        /// <returns>weight FxValue</returns>
        public static FxValue ToFxWeight(this double num) => FxValue.CreateWeight(num);

        /// <summary>
        /// Evaluates the input string and returns a FxValue object
        /// </summary>
        /// <param name="formula">A string formula</param>
        /// <returns>FxValue</returns>
        public static FxValue? ToFxValue(this string formula) => FxValue.Create(formula, null);

        /// <summary>
        /// Evaluates the input string and returns a FxValue object in the specified Unit
        /// </summary>
        /// <param name="formula">A string formula</param>
        /// <param name="unitType">Unit Type for the unit to expect out of formula</param>
        /// <returns>FxValue</returns>
        public static FxValue? ToFxValue(this string formula, UnitType unitType) => FxValue.Create(formula, null, unitType);

        /// <summary>
        /// A null input stays null instead of becoming an empty FxValue.
        /// </summary>
        public static FxValue? ToFxValue(this double? num, UnitType unitType = UnitType.Distance)
        {
            return num?.ToFxValue(unitType);
        }
        
        
        public static ValueSet3<FxValue> ToVector3Fx(this Vector3 v, UnitType unitType = UnitType.Distance)
        {
            return new ValueSet3<FxValue>(
                     v.X.ToFxValue(unitType),
                     v.Y.ToFxValue(unitType),
                     v.Z.ToFxValue(unitType));
        }

        public static string ToDisplayFormula(this Vector3 v, UnitType unitType = UnitType.Distance)
        {
            var vFx = new ValueSet3<FxValue>(
                     v.X.ToFxValue(unitType),
                     v.Y.ToFxValue(unitType),
                     v.Z.ToFxValue(unitType));
            // Each component is rounded to 2 decimals, so (1.234, 0, 5.678) shows as
            // "(1.23,0,5.68)" followed by the display unit.
            return String.Format("({0},{1},{2}) {3}",
                MathLib.Round(vFx.X.DisplayResult(), 2),
                MathLib.Round(vFx.Y.DisplayResult(), 2),
                MathLib.Round(vFx.Z.DisplayResult(), 2),
                UnitsHelper.GetDisplayUnit(unitType));
        }

        /// <summary>
        /// The same dec is applied to each of the three components.
        /// </summary>
        public static string DisplayFormula(this ValueSet3<FxValue> v, int? dec = null) => $"({v.X.DisplayFormula(dec)}, {v.Y.DisplayFormula(dec)}, {v.Z.DisplayFormula(dec)})";

        /// <summary>
        /// Convert an Fx Value into a Value Unit object
        /// </summary>
        /// <param name="fx">An Fx Value</param>
        /// <returns>An equivalent Value Unit</returns>
        public static ValueUnit ToValueUnit(this FxValue fx)
        {
            // Zero maps to EmptyValue just like empty, so a zero never becomes a ValueUnit
            // carrying a unit.
            if (fx.IsEmptyOrZero())
                return ValueUnit.EmptyValue;
            // A unit written in the formula wins over U, so the result keeps the unit the user
            // typed.
            var unitSymbol = FormulaHelper.FindUnitSymbol(fx.Formula()) ?? fx.U;
            return new ValueUnit(fx.ResultIn(unitSymbol), unitSymbol);
        }


        /// <summary>
        /// Convert an Fx Value into a Value Unit object
        /// </summary>
        /// <param name="fx">An Fx Value</param>
        /// <returns>An equivalent Value Unit</returns>
        public static ValueUnit ToMetricValueUnit(this FxValue fx)
        {
            // Unlike ToValueUnit, only an empty value maps to EmptyValue; zero is converted.
            if (fx.IsEmpty())
                return ValueUnit.EmptyValue;
            var unitSymbol = FormulaHelper.FindUnitSymbol(fx.Formula()) ?? fx.U;
            // The metric unit for this unit type is used when one is mapped. Otherwise the unit
            // found above is kept.
            unitSymbol = UnitsHelper.MetricUnits.GetValueOrDefault(fx.UnitType(), unitSymbol);
            return new ValueUnit(fx.ResultIn(unitSymbol), unitSymbol);
        }

        /// <summary>
        /// Convert a Value Unit into an Fx Value object
        /// </summary>
        /// <param name="vu">A Value Unit</param>
        /// <returns>An equivalent Fx Value</returns>
        public static FxValue ToFxValue(this ValueUnit vu)
        {
            // Zero and empty both give default(FxValue), which mirrors ToValueUnit.
            if (vu.IsEmptyOrZero())
                return default(FxValue);
            return new FxValue(vu.Value, vu.Unit);
        }

        /// <summary>
        /// Filter using comparison operator
        /// </summary>
        /// <param name="left">Left Fx Value</param>
        /// <param name="right">Right Fx Value</param>
        /// <param name="opType">Comparison Operator</param>
        /// <returns></returns>
        public static bool Filter(FxValue left, FxValue right, BinaryOperatorType opType)
        {
            // Operators not listed here always give false.
            switch (opType)
            {
                case BinaryOperatorType.Equal:
                    return left == right;
                case BinaryOperatorType.NotEqual:
                    return left != right;
                case BinaryOperatorType.Greater:
                    return left > right;
                case BinaryOperatorType.Less:
                    return left < right;
                case BinaryOperatorType.LessOrEqual:
                    return left <= right;
                case BinaryOperatorType.GreaterOrEqual:
                    return left >= right;
                default:
                    return false;
            }
        }
    }
}
