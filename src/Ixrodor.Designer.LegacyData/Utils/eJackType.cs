/*
 * Jack kinds with Description display text, each on its own bit from 1 to 0x40 though the enum is
 * not marked Flags; None is zero.
 */
using System.ComponentModel;

namespace Ixrodor.Designer.LegacyData.Utils
{
    public enum eJackType
    {
        None = 0,
        [Description("Screw Jack")]
        Standard = 1,
        [Description("Swivel Screw Jack")]
        SwivelSJ = 2,
        [Description("Base Plate")]
        BasePlate = 4,  //in DesignJack, IsFixed is true/Yes and IsDrop is false/No
        [Description("Caster Fixed")]
        CasterFixed = 8,
        [Description("Caster Adjustable")]
        AdjCaster = 0x10,
        [Description("Beam Rider/Spigot")]
        BeamRider = 0x20,
        [Description("U-head Jack")]
        UHead = 0x40
    }
}
