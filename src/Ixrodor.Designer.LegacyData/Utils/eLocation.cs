using System;

namespace Ixrodor.Designer.LegacyData.Utils
{
    [Flags]
    public enum eLocation
    {
        /// <summary>
        /// Both equals In plus Out, which is 3, the two bits together.
        /// </summary>
        None = 0,
        In = 1,
        Out = 2,
        Both = In + Out
    }
}
