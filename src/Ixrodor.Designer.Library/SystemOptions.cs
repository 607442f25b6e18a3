/*
 * Wraps a SystemOptionsData entity as an options model that holds a few scalar settings (system
 * type, manufacturer, design standard, tube material) and child option models for bay layout,
 * verticals, units, decking, load, ladders, stairs, mid transoms and plan braces. MapFromEntity
 * builds the child models from the entity's fields, and MapToEntity writes them back, each one
 * calling the base class in the order its comments state. InheritFrom fills in unset values from
 * another instance, using the Get... helpers to create missing children on demand.
 * SetChildParentOptions links each child to the matching child of ParentOptions. A further group
 * of properties forwards into nested children (side options, horizontal members, fall protection),
 * so callers can reach them from the top level.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;
using System.Linq;
using System.Linq.Expressions;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Scalar values go through the base class's GetValue/SetValue, and child option models are
    /// assigned with SetChildValue. The CreateFrom factories return null for null input instead of
    /// building an empty model.
    /// </summary>
    public class SystemOptions : OptionsEntityModelBase<SystemOptionsData>
    {
        public SystemOptions()
        {
        }

        protected SystemOptions(SystemOptionsData entity)
            : base(entity)
        {
        }

        protected SystemOptions(SystemOptions other)
            : base(other)
        {
        }

        public static SystemOptions CreateFrom(SystemOptionsData entity)
        {
            // A null entity yields null. That is why MapFromEntity can pass optional entity fields
            // straight through and end up with null children instead of empty ones.
            return entity != null ? new SystemOptions(entity) : null;
        }

        public static SystemOptions CreateFrom(SystemOptions other)
        {
            return other != null ? new SystemOptions(other) : null;
        }

        /// <summary>
        /// The getter narrows base.ParentOptions with `as`, so a parent of any other type reads as
        /// null here. SetChildParentOptions then returns without linking any children.
        /// </summary>
        public SystemOptions ParentOptions
        {
            get => base.ParentOptions as SystemOptions;
            set => base.ParentOptions = value;
        }

        public SystemTypes? SystemType
        {
            get => GetValue<SystemTypes?>();
            set => SetValue(value);
        }

        public string Manufacturer
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        /// <summary>
        /// A new value is built on every read. When SystemType is unset, GetValueOrDefault supplies
        /// the enum's default value, which is paired with Manufacturer (itself possibly null).
        /// </summary>
        public SystemManufacturer SystemManufacturer => new SystemManufacturer(SystemType.GetValueOrDefault(), Manufacturer);

        public DesignStandard? DesignStandard
        {
            get => GetValue<DesignStandard?>();
            set => SetValue(value);
        }

        public MaterialGroup? TubeMaterial
        {
            get => GetValue<MaterialGroup?>();
            set => SetValue(value);
        }

        public BayLayoutOptions BayLayoutOptions
        {
            get => GetValue<BayLayoutOptions>();
            set => SetChildValue(value);
        }

        public VerticalOptions VerticalOptions
        {
            get => GetValue<VerticalOptions>();
            set => SetChildValue(value);
        }

        public UnitOptions UnitOptions
        {
            get => GetValue<UnitOptions>();
            set => SetChildValue(value);
        }

        public DeckingOptions DeckingOptions
        {
            get => GetValue<DeckingOptions>();
            set => SetChildValue(value);
        }

        public LoadOptions LoadOptions
        {
            get => GetValue<LoadOptions>();
            set => SetChildValue(value);
        }

        public LadderOptions LadderOptions
        {
            get => GetValue<LadderOptions>();
            set => SetChildValue(value);
        }

        /// <summary>
        /// Holds one ladder option set per ladder type once SetLadderOptions has been used: that
        /// method removes matching entries before adding. GetLadderOptions falls back to this
        /// collection when the active LadderOptions does not match the requested type.
        /// </summary>
        public CollectionModel<LadderOptions> StoredLadderOptions
        {
            get => GetValue<CollectionModel<LadderOptions>>();
            set => SetChildValue(value);
        }

        public StairOptions StairOptions
        {
            get => GetValue<StairOptions>();
            set => SetChildValue(value);
        }

        public MidTransomOptions MidTransomOptions
        {
            get => GetValue<MidTransomOptions>();
            set => SetChildValue(value);
        }

        public PlanBraceOptions PlanBraceOptions
        {
            get => GetValue<PlanBraceOptions>();
            set => SetChildValue(value);
        }

        #region Legacy 

      

        /// <summary>
        /// The getter walks FallProtectionOptions, then SideOptions, then BayLayoutOptions, and
        /// returns null as soon as any link is missing. The setter goes through the Get... helpers
        /// instead, so setting a value on an empty model builds each missing link in the chain
        /// before assigning.
        /// </summary>
        public bool? IndependentToeBoards
        {
            get => FallProtectionOptions?.IndependentToeBoards;
            set => GetFallProtectionOptions().IndependentToeBoards = value;
        }

        /// <summary>
        /// Reads return null when there is no bay layout. Writes create the bay layout first
        /// through GetBayLayoutOptions.
        /// </summary>
        public SideOptions SideOptions
        {
            get => BayLayoutOptions?.SideOptions;
            set => GetBayLayoutOptions().SideOptions = value;
        }

        public SideFeatureSettings SideFeatureSettings
        {
            get => BayLayoutOptions?.SideFeatureSettings;
            set => GetBayLayoutOptions().SideFeatureSettings = value;
        }

        /// <summary>
        /// The read side depends on LadderOptions being present. The write side creates
        /// LadderOptions if needed through GetOrCreateLadderOptions.
        /// </summary>
        public DeckAccessOptions DeckAccessOptions
        {
            get => LadderOptions?.DeckAccessOptions;
            set => GetOrCreateLadderOptions().DeckAccessOptions = value;
        }

        public HorizontalOptions RunnerOptions
        {
            get => BayLayoutOptions?.RunnerOptions;
            set => GetBayLayoutOptions().RunnerOptions = value;
        }

        public HorizontalOptions BearerOptions
        {
            get => BayLayoutOptions?.BearerOptions;
            set => GetBayLayoutOptions().BearerOptions = value;
        }

        public HorizontalOptions BracketOptions
        {
            get => BayLayoutOptions?.BracketOptions;
            set => GetBayLayoutOptions().BracketOptions = value;
        }

        /// <summary>
        /// Reads go through RunnerOptions and yield null if the bay layout or runner options are
        /// absent. Writes create the bay layout if missing and then write into the runner options
        /// returned by its GetRunnerOptions.
        /// </summary>
        public FxValue? RunnerSize
        {
            get => RunnerOptions?.BaySize;
            set => GetBayLayoutOptions().GetRunnerOptions().BaySize = value;
        }

        public FxValue? BearerSize
        {
            get => BearerOptions?.BaySize;
            set => GetBayLayoutOptions().GetBearerOptions().BaySize = value;
        }

        public FxValue? BracketSize
        {
            get => BracketOptions?.BaySize;
            set => GetBayLayoutOptions().GetBracketOptions().BaySize = value;
        }
        public HorizontalTypes? RunnerType
        {
            get => RunnerOptions?.MaterialType;
            set => GetBayLayoutOptions().GetRunnerOptions().MaterialType = value;
        }

        public HorizontalTypes? BearerType
        {
            get => BearerOptions?.MaterialType;
            set => GetBayLayoutOptions().GetBearerOptions().MaterialType = value;
        }

        public HorizontalTypes? BracketType
        {
            get => BracketOptions?.MaterialType;
            set => GetBayLayoutOptions().GetBracketOptions().MaterialType = value;
        }

        /// <summary>
        /// Writes call SetMaterial on the runner options instead of assigning a Material property,
        /// so whatever SetMaterial does with the value applies here too.
        /// </summary>
        public Material RunnerMaterial
        {
            get => RunnerOptions?.Material;
            set => GetBayLayoutOptions().GetRunnerOptions().SetMaterial(value);
        }

        public Material BearerMaterial
        {
            get => BearerOptions?.Material;
            set => GetBayLayoutOptions().GetBearerOptions().SetMaterial(value);
        }

        public Material BracketMaterial
        {
            get => BracketOptions?.Material;
            set => GetBayLayoutOptions().GetBracketOptions().SetMaterial(value);
        }

        /// <summary>
        /// This sits two levels down: bay layout, then side options. The setter creates both levels
        /// through GetSideOptions before assigning.
        /// </summary>
        public FallProtectionOptions FallProtectionOptions
        {
            get => SideOptions?.FallProtectionOptions;
            set => GetSideOptions().FallProtectionOptions = value;
        }

        public BracingOptions BracingOptions
        {
            get => SideOptions?.BracingOptions;
            set => GetSideOptions().BracingOptions = value;
        }

        public TieOptions TieOptions
        {
            get => SideOptions?.TieOptions;
            set => GetSideOptions().TieOptions = value;
        }

        /// <summary>
        /// The top and base level options live on the bay layout. As with the other forwarding
        /// properties, reads tolerate a missing bay layout and writes create one.
        /// </summary>
        public BayLevelOptions TopLevelOptions
        {
            get => BayLayoutOptions?.TopLevelOptions;
            set => GetBayLayoutOptions().TopLevelOptions = value;
        }

        public BayLevelOptions BaseLevelOptions
        {
            get => BayLayoutOptions?.BaseLevelOptions;
            set => GetBayLayoutOptions().BaseLevelOptions = value;
        }

        #endregion Deprecated
        /// <summary>
        /// The entity must not be null, because its fields are read directly. Every child is
        /// replaced by a fresh model built from the entity, so a null entity field leaves that
        /// child null. Any values set earlier on this instance are overwritten, not merged.
        /// </summary>
        public override void MapFromEntity(SystemOptionsData entity)
        {

            Manufacturer = entity.manufacturer;
            DesignStandard = entity.designStandard;
            SystemType = entity.systemType;
            VerticalOptions = Library.VerticalOptions.CreateFrom(entity.verticalOptions);
            DeckingOptions = Library.DeckingOptions.CreateFrom(entity.deckingOptions);
            LoadOptions = Library.LoadOptions.CreateFrom(entity.loadOptions);
            LadderOptions = Library.LadderOptions.CreateFrom(entity.ladderOptions);
            StairOptions = Library.StairOptions.CreateFrom(entity.stairOptions);
            BayLayoutOptions = Library.BayLayoutOptions.CreateFrom(entity.bayLayoutOptions);
            UnitOptions = Library.UnitOptions.CreateFrom(entity.unitOptions);
            PlanBraceOptions = Library.PlanBraceOptions.CreateFrom(entity.planBraceOptions);
            MidTransomOptions = Library.MidTransomOptions.CreateFrom(entity.midTransomOptions);
            // GetStoredLadderOptions creates the collection if it is absent, so the
            // StoredLadderOptions read below is non-null. Clearing first stops entries from an
            // earlier mapping from piling up.
            GetStoredLadderOptions().Clear();
            if (!entity.storedLadderOptions.IsNullOrEmpty())
            {
                StoredLadderOptions.AddItems(entity.storedLadderOptions.Select(x => { return Library.LadderOptions.CreateFrom(x); }));
            }

            // always call base at end
            base.MapFromEntity(entity);
        }

        /// <summary>
        /// Each child is turned into its entity with MapAndGetEntity, and a null child leaves the
        /// entity field null. An empty stored ladder collection is written as null, not as an empty
        /// list. Reading that back through MapFromEntity gives an empty collection either way.
        /// </summary>
        public override void MapToEntity()
        {
            //always call base first
            base.MapToEntity();

            Entity.manufacturer = GetProperty(() => Manufacturer);
            Entity.designStandard = GetProperty(() => DesignStandard);
            Entity.systemType = GetProperty(() => SystemType);
            Entity.verticalOptions = GetProperty(() => VerticalOptions)?.MapAndGetEntity();
            Entity.deckingOptions = GetProperty(() => DeckingOptions)?.MapAndGetEntity();
            Entity.loadOptions = GetProperty(() => LoadOptions)?.MapAndGetEntity();
            Entity.ladderOptions = GetProperty(() => LadderOptions)?.MapAndGetEntity();
            Entity.stairOptions = GetProperty(() => StairOptions)?.MapAndGetEntity();
            Entity.bayLayoutOptions = GetProperty(() => BayLayoutOptions)?.MapAndGetEntity();
            Entity.unitOptions = GetProperty(() => UnitOptions)?.MapAndGetEntity();
            Entity.planBraceOptions = GetProperty(() => PlanBraceOptions)?.MapAndGetEntity();
            Entity.midTransomOptions = GetProperty(() => MidTransomOptions)?.MapAndGetEntity();
            Entity.storedLadderOptions = StoredLadderOptions.IsNullOrEmpty() ? null : StoredLadderOptions.Items.Select(x => { return x.MapAndGetEntity(); }).ToList();
        }

        /// <summary>
        /// Own values win, and other only fills gaps. For example, if Manufacturer is null and
        /// other's is "X", the result is "X", while an already set DesignStandard stays as it is.
        /// Each child that other has makes sure this instance has one (creating it if needed) and
        /// then calls that child's own InheritFrom. A null other changes nothing.
        /// </summary>
        public void InheritFrom(SystemOptions other)
        {
            if (other == null)
            {
                return;
            }

            Manufacturer = Manufacturer ?? other.Manufacturer;
            DesignStandard = DesignStandard ?? other.DesignStandard;
            SystemType = SystemType ?? other.SystemType;

            if (other.VerticalOptions != null)
            {
                GetVerticalOptions().InheritFrom(other.VerticalOptions);
            }

            if (other.LadderOptions != null)
            {
                GetOrCreateLadderOptions().InheritFrom(other.LadderOptions);
            }

            // Only stored entries that already exist here inherit, matched on LadderType equality
            // with ==. Entries of other that have no match are not copied in.
            if (!other.StoredLadderOptions.IsNullOrEmpty())
            {
                foreach (var options in other.StoredLadderOptions.Items)
                {
                    // GetStoredLadderOptions creates an empty collection when none exists, in
                    // which case no match is found and nothing inherits.
                    var match = GetStoredLadderOptions().GetFirst(x => x.LadderType == options.LadderType);
                    if (match != null)
                    {
                        match.InheritFrom(options);
                    }
                }
            }

            if (other.LoadOptions != null)
            {
                GetLoadOptions().InheritFrom(other.LoadOptions);
            }

            if (other.StairOptions != null)
            {
                GetStairOptions().InheritFrom(other.StairOptions);
            }

            if (other.DeckingOptions != null)
            {
                GetDeckingOptions().InheritFrom(other.DeckingOptions);
            }

            if (other.BayLayoutOptions != null)
            {
                GetBayLayoutOptions().InheritFrom(other.BayLayoutOptions);
            }

            if (other.PlanBraceOptions != null)
            {
                GetPlaneBraceOptions().InheritFrom(other.PlanBraceOptions);
            }
        }

        /// <summary>
        /// Each Get... helper returns the existing child, or creates one, stores it through the
        /// property setter and returns it. The result is therefore never null, and calling a helper
        /// can add a child to an otherwise empty model.
        /// </summary>
        public BayLayoutOptions GetBayLayoutOptions() => GetProperty(() => BayLayoutOptions) ?? (BayLayoutOptions = new BayLayoutOptions());

        public PlanBraceOptions GetPlaneBraceOptions() => GetProperty(() => PlanBraceOptions) ?? (PlanBraceOptions = new PlanBraceOptions());

        public DeckingOptions GetDeckingOptions() => GetProperty(() => DeckingOptions) ?? (DeckingOptions = new DeckingOptions());

        public LadderOptions GetOrCreateLadderOptions() => GetProperty(() => LadderOptions) ?? (LadderOptions = new LadderOptions());

        public CollectionModel<LadderOptions> GetStoredLadderOptions() => GetProperty(() => StoredLadderOptions) ?? (StoredLadderOptions = new CollectionModel<LadderOptions>());

        public LoadOptions GetLoadOptions() => GetProperty(() => LoadOptions) ?? (LoadOptions = new LoadOptions());

        public MidTransomOptions GetMidTransomOptions() => GetProperty(() => MidTransomOptions) ?? (MidTransomOptions = new MidTransomOptions());

        public StairOptions GetStairOptions() => GetProperty(() => StairOptions) ?? (StairOptions = new StairOptions());

        public VerticalOptions GetVerticalOptions() => GetProperty(() => VerticalOptions) ?? (VerticalOptions = new VerticalOptions());

        public UnitOptions GetUnitOptions() => GetProperty(() => UnitOptions) ?? (UnitOptions = new UnitOptions());

        #region Deprecated

        /// <summary>
        /// These helpers chain through the bay layout or ladder options, creating each level that
        /// is missing on the way down.
        /// </summary>
        public SideFeatureSettings GetLayoutSideSettings() => GetBayLayoutOptions().GetLayoutFeatureSides();

        public DeckAccessOptions GetOrCreateDeckAccessOptions() => GetOrCreateLadderOptions().GetDeckAccessOptions();

        public SideOptions GetSideOptions() => GetBayLayoutOptions().GetSideOptions();

        public FallProtectionOptions GetFallProtectionOptions() => GetSideOptions().GetFallProtectionOptions();

        public TieOptions GetTieOptions() => GetSideOptions().GetTieOptions();

        public BracingOptions GetBracingOptions() => GetSideOptions().GetBracingOptions();

        /// <summary>
        /// options must not be null, because options.LadderType is read. It becomes the active
        /// LadderOptions only when there is none yet or when the current type HasLadderType of the
        /// new one. For example, if the current type is A and options has type B with
        /// A.HasLadderType(B) false, A stays active and B is only stored.
        /// </summary>
        public void SetLadderOptions(LadderOptions options)
        {
            if (LadderOptions == null || LadderOptions.LadderType.HasLadderType(options.LadderType))
            {
                LadderOptions = options;
            }
            // Any stored entry matching the new type is removed before options is added, so
            // repeated calls with the same type keep a single entry. GetStoredLadderOptions also
            // makes sure the collection exists for the AddItem below.
            GetStoredLadderOptions().RemoveAll(x => x.LadderType.HasLadderType(options.LadderType));
            StoredLadderOptions.AddItem(options);
        }

        /// <summary>
        /// A null type returns the active LadderOptions, which may itself be null. Otherwise the
        /// active set is checked before the stored ones, so it wins even when a stored entry also
        /// matches. The result is null when nothing matches.
        /// </summary>
        public LadderOptions GetLadderOptions(LadderTypes? ladderType)
        {
            if (!ladderType.HasValue)
            {
                return LadderOptions;
            }
            if (LadderOptions?.LadderType.HasLadderType(ladderType) == true)
            {
                return LadderOptions;
            }
            if (StoredLadderOptions.IsNullOrEmpty())
            {
                return null;
            }
            return StoredLadderOptions.GetFirst(x => x.LadderType.HasLadderType(ladderType));
        }

        #endregion

        /// <summary>
        /// Does nothing if either argument is null; otherwise it assigns parent as value's
        /// ParentOptions.
        /// </summary>
        private void SetParent(IOptionsEntityModelBase value, IOptionsEntityModelBase parent)
        {
            if (value == null || parent == null)
            {
                return;
            }
            value.ParentOptions = parent;
        }

        /// <summary>
        /// Runs only when ParentOptions is a SystemOptions. Each child present here is pointed at
        /// the parent's corresponding child, which may itself be null. The DeckAccessOptions and
        /// SideOptions lines reach nested children through the forwarding properties, via
        /// LadderOptions and BayLayoutOptions respectively.
        /// </summary>
        public override void SetChildParentOptions()
        {
            if (ParentOptions == null) { 
                return;
            }

            GetProperty(() => BayLayoutOptions)?.SetParentOptions(ParentOptions.BayLayoutOptions);
            GetProperty(() => PlanBraceOptions)?.SetParentOptions(ParentOptions.PlanBraceOptions);
            GetProperty(() => DeckAccessOptions)?.SetParentOptions(ParentOptions.DeckAccessOptions);
            GetProperty(() => DeckingOptions)?.SetParentOptions(ParentOptions.DeckingOptions);
            GetProperty(() => LadderOptions)?.SetParentOptions(ParentOptions.LadderOptions);
            GetProperty(() => LoadOptions)?.SetParentOptions(ParentOptions.LoadOptions);
            GetProperty(() => MidTransomOptions)?.SetParentOptions(ParentOptions?.MidTransomOptions);
            GetProperty(() => StairOptions)?.SetParentOptions(ParentOptions?.StairOptions);
            GetProperty(() => VerticalOptions)?.SetParentOptions(ParentOptions.VerticalOptions);
            GetProperty(() => SideOptions)?.SetParentOptions(ParentOptions.SideOptions);
            GetProperty(() => UnitOptions)?.SetParentOptions(ParentOptions.UnitOptions);
        }
    }
}
