/*
 * Names a profile holding a list of feature part mod sets, stored as a DbEntityBase.
 */
using System.Collections.Generic;

namespace Ixrodor.Designer.Data
{
    public class PartModsProfileData : DbEntityBase
    {
        public string name { get; set; }
        public string description { get; set; }
        public List<FeaturePartModsData> featurePartMods { get; set; }
    }
}
