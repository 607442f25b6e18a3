using System;

namespace Ixrodor.Designer.LegacyData.Utils
{
    [Flags]
    public enum eLadderType
    {
        /// <summary>
        /// Vertical is zero, so HasFlag(Vertical) is true for every value.
        /// </summary>
        Vertical = 0,
        Inclined = 1,
        HookOn = 2,
        BuiltIn = 4
    }
}
