/*
 * Describes one catalogue material: part data, dimensions, weight, flags, formula text overrides,
 * and legacy database columns. The derived properties work out a version, a stock flag, the
 * supported scaffold systems and the material group from the stored strings and ints, each
 * returning null when the source is empty.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Exchange.Core;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Ixrodor.Designer.LegacyData
{
	[Serializable]
	[DataContract]
	public class x_Material : BaseEntity
	{
		[DataMember]
		public string ID { get; set; }

		[DataMember]
		public string PartNo { get; set; }

		[DataMember]
		public string Description { get; set; }

		[DataMember]
		public double Weight { get; set; }

		[DataMember]
		public double Length { get; set; }

		[DataMember]
		public double? ActualLength { get; set; }

		[DataMember]
		public double? Width { get; set; }
		[DataMember]
		public double? Height { get; set; }

		[DataMember]
		public bool Active { get; set; }
		[DataMember]
		public bool Internal { get; set; }

		[DataMember]
		public string Notes { get; set; }

		[DataMember]
		public string MaterialPackageList { get; set; }
		[DataMember]
		public string SupportedScafSystemList { get; set; }
		[DataMember]
		public int? Priority { get; set; }

		// Legacy 3DStudio Scaffolding fields to keep added for database compatability
		[DataMember]
		[XmlIgnore]
		public int? dbUnitType { get; set; }

		[DataMember]
		[XmlIgnore]
		public int? dbItemType { get; set; }

		[DataMember]
		public int? db3DColor { get; set; }

		[DataMember]
		[JsonProperty(Order = -2)]
		public string dbCustomOptions { get; set; }

		[DataMember]
		public int? dbMaterialGroup { get; set; }

		[DataMember]
		public string dbVersion { get; set; }
		/// <summary>
		/// This property is not marked as a data member, and nothing here converts between it and
		/// dbCustomOptions.
		/// </summary>
		public MaterialOptions CustomOptions { get; set; }

		public Version MatVersion
		{
			get
			{
				// An explicit dbVersion wins; otherwise the first semicolon-separated
				// MaterialPackageList entry that parses is used, so "Core;2.1;3.0" gives 2.1.
				if (!String.IsNullOrEmpty(dbVersion) && Version.TryParse(dbVersion, out Version version))
					return version;

				if (String.IsNullOrEmpty(MaterialPackageList))
					return null;

				string[] versions = MaterialPackageList.Split(';');
				foreach (string ver in versions)
				{
					if (Version.TryParse(ver, out version))
						return version;
				}

				return null;
			}

			// The value must be non-null because ToString is called on it.
			set { dbVersion = value.ToString(); }
		}

		public Version GetMatVersionOrDefault()
		{
			// Falls back to version 3.0 when no version can be found.
			return MatVersion ?? new Version("3.0");
		}
		public bool? IsStockMaterial
		{
			// This is never false: it is true for an ID starting with "~" and null otherwise.
			get { return ID.IsNullOrEmpty() ? default(bool?) :  ID.StartsWith("~") ? true : default(bool?); }
		}

		public eScafSystemID? ScafSystems
		{
			get
			{
				if (SupportedScafSystemList.IsNullOrEmpty())
					return default(eScafSystemID?);

				// Semicolons become commas so a list like "A;B" reaches enum parsing in the comma
				// form used for combined values.
				return SupportedScafSystemList.Replace(';', ',').EnumParse<eScafSystemID>(false);
			}
		}

		#region Formula Overrides
		[DataMember]
		public string EffLength_fx { get; set; }
		[DataMember]
		public string ActLength_fx { get; set; }
		[DataMember]
		public string Width_fx { get; set; }
		[DataMember]
		public string Height_fx { get; set; }
		[DataMember]
		public string Weight_fx { get; set; }
		#endregion

		#region Doubles
		public double? Weight_v
		{
			// Null when a weight formula is set, so the fixed Weight is only offered when no
			// formula overrides it.
			get { return Weight_fx.IsNullOrEmpty() ? Weight : default(double?); }
		}

		public double? Length_v
		{
			get { return EffLength_fx.IsNullOrEmpty() ? Length : default(double?); }
		}
		#endregion

		public bool IsInternal
		{
			get { return Internal || MaterialGroup == eMaterialGroup.Internal; }
		}

		public eMaterialGroup? MaterialGroup
		{
			// A null column maps to a null group rather than to the enum's zero value.
			get { return dbMaterialGroup == null ? default(eMaterialGroup?) : (eMaterialGroup)dbMaterialGroup.GetValueOrDefault(); }
			set { dbMaterialGroup = (int?)value; }
		}

		public string Manufacturer
		{
			get { return CustomOptions?.Manufacturer; }
			// Creates CustomOptions on first write, so setting a manufacturer never fails on
			// missing options.
			set { (CustomOptions ??= new MaterialOptions()).Manufacturer = value; }
		}
	}
}
