/*
 * Holds per-material cost figures for one rate package, embedded through MaterialData.costData.
 */
namespace Ixrodor.Exchange.Data.Entities
{
    /// <summary>
    /// Derives from no entity base, so it carries no id of its own.
    /// </summary>
    public class MaterialCostData
	{
		#region Public properties
		public string ratePackageId { get; set; }
		public double? minPerPiece { get; set; }
		public double? allocCost { get; set; }
		public double? rentAmount { get; set; }
		public double? salesAmount { get; set; }
		public double? rentPercent { get; set; }
		public double? salesPercent { get; set; }
		#endregion
	}
}
