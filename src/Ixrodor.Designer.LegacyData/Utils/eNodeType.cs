using System;

namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Bit values, so a node can be several kinds at once.
    /// </summary>
    [Flags]
    public enum eNodeType
    {
        None = 0,
        Ring = 1,
        Cup = 2,
        Pocket = 4,
        Double = 8,
        Clamp = 16
    }
}
