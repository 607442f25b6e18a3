/*
 * Bit-flag guardrail extras with None as zero, so Toeboard | Mesh gives 0x0A.
 */
using System;

using Ixrodor.Designer.LegacyData;

namespace Ixrodor.Designer.LegacyData.Utils
{
    [Flags]
    public enum eGuardrailFeature
    {
        None = 0,
        SkipLedger = 0x01,
        Toeboard = 0x2,
        Panel = 0x4,
        Mesh = 0x8,
        Advanced = 0x10,
        Lattice = 0x20
    }


}
