/*
 * Models one scaffold bay whose settings live in a BayOptions object, cached in _Options and
 * loaded from stored options the first time Options is read. Dozens of nullable db fields hold
 * values from an older saved format. Most property getters try the bay's options first, then the
 * legacy db field, then the parent structure, the model and finally Settings.Default. Most setters
 * write only into the options. When the stored options lack the ClassType marker, or a subclass
 * has nothing stored, the Options getter runs TransferLegacyData: it pins resolved values into the
 * options, moves panel-level legacy values into per-side panel options, saves, and clears the db
 * fields. Levels, panels, verticals and ladder runs are picked by type from ChildElements, and the
 * node, bracket bay, planking and tie queries aggregate over them.
 */
namespace Ixrodor.Designer.LegacyData
{
    using Ixrodor.Designer.LegacyData.Utils;
    using Ixrodor.Exchange.Core;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using eModelType = Ixrodor.Designer.Core.eModelType;
    using eSide = Ixrodor.Designer.Core.eSide;
    using eScafSystemID = Ixrodor.Designer.Core.eScafSystemID;
    using eContentAlignment = Ixrodor.Designer.Core.eContentAlignment;
    using Old_Defaults = Ixrodor.Designer.Core.Old_Defaults;

    /// <summary>
    /// DataContract with KnownType lets the serializer accept ScafBracketBay and ScafConnectBay
    /// instances where a ScafBay is declared. Only members marked DataMember belong to the
    /// contract, so _Options, BracketLiveLoads, DeadLoad and LiveLoad are not written by this
    /// serializer.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ScafBracketBay))]
    [KnownType(typeof(ScafConnectBay))]
    public class ScafBay : ScafElement, IEntityWithSideOptions<BayOptions>
    {
        /// <summary>
        /// Cache behind Options. Null means the next Options read loads the options again from
        /// stored data, and that read may run the legacy migration. CopyFrom sets it to null for
        /// exactly that reason.
        /// </summary>
        protected BayOptions _Options;
        public List<Tuple<eSide, double>> BracketLiveLoads = new List<Tuple<eSide, double>>();

        public ScafBay()
            : base()
        {
        }

        /// <summary>
        /// Copies dbBayType by hand, then lets CopyFrom bring across the other bay's stored options
        /// and reset the cached state.
        /// </summary>
        public ScafBay(ScafBay other)
            : base(other)
        {
            this.dbBayType = other.dbBayType;
            CopyFrom(other);
        }

        /// <summary>
        /// Copies another bay's settings through its stored options rather than by sharing its
        /// options object. The other bay's cache is saved first, so its in-memory edits are in
        /// dbScafOptions before that string is copied. The local cache is then dropped, so the next
        /// Options read rebuilds it from the copied data. This bay's own plan shape id is captured
        /// before the copy and put back afterwards, so the copy does not take over the other bay's
        /// shape.
        /// </summary>
        public void CopyFrom(ScafBay other)
        {
            var saveID = this.PlanShapeId;
            other.SaveOptions();
            this.dbScafOptions = other.dbScafOptions;
            _Options = null;
            this.Reset();
            // The PlanShapeId setter goes through Options, which reloads from the copied
            // dbScafOptions before the saved id is written into it.
            this.PlanShapeId = saveID;
        }

        #region Legacy Data
        [DataMember]
        public bool NonRectangular { get; set; }
        /// <summary>
        /// Fallback for OverlapPlanks when decking options hold no value. TransferLegacyData copies
        /// it into the decking options only when it is true.
        /// </summary>
        [DataMember]
        public bool OverlappedPlanks { get; set; }
        #endregion
        #region old saved Data
        /// <summary>
        /// Values from the older saved format. Each is nullable, so null means "not stored".
        /// Getters consult them only after the bay's options. TransferLegacyData moves them into
        /// the options and ResetLegacyData then sets them to null.
        /// </summary>
        [DataMember]
        public int? dbVBraceDirection { get; set; }
        [DataMember]
        public int? dbBraceType { get; set; }
        [DataMember]
        public int? dbHBraceDirection { get; set; }
        [DataMember]
        public int? dbBayType { get; set; }
        [DataMember]
        public int? dbNumLevelNodes { get; set; }
        [DataMember]
        public int? dbVerticalBraceSides { get; set; }
        [DataMember]
        public double? dbTargetHeight { get; set; }
        [DataMember]
        public double? dbBracketSize { get; set; }
        [DataMember]
        public int? dbBracketSides { get; set; }
        [DataMember]
        public int? dbBracketConfig { get; set; }
        [DataMember]
        public int? dbPlankDirection { get; set; }
        [DataMember]
        public int? dbPlankType { get; set; }
        [DataMember]
        public int? dbPlankArrangment { get; set; }
        [DataMember]
        public int? dbGuardrailType { get; set; }
        [DataMember]
        public int? dbGuardrailSides { get; set; }
        [DataMember]
        public int? dbToeboardSides { get; set; }
        [DataMember]
        public int? dbToeboardType { get; set; }
        [DataMember]
        public int? dbNettingSides { get; set; }
        [DataMember]
        public int? dbAccessStartLevel { get; set; }
        [DataMember]
        public int? dbAccessTopLevel { get; set; }
        [DataMember]
        public int? dbAccessSide { get; set; }
        [DataMember]
        public int? dbLadderRunConfig { get; set; }
        [DataMember]
        public bool? dbHasLadders { get; set; }
        [DataMember]
        public int? dbLadderMaterial { get; set; }
        [DataMember]
        public int? dbLadderRunAddOn { get; set; }
        [DataMember]
        public int? dbExternalLadderEntranceType { get; set; }
        [DataMember]
        public int? dbInternalLadderEntranceType { get; set; }
        [DataMember]
        public double? dbExternalLadderEntranceSize { get; set; }
        [DataMember]
        public double? dbInternalLadderEntranceSize { get; set; }
        [DataMember]
        public double? dbInternalLadderEntranceWidth { get; set; }
        [DataMember]
        public int? dbLadderRunAlternating { get; set; }
        [DataMember]
        public int? dbLadderOrientation { get; set; }
        [DataMember]
        public int? dbTieSides { get; set; }
        [DataMember]
        public int? dbTieType { get; set; }
        [DataMember]
        public int? dbTieStartLevel { get; set; }
        [DataMember]
        public int? dbTieVerticalSpacing { get; set; }
        [DataMember]
        public int? dbScrewJackSides { get; set; }
        [DataMember]
        public int? dbScrewJackType { get; set; }
        [DataMember]
        public int? dbBayHeaderType { get; set; }
        [DataMember]
        public int? dbBayNumSillBoards { get; set; }
        /// <summary>
        /// Last fallback of PlanShapeId. During migration it is copied into the options, but
        /// VisShapeUId replaces it when both are set because VisShapeUId is assigned second.
        /// </summary>
        [DataMember]
        public Guid? VisBayShapeUId { get; set; }
        [DataMember]
        public double? dbUnitLiveLoad { get; set; }
        [DataMember]
        public int? dbNumUsableDecks { get; set; }
        #endregion
        #region Direct Access Properties
        /// <summary>
        /// Creates ChildElements on demand so callers never see null. The query is deferred and
        /// ordered by level Index, and TopLevel, BaseLevel, Level1 and the planked-level helpers
        /// depend on that order.
        /// </summary>
        public IEnumerable<ScafBayLevel> BayLevels
        {
            get
            {
                if (ChildElements == null) ChildElements = new List<ScafElement>();
                return ChildElements.OfType<ScafBayLevel>().OrderBy(x => x.Index);
            }
        }
        /// <summary>
        /// Panels, verticals and ladder runs come from the same child list without sorting, so they
        /// enumerate in ChildElements order.
        /// </summary>
        public IEnumerable<ScafBayPanel> BayPanels
        {
            get
            {
                if (ChildElements == null) ChildElements = new List<ScafElement>();
                return ChildElements.OfType<ScafBayPanel>();
            }
        }
        public IEnumerable<ScafVertical> BayVerticals
        {
            get
            {
                if (ChildElements == null) ChildElements = new List<ScafElement>();
                return ChildElements.OfType<ScafVertical>();
            }
        }
        public IEnumerable<ScafLadderRun> BayLadderRuns
        {
            get
            {
                if (ChildElements == null) ChildElements = new List<ScafElement>();
                return ChildElements.OfType<ScafLadderRun>();
            }
        }
        #endregion

        #region Helper Access
        /// <summary>
        /// The Active variants drop children whose Skip flag is set; skipped children stay in the
        /// base collections.
        /// </summary>
        public IEnumerable<ScafBayLevel> ActiveBayLevels => BayLevels.Where(x => !x.Skip);
        public IEnumerable<ScafVertical> ActiveBayVerticals => BayVerticals.Where(x => !x.Skip);
        /// <summary>
        /// Each level helper returns null when there are no levels. TopLevel is the highest Index
        /// and BaseLevel the lowest.
        /// </summary>
        public ScafBayLevel TopLevel => BayLevels.IsNullOrEmpty() ? null : BayLevels.OrderBy(x => x.Index).LastOrDefault();
        /// <summary>
        /// Returns null when no level is planked, even if levels exist; FirstPlankedLevel below
        /// behaves the same way.
        /// </summary>
        public ScafBayLevel TopPlankedLevel => BayLevels.IsNullOrEmpty() ? null : BayLevels.OrderBy(x => x.Index).LastOrDefault(x => x.IsPlanked);
        public ScafBayLevel BaseLevel => BayLevels.IsNullOrEmpty() ? null : BayLevels.OrderBy(x => x.Index).FirstOrDefault();
        /// <summary>
        /// The ?? binds inside the conditional, so an empty bay still yields null. Otherwise Level1
        /// is the second level by Index. With indexes 0, 1 and 2 it is the level with Index 1; with
        /// a single level 0 it falls back to BaseLevel, which is that same level.
        /// </summary>
        public ScafBayLevel Level1 => BayLevels.IsNullOrEmpty() ? null : BayLevels.OrderBy(x => x.Index).Skip(1).FirstOrDefault() ?? BaseLevel;
        public ScafBayLevel FirstPlankedLevel => BayLevels.IsNullOrEmpty() ? null : BayLevels.OrderBy(x => x.Index).FirstOrDefault(x => x.IsPlanked);
        #endregion

        public BayOptions Options
        {
            get
            {
                if (_Options == null)
                {
                    // _Options is assigned before migration. Property setters called from
                    // TransferLegacyData go through Options, so they must find this cached object
                    // rather than start another load. If GetOptions returns null, nothing is
                    // cached: every later read tries again, and getters using ?. fall back to
                    // legacy and inherited values.
                    _Options = this.GetOptions<BayOptions>();

                    if (_Options != null)
                    {
                        // The test groups as (stored options present but without the ClassType
                        // marker) or (nothing stored and the runtime type is not ScafBay). A plain
                        // ScafBay with nothing stored skips migration, while a ScafBracketBay with
                        // nothing stored runs it. Options saved by TransferLegacyData have
                        // ClassType set and skip it on the next load.
                        if (!dbScafOptions.IsNullOrEmpty() && !dbScafOptions.HasString("ClassType", true, true) || dbScafOptions.IsNullOrEmpty() && GetType().Name != "ScafBay")
                            TransferLegacyData();
                        else //still need to handle side settings
                            _Options.GetSideSetting(this);

                        //set Side backbacks and empty if needed
                        if (dbScafOptions.IsNullOrEmpty()) SaveOptions(_Options);
                    }

                    //set side options owner element
                    SetPanelOptionsOwner();
                }
                return _Options;
            }
            // Assigning options saves them at once. Assigning null clears the stored options
            // string, so the next read after the cache is dropped starts without stored data.
            set
            {
                _Options = value;
                if (_Options != null)
                {
                    SaveOptions(_Options);
                }
                else
                {
                    dbScafOptions = null;
                }
            }
        }

        /// <summary>
        /// Points the side settings back at this bay, then asks each level to do the same for its
        /// own options. The owner is only reassigned when it differs. When there are no cached
        /// options or no side settings, it returns before visiting any level.
        /// </summary>
        public void SetPanelOptionsOwner()
        {
            if (_Options?.SideSettings == null) return;
            if (_Options.SideSettings.OwnerElement != this)
                _Options.SideSettings.OwnerElement = this;
            //set levels
            foreach (var level in BayLevels.ToList())
            {
                level.SetPanelOptionsOwner();
            }
        }

        public void SaveOptions(BayOptions options)
        {
            this.SaveOptions<BayOptions>(options);
        }

        /// <summary>
        /// Saves the cached object directly, without going through Options, so it never starts a
        /// load or migration. With nothing cached it passes null along.
        /// </summary>
        public void SaveOptions()
        {
            SaveOptions(_Options);
        }

        /// <summary>
        /// Goes through Options, so the first call on a bay may load or migrate its options before
        /// the side lookup.
        /// </summary>
        public PanelOptions GetPanelOptions(eSide side)
        {
            return Options.SideSettings.GetPanel(side);
        }

        public List<PanelOptions> GetAllPanelOptions()
        {
            // Takes the current per-side panel options and keeps only the values, dropping the
            // side keys.
            return Options.SideSettings.GetCurrentSideOptions().Select(x => x.Value).ToList();
        }

        public override List<eScafUnitType> ExcludedScafUnits
        {
            get
            {
                // Without options a fresh empty list is returned on each read, so adding to it
                // changes nothing stored.
                return Options?.ExcludedScafUnits ?? new List<eScafUnitType>();
            }
            set
            {
                Options.ExcludedScafUnits = value;
            }
        }

        public override TransformOptions Transform
        {
            get
            {
                // Moves the older dbPosition JSON into the options once. When present, it is
                // deserialized into Options.Transform and dbPosition is cleared, so later reads go
                // straight to the options. If deserialization gives null, the field is still
                // cleared and the existing transform stays.
                if (!dbPosition.IsNullOrEmpty())
                {
                    var scafOrientation = dbPosition.JsonDeserialize<TransformOptions>();
                    if (scafOrientation != null)
                        Options.Transform = scafOrientation;
                    dbPosition = null;
                }

                return Options.Transform;
            }
            set
            {
                Options.Transform = value;
            }
        }

        public override double NodeSpacing
        {
            get
            {
                // Resolves from the vertical options, then the parent structure, then the model.
                // Only when none of these gives a value does the system id choose the constant:
                // 495 for Feltbosse, 500 for any other system.
                return Options?.VerticalOptions?.NodeSpacing ?? ParentStructure?.NodeSpacing ?? Model?.NodeSpacing ?? (ScafSysId == eScafSystemID.Feltbosse ? 495 : 500);
            }
            set
            {
                Options.VerticalOptions.NodeSpacing = value;
            }
        }

        public override bool Skip
        {
            get
            {
                // The getter reads only the bay-level flag and otherwise uses the base element's
                // Skip. The setter writes the same value to the vertical options, the side options
                // and the bay options in one chain.
                return Options?.IsSkipped ?? base.Skip;
            }
            set
            {
                Options.VerticalOptions.IsSkipped = Options.SideOptions.IsSkipped = Options.IsSkipped = value;
            }
        }

        public override Guid? PlanShapeId
        {
            get
            {
                // Options first, then the base element's id, then the legacy VisBayShapeUId.
                return Options?.PlanShapeId ?? base.PlanShapeId ?? VisBayShapeUId;
            }
            set
            {
                Options.PlanShapeId = value;
            }
        }
        public eBayType BayType
        {
            get
            {
                // This is the shape most properties below follow. The options value comes first,
                // then the legacy db field cast to the enum, then, where present, the parent
                // structure, the model and Settings.Default. Setters write only the options, so an
                // override stays until that options value is cleared. Here nothing is inherited:
                // with no stored value the result is the enum's default.
                return Options?.BayType ?? ((eBayType?)dbBayType).GetValueOrDefault();
            }
            set
            {
                Options.BayType = value;
            }
        }

        public int NumLevelNodes
        {
            get
            {
                // The legacy dbNumLevelNodes sits between the options and the parent structure, so
                // an unmigrated bay keeps its own stored node count over the inherited one.
                return Options?.NumLiftNodes ??
                    dbNumLevelNodes ??
                    ParentStructure?.NumLevelNodes ??
                    Model?.NumLiftNodes ??
                    Settings.Default.NumLevelNodes;
            }
            set
            {
                Options.NumLiftNodes = value;
            }
        }

        public double TargetHeight
        {
            get
            {
                // Reads 0 when neither the options nor the legacy field hold a height;
                // GetNumTotalNodes then falls back to a single node when no levels or verticals
                // exist.
                return Options?.Height ?? dbTargetHeight.GetValueOrDefault();
            }
            set
            {
                Options.Height = value;
            }
        }

        /// <summary>
        /// Reads true when any level has a plan brace. The setter writes the value to every level
        /// and leaves the bay's options untouched.
        /// </summary>
        public bool HasPlanBrace { get { return BayLevels.Any(x => x.HasPlanBrace); } set { BayLevels.ToList().ForEach(x => x.HasPlanBrace = value); } }

        public eDiagonalDirection VBraceDirection
        {
            get
            {
                return Options?.FaceBraceOptions?.BraceDirection ?? ((eDiagonalDirection?)dbVBraceDirection) ?? ParentStructure?.FaceBraceDirection ?? eDiagonalDirection.Forward;
            }
            set
            {
                Options.GetFaceBracingOptions().BraceDirection = value;
            }
        }

        public eBraceType BraceType
        {
            get
            {
                return Options?.FaceBraceOptions?.BraceType ?? ((eBraceType?)dbBraceType) ?? ParentStructure?.Options?.FaceBraceOptions?.BraceType ?? Model?.VerticalBraceType ?? Settings.Default.VerticalBraceType;
            }
            set
            {
                Options.GetFaceBracingOptions().BraceType = value;
            }
        }

        public eBraceType PlanBraceType
        {
            get
            {
                // Plan bracing inherits from the parent's plan brace options and finally from this
                // bay's face BraceType, so an unset plan brace type follows the face brace type.
                return Options?.PlanBraceOptions?.BraceType ?? ParentStructure?.Options?.PlanBraceOptions?.BraceType ?? BraceType;
            }
            set
            {
                Options.GetPlanBracingOptions().BraceType = value;
            }
        }

        public eDiagonalDirection HBraceDirection
        {
            get
            {
                // The last step is VBraceDirection, so with nothing stored anywhere the plan brace
                // direction follows the face brace direction.
                return Options?.PlanBraceOptions?.BraceDirection ?? ((eDiagonalDirection?)dbHBraceDirection) ?? ParentStructure?.PlanBraceDirection ?? VBraceDirection;
            }
            set
            {
                Options.GetPlanBracingOptions().BraceDirection = value;
            }
        }

        public eDiagonalDirection GetTopHBraceDirection()
        {
            // Picks the last level in Index order that has a plan brace and uses that level's own
            // direction. With no braced level it uses the bay-wide HBraceDirection.
            ScafBayLevel braceLevel = BayLevels.LastOrDefault(x => x.HasPlanBrace);
            if (braceLevel != null)
            {
                return braceLevel.PlanBraceDirection;
            }
            return HBraceDirection;
        }

        public eSide VerticalBraceSides
        {
            get
            {
                // Side flag sets such as this one fall back only to the legacy field and then to
                // the enum default. There is no parent or model step, so an unmigrated bay with
                // nothing stored has no sides.
                return Options?.SideSettings?.VerticalBraceSides ?? ((eSide?)dbVerticalBraceSides).GetValueOrDefault();
            }
            set
            {
                Options.SideSettings.VerticalBraceSides = value;
            }
        }

        public double BracketSize
        {
            get
            {
                return Options?.BracketSize ?? dbBracketSize ?? ParentStructure?.BracketSize ?? Model?.BracketSize ?? Settings.Default.DefaultBracketSize;
            }
            set
            {
                Options.BracketSize = value;
            }
        }

        public eSide BracketSides
        {
            get
            {

                return Options?.SideSettings?.BracketSides ?? ((eSide?)dbBracketSides).GetValueOrDefault();
            }
            set
            {
                Options.SideSettings.BracketSides = value;
            }
        }

        public eBracketConfig BracketConfig
        {
            get
            {

                // Unlike most chains, this one goes from the parent structure straight to
                // Settings.Default.BracketLocations, with no model step.
                return Options?.SideBracketConfig ?? ((eBracketConfig?)dbBracketConfig) ?? ParentStructure?.BracketConfig ?? Settings.Default.BracketLocations;
            }
            set
            {
                Options.SideBracketConfig = value;
            }
        }

        public bool OverlapPlanks
        {
            get
            {
                // An explicit decking value wins, including an explicit false. Otherwise the
                // legacy OverlappedPlanks flag decides, or a bay that IsStraight reports as not
                // straight.
                if (Options?.DeckingOptions?.OverlapPlanks != null)
                    return Options.DeckingOptions.OverlapPlanks.Value;
                else
                    return OverlappedPlanks || !IsStraight();
            }
            set
            {
                Options.GetDeckingOptions().OverlapPlanks = value;
            }
        }

        public int NumGuardrailNodes
        {
            get
            {
                // Reads the guardrail count from the side fall protection options, defaulting to
                // 2.
                return Options?.SideOptions?.FallProtectionOptions?.NumGuardrails ?? 2;
            }
            set
            {
                // Values above 4 are cut to 4. Zero and negative values pass unchanged. The number
                // is then cast straight to eGuardrailType and stored through the GuardrailType
                // setter.
                if (value > 4) value = 4;
                GuardrailType = (eGuardrailType)value;
            }
        }

        public eDirection PlankDirection
        {
            get
            {
                return Options?.DeckingOptions?.PlankDirection ?? ((eDirection?)dbPlankDirection) ?? ParentStructure?.PlankDirection ?? Model?.PlankDirection ?? Settings.Default.PlankDirection;
            }
            set
            {
                Options.GetDeckingOptions().PlankDirection = value;
            }
        }

        public ePlankType PlankType
        {
            get
            {
                return Options?.DeckingOptions?.PlankType ?? ((ePlankType?)dbPlankType) ?? ParentStructure?.PlankType ?? Model?.PlankType ?? Settings.Default.PlankType;
            }
            set
            {
                Options.GetDeckingOptions().PlankType = value;
            }
        }

        public ePlankArrangement PlankArrangement
        {
            get
            {

                // With nothing stored, the result is the enum's default. GetIsPlanked treats the
                // Skip arrangement as unplanked regardless of the levels.
                return Options?.DeckingOptions?.PlankArrangement ??
                    ((ePlankArrangement?)dbPlankArrangment).GetValueOrDefault();
            }
            set
            {
                Options.GetDeckingOptions().PlankArrangement = value;
            }
        }

        public virtual eHorizontalType LedgerType
        {
            get
            {
                // There is no bay-level legacy field here; panel ledger types are moved per side
                // by TransferPanelData.
                return Options?.SideOptions?.LedgerOptions?.MaterialType ?? ParentStructure?.LedgerType ?? Model?.LedgerType ?? Settings.Default.RunnerMatType;
            }
            set
            {
                Options.SideOptions.LedgerType = value;
            }
        }

        public eHorizontalType GuardrailMaterialType
        {
            get
            {
                // With no explicit value anywhere, guardrails take the ledger material when
                // LedgerType resolves to TubeClamp, BoardClip or BridgingBeam, and Ledger
                // otherwise. LedgerType is itself resolved through its own chain.
                return Options?.SideOptions?.GuardrailOptions?.MaterialType ?? ParentStructure?.GuardrailMaterialType ?? Model?.GuardrailMaterialType ??
                    ((LedgerType == eHorizontalType.TubeClamp || LedgerType == eHorizontalType.BoardClip || LedgerType == eHorizontalType.BridgingBeam) ? LedgerType : eHorizontalType.Ledger);
            }
            set
            {
                Options.SideOptions.GuardrailMaterialType = value;
            }
        }

        public eGuardrailType GuardrailType
        {
            get
            {
                return Options?.FallProtectionOptions?.GuardrailType ?? ((eGuardrailType?)dbGuardrailType) ?? ParentStructure?.GuardrailType ?? Model?.GuardrailType ?? Settings.Default.GuardrailType;
            }
            set
            {
                Options.GetFallProtectionOptions().GuardrailType = value;
            }
        }

        public eGuardrailType TopLevelGuardrailType
        {
            get
            {
                // Bay top-level options first, then the model's top-level options, and finally
                // this bay's own GuardrailType.
                return Options?.TopLevelOptions?.FallProtectionOptions?.GuardrailType ??
                    Model?.Options?.TopLevelOptions?.FallProtectionOptions?.GuardrailType ??
                    GuardrailType;
            }
            set
            {
                // Assigning 0 removes the top-level override instead of storing it, so the getter
                // falls back to the model and then to GuardrailType.
                if (value == 0)
                    Options.GetTopLevelOptions().GetFallProtectionOptions().GuardrailType = null;
                else
                    Options.GetTopLevelOptions().GetFallProtectionOptions().GuardrailType = value;
            }
        }

        public eSide GuardrailSides
        {
            get
            {
                // The default is the parent's guardrail sides, or all bay sides, with WorkingSides
                // removed. For example, with all sides as default and a working side of Front,
                // Front is taken out. That default is passed to GetFeatureSideValues together with
                // the per-side settings.
                return Options.SideSettings.GetFeatureSideValues(eSideFeature.Guardrail, (ParentStructure?.GuardrailSides ?? Old_Defaults.AllBaySides)
                    .RemoveSides(WorkingSides));
            }
            set
            {
                Options.SideSettings.GuardrailSides = value;
            }
        }

        public eSide LedgerSides
        {
            get
            {
                // All bay sides when the side settings hold no ledger sides.
                return Options?.SideSettings?.LedgerSides ?? Old_Defaults.AllBaySides;
            }
            set
            {
                Options.SideSettings.LedgerSides = value;
            }
        }

        public eSide ToeboardSides
        {
            get
            {
                // With Settings.Default.IndependentToeboards on, the default repeats the guardrail
                // rule using the parent's toeboard sides. With it off, toeboards default to
                // whatever GuardrailSides resolves to.
                return Options.SideSettings.GetFeatureSideValues(eSideFeature.ToeBoard, Settings.Default.IndependentToeboards ? (ParentStructure?.ToeboardSides ?? Old_Defaults.AllBaySides)
                    .RemoveSides(WorkingSides) : GuardrailSides);
            }
            set
            {
                Options.SideSettings.ToeboardSides = value;
            }
        }

        public virtual eSide WorkingSides
        {
            get
            {
                // None without a parent structure or parent side. Otherwise only the parent's
                // building sides that ParentSide also contains are kept. With BuildingSides
                // Front|Left and ParentSide Front|Right the result is Front.
                if (ParentStructure == null || ParentSide == eSide.None) return eSide.None;
                return ParentStructure.BuildingSides.ToEnumList()
                    .Where(x => ParentSide.HasFlag(x))
                    .ToArray().SideArrayToEnum();
            }
        }

        public eToeboardType ToeboardType
        {
            get
            {
                return Options?.FallProtectionOptions?.ToeboardType ?? ((eToeboardType?)dbToeboardType) ?? ParentStructure?.ToeboardType ?? Model?.ToeboardType ?? Settings.Default.ToeboardType;
            }
            set
            {
                Options.GetFallProtectionOptions().ToeboardType = value;
            }
        }

        public eSide NettingSides
        {
            get
            {
                return Options?.SideSettings?.NettingSides ?? ((eSide?)dbNettingSides).GetValueOrDefault();
            }
            set
            {
                Options.SideSettings.NettingSides = value;
            }
        }

        public bool HasBottomNetting
        {
            get
            {
                // The netting flags default to false and are not inherited from the parent or the
                // model.
                return Options?.BottomNetting ?? false;
            }
            set
            {
                Options.BottomNetting = value;
            }
        }

        public bool HasTopNetting
        {
            get
            {
                return Options?.TopNetting ?? false;
            }
            set
            {
                Options.TopNetting = value;
            }
        }

        public eSide TieSides
        {
            get
            {
                return Options?.SideSettings?.TieSides ?? ((eSide?)dbTieSides).GetValueOrDefault();
            }
            set
            {
                Options.SideSettings.TieSides = value;
            }
        }

        public eTieType TieType
        {
            get
            {
                // Like the other tie properties, this follows the full chain down to
                // Settings.Default. TieSides below stops at the legacy field.
                return Options?.TieSupportOptions?.TieType ?? ((eTieType?)dbTieType) ?? ParentStructure?.TieType ?? Model?.TieType ?? Settings.Default.TieType;
            }
            set
            {
                Options.GetTieSupportOptions().TieType = value;
            }
        }

        public int TieStartLevel
        {
            get
            {
                return Options?.TieSupportOptions?.StartLevel ?? dbTieStartLevel ?? ParentStructure?.TieStartLevel ?? Model?.TieStartLevelIndex ?? Settings.Default.TieStartLevel;
            }
            set
            {
                Options.GetTieSupportOptions().StartLevel = value;
            }
        }

        public eVerticalSpacing TieVerticalSpacing
        {
            get
            {
                return Options?.TieSupportOptions?.VerticalSpacing ?? ((eVerticalSpacing?)dbTieVerticalSpacing) ?? ParentStructure?.TieVerticalSpacing ?? Model?.TieVerticalSpacing ?? Settings.Default.TieVerticalSpacing;
            }
            set
            {
                Options.GetTieSupportOptions().VerticalSpacing = value;
            }
        }

        public bool SkipAllLadders
        {
            get
            {
                // The ladder flags here default to false when the ladder run options are absent.
                return Options?.LadderRunOptions?.IsSkipped ?? false;
            }
            set
            {
                Options.GetLadderRunOptions().IsSkipped = value;
            }
        }

        public bool AddLadderSupportTubes
        {
            get
            {
                // Reads true only when both the vertical and the horizontal support tube flags are
                // true. Each unset flag counts as the opposite of InclinedLadders. With nothing
                // set, inclined ladders give false and vertical ladders give true. The setter
                // writes both flags together.
                return ((Options?.LadderRunOptions?.AddVerSupportTube ?? !InclinedLadders) && (Options?.LadderRunOptions?.AddHorSupportTubes ?? !InclinedLadders));
            }
            set
            {
                Options.GetLadderRunOptions().AddVerSupportTube = value;
                Options.GetLadderRunOptions().AddHorSupportTubes = value;
            }
        }

        public bool HasLadderCage
        {
            get
            {
                // Without an explicit option, the LadderCage flag of LadderRunAddOn decides.
                return Options?.LadderRunOptions?.AddLadderCage ?? LadderRunAddOn.HasFlag(eLadderRunAddOn.LadderCage);
            }
            set
            {
                Options.GetLadderRunOptions().AddLadderCage = value;
            }
        }

        public bool HasLadders
        {
            get
            {
                // Falls back to the legacy dbHasLadders, then false.
                return Options?.AddLadders ?? dbHasLadders.GetValueOrDefault();
            }
            set
            {
                Options.AddLadders = value;
            }
        }

        public bool HasNonSkippedLadders()
        {
            // Needs HasLadders, at least one ladder run child, and at least one run that is not
            // skipped.
            return HasLadders && !BayLadderRuns.IsNullOrEmpty() && BayLadderRuns.Any(x => !x.Skip);
        }

        public bool InclinedLadders
        {
            get
            {
                // Without an explicit option, the Inclined flag of LadderRunConfig decides. That
                // config defaults to Internal when nothing is stored.
                return Options?.LadderRunOptions?.IsInclined ?? ((eLadderRunConfig)LadderRunConfig).HasFlag(eLadderRunConfig.Inclined);
            }
            set
            {
                Options.GetLadderRunOptions().IsInclined = value;
            }
        }
        public bool StackedLadders
        {
            get
            {
                return Options?.LadderRunOptions?.StackedInLine ?? false;
            }
            set
            {
                Options.GetLadderRunOptions().StackedInLine = value;
            }
        }

        public bool CustomLadders
        {
            get
            {
                return Options?.LadderRunOptions?.Customized ?? false;
            }
            set
            {
                Options.GetLadderRunOptions().Customized = value;
            }
        }

        public bool HasExternalLadders()
        {
            // FirstExternal and FirstInternal count for both directions. A bay with either flag
            // therefore reports true here and in HasInternalLadders, while External or Internal
            // alone count only for their own method. Both need HasLadders.
            return HasLadders &&
                (LadderRunConfig.HasFlag(eLadderRunConfig.FirstExternal) ||
                LadderRunConfig.HasFlag(eLadderRunConfig.FirstInternal) ||
                LadderRunConfig.HasFlag(eLadderRunConfig.External));
        }
        public bool HasInternalLadders()
        {
            return HasLadders &&
                (LadderRunConfig.HasFlag(eLadderRunConfig.FirstInternal) ||
                LadderRunConfig.HasFlag(eLadderRunConfig.FirstExternal) ||
                LadderRunConfig.HasFlag(eLadderRunConfig.Internal));
        }

        public int AccessStartLevel
        {
            get
            {
                // Level 0 when neither the options nor the legacy field hold a start level.
                return Options?.LadderRunOptions?.StartLevel ?? dbAccessStartLevel ?? 0;
            }
            set
            {
                Options.GetLadderRunOptions().StartLevel = value;
            }
        }

        public int AccessTopLevel
        {
            get
            {
                // Only values above the last level index are cut down. With 5 levels, a stored 7
                // or no value gives 4, and a stored 3 stays 3. With one level or none the fallback
                // is 1, as Math.Max(0, 1) or Math.Max(-1, 1). A stored 0 or negative value is
                // returned unchanged.
                int? accessTopLevel = Options?.LadderRunOptions?.TopLevel ?? dbAccessTopLevel;
                //if top level is beyond bay level count, adjust to top level and make min 1
                return accessTopLevel == null || accessTopLevel > BayLevels.Count() - 1 ? Math.Max(BayLevels.Count() - 1, 1) : accessTopLevel.Value;
            }
            set
            {
                Options.GetLadderRunOptions().TopLevel = value;
            }
        }

        public eSide AccessSide
        {
            get
            {
                return Options?.LadderRunOptions?.BaySide ?? ((eSide?)dbAccessSide) ?? (InclinedLadders ? eSide.Left : eSide.Left);
            }
            set
            {
                Options.GetLadderRunOptions().BaySide = value;
            }
        }

        public eLadderRunConfig LadderRunConfig
        {
            get
            {
                // Internal when nothing is stored. InclinedLadders reads its fallback from this
                // value.
                return Options?.LadderRunOptions?.LadderRunConfig ?? ((eLadderRunConfig?)dbLadderRunConfig) ?? eLadderRunConfig.Internal;
            }
            set
            {
                Options.GetLadderRunOptions().LadderRunConfig = value;
            }
        }

        public eLadderMaterial LadderMaterial
        {
            get
            {
                // Default material depends on InclinedLadders: SingleAlum for inclined runs, Alum
                // otherwise.
                return Options?.LadderRunOptions?.LadderMaterialType ?? ((eLadderMaterial?)dbLadderMaterial) ?? (InclinedLadders ? eLadderMaterial.SingleAlum : eLadderMaterial.Alum);
            }
            set
            {
                Options.GetLadderRunOptions().LadderMaterialType = value;
            }
        }

        public eVerticalSpacing LadderRunAlternating
        {
            get
            {
                // Default landing spacing is every level for inclined runs and every third level
                // otherwise.
                return Options?.LadderRunOptions?.LandingSpacing ?? ((eVerticalSpacing?)dbLadderRunAlternating) ?? (InclinedLadders ? eVerticalSpacing.EveryLevel : eVerticalSpacing.Every3rdLevel);
            }
            set
            {
                Options.GetLadderRunOptions().LandingSpacing = value;
            }
        }

        public eDirection LadderOrientation
        {
            get
            {
                return Options?.LadderRunOptions?.LadderOrientation ?? ((eDirection?)dbLadderOrientation) ?? eDirection.Perpendicular;
            }
            set
            {
                Options.GetLadderRunOptions().LadderOrientation = value;
            }
        }

        public eLadderRunAddOn LadderRunAddOn
        {
            get
            {
                // Stored only in the legacy dbLadderRunAddOn field, never in the options; null
                // reads as None. ResetLegacyData does not clear this field, so the value survives
                // migration.
                if (dbLadderRunAddOn == null) return eLadderRunAddOn.None;
                return (eLadderRunAddOn)dbLadderRunAddOn;
            }
            set
            {
                dbLadderRunAddOn = (int)value;
            }
        }

        public eLadderEntranceType ExternalLadderAccessType
        {
            get
            {
                // Deck access values fall back to the legacy field and then to a fixed enum value
                // or Settings.Default, with no parent or model step.
                return Options?.DeckAccessOptions?.OutsideAccessType ?? ((eLadderEntranceType?)dbExternalLadderEntranceType) ?? eLadderEntranceType.SwingGate;
            }
            set
            {
                Options.GetDeckAccessOptions().OutsideAccessType = value;
            }
        }
        public eInternalLadderAccessType InternalLadderAccessType
        {
            get
            {
                return Options?.DeckAccessOptions?.InsideAccessType ?? ((eInternalLadderAccessType?)dbInternalLadderEntranceType) ?? eInternalLadderAccessType.MidTransom;
            }
            set
            {
                Options.GetDeckAccessOptions().InsideAccessType = value;
            }
        }

        public double OutsideLadderAccessSize
        {
            get
            {
                return Options?.DeckAccessOptions?.OutsideEntranceSize ?? ((double?)dbExternalLadderEntranceSize) ?? Settings.Default.LadderExternalAccessSize;
            }
            set
            {
                Options.GetDeckAccessOptions().OutsideEntranceSize = value;
            }
        }

        public double InsideLadderAccessSize
        {
            get
            {
                // The default inside access length comes from one of two settings, chosen by
                // InclinedLadders.
                return Options?.DeckAccessOptions?.InsideAccessLength ?? dbInternalLadderEntranceSize ?? ((InclinedLadders) ? Settings.Default.LadderInternalAccessSizeInclined : Settings.Default.LadderInternalAccessSizeVertical);
            }
            set
            {
                Options.GetDeckAccessOptions().InsideAccessLength = value;
            }
        }

        public double InsideLadderAccessWidth
        {
            get
            {
                return Options?.DeckAccessOptions?.InsideAccessWidth ?? ((double?)dbInternalLadderEntranceWidth) ?? Settings.Default.LadderInternalAccessWidth;
            }
            set
            {
                Options.GetDeckAccessOptions().InsideAccessWidth = value;
            }
        }

        public eUsedSide AccessSideAlignment
        {
            get
            {
                return Options?.LadderRunOptions?.BaySideAlignment ?? eUsedSide.Start;
            }
            set
            {
                Options.GetLadderRunOptions().BaySideAlignment = value;
            }
        }

        public virtual eSide BaseJackSides
        {
            get
            {
                // Vertical settings first, then the legacy screw jack sides, then all bay sides.
                return Options?.VerticalSettings?.BaseJackSides ?? ((eSide?)dbScrewJackSides) ?? Old_Defaults.AllBaySides;
            }
            set
            {
                // The setter stores nothing on the bay. Each vertical gets HasBaseJack when the
                // assigned sides include its ParentSide, and then saves its own options. For a
                // value of Front|Back, a vertical on Front gets a jack. With no verticals the
                // assignment has no effect.
                if (!BayVerticals.IsNullOrEmpty())
                {
                    foreach (var vert in BayVerticals.ToList())
                    {
                        vert.HasBaseJack = value.HasSide(vert.ParentSide);
                        vert.SaveOptions();
                    }
                }
            }
        }

        public eJackType BaseJackType
        {
            get
            {
                return Options?.VerticalOptions?.BaseJackType ?? ((eJackType?)dbScrewJackType) ?? ParentStructure?.JackType ?? Model?.JackType ?? Settings.Default.JackType;
            }
            set
            {
                Options.VerticalOptions.BaseJackType = value;
            }
        }

        public eHeaderType HeaderType
        {
            get
            {
                return Options?.VerticalOptions?.HeaderType ?? ((eHeaderType?)dbBayHeaderType) ?? ParentStructure?.HeaderType ?? Model?.HeaderType ?? Settings.Default.HeaderType;
            }
            set
            {
                Options.VerticalOptions.HeaderType = value;
            }
        }

        public double BaseJackHeight
        {
            get
            {
                // There is no legacy field in this chain; TransferLegacyData still pins the
                // resolved height by assigning the property to itself.
                return Options?.VerticalOptions?.BaseJackHeight ?? ParentStructure?.BaseJackHeight ?? Model?.BaseJackHeight ?? Settings.Default.JackHeight;
            }
            set
            {
                Options.VerticalOptions.BaseJackHeight = value;
            }
        }

        public int NumSillBoards
        {
            get
            {
                // The model step reads the model's vertical options rather than a model property.
                return Options?.VerticalOptions?.NumSillBoards ?? (dbBayNumSillBoards ?? ParentStructure?.NumSillBoards ?? Model?.Options?.VerticalOptions?.NumSillBoards ?? Settings.Default.NumSillBoards);
            }
            set
            {
                Options.VerticalOptions.NumSillBoards = value;
            }
        }

        public int NumUsableDecks
        {
            get
            {
                return Options?.LoadingOptions?.NumWorkingLevels ?? dbNumUsableDecks ?? ParentStructure?.NumUsableDecks ?? Model?.Loading_UsableDecks ?? Settings.Default.NumWorkingLevels;
            }
            set
            {
                Options.GetLoadingOptions().NumWorkingLevels = value;
            }
        }

        public double UnitLiveLoad
        {
            get
            {
                // The last fallback evaluates Settings.Default.UnitLiveLoad_Metric as a formula
                // from Pa to Pa, and uses 0 if that evaluation gives null.
                return Options?.LoadingOptions?.UnitLiveLoad ?? dbUnitLiveLoad ?? ParentStructure?.UnitLiveLoad ?? Model?.LiveUnitLoad ?? FormulaHelper.Evaluate(Settings.Default.UnitLiveLoad_Metric, "Pa", "Pa") ?? 0;
            }
            set
            {
                Options.GetLoadingOptions().UnitLiveLoad = value;
            }
        }

        public virtual bool IsHangingBay
        {
            get
            {
                // A bay counts as hanging when its base jack sides resolve to None.
                return BaseJackSides == eSide.None;
            }
            set
            {
                BaseJackSides = eSide.None;
            }
        }

        public virtual bool IsBracketBay
        {
            get
            {
                // Needs both the BracketBay flag and a ScafBracketBay instance. The setter toggles
                // only the flag, so a plain ScafBay still reads false after being set to true.
                return BayType.HasFlag(eBayType.BracketBay) && this is ScafBracketBay;
            }
            set
            {
                BayType = BayType.SetFlag(eBayType.BracketBay, value);
            }
        }

        public virtual bool IsTopBracketBay()
        {
            // A bracket bay is on top when its parent bay's highest bracket bay on the same side
            // is itself. With no parent bay, or none found on that side, the ?? substitutes this
            // bay and it counts as top.
            if (!IsBracketBay) return false;
            return ((this as ScafBracketBay).ParentBay?.GetTopBracketBay(this.ParentSide) ?? this) == this;
        }

        public virtual bool IsCantileverBay
        {
            get
            {
                // The cast is reached only after IsBracketBay has confirmed the runtime type.
                return IsBracketBay && (this as ScafBracketBay).IsCantileverBay;
            }
        }

        public virtual bool IsConnectorBay
        {
            get
            {
                return BayType.HasFlag(eBayType.ConnectorBay);
            }
            set
            {
                BayType = BayType.SetFlag(eBayType.ConnectorBay, value);
            }
        }

        public virtual bool IsStairwayBay
        {
            get
            {
                return BayType.HasFlag(eBayType.StairwayBay);
            }
            set
            {
                BayType = BayType.SetFlag(eBayType.StairwayBay, value);
            }
        }

        public virtual bool IsStairLandingBay
        {
            get
            {
                return BayType.HasFlag(eBayType.StairLandingBay);
            }
            set
            {
                BayType = BayType.SetFlag(eBayType.StairLandingBay, value);
            }
        }

        public virtual bool IsCornerDeck
        {
            get
            {
                return PlankType == ePlankType.CornerDeck;
            }
            set
            {
                // True stores CornerDeck. False clears the bay's decking plank type only when it
                // currently reads CornerDeck, so PlankType resolves through its fallback chain
                // again. Any other plank type is left as it is.
                if (value)
                {
                    PlankType = ePlankType.CornerDeck;
                }
                else if (PlankType == ePlankType.CornerDeck)
                {
                    Options.GetDeckingOptions().PlankType = null;
                }
            }
        }

        public override ScafPoint StartPoint
        {
            get
            {
                return base.StartPoint;
            }
            set
            {
                base.StartPoint = value;
            }
        }

        public override double Rotation
        {
            get
            {
                return base.Rotation;
            }
            set
            {
                base.Rotation = value;
            }
        }

        #region mid transom access
        public bool? AddMidTransoms
        {
            get
            {
                // Reads false, not null, when unset, and does not consult the parent. The other
                // mid transom values fall back to the parent structure's options and read null
                // when neither sets them. MidTransom_Quantity has no parent step.
                return Options?.MidTransomOptions?.AddMidTransoms ?? false;
            }
            set
            {
                Options.GetMidTransomOptions().AddMidTransoms = value;
            }
        }

        public eContentAlignment? MidTransomAlignment
        {
            get
            {
                return Options?.MidTransomOptions?.Alignment ?? ParentStructure?.Options?.MidTransomOptions?.Alignment;
            }
            set
            {
                Options.GetMidTransomOptions().Alignment = value;
            }
        }

        public double? MidTransomSpacing
        {
            get
            {
                return Options?.MidTransomOptions?.Spacing ?? ParentStructure?.Options?.MidTransomOptions?.Spacing;
            }
            set
            {
                Options.GetMidTransomOptions().Spacing = value;
            }
        }

        public double? MidTransomStartDistance
        {
            get
            {
                return Options?.MidTransomOptions?.StartDistance ?? ParentStructure?.Options?.MidTransomOptions?.StartDistance;
            }
            set
            {
                Options.GetMidTransomOptions().StartDistance = value;
            }
        }

        public eMidTransomType? MidTransomType
        {
            get
            {
                return Options?.MidTransomOptions?.TransomType ?? ParentStructure?.Options?.MidTransomOptions?.TransomType;
            }
            set
            {
                Options.GetMidTransomOptions().TransomType = value;
            }
        }

        public double? MidTransomLateralOffset
        {
            get
            {
                return Options?.MidTransomOptions?.LateralOffset ?? ParentStructure?.Options?.MidTransomOptions?.LateralOffset;
            }
            set
            {
                Options.GetMidTransomOptions().LateralOffset = value;
            }
        }

        public bool? MidTransom_ButtDecks
        {
            get
            {
                return Options?.MidTransomOptions?.ButtDecks ?? ParentStructure?.Options?.MidTransomOptions?.ButtDecks;
            }
            set
            {
                Options.GetMidTransomOptions().ButtDecks = value;
            }
        }

        public bool? MidTransom_RemoveLedgers
        {
            get
            {
                return Options?.MidTransomOptions?.RemoveLedgers ?? ParentStructure?.Options?.MidTransomOptions?.RemoveLedgers;
            }
            set
            {
                Options.GetMidTransomOptions().RemoveLedgers = value;
            }
        }

        public bool? MidTransom_EqualDeckSplit
        {
            get
            {
                return Options?.MidTransomOptions?.EqualDeckSplit ?? ParentStructure?.Options?.MidTransomOptions?.EqualDeckSplit;
            }
            set
            {
                Options.GetMidTransomOptions().EqualDeckSplit = value;
            }
        }

        public double? MidTransom_MaxDeckLength
        {
            get
            {
                return Options?.MidTransomOptions?.MaxDeckLength ?? ParentStructure?.Options?.MidTransomOptions?.MaxDeckLength;
            }
            set
            {
                Options.GetMidTransomOptions().MaxDeckLength = value;
            }
        }

        public int? MidTransom_Quantity
        {
            get
            {
                return Options?.MidTransomOptions?.Quantity;
            }
            set
            {
                Options.GetMidTransomOptions().Quantity = value;
            }
        }
        #endregion

        public bool HasTies
        {
            // True when any tie side flag is set.
            get { return TieSides != 0; }
        }

        public bool GetIsPlanked()
        {
            // The Skip arrangement overrides everything else. A stairway bay counts as planked
            // only when its top level is. Other bays need any planked level. A bay with no levels
            // is never planked.
            if (PlankArrangement == ePlankArrangement.Skip)
                return false;
            if (!BayLevels.IsNullOrEmpty())
            {
                if (IsStairwayBay)
                    return TopLevel.IsPlanked;
                else
                    return BayLevels.Any(x => x.IsPlanked);
            }
            return false;
        }

        public eSide LoadingSide
        {
            get
            {
                return Options?.SideSettings?.LoadingSides ?? eSide.None;
            }
            set
            {
                Options.SideSettings.LoadingSides = value;
            }
        }

        public int GetNumTotalNodes()
        {
            // With levels, the node count is the sum of each level's possible nodes. Without
            // levels, it is the largest node count among the verticals.
            if (!BayLevels.IsNullOrEmpty())
                return BayLevels.Sum(x => x.GetPossibleNumLevelNodes());

            if (!BayVerticals.IsNullOrEmpty())
                return BayVerticals.Max(x => x.NumBayNodes);

            // With no children, the count comes from the height: 2000 over a spacing of 500 gives
            // 4.0, and adding 1 for the bottom node gives 5. The Round(.01) step runs before the
            // cast truncates.
            return (int)(TargetHeight / NodeSpacing).Round(.01) + 1;
        }

        public int GetSideStartNumLevelNodes(eSide side)
        {
            // Without levels this is the whole-bay count. Otherwise it is the top level's starting
            // node index plus that level's own count for the side.
            if (this.TopLevel == null)
                return GetNumTotalNodes();
            else
                return this.TopLevel.BayNodeIndex + this.TopLevel.GetSideStartNumLevelNodes(side);
        }

        internal IEnumerable<ScafBracketBay> GetAllBracketBays()
        {
            // Flattens every level's bracket bays in level order. The query is deferred.
            return BayLevels.SelectMany(x => x.BracketBays);
        }

        internal IEnumerable<ScafBracketBay> GetBracketBays(eSide side)
        {
            // Materialized, so callers get a fixed list of bracket bays on that side.
            return GetAllBracketBays().Where(x => x.ParentSide == side).ToList();
        }

        internal ScafBracketBay GetTopBracketBay(eSide side)
        {
            // Highest BaseElevation wins. OrderBy is stable, so among equal elevations the last
            // one in level order is returned.
            return GetBracketBays(side).OrderBy(x => x.BaseElevation).LastOrDefault();
        }

        public double GetBaseToGroundDist()
        {
            // The largest drop from the bay's base elevation to any vertical's base. With a bay
            // base of 1000 and verticals at 600 and 800, the result is 400. Without verticals, the
            // base jack height plus the model's lower node distance is used.
            if (!BayVerticals.IsNullOrEmpty())
                return BayVerticals.Max(x => BaseElevation - x.GetVerticalBaseElevation());
            return BaseJackHeight + Model.LowerNodeDist;
        }

        public bool IsStraight()
        {
            return true;
        }

        public void ResetOverrides()
        {
            // Replaces the side settings and clears the fall protection, deck access, tie and
            // brace groups. Those properties then resolve from legacy fields, the parent, the
            // model and defaults again. Decking, ladder, loading and vertical options are kept.
            // Only the cached object changes; nothing is saved here.
            Options.SideSettings = new SideSettings();
            Options.FallProtectionOptions = null;
            Options.DeckAccessOptions = null;
            Options.TieSupportOptions = null;

            Options.FaceBraceOptions = null;
            Options.PlanBraceOptions = null;
        }

        public void Reset()
        {
            // Saves this bay's cached options first, then the model's and the parent structure's,
            // then each vertical and each level. The child sequences are copied to lists before
            // iterating.
            SaveOptions();
            Model?.SaveOptions();
            ParentStructure?.SaveOptions();
            BayVerticals.ToList().ForEach(x => x.SaveOptions());
            BayLevels.ToList().ForEach(x => x.SaveOptions());
        }
        public eSide GetAllTieSides()
        {
            eSide sides = eSide.None;
            // Unions the tie sides of every level that has ties; with none the result is None.
            BayLevels.Where(x => x.HasTies).ToList().ForEach(x => sides = sides.AddSides(x.TieSides));
            return sides;
        }
        /// <summary>
        /// The four bay sides in the order Front, Back, Right, Left.
        /// </summary>
        public static List<eSide> BaySides = new List<eSide>() { eSide.Front, eSide.Back, eSide.Right, eSide.Left };

        public double DeadLoad { get; set; }

        public double LiveLoad { get; set; }

        /// <summary>
        /// Overridable; here every vertical of the bay supports it, returned as a new list.
        /// </summary>
        public virtual List<ScafVertical> GetSupportVerticals()
        {
            return BayVerticals.ToList();
        }
        /// <summary>
        /// Moves all legacy data into _Options, then saves and clears the legacy fields. It is
        /// called only from the Options getter, after _Options has been assigned.
        /// </summary>
        private void TransferLegacyData()
        {
            try
            {
                this.TransferLegacyData<BayOptions>(_Options);
                // Side settings are prepared before any side flag is written into them below.
                _Options.GetSideSetting(this);
                //Legacy Params
                if (BayType != eBayType.Default) BayType = BayType;
                // Each self-assignment resolves the getter through the legacy field, parent, model
                // and defaults, and the setter stores the result as an explicit option. The value
                // therefore survives ResetLegacyData. This is how dbBraceType, dbPlankType,
                // dbToeboardType, dbScrewJackType, dbBayHeaderType and dbBayNumSillBoards are
                // carried over. For example, with no dbPlankType and a parent plank type, the
                // options now hold the parent's type. BayType is only pinned when it is not
                // Default.
                BraceType = BraceType;
                PlankType = PlankType;
                ToeboardType = ToeboardType;
                BaseJackType = BaseJackType;
                BaseJackHeight = BaseJackHeight;
                HeaderType = HeaderType;
                NumSillBoards = NumSillBoards;
                if (VisBayShapeUId != null) _Options.PlanShapeId = VisBayShapeUId;
                // Assigned after VisBayShapeUId, so VisShapeUId wins when both exist.
                if (VisShapeUId != null) _Options.PlanShapeId = VisShapeUId;
                // Moved only when true, so a stored false leaves the options' skip flag unset.
                if (dbSkip == true) _Options.IsSkipped = dbSkip;
                if (dbWorkPhaseIndex != null) _Options.WorkPhaseIndex = dbWorkPhaseIndex;
                if (OverlappedPlanks) _Options.GetDeckingOptions().OverlapPlanks = OverlappedPlanks;
                LedgerSides = LedgerSides; //set setting sides

                //Old Data Params
                if (dbGuardrailSides != null) _Options.SideSettings.GuardrailSides = (eSide)dbGuardrailSides;
                else GuardrailSides = GuardrailSides;
                // Guardrail and netting sides take the legacy value or else pin the resolved
                // default. Toeboard, bracket and vertical brace sides are written only when a
                // legacy value exists.
                if (dbToeboardSides != null) _Options.SideSettings.ToeboardSides = (eSide)dbToeboardSides;
                if (dbBracketSides != null) _Options.SideSettings.BracketSides = (eSide)dbBracketSides;
                if (dbNettingSides != null) _Options.SideSettings.NettingSides = (eSide)dbNettingSides;
                else NettingSides = NettingSides;
                if (dbVerticalBraceSides != null) _Options.SideSettings.VerticalBraceSides = (eSide)dbVerticalBraceSides;
                if (dbVBraceDirection != null) _Options.GetFaceBracingOptions().BraceDirection = (eDiagonalDirection)dbVBraceDirection;
                if (dbHBraceDirection != null) _Options.GetPlanBracingOptions().BraceDirection = (eDiagonalDirection)dbHBraceDirection;

                if (dbNumLevelNodes != null) _Options.NumLiftNodes = dbNumLevelNodes;
                if (dbTargetHeight != null) _Options.Height = dbTargetHeight;

                // Creates the bracket option group when absent and stores the size as its Length.
                // Options returns the cached _Options here, so no reload happens.
                if (dbBracketSize != null)
                    (Options.BracketOptions ?? (Options.BracketOptions = new HorizontalOptions())).Length = dbBracketSize;

                if (dbBracketConfig != null) _Options.SideBracketConfig = (eBracketConfig)dbBracketConfig;

                if (dbPlankDirection != null) _Options.GetDeckingOptions().PlankDirection = (eDirection)dbPlankDirection;
                if (dbPlankArrangment != null) _Options.GetDeckingOptions().PlankArrangement = (ePlankArrangement)dbPlankArrangment;

                if (dbGuardrailType != null) _Options.GetFallProtectionOptions().GuardrailType = (eGuardrailType)dbGuardrailType;
                if (dbTieSides != null) _Options.SideSettings.TieSides = (eSide)dbTieSides;
                if (dbTieType != null) _Options.GetTieSupportOptions().TieType = (eTieType)dbTieType;
                if (dbTieStartLevel != null) _Options.GetTieSupportOptions().StartLevel = dbTieStartLevel;
                if (dbTieVerticalSpacing != null) _Options.GetTieSupportOptions().VerticalSpacing = (eVerticalSpacing)dbTieVerticalSpacing;
                // This goes through the BaseJackSides setter, which sets and saves jack flags on
                // each vertical instead of storing sides in the options.
                if (dbScrewJackSides != null) this.BaseJackSides = (eSide)dbScrewJackSides;

                if (dbUnitLiveLoad != null) _Options.GetLoadingOptions().UnitLiveLoad = dbUnitLiveLoad;
                if (dbNumUsableDecks != null) _Options.GetLoadingOptions().NumWorkingLevels = dbNumUsableDecks;

                // Ladder run and deck access values are each copied only when the legacy field
                // holds a value, so anything inherited stays unset.
                if (dbAccessStartLevel != null) _Options.GetLadderRunOptions().StartLevel = dbAccessStartLevel;
                if (dbAccessTopLevel != null) _Options.GetLadderRunOptions().TopLevel = dbAccessTopLevel;
                if (dbAccessSide != null) _Options.GetLadderRunOptions().BaySide = (eSide)dbAccessSide;
                if (dbLadderRunConfig != null) _Options.GetLadderRunOptions().LadderRunConfig = (eLadderRunConfig)dbLadderRunConfig;
                if (dbHasLadders != null) _Options.AddLadders = dbHasLadders;
                if (dbLadderMaterial != null) _Options.GetLadderRunOptions().LadderMaterialType = (eLadderMaterial)dbLadderMaterial;
                if (dbExternalLadderEntranceType != null) _Options.GetDeckAccessOptions().OutsideAccessType = (eLadderEntranceType)dbExternalLadderEntranceType;
                if (dbInternalLadderEntranceType != null) _Options.GetDeckAccessOptions().InsideAccessType = (eInternalLadderAccessType)dbInternalLadderEntranceType;
                if (dbExternalLadderEntranceSize != null) _Options.GetDeckAccessOptions().OutsideEntranceSize = dbExternalLadderEntranceSize;
                if (dbInternalLadderEntranceSize != null) _Options.GetDeckAccessOptions().InsideAccessLength = dbInternalLadderEntranceSize;
                if (dbInternalLadderEntranceWidth != null) _Options.GetDeckAccessOptions().InsideAccessWidth = dbInternalLadderEntranceWidth;
                if (dbLadderRunAlternating != null) _Options.GetLadderRunOptions().LandingSpacing = (eVerticalSpacing)dbLadderRunAlternating;
                if (dbLadderOrientation != null) _Options.GetLadderRunOptions().LadderOrientation = (eDirection)dbLadderOrientation;

                //run all side settings through save
                _Options.SideSettings.GetAllSideOptions();

                //Apply Panel Data
                foreach (var panel in BayPanels.Where(x => x.ParentSide != eSide.None).ToList())
                {
                    // Panels whose ParentSide is None are filtered out first, because panel
                    // options are looked up by side.
                    TransferPanelData(panel);
                }

                //always remove empty options
                _Options.RemoveEmptyOptions();

                // The Options getter tests for this marker, so once these options are stored the
                // migration does not run again. Saving comes before ResetLegacyData, so the stored
                // options hold the migrated values by the time the db fields are cleared.
                _Options.ClassType = nameof(ScafBay);
                SaveOptions();
                ResetLegacyData();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sets every legacy field read by the migration to null, plus VisBayShapeUId, so getters
        /// afterwards see only options and inherited values. dbLadderRunAddOn and OverlappedPlanks
        /// keep their values.
        /// </summary>
        private void ResetLegacyData()
        {
            dbGuardrailSides = null;
            dbBracketSides = null;
            dbToeboardSides = null;
            dbNettingSides = null;
            dbVerticalBraceSides = null;
            dbVBraceDirection = null;
            dbBraceType = null;
            dbHBraceDirection = null;
            dbBayType = null;
            dbNumLevelNodes = null;
            dbTargetHeight = null;
            dbBracketSize = null;
            dbBracketConfig = null;
            dbPlankDirection = null;
            dbPlankType = null;
            dbToeboardType = null;
            dbPlankArrangment = null;
            dbGuardrailType = null;
            dbAccessStartLevel = null;
            dbAccessTopLevel = null;
            dbAccessSide = null;
            dbLadderRunConfig = null;
            dbHasLadders = null;
            dbLadderMaterial = null;
            dbExternalLadderEntranceType = null;
            dbInternalLadderEntranceType = null;
            dbExternalLadderEntranceSize = null;
            dbInternalLadderEntranceSize = null;
            dbInternalLadderEntranceWidth = null;
            dbLadderRunAlternating = null;
            dbLadderOrientation = null;
            dbTieSides = null;
            dbTieType = null;
            dbTieStartLevel = null;
            dbTieVerticalSpacing = null;
            dbScrewJackSides = null;
            dbScrewJackType = null;
            dbBayHeaderType = null;
            dbBayNumSillBoards = null;
            VisBayShapeUId = null;
            dbUnitLiveLoad = null;
            dbNumUsableDecks = null;
        }

        /// <summary>
        /// Copies one panel's legacy fields into the panel options of its side: a generic transfer
        /// first, then each field that holds a value. Material ids are copied only when not empty,
        /// and the legacy guardrail config becomes SkipGuardrails.
        /// </summary>
        private void TransferPanelData(ScafBayPanel panel)
        {
            // Indexed by the panel's side, so panels sharing a side write into the same options
            // object.
            var panelOptions = this.Options.SideSettings[panel.ParentSide];
            panel.TransferLegacyData(panelOptions);

            //transfer specific properties
            if (panel.dbHasGuardrail != null)
                panelOptions.HasGuardrail = panel.dbHasGuardrail;
            if (panel.dbHasNetting != null)
                panelOptions.HasNetting = panel.dbHasNetting;
            if (panel.dbHasToeboard != null)
                panelOptions.HasToeboard = panel.dbHasToeboard;
            if (panel.dbHasVBrace != null)
                panelOptions.HasFaceBrace = panel.dbHasVBrace;
            if (panel.dbTieSide != null)
                panelOptions.TieSides = (eUsedSide?)panel.dbTieSide;
            if (panel.dbLedgerLength != null)
                panelOptions.GetLedgerOptions().Length = panel.dbLedgerLength;
            if (!panel.dbLedgerMaterialID.IsNullOrEmpty())
                panelOptions.GetLedgerOptions().MaterialID = panel.dbLedgerMaterialID;
            if (panel.dbLedgerType != null)
                panelOptions.GetLedgerOptions().MaterialType = (eHorizontalType?)panel.dbLedgerType;
            if (panel.dbSplitLedgerLength != null)
            {
                // A single legacy split length feeds both the ledger split and the guardrail
                // split.
                panelOptions.GetLedgerSplitOptions().Length = panel.dbSplitLedgerLength;
                panelOptions.GetGuardrailSplitOptions().Length = panel.dbSplitLedgerLength;
            }
            if (panel.dbSplitLedgerSide != null)
                panelOptions.LedgerSplitSide = (eUsedSide?)panel.dbSplitLedgerSide;
            if (panel.dbSplitGuardrailSide != null)
                panelOptions.GuardrailSplitSide = (eUsedSide?)panel.dbSplitGuardrailSide;
            if (!panel.dbSplitLedgerMaterialID.IsNullOrEmpty())
                panelOptions.GetLedgerSplitOptions().MaterialID = panel.dbSplitLedgerMaterialID;
            if (panel.dbGuardrailLength != null)
                panelOptions.GetGuardrailOptions().Length = panel.dbGuardrailLength;
            if (!panel.dbGuardrailMaterialID.IsNullOrEmpty())
                panelOptions.GetGuardrailOptions().MaterialID = panel.dbGuardrailMaterialID;
            if (panel.dbGuardrailLedgerType != null)
                panelOptions.GetGuardrailOptions().MaterialType = (eHorizontalType?)panel.dbGuardrailLedgerType;
            if (panel.dbGuardrailType != null)
                panelOptions.GetFallProtectionOptions().GuardrailType = (eGuardrailType?)panel.dbGuardrailType;
            if (panel.dbToeboardType != null)
                panelOptions.GetFallProtectionOptions().ToeboardType = (eToeboardType?)panel.dbToeboardType;
            if (panel.dbVBraceDirection != null)
                panelOptions.GetFaceBraceOptions().BraceDirection = (eDiagonalDirection?)panel.dbVBraceDirection;
            if (panel.dbTieType != null)
                panelOptions.GetTieSupportOptions().TieType = (eTieType?)panel.dbTieType;
            if (panel.dbBraceType != null)
                panelOptions.GetFaceBraceOptions().BraceType = (eBraceType?)panel.dbBraceType;
            if (!panel.dbGuardrailConfig.IsNullOrEmpty())
                panelOptions.GetFallProtectionOptions().SkipGuardrails = panel.dbGuardrailConfig;
            if (panel.dbSkip != null)
                panelOptions.IsSkipped = panel.dbSkip;
            if (panel.dbWorkPhaseIndex != null)
                panelOptions.WorkPhaseIndex = panel.dbWorkPhaseIndex;

            //remove empty options
            panelOptions.RemoveEmptyOptions();
        }
    }
}
