/*
 * Holds frame sizing values and a LiteDB material id; it implements IHorizontal and
 * IHasNodeSpacing directly instead of deriving from OptionsEntityBase.
 */
using System.Collections.Generic;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using LiteDB;

namespace Ixrodor.Designer.Data
{
    public class FrameOptionsData : IHorizontal, IHasNodeSpacing
    {
        public string partNo { set; get; }

        public FxValue? baySize { set; get; }

        public HorizontalTypes? materialType { set; get; }

        public FxValue? height { set; get; }

        public FxValue? spacing { set; get; }

        public FxValue? topOffset { set; get; }

        public FxValue? baseOffset { set; get; }

        /// <summary>
        /// Per-node spacings as a list of FxValue, next to the single spacing value.
        /// </summary>
        public List<FxValue> nodeSpaces { set; get; }

        public ObjectId materialId { get; set; }
    }
}
