/*
 * Holds decking settings as nullable properties on an OptionsEntityBase, plus a per-plank-type
 * offset map and a string group tag.
 */
using System.Collections.Generic;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    public class DeckingOptionsData : OptionsEntityBase
    {
        public PlankedLevels? plankedLevelsConfig { set; get; }

        public PlankedBays? plankedBays { set; get; }

        /// <summary>
        /// Maps each PlankType to its own FxValue edge offset, alongside the single edgeOffset
        /// below; as a reference type it can be null.
        /// </summary>
        public Dictionary<PlankType, FxValue> edgeOffsets { set; get; }

        public string groupTag { set; get; }

        /// <summary>
        /// Counts and spacings here are ints, while lengths such as offsets, overhangs and width
        /// use FxValue.
        /// </summary>
        public int? overlap { set; get; }

        public int? verticalSpacing { set; get; }

        public FxValue? edgeOffset { set; get; }

        public FxValue? woodMinOverhang { set; get; }

        public FxValue? woodMaxOverhang { set; get; }

        public FxValue? plankWidth { set; get; }

        public int? startLevel { set; get; }

        public bool? skipPlanks { set; get; }

        public bool? useSameSize { set; get; }

        public PlankType? plankType { set; get; }

        public AlignDirection? plankDirection { set; get; }

        public PlankSelection? layoutOptions { set; get; }

        public CornerDeckShape? cornerDeckShape { set; get; }
    }
}
