/*
 * Describes one work activity, holding planned start, finish and duration beside their actual
 * counterparts plus a completion percentage; ScheduleData keeps a list of these.
 */
using System;

namespace Ixrodor.Exchange.Data.Entities
{
	public class ActivityData : DbEntityBase
	{
		#region Public properties
		/// <summary>
		/// Not nullable, so an unset activity type reads as None, the zero member.
		/// </summary>
		public ActivityTypes activityType { get; set; }
		public ActivityStatus? status { get; set; }
		public string name { get; set; }
		public string description { get; set; }
		public bool? isPlanned { get; set; }
		public DateTime? start { get; set; }
		public DateTime? finish { get; set; }
		/// <summary>
		/// Stored on its own; nothing here keeps duration equal to finish minus start.
		/// </summary>
		public TimeSpan? duration { get; set; }
		public DateTime? actualStart { get; set; }
		public DateTime? actualFinish { get; set; }
		public TimeSpan? actualDuration { get; set; }
		public double? percentCompleted { get; set; }
		#endregion
	}

	#region enums
	public enum ActivityTypes
	{
        None,
        Build,
        Repair,
        Dismantle,
        Inspection,
        Handover,
        Modification,
    }
    public enum ActivityStatus
	{
        None,
    }
	#endregion
}
