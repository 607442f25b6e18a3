using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    public class SideOptionsData : OptionsEntityBase
    {
        public LayoutSides? baySide { get; set; }
        public BracketConfig? bracketConfig { get; set; }
        /// <summary>
        /// Typed LayoutPosition here, while SideFeatureSettingsData.tieSides is FeatureSides.
        /// </summary>
        public LayoutPosition? tieSides { get; set; }
        public LayoutPosition? accessSide { get; set; }

        public bool? ledger { get; set; }
        public bool? guardrail { get; set; }
        public bool? toeBoard { get; set; }
        public bool? netting { get; set; }
        public bool? verticalBrace { get; set; }
        public bool? sideBracket { get; set; }
        public bool? stairGuardrail { get; set; }
        public bool? workingSide { get; set; }
        public bool? loadingSide { get; set; }

        /// <summary>
        /// Alpha is in the top byte, so opaque colours are negative: 0xFFFF0000 is -65536.
        /// </summary>
        public int? nettingColor { get; set; } // ARGB
        public int? baseNodeOffset { get; set; }
        public FxValue? baseOffset { get; set; }

        /// <summary>
        /// The nested option objects start null and are omitted by Json.Serialize until set.
        /// </summary>
        public HorizontalOptionsData bracketOptions { get; set; }
        public HorizontalOptionsData ledgerOptions { get; set; }
        public BracingOptionsData bracingOptions { get; set; }
        public FallProtectionOptionsData fallProtectionOptions { get; set; }
        public TieOptionsData tieOptions { get; set; }
    }
}
