/*
 * Wraps a DeckAccessOptionsData record as an options model with nullable settings for inside and
 * outside ladder access: access types, vertical types, sizes, the outside side, fall protection
 * and a transform. Every getter calls GetValue with Inherit set to true. MapFromEntity copies the
 * record's fields into the properties and then calls the base. MapToEntity calls the base first
 * and then writes each property back through GetProperty. InheritFrom fills the nine scalar
 * settings still null from another instance and leaves Transform alone.
 */
using System.ComponentModel;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;

namespace Ixrodor.Designer.Library
{
    public class DeckAccessOptions : OptionsEntityModelBase<DeckAccessOptionsData>
    {
        public DeckAccessOptions() { }

        protected DeckAccessOptions(DeckAccessOptionsData entity) : base(entity) { }

        protected DeckAccessOptions(DeckAccessOptions other) : base(other) { }

        /// <summary>
        /// A null record yields null rather than an options object.
        /// </summary>
        public static DeckAccessOptions CreateFrom(DeckAccessOptionsData entity) => entity != null ? new DeckAccessOptions(entity) : null;

        /// <summary>
        /// The is-null pattern tests for null without calling any overloaded equality operator.
        /// </summary>
        public static DeckAccessOptions CreateFrom(DeckAccessOptions other) => !(other is null) ? new DeckAccessOptions(other) : null;

        /// <summary>
        /// Hides the base property with a typed one; the as cast gives null when the base parent is
        /// not a DeckAccessOptions.
        /// </summary>
        public new DeckAccessOptions ParentOptions { get => base.ParentOptions as DeckAccessOptions; set => base.ParentOptions = value; }
        public bool? InsideFallProtection { get => GetValue<bool?>(Inherit: true); set => SetValue(value); }
        public FxValue? InsideAccessWidth { get => GetValue<FxValue?>(Inherit: true); set => SetValue(value); }
        public FxValue? InsideAccessLength { get => GetValue<FxValue?>(Inherit: true); set => SetValue(value); }
        public FxValue? OutsideAccessSize { get => GetValue<FxValue?>(Inherit: true); set => SetValue(value); }
        public LayoutPosition? OutsideAccessSide { get => GetValue<LayoutPosition?>(Inherit: true); set => SetValue(value); }
        public InsideLadderAccessTypes? InsideAccessType { get => GetValue<InsideLadderAccessTypes?>(Inherit: true); set => SetValue(value); }
        public OutsideLadderAccessTypes? OutsideAccessType { get => GetValue<OutsideLadderAccessTypes?>(Inherit: true); set => SetValue(value); }
        public AccessVerticalType? OutsideAccessVerticalType { get => GetValue<AccessVerticalType?>(Inherit: true); set => SetValue(value); }
        public AccessVerticalType? InsideAccessVerticalType { get => GetValue<AccessVerticalType?>(Inherit: true); set => SetValue(value); }
        /// <summary>
        /// Unlike the other settings, Transform is stored through SetChildValue, while reading
        /// still inherits.
        /// </summary>
        public Transform Transform { get => GetValue<Transform>(Inherit: true); set => SetChildValue(value); }

        public override void MapFromEntity(DeckAccessOptionsData entity)
        {
            InsideAccessVerticalType = entity.insideAccessVertical;
            OutsideAccessVerticalType = entity.outsideAccessVertical;
            InsideFallProtection = entity.insideAccessFallProtection;
            InsideAccessWidth = entity.insideAccessWidth;
            InsideAccessLength = entity.insideAccessLength;
            OutsideAccessSize = entity.outsideAccessSize;
            OutsideAccessSide = entity.outsideAccessSide;
            InsideAccessType = entity.insideAccessType;
            OutsideAccessType = entity.outsideAccessType;
            // The transform record is wrapped through Transform.CreateFrom before it is assigned.
            Transform = Ixrodor.Designer.Library.Transform.CreateFrom(entity.transform);
            // The base mapping runs only after the deck-access fields are set.
            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            // Here the base runs first, before the fields are written into Entity.
            base.MapToEntity();
            Entity.insideAccessVertical = GetProperty(() => InsideAccessVerticalType);
            Entity.outsideAccessVertical = GetProperty(() => OutsideAccessVerticalType);
            Entity.insideAccessFallProtection = GetProperty(() => InsideFallProtection);
            Entity.insideAccessWidth = GetProperty(() => InsideAccessWidth);
            Entity.insideAccessLength = GetProperty(() => InsideAccessLength);
            Entity.outsideAccessSize = GetProperty(() => OutsideAccessSize);
            Entity.outsideAccessSide = GetProperty(() => OutsideAccessSide);
            Entity.insideAccessType = GetProperty(() => InsideAccessType);
            Entity.outsideAccessType = GetProperty(() => OutsideAccessType);
            // When no transform is found, the null-conditional writes null into the record instead
            // of calling MapAndGetEntity.
            Entity.transform = GetProperty(() => Transform)?.MapAndGetEntity();
        }
        public void InheritFrom(DeckAccessOptions other)
        {
            // A null source leaves every setting unchanged.
            if (other == null)
            {
                return;
            }
            // Each setting keeps its current value and takes the other's only when its own is
            // null. For example, a null InsideAccessWidth with the other's set to 2 becomes 2,
            // while an existing width stays. The left side is read through the inheriting getter.
            InsideAccessVerticalType = InsideAccessVerticalType ?? other.InsideAccessVerticalType;
            OutsideAccessVerticalType = OutsideAccessVerticalType ?? other.OutsideAccessVerticalType;
            InsideFallProtection = InsideFallProtection ?? other.InsideFallProtection;
            InsideAccessWidth = InsideAccessWidth ?? other.InsideAccessWidth;
            InsideAccessLength = InsideAccessLength ?? other.InsideAccessLength;
            OutsideAccessSize = OutsideAccessSize ?? other.OutsideAccessSize;
            OutsideAccessSide = OutsideAccessSide ?? other.OutsideAccessSide;
            InsideAccessType = InsideAccessType ?? other.InsideAccessType;
            OutsideAccessType = OutsideAccessType ?? other.OutsideAccessType;
        }
    }
}
