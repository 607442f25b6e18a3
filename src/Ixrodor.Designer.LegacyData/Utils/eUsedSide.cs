using System;

namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Both is Start|End, which is 3. Max is a separate bit, 8.
    /// </summary>
    [Flags]
    public enum eUsedSide
    {
        None = 0,
        Start = 1,
        End = 2,
        Both = Start | End,
        Middle = 4,
        Max = 8
    }
}
