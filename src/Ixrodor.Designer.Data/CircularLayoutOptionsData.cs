/*
 * Options for laying out bays in a circle, held by BayLayoutOptionsData as circularOptions. They
 * cover the layout type, the target side and the ledger-post action; the ring geometry as outer
 * radius, thickness, height, start and fill angles and a fixed leg distance; and a set of nullable
 * flags. A null flag reads as unset rather than false.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    public class CircularLayoutOptionsData : OptionsEntityBase
    {
        public CircularLayoutType? layoutType { get; set; }
        public StructureSide? targetSide { get; set; }
        public LedgerPostAction? ledgerPostAction { get; set; }

        public FxValue? outerRadius { get; set; }
        public FxValue? thickness { get; set; }
        public FxValue? height { get; set; }
        public FxValue? startAngle { get; set; }
        public FxValue? fillAngle { get; set; }
        public FxValue? fixedLegDist { get; set; }

        // These flags aren't implemented
        public bool? identicalBays { get; set; }
        public bool? splitClosureBay { get; set; }
        public bool? onlyPlankBrackets { get; set; }

        public bool? bestLedger { get; set; }
        public bool? useCornerDeck { get; set; }

        // When true it means the bracket bays are wired together
        public bool? connectBracketBays { get; set; }
        public bool? checkLedgerAngles { get; set; }
    }
}
