using System;

namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Bit values, so plank kinds may be combined in one mask.
    /// </summary>
    [Flags]
    public enum ePlankType
    {
        None = 0,
        Steel = 1,
        Wood = 2,
        AlumPlyDeck = 4,
        AllAluminum = 8,
        AccessDeck = 16,
        CornerDeck = 32,
        SteelBattens = 64,
        Plywood = 128
    }
}
