using System.Collections.Generic;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using Materials = Ixrodor.Exchange.Core.Materials;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Scalar options are nullable and omitted while unset. The nested bay options and the material
    /// map also start null.
    /// </summary>
    public class StairOptionsData : OptionsEntityBase
    {
        public StairTowerType? stairTowerType { get; set; }
        public Materials.StairSupportType? stairSupportType { get; set; }
        public HorizontalAlignment? alignment { get; set; }
        public StairwayArrangement? stairArrangement { get; set; }
        public HeadDirection? stairDirection { get; set; }
        public StairHandrailType? innerHandrailType { get; set; }
        public StairHandrailType? outerHandrailType { get; set; }
        public StairLandingType? landingType1 { get; set; }
        public StairLandingType? landingType2 { get; set; }
        public LayoutSides? landingSides { get; set; }
        public LayoutPosition? builtInRestDeck { get; set; }
        public LayoutPosition? inBayRestDeck { get; set; }

        public int? numLevels { get; set; }
        public int? stairGuardrails { get; set; }
        public FxValue? stairWidth { get; set; }
        public FxValue? stairHeight { get; set; }
        public FxValue? startElevation { get; set; }
        public FxValue? leftRestDeck { get; set; }
        public FxValue? rightRestDeck { get; set; }

        public bool? halfPlanked { get; set; }
        public bool? halfWidthStairs { get; set; }
        public bool? plankFirstLevel { get; set; }
        public bool? stepDownBracket { get; set; }
        public bool? useStairUnit { get; set; }

        /// <summary>
        /// Five separate horizontal settings: runner and bearer for the stair bay, the middle rest
        /// runner, and the left and right rest bearers.
        /// </summary>
        public HorizontalOptionsData stairBayRunner { get; set; }
        public HorizontalOptionsData stairBayBearer { get; set; }
        public HorizontalOptionsData midRestBayRunner { get; set; }
        public HorizontalOptionsData leftRestBayBearer { get; set; }
        public HorizontalOptionsData rightRestBayBearer { get; set; }

        /// <summary>
        /// Keys are unique, so each StairComponent maps to one MaterialInfo at most. A component
        /// that is absent has no entry; look it up with TryGetValue, because the indexer throws.
        /// </summary>
        public Dictionary<StairComponent, MaterialInfo> stairMaterialIds { get; set; }
    }
}
