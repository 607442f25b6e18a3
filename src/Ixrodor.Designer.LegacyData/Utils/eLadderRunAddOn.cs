using System;

namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Bit values: a ladder run may carry any combination of add-ons.
    /// </summary>
    [Flags]
    public enum eLadderRunAddOn
    {
        None = 0,
        SideBracket = 1,
        LadderCage = 2,
        TubeClampCage = 4,
        VerticalTubeSupport = 8,
        HorizontalTubeSupports = 16,
        ExternalAccessGate = 32,
        InternalAccessGate = 64,
        ExternalLadderBracket = 128
    }
}
