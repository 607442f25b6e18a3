/*
 * Abstract base for items of a concept model that are stored as database entities, holding their
 * placement, grouping, related items and a large set of design settings. Most settings are read
 * through fallback chains: this item's own option objects first, then the parent model, then the
 * active concept model or the global SettingsManager defaults. Most setters go through the Get*
 * helpers, which create any missing option level on this item, so a write lands locally even when
 * the read came from a parent. Placement goes through the Transform child, and MapFromEntity and
 * MapToEntity copy every persisted field between the model and its ConceptModelItem entity.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data;
using LiteDB;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Ixrodor.Designer.Library
{

    /// <summary>
    /// Generic over the concrete model type and its entity; the entity must be an IScaffoldItem,
    /// and the mapping methods act only when it is also a ConceptModelItem.
    /// </summary>
    public abstract class ModelItem<TObject, TEntity>
        : DbEntityModel<TObject, TEntity>
        , IConceptModelItem
        , IHasRelatedParts
        , IHasSideOptions
        where TObject : DbEntityModel<TObject, TEntity>
        where TEntity : IScaffoldItem
    {

        /// <summary>
        /// Null means never set: Active then reads as true, and MapToEntity writes the raw null
        /// back so the unset state survives a save.
        /// </summary>
        private bool? _active;
        protected ModelItem()
        {
        }

        protected ModelItem(TEntity entity) : base(entity)
        {
        }

        /// <summary>
        /// After the base copy, the plan shape link is cleared so the copy does not point at the
        /// source item's plan shape.
        /// </summary>
        protected ModelItem(TObject other) : base(other)
        {
            PlanShapeId = null;
        }

        /// <summary>
        /// Builds the default children inside SuppressEvents. SystemOptions starts with an empty
        /// BayLayoutOptions because several members (SideOptions setter, BracketConfig,
        /// GetSideFeatureSettings) dereference LayoutOptions without a null check.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            using (SuppressEvents())
            {
                Transform = new Transform();
                PartMods = new PartModList();
                SystemOptions = new SystemOptions()
                {
                    BayLayoutOptions = new BayLayoutOptions()
                };

                RelatedItems = new ObservableCollection<RelatedItem>();
                // Any add, remove or clear on this collection raises a property change for
                // RelatedItems; the handler is attached only to the collection created here.
                RelatedItems.CollectionChanged += (s, e) => RaisePropertiesChanged(nameof(RelatedItems));
            }
        }

        #region Related Parts 

        /// <summary>
        /// Returns null when the base parent is not an IConceptModelItem, and every ParentModel
        /// step in the fallback chains then yields null and moves on.
        /// </summary>
        public virtual IConceptModelItem ParentModel { get => base.ParentModel as IConceptModelItem; set => base.ParentModel = value; }

        /// <summary>
        /// Taken from the active model of the default context, not looked up by ConceptModelId.
        /// </summary>
        public ConceptModel ConceptModel { get => DbContextManager.Default.ActiveModel; }

        internal MaterialList MaterialLookup { get => DbContextManager.Default.MaterialLookup; }

        /// <summary>
        /// Cache filled by GetRelatedParts and cleared by ResetRelatedParts.
        /// </summary>
        public List<Part> RelatedParts { get; set; }
        /// <summary>
        /// Filters on the first call only: keeps parts whose related items name this item's Id as
        /// bayId or id. Later calls return the cached list and ignore the argument until
        /// ResetRelatedParts sets the cache back to null.
        /// </summary>
        public IEnumerable<Part> GetRelatedParts(IEnumerable<Part> parts)
        {
            if (RelatedParts == null)
            {
                RelatedParts = new List<Part>(parts.Where(x => x.RelatedItems.Any(b => b.bayId == Id || b.id == Id)));
            }
            return RelatedParts;
        }

        public void ResetRelatedParts()
        {
            RelatedParts = null;
        }

        #endregion


        public ObjectId ParentStructureId { get; set; }

        public ObjectId ConceptModelId { get; set; }

        public TEntity Entity { get => base.Entity; set => base.Entity = value; }


        /// <summary>
        /// Reads true while _active is null, so new items count as active.
        /// </summary>
        public bool Active { get => _active ?? true; set => SetValue(ref _active, value); }

        public string GroupTag { get => GetValue<string>(); set => SetValue(value); }


        public HideFlags? Visibility { get => GetValue<HideFlags?>(); set => SetValue(value); }

        /// <summary>
        ///     dot separated string identifying the phase of this scaffold, example,
        ///     platform > truss > frame will equal platform as its work phase.
        /// </summary>
        /// <example>platform.truss.frame</example>
        public string WorkPhase { get => GetValue<string>(); set => SetValue(value); }


        public string PlanShapeId { get => GetValue<string>(); set => SetValue(value); }

        public string View3dEntityId { get => GetValue<string>(); set => SetValue(value); }
        
        public Transform Transform
        {
            get => GetValue<Transform>();
            set => SetChildValue(value);
        }

        public PartModList PartMods
        {
            get => GetValue<PartModList>();
            set => SetChildValue(value);
        }

        public List<MetricsQuantityType> ExcludedMetrics { get => GetValue<List<MetricsQuantityType>>(); set => SetValue(value); }

        public ObservableCollection<RelatedItem> RelatedItems { get => GetValue<ObservableCollection<RelatedItem>>(); set => SetValue(value); }

        public SystemOptions SystemOptions
        {
            // Three-level fallback: own value, then the parent's resolved options, then the global
            // ones. A caller that mutates the returned object may be changing a parent or global
            // instance; GetSystemOptions always returns this item's own.
            get => GetValue<SystemOptions>() ?? ParentModel?.SystemOptions ?? SettingsManager.SystemOptions;
            set => SetChildValue(value);
        }

        public string ExcludedMetricsCSV
        {
            // Joins the enum names with commas, e.g. two excluded metrics A and B give "A,B"; null
            // or empty gives "".
            get => string.Join(",", ExcludedMetrics?.Select(x => x.ToString()) ?? new List<string>());
            set
            {
                // Null or empty input stores an empty list rather than null; otherwise each
                // comma-separated token is parsed into a MetricsQuantityType.
                if (value.IsNullOrEmpty())
                {
                    ExcludedMetrics = new List<MetricsQuantityType>();
                }
                else
                {
                    ExcludedMetrics = value.Split(',').Select(x => x.EnumParse<MetricsQuantityType>(false)).ToList();
                }
            }
        }

        /// <summary>
        /// True only when the resolved guard-open-levels flag is set and the resolved guardrail
        /// type is NoGuardrails.
        /// </summary>
        public bool GuardOpenLevels => (FallProtectionOptions?.GuardOpenLevels
            ?? ParentModel?.FallProtectionOptions?.GuardOpenLevels
            ?? SettingsManager.GuardOpenLevels) && GuardrailType == GuardrailType.NoGuardrails;

        [Category("Deck Options")]
        public virtual PlankType PlankType
        {
            // Reads may come from the parent or global settings, while the setter creates this
            // item's own DecklingOptions via GetDeckingOptions and writes there.
            get => DeckingOptions?.PlankType ?? ParentModel?.PlankType ?? SettingsManager.PlankType;
            set => GetDeckingOptions().PlankType = value;
        }

        [Category("Deck Options")]
        public virtual GuardrailType GuardrailType
        {
            get => SideOptions?.GuardrailType ?? ParentModel?.GuardrailType ?? SettingsManager.GuardrailType;
            // Writes through GetSideOptions and GetFallProtectionOptions, creating each missing
            // level on this item.
            set => GetSideOptions().GetFallProtectionOptions().GuardrailType = value;
        }
        [Category("Deck Options")]
        public virtual HorizontalTypes GuardrailMaterial
        {
            // When no guardrail material is set anywhere up the chain, the ledger type of this
            // item and then of the parent is used before the global runner type.
            get => SideOptions?.FallProtectionOptions?.GuardrailMaterial 
                ?? ParentModel?.GuardrailMaterial 
                ?? SideOptions?.LedgerType
                ?? ParentModel?.SideOptions?.LedgerType
                ?? SettingsManager.RunnerType;
            set => GetSideOptions().GetFallProtectionOptions().GuardrailMaterial = value;
        }

        [Category("Deck Options")]
        public virtual int NumGuardrails
        {

            get => SideOptions?.NumGuardrails ?? ParentModel?.NumGuardrails ?? SettingsManager.NumGuardrails;
            set => GetSideOptions().GetFallProtectionOptions().NumGuardrails = value;
        }

        /// <summary>
        /// Both compare the numeric value of the resolved enum with 8; the top-level one resolves
        /// through TopLevelGuardrailType and so may fall back to the plain GuardrailType.
        /// </summary>
        public bool CanUseNumGuardrails => (int?)GuardrailType <= 8;
        public bool CanUseTopLevelNumGuardrail => (int?)TopLevelGuardrailType <= 8;

        [Category("Deck Options")]
        public string GuardrailsConfig
        {
            // Last resort builds a default config from the guardrail count: with NumGuardrails 3
            // the sequence 1, 2, 3 is turned into a string by ToStringList. Enumerable.Range
            // throws for a negative count and gives an empty sequence for zero.
            get =>
                SideOptions?.GuardrailsConfig
                ?? ParentModel?.SideOptions?.GuardrailsConfig
                ?? SettingsManager.SystemOptions?.SideOptions?.GuardrailsConfig
                ?? Enumerable.Range(1, NumGuardrails).ToStringList();
            set => GetSideOptions().GuardrailsConfig = value;
        }

        [Category("Deck Options")]
        public ToeBoardType ToeBoardType
        {
            // The own level reads the fall-protection options, while the parent level reads
            // SideOptions.ToeBoardType directly.
            get => SideOptions?.FallProtectionOptions?.ToeBoardType 
                ?? ParentModel?.SideOptions?.ToeBoardType 
                ?? SettingsManager.ToeBoardType;
            set => GetSideOptions().GetFallProtectionOptions().ToeBoardType = value;
        }

        public CornerDeckShape CornerDeckShape 
            { get => DeckingOptions?.CornerDeckType ?? ParentModel?.DeckingOptions?.CornerDeckType ?? SettingsManager.CornerDeckShape;
                set => GetDeckingOptions().CornerDeckType = value; }

        public virtual int PlankStartLevel 
        {
            // Global default is level 0 when PlankGroundLevel is set, otherwise level 1.
            get => DeckingOptions?.StartLevel 
                ?? ParentModel?.DeckingOptions?.StartLevel 
                ?? (SettingsManager.PlankGroundLevel? 0 : 1);
            set => GetDeckingOptions().StartLevel = value;
        }

        public PlankedLevels PlankedLevelsConfig
        {
            // Has no global settings step; with nothing set on the item or parent it is
            // OddLevelsOnly.
            get => DeckingOptions?.PlankedLevelsConfig ?? ParentModel?.DeckingOptions?.PlankedLevelsConfig ?? PlankedLevels.OddLevelsOnly;
            set => GetDeckingOptions().PlankedLevelsConfig = value;
        }

        public int? LevelBaseNodeOffset
        {
            // No global default, so this stays null unless the item or its parent sets it.
            get => SideOptions?.BaseNodeOffset ?? ParentModel?.SideOptions?.BaseNodeOffset;
            set => GetSideOptions().BaseNodeOffset = value;
        }

        public FxValue? LevelBaseOffset
        {
            // An explicit BaseOffset wins. Otherwise, if this item has its own BaseNodeOffset, the
            // offset is that count times NodeSpacing (2 nodes at spacing 0.5 give 1.0); only then
            // is the parent's BaseOffset used, which may also be null.
            get => SideOptions?.BaseOffset 
                ?? ((SideOptions?.BaseNodeOffset.HasValue ?? false) 
                    ? LevelBaseNodeOffset.Value * NodeSpacing
                    : ParentModel?.SideOptions?.BaseOffset);
            set => GetSideOptions().BaseOffset = value;
        }

        #region Bracing Options

        // Vertical Options
        [Category("Bracing Options")]
        public BraceType VerticalBraceType
        {
            get => BracingOptions?.BraceType ?? ParentModel?.BracingOptions?.BraceType ?? SettingsManager.BraceType;
            set => GetBracingOptions().BraceType = value;
        }

        [Category("Bracing Options")]
        public HeadDirection VerticalBraceDirection
        {
            // No parent or global step: falls to the enum's default value.
            get => BracingOptions?.VerticalBraceDirection ?? default;
            set => GetBracingOptions().VerticalBraceDirection = value;
        }

        [Category("Bracing Options")]
        public int? VerticalBraceNodes
        {
            get => SideOptions?.BracingOptions?.NumNodesHigh ?? ParentModel?.BracingOptions?.NumNodesHigh;
            set => GetSideOptions().BraceNumNodes = value;
        }
        #endregion

        #region Plane Bracing Options

        // Plane Bracing Options
        [Category("Bracing Options")]
        public BraceType PlanBraceType
        {
            // Ends at VerticalBraceType, which itself ends at a global default, so a plan brace
            // type is always produced.
            get => PlanBraceOptions?.BraceType 
                ?? ParentModel?.PlanBraceOptions?.BraceType 
                ?? VerticalBraceType;

            set => GetPlanBraceOptions().BraceType = value;
        }

        #endregion

        // Level Options

        public BayLevelOptions TopLevelOptions
        {
            // No fallback on read; the setter creates this item's system and layout options as
            // needed before storing.
            get => LayoutOptions?.TopLevelOptions;
            set => GetSystemOptions().GetBayLayoutOptions().TopLevelOptions = value;
        }

        public BayLevelOptions BaseLevelOptions
        {
            get => LayoutOptions?.BaseLevelOptions;
            set => GetSystemOptions().GetBayLayoutOptions().BaseLevelOptions = value;
        }




        public GuardrailType TopLevelGuardrailType
        {
            // After own, parent and global top-level settings, falls back to the ordinary
            // GuardrailType chain.
            get => TopLevelOptions?.GuardrailType 
                ?? ParentModel?.LayoutOptions?.TopLevelOptions?.GuardrailType
                ?? SettingsManager.SystemOptions?.BayLayoutOptions?.TopLevelOptions?.GuardrailType
                ?? GuardrailType;
            set => GetTopLevelOptions().GuardrailType = value;
        }
        public HorizontalTypes TopLevelGuardrailMaterial
        {
            get => TopLevelOptions?.GuardrailMaterial 
                ?? ParentModel?.LayoutOptions?.TopLevelOptions?.GuardrailMaterial 
                ?? SettingsManager.SystemOptions?.BayLayoutOptions?.TopLevelOptions?.GuardrailMaterial
                ?? GuardrailMaterial;
            set => GetTopLevelOptions().GuardrailMaterial = value;
        }

        public int TopLevelNumGuardrails
        {
            // Unlike the guardrail type, this chain has no parent step: own top-level value, then
            // global, then NumGuardrails.
            get => TopLevelOptions?.NumGuardrails ?? SettingsManager.SystemOptions?.TopLevelOptions?.NumGuardrails ?? NumGuardrails;
            set => GetTopLevelOptions().NumGuardrails = value;
        }

        public string TopLevelGuardrailsConfig
        {
            get =>
                TopLevelOptions?.GuardrailsConfig
                ?? SettingsManager.SystemOptions?.TopLevelOptions?.GuardrailsConfig
                ?? GuardrailsConfig;
            set => GetTopLevelOptions().GuardrailsConfig = value;
        }

        /// <summary>
        /// Inverse view of Active; setting Skip true stores Active false.
        /// </summary>
        public bool Skip
        {
            get => !Active;
            set => Active = !value;
        }

        public Vector3 BasePoint
        {
            // Reads Vector3.Zero when there is no Transform; the setter requires a non-null
            // Transform.
            get => Transform?.Position ?? Vector3.Zero;
            set => Transform.Position = value;
        }

        public double Index
        {
            // The nullable result is cast to int, which throws when Transform is null. The setter
            // replaces only the Z part of Order, starting from Vector3Ext.EmptyValue when Order is
            // unset.
            get => (int)Transform?.ZOrder;
            set => Transform.Order = (Transform.Order ?? Vector3Ext.EmptyValue).SetZ(value);
        }

        public double RotationZ
        {
            get => Transform?.Rotation?.Z ?? 0.0;
            // Keeps the X and Y rotation from GetRotation and replaces Z.
            set => Transform.Rotation = Transform.GetRotation().SetZ(value);
        }

        public virtual LayoutCorners? ParentCorner
        {
            get => Transform.LayoutCorner;
            set => Transform.LayoutCorner = value;
        }

        public virtual LayoutSides? ParentSide
        {
            get => Transform.LayoutSide;
            set => Transform.LayoutSide = value;
        }

        public virtual LayoutPosition? ParentPosition
        {
            get => Transform?.LayoutPosition;
            set => Transform.LayoutPosition = value;
        }

        public virtual LayoutPlacement? ParentPlacement
        {
            get => Transform?.LayoutPlacement;
            set => Transform.LayoutPlacement = value;
        }

        public DesignStandard DesignStandard
        {
            // The setter writes into whatever SystemOptions resolves to, not necessarily this
            // item's own object, unlike the Get*-based setters.
            get => SystemOptions.DesignStandard
                ?? ParentModel?.SystemOptions?.DesignStandard
                ?? SettingsManager.DesignStandard;

            set => SystemOptions.DesignStandard = value;
        }

        public BracketConfig? BracketConfig 
        { 
            // Uses LayoutOptions directly on both read and write, so both need a resolved
            // BayLayoutOptions.
            get => LayoutOptions.BracketConfig; 
            set => LayoutOptions.BracketConfig = value; 
        }

        public SystemTypes SystemType
        {
            get => SystemOptions?.SystemType ?? ParentModel?.SystemType ?? SettingsManager.SystemType;
            set => SystemOptions.SystemType = value;
        }

        public string Manufacturer
        {
            get => SystemOptions?.Manufacturer ?? ParentModel?.Manufacturer ?? SettingsManager.Manufacturer;
            set => SystemOptions.Manufacturer = value;
        }

        /// <summary>
        /// A new SystemManufacturer is built on every read from the resolved type and manufacturer.
        /// </summary>
        public SystemManufacturer System => new SystemManufacturer(SystemType, Manufacturer);
        public BayLayoutOptions LayoutOptions
        {
            get => SystemOptions?.BayLayoutOptions;
            set => GetSystemOptions().BayLayoutOptions = value;
        }

        public SideOptions SideOptions
        {
            get => LayoutOptions?.SideOptions;
            set => LayoutOptions.SideOptions = value;
        }

        public SideFeatureSettings SideFeatureSettings
        {
            get => GetSideFeatureSettings();
            set => LayoutOptions.SideFeatureSettings = value;
        }

        /// <summary>
        /// Reading creates the settings on first use, so the getter can change LayoutOptions.
        /// Ledger and guardrail sides default to all sides; toe board sides are filled only when
        /// the global IndependentToeBoards flag is on.
        /// </summary>
        private SideFeatureSettings GetSideFeatureSettings()
        {
            if (LayoutOptions.SideFeatureSettings is null)
            {
                LayoutOptions.SideFeatureSettings = new SideFeatureSettings()
                {
                    LedgerSides = FeatureSides.AllSides(),
                    GuardrailSides = FeatureSides.AllSides(),
                };
                if (SettingsManager.IndependentToeBoards)
                {
                    LayoutOptions.SideFeatureSettings.ToeBoardSides = FeatureSides.AllSides();
                }
            }
            return LayoutOptions.SideFeatureSettings;
        }

        public BracingOptions BracingOptions
        {
            // These option chains end at the active concept model rather than SettingsManager, so
            // they return null when no level has the object.
            get => SystemOptions?.BracingOptions ?? ParentModel?.BracingOptions ?? ConceptModel?.BracingOptions;
            set => GetSystemOptions().BracingOptions = value;
        }

        public PlanBraceOptions PlanBraceOptions
        {
            get => SystemOptions?.PlanBraceOptions ?? ParentModel?.PlanBraceOptions ?? ConceptModel?.PlanBraceOptions;
            set => GetSystemOptions().PlanBraceOptions = value;
        }

        public VerticalOptions VerticalOptions
        {
            get => SystemOptions?.VerticalOptions ?? ParentModel?.VerticalOptions ?? ConceptModel?.VerticalOptions;
            set => GetSystemOptions().VerticalOptions = value;
        }

        public DeckingOptions DeckingOptions
        {
            get => SystemOptions?.DeckingOptions ?? ParentModel?.DeckingOptions ?? ConceptModel?.DeckingOptions;
            set => GetSystemOptions().DeckingOptions = value;
        }

        public LoadOptions LoadOptions
        {
            get => SystemOptions?.LoadOptions ?? ParentModel?.LoadOptions ?? ConceptModel?.LoadOptions;
            set => GetSystemOptions().LoadOptions = value;
        }

        public StairOptions StairOptions
        {
            get => SystemOptions?.StairOptions ?? ParentModel?.StairOptions ?? ConceptModel?.StairOptions;
            set => GetSystemOptions().StairOptions = value;
        }

        public FallProtectionOptions FallProtectionOptions
        {
            // The own level is found in the side options, not directly in SystemOptions.
            get => SideOptions?.FallProtectionOptions ?? ParentModel?.FallProtectionOptions ?? ConceptModel?.FallProtectionOptions;
            set => GetSideOptions().FallProtectionOptions = value;
        }

        public TieOptions TieOptions
        {
            get => SystemOptions?.TieOptions ?? ParentModel?.TieOptions ?? ConceptModel?.TieOptions;
            set => GetSystemOptions().TieOptions = value;
        }
        public LadderOptions LadderOptions
        {
            get => SystemOptions?.LadderOptions ?? ParentModel?.LadderOptions ?? ConceptModel?.LadderOptions;
            set => GetSystemOptions().LadderOptions = value;
        }

        public DeckAccessOptions DeckAccessOptions
        {
            get => SystemOptions?.DeckAccessOptions ?? ParentModel?.DeckAccessOptions ?? ConceptModel?.DeckAccessOptions;
            // The getter reads DeckAccessOptions from SystemOptions, while the setter stores it on
            // the ladder options, created if missing.
            set => GetLadderOptions().DeckAccessOptions = value;
        }

        public virtual Material RunnerMaterial
        {
            get => SystemOptions?.RunnerMaterial ?? ParentModel?.SystemOptions?.RunnerMaterial ?? DbContextManager.Default.DefaultRunner;
            set => GetSystemOptions().RunnerMaterial = value;
        }

        public virtual Material BearerMaterial
        {
            get => SystemOptions?.BearerMaterial ?? ParentModel?.SystemOptions?.BearerMaterial ?? DbContextManager.Default.DefaultBearer;
            set => GetSystemOptions().BearerMaterial = value;
        }

        public virtual Material BracketMaterial
        {
            // Checks the side bracket options' material between this item's and the parent's
            // bracket material.
            get => SystemOptions?.BracketMaterial 
                ?? SideOptions?.BracketOptions?.Material 
                ?? ParentModel?.SystemOptions?.BracketMaterial 
                ?? DbContextManager.Default.DefaultSideBracket;
            set => GetSystemOptions().BracketMaterial = value;
        }

        public FxValue RunnerSize
        {
            // An explicit size wins, then the resolved material's length, then the parent's size,
            // then the global size; with no size set and a runner material of length L, L is
            // returned.
            get => SystemOptions?.RunnerSize ?? RunnerMaterial?.Length ?? ParentModel?.SystemOptions?.RunnerSize ?? SettingsManager.RunnerSize;
            set => GetSystemOptions().RunnerSize = value;
        }

        public FxValue BearerSize
        {
            get => SystemOptions?.BearerSize ?? BearerMaterial?.Length ?? ParentModel?.SystemOptions?.BearerSize ?? SettingsManager.BearerSize;
            set => GetSystemOptions().BearerSize = value;
        }

        public FxValue BracketSize
        {
            get => SystemOptions?.BracketSize ?? BracketMaterial?.Length ?? ParentModel?.SystemOptions?.BracketSize ?? SettingsManager.BracketSize;
            set => GetSystemOptions().BracketSize = value;
        }



        public HorizontalTypes RunnerType
        {
            get => SystemOptions?.RunnerType ?? RunnerMaterial.GetHorizontalType() ?? ParentModel?.SystemOptions?.RunnerType ?? SettingsManager.RunnerType;
            set => GetSystemOptions().RunnerType = value;
        }

        public HorizontalTypes BearerType
        {
            get => SystemOptions?.BearerType ?? BearerMaterial.GetHorizontalType() ?? ParentModel?.SystemOptions?.BearerType ?? SettingsManager.BearerType;
            set => GetSystemOptions().BearerType = value;
        }

        public HorizontalTypes BracketType
        {
            get => SystemOptions?.BracketType ?? BracketMaterial.GetHorizontalType() ?? ParentModel?.SystemOptions?.BracketType ?? SettingsManager.BracketMaterialType;
            set => GetSystemOptions().BracketType = value;
        }





        public FxValue NodeSpacing
        {
            get => VerticalOptions?.NodeSpacing ?? ParentModel?.VerticalOptions?.NodeSpacing ?? SettingsManager.NodeSpacing;
            set => GetVerticalOptions().NodeSpacing = value;
        }
        /// <summary>
        /// Plain numeric form of NodeSpacing from Result(0.0); used by the Z-level arithmetic
        /// below.
        /// </summary>
        public double NodeSpacing_v => NodeSpacing.Result(0.0);

        public int NodesPerLevel
        {
            get => VerticalOptions?.NodesPerLevel ?? ParentModel?.VerticalOptions?.NodesPerLevel ?? SettingsManager.NodesPerLevel;
            set => GetVerticalOptions().NodesPerLevel = value;
        }



        public FxValue LevelHeight
        {
            // Last resort is derived: spacing 0.5 and 4 nodes per level give a level height of
            // 2.0.
            get => VerticalOptions?.LevelHeight ?? ParentModel?.VerticalOptions?.LevelHeight ?? NodeSpacing * NodesPerLevel;
            set => GetVerticalOptions().LevelHeight = value;
        }

        public VerticalNodeTypes NodeType
        {
            get => VerticalOptions?.NodeType ?? ParentModel?.VerticalOptions?.NodeType ?? SettingsManager.NodeType;
            set => GetVerticalOptions().NodeType = value;
        }

        public FxValue TopNodeDistance
        {
            // No parent step: own value, then global.
            get => VerticalOptions?.TopNodeDistance ?? SettingsManager.TopNodeDistance;
            set => GetVerticalOptions().TopNodeDistance = value;
        }

        public FxValue BaseNodeDistance
        {
            // Last resort is FirstNodeDistance, e.g. spacing 0.5 and top node distance 0.1 give
            // 0.4.
            get => VerticalOptions?.BaseNodeDistance ?? SettingsManager.SystemOptions?.VerticalOptions?.BaseNodeDistance ?? FirstNodeDistance;
            set => GetVerticalOptions().BaseNodeDistance = value;
        }
        public FxValue FirstNodeDistance => NodeSpacing - TopNodeDistance;

        /// <summary>
        /// Last resort adds the global base jack height and base node distance.
        /// </summary>
        public FxValue BelowBaseNodeHeight => VerticalOptions?.BelowBaseNodeHeight ?? ParentModel?.VerticalOptions?.BelowBaseNodeHeight 
            ?? SettingsManager.SystemOptions?.VerticalOptions?.BelowBaseNodeHeight ?? (SettingsManager.BaseJackHeight + SettingsManager.BaseNodeDistance);

        public FxValue AboveTopNodeHeight => VerticalOptions?.AboveTopNodeHeight ?? ParentModel?.VerticalOptions?.AboveTopNodeHeight 
            ?? SettingsManager.SystemOptions?.VerticalOptions?.AboveTopNodeHeight ?? SettingsManager.TopNodeDistance;

        public bool UseBaseCollar
        {
            // With no explicit setting, a base collar is used only when the base node distance
            // differs from the first node distance; when BaseNodeDistance itself fell back to
            // FirstNodeDistance the result is false.
            get => VerticalOptions?.HasBaseCollar ?? ParentModel?.VerticalOptions?.HasBaseCollar
                ?? SettingsManager.SystemOptions?.VerticalOptions?.HasBaseCollar ?? (FirstNodeDistance != BaseNodeDistance);
            set => GetVerticalOptions().HasBaseCollar = value;
        }



        /// <summary>
        /// Returns this item's own SystemOptions, creating and assigning one when GetProperty
        /// yields null, so the helpers below never write into a parent or global object.
        /// </summary>
        public SystemOptions GetSystemOptions() => GetProperty(() => SystemOptions) ?? (SystemOptions = new SystemOptions());
        /// <summary>
        /// Each helper starts from this item's own SystemOptions and lets the option class create
        /// the next missing level.
        /// </summary>
        public SideOptions GetSideOptions() => GetSystemOptions().GetSideOptions();
        public VerticalOptions GetVerticalOptions() => GetSystemOptions().GetVerticalOptions();
        public DeckingOptions GetDeckingOptions() => GetSystemOptions().GetDeckingOptions();
        public LadderOptions GetLadderOptions() => GetSystemOptions().GetOrCreateLadderOptions();
        public DeckAccessOptions GetDeckAccessOptions() => GetLadderOptions().GetDeckAccessOptions();
        public FallProtectionOptions GetFallProtectionOptions() => GetSystemOptions().GetSideOptions().GetFallProtectionOptions();
        public TieOptions GetTieOptions() => GetSystemOptions().GetTieOptions();
        public BracingOptions GetBracingOptions() => GetSystemOptions().GetBracingOptions();
        public PlanBraceOptions GetPlanBraceOptions() => GetSystemOptions().GetPlaneBraceOptions();
        public StairOptions GetStairOptions() => GetSystemOptions().GetStairOptions();
        /// <summary>
        /// Assignment goes through the TopLevelOptions setter, which also creates the layout
        /// options if needed.
        /// </summary>
        public BayLevelOptions GetTopLevelOptions() => TopLevelOptions ?? (TopLevelOptions = new BayLevelOptions());
        public BayLevelOptions GetBaseLevelOptions() => BaseLevelOptions ?? (BaseLevelOptions = new BayLevelOptions());

        /// <summary>
        ///     This handles the inheritance of parent model system options hierarchies
        /// </summary>
        public void SetChildParentOptions()
        {
            // Acts only when this item has its own options and passes the parent's resolved
            // options, or null when there is no parent, so ParentModel should be set before
            // calling.
            if (GetProperty(() => SystemOptions) != null)
            {
                SystemOptions.SetParentOptions(ParentModel?.SystemOptions);
            }
        }

        public virtual string GetElementAddress()
        {
            // Address uses the runtime type name: a Bay with BayNo 3 gives "Bay#3"; a Structure
            // with null Number and Index 2 gives "Structure#2"; anything else appends ToString().
            return this switch
            {
                Bay bay => GetType().Name + $"#{bay.BayNo}",
                Structure structure => $"{GetType().Name}#{structure.Number ?? structure.Index}",
                _ => GetType().Name + $": {ToString()}"
            };
        }


        public IEnumerable<RelatedItem> GetRelatedCustomObjects(Func<RelatedItem, bool> predicate = null)
        {
            // A null predicate accepts every custom-element entry.
            return RelatedItems
                .Where(x => x.elementType == RelatedItemType.CustomElement)
                .Where(predicate ?? (x => true));
        }

        public IEnumerable<CustomObject> GetCustomObjects(Func<CustomObject, bool> filter = null, Func<RelatedItem, bool> predicate = null)
        {
            // Entries without an id are skipped; the query is deferred, so CustomObject.Fetch runs
            // again on each enumeration, and a null filter keeps every fetched object.
            return GetRelatedCustomObjects(predicate)
                .Where(x => x.id != null)
                .Select(x => CustomObject.Fetch(x.id))
                .Where(filter ?? (x => true));
        }

        public void AddRelatedCustomObject(CustomObject customObj, TransformLayout? alignment = null)
        {
            // The duplicate check matches the id against every related item, whatever its element
            // type.
            if (RelatedItems.Any(x => x.id == customObj.Id)) return;

            RelatedItems.Add(new RelatedItem
            {
                id = customObj.Id,
                layout = alignment,
                elementType = RelatedItemType.CustomElement,
                className = customObj.GetType().Name,
            });
        }

        public bool ExcludedFromMetric(MetricsQuantityType metric)
        {
            // False when the list is null or empty.
            return !ExcludedMetrics.IsNullOrEmpty() && ExcludedMetrics.Contains(metric);
        }


        /// <summary>
        /// Returns null when GroupTag is null; otherwise the tags split on the separator.
        /// </summary>
        protected IEnumerable<string> GetSubGroups(char separator = '|') => GroupTag?.Split(separator);
        protected string AddSubGroup(string tag, char separator = '|')
        {
            if (GroupTag == null)
            {
                GroupTag = tag;
            }
            else
            {
                // Appends without checking for duplicates: "A" plus "B" gives "A|B", and adding
                // "A" again gives "A|B|A".
                GroupTag += separator + tag;
            }
            return GroupTag;
        }

        protected IEnumerable<string> GetWorkPhases(char separator = '.') => WorkPhase?.Split(separator);
        /// <summary>
        /// Same pattern with '.': "platform" then "truss" gives "platform.truss".
        /// </summary>
        protected string AddWorkPhase(string phaseTag, char separator = '.')
        {
            if (WorkPhase == null)
            {
                WorkPhase = phaseTag;
            }
            else
            {
                WorkPhase += separator + phaseTag;
            }
            return WorkPhase;
        }

        /// <summary>
        /// The XY and Z orders are BasePoint coordinates rounded with RoundBy; ZOrder uses a
        /// divisor of 10.
        /// </summary>
        public virtual Vector2 GetXYOrder(double divisor = 1) => BasePoint.To2D().RoundBy(divisor);

        public virtual double GetZOrder(double divisor = 1) => BasePoint.Z.RoundBy(divisor);

        public double ZOrder => GetZOrder(10);

        public virtual void Rotate(double radians, Vector3 centerPoint)
        {
            // Rotates about the Z axis through centerPoint and applies FixedRound before storing;
            // requires a Transform.
            BasePoint = BasePoint.RotateZ(radians, centerPoint).FixedRound();
        }

        public virtual void Translate(Vector3 offset)
        {
            BasePoint = BasePoint.Translate(offset).FixedRound();
        }

        public virtual double ZFactor
        {
            // Height measured in node spacings, assuming a non-zero NodeSpacing_v. The setter
            // moves the item by the difference: spacing 0.5, current factor 2, target 5 gives a Z
            // translation of 1.5.
            get => GetZOrder(NodeSpacing_v) / NodeSpacing_v;
            set
            {
                var diff = value - ZFactor;
                Translate(new Vector3(0, 0, diff * NodeSpacing_v));
            }
        }
        /// <summary>
        /// Reads the rounded factor; setting it moves the item to that whole number of spacings.
        /// </summary>
        public virtual int ZLevel { get => ZFactor.RoundToInt(); set => ZFactor = value; }

        #region Mapping

        public override void MapFromEntity(TEntity entity)
        {
            // Only ConceptModelItem entities are read. Transform and SystemOptions are replaced
            // only when the data has them, otherwise the current objects stay; part mods and
            // related items are cleared and refilled, and each add to RelatedItems raises its
            // change notification.
            if (entity is ConceptModelItem data)
            {
                ConceptModelId = data.modelId;
                ParentStructureId = data.structureId;
                if (data.transform != null)
                    Transform = Transform.CreateFrom(data.transform);
                // Assigned straight to the field, so a null from the data keeps Active reading
                // true.
                _active = data.active;
                Visibility = data.visibility;
                GroupTag = data.groupTag;
                WorkPhase = data.workPhase;
                PlanShapeId = data.planShapeId;
                View3dEntityId = data.view3dEntityId;
                PartMods.Items.Clear();
                data.partMods?.ForEach(x => PartMods.AddItem(PartMod.CreateFrom(x)));
                ExcludedMetrics = data.excludedMetrics;
                RelatedItems.Clear();
                data.relatedItems?.ForEach(RelatedItems.Add);
                if (data.systemOptions != null)
                    SystemOptions = SystemOptions.CreateFrom(data.systemOptions);
            }
            // The base mapping runs after these fields are copied.
            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            // The base mapping runs first, then the ConceptModelItem fields are written.
            base.MapToEntity();
            if (Entity is ConceptModelItem data)
            {
                // When the item has no ConceptModelId, the id of the active concept model is
                // stored.
                data.modelId = ConceptModelId ?? ConceptModel?.Id;
                data.structureId = ParentStructureId;
                // Read through GetProperty, so a missing transform is written as null.
                data.transform = GetProperty(() => Transform)?.MapAndGetEntity();
                data.active = _active;
                data.visibility = Visibility;
                data.groupTag = GroupTag;
                data.workPhase = WorkPhase;
                data.planShapeId = PlanShapeId;
                data.view3dEntityId = View3dEntityId;
                // An empty part mod list is stored as null rather than an empty list.
                data.partMods = PartMods.Items.IsNullOrEmpty() ? null : PartMods.GetEntityModels(true)?.ToList();
                data.excludedMetrics = ExcludedMetrics;
                // ToList stores a new list holding the current related items.
                data.relatedItems = RelatedItems?.ToList();
                // Stores this item's own options through GetProperty, or null when it has none.
                data.systemOptions = GetProperty(() => SystemOptions)?.MapAndGetEntity();
            }
        }

        #endregion

    }

}
