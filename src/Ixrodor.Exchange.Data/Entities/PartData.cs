/*
 * Stored part records in the "Parts" collection. Each part can link to a material record and to a
 * custom object by id, and carries its own copy of the material data, its transform and its
 * points.
 */
using System;
using System.Collections.Generic;

using LiteDB;

using Ixrodor.Exchange.Core;


namespace Ixrodor.Exchange.Data.Entities
{
    public class PartData : DbEntityBase
    {
        public PartGroups? partGroup { get; set; }

        /// <summary>
        /// Ids of a MaterialData and a CustomObjectData record; either may be left null.
        /// </summary>
        public ObjectId materialId { get; set; }

        public ObjectId customObjectId { get; set; }

        public Boolean? active { get; set; }

        public string label { get; set; }

        public string related3dModelId { get; set; }

        public string groupTag { get; set; }

        public string workPhase { get; set; }

        public string layerName { get; set; }

        public TransformData transform { get; set; }

        public CustomMaterialData materialInfo { get; set; }

        /// <summary>
        /// Stored through the ValueSet3 converter, so components without a value are left out.
        /// </summary>
        public Dictionary<float, Core.ValueSet3<Double>> points { get; set; }

        public List<CustomPropertyData> customOptions { get; set; }
    }
}
