/*
 * Bay kinds as combinable flags: Default is 0, and each named kind from RestDeck (1) to
 * ConnectorBay (16) has its own bit.
 */
using System;
using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    [Flags, Serializable]
    public enum BayType
    {
        /// <summary>
        /// Connector resolves through CONNECTOR to ConnectorBay (16). Aliases can chain like this
        /// as long as they never loop back.
        /// </summary>
        Connector = CONNECTOR,
        CONNECTOR = ConnectorBay,
        ConnectionBay = ConnectorBay,
        REGULAR = Default,
        Regular = Default,
        StairBay = StairwayBay,
        Standard = StairwayBay,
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
        ConnectorBay = 16,
        /// <summary>
        /// Single shares StairLandingBay's bit, 4.
        /// </summary>
        Single = StairLandingBay,
    }
}
