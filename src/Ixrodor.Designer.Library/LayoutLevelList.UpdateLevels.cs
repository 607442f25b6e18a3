using System.Collections;
using System.Collections.Generic;
using Ixrodor.Designer.Core;

namespace Ixrodor.Designer.Library
{
    public partial class LayoutLevelList : IEnumerable<BayLevelOptions>
    {
        /// <summary>
        /// Numbers the levels bottom-up and sets each level's height (from its nodes) and base elevation.
        /// </summary>
        public void UpdateLevels()
        {
            var elevation = BaseElevation;
            var index = 0;
            foreach (var level in Items)
            {
                // Index follows list position, so the list must be in bottom-up order.
                level.Index = index++;
                // Height must be set before it is added to the running elevation.
                level.Height = level.GetHeight(NodeSpacing);
                level.Elevation = elevation;
                // Elevations accumulate upward from BaseElevation. For example, base 0 with
                // heights 2000 and 1500 gives elevations 0 and 2000.
                elevation = elevation + level.Height.Value;
            }
        }

        public IEnumerator<BayLevelOptions> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
