/*
 * Describes one part modification: a LiteDB material id, part number, description and nullable
 * quantity, on an OptionsEntityBase.
 */
using Ixrodor.Exchange.Core;
using LiteDB;

namespace Ixrodor.Designer.Data
{
    public class PartModData : OptionsEntityBase
    {
        public ObjectId materialId { get; set; }
        public string partNo { get; set; }
        public string description { get; set; }
        public double? quantity { get; set; }
    }
}
