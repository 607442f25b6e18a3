/*
 * Jack and base kinds: None 0, Standard 1 (aliased by ScrewJack) and SwivelScrewJack 2, then
 * single bits from BasePlate (4) to Full (128), followed by values 129 to 135. The first eight
 * named kinds after None carry display text.
 */
using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    public enum JackType
    {
        None,
        [Description("Screw Jack")]
        Standard = 1,
        [Description("Swivel Screw Jack")]
        SwivelScrewJack,
        [Description("Base Plate")]
        BasePlate = 4,
        [Description("Caster Fixed")]
        CasterFixed = 8,
        [Description("Caster Adjustable")]
        CasterJack = 16,
        [Description("Beam Rider/Spigot")]
        BeamRider = 32,
        [Description("U-head Jack")]
        UHead = 64,
        Full = 128,
        ScrewJack = Standard,
        ArcJack = 129,
        Block = 130,
        EqualSteps = 131,
        IndependentEndCasterJack = 132,
        RoundBaseJack = 133,
        Screw = 134,
        ScrewPin = 135,
    }
}
