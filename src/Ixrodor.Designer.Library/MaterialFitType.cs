namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// How a material length is matched to a wanted length.
    /// </summary>
    public enum MaterialFitType
    {
        Exact,
        ExactTol,
        GreaterExact,
        GreaterSpecific,
        LessExact,
        LessSpecific,
        Closest,
        BestFitNoTrim,
        RoundUp,
        TrimAllowed,
        WithinPlus,
        WithinMinus,
        Gt,
        /// <summary>
        /// Nearest is an alias with the same value as Closest, so the two compare equal.
        /// </summary>
        Nearest = Closest
    }
}
