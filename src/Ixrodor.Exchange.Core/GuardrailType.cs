/*
 * Guardrail kinds and attributes as combinable flags: five guardrail kinds with display text,
 * aliases for those kinds, and a run of single-bit attributes that can be combined with a kind.
 */
using System;
using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    [Flags]
    public enum GuardrailType
    {
        // the newer names first: ToString of a [Flags] enum gives the name declared last, so the older names stay in stored data
        California = CalGuardrail,
        ChildSafe = ChildSafeGuardrail,
        Frame = FrameGuardrail,
        Mesh4 = MeshGuard,
        Standard = Guardrails,
        Rail = Guardrails,
        None = 0,
        [Description("Guardrails")]
        Guardrails = 1 << 1,
        [Description("California Guardrails")]
        CalGuardrail = 1 << 3,
        [Description("Mesh Guard")]
        MeshGuard = 1 << 4,
        [Description("Frame Guardrail")]
        FrameGuardrail = 1 << 5,
        [Description("Child-safe Guardrail")]
        ChildSafeGuardrail = 1 << 6,
        /// <summary>
        /// From Aluminum (128, that is 1 &lt;&lt; 7) each member takes the next single bit, up to
        /// Vertical at 1 &lt;&lt; 25.
        /// </summary>
        Aluminum = 128,
        Cable = 256,
        Double = 512,
        ElevationClip = 1024,
        Flexible = 2048,
        FlexibleIncrement = 1 << 12,
        MidRail = 1 << 13,
        Netting = 1 << 14,
        Netting5 = 1 << 15,
        /// <summary>
        /// NoGuardrails is a bit of its own and is separate from None (0), so a value can hold it
        /// together with other flags.
        /// </summary>
        NoGuardrails = 1 << 16,
        Perimeter = 1 << 17,
        PipeFencing = 1 << 18,
        Single = 1 << 19,
        Skip = 1 << 20,
        Solid = 1 << 21,
        Steel = 1 << 22,
        TemporaryAssemblyGuardrail = 1 << 23,
        TemporaryBarricade = 1 << 24,
        Vertical = 1 << 25,
    }
}
