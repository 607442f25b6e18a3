/*
 * Ladder placement options: AllOut 1 and AllIn 2, then FirstIn, FirstOut and Staggered on 8, 16
 * and 32, and further options numbered 33 to 40.
 */
using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    public enum LadderConfig
    {
        None = 0,
        [Description("All Outside")]
        AllOut = 1,
        [Description("All Inside")]
        AllIn = 2,
        [Description("First Inside")]
        FirstIn = 1 << 3,
        [Description("First Outside")]
        FirstOut = 1 << 4,
        Staggered = 1 << 5,
        Bottom = 33,
        BottomExt = 34,
        Easy = 35,
        Inside = 36,
        Right = 37,
        Thro = 38,
        Top = 39,
        TopExt = 40,
    }
}
