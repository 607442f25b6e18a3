/*
 * Wraps a SystemOptionsData entity as a model holding a system type, a manufacturer name and
 * nested vertical options, mapped both ways like the other entity models here.
 */
namespace Ixrodor.Exchange.Library
{
    using Ixrodor.Exchange.Core;
    using Ixrodor.Exchange.Data.Entities;
    using Ixrodor.Exchange.Library.Base;

    using System;

    [Serializable]
    public class SystemOptions : EntityModel<SystemOptionsData>
    {
        public SystemOptions() { }

        protected SystemOptions(SystemOptionsData entity) : base(entity) { }

        protected SystemOptions(SystemOptions other) : base(other) { }

        public static SystemOptions CreateFrom(SystemOptionsData entity) => entity is null ? null : new SystemOptions(entity);

        public static SystemOptions CreateFrom(SystemOptions other) => other is null ? null : new SystemOptions(other);

        public string Manufacturer
        {
            // Falls back to the SystemType name when no manufacturer is stored, and returns null
            // only when both are null. Because MapToEntity writes this getter's result, an entity
            // with manufacturer null and systemType set comes back with the enum name as its
            // manufacturer.
            get => this.GetValue<string>() ?? this.SystemType?.ToString();
            set => this.SetValue(value);
        }

        public SystemTypes? SystemType { get => this.GetValue<SystemTypes?>(); set => this.SetValue(value); }

        public VerticalOptions VerticalOptions { get => this.GetValue<VerticalOptions>(); set => this.SetChildValue(value); }

        public override void MapFromEntity(SystemOptionsData entity)
        {
            this.SystemType = entity.systemType;
            this.Manufacturer = entity.manufacturer;
            this.VerticalOptions = VerticalOptions.CreateFrom(entity.verticalOptions);

            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            if (this.Entity is null)
                this.Entity = new SystemOptionsData();

            base.MapToEntity();

            this.Entity.systemType = this.SystemType;
            this.Entity.manufacturer = this.Manufacturer;
            // A null VerticalOptions maps to null in the entity through the null-conditional
            // operator.
            this.Entity.verticalOptions = this.VerticalOptions?.MapAndGetEntity();

        }
    }
}
