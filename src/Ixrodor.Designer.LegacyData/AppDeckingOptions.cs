using Ixrodor.Designer.LegacyData.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    [DataContract()]
    public class DeckingOptions : BaseOptions
    {
        [DataMember()]
        public ePlankedBays? _PlankedBays;

        [DataMember()]
        public ePlankArrangement? _PlankArrangment;

        [DataMember()]
        public int? _Overlap;
        [DataMember()]
        public double? _MinEdgeDist;

        [DataMember()]
        public double? _PlankWidth;

        [DataMember()]
        public int? _PlankStartLevel;

        [DataMember()]
        public ePlankedLevels? _PlankedLevelsConfig;

        [DataMember()]
        public ePlankType? _PlankType;

        [DataMember()]
        public eDirection? _PlankDirection;

        [DataMember()]
        public ePlankLayoutFitType? _LayoutFitType;
        [DataMember()]
        public eCornerDeckShape? _CornerDeckShape;

        /// <summary>
        /// Not a DataMember, so this value is not written out by the data contract serializer and
        /// is lost on a round trip.
        /// </summary>
        private bool? _SharedDeck;

        public bool? SharedDeck
        {
            get => _SharedDeck;
            set => _SharedDeck = value;
        }

        /// <summary>
        /// Layout fit type to be used when planking the scaffold
        /// </summary>
        public ePlankLayoutFitType? LayoutFitType
        {
            get => _LayoutFitType;
            set => _LayoutFitType = value;
        }

        /// <summary>
        /// Plank direction
        /// </summary>
        public eDirection? PlankDirection
        {
            get => _PlankDirection;
            set => _PlankDirection = value;
        }

        /// <summary>
        /// Plank type
        /// </summary>
        public ePlankType? PlankType
        {
            get => _PlankType;
            set => _PlankType = value;
        }

        /// <summary>
        /// Planked levels configuration
        /// </summary>
        public ePlankedLevels? PlankedLevelsConfig
        {
            get => _PlankedLevelsConfig;
            set => _PlankedLevelsConfig = value;
        }

        /// <summary>
        /// Bays to be planked
        /// </summary>
        public ePlankedBays? PlankedBays
        {
            get => _PlankedBays;
            set => _PlankedBays = value;
        }

        /// <summary>
        /// Plank arrangement style.
        /// </summary>
        public ePlankArrangement? PlankArrangement
        {
            // The field keeps its spelling _PlankArrangment because that is its stored member
            // name.
            get => _PlankArrangment;
            set => _PlankArrangment = value;
        }

        /// <summary>
        /// Plank starting level
        /// </summary>
        public int? PlankStartLevel
        {
            get => _PlankStartLevel;
            set => _PlankStartLevel = value;
        }

        /// <summary>
        /// Plank width
        /// </summary>
        public double? PlankWidth
        {
            get => _PlankWidth;
            set => _PlankWidth = value;
        }

        /// <summary>
        /// Specifies the minimum dimension from scaffold outside edge to inside edge of a plank. 
        /// </summary>
        public double? MinEdgeDistance
        {
            get => _MinEdgeDist;
            set => _MinEdgeDist = value;
        }

        /// <summary>
        /// Overlap factor. 0 indicates no  overlap. Null indicates the option will be determined by unique runtime conditions. 
        /// </summary>
        public int? OverlapFactor
        {
            get => _Overlap;
            set => _Overlap = value;
        }

        /// <summary>
        /// Corner deck shape.
        /// </summary>
        public eCornerDeckShape? CornerDeckShape
        {
            get => _CornerDeckShape;
            set => _CornerDeckShape = value;
        }

        /// <summary>
        /// Specifies whether to allow tip overlaps.
        /// </summary>
        public bool? OverlapPlanks
        {
            get
            {
                // Derived from OverlapFactor: null gives null, 0 gives false, and any other value
                // gives true. Setting true always writes 1, so a factor of 2 becomes 1 after
                // OverlapPlanks = true.
                return OverlapFactor != null ? (_Overlap != 0) : (bool?)null;
            }
            set
            {
                if (value == null) OverlapFactor = null;
                else OverlapFactor = ((bool)value) == true ? 1 : 0;
            }
        }

        /// <summary>
        /// Specifies internal planning based on the planked bays.
        /// </summary>
        public bool InternalPlanking
        {
            get
            {
                // If PlankedBays is unset or holds the default enum value, internal planking is
                // on. Otherwise the InternalBays flag alone decides.
                if (PlankedBays.GetValueOrDefault() == default(ePlankedBays))
                    return true;
                return PlankedBays.Value.HasFlag(ePlankedBays.InternalBays);
            }
        }
    }
}
