namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// How two walls meet.
    /// </summary>
    public enum WallJointType
    {
        /// <summary>
        /// None is the first member, so an unset joint type reads as None.
        /// </summary>
        None,
        Corner,
        T
    }
}
