/*
 * Catalogue record for a part: part number, description, version, package, dimensions, weight and
 * density, unit type, manufacturer, system and group, part mods and custom options. It is stored
 * with an id through DbEntityBase. ToMaterialInfo and ToBasicMaterialInfo copy subsets of these
 * fields into a new MaterialInfo, the type CustomObjectData keeps in materialInfo.
 */
using LiteDB;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;


namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Material data class
    ///     Extend to add data which is materail based and not instance based
    /// </summary>
    public class MaterialData : DbEntityBase
    {
        public string partNo { get; set; }
        public string description { get; set; }
        public string version { get; set; }
        public string packageName { get; set; }

        /// <summary>
        /// Newtonsoft's JsonIgnore keeps this field, isInternal and stockMaterial out of
        /// Newtonsoft.Json output. LiteDB's BsonMapper does not use this attribute, so the fields
        /// still appear in BSON and ToLiteJson.
        /// </summary>
        [JsonIgnore]
        public DateTime? lastModified { get; set; }

        public bool? active { get; set; }
        public int? color { get; set; }

        [JsonIgnore]
        public bool? isInternal { get; set; }

        [JsonIgnore]
        public bool? stockMaterial { get; set; }

        public FxValue? length { get; set; }
        public FxValue? actualLength { get; set; }

        public FxValue? width { get; set; }
        public FxValue? height { get; set; }

        public FxValue? weight { get; set; }
        public FxValue? density { get; set; }

        public UnitType? unitType { get; set; }
        public string manufacturer { get; set; }

        public string notes { get; set; }

        public SystemTypes? systems { get; set; }
        public MaterialGroup? materialGroup { get; set; }

        public List<PartModData> partMods { get; set; }

        public MaterialOptionsData customOptions { get; set; }

        //--------------------------------------------------------------------------
        //  Used for sorting legacy material updates from Mongo to LiteDB
        //

        public string oldId { get; set; }

        /// <summary>
        /// With nullId true, Id is left null; otherwise it carries this record's id. Weight,
        /// density and color are copied along with the identifying fields.
        /// </summary>
        public MaterialInfo ToMaterialInfo(bool nullId = false)
        {
            return new MaterialInfo()
            {
                Id = nullId ? null : this.id,
                PartNo = this.partNo,
                Description = this.description,
                Weight = this.weight,
                Density = this.density,
                Color = this.color,
                MaterialGroup = this.materialGroup,
                System = this.systems
            };
        }

        /// <summary>
        /// Copies only the part number, description, group and system, leaving Id, weight, density
        /// and color unset.
        /// </summary>
        public MaterialInfo ToBasicMaterialInfo()
        {
            return new MaterialInfo()
            {
                PartNo = this.partNo,
                Description = this.description,
                MaterialGroup = this.materialGroup,
                System = this.systems

            };
        }
    }
}
