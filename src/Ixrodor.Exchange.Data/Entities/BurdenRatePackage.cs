/*
 * Names and describes one burden rate package as a stored record.
 */
using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data.Entities
{
    public class BurdenRatePackage : DbEntityBase
	{
		#region Public properties
		public string name { get; set; }
		public string description { get; set; }
		#endregion
	}
}
