/*
 * Holds a project's identifying numbers, customer, branch and area, site and office addresses,
 * coordinates, notes, bid and award dates and custom properties; DocumentData embeds one.
 */
using System;
using System.Collections.Generic;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data.Entities
{
	public class ProjectData : EntityBase
	{
        #region Public properties
		public string relatedRecordId { get; set; }
		public string name { get; set; }
		public string description { get; set; }
		public string jobNumber { get; set; }
		public string orderNumber { get; set; }
		public string tagNumber { get; set; }
		public string contractNumber { get; set; }
		public string customer { get; set; }
		public string branch { get; set; }
		public string area { get; set; }
		public AddressData siteLocation { get; set; }
		public AddressData officeLocation { get; set; }
		public GeoCoordinate? geoLocation { get; set; }
		public string notes { get; set; }
		public DateTime? bidDate { get; set; }
		public DateTime? awardDate { get; set; }
        /// <summary>
        /// A plain list, unlike CustomPropertyDataList, so it has no key lookup helpers.
        /// </summary>
        public List<CustomPropertyData> customProperties { get; set; }
        #endregion
    }
}
