/*
 * Groups deck access settings into an inside set and an outside set, each with its own vertical
 * type and access type, all nullable.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;

namespace Ixrodor.Designer.Data
{
    public class DeckAccessOptionsData : OptionsEntityBase
    {
        public AccessVerticalType? insideAccessVertical { get; set; }

        public bool? insideAccessFallProtection { set; get; }

        public FxValue? insideAccessWidth { set; get; }

        public FxValue? insideAccessLength { set; get; }

        public InsideLadderAccessTypes? insideAccessType { set; get; }
        
        
        public AccessVerticalType? outsideAccessVertical { get; set; }

        /// <summary>
        /// Outside access takes one size, where inside access takes a separate width and length.
        /// </summary>
        public FxValue? outsideAccessSize { set; get; }

        public LayoutPosition? outsideAccessSide { set; get; }

        public OutsideLadderAccessTypes? outsideAccessType { set; get; }

        public TransformData transform { set; get; }
    }
}
