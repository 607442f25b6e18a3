using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Core
{
    /// <summary>
    /// Margins of the four edges as formula values.
    /// </summary>
    public struct ThicknessFx
    {
        /// <summary>
        /// Sets all four edges to the same value.
        /// </summary>
        public ThicknessFx(FxValue all)
        {
            left = right = top = bottom = all;
        }

        public FxValue left { get; set; }
        public FxValue right { get; set; }
        public FxValue top { get; set; }
        public FxValue bottom { get; set; }

        /// <summary>
        /// True only when all four edges are empty.
        /// </summary>
        public bool IsEmpty()
        {
            return left.IsEmpty() && right.IsEmpty() && top.IsEmpty() && bottom.IsEmpty();
        }

        /// <summary>
        /// The margins in the given unit.
        /// </summary>
        public Thickness ResultIn(string unit)
        {
            // The Thickness constructor takes left, top, right, bottom, which is not the order the
            // properties are declared in.
            return new Thickness(left.ResultIn(unit), top.ResultIn(unit), right.ResultIn(unit), bottom.ResultIn(unit));
        }
    }
}
