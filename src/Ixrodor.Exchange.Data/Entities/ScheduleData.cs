/*
 * Holds a schedule record with work phase, activity and request status, request and inspection
 * dates and its list of activities, and declares the person, address, payment unit and request
 * status enums used by other entities.
 */
using System;
using System.Collections.Generic;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data.Entities
{
	public class ScheduleData : EntityBase
	{
        #region Public properties
		public string relatedRecordId { get; set; }
		public string name { get; set; }
		public string description { get; set; }
		public string workPhase { get; set; }
		public ActivityTypes? activityType { get; set; }
		public ActivityStatus? activityStatus { get; set; }
		public RequestStatus? requestStatus { get; set; }
		public List<ActivityData> activities { get; set; }
		public DateTime? requestDate { get; set; }
		public DateTime? inspectionDate { get; set; }
        public List<CustomPropertyData> customOptions { get; set; }
        #endregion
    }

	#region enums
	/// <summary>
	/// Members take values from declaration order starting at zero, so a non-nullable field of
	/// these enum types defaults to the first member.
	/// </summary>
	public enum PersonTypes
	{
		Person,
		Journeyman,
		Apprentice1Y,
		Apprentice2Y,
		Apprentice3Y,
		ProjectManager,
		Foreman,
		GeneralForeman,
		Estimator,
		Scaffolder,
		Planner,
		ServiceRep,
		SalesRep,
		Driver,
		Inspector,
		Requester,
		Approver,
		FinalApprover,
	}
	public enum AddressTypes
	{
		Business,
		Billing,
		Shipping,
		Contact,
		Employee,
		JobSite,
		Customer,
	}
	public enum PaymentUnitTypes
	{
		LumpSum,
		PerHour, 
		PerDay,
		PerShift,
		PerWeek,
		BiWeekly,
		PerMonth,
		PerQuarter,
		PerYear,
	}
	public enum RequestStatus
	{
		None,
	}
	#endregion
}
