using System;

namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Bit values that may be combined, for example External and Inclined.
    /// </summary>
    [Flags]
    public enum eLadderRunConfig
    {
        None = 0,
        External = 1,
        Internal = 2,
        Inclined = 4,
        FirstInternal = 8,
        FirstExternal = 16
    }
}
