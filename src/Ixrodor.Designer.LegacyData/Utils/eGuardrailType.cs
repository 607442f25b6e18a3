/*
 * Guardrail kinds with Description display text; the counted kinds use their count (2 to 4) as
 * value, later kinds take single bits from 8 upward, and the enum is not marked Flags.
 */
using System.ComponentModel;

using Ixrodor.Designer.LegacyData;

namespace Ixrodor.Designer.LegacyData.Utils
{
    public enum eGuardrailType
    {
        None,
        [Description("2 Guardrails")]
        Guardrail2 = 2,
        [Description("3 Guardrails")]
        Guardrail3 = 3,
        [Description("4 Guardrails")]
        Guardrail4 = 4,
        [Description("California Guardrails")]
        CalGuardrail = 8,
        [Description("Mesh Guard")]
        MeshGuard = 0x10,
        [Description("Frame Guardrail")]
        FrameGuardrail = 0x20,
        [Description("Child-safe Guardrail")]
        ChildSafeGuardrail = 0x40,
        /// <summary>
        /// Double and Triple are aliases holding the same values as Guardrail2 and Guardrail3.
        /// </summary>
        Double = Guardrail2,
        Triple = Guardrail3,
        MidRail = 0x80,
        Skip = 0x100,
        Manual = 0x200
    }
}
