/*
 * Holds one scaffold model row in two forms: legacy per-setting columns, and a JSON string
 * (dbScafOptions) that is turned into a ModelOptions object. The lazy Options getter builds that
 * object from the JSON. For stored rows that have no JSON yet, it runs TransferLegacyData, which
 * copies the old columns into the options, serializes them and clears the nullable enum columns.
 * Most non-data properties read the options value first, then the legacy column, then
 * Settings.Default, and most of them write only into Options. Those setters change the in-memory
 * object without serializing it, so SaveOptions must be called before dbScafOptions reflects the
 * edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Ixrodor.Designer.Core;
using Newtonsoft.Json;
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    /// Only members marked DataMember take part in contract serialization. Options and the computed
    /// properties below travel solely through the dbScafOptions string.
    /// </summary>
    [DataContract]
    public class ScafModel : BaseEntityWithGuidId, IEntityWithSideOptions<ModelOptions>
    {
        /// <summary>
        /// Starts at 1, which NumLiftNodes treats as unset, so a fresh model reports the Settings
        /// count until a larger value is stored.
        /// </summary>
        [DataMember]
        public int NumLevelNodes { get; set; } = 1;
        /// <summary>
        /// Cache behind the lazy Options property; null means the next read rebuilds it from
        /// dbScafOptions.
        /// </summary>
        protected ModelOptions _Options;
        /// <summary>
        /// Public field without DataMember, so it is not part of the serialized contract.
        /// </summary>
        public eNodeType? NodeType;

        /// <summary>
        /// Leaves BasePoint and Elements null; InitData assigns them for a new model.
        /// </summary>
        public ScafModel() { }

        /// <summary>
        /// Prepares a brand-new model: assigns an origin point and an empty element list, then
        /// writes the Settings defaults into Options and serializes them.
        /// </summary>
        public void InitData()
        {
            // Assigned before Options is first read, because the Options getter compares BasePoint
            // when deciding whether to migrate legacy data.
            BasePoint = new ScafPoint(0, 0, 0);
            Elements = new List<ScafElement>();
            #region Init default properties
            // First read of Options in this method. The getter creates the options and caches them
            // in _Options, which the later lines and the SaveOptions call below depend on.
            Options.GetLayoutOptions().Length = Settings.Default.ScafLength;
            Options.GetLayoutOptions().Width = Settings.Default.ScafWidth;
            Options.GetLayoutOptions().Height = Settings.Default.ScafHeight;
            Options.GetLayoutOptions().SideOffset = Settings.Default.ScafStructureOffset;
            Options.NumLiftNodes = Settings.Default.NumLevelNodes;
            Options.VerticalOptions.NodeSpacing = Settings.Default.NodeCcDist;
            Options.VerticalOptions.BottomNodeDist = Settings.Default.BottomNodeDist;
            Options.VerticalOptions.TopNodeDist = Settings.Default.TopNodeDist;
            Options.VerticalOptions.DefaultMatSize = Settings.Default.DefaultVerticalPostSize;
            Options.VerticalOptions.StarterMatSize = Settings.Default.StarterVerticalPostSize;
            Options.VerticalOptions.BaseJackHeight = Settings.Default.JackHeight;
            Options.VerticalOptions.NumSillBoards = Settings.Default.NumSillBoards;
            Options.VerticalOptions.BaseJackType = Settings.Default.JackType;
            // Planking starts at level 1, the same value DeckStartLevel substitutes for a legacy
            // PlankStartLevel of 0.
            Options.GetDeckingOptions().PlankStartLevel = 1;
            Options.GetDeckingOptions().PlankedLevelsConfig = Settings.Default.PlankedLevels;
            Options.GetDeckingOptions().PlankType = Settings.Default.PlankType;
            Options.GetDeckingOptions().PlankDirection = Settings.Default.PlankDirection;
            Options.GetFallProtectionOptions().GuardrailType = Settings.Default.GuardrailType;
            Options.GetFallProtectionOptions().ToeboardType = Settings.Default.ToeboardType;
            // Ledgers go on the fixed set of all bay sides, while guardrail and vertical-brace
            // sides come from Settings strings converted by SetSides.
            Options.SideSettings.LedgerSides = Old_Defaults.AllBaySides;
            Options.SideSettings.GuardrailSides = GuardrailSides.SetSides(Settings.Default.GuardrailSides);
            Options.SideSettings.VerticalBraceSides = VerticalBraceSides.SetSides(Settings.Default.VerticalBraceSides);
            Options.SideOptions.GetLedgerOptions().MaterialType = eHorizontalType.Ledger;
            Options.GetFaceBracingOptions().LengthSpacing = Settings.Default.VerticalBraceSpacing;
            Options.GetFaceBracingOptions().BraceType = Settings.Default.VerticalBraceType;
            Options.GetFaceBracingOptions().BraceDirection = eDiagonalDirection.Forward;
            Options.GetTieSupportOptions().TieType = Settings.Default.TieType;
            Options.GetTieSupportOptions().HorizontalSpacing = Settings.Default.TieHorizonalSpacing;
            Options.GetTieSupportOptions().VerticalSpacing = Settings.Default.TieVerticalSpacing;
            Options.GetTieSupportOptions().WindowTieOpeningSize = Settings.Default.TieWindowSize;
            Options.GetTieSupportOptions().StartLevel = Settings.Default.TieStartLevel;
            Options.GetLoadingOptions().NumWorkingLevels = Settings.Default.NumWorkingLevels;
            // The Settings live load is a formula string evaluated in pascals; if evaluation
            // yields null, GetValueOrDefault stores 0.
            Options.GetLoadingOptions().UnitLiveLoad = FormulaHelper.Evaluate(Settings.Default.UnitLiveLoad_Metric, "Pa", "Pa").GetValueOrDefault();
            // Serializes the populated options into dbScafOptions; without this call the defaults
            // would exist only in memory.
            SaveOptions(_Options);
            #endregion
            // Computed after the defaults so the getters read the values just stored; e.g. a jack
            // height of 300 and a bottom node distance of 150 give 450. It is written to
            // Transform.BaseZ after the save above, so dbScafOptions holds it only after a later
            // SaveOptions call.
            BaseElevation = BaseJackHeight + LowerNodeDist;
        }

        /// <summary>
        /// Copies the other model's serialized options plus its design spec, corner type and system
        /// ID. Geometry, elements and the other legacy columns are not copied.
        /// </summary>
        public ScafModel(ScafModel other) : this()
        {
            // Only the serialized text is shared; this model's options object is built from it on
            // the first read of Options.
            dbScafOptions = other.dbScafOptions;
            // Keeps Options lazy, so the first read rebuilds it from the copied JSON.
            _Options = null;
            DesignSpecs = other.DesignSpecs;
            // Goes through the CornerType getter on other, so a value held only in other's options
            // ends up in this model's dbCornerType column.
            CornerType = other.CornerType;
            ScafSystemID = other.ScafSystemID;
        }

        #region Data Saved to DB
        [DataMember]
        public virtual ScafPoint BasePoint { get; set; }
        [DataMember]
        public Guid? GroupID { get; set; }
        [DataMember]
        public double Angle { get; set; } //Not Editable in GUI
        [DataMember]
        public int Index { get; set; }
        [DataMember]
        public bool Invisible { get; set; }
        [DataMember]
        public int NumSillBoards { get; set; } //Not Editable (1 row)
        [DataMember]
        public Guid? ScaffoldID { get; set; }
        [DataMember]
        public string ScafSystemID { get; set; } //Not Editable
        [DataMember]
        public double Length { get; set; } //Not Editable
        [DataMember]
        public double Width { get; set; } //Not Editable
        [DataMember]
        public double Height { get; set; } //Not Editable
        [DataMember]
        public double? ActualLength { get; set; } //Not Editable
        [DataMember]
        public double? ActualWidth { get; set; } //Not Editable
        [DataMember]
        public double? ActualHeight { get; set; } //Not Editable
        [DataMember]
        public int? NumBaysLong { get; set; } //Not Editable
        [DataMember]
        public int? NumBaysWide { get; set; } //Not Editable
        [DataMember]
        public int? NumBaysHigh { get; set; } //Not Editable
        [DataMember]
        public int? NumNodesHigh { get; set; } //Not Editable
        [DataMember]
        public bool IsRound { get; set; } //Not Editable
        [DataMember]
        public double? CriticalLegLoad { get; set; } //Not Editable
        [DataMember]
        public double ScrewJackHeight { get; set; }
        [DataMember]
        public double? HeaderHeight { get; set; } //Not Editable
        [DataMember]
        public int NumLadderRuns { get; set; } //Not Editable
        [DataMember]
        public double LadderGroundOffset { get; set; } //Not Editable
        [DataMember]
        public bool AlternateVerticalPosts { get; set; } //Not Editable
        [DataMember]
        public Guid? VisShapeUId { get; set; }
        [DataMember]
        public double DefaultTBSize { get; set; }
        [DataMember]
        public double DefaultLRSize { get; set; }
        [DataMember]
        public double DefaultVerticalPostSize { get; set; }
        [DataMember]
        public double StartVerticalPostSize { get; set; }
        [DataMember]
        public double LadderAboveDeckDist { get; set; }
        [DataMember]
        public double LadderStartOffset { get; set; }
        [DataMember]
        public double LadderCageStartHeight { get; set; }
        [DataMember]
        public double? Offset { get; set; }
        [DataMember]
        public int NumUsableDecks { get; set; }
        [DataMember]
        public double? UnitLiveLoad { get; set; }
        [DataMember]
        public int PlankStartLevel { get; set; }
        [DataMember]
        public double NodeCcDist { get; set; }
        [DataMember]
        public double BottomNodeDist { get; set; }
        [DataMember]
        public double TopNodeDist { get; set; }
        [DataMember]
        public double PinHeight { get; set; }
        [DataMember]
        public double DefaultBracketSize { get; set; }
        [DataMember]
        public int? dbBracketConfig { get; set; }
        [DataMember]
        public int? dbCornerType { get; set; }
        [DataMember]    
        public int dbScafType { get; set; }
        [DataMember]
        public int dbDesignSpecs { get; set; }
        [DataMember]
        public int dbScrewJackType { get; set; }
        /// <summary>
        /// Json.NET writes members in ascending Order, so -2 places the options blob ahead of
        /// members with no explicit order.
        /// </summary>
        [DataMember]
        [JsonProperty(Order = -2)]
        public string dbScafOptions { get; set; }
        [DataMember]
        public int? dbHeaderType { get; set; }
        [DataMember]
        public int? dbLadderRunConfig { get; set; }
        [DataMember]
        public int? dbLadderMaterial { get; set; }
        [DataMember]
        public int? dbLadderRunAlternating { get; set; }
        [DataMember]
        public int? dbLadderRunAddOn { get; set; }
        [DataMember]
        public double? dbExternalLadderEntranceSize { get; set; }
        [DataMember]
        public double? dbInternalLadderEntranceSize { get; set; }
        [DataMember]
        public double? dbInternalLadderEntranceWidth { get; set; }
        [DataMember]
        public int? dbExternalLadderEntranceType { get; set; }
        [DataMember]
        public int? dbInternalLadderEntranceType { get; set; }
        [DataMember]
        public int? dbPlankType { get; set; }
        [DataMember]
        public int? dbPlankDirection { get; set; }
        [DataMember]
        public int? dbPlankedLevelsConfig { get; set; }
        [DataMember]
        public int? dbGuardrailType { get; set; }
        [DataMember]
        public int? dbToeboardType { get; set; }
        [DataMember]
        public int? dbGuardrailSides { get; set; }
        [DataMember]
        public int? dbToeboardSides { get; set; }
        [DataMember]
        public int? dbVerticalBraceSides { get; set; }
        [DataMember]
        public int? dbHorizontalBraceConfig { get; set; }
        [DataMember]
        public int? dbVerticalBraceSpacing { get; set; }
        [DataMember]
        public bool? VerticalBraceAtEnd { get; set; }
        [DataMember]
        public bool? VerticalBraceInside { get; set; }
        [DataMember]
        public int? dbTieSides { get; set; }
        [DataMember]
        public int? dbTieHorizontalSpacing { get; set; }
        [DataMember]
        public int? dbTieVerticalSpacing { get; set; }
        [DataMember]
        public int? TieStartLevel { get; set; }
        [DataMember]
        public int? dbTieType { get; set; }
        [DataMember]
        public double? TieWindowSize { get; set; }
        #endregion

        #region Navigation Properties
        /// <summary>
        /// Navigation properties carry no DataMember, so they are left out of the serialized
        /// contract.
        /// </summary>
        public virtual Scaffold Scaffold { get; set; }
        public virtual ScafAssembly Assembly { get; set; }
        /// <summary>
        /// Holds every kind of element; the typed views further down filter it with OfType each
        /// time they are enumerated.
        /// </summary>
        public virtual ICollection<ScafElement> Elements { get; set; }
        #endregion

        #region Non-Data
        /// <summary>
        /// Lazily builds ModelOptions from dbScafOptions and decides, each time the cache is
        /// filled, whether the row needs legacy migration.
        /// </summary>
        public virtual ModelOptions Options
        {
            get
            {
                if (_Options == null)
                {
                    // Deserializes or creates the options from dbScafOptions, passing the runtime
                    // type name, so a subclass passes its own name.
                    _Options = BaseOptions.GetOrCreateOptions<ModelOptions>(dbScafOptions, GetType().Name, null);
                    // A null result leaves _Options null, so the next read tries again.
                    if (_Options != null)
                    {
                        // _Options is assigned before migration, so the property getters called
                        // inside TransferLegacyData see this instance instead of re-entering this
                        // block. Migration runs only for a stored row (non-empty ID) whose base
                        // point differs from a default ScafPoint and which has no JSON yet.
                        // Otherwise side settings are read from this model through GetSideSetting.
                        if (ID != Guid.Empty && BasePoint != new ScafPoint() && dbScafOptions.IsNullOrEmpty())
                        {
                            TransferLegacyData();
                        }
                        else { _Options.GetSideSetting(this); }
                        // Persists newly created options when the column is still empty. After a
                        // migration SaveOptions has normally filled the column already, so this
                        // step does not repeat.
                        if (dbScafOptions.IsNullOrEmpty()) { SaveOptions(_Options); }
                    }
                }
                return _Options;
            }
            // Assigning a whole options object serializes it immediately, unlike the individual
            // property setters.
            set
            {
                _Options = value;
                if (_Options != null)
                {
                    SaveOptions(_Options);
                }
                else
                {
                    // Assigning null clears the JSON, so the next read rebuilds options from an
                    // empty column.
                    dbScafOptions = null;
                }
            }
        }

        /// <summary>
        /// Shortcut to the placement data stored inside Options; StartPoint, Rotation and
        /// BaseElevation all go through it.
        /// </summary>
        public TransformOptions Transform
        {
            get { return Options.Transform; }
            set { Options.Transform = value; }
        }

        /// <summary>
        /// Writes the given options to dbScafOptions; null is ignored and the previous JSON stays.
        /// </summary>
        public void SaveOptions(ModelOptions options)
        {
            if (options != null)
            {
                dbScafOptions = options.ToJson();
            }
        }

        /// <summary>
        /// Persists the cached options. Call it after using the property setters, which change only
        /// the in-memory object; it does nothing while _Options is null.
        /// </summary>
        public void SaveOptions()
        {
            SaveOptions(_Options);
        }

        public List<eScafUnitType> ExcludedScafUnits
        {
            // When no options exist, a new empty list is returned each time, so adding to it
            // stores nothing; assign through the setter instead.
            get => Options?.ExcludedScafUnits ?? new List<eScafUnitType>();
            set => Options.ExcludedScafUnits = value;
        }

        public bool IsExcludedFromScafUnit(eScafUnitType unitType)
        {
            return ExcludedScafUnits.Contains(unitType);
        }

        public virtual ScafPoint StartPoint
        {
            // Prefers the options transform and falls back to the legacy BasePoint column when the
            // transform is null.
            get { return Transform?.BasePoint ?? BasePoint; }
            set { Transform.BasePoint = value; }
        }

        public virtual double Rotation
        {
            // Falls back to the legacy Angle column when the transform is null.
            get { return Transform?.Rotation ?? Angle; }
            set { Transform.Rotation = value; }
        }

        public eBracketConfig BracketConfig
        {
            // Three-step fallback: the options value, then the legacy column cast to the enum,
            // then the Settings default.
            get { return Options?.SideBracketConfig ?? (eBracketConfig?)dbBracketConfig ?? Settings.Default.BracketLocations; }
            set { Options.SideBracketConfig = value; }
        }

        public eCornerType CornerType
        {
            // Unlike most properties, the legacy column wins over the options here, and the setter
            // writes only dbCornerType. TransferLegacyData moves the column into the options and
            // nulls it, after which the options value is returned.
            get { return (eCornerType?)dbCornerType ?? Options?.CornerType ?? default; }
            set { dbCornerType = (int)value; }
        }

        public eDesignSpecs DesignSpecs
        {
            get { return (eDesignSpecs)dbDesignSpecs; }
            set { dbDesignSpecs = (int)value; }
        }

        public double? SideOffset
        {
            // A missing options section falls back to the legacy Offset and then to 0, so the
            // value read is never null.
            get { return Options?.LayoutOptions?.SideOffset ?? Offset ?? 0; }
            set { Options.GetLayoutOptions().SideOffset = value; }
        }

        public int Loading_UsableDecks
        {
            get
            {
                // A legacy value of 0 counts as unset. With no options value, NumUsableDecks 0
                // returns the Settings default, while NumUsableDecks 3 returns 3.
                if (Options?.LoadingOptions?.NumWorkingLevels != null) { return Options.LoadingOptions.NumWorkingLevels.Value; }
                else if (NumUsableDecks == 0) { return Settings.Default.NumWorkingLevels; }
                else { return NumUsableDecks; }
            }
            set { Options.GetLoadingOptions().NumWorkingLevels = value; }
        }

        public double? LiveUnitLoad
        {
            get
            {
                // Order is the options value, then the legacy column, then the Settings formula
                // evaluated in pascals (0 if it evaluates to null).
                if (Options?.LoadingOptions?.UnitLiveLoad != null) { return Options.LoadingOptions.UnitLiveLoad; }
                else if (UnitLiveLoad != null) { return UnitLiveLoad; }
                else { return FormulaHelper.Evaluate(Settings.Default.UnitLiveLoad_Metric, "Pa", "Pa").GetValueOrDefault(); }
            }
            set { Options.GetLoadingOptions().UnitLiveLoad = value; }
        }

        public double Ladder_AboveDeckDist
        {
            get
            {
                // Same pattern as the other ladder and vertical properties: an options value wins,
                // a legacy 0 means unset and yields the Settings default, and any other legacy
                // value is returned as is.
                if (Options?.LadderRunOptions?.AboveDeckDist != null) { return Options.LadderRunOptions.AboveDeckDist.Value; }
                else if (LadderAboveDeckDist == 0) { return Settings.Default.LadderAboveDeckDistVertical; }
                else { return LadderAboveDeckDist; }
            }
            set { Options.GetLadderRunOptions().AboveDeckDist = value; }
        }

        public double Ladder_StartOffset
        {
            get
            {
                if (Options?.LadderRunOptions?.DeckStartOffset != null) { return Options.LadderRunOptions.DeckStartOffset.Value; }
                else if (LadderStartOffset == 0) { return Settings.Default.LadderStartOffset; }
                else { return LadderStartOffset; }
            }
            set { Options.GetLadderRunOptions().DeckStartOffset = value; }
        }

        public double Ladder_CageStartHeight
        {
            get
            {
                if (Options?.LadderRunOptions?.LadderCageStartHeight != null) { return Options.LadderRunOptions.LadderCageStartHeight.Value; }
                else if (LadderCageStartHeight == 0) { return Settings.Default.LadderCageStartHeight; }
                else { return LadderCageStartHeight; }
            }
            set { Options.GetLadderRunOptions().LadderCageStartHeight = value; }
        }

        public double VerticalPinExtension
        {
            get
            {
                if (Options?.VerticalOptions?.PinExtension != null) { return Options.VerticalOptions.PinExtension.Value; }
                else if (PinHeight == 0) { return Settings.Default.VerticalPinHeight; }
                else { return PinHeight; }
            }
            set { Options.VerticalOptions.PinExtension = value; }
        }

        public double NodeSpacing
        {
            get
            {
                // With nothing stored, the spacing depends on the system: SEMI gives 494 and any
                // other system gives 500.
                if (Options?.VerticalOptions?.NodeSpacing != null) { return Options.VerticalOptions.NodeSpacing.Value; }
                else if (NodeCcDist == 0) { return ScafSysId == eScafSystemID.SEMI ? 494 : 500; }
                else { return NodeCcDist; }
            }
            set { Options.VerticalOptions.NodeSpacing = value; }
        }

        public double LowerNodeDist
        {
            get
            {
                if (Options?.VerticalOptions?.BottomNodeDist != null) { return Options.VerticalOptions.BottomNodeDist.Value; }
                else if (BottomNodeDist == 0) { return Settings.Default.BottomNodeDist; }
                else { return BottomNodeDist; }
            }
            set { Options.VerticalOptions.BottomNodeDist = value; }
        }

        public double UpperNodeDist
        {
            get
            {
                if (Options?.VerticalOptions?.TopNodeDist != null) { return Options.VerticalOptions.TopNodeDist.Value; }
                else if (TopNodeDist == 0) { return Settings.Default.TopNodeDist; }
                else { return TopNodeDist; }
            }
            set { Options.VerticalOptions.TopNodeDist = value; }
        }

        public double BaseJackHeight
        {
            get
            {
                // Reads the legacy ScrewJackHeight column. BaseElevation defaults and
                // GroundElevation both depend on this value.
                if (Options?.VerticalOptions?.BaseJackHeight != null) { return Options.VerticalOptions.BaseJackHeight.Value; }
                else if (ScrewJackHeight == 0) { return Settings.Default.JackHeight; }
                else { return ScrewJackHeight; }
            }
            set { Options.VerticalOptions.BaseJackHeight = value; }
        }

        public int NumSoleBoards
        {
            // No Settings fallback: without an options value, the legacy NumSillBoards is returned
            // even when it is 0.
            get => Options?.VerticalOptions?.NumSillBoards ?? NumSillBoards;
            set => Options.VerticalOptions.NumSillBoards = value;
        }

        public eJackType JackType
        {
            get
            {
                // The legacy dbScrewJackType column is not nullable, so 0 is its only unset marker
                // and yields Settings.Default.JackType.
                if (Options?.VerticalOptions?.BaseJackType != null) { return Options.VerticalOptions.BaseJackType.Value; }
                else if (dbScrewJackType == 0) { return Settings.Default.JackType; }
                else { return (eJackType)dbScrewJackType; }
            }
            set { Options.VerticalOptions.BaseJackType = value; }
        }

        public eHeaderType HeaderType
        {
            get
            {
                // Here the unset marker is null rather than 0, so a stored 0 is cast to the enum
                // as is.
                if (Options?.VerticalOptions?.HeaderType != null) { return Options.VerticalOptions.HeaderType.Value; }
                else if (dbHeaderType == null) { return Settings.Default.HeaderType; }
                else { return (eHeaderType)dbHeaderType; }
            }
            set { Options.VerticalOptions.HeaderType = value; }
        }

        public double CasterSize
        {
            get => Options?.VerticalOptions?.CasterSize ?? Settings.Default.CasterWheelSize;
            set => Options.VerticalOptions.CasterSize = value;
        }

        public double HeaderExtension
        {
            get
            {
                // There is no legacy column for this setting; without an options value the
                // Settings header extension applies.
                if (Options?.VerticalOptions?.TopJackHeight != null) { return Options.VerticalOptions.TopJackHeight.Value; }
                return Settings.Default.HeaderExtension;
            }
            set => Options.VerticalOptions.TopJackHeight = value;
        }

        public bool UseDeckAdapter
        {
            get
            {
                if (Options?.VerticalOptions?.UseDeckAdapter != null) { return Options.VerticalOptions.UseDeckAdapter.Value; }
                return Settings.Default.UseDeckAdapter;
            }
            set => Options.VerticalOptions.UseDeckAdapter = value;
        }

        public bool SpigotLessVerticalAtTop
        {
            get
            {
                if (Options?.VerticalOptions?.SpigotLessVerticalAtTop != null) { return Options.VerticalOptions.SpigotLessVerticalAtTop.Value; }
                return Settings.Default.SpigotLessVerticalAtTop;
            }
            set => Options.VerticalOptions.SpigotLessVerticalAtTop = value;
        }

        public int DeckStartLevel
        {
            get
            {
                if (Options?.DeckingOptions?.PlankStartLevel != null) { return Options.DeckingOptions.PlankStartLevel.Value; }
                // A legacy 0 maps to level 1, matching the start level InitData writes for new
                // models.
                if (PlankStartLevel == 0) { return 1; }
                else { return PlankStartLevel; }
            }
            set { Options.GetDeckingOptions().PlankStartLevel = value; }
        }

        public ePlankType PlankType
        {
            get
            {
                if (Options?.DeckingOptions?.PlankType != null) { return Options.DeckingOptions.PlankType.Value; }
                else if (dbPlankType == null) { return Settings.Default.PlankType; }
                else { return (ePlankType)dbPlankType; }
            }
            set { Options.GetDeckingOptions().PlankType = value; }
        }

        public eDirection PlankDirection
        {
            get
            {
                // No Settings fallback: a null legacy column becomes the enum value 0.
                if (Options?.DeckingOptions?.PlankDirection != null) { return Options.DeckingOptions.PlankDirection.Value; }
                else { return (eDirection)dbPlankDirection.GetValueOrDefault(); }
            }
            set { Options.GetDeckingOptions().PlankDirection = value; }
        }

        public ePlankedLevels PlankedLevelsConfig
        {
            get
            {
                if (Options?.DeckingOptions?.PlankedLevelsConfig != null) { return Options.DeckingOptions.PlankedLevelsConfig.Value; }
                else { return (ePlankedLevels)dbPlankedLevelsConfig.GetValueOrDefault(); }
            }
            set { Options.GetDeckingOptions().PlankedLevelsConfig = value; }
        }

        public eHorizontalType LedgerType
        {
            get
            {
                // Falls back to RunnerMatType, so ledgers follow the runner material unless a
                // ledger material is set.
                if (Options?.SideOptions?.LedgerOptions?.MaterialType != null) { return Options.SideOptions.LedgerOptions.MaterialType.Value; }
                else { return RunnerMatType; }
            }
            set { Options.SideOptions.LedgerType = value; }
        }

        public eGuardrailType GuardrailType
        {
            get
            {
                if (Options?.FallProtectionOptions?.GuardrailType != null) { return Options.FallProtectionOptions.GuardrailType.Value; }
                else if (dbGuardrailType == null) { return Settings.Default.GuardrailType; }
                else { return (eGuardrailType)dbGuardrailType; }
            }
            set { Options.GetFallProtectionOptions().GuardrailType = value; }
        }

        public eGuardrailType TopLevelGuardrailType
        {
            // Falls back to GuardrailType when the top-level section or its guardrail type is
            // null.
            get => Options?.TopLevelOptions?.FallProtectionOptions?.GuardrailType ?? GuardrailType;
            set
            {
                // Storing None becomes null, so the top level then inherits GuardrailType through
                // the getter and reads back that type rather than None.
                Options.GetTopLevelOptions().GetFallProtectionOptions().GuardrailType = value == eGuardrailType.None ? (eGuardrailType?)null : value;
            }
        }

        public eHorizontalType GuardrailMaterialType
        {
            get
            {
                // Chain of fallbacks: guardrail material, then LedgerType, then RunnerMatType,
                // then the Settings runner material.
                if (Options?.SideOptions?.GuardrailOptions?.MaterialType != null) { return Options.SideOptions.GuardrailOptions.MaterialType.Value; }
                else { return LedgerType; }
            }
            set { Options.SideOptions.GuardrailMaterialType = value; }
        }

        public eSide GuardrailSides
        {
            get
            {
                if (Options?.SideSettings?.GuardrailSides != null) { return Options.SideSettings.GuardrailSides.Value; }
                if (dbGuardrailSides != null) { return (eSide)dbGuardrailSides; }
                // The Settings value is a string, converted to side flags by StringToEnum.
                return xExtensions.StringToEnum(Settings.Default.GuardrailSides);
            }
            set { Options.SideSettings.GuardrailSides = value; }
        }

        public eToeboardType ToeboardType
        {
            get
            {
                if (Options?.FallProtectionOptions?.ToeboardType != null) { return Options.FallProtectionOptions.ToeboardType.Value; }
                else if (dbToeboardType == null) { return Settings.Default.ToeboardType; }
                else { return (eToeboardType)dbToeboardType; }
            }
            set { Options.GetFallProtectionOptions().ToeboardType = value; }
        }

        public eSide ToeboardSides
        {
            get
            {
                if (Options?.SideSettings?.ToeboardSides != null) { return Options.SideSettings.ToeboardSides.Value; }
                if (dbToeboardSides != null) { return (eSide)dbToeboardSides; }
                // With no toeboard setting at all, toeboards follow the guardrail sides.
                return GuardrailSides;
            }
            set { Options.SideSettings.ToeboardSides = value; }
        }

        public eSide VerticalBraceSides
        {
            get
            {
                if (Options?.SideSettings?.VerticalBraceSides != null) { return Options.SideSettings.VerticalBraceSides.Value; }
                if (dbVerticalBraceSides != null) { return (eSide)dbVerticalBraceSides; }
                return xExtensions.StringToEnum(Settings.Default.VerticalBraceSides);
            }
            set { Options.SideSettings.VerticalBraceSides = value; }
        }

        public eHorizontalBraceConfig HorizontalBraceConfig
        {
            get
            {
                if (Options?.PlanBraceOptions?.PlanBraceConfig != null) { return Options.PlanBraceOptions.PlanBraceConfig.Value; }
                else if (dbHorizontalBraceConfig == null) { return Settings.Default.HorizontalBraceConfig; }
                else { return (eHorizontalBraceConfig)dbHorizontalBraceConfig; }
            }
            set { Options.GetPlanBracingOptions().PlanBraceConfig = value; }
        }

        public eHorizontalSpacing VerticalBraceSpacing
        {
            get
            {
                if (Options?.FaceBraceOptions?.LengthSpacing != null) { return Options.FaceBraceOptions.LengthSpacing.Value; }
                else if (dbVerticalBraceSpacing == null) { return Settings.Default.VerticalBraceSpacing; }
                else { return (eHorizontalSpacing)dbVerticalBraceSpacing; }
            }
            set { Options.GetFaceBracingOptions().LengthSpacing = value; }
        }

        public eBraceType VerticalBraceType
        {
            get
            {
                if (Options?.FaceBraceOptions?.BraceType != null) { return Options.FaceBraceOptions.BraceType.Value; }
                else { return Settings.Default.VerticalBraceType; }
            }
            set { Options.GetFaceBracingOptions().BraceType = value; }
        }

        public eSide TieSides
        {
            get
            {
                // No Settings fallback: a null legacy column becomes side value 0.
                if (Options?.SideSettings?.TieSides != null) { return Options.SideSettings.TieSides.Value; }
                else { return (eSide)dbTieSides.GetValueOrDefault(); }
            }
            set { Options.SideSettings.TieSides = value; }
        }

        public eHorizontalSpacing TieHorizontalSpacing
        {
            get
            {
                if (Options?.TieSupportOptions?.HorizontalSpacing != null) { return Options.TieSupportOptions.HorizontalSpacing.Value; }
                else if (dbTieHorizontalSpacing == null) { return Settings.Default.TieHorizonalSpacing; }
                else { return (eHorizontalSpacing)dbTieHorizontalSpacing; }
            }
            set { Options.GetTieSupportOptions().HorizontalSpacing = value; }
        }

        public eVerticalSpacing TieVerticalSpacing
        {
            get
            {
                if (Options?.TieSupportOptions?.VerticalSpacing != null) { return Options.TieSupportOptions.VerticalSpacing.Value; }
                else if (dbTieVerticalSpacing == null) { return Settings.Default.TieVerticalSpacing; }
                else { return (eVerticalSpacing)dbTieVerticalSpacing; }
            }
            set { Options.GetTieSupportOptions().VerticalSpacing = value; }
        }

        public eTieType TieType
        {
            get
            {
                if (Options?.TieSupportOptions?.TieType != null) { return Options.TieSupportOptions.TieType.Value; }
                else if (dbTieType == null) { return Settings.Default.TieType; }
                else { return (eTieType)dbTieType; }
            }
            set { Options.GetTieSupportOptions().TieType = value; }
        }

        public int TieStartLevelIndex
        {
            // Order is the options start level, then the legacy TieStartLevel, then Settings.
            get => Options?.TieSupportOptions?.StartLevel ?? TieStartLevel ?? Settings.Default.TieStartLevel;
            set => Options.GetTieSupportOptions().StartLevel = value;
        }

        public int NumLiftNodes
        {
            get
            {
                if (Options?.NumLiftNodes != null) { return Options.NumLiftNodes.Value; }
                // A legacy count of 1 or less is treated as unset; e.g. NumLevelNodes 1 returns
                // the Settings count, while NumLevelNodes 3 returns 3.
                if (NumLevelNodes <= 1) { return Settings.Default.NumLevelNodes; }
                else { return NumLevelNodes; }
            }
            set { Options.NumLiftNodes = value; }
        }

        public double RunnerSize
        {
            get
            {
                // RunnerSize and BearerSize read the legacy DefaultTBSize and DefaultLRSize
                // columns respectively, with 0 meaning unset.
                if (Options?.LayoutOptions?.RunnerSize != null) { return Options.LayoutOptions.RunnerSize.Value; }
                else if (DefaultTBSize == 0) { return Settings.Default.DefaultTBSize; }
                else { return DefaultTBSize; }
            }
            set { Options.GetLayoutOptions().RunnerSize = value; }
        }

        public double BearerSize
        {
            get
            {
                if (Options?.LayoutOptions?.BearerSize != null) { return Options.LayoutOptions.BearerSize.Value; }
                else if (DefaultLRSize == 0) { return Settings.Default.DefaultLRSize; }
                else { return DefaultLRSize; }
            }
            set { Options.GetLayoutOptions().BearerSize = value; }
        }

        public eHorizontalType RunnerMatType
        {
            get
            {
                // There is no legacy column; the Settings material applies when the options lack
                // one.
                if (Options?.LayoutOptions?.RunnerMatType != null)
                {
                    return Options.LayoutOptions.RunnerMatType.Value;
                }
                else { return Settings.Default.RunnerMatType; }
            }
            set { Options.GetLayoutOptions().RunnerMatType = value; }
        }

        public eHorizontalType BearerMatType
        {
            get
            {
                if (Options?.LayoutOptions?.BearerMatType != null) { return Options.LayoutOptions.BearerMatType.Value; }
                else { return Settings.Default.BearerMatType; }
            }
            set { Options.GetLayoutOptions().BearerMatType = value; }
        }

        public double BracketSize
        {
            get
            {
                if (Options?.LayoutOptions?.BracketSize != null) { return Options.LayoutOptions.BracketSize.Value; }
                else if (DefaultBracketSize == 0) { return Settings.Default.DefaultBracketSize; }
                else { return DefaultBracketSize; }
            }
            set { Options.GetLayoutOptions().BracketSize = value; }
        }

        public double DefaultVerticalSize
        {
            get
            {
                if (Options?.VerticalOptions?.DefaultMatSize != null) { return Options.VerticalOptions.DefaultMatSize.Value; }
                else if (DefaultVerticalPostSize == 0) { return Settings.Default.DefaultVerticalPostSize; }
                else { return DefaultVerticalPostSize; }
            }
            set { Options.VerticalOptions.DefaultMatSize = value; }
        }

        public double StarterVerticalSize
        {
            get
            {
                if (Options?.VerticalOptions?.StarterMatSize != null) { return Options.VerticalOptions.StarterMatSize.Value; }
                else if (StartVerticalPostSize == 0) { return Settings.Default.StarterVerticalPostSize; }
                else { return StartVerticalPostSize; }
            }
            set { Options.VerticalOptions.StarterMatSize = value; }
        }

        public int NumGuardrailNodes
        {
            get
            {
                // Uses the guardrail type's numeric value as the node count, raised to at least 2;
                // e.g. a value of 1 gives 2, and a value of 3 gives 3.
                int actualNodes = (int)GuardrailType;
                return actualNodes < 2 ? 2 : actualNodes;
            }
        }

        public double BaseElevation
        {
            // Reads the Z of StartPoint but writes Transform.BaseZ; with a null transform the
            // getter uses the legacy BasePoint's Z.
            get { return StartPoint.Z; }
            set { Transform.BaseZ = value; }
        }

        public double GroundElevation
        {
            // E.g. a base elevation of 450, a jack of 300 and a bottom node distance of 150 give
            // 0. That is the result InitData and InitScafSystem produce by setting BaseElevation
            // to the sum of the last two.
            get { return BaseElevation - BaseJackHeight - LowerNodeDist; }
        }

        public double LevelHeight
        {
            // Height of one lift: node spacing times nodes per lift, e.g. 500 × 4 = 2000.
            get { return NodeSpacing * NumLiftNodes; }
        }

        public bool HasBaseCollar
        {
            // Without a stored flag, a collar is assumed whenever FirstNodeDist differs exactly
            // from LowerNodeDist. E.g. spacing 500 minus a top distance of 100 gives 400, so a
            // lower distance of 400 means no collar.
            get => Options?.VerticalOptions?.UseBaseCollar ?? !FirstNodeDist.Equals(LowerNodeDist);
        }

        public double FirstNodeDist
        {
            get { return NodeSpacing - UpperNodeDist; }
        }

        public IEnumerable<ScafStructure> Structures
        {
            // These typed views filter Elements lazily, so each enumeration sees the collection's
            // current contents.
            get { return Elements.OfType<ScafStructure>(); }
        }

        public IEnumerable<ScafBay> Bays
        {
            get { return Elements.OfType<ScafBay>(); }
        }

        public IEnumerable<ScafBayLevel> BayLevels
        {
            get { return Elements.OfType<ScafBayLevel>(); }
        }

        public IEnumerable<ScafBayLevel> ActiveBayLevels
        {
            // Leaves out levels flagged Skip.
            get { return Elements.OfType<ScafBayLevel>().Where(x => !x.Skip); }
        }

        public IEnumerable<PanelOptions> AllPanels
        {
            // Union drops duplicates by PanelOptions equality, so a panel reached from both a bay
            // and a bay level appears once.
            get { return BayPanels.Union(LevelPanels); }
        }

        public IEnumerable<PanelOptions> BayPanels
        {
            get { return Bays.SelectMany(x => x.GetAllPanelOptions()); }
        }

        public IEnumerable<PanelOptions> LevelPanels
        {
            get { return BayLevels.SelectMany(x => x.GetAllPanelOptions()); }
        }

        public IEnumerable<ScafBayPanel> OldPanels
        {
            // Elements of the ScafBayPanel type, separate from the PanelOptions gathered by
            // BayPanels and LevelPanels.
            get { return Elements.OfType<ScafBayPanel>(); }
        }
        public IEnumerable<ScafNode> Nodes
        {
            get { return Elements.OfType<ScafNode>(); }
        }

        public IEnumerable<ScafVertical> Verticals
        {
            get { return Elements.OfType<ScafVertical>(); }
        }

        public IEnumerable<ScafLadderRun> LadderRuns
        {
            get { return Elements.OfType<ScafLadderRun>(); }
        }

        public eScafSystemID ScafSysId
        {
            // A null or empty ScafSystemID maps to enum value 0; otherwise the text is parsed by
            // name. The setter stores the enum name that EnumParse reads back.
            get {return (!ScafSystemID.IsNullOrEmpty()) ?ScafSystemID.EnumParse<eScafSystemID>():0; }
            set { ScafSystemID = value.ToString(); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Copies one system's node and ladder dimensions into Options through the property
        /// setters. BaseElevation is recomputed last because it depends on the lower node distance
        /// just written. Nothing is serialized here; call SaveOptions to persist.
        /// </summary>
        public void InitScafSystem(ScafSystem scafSys)
        {
            ScafSystemID = scafSys.ID;
            NodeSpacing = scafSys.NodeCcDist;
            LowerNodeDist = scafSys.BottomNodeDist;
            UpperNodeDist = scafSys.TopNodeDist;
            VerticalPinExtension = scafSys.PinHeight;
            Ladder_AboveDeckDist = scafSys.LadderAboveDeckDist;
            Ladder_StartOffset = scafSys.LadderStartOffset;
            Ladder_CageStartHeight = scafSys.LadderCageStartHeight;
            BaseElevation = BaseJackHeight + LowerNodeDist;
        }
        /// <summary>
        /// Moves a row that has no JSON into ModelOptions. It relies on _Options already being
        /// assigned, because the accessors it calls read Options. Computed sources such as
        /// JackType, PlankType and GuardrailSides apply their legacy and Settings fallbacks, while
        /// raw columns are copied directly.
        /// </summary>
        private void TransferLegacyData()
        {
            //InitialData
            _Options.GetSideSetting(this);
            // Only a base point differing from a default ScafPoint and a non-zero angle are
            // copied, so default values are not written into the transform.
            if (BasePoint != new ScafPoint()) { _Options.Transform.BasePoint = BasePoint; }
            if (Angle != 0) { _Options.Transform.Rotation = Angle; }

            // The index is copied unconditionally; Invisible is copied only when true.
            _Options.Transform.Index = Index;
            if (Invisible) { _Options.Invisible3D = Invisible; }

            // LayoutOptions
            _Options.GetLayoutOptions().Length = Length;
            // Raw legacy layout columns are copied as stored.
            _Options.GetLayoutOptions().Width = Width;
            _Options.GetLayoutOptions().Height = Height;
            _Options.GetLayoutOptions().SideOffset = Offset;
            _Options.GetLayoutOptions().RunnerSize = DefaultTBSize;
            _Options.GetLayoutOptions().BearerSize = DefaultLRSize;
            _Options.GetLayoutOptions().BracketSize = DefaultBracketSize;
            // Vertical
            _Options.VerticalOptions.NodeSpacing = NodeCcDist;
            _Options.VerticalOptions.TopNodeDist = TopNodeDist;
            _Options.VerticalOptions.BottomNodeDist = BottomNodeDist;
            _Options.VerticalOptions.BaseJackHeight = ScrewJackHeight;
            _Options.VerticalOptions.NumSillBoards = NumSoleBoards;
            _Options.VerticalOptions.BaseJackType = JackType;
            _Options.VerticalOptions.StarterMatSize = StartVerticalPostSize;
            _Options.VerticalOptions.DefaultMatSize = DefaultVerticalPostSize;
            // Evaluated after the node distances above are in the options, so unless a
            // UseBaseCollar value already exists, HasBaseCollar compares the transferred spacing,
            // top and bottom distances.
            _Options.VerticalOptions.UseBaseCollar = HasBaseCollar;
            // A count of 1 or less is left out, consistent with NumLiftNodes treating it as unset.
            if (NumLevelNodes > 1) { _Options.SideOptions.NumLiftNodes = NumLevelNodes; }

            //DeckingOptions
            _Options.GetDeckingOptions().PlankStartLevel = PlankStartLevel;
            // These getters consult Options before the legacy columns, so any value already
            // present in the options wins over the column.
            _Options.GetDeckingOptions().PlankType = PlankType;
            _Options.GetDeckingOptions().PlankDirection = PlankDirection;
            _Options.GetFallProtectionOptions().GuardrailType = GuardrailType;
            _Options.GetFallProtectionOptions().ToeboardType = ToeboardType;
            _Options.GetTieSupportOptions().TieType = TieType;
            _Options.GetTieSupportOptions().VerticalSpacing = TieVerticalSpacing;
            _Options.GetTieSupportOptions().WindowTieOpeningSize = TieWindowSize;
            _Options.GetTieSupportOptions().StartLevel = TieStartLevel;
            _Options.GetTieSupportOptions().HorizontalSpacing = TieHorizontalSpacing;
            _Options.GetFaceBracingOptions().LengthSpacing = VerticalBraceSpacing;
            _Options.GetFaceBracingOptions().ForceEndBrace = VerticalBraceAtEnd;
            // Working levels and live load are written only when the legacy row has them;
            // otherwise the getters' Settings fallbacks stay in effect.
            if (NumUsableDecks != 0) { _Options.GetLoadingOptions().NumWorkingLevels = NumUsableDecks; }
            if (UnitLiveLoad != null) { _Options.GetLoadingOptions().UnitLiveLoad = UnitLiveLoad; }
            _Options.GetLadderRunOptions().DeckStartOffset = LadderStartOffset;
            _Options.GetLadderRunOptions().GroundStartOffset = LadderGroundOffset;
            _Options.GetLadderRunOptions().AboveDeckDist = LadderAboveDeckDist;
            _Options.GetLadderRunOptions().LadderCageStartHeight = LadderCageStartHeight;	
            // Side flags go through their getters, so missing columns become Settings values (or,
            // for toeboards, the guardrail sides) before being stored.
            _Options.SideSettings.GuardrailSides = GuardrailSides;
            _Options.SideSettings.ToeboardSides = ToeboardSides;
            _Options.SideSettings.VerticalBraceSides = VerticalBraceSides;
            _Options.SideSettings.TieSides = TieSides;
            _Options.SideBracketConfig = BracketConfig;
            _Options.GetDeckingOptions().PlankDirection = PlankDirection;
            _Options.GetDeckingOptions().PlankType = PlankType;
            _Options.GetFallProtectionOptions().ToeboardType = ToeboardType;
            _Options.GetFallProtectionOptions().GuardrailType = GuardrailType;
            _Options.GetTieSupportOptions().TieType = TieType;
            _Options.GetTieSupportOptions().VerticalSpacing = TieVerticalSpacing;
            _Options.GetDeckingOptions().PlankedLevelsConfig = PlankedLevelsConfig;
            // Header, corner and plan-brace types are copied only when their columns are set.
            if (dbHeaderType != null) { _Options.VerticalOptions.HeaderType = (eHeaderType)dbHeaderType; }
            if (dbCornerType != null) { _Options.CornerType = (eCornerType)dbCornerType; }
            if (dbHorizontalBraceConfig != null) { _Options.GetPlanBracingOptions().PlanBraceConfig = (eHorizontalBraceConfig)dbHorizontalBraceConfig; }

            // Serializes before the legacy columns are cleared, so the migrated values survive in
            // dbScafOptions. With the JSON now normally non-empty, the Options getter will not
            // migrate this row again.
            SaveOptions();
            //Nullify Legacy Properties
            dbBracketConfig = null;
            // Only the nullable legacy enum columns are cleared; scalar columns such as Length,
            // NodeCcDist and dbScrewJackType keep their values. With dbCornerType null, CornerType
            // now reads from the options.
            dbCornerType = null;
            dbHeaderType = null;
            dbLadderRunConfig = null;
            dbLadderMaterial = null;
            dbLadderRunAlternating = null;
            dbLadderRunAddOn = null;
            dbExternalLadderEntranceSize = null;
            dbInternalLadderEntranceSize = null;
            dbInternalLadderEntranceWidth = null;
            dbExternalLadderEntranceType = null;
            dbInternalLadderEntranceType = null;
            dbPlankType = null;
            dbPlankDirection = null;
            dbPlankedLevelsConfig = null;
            dbGuardrailType = null;
            dbToeboardType = null;
            dbGuardrailSides = null;
            dbToeboardSides = null;
            dbVerticalBraceSides = null;
            dbHorizontalBraceConfig = null;
            dbVerticalBraceSpacing = null;
            dbTieSides = null;
            dbTieHorizontalSpacing = null;
            dbTieVerticalSpacing = null;
            dbTieType = null;
        }
        #endregion
    }
}
