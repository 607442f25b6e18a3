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
    }
}
