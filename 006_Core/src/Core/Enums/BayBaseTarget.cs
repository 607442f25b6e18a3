using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    public enum BayBaseTarget
    {
        None,
        [Description("Base Jack")]
        BaseJack,
        [Description("Bottom of Vertical")]
        VerticalBottom,
        [Description("First Node")]
        FirstNode,
        [Description("Base Level")]
        BaseLevel,
        [Description("First Deck Level")]
        FirstDeckLevel,
        VerticalNode = VerticalBottom,
        FirstDeck = FirstDeckLevel
    }
}
