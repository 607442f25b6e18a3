/*
 * Holds settings for a circular scaffold as data-contract fields on top of BaseOptions: geometry
 * (base point, radius, height, thickness, start and fill angles, end caps), placement sides, bay
 * layout and ledger handling, with no logic of its own. Every field is nullable or a reference, so
 * any setting can be absent.
 */
using Ixrodor.Designer.LegacyData.Utils;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    [DataContract()]
    public class CircularScafOptions : BaseOptions
    {
        [DataMember]
        public bool? _Hide3DView;
        [DataMember]
        public ScafPoint _BasePoint;
        [DataMember]
        public double? _Radius;
        [DataMember]
        public double? _Height;
        [DataMember]
        public double? _Thickness;
        [DataMember]
        public double? _FillAngle;
        [DataMember]
        public double? _StartAngle;
        [DataMember]
        public bool? _TopCap;
        [DataMember]
        public bool? _BotCap;
        [DataMember]
        public eLocation? _ScaffoldLoc;
        [DataMember]
        public eLocation? _TargetSide;
        [DataMember]
        public eCircularLayoutType? _LayoutType;
        [DataMember]
        public bool? _IdenticalBays;
        [DataMember]
        public bool? _SplitClosureBay;
        [DataMember]
        public bool? _PlankBracketsOnly;
        [DataMember]
        public bool? _AutoCalcRunners;
        [DataMember]
        public eLedgerAction? _LedgerAction;
        [DataMember]
        public double? _FixedLegDist;
        [DataMember]
        public bool? _CornerDeck;
        [DataMember]
        public bool? _ConnectBracketBays;
        [DataMember]
        public bool? _CheckLedgerAngles;
        /// <summary>
        /// Nested option object serialized inside this contract; it stays null unless something
        /// sets it.
        /// </summary>
        [DataMember]
        public NodeOptions _NodeOptions;
    }
}
