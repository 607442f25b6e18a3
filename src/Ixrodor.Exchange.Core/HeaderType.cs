/*
 * Header kinds: None 0, SpigotLess 1, DeckAdapter 2, then powers of two from ScrewJack (4) to
 * BasePlateWithWedge (64), followed by Plain 65 and Spigot 66.
 */
using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    public enum HeaderType
    {
        None,
        [Description("Spigot-less Vertical")]
        SpigotLess,
        [Description("Deck Adapter")]
        DeckAdapter,
        [Description("Screw Jack")]
        ScrewJack = 4,
        [Description("U-head Jack")]
        UHead = 8,
        TypeA = 16,
        WeatherHead = 32,
        BasePlateWithWedge = 64,
        Plain = 65,
        Spigot = 66,
    }
}
