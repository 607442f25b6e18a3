using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixrodor.Exchange.Core
{
    public static class EnumExtentions
    {
        /// <summary>
        /// Blank text returns default(TEnum), the value 0, before the enum check. A non-enum TEnum
        /// therefore throws only for text that is not blank.
        /// </summary>
        public static TEnum EnumParse<TEnum>(this string value, bool ignoreCase = false) where TEnum : struct
        {
            if (value.IsNullOrWhiteSpace())
            {
                return default(TEnum);
            }

            if (!typeof(TEnum).IsEnum)
            {
                throw new ArgumentException("Type provided must be an 'enum'", "T");
            }

            TEnum enumItm;
            // Enum.TryParse also takes numbers and comma lists, so "5" parses even when no name
            // has 5, and "A, B" gives A | B.
            if (Enum.TryParse(value, ignoreCase, out enumItm))
            {
                return enumItm;
            }

            return default(TEnum);
        }

        public static TEnum? NullEnumParse<TEnum>(this string value, bool ignoreCase = false) where TEnum : struct
        {
            if (!typeof(TEnum).IsEnum)
            {
                throw new ArgumentException("Type provided must be an 'enum'", "T");
            }

            // Only null and empty count as blank here. Whitespace reaches TryParse, fails and
            // gives null.
            if (value.IsNullOrEmpty())
            {
                return null;
            }

            TEnum enumItm;
            if (Enum.TryParse(value, ignoreCase, out enumItm))
            {
                return enumItm;
            }

            return null;
        }

        public static TEnum? NullEnumParse<TEnum>(this object value, bool ignoreCase = false) where TEnum : struct
        {
            // Any object is parsed from its text, so a boxed int 2 gives the value 2.
            if (value == null || value.ToStringOrNull().IsNullOrEmpty())
            {
                return null;
            }

            return NullEnumParse<TEnum>(value.ToString(), ignoreCase);
        }

        public static IEnumerable<T> GetFlags<T>(this Enum input) where T : struct
        {
            // by bit, not by ToString(): the text may be a combined name (All, A) or any synonym
            var value = Convert.ToInt64(input);
            // Zero yields one item, T's value 0, rather than nothing.
            if (value == 0)
                return new[] { (T)Enum.ToObject(typeof(T), 0) };

            // E.g. 6 yields the values 2 and 4. T is not checked against the type of input; each
            // set bit is converted to T.
            return Enumerable.Range(0, 64).Select(i => 1L << i).Where(x => (value & x) != 0).Select(x => (T)Enum.ToObject(typeof(T), x));
        }

        public static IEnumerable<Enum> GetFlags(this Enum e)
        {
            // Yields declared names, so one bit may appear once for each of its synonyms. A
            // combined name such as All appears when all its bits are set. The int unboxing throws
            // for enums not based on int.
            return Enum.GetValues(e.GetType()).Cast<Enum>().Where(x => (int)(object)x != 0 && e.HasFlag(x));
        }

        /// <summary>
        /// Determines whether [is] [the specified value].
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value">The value.</param>
        /// <param name="flag">The flag.</param>
        /// <returns><c>true</c> if [is] [the specified value]; otherwise, <c>false</c>.</returns>
        public static bool Is<T>(this Enum value, T flag)
        {
            try
            {
                // Compares the int values; it does not test bits, so Is(A | B, A) is false.
                // Different enum types with equal numbers match, and an enum not based on int
                // gives false.
                return (int)(object)value == (int)(object)flag;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Adds the flag.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value">The value.</param>
        /// <param name="flag">The flag.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException"></exception>
        public static T AddFlag<T>(this Enum value, T flag)
        {
            try
            {
                // T must be an int-based enum or int, since the int result is unboxed to T. Any
                // cast failure becomes ArgumentException.
                return (T)(object)((int)(object)value | (int)(object)flag);
            }
            catch(Exception ex)
            {
                throw new ArgumentException($"Could not append value to Enum type '{typeof(T).Name}'.", ex);
            }
        }


        /// <summary>
        /// Removes the flag.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value">The value.</param>
        /// <param name="flag">The flag.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException"></exception>
        public static T RemoveFlag<T>(this Enum value, T flag)
        {
            try
            {
                // E.g. 7 with flag 2 gives 5. A flag that is not set leaves value as it is.
                return (T)(object)((int)(object)value & ~(int)(object)flag);
            }
            catch (Exception ex)
            {
                throw new ArgumentException($"Could not remove value from Enum type '{typeof(T).Name}'.", ex);
            }
        }

        /// <summary>
        /// Sets the flag.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value">The value.</param>
        /// <param name="flag">The flag.</param>
        /// <param name="set">if set to <c>true</c> [set].</param>
        /// <returns></returns>
        public static T SetFlag<T>(this Enum value, T flag, bool set)
        {
            if (set)
            {
                return AddFlag(value, flag);
            }

            return RemoveFlag(value, flag);
        }

        /// <summary>
        /// Sets the flags.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value">The value.</param>
        /// <param name="flags">The flags.</param>
        /// <param name="set">if set to <c>true</c> [set].</param>
        /// <returns></returns>
        public static T SetFlags<T>(this Enum value, IEnumerable<T> flags, bool set) where T : Enum
        {
            // flags is enumerated twice, so a lazy query runs twice. An empty list applies 0,
            // which leaves value unchanged whether setting or clearing.
            value = (Enum)SetFlag(value, flags.FirstOrDefault(), set);
            foreach (T flag in flags.Skip(1))
            {
                value = (Enum)SetFlag(value, flag, set);
            }

            return (T)(object)value;
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetDescription(this Enum value)
        {
            // Added Try Catch to prevent exception if the value is not defined in the enum.
            try
            {
                if (value == null)
                    return String.Empty;

                // synonyms share a value and ToString may give any of them: take the description of whichever carries one
                var auributes = value.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                    .Where(x => x.GetValue(null).Equals(value))
                    .SelectMany(x => x.GetCustomAttributes(typeof (System.ComponentModel.DescriptionAttribute), false))
                    .Cast<System.ComponentModel.DescriptionAttribute>().ToArray();

                // Empty for an undeclared number or a flag combination, as no field has that
                // value.
                if (auributes != null && auributes.Length > 0)
                {
                    return auributes[0].Description;
                }

                return value.ToString();
            }
            catch
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// Determines whether [has flag] [the specified value].
        /// </summary>
        /// <param name="variable">The variable.</param>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if [has flag] [the specified value]; otherwise, <c>false</c>.
        /// </returns>
        public static bool HasFlag(this Enum variable, Enum value)
        {
            if (variable == null)
                return false;

            // C# picks the instance Enum.HasFlag over this extension, so this does not recurse. It
            // throws when the two enum types differ.
            return variable.HasFlag(value);
        }
    }
}
