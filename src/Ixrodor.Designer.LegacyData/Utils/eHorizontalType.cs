/*
 * Bit-flag horizontal member kinds with Description display text; Ledger is 0, so it is the value
 * with no bit set, and Undefined is -1, which has every bit set.
 */
using System;
using System.ComponentModel;

namespace Ixrodor.Designer.LegacyData.Utils
{
    [Flags]
    public enum eHorizontalType
    {
        [Description("None")]
        Undefined = -1,
        [Description("Ledger")]
        Ledger = 0,
        [Description("Double Ledger")]
        DoubleLedger = 0x1,
        [Description("Transom")]
        Transom = 0x02,
        [Description("Truss")]
        Truss = 0x4,
        [Description("Side Bracket")]
        SideBracket = 0x10,
        [Description("Board Clip")]
        BoardClip = 0x20,
        [Description("Tube and Clamp")]
        TubeClamp = 0x40,
        [Description("Guardrail")]
        Guardrail = 0x80,
        [Description("Mid Transom")]
        MidTransom = 0x100,
        [Description("Bridging Beam")]
        BridgingBeam = 0x200,
        [Description("Ladder Beam")]
        LadderBeam = 0x400,
        [Description("Ledger Infill")]
        InfillLedger = 0x800, 
        /// <summary>
        /// 0x1002 is 0x1000 plus the Transom bit, so a FrameGuardrail value also tests true for
        /// Transom.
        /// </summary>
        [Description("Frame Guardrail")]
        FrameGuardrail = 0x1002
    }
}
