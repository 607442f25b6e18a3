namespace Ixrodor.Designer.Core
{
    /// <summary>
    /// On which levels side brackets are placed. The values follow the legacy
    /// eBracketConfig they are cast from (OnlyAtTopLevel, Top2PlankedLevels,
    /// Top3PlankedLevels, EveryPlankedLevel, Every2nd, Every3rd, UserDefined).
    /// </summary>
    public enum BracketConfig
    {
        /// <summary>
        /// Each value is a separate bit, and Manual (0x400) is clear of all the others.
        /// </summary>
        UserDefined = 1,
        BottomAndTop = 2,
        BottomTopAndMiddle = 4,
        EveryLevel = 8,
        TopAndEveryAlternateLevel = 16,
        TopAndEveryThirdLevel = 32,
        Ladder = 64,
        Outside = 128,
        // placed by the user: not reset
        Manual = 0x400
    }
}
