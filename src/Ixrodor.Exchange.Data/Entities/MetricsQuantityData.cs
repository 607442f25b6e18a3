using System;

using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data.Entities
{
    /// <summary>
    /// Read through DbRepository.Metrics. Every value field is nullable, so "unset" stays distinct
    /// from zero or false.
    /// </summary>
    public class MetricsQuantityData : DbEntityBase
    {
        public String name { get; set; }

        public String description { get; set; }

        public Double? unitValue { get; set; }

        public Double? baseValue { get; set; }

        public String unitSymbol { get; set; }

        public UnitType? unitType { get; set; }

        public MetricsQuantityType? metricsType { get; set; }

        public MetricsBayTypes? bayType { get; set; }

        public BayBaseTarget? baseLimit { get; set; }

        public BayTopTarget? topLimit { get; set; }

        public Boolean? userAdded { get; set; }

        public String workPhase { get; set; }
    }
}
