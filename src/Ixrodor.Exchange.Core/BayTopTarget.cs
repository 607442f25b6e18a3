/*
 * Lists the points a bay's top can be aligned to: six named targets with display text, alias names
 * for those targets, and further names with explicit numbers.
 */
using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    public enum BayTopTarget
    {
        /// <summary>
        /// None is 0 and the next six members take 1 to 6 in order, so HeaderTop is 1 and
        /// TopHorizontal is 6.
        /// </summary>
        None,
        [Description("Top of Header")]
        HeaderTop,
        [Description("Top of Vertical")]
        VerticalTop,
        [Description("Top Node")]
        TopNode,
        [Description("Top Level")]
        TopLevel,
        [Description("Top Deck Level")]
        TopDeckLevel,
        [Description("Top Horizontal")]
        TopHorizontal,
        TopOfVertical = VerticalTop,
        TopDeck = TopDeckLevel,
        Bearer = TopHorizontal,
        BeforeNode = TopNode,
        End = VerticalTop,
        FirstPlanked = TopDeckLevel,
        Guardrail = TopHorizontal,
        Header = HeaderTop,
        ParentTop = TopLevel,
        TopEnd = VerticalTop,
        TopHeader = HeaderTop,
        TopJack = TopLevel,
        TopPlank = TopDeckLevel,
        TopVertical = TopNode,
        VerticalEndpoint = VerticalTop,
        AbsoluteTop = HeaderTop,
        /// <summary>
        /// The explicit numbers skip 7, 9 and 14. Names assigned from another member share its
        /// number, so TopDeck, TopPlank and StandardDeck all equal TopDeckLevel (5).
        /// </summary>
        BayFull = 8,
        BayHeight = TopLevel,
        BayOne = 10,
        BayThree = 11,
        BayTwo = 12,
        BayZero = 13,
        DeckSet = TopDeckLevel,
        EndProtection = 15,
        Ledger = 16,
        NoLimit = 17,
        PokeTop = VerticalTop,
        StandardDeck = TopDeckLevel, // the top planked deck, under which the ladder hooks stay
        TOP_OF_GUARDRAIL_STAGE_MAX = TopHorizontal,
        TOP_OF_SCAFFOLD = HeaderTop,
        TOP_OF_TOP_EDGE_CURB_STAGE = TopDeckLevel,
        TopDeckPlane = TopDeckLevel,
        TopHorizontalPlane = TopHorizontal,
        TransomTie = TopHorizontal,
    }
}
