using Ixrodor.Exchange.Core;
using LiteDB;
using Newtonsoft.Json;
using Ixrodor.Designer.Core;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Per-level overrides. A null field leaves the bay or model setting in force, as the numNodes
    /// note states.
    /// </summary>
    public class BayLevelOptionsData : OptionsEntityBase,
        IHasDeckAccessOptions, IHasPlatform, IHasDeckingOptions, IHasMidTransomOptions, IHasLoadOptions,
        IHasSideOptionsData
    {
        public bool? planked { get; set; }
        public int? numNodes { get; set; }          //Number of nodes in the level  - overrides bay or model settings
        public FxValue? height { get; set; }               //Height between web nodes - overrides the model height (not currently implemented)
        /// <summary>
        /// The two offsets below both measure from the uprights' bottom node, one in whole nodes
        /// and one as a length.
        /// </summary>
        public FxValue? elevation { get; set; }
        // Specifies the support/transom elevation relative to the uprights bottom node
        public int? baseNodeOffset { get; set; }
        //Specifies the support elevation relative to the uprights bottom node.
        public FxValue? baseOffset { get; set; }

        public bool? bottomNetting { get; set; }
        public bool? planBrace { get; set; }
        public bool? addStair { get; set; }

        public SideFeatureSettingsData featureSides { get; set; }
        /// <summary>
        /// There is no lazy getter here, unlike BaySideData.GetSideOptions, so this can be null.
        /// </summary>
        public SideOptionsData sideOptions { get; set; }
        public MidTransomOptionsData midTransomOptions { get; set; }
        public DeckAccessOptionsData deckAccessOptions { get; set; }
        public StairOptionsData stairOptions { get; set; }

        public DeckingOptionsData deckingOptions { get; set; }

        public PlanBraceOptionsData planBraceOptions { get; set; }

        public LoadOptionsData loadOptions { get; set; }
        public TieOptionsData tieOptions { get; set; }


    }
}
