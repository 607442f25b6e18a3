using System.ComponentModel;

namespace Ixrodor.Designer.LegacyData.Utils
{
    //NOTE: Update xScafPtr.CloneE2E_DeckLevel() when this enum is updated!
    public enum eHorizontalBraceConfig
    {
        /// <summary>
        /// Not Flags; a level uses exactly one of these configurations.
        /// </summary>
        None = 0,
        [Description("Only at tie points")]
        OnlyAtTiePoints = 1,
        [Description("Entire tie level")]
        EntireTieLevel = 2
    }
}
