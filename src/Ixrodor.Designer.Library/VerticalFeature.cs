namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// A feature that a bay vertical (corner) can have or not.
    /// </summary>
    public enum VerticalFeature
    {
        /// <summary>
        /// Values start at 1, so a default VerticalFeature of zero matches no feature.
        /// </summary>
        BaseJack = 1,
        Header = 2,
        Starter = 3
    }
}
