/*
 * Wraps a CustomMaterialData record as a model whose properties are stored by name through the
 * base class's GetValue/SetValue. MapFromEntity copies the record's fields into those properties,
 * and MapToEntity writes them back, creating the record first if the model has none. Color is the
 * one field converted on the way: the record holds it as a nullable ARGB integer and the model
 * holds a nullable System.Drawing.Color. Both CreateFrom factories return null for null input
 * instead of building an empty model.
 */
using Ixrodor.Exchange.Core;
using System.Drawing;
using Ixrodor.Exchange.Library.Base;
using Ixrodor.Exchange.Data.Entities;

namespace Ixrodor.Exchange.Library
{
    public class MaterialInfo :
        EntityModel<CustomMaterialData>,
        IMaterialInfo
    {
        public MaterialInfo() { }

        protected MaterialInfo(CustomMaterialData entity) : base(entity) { }

        protected MaterialInfo(MaterialInfo other) : base(other) { }

        /// <summary>
        /// Null input gives null, since default of a class type is null, so callers must check the
        /// result.
        /// </summary>
        public static MaterialInfo CreateFrom(CustomMaterialData entity)
        {
            if (entity != null)
                return new MaterialInfo(entity);
            else return default(MaterialInfo);
        }

        /// <summary>
        /// Copies through the base copy constructor, and null input again yields null.
        /// </summary>
        public static MaterialInfo CreateFrom(MaterialInfo other)
        {
            if (other != null)
                return new MaterialInfo(other);
            else return default(MaterialInfo);
        }


        public SystemTypes? SystemType
        {
            get => GetValue<SystemTypes?>(nameof(SystemType));
            set => SetValue(value, nameof(SystemType));
        }

        public string Manufacturer
        {
            get => GetValue<string>(nameof(Manufacturer));
            set => SetValue(value, nameof(Manufacturer));
        }

        public string PartNumber
        {
            get => GetValue<string>(nameof(PartNumber));
            set => SetValue(value, nameof(PartNumber));
        }

        public string Description
        {
            get => GetValue<string>(nameof(Description));
            set => SetValue(value, nameof(Description));
        }

        public Color? Color
        {
            get => GetValue<Color?>(nameof(Color));
            set => SetValue(value, nameof(Color));
        }

        public MaterialGroup? MaterialGroup
        {
            get => GetValue<MaterialGroup?>(nameof(MaterialGroup));
            set => SetValue(value, nameof(MaterialGroup));
        }

        public double? Weight
        {
            get => GetValue<double?>(nameof(Weight));
            set => SetValue(value, nameof(Weight));
        }

        public double? Density
        {
            get => GetValue<double?>(nameof(Density));
            set => SetValue(value, nameof(Density));
        }

        public override void MapFromEntity(CustomMaterialData entity)
        {
            PartNumber = entity.partNo;
            Description = entity.description;
            Manufacturer = entity.manufacturer;
            Weight = entity.weight;
            Density = entity.density;
            MaterialGroup = entity.materialGroup;
            SystemType = entity.systemType;
            // FromArgb and ToArgb round-trip the same integer. For example, opaque red is stored
            // as -65536 (0xFFFF0000 as a signed int). A missing value stays null instead of
            // becoming a default Color.
            Color = entity.color != null ? System.Drawing.Color.FromArgb(entity.color.Value) : (Color?)null;
            // Here the base mapping runs after the fields are copied, while MapToEntity calls the
            // base first.
            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            // Creating the record here lets a model built with the public parameterless
            // constructor be written out without an entity.
            if (Entity == null)
                Entity = new CustomMaterialData();

            base.MapToEntity();
            Entity.partNo = PartNumber;
            Entity.description = Description;
            Entity.manufacturer = Manufacturer;
            Entity.weight = Weight;
            Entity.density = Density;
            Entity.materialGroup = MaterialGroup;
            Entity.systemType = SystemType;
            // Null Color stores null, mirroring the read path.
            Entity.color = Color?.ToArgb();
        }
    }
}
