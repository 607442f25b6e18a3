using System;

namespace Ixrodor.Designer.Core
{
    /// <summary>
    /// Scaffold systems of the legacy data. A material lists the systems it
    /// supports, so these are flags.
    /// </summary>
    [Flags]
    public enum eScafSystemID
    {
        None = 0,
        /// <summary>
        /// Undefined is a synonym of None, meaning a material with no supported systems.
        /// </summary>
        Undefined = None,
        Ringlock = 1,
        Cuplock = 2,
        Frame = 4,
        HakiSouth = 8,
        Feltbosse = 16,
        Puzzle = 32,
        RingnBase = 64,
        SEMI = 128
    }
}
