namespace Ixrodor.Exchange.Library
{
    using Ixrodor.Exchange.Core;
    using Ixrodor.Exchange.Data.Entities;
    using Ixrodor.Exchange.Library.Base;

    using System;

    [Serializable]
    public class AssemblyInfo : EntityModel<AssemblyData>
    {
        public AssemblyInfo() { }

        protected AssemblyInfo(AssemblyData entity) : base(entity) { }

        protected AssemblyInfo(AssemblyInfo other) : base(other) { }

        protected override void Initialize()
        {
            base.Initialize();

            using(this.SuppressEvents())
            {
                this.CustomProperties = new CustomPropertyList();
            }
        }

        public static AssemblyInfo CreateFrom(AssemblyData entity) => entity is null ? null : new AssemblyInfo(entity);

        public static AssemblyInfo CreateFrom(AssemblyInfo other) => other is null ? null : new AssemblyInfo(other);

        public Transform Transform { get => this.GetValue<Transform>(); set => this.SetChildValue(value); }

        public double? BaseElevation { get => this.GetValue<double?>(); set => this.SetValue(value); }

        public double? Length { get => this.GetValue<double?>(); set => this.SetValue(value); }

        public double? Width { get => this.GetValue<double?>(); set => this.SetValue(value); }

        public double? Height { get => this.GetValue<double?>(); set => this.SetValue(value); }

        public double? LegLength { get => this.GetValue<double?>(); set => this.SetValue(value); }

        public double? DeckingArea { get => this.GetValue<double?>(); set => this.SetValue(value); }

        public double? Volume { get => this.GetValue<double?>(); set => this.SetValue(value); }

        public double? SurfaceArea { get => this.GetValue<double?>(); set => this.SetValue(value); }

        public double? BaseArea { get => this.GetValue<double?>(); set => this.SetValue(value); }

        public int? TotalPieces { get => this.GetValue<int?>(); set => this.SetValue(value); }

        public double? TotalWeight { get => this.GetValue<double?>(); set => this.SetValue(value); }

        public CustomPropertyList CustomProperties { get => this.GetValue<CustomPropertyList>(); set => this.SetChildValue(value); }

        public override void MapFromEntity(AssemblyData entity)
        {
            this.Transform = Transform.CreateFrom(entity.transform);
            this.BaseElevation = entity.baseElevation;
            this.Length = entity.length;
            this.Width = entity.width;
            this.Height = entity.height;
            this.LegLength = entity.legLength;
            this.DeckingArea = entity.deckArea;
            this.Volume = entity.volume;
            this.BaseArea = entity.baseArea;
            this.SurfaceArea = entity.surfaceArea;
            this.TotalPieces = entity.totalPieces;
            this.TotalWeight = entity.totalWeight;

            this.CustomProperties.Clear();
            if (!entity.customProperties.IsNullOrEmpty())
            {
                foreach (var custom in entity.customProperties)
                {
                    this.CustomProperties.AddItem(CustomProperty.CreateFrom(custom));
                }
            }

            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            if (this.Entity is null)
                this.Entity = new AssemblyData();

            base.MapToEntity();

            this.Entity.transform = this.Transform?.MapAndGetEntity();
            this.Entity.baseElevation = this.BaseElevation;
            this.Entity.length = this.Length;
            this.Entity.width = this.Width;
            this.Entity.height = this.Height;
            this.Entity.legLength = this.LegLength;
            this.Entity.deckArea = this.DeckingArea;
            this.Entity.volume = this.Volume;
            this.Entity.baseArea = this.BaseArea;
            this.Entity.surfaceArea = this.SurfaceArea;
            this.Entity.totalPieces = this.TotalPieces;
            this.Entity.totalWeight = this.TotalWeight;
            this.Entity.customProperties = this.CustomProperties.IsNullOrEmpty() ? null : new System.Collections.Generic.List<CustomPropertyData>(this.CustomProperties.GetEntityModels(true));

        }
    }
}
