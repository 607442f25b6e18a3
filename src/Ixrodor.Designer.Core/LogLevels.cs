using System;

namespace Ixrodor.Designer.Core
{
    /// <summary>
    /// Kinds of messages to log or show.
    /// </summary>
    [Flags]
    public enum LogLevels
    {
        /// <summary>
        /// Powers of two so that levels can be combined; All is the union of every level.
        /// </summary>
        Warning = 1,
        Error = 2,
        Fatal = 4,
        Success = 8,
        All = Warning | Error | Fatal | Success
    }
}
