/*
 * Header kinds with Description display text, each on its own bit from 1 to 8, though the enum is
 * not marked Flags.
 */
using System.ComponentModel;

namespace Ixrodor.Designer.LegacyData.Utils
{
    public enum eHeaderType
    {
        None = 0,
        [Description("Spigot-less Vertical")]
        SpigotLess = 1,
        [Description("Deck Adapter")]
        DeckAdapter = 2,    //header id = 18 is adapter
        [Description("Screw Jack")]
        ScrewJack = 4,      //adj
        [Description("U-head Jack")]
        UHead = 8           //header 16 is UHead
    }
}
