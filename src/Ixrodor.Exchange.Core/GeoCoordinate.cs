namespace Ixrodor.Exchange.Core
{
    /// <summary>
    /// A place on the earth (degrees).
    /// </summary>
    public struct GeoCoordinate
    {
        /// <summary>
        /// A default instance is latitude 0, longitude 0, the same as a real point.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
