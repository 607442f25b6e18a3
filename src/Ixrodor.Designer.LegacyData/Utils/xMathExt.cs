using System;
using System.Collections.Generic;
using System.Linq;

using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.LegacyData.Utils
{
    public static class xMathExt
    {
        public const double SMALL = 0.0001;
        public const double TINY = 0.000001;
        public const double EPSILON = 0.00000001;

        #region ******** General Numeric Methods

        public static double Deg2Rad(double degrees)
        {
            return degrees.Times(Math.PI, 15).DevBy(180, 15);
        }

        /// <summary>
        /// Converts angle in radian to degree.
        /// </summary>
        /// <param name="radians">radians</param>
        /// <returns>degree</returns>
        public static double Rad2Deg(double radians)
        {
            return radians.Times(180.0, 15).DevBy(Math.PI, 15);
        }

        #endregion

        #region ******** Decimal math methods (avoids floating point errors caused by binary conversion of the decimal fraction)

        public static double ToDouble(this decimal num)
        {
            return (double)num;
        }

        public static double? ToDouble(this decimal? num)
        {
            return num == null ? (double?)null : (double)num;
        }

        public static decimal? ToDecimal(this double num)
        {
            try
            {
                return double.IsNaN(num) ? (decimal?)null : Convert.ToDecimal(num);
            }
            catch (OverflowException) //Value was either too large or too small for a Decimal.
            {
                return null;
            }
        }

        public static decimal? ToDecimal(this double? num)
        {
            return num == null ? (decimal?)null : num.Value.ToDecimal();
        }

        #endregion

        #region *******: Simple arithmetic mathematical functions (HISTORY: Prevents Floating Point Errors)

        public static double Plus(this double a, double b, int dec = 10)
        {
            var aDecimal = a.ToDecimal();
            var bDecimal = b.ToDecimal();
            if (aDecimal != null && bDecimal != null)
                return ToDouble((decimal)aDecimal + (decimal)bDecimal).Fix(dec);
            return (a + b).Fix(dec);
        }

        public static double Plus(this double? a, double? b)
        {
            return (a ?? 0).Plus(b ?? 0);
        }
        public static double Plus(this double? a, double b)
        {
            return (a ?? 0).Plus(b);
        }
        public static double Plus(this double a, double? b)
        {
            return a.Plus(b ?? 0);
        }

        public static double Minus(this double a, double b, int dec = 10)
        {
            var aDecimal = a.ToDecimal();
            var bDecimal = b.ToDecimal();
            if (aDecimal != null && bDecimal != null)
                return ToDouble((decimal)aDecimal - (decimal)bDecimal).Fix(dec);
            return (a - b).Fix(dec);
        }
        public static double Minus(this double? a, double? b)
        {
            return (a ?? 0).Minus(b ?? 0);
        }
        public static double Minus(this double? a, double b)
        {
            return (a ?? 0).Minus(b);
        }
        public static double Minus(this double a, double? b)
        {
            return a.Minus(b ?? 0);
        }

        public static double Times(this double a, double b, int dec = 10)
        {
            var aDecimal = a.ToDecimal();
            var bDecimal = b.ToDecimal();
            if (aDecimal != null && bDecimal != null)
                return ToDouble((decimal)aDecimal * (decimal)bDecimal).Fix(dec);
            return (a * b).Fix(dec);
        }
        public static double Times(this double? a, double? b)
        {
            return (a ?? 0).Times(b ?? 0);
        }
        public static double Times(this double? a, double b)
        {
            return (a ?? 0).Times(b);
        }
        public static double Times(this double a, double? b)
        {
            return a.Times(b ?? 0);
        }

        public static double? TimesOrNull(this double? a, double? b)
        {
            if (a != null && b != null)
                return a.Value.Times(b.Value);
            return null;
        }

        /// <summary> Divides a double by another without loss of floating point precision </summary>
        /// <param name="a">Numerator</param>
        /// <param name="b">Denominator</param>
        /// <param name="dec">Optional decimals to round to; default is 10</param>
        /// <returns>double representation of decimals after accounting for floating point precision</returns>
        public static double DevBy(this double a, double b, int dec = 10)
        {
            var aDecimal = a.ToDecimal();
            var bDecimal = b.ToDecimal();
            if (aDecimal != null && bDecimal != null && bDecimal != 0)
                return ToDouble((decimal)aDecimal / (decimal)bDecimal).Fix(dec);
            return (a / b).Fix(dec);
        }
        public static double DevBy(this double? a, double? b)
        {
            return (a ?? 0).DevBy(b ?? 0);
        }
        public static double DevBy(this double? a, double b)
        {
            return (a ?? 0).DevBy(b);
        }
        public static double DevBy(this double a, double? b)
        {
            return a.DevBy(b ?? 0);
        }

        public static double AbsMinus(this double a, double b)
        {
            return Math.Abs(a.Minus(b));
        }

        public static double Pow(this double a, double b)
        {
            return Math.Pow(a, b).Fix();
        }

        public static double Root(this double a, double b)
        {
            return Math.Pow(a, 1 / b).Fix(8);
        }

        public static double Pow(this double? a, double b)
        {
            return Math.Pow(a ?? 0, b).Fix(8);
        }

        public static double Root(this double? a, double b)
        {
            return Math.Pow(a ?? 0, 1 / b).Fix(8);
        }

        #endregion

        #region ******** Rounding Methods for comparison

        /// <summary>  Compares two doubles for equality including rounding errors </summary>
        /// <param name="a">First value to compare</param>
        /// <param name="b">Second value to compare</param>
        /// <param name="tol">Tolerance to extend equal to include rounding errors. Default is below 6 decimal digits</param> 
        /// <returns>Returns true if doubles are within tol of each other and false if they're not.</returns>
        public static bool EQ(this double a, double b, double tol = TINY)
        {
            return a == b || Math.Abs(a - b) <= tol;
        }
        public static bool EQ(this double? a, double? b, double tol = TINY)
        {
            if (a == null || b == null)
                return false;
            return ((double)a).EQ((double)b, tol);
        }
        public static bool EQ(this double? a, double b, double tol = TINY)
        {
            if (a == null)
                return false;
            return ((double)a).EQ(b, tol);
        }
        public static bool EQ(this double a, double? b, double tol = TINY)
        {
            if (b == null)
                return false;
            return a.EQ((double)b, tol);
        }

        /// <summary>  Compares if first double is less than the second's double including rounding errors</summary>
        /// <param name="a">First value to compare</param>
        /// <param name="b">Second value to compare</param>
        /// <param name="gap">Allows room to compare </param>
        /// <returns>Returns true if first double is less than the second's double including rounding errors</returns>
        public static bool LT(this double a, double b, double gap = 0)
        {
            return (a.Plus(gap)) < b.Fix();
        }
        public static bool LT(this double? a, double? b, double gap = 0)
        {
            if (a == null || b == null)
                return false;
            return ((double)a).LT((double)b, gap);
        }
        public static bool LT(this double? a, double b, double gap = 0)
        {
            if (a == null)
                return false;
            return ((double)a).LT(b, gap);
        }
        public static bool LT(this double a, double? b, double gap = 0)
        {
            if (b == null)
                return false;
            return a.LT((double)b, gap);
        }

        /// <summary>  Compares if first double is greater than the second's double including rounding errors</summary>
        /// <param name="a">First value to compare</param>
        /// <param name="b">Second value to compare</param>
        /// <param name="gap">Allows room to compare </param>
        /// <returns>Returns true if first double is greater than the second's double including rounding errors</returns>
        public static bool GT(this double a, double b, double gap = 0)
        {
            return a.Minus(gap) > b;
        }
        public static bool GT(this double? a, double? b, double gap = 0)
        {
            if (a == null || b == null)
                return false;
            return ((double)a).GT((double)b, gap);
        }
        public static bool GT(this double? a, double b, double gap = 0)
        {
            if (a == null)
                return false;
            return ((double)a).GT(b, gap);
        }
        public static bool GT(this double a, double? b, double gap = 0)
        {
            if (b == null)
                return false;
            return a.GT((double)b, gap);
        }

        public static bool LE(this double a, double b, double tol = TINY)
        {
            return a.EQ(b, tol) || a.Fix() < b.Fix();
        }
        public static bool LE(this double? a, double? b, double tol = TINY)
        {
            if (a == null || b == null)
                return false;
            return ((double)a).LE((double)b, tol);
        }
        public static bool LE(this double? a, double b, double tol = TINY)
        {
            if (a == null)
                return false;
            return ((double)a).LE(b, tol);
        }
        public static bool LE(this double a, double? b, double tol = TINY)
        {
            if (b == null)
                return false;
            return a.LE((double)b, tol);
        }

        public static bool GE(this double a, double b, double tol = TINY)
        {
            return a.EQ(b, tol) || a.Fix() > b.Fix();
        }
        public static bool GE(this double? a, double? b, double tol = TINY)
        {
            if (a == null || b == null)
                return false;
            return ((double)a).GE((double)b, tol);
        }
        public static bool GE(this double? a, double b, double tol = TINY)
        {
            if (a == null)
                return false;
            return ((double)a).GE(b, tol);
        }
        public static bool GE(this double a, double? b, double tol = TINY)
        {
            if (b == null)
                return false;
            return a.GE((double)b, tol);
        }

        public static bool IsZero(this double num, double tol = TINY)
        {
            return num.EQ(0.0, tol);
        }

        public static bool Is0(this double? num, double tol = TINY)
        {
            return num?.IsZero(tol) == true;
        }

        public static int Sign(this double num, double tol = TINY)
        {
            if (num.EQ(0, tol))
                return 0;
            if (num.GT(0, tol))
                return 1;
            return -1;
        }

        /// <summary>  Casting on top of doubles. Compares two doubles without rounding errors</summary>
        /// <param name="num1">Number one</param>
        /// <param name="num2">Number two</param>
        /// <param name="tol">Tolerance of comparison</param>
        /// <returns>Returns true if within tolerance</returns>
        public static bool IsEqual(this double num1, double num2, double tol = 0.01)
        {
            return num1.EQ(num2, tol);
        }

        /// <summary>  Casting on top of doubles. Compares if number is in range without rounding errors</summary>
        /// <param name="num">Number one</param>
        /// <param name="minValue">Range bottom</param>
        /// <param name="maxValue">Range top</param>
        /// <param name="tol">Tolerance of comparison</param>
        /// <returns>Returns true if num is within tol of range indicated</returns>
        public static bool IsInRange(this double num, double minValue, double maxValue, double tol = 0.01)
        {
            return num.LE(maxValue, tol) && num.GE(minValue, tol);
        }

        /// <summary>  Casting on top of doubles. Compares if number is in range using binary comparison</summary>
        /// <param name="num">Number one</param>
        /// <param name="minValue">Range bottom</param>
        /// <param name="maxValue">Range top</param>
        /// <returns>Returns true if num is equal or within range indicated</returns>
        public static bool IsInRange(this int num, int minValue, int maxValue)
        {
            return minValue <= num && num <= maxValue;
        }

        /// <summary>  Casting on top of doubles. Compares if number is within set of provided numbers</summary>
        /// <param name="num">Number being compared</param>
        /// <param name="set">Set of integers to compare against</param>
        /// <returns>Returns true if num is in the set compared to. Only applies to ints</returns>
        public static bool IsInSet(this int num, params int[] set)
        {
            return set.Any(x => x == num);
        }

        /// <summary>  Casting on top of doubles. Compares if number is within set of provided numbers</summary>
        /// <param name="num">Number being compared</param>
        /// <param name="tol">Tolerance of comparison</param>
        /// <param name="set">Set of numbers to compare against</param>
        /// <returns>Returns true if num is within a certain tolerance in the set compared to. Only applies to double</returns>
        public static bool IsInSet(this double num, double tol = 0.01, params double[] set)
        {
            return set.Any(x => x.EQ(num, tol));
        }

        /// <summary>  Floats around to determine whether num with the introduction of a smaller tolerance rounds up to ceiling if enough </summary>
        /// <param name="num">Number to evaluate relative to rounding</param>
        /// <param name="tol">Tolerance of what is considered enough to round up</param>
        /// <returns>Returns rounded integer</returns>
        public static int Round(this double num, double tol = 0.01)
        {
            return (int)Math.Round(num.Plus(tol));
        }

        /// <summary>  Floats around to determine whether num with a small addition rounds up to ceiling if enough </summary>
        /// <param name="num">Number to evaluate relative to rounding</param>
        /// <param name="tol">Tolerance added before flooring</param>
        /// <returns>Returns truncated integer</returns>
        public static int Floor(this double num, double tol = 0.01)
        {
            return (int)Math.Floor(num.Plus(tol));
        }

        /// <summary>  Floats around to determine whether num with a small removal rounds up to ceiling if enough </summary>
        /// <param name="num">Number to evaluate relative to rounding</param>
        /// <param name="tol">Tolerance of what is considered enough to round up</param>
        /// <returns>Returns ceiling of number relative to the tolerance indicauted</returns>
        public static int Ceiling(this double num, double tol = 0.01)
        {
            return (int)Math.Ceiling(num.Minus(tol));
        }

        /// <summary>  Floats around to determine whether num with a removal of a small degree rounds to zero rather than one</summary>
        /// <param name="num">Number to evaluate relative to rounding</param>
        /// <param name="tol">Tolerance of what is considered enough to truncate</param>
        /// <returns>Returns truncated integer</returns>
        public static int Truncate(this double num, double tol = 0.01)
        {
            return (int)Math.Truncate(num.Plus(tol.Times(Math.Sign(num))));
        }

        public static int? Round(this double? num, double tol = 0.01)
        {
            if (num == null)
                return null;
            return ((double)num).Round(tol);
        }
        public static int? Floor(this double? num, double tol = 0.01)
        {
            if (num == null)
                return null;
            return ((double)num).Floor(tol);
        }
        public static int? Ceiling(this double? num, double tol = 0.01)
        {
            if (num == null)
                return null;
            return ((double)num).Ceiling(tol);
        }
        public static int? Truncate(this double? num, double tol = 0.01)
        {
            if (num == null)
                return null;
            return ((double)num).Truncate(tol);
        }

        public static int Round(this float num, double tol = 0.01)
        {
            return (int)Math.Round(num + tol);
        }
        public static int Floor(this float num, double tol = 0.01)
        {
            return (int)Math.Floor(num + tol);
        }
        public static int Ceiling(this float num, double tol = 0.01)
        {
            return (int)Math.Ceiling(num - tol);
        }
        public static int Truncate(this float num, double tol = 0.01)
        {
            return (int)Math.Truncate(num + tol * Math.Sign(num));
        }
        public static int? Round(this float? num, double tol = 0.01)
        {
            if (num == null)
                return null;
            return num.Value.Round(tol);
        }
        public static int? Floor(this float? num, double tol = 0.01)
        {
            if (num == null)
                return null;
            return num.Value.Floor(tol);
        }
        public static int? Ceiling(this float? num, double tol = 0.01)
        {
            if (num == null)
                return null;
            return num.Value.Ceiling(tol);
        }
        public static int? Truncate(this float? num, double tol = 0.01)
        {
            if (num == null)
                return null;
            return num.Value.Truncate(tol);
        }

        #endregion

        #region ******** Math Functions returning ints

        /// <summary>
        /// Divides a double by another and rounded off based on the denominator provided and returns an int
        /// </summary>
        /// <param name="num">Numerator</param>
        /// <param name="denominator">Denominator</param>
        /// <returns>Int result of the operation rounded off based on the denominator provided</returns>
        public static int RoundOff(this double num, int denominator)
        {
            return num.DevBy(denominator).Round() * denominator;
        }

        public static int RoundOff(this int num, int denominator)
        {
            return (int)Math.Round((double)num / denominator) * denominator;
        }

        #endregion

        #region ******** Other numeric methods

        /// <summary>
        /// Returns the decimal part of a double value without loss of floating point precision.
        /// </summary>
        /// <param name="num">The double value.</param>
        /// <returns>The decimal part of the double value.</returns>
        public static double DecimalPart(this double num)
        {
            return num.Minus((double)num.Truncate(0));
        }

        public static int GetNumDigits(this double num)
        {
            var ci = new System.Globalization.CultureInfo("en-US", false);
            var str = num.ToString(ci);
            return str.Substring(str.IndexOf(".") + 1).Length;
        }

        public static bool IsEven(this int num)
        {
            return num % 2 == 0;
        }

        public static bool IsEven(this int? num)
        {
            return num.GetValueOrDefault().IsEven();
        }

        /// <summary>
        /// Casting on top of doubles. Returns rounded off double as a string
        /// </summary>
        /// <param name="num">Number being rounded off</param>
        /// <param name="dec">Number of decimal points to round off to</param>
        /// <returns>Returns string of rounded off double</returns>
        public static string RoundToString(this double? num, int dec)
        {
            return num.HasValue ? num.Value.RoundToString(dec) : string.Empty;
        }
        public static string RoundToString(this double num, int dec)
        {
            if (!dec.IsInRange(0, 12))
                dec = 3;
            return Math.Round(num, dec).ToString();
        }

        /// <summary>
        /// Checks if an integer is null or 0
        /// </summary>
        /// <param name="num">Integer being counted to check</param>
        /// <returns>Returns true if null or zero</returns>
        public static bool IsNullOrZero(this int? num)
        {
            return !num.HasValue || (num == 0);
        }

        public static bool IsNullOrZero(this double? num)
        {
            return !num.HasValue || (num == 0);
        }

        /// <summary>
        /// Checks lists of Nullable double values and returns the lowest of them
        /// Is different from Functional MathMax/Min functions in that this function ignores any values that may be NULL in the lists
        /// </summary>
        /// <param name="args">First list of double values to provide min or max on</param>
        /// <returns>Returns the lowest or highest value</returns>
        public static double MinValue(params double?[] args)
        {
            var listCollection = args.Where(x => (x != null)).Select(x => (double)x).ToList();
            return listCollection.IsNullOrEmpty() ? 0 : listCollection.Min();
        }

        /// <summary>
        /// Checks lists of Nullable T values and returns the lowest of them
        /// Is different from Functional MathMax/Min functions in that this function ignores any values that may be NULL in the lists
        /// </summary>
        /// <typeparam name="T">Type for which the comparison is being made</typeparam>
        /// <param name="args">First list of double values to provide min or max on</param>
        /// <returns>Returns the lowest or highest value</returns>
        public static T MaxValue<T>(params T?[] args)
            where T : struct
        {
            var listCollection = args.Where(x => (x != null)).Select(x => (T)x).ToList();
            return listCollection.IsNullOrEmpty() ? default(T) : listCollection.Max();
        }
        public static T MinValue<T>(params T?[] args)
            where T : struct
        {
            var listCollection = args.Where(x => (x != null)).Select(x => (T)x).ToList();
            return listCollection.IsNullOrEmpty() ? default(T) : listCollection.Min();
        }

        public static bool IsNanOrInfinity(this double value)
        {
            return double.IsNaN(value) || double.IsInfinity(value);
        }

        #endregion
    }
}
