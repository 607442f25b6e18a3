/*
 * Exposes a fixed set of nullable, typed options on top of a CustomPropertyList, each property
 * reading and writing one stored entry keyed by its own name. FxValue and int options go through
 * GetCustomPropertyValue with the nullable type, while the enum options are read through
 * GetCustomPropertyEnumValue. Every setter hands its value, null included, to the same
 * SetCustomPropertyValue call.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    public class CustomObjectOptions : CustomPropertyList
    {
        #region Properties

        public FxValue? RefLineOffset
        {
            // The key comes from nameof, so renaming this property, or any other here, changes
            // which stored entry it reads and writes.
            get => GetCustomPropertyValue<FxValue?>(nameof(RefLineOffset));
            set => SetCustomPropertyValue(value, nameof(RefLineOffset));
        }

        public FxValue? StartOffset
        {
            get => GetCustomPropertyValue<FxValue?>(nameof(StartOffset));
            set => SetCustomPropertyValue(value, nameof(StartOffset));
        }

        public FxValue? EndOffset
        {
            get => GetCustomPropertyValue<FxValue?>(nameof(EndOffset));
            set => SetCustomPropertyValue(value, nameof(EndOffset));
        }

        /// <summary>
        /// The only option stored as a plain nullable int rather than an FxValue or an enum.
        /// </summary>
        public int? CurveSwitch
        {
            get => GetCustomPropertyValue<int?>(nameof(CurveSwitch));
            set => SetCustomPropertyValue(value, nameof(CurveSwitch));
        }

        public FxValue? Radius
        {
            get => GetCustomPropertyValue<FxValue?>(nameof(Radius));
            set => SetCustomPropertyValue(value, nameof(Radius));
        }

        public FxValue? EndWidth
        {
            get => GetCustomPropertyValue<FxValue?>(nameof(EndWidth));
            set => SetCustomPropertyValue(value, nameof(EndWidth));
        }

        public FxValue? SlopeAngle
        {
            get => GetCustomPropertyValue<FxValue?>(nameof(SlopeAngle));
            set => SetCustomPropertyValue(value, nameof(SlopeAngle));
        }

        public VesselCapType? StartCapType
        {
            // Enum options are read through the enum-specific getter, which is given the plain
            // enum type rather than the nullable one; writing still uses the general setter.
            get => GetCustomPropertyEnumValue<VesselCapType>(nameof(StartCapType));
            set => SetCustomPropertyValue(value, nameof(StartCapType));
        }

        public VesselCapType? EndCapType
        {
            get => GetCustomPropertyEnumValue<VesselCapType>(nameof(EndCapType));
            set => SetCustomPropertyValue(value, nameof(EndCapType));
        }
        
        /// <summary>
        /// The property shares its name with the RotationOrder type, so nameof gives the key
        /// "RotationOrder" while the generic argument resolves to the enum type.
        /// </summary>
        public RotationOrder? RotationOrder
        {
            get => GetCustomPropertyEnumValue<RotationOrder>(nameof(RotationOrder));
            set => SetCustomPropertyValue(value, nameof(RotationOrder));
        }

        public VerticalAlignment? VerticalAlignment
        {
            get => GetCustomPropertyEnumValue<VerticalAlignment>(nameof(VerticalAlignment));
            set => SetCustomPropertyValue(value, nameof(VerticalAlignment));
        }

        public HorizontalAlignment? HorizontalAlignment
        {
            get => GetCustomPropertyEnumValue<HorizontalAlignment>(nameof(HorizontalAlignment));
            set => SetCustomPropertyValue(value, nameof(HorizontalAlignment));
        }

        /// <summary>
        /// DomeObject reads and writes this entry, filling it in from its point heights the first
        /// time it is read while still null.
        /// </summary>
        public HeadAlignment? HeadAlignment
        {
            get => GetCustomPropertyEnumValue<HeadAlignment>(nameof(HeadAlignment));
            set => SetCustomPropertyValue(value, nameof(HeadAlignment));
        }

        #endregion
    }
}
