using System;
using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    [Serializable]
    public enum AlignDirection
    {
        Across = Perpendicular,
        Along = Parallel,
        AlongTheLength = Parallel,
        Length = Parallel,
        Width = Perpendicular,
        [Description("Parallel")]
        Parallel = 0,
        [Description("Perpendicular")]
        Perpendicular,
        Horizontal = 2,
        Left = 3,
        NEGATIVE = 4,
        POSITIVE = 5,
        Right = 6,
        Vertical = 7,
    }
}
