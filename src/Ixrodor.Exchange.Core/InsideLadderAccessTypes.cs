using System;
using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    [Flags]
    public enum InsideLadderAccessTypes
    {
        // the newer names first: ToString of a [Flags] enum gives the name declared last, so the older names stay in stored data
        Hatch = HatchDeck,
        /// <summary>
        /// None is zero, so HasFlag(None) is true for every value; test for it with == instead.
        /// </summary>
        [Description("Fully Open")]
        None = 0,
        [Description("Ledger-Ledger Mid-Transom")]
        MidTransom = 1,
        [Description("Deck-Deck Transom")]
        DeckToDeckTransom = 2,
        [Description("Ledger-Deck Transom")]
        LedgerToDeckTransom = 4,
        [Description("Access Deck W/ Hatch Door")]
        HatchDeck = 8,
      
        [Description("Partially Open")]
        Opening = 16,
        /// <summary>
        /// BearerLengthPlank to TransversePlank each take one bit, 32 to 512, so they combine with
        /// the flags above.
        /// </summary>
        BearerLengthPlank = 32,
        DeckToDeck = 64,
        InsideLadderHatch = 128,
        InsideLadderTrapDoor = 256,
        TransversePlank = 512,
    }
}
