using System;

namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Bit values: one entrance may combine several gate and rail kinds.
    /// </summary>
    [Flags]
    public enum eLadderEntranceType
    {
        None = 0,
        SwingGate = 1,
        DoubleSwingGate = 2,
        Closed = 4,
        SplitSide = 8,
        TubeClampGate = 16,
        Handrail = 32,
        DropArmGate = 64
    }
}
