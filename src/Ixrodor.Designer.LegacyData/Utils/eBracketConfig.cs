/*
 * Bracket level placement choices with Description display text; each non-zero value is a single
 * bit, though the enum is not marked Flags, and UserDefined at 0x400 leaves 0x40 to 0x200 unused.
 */
using System.ComponentModel;

namespace Ixrodor.Designer.LegacyData.Utils
{
    //NOTE: Update xScafPtr.CloneE2E_DeckLevel() when this enum is updated!
    public enum eBracketConfig
    {
        None = 0,
        [Description("Only at top level")]
        OnlyAtTopLevel = 1,
        [Description("Top 2 planked levels")]
        Top2PlankedLevels = 2,
        [Description("Top 3 planked levels")]
        Top3PlankedLevels = 4,
        [Description("Every planked level")]
        EveryPlankedLevel = 8,
        [Description("Every 2nd planked level")]
        Every2ndPlankedLevel = 0x10,
        [Description("Every 3rd planked level")]
        Every3rdPlankedLevel = 0x20,
        [Description("User defined")]
        UserDefined = 0x400
    }
}
