/*
 * Exposes material options as typed properties over a CustomPropertyDataList, where each getter
 * reads and each setter writes one entry keyed by the property's own name via nameof. Enum-typed
 * options go through GetEnumValue with the plain enum type and come back as nullable; strings,
 * numbers, flags and the part mod list go through GetValue. All setters use SetOption.
 * RelatedPartRefs is the only read-only member and derives its result from RefPartNo rather than
 * from an entry of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Core;
using LiteDB;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;

namespace Ixrodor.Designer.Data
{
    public class MaterialOptionsData : CustomPropertyDataList
    {
        /// <summary>
        /// Dimensions and offsets such as angle, spacing, depth, stair width and the start and end
        /// offsets are stored as strings here, not as FxValue or numbers.
        /// </summary>
        public string Angle
        {
            get => GetValue<string>(nameof(Angle));
            set => SetOption(nameof(Angle), value);
        }

        public string Spacing
        {
            get => GetValue<string>(nameof(Spacing));
            set => SetOption(nameof(Spacing), value);
        }

        public string Depth
        {
            get => GetValue<string>(nameof(Depth));
            set => SetOption(nameof(Depth), value);
        }

        public string StairWidth
        {
            get => GetValue<string>(nameof(StairWidth));
            set => SetOption(nameof(StairWidth), value);
        }

        /// <summary>
        /// Numeric and flag options ask GetValue for a nullable type, so the result type admits
        /// null.
        /// </summary>
        public double? Priority
        {
            get => GetValue<double?>(nameof(Priority));
            set => SetOption(nameof(Priority), value);
        }

        public string GroupTag
        {
            get => GetValue<string>(nameof(GroupTag));
            set => SetOption(nameof(GroupTag), value);
        }

        public string EndOffset
        {
            get => GetValue<string>(nameof(EndOffset));
            set => SetOption(nameof(EndOffset), value);
        }

        public string StartOffset
        {
            get => GetValue<string>(nameof(StartOffset));
            set => SetOption(nameof(StartOffset), value);
        }

        public int? NumSteps
        {
            get => GetValue<int?>(nameof(NumSteps));
            set => SetOption(nameof(NumSteps), value);
        }

        /// <summary>
        /// From here most options are enums read with GetEnumValue&lt;T&gt; and exposed as T?;
        /// renaming a property changes the key string passed to GetEnumValue and SetOption.
        /// </summary>
        public UnitSystem? Units
        {
            get => GetEnumValue<UnitSystem>(nameof(Units));
            set => SetOption(nameof(Units), value);
        }

        public BracketType? BracketType
        {
            get => GetEnumValue<BracketType>(nameof(BracketType));
            set => SetOption(nameof(BracketType), value);
        }

        public VerticalNodeTypes? NodeType
        {
            get => GetEnumValue<VerticalNodeTypes>(nameof(NodeType));
            set => SetOption(nameof(NodeType), value);
        }

        public LadderTypes? LadderType
        {
            get => GetEnumValue<LadderTypes>(nameof(LadderType));
            set => SetOption(nameof(LadderType), value);
        }

        public DeckFeature? DeckType
        {
            get => GetEnumValue<DeckFeature>(nameof(DeckType));
            set => SetOption(nameof(DeckType), value);
        }

        public BridgingBeamType? BridgingBeamType
        {
            get => GetEnumValue<BridgingBeamType>(nameof(BridgingBeamType));
            set => SetOption(nameof(BridgingBeamType), value);
        }

        public TransomType? TransomType
        {
            get => GetEnumValue<TransomType>(nameof(TransomType));
            set => SetOption(nameof(TransomType), value);
        }

        public StairType? StairType
        {
            get => GetEnumValue<StairType>(nameof(StairType));
            set => SetOption(nameof(StairType), value);
        }

        /// <summary>
        /// The stored key is StairHandrailType, while the value type is StairGuardrailType; the
        /// StairHandrailType enum belongs to StairDefaultGuardrail below.
        /// </summary>
        public StairGuardrailType? StairHandrailType
        {
            get => GetEnumValue<StairGuardrailType>(nameof(StairHandrailType));
            set => SetOption(nameof(StairHandrailType), value);
        }

        public GuardrailFeature? GuardrailFeature
        {
            get => GetEnumValue<GuardrailFeature>(nameof(GuardrailFeature));
            set => SetOption(nameof(GuardrailFeature), value);
        }

        public StairLandingType? StairLandingType
        {
            get => GetEnumValue<StairLandingType>(nameof(StairLandingType));
            set => SetOption(nameof(StairLandingType), value);
        }

        public StairHandrailType? StairDefaultGuardrail
        {
            get => GetEnumValue<StairHandrailType>(nameof(StairDefaultGuardrail));
            set => SetOption(nameof(StairDefaultGuardrail), value);
        }

        public StairSupportType? StairSupportType
        {
            get => GetEnumValue<StairSupportType>(nameof(StairSupportType));
            set => SetOption(nameof(StairSupportType), value);
        }
        
        public VerticalType? VerticalType
        {
            get => GetEnumValue<VerticalType>(nameof(VerticalType));
            set => SetOption(nameof(VerticalType), value);
        }
        
        public CornerDeckShape? CornerDeckShape
        {
            get => GetEnumValue<CornerDeckShape>(nameof(CornerDeckShape));
            set => SetOption(nameof(CornerDeckShape), value);
        }
        

        /// <summary>
        /// Position and HandSide share the Position enum but are stored under separate keys.
        /// </summary>
        public Position? Position
        {
            get => GetEnumValue<Position>(nameof(Position));
            set => SetOption(nameof(Position), value);
        }

        public Position? HandSide
        {
            get => GetEnumValue<Position>(nameof(HandSide));
            set => SetOption(nameof(HandSide), value);
        }

        public Alignment? Alignment
        {
            get => GetEnumValue<Alignment>(nameof(Alignment));
            set => SetOption(nameof(Alignment), value);
        }

        public ConstructMaterial? Material
        {
            get => GetEnumValue<ConstructMaterial>(nameof(Material));
            set => SetOption(nameof(Material), value);
        }

        /// <summary>
        /// Holds a comma-separated list of part numbers that RelatedPartRefs splits apart.
        /// </summary>
        public string RefPartNo
        {
            get => GetValue<string>(nameof(RefPartNo));
            set => SetOption(nameof(RefPartNo), value);
        }

        public string BarPattern
        {
            get => GetValue<string>(nameof(BarPattern));
            set => SetOption(nameof(BarPattern), value);
        }

        /// <summary>
        /// The part mod list is stored through the same keyed mechanism as the scalar options, via
        /// GetValue and SetOption.
        /// </summary>
        public List<PartModData> PartMods
        {
            get => GetValue<List<PartModData>>(nameof(PartMods));
            set => SetOption(nameof(PartMods), value);
        }

        public bool? AddToLegLength
        {
            get => GetValue<bool?>(nameof(AddToLegLength));
            set => SetOption(nameof(AddToLegLength), value);
        }

        /// <summary>
        /// The key is the property name BuildingObjectType, not the enum name BuildingObjType.
        /// </summary>
        public BuildingObjType? BuildingObjectType
        {
            get => GetEnumValue<BuildingObjType>(nameof(BuildingObjectType));
            set => SetOption(nameof(BuildingObjectType), value);
        }

        public SectionType? SectionType
        {
            get => GetEnumValue<SectionType>(nameof(SectionType));
            set => SetOption(nameof(SectionType), value);
        }

        public HeaderType? HeaderType
        {
            get => GetEnumValue<HeaderType>(nameof(HeaderType));
            set => SetOption(nameof(HeaderType), value);
        }

        /// <summary>
        /// Read-only view of RefPartNo as separate part numbers; it has no entry of its own and is
        /// recomputed from RefPartNo on every get.
        /// </summary>
        public IEnumerable<string> RelatedPartRefs
        {
            get
            {
                // When the IsNullOrEmpty check on RefPartNo holds, the result is an empty sequence
                // rather than null.
                if(RefPartNo.IsNullOrEmpty())
                    return Enumerable.Empty<string>();
                // Splits on commas and trims each piece, so "A1, B2 ,C3" gives A1, B2 and C3;
                // empty pieces stay, so "A1,,B2" gives A1, an empty string and B2. Trimming runs
                // lazily as the result is enumerated.
                return RefPartNo.Split(',').Select(x => x.Trim());
            }
        }
    }
}
