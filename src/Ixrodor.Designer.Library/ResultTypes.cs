using System;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Flags: each value is a power of two so results combine, e.g. Warning | Error is 6.
    /// </summary>
    [Flags]
    public enum ResultTypes
    {
        None = 0,
        Info = 1,
        Warning = 2,
        Error = 4
    }
}
