/*
 * Carries bracing settings as nullable properties on an OptionsEntityBase, so any setting can be
 * left null. It holds values only and has no behaviour; brace, clamp and direction choices are
 * enums.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;
using LiteDB;

namespace Ixrodor.Designer.Data
{
    public class BracingOptionsData : OptionsEntityBase
    {
        public BraceType? braceType { set; get; }

        public HeadDirection? braceDirection { set; get; }

        public HeadDirection? lateralBraceDirection { set; get; }

        /// <summary>
        /// Spacings and node counts are plain ints, while startOffset and height below use FxValue.
        /// </summary>
        public int? horizontalSpacing { set; get; }

        public int? lateralSpacing { set; get; }

        public bool? faceBraceAtEnd { set; get; }

        public bool? lateralBraceAtEnd { set; get; }

        public bool? braceInternalBays { set; get; }

        public bool? braceWorkingFace { set; get; }

        public bool? braceInsideDecks { set; get; }

        public ClampType? clampType { set; get; }

        public int? baseNodeOffset { set; get; }

        public int? numNodes { set; get; }

        public FxValue? startOffset { set; get; }

        public FxValue? height { set; get; }
    }
}
