namespace Ixrodor.Designer.LegacyData.Utils
{
    public enum ePlankLayoutFitType
    {
        /// <summary>
        /// The only member is zero, which is also the default value.
        /// </summary>
        None = 0
    }
}
