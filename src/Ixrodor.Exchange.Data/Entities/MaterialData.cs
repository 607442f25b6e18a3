/*
 * Describes a catalog material: grouping, system, manufacturer, part number, dimensions, weight,
 * density, embedded cost data and custom options.
 */
using System.Collections.Generic;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data.Entities
{
    public class MaterialData : DbEntityBase
    {
	    #region Public properties
        public MaterialGroup? materialGroup { get; set; }
        public SystemTypes? systems { get; set; }
        public string manufacturer { get; set; }
        public bool? active { get; set; }
        public string partNo { get; set; }
        public string description { get; set; }
        public int? color { get; set; }
        public double? length { get; set; }
        public double? width { get; set; }
        public double? height { get; set; }
        public double? actualLength { get; set; }
        public double? weight { get; set; }
        public double? density { get; set; }
        public MaterialCostData costData { get; set; }
        /// <summary>
        /// A plain list; to use the key lookup helpers, wrap it with the CustomPropertyDataList
        /// constructor that takes an IEnumerable.
        /// </summary>
        public List<CustomPropertyData> customOptions { get; set; }
        #endregion
    }
}
