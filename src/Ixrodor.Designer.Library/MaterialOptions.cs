using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.LegacyData;
using Ixrodor.Exchange.Core.Materials;
using Ixrodor.Exchange.Data;
using Ixrodor.Exchange.Library;
using LiteDB;
using Newtonsoft.Json.Linq;
using NLog;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Material Options are the key value collection that allows flexibility of options that can apply to 
    /// various materials.  They can be thought of as "olr style part mods", they represent initial values
    /// that then may be overridden by individual mods that are applied.  While things like part no and Description
    /// are assigned to Material Quantities, the bulk of the material attributes are in MaterialOptions
    /// </summary>
    public class MaterialOptions : CustomPropertyList
    {
        #region Public properties

        // Values that we have just simply because we had them on the old material and they aren't part of the FX standard
        /// <summary>
        /// The angle attribute of the material. Ex: In CJ, this is where the toe-up angle would be stored.
        /// </summary>
        public string Angle
        {
            get { return GetCustomPropertyValue<string>(nameof(Angle)); }
            // The value is kept as text because it may be a formula. The unit type is passed as
            // the enum name, and the getter returns the raw text without evaluating it.
            set { SetFormulaValue(value, UnitType.Angle.ToString(), nameof(Angle)); }
        }

        /// <summary>
        /// The spacing attribute of the material.  Spacing is the required space between materials; eg: toe-board spacing between toe-board bars.
        /// </summary>
        public string Spacing
        {
            get { return GetCustomPropertyValue<string>(nameof(Spacing)); }
            set { SetFormulaValue(value, UnitType.Length.ToString(), nameof(Spacing)); }
        }

        /// <summary>
        /// The depth of the material. Is used for modular beam and platform tether designations.
        /// </summary>
        public string Depth
        {
            get { return GetCustomPropertyValue<string>(nameof(Depth)); }
            set { SetFormulaValue(value, UnitType.Length.ToString(), nameof(Depth)); }
        }

        /// <summary>
        /// This attribute defines the stairway width.
        /// </summary>
        public string StairWidth
        {
            get { return GetCustomPropertyValue<string>(nameof(StairWidth)); }
            set { SetFormulaValue(value, UnitType.Length.ToString(), nameof(StairWidth)); }
        }

        /// <summary>
        /// This attribute controls the unit's material offset from the end of the height/length of the assembly. eg. how far
        /// from the end of the leg of the frame assembly type the panel/cross brace/material should be located.
        /// </summary>
        public string EndOffset
        {
            get { return GetCustomPropertyValue<string>(nameof(EndOffset)); }
            set { SetFormulaValue(value, UnitType.Length.ToString(), nameof(EndOffset)); }
        }

        /// <summary>
        /// This attribute controls the unit's material offset from the start of the height/length of the assembly. 
        /// eg. How far from the start of the leg of the frame assembly type the panel/cross brace/material should be located.
        /// </summary>
        public string StartOffset
        {
            get { return GetCustomPropertyValue<string>(nameof(StartOffset)); }
            set { SetFormulaValue(value, UnitType.Length.ToString(), nameof(StartOffset)); }
        }

        private double? _priority;
        /// <summary>
        /// The priority attribute defines a unit's priority within an assembly. A lower number indictes higher priority. 
        /// The reason priority is flexible and not a specific set of enums is that sometimes we need multiple priorities. 
        /// An example is in the CJ, common legs are first, then mid-stage braces, then angled braces.
        /// </summary>
        public double? Priority
        {
            // The parsed value is cached in _priority. A null cache means "not read yet", so a
            // missing or null priority is looked up again on every get. Only this setter refreshes
            // the cache. Once a non-null value has been read, it keeps being returned even if the
            // underlying property is later replaced through AddItem or RemoveItem.
            get => _priority ?? (_priority = GetCustomPropertyValue<double?>(nameof(Priority)));
            set
            {
                // The property is written first, then the cache, so the two agree after the setter
                // returns.
                SetCustomPropertyValue(value, nameof(Priority));
                _priority = value;
            }
        }

        /// <summary>
        /// The group tag attribute defines a unit's relationship to a group within an assembly. Ex: "MBLeg,L1;Z4"
        /// </summary>
        public string GroupTag
        {
            get => GetCustomPropertyValue<string>(nameof(GroupTag));
            set => SetCustomPropertyValue(value, nameof(GroupTag));
        }

        /// <summary>
        /// The number of steps for material.  Ex: in ladders, the number of steps/rungs for a given material.
        /// </summary>
        public int? NumSteps
        {
            get => GetCustomPropertyValue<int?>(nameof(NumSteps));
            set => SetCustomPropertyValue(value, nameof(NumSteps));
        }

        /// <summary>
        /// The units of to generate the materials for.  ie: metric, english
        /// </summary>
        public UnitSystem? Units
        {
            // Enum-typed options are read with GetCustomPropertyEnumValue and written with the
            // nullable enum; null stores a null value under the key.
            get => GetCustomPropertyEnumValue<UnitSystem>(nameof(Units));
            set => SetCustomPropertyValue(value, nameof(Units));
        }

        /// <summary>
        /// The bracket type attribute defines the cross brace sub assembly metadata to force in a certain way rather than a parametric way.
        /// </summary>
        public BracketType? BracketType
        {
            get => GetCustomPropertyEnumValue<BracketType>(nameof(BracketType));
            set => SetCustomPropertyValue(value, nameof(BracketType));
        }

        /// <summary>
        /// The node type attribute defines the both end node and mid node types of an assembly.
        /// </summary>
        public VerticalNodeTypes? NodeType
        {
            get => GetCustomPropertyEnumValue<VerticalNodeTypes>(nameof(NodeType));
            set => SetCustomPropertyValue(value, nameof(NodeType));
        }

        /// <summary>
        /// The ladder type attribute defines the both end node, mid node, and rung types of the side delivery ladder assembly.
        /// </summary>
        public LadderTypes? LadderType
        {
            get => GetCustomPropertyEnumValue<LadderTypes>(nameof(LadderType));
            set => SetCustomPropertyValue(value, nameof(LadderType));
        }

        /// <summary>
        /// The deck type attribute defines the type of deck. Ex: cross bearer, longitudinals.
        /// </summary>
        public DeckFeature? DeckType
        {
            get => GetCustomPropertyEnumValue<DeckFeature>(nameof(DeckType));
            set => SetCustomPropertyValue(value, nameof(DeckType));
        }

        /// <summary>
        /// The bridging beam attribute defines the type of bridging beam. Ex: bridging-beam, levelling beam, wall.
        /// </summary>
        public BridgingBeamType? BridgingBeamType
        {
            get => GetCustomPropertyEnumValue<BridgingBeamType>(nameof(BridgingBeamType));
            set => SetCustomPropertyValue(value, nameof(BridgingBeamType));
        }

        /// <summary>
        /// The transom type attribute defines the transom and mid transom types of an transom assembly. Ex: starter-transom, interior-transom, end-transom.
        /// </summary>
        public TransomType? TransomType
        {
            get => GetCustomPropertyEnumValue<TransomType>(nameof(TransomType));
            set => SetCustomPropertyValue(value, nameof(TransomType));
        }

        /// <summary>
        /// The stair type attribute defines the end/stringer node and tread/platform types of the side delivery stair assembly.
        /// </summary>
        public StairType? StairType
        {
            get => GetCustomPropertyEnumValue<StairType>(nameof(StairType));
            set => SetCustomPropertyValue(value, nameof(StairType));
        }

        /// <summary>
        /// The stair handrail type attribute defines the hand rail types of the side delivery stair assembly.
        /// </summary>
        public StairGuardrailType? StairHandrailType
        {
            // This property is typed StairGuardrailType, while StairDefaultGuardrail below is
            // typed StairHandrailType. The names and enum types cross over, so check both when
            // changing either.
            get => GetCustomPropertyEnumValue<StairGuardrailType>(nameof(StairHandrailType));
            set => SetCustomPropertyValue(value, nameof(StairHandrailType));
        }

        /// <summary>
        /// The guardrail feature attribute defines the guardrail types for top rail, mini-mid rail, and toe boards.
        /// </summary>
        public GuardrailFeature? GuardrailFeature
        {
            get => GetCustomPropertyEnumValue<GuardrailFeature>(nameof(GuardrailFeature));
            set => SetCustomPropertyValue(value, nameof(GuardrailFeature));
        }

        /// <summary>
        /// The stair landing type attribute defines the stair landing types of the side delivery stair assembly.
        /// </summary>
        public StairLandingType? StairLandingType
        {
            get => GetCustomPropertyEnumValue<StairLandingType>(nameof(StairLandingType));
            set => SetCustomPropertyValue(value, nameof(StairLandingType));
        }

        /// <summary>
        /// The stair default guardrail type attribute defines stair side delivery default guardrail types. 
        /// This  attribute record/applies the default railings type from the GUI Select Hand Rail panel.
        /// Note(s):
        /// There are similary enums to this one: StairGuardrailType, StairHandrailType.
        /// </summary>
        public StairHandrailType? StairDefaultGuardrail
        {
            get => GetCustomPropertyEnumValue<StairHandrailType>(nameof(StairDefaultGuardrail));
            set => SetCustomPropertyValue(value, nameof(StairDefaultGuardrail));
        }

        /// <summary>
        /// The stair support type attribute defines the support/mini-ledger types of the side delivery stair assembly.
        /// </summary>
        public StairSupportType? StairSupportType
        {
            get => GetCustomPropertyEnumValue<StairSupportType>(nameof(StairSupportType));
            set => SetCustomPropertyValue(value, nameof(StairSupportType));
        }

        /// <summary>
        /// The vertical type attribute defines the end node types of a vertical assembly.
        /// </summary>
        public VerticalType? VerticalType
        {
            get => GetCustomPropertyEnumValue<VerticalType>(nameof(VerticalType));
            set => SetCustomPropertyValue(value, nameof(VerticalType));
        }

        /// <summary>
        /// The corner deck shape attribute defines the shape of a corner for cornered deck assembly.
        /// </summary>
        public CornerDeckShape? CornerDeckShape
        {
            get => GetCustomPropertyEnumValue<CornerDeckShape>(nameof(CornerDeckShape));
            set => SetCustomPropertyValue(value, nameof(CornerDeckShape));
        }

        /// <summary>
        /// The position attribute defines the position of a material or sub assemblies (regarding a parent assembly).
        /// </summary>
        public Position? Position
        {
            get => GetCustomPropertyEnumValue<Position>(nameof(Position));
            set => SetCustomPropertyValue(value, nameof(Position));
        }

        /// <summary>
        /// The handedness attribute defines the placement of the ladder rungs for the assembly - specifically the side
        /// delivery ladder.
        /// </summary>
        public Position? HandSide
        {
            // HandSide shares the Position enum with Position but is stored under its own key, so
            // the two never overwrite each other.
            get => GetCustomPropertyEnumValue<Position>(nameof(HandSide));
            set => SetCustomPropertyValue(value, nameof(HandSide));
        }

        /// <summary>
        /// The alignment attribute defines the material location in relation to an edge. 
        /// Ex: aligned with left edge; and becomes critical when we introduce mods since we might want don't always 
        /// know how things will be stretched.
        /// </summary>
        public Alignment? Alignment
        {
            get => GetCustomPropertyEnumValue<Alignment>(nameof(Alignment));
            set => SetCustomPropertyValue(value, nameof(Alignment));
        }

        /// <summary>
        /// The material attribute defines the part material. Ex: Q-Steel, Z-Steel.
        /// </summary>
        public ConstructMaterial? Material
        {
            get => GetCustomPropertyEnumValue<ConstructMaterial>(nameof(Material));
            set => SetCustomPropertyValue(value, nameof(Material));
        }

        /// <summary>
        /// The building object type attribute defines what type of building we have. Ex: Med Expandable building
        /// </summary>
        public BuildingObjType? BuildingObjectType
        {
            get => GetCustomPropertyEnumValue<BuildingObjType>(nameof(BuildingObjectType));
            set => SetCustomPropertyValue(value, nameof(BuildingObjectType));
        }

        /// <summary>
        /// The section type attribute defines what side configuration the building section has.
        /// </summary>
        public SectionType? SectionType
        {
            get => GetCustomPropertyEnumValue<SectionType>(nameof(SectionType));
            set => SetCustomPropertyValue(value, nameof(SectionType));
        }

        /// <summary>
        /// The header type attribute defines what type of header building section will be generated.
        /// </summary>
        public HeaderType? HeaderType
        {
            get => GetCustomPropertyEnumValue<HeaderType>(nameof(HeaderType));
            set => SetCustomPropertyValue(value, nameof(HeaderType));
        }

        /// <summary>
        /// The base part no of the reference part number attribute defines what the CJ assemblies will use to generate the new part number.
        /// </summary>
        public string RefPartNo
        {
            get => GetCustomPropertyValue<string>(nameof(RefPartNo));
            set => SetCustomPropertyValue(value, nameof(RefPartNo));
        }

        /// <summary>
        /// The bar pattern attribute defines what the pattern delimiter specifies.  A vertical bar "|", a backslash "\", a division "/", or a "-".
        /// This pattern is used to describe what the part number will be for a given assembly.  Location of delimiters in relation to opposite delimiters is 
        /// left or right justified
        /// </summary>
        public string BarPattern
        {
            get => GetCustomPropertyValue<string>(nameof(BarPattern));
            set => SetCustomPropertyValue(value, nameof(BarPattern));
        }

        /// <summary>
        /// Used to indicate that the material should be added to the corrected length of a the leg of a frame assembly.  
        /// Currently used only for lateral braces.
        /// </summary>
        public bool? AddToLegLength
        {
            get => GetCustomPropertyValue<bool?>(nameof(AddToLegLength));
            set => SetCustomPropertyValue(value, nameof(AddToLegLength));
        }

        #endregion

        /// <summary>
        /// Removes the property with the speciifed key
        /// </summary>
        /// <param name="key"></param>
        new public void RemoveItem(string key)
        {
            // Looks the property up by key through the indexer and removes that instance. It hides
            // the base RemoveItem instead of overriding it, so a call made through a base-class
            // reference does not reach this method.
            base.RemoveItem(this[key]);
        }

        /// <summary>
        /// Adds a new option to this collection.  
        /// - Finds a unit type for those properties that we already know there is a corresponding UnitType.  
        /// </summary>
        /// <param name="item"></param>
        public override void AddItem(CustomProperty item)
        {
            // A unit is filled in only when the item has a key and no unit of its own. A null item
            // skips all of this and is passed straight to the base class.
            if (item?.Key != null && item.Unit.IsNullOrEmpty())
            {
                //if they didn't set the ValueKind (Type) and the type of value is a string
                if (!item.ValueKind.HasValue && item.GetValueType() == typeof(string))
                {
                    //if it's one of the known unit types, set the unit and the type = CustomPropertyType.Value
                    UnitType? unitType;

                    // Keys that have a formula setter above get the same fixed unit type here, so
                    // adding an item directly ends up like using the property. Example: key
                    // "Spacing", value "600" becomes Unit "Length" and ValueKind Value.
                    switch (item.Key)
                    {
                        case nameof(Angle):
                            unitType = UnitType.Angle;
                            break;
                        case nameof(Spacing):
                            unitType = UnitType.Length;
                            break;
                        case nameof(Depth):
                            unitType = UnitType.Length;
                            break;
                        case nameof(StairWidth):
                            unitType = UnitType.Length;
                            break;
                        case nameof(EndOffset):
                            unitType = UnitType.Length;
                            break;
                        case nameof(StartOffset):
                            unitType = UnitType.Length;
                            break;
                        default:
                            // Any other key gets its unit only from a unit symbol found in the
                            // value text. A null Value passes a null string to FindUnitSymbol.
                            unitType = (item.Value?.ToString()).FindUnitSymbol().GetUnitType();
                            break;
                    }

                    // When no unit type is found, the item is added unchanged, with Unit still
                    // empty and ValueKind still unset.
                    if (unitType != null)
                    {
                        // The unit is stored as the enum name, in the same form the formula
                        // setters pass with UnitType.X.ToString().
                        item.Unit = unitType.ToString();

                        //it is a value type - just like angle="45", this is not an expression
                        item.ValueKind = CustomPropertyType.Value;
                    }
                }
            }

            base.AddItem(item);
        }

        /// <summary>
        /// Just calls the one 
        /// </summary>
        /// <param name="items"></param>
        public override void AddItems(IEnumerable<CustomProperty> items)
        {
            // Every item goes through AddItem, so unit inference also applies to bulk adds. A null
            // sequence throws NullReferenceException from foreach.
            foreach (var item in items)
            {
                AddItem(item);
            }
        }

        /// <summary>
        /// Checks the BarPattern property to see if it is valid.
        /// </summary>
        /// <returns></returns>
        public bool HasValidBarPattern()
        {
            // Removes every character except the delimiters |, \, /, space and -, then needs
            // something non-blank to be left. Because space counts as white space, only |, \, / or
            // - make a pattern valid. Examples: "AB|CD" leaves "|" and is valid; "A B" leaves " "
            // and is invalid; "ABC" leaves "" and is invalid.
            return !BarPattern.IsNullOrWhiteSpace()
                && !Regex.Replace(BarPattern, @"[^|\\\/ -]", "").IsNullOrWhiteSpace();
        }
    }
}
