/*
 * Holds a person's name, contact and employee details as settable properties with no logic of its
 * own, with the address kept as a nested AddressData object.
 */
using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data.Entities
{
	public class PersonData : EntityBase
	{
		#region Public properties
		/// <summary>
		/// Nullable, so the person type can be left unset.
		/// </summary>
		public PersonTypes? personType { get; set; }
		public string name { get; set; }
		public string description { get; set; }
		public string title { get; set; }
		public string firstName { get; set; }
		public string middleName { get; set; }
		public string lastName { get; set; }
		public string employeeNo { get; set; }
		public string phone { get; set; }
		public string cellPhone { get; set; }
		public string email { get; set; }
		public string website { get; set; }
		public string fullPerson { get; set; }
		/// <summary>
		/// Nullable, so a location can be absent.
		/// </summary>
		public GeoCoordinate? geoLocation { get; set; }
		public AddressData address { get; set; }
		#endregion
	}
}
