using System.Drawing;

namespace Ixrodor.Exchange.Core
{
    public static class ColorHelper
    {
        /// <summary>
        /// The display colour of a material group. No colour table is kept for the groups,
        /// so every group gets the colour given by the caller.
        /// </summary>
        public static Color GetMaterialColor(this MaterialGroup group, Color defaultColor)
        {
            // Neither the group nor its value is read, so a number with no declared name also
            // returns defaultColor.
            return defaultColor;
        }
    }
}
