/*
 * Abstract base for items in a concept model, such as BayData and StructureData. It adds the
 * owning model and structure ids, system options, excluded metrics and a list of RelatedItem links
 * to the DesignEntityBase fields.
 */
using Ixrodor.Designer.Core;
using System.Collections.Generic;
using Ixrodor.Exchange.Core;
using LiteDB;
using Newtonsoft.Json;
using NLog;
using Ixrodor.Designer.Data.Utils;

namespace Ixrodor.Designer.Data
{
    public abstract class ConceptModelItem : DesignEntityBase,
        IScaffoldItem, IModelItem,
        IHasSystemOptions
    {
        public ObjectId modelId { get; set; }
        public ObjectId structureId { get; set; }
        public SystemOptionsData systemOptions { get; set; }
        public List<MetricsQuantityType> excludedMetrics { get; set; }
        public List<RelatedItem> relatedItems { get; set; }
    }
}
