/*
 * Bit-flag corner treatments with Description display text; 0x08 is unused between
 * ConnectorBay4Leg (0x04) and ConnectorBay3Leg (0x10), so the bits are not contiguous.
 */
using System;
using System.ComponentModel;

namespace Ixrodor.Designer.LegacyData.Utils
{
    [Flags]
    //DEPRECATED: Corner Triangle
    public enum eCornerType
    {
        None = 0,
        [Description("Corner square bay")]
        CornerBay = 0x01,
        [Description("Overlapping bays")]
        Overlapping = 0x02,
        [Description("4-leg connector bay")]
        ConnectorBay4Leg = 0x04,
        [Description("3-leg connector bay")]
        ConnectorBay3Leg = 0x10,
        [Description("Corner Bracket Deck")]
        CornerBracket = 0x20,
        [Description("Side bracket corner")]
        SideBracket = 0x40
    }
}
