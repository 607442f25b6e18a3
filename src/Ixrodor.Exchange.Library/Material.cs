using System.Collections.Generic;
using System.Drawing;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data.Entities;
using Ixrodor.Exchange.Library.Base;

namespace Ixrodor.Exchange.Library
{
    /// <summary>
    /// Material of the catalogue in the Exchange file ("Materials").
    /// </summary>
    public class Material : DbEntityModel<Material, MaterialData>, IMaterialInfo
    {
        public Material()
        {
        }

        protected Material(MaterialData entity) : base(entity)
        {
        }

        protected Material(Material other) : base(other)
        {
        }

        /// <summary>
        /// CustomOptions is created while events are suppressed, so making the empty list raises no
        /// change events.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            using (SuppressEvents())
            {
                CustomOptions = new CustomPropertyList();
            }
        }

        public string PartNumber { get => GetValue<string>(); set => SetValue(value); }

        public string Description { get => GetValue<string>(); set => SetValue(value); }

        public string Manufacturer { get => GetValue<string>(); set => SetValue(value); }

        public SystemTypes? SystemType { get => GetValue<SystemTypes?>(); set => SetValue(value); }

        public MaterialGroup? MaterialGroup { get => GetValue<MaterialGroup?>(); set => SetValue(value); }

        public Color? Color { get => GetValue<Color?>(); set => SetValue(value); }

        public double? Length { get => GetValue<double?>(); set => SetValue(value); }

        public double? Width { get => GetValue<double?>(); set => SetValue(value); }

        public double? Height { get => GetValue<double?>(); set => SetValue(value); }

        public double? ActualLength { get => GetValue<double?>(); set => SetValue(value); }

        public double? Weight { get => GetValue<double?>(); set => SetValue(value); }

        public double? Density { get => GetValue<double?>(); set => SetValue(value); }

        public CustomPropertyList CustomOptions { get => GetValue<CustomPropertyList>(); set => SetChildValue(value); }

        /// <summary>
        /// A null part raises no error and gives an empty piece: PartNumber "RL080" with no
        /// Description gives "RL080 | ".
        /// </summary>
        public string DisplayText => $"{PartNumber} | {Description}";

        public override void MapFromEntity(MaterialData entity)
        {
            PartNumber = entity.partNo;
            Description = entity.description;
            Manufacturer = entity.manufacturer;
            SystemType = entity.systems;
            MaterialGroup = entity.materialGroup;
            // The colour is kept in the entity as an ARGB int; MapToEntity writes it back with
            // ToArgb, and a null stays null.
            Color = entity.color != null ? System.Drawing.Color.FromArgb(entity.color.Value) : (Color?)null;
            Length = entity.length;
            Width = entity.width;
            Height = entity.height;
            ActualLength = entity.actualLength;
            Weight = entity.weight;
            Density = entity.density;

            // The list is cleared first, so mapping the same entity twice does not double the
            // options; a null or empty entity list leaves it empty.
            CustomOptions.Clear();
            if (!entity.customOptions.IsNullOrEmpty())
                foreach (var option in entity.customOptions)
                    CustomOptions.AddItem(CustomProperty.CreateFrom(option));

            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            // The entity is created here when the model was not built from one, before
            // base.MapToEntity works on it.
            if (Entity == null)
                Entity = new MaterialData();

            base.MapToEntity();

            Entity.partNo = PartNumber;
            Entity.description = Description;
            Entity.manufacturer = Manufacturer;
            Entity.systems = SystemType;
            Entity.materialGroup = MaterialGroup;
            Entity.color = Color?.ToArgb();
            Entity.length = Length;
            Entity.width = Width;
            Entity.height = Height;
            Entity.actualLength = ActualLength;
            Entity.weight = Weight;
            Entity.density = Density;
            // No options are stored as null rather than an empty list; MapFromEntity treats null
            // and empty alike.
            Entity.customOptions = CustomOptions.IsNullOrEmpty() ? null : new List<CustomPropertyData>(CustomOptions.GetEntityModels(true));
        }
    }
}
