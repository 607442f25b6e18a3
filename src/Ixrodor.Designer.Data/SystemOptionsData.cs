using System.Collections.Generic;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// The nested option sets are references that start null. Like the nullable scalars, each is
    /// omitted by Json.Serialize while unset.
    /// </summary>
    public class SystemOptionsData : OptionsEntityBase
    {
        public SystemTypes? systemType { get; set; }
        public string manufacturer { get; set; }
        public DesignStandard? designStandard { get; set; }

        public VerticalOptionsData verticalOptions { get; set; }
        public DeckingOptionsData deckingOptions { get; set; }
        public LoadOptionsData loadOptions { get; set; }
        public LadderOptionsData ladderOptions { get; set; }
        /// <summary>
        /// A list of ladder option sets held apart from the single ladderOptions.
        /// </summary>
        public List<LadderOptionsData> storedLadderOptions { get; set; }
        public StairOptionsData stairOptions { get; set; }
        public MidTransomOptionsData midTransomOptions { get; set; }
        public PlanBraceOptionsData planBraceOptions { get; set; }
        public BayLayoutOptionsData bayLayoutOptions { get; set; }
        public UnitOptionsData unitOptions { get; set; }
    }
}
