using Ixrodor.Designer.Core;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// All fields are nullable; an unset one is left out by Json.Serialize.
    /// </summary>
    public class PageOptionsData : OptionsEntityBase
    {
        public FxValue? width { get; set; }
        public FxValue? height { get; set; }
        public FxValue? pageScale { get; set; }
        public FxValue? drawingScale { get; set; }
        public double? scaleFactor { get; set; }
        public ThicknessFx? margins { get; set; }
        public int? paperKind { get; set; }
    }
}
