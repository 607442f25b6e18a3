namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Alternating is zero, so it is the value of an unset field.
    /// </summary>
    public enum eStairwayArrangement
    {
        Alternating = 0,
        Stacked = 1,
        HeavyDuty = 2
    }
}
