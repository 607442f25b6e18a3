/*
 * Stores vacation pay, overhead and gross profit rates for a rate package, whose key is kept as a
 * string in ratePackageId.
 */
using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data.Entities
{
    public class BurdenRateData : DbEntityBase
	{
		#region Public properties
		public string ratePackageId { get; set; }
		public double? vacationPay { get; set; }
		public double? vacationRate { get; set; }
		public PaymentUnitTypes? vacationPayUnit { get; set; }
		public double? overHead { get; set; }
		public double? grossProfit { get; set; }
		public double? vacationUseEarnedHours { get; set; }
		#endregion
	}
}
