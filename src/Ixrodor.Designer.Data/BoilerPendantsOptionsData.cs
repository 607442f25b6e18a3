/*
 * Size and placement of one entry in BoilerOptionsData.pendants: distance, width, depth, height,
 * spacing and side offset, each a nullable FxValue.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    public class BoilerPendantsOptionsData : OptionsEntityBase
    {
        public FxValue? distance { get; set; }
        public FxValue? width { get; set; }
        public FxValue? depth { get; set; }
        public FxValue? height { get; set; }
        public FxValue? spacing { get; set; }
        public FxValue? sideOffset { get; set; }
    }
}
