using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    public partial class ModelFactory
    {
        /// <summary>
        /// Create a new <see cref="Bay"/> next to an existing <see cref="Bay"/> at the specified side; the new bay takes the
        /// specified material (and length) for the ledgers that run away from the existing bay
        /// </summary>
        public static Bay CreateBayAtSide(Bay sourceBay, LayoutSides side, Material material = null, FxValue? overrideLength = null)
        {
            // a copy beside the side shares it; the new ledgers then stretch the far side, the shared one locked
            Bay newBay = DuplicateBay(sourceBay, GetNextBayBasePoint(sourceBay, side));

            // Without a material or a length, the new bay is a plain duplicate and keeps the
            // source's ledgers unchanged.
            if (material != null || overrideLength != null)
            {
                // Only the ledger on side.LeftSide() changes. Its current material is kept when
                // only a length is given, and side.OppositeSide() is passed along as the locked
                // end.
                LayoutSides ledgerSide = side.LeftSide();
                newBay.ChangeLedger(ledgerSide, new MaterialLengthPair(material ?? newBay.GetLedgerMaterial(ledgerSide), overrideLength), side.OppositeSide());
            }

            return newBay;
        }
    }
}
