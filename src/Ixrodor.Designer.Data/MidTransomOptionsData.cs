using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Every option is nullable. Json.Serialize leaves a null one out, so an unset option is never
    /// written.
    /// </summary>
    public class MidTransomOptionsData : OptionsEntityBase
    {
        public bool? addMidTransoms { get; set; }
        public bool? buttDecks { get; set; }
        public bool? equalDeckSplit { get; set; }
        public bool? removeLedgers { get; set; }
        public int? quantity { get; set; }
        public FxValue? spacing { get; set; }
        public FxValue? sideOffset { get; set; }
        public FxValue? startDistance { get; set; }
        public FxValue? maxDeckLength { get; set; }
        public MidTransomTypes? transomType { get; set; }
        public TransformLayout? layout { get; set; }
    }
}
