/*
 * Holds the serializable settings for a stair or stairway. These cover the stair material, the
 * landing layout, bay widths and lengths, level height, guardrail count, handrail and support
 * types, rest-deck sides and direction. Each setting is a public [DataMember] field, mostly
 * nullable, so an unset value stays null instead of taking a default. Each field has a property of
 * the same type that reads and writes it directly and does no checking. The class adds no logic of
 * its own, so code that uses these values must handle null for any of them.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Designer.Math3D;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    /// [DataContract] makes serialization opt-in: DataContractSerializer, and Newtonsoft.Json when
    /// it sees this attribute, read and write only the [DataMember] fields, so the wrapper
    /// properties below are not serialized and add no extra keys.
    /// </summary>
    [DataContract]
    public class StairOptions : BaseOptions
    {
        /// <summary>
        /// With no Name given, each DataMember is stored under its field name, so renaming a field
        /// such as _PlankFirstLevel changes the stored key, and saved data under the old key would
        /// no longer load into it.
        /// </summary>
        [DataMember] public bool? _PlankFirstLevel;
        /// <summary>
        /// Set to true to always add a step down bracket for Large Tube Stairs
        /// </summary>
        [DataMember] public bool? _AddStepDownBracket;
        /// <summary>
        /// _StairMatID is the only reference-typed setting here; it is exposed as StairMaterialID,
        /// so the property name and the stored key differ.
        /// </summary>
        [DataMember] public string _StairMatID;
        /// <summary> 
        /// Set to true to build Aluminum Stairs as a Stair-Unit, rather than an individual Stride and one or more Risers
        /// </summary>
        [DataMember] public bool? _UseStairUnit;
        /// <summary>
        /// _LandingSides is a single eSide value, while the landing type and bay width settings
        /// below are split into separate Left and Right fields; changing one does not update the
        /// others.
        /// </summary>
        [DataMember] public eSide? _LandingSides;
         [DataMember] public eStairwayArrangement? _StairArrangement;
         [DataMember] public bool? _HalfBayPlanked;
         [DataMember] public double? _LandingBaysLength;
         [DataMember] public double? _RightLandingBayWidth;
         [DataMember] public double? _LeftLandingBayWidth;
         [DataMember] public double? _StairLevelHeight;
         [DataMember] public double? _StairwayBayLength;
         [DataMember] public double? _StairwayWidth;
         [DataMember] public double? _StairwayBayWidth;
         /// <summary>
         /// _NumStairGuardrails has no range check; zero or negative counts are stored as given.
         /// </summary>
         [DataMember] public int? _NumStairGuardrails;
         [DataMember] public eStairwayLandingType? _RightLandingType;
         [DataMember] public eStairwayLandingType? _LeftLandingType;
         [DataMember] public eStairTowerType? _StairTowerType;
         [DataMember] public eStairHandrailType? _OuterHandrailType;
         [DataMember] public eStairHandrailType? _InnerHandrailType;
         [DataMember] public eStairSupportType? _StairSupportType;
         [DataMember] public bool? _HalfPlanked;
         [DataMember] public double? _StairWidth;
         [DataMember] public double? _StairBayWidth;
         [DataMember] public bool? _HalfWidthStairs;
         /// <summary>
         /// _BuiltInRestDeck and _InBayRestDeck share the eUsedSide type but are independent fields
         /// with no link between them.
         /// </summary>
         [DataMember] public eUsedSide? _BuiltInRestDeck;
         [DataMember] public eUsedSide? _InBayRestDeck;
         [DataMember] public eDiagonalDirection? _StairwayDirection;

        /// <summary>
        /// Each property below is a plain pass-through to its field: setting null clears the value,
        /// and no property validates, clamps or links one setting to another.
        /// </summary>
        public eDiagonalDirection? StairwayDirection
        {
            get  => _StairwayDirection;
            set => _StairwayDirection = value;
        }
        
        public eUsedSide? InBayRestDeck
        {
            get  => _InBayRestDeck;
            set => _InBayRestDeck = value;
        }

        public eUsedSide? BuiltInRestDeck
        {
            get  => _BuiltInRestDeck;
            set => _BuiltInRestDeck = value;
        }

        public bool? HalfWidthStairs
        {
            get  => _HalfWidthStairs;
            set => _HalfWidthStairs = value;
        }

        public double? StairBayWidth
        {
            get  => _StairBayWidth;
            set => _StairBayWidth = value;
        }
        
        public double? StairWidth
        {
            get  => _StairWidth;
            set => _StairWidth = value;
        }

        public bool? HalfPlanked
        {
            get  => _HalfPlanked;
            set => _HalfPlanked = value;
        }

        public eStairSupportType? StairSupportType
        {
            get  => _StairSupportType;
            set => _StairSupportType = value;
        }

        public eStairHandrailType? InnerHandrailType
        {
            get  => _InnerHandrailType;
            set => _InnerHandrailType = value;
        }

        public eStairHandrailType? OuterHandrailType
        {
            get  => _OuterHandrailType;
            set => _OuterHandrailType = value;
        }

        public eStairTowerType? StairTowerType
        {
            get  => _StairTowerType;
            set => _StairTowerType = value;
        }

        public eStairwayLandingType? LeftLandingType
        {
            get  => _LeftLandingType;
            set => _LeftLandingType = value;
        }

        public eStairwayLandingType? RightLandingType
        {
            get  => _RightLandingType;
            set => _RightLandingType = value;
        }

        public int? NumStairGuardrails
        {
            get  => _NumStairGuardrails;
            set => _NumStairGuardrails = value;
        }

        public double? StairwayBayWidth
        {
            get  => _StairwayBayWidth;
            set => _StairwayBayWidth = value;
        }

        public double? StairwayWidth
        {
            get  => _StairwayWidth;
            set => _StairwayWidth = value;
        }

        public double? StairwayBayLength
        {
            get  => _StairwayBayLength;
            set => _StairwayBayLength = value;
        }

        public double? StairLevelHeight
        {
            get  => _StairLevelHeight;
            set => _StairLevelHeight = value;
        }

        public double? LeftLandingBayWidth
        {
            get  => _LeftLandingBayWidth;
            set => _LeftLandingBayWidth = value;
        }

        public double? RightLandingBayWidth
        {
            get  => _RightLandingBayWidth;
            set => _RightLandingBayWidth = value;
        }

        public double? LandingBaysLength
        {
            get  => _LandingBaysLength;
            set => _LandingBaysLength = value;
        }

        /// <summary>
        /// These block-bodied accessors, like those on LandingSides, behave the same as the
        /// expression-bodied ones around them.
        /// </summary>
        public bool? HalfBayPlanked
        {
            get { return _HalfBayPlanked; }
            set { _HalfBayPlanked = value; }
        }

        public eStairwayArrangement? StairArrangement
        {
            get  => _StairArrangement;
            set => _StairArrangement = value;
        }

        public eSide? LandingSides
        {
            get { return _LandingSides; }
            set { _LandingSides = value; }
        }

        public bool? UseStairUnit
        {
            get  => _UseStairUnit;
            set => _UseStairUnit = value;
        }

        /// <summary>
        /// StairMaterialID is the public name for _StairMatID, so code and serialized data use
        /// different names for the same value.
        /// </summary>
        public string StairMaterialID
        {
            get  => _StairMatID;
            set => _StairMatID = value;
        }

        public bool? AddStepDownBracket
        {
            get => _AddStepDownBracket;
            set => _AddStepDownBracket = value;
        }

        /// <summary>
        /// PlankFirstLevel, like the other bool? settings, has three states: true, false, and null
        /// for not set.
        /// </summary>
        public bool? PlankFirstLevel
        {
            get => _PlankFirstLevel;
            set => _PlankFirstLevel = value;
        }
    }
}
