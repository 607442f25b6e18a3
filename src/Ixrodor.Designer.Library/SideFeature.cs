namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// A feature that a bay side (face) can have or not.
    /// </summary>
    public enum SideFeature
    {
        /// <summary>
        /// Starts at 1, so default(SideFeature) matches no member and the feature switches return
        /// null for it.
        /// </summary>
        Ledger = 1,
        Guardrail = 2,
        ToeBoard = 3,
        VerticalBrace = 4,
        SideBracket = 5,
        TieSupport = 6,
        Netting = 7,
        StairGuardrail = 8,
        WorkingSide = 9,
        LoadingSide = 10
    }
}
