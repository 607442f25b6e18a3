/*
 * Holds a postal address with contact channels, an optional geographic coordinate and an address
 * type; PersonData and ProjectData embed it.
 */
using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data.Entities
{
    public class AddressData : EntityBase
    {
        #region Public properties
        public string name { get; set; }
        public string street1 { get; set; }
        public string street2 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string postalCode { get; set; }
        public string country { get; set; }
        public string phone { get; set; }
        public string cellPhone { get; set; }
        public string email { get; set; }
        public string website { get; set; }
        /// <summary>
        /// Kept as its own value; nothing here builds it from the street, city and postal fields.
        /// </summary>
        public string fullAddress { get; set; }
        public GeoCoordinate? geoLocation { get; set; }
        public AddressTypes? addressType { get; set; }
        #endregion
    }
}
