using System.Collections.Generic;

namespace Ixrodor.Exchange.Core
{
    /// <summary>
    /// GetValueOrNull for class values: apart from <see cref="ExtensionMethods"/>, which holds the one for struct values
    /// (one class cannot hold two methods that differ only by their constraints).
    /// </summary>
    public static class DictionaryExtensions
    {
        public static V GetValueOrNull<K, V>(this IDictionary<K, V> dictionary, K key) where V : class
        {
            V value;
            if (dictionary.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
