/*
 * Bit-flag deck features; Access | Hatch gives 0x3.
 */
using System;

namespace Ixrodor.Designer.LegacyData.Utils
{
    [Flags]
    public enum eDeckFeature
    {
        None         = 0x0,
        Access       = 0x1,
        Hatch        = 0x2,
        Ladder       = 0x4, //OBSOLETE
    }
}
