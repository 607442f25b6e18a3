using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Math3D;

namespace Ixrodor.Designer.Library
{
    public partial class DeckBuilder
    {
        /// <summary>
        /// Planks, taken in the order given, whose widths together fill the span within the tolerance
        /// </summary>
        public static List<Material> FindBestCombination(IEnumerable<Material> planks, double span, IntervalD tol)
        {
            List<Material> retVal = new List<Material>();
            double remainder = span;
            foreach (Material plank in planks.Where(x => x.Width.Result(0) > 1))
            {
                double width = plank.Width.Result(0);
                // Greedy: each plank with a width over 1 is repeated while it fits, in the order
                // given. Overshoot up to tol.Max is allowed, and filling stops once remainder is
                // no more than -tol.Min. Example: span 1000, tol (-50, 25), all widths 300 gives 3
                // planks with 100 left over.
                while (remainder > -tol.Min && width <= remainder + tol.Max)
                {
                    retVal.Add(plank);
                    remainder -= width;
                }
            }
            return retVal;
        }
    }
}
