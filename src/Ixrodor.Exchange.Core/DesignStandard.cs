/*
 * Design standards a model can follow. OSHA to TG20 take powers of two, the later entries take 9
 * to 11, and Osha aliases OSHA.
 */
using System;

namespace Ixrodor.Exchange.Core
{
    [Serializable]
    public enum DesignStandard
    {
        None = 0,
        OSHA = 1,
        CalOSHA = 2,
        OHSC = 4,
        TG20 = 8,
        Osha = OSHA,
        BSSA = 9,
        EN = 10,
        Layher = 11,
    }

}
