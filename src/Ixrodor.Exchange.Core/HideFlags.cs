/*
 * Flags that say where an item is hidden, plus further category bits from 8 to 2048. Visible and
 * None are 0, so an unset value shows the item everywhere.
 */
using System;

namespace Ixrodor.Exchange.Core
{
    [Flags]
    public enum HideFlags
    {
        HiddenAssemblyView = HideInAssembly,
        Hide = Hidden,
        HideAssembly = HideInAssembly,
        HideConceptual = HideInConceptual,
        HideInAssemblyView = HideInAssembly,
        None = Visible,
        Visible = 0,
        HideInPlanView = 1,
        HideInConceptual = 2,
        HideInAssembly = 4,
        /// <summary>
        /// HideIn3dViews is 6 (2 + 4). Hidden is 7, which sets all three view bits including plan
        /// view.
        /// </summary>
        HideIn3dViews = HideInConceptual + HideInAssembly,
        Hidden = HideInPlanView + HideInConceptual + HideInAssembly,
        Frame = 8,
        Hardware = 16,
        Output = 32,
        Selection = 64,
        View = 128,
        Warnings = 256,
        Base = 512,
        BoilerPlate = 1024,
        Cladding = 2048,
    }
}
