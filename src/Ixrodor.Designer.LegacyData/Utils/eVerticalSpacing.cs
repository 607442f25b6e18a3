namespace Ixrodor.Designer.LegacyData.Utils
{
    public enum eVerticalSpacing
    {
        /// <summary>
        /// The value equals the level step: 1 for every level, 3 for every third level.
        /// </summary>
        EveryLevel = 1,
        Every3rdLevel = 3
    }
}
