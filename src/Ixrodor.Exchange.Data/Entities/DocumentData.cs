/*
 * Gathers what an exchanged document carries: file metadata, project, revision history, schedule,
 * unit and system options, drawing, assembly and custom properties.
 */
using System.Collections.Generic;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data.Entities
{
    public class DocumentData : DbEntityBase
	{
		#region Public properties
		public string relatedRecordId { get; set; }
		public string name { get; set; }
		public string description { get; set; }
		public FileData fileInfo { get; set; }
		public ProjectData project { get; set; }
		public List<RevisionData> revisions { get; set; }
		/// <summary>
		/// Keyed by role, so the dictionary holds at most one person per PersonTypes value.
		/// </summary>
		public Dictionary<PersonTypes, PersonData> people { get; set; }
		public ScheduleData dates { get; set; }
		public UnitOptionsData units { get; set; }
		public SystemOptionsData systemOptions { get; set; }
		public DrawingData drawing { get; set; }
		public AssemblyData assembly { get; set; }
		public List<CustomPropertyData> customProperties { get; set; }
		#endregion
	}
}
