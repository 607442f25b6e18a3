/*
 * Records one material quantity line as a DbEntityBase and IWorkItem, linking an assembly and a
 * material by LiteDB ObjectId, with a work phase.
 */
using Ixrodor.Exchange.Core.Materials;
using LiteDB;

namespace Ixrodor.Designer.Data
{
    public class MaterialQuantityData : DbEntityBase, IWorkItem
    {
        public ObjectId assemblyId { get; set; }
        public ObjectId materialId { get; set; }
        public double? quantity { get; set; }
        /// <summary>
        /// A second nullable double kept next to quantity; the two are stored as separate fields.
        /// </summary>
        public double? quantityMod { get; set; }
        public string description { get; set; }
        public MaterialInfo materialInfo { get; set; }
        public string unit { get; set; }
        public bool? userAdded { get; set; }
        public bool? partMod { get; set; }

        public string workPhase { get; set; }
    }
}
