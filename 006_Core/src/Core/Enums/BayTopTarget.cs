using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    public enum BayTopTarget
    {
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
        AbsoluteTop = 7,
        BayFull = 8,
        BayHeight = 9,
        BayOne = 10,
        BayThree = 11,
        BayTwo = 12,
        BayZero = 13,
        DeckSet = 14,
        EndProtection = 15,
        Ledger = 16,
        NoLimit = 17,
        PokeTop = VerticalTop,
        StandardDeck = 19,
        TOP_OF_GUARDRAIL_STAGE_MAX = 20,
        TOP_OF_SCAFFOLD = 21,
        TOP_OF_TOP_EDGE_CURB_STAGE = 22,
        TopDeckPlane = 23,
        TopHorizontalPlane = 24,
        TransomTie = TopHorizontal,
    }
}
