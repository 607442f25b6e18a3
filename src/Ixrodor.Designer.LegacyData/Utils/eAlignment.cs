/*
 * Bit-flag alignment values, each on its own bit so they combine, e.g. Start | Top = 0x11.
 */
using System;

namespace Ixrodor.Designer.LegacyData.Utils
{
    [Flags]
    public enum eAlignment
    {
        None = 0,
        Start = 0x1,
        End = 0x2,
        Middle = 0x4,
        Bottom = 0x8,
        Top = 0x10
    }
}
