using System.Drawing;

namespace Ixrodor.Exchange.Core
{
    public static class ColorHelper
    {
        /// <summary>
        /// The display colour of a material group. The sources hold no colour table for the groups,
        /// so every group gets the colour given by the caller.
        /// </summary>
        public static Color GetMaterialColor(this MaterialGroup group, Color defaultColor)
        {
            return defaultColor;
        }
    }
}
