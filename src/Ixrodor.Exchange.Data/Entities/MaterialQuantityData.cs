/*
 * Counts how much of one material, referenced by LiteDB ObjectId, is used, with unit, comment,
 * grouping tag and work phase.
 */
using LiteDB;

namespace Ixrodor.Exchange.Data.Entities
{
    public class MaterialQuantityData : DbEntityBase
    {
        #region Public properties
        public ObjectId materialId { get; set; }
        public double? quantity { get; set; }
        public string comment { get; set; }
        public string unit { get; set; }
        public string groupTag { get; set; }
        public string workPhase { get; set; }
        /// <summary>
        /// Not nullable, so it defaults to false.
        /// </summary>
        public bool userAdded { get; set; }
        #endregion
    }
}
