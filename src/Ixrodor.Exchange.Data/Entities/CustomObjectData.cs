/*
 * Stored custom objects and the material details embedded in them. CustomObjectData has an id and
 * lives in the "CustomObjects" collection. CustomMaterialData has the same fields as MaterialData
 * but no id, so a copy of the material can be carried inside the object.
 */
using System;
using System.Collections.Generic;

using LiteDB;

using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data.Entities
{
    public class CustomObjectData : DbEntityBase
    {
        public CustomObjectData()
        {
        }

        /// <summary>
        /// Points to a MaterialData record by id; materialInfo holds material fields inside the
        /// object itself.
        /// </summary>
        public ObjectId materialId { get; set; }

        public TransformData transform { get; set; }

        public Boolean? active { get; set; }

        public string groupTag { get; set; }

        public string workPhase { get; set; }

        public CustomMaterialData materialInfo { get; set; }

        public Int32? number { get; set; }

        public string layerName { get; set; }

        public CustomObjectTypes? objectType { get; set; }

        public CrossSectionType? sectionType { get; set; }

        /// <summary>
        /// Keyed by float, with each point stored through the ValueSet3 converter registered in
        /// DbManager.ConfigDatabase.
        /// </summary>
        public Dictionary<float, Core.ValueSet3<Double>> points { get; set; }

        public Dictionary<float, Double> elevations { get; set; }

        public Double? length { get; set; }

        public Double? width { get; set; }

        public Double? height { get; set; }

        public Double? thickness { get; set; }

        public Double? refElevation { get; set; }

        public Double? angle { get; set; }

        public List<CustomPropertyData> customOptions { get; set; }

        /// <summary>
        /// A nested plain class, stored as part of this object's document.
        /// </summary>
        public BoilerOptionsData boilerOptions { get; set; }
    }

    /// <summary>
    /// Derives from EntityBase, so unlike MaterialData it has no id and is compared only by
    /// content.
    /// </summary>
    public class CustomMaterialData : EntityBase
    {
        public string partNo { get; set; }

        public String description { get; set; }

        public Double? weight { get; set; }

        public Double? density { get; set; }

        public Int32? color { get; set; }

        public MaterialGroup? materialGroup { get; set; }

        public SystemTypes? systemType { get; set; }

        public String manufacturer { get; set; }
    }
}
