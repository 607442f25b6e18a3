/*
 * Models node layout settings on top of a NodeOptionsData entity, keeping each value in the base
 * class's GetValue/SetValue store. MapFromEntity copies the entity's fields into the properties
 * and MapToEntity writes them back, so each property and its entity field must stay paired in both
 * methods. Two settings, NodesPerLevel and NodeType, fall back along a chain of ParentOptions when
 * unset. InheritFrom fills any setting that is still null from another instance.
 */
using System.Linq.Expressions;

using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Core;
using System.ComponentModel.DataAnnotations;

namespace Ixrodor.Designer.Library
{
    public class NodeOptions : OptionsEntityModelBase<NodeOptionsData>
    {
        public NodeOptions()
        {
        }

        protected NodeOptions(NodeOptionsData entity) : base(entity)
        {
        }

        protected NodeOptions(NodeOptions other) : base(other)
        {
        }

        /// <summary>
        /// Returns null for a null entity instead of throwing, so callers must check the result.
        /// </summary>
        public static NodeOptions CreateFrom(NodeOptionsData entity)
        {
            if (entity != null)
            {
                return new NodeOptions(entity);
            }

            return null;
        }

        /// <summary>
        /// Follows the same null rule as the entity overload; building from other is left to the
        /// base constructor.
        /// </summary>
        public static NodeOptions CreateFrom(NodeOptions other)
        {
            if (other != null)
            {
                return new NodeOptions(other);
            }

            return null;
        }

        /// <summary>
        /// Hides the base property; the as cast yields null when the parent is not a NodeOptions,
        /// which ends the fallback chain used by NodesPerLevel and NodeType.
        /// </summary>
        public new NodeOptions ParentOptions
        {
            get => base.ParentOptions as NodeOptions;
            set => base.ParentOptions = value;
        }

        public int? NodesPerLevel
        {
            // With no stored value the getter asks the parent, which may ask its own parent: if
            // this instance and its parent are unset and the grandparent holds 4, the result is 4;
            // with no parent at all it is null.
            get => GetValue<int?>(true) ?? (ParentOptions != null ? ParentOptions.NodesPerLevel : default);
            set => SetValue<int?>(value);
        }

        public VerticalNodeTypes? NodeType
        {
            get => GetValue<VerticalNodeTypes?>(true) ?? (ParentOptions != null ? ParentOptions.NodeType : default);
            set => SetValue<VerticalNodeTypes?>(value);
        }

        /// <summary>
        /// Unlike the two settings above, these FxValue settings read only this instance's stored
        /// value and never consult ParentOptions.
        /// </summary>
        public FxValue? Spacing { get => GetValue<FxValue?>(true); set => SetValue<FxValue?>(value); }

        public FxValue? TopOffset { get => GetValue<FxValue?>(true); set => SetValue<FxValue?>(value); }

        public FxValue? BaseOffset { get => GetValue<FxValue?>(true); set => SetValue<FxValue?>(value); }

        public FxValue? DoubleNodeDistance { get => GetValue<FxValue?>(true); set => SetValue<FxValue?>(value); }

        public FxValue? NodeDiameter { get => GetValue<FxValue?>(true); set => SetValue<FxValue?>(value); }

        public FxValue? NodeHeight { get => GetValue<FxValue?>(true); set => SetValue<FxValue?>(value); }

        public FxValue? RightAngleTolerance { get => GetValue<FxValue?>(true); set => SetValue<FxValue?>(value); }

        public FxValue? MidAngleTolerance { get => GetValue<FxValue?>(true); set => SetValue<FxValue?>(value); }

        public FxValue? MinInnerAngle { get => GetValue<FxValue?>(true); set => SetValue<FxValue?>(value); }

        /// <summary>
        /// Sets every property from the entity before the base class maps its own part; a null
        /// entity throws on the first field read.
        /// </summary>
        public override void MapFromEntity(NodeOptionsData entity)
        {
            NodeType = entity.nodeType;
            Spacing = entity.spacing;
            TopOffset = entity.topOffset;
            BaseOffset = entity.baseOffset;
            DoubleNodeDistance = entity.doubleNodeDist;
            NodeDiameter = entity.nodeDia;
            NodeHeight = entity.nodeHeight;
            NodesPerLevel = entity.levelNodes;
            RightAngleTolerance = entity.rightAnglesTol;
            MidAngleTolerance = entity.midAngleTol;
            MinInnerAngle = entity.minInnerAngle;
            base.MapFromEntity(entity);
        }

        /// <summary>
        /// Base mapping runs first, then each property is written into Entity through GetProperty,
        /// which is given an expression naming that property.
        /// </summary>
        public override void MapToEntity()
        {
            base.MapToEntity();
            Entity.nodeType = GetProperty(() => NodeType);
            Entity.spacing = GetProperty(() => Spacing);
            Entity.topOffset = GetProperty(() => TopOffset);
            Entity.baseOffset = GetProperty(() => BaseOffset);
            Entity.doubleNodeDist = GetProperty(() => DoubleNodeDistance);
            Entity.nodeDia = GetProperty(() => NodeDiameter);
            Entity.nodeHeight = GetProperty(() => NodeHeight);
            Entity.levelNodes = GetProperty(() => NodesPerLevel);
            Entity.rightAnglesTol = GetProperty(() => RightAngleTolerance);
            Entity.midAngleTol = GetProperty(() => MidAngleTolerance);
            Entity.minInnerAngle = GetProperty(() => MinInnerAngle);
        }

        /// <summary>
        /// Fills only settings that are still null and leaves set values untouched; a null other
        /// changes nothing.
        /// </summary>
        public void InheritFrom(NodeOptions other)
        {
            if (other == null)
            {
                return;
            }

            // The NodeType and NodesPerLevel getters already fall back to ParentOptions, so a
            // parent's value is stored here as this instance's own value before other is
            // consulted.
            NodeType = NodeType ?? other.NodeType;
            Spacing = Spacing ?? other.Spacing;
            TopOffset = TopOffset ?? other.TopOffset;
            BaseOffset = BaseOffset ?? other.BaseOffset;
            DoubleNodeDistance = DoubleNodeDistance ?? other.DoubleNodeDistance;
            NodeDiameter = NodeDiameter ?? other.NodeDiameter;
            NodeHeight = NodeHeight ?? other.NodeHeight;
            NodesPerLevel = NodesPerLevel ?? other.NodesPerLevel;
            RightAngleTolerance = RightAngleTolerance ?? other.RightAngleTolerance;
            MidAngleTolerance = MidAngleTolerance ?? other.MidAngleTolerance;
            MinInnerAngle = MinInnerAngle ?? other.MinInnerAngle;
        }
    }
}
