using Ixrodor.Exchange.Core;
using LiteDB;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Both assemblyId and conceptModelId are links to other tables. unitValue and baseValue are
    /// kept side by side.
    /// </summary>
    public class MetricsQuantityData : DbEntityBase
    {
        // two links are required
        //    assemblyId - path to this table for evaluation purposes
        //    conceptModelId - identifies  overall  model
        public ObjectId assemblyId { get; set; }

        public ObjectId conceptModelId { get; set; }
        /// <summary>
        ///     Metrics value unit value
        /// </summary>
        public double? unitValue { set; get; }
        public double? baseValue { set; get; }

        public string name { get; set; }
        public string description { get; set; }
        public string unitSymbol { get; set; }
        /// <summary>
        /// unitSymbol is free text beside unitType, and this class does not keep the two in step.
        /// </summary>
        public UnitType? unitType { get; set; }
        public MetricsQuantityType? metricsType { get; set; }
        public MetricsBayTypes? bayType { get; set; }
        /// <summary>
        /// The lower and upper bay limits use separate enums, so each bound takes values from its
        /// own set.
        /// </summary>
        public BayBaseTarget? baseLimit { get; set; }
        public BayTopTarget? topLimit { get; set; }
        public bool? userAdded { get; set; }
        public bool? export { get; set; }
        // work phase name
        public string workPhase { get; set; }
    }
}
