/*
 * Represents one level of a scaffold bay. Its settings live in a BayLevelOptions object that is
 * cached in _Options and stored as JSON in dbScafOptions, and the older db* columns hold data in
 * an earlier layout. The first read of Options loads the options. For records that look old (JSON
 * without a ClassType entry, or no JSON on a subclass), it runs TransferLegacyData, which copies
 * the columns and each side panel's values into the options, saves them and clears the columns.
 * Most properties resolve in layers: this level's options, then the owner bay, then the model,
 * then Settings.Default. Side features get a default from the bay and the level's position, which
 * side settings can override per side, and the per-side helpers size nodes, offsets and guardrail
 * patterns from these values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Ixrodor.Exchange.Core;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;



namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    /// KnownType lets the data contract serializer accept ScafStairLevel instances wherever a
    /// ScafBayLevel is declared.
    /// </summary>
    [DataContract, KnownType(typeof(ScafStairLevel))]
    public class ScafBayLevel : ScafElement, IEntityWithSideOptions<BayLevelOptions>
    {
        // Persisted Information
        [DataMember]
        public int? dbNumLevelNodes { get; set; }

        /// <summary>
        /// Legacy plan-brace flag. HasPlanBrace falls back to it when Options is null, and
        /// migration copies it only when it is true.
        /// </summary>
        [DataMember]
        public bool HasHorizontalBrace { get; set; }

        /// <summary>
        /// Legacy deck position. Any non-null value marks the level planked during migration, and a
        /// non-zero value also becomes DeckNodeOffset: 2 gives planked with offset 2, while 0 gives
        /// planked with no offset.
        /// </summary>
        [DataMember]
        public int? PlankedNodeIndex { get; set; }

        [DataMember]
        public int? dbPlankDirection { get; set; }

        [DataMember]
        public int? dbPlankType { get; set; }

        [DataMember]
        public int? dbLedgerSides { get; set; }

        /// <summary>
        /// Besides migration, the GuardrailSides getter returns this column directly while it is
        /// non-null, so side settings are bypassed until migration clears it; dbToeboardSides works
        /// the same way for ToeboardSides.
        /// </summary>
        [DataMember]
        public int? dbGuardrailSides { get; set; }

        [DataMember]
        public int? dbToeboardSides { get; set; }

        [DataMember]
        public int? dbVerticalBraceSides { get; set; }

        [DataMember]
        public int? dbNettingSides { get; set; }

        [DataMember]
        public int? dbSideBracketSides { get; set; }

        [DataMember]
        public int? dbTieSides { get; set; }

        [DataMember]
        public int? dbVBraceDirection { get; set; }

        [DataMember]
        public int? dbBraceType { get; set; }

        [DataMember]
        public int? dbHBraceDirection { get; set; }

        [DataMember]
        public int? dbGuardrailType { get; set; }

        [DataMember]
        public int? dbToeboardType { get; set; }

        [DataMember]
        public int? dbTieType { get; set; }

        /// <summary>
        /// dbBayType, dbMidTransomDist, dbMidTransomLength, dbNumPlanks and dbPlankSide are set to
        /// null by TransferLegacyData without being copied into Options.
        /// </summary>
        [DataMember]
        public int? dbBayType { get; set; }

        [DataMember]
        public bool? dbIsStairLevel { get; set; }

        [DataMember]
        public double? dbMidTransomDist { get; set; }

        [DataMember]
        public double? dbMidTransomLength { get; set; }

        /// <summary>
        /// Migration moves this value into LoadingSide, not into any mid-transom option.
        /// </summary>
        [DataMember]
        public int? dbMidTransomSide { get; set; }

        [DataMember]
        public int? dbNumPlanks { get; set; }

        [DataMember]
        public int? dbPlankSide { get; set; }

        /// <summary>
        /// Cached options, where null means not loaded yet. The Options getter fills it on first
        /// read, the Options setter replaces it, and CopyFrom clears it.
        /// </summary>
        protected BayLevelOptions _Options;
        public ScafBayLevel()
        {

        }
        /// <summary>
        /// After the base constructor runs with other, CopyFrom takes over other's options JSON.
        /// </summary>
        public ScafBayLevel(ScafBayLevel other) : base(other)
        {
            CopyFrom(other);
        }
        public void CopyFrom(ScafBayLevel other)
        {
            // Saving other's cached options first writes edits made in memory into its
            // dbScafOptions, so they are part of the JSON copied on the next line.
            other.SaveOptions();
            dbScafOptions = other.dbScafOptions;
            // Dropping the cache makes the next Options read on this instance go through
            // GetOptions again instead of reusing an earlier object.
            _Options = null;
        }

        #region Parents & Children Helper Methods
        /// <summary>
        /// The parent element cast to ScafBay; a parent of another type yields null, which sends
        /// every bay fallback below on to the model or the defaults.
        /// </summary>
        public ScafBay OwnerBay
        {
            get => ParentElement as ScafBay;
            set => ParentElement = value;
        }

        /// <summary>
        /// Child bracket bays of this level; empty when there are no children.
        /// </summary>
        public IEnumerable<ScafBracketBay> BracketBays
        {
            get
            {
                if (ChildElements.IsNullOrEmpty())
                    return Enumerable.Empty<ScafBracketBay>();
                return ChildElements.OfType<ScafBracketBay>();
            }
        }

        /// <summary>
        /// Child level panels; empty when there are no children. Migration reads these to move
        /// per-side legacy data.
        /// </summary>
        public IEnumerable<ScafLevelPanel> GetLevelPanels()
        {
            if (ChildElements.IsNullOrEmpty())
                return Enumerable.Empty<ScafLevelPanel>();
            return ChildElements.OfType<ScafLevelPanel>();
        }
        #endregion

        #region Properties
        #region Storage and Helpers

        #region Options
        public BayLevelOptions Options
        {
            // Lazy loader: on first read it loads the options, migrates old-format data if needed,
            // saves new options and attaches the side settings to this level.
            get
            {
                if (_Options == null)
                {
                    _Options = this.GetOptions<BayLevelOptions>();
                    if(_Options != null)
                    {
                        // Migration runs when the stored JSON has no ClassType entry, or when
                        // there is no JSON and the runtime type is a subclass such as
                        // ScafStairLevel. Otherwise only GetSideSetting is called with this level,
                        // so a plain ScafBayLevel with no JSON is not migrated.
                        if ((!dbScafOptions.IsNullOrEmpty() && !dbScafOptions.HasString("ClassType")) || (dbScafOptions.IsNullOrEmpty() && GetType().Name != nameof(ScafBayLevel)))
                            TransferLegacyData();
                        else
                            _Options.GetSideSetting(this);

                        // If dbScafOptions is still empty at this point, the options just obtained
                        // are saved so later loads find them.
                        if(dbScafOptions.IsNullOrEmpty())
                            SaveOptions(_Options);
                    }
                    // Runs even when GetOptions returned null; SetPanelOptionsOwner returns early
                    // in that case.
                    SetPanelOptionsOwner();
                }
                // This can be null when GetOptions returns null, which is why most getters below
                // read through Options?.
                return _Options;
            }
            set
            {
                // The setter replaces the cache and the stored JSON together so they stay in step;
                // null clears both.
                _Options = value;
                if (_Options != null)
                    dbScafOptions = _Options.ToJson();
                else
                    dbScafOptions = null;
            }
        }

        /// <summary>
        /// Points the side settings back at this level. It skips when there are no side settings or
        /// when they already belong to this level.
        /// </summary>
        public void SetPanelOptionsOwner()
        {
            if (_Options?.SideSettings == null || _Options.SideSettings.OwnerElement == this)
                return;
            _Options.SideSettings.OwnerElement = this;
        }
        public void SaveOptions(BayLevelOptions options) => this.SaveOptions<BayLevelOptions>(options);
        /// <summary>
        /// Stores whatever is cached, which may be null; it does not reload anything.
        /// </summary>
        public void SaveOptions()
        {
            SaveOptions(_Options);
        }
        #endregion

        public override List<eScafUnitType> ExcludedScafUnits
        {
            // When Options is null, each read returns a new empty list, so items added to that
            // list are not kept.
            get => Options?.ExcludedScafUnits ?? new List<eScafUnitType>();
            set => Options.ExcludedScafUnits = value;
        }

        public override TransformOptions Transform
        {
            // Any obsolete position JSON in dbPosition is moved into Options.Transform once and
            // then cleared, so later reads go straight to Options. A dbPosition that deserializes
            // to null is still cleared.
            get
            {
                // Check for Obsolete Legacy Data
                if (!dbPosition.IsNullOrEmpty())
                {
                    var xform = dbPosition.JsonDeserialize<TransformOptions>();
                    if (xform != null)
                        Options.Transform = xform;
                    dbPosition = null;
                }

                return Options.Transform;
            }
            set => Options.Transform = value;
        }

        public override double NodeSpacing
        {
            // Spacing comes from the owner bay, then the model, then the base value; the setter
            // ignores writes.
            get => OwnerBay?.NodeSpacing ?? Model?.NodeSpacing ?? base.NodeSpacing;
            set { }
        }

        public override bool Skip
        {
            get => Options?.IsSkipped ?? base.Skip;
            set => Options.IsSkipped = value;
        }

        #region NumLevelNodes
        public int NumLevelNodes
        {
            // Resolution order: this level's lift-node option, then the bay, then the model's lift
            // nodes, then Settings.Default.
            get => Options?.NumLiftNodes ?? OwnerBay?.NumLevelNodes ?? Model?.NumLiftNodes ?? Settings.Default.NumLevelNodes;
            // Clamped to at least 1, so writing 0 or -3 stores 1.
            set => Options.NumLiftNodes = Math.Max(1, value);
        }
        #endregion

        #region PlanShapeId
        public override Guid? PlanShapeId
        {
            get => Options?.PlanShapeId ?? base.PlanShapeId;
            set => Options.PlanShapeId = value;
        }
        #endregion

        #region IsPlanked
        public int DeckNodeOffset
        {
            // Nodes the deck sits above the level base, or 0 when unset. GetBaseNodeOffset adds
            // each side's own offset to it.
            get => Options?.DeckNodeOffset ?? 0;
            set => Options.DeckNodeOffset = value;
        }
        public bool IsPlanked
        {
            get => Options?.IsPlanked ?? false;
            set => Options.IsPlanked = value;
        }
        #endregion

        #region PlankDirection
        public eDirection PlankDirection
        {
            // The decking getters (direction, type and arrangement) read the level's decking
            // options, then the bay, then a default. The setters create decking options on demand
            // through GetDeckingOptions.
            get => Options?.DeckingOptions?.PlankDirection ?? OwnerBay?.PlankDirection ?? Settings.Default.PlankDirection;
            set => Options.GetDeckingOptions().PlankDirection = value;
        }
        #endregion

        #region PlankType
        public ePlankType PlankType
        {
            get => Options?.DeckingOptions?.PlankType ?? OwnerBay?.PlankType ?? Settings.Default.PlankType;
            set => Options.GetDeckingOptions().PlankType = value;
        }
        #endregion

        #region PlankArrangement
        public ePlankArrangement PlankArrangement
        {
            get => Options?.DeckingOptions?.PlankArrangement ?? OwnerBay?.PlankArrangement ?? ePlankArrangement.Default;
            set => Options.GetDeckingOptions().PlankArrangement = value;
        }
        #endregion

        #region LedgerSides
        public eSide LedgerSides
        {
            get
            {
                // The default handed to GetFeatureSideValues is the bay's ledger sides, or all bay
                // sides when there is no bay; the side settings may override it per side. The
                // setter passes the currently resolved value along with the new one.
                return Options.SideSettings.GetFeatureSideValues(eSideFeature.Ledger, OwnerBay?.LedgerSides ?? Old_Defaults.AllBaySides);
            }
            set => Options.SideSettings.SetFeatureSideValues(eSideFeature.Ledger, value, LedgerSides);
        }
        #endregion

        #region GuardrailSides
        public eSide GuardrailSides
        {
            get
            {
                // A non-null legacy column wins outright until migration clears it.
                if (dbGuardrailSides != null)
                    return (eSide)dbGuardrailSides;
                // The default is no guardrails unless the level needs fall protection. In that
                // case the bay's guardrail sides are used with the loading side removed: if the
                // bay has guardrails on A and on the loading side, only A remains.
                eSide sides = eSide.None;
                if (RequiresFallProtection() && OwnerBay != null)
                {
                    sides = OwnerBay.GuardrailSides;
                }
                if (LoadingSide != eSide.None)
                    sides = sides.RemoveFlag(LoadingSide);
                return Options.SideSettings.GetFeatureSideValues(eSideFeature.Guardrail, sides);
            }
            set => Options.SideSettings.SetFeatureSideValues(eSideFeature.Guardrail, value, GuardrailSides);
        }

        /// <summary>
        /// Planked levels need fall protection, except at ground level, where they need it only
        /// when the GroundPlankedLevelFallProtection setting is on.
        /// </summary>
        public bool RequiresFallProtection() => IsPlanked && (Settings.Default.GroundPlankedLevelFallProtection || !IsGroundLevel());
        /// <summary>
        /// Ground level means a base level (elevation 0) whose bay has more than one level, base
        /// jacks on all bay sides and a base-to-ground distance under one node spacing.
        /// </summary>
        public bool IsGroundLevel() => IsBaseLevel() && (OwnerBay == null || (OwnerBay.BayLevels.Count() > 1 && OwnerBay.BaseJackSides == Old_Defaults.AllBaySides && OwnerBay.GetBaseToGroundDist() < NodeSpacing));
        #endregion

        #region Toeboards
        public eSide ToeboardSides
        {
            get
            {
                if (dbToeboardSides != null)
                    return (eSide)dbToeboardSides;
                // Follows the guardrail pattern, but both the loading side and the netting sides
                // are removed from the bay's toeboard sides. Toeboards are therefore not defaulted
                // on sides that carry netting.
                eSide sides = eSide.None;
                if (RequiresFallProtection() && OwnerBay != null)
                {
                    sides = OwnerBay.ToeboardSides;
                    sides = sides.RemoveFlag(LoadingSide);
                    sides = sides.RemoveFlag(NettingSides);
                }
                return Options.SideSettings.GetFeatureSideValues(eSideFeature.ToeBoard, sides);
            }
            set => Options.SideSettings.SetFeatureSideValues(eSideFeature.ToeBoard, value, ToeboardSides);
        }
        #endregion

        #region VerticalBraces
        public eSide VerticalBraceSides
        {
            get
            {
                eSide sides = eSide.None;
                // The bay's vertical-brace sides are inherited only when CanInheritVBrace allows
                // it; otherwise the default is none.
                if (OwnerBay != null && CanInheritVBrace())
                    sides = OwnerBay.VerticalBraceSides;
                return Options.SideSettings.GetFeatureSideValues(eSideFeature.VerticalBrace, sides);
            }
            set => Options.SideSettings.SetFeatureSideValues(eSideFeature.VerticalBrace, value, VerticalBraceSides);
        }
        /// <summary>
        /// A level needs at least 2 nodes, and the top level needs at least 4. A top level with 3
        /// nodes inherits nothing, while a lower level with 2 nodes does.
        /// </summary>
        public bool CanInheritVBrace() => NumLevelNodes > 1 && (!IsTopLevel() || NumLevelNodes > 3);
        #endregion

        #region Nettings
        public eSide NettingSides
        {
            // Netting defaults to the bay's netting sides, or none without a bay.
            get => Options.SideSettings.GetFeatureSideValues(eSideFeature.Netting, OwnerBay?.NettingSides ?? eSide.None);
            set => Options.SideSettings.SetFeatureSideValues(eSideFeature.Netting, value, NettingSides);
        }

        #region HasBottomNetting
        public bool HasBottomNetting
        {
            get => Options?.HasBottomNetting ?? false;
            set => Options.HasBottomNetting = value;
        }
        #endregion
        #endregion

        #region BracketSides
        /// <summary>
        /// Bracket sides and tie sides have no bay fallback: unset means none.
        /// </summary>
        public eSide BracketSides
        {
            get => Options?.SideSettings?.BracketSides ?? eSide.None;
            set => Options.SideSettings.BracketSides = value;
        }
        #endregion

        #region LoadingSide
        public eSide LoadingSide
        {
            // Unlike bracket and tie sides, an unset loading side falls back to the bay's own side
            // settings.
            get => Options?.SideSettings?.LoadingSides ?? OwnerBay?.Options?.SideSettings?.LoadingSides ?? eSide.None;
            set => Options.SideSettings.LoadingSides = value;
        }
        #endregion

        #region TieSides
        public eSide TieSides
        {
            get => Options?.SideSettings?.TieSides ?? eSide.None;
            set => Options.SideSettings.TieSides = value;
        }
        #endregion

        #region BraceDirections
        public eDiagonalDirection VBraceDirection
        {
            get
            {
                // A direction set on the level wins. When the bay alternates, odd indexes get
                // Backward and even ones Forward, so index 3 is Backward and index 4 Forward.
                // Other bay values pass through, and with no bay the result is Forward.
                var optionDirection = Options?.FaceBraceOptions?.BraceDirection;
                if (optionDirection != null)
                    return optionDirection.Value;
                if(OwnerBay != null)
                {
                    if (OwnerBay.VBraceDirection == eDiagonalDirection.Alternate)
                    {
                        if (Index % 2 != 0)
                            return eDiagonalDirection.Backward;
                        else
                            return eDiagonalDirection.Forward;
                    }
                    return OwnerBay.VBraceDirection;
                }
                return eDiagonalDirection.Forward;
            }
            set => Options.GetFaceBracingOptions().BraceDirection = value;
        }
        #endregion

        #region BraceType
        public virtual eBraceType BraceType
        {
            // Face brace type: the level's option, then the bay, then Fixed.
            get => Options?.FaceBraceOptions?.BraceType ?? OwnerBay?.BraceType ?? eBraceType.Fixed;
            set => Options.GetFaceBracingOptions().BraceType = value;
        }
        #endregion

        #region HBraceType
        public eBraceType PlanBraceType
        {
            // Plan bracing falls back to the bay's plan brace type and then to this level's face
            // BraceType, so an unset plan brace follows the face bracing.
            get => Options?.PlanBraceOptions?.BraceType ?? OwnerBay?.Options?.PlanBraceOptions?.BraceType ?? BraceType;
            set => Options.GetPlanBracingOptions().BraceType = value;
        }
        public eDiagonalDirection PlanBraceDirection
        {
            // Direction falls back to the bay's HBraceDirection, then Forward.
            get => Options?.PlanBraceOptions?.BraceDirection ?? OwnerBay?.HBraceDirection ?? eDiagonalDirection.Forward;
            set => Options.GetPlanBracingOptions().BraceDirection = value;
        }
        #endregion
        public bool HasPlanBrace
        {
            // When Options is null, the legacy HasHorizontalBrace flag is used.
            get => Options?.HasPlanBrace ?? HasHorizontalBrace;
            set => Options.HasPlanBrace = value;
        }

        #region Ledger Array
        public eHorizontalType LedgerType
        {
            // Ledger material: the level's side options, then the bay, then the default runner
            // material type.
            get => Options?.SideOptions?.LedgerOptions?.MaterialType 
                ?? OwnerBay?.LedgerType 
                ?? Settings.Default.RunnerMatType;
            set => Options.SideOptions.LedgerType = value;
        }
        #endregion
        #region GuardrailMatType
        public eHorizontalType GuardrailMaterialType
        {
            // Guardrail material falls back to the bay and then to this level's LedgerType, so
            // guardrails use the ledger material unless set otherwise.
            get => Options?.SideOptions?.GuardrailOptions?.MaterialType
                ?? OwnerBay?.GuardrailMaterialType 
                ?? LedgerType;
            set => Options.SideOptions.GuardrailMaterialType = value;
        }
        #endregion

        #region GuardrailType
        public eGuardrailType GuardrailType
        {
            // Without a level setting, the top level of a bracket bay asks the bay level that
            // bracket bay hangs from. The top level of an ordinary bay uses the bay's
            // TopLevelGuardrailType, and other levels use the bay's GuardrailType. Any null ends
            // at Settings.Default.
            get => Options?.FallProtectionOptions?.GuardrailType
                ?? ((IsTopLevel() && OwnerBay != null ? (OwnerBay.IsBracketBay ? 
                    /*Bracket Bays are transient - make sure they lookup properly*/((OwnerBay as ScafBracketBay)?.OwnerBayLevel?.GuardrailType) : OwnerBay?.TopLevelGuardrailType) : OwnerBay?.GuardrailType)
                ?? Settings.Default.GuardrailType);

            set => Options.GetFallProtectionOptions().GuardrailType = value;
        }
        #endregion

        #region ToeboardType
        public eToeboardType ToeboardType
        {
            get => Options?.FallProtectionOptions?.ToeboardType
                ?? OwnerBay?.ToeboardType
                ?? Settings.Default.ToeboardType;
            set => Options.GetFallProtectionOptions().ToeboardType = value;
        }
        #endregion

        #region ConnectingTiesArray
        public eTieType TieType
        {
            // Tie type: the level's tie support options, then the bay, then Settings.Default.
            get => Options?.TieSupportOptions?.TieType
                ?? OwnerBay?.TieType
                ?? Settings.Default.TieType;
            set => Options.GetTieSupportOptions().TieType = value;
        }
        #endregion
        #region HasStairs
        public virtual bool HasStairs
        {
            get => Options?.HasStairs ?? false;
            set => Options.HasStairs = value;
        }
        #endregion

        public bool HasTies
        {
            // A level has ties when any tie side is set.
            get => TieSides != 0;
            set
            {
                // Turning ties on with no sides set copies the bay's tie sides, or uses side A
                // when there is no bay; if the bay has none, the level stays without ties. Turning
                // them on when sides already exist changes nothing. Turning them off clears all
                // sides.
                if(value && TieSides == 0)
                {
                    if(OwnerBay != null)
                        TieSides = OwnerBay.TieSides;
                    else
                        TieSides = eSide.A;
                }
                else if (!value)
                    TieSides = eSide.None;
            }
        }
        #region GuardrailConfig
        public int NumGuardrailNodes
        {
            // Reads the explicit guardrail count if set, else derives it from GuardrailType.
            get => Options?.SideOptions?.FallProtectionOptions?.NumGuardrails 
                ?? GetNumGuardrailNodesFromType(GuardrailType);
            set
            {
                // The count is stored as the guardrail type, clamped to 4, so 6 becomes type value
                // 4. This matches GetNumGuardrailNodesFromType, which reads type values up to 4 as
                // counts.
                if (value > 4)
                    value = 4;
                GuardrailType = (eGuardrailType)value;
            }
        }

        #region GetFromModel

        /// <summary>
        /// Type values of 4 or below are returned as the count, so 3 gives 3; larger values give 2,
        /// so 7 gives 2.
        /// </summary>
        public static int GetNumGuardrailNodesFromType(eGuardrailType guardrailType)
        {
            var numGuardrails = (int)guardrailType;
            if (numGuardrails <= 4)
                return numGuardrails;
            return 2;
        }
        #endregion
        #endregion //GuardrailConfig
        #region Deckings
        #region IsCornerDeck
        public bool IsCornerDeck
        {
            // True when the resolved plank type, inherited or not, is the corner deck.
            get => PlankType == ePlankType.CornerDeck;
            set
            {
                if (IsCornerDeck == value)
                    return;
                // Clearing the level's plank type first makes PlankType report the inherited
                // value, so the checks below see what the level would get without an override.
                // When the inherited value already matches, no override is written back.
                Options.GetDeckingOptions().PlankType = null;
                if(value)
                {
                    if (PlankType != ePlankType.CornerDeck)
                        PlankType = ePlankType.CornerDeck;
                }
                else
                {
                    if (PlankType == ePlankType.CornerDeck)
                    {
                        // If the bay itself is a corner deck, inheriting would keep the corner
                        // deck, so the model's plank type (or the default) is stored instead.
                        if (OwnerBay?.PlankType == ePlankType.CornerDeck)
                            PlankType = Model?.PlankType ?? Settings.Default.PlankType;
                        else
                            PlankType = OwnerBay?.PlankType ?? Settings.Default.PlankType;
                    }
                }

            }
        }
        #endregion
        #endregion

        #region MidTransom
        #region AddMidTransoms
        public bool? AddMidTransoms
        {
            // Unlike the other mid-transom values, an unset value reads as false instead of
            // inheriting from the bay, so this getter never returns null.
            get => Options?.MidTransomOptions?.AddMidTransoms ?? false;
            set => Options.GetMidTransomOptions().AddMidTransoms = value;
        }
        #endregion
        #region MidTransomAlignment
        public eContentAlignment? MidTransomAlignment
        {
            // This and the following mid-transom settings inherit from the bay's options when the
            // level has none, and stay null when neither has a value.
            get => Options?.MidTransomOptions?.Alignment 
                ?? OwnerBay?.Options?.MidTransomOptions?.Alignment;
            set => Options.GetMidTransomOptions().Alignment = value;
        }
        #endregion
        #region MidTransomSpacing
        public double? MidTransomSpacing
        {
            get => Options?.MidTransomOptions?.Spacing
                ?? OwnerBay?.Options?.MidTransomOptions?.Spacing;
            set => Options.GetMidTransomOptions().Spacing = value;
        }
        #endregion
        #region MidTransomStartDis
        public double? MidTransomStartDistance
        {
            get => Options?.MidTransomOptions?.StartDistance
                ?? OwnerBay?.Options?.MidTransomOptions?.StartDistance;
            set => Options.GetMidTransomOptions().StartDistance = value;
        }
        #endregion
        #region MidTransomType
        public eMidTransomType? MidTransomType
        {
            get => Options?.MidTransomOptions?.TransomType 
                ?? OwnerBay?.Options?.MidTransomOptions?.TransomType;
            set => Options.GetMidTransomOptions().TransomType = value;
        }
        #endregion
        #region MidTransomLateralOffset
        public double? MidTransomLateralOffset
        {
            get => Options?.MidTransomOptions?.LateralOffset
                ?? OwnerBay?.Options?.MidTransomOptions?.LateralOffset;
            set => Options.GetMidTransomOptions().LateralOffset = value;
        }
        #endregion
        #region MidTransom_ButtDecks
        public bool? MidTransom_ButtDecks
        {
            get => Options?.MidTransomOptions?.ButtDecks 
                ?? OwnerBay?.Options?.MidTransomOptions?.ButtDecks;
            set => Options.GetMidTransomOptions().ButtDecks = value;
        }
        #endregion
        #region MidTransom_RemoveLedgers
        public bool? MidTransom_RemoveLedgers
        {
            get => Options?.MidTransomOptions?.RemoveLedgers 
                ?? OwnerBay?.Options?.MidTransomOptions?.RemoveLedgers;
            set => Options.GetMidTransomOptions().RemoveLedgers = value;
        }
        #endregion
        #region MidTransom_EqualDeckSplit
        public bool? MidTransom_EqualDeckSplit
        {
            get => Options?.MidTransomOptions?.EqualDeckSplit   
                ?? OwnerBay?.Options?.MidTransomOptions?.EqualDeckSplit;
            set => Options.GetMidTransomOptions().EqualDeckSplit = value;
        }
        #endregion
        #region MidTransom_MaxDeckLength
        public double? MidTransom_MaxDeckLength
        {
            get => Options?.MidTransomOptions?.MaxDeckLength
            ?? OwnerBay?.Options?.MidTransomOptions?.MaxDeckLength;
            set => Options.GetMidTransomOptions().MaxDeckLength = value;
        }
        #endregion
        #region MidTransom_Quantity
        public int? MidTransom_Quantity
        {
            // Quantity has no bay fallback.
            get => Options?.MidTransomOptions?.Quantity;
            set => Options.GetMidTransomOptions().Quantity = value;
        }

        #endregion

        #endregion

        #endregion

        #endregion

        #region Reference Properties

        /// <summary>
        /// Working sides come only from the bay; a level has none without one.
        /// </summary>
        public eSide WorkingSides => OwnerBay?.WorkingSides ?? eSide.None;

        public int BayNodeIndex
        {
            // Sums NumLevelNodes over the first Index levels in the bay's BayLevels order. With
            // levels of 2 and 3 nodes and Index 2 the result is 5, and BayElevation is then 5 ×
            // NodeSpacing. It is 0 with no bay.
            get
            {
                if (OwnerBay == null)
                    return 0;
                return OwnerBay.BayLevels.Take(Index).Sum(x => x.NumLevelNodes);
            }
        }
        public double BayElevation => BayNodeIndex * NodeSpacing;

        #region IsTopLevel
        public bool IsTopLevel()
        {
            // True only when the bay reports a TopLevel and this Index equals the highest Index
            // among the bay's levels.
            if (OwnerBay?.TopLevel != null)
                return Index == OwnerBay.BayLevels.Max(x => x.Index);
            return false;
        }
        #endregion
        #region IsBaseLevel
        public bool IsBaseLevel()
        {
            // Uses elevation rather than Index, so the level is a base level when the levels
            // before it sum to 0 nodes, as at Index 0.
            if (OwnerBay != null)
                return BayElevation == 0;
            return false;
        }
        #endregion
        #region IsBelowTopLevel
        public bool IsBelowTopLevel()
        {
            // True for the level whose Index is one below the bay's TopLevel.Index.
            if (OwnerBay != null)
                return Index == OwnerBay.TopLevel.Index - 1;
            return false;
        }
        #endregion
        #region IsBracketLevel
        public bool IsBracketLevel()
        {
            // Only the first level (Index 0) of a bracket bay is a bracket level.
            if (OwnerBay != null)
                return OwnerBay.IsBracketBay && Index == 0;
            return false;
        }
        #endregion

        #region BracketAttachSide
        public eSide GetBracketAttachSide()
        {
            // For a bracket level, returns the side where its bracket bay connects; otherwise
            // none.
            if (!IsBracketLevel())
                return eSide.None;
            return (OwnerBay as ScafBracketBay).ConnectedSide;
        }
        #endregion
        #endregion


        #region Functions
        public int GetPossibleNumLevelNodes()
        {
            // At the top level with any guardrail side, the level needs one node more than the
            // guardrail count, so 3 guardrails with 2 nodes give 4.
            if (IsTopLevel() && GuardrailSides != eSide.None)
                //Make sure we have enough nodes for the guardrails
                return Math.Max(NumGuardrailNodes + 1, NumLevelNodes);
            else
                return NumLevelNodes;
        }
        /// <summary>
        /// Panel options for one side from the level's side settings. The shortcuts below fall back
        /// to level values when the panel or its value is missing.
        /// </summary>
        public PanelOptions GetPanelOptions(eSide side) => Options.SideSettings.GetPanel(side);

        public List<PanelOptions> GetAllPanelOptions()
        {
            return Options.SideSettings.GetCurrentSideOptions().Select(x => x.Value).ToList();
        }
        /// <summary>
        /// Combines the parent sides of the child bracket bays into one side flag value.
        /// </summary>
        public eSide GetActiveBracketSides() => BracketBays.Select(x => x.ParentSide).ToArray().SideArrayToEnum();

        /// <summary>
        /// Node count at the start corner of a side, which it shares with the previous side. At the
        /// top level, a corner with no guardrail on either side loses one node, so 3 becomes 2.
        /// Otherwise the count is raised to the guardrail count of each adjoining side that has
        /// guardrails: 4 rails on this side with 3 nodes give 4. Lower levels return NumLevelNodes.
        /// </summary>
        public int GetSideStartNumLevelNodes(eSide side)
        {
            var result = NumLevelNodes;
            if(IsTopLevel())
            {
                if(!GuardrailSides.HasAnyOfSides(side, side.PrevSide()))
                    --result;
                else
                {
                    if (GuardrailSides.HasSide(side))
                        result = Math.Max(GetNumPossibleGuardrailNodes(side), result);
                    if (GuardrailSides.HasSide(side.PrevSide()))
                        result = Math.Max(GetNumPossibleGuardrailNodes(side.PrevSide()), result);
                }
            }
            return result;
        }
        #region PanelOption Shortcuts
        public eGuardrailType GetGuardrailType(eSide side) => GetPanelOptions(side)?.GuardrailType ?? GuardrailType;
        public eToeboardType GetToeboardType(eSide side) => GetPanelOptions(side)?.ToeboardType ?? ToeboardType;
        public eTieType GetTieType(eSide side) => GetPanelOptions(side)?.TieSupportOptions?.TieType ?? TieType;
        public eDiagonalDirection GetVBraceDirection(eSide side) 
        {
            // A direction set on the panel wins over the level's. Alternate from either source is
            // resolved through Index.IsEven(): Forward when that is true, Backward otherwise.
            var direction = GetPanelOptions(side)?.VBraceDirection ?? VBraceDirection;
            if (direction == eDiagonalDirection.Alternate)
                direction = Index.IsEven() ? eDiagonalDirection.Forward : eDiagonalDirection.Backward;
            return direction;
        }
        public eBraceType GetBraceType(eSide side) => GetPanelOptions(side)?.BraceType ?? BraceType;
        /// <summary>
        /// Offsets add up: DeckNodeOffset 1 and a panel base offset of 2 give a base offset of 3,
        /// and a ledger offset of 1 on top gives 4. Missing panel values count as 0.
        /// </summary>
        public int GetBaseNodeOffset(eSide side) => DeckNodeOffset + (GetPanelOptions(side)?.BaseNodeOffset ?? default);
        public int GetLedgerNodeOffset(eSide side) => (GetPanelOptions(side)?.LedgerNodeOffset ?? default) + GetBaseNodeOffset(side);
        public BitArray GetGuardrailConfig(eSide side)
        {
            // An explicit bit pattern on the panel wins. Otherwise None gives an empty pattern,
            // MeshGuard a two-entry pattern with only the second bit set, and any other type one
            // set bit per possible guardrail node on that side.
            var config = GetPanelOptions(side)?.GuardrailsConfig;
            if (config != null)
                return config;
            var guardrailType = GetGuardrailType(side);
            switch(guardrailType)
            {
                case eGuardrailType.None:
                    return new BitArray(0);
                case eGuardrailType.MeshGuard:
                    return new BitArray(new[] { false, true });
                default:
                    return new BitArray(GetNumPossibleGuardrailNodes(side), true);

            }
        }
        /// <summary>
        /// Uses the panel's guardrail count, else derives it from that side's guardrail type.
        /// </summary>
        public int GetNumPossibleGuardrailNodes(eSide side) => GetPanelOptions(side)?.NumGuardrails 
            ?? GetNumGuardrailNodesFromType(GetGuardrailType(side));
        /// <summary>
        /// At the top level, the count depends on which part of the side is asked for. Middle (or
        /// None) needs the guardrail count plus one on guardrailed sides, and Start and End use the
        /// corner counts. Both takes the largest corner count as seen from this side and from each
        /// neighbour. Below the top level the result is NumLevelNodes.
        /// </summary>
        public int GetNumLevelNodes (eSide side, eUsedSide alignment = eUsedSide.None)
        {
            int result = NumLevelNodes;
            if(IsTopLevel())
            {
                switch (alignment)
                {
                    case eUsedSide.None:
                    case eUsedSide.Middle:
                        return GuardrailSides.HasSide(side) ? Math.Max(GetNumPossibleGuardrailNodes(side) + 1, NumLevelNodes) : NumLevelNodes;
                    case eUsedSide.Start: return GetSideStartNumLevelNodes(side);
                    case eUsedSide.End: return GetSideEndNumLevelNodes(side);
                    case eUsedSide.Both: return Math.Max ( 
                            Math.Max(GetSideStartNumLevelNodes(side), GetSideEndNumLevelNodes(side.PrevSide())),
                            Math.Max(GetSideEndNumLevelNodes(side), GetSideStartNumLevelNodes(side.NextSide())));
                }
            }
            return result;
        }
        /// <summary>
        /// A side's end corner is the next side's start corner, so the same calculation is reused.
        /// </summary>
        public int GetSideEndNumLevelNodes(eSide side) => GetSideStartNumLevelNodes(side.NextSide());
        public int GetVBraceStartNodeIndex(eSide side) => GetPanelOptions(side)?.FaceBraceOptions?.StartNodeOffset ?? default;
        /// <summary>
        /// Netting height comes from the panel, else from this side's level node count with the
        /// default alignment.
        /// </summary>
        public int GetNumNettingNodes(eSide side) => GetPanelOptions(side)?.FallProtectionOptions?.NettingNumNodes 
            ?? GetNumLevelNodes(side);
        #endregion

        /// <summary>
        /// Drops the level's decking and plan-bracing overrides and clears all side settings, calls
        /// GetAllSideOptions on the cleared settings, then reattaches the owner. Face bracing, fall
        /// protection and the other option groups are kept.
        /// </summary>
        public void ResetOverrides()
        {
            Options.DeckingOptions = null;
            Options.PlanBraceOptions = null;
            Options.SideSettings.Clear();
            Options.SideSettings.GetAllSideOptions();
            SetPanelOptionsOwner();
        }

        protected virtual void TransferLegacyData()
        {
            // The Options getter calls this after assigning _Options, so reading Options or
            // Transform inside does not load again. An exception at any step is caught: the steps
            // already done stay in memory and the columns after that point are left as they were.
            try
            {
                this.TransferLegacyData(_Options);

                _Options.GetSideSetting(this);
                var xform = _Options.Transform;
                // The transform's ZOrder and Transform.Index are both set to the level's Index.
                xform.ZOrder = Transform.Index = Index;

                if (dbWorkPhaseIndex != null)
                    _Options.WorkPhaseIndex = dbWorkPhaseIndex;

                if (VisShapeUId != null)
                    _Options.PlanShapeId = VisShapeUId;

                if (PlankedNodeIndex != null)
                {
                    if (PlankedNodeIndex != 0)
                        _Options.DeckNodeOffset = PlankedNodeIndex;
                    _Options.IsPlanked = true;
                }

                if (dbNumLevelNodes != null)
                {
                    _Options.NumLiftNodes = dbNumLevelNodes;
                }

                if (HasHorizontalBrace)
                    _Options.HasPlanBrace = HasHorizontalBrace;

                if (dbPlankDirection != null)
                    _Options.GetDeckingOptions().PlankDirection = (eDirection)dbPlankDirection.Value;
                if (dbPlankType != null)
                    _Options.GetDeckingOptions().PlankType = (ePlankType)dbPlankType.Value;

                if (dbVBraceDirection != null)
                    _Options.GetFaceBracingOptions().BraceDirection = (eDiagonalDirection)dbVBraceDirection.Value;
                if (dbBraceType != null)
                    _Options.GetFaceBracingOptions().BraceType = (eBraceType)dbBraceType.Value;

                if (dbHBraceDirection != null)
                    _Options.GetPlanBracingOptions().BraceDirection = (eDiagonalDirection)dbHBraceDirection.Value;

                if (dbGuardrailType != null)
                    _Options.GetFallProtectionOptions().GuardrailType = (eGuardrailType)dbGuardrailType.Value;
                if (dbToeboardType != null)
                    _Options.GetFallProtectionOptions().ToeboardType = (eToeboardType)dbToeboardType.Value;
                if (dbTieType != null)
                    _Options.GetTieSupportOptions().TieType = (eTieType)dbTieType.Value;

                if (dbIsStairLevel != null)
                    _Options.HasStairs = dbIsStairLevel;

                // Written through the LoadingSide property, so the legacy value ends up in the
                // side settings.
                if (dbMidTransomSide != null)
                    LoadingSide = (eSide)dbMidTransomSide.Value;

                if(dbLedgerSides != null)
                {
                    // An all-sides value matches the default that LedgerSides falls back to
                    // without a bay, so it is not stored as an override.
                    if(dbLedgerSides.Value != (int)Old_Defaults.AllBaySides)
                        _Options.SideSettings.LedgerSides = ((eSide)dbLedgerSides.Value);
                }

                if(dbGuardrailSides != null)
                    _Options.SideSettings.GuardrailSides = (eSide)dbGuardrailSides.Value;

                if(dbToeboardSides != null)
                    _Options.SideSettings.ToeboardSides = (eSide)dbToeboardSides.Value;

                if(dbNettingSides != null)
                    _Options.SideSettings.NettingSides = (eSide)dbNettingSides.Value;

                if(dbSideBracketSides != null)
                    _Options.SideSettings.BracketSides = (eSide)dbSideBracketSides.Value;

                if (dbVerticalBraceSides != null)
                    _Options.SideSettings.VerticalBraceSides = (eSide)dbVerticalBraceSides.Value;

                if (dbTieSides != null)
                    _Options.SideSettings.TieSides = (eSide)dbTieSides.Value;

                // Only panels attached to a side are migrated; ToList takes the list before any
                // panel is changed.
                foreach (var panel in GetLevelPanels().Where(x => x.ParentSide != eSide.None).ToList())
                    TransferPanelData(panel);

                _Options.RemoveEmptyOptions();

                // This ClassType marker is what stops the Options getter from migrating the record
                // again.
                _Options.ClassType = nameof(ScafBayLevel);

                SaveOptions();

                // Clearing the columns after the save also stops the GuardrailSides and
                // ToeboardSides getters from returning them directly.
                dbNumLevelNodes = null;
                PlankedNodeIndex = null;
                dbPlankDirection = null;
                dbPlankType = null;
                dbLedgerSides = null;
                dbGuardrailSides = null;
                dbToeboardSides = null;
                dbVerticalBraceSides = null;
                dbNettingSides = null;
                dbSideBracketSides = null;
                dbTieSides = null;
                dbVBraceDirection = null;
                dbBraceType = null;
                dbHBraceDirection = null;
                dbGuardrailType = null;
                dbToeboardType = null;
                dbTieType = null;
                dbBayType = null;
                dbIsStairLevel = null;
                dbMidTransomDist = null;
                dbMidTransomLength = null;
                dbMidTransomSide = null;
                dbNumPlanks = null;
                dbPlankSide = null;

            }
            catch
            {

            }
        }
        /// <summary>
        /// Copies one child panel's legacy values into the level's panel options for that side,
        /// after the panel's own TransferLegacyData, then removes empty option groups.
        /// </summary>
        private void TransferPanelData(ScafLevelPanel panel)
        {
            var options = _Options.SideSettings.GetPanel(panel.ParentSide);
            panel.TransferLegacyData(options);

            if (panel.dbHasLedger != null)                   //is Ledger turned off for this side
                options.HasLedger = panel.dbHasLedger;
            if (panel.dbHasGuardrail != null)           
                options.HasGuardrail = panel.dbHasGuardrail;
            if (panel.dbHasToeboard != null)      
                options.HasToeboard = panel.dbHasToeboard;
            if (panel.dbHasNetting != null)
                options.HasNetting = panel.dbHasNetting;
            if (panel.dbHasSideBracket != null)         
                options.HasSideBracket = panel.dbHasSideBracket;
            if (panel.dbHasVBrace != null)              
                options.HasFaceBrace = panel.dbHasVBrace;
            if (panel.dbTieSide != null)
                options.TieSides = (eUsedSide)panel.dbTieSide;
            if(panel.dbAccessEnd != null)
                options.AccessSide = (eUsedSide)panel.dbAccessEnd;
            if (panel.dbLedgerNodeIndex != null)
                options.BaseNodeOffset = panel.dbLedgerNodeIndex;
            if (panel.dbNettingNumNodes != null)
                options.GetFallProtectionOptions().NettingNumNodes = panel.dbNettingNumNodes;
            if (panel.dbVBraceStartNodeIndex != null)           
                options.GetFaceBraceOptions().StartNodeOffset = panel.dbVBraceStartNodeIndex;
            if (panel.dbVBraceNumNodesHigh != null)
                options.GetFaceBraceOptions().NumNodesHigh = panel.dbVBraceNumNodesHigh;
            if (panel.dbLedgerLength != null)
                options.GetLedgerOptions().Length = panel.dbLedgerLength;
            if (!panel.dbLedgerMaterialID.IsNullOrEmpty())
                options.GetLedgerOptions().MaterialID = panel.dbLedgerMaterialID;
            if (panel.dbLedgerType != null)
                options.GetLedgerOptions().MaterialType = (eHorizontalType)panel.dbLedgerType;
            // One legacy split length sets both the ledger split and the guardrail split lengths.
            if (panel.dbSplitLedgerLength != null)
            {
                options.GetLedgerSplitOptions().Length = panel.dbSplitLedgerLength;
                options.GetGuardrailSplitOptions().Length = panel.dbSplitLedgerLength;
            }
            if (panel.dbSplitLedgerSide != null)
                options.LedgerSplitSide = (eUsedSide)panel.dbSplitLedgerSide;
            if (panel.dbSplitGuardrailSide != null)
                options.GuardrailSplitSide = (eUsedSide)panel.dbSplitGuardrailSide;
            if (!panel.dbSplitLedgerMaterialID.IsNullOrEmpty())
                options.GetLedgerSplitOptions().MaterialID = panel.dbSplitLedgerMaterialID;
            if (panel.dbGuardrailLength != null)
                options.GetGuardrailOptions().Length = panel.dbGuardrailLength;
            if (!panel.dbGuardrailMaterialID.IsNullOrEmpty())
                options.GetGuardrailOptions().MaterialID = panel.dbGuardrailMaterialID;
            if (panel.dbGuardrailLedgerType != null)
                options.GetGuardrailOptions().MaterialType = (eHorizontalType)panel.dbGuardrailLedgerType;
            if (panel.dbGuardrailType != null)
                options.GetFallProtectionOptions().GuardrailType = (eGuardrailType)panel.dbGuardrailType;
            if (panel.dbToeboardType != null)
                options.GetFallProtectionOptions().ToeboardType = (eToeboardType)panel.dbToeboardType;
            if (panel.dbVBraceDirection != null)
                options.GetFaceBraceOptions().BraceDirection = (eDiagonalDirection)panel.dbVBraceDirection;
            if (panel.dbTieType != null)
                options.GetTieSupportOptions().TieType = (eTieType)panel.dbTieType;
            if (panel.dbBraceType != null)
                options.GetFaceBraceOptions().BraceType = (eBraceType)panel.dbBraceType;
            // A non-empty legacy config string is carried over through the panel's
            // SkipGuardrailNodes rather than copied directly.
            if (!panel.dbGuardrailConfig.IsNullOrEmpty())
                options.GetFallProtectionOptions().SkipGuardrails = panel.SkipGuardrailNodes;
            // Only a true skip flag is copied; false or null leaves the option unset.
            if (panel.dbSkip == true)
                options.IsSkipped = panel.dbSkip;
            if (panel.dbWorkPhaseIndex != null)
                options.WorkPhaseIndex = panel.dbWorkPhaseIndex;

            options.RemoveEmptyOptions();
        }
        #endregion
    }
}
