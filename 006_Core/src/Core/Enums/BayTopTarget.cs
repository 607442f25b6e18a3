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
        TopDeck = TopDeckLevel
    }
}
