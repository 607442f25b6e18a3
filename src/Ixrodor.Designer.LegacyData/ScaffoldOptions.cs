/*
 * Legacy data contracts for a scaffold model's options: ScaffoldOptions gathers the units list, a
 * PartModsProfile, a system id and system options, while ScafPartOptions and ScafPathOptions hold
 * per-part points and per-path points with offsets. ScafUnit carries a unit's value, symbol, type,
 * limits and flags as DataMember fields. Its static Convert methods map older enum values onto the
 * unit's own enums and return null wherever no mapping exists.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.LegacyData.Utils;

using crf = Ixrodor.Designer.Core.Old_Defaults;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    [DataContract]
    public class ScaffoldOptions : ModelOptions
    {
        [DataMember]
        public List<ScafUnit> _ScafUnits;
        [DataMember]
        public PartModsProfile _PartMods;
        [DataMember]
        public eScafSystemID? _SystemID;
        [DataMember]
        public SystemOptions _SystemOptions;

    }

    /// <summary>
    /// Both Geo3D points and the custom option list are plain DataMember fields; baySide is
    /// nullable, so a part can carry no side.
    /// </summary>
    [DataContract]
    public class ScafPartOptions : BaseEntityOptions
    {
        [DataMember]
        public Geo3D startMaxPoint;
        [DataMember]
        public Geo3D endMaxPoint;
        [DataMember]
        public List<CustomOption> customOptions;
        [DataMember]
        public eSide? baySide;
    }

    [DataContract]
    public class ScafPathOptions : BaseOptions
    {

        [DataMember]
        public List<ScafPoint> _Points;

        [DataMember]
        public double? _DeltaZ;
        [DataMember]
        public double? _DeltaY;
        [DataMember]
        public double? _DeltaX1;
        [DataMember]
        public double? _DeltaX0;
    }

    /// <summary>
    /// Every field carries [XmlIgnore] but the public read/write properties below don't, so
    /// XmlSerializer writes the properties under their unprefixed names while the DataContract
    /// serializer writes the underscore fields; _Export and _UserDefined have no property and so
    /// only appear in DataContract output.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ScafUnit : BaseOptions
    {
        [DataMember]
        [XmlIgnore]
        public double? _UnitValue;
        [DataMember]
        [XmlIgnore]
        public string _UnitSymbol;
        /// <summary>
        /// StringEnumConverter makes Json.NET write this enum, and the other enum fields marked the
        /// same way, as its member name rather than its integer value.
        /// </summary>
        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        [XmlIgnore]
        public UnitType? _UnitType;
        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        [XmlIgnore]
        public UnitSystem? _UnitSystem;
        [DataMember]
        [XmlIgnore]
        public string _Description;
        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        [XmlIgnore]
        public eScafUnitBaseLimit? _BaseLimit;
        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        [XmlIgnore]
        public eScafUnitTopLimit? _TopLimit;
        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        [XmlIgnore]
        public eScafUnitBayType? _BayTypeFilter;
        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        [XmlIgnore]
        public eScafUnitType? _UnitBaseType;
        [DataMember]
        [XmlIgnore]
        public string _UnitName;
        [DataMember]
        [XmlIgnore]
        public bool? _Export;
        [DataMember]
        [XmlIgnore]
        public bool? _UserDefined;


        public eScafUnitType? UnitBaseType { get => _UnitBaseType; set => _UnitBaseType = value; }
        public string UnitName { get => _UnitName; set => _UnitName = value; }
        public string Description { get => _Description; set => _Description = value; }
        public UnitType? UnitType { get => _UnitType; set => _UnitType = value; }
        public UnitSystem? UnitSystem { get => _UnitSystem; set => _UnitSystem = value; }
        public string UnitSymbol { get => _UnitSymbol; set => _UnitSymbol = value; }
        public double? UnitValue { get => _UnitValue; set => _UnitValue = value; }
        public eScafUnitBayType? BayTypeFilter { get => _BayTypeFilter; set => _BayTypeFilter = value; }
        public eScafUnitTopLimit? TopLimit { get => _TopLimit; set => _TopLimit = value; }
        public eScafUnitBaseLimit? BaseLimit { get => _BaseLimit; set => _BaseLimit = value; }

        /// <summary>
        /// Maps each BayTopTarget member to the eScafUnitTopLimit member of the same name, e.g.
        /// TopDeck to TopDeck; null input and any value not listed fall through to null.
        /// </summary>
        public static eScafUnitTopLimit? ConvertTopLimit(BayTopTarget? oldValue)
        {
            if (oldValue == null)
                return null;

            switch (oldValue)
            {
                case BayTopTarget.TopLevel: return eScafUnitTopLimit.TopLevel;
                case BayTopTarget.TopNode: return eScafUnitTopLimit.TopNode;
                case BayTopTarget.TopOfVertical: return eScafUnitTopLimit.TopOfVertical;
                case BayTopTarget.TopDeck: return eScafUnitTopLimit.TopDeck;
                case BayTopTarget.TopHorizontal: return eScafUnitTopLimit.TopHorizontal;
                default: return null;
            }
        }
        public static eScafUnitBaseLimit? ConvertBaseLimit(BayBaseTarget? oldValue)
        {
            if (oldValue == null)
                return null;
            switch (oldValue)
            {
                case BayBaseTarget.BaseLevel: return eScafUnitBaseLimit.BaseLevel;
                case BayBaseTarget.FirstNode: return eScafUnitBaseLimit.FirstNode;
                // The only name that changes in this mapping: VerticalNode becomes VerticalBottom.
                case BayBaseTarget.VerticalNode: return eScafUnitBaseLimit.VerticalBottom;
                case BayBaseTarget.FirstDeck: return eScafUnitBaseLimit.FirstDeck;
                case BayBaseTarget.BaseJack: return eScafUnitBaseLimit.BaseJack;
                default: return null;
            }
        }

        /// <summary>
        /// Maps by numeric value, not by name: the old value is cast to int and kept only if
        /// eScafUnitType defines that integer. For example an old member whose value is 4 becomes
        /// whichever eScafUnitType member has value 4, whatever its name; a value with no match
        /// returns null, as does null input.
        /// </summary>
        public static eScafUnitType? ConvertUnitType(MetricsQuantityType? oldValue)
        {

            if (oldValue == null)
                return null;
            var iEnumAsInt = (int)oldValue.Value;
            return Enum.IsDefined(typeof(eScafUnitType), iEnumAsInt) ? (eScafUnitType)iEnumAsInt : (eScafUnitType?)null;
        }
    }

}
