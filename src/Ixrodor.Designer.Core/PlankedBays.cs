using System;

namespace Ixrodor.Designer.Core
{
    /// <summary>
    /// Which bays of a structure get planks.
    /// </summary>
    [Flags]
    public enum PlankedBays
    {
        /// <summary>
        /// Powers of two so that the kinds can be combined.
        /// </summary>
        Perimeter = 1,
        Internal = 2,
        Across = 4
    }
}
