/*
 * Builds and persists one scaffold structure: a model item stored as StructureData in LiteDB that
 * owns a collection of child bays and a set of per-side settings. CreateFrom and Fetch turn a
 * stored entity into the right subclass by its structure type. Most settings properties read from
 * layout, system or bay options and fall back to SettingsManager defaults, and most setters write
 * back through the Get option helpers. Build runs InitScaffold, CreateScaffold and UpdateScaffold
 * in that order for subclasses to fill in, and AddChildBay gives each new bay a grid order. The
 * query methods then pick bays by those order coordinates, to find sides, corners, interior bays
 * and a starter bay.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using LiteDB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Concept Model Entity: Contains children Bays
    /// </summary>
    public class Structure : ModelItem<Structure, StructureData>
    {
        /// <summary>
        /// Grid position handed to the next bay by AddChildBay, and reset to 0 by InitScaffold.
        /// AddChildBay copies both values onto the bay but only advances orderX by one, so bays
        /// added in a row get X = 0, 1, 2 … with a shared Y.
        /// </summary>
        protected double orderX;
        protected double orderY;

        public ResultNotifications Notifications { get; set; } = new ResultNotifications { };

        /// <summary>
        /// Read from SettingsManager once, when the instance is created, so a later change to that
        /// setting does not reach existing structures.
        /// </summary>
        protected double minLegDist = (double)SettingsManager.MinLegDist;
        #region constructor
        public Structure() : base()
        {
            // A new structure starts with an empty entity, which MapToEntity later fills from the
            // properties.
            Entity = new StructureData();
        }
        protected Structure(StructureData model) : base(model)
        {
        }
        protected Structure(Structure other) : base(other)
        {
        }

        /// <summary>
        /// Creates the empty bay collection and the side settings inside a SuppressEvents scope.
        /// SideSettings gets a back-reference to this structure.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            using (SuppressEvents())
            {
                ChildBays = new BayCollection { };
                SideSettings = new StructureSideSettings { ParentStructure = this };
            }
        }
        /// <summary>
        /// Returns the first stored entity that matches the criteria, or null when nothing matches.
        /// </summary>
        protected static StructureData FetchEntity(System.Linq.Expressions.Expression<Func<StructureData, bool>> criteria)
        {
            return DbEntityModel<Structure, StructureData>.FetchEntities(criteria).FirstOrDefault();
        }
        protected static StructureData FetchEntity(LiteDB.ObjectId id)
        {
            return FetchEntity(x => x.id == id);
        }

        /// <summary>
        /// CreateFrom returns null when no entity matched. This non-generic overload marks the
        /// result clean with fullClean false, while the generic overload below uses fullClean true.
        /// </summary>
        public static Structure Fetch(System.Linq.Expressions.Expression<Func<StructureData, bool>> criteria)
        {
            return Structure.CreateFrom(FetchEntity(criteria)).Do(x => x.MarkClean(fullClean: false));
        }

        public static Structure Fetch(LiteDB.ObjectId id)
        {
            return Fetch(x => x.id == id);
        }

        public static T Fetch<T>(System.Linq.Expressions.Expression<Func<StructureData, bool>> criteria) where T : Structure
        {
            return Structure.CreateFrom<T>(FetchEntity(criteria)).Do(x => x.MarkClean(fullClean: true));
        }

        public static T Fetch<T>(LiteDB.ObjectId id) where T : Structure
        {
            return Fetch<T>(x => x.id == id);
        }

        /// <summary>
        /// Picks the subclass from entity.structureType. StairTower, BoilerScaffold, Circular and
        /// Wall go to their own factories, and any other or null type becomes a plain Structure.
        /// For example, a Wall entity comes back as the result of WallScaffold.CreateFrom.
        /// </summary>
        public static Structure CreateFrom(StructureData entity)
        {
            if (entity == null)
            {
                return null;
            }

            if (entity.structureType == Exchange.Core.StructureType.StairTower)
            {
                return StairTower.CreateFrom(entity);
            }
            if (entity.structureType == Exchange.Core.StructureType.BoilerScaffold)
            {
                return BoilerScaffold.CreateFrom(entity);
            }
            if (entity.structureType == Exchange.Core.StructureType.Circular)
            {
                return CircularScaffold.CreateFrom(entity);
            }
            if (entity.structureType == Exchange.Core.StructureType.Wall)
            {
                return WallScaffold.CreateFrom(entity);
            }
            return new Structure(entity);
        }

        /// <summary>
        /// Dispatches on the requested type T, not on the stored structureType. If T is a subclass
        /// not listed here, the final "as T" cast of a plain Structure yields null. For T =
        /// Structure it returns a plain Structure.
        /// </summary>
        public static T CreateFrom<T>(StructureData entity) where T : Structure
        {
            if (entity == null)
            {
                return null;
            }

            if (typeof(T) == typeof(StairTower))
            {
                return StairTower.CreateFrom(entity) as T;
            }
            if (typeof(T) == typeof(BoilerScaffold))
            {
                return BoilerScaffold.CreateFrom(entity) as T;
            }
            if (typeof(T) == typeof(CircularScaffold))
            {
                return CircularScaffold.CreateFrom(entity) as T;
            }
            if (typeof(T) == typeof(WallScaffold))
            {
                return WallScaffold.CreateFrom(entity) as T;
            }
            return new Structure(entity) as T;
        }
        #endregion constructor

        public BayCollection ChildBays
        {
            get => GetValue<BayCollection>();
            set => SetChildValue(value);
        }

        public Structure ParentStructure
        {
            get => GetValue<Structure>();
            set => SetValue(value);
        }

        /// <summary>
        /// Falls back to ParentStructure and then to ConceptModel when no explicit parent is set.
        /// Because this hides the base member with new, code that holds the object as the base type
        /// gets the base value without these fallbacks.
        /// </summary>
        public new IConceptModelItem ParentModel
        {
            get => base.ParentModel ?? (IConceptModelItem)ParentStructure ?? this.ConceptModel;
            set => base.ParentModel = value;
        }

        #region SideSettings
        /// <summary>
        /// This is were the side level features are stored for faster processing. This is the primary reference for side level bracing.
        /// All other features are restored in the system options under layout side settings.
        /// </summary>
        public StructureSideSettings SideSettings
        {
            get => GetValue<StructureSideSettings>();
            set => SetValue(value);
        }
        #endregion SideSettings

        /// <summary>
        /// Keeps only bays whose transform has a layout that is not empty. Both GetChildBaysAt
        /// overloads build on this filter.
        /// </summary>
        IEnumerable<Bay> GetValidChildBays()
        {
            return ChildBays.Items.Where(x => x.Transform.Layout.HasValue && !x.Transform.Layout.Value.IsEmpty());
        }

        /// <summary>
        /// A bay is included when its ParentSide is among the requested side flags. For example,
        /// passing Front|Back returns bays on either face.
        /// </summary>
        public IEnumerable<Bay> GetChildBaysAt(LayoutSides sides)
        {
            return GetValidChildBays().Where(x => sides.HasFlag(x.ParentSide));
        }

        public IEnumerable<Bay> GetChildBaysAt(LayoutCorners corners)
        {
            return GetValidChildBays().Where(x => corners.HasFlag(x.ParentCorner));
        }

        #region Properties
        public string Label
        {
            get => GetValue<string>();
            set => SetValue(value);
        }
        public int? Number
        {
            get => GetValue<int?>();
            set => SetValue(value);
        }
        public StructureType? StructureType
        {
            get => GetValue<StructureType?>();
            set => SetValue(value);
        }
        public bool IsGenericKwik => this.System.IsGenericKwik();

        /// <summary>
        /// Setting a material also syncs the matching size and horizontal type. A null material, or
        /// one with no known horizontal type, leaves the previous size or type in place. The bearer
        /// and bracket setters below follow the same pattern.
        /// </summary>
        public override Material RunnerMaterial
        {
            get => base.RunnerMaterial;
            set
            {
                base.RunnerMaterial = value;
                RunnerSize = value?.Length ?? RunnerSize;
                RunnerType = MaterialHelper.GetHorizontalType(value) ?? RunnerType;
            }
        }
        public override Material BearerMaterial
        {
            get => base.BearerMaterial;
            set
            {
                base.BearerMaterial = value;
                BearerSize = value?.Length ?? BearerSize;
                BearerType = MaterialHelper.GetHorizontalType(value) ?? BearerType;
            }
        }
        public override Material BracketMaterial
        {
            get => base.BracketMaterial;
            set
            {
                base.BracketMaterial = value;
                BracketSize = value?.Length ?? BracketSize;
                BracketType = MaterialHelper.GetHorizontalType(value) ?? BracketType;
            }
        }
        /// <summary>
        /// Reads LayoutOptions.ParentPlacement, then Transform.LayoutPlacement, then Back. The
        /// setter dereferences LayoutOptions directly, so it needs layout options to exist.
        /// </summary>
        public LayoutPlacement PlacementSide
        {
            get => LayoutOptions?.ParentPlacement ?? Transform.LayoutPlacement ?? LayoutPlacement.Back;
            set => LayoutOptions.ParentPlacement = value;
        }
        public virtual FxValue OuterConnectorSize
        {
            // Priority is the configured outer-connector bay size, then the outer connector
            // material's length, then the global default. The setter writes into the bay-layout
            // outer connector options reached through the Get helpers.
            get => this.SystemOptions?.BayLayoutOptions?.OuterConnector?.BaySize ?? OuterConnectorMaterial?.Length ?? SettingsManager.OuterConnectorSize;
            set => GetSystemOptions().GetBayLayoutOptions().GetOuterConnectorOptions().BaySize = value;
        }
        public virtual FxValue InnerConnectorSize
        {
            get => this.SystemOptions?.BayLayoutOptions?.InnerConnector?.BaySize ?? InnerConnectorMaterial?.Length ?? SettingsManager.InnerConnectorSize;
            set => GetSystemOptions().GetBayLayoutOptions().GetInnerConnectorOptions().BaySize = value;
        }
        public HorizontalTypes OuterConnectorType
        {
            // Falls back to RunnerType when no outer connector material type is configured.
            get => this.SystemOptions?.BayLayoutOptions?.OuterConnector?.MaterialType ?? RunnerType;
            set => GetSystemOptions().GetBayLayoutOptions().GetOuterConnectorOptions().MaterialType = value;
        }
        /// <summary>
        /// Gets the user's specified value otherwise will return a value calculated from the layout height and level height.
        /// </summary>
        public int? NumLevels
        {
            // An explicit level count wins. Otherwise the layout height is divided by LevelHeight
            // and cast to int?, so a height of 10 with a level height of 2 gives 5. It stays null
            // if the height has no result.
            get => LayoutOptions.NumLevels ?? (int?)LayoutOptions.Height.Result()?.Divide(LevelHeight.Result());
            set => LayoutOptions.NumLevels = value;
        }
        /// <summary>
        /// Gets the user's specified value otherwise will return a value calculated from the layout length and runner size.
        /// </summary>
        public int? NumBaysAlong
        {
            // Derived count: a layout length of 12 with a runner size of 2.4 gives 5 bays.
            get => LayoutOptions.NumBaysLong ?? (int?)LayoutOptions.Length.Result()?.Divide(RunnerSize.Result());
            set => LayoutOptions.NumBaysLong = value;
        }
        /// <summary>
        /// Gets the user's specified value otherwise will return a value calculated from the layout width and runner size.
        /// </summary>
        public int? NumBaysAcross
        {
            // The fallback divides the layout width by RunnerSize as well, the same divisor used
            // for the length.
            get => LayoutOptions.NumBaysWide ?? (int?)LayoutOptions.Width.Result()?.Divide(RunnerSize.Result());
            set => LayoutOptions.NumBaysWide = value;
        }
        /// <summary>
        /// True when top or bottom netting is switched on, or when any side carries the Netting
        /// feature.
        /// </summary>
        public bool HasNetting()
        {
            return LayoutOptions?.BottomNetting == true || LayoutOptions?.TopNetting == true || NettingSides != 0x00;
        }
        public virtual FxValue WallOffset
        {
            // Like the setters below that use LayoutOptions directly, this setter needs
            // LayoutOptions to be non-null, while the getter tolerates null and returns the global
            // default.
            get => LayoutOptions?.WallOffset ?? SettingsManager.WallOffset;
            set => LayoutOptions.WallOffset = value;
        }
        public FaceOffsetTarget FaceOffsetTarget
        {
            get => LayoutOptions?.FaceOffsetTarget ?? FaceOffsetTarget.Wall;
            set => LayoutOptions.FaceOffsetTarget = value;
        }
        public BayTopTarget TopOffsetTarget
        {
            get => LayoutOptions?.TopOffsetTarget ?? BayTopTarget.TransomTie;
            set => LayoutOptions.TopOffsetTarget = value;
        }
        public BayBaseTarget BaseOffsetTarget
        {
            get => LayoutOptions?.BaseOffsetTarget ?? BayBaseTarget.Ledger;
            set => LayoutOptions.BaseOffsetTarget = value;
        }
        public FxValue UnitLiveLoad
        {
            get => LoadOptions?.UnitLiveLoad ?? SettingsManager.UnitLiveLoad;
            set => GetSystemOptions().GetLoadOptions().UnitLiveLoad = value;
        }
        public FxValue? LiveLoad
        {
            get => LoadOptions?.LiveLoad;
            set => GetSystemOptions().GetLoadOptions().LiveLoad = value;
        }
        public FxValue? DeadLoad
        {
            get => LoadOptions?.DeadLoad;
            set => GetSystemOptions().GetLoadOptions().DeadLoad = value;
        }
        public double TotalLoad
        {
            // Missing loads count as zero, so a live load of 2.5 with no dead load gives 2.5. The
            // dead load's Result is also given 0 as its own default.
            get => (LiveLoad?.Result() ?? 0d) + (DeadLoad?.Result(0d) ?? 0d);
        }
        public int UsableDeckLevels
        {
            get => LoadOptions?.UsableDecks ?? SettingsManager.UsableDeckLevels;
            set => GetSystemOptions().GetLoadOptions().UsableDecks = value;
        }
        public AlignDirection PlankDirection
        {
            get => DeckingOptions?.PlankDirection ?? AlignDirection.Along;
            set => GetDeckingOptions().PlankDirection = value;
        }
        public int PlankOverlap
        {
            get => DeckingOptions?.Overlap ?? 0;
            set => GetDeckingOptions().Overlap = value;
        }
        public HeadDirection PlanBraceDirection
        {
            // Falls back to the vertical brace direction when no plan-brace direction is
            // configured.
            get => PlanBraceOptions?.BraceDirection ?? VerticalBraceDirection;
            set => GetPlanBraceOptions().BraceDirection = value;
        }
        public PlanBraceConfig PlanBraceConfig
        {
            get => PlanBraceOptions?.PlanBraceConfig ?? SettingsManager.PlanBraceConfig;
            set => GetPlanBraceOptions().PlanBraceConfig = value;
        }
        public int FaceBraceSpacing
        {
            // Without an explicit value, Circular structures use a spacing of 2 and every other
            // type uses the global setting. LateralBraceSpacing in turn falls back to this value.
            get => BracingOptions?.FaceBraceSpacing ?? (StructureType == Exchange.Core.StructureType.Circular ? 2 : SettingsManager.FaceBraceSpacing);
            set => GetBracingOptions().FaceBraceSpacing = value;
        }
        public int LateralBraceSpacing
        {
            get => BracingOptions?.LateralBraceSpacing ?? FaceBraceSpacing;
            set => GetBracingOptions().LateralBraceSpacing = value;
        }
        public bool FaceBraceAtEnd
        {
            // The getter reads BracingOptions, but the setter writes through
            // GetSideOptions().GetBracingOptions(). The value read back therefore depends on how
            // those two option paths relate. LateralBraceAtEnd has the same split and falls back
            // to this value.
            get => BracingOptions?.FaceBraceAtEnd ?? SettingsManager.VerticalBraceEndBays;
            set => GetSideOptions().GetBracingOptions().FaceBraceAtEnd = value;
        }
        public bool LateralBraceAtEnd
        {
            get => BracingOptions?.LateralBraceAtEnd ?? FaceBraceAtEnd;
            set => GetSideOptions().GetBracingOptions().LateralBraceAtEnd = value;
        }
        public int TieVerticalSpacing
        {
            get => TieOptions?.VerticalSpacing ?? SettingsManager.TiesVerticalSpacing;
            set => GetTieOptions().VerticalSpacing = value;
        }
        public int TieStartLevel
        {
            // Without an explicit level, the start level is the configured start-height ratio
            // times BearerSize, divided by LevelHeight and rounded. For example, a ratio of 4, a
            // bearer of 1.2 and a level height of 2 give 2.4, which rounds to 2.
            get => TieOptions?.StartLevel ?? SettingsManager.TiesStartHeightToBaseRatio.Multiply(BearerSize.Result()).Divide(LevelHeight.Result()).RoundToInt();
            set => GetTieOptions().StartLevel = value;
        }
        public int TieHorizontalSpacing
        {
            // A lateral brace spacing of 0 falls back to the global tie spacing. Any other value
            // reuses the lateral brace spacing, so ties follow the bracing pattern.
            get => TieOptions?.HorizontalSpacing ?? (LateralBraceSpacing == 0 ? SettingsManager.TiesHorizontalSpacing : LateralBraceSpacing);
            set => GetTieOptions().HorizontalSpacing = value;
        }
        /// <summary>
        /// Each feature-sides property below is a thin wrapper over GetFeatureSides and
        /// SetFeatureSides with its own SideFeature value.
        /// </summary>
        public LayoutSides LedgerSides
        {
            get => GetFeatureSides(SideFeature.Ledger);
            set => SetFeatureSides(SideFeature.Ledger, value);
        }
        public LayoutSides GuardrailSides
        {
            get => GetFeatureSides(SideFeature.Guardrail);
            set => SetFeatureSides(SideFeature.Guardrail, value);
        }
        public LayoutSides ToeBoardSides
        {
            get => GetFeatureSides(SideFeature.ToeBoard);
            set => SetFeatureSides(SideFeature.ToeBoard, value);
        }
        public LayoutSides VerticalBraceSides
        {
            get => GetFeatureSides(SideFeature.VerticalBrace);
            set => SetFeatureSides(SideFeature.VerticalBrace, value);
        }
        public LayoutSides NettingSides
        {
            get => GetFeatureSides(SideFeature.Netting);
            set => SetFeatureSides(SideFeature.Netting, value);
        }
        public virtual LayoutSides WorkingSides
        {
            get => GetFeatureSides(SideFeature.WorkingSide);
            set => SetFeatureSides(SideFeature.WorkingSide, value);
        }
        public LayoutSides BracketSides
        {
            get => GetFeatureSides(SideFeature.SideBracket);
            set => SetFeatureSides(SideFeature.SideBracket, value);
        }

        public LayoutSides TieSupportSides
        {
            get => GetFeatureSides(SideFeature.TieSupport);
            set => SetFeatureSides(SideFeature.TieSupport, value);
        }
        #endregion

        #region SideBasedFeatures

        /// <summary>
        /// Reads the structure-level SideSettings store and converts its FeatureSides value to
        /// LayoutSides.
        /// </summary>
        public LayoutSides GetFeatureSides(SideFeature feature)
        {
            return (LayoutSides)SideSettings.GetFeatureSides(feature);
        }

        /// <summary>
        /// The system options' layout side settings are written first in every case. A partial set
        /// of sides, such as Front|Back, is then stored as a custom value on SideSettings. None or
        /// all sides instead goes into SideFeatureSettings, which is created if missing, and the
        /// feature's value is cleared to null on each individual side that has settings.
        /// </summary>
        public void SetFeatureSides(SideFeature feature, LayoutSides sides)
        {
            SystemOptions.GetLayoutSideSettings().SetFeatureSides(feature, (FeatureSides)sides);

            // First check for a custom setting
            if (sides != LayoutSides.None && sides != Exchange.Core.TransformLayout.AllLayoutSides)
            {
                this.SideSettings.SetFeatureSides(feature, (FeatureSides)sides);
            }
            else
            {
                // Reset side and bay features to NULL
                if (SideFeatureSettings == null)
                {
                    SideFeatureSettings = new SideFeatureSettings();
                }
                SideFeatureSettings?.SetFeatureSides(feature, (FeatureSides)sides);
                foreach (var side in Exchange.Core.TransformLayout.AllLayoutSides.GetFlags<LayoutSides>())
                {
                    if (SideSettings[side] != null)
                    {
                        SideSettings[side].SetFeatureValue(feature, null);
                    }
                }
            }
        }
        #endregion  SideBasedFeatures

        #region Loading and Saving

        /// <summary>
        /// Own fields and sides are mapped before the base mapping runs. Stored sides are added to
        /// SideSettings as they come; the existing items are not cleared first.
        /// </summary>
        public override void MapFromEntity(StructureData entity)
        {
            Label = entity.label;
            Number = entity.number;
            StructureType = entity.structureType;
            if (entity.sides.IsNullOrEmpty() == false)
            {
                foreach (var item in entity.sides)
                {
                    SideSettings.AddItem(StructureFace.CreateFrom(item));
                }
            }
            base.MapFromEntity(entity);
        }
        /// <summary>
        /// The base mapping runs first. Entity.sides is rebuilt from scratch from the current
        /// SideSettings items each time, and it is left as it was when SideSettings is null.
        /// </summary>
        public override void MapToEntity()
        {
            base.MapToEntity();
            Entity.number = GetProperty(() => Number);
            Entity.label = GetProperty(() => Label);
            Entity.structureType = GetProperty(() => StructureType);
            if (SideSettings != null)
            {
                Entity.sides = new List<BaySideData>();
                foreach (var item in SideSettings.Items)
                {
                    Entity.sides.Add(item.MapAndGetEntity());
                }
            }
        }

        /// <summary>
        /// Only when the base load found an entity does the structure register itself in the active
        /// model and pull its child bays from a fresh repository.
        /// </summary>
        public override void Load(System.Linq.Expressions.Expression<Func<StructureData, bool>> criteria)
        {
            base.Load(criteria);

            if (Entity != null)
            {
                DbContextManager.Default.ActiveModel.Structures.AddItem(this);
                LoadChildBays(null);
            }
        }

        /// <summary>
        /// Child bays are saved before the structure itself, and only when there is at least one.
        /// </summary>
        public override void Save()
        {
            if (ChildBays.Any())
            {
                ChildBays.Save();
            }
            base.Save();
        }

        /// <summary>
        /// After the base delete, the structure leaves the active model. Each child bay is then
        /// removed from the concept model and its stored record is deleted. Bays with a stored
        /// record are marked deleted and detached from their entity, and finally the collection is
        /// emptied. The loop runs over a ToList snapshot of the bays.
        /// </summary>
        public override void Delete()
        {
            base.Delete();

            DbContextManager.Default.ActiveModel.Structures.RemoveItem(this);

            if (ChildBays.IsNullOrEmpty() == false)
            {
                using (var db = DbContextManager.Default.GetRepository())
                {
                    foreach (var childBay in ChildBays.Items.ToList())
                    {
                        ConceptModel.Bays.RemoveItem(childBay);
                        // A bay with no stored record is still removed from the concept model, but
                        // it is neither marked deleted nor detached.
                        var dbEntity = db.Bays.Where(x => x.id == childBay.Id).FirstOrDefault();
                        if (dbEntity != null)
                        {
                            db.Delete<BayData>(dbEntity.id);
                            childBay.IsDeleted = true;
                            childBay.Entity = null;
                        }
                    }
                    ChildBays.Clear();
                }
            }
        }

        /// <summary>
        /// Uses the given repository unless it is null or disposed, in which case it gets a new
        /// one. Stored bays are matched by structureId and resolved through the active model's
        /// GetOrLoadBay. Bays already in the collection are skipped, so repeated calls add no
        /// duplicates.
        /// </summary>
        public void LoadChildBays(DbRepository db = null)
        {
            if (db == null || db.IsDisposed)
            {
                db = DbContextManager.Default.GetRepository();
            }

            var childBays = db.Bays.Where(x => x.structureId == Id).ToList();
            foreach (var childBay in childBays)
            {
                var bay = DbContextManager.Default.ActiveModel.GetOrLoadBay(childBay.id);
                if (bay != null && ChildBays.Contains(bay) == false)
                {
                    ChildBays.AddItem(bay);
                }
            }
        }

        /// <summary>
        /// Needs a non-null entity, because the created structure is used right away to load its
        /// child bays.
        /// </summary>
        public static Structure LoadStructure(StructureData entity, DbRepository db = null)
        {
            var structure = CreateFrom(entity);
            if (db == null)
            {
                db = DbContextManager.Default.GetRepository();
            }
            structure.LoadChildBays(db);
            return structure;
        }
        #endregion Loading and Saving
        public Material OuterConnectorMaterial
        {
            // Falls back to RunnerMaterial, while the inner connector material below has no
            // fallback and can be null.
            get => this.SystemOptions?.BayLayoutOptions?.OuterConnector?.Material ?? RunnerMaterial;
            set => GetSystemOptions().GetBayLayoutOptions().GetOuterConnectorOptions().SetMaterial(value);
        }
        public Material InnerConnectorMaterial
        {
            get => this.SystemOptions?.BayLayoutOptions?.InnerConnector?.Material;
            set => GetSystemOptions().GetBayLayoutOptions().GetInnerConnectorOptions().SetMaterial(value);
        }

        #region Building and Connecting
        /// <summary>
        /// Stamps the bay with the current grid order, links it to this structure, persists its
        /// options and adds it to the concept model. For example, three calls after InitScaffold
        /// give bays at (0,0), (1,0) and (2,0).
        /// </summary>
        protected virtual void AddChildBay(Bay bay)
        {
            bay.OrderX = orderX;
            bay.OrderY = orderY;

            bay.SetParentStructure(this);
            bay.PersistOptions(null);
            bay.PersistOptions(SettingsManager.SystemOptions);
            ConceptModel.Bays.AddItem(bay);
            orderX += 1;
        }

        #region Initialize and Scaffold
        /// <summary>
        /// The stages run in order and stop at the first failed Result, which is returned. If
        /// CreateScaffold succeeds but leaves no child bays, its result is returned and
        /// UpdateScaffold is skipped.
        /// </summary>
        public virtual Result Build()
        {
            Result result;
            if ((result = InitScaffold()).Failed)
            {
                return result;
            }
            if ((result = CreateScaffold()).Failed || ChildBays.IsNullOrEmpty())
            {
                return result;
            }
            if ((result = UpdateScaffold()).Failed)
            {
                return result;
            }
            return Result.Ok();
        }
        public virtual Result InitScaffold()
        {
            // Resets the grid order so the bays of a rebuild start again at (0,0). The base jack
            // type is also set to Screw.
            orderX = 0d;
            orderY = 0d;
            var options = GetSystemOptions();
            VerticalOptions.BaseJackType = JackType.Screw;
            return Result.Ok();
        }
        /// <summary>
        /// The base version only clears the bays. Overrides are expected to add bays, and Build
        /// skips the update stage when none were added.
        /// </summary>
        public virtual Result CreateScaffold()
        {
            ChildBays.Clear();
            return Result.Ok();
        }
        public virtual Result UpdateScaffold()
        {
            return Result.Ok();
        }
        #endregion Initialize and Scaffold

        /// <summary>
        /// Reloads child bays from the database before checking, so calling it can add stored bays
        /// to ChildBays.
        /// </summary>
        public bool HasChildBays()
        {
            LoadChildBays(null);
            return !ChildBays.IsNullOrEmpty();
        }

        public override string ToString()
        {
            // Produces text such as "WallScaffold | Wall Structure #3" followed by the base point.
            return string.Format("{0} | {1} Structure #{2} {3}", GetType().Name, StructureType, Number, BasePoint);
        }

        #endregion Building and Connecting

        #region Metrics
        /// <summary>
        /// Reads the Z of BasePoint. The setter replaces BasePoint with a copy at the new Z and
        /// raises a change for BaseElevation.
        /// </summary>
        public virtual FxValue BaseElevation
        {
            get { return BasePoint.Z.ToFxDistance(); }
            set
            {
                BasePoint = BasePoint.SetZ(value);
                RaisePropertiesChanged(nameof(BaseElevation));
            }
        }
        public FxValue GroundElevation
        {
            // The ground sits BelowBaseNodeHeight under the base. With a base of 2.0 and a height
            // of 0.5 the ground is 1.5, and setting the ground to 1.5 moves the base back to 2.0.
            get => BaseElevation - BelowBaseNodeHeight;
            set
            {
                BaseElevation = value + BelowBaseNodeHeight;
                RaisePropertiesChanged(nameof(GroundElevation));
            }
        }
        public FxValue SteppingHeight
        {
            // Priority is an explicit stepping height, then the number of stepping nodes times
            // NodeSpacing (3 nodes at 0.5 give 1.5), then LevelHeight.
            get => LayoutOptions?.SteppingHeight ?? (LayoutOptions?.SteppingNumNodes == null ? LevelHeight : LayoutOptions.SteppingNumNodes.Value * NodeSpacing);
        }
        public virtual IEnumerable<Bay> GetBaysBySide(LayoutSides side)
        {
            // Matches on the ParentSide flag only. Unlike GetChildBaysAt, it does not drop bays
            // with an empty layout.
            return ChildBays.Where(x => EnumExtentions.HasFlag(x.ParentSide, side));
        }
        public virtual Bay GetChildBayAt(TransformLayout alignment)
        {
            return ChildBays.Items.FirstOrDefault(x => x.Transform.Layout == alignment);
        }

        /// <summary>
        /// Gets a bay at the Structure origion or one with least amount of other bays to its left or back.
        /// Prefers bays that are not KwikConnector or Bracket Bays.
        /// </summary>
        public Bay GetStarterBay()
        {
            if (ChildBays.IsNullOrEmpty())
            {
                return null;
            }
            var bay = GetBaysAt(0, 0, null).FirstOrDefault(x => x.IsConnectorBay == false && x.IsBracketBay == false);
            if (bay == null)
            {
                bay = GetSideBays(LayoutSides.Front).FirstOrDefault(x => x.IsConnectorBay == false && x.IsBracketBay == false);

            }
            if (bay == null)
            {
                bay = ChildBays.Where(x => x.IsBracketBay == false && x.IsConnectorBay == false).FirstOrDefault();
            }
            if (bay == null)
            {
                bay = ChildBays.GetFirst();
            }
            return bay;
        }

        /// <summary>
        /// Each coordinate that is given filters with a tolerance of 0.0001, and bays without an
        /// Order drop out once any filter applies. The result is sorted by X, then Y, then Z, with
        /// a missing order sorting as 0.
        /// </summary>
        public virtual IEnumerable<Bay> GetBaysAt(double? orderX = null, double? orderY = null, double? orderZ = null)
        {
            var bays = ChildBays.Items.ToList() as IEnumerable<Bay>;
            if (orderX != null)
            {
                bays = bays.Where(x => x.Transform.Order.HasValue && x.Transform.Order.Value.X.Eq(orderX.Value, 0.0001)).ToList();
            }

            if (orderY != null)
            {
                bays = bays.Where(x => x.Transform.Order.HasValue && x.Transform.Order.Value.Y.Eq(orderY.Value, 0.0001)).ToList();
            }

            if (orderZ != null)
            {
                bays = bays.Where(x => x.Transform.Order.HasValue && x.Transform.Order.Value.Z.Eq(orderZ.Value, 0.0001)).ToList();
            }

            return bays.OrderBy(x => x.Transform.Order?.X ?? 0d)
                .ThenBy(x => x.Transform.Order?.Y ?? 0d)
                .ThenBy(x => x.Transform.Order?.Z ?? 0d)
                .ToList();
        }

        /// <summary>
        /// Takes the maximum over bays that have an Order. Truncation drops the fractional part, so
        /// a partial bay at X 3.5 yields 3 when fullBaysOnly is set. Max and Min on an empty
        /// sequence throw, so at least one bay must have an order.
        /// </summary>
        public double GetMaxOrderX(bool fullBaysOnly = true)
        {
            var orderX = ChildBays.Items.Where(x => x.Transform.Order.HasValue).Max(x => x.Transform.Order.Value.X);
            if (fullBaysOnly)
            {
                orderX = orderX.Truncate();
            }
            return orderX;
        }
        public double GetMaxOrderY(bool fullBaysOnly = true)
        {
            var orderY = ChildBays.Where(x => x.Transform.Order.HasValue).Max(x => x.Transform.Order.Value.Y);
            if (fullBaysOnly)
            {
                orderY = orderY.Truncate();
            }
            return orderY;
        }
        public double GetMinOrderX(bool fullBaysOnly = true)
        {
            var orderX = ChildBays.Where(x => x.Transform.Order.HasValue).Min(x => x.Transform.Order.Value.X);
            if (fullBaysOnly)
            {
                orderX = orderX.Truncate();
            }
            return orderX;
        }
        public double GetMinOrderY(bool fullBaysOnly = true)
        {
            var orderY = ChildBays.Where(x => x.Transform.Order.HasValue).Min(x => x.Transform.Order.Value.Y);
            if (fullBaysOnly)
            {
                orderY = orderY.Truncate();
            }
            return orderY;
        }

        /// <summary>
        /// Front is the lowest Y, Back the highest Y, Left the lowest X and Right the highest X.
        /// Any other value, including None or combined flags, returns the internal bays. On a grid
        /// of X 0–3 and Y 0–1, Front gives the Y = 0 row and Right the X = 3 column, while a bay at
        /// X 3.5 is left out of Right when fullBaysOnly truncates the maximum.
        /// </summary>
        public virtual IEnumerable<Bay> GetSideBays(LayoutSides side, bool fullBaysOnly = true)
        {
            var maxX = GetMaxOrderX(fullBaysOnly);
            var maxY = GetMaxOrderY(fullBaysOnly);
            var minX = GetMinOrderX(fullBaysOnly);
            var minY = GetMinOrderY(fullBaysOnly);
            var list = new List<Bay>();

            switch (side)
            {
                // These filters read Order.Value directly, so every child bay needs an Order here.
                case LayoutSides.Front: list = ChildBays.Where(x => x.Transform.Order.Value.Y.Eq(minY, 0.0001)).ToList(); break;
                case LayoutSides.Left: list = ChildBays.Where(x => x.Transform.Order.Value.X.Eq(minX, 0.0001)).ToList(); break;
                case LayoutSides.Back: list = ChildBays.Where(x => x.Transform.Order.Value.Y.Eq(maxY, 0.0001)).ToList(); break;
                case LayoutSides.Right: list = ChildBays.Where(x => x.Transform.Order.Value.X.Eq(maxX, 0.0001)).ToList(); break;
                default: list = GetInternalBays(fullBaysOnly).ToList(); break;
            }
            return list;
        }

        /// <summary>
        /// A corner bay matches two sides and is added once for each of them, so the list can
        /// contain duplicates.
        /// </summary>
        public virtual IEnumerable<Bay> GetPerimeterBays(bool fullBaysOnly = true)
        {
            var list = new List<Bay>();
            foreach (var side in Exchange.Core.TransformLayout.AllLayoutSides.ToList())
            {
                list.AddRange(GetSideBays(side, fullBaysOnly));
            }
            return list;
        }

        /// <summary>
        /// Adds one entry per corner, and an entry is null where no bay matches that corner.
        /// </summary>
        public virtual IEnumerable<Bay> GetCornerBays(bool fullBaysOnly = true)
        {
            var list = new List<Bay>();
            foreach (var side in Exchange.Core.TransformLayout.AllLayoutCorners.ToList())
            {
                list.Add(GetCornerBay(side, fullBaysOnly));
            }
            return list;
        }

        public virtual IEnumerable<Bay> GetInternalBays(bool fullBaysOnly = true)
        {
            var maxX = GetMaxOrderX(fullBaysOnly);
            var maxY = GetMaxOrderY(fullBaysOnly);
            var minX = GetMinOrderX(fullBaysOnly);
            var minY = GetMinOrderY(fullBaysOnly);
            // Keeps only bays strictly inside the bounds on both axes. On a 4 by 3 grid (X 0–3, Y
            // 0–2), that leaves the bays at X 1–2 with Y 1.
            return ChildBays.Where(x => x.Transform.Order.Value.X > minX && x.Transform.Order.Value.X < maxX && x.Transform.Order.Value.Y > minY && x.Transform.Order.Value.Y < maxY);
        }
        /// <summary>
        /// Each corner pairs an X bound with a Y bound. FrontRight, for example, is the largest X
        /// with the smallest Y, and any other corner value returns null.
        /// </summary>
        public virtual Bay GetCornerBay(LayoutCorners corner, bool fullBaysOnly = true)
        {
            var maxX = GetMaxOrderX(fullBaysOnly);
            var maxY = GetMaxOrderY(fullBaysOnly);
            var minX = GetMinOrderX(fullBaysOnly);
            var minY = GetMinOrderY(fullBaysOnly);
            switch (corner)
            {
                case LayoutCorners.FrontRight: return ChildBays.GetFirst(x => x.Transform.Order.Value.X.Eq(maxX, 0.0001) && x.Transform.Order.Value.Y.Eq(minY, 0.0001));
                case LayoutCorners.FrontLeft: return ChildBays.GetFirst(x => x.Transform.Order.Value.X.Eq(minX, 0.0001) && x.Transform.Order.Value.Y.Eq(minY, 0.0001));
                case LayoutCorners.BackLeft: return ChildBays.GetFirst(x => x.Transform.Order.Value.X.Eq(minX, 0.0001) && x.Transform.Order.Value.Y.Eq(maxY, 0.0001));
                case LayoutCorners.BackRight: return ChildBays.GetFirst(x => x.Transform.Order.Value.X.Eq(maxX, 0.0001) && x.Transform.Order.Value.Y.Eq(maxY, 0.0001));
            }
            return null;
        }

        #endregion Metrics

        #region Reporting
        public double GetTotalHeight(MetricsQuantity quantity, MetricsAggregateFunction aggFunc = MetricsAggregateFunction.None)
        {
            // The height is the top elevation minus the base elevation, each taken with the same
            // quantity filter and aggregate.
            return GetTopElevation(quantity, aggFunc) - GetBaseElevation(quantity, aggFunc);
        }
        public double GetMaxBayHeight(MetricsQuantity quantity, MetricsAggregateFunction aggFunc = MetricsAggregateFunction.None)
        {
            // Queries every bay in the concept model, not just this structure's children. Without
            // a quantity, the limits default to TransomTie at the base and EndProtection at the
            // top.
            return ConceptModel.Bays.GetMaxScaffoldHeight(quantity?.GetBayFilter(), quantity?.BayBaseLimit ?? BayBaseTarget.TransomTie, quantity?.BayTopLimit ?? BayTopTarget.EndProtection, aggFunc);
        }
        public double GetBaseElevation(MetricsQuantity quantity, MetricsAggregateFunction aggFunc = MetricsAggregateFunction.None)
        {
            return ChildBays.GetBaseElevation(quantity?.GetBayFilter(), quantity?.BayBaseLimit ?? BayBaseTarget.TransomTie, aggFunc);
        }
        public double GetTopElevation(MetricsQuantity quantity, MetricsAggregateFunction aggFunc = MetricsAggregateFunction.None)
        {
            return ChildBays.GetTopElevation(quantity?.GetBayFilter(), quantity?.BayTopLimit ?? BayTopTarget.EndProtection, aggFunc);
        }
        public double GetMaxElevation(MetricsQuantity quantity)
        {
            // Uses the Ledger as the top limit with a Maximum aggregate. GetMinElevation mirrors
            // this with the Ledger base limit and a Minimum aggregate.
            return ChildBays.GetTopElevation(quantity?.GetBayFilter(), BayTopTarget.Ledger, MetricsAggregateFunction.Maximum);
        }
        public double GetMinElevation(MetricsQuantity quantity)
        {
            return ChildBays.GetBaseElevation(quantity?.GetBayFilter(), BayBaseTarget.Ledger, MetricsAggregateFunction.Minimum);
        }
        #endregion Reporting

        #region Static
        protected LayoutSides GetActualBracketSides()
        {
            // The first and last horizontals along the layout map to Left and Right, and the first
            // and last across it map to Front and Back. A platform bracket at both ends of
            // HorizontalsAlong gives Left|Right.
            var sides = LayoutSides.None;

            if (LayoutOptions.HorizontalsAlong.GetFirst().MaterialType == HorizontalTypes.PlatformBracket)
            {
                sides = sides.AddSides(LayoutSides.Left);
            }
            if (LayoutOptions.HorizontalsAlong.GetLast().MaterialType == HorizontalTypes.PlatformBracket)
            {
                sides = sides.AddSides(LayoutSides.Right);
            }
            if (LayoutOptions.HorizontalsAcross.GetFirst().MaterialType == HorizontalTypes.PlatformBracket)
            {
                sides = sides.AddSides(LayoutSides.Front);
            }
            if (LayoutOptions.HorizontalsAcross.GetLast().MaterialType == HorizontalTypes.PlatformBracket)
            {
                sides = sides.AddSides(LayoutSides.Back);
            }

            return sides;
        }
        protected MaterialLengthPair GetSideBracketMaterial(LayoutSides side, bool defaultMat = true)
        {
            // The fallback is the structure's own bracket material and size, or null when
            // defaultMat is false.
            MaterialLengthPair materialLength = defaultMat ? (MaterialLengthPair)(BracketMaterial, (FxValue?)BracketSize) : null;
            switch (side)
            {
                case LayoutSides.Front:
                    // Front and Back both take the first side bracket in HorizontalsAcross, and
                    // Left and Right both take the first in HorizontalsAlong.
                    return LayoutOptions.HorizontalsAcross.GetFirst(x => x.Material.IsSideBracket())?.GetMaterialLengthPair() ?? materialLength;
                case LayoutSides.Left:
                    return LayoutOptions.HorizontalsAlong.GetFirst(x => x.Material.IsSideBracket())?.GetMaterialLengthPair() ?? materialLength;
                case LayoutSides.Back:
                    return LayoutOptions.HorizontalsAcross.GetFirst(x => x.Material.IsSideBracket())?.GetMaterialLengthPair() ?? materialLength;
                case LayoutSides.Right:
                    return LayoutOptions.HorizontalsAlong.GetFirst(x => x.Material.IsSideBracket())?.GetMaterialLengthPair() ?? materialLength;
            }
            return materialLength;
        }

        /// <summary>
        /// Only Left and Right carry over. For example, Left|Front becomes Left, and Front or Back
        /// alone becomes None.
        /// </summary>
        protected internal static StructureSide ToPlacementSide(LayoutSides sides)
        {

            var sitePlacementSide = StructureSide.None;
            if (sides.HasFlag(LayoutSides.Left))
            {
                sitePlacementSide = sitePlacementSide.AddFlag(StructureSide.Left);
            }
            if (sides.HasFlag(LayoutSides.Right))
            {
                sitePlacementSide = sitePlacementSide.AddFlag(StructureSide.Right);
            }
            return sitePlacementSide;
        }
        protected internal static StructureSide ToPlacementSide(LayoutPlacement sides)
        {
            // A direct cast, so it relies on LayoutPlacement and StructureSide sharing underlying
            // values.
            return (StructureSide)sides;
        }
        #endregion
    }
}
