/*
 * Holds the settings for vertical members as nullable values, where null means the value is not
 * set on this instance. Scalar properties are stored through the base class's GetValue/SetValue,
 * while the node settings live in a child NodeOptions that the forwarding properties create on
 * first write. MapFromEntity and MapToEntity copy values between the properties and a
 * VerticalOptionsData record, and InheritFrom fills unset values from another instance.
 * BelowBaseNodeHeight and AboveTopNodeHeight combine these values with SettingsManager defaults to
 * get the height outside the outermost nodes.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Every option is nullable so that "not set" can be told apart from an explicit false or zero;
    /// InheritFrom and BaseCollarRemoved rely on that difference.
    /// </summary>
    public class VerticalOptions : OptionsEntityModelBase<VerticalOptionsData>
    {
        /// <summary>
        /// Hides the base property with a typed view; the "as" cast returns null when the base
        /// parent is missing or is not a VerticalOptions, so callers must handle null either way.
        /// </summary>
        public new VerticalOptions ParentOptions
        {
            get { return base.ParentOptions as VerticalOptions; }
            set { base.ParentOptions = value; }
        }

        /// <summary>
        /// Each scalar option below uses the same pattern: the getter calls GetValue with true and
        /// the setter calls SetValue, with no checks of its own on range or consistency.
        /// </summary>
        public FxValue? LevelHeight
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }
        
        public bool? HasBaseCollar
        {
            get { return GetValue<bool?>(true); }
            set { SetValue(value); }
        }
        
        public bool? HasBaseJack
        {
            get { return GetValue<bool?>(true); }
            set { SetValue(value); }
        }
        
        public bool? HasHeader
        {
            get { return GetValue<bool?>(true); }
            set { SetValue(value); }
        }
        
        public bool? UseDeckAdapter
        {
            get { return GetValue<bool?>(true); }
            set { SetValue(value); }
        }
        
        public bool? UseSpigotLessTop
        {
            get { return GetValue<bool?>(true); }
            set { SetValue(value); }
        }
        
        public JackType? BaseJackType
        {
            get { return GetValue<JackType?>(true); }
            set { SetValue(value); }
        }

        public HeaderType? HeaderType
        {
            get { return GetValue<HeaderType?>(true); }
            set { SetValue(value); }
        }

        public FxValue? MinLegDistance
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }

        public FxValue? BaseJackHeight
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }
        
        public FxValue? JackMinHeight
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }
        
        public FxValue? JackMaxHeight
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }
        
        public FxValue? TopJackHeight
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }
        
        public FxValue? BaseRotation
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }
        
        public FxValue? TopRotation
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }
        
        public FxValue? CasterSize
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }

        public FxValue? BaseSlope
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }

        public FxValue? TopSlope
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }

        public FxValue? CouplingPinHeight
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }

        public FxValue? BaseCollarSize
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }

        public FxValue? StartVerticalSize
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }

        public FxValue? DefaultVerticalSize
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }

        public FxValue? TopVerticalSize
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }

        public FxValue? StartElevation
        {
            get { return GetValue<FxValue?>(true); }
            set { SetValue(value); }
        }

        public bool? OptimizeSize
        {
            get { return GetValue<bool?>(true); }
            set { SetValue(value); }
        }

        public int? SillBoards
        {
            get { return GetValue<int?>(true); }
            set { SetValue(value); }
        }

        public int? TopExtraNodes
        {
            get { return GetValue<int?>(true); }
            set { SetValue(value); }
        }

        public int? BaseExtraNodes
        {
            get { return GetValue<int?>(true); }
            set { SetValue(value); }
        }

        public AlignDirection? SillBoardDirection
        {
            get { return GetValue<AlignDirection?>(true); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Unlike the scalar options, this setter goes through SetChildValue, because NodeOptions
        /// is a nested options object and not a plain value.
        /// </summary>
        public NodeOptions NodeOptions
        {
            get { return GetValue<NodeOptions>(true); }
            set { SetChildValue(value); }
        }

        /// <summary>
        /// The node properties from here on forward to NodeOptions. A read returns null when there
        /// is no child, but a write goes through GetNodeOptions, so even assigning null creates an
        /// empty NodeOptions on this instance.
        /// </summary>
        public int? NodesPerLevel
        {
            get { return NodeOptions?.NodesPerLevel; }
            set { GetNodeOptions().NodesPerLevel = value; }
        }
        
        public VerticalNodeTypes? NodeType
        {
            get { return NodeOptions?.NodeType; }
            set { GetNodeOptions().NodeType = value; }
        }
        
        /// <summary>
        /// The names differ from the child's: NodeSpacing maps to Spacing, TopNodeDistance to
        /// TopOffset and BaseNodeDistance to BaseOffset.
        /// </summary>
        public FxValue? NodeSpacing
        {
            get { return NodeOptions?.Spacing; }
            set { GetNodeOptions().Spacing = value; }
        }
        
        public FxValue? TopNodeDistance
        {
            get { return NodeOptions?.TopOffset; }
            set { GetNodeOptions().TopOffset = value; }
        }
        
        public FxValue? BaseNodeDistance
        {
            get { return NodeOptions?.BaseOffset; }
            set { GetNodeOptions().BaseOffset = value; }
        }
        
        public FxValue? DoubleNodeDistance
        {
            get { return NodeOptions?.DoubleNodeDistance; }
            set { GetNodeOptions().DoubleNodeDistance = value; }
        }
        
        public FxValue? NodeDiameter
        {
            get { return NodeOptions?.NodeDiameter; }
            set { GetNodeOptions().NodeDiameter = value; }
        }
        
        public FxValue? RightAngleTolerance
        {
            get { return NodeOptions?.RightAngleTolerance; }
            set { GetNodeOptions().RightAngleTolerance = value; }
        }
        
        public FxValue? MidAngleTolerance
        {
            get { return NodeOptions?.MidAngleTolerance; }
            set { GetNodeOptions().MidAngleTolerance = value; }
        }
        
        public FxValue? MinInnerAngle
        {
            get { return NodeOptions?.MinInnerAngle; }
            set { GetNodeOptions().MinInnerAngle = value; }
        }

        #region Constructors

        public VerticalOptions()
        {
        }
        
        /// <summary>
        /// The copy constructors are protected, so outside code builds instances with CreateFrom.
        /// </summary>
        protected VerticalOptions(VerticalOptionsData entity) : base(entity)
        {
        }

        protected VerticalOptions(VerticalOptions other) : base(other)
        {
        }

        /// <summary>
        /// A null input gives a null result instead of an exception, so a missing record maps to
        /// missing options.
        /// </summary>
        public static VerticalOptions CreateFrom(VerticalOptionsData entity)
        {
            return entity != null ? new VerticalOptions(entity) : null;
        }
        
        public static VerticalOptions CreateFrom(VerticalOptions other)
        {
            return other != null ? new VerticalOptions(other) : null;
        }

        #endregion
        
        /// <summary>
        /// The entity must not be null, because its fields are read at once. Several field names
        /// differ from the property names: addStarter feeds HasBaseCollar, baseType feeds
        /// BaseJackType, pinHeight feeds CouplingPinHeight, minLegDist feeds MinLegDistance, and
        /// startSize, defaultSize and topSize feed the vertical sizes.
        /// </summary>
        public override void MapFromEntity(VerticalOptionsData entity)
        {
            LevelHeight = entity.levelHeight;
            HasBaseCollar = entity.addStarter;
            HasBaseJack = entity.addBaseJack;
            HasHeader = entity.addHeader;
            UseDeckAdapter = entity.useDeckAdapter;
            UseSpigotLessTop = entity.spigotLessTop;
            BaseJackType = entity.baseType;
            HeaderType = entity.headerType;
            BaseJackHeight = entity.baseJackHeight;
            JackMinHeight = entity.jackMinHeight;
            JackMaxHeight = entity.jackMaxHeight;
            TopJackHeight = entity.topJackHeight;
            BaseRotation = entity.baseRotation;
            TopRotation = entity.topRotation;
            CasterSize = entity.casterSize;
            CouplingPinHeight = entity.pinHeight;
            BaseCollarSize = entity.baseCollarSize;
            StartVerticalSize = entity.startSize;
            DefaultVerticalSize = entity.defaultSize;
            TopVerticalSize = entity.topSize;
            MinLegDistance = entity.minLegDist;
            OptimizeSize = entity.optimizeSize;
            BaseSlope = entity.baseSlope;
            TopSlope = entity.topSlope;
            SillBoards = entity.sillBoards;
            TopExtraNodes = entity.topExtraNodes;
            BaseExtraNodes = entity.baseExtraNodes;
            SillBoardDirection = entity.sillBoardDirection;
            StartElevation = entity.startElevation;
            // A record without node options leaves any NodeOptions already on this instance in
            // place instead of clearing it.
            if (entity.nodeOptions != null)
            {
                NodeOptions = NodeOptions.CreateFrom(entity.nodeOptions);
            }
            
            // The base mapping runs after this class's properties have been assigned.
            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            // The base mapping runs first here, the reverse of MapFromEntity, and then each field
            // is written from GetProperty rather than from the public getter.
            base.MapToEntity();

            Entity.levelHeight = GetProperty(() => LevelHeight);
            Entity.addStarter = GetProperty(() => HasBaseCollar);
            Entity.addBaseJack = GetProperty(() => HasBaseJack);
            Entity.addHeader = GetProperty(() => HasHeader);
            Entity.useDeckAdapter = GetProperty(() => UseDeckAdapter);
            Entity.spigotLessTop = GetProperty(() => UseSpigotLessTop);
            Entity.baseType = GetProperty(() => BaseJackType);
            Entity.headerType = GetProperty(() => HeaderType);
            Entity.baseJackHeight = GetProperty(() => BaseJackHeight);
            Entity.topJackHeight = GetProperty(() => TopJackHeight);
            Entity.jackMinHeight = GetProperty(() => JackMinHeight);
            Entity.jackMaxHeight = GetProperty(() => JackMaxHeight);
            Entity.baseRotation = GetProperty(() => BaseRotation);
            Entity.topRotation = GetProperty(() => TopRotation);
            Entity.casterSize = GetProperty(() => CasterSize);
            Entity.minLegDist = GetProperty(() => MinLegDistance);
            Entity.pinHeight = GetProperty(() => CouplingPinHeight);
            Entity.baseCollarSize = GetProperty(() => BaseCollarSize);
            Entity.startSize = GetProperty(() => StartVerticalSize);
            Entity.defaultSize = GetProperty(() => DefaultVerticalSize);
            Entity.topSize = GetProperty(() => TopVerticalSize);
            Entity.optimizeSize = GetProperty(() => OptimizeSize);
            Entity.baseSlope = GetProperty(() => BaseSlope);
            Entity.topSlope = GetProperty(() => TopSlope);
            Entity.sillBoards = GetProperty(() => SillBoards);
            Entity.topExtraNodes = GetProperty(() => TopExtraNodes);
            Entity.baseExtraNodes = GetProperty(() => BaseExtraNodes);
            Entity.sillBoardDirection = GetProperty(() => SillBoardDirection);
            Entity.startElevation = GetProperty(() => StartElevation);
            // The child maps itself and returns its own record; with no child the field is set to
            // null.
            Entity.nodeOptions = GetProperty(() => NodeOptions)?.MapAndGetEntity();
        }

        /// <summary>
        /// Fills only the options that are null here; any value already set, including false or
        /// zero, is kept. For example, with HasHeader false here and true on other, HasHeader stays
        /// false, while a null LevelHeight takes other's value. A null other leaves everything
        /// unchanged.
        /// </summary>
        public void InheritFrom(VerticalOptions other)
        {
            if (other == null)
            {
                return;
            }

            LevelHeight = LevelHeight ?? other.LevelHeight;
            HasBaseCollar = HasBaseCollar ?? other.HasBaseCollar;
            HasBaseJack = HasBaseJack ?? other.HasBaseJack;
            HasHeader = HasHeader ?? other.HasHeader;
            UseDeckAdapter = UseDeckAdapter ?? other.UseDeckAdapter;
            UseSpigotLessTop = UseSpigotLessTop ?? other.UseSpigotLessTop;
            BaseJackType = BaseJackType ?? other.BaseJackType;
            HeaderType = HeaderType ?? other.HeaderType;
            BaseJackHeight = BaseJackHeight ?? other.BaseJackHeight;
            JackMinHeight = JackMinHeight ?? other.JackMinHeight;
            JackMaxHeight = JackMaxHeight ?? other.JackMaxHeight;
            TopJackHeight = TopJackHeight ?? other.TopJackHeight;
            BaseRotation = BaseRotation ?? other.BaseRotation;
            TopRotation = TopRotation ?? other.TopRotation;
            CasterSize = CasterSize ?? other.CasterSize;
            CouplingPinHeight = CouplingPinHeight ?? other.CouplingPinHeight;
            BaseCollarSize = BaseCollarSize ?? other.BaseCollarSize;
            StartVerticalSize = StartVerticalSize ?? other.StartVerticalSize;
            DefaultVerticalSize = DefaultVerticalSize ?? other.DefaultVerticalSize;
            TopVerticalSize = TopVerticalSize ?? other.TopVerticalSize;
            MinLegDistance = MinLegDistance ?? other.MinLegDistance;
            OptimizeSize = OptimizeSize ?? other.OptimizeSize;
            BaseSlope = BaseSlope ?? other.BaseSlope;
            TopSlope = TopSlope ?? other.TopSlope;
            SillBoards = SillBoards ?? other.SillBoards;
            TopExtraNodes = TopExtraNodes ?? other.TopExtraNodes;
            BaseExtraNodes = BaseExtraNodes ?? other.BaseExtraNodes;
            SillBoardDirection = SillBoardDirection ?? other.SillBoardDirection;
            StartElevation = StartElevation ?? other.StartElevation;

            // A NodeOptions is created here only when other has one; the child then inherits field
            // by field in the same way.
            if (other.NodeOptions != null)
            {
                GetNodeOptions().InheritFrom(other.NodeOptions);
            }
        }

        /// <summary>
        /// Adds up the height below the lowest node: the base node distance, plus the base jack
        /// height unless HasBaseJack is explicitly false, plus one node spacing per extra base
        /// node. Each missing value falls back to SettingsManager. For example, a distance of 100,
        /// HasBaseJack null, a jack height of 300, 2 extra nodes and a spacing of 500 give 100 +
        /// 300 + 2 × 500 = 1400.
        /// </summary>
        public FxValue BelowBaseNodeHeight
        {
            get
            {
                FxValue height = BaseNodeDistance ?? SettingsManager.BaseNodeDistance;

                // Null counts as having a base jack, so the jack height is included unless the
                // option is explicitly turned off.
                if (HasBaseJack != false)
                {
                    height += BaseJackHeight ?? SettingsManager.BaseJackHeight;
                }

                if (BaseExtraNodes != null)
                {
                    // Extra nodes have no fallback count, so a null BaseExtraNodes adds nothing,
                    // the same as 0.
                    height += BaseExtraNodes.Value * (NodeSpacing ?? SettingsManager.NodeSpacing);
                }

                return height;
            }
        }
        
        /// <summary>
        /// Mirrors BelowBaseNodeHeight for the top, with one difference: the top jack height is
        /// added only when HasHeader is explicitly true, so null leaves it out. For example, a
        /// distance of 100, HasHeader null and 1 extra node at a spacing of 500 give 100 + 500 =
        /// 600.
        /// </summary>
        public FxValue AboveTopNodeHeight
        {
            get
            {
                FxValue height = TopNodeDistance ?? SettingsManager.TopNodeDistance;

                if (HasHeader == true)
                {
                    height += TopJackHeight ?? SettingsManager.TopJackHeight;
                }

                if (TopExtraNodes != null)
                {
                    height += TopExtraNodes.Value * (NodeSpacing ?? SettingsManager.NodeSpacing);
                }

                return height;
            }
        }

        /// <summary>
        /// Lets callers reach the three feature flags through one enum value; Starter maps to
        /// HasBaseCollar. Any other feature returns null, which looks the same as an unset flag.
        /// </summary>
        protected internal bool? GetFeatureValue(VerticalFeature feature)
        {
            switch (feature)
            {
                case VerticalFeature.BaseJack:
                    return HasBaseJack;
                case VerticalFeature.Header:
                    return HasHeader;
                case VerticalFeature.Starter:
                    return HasBaseCollar;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Writes the flag that GetFeatureValue reads for the same feature; for any other feature
        /// the call changes nothing and reports nothing.
        /// </summary>
        protected internal void SetFeatureValue(VerticalFeature feature, bool? value)
        {
            switch (feature)
            {
                case VerticalFeature.BaseJack:
                    HasBaseJack = value;
                    return;

                case VerticalFeature.Header:
                    HasHeader = value;
                    return;

                case VerticalFeature.Starter:
                    HasBaseCollar = value;
                    return;
            }
        }

        /// <summary>
        /// Links the child NodeOptions to the parent's child so that the node settings follow the
        /// same parent chain. It acts only when a child exists here, and passes null when there is
        /// no parent or the parent has no NodeOptions.
        /// </summary>
        public override void SetChildParentOptions()
        {
            if (GetProperty(() => NodeOptions) != null)
            {
                NodeOptions.SetParentOptions(ParentOptions?.NodeOptions);
            }
        }
        
        /// <summary>
        /// True only when this instance explicitly sets HasBaseCollar to false and the parent
        /// explicitly sets it to true. Unset on either side gives false, and so do false over false
        /// and true over true.
        /// </summary>
        public bool BaseCollarRemoved()
        {
            return GetProperty(() => HasBaseCollar) != null && ParentOptions?.HasBaseCollar != null &&
                   GetProperty(() => HasBaseCollar) == false && ParentOptions.HasBaseCollar == true;
        }

        /// <summary>
        /// Creates the child on first use and stores it through the NodeOptions setter, so later
        /// reads and writes reach the same instance instead of a fresh one each time.
        /// </summary>
        public NodeOptions GetNodeOptions()
        {
            return GetProperty(() => NodeOptions) ?? (NodeOptions = new NodeOptions());
        }
    }
}
