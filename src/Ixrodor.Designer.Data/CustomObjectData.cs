/*
 * Free-form model object of a CustomObjectTypes kind. It is linked to a model, structure and
 * material by ObjectId and also carries a MaterialInfo. Its geometry is float-keyed points and
 * elevations plus scalar dimensions, and it has a display color, a block name and open-ended
 * customOptions. Its boilerOptions slot holds the same boiler settings a bay layout uses.
 */
using System.Collections.Generic;
using LiteDB;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using Newtonsoft.Json;
using Ixrodor.Designer.Data.Utils;


namespace Ixrodor.Designer.Data
{
    public class CustomObjectData : DesignEntityBase, 
        IModelItem
    {
        public ObjectId modelId { get; set; }

        public ObjectId materialId { get; set; }

        public ObjectId structureId { get; set; }
        public List<RelatedItem> relatedItems { get; set; }

        public CustomObjectTypes? objectType { get; set; }

        public CrossSectionType? sectionType { get; set; }

        public MaterialInfo materialInfo { get; set; }

        /// <summary>
        /// Dictionary does not promise any enumeration order, so code that needs points in key
        /// order must sort by the float keys.
        /// </summary>
        public Dictionary<float, ValueSet3<double>> points { get; set; }
        public Dictionary<float, FxValue> elevations { get; set; }

        public FxValue? length { get; set; }
        public FxValue? width { get; set; }
        public FxValue? height { get; set; }
        public FxValue? thickness { get; set; }
        public FxValue? refElevation { get; set; }
        public FxValue? angle { get; set; }
        public int? color { get; set; }
        public string blockName { get; set; }

        public CustomPropertyDataList customOptions { get; set; }

        public BoilerOptionsData boilerOptions { get; set; }

    }
}
