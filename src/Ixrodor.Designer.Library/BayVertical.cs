/*
 * Represents one vertical post at a corner of a bay and works out its settings and its geometry.
 * Most settings are read through a fallback chain: the vertical's own VerticalOptions, then the
 * parent bay's options, then the bay's parent model, then SettingsManager defaults. Setters always
 * write into the vertical's own options, which GetVerticalOptions creates when needed, so a local
 * value overrides what is inherited. Geometry starts at BasePoint: the bay's node count gives
 * TopNode, BaseNodeOffset moves BottomNode, node distances reach the ends, and jack and header
 * heights reach further. SetBaseJackHeight and SetJackBottomElevation meet a requested bottom
 * elevation by trading whole node spacings against jack height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    public class BayVertical : BayElement<BayVerticalData>
    {
        public string CornerLabel
        {
            get
            {
                // Without a corner there is nothing to label. ParentCorner is nullable, so it is
                // unwrapped by the cast before the label is looked up.
                if (ParentCorner == null)
                {
                    return null;
                }

                return ((LayoutCorners)ParentCorner).GetBayCornerLabel();
            }
        }

        public string CornerLabelAll => "All";

        #region Constructor
        
        public BayVertical() {
            // The public constructor starts with an empty entity. The protected constructors take
            // an existing entity or copy another vertical and are reached through CreateFrom.
            this.Entity = new BayVerticalData();
        }

        protected BayVertical(BayVerticalData model) : base(model)
        {
        }

        protected BayVertical(BayVertical other) : base(other)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            using (SuppressEvents())
            {
                // Events are suppressed so that setting the element type during initialisation
                // does not raise change notifications.
                ElementType = RelatedItemType.BayVertical;
            }
        }

        public static BayVertical CreateFrom(BayVerticalData entity)
        {
            // A null entity gives a null vertical rather than an exception.
            return entity == null ? null : new BayVertical(entity);
        }

        public static BayVertical CreateFrom(BayVertical other)
        {
            return other == null ? null : new BayVertical(other);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Caches the bay's total node count. MapFromEntity restores it and MapToEntity saves it,
        /// so it survives a round trip even when no parent bay is attached.
        /// </summary>
        private int? _BayNumNodes
        {
            get;
            set;
        }

        public VerticalOptions VerticalOptions { 
            get { return GetValue<VerticalOptions>();}
            set
            {
                // The callback links the new options to the parent bay's options. Later lookups
                // made through those options can then reach the bay. A null value clears the local
                // options.
                SetChildValue(value, () =>
                              {
                                  value?.SetParentOptions(ParentBay?.VerticalOptions);
                              });
            }
        }

        public double[] VerticalSizes
        {
            get { return GetValue<double[]>();}
            set { SetValue(value); }
        } 
        #endregion

        #region Member Properties


        public int Index {
            // The index is stored as the Z component of the transform order vector. The setter
            // keeps X and Y and starts from an empty vector when no order exists yet.
            get { return (int)Transform?.ZOrder;}
            set { Transform.Order = (Transform.Order ?? Vector3Ext.EmptyValue).SetZ(value); } 
        }
        


        /// <summary>
        ///     Determines whether [has base jack].
        /// </summary>
        public bool HasBaseJack
        {
            get
            {
                // A value that the vertical's own options return for HasBaseJack takes priority
                // over every derived rule below.
                var bjack = VerticalOptions?.GetPropertyValue<bool?>(nameof(VerticalOptions.HasBaseJack));
                if(bjack != null)
                    return (bool)bjack;
                var pbay = ParentBay;
                // With no parent bay, a base jack is assumed for every jack type except None and
                // ArcJack.
                if (pbay == null)
                {
                    return BaseJackType != JackType.None && 
                           BaseJackType != JackType.ArcJack;
                }

                // Inside a bay, the bay's BaseJackSides flags decide whether this corner gets a
                // jack. A vertical with no corner never has one.
                return ParentCorner != null && pbay.BaseJackSides.HasFlag(ParentCorner.Value);
            }
            set { GetVerticalOptions().HasBaseJack = value; }
        }

        public bool ReallyHasBaseJack()
        {
            // HasBaseJack can come from an option flag alone. This also requires a real jack type,
            // so a flag set to true with JackType.None still gives false.
            return BaseJackType != JackType.None && HasBaseJack;
        } 

        public bool HasHeader
        {
            // Unlike HasBaseJack, the header is off unless the local options set it to true. The
            // resolved HeaderType must also not be None.
            get { return VerticalOptions?.HasHeader == true && HeaderType != HeaderType.None;}
            set { GetVerticalOptions().HasHeader = value; }
        }

        public bool HasBaseCollar
        {
            get
            {
                var bc = VerticalOptions?.GetPropertyValue<bool?>(nameof(VerticalOptions.HasBaseCollar));
                if (bc != null)
                    return (bool)bc;
                // No collar is possible without a jack, or with no jack type, an arc jack or an
                // independent end caster jack.
                if (!HasBaseJack || 
                    BaseJackType == JackType.None || 
                    BaseJackType == JackType.ArcJack ||
                    BaseJackType == JackType.IndependentEndCasterJack)
                {
                    return false;
                }

                if (ParentBay is BracketBay bay)
                {
                    // Bracket bays use a collar only for ledger brackets, and only when collars
                    // are enabled globally.
                    return bay.IsLedgerBracket() && SettingsManager.UseBaseCollar;
                }
                return ParentBay?.VerticalOptions?.HasBaseCollar ?? SettingsManager.UseBaseCollar;
            }
            set { GetVerticalOptions().HasBaseCollar = value; }
        }

        public int NumSillBoards
        {
            get
            {
                // Sill boards are not used for round base jacks, arc jacks or any jack type whose
                // name contains "Caster". The count then falls back to 1 if the local options give
                // none. Parent bay options are not consulted here.
                if (!HasBaseJack || 
                    BaseJackType == JackType.None || 
                    BaseJackType == JackType.RoundBaseJack || 
                    BaseJackType.ToString().HasString("Caster") || 
                    BaseJackType == JackType.ArcJack)
                {
                    return 0;
                }

                return VerticalOptions?.SillBoards ?? 1;
            }
            set { GetVerticalOptions().SillBoards = value; } 
        }

        public JackType BaseJackType
        {
            get
            {
                // Typical fallback chain: local options, then the parent bay, then the bay's
                // parent model, then the global default. The first non-null value wins.
                return VerticalOptions?.BaseJackType ??
                       ParentBay?.VerticalOptions?.BaseJackType ??
                       ParentBay?.ParentModel?.VerticalOptions?.BaseJackType ??
                       SettingsManager.BaseJackType;
            }
            set { GetVerticalOptions().BaseJackType = value; }
        }

        public HeaderType HeaderType
        {
            get
            {
                // The chain ends with the system options and then the enum default when even those
                // give no header type.
                return VerticalOptions?.HeaderType ??
                       ParentBay?.VerticalOptions?.HeaderType ??
                       ParentBay?.ParentModel?.VerticalOptions?.HeaderType ??
                       SettingsManager.SystemOptions?.VerticalOptions?.HeaderType ?? default;
            }
            set { GetVerticalOptions().HeaderType = value; }
        }

        public int TopNodeOffset
        {
            // Zero when no local options or no local value exist; these extra node counts are not
            // inherited from the bay.
            get { return (VerticalOptions?.TopExtraNodes).GetValueOrDefault(0); }
            set { GetVerticalOptions().TopExtraNodes = value; }
        }

        public int BaseNodeOffset
        {
            // BaseNodeOffset is usually zero or negative here. Each step below zero lowers
            // BottomNode by one node spacing and adds one node to NumTotalNodes.
            get { return (VerticalOptions?.BaseExtraNodes).GetValueOrDefault(0); }
            set { GetVerticalOptions().BaseExtraNodes = value; }
        }


        public FxValue BaseJackHeight
        {
            get
            {
                return VerticalOptions?.BaseJackHeight ??
                       ParentBay?.VerticalOptions?.BaseJackHeight ??
                       ParentBay?.ParentModel?.VerticalOptions?.BaseJackHeight ?? 
                       SettingsManager.BaseJackHeight;
            }
            set { GetVerticalOptions().BaseJackHeight = value; }
        }

        public FxValue JackMinHeight
        {
            get
            {
                return VerticalOptions?.JackMinHeight ??
                       ParentBay?.VerticalOptions?.JackMinHeight ??
                       ParentBay?.ParentModel?.VerticalOptions?.JackMinHeight ??
                       SettingsManager.JackMinHeight;
            }
            set { GetVerticalOptions().JackMinHeight = value; }
        }

        public FxValue JackMaxHeight
        {
            get
            {
                return VerticalOptions?.JackMaxHeight ??
                       ParentBay?.VerticalOptions?.JackMaxHeight ??
                       ParentBay?.ParentModel?.VerticalOptions?.JackMaxHeight ??
                       SettingsManager.JackMaxHeight;
            }
            set { GetVerticalOptions().JackMaxHeight = value; }
        }

        public FxValue TopJackHeight
        {
            get
            {
                return VerticalOptions?.TopJackHeight ??
                       ParentBay?.VerticalOptions?.TopJackHeight ??
                       ParentBay?.ParentModel?.VerticalOptions?.TopJackHeight ?? 
                       SettingsManager.TopJackHeight;
            }
            set { GetVerticalOptions().TopJackHeight = value; }
        }

        public FxValue TopRotation
        {
            get
            {
                // Rotations are read only from local options and default to zero degrees.
                return VerticalOptions?.TopRotation ??
                       "0deg";
            }
            set { GetVerticalOptions().TopRotation = value; }
        }

        public FxValue BaseRotation
        {
            get
            {
                return VerticalOptions?.BaseRotation ??
                       "0deg";
            }
            set { GetVerticalOptions().BaseRotation = value; }
        }

        public FxValue CasterSize
        {
            get
            {
                // Caster size skips the model level and goes straight from the bay to the global
                // setting.
                return VerticalOptions?.CasterSize ??
                       ParentBay?.VerticalOptions?.CasterSize ??
                       SettingsManager.CasterSize;
            }
            set { GetVerticalOptions().CasterSize = value; }
        }

        public FxValue StartVerticalSize
        {
            get
            {
                return VerticalOptions?.StartVerticalSize ??
                       ParentBay?.VerticalOptions?.StartVerticalSize ??
                       ParentBay?.ParentModel?.VerticalOptions?.StartVerticalSize ??
                       SettingsManager.VerticalStartSize;
            }
            set { GetVerticalOptions().StartVerticalSize = value; }
        }
        
        public FxValue DefaultVerticalSize
        {
            get
            {
                return VerticalOptions?.DefaultVerticalSize ??
                       ParentBay?.VerticalOptions?.DefaultVerticalSize ??
                       ParentBay?.ParentModel?.VerticalOptions?.DefaultVerticalSize ??
                       SettingsManager.VerticalDefaultSize;
            }
            set { GetVerticalOptions().DefaultVerticalSize = value; }
        }

        /// <summary>
        /// Gets the top vertical heights of the ladders.
        /// </summary>
        public FxValue TopVerticalSize
        {
            get
            {
                return VerticalOptions?.TopVerticalSize ??
                       ParentBay?.VerticalOptions?.TopVerticalSize ??
                       ParentBay?.ParentModel?.VerticalOptions?.TopVerticalSize ??
                       SettingsManager.VerticalTopSize;
            }
            set { GetVerticalOptions().TopVerticalSize = value; }
        }


        public FxValue? LiveLoad
        {
            get { return LoadOptions?.LiveLoad; }
            set { GetLoadOptions().LiveLoad = value; }
        }
        
        public FxValue? DeadLoad
        {
            get { return LoadOptions?.DeadLoad; }
            set { GetLoadOptions().DeadLoad = value; }
        }

        public double TotalLoad
        {
            // A missing live or dead load counts as zero, so TotalLoad is always a number.
            get { return LiveLoad.Result(0) + DeadLoad.Result(0); }
        }


        #endregion

        #region Member Methods


        #region Total Vertical Dimensions

        public int GetBayLevelsNumNodes(bool reset=false)
        {
            // The count is recalculated only on reset or when nothing is cached. If the vertical
            // has no parent bay or corner, a reset keeps the previous cached value.
            if (reset || _BayNumNodes == null)
            {
                if (ParentBay != null && ParentCorner != null)
                {
                    // set the bay number nodes so we can factor in any vertical offsets
                
                    _BayNumNodes = ParentBay.Levels.GetTotalNodes(true) + 
                                   ParentBay.Levels.TopLevel.GetSideStartNumNodes(ParentCorner.Value.GetRightSides());

                }
            }

            // Falls back to 1 when no count could be calculated or restored.
            return _BayNumNodes ?? 1; // minimum of 1 node
        }

        public int NumTotalNodes
        {
            // Subtracting a negative BaseNodeOffset adds the nodes that extend below the base.
            // Example: 8 bay nodes with an offset of -2 gives 10.
            get {return GetBayLevelsNumNodes() - BaseNodeOffset;}
        }

        public Vector3 BottomNode
        {
            get
            {
                // Example: with a spacing of 500 and BaseNodeOffset -2, BottomNode lies 1000 below
                // BasePoint.
                return BaseNodeOffset !=0?
                    BasePoint.OffsetZ(BaseNodeOffset * NodeSpacing_v):
                    BasePoint;
            }
        }

        public Vector3 TopNode
        {
            // TopNode ignores BaseNodeOffset and depends only on the bay's node count. Example: 8
            // nodes with a spacing of 500 puts it 4000 above BasePoint.
            get { return BasePoint.OffsetZ(GetBayLevelsNumNodes() * NodeSpacing_v); }
        }

        public Vector3 BottomEnd
        {
            // The ends extend past the outer nodes by BaseNodeDistance below and TopNodeDistance
            // above. A formula that cannot be evaluated counts as 0.
            get { return BottomNode.OffsetZ(-BaseNodeDistance.Result(0)); }
        }

        public Vector3 TopEnd
        {
            get { return TopNode.OffsetZ(TopNodeDistance.Result(0)); }
        }

        public double EffectiveHeight
        {
            // Distance between the outer nodes. Example: TopNode at +4000 and BottomNode at -1000
            // gives 5000.
            get { return TopNode.Z - BottomNode.Z; }
        }

        public double TotalLength
        {
            get
            {
                // Includes the extra length past the outer nodes but no jacks. GetTotalHeight
                // includes the jacks.
                return TopEnd.Z - BottomEnd.Z;
            }
        }

        public string BaseJackHeight_fx
        {
            get { return BaseJackHeight.Formula(); }
            set
            {
                // The string is turned into a formula value in the local options. Change notices
                // are raised for both the value and the formula properties so that bound views
                // refresh together.
                GetVerticalOptions().BaseJackHeight = (FxValue)value;
                RaisePropertiesChanged(() => BaseJackHeight, () => BaseJackHeight_fx);
            }
        }

        public string TopJackHeight_fx
        {
            get { return TopJackHeight.Formula(); }
            set
            {
                GetVerticalOptions().TopJackHeight = (FxValue)value;
                RaisePropertiesChanged(() => TopJackHeight, () => TopJackHeight_fx);
            }
        }

        public string TopRotation_fx
        {
            // Reads only the local rotation, so this is null when no rotation is set locally,
            // while TopRotation itself still reports zero degrees.
            get { return VerticalOptions?.TopRotation?.DisplayFormula(); }
            set
            {
                // The text is stored as an angle formula rather than a distance.
                GetVerticalOptions().TopRotation = FxValue.CreateAngle(value);
                RaisePropertiesChanged(() => TopRotation, () => TopRotation_fx);
            }
        }
        public string BaseRotation_fx
        {
            get { return VerticalOptions?.BaseRotation?.DisplayFormula(); }
            set
            {
                GetVerticalOptions().BaseRotation = FxValue.CreateAngle(value);
                RaisePropertiesChanged(() => BaseRotation, () => BaseRotation_fx);
            }
        }

        #endregion

        #region Vertical Options

        public int NodesPerLevel
        {
            get
            {
                return VerticalOptions?.NodesPerLevel ??
                       ParentBay?.VerticalOptions?.NodesPerLevel ??
                       ParentBay?.ParentModel?.VerticalOptions?.NodesPerLevel ??
                       SettingsManager.NodesPerLevel;
            }
            set { GetVerticalOptions().NodesPerLevel = value; }
        }

        public VerticalNodeTypes NodeType
        {
            get
            {
                // Same fallback chain as the other options; NodeType is one of the values returned
                // by GetNodeType.
                return VerticalOptions?.NodeType ?? 
                       ParentBay?.VerticalOptions?.NodeType ??
                       ParentBay?.VerticalOptions?.NodeType ??
                       ParentBay?.ParentModel?.VerticalOptions?.NodeType ??
                       SettingsManager.NodeType;
            }
            set { GetVerticalOptions().NodeType = value; }
        }

        public FxValue NodeSpacing
        {
            get
            {
                return VerticalOptions?.NodeSpacing ??
                       ParentBay?.VerticalOptions?.NodeSpacing ??
                       ParentBay?.ParentModel?.VerticalOptions?.NodeSpacing ??
                       SettingsManager.NodeSpacing;
            }
            set { GetVerticalOptions().NodeSpacing = value; }
        }

        public FxValue TopNodeDistance
        {
            get
            {
                return VerticalOptions?.TopNodeDistance ??
                       ParentBay?.VerticalOptions?.TopNodeDistance ??
                       ParentBay?.ParentModel?.VerticalOptions?.TopNodeDistance ??
                       SettingsManager.TopNodeDistance;
            }
            set { GetVerticalOptions().TopNodeDistance = value; }
        }

        public FxValue BaseNodeDistance
        {
            get
            {
                return VerticalOptions?.BaseNodeDistance ??
                       ParentBay?.VerticalOptions?.BaseNodeDistance ??
                       ParentBay?.ParentModel?.VerticalOptions?.BaseNodeDistance ??
                       SettingsManager.SystemOptions?.VerticalOptions?.BaseNodeDistance ??
                       FirstNodeDistance;
            }
            set { GetVerticalOptions().BaseNodeDistance = value; }
        }

        public FxValue FirstNodeDistance
        {
            // Example: a node spacing of 500 with a top node distance of 100 gives 400.
            get { return NodeSpacing - TopNodeDistance; }
        }

        public FxValue DoubleNodeDistance
        {
            get
            {
                return VerticalOptions?.DoubleNodeDistance ??
                       ParentBay?.VerticalOptions?.DoubleNodeDistance ??
                       ParentBay?.ParentModel?.VerticalOptions?.DoubleNodeDistance ??
                       SettingsManager.SystemOptions?.VerticalOptions?.DoubleNodeDistance ??
                       "0";
            }
            set { GetVerticalOptions().DoubleNodeDistance = value; }
        }

        public FxValue NodeDiameter
        {
            get
            {
                return VerticalOptions?.NodeDiameter ??
                       ParentBay?.VerticalOptions?.NodeDiameter ??
                       ParentBay?.ParentModel?.VerticalOptions?.NodeDiameter ??
                       SettingsManager.NodeDia;
            }
            set { GetVerticalOptions().NodeDiameter = value; }
        }

        public FxValue RightAngleTolerance
        {
            get
            {
                return VerticalOptions?.RightAngleTolerance ??
                       ParentBay?.VerticalOptions?.RightAngleTolerance ??
                       ParentBay?.ParentModel?.VerticalOptions?.RightAngleTolerance ??
                       SettingsManager.SystemOptions?.VerticalOptions?.RightAngleTolerance ??
                       FxValue.CreateAngle(0);
            }
            set { GetVerticalOptions().RightAngleTolerance = value; }
        }

        public FxValue MidAngleTolerance
        {
            get
            {
                return VerticalOptions?.MidAngleTolerance ??
                       ParentBay?.VerticalOptions?.MidAngleTolerance ??
                       ParentBay?.ParentModel?.VerticalOptions?.MidAngleTolerance ??
                       SettingsManager.SystemOptions?.VerticalOptions?.MidAngleTolerance ??
                       FxValue.CreateAngle(0);
            }
            set { GetVerticalOptions().MidAngleTolerance = value; }
        }

        public FxValue MinInnerAngle
        {
            get
            {
                return VerticalOptions?.MinInnerAngle ??
                       ParentBay?.VerticalOptions?.MinInnerAngle ??
                       ParentBay?.ParentModel?.VerticalOptions?.MinInnerAngle ??
                       SettingsManager.SystemOptions?.VerticalOptions?.MinInnerAngle ??
                       FxValue.CreateAngle(0);
            }
            set { GetVerticalOptions().MinInnerAngle = value; }
        }
        #endregion

        public override void MapFromEntity(BayVerticalData entity)
        {
            // The cached node count and options are restored before the base mapping runs.
            // Anything the base mapping touches can then already see them.
            _BayNumNodes = entity.bayNodes;
            VerticalOptions = VerticalOptions.CreateFrom(entity.verticalOptions);
            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            base.MapToEntity();
            Entity.bayNodes = _BayNumNodes;
            // GetProperty reads the stored value without creating options, so a vertical with no
            // local options saves null.
            Entity.verticalOptions = GetProperty(() => VerticalOptions)?.MapAndGetEntity();
        }

        public VerticalOptions GetVerticalOptions()
        {
            // Creates and assigns empty options on first use. Assigning through the property runs
            // the VerticalOptions setter.
            return GetProperty(() => VerticalOptions) ?? (VerticalOptions = new VerticalOptions());
        }

        public void SetParentBay(Bay ownerBay)
        {
            // A null bay is ignored and the current parent is kept.
            if (ownerBay == null) return;

            ParentBay = ownerBay;
            ParentId = ownerBay.Id;
            // Ensures local options exist before they are linked to the bay's options.
            GetVerticalOptions();
            VerticalOptions.SetParentOptions(ownerBay.VerticalOptions);
        }

        protected internal bool? GetFeatureValue(VerticalFeature feature)
        {
            // Returns null when there are no local options, so callers can tell an unset feature
            // from false.
            return VerticalOptions?.GetFeatureValue(feature);
        }

        protected internal void SetFeatureValue(VerticalFeature feature, bool? value)
        {
            // Writing a feature creates the local options if needed.
            if (VerticalOptions == null)
                VerticalOptions = new VerticalOptions();
            VerticalOptions.SetFeatureValue(feature, value);
        }

        public bool BaseCollarRemoved()
        {
            // True when this vertical has no collar although the bay uses collars, or the global
            // setting does when there is no bay.
            return !HasBaseCollar && (ParentBay?.UseBaseCollar ?? SettingsManager.UseBaseCollar);
        }
        public bool IsBracketBayVertical()
        {
            return ParentBay != null && ParentBay.IsBracketBay;
        }

        public bool IsSpigotBracketVertical()
        {
            // The type pattern both checks for a bracket bay and gives the typed reference needed
            // below.
            if (!IsBracketBayVertical() || !(ParentBay is BracketBay bb))
                return false;

            if (bb.HasSpigot())
            {
                // The spigot applies only to the two corners on the overhang side; this corner
                // must be one of them.
                var corners = bb.OverhangSide.GetLayoutCorners();
                return ((LayoutCorners?)corners.Item1, (LayoutCorners?)corners.Item2).Contains(ParentCorner);
            }
                
            return false;
        }

        public bool IsSpigotLessBracketVertical()
        {
            if (!IsBracketBayVertical() || !(ParentBay is BracketBay bb))
                return false;

            // Stub brackets count this vertical when it sits on the overhang side or on the side
            // to its right.
            if (bb.IsStubBracket() &&
                (bb.OverhangSide == ParentSide ||
                 bb.OverhangSide.RightSide() == ParentSide))
                return true;
            return false;
        }

        /// <summary>
        /// Determines the type and size of the node for this bay
        /// </summary>
        public (VerticalNodeTypes nodeType, double nodeZOffset) GetNodeType()
        {
            // Returns the resolved node type together with the vertical node spacing as the Z
            // offset to the next node.
            return (NodeType, NodeSpacing_v);
        }

        /// <summary>
        /// Determines the vertical offset of the next node as determined by the node size and the node offset of this bay.
        /// </summary>
        public double GetNodeZFactor(int decimals=2)
        {
            // Without nodes there is no spacing to measure against, so the factor is zero.
            if (NodeType == VerticalNodeTypes.None || NodesPerLevel == 0)
                return 0;

            // Relates BaseElevation to the node spacing through MathLib.Normalize and rounds the
            // result to the requested number of decimals.
            return MathLib.Round(MathLib.Normalize(BaseElevation, NodeSpacing_v), decimals);
        }

        public override string ToString()
        {
            return $"BayVertical: {ParentCorner} {BasePoint}";
        }

        /// <summary>
        /// Node that would be at the base of the plank level
        /// </summary>
        public Vector3 GetTopLevelNode()
        {
            // Without a parent bay there are no levels, so the base point itself is returned.
            if (ParentBay == null)
                return this.BasePoint;

            // Keeps the XY position and takes the elevation of the bay's top level.
            return BasePoint.SetZ(ParentBay.Levels.TopLevel.GetBaseElevation());
        }

        public Vector3 GetBaseJackBottom()
        {
            // The jack reaches BaseJackHeight below BottomEnd, and only when HasBaseJack is true.
            return HasBaseJack ?
                       BottomEnd.OffsetZ(-(BaseJackHeight.Result(0))) :
                       BottomEnd;
        }

        public Vector3 GetHeaderTop()
        {
            // The header adds TopJackHeight above TopEnd, and only when HasHeader is true.
            return HasHeader ?
                       TopEnd.OffsetZ(TopJackHeight.Result(0)) :
                       TopEnd;
        }

        public Segment3 GetSegment3D()
        {
            // When TopNode equals BasePoint, for example with no bay nodes, a segment one node
            // spacing tall is returned instead of a zero-length one.
            if (BasePoint.IsEqual(TopNode))
                return new Segment3(BasePoint, BasePoint.OffsetZ(NodeSpacing_v));

            return new Segment3( BasePoint, TopNode);
        }

        /// <summary>
        /// Returns the segment from the bottom to the top including jacks if needed
        /// </summary>
        public Segment3 GetFullSegment3D(bool includeJacks = false)
        {
            if (!includeJacks)
                return new Segment3(BottomEnd, TopEnd);

            // With jacks included, the segment runs from the jack bottom to the header top instead
            // of from end to end.
            return new Segment3(GetBaseJackBottom(), GetHeaderTop());
        }

        /// <summary>
        /// Gets the total height of the Bay Vertical including any jacks
        /// </summary>
        public double GetTotalHeight()
        {
            return GetFullSegment3D(true).Length;
        }

        public string TotalLength_fx
        {
            get
            {
                // The height includes jacks and is formatted as a distance formula in display
                // units.
                return DisplayUnits.ToDistanceFx(GetTotalHeight());
            }
        }

        public void SetBaseJackHeight(double elevation)
        {
            // The target jack height is the distance from the current jack bottom up to the
            // requested elevation.
            FxValue targetHeight = FxValue.CreateDistance(elevation - this.GetBaseJackBottom().Z);

            var minHeight = AppSettings.Default.JackMinHeight;
            // Limits come from AppSettings, not from the fallback chain. The cap is 1.25 times the
            // default base jack height.
            var maxJackHeight = AppSettings.Default.BaseJackHeight * 1.25; 

            // set the min height
            if (targetHeight <= minHeight)
            {
                this.BaseJackHeight = minHeight;
            }
            else if (targetHeight > maxJackHeight)
            {
                // When the target is more than one node spacing above the minimum, whole spacings
                // move into nodes below the base. Example: target 1300, spacing 500, cap 500 gives
                // numSpaces 2, BaseNodeOffset -2 and a jack of 300.
                if (targetHeight > minHeight + base.NodeSpacing)
                {
                   // floor the number of spaces, then cap the remainder at the max jack height
                    var numSpaces = MathLib.Floor(targetHeight/this.NodeSpacing);
                    
                    targetHeight -= this.NodeSpacing * numSpaces;
                    // This assigns the offset outright, so any earlier offset is replaced rather
                    // than adjusted.
                    this.BaseNodeOffset = -numSpaces;
                    this.BaseJackHeight = targetHeight.Min(maxJackHeight);
                }
                else
                {
                    this.BaseJackHeight = maxJackHeight;
                }
            }
            else if (!BaseJackHeight.IsEq(targetHeight))
            {
                // In range: the target is written only if it differs, which avoids an unnecessary
                // local override.
                this.BaseJackHeight = targetHeight;
            }
        }

        public bool IsCoincidingWith(BayVertical other, double xyTol = 50, double? zTol = null)
        {
            var seg1 = GetSegment3D().ProjectToZ();
            var seg2 = other.GetSegment3D().ProjectToZ();

            // Both segments are projected with ProjectToZ. The other segment's ends are widened by
            // zTol, half a node spacing by default, before the overlap test. The XY order
            // positions must also lie within xyTol, 50 by default.
            return Segment3.AreOverlapping(seg1, seg2.ShiftEnds(zTol ?? NodeSpacing_v / 2)) &&
                   GetXYOrder().DistanceTo(other.GetXYOrder()) <= xyTol;
        }

        public double GetTopElevation(BayTopTarget limit)
        {
            // Targets that need the bay's levels assume a parent bay is set. Unknown targets
            // return 0.
            switch (limit)
            {
                case BayTopTarget.TopHeader:
                    return GetHeaderTop().Z; 
                case BayTopTarget.End:
                    return TopEnd.Z;
                case BayTopTarget.TopVertical:
                    return TopNode.Z;
                case BayTopTarget.ParentTop:
                    return  ParentBay.Levels.TopLevel.BaseElevation;
                
                case BayTopTarget.TopPlank:
                    // Uses the base level when no level is planked.
                    return (ParentBay.Levels.GetTopPlankedLevel() ?? ParentBay.Levels.BaseLevel).BaseElevation;
                
                case BayTopTarget.Guardrail:
                    // Guardrail height is the top level's elevation plus its guardrail node count
                    // for this corner times the node spacing. A missing corner uses the default
                    // corner value.
                    return ParentBay.Levels.TopLevel.BaseElevation + ParentBay.Levels.TopLevel.GetNumGuardrailNodes(ParentCorner.GetValueOrDefault())*NodeSpacing_v;
            }
            return 0;
        }

        public double GetBaseElevation(BayBaseTarget limit)
        {
            switch (limit)
            {
                case BayBaseTarget.Jack:
                    return GetBaseJackBottom().Z;
                case BayBaseTarget.End:
                    return BottomEnd.Z;
                case BayBaseTarget.Vertical:
                    return BottomNode.Z;
                case BayBaseTarget.ParentBase:
                    return BasePoint.Z;
                case BayBaseTarget.FirstPlank:
                    return ParentBay.Levels.GetFistPlankedLevel().BaseElevation;
            }
            return 0;
        }

        public double GetTotalLength(BayBaseTarget baseLimit = BayBaseTarget.End, BayTopTarget topLimit = BayTopTarget.End)
        {
            // With the default End targets this equals TotalLength. Other targets measure, for
            // example, from the jack bottom to the header top.
            return GetTopElevation(topLimit) - GetBaseElevation(baseLimit);
        }

        public IntervalD GetBaseJackAdjustment()
        {
            // Returns how far the jack height can shrink (Min, never above 0) and grow (Max, never
            // below 0). Example: min 100, max 600, current 250 gives [-150, 350]. A current height
            // of 50 gives [0, 550].
            return new IntervalD((JackMinHeight - BaseJackHeight).Min(0), (JackMaxHeight - BaseJackHeight).Max(0));
        }

        public void SetJackBottomElevation(double elevation)
        {
            var bottomFirstLevel = GetBaseJackBottom().Z;
            // delta is positive when the requested elevation lies below the current jack bottom.
            // It is rounded to 6 decimals to remove floating noise.
            var delta = ((double) (bottomFirstLevel - elevation)).Fix(6);
            // The range is calculated once from the starting jack height and is not refreshed as
            // the jack changes below.
            var range = GetBaseJackAdjustment();

            // Changes smaller than 10 are ignored.
            if (delta.Abs() < 10 )
                return;

            if (delta > 0)
            {
                // raising the elevation
                if (delta < NodeSpacing_v && delta + range.Min.Abs() >= NodeSpacing_v )
                {
                    // the jack can cover a full node spacing, so lift the first node up 1
                    // and we subtract that

                    BaseNodeOffset--;
                    delta = delta - NodeSpacing_v;
                    BaseJackHeight = BaseJackHeight + delta;
                    return;
                }
                // If the jack can grow by the whole delta, only its height changes.
                if (delta <= range.Max)
                {
                    BaseJackHeight = BaseJackHeight + delta;
                    return;
                }

                // Each full spacing of the remaining delta becomes one more node below the base.
                while (delta >= NodeSpacing_v)
                {
                    BaseNodeOffset--;
                    delta = delta - NodeSpacing_v;
                }

                // now that we relocated any nodes
                if (delta + range.Min.Abs() >= NodeSpacing_v)
                {
                    // we need to subtract NodeSpacing_v again to account for the extra node
                    BaseNodeOffset--;
                    delta = delta - NodeSpacing_v;
                }

                if (delta.Abs() < 10)
                    return;

                if (delta <= range.Max)
                {
                    // since we are raising, we ignore any of the negative bracket
                    BaseJackHeight = BaseJackHeight + delta;
                }
                else
                {
                    // A remainder beyond the grow room leaves the jack at its maximum height.
                    BaseJackHeight = JackMaxHeight;
                }
            }
            else
            {
                // lowering the base
                if (range.Min.Abs() > delta.Abs())
                {
                    // negative is more than enough to cover jack height
                    // since we are lowering, we ignore any of the positive bracket
                    BaseJackHeight = BaseJackHeight + delta;
                }
                else
                {
                    // move the nodes up since the delta is larger than the min range
                    while (BaseNodeOffset < 0 && delta + NodeSpacing_v <= range.Max)
                    {
                        BaseNodeOffset++;
                        delta = delta + NodeSpacing_v;
                    }

                    if (delta.Abs() < 10)
                        return;

                    // Removing nodes can turn delta positive, and then the jack grows by the
                    // remainder.
                    if (delta > 0 )
                    {
                        BaseJackHeight = BaseJackHeight + delta;
                        return;
                    }

                    // If the jack is taller than the remaining drop, it shortens by that amount.
                    // Otherwise its height becomes zero.
                    if (BaseJackHeight > (delta).Abs())
                    {
                        BaseJackHeight = BaseJackHeight + delta;
                        return;
                    }

                    BaseJackHeight = FxValue.ZeroDistance;
                }

            }
        }

        public bool IsStubBracketTip()
        {
            if (ParentBay is BracketBay bb && bb.IsStubBracket())
                return bb.SideBracketTipCorners.ToList().Contains(ParentCorner.Value);

            return false;
        }

        #endregion
    }
}
