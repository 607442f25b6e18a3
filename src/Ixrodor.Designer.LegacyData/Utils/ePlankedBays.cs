using System;

namespace Ixrodor.Designer.LegacyData.Utils
{
    [Flags]
    public enum ePlankedBays
    {
        /// <summary>
        /// Bit values; InternalBays is the only defined bit.
        /// </summary>
        None = 0,
        InternalBays = 1
    }
}
