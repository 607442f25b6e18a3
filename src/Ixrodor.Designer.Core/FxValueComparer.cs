/*
 * Sorts nullable FxValue items so that null or empty values come before those with content, and
 * treats two null or empty values as equal.
 */
using System;
using System.Collections.Generic;

namespace Ixrodor.Designer.Core
{
    public class FxValueComparer : IComparer<FxValue?>
    {
        public int Compare(FxValue? x, FxValue? y)
        {
            if (x.IsNullOrEmpty() && y.IsNullOrEmpty())
            {
                return 0;
            }
            else if(!x.IsNullOrEmpty() && y.IsNullOrEmpty())
            {
                return 1;
            }
            else if (x.IsNullOrEmpty() && !y.IsNullOrEmpty())
            {
                return -1;
            }
            // Reached only when both sides have content.
            return x.Value.CompareTo(y.Value);
        }
    }
}
