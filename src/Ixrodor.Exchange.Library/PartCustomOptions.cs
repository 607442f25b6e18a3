/*
 * Exposes typed part options stored as entries in a custom property list. Each property reads and
 * writes the entry keyed by its own name, as Part.CreateHorizontalPart shows by passing
 * nameof(HorizontalType) as the key. Angle and length-like values go through dedicated angle and
 * distance setters. Counts, text and enum choices use the plain setter, and enum getters read
 * through an enum-aware accessor cast to a nullable enum. Part serializes the whole list into its
 * record's customOptions.
 */
using System.Runtime.CompilerServices;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data.Entities;

namespace Ixrodor.Exchange.Library
{
    public class PartCustomOptions : CustomPropertyList
    {
        #region Survey Reference Point Properties

        public double? SlopeAngle
        {
            get => GetCustomPropertyValue<double?>();
            // Stored through the angle-specific setter, unlike the length values below, so it
            // follows whatever angle handling SetAnglePropertyValue applies.
            set => SetAnglePropertyValue(value);
        }

        #endregion

        #region Structure Member Properties

        public double? Spacing
        {
            get => GetCustomPropertyValue<double?>();
            // Each length-like option from here to CenterOffset is written with
            // SetDistancePropertyValue, so all of them share one distance treatment.
            set => SetDistancePropertyValue(value);
        }

        public double? Length
        {
            get => GetCustomPropertyValue<double?>();
            set => SetDistancePropertyValue(value);
        }

        public double? Width
        {
            get => GetCustomPropertyValue<double?>();
            set => SetDistancePropertyValue(value);
        }

        public double? TopWidth
        {
            get => GetCustomPropertyValue<double?>();
            set => SetDistancePropertyValue(value);
        }

        public double? Height
        {
            get => GetCustomPropertyValue<double?>();
            set => SetDistancePropertyValue(value);
        }

        public double? Thickness
        {
            get => GetCustomPropertyValue<double?>();
            set => SetDistancePropertyValue(value);
        }

        public double? Radius
        {
            get => GetCustomPropertyValue<double?>();
            set => SetDistancePropertyValue(value);
        }

        public double? RefDimension
        {
            get => GetCustomPropertyValue<double?>();
            set => SetDistancePropertyValue(value);
        }

        public double? StartOffset
        {
            get => GetCustomPropertyValue<double?>();
            set => SetDistancePropertyValue(value);
        }

        public double? EndOffset
        {
            get => GetCustomPropertyValue<double?>();
            set => SetDistancePropertyValue(value);
        }

        public double? CenterOffset
        {
            get => GetCustomPropertyValue<double?>();
            set => SetDistancePropertyValue(value);
        }

        public double? Quantity
        {
            get => GetCustomPropertyValue<double?>();
            // Quantity is a count, so it uses the plain setter and is not handled as a distance,
            // although it is a double like the options above.
            set => SetCustomPropertyValue(value);
        }

        public string GroupTag
        {
            // Stored as an option entry. It is separate from Part.GroupTag, which Part maps to its
            // own record field.
            get => GetCustomPropertyValue<string>();
            set => SetCustomPropertyValue(value);
        }

        public VerticalAlignment? SectionAlignment
        {
            // The enum accessor result is cast to the nullable enum, letting an absent option
            // surface as null through this property type. The same pattern repeats for every enum
            // option below.
            get => (VerticalAlignment?)GetCustomPropertyEnumValue<VerticalAlignment>();
            set => SetCustomPropertyValue(value);
        }


        public VesselCapType? StartCapType
        {
            get => (VesselCapType?)GetCustomPropertyEnumValue<VesselCapType>();
            set => SetCustomPropertyValue(value);
        }

        public VesselCapType? EndCapType
        {
            get => (VesselCapType?)GetCustomPropertyEnumValue<VesselCapType>();
            set => SetCustomPropertyValue(value);
        }

        public HorizontalUse? HorizontalUse
        {
            get => (HorizontalUse?)GetCustomPropertyEnumValue<HorizontalUse>();
            set => SetCustomPropertyValue(value);
        }

        public CustomObjectTypes? CustomObjectType
        {
            get => (CustomObjectTypes?)GetCustomPropertyEnumValue<CustomObjectTypes>();
            // Part.CustomObjectType reads and writes this entry, and CreateBuildingPart sets it at
            // creation.
            set => SetCustomPropertyValue(value);
        }

        public HorizontalTypes? HorizontalType
        {
            get => (HorizontalTypes?)GetCustomPropertyEnumValue<HorizontalTypes>();
            // Part.CreateHorizontalPart writes this entry directly through SetCustomPropertyValue
            // with the key nameof(HorizontalType).
            set => SetCustomPropertyValue(value);
        }

        public GuardrailType? GuardrailType
        {
            get => (GuardrailType?)GetCustomPropertyEnumValue<GuardrailType>();
            set => SetCustomPropertyValue(value);
        }

        public ToeBoardType? ToeBoardType
        {
            get => (ToeBoardType?)GetCustomPropertyEnumValue<ToeBoardType>();
            set => SetCustomPropertyValue(value);
        }

        public LadderMaterial? LadderMaterial
        {
            get => (LadderMaterial?)GetCustomPropertyEnumValue<LadderMaterial>();
            set => SetCustomPropertyValue(value);
        }

        public BraceType? BraceType
        {
            get => (BraceType?)GetCustomPropertyEnumValue<BraceType>();
            set => SetCustomPropertyValue(value);
        }

        public JackType? BaseJackType
        {
            get => (JackType?)GetCustomPropertyEnumValue<JackType>();
            set => SetCustomPropertyValue(value);
        }

        public HeaderType? HeaderType
        {
            get => (HeaderType?)GetCustomPropertyEnumValue<HeaderType>();
            set => SetCustomPropertyValue(value);
        }

        public PlankType? PlankType
        {
            get => (PlankType?)GetCustomPropertyEnumValue<PlankType>();
            set => SetCustomPropertyValue(value);
        }

        public CrossSectionType? SectionType
        {
            get => (CrossSectionType?)GetCustomPropertyEnumValue<CrossSectionType>();
            set => SetCustomPropertyValue(value);
        }

        #endregion
    }
}
