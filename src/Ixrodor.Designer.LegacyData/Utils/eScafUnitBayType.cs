using System;

namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// AllBays is zero, so HasFlag(AllBays) is true for every value.
    /// </summary>
    [Flags]
    public enum eScafUnitBayType
    {
        AllBays = 0,
        RegularBays = 1,
        ConnectorBays = 2,
        CantileverBays = 4,
        SideBrackets = 8,
        StairwayBays = 16,
        StairLandingBays = 32,
        BaysWithLadder = 64,
        HangingBays = 128
    }
}
