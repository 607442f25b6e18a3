/*
 * Stored materials and the bill-of-materials entries that refer to them. MaterialData is kept in
 * the "Materials" collection and MaterialQuantityData in "BOM". DataExtensions.IsEqual compares
 * materials without their ids.
 */
using System;
using System.Collections.Generic;

using LiteDB;

using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data.Entities
{
    public class MaterialData : DbEntityBase
    {
        public String partNo { get; set; }

        public String description { get; set; }

        public Double? weight { get; set; }

        public Double? density { get; set; }

        public Int32? color { get; set; }

        public MaterialGroup? materialGroup { get; set; }

        public SystemTypes? systemType { get; set; }

        public String manufacturer { get; set; }
    }

    public class MaterialQuantityData : DbEntityBase
    {
        /// <summary>
        /// Refers to a MaterialData record by its id.
        /// </summary>
        public ObjectId materialId { get; set; }

        public Boolean? active { get; set; }

        public String label { get; set; }

        public TransformData transform { get; set; }

        public Int32? count { get; set; }

        public List<CustomPropertyData> customOptions { get; set; }
    }
}
