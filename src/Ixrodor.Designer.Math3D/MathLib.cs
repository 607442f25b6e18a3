using System;
using System.Linq;

namespace Ixrodor.Designer.Math3D
{
    /// <summary>
    /// Numeric helpers for millimetre-based geometry. The arithmetic helpers pass results through
    /// Fix, which rounds to 8 decimals, so noise such as 5.6000000009 compares and prints as 5.6.
    /// </summary>
    public static class MathLib
    {
        /// <summary>
        /// Sentinel for "no value": double.Epsilon, the smallest positive double; zero stays a real
        /// value. Any helper that goes through Fix rounds it to 0, so the sentinel survives only
        /// plain assignment and comparison.
        /// </summary>
        public const double EmptyValue = double.Epsilon;

        /// <summary>
        /// Compares exactly, because with a tolerance 0 and other tiny values would also count as
        /// empty.
        /// </summary>
        public static bool IsEmpty(this double x) => x == EmptyValue;

        public static bool IsInfinity(this double x) => double.IsInfinity(x);

        public static bool IsNaN(this double x) => double.IsNaN(x);

        public static bool IsNaNOrInfinity(this double x) => x.IsNaN() || x.IsInfinity();

        /// <summary>
        /// Rejects NaN, ±Infinity, double.MinValue, double.MaxValue and EmptyValue. The two
        /// extremes are caught by the exact-equality branch of Eq.
        /// </summary>
        public static bool IsValid(this double x) => !x.IsNaN() && !x.IsInfinity() && !x.Eq(double.MinValue) && x.Eq(double.MaxValue) == false && !x.IsEmpty();

        /// <summary>
        /// Null and 0 both count as unset.
        /// </summary>
        public static bool IsNullOrZero(this int? x) => x == null || x == 0;

        #region Constants

        public const double Log10E = 0.4342945;
        public const double Log2E = 1.442695;
        /// <summary>
        /// Matches the default dec of Fix, which repeats the literal 8 instead of reading this
        /// constant, so change both together.
        /// </summary>
        public const int FixRoundingDigits = 8;
        public const double E = 2.718281828459045;
        /// <summary>
        /// Lengths are in millimetres because _1mm is 1, so _1in = 25.4, _6in = 152.4, _1ft = 304.8
        /// and _2ft = 609.6.
        /// </summary>
        public const double _1mm = 1;
        public const double _1m = _1mm * 1000;
        public const double _1in = 25.4;
        public const double _3in = 76.2;
        public const double _6in = _3in * 2;
        public const double _1ft = _6in * 2;
        public const double _2ft = _1ft * 2;
        public const double _3ft = 914.4;
        public const double E_09 = 0.000000001;
        public const double E_06 = 0.000001;
        public const double E_04 = 0.0001;
        public const double E_01 = 0.01;
        public const double _10mm = _1mm * 10;
        public const double _25mm = _10mm * 2.5;
        public const double _50mm = _25mm * 2;
        public const double Pi = Math.PI;
        public const double PIOver2 = Math.PI / 2;

        #endregion

        /// <summary>
        /// Returns an inverse double of x (1/x)
        /// </summary>
        public static double Inverse(this double x) => 1.0 / x;

        /// <summary>
        /// Casts toward zero: 2.9 becomes 2 and -2.9 becomes -2.
        /// </summary>
        public static int ToInt(this double x) => (int)x;

        /// <summary>
        /// Moves x by tol away from zero before truncating, so noise just short of an integer still
        /// lands on it: 2.9999995 gives 3 and -2.9999995 gives -3, while 2.99 still gives 2.
        /// </summary>
        public static int Truncate(this double x, double tol = E_06) => Math.Truncate(x.Add(MathLib.Multiply(tol, Math.Sign(x)))).ToInt();

        /// <summary>
        /// Rounds a number up to the smallest integral value greater than or equal to the number
        /// and accounting for rounding errors within the specified tolerance
        /// (by default -- 0.000001)
        /// </summary>
        public static int Ceiling(this double x, double tol = E_06) => Math.Ceiling(x - tol).ToInt();

        /// <summary>
        /// Rounds a number down to the largest integral value less than or equal to the number
        /// and accounting for rounding errors within the specified tolerance
        /// (by default -- 0.000001)
        /// </summary>
        public static int Floor(double x, double tol = E_06) => Math.Floor(x + tol).ToInt();

        /// <summary>
        /// Rounds a number to nearest integral value to specified number of decimal points.
        /// <param name="digits">
        /// We round to the closest number.
        /// The only case where we need to consider the MidpointRounding mode is when a number
        /// is halfway between two others - that is, when there is a remainder of 0.5.
        /// In the case where there is no decimal portion, the input value is returned without rounding.
        /// If the number has a decimal portion, the method rounds to the specified precision.
        /// If the number after the precision is exactly halfway between two numbers, the Math.Round method
        /// rounds to the nearest even number.
        /// </param>
        /// </summary>
        public static double Round(this double x, int digits = 0) => Math.Round(x, digits);

        /// <summary>
        /// Ex.: 9.999 RoundBy 5 = 10, 7.234 RoundBy 0.01 = 7.23
        /// </summary>
        public static double RoundBy(this double x, double divisor = 1) => Math.Round(x / divisor) * divisor;

        /// <summary>
        /// Rounds a number to the nearest integer after adding the specified tolerance
        /// (by default -- 0.000001)
        /// </summary>
        public static int RoundToInt(double x, double tol = 0.000001) => (x + tol).Round().ToInt();

        /// <summary>
        /// Linearly interpolates between a and b by the amount percentage.
        /// </summary>
        public static double Lerp(this double a, double b, double amount) => a + (b - a) * amount;

        /// <summary>
        /// Determines a normalized percentage representation of the amount midway between the start and end.
        /// </summary>
        public static double InverseLerp(this double amount, double start, double end) => (amount - start
            ) / (end - start);

        /// <summary>
        /// Returns the average of a and b.
        /// </summary>
        public static double Average(this double a, double b) => a.Lerp(b, 0.5);

        /// <summary>
        /// Returns the arithmetic mean of a sequence of double numbers.
        /// </summary>
        public static double Average(params double[] values) => values.Average();

        /// <summary>
        /// Spot in the loop between zero and total: repeat (0, 1, 0, 1, 0, 1) rather than (0, 1, 2, 3, 4, 5)
        /// which is useful for curves etc.
        /// </summary>
        public static double Normalize(this double v, double length) => (v % length).ValueOrFunc(x => x < 0, x => x + length
            ).Divide(length);

        /// <summary>
        /// Returns the decimal part of any floating point value
        /// Ex.: Math.DecimalPart(3.44) = 0.44 | Math.DecimalPart(1234.5678) = 0.5678
        /// </summary>
        public static double DecimalPart(this double v) => v.Minus(Math.Truncate(v));

        /// <summary>
        /// Returns representation of the double number in string format using the .ToString() method.
        /// Also allows to select the 'level of precision' (number of decimal places to show).
        /// </summary>
        /// <param name="dec">The number of decimal places</param>
        public static string RoundToString(this double? num, int dec) => !num.HasValue
            ? ""
            : RoundToString(num.Value, dec);

        /// <summary>
        /// Returns representation of the double number in string format using the .ToString() method.
        /// Also allows to select the 'level of precision' (number of decimal places to show).
        /// </summary>
        /// <param name="dec">
        /// The number of decimal places
        /// </param>
        public static string RoundToString(this double num, int dec) => Math.Round(num, dec.Clamp(0, 12)).ToString();

        /// <summary>
        /// Nulls are skipped. When every argument is null, or none is given, the result is 0, not
        /// null.
        /// </summary>
        public static double? MinValue(params double?[] args) => MinValue<double>(args);

        /// <summary>
        /// Same rule as MinValue: nulls are skipped, and the result is 0 when nothing is left.
        /// </summary>
        public static double? MaxValue(params double?[] args) => MaxValue<double>(args);

        /// <summary>
        /// Allows conditional logic at the beginning (pre-processing) or end (post-processing) of a
        /// double value depending on the result of a condition or value.
        /// </summary>
        public static double ValueOrFunc(this double v, Func<double, bool> condition, Func<double, double> evaluator
            ) => WithCondition(v, condition, evaluator, x => x);

        /// <summary>
        /// Maps the EmptyValue sentinel to null; 0 and every other value pass through.
        /// </summary>
        public static double? ValueOrNull(this double x)
        {
            if (x == EmptyValue) return null;
            return x;
        }

        #region Nullable overloads

        public static int? ToInt(this double? x)
        {
            if (x == null) return null;
            return ((double)x).ToInt();
        }

        public static int? Truncate(this double? x, double tol = E_06)
        {
            if (x == null) return null;
            return ((double)x).Truncate(tol);
        }

        /// <summary>
        /// Rounds a number up to the smallest integral value greater than or equal to the number
        /// and accounting for rounding errors within the specified tolerance
        /// (by default -- 0.000001)
        /// </summary>
        public static int? Ceiling(this double? x, double tol = E_06)
        {
            if (x == null) return null;
            // Subtracts tol before rounding up, so 3.0000004 gives 3 rather than 4.
            return ((double)x).Ceiling(tol);
        }

        /// <summary>
        /// Rounds a number down to the largest integral value less than or equal to the number
        /// and accounting for rounding errors within the specified tolerance
        /// (by default -- 0.000001)
        /// </summary>
        public static int? Floor(double? x, double tol = E_06)
        {
            if (x == null) return null;
            // Adds tol before rounding down, so 2.9999995 gives 3 rather than 2.
            return ((double)x).Floor(tol);
        }

        /// <summary>
        /// Rounds a number to nearest integral value to specified number of decimal points.
        /// <param name="digits">
        /// We round to the closest number.
        /// The only case where we need to consider the MidpointRounding mode is when a number
        /// is halfway between two others - that is, when there is a remainder of 0.5.
        /// In the case where there is no decimal portion, the input value is returned without rounding.
        /// If the number has a decimal portion, the method rounds to the specified precision.
        /// If the number after the precision is exactly halfway between two numbers, the Math.Round method
        /// rounds to the nearest even number.
        /// </param>
        /// </summary>
        public static double? Round(this double? x, int digits = 0)
        {
            if (x == null) return null;
            return ((double)x).Round(digits);
        }

        /// <summary>
        /// Ex.: 9.999 RoundBy 5 = 10, 7.234 RoundBy 0.01 = 7.23
        /// </summary>
        public static double? RoundBy(this double? x, double divisor = 1)
        {
            if (x == null) return null;
            // Ties follow the round-half-to-even rule of Math.Round: 12.5 RoundBy 5 gives 2.5,
            // which rounds to 2, so the result is 10. A divisor of 0 yields NaN.
            return ((double)x).RoundBy(divisor);
        }

        /// <summary>
        /// Rounds a number to the nearest integer after adding the specified tolerance
        /// (by default -- 0.000001)
        /// </summary>
        public static int? RoundToInt(double? x, double tol = E_06)
        {
            if (x == null) return null;
            // Adding tol before the half-to-even rounding makes positive halves round up: 2.5
            // gives 3, while -2.5 gives -2.
            return ((double)x).RoundToInt(tol);
        }

        public static double Negate(this double x) => -x;

        /// <summary>
        /// A null x counts as 0, because Multiply reads null as zero.
        /// </summary>
        public static double Negate(this double? x) => x.Multiply(-1);

        #endregion

        #region Calculation because of floating point calculations

        /// <summary>
        /// Turns a 5.6000000009 number into 5.6
        /// </summary>
        public static double Fix(double x, int dec = 8) => x.Round(dec);

        public static double? Fix(double? x, int dec = 8)
        {
            // Null stays null here. Add, Minus, Multiply and Divide instead read null as 0.
            if ((double?)null == x) return null;

            return ((double)x).Fix(dec);
        }

        /// <summary>
        /// The result is rounded by Fix to 8 decimals, so 0.1 + 0.2 gives exactly 0.3. Any result
        /// of magnitude 5e-9 or less collapses to 0.
        /// </summary>
        public static double Add(double a, double b) => (a + b).Fix();

        public static double Minus(double a, double b) => (a - b).Fix();

        /// <summary>
        /// A small product collapses to 0 here: 1e-5 × 1e-5 = 1e-10, which rounds to 0.
        /// </summary>
        public static double Multiply(double a, double b) => (a * b).Fix();

        /// <summary>
        /// A zero divisor is not checked. a/0 gives ±Infinity and 0/0 gives NaN, and Fix passes
        /// both through unchanged.
        /// </summary>
        public static double Divide(double a, double b) => (a / b).Fix();

        /// <summary>
        /// These overloads read a null operand as 0; the OrDefault forms return null instead.
        /// </summary>
        public static double Add(double? a, double b) => a.GetValueOrDefault().Add(b);

        public static double Add(double a, double? b) => a.Add(b.GetValueOrDefault());

        public static double Add(double? a, double? b) => a.GetValueOrDefault().Add(b.GetValueOrDefault());

        /// <summary>
        /// Returns null if either operand is null; otherwise returns the sum after Fix.
        /// </summary>
        public static double? PlusOrDefault(this double? a, double? b) => a.HasValue && b.HasValue ? (double?)a.Value.Add(b.Value) : null;

        public static double Minus(double? a, double b) => a.GetValueOrDefault().Minus(b);

        public static double Minus(double a, double? b) => a.Minus(b.GetValueOrDefault());

        public static double Minus(double? a, double? b) => a.GetValueOrDefault().Minus(b.GetValueOrDefault());

        public static double? MinusOrDefault(this double? a, double? b) => a.HasValue && b.HasValue ? (double?)a.Value.Minus(b.Value) : null;


        /// <summary>
        /// Returns the absolute difference a - b
        /// </summary>
        public static double AbsMinus(this double a, double b) => a.Minus(b).Abs();

        public static double Multiply(double? a, double b) => a.GetValueOrDefault().Multiply(b);

        public static double Multiply(double a, double? b) => a.Multiply(b.GetValueOrDefault());

        public static double Multiply(double? a, double? b) => a.GetValueOrDefault().Multiply(b.GetValueOrDefault());

        public static double? MultiplyOrDefault(this double? a, double? b) => a.HasValue && b.HasValue 
            ? (double?)a.Value.Multiply(b.Value) : null;
        
        public static double Divide(double? a, double b) => a.GetValueOrDefault().Divide(b);

        /// <summary>
        /// A null divisor counts as 0, so this follows the zero-divisor rule of Divide.
        /// </summary>
        public static double Divide(double a, double? b) => a.Divide(b.GetValueOrDefault());

        public static double Divide(double? a, double? b) => a.GetValueOrDefault().Divide(b.GetValueOrDefault());

        public static double? DivideOrDefault(this double? a, double? b) => a.HasValue && b.HasValue 
            ? (double?)a.Value.Divide(b.Value) : null;

        #endregion

        /// <summary>
        /// Gets the absolute value of the number e.g. -7 stays 7, 3.01 stays 3.01
        /// </summary>
        public static double Abs(double x) => Math.Abs(x);

        /// <summary>
        /// Returns the square of the number
        /// </summary>
        public static double Sqr(this double x) => x * x;

        /// <summary>
        /// Returns the square root of the number
        /// </summary>
        public static double Sqrt(this double x) => Math.Sqrt(x);

        /// <summary>
        /// Returns the cube of the number
        /// </summary>
        public static double Cube(this double x) => x * x * x;

        /// <summary>
        /// Raises a number to the power of a specific number.
        /// </summary>
        /// <returns>
        /// (double) Ex.: 5 ^ 3
        /// </returns>
        public static double Pow(this double x, double y) => Math.Pow(x, y);

        /// <summary>
        /// Raises a number by the 1 / root part.
        /// <para />
        /// Ex.: 5.Root(3) = 5 ^ (1 / 3)
        /// </summary>
        /// <returns>
        /// (double) Ex.: 5 ^ (1 / 3)
        /// </returns>
        public static double Root(this double x, double y) => Math.Pow(x, 1 / y);

        /// <summary>
        /// Returns 0 if the value is approximately = 0 (within 0.0001 by default),
        /// -1 as an indication that the value is negative
        /// 1 if the value is positive, otherwise.
        /// Examples: (0.00001).Sign() == 0 because it's < 0.0001
        /// </summary>
        /// <param name="x">
        /// The value
        /// </param>
        /// <param name="tol">tolerance</param>
        public static int Sign(this double x, double tol = 0.0001) => x.Is0(tol) ? 0 : Math.Sign(x);

        public static double Min(double a, double b) => Math.Min(a, b);

        public static double Max(double a, double b) => Math.Max(a, b);

        /// <summary>
        /// Ex.: x.Clamp(null, 45) = "If inputValue > 45, then return 45 else returns x"
        /// (x as double?).Clamp(47, 58) = "If inputValue > 58, then return 58
        /// else If inputValue < 47, then return 47, else return inputValue"
        /// </summary>
        public static double Clamp(this double x, double? min, double? max) => x.Min(max ?? x).Max(min ?? x);

        /// <summary>
        /// The a == b test comes first because subtracting two same-signed infinities gives NaN,
        /// which would never match. The tolerance is strict: a difference of exactly tol is not
        /// equal.
        /// </summary>
        public static bool Eq(double a, double b, double tol = 0.0001) => a == b || (a - b).Abs() < tol;

        /// <summary>
        /// The test is strict: |x| must be below tol, so with the default 0.0001 itself is not
        /// zero.
        /// </summary>
        public static bool Is0(double x, double tol = 0.0001) => x.Abs() < tol;

        /// <summary>
        /// LessThan (a is LESS than b)
        /// </summary>
        public static bool LT(this double a, double b) => a.Fix() < b.Fix();

        /// <summary>
        /// GreaterThan (a is GREATER than b)
        /// </summary>
        public static bool GT(double a, double b) => a.Fix() > b.Fix();

        /// <summary>
        /// LessThanOrEqual (a is LESS than or EQUAL to b)
        /// </summary>
        public static bool LTE(this double a, double b, double tol = 0.0001) => a.Eq(b, tol) || a.LT(b);

        /// <summary>
        /// GreaterThanOrEqual (a is GREATER than or EQUAL to b)
        /// </summary>
        public static bool GTE(double a, double b, double tol = 0.0001) => a.Eq(b, tol) || a.GT(b);

        #region Nullable overloads

        /// <summary>
        /// Checks if this value is 0 with a certain "Epsilon" tolerance.
        /// </summary>
        /// <param name="x">
        /// The nullable number to evaluate.
        /// </param>
        /// <param name="tol">
        /// The tolerance around the 0 value.
        /// </param>
        /// <returns>
        /// true if the absolute value of the number is within the tolerance,
        /// false otherwise.
        /// </returns>
        public static bool Is0(double? x, double tol = 0.0001) => x != null && ((double)x).Is0(tol);

        /// <summary>
        /// Applies max first, then min, so when min &gt; max the result is min: 5.Clamp(10, 3)
        /// gives 10. A null bound is skipped, and a null x stays null.
        /// </summary>
        public static double? Clamp(this double? x, double? min, double? max) => x == null
            ? (double?)null
            : x.Value.Clamp(min, max);

        /// <summary>
        /// A null operand makes these comparisons false; Eq(null, null) is false as well.
        /// </summary>
        public static bool Eq(double? a, double b, double tol = 0.0001) => a != null && a.Value.Eq(b, tol);

        public static bool Eq(double a, double? b, double tol = 0.0001) => b != null && a.Eq(b.Value, tol);

        public static bool Eq(double? a, double? b, double tol = 0.0001) => a != null && b != null && a.Value.Eq(b.Value, tol);

        public static bool LTE(this double? a, double b, double tol = 0.0001) => a != null && a.Value.LTE(b, tol);

        public static bool LTE(this double a, double? b, double tol = 0.0001) => b != null && a.LTE(b.Value, tol);

        public static bool LTE(this double? a, double? b, double tol = 0.0001) => a != null && b != null && a.Value.LTE(b.Value, tol);

        public static bool GTE(double? a, double b, double tol = 0.0001) => a != null && a.Value.GTE(b, tol);

        public static bool GTE(double a, double? b, double tol = 0.0001) => b != null && a.GTE(b.Value, tol);

        public static bool GTE(double? a, double? b, double tol = 0.0001) => a != null && b != null && a.Value.GTE(b.Value, tol);

        /// <summary>
        /// LT and GT compare values after Fix, so values less than about 5e-9 apart are neither
        /// less nor greater. LTE and GTE instead treat anything within tol (0.0001) as equal.
        /// </summary>
        public static bool LT(this double? a, double b) => a != null && a.Value.LT(b);

        public static bool LT(this double a, double? b) => b != null && a.LT(b.Value);

        public static bool LT(this double? a, double? b, double tol = 0.000001) => a != null && b != null && a.Value.LT(b.Value);

        public static bool GT(double? a, double b) => a != null && a.Value.GT(b);

        public static bool GT(double a, double? b) => b != null && a.GT(b.Value);
        
        /// <summary>
        /// GreaterThan (a is GREATER than b).
        /// Will return false if either a or b are null.
        /// </summary>
        public static bool GT(double? a, double? b) => a != null && b != null && a.Value.GT(b.Value);

        #endregion nullable specific code

        /// <summary>
        /// Determines whether the difference a - b lies within the specified interval.
        /// </summary>
        /// <param name="tol">The interval to test against</param>
        public static bool Eq(double a, double b, IntervalD tol) => a == b || (a - b).IsWithin(tol);

        /// <summary>
        /// Determines whether a number (double) falls within the range established by the input minimum and
        /// maximum parameters. Both bounds are inclusive and a plus/minus (±) tolerance is applied at both
        /// edges of the range (useful when dealing with floating point calculation rounding errors).
        /// </summary>
        /// <param name="x">The number to evaluate</param>
        /// <param name="min">minimum value</param>
        /// <param name="max">maximum value</param>
        /// <param name="tol">tolerance applied at the edges of the range, default = 0.0001</param>
        /// <returns>TRUE if x is within the range limited by min -- max, FALSE otherwise.</returns>
        public static bool IsWithin(this double x, double min, double max, double tol = 0.0001) => x.GTE(min, tol) && x.LTE(max, tol);

        /// <summary>
        /// Determines whether IsWithin(this double x, double min, double max) using the specified min-max interval.
        /// </summary>
        /// <returns>
        /// TRUE if x is within the range, FALSE otherwise.
        /// </returns>
        /// <param name="x">the number to test</param>
        /// <param name="tol">the interval with the min-max range</param>
        public static bool IsWithin(this double x, IntervalD tol) => tol.Contains(x, E_04);

        /// <summary>
        /// Determines whether a specified integer is within the given range, 
        /// inclusive of the upper and lower bounds.
        /// </summary>
        /// <param name="num">The number to test</param>
        /// <param name="minValue">The lower bound to test against.</param>
        /// <param name="maxValue">The upper bound to test against.</param>
        /// <returns>
        /// True, if the number is within the range, false otherwise.
        /// </returns>
        public static bool IsWithin(this int num, int minValue, int maxValue) => minValue <= num && num <= maxValue;

        /// <summary>
        /// tol comes before the params set, so the first value after v binds to tol: v.IsInSet(1,
        /// 2) tests v against {2} within 1. Callers must pass tol first.
        /// </summary>
        public static bool IsInSet(this double v, double tol  = E_04, params double[] set) => set.Any(x => x.Eq(v, tol));

        public static bool IsInSet(this int v, params int[] set) => set.Contains(v);

        /// <summary>
        /// In C# a negative odd number leaves remainder -1, not 0, so -3 counts as odd.
        /// </summary>
        public static bool IsEven(this int num) => num % 2 == 0;

        /// <summary>
        /// Null counts as 0, and therefore as even.
        /// </summary>
        public static bool IsEven(this int? num) => num.GetValueOrDefault().IsEven();

        public static int Min(int v1, int v2) => Math.Min(v1, v2);

        public static int Max(int v1, int v2) => Math.Max(v1, v2);

        /// <summary>
        /// Ex.: x.Clamp(0, 360)
        /// </summary>
        public static int Clamp(this int v, int min, int max) => v.Min(max).Max(min);

        /// <summary>
        /// Goes through the double RoundBy, so halves go to even: 15 RoundBy 10 gives 20, and 25
        /// RoundBy 10 also gives 20.
        /// </summary>
        public static int RoundBy(this int x, int divisor) => RoundBy(x, divisor: (double)divisor).ToInt();

        /// <summary>
        /// Converts a whole number of inches to millimetres: 3.inches() = 76.2.
        /// </summary>
        public static double inches(this int x) => x * _1in;

        public static double inch(this int x) => x * _1in;

        public static double DegreesToRadians(this double degrees) => degrees * Angles.DegToRad;

        public static double Hypotenuse(double w, double h) => Math.Sqrt(w.Pow(2) + h.Pow(2));

        /// <summary>
        /// Only the selected branch runs; the other function is never called.
        /// </summary>
        public static T WithCondition<T>(T value, Func<T, bool> condition, Func<T, T> funcIfTrue, Func<T, T> funcIfFalse
            ) where T : struct => !condition(value) ? funcIfFalse(value) : funcIfTrue(value);

        // gets the precision of a number
        public static int GetPrecision(double num)
        {
            var cnt = 0;
            while (num * Math.Pow(10, cnt) != Math.Round(num * Math.Pow(10, cnt))) cnt += 1;
            return cnt;
        }

        /// <summary>
        /// With no arguments, returns default(T) (0 for numbers) instead of throwing as
        /// Enumerable.Max would.
        /// </summary>
        public static T MaxValue<T>(params T[] args) where T : struct => args.Any() ? args.Max() : default(T);

        public static T MinValue<T>(params T[] args) where T : struct => args.Any() ? args.Min() : default(T);

        public static T? MaxValue<T>(params T?[] args) where T : struct
        {
            // Nulls are dropped before Max, so an empty or all-null list returns default(T), 0,
            // rather than null.
            var item = args.Where(x => x.HasValue).Select(x => x.Value).ToList();
            return item.Any() == false ? default(T) : item.Max();
        }

        public static T? MinValue<T>(params T?[] args) where T : struct
        {
            // Same rule as MaxValue: an empty or all-null list gives 0.
            var item = args.Where(x => x.HasValue).Select(x => x.Value).ToList();
            return item.Any() == false ? default(T) : item.Min();
        }

        #region Angles

        /// <summary>
        /// Methods take radians unless the name ends in _deg. The comparisons convert to degrees
        /// first.
        /// </summary>
        public static class Angles
        {
            public const double Rad360 = 2 * Math.PI;
            public const double Rad90 = Math.PI / 2.0;
            public const double Rad45 = Math.PI / 4.0;
            public const double Rad60 = Math.PI / 3.0;
            public const double Rad30 = Math.PI / 6.0;
            public const double Rad120 = 2.0 * Math.PI / 3.0;
            public const double Rad135 = 3.0 * Math.PI / 4.0;
            public const double Rad150 = 2.617993877991494;
            public const double Rad180 = Math.PI;
            public const double Deg01 = 0.0017453292519943296;
            public const double Deg05 = 0.008726646259971648;
            public const double Deg1 = 0.017453292519943295;
            public const double RadToDeg = 180 / Math.PI;
            public const double DegToRad = Math.PI / 180;

            public static double FromDegrees(double degrees) => degrees * MathLib.Angles.DegToRad;

            public static double ToDegrees(double radians) => radians * MathLib.Angles.RadToDeg;

            /// <summary>
            /// Null in, null out, through lifted multiplication.
            /// </summary>
            public static double? FromDegrees(double? degrees) => degrees * MathLib.Angles.DegToRad;

            public static double? ToDegrees(double? radians) => radians * MathLib.Angles.RadToDeg;

            /// <summary>
            /// Determines whether two radian angles are equal by converting to degrees and using the specified tolerance.
            /// </summary>
            /// <returns>
            /// TRUE if the angles are equal, FALSE otherwise.
            /// </returns>
            /// <param name="rad1">angle 1</param>
            /// <param name="rad2">angle 2</param>
            /// <param name="degreesTol">tolerance in degrees</param>
            public static bool AreEqual(double rad1, double rad2, double degreesTol = 0.5) => MathLib.Eq(rad1 * RadToDeg, rad2 * RadToDeg, degreesTol);

            /// <summary>
            /// Determines whether the angle in radians is zero by with a tolerance (by default, .5 degrees)
            /// </summary>
            /// <returns>
            /// TRUE if the angle is a 0 degree angle, false otherwise.
            /// </returns>
            /// <param name="rad">angle in radians</param>
            /// <param name="degreesTol">tolerance</param>
            public static bool IsZero(double rad, double degreesTol = 0.5) => (Normalize180(rad) * RadToDeg).Is0(degreesTol);

            /// <summary>
            /// Converts to degrees and compares without normalizing, so -10° is not within 340° to
            /// 370°.
            /// </summary>
            public static bool IsWithin(double radians, double minRad, double maxRad, bool inclusive = false, double tol = MathLib.Angles.Deg05
                )
            {
                var deg = ToDegrees(radians);
                var min = ToDegrees(minRad);
                var max = ToDegrees(maxRad);
                // The exclusive form ignores tol and uses GT and LT, which compare after Fix.
                if (inclusive == false)
                    return deg.GT(min) && deg.LT(max);
                else
                    return deg.GTE(min, tol) && deg.LTE(max, tol);
            }

            /// <summary>
            /// Determines if an angle is straight (0 or 180 degrees / 0 or Pi rad) within the specified tolerance.
            /// </summary>
            public static bool IsStraight(double rad, double tol = 0.0001) => Math.Sin(rad).Is0(tol);

            /// <summary>
            /// Determines if an angle is a 90 degree angle / right angle / corner / ortho
            /// </summary>
            public static bool IsRightAngle(double rad, double tol = 0.0001) => Math.Cos(rad).Is0(tol);

            /// <summary>
            /// Determines if an angle is straight (0 or 180 degrees / 0 or Pi rad) within the specified tolerance.
            /// </summary>
            public static bool IsStraight_deg(double deg, double tol = 0.0001) => Math.Sin(FromDegrees(deg)).Is0(tol);

            /// <summary>
            /// Determines if an angle is a 90 degree angle / right angle / corner / ortho
            /// </summary>
            public static bool IsRightAngle_deg(double deg, double tol = 0.0001) => Math.Cos(FromDegrees(deg)).Is0(tol);

            /// <summary>
            /// Turns the angle by half a turn and normalizes it: 90° gives -90°, and 0° gives 180°.
            /// </summary>
            public static double Reverse(double radians) => Normalize180(Rad180 + radians);

            /// <summary>
            /// Returns a radian angle normalized within -180 +180 Degrees range
            /// </summary>
            public static double Normalize180(double radians) => FromDegrees(Normalize180_deg(ToDegrees(radians)));

            /// <summary>
            /// The result lies in (-180, 180]: 190 gives -170, -180 gives 180, and 540 gives 180.
            /// </summary>
            public static double Normalize180_deg(double degrees)
            {
                if (degrees > -180 && degrees <= 180)
                    return degrees;
                // In C#, % keeps the sign of the dividend, so the value lands in (-360, 360), and
                // one shift of 360 brings it into range.
                degrees %= 360;
                if (degrees <= -180)
                    degrees += 360;
                else if (degrees > 180)
                    degrees -= 360;
                return degrees;
            }

            /// <summary>
            /// Returns a radian angle normalized within 0 - 360 degrees (0 - 2*Pi) range
            /// </summary>
            /// <param name="radians">radian angle</param>
            public static double Normalize360(double radians) => FromDegrees(Normalize360_deg(ToDegrees(radians)));

            /// <summary>
            /// Values in (0, 360] return unchanged, so 360 stays 360. 0 stays 0, and negatives move
            /// up: -90 gives 270 and -360 gives 0.
            /// </summary>
            public static double Normalize360_deg(double degrees)
            {
                if (degrees > 0 && degrees <= 360)
                    return degrees;
                if (degrees < 0)
                {
                    // Adds 360 repeatedly instead of using %, so the number of iterations grows
                    // with |degrees|.
                    do
                        degrees += 360;
                    while (degrees < 0.0);
                }
                else
                    degrees %= 360;
                return degrees;
            }
        }

        #endregion
    }

    /// <summary>
    /// The extension forms of the MathLib methods that callers also use as plain functions (using static MathLib).
    /// </summary>
    public static class MathLibExtensions
    {
        /// <summary>
        /// Each forwarder passes its own default, which overrides the one in MathLib, so keep the
        /// two equal. MathLib's own calls such as a.Fix(), a.Add(b) and x.Abs() bind to these
        /// forwarders.
        /// </summary>
        public static bool GTE(this double a, double b, double tol = 0.0001) => MathLib.GTE(a, b, tol);
        public static bool GTE(this double? a, double b, double tol = 0.0001) => MathLib.GTE(a, b, tol);
        public static bool GTE(this double a, double? b, double tol = 0.0001) => MathLib.GTE(a, b, tol);
        public static bool GTE(this double? a, double? b, double tol = 0.0001) => MathLib.GTE(a, b, tol);
        /// <summary>
        /// tol applies to the sine, not to an angle. Near 0 and 180° the sine tracks the angle's
        /// offset, so 0.0001 is about 0.0057°.
        /// </summary>
        public static bool IsStraight(this double rad, double tol = 0.0001) => MathLib.Angles.IsStraight(rad, tol);
        public static bool IsRightAngle(this double rad, double tol = 0.0001) => MathLib.Angles.IsRightAngle(rad, tol);
        public static int Floor(this double x, double tol = MathLib.E_06) => MathLib.Floor(x, tol);
        public static int RoundToInt(this double x, double tol = 0.000001) => MathLib.RoundToInt(x, tol);
        public static int? Floor(this double? x, double tol = MathLib.E_06) => MathLib.Floor(x, tol);
        public static int? RoundToInt(this double? x, double tol = MathLib.E_06) => MathLib.RoundToInt(x, tol);
        public static double Fix(this double x, int dec = 8) => MathLib.Fix(x, dec);
        public static double? Fix(this double? x, int dec = 8) => MathLib.Fix(x, dec);
        public static double Add(this double a, double b) => MathLib.Add(a, b);
        public static double Minus(this double a, double b) => MathLib.Minus(a, b);
        public static double Multiply(this double a, double b) => MathLib.Multiply(a, b);
        public static double Divide(this double a, double b) => MathLib.Divide(a, b);
        public static double Add(this double? a, double b) => MathLib.Add(a, b);
        public static double Add(this double a, double? b) => MathLib.Add(a, b);
        public static double Add(this double? a, double? b) => MathLib.Add(a, b);
        public static double Minus(this double? a, double b) => MathLib.Minus(a, b);
        public static double Minus(this double a, double? b) => MathLib.Minus(a, b);
        public static double Minus(this double? a, double? b) => MathLib.Minus(a, b);
        public static double Multiply(this double? a, double b) => MathLib.Multiply(a, b);
        public static double Multiply(this double a, double? b) => MathLib.Multiply(a, b);
        public static double Multiply(this double? a, double? b) => MathLib.Multiply(a, b);
        public static double Divide(this double? a, double b) => MathLib.Divide(a, b);
        public static double Divide(this double a, double? b) => MathLib.Divide(a, b);
        public static double Divide(this double? a, double? b) => MathLib.Divide(a, b);
        public static double Abs(this double x) => MathLib.Abs(x);
        public static double Min(this double a, double b) => MathLib.Min(a, b);
        public static double Max(this double a, double b) => MathLib.Max(a, b);
        public static bool Eq(this double a, double b, double tol = 0.0001) => MathLib.Eq(a, b, tol);
        public static bool Is0(this double x, double tol = 0.0001) => MathLib.Is0(x, tol);
        public static bool GT(this double a, double b) => MathLib.GT(a, b);
        public static bool Is0(this double? x, double tol = 0.0001) => MathLib.Is0(x, tol);
        public static bool Eq(this double? a, double b, double tol = 0.0001) => MathLib.Eq(a, b, tol);
        public static bool Eq(this double a, double? b, double tol = 0.0001) => MathLib.Eq(a, b, tol);
        public static bool Eq(this double? a, double? b, double tol = 0.0001) => MathLib.Eq(a, b, tol);
        public static bool GT(this double? a, double b) => MathLib.GT(a, b);
        public static bool GT(this double a, double? b) => MathLib.GT(a, b);
        public static bool GT(this double? a, double? b) => MathLib.GT(a, b);
        public static bool Eq(this double a, double b, IntervalD tol) => MathLib.Eq(a, b, tol);
        public static int Min(this int v1, int v2) => MathLib.Min(v1, v2);
        public static int Max(this int v1, int v2) => MathLib.Max(v1, v2);
    }
}
