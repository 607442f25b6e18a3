/*
 * Root record of a concept model, held by DocumentData.conceptModel. It stores visibility, an
 * active flag, a group tag, a transform, part modifications, system options and excluded metrics.
 * Unlike DesignEntityBase, its workPhase is a nullable double rather than a string.
 */
using System.Collections.Generic;
using Ixrodor.Exchange.Core;
using LiteDB;
using NLog;
using Ixrodor.Designer.Core;
using Newtonsoft.Json;
using Ixrodor.Designer.Data.Utils;

namespace Ixrodor.Designer.Data
{
    public class ConceptModelData : DbEntityBase,
    IHasModelOptions, ITransformable, IOptionsEntityBase, IHasPartModes, IHasSystemOptions
    {
        public HideFlags? visibility { get; set; }
        public bool? active { get; set; }
        public string groupTag { get; set; }
        public double? workPhase { get; set; }
        public TransformData transform { get; set; }
        public List<PartModData> partMods { get; set; }
        public SystemOptionsData systemOptions { get; set; }
        public List<MetricsQuantityType> excludedMetrics { get; set; }
    }
}
