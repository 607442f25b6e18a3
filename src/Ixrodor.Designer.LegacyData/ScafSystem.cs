/*
 * Plain settings record for a scaffold system, carrying node and level geometry, stairway, landing
 * and ladder dimensions, and minimum plank edge distances for three plank materials. It holds no
 * logic: values are only stored and read, and the options text in dbScafOptions is kept as a raw
 * string that nothing here parses.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Exchange.Core;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Ixrodor.Designer.LegacyData
{
	[Serializable]
	public class ScafSystem : BaseEntity
	{
		public string ID { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		#region Node Properties
		[DataMember]
		public int NumLevelNodes { get; set; }
		[DataMember]
		public bool BaseCollar { get; set; }
		[DataMember]
		public double NodeCcDist { get; set; }
		[DataMember]
		public double BottomNodeDist { get; set; }
		[DataMember]
		public double TopNodeDist { get; set; }
		[DataMember]
		public double PinHeight { get; set; }
		[DataMember]
		public double DefaultTBSize { get; set; }
		[DataMember]
		public double DefaultLRSize { get; set; }
		[DataMember]
		public double DefaultBracketSize { get; set; }
		[DataMember]
		public double StairwayWidth { get; set; }
		[DataMember]
		public double StairwayBayWidth { get; set; }
		[DataMember]
		public double StairwayBayLength { get; set; }
		[DataMember]
		public double LandingBayWidth { get; set; }

		[DataMember]
		public double NodeDia { get; set; }
		[DataMember]
		public bool IsDoubleNode { get; set; }
		[DataMember]
		public double DblNodeDist { get; set; }
		[DataMember]
		public double LedgerEndOffset { get; set; }
		[DataMember]
		public double ScrewJackHeight { get; set; }
		[DataMember]
		public double LadderAboveDeckDist { get; set; }
		[DataMember]
		public double LadderStartOffset { get; set; }
		[DataMember]
		public double LadderCageStartHeight { get; set; }

		#endregion

		#region Plank Properties

		/// <summary>
		/// Three separate minimums are kept, one per plank material named in the suffix, rather
		/// than one shared value.
		/// </summary>
		[DataMember]
		public double PlankMinEdgeDistWood { get; set; }
		[DataMember]
		public double PlankMinEdgeDistSteel { get; set; }
		[DataMember]
		public double PlankMinEdgeDistAlum { get; set; }

		#endregion

		/// <summary>
		/// A single string rather than a collection; its list format is not interpreted anywhere in
		/// this class.
		/// </summary>
		public string SupportedScafTypeList { get; set; }

		/// <summary>
		/// Raw options text stored with the system record; this class never reads or writes it
		/// itself.
		/// </summary>
		[DataMember]
		public string dbScafOptions { get; set; }
	}
}
