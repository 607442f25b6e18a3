/*
 * Brace kinds: None 0, Fixed 1 and DoubleFixed 2, then powers of two for the clamp and cross-brace
 * kinds, three aliases, and the further values 17 to 19.
 */
using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    public enum BraceType
    {
        None,
        [Description("Fixed Bay Brace")]
        Fixed,
        [Description("Double Bay Brace")]
        DoubleFixed,
        [Description("Tube & Clamp")]
        TubeClamp = 4,
        [Description("Double Tube & Clamp")]
        DoubleTubeClamp = 8,
        [Description("Cross Brace")]
        CrossBrace = 16,
        Single = Fixed,
        Diagonal = Fixed,
        Tube = TubeClamp,
        Normal = 17,
        OppHand = 18,
        PipeDripIronX = 19,
    }
}
