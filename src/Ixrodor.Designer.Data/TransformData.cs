using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Each vector is optional as a whole; when set, it holds all three components.
    /// </summary>
    public class TransformData : OptionsEntityBase
    {
        public ValueSet3<double>? position { get; set; }
        public ValueSet3<double>? direction { get; set; }
        public ValueSet3<double>? rotation { get; set; }
        public ValueSet3<double>? scale { get; set; }
        public ValueSet3<double>? order { get; set; }
        public TransformLayout? layout { get; set; }
    }
}
