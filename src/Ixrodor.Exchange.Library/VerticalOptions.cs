/*
 * Wraps a VerticalOptionsData entity as a model of node settings: a node type, several nullable
 * distances and sizes, and a base collar flag. MapFromEntity copies all eight entity fields in and
 * then calls the base; MapToEntity ensures an entity exists, calls the base and copies the same
 * eight fields back.
 */
namespace Ixrodor.Exchange.Library
{
    using Ixrodor.Exchange.Core;
    using Ixrodor.Exchange.Data.Entities;
    using Ixrodor.Exchange.Library.Base;

    using System;

    [Serializable]
    public class VerticalOptions : EntityModel<VerticalOptionsData>
    {
        public VerticalOptions() { }

        protected VerticalOptions(VerticalOptionsData entity) : base(entity) { }

        protected VerticalOptions(VerticalOptions other) : base(other) { }

        public static VerticalOptions CreateFrom(VerticalOptionsData entity) => entity is null ? null : new VerticalOptions(entity);

        public static VerticalOptions CreateFrom(VerticalOptions other) => other is null ? null : new VerticalOptions(other);
                
        /// <summary>
        /// Every setting is nullable, so a null on either side is copied across as null by both
        /// mapping methods.
        /// </summary>
        public VerticalNodeTypes? NodeType { get => this.GetValue<VerticalNodeTypes?>(); set => this.SetValue(value); }

        public double? NodeSpacing { get => this.GetValue<double?>() ; set => this.SetValue(value); }

        public double? TopNodeOffset { get => this.GetValue<double?>(); set => this.SetValue(value); }

        public double? BaseNodeOffset { get => this.GetValue<double?>(); set => this.SetValue(value); }

        public double? DoubleNodeDistance { get => this.GetValue<double?>(); set => this.SetValue(value); }

        public double? NodeDiameter { get => this.GetValue<double?>(); set => this.SetValue(value); }

        public double? NodeHeight { get => this.GetValue<double?>(); set => this.SetValue(value); }

        public bool? HasBaseCollar { get => this.GetValue<bool?>(); set => this.SetValue(value); }

        public override void MapFromEntity(VerticalOptionsData entity)
        {
            this.NodeType = entity.nodeType;
            this.NodeSpacing = entity.nodeSpacing;
            this.TopNodeOffset = entity.topNodeOffset;
            this.BaseNodeOffset = entity.baseNodeOffset;
            // Model and entity names differ here (DoubleNodeDistance and doubleNodeDist,
            // NodeDiameter and nodeDia), so renaming either side means updating this method and
            // MapToEntity together.
            this.DoubleNodeDistance = entity.doubleNodeDist;
            this.NodeDiameter = entity.nodeDia;
            this.NodeHeight = entity.nodeHeight;
            this.HasBaseCollar = entity.hasBaseCollar;

            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            // Created before the base call and the assignments that follow, so none of them runs
            // against a null Entity.
            if (this.Entity is null)
                this.Entity = new VerticalOptionsData();

            base.MapToEntity();

            this.Entity.nodeType = this.NodeType;
            this.Entity.nodeSpacing = this.NodeSpacing;
            this.Entity.topNodeOffset = this.TopNodeOffset;
            this.Entity.baseNodeOffset = this.BaseNodeOffset;
            this.Entity.doubleNodeDist = this.DoubleNodeDistance;
            this.Entity.nodeDia = this.NodeDiameter;
            this.Entity.nodeHeight = this.NodeHeight;
            this.Entity.hasBaseCollar = this.HasBaseCollar;
        }
    }
}
