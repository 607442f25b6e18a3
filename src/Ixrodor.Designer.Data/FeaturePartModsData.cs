/*
 * Pairs a nullable design feature type with a list of part modifications, exposed through
 * IHasPartModes.
 */
using System.Collections.Generic;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;

namespace Ixrodor.Designer.Data
{
    public class FeaturePartModsData : OptionsEntityBase, IHasPartModes
    {
        public DesignFeature? featureType { get; set; }
        public List<PartModData> partMods { get; set; }
    }
}
