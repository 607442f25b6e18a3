/*
 * Bit-flag vertical access members, each on its own bit so they can be combined, with None as
 * zero, e.g. GuardrailPost | HandrailPost = 0x11.
 */
using System;

namespace Ixrodor.Designer.LegacyData.Utils
{
    [Flags]
    public enum eAccessVerticalType
    {
        None                    = 0,
        GuardrailPost           = 0x1,    //standard
        TrimStandard            = 0x2,
        StandardWithBasePlate   = 0x4,    //standard with spigot
        ClampedHandrailPost     = 0x8,
        HandrailPost            = 0x10
    }
}
