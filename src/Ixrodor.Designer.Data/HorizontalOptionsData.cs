using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using LiteDB;

namespace Ixrodor.Designer.Data
{
    public class HorizontalOptionsData : OptionsEntityBase, IHorizontal
    {
        public ObjectId materialId { get; set; }
        public string partNo { get; set; }
        public HorizontalTypes? materialType { get; set; }
        public FxValue? baySize { get; set; }
        public int? nodeOffset { get; set; }
        public FxValue? offset { get; set; }
        public LayoutPosition? splitSide { get; set; }
        /// <summary>
        /// Options nest through splitOptions, which may be null.
        /// </summary>
        public HorizontalOptionsData splitOptions { get; set; }
    }
}
