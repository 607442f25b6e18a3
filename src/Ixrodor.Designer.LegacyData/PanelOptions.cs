/*
 * Holds the options for one side panel of a scaffold bay, bay level or structure. Values are
 * stored as nullable serialized fields, where null means "not set on this panel". Most public
 * properties resolve a value through a fallback chain: the panel's own field, then the bay panel
 * on the same side when this panel belongs to a level, then the level's and the bay's own
 * settings, and finally a fixed default. The owner is set through OwnerElement, which clears the
 * cached parent lookups, so it must be assigned before inherited values are read. Setters write
 * only to this panel and create sub-option objects on demand, and RemoveEmptyOptions drops any
 * that are left empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Exchange.Core;
using Newtonsoft.Json;

namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    /// Serialized through DataContract, so only members marked DataMember are persisted; the owner
    /// link and the two parent caches below are not part of the serialized data.
    /// </summary>
    [DataContract]
    public class PanelOptions : BaseEntityOptions
    {
        /// <summary>
        /// Each nullable field here stores only what was set on this panel; null lets the matching
        /// property fall back to the bay panel, the level or the bay.
        /// </summary>
        [DataMember] public eBracketConfig? _SideBracketConfig;

        /// <summary>
        /// Sub-option objects may stay null until one of the Get...Options methods creates them, so
        /// every getter reads them with null-conditional access.
        /// </summary>
        [DataMember] public HorizontalOptions _BracketOptions;
        [DataMember] public HorizontalOptions _GuardrailOptions;
        [DataMember] public HorizontalOptions _LedgerOptions;

        [DataMember] public TieSupportOptions _TieSupportOptions;

        [DataMember] public FallProtectionOptions _FallProtectionOptions;

        [DataMember] public BracingOptions _VerBraceOptions;

        /// <summary>
        /// Read through TieSides, which turns null into the enum's default value, so callers of
        /// that property never see null.
        /// </summary>
        [DataMember] public eUsedSide? _TieSides;

        [DataMember] public eUsedSide? _AccessSide;

        // ReSharper disable InconsistentNaming
        // ReSharper disable MemberCanBePrivate.Global
        [DataMember] public bool? _HasStairGuardrail;
        /// <summary>
        /// Tri-state flags whose resolved values come from the Has/Is properties in the Getters
        /// &amp; Setters region; GetRealFeatureValue returns them raw.
        /// </summary>
        [DataMember] public bool? _HasNetting;
        [DataMember] public bool? _HasVerticalBrace;
        [DataMember] public bool? _HasSideBracket;
        [DataMember] public bool? _HasToeBoard;
        [DataMember] public bool? _HasGuardrail;
        [DataMember] public bool? _HasLedger;
        [DataMember] public bool? _HasBuilding;
        [DataMember] public bool? _LoadingSide;
        // ReSharper restore MemberCanBePrivate.Global
        // ReSharper restore InconsistentNaming

        [DataMember] public int? _BaseNodeIndex;

        /// <summary>
        /// Exposed through LedgerNodeOffset, which reports 0 rather than null when nothing is
        /// stored.
        /// </summary>
        [DataMember] public int? _LedgerNodeOffset;

        private IEntityWithSideOptions _ownerElement;

        /// <summary>
        /// Caches for ParentBayPanel and ParentOptions; both depend on the owner and are cleared
        /// whenever OwnerElement is assigned.
        /// </summary>
        private PanelOptions _parentBayPanel;
        private List<PanelOptions> _parentOptions;

        public IEntityWithSideOptions OwnerElement
        {
            get => _ownerElement;
            set
            {
                _ownerElement = value;
                // Clearing the caches here stops a panel that moves to another owner from
                // returning the old owner's parent panel or parent list.
                _parentOptions = null;
                _parentBayPanel = null;
            }
        }

        /// <summary>
        /// Each typed view is null when the owner is of another type, which is how IsBayPanel,
        /// IsLevelPanel and IsStructurePanel tell owners apart.
        /// </summary>
        public ScafBay OwnerBay => OwnerElement as ScafBay;

        public ScafBayLevel OwnerLevel => OwnerElement as ScafBayLevel;

        public ScafStructure OwnerStructure => OwnerElement as ScafStructure;

        internal bool IsBayPanel => OwnerBay != null;

        internal bool IsLevelPanel => OwnerLevel != null;

        internal bool IsStructurePanel => OwnerStructure != null;

        public PanelOptions ParentBayPanel
        {
            get
            {
                // Only a level panel with a side set has a bay-panel counterpart; bay panels,
                // structure panels and level panels without a side inherit nothing from here.
                if (!IsLevelPanel || ParentSide.GetValueOrDefault() == eSide.None) return null;

                // Looks up the owning bay's panel for the same side and caches it; a null result
                // is not cached, so the lookup repeats on each read until a panel is found.
                return _parentBayPanel ?? (_parentBayPanel = OwnerLevel?.OwnerBay?.Options?.SideSettings?.GetPanel(ParentSide.GetValueOrDefault()));
            }
        }

        public bool Skip
        {
            // Non-null view of IsSkipped, where an unresolved skip state counts as not skipped.
            get => IsSkipped.GetValueOrDefault();

            set => IsSkipped = value;
        }

        public int? BaseNodeOffset
        {
            // Returns 0 rather than null when no index is stored, even though the property type is
            // nullable.
            get => _BaseNodeIndex.GetValueOrDefault();

            set => _BaseNodeIndex = value;
        }

        public int? LedgerNodeOffset
        {
            get => _LedgerNodeOffset.GetValueOrDefault();

            set => _LedgerNodeOffset = value;
        }

        public BracingOptions FaceBraceOptions
        {
            get => _VerBraceOptions;
            set => _VerBraceOptions = value;
        }

        public FallProtectionOptions FallProtectionOptions
        {
            get => _FallProtectionOptions;
            set => _FallProtectionOptions = value;
        }

        public TieSupportOptions TieSupportOptions
        {
            get => _TieSupportOptions;
            set => _TieSupportOptions = value;
        }

        public HorizontalOptions LedgerOptions
        {
            get => _LedgerOptions;
            set => _LedgerOptions = value;
        }

        public HorizontalOptions GuardrailOptions
        {
            get => _GuardrailOptions;
            set => _GuardrailOptions = value;
        }

        public HorizontalOptions BracketOptions
        {
            get => _BracketOptions;
            set => _BracketOptions = value;
        }

        public eSide? ParentSide
        {
            // ParentSide lives on Transform; the getter yields null when there is no Transform,
            // while the setter needs one to exist.
            get => Transform?.ParentSide;
            set => Transform.ParentSide = value;
        }

        #region Getters & Setters

        public bool? HasLedger
        {
            get
            {
                // A skipped panel has no ledger, whatever value is stored.
                if (Skip)
                    return false;

                // Falls back through the raw fields of the bay panel and then the level's and
                // bay's side options, and defaults to true. Example: a level panel with nothing
                // set whose bay panel stores false resolves to false; with nothing set anywhere it
                // resolves to true.
                return _HasLedger ?? ParentBayPanel?._HasLedger ?? OwnerLevel?.Options?.SideOptions?._HasLedger ??
                       OwnerBay?.Options?.SideOptions?._HasLedger ?? true;
            }

            set => _HasLedger = value;
        }

        public bool? HasGuardrail
        {
            get
            {
                if (Skip)
                    return false;
                // An explicit value on this panel wins over every derived rule below, though Skip
                // is still checked first.
                if (_HasGuardrail != null)
                    return _HasGuardrail;

                // A loading side, a building side or a side bracket rules out a guardrail; this
                // reads only this panel's own fields, not inherited ones.
                if (_LoadingSide == true || _HasBuilding == true || _HasSideBracket == true)
                    return false;

                // Levels that do not require fall protection get no guardrail by default.
                if (OwnerLevel != null && !OwnerLevel.RequiresFallProtection())
                    return false;

                // Otherwise the bay panel's raw value is used, which is null when nothing is set
                // there or when this is not a level panel.
                return ParentBayPanel?._HasGuardrail;
            }

            set => _HasGuardrail = value;
        }

        public bool? HasToeboard
        {
            get
            {
                if (Skip)
                    return false;

                if (_HasToeBoard != null)
                    return _HasToeBoard;

                if (OwnerLevel != null && !OwnerLevel.RequiresFallProtection())
                    return false;

                // Netting, a loading side or either of the two listed guardrail types rules out a
                // toeboard; these are resolved values, so inherited netting or an inherited
                // guardrail type also counts.
                if (HasNetting == true || IsLoadingSide == true ||
                    GuardrailType == eGuardrailType.ChildSafeGuardrail ||
                    GuardrailType == eGuardrailType.MeshGuard)
                    return false;

                // The bay panel's raw toeboard value takes priority over the global setting.
                if (ParentBayPanel?._HasToeBoard != null)
                    return ParentBayPanel?._HasToeBoard;

                // When toeboards are not independent they follow the resolved guardrail state;
                // otherwise the result stays null, meaning undecided.
                if (!Settings.Default.IndependentToeboards)
                    return HasGuardrail;

                return null;
            }
            set => _HasToeBoard = value;
        }

        public bool? HasSideBracket
        {
            // Side bracket, building and loading flags ignore Skip and fall back to false after
            // the bay panel's raw value.
            get => _HasSideBracket ?? ParentBayPanel?._HasSideBracket ?? false;

            set => _HasSideBracket = value;
        }

        public bool? HasFaceBrace
        {
            // Face brace, netting and stair guardrail resolve to false on skipped panels;
            // otherwise they take this panel's value, then the bay panel's raw value, then false.
            get => Skip == false && (_HasVerticalBrace ?? ParentBayPanel?._HasVerticalBrace ?? false);

            set => _HasVerticalBrace = value;
        }

        public bool? HasNetting
        {
            get => Skip == false && (_HasNetting ?? ParentBayPanel?._HasNetting ?? false);

            set => _HasNetting = value;
        }

        public bool? HasStairGuardrail
        {
            get => Skip == false && (_HasStairGuardrail ?? ParentBayPanel?._HasStairGuardrail ?? false);

            set => _HasStairGuardrail = value;
        }

        public bool? IsBuildingSide
        {
            get => _HasBuilding ?? ParentBayPanel?._HasBuilding ?? false;

            set => _HasBuilding = value;
        }

        public bool? IsLoadingSide
        {
            get => _LoadingSide ?? ParentBayPanel?._LoadingSide ?? false;

            set => _LoadingSide = value;
        }

        public eUsedSide? TieSides
        {
            get => _TieSides.GetValueOrDefault();

            set => _TieSides = value;
        }

        public eUsedSide? AccessSide
        {
            // Access side and bracket config inherit only from the bay panel and stay null when
            // neither panel sets them.
            get => _AccessSide ?? ParentBayPanel?._AccessSide;

            set => _AccessSide = value;
        }

        public eBracketConfig? SideBracketConfig
        {
            get => _SideBracketConfig ?? ParentBayPanel?._SideBracketConfig;

            set => _SideBracketConfig = value;
        }

        public override bool? IsSkipped
        {
            // Takes the skip state from the first Transform that stores one, in the order panel,
            // bay panel, level, bay, and is null when none does.
            get => Transform?.Skip ?? ParentBayPanel?.Transform?.Skip ?? OwnerLevel?.Transform?.Skip ??
                   OwnerBay?.Transform?.Skip;

            // Writes to this panel's Transform only, so it can override an inherited skip state in
            // either direction.
            set => Transform.Skip = value;
        }

        public bool HasTieAtStart
        {
            // Reads the stored field, so an unset tie state counts as no tie at the start.
            get => _TieSides != null && _TieSides.HasFlag(eUsedSide.Start);
            // Starts from the stored flags, treating unset as the enum default, and stores the
            // result of setting or clearing Start through TieSides.
            set => TieSides = _TieSides.GetValueOrDefault().SetFlag(eUsedSide.Start, value);
        }

        public eHorizontalType? LedgerType
        {
            // Type properties try this panel's sub-options, then the bay panel's, then the level's
            // and bay's resolved values; the setters first create this panel's sub-options if they
            // are missing.
            get => LedgerOptions?.MaterialType ??
                   ParentBayPanel?.LedgerOptions?.MaterialType ??
                   OwnerLevel?.LedgerType ??
                   OwnerBay?.LedgerType;

            set => GetLedgerOptions().MaterialType = value;
        }

        public eGuardrailType? GuardrailType
        {
            get => FallProtectionOptions?.GuardrailType ??
                   ParentBayPanel?.FallProtectionOptions?.GuardrailType ??
                   OwnerLevel?.GuardrailType ??
                   OwnerBay?.GuardrailType;

            set => GetFallProtectionOptions().GuardrailType = value;
        }

        public eToeboardType? ToeboardType
        {
            get => FallProtectionOptions?.ToeboardType ??
                   ParentBayPanel?.FallProtectionOptions?.ToeboardType ??
                   OwnerLevel?.ToeboardType ??
                   OwnerBay?.ToeboardType;
            set => GetFallProtectionOptions().ToeboardType = value;
        }

        public eBraceType? BraceType
        {
            get => FaceBraceOptions?.BraceType ??
                   ParentBayPanel?.FaceBraceOptions?.BraceType ??
                   OwnerLevel?.BraceType ??
                   OwnerBay?.BraceType;

            set => GetFaceBraceOptions().BraceType = value;
        }

        public int? BraceStartNodeOffset
        {
            // Brace start offset and height inherit only from the bay panel, not from the level or
            // the bay.
            get => FaceBraceOptions?.StartNodeOffset ?? ParentBayPanel?.FaceBraceOptions?.StartNodeOffset;
            set => GetFaceBraceOptions().StartNodeOffset = value;
        }

        public int? BraceNumNodes
        {
            get => FaceBraceOptions?.NumNodesHigh ?? ParentBayPanel?.FaceBraceOptions?.NumNodesHigh;
            set => GetFaceBraceOptions().NumNodesHigh = value;
        }

        public eDiagonalDirection? VBraceDirection
        {
            // Unlike the other type properties, the direction ends in a default of Forward, so it
            // is never null.
            get => FaceBraceOptions?.BraceDirection ??
                   ParentBayPanel?.FaceBraceOptions?.BraceDirection ??
                   OwnerLevel?.VBraceDirection ??
                   OwnerBay?.VBraceDirection ?? 
                   eDiagonalDirection.Forward;

            set => GetFaceBraceOptions().BraceDirection = value;
        }

        public double? LedgerLength
        {
            get => LedgerOptions?.Length ?? ParentBayPanel?.LedgerOptions?.Length;

            set => GetLedgerOptions().Length = value;
        }

        public eHorizontalType? GuardrailMaterialType
        {
            get => GuardrailOptions?.MaterialType ??
                   ParentBayPanel?.GuardrailOptions?.MaterialType ??
                   OwnerLevel?.GuardrailMaterialType ??
                   OwnerBay?.GuardrailMaterialType;

            set => GetGuardrailOptions().MaterialType = value;
        }

        

        public string SkipGuardrails
        {
            get => FallProtectionOptions?.SkipGuardrails ?? ParentBayPanel?.FallProtectionOptions?.SkipGuardrails;

            set => GetFallProtectionOptions().SkipGuardrails = value;
        }

        public eUsedSide? LedgerSplitSide
        {
            // Reads the resolved split options, which may belong to the bay panel, but the setter
            // always writes to this panel's own ledger split options.
            get => LedgerSplitOptions?.SplitSide;
            set => GetLedgerSplitOptions().SplitSide = value;
        }

        public HorizontalOptions LedgerSplitOptions
        {
            get => LedgerOptions?.SplitOptions ?? ParentBayPanel?.LedgerOptions?.SplitOptions;
            set => GetLedgerOptions().SplitOptions = value;
        }

        public eUsedSide? GuardrailSplitSide
        {
            // Falls back to the ledger split side when the resolved guardrail split options do not
            // set a side.
            get => GuardrailSplitOptions?.SplitSide ?? LedgerSplitSide;
            set => GetGuardrailSplitOptions().SplitSide = value;
        }

        public HorizontalOptions GuardrailSplitOptions
        {
            // With no guardrail split options on this panel or its bay panel, guardrails share the
            // ledger's split options object; the setter still writes only to this panel's
            // guardrail options.
            get => GuardrailOptions?.SplitOptions ??
                   ParentBayPanel?.GuardrailOptions?.SplitOptions ??
                   LedgerSplitOptions;

            set => GetGuardrailOptions().SplitOptions = value;
        }

        public int? NumGuardrails
        {
            // Tries this panel, then the bay panel, then the fall protection options of the level
            // and the bay, and finally derives a count from the guardrail type.
            get => FallProtectionOptions?.NumGuardrails ??
                   ParentBayPanel?.FallProtectionOptions?.NumGuardrails ??
                   OwnerLevel?.Options?.FallProtectionOptions?.NumGuardrails ??
                   OwnerBay?.Options?.FallProtectionOptions?.NumGuardrails ??
                   GetNumGuardrailsFromType();

            set => GetFallProtectionOptions().NumGuardrails = value;
        }

        public bool? HasTies
        {
            // TieSides never yields null, so this is true when any tie side is stored and false
            // otherwise.
            get => !TieSides.HasValue ? (bool?) null : TieSides.Value != 0;

            set => TieSides = value == null ? (eUsedSide?) null : (eUsedSide) (value.Value ? 1 : 0);
        }

        #endregion

        public List<PanelOptions> ParentOptions
        {
            get
            {
                // Built once per owner and then reused. The list is in lookup priority order: bay
                // panel on the same side, then the level's side options, then the bay's side
                // options. It is empty, not null, when none of these exist.
                if (_parentOptions == null)
                {
                    _parentOptions = new List<PanelOptions>();

                    var bayPanelOptions = OwnerLevel?.OwnerBay?.Options?.SideSettings?.GetPanel(ParentSide
                        .GetValueOrDefault());

                    if (bayPanelOptions != null)
                        _parentOptions.Add(bayPanelOptions);

                    var levelOptions = OwnerLevel?.Options?.SideOptions;

                    if (levelOptions != null)
                        _parentOptions.Add(levelOptions);

                    var bayOptions = OwnerBay?.Options?.SideOptions;

                    if (bayOptions != null)
                        _parentOptions.Add(bayOptions);
                }

                return _parentOptions;
            }
            // Assigning a list replaces the cache until OwnerElement is next set.
            set => _parentOptions = value;
        }

        /// <summary>
        /// Each Get...Options method returns the existing object or creates, stores and returns a
        /// new one, so callers can write into it without a null check.
        /// </summary>
        public HorizontalOptions GetBracketOptions() => BracketOptions ?? (BracketOptions = new HorizontalOptions());

        public HorizontalOptions GetGuardrailOptions() =>
            GuardrailOptions ?? (GuardrailOptions = new HorizontalOptions());

        public HorizontalOptions GetLedgerOptions() => LedgerOptions ?? (LedgerOptions = new HorizontalOptions());

        public TieSupportOptions GetTieSupportOptions() => TieSupportOptions ?? (TieSupportOptions = new TieSupportOptions());

        public FallProtectionOptions GetFallProtectionOptions() => FallProtectionOptions ?? (FallProtectionOptions = new FallProtectionOptions());

        public BracingOptions GetFaceBraceOptions() => FaceBraceOptions ?? (FaceBraceOptions = new BracingOptions());

        /// <summary>
        /// GetLedgerOptions runs first, so LedgerOptions is non-null when the new split options are
        /// stored on it; the guardrail variant below works the same way.
        /// </summary>
        public HorizontalOptions GetLedgerSplitOptions() => GetLedgerOptions().SplitOptions ??
                                                            (LedgerOptions.SplitOptions = new HorizontalOptions());

        public HorizontalOptions GetGuardrailSplitOptions() => GetGuardrailOptions().SplitOptions ??
                                                               (GuardrailOptions.SplitOptions = new HorizontalOptions());

        public override void RemoveEmptyOptions()
        {
            // The base options are cleaned first; then each sub-option object that holds nothing
            // is set back to null.
            base.RemoveEmptyOptions();

            if (TieSupportOptions != null && TieSupportOptions.IsEmpty())
                TieSupportOptions = null;

            if (FallProtectionOptions != null && FallProtectionOptions.IsEmpty())
                FallProtectionOptions = null;

            if (FaceBraceOptions != null && FaceBraceOptions.IsEmpty())
                FaceBraceOptions = null;

            if (BracketOptions != null && BracketOptions.IsEmpty())
                BracketOptions = null;

            // Ledger and guardrail options are kept while their split options hold anything. That
            // check reads the resolved split options, which can come from the bay panel and, for
            // guardrails, from the ledger split as well.
            if (LedgerOptions != null && LedgerOptions.IsEmpty() && LedgerSplitOptions.IsNullOrEmpty())
                LedgerOptions = null;

            if (GuardrailOptions != null && GuardrailOptions.IsEmpty() && GuardrailSplitOptions.IsNullOrEmpty())
                GuardrailOptions = null;
        }

        public void RemoveSplit()
        {
            // Both setters go through the Get...Options methods, so this can create empty ledger
            // and guardrail options, which RemoveEmptyOptions removes again.
            LedgerSplitOptions = null;
            GuardrailSplitOptions = null;
        }

        #region Guardrail Config Settings

        public BitArray GuardrailsConfig
        {
            get
            {
                // With no skip list the default layout is used; otherwise there is one bit per
                // guardrail, set where that guardrail is present.
                if (SkipGuardrails.IsNullOrWhiteSpace())
                    return GetDefaultGuardrailsConfig();

                var numGuardrails = NumGuardrails ?? 2;

                if (SkipGuardrails.Trim() == "")
                    return new BitArray(numGuardrails, true);

                // The parsed list holds 1-based guardrail numbers to leave out. Example: with
                // NumGuardrails 3 and SkipGuardrails "2" the bits are true, false, true; numbers
                // above the count have no effect.
                var skipRailSiz = SkipGuardrails.SplitToList<int>(',');

                var bits = new List<bool>();

                for (var x = 1; x <= numGuardrails; x++)
                    bits.Add(!skipRailSiz.Contains(x));

                return new BitArray(bits.ToArray());
            }
        }

        private int? GetNumGuardrailsFromType()
        {
            if (GuardrailType == null)
                return null;

            // The guardrail type's numeric value is used as the count when it is 4 or less; any
            // larger value falls back to 2.
            var numGuardrails = (int) GuardrailType.Value;

            return numGuardrails <= 4 ? numGuardrails : 2;
        }

        private BitArray GetDefaultGuardrailsConfig()
        {
            // A null type is replaced by the enum's default value before the comparison. None
            // gives an empty layout, MeshGuard gives two bits with only the second set, and any
            // other type gives NumGuardrails bits, or 2, all set.
            if (GuardrailType.GetValueOrDefault() == eGuardrailType.None)
                return new BitArray(0);

            if (GuardrailType == eGuardrailType.MeshGuard)
                return new BitArray(new[] { false, true });

            return new BitArray(NumGuardrails ?? 2, true);
        }

        #endregion

        #region Features

        // ReSharper disable once CyclomaticComplexity
        public bool? GetRealFeatureValue(eSideFeature feature)
        {
            // Returns only what this panel stores, with no inheritance and no Skip check; null
            // means not set here. Tie is the exception and is never null.
            switch (feature)
            {
                case eSideFeature.Ledger:
                    return _HasLedger;
                case eSideFeature.Guardrail:
                    return _HasGuardrail;
                case eSideFeature.ToeBoard:
                    return _HasToeBoard;
                case eSideFeature.SideBracket:
                    return _HasSideBracket;
                case eSideFeature.Netting:
                    return _HasNetting;
                case eSideFeature.StairGuardrail:
                    return _HasStairGuardrail;
                case eSideFeature.Building:
                    return _HasBuilding;
                case eSideFeature.Loading:
                    return _LoadingSide;
                case eSideFeature.Tie:
                    return _TieSides != null && _TieSides != eUsedSide.None;
                case eSideFeature.VerticalBrace:
                    return _HasVerticalBrace;
                default:
                    return null;
            }
        }

        // ReSharper disable once CyclomaticComplexity
        public bool? GetFeatureValue(eSideFeature feature)
        {
            // Returns the resolved value of the matching property, including inheritance, Skip and
            // derived rules; features not listed give null.
            switch (feature)
            {
                case eSideFeature.Ledger:
                    return HasLedger;
                case eSideFeature.Guardrail:
                    return HasGuardrail;
                case eSideFeature.ToeBoard:
                    return HasToeboard;
                case eSideFeature.SideBracket:
                    return HasSideBracket;
                case eSideFeature.Netting:
                    return HasNetting;
                case eSideFeature.StairGuardrail:
                    return HasStairGuardrail;
                case eSideFeature.Building:
                    return IsBuildingSide;
                case eSideFeature.Loading:
                    return IsLoadingSide;
                case eSideFeature.Tie:
                    return TieSides != null && TieSides != eUsedSide.None;
                case eSideFeature.VerticalBrace:
                    return HasFaceBrace;
                default:
                    return null;
            }
        }

        public void SetFeatureValue(eSideFeature fature, bool? hasFeature)
        {
            // Stores through the same properties, so values land on this panel only. None and
            // unlisted features are ignored, and null clears a stored value so the property
            // inherits again.
            switch (fature)
            {
                case eSideFeature.Ledger:
                    HasLedger = hasFeature;
                    break;
                case eSideFeature.Guardrail:
                    HasGuardrail = hasFeature;
                    break;
                case eSideFeature.ToeBoard:
                    HasToeboard = hasFeature;
                    break;
                case eSideFeature.VerticalBrace:
                    HasFaceBrace = hasFeature;
                    break;
                case eSideFeature.SideBracket:
                    HasSideBracket = hasFeature;
                    break;
                case eSideFeature.Tie:
                    // Through HasTies, true and false replace the whole tie-side value, including
                    // any individual side flags stored before.
                    HasTies = hasFeature;
                    break;
                case eSideFeature.Netting:
                    HasNetting = hasFeature;
                    break;
                case eSideFeature.StairGuardrail:
                    HasStairGuardrail = hasFeature;
                    break;
                case eSideFeature.Building:
                    IsBuildingSide = hasFeature;
                    break;
                case eSideFeature.Loading:
                    IsLoadingSide = hasFeature;
                    break;
                case eSideFeature.None:
                    break;
            }
        }

        #endregion
    }
}
