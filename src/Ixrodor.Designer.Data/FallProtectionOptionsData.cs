/*
 * Holds fall protection settings on an OptionsEntityBase: guardrail type and material, toe boards,
 * which levels get guarded or planked, and netting node placement.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    public class FallProtectionOptionsData : OptionsEntityBase
    {
        /// <summary>
        /// Guardrail material is a nested HorizontalOptionsData object rather than a nullable
        /// value.
        /// </summary>
        public HorizontalOptionsData guardrailMaterial { get; set; }

        public GuardrailType? guardrailType { set; get; }

        public ToeBoardType? toeBoardType { set; get; }

        public bool? independentToeBoards { set; get; }

        public bool? noToeBoardsWithNetting { set; get; }

        public bool? guardGroundLevel { set; get; }

        public bool? guardOpenLevel { set; get; }

        public bool? plankGroundLevel { set; get; }

        public FxValue? protectMinHeight { set; get; }

        public int? numGuardrails { set; get; }

        public FxValue? guardrailHeight { set; get; }

        public FxValue? minGuardrailGap { set; get; }
        
        /// <summary>
        /// Nodes to skip are kept as one string, while the netting node count and offset below are
        /// ints.
        /// </summary>
        public string skipNodes { set; get; }
        
        public int? nettingNodes { set; get; }
        public int? nettingNodeOffset { set; get; }
        
    }
}
