using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// All options are nullable. The tolerances and the minimum angle are FxValue, so they carry
    /// their own unit.
    /// </summary>
    public class NodeOptionsData : OptionsEntityBase
    {
        public VerticalNodeTypes? nodeType { get; set; }
        public int? levelNodes { get; set; }
        public FxValue? nodeDia { get; set; }
        public FxValue? nodeHeight { get; set; }
        public FxValue? spacing { get; set; }
        public FxValue? baseOffset { get; set; }
        public FxValue? topOffset { get; set; }
        public FxValue? doubleNodeDist { get; set; }
        public FxValue? midAngleTol { get; set; }
        public FxValue? rightAnglesTol { get; set; }
        public FxValue? minInnerAngle { get; set; }
    }
}
