using System.Collections.Generic;

namespace Ixrodor.Exchange.Core
{
    /// <summary>
    /// GetValueOrNull for class values: apart from <see cref="ExtensionMethods"/>, which holds the one for struct values
    /// (one class cannot hold two methods that differ only by their constraints).
    /// </summary>
    public static class DictionaryExtensions
    {
        /// <summary>
        /// A null dictionary throws here, unlike GetValueOrDefault below, which returns its default
        /// value.
        /// </summary>
        public static V GetValueOrNull<K, V>(this IDictionary<K, V> dictionary, K key) where V : class
        {
            V value;
            if (dictionary.TryGetValue(key, out value))
                return value;

            // A key stored with a null value also gives null, so the result cannot tell that key
            // from a missing one.
            return null;
        }

        /// <summary>
        /// The value of the key, or the default value when the dictionary is null or lacks the key
        /// </summary>
        public static V GetValueOrDefault<K, V>(this Dictionary<K, V> dictionary, K key, V defaultValue)
        {
            V value;
            // Takes Dictionary<K, V> itself, so a variable typed as IDictionary does not reach
            // this overload.
            return dictionary != null && dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }
    }
}
