/*
 * Records hours and shifts for a labor entry, split into regular, overtime, double, special and
 * extra time alongside worked and earned totals.
 */
using LiteDB;

namespace Ixrodor.Exchange.Data.Entities
{
    public class LaborQuantityData : DbEntityBase
	{
		#region Public properties
		/// <summary>
		/// Both references are LiteDB ObjectIds rather than embedded objects.
		/// </summary>
		public ObjectId laborId { get; set; }
		public ObjectId burdenRateId { get; set; }
		public double? quantity { get; set; }
		public double? regularHours { get; set; }
		public double? overTimeHours { get; set; }
		public double? doubleTimeHours { get; set; }
		public double? specialTimeHours { get; set; }
		public double? extraHours { get; set; }
		public double? workedHours { get; set; }
		public double? earnedHours { get; set; }
		public double? numShifts { get; set; }
		public bool? planned { get; set; }
		#endregion
	}
}
