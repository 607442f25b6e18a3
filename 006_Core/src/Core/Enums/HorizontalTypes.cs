using System;
using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    [Flags]
    public enum HorizontalTypes
    {
        // the newer names first: ToString of a [Flags] enum gives the name declared last, so the older names stay in stored data
        Bracket = SideBracket,
        [Description("Unknown")]
        Unknown = -1,
        [Description("Ledger")]
        Ledger = 0,
        [Description("Double Ledger")]
        DoubleLedger = 1,
        [Description("Transom")]
        Transom = 2,
        [Description("Truss")]
        Truss = 4,
        [Description("Side Bracket")]
        SideBracket = 16,
        [Description("Tube and Clamp")]
        TubeClamp = 64,
        [Description("Guardrail")]
        Guardrail = 128,
        [Description("Mid Transom")]
        MidTransom = 256,
        [Description("Bridging Beam")]
        BridgingBeam = 512,
        [Description("Ladder Beam")]
        LadderBeam = 1024,
        [Description("Ledger Infill")]
        InfillLedger = 2048,
        [Description("Frame Guardrail")]
        FrameGuardrail = 4098,
        Bearer2APost = 8192,
    }
}
