namespace Ixrodor.Designer.LegacyData.Utils
{
    public enum ePlankArrangement
    {
        /// <summary>
        /// Default is zero, so it is also the value of an unset field. None is 2.
        /// </summary>
        Default = 0,
        Skip = 1,
        None = 2
    }
}
