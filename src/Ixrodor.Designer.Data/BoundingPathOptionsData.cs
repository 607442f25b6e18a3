/*
 * Outline made of base and top point lists plus per-direction offsets, held by bay layout options
 * as the along and across bounding paths.
 */
using Ixrodor.Exchange.Core;
using System.Collections.Generic;
using Ixrodor.Designer.Core;

namespace Ixrodor.Designer.Data
{
    public class BoundingPathOptionsData : OptionsEntityBase
    {
        public List<ValueSet3<double>> basePoints { get; set; }
        public List<ValueSet3<double>> topPoints { get; set; }

        public Dictionary<Directions3d, FxValue> buildingOffsets { get; set; }
    }
}
