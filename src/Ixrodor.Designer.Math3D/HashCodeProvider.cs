using System;
using System.Collections.Generic;

namespace Ixrodor.Designer.Math3D
{
    public static class HashCodeProvider
    {
        /// <summary>
        /// The hash depends on item order. System.HashCode is seeded per process, so results differ
        /// between runs and must not be stored.
        /// </summary>
        public static int CombineMany<T>(IEnumerable<T> items)
        {
            var hash = new HashCode();
            foreach (var item in items)
            {
                hash.Add(item);
            }
            return hash.ToHashCode();
        }
    }
}
