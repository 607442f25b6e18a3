/*
 * Stores a worker's pay rates by time category plus extra pay, indirect cost and an all-inclusive
 * flag.
 */
using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data.Entities
{
    public class LaborData : DbEntityBase
	{
		#region Public properties
		public PersonData person { get; set; }
		public string description { get; set; }
		public double? regularPay { get; set; }
		public double? overtimePay { get; set; }
		public double? doubleTimePay { get; set; }
		public double? specialTimePay { get; set; }
		public double? extraPay { get; set; }
		/// <summary>
		/// Not nullable, so it defaults to LumpSum, the zero member.
		/// </summary>
		public PaymentUnitTypes extraPayUnit { get; set; }
		public double? indirectCost { get; set; }
		public bool? allInclusive { get; set; }
		#endregion
	}
}
