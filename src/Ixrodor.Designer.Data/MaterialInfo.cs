using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using LiteDB;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Basic material values kept with a part or quantity, so it can be shown without the material master
    /// </summary>
    public class MaterialInfo
    {
        public ObjectId Id { get; set; }
        public string PartNo { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Weight and Density are nullable, so an unknown value is kept apart from a real zero.
        /// </summary>
        public FxValue? Weight { get; set; }
        public FxValue? Density { get; set; }
        public int? Color { get; set; }
        public MaterialGroup? MaterialGroup { get; set; }
        public SystemTypes? System { get; set; }
    }
}
