namespace Ixrodor.Designer.Core
{
    /// <summary>
    /// Comparison operators for filters.
    /// </summary>
    public enum BinaryOperatorType
    {
        /// <summary>
        /// Values are implicit from 0 to 5. Reordering the members changes their numbers.
        /// </summary>
        Equal,
        NotEqual,
        Greater,
        Less,
        LessOrEqual,
        GreaterOrEqual
    }
}
