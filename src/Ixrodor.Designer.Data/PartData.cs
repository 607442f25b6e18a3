/*
 * Defines the stored part record and a typed view over its custom options. A part links to an
 * assembly, a parent part, a material and a custom object, and also holds geometry points, related
 * items and load options. The options view reads and writes named string, number and enum entries.
 * When IsSameAs compares two parts, it ignores the assembly, parent, related-item and view links.
 */
using System.Collections.Generic;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;
using LiteDB;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    ///     Describe a part and the basic occurrence data.
    /// </summary>
    public class PartData : DesignEntityBase, IHasLoadOptions
    {
        /// <summary>
        /// Link to the owning assembly. The PartData overload of IsSameAs clears it, so parts in
        /// different assemblies can still compare equal.
        /// </summary>
        public ObjectId assemblyId { get; set; }

        // this is the id of the part that instigated the relationship.
        // it's only used when the new part is more than a simple coincident part.
        public ObjectId parentPartId { get; set; }

        public ObjectId materialId { get; set; }

        public ObjectId customObjectId { get; set; }
        public Dictionary<float, ValueSet3<double>> points { get; set; }

        /// <summary>
        /// IsSameAs clears this before comparing, so differing related items do not make two parts
        /// unequal.
        /// </summary>
        public List<RelatedItem> relatedItems { get; set; }
        public PartGroups? partClass { get; set; }

        public int? color { get; set; }
        public MaterialInfo materialInfo { get; set; }
        public CustomPropertyDataList customOptions { get; set; }

        public LoadOptionsData loadOptions { get; set; }
    }

    /// <summary>
    /// Exposes fixed option names as typed properties, each accessor pair using a literal key equal
    /// to its property name. If a key string changes, entries stored under the old key are no
    /// longer found.
    /// </summary>
    public class PartOptionsData : CustomPropertyDataList
    {
        public string SlopeAngle
        {
            get => GetValue<string>("SlopeAngle");
            set => SetOption("SlopeAngle", value);
        }
        public string Spacing
        {
            get => GetValue<string>("Spacing");
            set => SetOption("Spacing", value);
        }
        public string Depth
        {
            get => GetValue<string>("Depth");
            set => SetOption("Depth", value);
        }
        public string Length
        {
            get => GetValue<string>("Length");
            set => SetOption("Length", value);
        }
        public string Width
        {
            get => GetValue<string>("Width");
            set => SetOption("Width", value);
        }
        public string Height
        {
            get => GetValue<string>("Height");
            set => SetOption("Height", value);
        }
        public string Radius
        {
            get => GetValue<string>("Radius");
            set => SetOption("Radius", value);
        }
        public string RefDim
        {
            get => GetValue<string>("RefDim");
            set => SetOption("RefDim", value);
        }
        /// <summary>
        /// Quantity is the only numeric option; it is read as double? rather than string.
        /// </summary>
        public double? Quantity
        {
            get => GetValue<double?>("Quantity");
            set => SetOption("Quantity", value);
        }
        public string GroupTag
        {
            get => GetValue<string>("GroupTag");
            set => SetOption("GroupTag", value);
        }
        public string StartOffset
        {
            get => GetValue<string>("StartOffset");
            set => SetOption("StartOffset", value);
        }
        public string EndOffset
        {
            get => GetValue<string>("EndOffset");
            set => SetOption("EndOffset", value);
        }
        public string MinOffset
        {
            get => GetValue<string>("MinOffset");
            set => SetOption("MinOffset", value);
        }
        /// <summary>
        /// Enum options are read through GetEnumValue instead of GetValue, while their setters
        /// store them through the same SetOption as the string options.
        /// </summary>
        public BuildingObjType? BuildingObjectType
        {
            get => GetEnumValue<BuildingObjType>("BuildingObjectType");
            set => SetOption("BuildingObjectType", value);
        }
        public SectionType? SectionType
        {
            get => GetEnumValue<SectionType>("SectionType");
            set => SetOption("SectionType", value);
        }

    }
}
