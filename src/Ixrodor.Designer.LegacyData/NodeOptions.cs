/*
 * Serializable settings for node placement: node type, spacing, top, bottom and double-node
 * distances, and angle tolerances. Every value is nullable, so an unset option stays distinct from
 * zero. BasePoint and Index forward to the Transform member instead of having fields here.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ixrodor.Designer.LegacyData.Utils;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
	[DataContract]
	public class NodeOptions : BaseEntityOptions
	{
		[DataMember]
		public eNodeType? _NodeType;
		
		[DataMember]
		public double? _NodeSpacing;
		
		[DataMember]
		public double? _TopNodeDist;
		
		[DataMember]
		public double? _BottomNodeDist;
		
		[DataMember]
		public double? _DoubleNodeDist;
		
		/// <summary>
		/// The three angle values have no wrapping property and are reached only through their
		/// fields.
		/// </summary>
		[DataMember]
		public double? _RightAnglesTol;
		
		[DataMember]
		public double? _MidAngleTol;
		
		[DataMember]
		public double? _MinInnerAngle;

		public eNodeType? NodeType { get => _NodeType; set => _NodeType = value; }
		public double? NodeSpacing { get => _NodeSpacing; set => _NodeSpacing = value; }
		public double? TopNodeDist { get => _TopNodeDist; set => _TopNodeDist = value; }
		public double? BottomNodeDist { get => _BottomNodeDist; set => _BottomNodeDist = value; }
		public double? DoubleNodeDist { get => _DoubleNodeDist; set => _DoubleNodeDist = value; }

		/// <summary>
		/// Reading returns null when Transform is null, but setting BasePoint or Index requires a
		/// non-null Transform.
		/// </summary>
		public ScafPoint BasePoint { get => Transform?.BasePoint; set => Transform.BasePoint = value; }
		public int? Index { get => Transform?.Index; set => Transform.Index = value; }

		/// <summary>
		/// Null when NodeType is unset; otherwise true when the Double flag is among the set flags.
		/// </summary>
		public bool? IsDoubleNode => NodeType?.HasFlag(eNodeType.Double);
	}
}
