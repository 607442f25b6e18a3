namespace Ixrodor.Designer.LegacyData.Utils
{
    public enum ePlankedLevels
    {
        /// <summary>
        /// The only member is zero, which is also the default value.
        /// </summary>
        EveryLevel = 0
    }
}
