namespace Ixrodor.Designer.LegacyData.Utils
{
    //WHEN UPDATING, need to update td DropDownList: field = "Direction"
    public enum eDirection
    {
        /// <summary>
        /// Parallel is 0, so a default-initialized value reads as Parallel.
        /// </summary>
        Parallel = 0,
        Perpendicular = 1
    }
}
