using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Every scalar is nullable, so "not set" stays distinct from zero or false. deckAccessOptions
    /// may be null.
    /// </summary>
    public class LadderOptionsData : OptionsEntityBase, IHasDeckAccessOptions
    {
        public LadderTypes? ladderType { get; set; }
        public LadderMaterial? materialType { get; set; }
        public LadderCageType? cageType { get; set; }
        public LadderConfig? ladderRunConfig { get; set; }
        public AlignDirection? direction { get; set; }
        public TransformLayout? layout { get; set; }

        /// <summary>
        /// Nothing here keeps startLevel at or below topLevel.
        /// </summary>
        public int? startLevel { get; set; }
        public int? topLevel { get; set; }
        public int? levelsPerRun { get; set; }
        public int? ladderBrackets { get; set; }

        public FxValue? aboveDeckHeight { get; set; }
        public FxValue? cageHeight { get; set; }
        public FxValue? cageSpacing { get; set; }
        public FxValue? cageStartHeight { get; set; }
        public FxValue? deckOffset { get; set; }
        public FxValue? groundOffset { get; set; }
        public FxValue? inclineAngle { get; set; }
        public FxValue? ladderWidth { get; set; }
        public FxValue? sideBracketSize { get; set; }

        public bool? horizontalSupportTubes { get; set; }
        public bool? verticalSupportTube { get; set; }
        public bool? inclinedLadderBracket { get; set; }
        public bool? sideBracketLanding { get; set; }
        public bool? stackedInLine { get; set; }

        public DeckAccessOptionsData deckAccessOptions { get; set; }
    }
}
