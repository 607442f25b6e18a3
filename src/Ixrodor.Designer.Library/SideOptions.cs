/*
 * Holds the options for one side of a layout as nullable typed properties over a SideOptionsData
 * entity, storing them through the base class's GetValue, SetValue, SetChildValue and GetProperty.
 * Flags, offsets and the netting colour sit directly on this object, while ledger, bracket,
 * bracing, fall-protection and tie settings live in child option objects that wrapper properties
 * reach into, creating them when written. MapFromEntity loads the entity into the properties and
 * MapToEntity writes them back, recursing into each child. InheritFrom and SetParentOptions fill
 * or link values from another side, and the SideFeature methods address the boolean features by
 * enum.
 */
using System;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Core;
using System.Drawing;
using System.Linq;
using Ixrodor.Exchange.Core;
using Property = System.Linq.Expressions.Expression<System.Func<object>>;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Every property here is nullable, so null means "not set on this object" and callers must
    /// handle it rather than assume a default.
    /// </summary>
    public class SideOptions : OptionsEntityModelBase<SideOptionsData>
    {
        public SideOptions() { }

        /// <summary>
        /// Protected constructors are reached through the CreateFrom factories, which turn a null
        /// argument into a null result instead of an empty object.
        /// </summary>
        protected SideOptions(SideOptionsData entity)
            : base(entity)
        { }

        protected SideOptions(SideOptions other)
            : base(other)
        { }

        public static SideOptions CreateFrom(SideOptionsData entity)
        {
            return entity != null ? new SideOptions(entity) : null;
        }

        public static SideOptions CreateFrom(SideOptions other)
        {
            return other != null ? new SideOptions(other) : null;
        }

        /// <summary>
        /// Hides the base property with a typed view; the `as` cast yields null if the stored
        /// parent is not a SideOptions, even when one is set.
        /// </summary>
        public new SideOptions ParentOptions
        {
            get { return base.ParentOptions as SideOptions; }
            set { base.ParentOptions = value; }
        }

        /// <summary>
        /// Unlike every other stored value in this class, BaySide is read without includeParent:
        /// true.
        /// </summary>
        public LayoutSides? BaySide
        {
            get => GetValue<LayoutSides?>();
            set => SetValue(value);
        }

        public BracketConfig? BracketConfig
        {
            get => GetValue<BracketConfig?>(includeParent: true);
            set => SetValue(value);
        }

        public LayoutPosition? TieSides
        {
            get => GetValue<LayoutPosition?>(includeParent: true);
            set => SetValue(value);
        }

        public LayoutPosition? AccessSide
        {
            get => GetValue<LayoutPosition?>(includeParent: true);
            set => SetValue(value);
        }

        public bool? HasLedger
        {
            get => GetValue<bool?>(includeParent: true);
            set => SetValue(value);
        }

        public bool? HasGuardrail
        {
            get => GetValue<bool?>(includeParent: true);
            set => SetValue(value);
        }

        public bool? HasToeBoard
        {
            get => GetValue<bool?>(includeParent: true);
            set => SetValue(value);
        }

        public bool? HasStairGuardrail
        {
            get => GetValue<bool?>(includeParent: true);
            set => SetValue(value);
        }

        public bool? HasNetting
        {
            get => GetValue<bool?>(includeParent: true);
            set => SetValue(value);
        }

        public bool? HasVerticalBrace
        {
            get => GetValue<bool?>(includeParent: true);
            set => SetValue(value);
        }

        public bool? HasSideBracket
        {
            get => GetValue<bool?>(includeParent: true);
            set => SetValue(value);
        }

        public bool? IsWorkingSide
        {
            get => GetValue<bool?>(includeParent: true);
            set => SetValue(value);
        }

        public bool? IsLoadingSide
        {
            get => GetValue<bool?>(includeParent: true);
            set => SetValue(value);
        }

        public int? BaseNodeOffset
        {
            get => GetValue<int?>(includeParent: true);
            set => SetValue(value);
        }

        public FxValue? BaseOffset
        {
            get => GetValue<FxValue?>(includeParent: true);
            set => SetValue(value);
        }

        /// <summary>
        /// Child option objects are stored with SetChildValue rather than SetValue, and their
        /// getters pass includeParent: true like the scalar flags.
        /// </summary>
        public HorizontalOptions BracketOptions
        {
            get => GetValue<HorizontalOptions>(includeParent: true);
            set => SetChildValue(value);
        }

        public HorizontalOptions LedgerOptions
        {
            get => GetValue<HorizontalOptions>(includeParent: true);
            set => SetChildValue(value);
        }

        public FallProtectionOptions FallProtectionOptions
        {
            get => GetValue<FallProtectionOptions>(includeParent: true);
            set => SetChildValue(value);
        }

        public TieOptions TieOptions
        {
            get => GetValue<TieOptions>(includeParent: true);
            set => SetChildValue(value);
        }

        public BracingOptions BracingOptions
        {
            get => GetValue<BracingOptions>(includeParent: true);
            set => SetChildValue(value);
        }

        public Color? NettingColor
        {
            get => GetValue<Color?>(includeParent: true);
            set => SetValue(value);
        }

        public bool? SkipRunnerUnderGuardrails
        {
            get => GetValue<bool?>(includeParent: true);
            set => SetValue(value);
        }

        /// <summary>
        /// Guardrail options are not stored on this object but inside FallProtectionOptions; the
        /// getter returns null when that is missing, while the setter creates it first through
        /// GetFallProtectionOptions.
        /// </summary>
        public HorizontalOptions GuardrailOptions
        {
            get => FallProtectionOptions?.GuardrailOptions;
            set => GetFallProtectionOptions().GuardrailOptions = value;
        }

        /// <summary>
        /// Derived from TieSides: null gives null, LayoutPosition.None gives false, any other
        /// position gives true. Setting true always writes East, so a tie side of West becomes East
        /// after HasTies = true; false writes None and null clears TieSides.
        /// </summary>
        public bool? HasTies
        {
            get => TieSides != null ? TieSides != LayoutPosition.None : (bool?)null;
            set => TieSides = value != null ? (value.Value ? LayoutPosition.East : LayoutPosition.None) : (LayoutPosition?)null;
        }

        /// <summary>
        /// The wrapper properties from here on share one pattern: the getter null-propagates
        /// through the child options and returns null when a child is missing, and the setter
        /// creates the child first, so even assigning null leaves an empty child object in place.
        /// </summary>
        public HorizontalTypes? LedgerType
        {
            get => LedgerOptions?.MaterialType;
            set => GetLedgerOptions().MaterialType = value;
        }

        public ToeBoardType? ToeBoardType
        {
            get => FallProtectionOptions?.ToeBoardType;
            set => GetFallProtectionOptions().ToeBoardType = value;
        }

        public BraceType? BraceType
        {
            get => BracingOptions?.BraceType;
            set => GetBracingOptions().BraceType = value;
        }

        public int? BraceStartNodeOffset
        {
            get => BracingOptions?.BaseNodeOffset;
            set => GetBracingOptions().BaseNodeOffset = value;
        }

        public int? BraceNumNodes
        {
            get { return BracingOptions?.NumNodesHigh; }
            set { GetBracingOptions().NumNodesHigh = value; }
        }

        public HeadDirection? BraceDirection
        {
            get { return BracingOptions?.VerticalBraceDirection; }
            set { GetBracingOptions().VerticalBraceDirection = value; }
        }

        public FxValue? LedgerLength
        {
            get { return LedgerOptions?.BaySize; }
            set { GetLedgerOptions().BaySize = value; }
        }

        public GuardrailType? GuardrailType
        {
            get { return FallProtectionOptions?.GuardrailType; }
            set { GetFallProtectionOptions().GuardrailType = value; }
        }

        public HorizontalTypes? GuardrailMaterial
        {
            get => GuardrailOptions?.MaterialType;
            set => GetGuardrailMaterialOptions().MaterialType = value;
        }

        /// <summary>
        /// When fall-protection options give no count, the fallback is 2 if the guardrail type's
        /// integer value is above 8, otherwise null. GuardrailType also reads through
        /// FallProtectionOptions, so with no fall-protection object both are null and the result is
        /// null.
        /// </summary>
        public int? NumGuardrails
        {
            get => FallProtectionOptions?.NumGuardrails ?? ((int?)GuardrailType > 8 ? 2 : (int?)null);
            set => GetFallProtectionOptions().NumGuardrails = value;
        }

        public string SkipGuardrails
        {
            get => FallProtectionOptions?.SkipGuardrails;
            set => GetFallProtectionOptions().SkipGuardrails = value;
        }

        /// <summary>
        /// Presents the guardrails as the list of rail numbers that are present, computed from
        /// NumGuardrails and the skip list.
        /// </summary>
        public string GuardrailsConfig
        {
            get
            {
                // With no count there is nothing to enumerate, so the config is null rather than
                // an empty list.
                if (!NumGuardrails.HasValue)
                    return null;

                if (SkipGuardrails.IsNullOrWhiteSpace())
                    return Enumerable.Range(1, NumGuardrails.Value).ToStringList();

                // Example: NumGuardrails 3 and SkipGuardrails "2" enumerate 1..3, drop 2 and
                // return the list string for 1 and 3.
                var skipNodes = SkipGuardrails.SplitToList<int>();
                return Enumerable.Range(1, NumGuardrails.Value).Where(x => !skipNodes.Contains(x)).ToStringList();
            }
            set
            {
                // Clearing the config records zero rails and no skips, which the getter then turns
                // into an empty list rather than null.
                if (value.IsNullOrWhiteSpace())
                {
                    SkipGuardrails = null;
                    NumGuardrails = 0;
                }
                else
                {
                    var nodes = value.SplitToList<int>();

                    // The three tests together mean the count is replaced whenever it differs from
                    // the highest listed rail, so afterwards NumGuardrails always equals that
                    // maximum.
                    if (NumGuardrails == null || NumGuardrails < nodes.Max() || NumGuardrails > nodes.Max())
                        NumGuardrails = nodes.Max();

                    // Example: a value listing 1 and 3 sets NumGuardrails to 3 and SkipGuardrails
                    // to the list for 2, and the getter turns that back into 1 and 3.
                    SkipGuardrails = Enumerable.Range(1, NumGuardrails ?? 2).Where(x => !nodes.Contains(x)).ToStringList();
                }
            }
        }

        public LayoutPosition? LedgerSplitSide
        {
            get { return LedgerSplitOptions?.SplitSide; }
            set { GetLedgerSplitOptions().SplitSide = value; }
        }

        public HorizontalOptions LedgerSplitOptions
        {
            get { return LedgerOptions?.SplitOptions; }
            set { GetLedgerOptions().SplitOptions = value; }
        }

        public LayoutPosition? GuardrailSplitSide
        {
            get { return GuardrailSplitOptions?.SplitSide; }
            set { GetGuardrailSplitOptions().SplitSide = value; }
        }

        /// <summary>
        /// Reading falls back to the ledger's split options when the guardrail has none, but
        /// writing always goes to the guardrail's own options, so a value read here may belong to
        /// the ledger.
        /// </summary>
        public HorizontalOptions GuardrailSplitOptions
        {
            get { return GuardrailOptions?.SplitOptions ?? LedgerSplitOptions; }
            set { GetGuardrailMaterialOptions().SplitOptions = value; }
        }

        /// <summary>
        /// Copies every entity field into the properties, wrapping child entities with their
        /// CreateFrom factories, and calls the base mapping last.
        /// </summary>
        public override void MapFromEntity(SideOptionsData entity)
        {
            BaySide = entity.baySide;
            BracketConfig = entity.bracketConfig;
            TieSides = entity.tieSides;
            AccessSide = entity.accessSide;
            HasStairGuardrail = entity.stairGuardrail;
            HasNetting = entity.netting;
            HasVerticalBrace = entity.verticalBrace;
            HasSideBracket = entity.sideBracket;
            HasToeBoard = entity.toeBoard;
            HasGuardrail = entity.guardrail;
            HasLedger = entity.ledger;
            IsWorkingSide = entity.workingSide;
            IsLoadingSide = entity.loadingSide;
            // The entity keeps the netting colour as an ARGB integer; MapToEntity converts it back
            // with ToArgb.
            NettingColor = entity.nettingColor != null ? Color.FromArgb(entity.nettingColor.Value) : (Color?)null;
            BaseNodeOffset = entity.baseNodeOffset;
            BaseOffset = entity.baseOffset;
            BracketOptions = HorizontalOptions.CreateFrom(entity.bracketOptions);
            LedgerOptions = HorizontalOptions.CreateFrom(entity.ledgerOptions);
            BracingOptions = Library.BracingOptions.CreateFrom(entity.bracingOptions);
            FallProtectionOptions = Library.FallProtectionOptions.CreateFrom(entity.fallProtectionOptions);
            TieOptions = Library.TieOptions.CreateFrom(entity.tieOptions);
            base.MapFromEntity(entity);
        }

        /// <summary>
        /// Calls the base mapping first, then writes each field from GetProperty. NettingColor is
        /// instead read through its getter, which passes includeParent: true.
        /// </summary>
        public override void MapToEntity()
        {
            base.MapToEntity();
            Entity.baySide = GetProperty(() => BaySide);
            Entity.bracketConfig = GetProperty(() => BracketConfig);
            Entity.tieSides = GetProperty(() => TieSides);
            Entity.accessSide = GetProperty(() => AccessSide);
            Entity.stairGuardrail = GetProperty(() => HasStairGuardrail);
            Entity.netting = GetProperty(() => HasNetting);
            Entity.verticalBrace = GetProperty(() => HasVerticalBrace);
            Entity.sideBracket = GetProperty(() => HasSideBracket);
            Entity.toeBoard = GetProperty(() => HasToeBoard);
            Entity.guardrail = GetProperty(() => HasGuardrail);
            Entity.ledger = GetProperty(() => HasLedger);
            Entity.workingSide = GetProperty(() => IsWorkingSide);
            Entity.loadingSide = GetProperty(() => IsLoadingSide);
            Entity.nettingColor = NettingColor?.ToArgb();
            Entity.baseNodeOffset = GetProperty(() => BaseNodeOffset);
            Entity.baseOffset = GetProperty(() => BaseOffset);

            // Each child maps its own entity; a missing child leaves the matching entity field
            // null.
            Entity.bracketOptions = GetProperty(() => BracketOptions)?.MapAndGetEntity();
            Entity.ledgerOptions = GetProperty(() => LedgerOptions)?.MapAndGetEntity();
            Entity.bracingOptions = GetProperty(() => BracingOptions)?.MapAndGetEntity();
            Entity.fallProtectionOptions = GetProperty(() => FallProtectionOptions)?.MapAndGetEntity();
            Entity.tieOptions = GetProperty(() => TieOptions)?.MapAndGetEntity();
        }

        /// <summary>
        /// Fills only the values that are still null here with those of other, so anything already
        /// set on this side is kept; BaySide is not copied. A null other changes nothing.
        /// </summary>
        public void InheritFrom(SideOptions other)
        {
            if (other == null)
                return;

            BracketConfig = BracketConfig != null ? BracketConfig : other.BracketConfig;
            TieSides = TieSides != null ? TieSides : other.TieSides;
            AccessSide = AccessSide != null ? AccessSide : other.AccessSide;
            HasStairGuardrail = HasStairGuardrail != null ? HasStairGuardrail : other.HasStairGuardrail;
            HasNetting = HasNetting != null ? HasNetting : other.HasNetting;
            HasVerticalBrace = HasVerticalBrace != null ? HasVerticalBrace : other.HasVerticalBrace;
            HasSideBracket = HasSideBracket != null ? HasSideBracket : other.HasSideBracket;
            HasToeBoard = HasToeBoard != null ? HasToeBoard : other.HasToeBoard;
            HasGuardrail = HasGuardrail != null ? HasGuardrail : other.HasGuardrail;
            HasLedger = HasLedger != null ? HasLedger : other.HasLedger;
            IsWorkingSide = IsWorkingSide != null ? IsWorkingSide : other.IsWorkingSide;
            IsLoadingSide = IsLoadingSide != null ? IsLoadingSide : other.IsLoadingSide;
            NettingColor = NettingColor != null ? NettingColor : other.NettingColor;
            BaseNodeOffset = BaseNodeOffset != null ? BaseNodeOffset : other.BaseNodeOffset;
            BaseOffset = BaseOffset != null ? BaseOffset : other.BaseOffset;

            // A child is created here only when other has one, and then merges field by field
            // through its own InheritFrom.
            if (other.BracketOptions != null)
                GetBracketOptions().InheritFrom(other.BracketOptions);

            if (other.LedgerOptions != null)
                GetLedgerOptions().InheritFrom(other.LedgerOptions);

            if (other.FallProtectionOptions != null)
                GetFallProtectionOptions().InheritFrom(other.FallProtectionOptions);

            if (other.BracingOptions != null)
                GetBracingOptions().InheritFrom(other.BracingOptions);

            if (other.TieOptions != null)
                GetTieOptions().InheritFrom(other.TieOptions);
        }

        /// <summary>
        /// The Get*Options methods return the child stored on this object, creating and storing an
        /// empty one when GetProperty returns null, so their results are never null.
        /// </summary>
        public HorizontalOptions GetBracketOptions()
        {
            return GetProperty(() => BracketOptions) ?? (BracketOptions = new HorizontalOptions());
        }

        public TieOptions GetTieOptions()
        {
            return GetProperty(() => TieOptions) ?? (TieOptions = new TieOptions());
        }

        public FallProtectionOptions GetFallProtectionOptions()
        {
            return GetProperty(() => FallProtectionOptions) ?? (FallProtectionOptions = new FallProtectionOptions());
        }

        public BracingOptions GetBracingOptions()
        {
            return GetProperty(() => BracingOptions) ?? (BracingOptions = new BracingOptions());
        }
        public HorizontalOptions GetLedgerOptions()
        {
            return GetProperty(() => LedgerOptions) ?? (LedgerOptions = new HorizontalOptions());
        }

        /// <summary>
        /// Chains through the fall-protection child, so calling it may create both the
        /// fall-protection and guardrail option objects.
        /// </summary>
        public HorizontalOptions GetGuardrailMaterialOptions()
        {
            return GetFallProtectionOptions().GetGuardrailOptions();
        }

        public HorizontalOptions GetLedgerSplitOptions()
        {
            return GetLedgerOptions().GetSplitOptions();
        }

        public HorizontalOptions GetGuardrailSplitOptions()
        {
            return (GetGuardrailMaterialOptions()).GetSplitOptions();
        }

        /// <summary>
        /// Ensures local ledger options exist, links them to the parent side's ledger options, then
        /// overwrites bay size and material type; leaving materialType at its default writes null
        /// over any previous type.
        /// </summary>
        public void SetLedgerOptions(FxValue baySize, HorizontalTypes? materialType = null)
        {
            if (GetProperty(() => LedgerOptions) == null)
                LedgerOptions = new HorizontalOptions();

            LedgerOptions.ParentOptions = ParentOptions?.LedgerOptions;
            LedgerOptions.BaySize = baySize;
            LedgerOptions.MaterialType = materialType;
        }

        /// <summary>
        /// A newly created bracket object starts as a VerticalBracket; an existing one keeps its
        /// material type until SetMaterial runs.
        /// </summary>
        public void SetBracketOptions(Material bracketMaterial)
        {
            if (GetProperty(() => BracketOptions) == null)
                BracketOptions = new HorizontalOptions() { MaterialType = HorizontalTypes.VerticalBracket };

            BracketOptions.SetParentOptions(ParentOptions?.BracketOptions);
            BracketOptions.SetMaterial(bracketMaterial);
        }

        /// <summary>
        /// A null parent returns early and leaves any existing parent link in place. Otherwise only
        /// children already stored on this object are linked to the parent's matching children;
        /// none are created here.
        /// </summary>
        public void SetParentOptions(SideOptions parent)
        {
            if (parent == null)
                return;

            ParentOptions = parent;
            GetProperty(() => LedgerOptions)?.SetParentOptions(parent.LedgerOptions);
            GetProperty(() => BracketOptions)?.SetParentOptions(parent.BracketOptions);

            GetProperty(() => FallProtectionOptions)?.SetParentOptions(parent.FallProtectionOptions);

            GetProperty(() => BracingOptions)?.SetParentOptions(parent.BracingOptions);
            GetProperty(() => TieOptions)?.SetParentOptions(parent.TieOptions);
        }

        /// <summary>
        /// Reads each feature through its property getter. TieSupport comes from HasTies and so
        /// from TieSides, and any feature not listed returns null.
        /// </summary>
        protected internal bool? GetFeatureValue(SideFeature feature)
        {
            switch (feature)
            {
                case SideFeature.Ledger:
                    return HasLedger; 
                case SideFeature.Guardrail:
                    return HasGuardrail; 
                case SideFeature.ToeBoard:
                    return HasToeBoard;
                case SideFeature.VerticalBrace:
                    return HasVerticalBrace; 
                case SideFeature.SideBracket:
                    return HasSideBracket; 
                case SideFeature.TieSupport:
                    return HasTies; 
                case SideFeature.Netting:
                    return HasNetting;
                case SideFeature.WorkingSide:
                    return IsWorkingSide; 
                case SideFeature.LoadingSide:
                    return IsLoadingSide; 
                case SideFeature.StairGuardrail:
                    return HasStairGuardrail;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Same mapping as GetFeatureValue, but through GetProperty; TieSupport still goes through
        /// HasTies and its getter.
        /// </summary>
        protected internal bool? GetFeatureLocalValue(SideFeature feature)
        {
            switch (feature)
            {
                case SideFeature.Ledger:
                    return GetProperty(() => HasLedger); 
                case SideFeature.Guardrail:
                    return GetProperty(() => HasGuardrail);
                case SideFeature.ToeBoard:
                    return GetProperty(() => HasToeBoard);
                case SideFeature.VerticalBrace:
                    return GetProperty(() => HasVerticalBrace); 
                case SideFeature.SideBracket:
                    return GetProperty(() => HasSideBracket); 
                case SideFeature.TieSupport:
                    return HasTies;
                case SideFeature.Netting:
                    return GetProperty(() => HasNetting);
                case SideFeature.WorkingSide:
                    return GetProperty(() => IsWorkingSide); 
                case SideFeature.LoadingSide:
                    return GetProperty(() => IsLoadingSide);
                case SideFeature.StairGuardrail:
                    return GetProperty(() => HasStairGuardrail); 
                default:
                    return null;
            }
        }

        /// <summary>
        /// Features not listed are ignored. Setting TieSupport to true writes the East tie side
        /// through HasTies.
        /// </summary>
        public void SetFeatureValue(SideFeature feature, bool? value)
        {
            switch (feature)
            {
                case SideFeature.Ledger:
                    HasLedger = value;
                    break;
                case SideFeature.Guardrail:
                    HasGuardrail = value;
                    break;
                case SideFeature.ToeBoard:
                    HasToeBoard = value;
                    break;
                case SideFeature.VerticalBrace:
                    HasVerticalBrace = value;
                    break;
                case SideFeature.SideBracket:
                    HasSideBracket = value;
                    break;
                case SideFeature.TieSupport:
                    HasTies = value;
                    break;
                case SideFeature.Netting:
                    HasNetting = value;
                    break;
                case SideFeature.StairGuardrail:
                    HasStairGuardrail = value;
                    break;
                case SideFeature.WorkingSide:
                    IsWorkingSide = value;
                    break;
                case SideFeature.LoadingSide:
                    IsLoadingSide = value;
                    break;
            }
        }

        /// <summary>
        /// Only the brace type is set; assigning it goes through GetBracingOptions, so the defaults
        /// already hold a bracing child object.
        /// </summary>
        public static SideOptions DefaultOptions()
        {
            return new SideOptions()
            {
                BraceType = Exchange.Core.BraceType.PipeDripIronX 
            };
        }
    }
}
