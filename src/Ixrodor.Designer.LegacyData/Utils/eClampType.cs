/*
 * Bit-flag clamp kinds; Standard is 0, meaning no other clamp bit is set.
 */
using System;

namespace Ixrodor.Designer.LegacyData.Utils
{
    [Flags]
    public enum eClampType
    {
        Standard    = 0,
        RightAngle  = 0x1,
        Swivel      = 0x2,
        Wedge       = 0x4,
        Bolt        = 0x8,
        HalfClamp   = 0x10,
    }
}
