using Ixrodor.Designer.Core;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Load settings. Every member is nullable, so an unset value stays distinct from zero.
    /// </summary>
    public class LoadOptionsData : OptionsEntityBase
    {
        public FxValue? unitWindLoad { get; set; }
        public FxValue? unitLiveLoad { get; set; }
        public FxValue? deadLoad { get; set; }
        public FxValue? liveLoad { get; set; }
        public FxValue? maxVerticalLoad { get; set; }
        public double? loadFactor { get; set; }
        public int? usableDecks { get; set; }
    }
}
