namespace Ixrodor.Exchange.Core
{
    /// <summary>
    /// Margins of the four edges.
    /// </summary>
    public struct Thickness
    {
        /// <summary>
        /// Each edge may be null, meaning no margin is given; default(Thickness) has all four edges
        /// null.
        /// </summary>
        public Thickness(double? left, double? top, double? right, double? bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double? Left { get; set; }
        public double? Top { get; set; }
        public double? Right { get; set; }
        public double? Bottom { get; set; }
    }
}
