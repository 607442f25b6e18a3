using System;
using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    [Flags, Serializable]
    public enum BayType
    {
        Default = 0,
        [Description("Rest Deck Bay")]
        RestDeck = 1,
        [Description("Stairway Bay")]
        StairwayBay = 2,
        [Description("Stair Landing Bay")]
        StairLandingBay = 4,
        [Description("Side Bracket Bay")]
        BracketBay = 8,
        [Description("Connector Bay")]
        ConnectorBay = 16
    }
}
