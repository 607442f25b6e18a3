/*
 * Kinds of horizontal member as flags on a 64-bit underlying type. It holds named kinds with
 * display text, aliases for them, and single-bit kinds up to bit 43. Two members carry special
 * values: Unknown is -1 and Ledger is 0, and both affect flag tests.
 */
using System;
using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    [Flags]
    public enum HorizontalTypes : long
    {
        // the newer names first: ToString of a [Flags] enum gives the name declared last, so the older names stay in stored data
        Bearer = Transom,
        BridgeBeam = BridgingBeam,
        Default = Ledger,
        GuardRail = Guardrail,
        InFillLedger = InfillLedger,
        IsFrameGuardrail = FrameGuardrail,
        None = Unknown,
        Runner = Ledger,
        StandardLedger = Ledger,
        Tube = TubeClamp,
        TubeAndClamp = TubeClamp,
        Undefined = Unknown,
        Bracket = SideBracket,
        PlatformBracket = SideBracket,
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
        All = -1,
        /// <summary>
        /// The 1L suffix keeps each shift in long arithmetic. An int shift by 32 or more would
        /// wrap: for example 1 &lt;&lt; 32 on int is 1.
        /// </summary>
        BAND = 1L << 14,
        BaseRunner = 1L << 15,
        Beam = 1L << 16,
        Bench = 1L << 17,
        CrossBar = 1L << 18,
        FrameRail = 1L << 19,
        Handrail = 1L << 20,
        HangRail = 1L << 21,
        Holder = 1L << 22,
        HorizontalOnDeck = 1L << 23,
        InclinedBracket = 1L << 24,
        IsBridgingLift = 1L << 25,
        IsMetalGuardrail = 1L << 26,
        IsSupportBracket = 1L << 27,
        LedgerAngle = 1L << 28,
        LedgerPipe = 1L << 29,
        LedgerPlankC = 1L << 30,
        LedgerPlankRect = 1L << 31,
        Midrail = 1L << 32,
        PipeFencing = 1L << 33,
        PrefabPost = 1L << 35,
        RtLeg = 1L << 36,
        SawBar = 1L << 37,
        StillageCrossBar = 1L << 38,
        ToeBoard = 1L << 39,
        VerticalBracket = 1L << 40,
        ViennaCrossBar = 1L << 41,
        Kickplate = 1L << 42,
        FrameGuard = 1L << 43,
    }
}
