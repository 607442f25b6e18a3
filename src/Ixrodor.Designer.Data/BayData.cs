/*
 * Data records for a bay. A BayData, which derives from ConceptModelItem, owns lists of levels,
 * verticals, sides and ladder runs. Each of these element types derives from BayElementBase, so
 * they share the DesignEntityBase fields and a per-element excludedMetrics list. A level also
 * keeps its own list of sides, separate from the bay's list. Every value-type member is nullable,
 * so an unset option stays distinguishable from zero or false.
 */
using System.Collections.Generic;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    //--------------------------------------------------------------------------
    public abstract class BayElementBase : DesignEntityBase,
        IBayElementEntity, IUsedInMetrics
    {
        /// <summary>
        /// Nothing here initializes this list, so readers must allow for null as well as empty.
        /// </summary>
        public List<MetricsQuantityType> excludedMetrics { get; set; }
    }

    //--------------------------------------------------------------------------
    public class BayData : ConceptModelItem
    {
        public List<BayLevelData> levels { get; set; }
        public List<BayVerticalData> verticals { get; set; }
        public List<BaySideData> sides { get; set; }
        public List<LadderRunData> ladderRuns { get; set; }
        public BayType? bayType { get; set; }
        public string label { get; set; }
        public bool? addLadders { get; set; }
        public ValueSet3<double>? boundsCenter { get; set; }
        public double? boundsRadius { get; set; }
        public double? height { get; set; }
        public int? supportLevelIndex { get; set; }
        public int? supportNodeOffset { get; set; }
        public FxValue? supportLevelOffset { get; set; }
        public LayoutSides? supportSide { get; set; }
    }

    //--------------------------------------------------------------------------
    public class BayLevelData : BayElementBase
    {
        public BayLevelOptionsData levelOptions { get; set; }
        /// <summary>
        /// These are the sides of this one level, kept apart from BayData.sides.
        /// </summary>
        public List<BaySideData> sides { get; set; }
    }

    //--------------------------------------------------------------------------
    public class BaySideData : BayElementBase, IHasSideOptionsData
    {
        public SideOptionsData sideOptions { get; set; }

        public SideOptionsData GetSideOptions()
        {
            // Creates and stores an empty SideOptionsData on the first call, so the result is
            // never null and later changes to it stay attached to this side. Reading the
            // sideOptions property directly can still give null.
            return sideOptions ?? (sideOptions = new SideOptionsData());
        }
    }

    //--------------------------------------------------------------------------
    public class BayVerticalData : BayElementBase
    {
        public int? bayNodes { get; set; }
        public VerticalOptionsData verticalOptions { get; set; }
        public FxValue[] verticals { get; set; }
    }

    //--------------------------------------------------------------------------
    public class LadderRunData : BayElementBase, IHasLadderOptions
    {
        public int? startLevel { get; set; }
        public int? topLevel { get; set; }
        public FxValue? height { get; set; }
        public AlignDirection? direction { get; set; }
        public bool? inside { get; set; }
        public FxValue[] ladderSizes { get; set; }
        public LadderOptionsData ladderOptions { get; set; }
    }
}
