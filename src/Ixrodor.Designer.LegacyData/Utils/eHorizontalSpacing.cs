/*
 * Bay spacing choices whose value is the bay interval, from 1 (every bay) to 5; Default is 0 and
 * displays as None.
 */
using System.ComponentModel;

namespace Ixrodor.Designer.LegacyData.Utils
{
    //NOTE: Update xScafPtr.CloneE2E_DeckLevel() when this enum is updated!
    public enum eHorizontalSpacing
    {
        [Description("None")]
        Default = 0,
        [Description("Every Bay")]
        EveryBay = 1,
        [Description("Every 2nd Bay")]
        Every2ndBay = 2,
        [Description("Every 3rd Bay")]
        Every3rdBay = 3,
        [Description("Every 4th Bay")]
        Every4thBay = 4,
        [Description("Every 5th Bay")]
        Every5thBay = 5
    }
}
