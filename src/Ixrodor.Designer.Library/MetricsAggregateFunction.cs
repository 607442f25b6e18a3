namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// How the values of several bays or verticals are joined into one metric.
    /// </summary>
    public enum MetricsAggregateFunction
    {
        None = 0,
        Min = 1,
        Max = 2,
        Average = 3,
        First = 4,
        Last = 5,
        Sum = 6,
        /// <summary>
        /// These five names are aliases with the same values as Min, Max and Sum, so ToString on
        /// such a value may return either name.
        /// </summary>
        Minimum = Min,
        Maximum = Max,
        MIN_VALUE = Min,
        MAX_VALUE = Max,
        SUM_VALUE = Sum
    }
}
