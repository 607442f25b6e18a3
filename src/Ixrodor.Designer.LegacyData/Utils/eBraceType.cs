/*
 * Bit-flag brace kinds whose Description attributes carry display text; None is zero and every
 * other member holds one distinct bit, up to CrossBrace at 0x10.
 */
using System;
using System.ComponentModel;

namespace Ixrodor.Designer.LegacyData.Utils
{
    [Flags]
    public enum eBraceType
    {
        None = 0,
        [Description("Fixed Bay Brace")]
        Fixed = 0x1,
        [Description("Double Bay Brace")]
        DoubleFixed = 0x2,
        [Description("Tube & Clamp")]
        TubeClamp = 0x4,
        [Description("Double Tube & Clamp")]
        DoubleTubeClamp = 0x8,
        [Description("Cross Brace")]
        CrossBrace = 0x10,
    }
}
