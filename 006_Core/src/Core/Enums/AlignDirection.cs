using System;
using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    [Serializable]
    public enum AlignDirection
    {
        [Description("Parallel")]
        Parallel = 0,
        [Description("Perpendicular")]
        Perpendicular
    }
}
