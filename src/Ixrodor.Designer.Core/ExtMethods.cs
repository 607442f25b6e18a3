using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Core
{
    public static class ExtMethods
    {
        /// <summary>
        /// Splits a list such as "1,3,5" into its values.
        /// </summary>
        public static List<T> SplitToList<T>(this string value, char separator = ',')
        {
            if (value.IsNullOrWhiteSpace())
                return new List<T>();

            // Entries are trimmed and parsed with the invariant culture, so "1.5" reads the same
            // on every locale and "1,,3" gives [1, 3]. An entry that cannot convert to T throws.
            return value.Split(separator, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => (T)Convert.ChangeType(x.Trim(), typeof(T), CultureInfo.InvariantCulture))
                .ToList();
        }
    }
}
