/*
 * Per-level settings of a bay: stairs, bottom netting, plan bracing, planking, deck node and level
 * type. All are nullable so an unset value stays distinct from false or zero, and each property
 * passes straight through to its DataMember field.
 */
using Ixrodor.Designer.LegacyData.Utils;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    [DataContract]
    public class BayLevelOptions :  CommonScaffOptions
    {
        [DataMember] public bool? _HasStairs;
        [DataMember] public bool? _HasBottomNetting;
        [DataMember] public bool? _HasHorBrace;
        [DataMember] public int? _DeckNodeIndex;
        [DataMember] public bool? _IsPlanked;
        [DataMember] public eLevelType? _LevelType;

        public bool? IsPlanked
        {
            get => _IsPlanked;
            set => _IsPlanked = value;
        }
        /// <summary>
        /// Named DeckNodeOffset here but stored as _DeckNodeIndex. DataContract serialization uses
        /// the field name, so the field has to keep that name for stored data to load.
        /// </summary>
        public int? DeckNodeOffset
        {
            get => _DeckNodeIndex;
            set => _DeckNodeIndex = value;
        }
        public bool? HasPlanBrace
        {
            get => _HasHorBrace;
            set => _HasHorBrace = value;
        }
        public bool? HasStairs
        {
            get => _HasStairs;
            set => _HasStairs = value;
        }
        public bool? HasBottomNetting
        {
            get => _HasBottomNetting;
            set => _HasBottomNetting = value;
        }
        public eLevelType? LevelType
        {
            get => _LevelType;
            set => _LevelType = value;
        }
    }
}
