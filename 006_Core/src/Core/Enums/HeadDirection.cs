using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    public enum HeadDirection
    {
        [Description("Forward")]
        Forward = 0,
        [Description("Backward")]
        Backward = 1,
        Alternate = 2,
        Start = Forward,
        End = Backward,
        Both = Alternate
    }
}
