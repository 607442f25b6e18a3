/*
 * Groups system choices, the system type and manufacturer with vertical node settings, and
 * separately the unit system with a label per unit type.
 */
using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data.Entities
{
    public class SystemOptionsData : EntityBase
	{
		#region Public properties
		public SystemTypes? systemType { get; set; }
		public string manufacturer { get; set; }
		public VerticalOptionsData verticalOptions { get; set; }
        #endregion
    }
	
	public class UnitOptionsData : EntityBase
	{
		#region Public properties
		public UnitSystem? unitSystem { get; set; }
		/// <summary>
		/// One label string per UnitType, so each unit type appears at most once.
		/// </summary>
		public System.Collections.Generic.Dictionary<UnitType,string> units { get; set; }
        #endregion
    }
	
	/// <summary>
	/// Describes node layout along verticals: node type, spacing, top and base offsets, double-node
	/// distance, diameter and height, plus a base collar flag.
	/// </summary>
	public class VerticalOptionsData : EntityBase
	{
		#region Public properties
		public bool? hasBaseCollar;
		public VerticalNodeTypes? nodeType { get; set; }
		public double? nodeSpacing { get; set; }
		public double? topNodeOffset { get; set; }
		public double? baseNodeOffset { get; set; }
		public double? doubleNodeDist { get; set; }
		public double? nodeDia { get; set; }
		public double? nodeHeight { get; set; }
		#endregion
    }
}
