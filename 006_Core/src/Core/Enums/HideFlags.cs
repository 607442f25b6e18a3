using System;

namespace Ixrodor.Exchange.Core
{
    [Flags]
    public enum HideFlags
    {
        Visible = 0,
        HideInPlanView = 1,
        HideInConceptual = 2,
        HideInAssembly = 4,
        HideIn3dViews = HideInConceptual + HideInAssembly,
        Hidden = HideInPlanView + HideInConceptual + HideInAssembly
    }
}
