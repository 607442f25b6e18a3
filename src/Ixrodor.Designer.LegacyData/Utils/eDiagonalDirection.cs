using System.ComponentModel;

namespace Ixrodor.Designer.LegacyData.Utils
{
    //WHEN UPDATING, need to update td DropDownList: field = "Direction"
    public enum eDiagonalDirection
    {
        /// <summary>
        /// Forward is 0, so an unset field reads as Forward.
        /// </summary>
        [Description("Forward")]
        Forward   = 0,
        [Description("Backward")]
        Backward = 1,
        Alternate = 2
    }
}
