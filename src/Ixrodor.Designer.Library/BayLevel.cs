using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library;

/// <summary>
/// Represents a single level within a bay in the structure design system.
/// Since <see cref="BayLevel"/> inherits from <see cref="BayElement{T}"/> which includes a Transform property of type
/// <see cref="Transform"/>, the ZOrder value for a BayLevel is used to hold its Z position value in the bay data
/// </summary>
public partial class BayLevel : BayElement<BayLevelData>, IHasSideOptions
{
    /// <summary>
    /// Backing fields
    /// </summary>
    private int? _numPlanks = null;

    #region ctor

    /// <summary>
    /// Initializes a new, empty instance of the <see cref="BayLevel"/> class.
    /// </summary>
    public BayLevel()
    {
        Entity = new BayLevelData();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BayLevel"/> class with the specified model.
    /// </summary>
    /// <param name="model">The underlying data model.</param>
    protected BayLevel(BayLevelData model)
        : base(model)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BayLevel"/> class, copying data from an existing instance.
    /// </summary>
    /// <param name="other">The existing <see cref="BayLevel"/> instance to copy from.</param>
    protected BayLevel(BayLevel other)
        : base(other)
    {
    }

    /// <summary>
    /// Initialize this instance with default values.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();
        // Defaults are assigned inside the SuppressEvents scope, which ends with this block.
        using (SuppressEvents())
        {
            LevelOptions = new BayLevelOptions();
            // Faces resolve back to this level through ParentLevel.
            SideSettings = new LevelSideSettings { ParentLevel = this };
            ElementType = RelatedItemType.BayLevel;
        }
    }

    /// <summary>
    /// Creates a <see cref="BayLevel"/> instance from the specified data model.
    /// </summary>
    /// <param name="entity">The data model representing the bay level.</param>
    /// <returns>A <see cref="BayLevel"/> instance created from the provided data model, or <c>null</c> if the input is <c>null</c>.</returns>
    public static BayLevel CreateFrom(BayLevelData? entity)
    {
        return entity == null ? null : new BayLevel(entity);
    }

    /// <summary>
    /// Creates a <see cref="BayLevel"/> instance from the specified data model.
    /// </summary>
    /// <param name="other">The data model representing the bay level.</param>
    /// <returns>A <see cref="BayLevel"/> instance created from the provided data model, or <c>null</c> if the input is <c>null</c>.</returns>
    public static BayLevel CreateFrom(BayLevel other)
    {
        return other == null ? null : new BayLevel(other);
    }

    #endregion

    /// <summary>
    /// Provides access to level side settings.
    /// </summary>
    public LevelSideSettings SideSettings
    {
        get => GetValue<LevelSideSettings>();
        set => SetChildValue(value);
    }

    /// <summary>
    /// Provides access to adjoining levels sorted by layout side;
    /// </summary>
    public Dictionary<LayoutSides, List<AdjoiningLevel>>? AdjoiningLevels { get; set; }

    /// <summary>
    /// Keeps only the sides with a planked neighbour, and only the planked entries on them;
    /// AdjoiningLevels must be set before this is read.
    /// </summary>
    public Dictionary<LayoutSides, List<AdjoiningLevel>> AdjoiningPlankedLevels => AdjoiningLevels
        .Where(x => x.Value.Any(b => b.Level.IsPlanked)).ToDictionary(x => x.Key, y => y.Value.Where(x => x.Level.IsPlanked).ToList());

    /// <summary>
    /// Represents the settings specific to this bay level
    /// </summary>
    public BayLevelOptions LevelOptions
    {
        get => GetValue<BayLevelOptions>();
        set => SetChildValue(value);
    }

    /// <summary>
    /// The getter may return the bay's SideOptions. Writes through the returned object, and the
    /// forwarded setters below that dereference it, then land on the bay's options and affect every
    /// level of the bay that inherits them.
    /// </summary>
    public SideOptions SideOptions
    {
        // The level's own options win; otherwise the bay's apply. The setter writes only the
        // level's own.
        get => LevelOptions.SideOptions ?? ParentBay?.SideOptions;
        set => LevelOptions.SideOptions = value;
    }

    public SideFeatureSettings SideFeatureSettings
    {
        get => LevelOptions.SideFeatureSettings;
        set => LevelOptions.SideFeatureSettings = value;
    }

    public DeckingOptions DeckingOptions
    {
        get => LevelOptions.DeckingOptions ?? ParentBay?.DeckingOptions;
        set => LevelOptions.DeckingOptions = value;
    }

    public DeckAccessOptions DeckAccessOptions
    {
        get => LevelOptions.DeckAccessOptions ?? ParentBay?.DeckAccessOptions;
        set => LevelOptions.DeckAccessOptions = value;
    }

    public StairOptions StairOptions
    {
        get => LevelOptions.StairOptions ?? ParentBay?.StairOptions;
        set => LevelOptions.StairOptions = value;
    }

    public PlanBraceOptions PlanBraceOptions
    {
        get => LevelOptions.PlanBraceOptions ?? ParentBay?.PlanBraceOptions;
        set => LevelOptions.PlanBraceOptions = value;
    }

    #region Forwarded to LevelOptions

    [Category("Stair Options")]
    public bool AddStairs
    {
        get => LevelOptions?.AddStair ?? false;
        set
        {
            LevelOptions.AddStair = value;
            RaisePropertiesChanged(nameof(AddStairs));
        }
    }

    [DisplayName("Bottom Netting/Enclosure")]
    public bool? BottomNetting
    {
        get => LevelOptions.BottomNetting ?? false;
        set
        {
            LevelOptions.BottomNetting = value;
            RaisePropertiesChanged(nameof(BottomNetting));
        }
    }

    [Category("Bracing Options")]
    public bool AddPlanBrace
    {
        get => LevelOptions.PlanBrace ?? false;
        set
        {
            LevelOptions.PlanBrace = value;
            RaisePropertiesChanged(nameof(AddPlanBrace));
        }
    }

    public bool IsPlanked
    {
        get => LevelOptions.Planked ?? false;
        set
        {
            LevelOptions.Planked = value;
            RaisePropertiesChanged(nameof(IsPlanked));
        }
    }

    public int? NumNodes
    {
        get => LevelOptions.NumNodes;
        set
        {
            LevelOptions.NumNodes = value;
            RaisePropertiesChanged(nameof(NumNodes));
        }
    }

    public int? BaseNodeOffset
    {
        // SideOptions can resolve to the bay's options, so this setter then writes the bay's
        // value.
        get => SideOptions?.BaseNodeOffset ?? ParentBay?.LevelBaseNodeOffset;
        set
        {
            SideOptions.BaseNodeOffset = value;
            RaisePropertiesChanged(nameof(BaseNodeOffset));
        }
    }

    public FxValue? BaseOffset
    {
        // An explicit offset wins; otherwise a node offset is converted. Example: 2 nodes at a
        // spacing of 500 give 1000; with neither set, the bay's level base offset applies.
        get => SideOptions?.BaseOffset ?? (SideOptions?.BaseNodeOffset is not null ? BaseNodeOffset.Value * NodeSpacing : ParentBay?.LevelBaseOffset);
        set
        {
            SideOptions.BaseOffset = value;
            RaisePropertiesChanged(nameof(BaseOffset));
        }
    }

    public FxValue? Height
    {
        get => LevelOptions.Height;
        set
        {
            LevelOptions.Height = value;
            RaisePropertiesChanged(nameof(Height));
        }
    }

    #endregion

    #region Forwarded to Bay

    /// <summary>
    /// Gets or sets the base elevation - the distance from the ground to the bottom of this <see cref="BayLevel"/>.
    /// If the <see cref="BayLevel"/> instance belongs to a <see cref="Bay"/> instance, the base elevation will be
    /// calculated from the heights of the <see cref="BayLevel"/> instances within the <see cref="Bay"/>.
    /// </summary>
    public override double BaseElevation
    {
        // With a parent bay the stored value is ignored and the elevation is computed from the
        // bay's levels; the setter still writes the stored value.
        get => !(ParentBay != null) ? base.BaseElevation : GetBaseElevation();
        set => base.BaseElevation = value;
    }

    /// <summary>
    /// Returns the number of nodes on one vertical member for  this instance.
    /// </summary>
    public int NodesPerLevel
    {
        // The top level defaults to a single node unless NumNodes is set.
        get => LevelOptions.NumNodes ?? (IsTopLevel() ? 1 : base.NodesPerLevel);
        // Routed through NumNodes so the change notification is raised.
        set => NumNodes = value;
    }

    /// <summary>
    /// Gets the elevation of the base of the current level.
    /// </summary>
    public string ElevationDisplay => GetBaseElevation().ToFormula(DisplayUnits.GetLocalDisplayUnit(), 3);

    /// <summary>
    /// Gets or sets the index of this level in its parent structure.
    /// </summary>
    public int Index
    {
        // The index lives in Transform.ZOrder and is truncated to int here.
        get => (int)Transform.ZOrder;
        set
        {
            // Leaving early avoids rewriting the bracket bays when the index is unchanged.
            if (Transform.ZOrder == value)
            {
                return;
            }

            // Bracket bays are found through the current Index, so their support index must be
            // updated before ZOrder changes; afterwards they would no longer be found.
            if (BracketSides != LayoutSides.None)
            {
                GetBracketBays().ToList().ForEach(x => x.SupportLevelIndex = value);
            }

            Transform.ZOrder = value;
        }
    }

    public HorizontalTypes LedgerType
    {
        get => SideOptions?.LedgerType ?? ParentBay?.LedgerType ?? SettingsManager.RunnerType;
        set => GetSideOptions().GetLedgerOptions().MaterialType = value;
    }

    public FallProtectionOptions FallProtectionOptions
    {
        get => SideOptions?.FallProtectionOptions ?? ParentBay?.FallProtectionOptions;
        set => GetSideOptions().FallProtectionOptions = value;
    }

    public BracingOptions BracingOptions
    {
        get => SideOptions?.BracingOptions ?? ParentBay?.BracingOptions;
        set => GetSideOptions().BracingOptions = value;
    }

    [Category("Deck Options")]
    public GuardrailType GuardrailType
    {
        // Order: the level's own side options, then the bay's top-level or regular value, then the
        // inherited side options, then the system setting.
        get => LevelOptions?.SideOptions?.GuardrailType ??
               (IsTopLevel() ? ParentBay?.TopLevelGuardrailType : ParentBay?.GuardrailType) ??
               SideOptions?.GuardrailType ?? SettingsManager.GuardrailType;
        set
        {
            GetFallProtectionOptions().GuardrailType = value;
            // CanUseNumGuardrails is derived from the guardrail type and is refreshed here.
            RaisePropertiesChanged(nameof(CanUseNumGuardrails));

        }
    }

    [Category("Deck Options")]
    public HorizontalTypes GuardrailMaterial
    {
        // With no guardrail material set anywhere, the guardrail uses the same horizontal type as
        // the ledger.
        get => LevelOptions?.SideOptions?.GuardrailMaterial ??
               (IsTopLevel() ? ParentBay?.TopLevelGuardrailMaterial : ParentBay?.GuardrailMaterial) ??
               SideOptions?.GuardrailMaterial ??
               SettingsManager.SystemOptions?.FallProtectionOptions?.GuardrailMaterial ??
               LedgerType;
        set
        {
            GetFallProtectionOptions().GuardrailMaterial = value;
            RaisePropertiesChanged(nameof(CanUseNumGuardrails));
        }
    }

    [Category("Deck Options")]
    [DisplayName("Number of Guardrails")]
    [Range(1, 4)]
    public int? NumGuardrails
    {
        get => LevelOptions?.SideOptions?.NumGuardrails ??
               (IsTopLevel() ? ParentBay?.TopLevelNumGuardrails : ParentBay?.NumGuardrails) ??
               SideOptions?.NumGuardrails ?? SettingsManager.NumGuardrails;
        set => GetFallProtectionOptions().NumGuardrails = value;
    }

    /// <summary>
    /// Gets or sets string representation of the guardrails configuration
    /// </summary>
    [Category("Deck Options")]
    public string GuardrailsConfig
    {
        // The fallback numbers guardrails from 1 to N. Example: 3 guardrails give the items 1, 2,
        // 3; a null count gives an empty list.
        get => SideOptions?.GuardrailsConfig ??
            (IsTopLevel() ? ParentBay?.TopLevelOptions?.GuardrailsConfig : ParentBay?.SideOptions?.GuardrailsConfig) ??
            Enumerable.Range(1, NumGuardrails ?? 0).ToStringList();

        set => SideOptions.GuardrailsConfig = value;
    }

    /// <summary>
    /// Compares the underlying enum value, so renumbering GuardrailType members changes which types
    /// allow a guardrail count.
    /// </summary>
    public bool CanUseNumGuardrails => (int)GuardrailType <= 8;

    [Category("Deck Options")]
    public ToeBoardType ToeBoardType
    {
        get => FallProtectionOptions?.ToeBoardType ??
               ParentBay?.ToeBoardType ??
               SettingsManager.ToeBoardType;
        set => GetFallProtectionOptions().ToeBoardType = value;
    }

    [Category("Deck Options")]
    public PlankType PlankType
    {
        get => DeckingOptions?.PlankType ??
               ParentBay?.PlankType ??
               SettingsManager.PlankType;
        set => GetDeckingOptions().PlankType = value;
    }

    [Category("Deck Options")]
    public AlignDirection PlankDirection
    {
        get => DeckingOptions?.PlankDirection ?? AlignDirection.Width;
        set => GetDeckingOptions().PlankDirection = value;
    }

    [Category("Bracing Options")]
    public HeadDirection VerticalBraceDirection
    {
        get => BracingOptions?.VerticalBraceDirection ?? GetParentBraceDirection();
        set => GetBracingOptions().VerticalBraceDirection = value;
    }

    [Category("Bracing Options")]
    public int? VerticalBraceNodes
    {
        // Without a level value this reads ParentBay directly, so a parent bay is required; the
        // fallback is the larger of the bay's and this level's node counts, for example 2 and 3
        // give 3.
        get => SideOptions?.BracingOptions?.NumNodesHigh ??
               (ParentBay.VerticalBraceNodes ?? MathLib.Max(ParentBay?.NodesPerLevel ?? SettingsManager.NodesPerLevel, NodesPerLevel));
        set => GetSideOptions().BraceNumNodes = value;
    }

    [Category("Bracing Options")]
    public HeadDirection PlanBraceDirection
    {
        get => PlanBraceOptions?.BraceDirection ?? ParentBay?.PlanBraceOptions?.BraceDirection ?? HeadDirection.Interior;
        set => GetPlanBraceOptions().BraceDirection = value;
    }

    [Category("Bracing Options")]
    public BraceType VerticalBraceType
    {
        get => BracingOptions?.BraceType ?? ParentBay?.VerticalBraceType ?? SettingsManager.BraceType;
        set => GetBracingOptions().BraceType = value;
    }

    [Category("Bracing Options")]
    public BraceType PlanBraceType
    {
        // Plan braces fall back to the vertical brace type.
        get => PlanBraceOptions?.BraceType ?? ParentBay?.PlanBraceType ?? VerticalBraceType;
        set => GetPlanBraceOptions().BraceType = value;
    }

    public TieOptions TieOptions
    {
        get => SideOptions?.TieOptions;
        set => GetSideOptions().TieOptions = value;
    }

    #endregion

    #region Other Properties

    public bool IsCornerDeck
    {
        get => PlankType == PlankType.CornerBoard;
        set
        {
            // Asking for a corner deck when it already is one changes nothing.
            if (value && PlankType == PlankType.CornerBoard)
            {
                return;
            }

            // The local plank type override is dropped first, so the checks below see the
            // inherited plank type.
            GetDeckingOptions().PlankType = null;
            if (value)
            {
                if (PlankType != PlankType.CornerBoard)
                {
                    PlankType = PlankType.CornerBoard;
                }
            }
            else if (PlankType == PlankType.CornerBoard)
            {
                // When the inherited plank type is still a corner board, an explicit non-inherited
                // type is set; if the bay or system type is also a corner board, the application
                // default is used.
                PlankType = ParentBay?.PlankType ?? SettingsManager.PlankType;
                if (PlankType == PlankType.CornerBoard)
                {
                    PlankType = AppSettings.Default.PlankType;
                }
            }
        }
    }

    #endregion

    #region Option Getters

    /// <summary>
    /// Gets the value of the LevelOptions property. If the value has not been initialized or set, the returned value will not
    /// be null.
    /// </summary>
    /// <returns>Returns the value of the LevelOptions property. If it has not been initialized yet, the returned value will
    /// be a new instance having default values.
    /// </returns>
    public BayLevelOptions GetLevelOptions() => GetProperty(() => LevelOptions) ?? (LevelOptions = new BayLevelOptions());

    /// <summary>
    /// Gets the value of the SideOptions property. If the value has not been initialized or set, the returned value will not be null
    /// unless the LevelOptions property is null.
    /// </summary>
    /// <returns>Returns the value of the SideOptions property, if it is not null. Otherwise, the value of the LevelOptions.SideOptions property is
    /// returned. If the LevelOptions has not been initialized yet, the returned value will be a new instance of SideOptions having default values.
    /// </returns>
    public SideOptions GetSideOptions() => GetLevelOptions().GetSideOptions();

    /// <summary>
    /// Gets the value of the DeckingOptions property. If the value has not been initialized or set, the returned value will not be null
    /// unless the LevelOptions property is null.
    /// </summary>
    /// <returns>Returns the value of the DeckingOptions property, if it is not null. Otherwise, the value of the LevelOptions.DeckingOptions property is
    /// returned. If the LevelOptions has not been initialized yet, the returned value will be a new instance of DeckingOptions having default values.
    /// </returns>
    public DeckingOptions GetDeckingOptions() => GetLevelOptions().GetDeckingOptions();

    /// <summary>
    /// Gets the value of the DeckAccessOptions property. If the value has not been initialized or set, the returned value will not be null
    /// unless the LevelOptions property is null.
    /// </summary>
    /// <returns>Returns the value of the DeckAccessOptions property, if it is not null. Otherwise, the value of the LevelOptions.DeckAccessOptions property is
    /// returned. If the LevelOptions has not been initialized yet, the returned value will be a new instance of DeckAccessOptions having default values.
    /// </returns>
    public DeckAccessOptions GetDeckAccessOptions() => GetLevelOptions().GetDeckAccessOptions();

    /// <summary>
    /// Gets the value of the StairOptions property. If the value has not been initialized or set, the returned value will not
    /// be null unless the LevelOptions property is null.
    /// </summary>
    /// <returns>Returns the value of the StairOptions property, if it is not null. Otherwise, the value of the LevelOptions.StairOptions property is
    /// returned. If the LevelOptions has not been initialized yet, the returned value will be a new instance of StairOptions having default values.
    /// </returns>
    public StairOptions GetStairOptions() => GetLevelOptions().GetStairOptions();

    /// <summary>
    /// Gets the value of the PlanBraceOptions property. If the value has not been initialized or set, the returned value will not
    /// be null unless the LevelOptions property is null.
    /// </summary>
    /// <returns>Returns the value of the PlanBraceOptions property, if it is not null. Otherwise, the value of the LevelOptions.PlanBraceOptions property is
    /// returned. If the LevelOptions has not been initialized yet, the returned value will be a new instance of PlanBraceOptions having default values.
    /// </returns>
    public PlanBraceOptions GetPlanBraceOptions() => GetLevelOptions().GetPlanBraceOptions();

    /// <summary>
    /// Gets the value of the FallProtectionOptions property. If the value has not been initialized or set, the returned value will not
    /// be null unless the SideOptions and LevelOptions properties are null.
    /// </summary>
    /// <returns>Returns the value of the FallProtectionOptions property, if it is not null. Otherwise, the value of the SideOptions.FallProtectionOptions
    ///  or the LevelOptions.SideOptions.FallProtectionOptions properties are returned. If both the SideOptions and the LevelOptions
    ///  properties have not been initialized yet, the returned value will be a new instance of FallProtectionOptions having default values.
    /// </returns>
    public FallProtectionOptions GetFallProtectionOptions() => GetSideOptions().GetFallProtectionOptions();

    /// <summary>
    /// Gets the value of the BracingOptions property. If the value has not been initialized or set, the returned value will not
    /// be null unless the SideOptions and LevelOptions properties are null.
    /// </summary>
    /// <returns>Returns the value of the BracingOptions property, if it is not null. Otherwise, the value of the SideOptions.BracingOptions
    ///  or the LevelOptions.SideOptions.BracingOptions properties are returned. If both the SideOptions and the LevelOptions
    ///  properties have not been initialized yet, the returned value will be a new instance of BracingOptions having default values.
    /// </returns>
    public BracingOptions GetBracingOptions() => GetSideOptions().GetBracingOptions();

    #endregion

    #region Overrides

    /// <summary>
    /// Maps the properties of this <see cref="BayLevel"/> instance to the corresponding properties in the specified <see cref="BayLevelData"/> entity.
    /// This method is used to prepare the data model for serialization or database storage by converting runtime properties into storage-friendly types.
    /// </summary>
    public override void MapFromEntity(BayLevelData entity)
    {
        Id = entity.id; // the sides added below take it as their parent id
        LevelOptions = BayLevelOptions.CreateFrom(entity.levelOptions);
        // Faces are cleared before re-adding, so mapping twice does not duplicate them.
        SideSettings.Clear();
        if (!entity.sides.IsNullOrEmpty())
        {
            foreach (BaySideData sideData in entity.sides)
            {
                SideSettings.AddItem(LevelFace.CreateFrom(sideData));
            }
        }
        base.MapFromEntity(entity);
    }

    /// <summary>
    /// Maps the properties of this <see cref="BayLevel"/> instance to the corresponding properties in the specified <see cref="BayLevelData"/> entity.
    /// This method is used to prepare the data model for serialization or database storage by converting runtime properties into storage-friendly types.
    /// </summary>
    public override void MapToEntity()
    {
        base.MapToEntity();
        Entity.levelOptions = GetProperty(() => LevelOptions)?.MapAndGetEntity();
        // Sides are rebuilt on every call, so faces removed since the last mapping are not kept.
        Entity.sides = [];
        foreach (BayFace side in SideSettings.Items)
        {
            Entity.sides.AddItem(side.MapAndGetEntity());
        }
    }

    /// <summary>
    /// Sets the parent bay for this bay level.
    /// </summary>
    /// <param name="ownerBay">The bay to be set as the parent of this bay level.</param>
    public void SetParentBay(Bay ownerBay)
    {
        // A null bay is ignored and the current parent is kept.
        if (ownerBay == null)
        {
            return;
        }

        ParentBay = ownerBay;
        ParentId = ownerBay.Id;
        LevelOptions.SetParentBayOptions(ownerBay);
        foreach (BayFace side in SideSettings.Items)
        {
            if (side.ParentSide != null)
            {
                if (ParentBay.SideSettings[side.ParentSide.GetValueOrDefault()] != null)
                {
                    // Each face's options inherit from the bay face on the same side; faces with
                    // no matching bay face keep their current parent options.
                    side.SideOptions.ParentOptions = ParentBay.SideSettings[side.ParentSide.GetValueOrDefault()].SideOptions;
                }
            }
        }
    }

    #endregion

    #region Sides Functions

    #region Forwarded to SideSettings return features set with flag AllSides

    /// <summary>
    /// Gets or sets the sides that should have ledgers associated with them.
    /// </summary>
    public LayoutSides LedgerSides
    {
        get => GetFeatureSides(SideFeature.Ledger);
        set => SetFeatureSides(SideFeature.Ledger, value);
    }

    /// <summary>
    /// Gets or sets the sides that should have guardrails associated with them.
    /// </summary>
    public LayoutSides GuardrailSides
    {
        get => GetFeatureSides(SideFeature.Guardrail);
        set => SetFeatureSides(SideFeature.Guardrail, value);
    }

    /// <summary>
    /// Gets or sets the sides that should have toe boards associated with them.
    /// </summary>
    public LayoutSides ToeBoardSides
    {
        get => GetFeatureSides(SideFeature.ToeBoard);
        set => SetFeatureSides(SideFeature.ToeBoard, value);
    }

    /// <summary>
    /// Gets or sets the sides that should have vertical braces accociated with them.
    /// </summary>
    public LayoutSides VerticalBraceSides
    {
        get => GetFeatureSides(SideFeature.VerticalBrace);
        set => SetFeatureSides(SideFeature.VerticalBrace, value);
    }

    /// <summary>
    /// Gets or sets the sides that should be have netting/enclosures associated with them.
    /// </summary>
    public LayoutSides NettingSides
    {
        get => GetFeatureSides(SideFeature.Netting);
        set => SetFeatureSides(SideFeature.Netting, value);
    }

    public LayoutSides LoadingSides
    {
        get => GetFeatureSides(SideFeature.LoadingSide);
        set => SetFeatureSides(SideFeature.LoadingSide, value);
    }

    public LayoutSides WorkingSides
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

    public LayoutSides StairGuardrailSides
    {
        get => GetFeatureSides(SideFeature.StairGuardrail);
        set => SetFeatureSides(SideFeature.StairGuardrail, value);
    }

    // stairs add guardrail with nodes, so adding this guardrail config only works when
    // there can only be one guardrail
    private LayoutSides StairStandardGuardrailSides()
    {
        // Only stair levels with at least one handrail set to StandardGuardrail get these sides.
        if (!IsStairLevel || (StairOutHandrailType != StairHandrailType.StandardGuardrail && StairInHandrailType != StairHandrailType.StandardGuardrail))
        {
            return LayoutSides.None;
        }

        LayoutSides sides = LayoutSides.None;
        if (StairOutHandrailType == StairHandrailType.StandardGuardrail)
        {
            // The side comes from this level's own flight when it starts stairs; on the top level
            // it comes from the flight arriving from below, whose direction can differ.
            if (AddStairs && StairGuardrailSides.HasFlag(StairRightHandSide))
            {
                sides = sides.AddSides(StairRightHandSide);
            }
            else if (IsTopLevel())
            {
                if (GetNextLevel(-1)?.AddStairs ?? false)
                {
                    sides = sides.AddSides(GetNextLevel(-1)!.StairRightHandSide);
                }
            }
        }

        if (StairInHandrailType == StairHandrailType.StandardGuardrail)
        {
            if (AddStairs && StairGuardrailSides.HasFlag(StairLeftHandSide))
            {
                sides = sides.AddSides(StairLeftHandSide);
            }
            else if (IsTopLevel())
            {
                if (GetNextLevel(-1)?.AddStairs ?? false)
                {
                    sides = sides.AddSides(GetNextLevel(-1)!.StairLeftHandSide);
                }
            }
        }

        return sides;
    }

    /// <summary>
    /// Calculates and returns the inside sides of a stair rest deck that require fall protection barriers.
    /// </summary>
    /// <returns>A <see cref="LayoutSides"/> value representing the sides of the rest deck that need fall protection.</returns>
    private LayoutSides InsideRestDeckSides()
    {
        LayoutSides sides = LayoutSides.None;
        if (!IsStairLevel)
        {
            return sides;
        }

        // Without stairs here, the check stops only when the level below exists and has no stairs;
        // with no level below, null == false is false and the check continues.
        if (!AddStairs)
        {
            if (GetNextLevel(-1)?.AddStairs == false)
            {
                return sides;
            }
        }

        // IsStairLevel being true guarantees ParentBay.StairOptions is not null here.
        LayoutPosition fp = ParentBay.StairOptions.InsideRestDecks;
        // A start rest deck guards the right side and an end rest deck guards the left side, each
        // only when it is a bottom landing side.
        if (fp.HasFlag(LayoutPosition.Start) && StairBottomLandingSides.HasFlag(LayoutSides.Right))
        {
            sides = sides.AddSides(LayoutSides.Right);
        }

        if (fp.HasFlag(LayoutPosition.End) && StairBottomLandingSides.HasFlag(LayoutSides.Left))
        {
            sides = sides.AddSides(LayoutSides.Left);
        }

        return sides;
    }

    #endregion

    /// <summary>
    /// Determines if toe boards should exist on the specified side.
    /// Toeboards are equired when:
    /// - Fall protection exists on the side (guardrail present)
    /// - The level is planked
    /// - There are no bottom netting/enclosures (since work already should be contained)
    /// This method is the base for <see cref="UseToeBoard()"/>
    /// which builds on these requirements to determines whether any toeboard should exists on side of the deck.
    /// </summary>
    /// <param name="side"><see cref="LayoutSides"/> indicating the side of the deck in question</param>
    /// <returns>True if a toe board should exist on <paramref name="side"/>. Otherwise, false</returns>
    public bool RequiresToeBoards(LayoutSides side)
    {
        // Toe boards follow fall protection; ground levels are excluded even when planked.
        if (!RequiresFallProtection(side))
        {
            return false;
        }

        return IsPlanked && !IsGroundLevel();
    }

    /// <summary>
    /// Properties whether to add fall protection in a level (top or bottom)
    /// </summary>
    public bool GuardOpenLevel
    {
        get
        {
            // Open levels are guarded only with the ElevationClip guardrail type.
            return ((FallProtectionOptions?.GuardOpenLevels ?? ParentBay?.GuardOpenLevels) ?? false) &&
                    GuardrailType == GuardrailType.ElevationClip;
        }
    }

    /// <summary>
    /// Checks if fall protection is required for the level considering the open sides.
    /// </summary>
    /// <param name="side">The <see cref="LayoutSides" /> to consider - if none, will base result on current level settings and planking and the isPlanked property</param>
    /// <returns>Returns true if fall protection is required; otherwise, false.</returns>
    public bool RequiresFallProtection(LayoutSides side)
    {
        // Returns false early only when there are no stairs, every side is loading or working, and
        // open levels are not guarded.
        if (!AddStairs && !CanUseFallProtection() && !GuardOpenLevel)
        {
            return false;
        }

        // Planked levels, and guarded open levels that are not short, need protection on every
        // side, including LayoutSides.None.
        if (IsPlanked || (GuardOpenLevel && !IsShortLevel()))
        {
            return true;
        }

        // Past here a specific side is needed; None never qualifies.
        if (side == LayoutSides.None)
        {
            return false;
        }

        if (IsStairLevel && StairOptions?.StairTowerType == StairTowerType.SingleRun)
        {
            // HasFlag on the combined mask is true for any subset of right, left and front, not
            // just single sides.
            return !IsBaseLevel() && (LayoutSides.Right | LayoutSides.Left | LayoutSides.Front).HasFlag(side);
        }

        if (IsStairLevel && StairOptions?.StairTowerType == StairTowerType.Walkway)
        {
            // On a walkway the left side is always guarded and the right side on every level
            // except the top.
            return !IsBaseLevel() && (side == LayoutSides.Left || (!IsTopLevel() && side == LayoutSides.Right));
        }

        // Rest deck sides on the base level are guarded only when the system setting guards the
        // ground level.
        return IsStairLevel && (StairStandardGuardrailSides().HasFlag(side) || (InsideRestDeckSides().HasFlag(side) && (!IsBaseLevel() || SettingsManager.GuardGroundLevel)));
    }

    public bool RequiresFallProtection()
    {
        // Unlike the side overload, this ignores stairs and open-level guarding.
        return IsPlanked && CanUseFallProtection();
    }

    /// <summary>
    /// Checks if the level allows for vertical braces.
    /// </summary>
    /// <returns>Returns true if the level allows for vertical braces; otherwise, false.</returns>
    public bool CanUseVerticalBrace()
    {
        // At least 2 nodes are needed for a brace; the top level needs at least 4.
        return GetMaxNumNodes() > 1 && (!IsTopLevel() || GetMaxNumNodes() > 3);
    }

    /// <summary>
    /// Gets the parent vertical brace direction associated with the alternate of the level's index.
    /// </summary>
    /// <returns>Returns <see cref="HeadDirection.Interior"/> if the index of the level is even; otherwise, <see cref="HeadDirection.Exterior"/></returns>
    private HeadDirection GetParentBraceDirection()
    {
        if (ParentBay == null)
        {
            return HeadDirection.Interior;
        }

        // Alternated braces flip with the index parity: level 0 interior, level 1 exterior, level
        // 2 interior.
        if (ParentBay.VerticalBraceDirection == HeadDirection.Alternated)
        {
            if (!Index.IsEven())
            {
                return HeadDirection.Exterior;
            }

            return HeadDirection.Interior;
        }

        return ParentBay.VerticalBraceDirection;
    }

    /// <summary>
    /// Gets the sides of this level that contain the given feature. Must be used with <see cref="TransformLayout.AllLayoutSides"/>.
    /// </summary>
    /// <param name="feature">The requested side feature</param>
    /// <returns> A <see cref="LayoutSides"/> flags enumerator value containing the sides where the feature has been set.</returns>
    public LayoutSides GetFeatureSides(SideFeature feature)
    {
        return (LayoutSides)SideSettings.GetFeatureSides(feature);
    }


    /// <summary>
    /// Gets the value of <paramref name="feature"/> of the side face specified by <paramref name="side"/> only if it is overridden
    /// in the current level instance.
    /// </summary>
    /// <param name="feature">The side feature to query.</param>
    /// <param name="side">The specific side of the level face to query the feature.</param>
    /// <returns>The value that overrides the level settings if there is one. Returns null otherwise</returns>
    public bool? GetFeatureLocalValue(SideFeature feature, LayoutSides side)
    {
        // A face override wins over the level-wide value; null means neither is set locally.
        return SideSettings[side]?.GetFeatureLocalValue(feature) ??
               SideFeatureSettings?.GetFeatureSides(feature)?.GetSideValue(side);
    }

    #region Set Side Settings Functions

    /// <summary>
    /// Sets either the <see cref="LevelFace"/> or the <see cref="SideFeatureSettings"/> to contain the specified <see cref="LayoutSides"/>.
    /// If the specified <paramref name="feature"/> is not a speciality feature and the sides are all or none, the <see cref="SideFeatureSettings"/> is used.
    /// </summary>
    /// <param name="feature"></param>
    /// <param name="sides"></param>
    public void SetFeatureSides(SideFeature feature, LayoutSides sides)
    {
        // Special features (side bracket, loading side, stair guardrail) and partial side sets are
        // stored per face; only all-or-none sets of the other features go into the level-wide
        // SideFeatureSettings.
        if (!(
            (feature != SideFeature.SideBracket && feature != SideFeature.LoadingSide && feature != SideFeature.StairGuardrail) &&
            (sides == LayoutSides.None || sides == TransformLayout.AllLayoutSides)))
        {
            // The enum values are cast directly between LayoutSides and FeatureSides, so the two
            // must keep identical flag values.
            SideSettings.SetFeatureSides(feature, (FeatureSides)sides);
            return;
        }

        SideFeatureSettings ??= new SideFeatureSettings();

        SideFeatureSettings?.SetFeatureSides(feature, (FeatureSides)sides);

        // remove local overrides
        foreach (LayoutSides layoutSide in TransformLayout.AllLayoutSides.GetFlags())
        {
            if (SideSettings[layoutSide] != null)
            {
                SideSettings[layoutSide].SetFeatureValue(feature, null);
            }
        }
    }
    #endregion

    #region Overrides

    public override string ToString()
    {
        return $"BayLevel #{ParentBay?.BayNo}.{Index} E:{GetBaseElevation().RoundToInt()} H:{GetHeightQuick().RoundToInt()}";
    }

    public override string GetElementAddress()
    {
        return ParentBay != null ? $"Level#{Index} in Bay#{ParentBay.BayNo}" : ToString() ?? "";
    }

    #endregion

    /// <summary>
    /// Gets the ledger materials.
    /// </summary>
    /// <param name="side">The side.</param>
    /// <returns></returns>
    public Dictionary<LayoutSides, Material> GetLedgerMaterials(LayoutSides side)
    {
        // ToDictionary needs a unique ParentSide per face; a duplicate throws.
        return SideSettings.Items
            .Where(x => x.ParentSide != null)
            .ToDictionary(x => x.ParentSide!.Value, y => y.GetLedgerMaterial());
    }

    /// <summary>
    /// Gets the ledger type.
    /// </summary>
    /// <param name="side">The side.</param>
    /// <returns></returns>
    public HorizontalTypes GetLedgerType(LayoutSides side)
    {
        return SideSettings.GetLedgerType(side);
    }

    /// <summary>
    /// Gets the guardrail.
    /// </summary>
    /// <param name="side">The side.</param>
    /// <returns></returns>
    public GuardrailType GetGuardrailType(LayoutSides side)
    {
        return SideSettings.GetGuardrailType(side);
    }

    public HorizontalTypes GetGuardrailMaterialType(LayoutSides side)
    {
        return SideSettings.GetGuardrailMaterialType(side);
    }

    /// <summary>
    /// Gets the material for the ledger on the specified <paramref name="side"/>.
    /// </summary>
    /// <param name="side">A <see cref="LayoutSides"/> value indicating which side</param>
    /// <returns>The <see cref="Material"/> for the rendered length on the specified <paramref name="side"/></returns>
    public Material GetLedgerMaterial(LayoutSides side)
    {
        double sideLength = GetSideLength(side);
        // Sides shorter than MinLegDist get no ledger; with no parent bay the length is 0.
        if (sideLength < AppSettings.Default.MinLegDist)
        {
            return null;
        }

        HorizontalOptions options = SideSettings.GetLedgerOptions(side);
        if (options?.Material != null)
        {
            return options.Material;
        }

        // create local options with default BaySize
        if (options?.MaterialType != null && options.BaySize == null)
        {
            // Ledger options take their size from the bay's side length, while guardrail options
            // use this level's side length.
            options.BaySize = ParentBay.GetSideLength(side).ToFxDistance();
        }

        // return the default material if the options are missing or if they use the parent's options
        if (options is null || options.IsEmpty() || options.MaterialType == ParentBay.SideSettings.GetLedgerType(side))
        {
            return ParentBay.GetLedgerMaterial(side);
        }

        Material material = options.GetMaterial(DbContextManager.Default.MaterialLookup.AllHorizontals);
        if (material == null)
        {
            Result result = DbContextManager.Default.Notifications.AddMaterialWarning(options.MaterialType.ToString(), sideLength, this);
            // After a failed lookup a warning is recorded and the ledger type is tried instead;
            // the result can still be null.
            material = options.GetMaterial(DbContextManager.Default.MaterialLookup.AllHorizontals, HorizontalTypes.Ledger);

            if (material != null && options.MaterialType != null && options.MaterialType != MaterialHelper.GetHorizontalType(material))
            {
                result.Reasons.Add(new Warning($"Missing " + options.MaterialType.Value.GetDescription() + " has been replaced with a "
                    + MaterialHelper.GetHorizontalType(material).GetDescription()));
            }
        }

        return material;
    }

    /// <summary>
    /// Gets the material for the guardrail on the specified <paramref name="side"/>.
    /// </summary>
    /// <param name="side">A <see cref="LayoutSides"/> value indicating which side</param>
    /// <returns>The <see cref="Material"/> for the rendered length on the specified <paramref name="side"/></returns>
    public Material GetGuardrailMaterial(LayoutSides side)
    {
        Material material = null;
        var sideLength = GetSideLength(side);
        if (sideLength < AppSettings.Default.MinLegDist)
        {
            return null;
        }

        HorizontalOptions options = SideSettings.GetGuardrailOptions(side);
        if (options?.MaterialType != null && options.BaySize == null)
        {
            // Guardrail options are sized from this level's own side length.
            options.BaySize = FxValue.CreateDistance(sideLength);
        }

        // Levels of non-bracket bays with no local options use the bay's guardrail material,
        // except the top level when the bay has top-level options; levels of bracket bays always
        // resolve their own.
        if (!ParentBay.IsBracketBay)
        {
            if (options is null || options.IsEmpty())
            {
                if (!IsTopLevel() || ParentBay.TopLevelOptions == null)
                {
                    return ParentBay.GetGuardrailMaterial(side);
                }

            }
        }

        if (options == null)
        {
            // These options are created only for this call and are not attached to the side.
            options = new HorizontalOptions();
        }

        if (options.IsEmpty() || options?.MaterialType == null || options?.BaySize == null)
        {
            // Incomplete options whose guardrail type equals the ledger type reuse the ledger
            // material.
            if (SideSettings.GetLedgerType(side) == SideSettings.GetGuardrailMaterialType(side))
            {
                return GetLedgerMaterial(side);
            }
        }

        if (options.BaySize == null)
        {
            options.BaySize = sideLength.ToFxValue();
        }

        if (options.MaterialType == null)
        {
            options.MaterialType = SideSettings.GetGuardrailMaterialType(side);
        }

        MaterialGroup group = MaterialHelper.GetGuardrailMaterialGroup(SideSettings.GetGuardrailType(side));
        Result result = null;
        // Mesh groups skip the length lookup; other groups need an exact fit for the side length.
        if (group != MaterialGroup.Mesh)
        {
            material = MaterialHelper.GetMaterialByLength(DbContextManager.Default.MaterialLookup.GetMaterials(group), sideLength, IntervalD.ExactFit);
            if (material == null)
            {
                // The warning is held back and reported only if a material from another group
                // replaces the missing one.
                result = Result.Warning($"Unable to find a {options.BaySize.DisplayFormula()} " + $"'{group}' in {GetElementAddress()}");
            }
        }

        if (material == null)
        {
            material = options.Material ?? options.GetMaterial(DbContextManager.Default.MaterialLookup.AllHorizontals, HorizontalTypes.Ledger);
            if (material == null)
            {
                // With no material at all, a warning is raised and null is returned.
                DbContextManager.Default.Notifications.AddWarning($"Unable to find a {options.BaySize.DisplayFormula()} " + $"'{group}' in {GetElementAddress()}");
                return null;
            }
        }

        if (group != material.MaterialGroup && result != null)
        {
            DbContextManager.Default.Notifications.AddResult(result.WithWarning($"Missing {group} in {GetElementAddress()} have been replaced with " +
                $"'{MaterialHelper.GetHorizontalType(material).GetDescription()}': {material}"));
        }

        if (material != null)
        {
            options.SetMaterial(material, null, false);
        }

        return material;
    }

    public Material GetBracketMaterial(LayoutSides side)
    {
        // Order: this level's face, the level side options, the bay's face, the bay, then the
        // default side bracket.
        return SideSettings[side]?.SideOptions?.BracketOptions?.Material ??
               SideOptions?.BracketOptions?.Material ??
               ParentBay?.SideSettings[side]?.SideOptions?.BracketOptions?.Material ??
               ParentBay?.BracketMaterial ?? DbContextManager.Default.DefaultSideBracket;
    }
    /// <summary>
    /// Removes local <see cref="LevelFace"/>s overrides of <see cref="Material"/> so that they are using those from <see cref="BayElement{BayLevelData}"/>
    /// </summary>
    /// <param name="resetLedgerType">Set to true to remove the <see cref="HorizontalTypes"/> for the present <paramref name="side"/></param>
    public void ResetSideMaterials(bool resetLedgerType = true, bool resetGuardType = false)
    {
        // Each single side is reset on its own.
        TransformLayout.AllLayoutSides.ToList().ForEach(x => ResetSideMaterial(x, resetLedgerType, resetGuardType));
    }

    /// <summary>
    /// Removes the <see cref="LevelFace"/> overrides of <see cref="Material"/> for the given <paramref name="side"/> so that they are using those from <see cref="BayElement{BayLevelData}"/>
    /// </summary>
    /// <param name="side">The side overriding based upon <see cref="LayoutSides"/></param>
    /// <param name="resetLedgerType">Set to true to remove the <see cref="HorizontalTypes"/> for the present <paramref name="side"/></param>
    public void ResetSideMaterial(LayoutSides side, bool resetLedgerType = true, bool resetGuardType = false)
    {
        // the options may be the bay's: not while another level of the bay gets its materials from them
        lock ((object)ParentBay ?? this)
        {
            SideSettings[side]?.LedgerOptions?.ResetMaterial(true,resetLedgerType);
            SideSettings[side]?.GuardrailOptions?.ResetMaterial(true, resetGuardType);
        }
    }

    public (LayoutSides, LayoutSides) GetRunnerSides()
    {
        // Runner and bearer pairs are always complementary: planks along the length rest on the
        // left and right runners, planks along the width on the back and front runners.
        return PlankDirection == AlignDirection.Length ? (LayoutSides.Left, LayoutSides.Right) : (LayoutSides.Back, LayoutSides.Front);
    }

    /// <summary>
    /// Gets the pair of sides where the bearer could be placed
    /// </summary>
    /// <returns></returns>
    public (LayoutSides, LayoutSides) GetBearerSides()
    {
        return PlankDirection == AlignDirection.Length ? (LayoutSides.Back, LayoutSides.Front) : (LayoutSides.Right, LayoutSides.Left);
    }

    /// <summary>
    /// Gets the runner side that should be used to align the planks
    /// </summary>
    public LayoutSides GetRunnerSide()
    {
        var (side1, side2) = GetRunnerSides();

        if (ParentBay == null)
        {
            return side1;
        }

        // The second side is used only when it is more than 6 inches (152.4 mm) longer. Example:
        // 2000 and 2100 give the first side, because 2100 is not greater than 2152.4.
        return ParentBay.GetSideLength(side2) > (ParentBay.GetSideLength(side1) + 6 * Distance.INCH_TO_MM) ? side2 : side1;
    }

    /// <summary>
    /// Gets the bearer side to use for aligning the planks
    /// </summary>
    public LayoutSides GetBearerSide()
    {
        var (side1, side2) = GetBearerSides();

        if (ParentBay == null)
        {
            return side1;
        }

        return ParentBay.GetSideLength(side2) > (ParentBay.GetSideLength(side1) + 6 * Distance.INCH_TO_MM) ? side2 : side1;
    }

    public double GetRunnerLength()
    {
        if (ParentBay == null)
        {
            return 0;
        }

        if (ParentBay.IsStraightBay())
        {
            // In a straight bay the runner length is the runner side's length; otherwise it is the
            // distance between the midpoints of the two bearer base lines.
            return ParentBay.GetSideLength(GetRunnerSide());
        }

        var (bearerSide1, bearerSide2) = GetBearerSides();
        Segment3 bl1 = ParentBay.GetSideBaseSegment(bearerSide1);
        Segment3 bl2 = ParentBay.GetSideBaseSegment(bearerSide2);
        return bl1.MidPoint().DistanceTo(bl2.MidPoint());
    }

    public bool RunnerSideSmallerThanBearerSide(double tol = 6 * Distance.INCH_TO_MM)
    {
        // True also when the runner is longer but within the tolerance. Example: a runner of 2100
        // against a bearer of 2000 gives true, since 2100 < 2152.4.
        return GetRunnerLength() < GetBearerLength() + tol;
    }
    
    public double GetBearerLength()
    {
        if (ParentBay == null)
        {
            return 0;
        }

        var result = ParentBay.GetSideLength(GetBearerSide());
        if (ParentBay.IsStraightBay())
        {
            return result;
        }

        var (runnerSide1, runnerSide2) = GetRunnerSides();
        Segment3 rl1 = ParentBay.GetSideBaseSegment(runnerSide1);
        Segment3 rl2 = ParentBay.GetSideBaseSegment(runnerSide2);
        // In a non-straight bay, distances from each runner's midpoint to the other runner base
        // line are compared.
        return MathLib.Min(MathLib.Max(rl1.MidPoint().DistanceTo(rl2), rl2.MidPoint().DistanceTo(rl1)), rl1.MidPoint().DistanceTo(rl2));
    }

    public Segment3 GetPlankPlacementLine()
    {
        return SideSettings.GetBaseSegment(GetBearerSide()).Negate();
    }

    /// <summary>
    /// Determines if the level should skip planks even if there are no overlaying levels.
    /// </summary>
    public bool SkipPlanks =>
        DeckingOptions?.SkipPlanks ??
        ParentBay?.DeckingOptions?.SkipPlanks ?? false;

    /// <summary>
    /// Determines if the level has planks.
    /// </summary>
    public bool HasPlanks()
    {
        // The bearer must be longer than one plank width to hold any planks.
        return IsPlanked && !SkipPlanks && GetBearerLength() > AppSettings.Default.PlankWidth;
    }

    /// <summary>
    /// Determines if the specified side of the level is bearing planks.
    /// </summary>
    public bool IsSideBearingPlanks(LayoutSides side)
    {
        if (HasPlanks() && GetBearerSides().ToBaySides().HasFlag(side))
        {
            return true;
        }

        if (AdjoiningLevels.IsNullOrEmpty() || AdjoiningLevels.GetValueOrDefault(side, null).IsNullOrEmpty())
        {
            return false;
        }

        // The neighbour's side facing this level must be one of its own bearer sides.
        if (AdjoiningLevels[side].Where(x => x.Level.HasPlanks()).Any(x => x.Level.GetBearerSides().ToBaySides().HasFlag(x.Side)))
        {
            return true;
        }

        return false;
    }

    public int GetNumPlanks(bool reset = false)
    {
        // The count is cached; pass reset after anything affecting planking changes.
        if (reset || _numPlanks == null)
        {
            _numPlanks = DeckBuilder.GetNumPlanks(this);
        }

        return _numPlanks ?? 1;
    }

    public bool HasSideBracketLedger() => SideSettings.Items.Any(x => x.HasSideBracketLedger());

    #region Bracket Bays

    public bool IsBracketLevel() =>
        ParentBay != null && ParentBay.IsBracketBay && IsBaseLevel();

    public LayoutSides GetBracketSupportSide()
    {
        return ParentBay is BracketBay bb ? bb.SupportSide : LayoutSides.None;
    }

    public bool IsStubBracketLevel()
    {
        return IsBracketLevel() && ParentBay is BracketBay bb && bb.IsStubBracket();
    }

    public LayoutSides GetActiveBracketSides()
    {
        return GetBracketBays().Where(x => x.ParentSide.HasValue).Select(x => x.ParentSide.Value).ToLayoutSidesEnum();
    }

    public IEnumerable<BracketBay> GetBracketBays()
    {
        return ParentBay?.GetBracketBays(Index) ?? Enumerable.Empty<BracketBay>();
    }

    public BracketBay GetBracketBay(LayoutSides side)
    {
        return GetBracketBays().FirstOrDefault(x => x.ParentSide == side);
    }

    public void ResetBracketBays()
    {
        if (ParentBay == null)
        {
            return;
        }

        // Brings the existing bracket bays in line with BracketSides: those no longer wanted are
        // removed first, then the new ones are added.
        var bs = GetActiveBracketSides();
        if (bs == BracketSides)
        {
            return;
        }

        foreach (LayoutSides side in bs.RemoveSides(BracketSides).ToList().Where(x => x != LayoutSides.None))
        {
            GetBracketBay(side)?.Delete();
            if (IsPlanked)
            {
                // A planked level regains guardrails, toe boards and braces on a side that loses
                // its bracket bay.
                CloseSides(side);
            }
        }

        foreach (LayoutSides side in BracketSides.RemoveSides(bs).ToList().Where(x => x != LayoutSides.None))
        {
            var mat = GetBracketMaterial(side);

            var bb = ModelFactory.AddBracketBay(ParentBay, Index, side, mat);
            bb.Save();
            DbContextManager.Default.ActiveModel.AddBayItem(bb);
            // Guardrails, toe boards, netting and braces are removed on a side that gains a
            // bracket bay.
            ClearSides(side);
        }
    }

    public BracketBay AddBracketBay(LayoutSides side, Material material = null)
    {
        return ModelFactory.AddBracketBay(ParentBay, Index, side, material);
    }

    #endregion

    /// <summary>
    /// Determines if the level should be considered a short level for the purpose of planking.
    /// </summary>
    /// <param name="minHeight">The optional minimum height to use when planking a short level.</param>
    public bool IsShortLevel(FxValue? minHeight = null)
    {
        // The top level is never short.
        return !IsTopLevel() && GetHeightQuick() < (minHeight ?? SettingsManager.ShortLevelHeight);
    }

    public bool FollowParentVerticalBraces()
    {
        // Same condition as CanUseVerticalBrace.
        var num = GetMaxNumNodes();
        return num > 1 && (!IsTopLevel() || num > 3);
    }

    /// <summary>
    /// Returns true if the level could actively accept planks based upon them
    /// having a non-zero number of nodes above and their base stands above the ground
    /// </summary>
    /// <returns></returns>
    public bool CanBePlanked()
    {
        if (IsTopLevel())
        {
            return true;
        }

        if (GetHeightQuick() < DefaultLevelHeight)
        {
            return false;
        }

        // A ground level is not planked when the bay's planking starts above level 0 and its
        // lowest elevation offset is below the fall-protection minimum.
        if (IsGroundLevel() && ParentBay?.PlankStartLevel != 0 &&
            ParentBay.GetLowestElevationOffset() < SettingsManager.FallProtectionMinHeight)
        {
            return false;
        }

        return true;
    }

    public bool UseToeBoard()
    {
        if (!IsPlanked)
        {
            return false;
        }

        // The type is resolved from fall-protection options only, not through GuardrailType, so
        // top-level bay overrides are not consulted here.
        GuardrailType fp = FallProtectionOptions?.GuardrailType ?? ParentBay?.FallProtectionOptions?.GuardrailType ?? SettingsManager.GuardrailType;
        // Toe boards need guardrails, no netting on any side, a guardrail type other than Netting5
        // or Mesh4, and a non-stair bay; ParentBay must be set.
        return (GuardrailSides != LayoutSides.None && fp != GuardrailType.Netting5 && fp != GuardrailType.Mesh4 && NettingSides == LayoutSides.None && !ParentBay.IsStairBay);
    }

    /// <summary>
    /// Updates the specified feature at the level by adding or removing its value set to its <paramref name="sides"/>.
    /// </summary>
    /// <param name="feature">The feature to update.</param>
    /// <param name="sides">The feature's sides to manage.</param>
    /// <param name="add">A value indicating whether to add or remove the specified sides from the level.</param>
    public void ChangeFeatureSides(SideFeature feature, LayoutSides sides, bool add)
    {
        LayoutSides initSides = GetFeatureSides(feature);
        LayoutSides newSides = add ? initSides.AddSides(sides) : initSides.RemoveSides(sides);
        if (initSides != newSides)
        {
            // When the result equals the bay's sides, the level overrides are dropped so the level
            // inherits again; an explicit value is set only if the inherited result still differs.
            if (ParentBay != null && newSides == ParentBay.GetFeatureSides(feature))
            {
                SideSettings.ResetSideFeatures(feature);
            }
            if (GetFeatureSides(feature) != newSides)
            {
                SetFeatureSides(feature, newSides);
            }
        }
    }

    /// <summary>
    /// Removes the <see cref="SideFeature"/>s of <see cref="SideFeature.Guardrail"/> and <see cref="SideFeature.ToeBoard"/>
    /// with a value of <see cref="LayoutSides"/> matching <paramref name="sides"/>
    /// </summary>
    /// <param name="sides">The present <see cref="LayoutSides"/></param>
    /// <param name="removeBraces"></param>
    public void ClearSides(LayoutSides sides, bool removeBraces = true)
    {
        ChangeFeatureSides(SideFeature.Guardrail, sides, false);
        ChangeFeatureSides(SideFeature.ToeBoard, sides, false);
        ChangeFeatureSides(SideFeature.Netting, sides, false);
        if (removeBraces)
        {
            ChangeFeatureSides(SideFeature.VerticalBrace, sides, false);
        }
    }

    public void CloseSides(LayoutSides sides)
    {
        ChangeFeatureSides(SideFeature.Guardrail, sides, true);
        // Toe boards are added only where the level allows them.
        if (UseToeBoard())
        {
            ChangeFeatureSides(SideFeature.ToeBoard, sides, true);
        }

        // HasFlag with several sides requires all of them.
        if (FollowParentVerticalBraces() && ParentBay.VerticalBraceSides.HasFlag(sides) && !VerticalBraceSides.HasFlag(sides))
        {
            ChangeFeatureSides(SideFeature.VerticalBrace, sides, true);
        }
    }

    public void SetGuardrails(LayoutSides sides, bool add)
    {
        ChangeFeatureSides(SideFeature.Guardrail, sides, add);
    }

    public void SetToeBoards(LayoutSides sides, bool add)
    {
        ChangeFeatureSides(SideFeature.ToeBoard, sides, add);
    }

    public void SetVerticalBraces(LayoutSides sides, bool add)
    {
        ChangeFeatureSides(SideFeature.VerticalBrace, sides, add);
    }

    public void SetNettingSides(LayoutSides sides, bool add)
    {
        ChangeFeatureSides(SideFeature.Netting, sides, add);
    }

    public void RemoveSplitOptions(LayoutSides side)
    {
        LevelFace? s1 = SideSettings[side];
        if (s1 != null)
        {
            if (s1.LedgerSplitOptions != null || s1.GuardrailSplitOptions != null)
            {
                s1.LedgerSplitOptions = null;
                s1.GuardrailSplitOptions = null;
            }
        }
    }

    /// <summary>
    /// Gets a new <see cref="SideOptions"/> instance indicating which features could be possible on the side.
    /// </summary>
    public SideOptions GetPossibleSideOptions(LayoutSides side)
    {
        SideOptions? options = new SideOptions
        {
            HasGuardrail = RequiresFallProtection(side) &&
                           !WorkingSides.HasFlag(side) &&
                           !LoadingSides.HasFlag(side) &&
                           !IsStubBracketLevel() &&
                           (!IsBracketLevel() || GetBracketSupportSide() != side)
        };

        // HasToeBoard stays null, meaning undecided, unless toe boards are ruled out.
        if (options.HasGuardrail == true && !RequiresToeBoards(side))
        {
            options.HasToeBoard = false;
        }

        options.HasVerticalBrace = options.HasGuardrail == true && CanUseVerticalBrace() && (ParentBay?.VerticalBraceSides ?? LayoutSides.None).HasFlag(side);
        options.HasNetting = options.HasGuardrail == true && (ParentBay?.NettingSides ?? LayoutSides.None).HasFlag(side);

        // A planked bracket bay on this side continues the deck, so that side gets no guardrail,
        // braces or netting.
        if (BracketSides.HasFlag(side) && (GetBracketBay(side)?.IsPlanked() ?? false))
        {
            options.HasGuardrail = options.HasVerticalBrace = options.HasNetting = false;
        }

        options.HasStairGuardrail = StairGuardrailSides.HasFlag(side) || StairStandardGuardrailSides().HasFlag(side);

        return options;
    }

    public virtual void RejoinSide(LayoutSides side)
    {
        // Created on demand so that later lookups never see a null dictionary.
        AdjoiningLevels ??= new Dictionary<LayoutSides, List<AdjoiningLevel>>();

        SideOptions options = GetPossibleSideOptions(side);
        double sideLength = GetSideLength(side);

        var adjacentLevels = AdjoiningLevels.GetValueOrDefault(side, null);
        // The main neighbour is the first one of equal side length that is planked, then any one
        // of equal length, then simply the first.
        var main = !adjacentLevels.IsNullOrEmpty() ?
            adjacentLevels.GetFirst(x => x.Level.GetSideLength(x.Side).Eq(sideLength) && x.Level.IsPlanked) ??
            adjacentLevels.GetFirst(x => x.Level.GetSideLength(x.Side).Eq(sideLength))
            ?? adjacentLevels.FirstOrDefault() : null;

        if (!adjacentLevels.IsNullOrEmpty() && ParentStructure != null)
        {
            // A neighbour from this level's own structure takes precedence over the length-based
            // choice.
            main = adjacentLevels.FirstOrDefault(x => x.Level.ParentStructure == ParentStructure) ?? main;
        }

        // With no neighbour the side is open: guardrails are added or removed according to what
        // GetPossibleSideOptions allows.
        if (main == null)
        {
            if (options.HasGuardrail == true)
            {
                // CloseSides also adds toe boards and follows the bay's vertical braces, so it is
                // called only when the guardrail is missing.
                if (!GuardrailSides.HasFlag(side))
                {
                    CloseSides(side);
                }

                if (options.HasToeBoard != null)
                {
                    // HasToeBoard is only ever set to false, never true; null leaves existing toe
                    // boards as they are.
                    if (options.HasToeBoard == false && ToeBoardSides.HasFlag(side))
                    {
                        SetToeBoards(side, false);
                    }
                }
            }
            else
            {
                // A guardrail is removed only on a planked level, or when the level-wide guardrail
                // setting for this side inverts to true.
                if (GuardrailSides.HasFlag(side) && (IsPlanked ||
                                                     (SideFeatureSettings?.GuardrailSides?.GetSideValue(side)?.Invert() == true)))
                {
                    ChangeFeatureSides(SideFeature.Guardrail, side, false);
                }

                if (ToeBoardSides.HasFlag(side))
                {
                    ChangeFeatureSides(SideFeature.ToeBoard, side, false);
                }

                if (NettingSides.HasFlag(side))
                {
                    ChangeFeatureSides(SideFeature.Netting, side, false);
                }
            }

            //handle vertical braces
            if (!VerticalBraceSides.HasFlag(side) && options.HasVerticalBrace == true)
            {
                SetVerticalBraces(side, true);
            }
            if (!NettingSides.HasFlag(side) && options.HasNetting.HasValue && options.HasNetting.Value)
            {
                SetNettingSides(side, true);
            }

            return;
        }

        // same structure
        bool inSameStructure = ParentStructure != null && main.Level.ParentBay?.ParentStructureId == ParentBay?.ParentStructureId;
        // handleWalkWay marks a side facing a level that starts stairs in the same structure,
        // unless the neighbour's facing side carries a stair guardrail; such a side is closed
        // rather than cleared.
        bool handleWalkWay = options.HasStairGuardrail != true && inSameStructure && main.Level.AddStairs && !((GetPossibleSideOptions(main.Side).HasStairGuardrail == true));
        // A side counts as interior, and is cleared, only when neither this side nor the
        // neighbour's facing side is a walkway side and no walkway handling applies.
        bool currentSameAsMain = !WalkwaySides.HasFlag(side) && !main.Level.WalkwaySides.HasFlag(main.Side) && !handleWalkWay;
        // Two facing walkway sides also count as interior; this flag is later passed to
        // ClearSides, so vertical braces are removed only in this walkway-to-walkway case.
        bool alternate = !currentSameAsMain && WalkwaySides.HasFlag(side) && main.Level.WalkwaySides.HasFlag(main.Side);
        bool currentIs = currentSameAsMain || alternate;

        if (currentIs)
        {
            // A split guardrail on a non-working side with exactly one neighbour stays closed when
            // that neighbour is planked or is a stair walkway, so the split guardrail is kept.
            if (SideSettings.GetFaceOrParent(side).GuardrailSplitSide.GetValueOrDefault() != LayoutPosition.None && !WorkingSides.HasFlag(side) && adjacentLevels.Count == 1)
            {
                if (main.Level.IsPlanked || ((main.Level.AddStairs || (main.Level.GetNextLevel(-1)?.AddStairs ?? false)) && main.Level.WalkwaySides.HasFlag(main.Side)))
                {
                    currentIs = false;
                    handleWalkWay = true;
                }
            }
        }

        if (currentIs)
        {
            // With only one neighbour flagged, braces stay in place; they are dropped only when
            // both sides are walkways.
            ClearSides(side, alternate);
        }
        else if (handleWalkWay)
        {
            CloseSides(side);
            // this copies behavior from CloseSides() (we only need this if main and current are adjacent in the structure)
            if (ParentBay.VerticalBraceSides.HasFlag(side) && !VerticalBraceSides.HasFlag(side) && CanUseVerticalBrace())
            {
                SetVerticalBraces(side, true);
            }
        }
        else
        {
            // Sides that are neither interior nor walkway gain a plain guardrail only when a stair
            // guardrail is also possible on them.
            if (options.HasGuardrail == true && options.HasStairGuardrail == true)
            {
                ChangeFeatureSides(SideFeature.Guardrail, side, true);
            }
        }

        // Creates a local face on the neighbour if it has none, so the checks below always have a
        // face to read.
        BayFace localMain = main.Level.SideSettings.GetOrCreateFace(main.Side);
        // Mirrors the checks above from the neighbour's point of view, so both levels of a shared
        // side end up consistent.
        bool alternateMain = !main.Level.WalkwaySides.HasFlag(main.Side) && !WalkwaySides.HasFlag(side) && !handleWalkWay;
        bool currentIsMain = !alternateMain && main.Level.WalkwaySides.HasFlag(main.Side) && WalkwaySides.HasFlag(side);
        bool update = currentIsMain || alternateMain;
        if (update)
        {
            // A split guardrail on the neighbour's side keeps the neighbour from being cleared.
            if (localMain.GuardrailSplitSide.GetValueOrDefault() != LayoutPosition.None)
            {
                update = false;
            }
        }

        bool closeMain = !update && main.Level.WalkwaySides.HasFlag(main.Side) && !WalkwaySides.HasFlag(side);
        // The neighbour is not closed when it is the base level of a bay with base jacks.
        if (closeMain && main.Level.Index == 0 && main.Level.ParentBay.BaseJackSides != LayoutCorners.None)
        {
            closeMain = false;
        }

        if (update)
        {
            main.Level.ClearSides(main.Side, currentIsMain);
        }
        else if (closeMain)
        {
            main.Level.CloseSides(main.Side);
            // this copies behavior from CloseSides() (we only need this if main and current are adjacent in the structure)
            if (main.Level.ParentBay.VerticalBraceSides.HasFlag(main.Side) && !main.Level.VerticalBraceSides.HasFlag(main.Side))
            {
                main.Level.SetVerticalBraces(main.Side, true);
            }
        }
    }

    public LayoutSides FilledSides()
    {
        return TransformLayout.AllLayoutSides.RemoveSides(EmptySides());
    }

    public LayoutSides EmptySides()
    {
        var empty = TransformLayout.AllLayoutSides;
        // A side with any entry in AdjoiningLevels counts as filled, even if its list is empty.
        if (!AdjoiningLevels.IsNullOrEmpty())
        {
            foreach (LayoutSides side in AdjoiningLevels.Select(x => x.Key))
            {
                empty = empty.RemoveSides(side);
            }
        }

        return empty;
    }

    #endregion

    #region Deck Access Functions

    private bool BayHasAnyLadderRun()
    {
        return ParentBay?.LadderRuns?.Any() ?? false;
    }

    public IEnumerable<LadderRun> GetLadderRuns()
    {
        if (!BayHasAnyLadderRun())
        {
            return Enumerable.Empty<LadderRun>();
        }

        // Includes every run whose span covers this level, with both ends inclusive.
        return ParentBay.LadderRuns.Items.Where(x => x.StartLevelIndex <= Index && x.TopLevelIndex >= Index).OrderBy(x => x.StartLevelIndex);
    }

    public IEnumerable<LadderRun> GetInsideLadderRuns()
    {
        return GetLadderRuns().Where(x => x.IsInside).OrderBy(x => x.StartLevelIndex);
    }

    public IEnumerable<LadderRun> GetOutsideLadderRuns()
    {
        return GetLadderRuns().Where(x => !x.IsInside).OrderBy(x => x.StartLevelIndex);
    }

    public LadderRun GetInsideLadderRun() => GetInsideLadderRuns().FirstOrDefault(x => x.TopLevelIndex == Index);

    public LadderRun GetOutsideLadderRun() => GetOutsideLadderRuns().GetFirst();

    public DeckAccessOptions GetInsideLadderAccessOptions() => GetProperty(() => DeckAccessOptions) ?? GetInsideLadderRun()?.DeckAccessOptions;

    public DeckAccessOptions GetOutsideLadderAccessOptions() => GetProperty(() => DeckAccessOptions) ?? GetOutsideLadderRun()?.DeckAccessOptions;

    public bool HasInsideLadderAccess()
    {
        // An inside run starting on this level gives no access to it.
        return IsPlanked && GetInsideLadderRuns().Any(x => x.StartLevelIndex != Index);
    }

    public bool HasOutsideLadderAccess()
    {
        return IsPlanked && GetOutsideLadderRuns().Any();
    }

    /// <summary>
    /// Gets the side of the ladder runs running outside the bay containing this level instance.
    /// </summary>
    /// <returns>The <see cref="LayoutSides"/> value representing the side or null of none exists.</returns>
    public LayoutSides? GetOutsideAccessSide()
    {
        return GetOutsideLadderRuns().GetFirst()?.ParentSide;
    }

    public LayoutPosition? GetOutsideAccessPlacementSide()
    {
        return GetOutsideLadderRuns().GetFirst()?.ParentPosition;
    }

    public TransformLayout? GetOutsideAccessLayout()
    {
        return GetOutsideLadderRuns().GetFirst()?.ParentLayout;
    }

    /// <summary>
    /// Gets the side of the ladder runs running inside the bay containing this level instance.
    /// </summary>
    /// <returns>The <see cref="LayoutSides"/> value representing the side or null if none exists.</returns>
    public LayoutSides? GetInsideLadderBaySide()
    {
        return GetInsideLadderRuns().GetFirst()?.ParentSide;
    }

    public LayoutPosition? GetInsideAccessPlacementSide()
    {
        return GetInsideLadderRuns().GetFirst()?.ParentPosition;
    }

    public TransformLayout? GetInsideAccessLayout()
    {
        return GetInsideLadderRuns().GetFirst()?.ParentLayout;
    }

    public bool IsRestDeck()
    {
        // A rest deck is where an inside run, or any run after the first, starts, or where any run
        // tops out.
        return GetLadderRuns().Any(x => ((x.IsInside || x.Index != 0) && x.StartLevelIndex == Index) ||
                                        x.TopLevelIndex == Index);
    }

    public double InsideAccessWidth
    {
        get
        {
            FxValue fxValue = DeckAccessOptions?.InsideAccessWidth ??
                              GetInsideLadderRun()?.LadderOptions?.InsideAccessWidth ??
                              ParentBay?.LadderOptions?.InsideAccessWidth ??
                              SettingsManager.InsideLadderAccessWidth;
            return fxValue.Result(0);
        }
    }

    public double InsideAccessLength
    {
        get
        {
            FxValue fxValue = DeckAccessOptions?.InsideAccessLength ??
                              GetInsideLadderRun()?.LadderOptions?.InsideAccessLength ??
                              ParentBay?.LadderOptions?.InsideAccessLength ??
                              SettingsManager.InsideLadderAccessLength;
            return fxValue.Result(0);
        }
    }

    public double OutsideAccessSize
    {
        get
        {
            FxValue fxValue = DeckAccessOptions?.OutsideAccessSize ??
                              GetOutsideLadderRun()?.LadderOptions?.OutsideAccessSize ??
                              ParentBay?.LadderOptions?.OutsideAccessSize ??
                              SettingsManager.OutsideLadderAccessSize;

            return fxValue.Result(0);
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to put outside ladder towers on the left or right side.
    /// </summary>
    public LayoutPosition OutsideAccessSide
    {
        get => DeckAccessOptions?.OutsideAccessSide ?? GetOutsideLadderRun()?.LadderOptions?.OutsideAccessSide ?? LayoutPosition.Start;
        set => GetDeckAccessOptions().OutsideAccessSide = value;
    }

    public InsideLadderAccessTypes InsideAccessType
    {
        get => DeckAccessOptions?.InsideAccessType ??
               GetInsideLadderRun()?.LadderOptions?.InsideAccessType ??
               ParentBay?.LadderOptions?.InsideAccessType ??
               SettingsManager.InsideLadderAccessType;

        set => GetDeckAccessOptions().InsideAccessType = value;
    }

    public OutsideLadderAccessTypes OutsideAccessType
    {
        get => DeckAccessOptions?.OutsideAccessType ??
               GetOutsideLadderRun()?.LadderOptions.OutsideAccessType ??
               ParentBay?.LadderOptions?.OutsideAccessType ??
               SettingsManager.OutsideLadderAccessType;
        set => GetDeckAccessOptions().OutsideAccessType = value;
    }

    #region Ladder Towers

    public StairTower ParentStairTower => ParentBay?.ParentStructure as StairTower;

    #endregion

    #endregion

    #region Stair Functions

    /// <summary>
    /// Needs a parent bay: without one the first operand is true and the second dereferences the
    /// missing bay.
    /// </summary>
    public bool IsStairLevel => (ParentBay?.IsStairBay ?? true) && ParentBay.StairOptions != null;

    public HeadDirection StairDirection
    {
        // Stacked stairs always go interior; otherwise flights alternate with the index parity, so
        // level 0 is interior and level 1 exterior.
        get => StairOptions?.StairDirection ?? (StairOptions?.StackedStairs == true ? HeadDirection.Interior : Index.IsEven() ? HeadDirection.Interior : HeadDirection.Exterior);
        set => GetStairOptions().StairDirection = value;
    }

    public HorizontalAlignment StairAlignment
    {
        get => StairOptions?.Alignment ?? HorizontalAlignment.Center;
        set => GetStairOptions().Alignment = value;
    }

    public int StairNumGuardrails
    {
        get => StairOptions?.NumStairGuardrails ?? ParentBay?.StairOptions?.NumStairGuardrails ?? 2;
        set => GetStairOptions().NumStairGuardrails = value;
    }

    public StairHandrailType StairInHandrailType
    {
        get => StairOptions?.InnerHandrailType ?? ParentBay?.StairOptions?.InnerHandrailType ?? StairHandrailType.None;
        set => GetStairOptions().InnerHandrailType = value;
    }

    public StairHandrailType StairOutHandrailType
    {
        get => StairOptions?.OuterHandrailType ?? ParentBay?.StairOptions?.OuterHandrailType ?? StairHandrailType.None;
        set => GetStairOptions().OuterHandrailType = value;
    }

    /// <summary>
    /// Interior flights start on the right and end on the left, with the back on their right-hand
    /// side; exterior flights are the mirror image.
    /// </summary>
    public LayoutSides StairBottomSide => StairDirection != HeadDirection.Interior ? LayoutSides.Left : LayoutSides.Right;

    public LayoutSides StairTopSide => StairDirection != HeadDirection.Interior ? LayoutSides.Right : LayoutSides.Left;

    public LayoutSides StairRightHandSide => StairDirection != HeadDirection.Interior ? LayoutSides.Front : LayoutSides.Back;

    public LayoutSides StairLeftHandSide => StairDirection != HeadDirection.Interior ? LayoutSides.Back : LayoutSides.Front;

    public bool HasStairInHandrail
    {
        get => IsStairLevel && StairOptions.InnerHandrailType != StairHandrailType.None;
        // Turning on copies the bay's handrail type, which is None when the bay has none;
        // StairOptions can be the bay's, so the write then lands there.
        set => StairOptions.InnerHandrailType = value ? ParentBay?.StairOptions?.InnerHandrailType ?? StairHandrailType.None : StairHandrailType.None;
    }

    public bool HasStairOutHandrail
    {
        get => IsStairLevel && StairOptions.OuterHandrailType != StairHandrailType.None;
        set => StairOptions.OuterHandrailType =
            value ? ParentBay?.StairOptions?.OuterHandrailType ?? StairHandrailType.None : StairHandrailType.None;
    }

    public bool NeedStairHandrails => AddStairs || ((GetNextLevel(-1)?.AddStairs) ?? false);

    public LayoutSides StairBottomLandingSides
    {
        get
        {
            LayoutSides t = StairBottomSide;
            // A two-run tower adds the adjacent side to the landing.
            if (ParentStairTower?.StairTowerType == StairTowerType.TwoRun)
            {
                t = t.AddFlag(t.RightSide());
            }

            return t;
        }
    }

    public LayoutSides StairTopLandingSides
    {
        get
        {
            LayoutSides t = StairTopSide;
            if (ParentStairTower?.StairTowerType == StairTowerType.TwoRun)
            {
                t = t.AddSides(t.LeftSide());
            }

            return t;
        }
    }

    public LayoutSides StairWalkwaySides => StairBottomLandingSides.AddSides(StairTopLandingSides);

    public Exchange.Core.Materials.StairSupportType StairSupportType => StairOptions.StairSupportType ?? Exchange.Core.Materials.StairSupportType.Support;

    #endregion

    public LayoutSides WalkwaySides
    {
        get
        {
            // A planked stair level follows the stair rules below rather than getting all sides.
            if (!IsPlanked && !IsStairLevel)
            {
                return LayoutSides.None;
            }

            if (IsStairLevel)
            {
                if (AddStairs)
                {
                    return StairBottomLandingSides;
                }

                if (IsBaseLevel())
                {
                    return LayoutSides.None;
                }

                // Above the base, the walkway is the top landing of a flight arriving from the
                // level below.
                return ((GetNextLevel(-1)?.AddStairs) ?? false) ? GetNextLevel(-1).StairTopLandingSides : LayoutSides.None;
            }

            return TransformLayout.AllLayoutSides;
        }
    }

    /// <summary>
    /// Returns the vertical height of this <see cref="BayLevel"/> instance by multiplying the <see cref="NodeSpacing"/>
    /// with the number of nodes per side ion this level.
    /// </summary>
    /// <returns></returns>
    public double GetHeight()
    {
        // An explicit Height wins; otherwise nodes times spacing, for example 4 nodes at 500 give
        // 2000.
        return (GetProperty(() => Height) ?? (double)GetMaxNumNodes() * NodeSpacing).Result(0);
    }

    /// <summary>
    /// Uses NodesPerLevel, so the top level counts 1 node instead of its guardrail nodes.
    /// </summary>
    private double GetHeightQuick() => (GetProperty(() => Height) ?? (double)NodesPerLevel * NodeSpacing).Result(0);

    /// <summary>
    /// Sets the vertical height of the <see cref="BayLevel"/> instance by setting adding or removing the number of
    /// nodes on the level's vertical members.
    /// </summary>
    /// <param name="height">The display units (inches) of the height to be set.</param>
    /// <returns>Returns the amount of height to add or remove from the bay containing this level in order to accommodate
    /// for the new height of this <see cref="BayLevel"/> instance.
    /// </returns>
    public double SetHeight(double height, bool topAnchored = false)
    {
        // Works out the change in whole nodes. Example with spacing 500: from 2000 to 2800 the
        // change is 800 (1.6 nodes), which gives 1 node when top-anchored (floor) and 2 otherwise
        // (rounded).
        double h = height - GetHeight();
        var n = topAnchored ? (int)(h / NodeSpacing_v).Floor() : (int)(h / NodeSpacing_v).RoundToInt();
        // A change smaller than the rounding leaves the level untouched and returns 0.
        if (n == 0)
        {
            return 0;
        }

        NumNodes = NodesPerLevel + n;
        var result = n * NodeSpacing_v;
        if (topAnchored)
        {
            // Shifting the bay down by the added height keeps the top of the bay at its elevation;
            // this needs a parent bay.
            ParentBay.Translate(0, 0, (double)-result);
        }

        return result;
    }

    public double GetBaseElevation()
    {
        // Relative height within the bay plus the bay's base Z; 0 without a bay.
        var result = GetBaseRelativeHeight() + (ParentBay?.BasePoint.Z ?? 0d);
        return result;
    }

    public double GetBaseRelativeHeight()
    {
        return ParentBay?.Levels.GetBaseHeight(Index) ?? 0;
    }

    public Plane? GetBase3DPlane()
    {
        var plane = ParentBay?.GetBasePlane();
        if (plane == null)
        {
            return null;
        }

        return plane.Value.SetD(plane.Value.D + GetBaseRelativeHeight());
    }

    public Vector3 GetCenterPoint()
    {
        var sbm1 = GetBaseMidPoint(LayoutSides.Right);
        var sbm2 = GetBaseMidPoint(LayoutSides.Left);
        // The lines joining opposite side midpoints of a quadrilateral bisect each other, so both
        // midpoints here fall on the same point; a missing side segment contributes Vector3.Zero.
        Vector3 bll = sbm1.Mid(sbm2);

        var abm1 = GetBaseMidPoint(LayoutSides.Front);
        var abm2 = GetBaseMidPoint(LayoutSides.Back);
        Vector3 bb = abm1.Mid(abm2);

        return bll.Mid(bb);
    }

    public double GetPlankAngle()
    {
        return PlankDirection == AlignDirection.Width ? SideSettings.GetXYAngle(LayoutSides.Back) : SideSettings.GetXYAngle(LayoutSides.Left);
    }

    public Dictionary<LayoutCorners, Vector3> GetBasePoints()
    {
        return ParentBay?.GetBasePoints()
            .ToDictionary(x => x.Key, y => y.Value.OffsetZ(GetBaseRelativeHeight()));
    }

    public Vector3 GetBasePointAt(LayoutSides side, double amount, double zOffset = 0)
    {
        var seg = SideSettings.GetBaseSegment(side);
        if (seg == null)
        {
            // A missing segment gives the origin, not null.
            return Vector3.Zero;
        }

        // Amount runs from 0 at the segment start to 1 at its end; 0.5 is the midpoint.
        return seg.PointAt(amount).OffsetZ(zOffset);
    }

    public Vector3 GetSideStartNode(LayoutSides side, int? numNodesAbove = 0) =>
        GetBasePointAt(side, 0, numNodesAbove.GetValueOrDefault() * NodeSpacing_v);
    public Vector3 GetSideEndNode(LayoutSides side, int? numNodesAbove = 0) =>
        GetBasePointAt(side, 1, numNodesAbove.GetValueOrDefault() * NodeSpacing_v);

    public Vector3 GetBaseMidPoint(LayoutSides side) => GetBasePointAt(side, 0.5, 0);

    public Segment3 GetStairRightSegment(double startOffset = 0, double endOffset = 0)
    {
        Vector3 start = GetSideStartNode(StairRightHandSide, 0);
        // The segment rises from the base start node to the end node lifted by the level height.
        Vector3 end = GetSideEndNode(StairRightHandSide, 0).OffsetZ(GetHeight());
        if (startOffset != 0)
        {
            // The start offset moves forward along the side; the end offset moves backward.
            start = start.PolarOffset(startOffset, ParentBay.GetSideAngle(StairRightHandSide));
        }

        if (endOffset != 0)
        {
            end = end.PolarOffset(-endOffset, ParentBay.GetSideAngle(StairRightHandSide));
        }

        return new Segment3(start, end);
    }

    public Segment3 GetStairLeftSegment(double startOffset = 0, double endOffset = 0)
    {
        // The left-hand side is walked from end to start, and its offsets use the right-hand
        // side's angle.
        Vector3 start = GetSideEndNode(StairLeftHandSide, 0);
        Vector3 end = GetSideStartNode(StairLeftHandSide, 0).OffsetZ(GetHeight());
        if (startOffset != 0)
        {
            start = start.PolarOffset(startOffset, ParentBay.GetSideAngle(StairRightHandSide));
        }

        if (endOffset != 0)
        {
            end = end.PolarOffset(-endOffset, ParentBay.GetSideAngle(StairRightHandSide));
        }

        return new Segment3(start, end);
    }

    public Segment3 GetStairInnerSegment(double startOffset = 0, double endOffset = 0)
    {
        if (ParentBay.HasCompactStairs)
        {
            var right = GetStairRightSegment(startOffset, endOffset);
            var left = GetStairLeftSegment(startOffset, endOffset);
            // Compact stairs use the centre line between the left and right segments.
            return new Segment3(left.A.Mid(right.A), left.B.Mid(right.B));
        }

        return GetStairLeftSegment(startOffset, endOffset);
    }

    /// <summary>
    /// Gets the length of the specified side by directing the request to the parent <see cref="Bay"/> instance.
    /// Returns 0 if this instance does not have a parent bay.
    /// </summary>
    /// <param name="side"></param>
    /// <returns></returns>
    public double GetSideLength(LayoutSides side) => ParentBay?.GetSideLength(side) ?? 0;

    /// <summary>
    /// Returns true if this instance's parent <see cref="Bay"/> instance exists and its index matches this instance's index.
    /// </summary>
    public bool IsTopLevel() => ParentBay != null && ParentBay.Levels.TopLevelIndex == Index;

    public bool IsBelowTopLevel() => ParentBay != null && ParentBay.Levels.TopLevelIndex - 1 == Index;

    /// <summary>
    /// Determines if this instance is the base level in its parent bay.
    /// </summary>
    /// <returns></returns>
    public bool IsBaseLevel() => Index == 0;

    /// <summary>
    /// A base level that is also the top level is never a ground level.
    /// </summary>
    public bool IsGroundLevel() => ParentBay != null && IsBaseLevel() && !IsTopLevel() && ParentBay.BaseJackSides != LayoutCorners.None;

    /// <summary>
    /// Gets the next <see cref="BayLevel"/> instance mapping to the value of this instance's index plus the value of the
    /// <paramref name="numLevels"/>. Returns null if this instance does not have a parent bay or if a next level does not exist.
    /// </summary>
    /// <param name="numLevels"></param>
    /// <returns></returns>
    public BayLevel GetNextLevel(int numLevels = 1) => ParentBay?.Levels.GetLevelByIndex(Index + numLevels);

    /// <summary>
    /// Gets the node index of the base of this level by directing the request to the parent <see cref="Bay"/> instance. Returns
    /// 0 if this instance does not have a parent bay.
    /// </summary>
    public int GetBaseNodeIndex() => ParentBay?.Levels.GetBaseNodeIndex(Index) ?? 0;

    public int GetMaxNumNodes()
    {
        // Without an explicit count the top level takes its guardrail node count, which is 0 with
        // no guardrails.
        return LevelOptions.NumNodes ?? (IsTopLevel() ? GetMaxNumGuardrailNodes() : NodesPerLevel);
    }

    /// <summary>
    /// Gets the maximum number of nodes at the overlap on the vertical members defining the specified side.
    /// </summary>
    /// <param name="side">The bay side to check against.</param>
    /// <returns>An integer representing the number of nodes.</returns>
    public int GetSideStartNumNodes(LayoutSides side)
    {
        // Non-top levels use the level's full node count; only the top level derives a per-corner
        // count from guardrails.
        int num = GetMaxNumNodes();
        if (IsTopLevel())
        {
            // On the top level, an explicit node count N gives N - 1 here and an unset one gives
            // 0, before guardrails raise it.
            num = (LevelOptions.NumNodes ?? 1) - 1;
            // The start corner's vertical is shared with the side to the left, so both sides'
            // guardrail counts apply unless a split places that side's guardrail away from this
            // corner.
            if (ParentBay?.SideSettings[side]?.GuardrailSplitSide != LayoutPosition.End)
            {
                num = MathLib.Max(num, GetNumGuardrailNodes(side));
            }

            if (ParentBay?.SideSettings[side.LeftSide()]?.GuardrailSplitSide != LayoutPosition.Start)
            {
                num = MathLib.Max(num, GetNumGuardrailNodes(side.LeftSide()));
            }

            var offset = ParentBay.Verticals.GetSideVerticals(side);
            // Example: no explicit nodes gives 0, guardrail nodes of 2 on this side and 3 on the
            // left side give 3, and a TopNodeOffset of 1 gives 4.
            num += offset.Item1.TopNodeOffset;

            if (IsStairLevel)
            {
                // A flight arriving from the level below can need more nodes for its stair
                // guardrails than the deck guardrails provide.
                if ((GetNextLevel(-1)?.AddStairs ?? false) && StairNumGuardrails > num)
                {
                    if (StairOutHandrailType.HasFlag(StairHandrailType.Handrail) ||
                        StairInHandrailType.HasFlag(StairHandrailType.Handrail))
                    {
                        LayoutSides s = LayoutSides.None;
                        var level = GetNextLevel(-1);
                        if (StairOutHandrailType == StairHandrailType.Handrail)
                        {
                            // The handrail side follows the direction of the flight below, not of
                            // this level.
                            s = level.StairDirection == HeadDirection.Interior ? LayoutSides.Left : LayoutSides.Right;
                        }

                        if (StairInHandrailType == StairHandrailType.Handrail)
                        {
                            s = s.AddSides(level.StairDirection == HeadDirection.Interior ? LayoutSides.Front : LayoutSides.Back);
                        }

                        if (s.HasFlag(side))
                        {
                            num = StairNumGuardrails;
                        }
                    }
                }
            }

            return num;
        }

        return num;
    }

    public int GetSideEndNumNodes(LayoutSides side)
    {
        // The end corner of a side is the start corner of the side to its right.
        return GetSideStartNumNodes(side.RightSide());
    }

    /// <summary>
    /// Gets the number of nodes on the vertical member of the specific level side based on the
    /// specified end.
    /// </summary>
    /// <param name="side"></param>
    /// <param name="ends"></param>
    public int GetSideNumNodes(LayoutSides side, LayoutPosition ends = LayoutPosition.None)
    {
        if (IsTopLevel())
        {
            return ends switch
            {
                LayoutPosition.None => MathLib.Max(GetSideStartNumNodes(side), GetSideEndNumNodes(side)),
                LayoutPosition.Start => GetSideStartNumNodes(side),
                LayoutPosition.End => GetSideEndNumNodes(side),
                LayoutPosition.Middle => MathLib.Max(GetSideStartNumNodes(side), GetSideEndNumNodes(side)),
                _ => MathLib.Max(GetSideStartNumNodes(side), GetSideEndNumNodes(side))
            };
        }

        return GetMaxNumNodes();
    }

    public int GetNumGuardrailNodes(LayoutSides side)
    {
        if (!GuardrailSides.HasFlag(side))
        {
            return 0;
        }

        return SideSettings.GetNumGuardrails(side);
    }

    public int GetMaxNumGuardrailNodes()
    {
        if (GuardrailSides == LayoutSides.None)
        {
            return 0;
        }

        return SideSettings.GetNumMaxGuardrailNodes();
    }

    public BitArray GetGuardrailConfig(LayoutSides side)
    {
        // The default has one set bit per guardrail node, for example 3 nodes give three true
        // bits; no guardrail gives an empty array.
        return SideSettings.GetGuardrailConfig(side) ?? new BitArray(GetNumGuardrailNodes(side), true);
    }

    public int GetNumGuardrailNodes(LayoutCorners corner)
    {
        (LayoutSides s1, LayoutSides s2) = corner.GetLayoutSides();
        // A corner counts when either of its sides carries a guardrail.
        if (GuardrailSides.HasFlag(s1) || GuardrailSides.HasFlag(s2))
        {
            return SideSettings.GetNumGuardrails(corner);
        }

        return 0;
    }

    public void ResetOverrides()
    {
        // Bracket sides are stored per face (SideBracket is a special feature in SetFeatureSides),
        // so clearing SideSettings would drop them; they are saved and restored so the bracket
        // bays stay attached.
        var bsides = BracketSides;
        // Setting an option to null removes the level override, so the getter falls back to the
        // bay's option.
        DeckingOptions = null;
        BracingOptions = null;
        PlanBraceOptions = null;
        FallProtectionOptions = null;
        LoadOptions = null;
        StairOptions = null;
        // The level SideOptions are cleared after the bracing and fall-protection setters, because
        // those setters go through GetSideOptions and would otherwise leave new level side options
        // behind.
        SideOptions = null;
        SideSettings.Items.Clear();
        SideFeatureSettings = new SideFeatureSettings();
        BracketSides = bsides;
    }

    public void ResetSideFeature(SideFeature feature)
    {
        SideOptions?.SetFeatureValue(feature, null);
        SideSettings.ResetSideFeatures(feature);
    }

    public bool HasFeatureOverride(SideFeature feature)
    {
        // Checks both the level-wide local value and every face.
        return (SideFeatureSettings?.GetFeatureSides(feature)?.HasAnyLocalValue() ?? false) ||
            SideSettings.Any(x => x.GetFeatureLocalValue(feature) != null);
    }

    public LayoutSides GetSidesWithAdjoiningLevels() => AdjoiningLevels.IsNullOrEmpty() ? LayoutSides.None : AdjoiningLevels.Select(x => x.Key).ToLayoutSidesEnum();

    public LayoutSides GetSidesWithAdjoiningPlankedLevels() => AdjoiningLevels.IsNullOrEmpty() ? LayoutSides.None : AdjoiningPlankedLevels.Select(x => x.Key).ToLayoutSidesEnum();

    public double GetSideSurfaceArea(LayoutSides side)
    {
        return GetSideLength(side) * GetHeight();
    }

    public double GetExternalSurfaceArea()
    {
        // Example: two empty sides of 2000 and 3000 at height 2000 give 10,000,000.
        return EmptySides().ToList().Sum(x => GetSideSurfaceArea(x));
    }

    /// <summary>
    /// Only working sides without an adjoining level are counted.
    /// </summary>
    public double GetWorkingSurfaceArea() => WorkingSides.RemoveSides(FilledSides()).ToList().Sum(x => GetSideSurfaceArea(x));

    public double GetNettingArea()
    {
        double result = NettingSides.ToList().Sum(x => GetSideSurfaceArea(x));
        if (BottomNetting.GetValueOrDefault())
        {
            // Bottom netting adds the bay's base area and requires a parent bay.
            result += ParentBay.GetBaseArea();
        }

        return result;
    }

    /// <summary>
    /// Side is the neighbour level's own side that faces this level.
    /// </summary>
    public record AdjoiningLevel(BayLevel Level, LayoutSides Side);
}
