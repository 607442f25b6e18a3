/*
 * Bit flags for special bay kinds, where Default (0) means none set, so RestDeck | BracketBay
 * gives 0x09.
 */
using System;

namespace Ixrodor.Designer.LegacyData.Utils
{
    [Flags]
    public enum eBayType
    {
        Default             = 0,
        RestDeck            = 0x01,
        StairwayBay         = 0x02,
        StairLandingBay     = 0x04,
        BracketBay          = 0x08,
        ConnectorBay        = 0x10
    }
}
