using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Every field is optional. verticalSpacing is a plain int, while minBaySize carries a unit.
    /// </summary>
    public class PlanBraceOptionsData : OptionsEntityBase
    {
        public BraceType? braceType { get; set; }
        public HeadDirection? braceDirection { get; set; }
        public PlanBraceConfig? planConfig { get; set; }
        public ClampType? clampType { get; set; }
        public bool? braceInternalBays { get; set; }
        public int? verticalSpacing { get; set; }
        public FxValue? minBaySize { get; set; }
    }
}
