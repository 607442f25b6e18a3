using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Ixrodor.Exchange.Core
{
    public static class ExtensionMethods
    {
        #region String

        /// <summary>
        /// Compares ordinally, never by culture. Two nulls are equal, but null never equals an
        /// empty string, even with trim.
        /// </summary>
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        public static bool IsEqual(this string value, string other, bool ignoreCase = false, bool trim = false)
        {
            if (trim)
            {
                value = value?.Trim();
                other = other?.Trim();
            }

            return string.Equals(value, other, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// Null on either side gives false. An empty value matches any non-null str, and with trim
        /// a blank value becomes empty and matches too.
        /// </summary>
        public static bool HasString(this string str, string value, bool ignoreCase = false, bool trim = false)
        {
            if (str == null || value == null)
                return false;

            if (trim)
            {
                str = str.Trim();
                value = value.Trim();
            }

            return str.IndexOf(value, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0;
        }

        /// <summary>
        /// Converts the text to T; returns null when it cannot be converted.
        /// </summary>
        public static T? Parse<T>(this string value) where T : struct
        {
            if (value.IsNullOrWhiteSpace())
                return null;

            try
            {
                // The type's TypeConverter reads the text with the current culture. Any failure
                // gives null, including a type with no string converter.
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(value);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Converts the text to T (e.g. Version); returns default(T) when it cannot be converted.
        /// </summary>
        public static T TryParse<T>(this string value)
        {
            // For a value type, a failure cannot be told apart from parsing its zero value, since
            // both give default(T).
            if (value.IsNullOrWhiteSpace())
                return default(T);

            try
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(value);
            }
            catch
            {
                return default(T);
            }
        }

        public static string ToStringOrNull(this object value)
        {
            return value?.ToString();
        }

        public static string Left(this string value, int length)
        {
            // A length at or beyond the text's length returns the same string; a negative length
            // throws from Substring.
            if (value == null || value.Length <= length)
                return value;

            return value.Substring(0, length);
        }

        public static string Right(this string value, int length)
        {
            if (value == null || value.Length <= length)
                return value;

            // Keeps the last length characters, e.g. "abcdef".Right(2) is "ef".
            return value.Substring(value.Length - length);
        }

        #endregion

        #region Collections

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            // Any() starts enumerating, so a lazy source runs up to its first item here.
            return source == null || !source.Any();
        }

        public static IEnumerable<T> FilterNulls<T>(this IEnumerable<T> source)
        {
            return source.Where(x => x != null);
        }

        public static T GetFirst<T>(this IEnumerable<T> source, Func<T, bool> predicate = null)
        {
            if (source == null)
                return default(T);

            return predicate == null ? source.FirstOrDefault() : source.FirstOrDefault(predicate);
        }

        /// <summary>
        /// The first item that matches, else the first item (Converters' loop over legacy structures relies on it to end).
        /// </summary>
        public static T GetFirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate = null)
        {
            // When a match exists, the predicate runs twice over the items up to it: once in Any
            // and again in First.
            if (source == null || predicate == null || !source.Any(predicate))
                return source.GetFirst();

            return source.First(predicate);
        }

        public static T GetLast<T>(this IEnumerable<T> source, Func<T, bool> predicate = null)
        {
            if (source == null)
                return default(T);

            return predicate == null ? source.LastOrDefault() : source.LastOrDefault(predicate);
        }

        public static IEnumerable<T> GetEveryNthMember<T>(this IEnumerable<T> source, int n)
        {
            // Keeps indices 0, n, 2n and so on; e.g. n = 3 over a..g gives a, d, g. n = 0 throws
            // DivideByZeroException when enumerated.
            return source.Where((x, i) => i % n == 0);
        }

        public static T GetElementAt<T>(this IEnumerable<T> source, int index)
        {
            // Negative or out-of-range indices give default(T) instead of throwing.
            return source == null ? default(T) : source.ElementAtOrDefault(index);
        }

        public static void RemoveLast<T>(this List<T> list)
        {
            if (list.Count > 0)
                list.RemoveAt(list.Count - 1);
        }

        public static string StringJoin<T>(this IEnumerable<T> source, string separator = ",")
        {
            // string.Join writes null items as empty strings.
            return string.Join(separator, source);
        }

        public static string ToStringList<T>(this IEnumerable<T> source, string separator = ",")
        {
            return string.Join(separator, source);
        }

        public static T Do<T>(this T item, Action<T> action)
        {
            if (item != null) // Fetch(...).Do(...) passes over an item not found
                action(item);
            return item;
        }

        public static bool IsNullOrDefault(this bool? value)
        {
            return value == null || value == false;
        }

        public static double? MaxOrDefault(this IEnumerable<double?> source)
        {
            // A null source and an empty sequence both give null; Max skips null entries.
            return source?.Max();
        }

        public static (K, V) ToTuple<K, V>(this KeyValuePair<K, V> pair)
        {
            return (pair.Key, pair.Value);
        }

        public static void AddItem<T>(this List<T> list, T item)
        {
            list.Add(item);
        }

        public static bool Invert(this bool value)
        {
            return !value;
        }

        public static void RemoveFirst<T>(this List<T> list)
        {
            if (list.Count > 0)
                list.RemoveAt(0);
        }

        public static bool Contains<T>(this (T, T) tuple, T value)
        {
            return EqualityComparer<T>.Default.Equals(tuple.Item1, value) || EqualityComparer<T>.Default.Equals(tuple.Item2, value);
        }

        public static List<T> ToList<T>(this (T, T) tuple)
        {
            return new List<T> { tuple.Item1, tuple.Item2 };
        }

        public static KeyValuePair<K, V>? GetValueOrNull<K, V>(this IDictionary<K, V> dictionary, Func<V, bool> predicate)
        {
            // Returns the first match in the dictionary's enumeration order, or null when none
            // matches.
            foreach (var pair in dictionary)
            {
                if (predicate(pair.Value))
                    return pair;
            }
            return null;
        }

        public static V? GetValueOrNull<K, V>(this IDictionary<K, V> dictionary, K key) where V : struct
        {
            V value;
            // A stored default(V) still comes back as a value; only a missing key gives null.
            if (dictionary.TryGetValue(key, out value))
                return value;

            return null;
        }

        /// <summary>
        /// Sets the value of the key; a null value removes the key.
        /// </summary>
        public static void SetValue<K, V>(this IDictionary<K, V> dictionary, K key, V? value) where V : struct
        {
            if (value.HasValue)
                dictionary[key] = value.Value;
            else
                dictionary.Remove(key);
        }

        public static void SetValue<K, V>(this IDictionary<K, V> dictionary, K key, V value) where V : class
        {
            // Null removes the key, so this overload never stores a null value.
            if (value != null)
                dictionary[key] = value;
            else
                dictionary.Remove(key);
        }

        #endregion
    }
}
