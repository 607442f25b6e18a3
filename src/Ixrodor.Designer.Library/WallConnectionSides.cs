using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Where two joined walls touch: the position on the first wall and on the second.
    /// </summary>
    public class WallConnectionSides
    {
        /// <summary>
        /// Both positions are fixed at construction; there are no setters.
        /// </summary>
        public WallConnectionSides(LayoutPosition side1, LayoutPosition side2)
        {
            Side1 = side1;
            Side2 = side2;
        }

        public LayoutPosition Side1 { get; }

        public LayoutPosition Side2 { get; }

        /// <summary>
        /// True when both walls touch at the same position, for example both at Left.
        /// </summary>
        public bool AtSameSide() => Side1 == Side2;
    }
}
