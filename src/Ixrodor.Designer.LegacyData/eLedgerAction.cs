/*
 * Ledger actions with Description display text; Skip displays as Remove, and ShiftDown uses -1
 * rather than the next number.
 */
using System;
using System.ComponentModel;

namespace Ixrodor.Designer.LegacyData
{
    public enum eLedgerAction
    {
        [Description("None")]
        None = 0,
        [Description("Remove")]
        Skip = 1,
        [Description("Shift Down")] //recreate with new level position
        ShiftDown = -1,
        [Description("Convert To Tube")]
        Convert2Tube = 2
    }
}
