/*
 * Builds composable boolean expression trees, converts numbers between measurement units, and
 * evaluates typed lengths such as 5' 3" or 2.5 m. Evaluate passes the text through PrepFormula,
 * which rewrites it into arithmetic with bracketed unit tokens such as 5*[ft]. CalculateExpression
 * then swaps each token for its factor from UnitsHelper.ConversionFactors and hands the string to
 * FormulaEvaluator, which by default uses DataTable.Compute. Convert, ConvertFrom and ConvertTo
 * scale values through each unit's ScaleFactor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace Ixrodor.Exchange.Core
{
    public static class PredicateBuilder
    {
        public static Expression<Func<T, bool>> True<T>() { return param => true; }
        public static Expression<Func<T, bool>> False<T>() { return param => false; }

        public static Expression<Func<T, bool>> Create<T>(Expression<Func<T, bool>> predicate) { return predicate; }

        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> first,
            Expression<Func<T, bool>> second)
        {
            return first.Compose(second, Expression.AndAlso);
        }

        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> first,
            Expression<Func<T, bool>> second)
        {
            return first.Compose(second, Expression.OrElse);
        }

        public static Expression<Func<T, bool>> Not<T>(this Expression<Func<T, bool>> expression)
        {
            return Expression.Lambda<Func<T, bool>>(
                Expression.Not(expression.Body), expression.Parameters);
        }

        /// <summary>
        /// Maps the second lambda's parameters to the first's by position, so the merged body
        /// refers to one parameter set; without this the result would reference an unbound
        /// parameter. The second lambda needs at least as many parameters as the first.
        /// </summary>
        private static Expression<T> Compose<T>(this Expression<T> first, Expression<T> second,
            Func<Expression, Expression, Expression> merge)
        {
            var map = first.Parameters.Select((f, i) => new {f, s = second.Parameters[i]})
                .ToDictionary(p => p.s, p => p.f);
            Expression secondBody = ParameterRebinder.ReplaceParameters(map, second.Body);
            return Expression.Lambda<T>(merge(first.Body, secondBody), first.Parameters);
        }

        private class ParameterRebinder : ExpressionVisitor
        {
            private readonly Dictionary<ParameterExpression, ParameterExpression> map;

            private ParameterRebinder(Dictionary<ParameterExpression, ParameterExpression> map)
            {
                this.map = map ?? new Dictionary<ParameterExpression, ParameterExpression>();
            }

            public static Expression ReplaceParameters(Dictionary<ParameterExpression, ParameterExpression> map,
                Expression exp)
            {
                return new ParameterRebinder(map).Visit(exp);
            }

            protected override Expression VisitParameter(ParameterExpression p)
            {
                ParameterExpression replacement;

                // Parameters missing from the map are left unchanged.
                if (map.TryGetValue(p, out replacement))
                {
                    p = replacement;
                }

                return base.VisitParameter(p);
            }
        }
    }

    public static class FormulaHelper
    {
        /// <summary>
        /// Decimals default to 1 for mm and 3 otherwise. For ft-in, 71.97 inches gives ft = 5 and
        /// in = round(11.97, 1) = 12.0, which rolls over to 6' 0".
        /// </summary>
        public static string ToFormula(this double num, string unitSymbol, int? dec = null)
        {
            var curlture = CultureInfo.CurrentCulture;
            var number = num;

            if (!dec.HasValue)
                dec = unitSymbol == "mm" ? 1 : 3;

            if (unitSymbol == "ft-in")
            {
                number = ConvertTo(num, "in", 15);
                var ft = Math.Floor(number / 12d);
                var @in = Math.Round(number - ft * 12d, 1);
                if (@in >= 12d)
                {
                    ft += 1;
                    @in = 0;
                }

                return string.Format(curlture, "{0}' {1}\"", ft, @in);
            }

            number = ConvertTo(num, unitSymbol);

            // The g format drops trailing zeros after rounding.
            return string.Format(curlture, "{0:g} {1}", Math.Round(number, dec.Value), unitSymbol);
        }

        public static string ToFormula(this double? num, string unitSymbol, int? dec = null)
        {
            return !num.HasValue ? null : num.Value.ToFormula(unitSymbol, dec);
        }

        public static string FindUnitSymbol(this string expression, bool internalUnit = false)
        {
            if (expression.IsNullOrEmpty()) return null;

            var formula = PrepFormula(expression);
            // Only the first bracketed token is looked at; internalUnit returns the base unit of
            // that token's type instead of its symbol.
            var rex = Regex.Match(formula, @"\[(\w+)\]");
            if (rex.Success)
            {
                var unit = UnitsHelper.FindUnit(rex.Groups[1].Value);
                if (unit != null)
                    return internalUnit ? UnitsHelper.BaseUnits[unit.Value.UnitType] : unit.Value.Symbol;
            }

            return null;
        }

        public static bool IsValidFormula(string expression)
        {
            if (expression.IsNullOrEmpty()) return false;

            var result = ValueUnit.Parse(expression);

            return result != null;
        }

        public static bool IsValidValueUnit(string expression)
        {
            if (expression.IsNullOrEmpty()) return false;

            var formula = PrepFormula(expression);
            var result = Regex.Matches(formula, @"\[(\w+)\]");

            // Needs exactly one unit token after preparation, so input that reduces to "0" fails.
            return result.Count == 1;
        }

        /// <summary>
        /// The result is num * from.ScaleFactor / to.ScaleFactor; with factors 0.001 and 1, 2500
        /// becomes 2.5. Unknown units throw ArgumentException, and units of different types throw
        /// InvalidCastException.
        /// </summary>
        public static double Convert(double num, string fromUnit, string toUnit, int dec = 10)
        {
            var from = UnitsHelper.FindUnit(fromUnit);
            var to = UnitsHelper.FindUnit(toUnit);

            if (from == null)
                throw new ArgumentException("Unable to identify specified unit", fromUnit);

            if (to == null)
                throw new ArgumentException("Unable to identify specified unit", toUnit);

            if (from.Value.UnitType != to.Value.UnitType)
                throw new InvalidCastException("Specified units are not compatible");

            return Math.Round(num * from.Value.ScaleFactor / to.Value.ScaleFactor, dec);
        }

        public static double ConvertFrom(this double num, string symbol)
        {
            var unit = UnitsHelper.FindUnit(symbol);
            if (unit == null)
                throw new Exception("Invalid unit symbol");

            return Convert(num, symbol, UnitsHelper.BaseUnits[unit.Value.UnitType]);
        }

        /// <summary>
        /// Converts from the base unit of the symbol's type into the symbol, treating ft-in as ft.
        /// The value is rounded to 10 places and then to roundDec, or 7 if none is given.
        /// </summary>
        public static double ConvertTo(this double num, string symbol, int? roundDec = null)
        {
            if (symbol == "ft-in") symbol = "ft";

            var unit = UnitsHelper.FindUnit(symbol);
            if (unit == null)
                throw new Exception("Invalid unit symbol");

            var v = Convert(num, UnitsHelper.BaseUnits[unit.Value.UnitType], symbol, 10);

            return Math.Round(v, roundDec ?? 7);
        }

        /// <summary>
        /// Returns null for empty input or any exception. The unit type comes from inUnit, else
        /// outUnit, else Distance, and the display unit of that type is used when inUnit is empty.
        /// The total is divided by outUnit's factor, or by 1 when outUnit is unknown or absent.
        /// </summary>
        public static double? Evaluate(string inputStr, string inUnit = null, string outUnit = null)
        {
            try
            {
                if (inputStr.IsNullOrEmpty()) return null;
                if (inputStr.Trim() == "0") return 0;

                UnitType? unitType = null;
                var factor = 1d;
                if (!inUnit.IsNullOrEmpty() && UnitsHelper.ConversionFactors.ContainsKey(inUnit))
                    unitType = UnitsHelper.GetUnitType(inUnit);

                if (!outUnit.IsNullOrEmpty() && UnitsHelper.ConversionFactors.ContainsKey(outUnit))
                {
                    factor = UnitsHelper.ConversionFactors[outUnit];
                    if (!unitType.HasValue)
                        unitType = UnitsHelper.GetUnitType(outUnit);
                }

                if (!unitType.HasValue)
                    unitType = UnitType.Distance;

                if (inUnit.IsNullOrEmpty())
                    inUnit = UnitsHelper.GetDisplayUnit(unitType.Value);

                if (inUnit == "ft-in") inUnit = "ft";

                var formula = PrepFormula(inputStr, inUnit);
                if (formula == "0") return 0;

                double tmp;
                // If preparation left a plain number, it is tagged with inUnit so it still gets
                // scaled.
                if (double.TryParse(formula, out tmp))
                    formula = formula + "*[" + inUnit + "]";

                var result = CalculateExpression(formula);

                return result.HasValue ? result.Value / factor : (double?) null;
            }
            catch
            {
                return null;
            }
        }


        private static double? CalculateExpression(string expression)
        {
            if (string.IsNullOrEmpty(expression)) return null;

            // Replaces each [key] token, ignoring case, with that key's factor.
            foreach (var measureUnitse in UnitsHelper.ConversionFactors)
                expression = expression.Replace($"[{measureUnitse.Key}]",
                    measureUnitse.Value.ToString(),
                    StringComparison.OrdinalIgnoreCase);

            // Factors printed in the current culture may use a decimal comma, which
            // DataTable.Compute would not read as a decimal point.
            expression = expression.Replace(",", ".");

            return FormulaEvaluator(expression);
        }

        private static double? Compute(string expression)
        {
            if (string.IsNullOrEmpty(expression)) return null;
            try
            {
                // Any parse error or non-numeric result ends as null.
                var result = new DataTable().Compute(expression, null);
                double rDec;
                if (result != null && double.TryParse(result.ToString(), out rDec))
                    return rDec;
            }
            catch
            {
                // ignored
            }

            return null;
        }

        /// <summary>
        /// "5 ft 3 in" becomes "5 ft + 3 in" and then "5*[ft] + 3*[in]"; "5'3"" becomes "5ft + 3in"
        /// and then the same. Numbers without a unit get "*[]", which is filled with defaultUnit at
        /// the end.
        /// </summary>
        private static string PrepFormula(string expression, string defaultUnit = null)
        {
            var formula = expression.Trim();
            formula = formula.Replace("°", "deg");
            // Input that Parse yields as zero short-circuits to "0", which Evaluate returns
            // directly.
            if (formula.Parse<double>() == 0)
                return "0";

            // Strips control and format characters.
            formula = Regex.Replace(formula, @"\p{C}+", string.Empty);
            formula = Regex.Replace(formula, "([-+]?\\d+)[']-?(\\d*(\\.\\d+)?|\\d\\/\\d)[\"]", "$1ft + $2in");
            formula = Regex.Replace(formula, @"\s+", " ");
            formula = formula.Replace("\"", "in").Replace("'", "ft");
            // Adds a plus between a unit and the number after it, so adjacent measures are summed.
            formula = Regex.Replace(formula, @"(\w.?\s+)(\d)", "$1+ $2");
            formula = Regex.Replace(formula, @"([-+]?\d+[.,]\d+|[-+.,]?\d+)\s?(\w+)?", "$1*[$2]");
            formula = formula.Replace("].", "]");
            // Turns exponent markers that were mistaken for units back into E notation, so 1E5
            // stays 1E5.
            formula = Regex.Replace(formula, @"\*?\[E([+-]?\d?)\]", "E$1");
            // Adds a leading zero to bare decimals such as .5.
            formula = Regex.Replace(formula, @"([^0-9])(\.\d)", "${1}0$2");
            if (formula.StartsWith(".")) formula = "0" + formula;
            formula = formula.Replace("*[]*", "*");
            formula = formula.Replace("*[]/", "/");
            // Multipliers and divisors lose their empty unit marker, so they scale the value
            // without adding a unit factor.
            formula = Regex.Replace(formula, @"(\/\s?|\*\s?)([-+]?\d+[.,]\d+|[-+.,]?\d+)\s?(\*\[\])?", "$1$2");
            if (!defaultUnit.IsNullOrEmpty()) formula = formula.Replace("*[]", "*[" + defaultUnit + "]");

            return formula;
        }

        /// <summary>
        /// A public, replaceable delegate that CalculateExpression calls; it defaults to Compute.
        /// </summary>
        public static Func<string, double?> FormulaEvaluator = Compute;
    }
}
