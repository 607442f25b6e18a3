using System;
using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    [Flags]
    public enum GuardrailType
    {
        // the newer names first: ToString of a [Flags] enum gives the name declared last, so the older names stay in stored data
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
        ChildSafeGuardrail = 1 << 6
    }
}
