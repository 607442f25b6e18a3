/*
 * Gives a part's optional settings typed names on top of a CustomPropertyList: each property reads
 * and writes one entry keyed by a string equal to its own name. Dimensions, offsets and angles are
 * FxValue?, CurveSwitch is an int?, Quantity a double? and GroupTag a string. Enum settings are
 * read with GetCustomPropertyEnumValue using the plain enum type and written with the generic
 * setter using the nullable enum. Every property type accepts null, so any option can be left
 * unset.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Declares no fields; every value is kept in the inherited property list.
    /// </summary>
    public class PartCustomOptions : CustomPropertyList
    {
        #region Properties

        /// <summary>
        /// Keys are plain strings matching the property names; changing a key string without the
        /// matching one in the other accessor, or between versions of stored data, leaves values
        /// under the old key unread.
        /// </summary>
        public FxValue? SlopeAngle
        {
            get { return GetCustomPropertyValue<FxValue?>("SlopeAngle"); }
            set { SetCustomPropertyValue<FxValue?>(value, "SlopeAngle"); }
        }

        /// <summary>
        /// Typed int? rather than FxValue? like the dimensions around it.
        /// </summary>
        public int? CurveSwitch
        {
            get { return GetCustomPropertyValue<int?>("CurveSwitch"); }
            set { SetCustomPropertyValue<int?>(value, "CurveSwitch"); }
        }

        public FxValue? SectionRotation
        {
            get { return GetCustomPropertyValue<FxValue?>("SectionRotation"); }
            set { SetCustomPropertyValue<FxValue?>(value, "SectionRotation"); }
        }

        public FxValue? Spacing
        {
            get { return GetCustomPropertyValue<FxValue?>("Spacing"); }
            set { SetCustomPropertyValue<FxValue?>(value, "Spacing"); }
        }

        public FxValue? Length
        {
            get { return GetCustomPropertyValue<FxValue?>("Length"); }
            set { SetCustomPropertyValue<FxValue?>(value, "Length"); }
        }

        public FxValue? Width
        {
            get { return GetCustomPropertyValue<FxValue?>("Width"); }
            set { SetCustomPropertyValue<FxValue?>(value, "Width"); }
        }

        /// <summary>
        /// EndWidth is a key of its own, independent of Width.
        /// </summary>
        public FxValue? EndWidth
        {
            get { return GetCustomPropertyValue<FxValue?>("EndWidth"); }
            set { SetCustomPropertyValue<FxValue?>(value, "EndWidth"); }
        }

        public FxValue? Height
        {
            get { return GetCustomPropertyValue<FxValue?>("Height"); }
            set { SetCustomPropertyValue<FxValue?>(value, "Height"); }
        }

        public FxValue? Thickness
        {
            get { return GetCustomPropertyValue<FxValue?>("Thickness"); }
            set { SetCustomPropertyValue<FxValue?>(value, "Thickness"); }
        }

        public FxValue? Radius
        {
            get { return GetCustomPropertyValue<FxValue?>("Radius"); }
            set { SetCustomPropertyValue<FxValue?>(value, "Radius"); }
        }

        /// <summary>
        /// Stored like the other dimensions, as an FxValue? under its own name.
        /// </summary>
        public FxValue? RefDimension
        {
            get { return GetCustomPropertyValue<FxValue?>("RefDimension"); }
            set { SetCustomPropertyValue<FxValue?>(value, "RefDimension"); }
        }

        /// <summary>
        /// StartOffset, EndOffset and CenterOffset are separate keys, so setting one leaves the
        /// other two as they were.
        /// </summary>
        public FxValue? StartOffset
        {
            get { return GetCustomPropertyValue<FxValue?>("StartOffset"); }
            set { SetCustomPropertyValue<FxValue?>(value, "StartOffset"); }
        }

        public FxValue? EndOffset
        {
            get { return GetCustomPropertyValue<FxValue?>("EndOffset"); }
            set { SetCustomPropertyValue<FxValue?>(value, "EndOffset"); }
        }

        public FxValue? CenterOffset
        {
            get { return GetCustomPropertyValue<FxValue?>("CenterOffset"); }
            set { SetCustomPropertyValue<FxValue?>(value, "CenterOffset"); }
        }

        /// <summary>
        /// Quantity is a double?, not an FxValue? like the dimensions above.
        /// </summary>
        public double? Quantity
        {
            get { return GetCustomPropertyValue<double?>("Quantity"); }
            set { SetCustomPropertyValue<double?>(value, "Quantity"); }
        }

        /// <summary>
        /// Being a reference type, string itself is the type argument rather than a nullable
        /// wrapper.
        /// </summary>
        public string GroupTag
        {
            get { return GetCustomPropertyValue<string>("GroupTag"); }
            set { SetCustomPropertyValue<string>(value, "GroupTag"); }
        }

        /// <summary>
        /// From here on, getters use GetCustomPropertyEnumValue with the plain enum type while
        /// setters pass the nullable enum; both accessors must keep the same key.
        /// </summary>
        public VerticalAlignment? SectionAlignment
        {
            get { return GetCustomPropertyEnumValue<VerticalAlignment>("SectionAlignment"); }
            set { SetCustomPropertyValue<VerticalAlignment?>(value, "SectionAlignment"); }
        }

        /// <summary>
        /// StartCapType and EndCapType share the enum type but not the key, so each end is set on
        /// its own.
        /// </summary>
        public VesselCapType? StartCapType
        {
            get { return GetCustomPropertyEnumValue<VesselCapType>("StartCapType"); }
            set { SetCustomPropertyValue<VesselCapType?>(value, "StartCapType"); }
        }

        public VesselCapType? EndCapType
        {
            get { return GetCustomPropertyEnumValue<VesselCapType>("EndCapType"); }
            set { SetCustomPropertyValue<VesselCapType?>(value, "EndCapType"); }
        }

        /// <summary>
        /// The property shares its name with its type; inside the accessors the generic argument
        /// still refers to the enum type.
        /// </summary>
        public HorizontalUse? HorizontalUse
        {
            get { return GetCustomPropertyEnumValue<HorizontalUse>("HorizontalUse"); }
            set { SetCustomPropertyValue<HorizontalUse?>(value, "HorizontalUse"); }
        }

        public CustomObjectTypes? CustomObjectType
        {
            get { return GetCustomPropertyEnumValue<CustomObjectTypes>("CustomObjectType"); }
            set { SetCustomPropertyValue<CustomObjectTypes?>(value, "CustomObjectType"); }
        }

        public HorizontalTypes? HorizontalType
        {
            get { return GetCustomPropertyEnumValue<HorizontalTypes>("HorizontalType"); }
            set { SetCustomPropertyValue<HorizontalTypes?>(value, "HorizontalType"); }
        }

        public GuardrailType? GuardrailType
        {
            get { return GetCustomPropertyEnumValue<GuardrailType>("GuardrailType"); }
            set { SetCustomPropertyValue<GuardrailType?>(value, "GuardrailType"); }
        }

        public ToeBoardType? ToeBoardType
        {
            get { return GetCustomPropertyEnumValue<ToeBoardType>("ToeBoardType"); }
            set { SetCustomPropertyValue<ToeBoardType?>(value, "ToeBoardType"); }
        }

        public LadderMaterial? LadderMaterial
        {
            get { return GetCustomPropertyEnumValue<LadderMaterial>("LadderMaterial"); }
            set { SetCustomPropertyValue<LadderMaterial?>(value, "LadderMaterial"); }
        }
        /// <summary>
        /// Qualified with Exchange.Core to pick that namespace's BraceType as the enum type.
        /// </summary>
        public Exchange.Core.BraceType? BraceType
        {
            get { return GetCustomPropertyEnumValue<Exchange.Core.BraceType>("BraceType"); }
            set { SetCustomPropertyValue<Exchange.Core.BraceType?>(value, "BraceType"); }
        }
        /// <summary>
        /// The key and property are named BaseJackType while the enum type is JackType.
        /// </summary>
        public JackType? BaseJackType
        {
            get { return GetCustomPropertyEnumValue<JackType>("BaseJackType"); }
            set { SetCustomPropertyValue<JackType?>(value, "BaseJackType"); }
        }

        public HeaderType? HeaderType
        {
            get { return GetCustomPropertyEnumValue<HeaderType>("HeaderType"); }
            set { SetCustomPropertyValue<HeaderType?>(value, "HeaderType"); }
        }

        public PlankType? PlankType
        {
            get { return GetCustomPropertyEnumValue<PlankType>("PlankType"); }
            set { SetCustomPropertyValue<PlankType?>(value, "PlankType"); }
        }

        public CrossSectionType? SectionType
        {
            get { return GetCustomPropertyEnumValue<CrossSectionType>("SectionType"); }
            set { SetCustomPropertyValue<CrossSectionType?>(value, "SectionType"); }
        }

        /// <summary>
        /// The NodeType key stores a VerticalNodeTypes value.
        /// </summary>
        public VerticalNodeTypes? NodeType
        {
            get { return GetCustomPropertyEnumValue<VerticalNodeTypes>("NodeType"); }
            set { SetCustomPropertyValue<VerticalNodeTypes?>(value, "NodeType"); }
        }

        #endregion Properties
    }
}
