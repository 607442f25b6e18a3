/*
 * Bit-flag internal ladder access styles with Description display text; None displays as Open, and
 * MidTransom | HatchDeck gives 0x09.
 */
using System;
using System.ComponentModel;

namespace Ixrodor.Designer.LegacyData.Utils
{
    [Flags]
    public enum eInternalLadderAccessType
    {
        [Description("Open")]
        None = 0,
        [Description("Ledger-Ledger Mid-Transom")]
        MidTransom = 0x1,
        [Description("Deck-Deck Transom")]
        Deck2DeckTransom = 0x2,
        [Description("Ledger-Deck Transom")]
        Ledger2DeckTransom = 0x4,
        [Description("Access Deck W/ Hatch Door")]
        HatchDeck = 0x8,
        [Description("Partially Open")]
        Opening = 0x10
    }
}
