using System;

namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    /// Flags, e.g. LedgerToLedger | LadderAccess = 17.
    /// </summary>
    [Flags]
    public enum eMidTransomType
    {
        //NOTE: IF THIS LIST IS CHANGED, UPDATE GetMidTransomTypes IN BayOptions.cs
        None = 0,
        LedgerToLedger = 1,
        LedgerToDeck = 2,
        DeckToDeck = 4,
        TubeAndClamp = 8,
        LadderAccess = 16,
        WithSideExtension = 32,
        ClampedEnds = 64
    }
}
