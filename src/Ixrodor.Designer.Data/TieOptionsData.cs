using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Spacings and the start level are whole counts; offsets and lengths are FxValue with their
    /// own unit.
    /// </summary>
    public class TieOptionsData : OptionsEntityBase
    {
        public TieType? tieType { get; set; }
        public int? startLevel { get; set; }
        public int? nodeOffset { get; set; }
        public int? horizontalSpacing { get; set; }
        public int? verticalSpacing { get; set; }
        public FxValue? startOffset { get; set; }
        public FxValue? tubeExtension { get; set; }
        public FxValue? windowTieOpening { get; set; }
        public FxValue? minVerticalSpacing { get; set; }
        public double? heightToBaseRatio { get; set; }
        public bool? addTieToEnd { get; set; }
    }
}
