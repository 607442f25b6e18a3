/*
 * Holds the scaffold design settings as static read-through properties. Each property looks first
 * in the active SystemOptions, which are the database context's options or else the app default
 * system's options, and falls back to an AppSettings.Default value or a fixed value. A cache of
 * ScaffoldSystem objects keyed by SystemManufacturer backs the Get and Save methods for wall,
 * circular, stair tower, boiler and ladder options. The getters build defaults on a miss and
 * attach them to the cached system, and the savers store the result of CreateFrom and persist it.
 * LoadDefaultSystemOptions empties that cache, loads or creates the default system and connects
 * DisplayUnits to its unit options; AppSystemOptions calls it lazily.
 */
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library;

public static class SettingsManager
{
    /// <summary>
    /// Cache of loaded scaffold systems, keyed by manufacturer. LoadDefaultSystemOptions replaces
    /// it with an empty dictionary. Values may be null when ScaffoldSystem.GetScaffoldSystem finds
    /// nothing, which is why the savers and getters test the entry before using it.
    /// </summary>
    private static Dictionary<SystemManufacturer, ScaffoldSystem> systemsDict = new Dictionary<SystemManufacturer, ScaffoldSystem>();

    /// <summary>
    /// The app's default scaffold system. It is null until LoadDefaultSystemOptions runs, and while
    /// it is null the unit option properties use UnitOptions.GetDefaults instead.
    /// </summary>
    private static ScaffoldSystem _defaultSystem = null;

    /// <summary>
    /// Numeric plank edge offsets per plank type, filled on demand by GetPlankEdgeOffset. Only
    /// ResetSettings empties it, so later option changes are not seen until then.
    /// </summary>
    private static Dictionary<PlankType, double> plankEdgeOffsets = new Dictionary<PlankType, double>();

    /// <summary>
    /// Shows the pattern most properties below follow: a null anywhere in the SystemOptions chain
    /// moves the read to the AppSettings default. Reading SystemOptions can trigger the lazy load
    /// of the default system through AppSystemOptions.
    /// </summary>
    public static SystemTypes SystemType => SystemOptions?.SystemType ?? AppSettings.Default.SystemType;

    /// <summary>
    /// With no manufacturer option, the enum name of the resolved system type is used as the
    /// manufacturer text.
    /// </summary>
    public static string Manufacturer => SystemOptions?.Manufacturer ?? SystemType.ToString();

    public static DesignStandard DesignStandard => SystemOptions?.DesignStandard ?? AppSettings.Default.DesignStandard;

    public static BracketConfig BracketConfig => SystemOptions?.BayLayoutOptions?.BracketConfig ?? AppSettings.Default.BracketConfig;

    public static FxValue TubeMinOverhang => AppSettings.Default.TubeMinOverhang;

    /// <summary>
    /// With no node type option, the type is derived from the system type through GetNodeType, not
    /// read from AppSettings. For example, Ringlock gives Disc.
    /// </summary>
    public static VerticalNodeTypes NodeType => SystemOptions?.VerticalOptions?.NodeType ?? GetNodeType(SystemType);

    public static int NodesPerLevel => SystemOptions?.VerticalOptions?.NodesPerLevel ?? AppSettings.Default.NodesPerLevel;

    public static FxValue NodeSpacing => SystemOptions?.VerticalOptions?.NodeSpacing ?? AppSettings.Default.NodeSpacing;

    /// <summary>
    /// With no level height option, the height is the node count times the spacing. For example, 4
    /// nodes at a spacing of 0.5 m give 2 m.
    /// </summary>
    public static FxValue LevelHeight => SystemOptions?.VerticalOptions?.LevelHeight ?? ((double)NodesPerLevel * NodeSpacing);

    /// <summary>
    /// Always half of LevelHeight, so it follows whichever source LevelHeight used.
    /// </summary>
    public static FxValue ShortLevelHeight => LevelHeight / 2.0;

    public static FxValue TopNodeDistance => SystemOptions?.VerticalOptions?.TopNodeDistance ?? AppSettings.Default.TopNodeDistance;

    public static FxValue BaseNodeDistance => SystemOptions?.VerticalOptions?.BaseNodeDistance ?? AppSettings.Default.BaseNodeDistance;

    /// <summary>
    /// Has no per-options override; it always comes from GetNodeDiameter applied to the resolved
    /// node type.
    /// </summary>
    public static FxValue NodeDia => GetNodeDiameter(NodeType);

    public static FxValue MinLegDist => SystemOptions?.VerticalOptions?.MinLegDistance ?? AppSettings.Default.MinLegDist;

    public static FxValue StartElevation => SystemOptions?.VerticalOptions?.StartElevation ?? AppSettings.Default.StartElevation;

    public static FxValue CasterSize => SystemOptions?.VerticalOptions?.CasterSize ?? AppSettings.Default.CasterSize;

    public static FxValue VerticalDefaultSize => SystemOptions?.VerticalOptions?.DefaultVerticalSize ?? AppSettings.Default.VerticalDefaultSize;

    public static FxValue VerticalStartSize => SystemOptions?.VerticalOptions?.StartVerticalSize ?? AppSettings.Default.VerticalStartSize;

    /// <summary>
    /// With no top size option, it falls back to the app's default vertical size setting.
    /// </summary>
    public static FxValue VerticalTopSize => SystemOptions?.VerticalOptions?.TopVerticalSize ?? AppSettings.Default.VerticalDefaultSize;

    public static FxValue BaseJackHeight => SystemOptions?.VerticalOptions?.BaseJackHeight ?? AppSettings.Default.BaseJackHeight;

    public static FxValue JackMinHeight => SystemOptions?.VerticalOptions?.JackMinHeight ?? AppSettings.Default.JackMinHeight;

    public static FxValue JackMaxHeight => SystemOptions?.VerticalOptions?.JackMaxHeight ?? AppSettings.Default.JackMaxHeight;

    public static FxValue TopJackHeight => SystemOptions?.VerticalOptions?.TopJackHeight ?? AppSettings.Default.TopJackHeight;

    public static JackType BaseJackType => SystemOptions?.VerticalOptions?.BaseJackType ?? AppSettings.Default.BaseJackType;

    public static HeaderType HeaderType => SystemOptions?.VerticalOptions?.HeaderType ?? AppSettings.Default.HeaderType;

    /// <summary>
    /// The ?? binds looser than !=, so the fallback is the comparison: a base jack is assumed
    /// unless the app's default jack type is None.
    /// </summary>
    public static bool HasBaseJack => SystemOptions?.VerticalOptions?.HasBaseJack ?? AppSettings.Default.BaseJackType != JackType.None;

    /// <summary>
    /// With no collar option, a collar is used unless the base and top node distances together
    /// equal one node spacing, as judged by IsEq with 50 as its second argument. For example, 200
    /// plus 300 against a spacing of 500 gives no collar.
    /// </summary>
    public static bool UseBaseCollar => SystemOptions?.VerticalOptions?.HasBaseCollar ?? !(BaseNodeDistance + TopNodeDistance).IsEq(NodeSpacing, 50);

    /// <summary>
    /// Index of the first node level, counted in node spacings from zero.
    /// </summary>
    public static int StartNodeLevel
    {
        get
        {
            // Numeric spacing used both as the rounding step and as the divisor below.
            var nodeOffset = NodeSpacing.Result(0);
            // Adds start elevation, base jack height and base node distance, rounds the sum to a
            // multiple of the spacing with RoundBy, divides by the spacing and rounds to an int
            // with a 1e-6 tolerance. For example, 0 + 300 + 200 with a spacing of 500 gives level
            // 1.
            return MathLib.RoundToInt(MathLib.RoundBy((double)(StartElevation + BaseJackHeight + BaseNodeDistance), nodeOffset) / nodeOffset, 1e-6);
        }
        set
        {
            // Moves the start elevation by whole spacings instead of storing the level. Going from
            // level 1 to level 3 gives a delta of 2, which adds 2 × 500 to StartElevation.
            // SystemOptions must be non-null here, because the setter uses no null-conditional.
            var delta = value - StartNodeLevel;
            SystemOptions.GetVerticalOptions().StartElevation = StartElevation + (delta * NodeSpacing.Result());
        }
    }

    public static PlankType PlankType => SystemOptions?.DeckingOptions?.PlankType ?? AppSettings.Default.PlankType;

    public static FxValue PlankEdgeOffset => SystemOptions?.DeckingOptions?.EdgeOffset ?? AppSettings.Default.PlankEdgeOffset;

    public static FxValue WoodPlankMinOverhang => SystemOptions?.DeckingOptions?.WoodPlankMinOverhang ?? AppSettings.Default.WoodPlankMinOverhang;

    public static FxValue WoodPlankMaxOverhang => SystemOptions?.DeckingOptions?.WoodPlankMaxOverhang ?? AppSettings.Default.WoodPlankMaxOverhang;

    public static FxValue PlankWidth => SystemOptions?.DeckingOptions?.PlankWidth ?? AppSettings.Default.PlankWidth;

    public static GuardrailType GuardrailType => SystemOptions?.FallProtectionOptions?.GuardrailType ?? AppSettings.Default.GuardrailType;

    public static int NumGuardrails => SystemOptions?.FallProtectionOptions?.NumGuardrails ?? AppSettings.Default.NumGuardrails;

    public static ToeBoardType ToeBoardType => SystemOptions?.FallProtectionOptions?.ToeBoardType ?? AppSettings.Default.ToeBoardType;

    public static FxValue RunnerSize => SystemOptions?.RunnerOptions?.BaySize ?? AppSettings.Default.RunnerSize;

    public static FxValue BearerSize => SystemOptions?.BearerOptions?.BaySize ?? AppSettings.Default.BearerSize;

    public static FxValue BracketSize => SystemOptions?.BracketOptions?.BaySize ?? AppSettings.Default.BracketSize;

    public static FxValue OuterConnectorSize => SystemOptions?.BayLayoutOptions?.OuterConnector?.BaySize ?? AppSettings.Default.OuterConnectorSize;

    public static FxValue InnerConnectorSize => SystemOptions?.BayLayoutOptions?.InnerConnector?.BaySize ?? AppSettings.Default.InnerConnectorSize;

    public static FxValue MinConnectorSize => AppSettings.Default.MinConnectorSize;

    public static HorizontalTypes RunnerType => SystemOptions?.RunnerType ?? AppSettings.Default.RunnerType;

    public static HorizontalTypes BearerType => SystemOptions?.BearerType ?? AppSettings.Default.BearerType;

    public static HorizontalTypes BracketMaterialType => SystemOptions?.BracketType ?? AppSettings.Default.BracketType;

    public static HorizontalTypes GuardrailMaterialType => SystemOptions?.FallProtectionOptions?.GuardrailOptions?.MaterialType ?? AppSettings.Default.GuardrailMaterialType;

    public static bool IndependentToeBoards => SystemOptions?.IndependentToeBoards ?? AppSettings.Default.IndependentToeBoards;

    public static bool NoToeBoardsWithNetting => SystemOptions?.FallProtectionOptions?.NoToeBoardsWithNetting ?? AppSettings.Default.NoToeBoardsWithNetting;

    public static FxValue MinGuardrailGap => SystemOptions?.FallProtectionOptions?.MinGuardrailGap ?? (FxValue)AppSettings.Default.MinGuardrailGap;

    public static bool GuardGroundLevel => SystemOptions?.FallProtectionOptions?.GuardGroundLevel ?? AppSettings.Default.FallProtectionForGroundLevel;

    /// <summary>
    /// Has no AppSettings fallback; open levels are unguarded unless the options say otherwise.
    /// </summary>
    public static bool GuardOpenLevels => SystemOptions?.FallProtectionOptions?.GuardOpenLevels ?? false;

    public static bool PlankGroundLevel => SystemOptions?.FallProtectionOptions?.PlankGroundLevel ?? AppSettings.Default.PlankGroundLevel;

    public static FxValue FallProtectionMinHeight => SystemOptions?.FallProtectionOptions?.FallProtectionMinHeight ?? AppSettings.Default.FallProtectionMinHeight;

    public static FxValue UnitLiveLoad => SystemOptions?.LoadOptions?.UnitLiveLoad ?? AppSettings.Default.UnitLiveLoad;

    public static int UsableDeckLevels => SystemOptions?.LoadOptions?.UsableDecks ?? AppSettings.Default.UsableDeckLevels;

    public static CornerDeckShape CornerDeckShape => SystemOptions?.DeckingOptions?.CornerDeckType ?? AppSettings.Default.CornerDeckShape;

    public static LadderMaterial VerticalLadderMaterial => SystemOptions?.GetLadderOptions(LadderTypes.Vertical)?.MaterialType ?? AppSettings.Default.VerticalLadderMaterial;

    public static LadderMaterial InclinedLadderMaterial => SystemOptions?.GetLadderOptions(LadderTypes.Inclined)?.MaterialType ?? AppSettings.Default.InclinedLadderMaterial;

    public static LayoutSides InclinedLadderAccessSide => SystemOptions?.GetLadderOptions(LadderTypes.Inclined)?.ParentSide ?? AppSettings.Default.InclinedLadderSide;

    /// <summary>
    /// Reads the LadderOptions property directly, not GetLadderOptions by type.
    /// SaveLadderAccessOptions sets that property to the last saved ladder options.
    /// </summary>
    public static LayoutSides VerticalLadderAccessSide => SystemOptions?.LadderOptions?.ParentSide ?? AppSettings.Default.VerticalLadderSide;

    public static LadderConfig VerticalLadderConfig => SystemOptions?.LadderOptions?.LadderRunConfig ?? AppSettings.Default.VerticalLadderConfig;

    public static LadderConfig InclinedLadderConfig => SystemOptions?.GetLadderOptions(LadderTypes.Inclined)?.LadderRunConfig ?? AppSettings.Default.InclinedLadderConfig;

    public static FxValue LadderAboveDeckHeight => SystemOptions?.LadderOptions?.AboveDeckHeight ?? AppSettings.Default.LadderAboveDeckHeight;

    public static FxValue LadderDeckOffset => SystemOptions?.LadderOptions?.DeckStartOffset ?? AppSettings.Default.LadderStartOffset;

    public static FxValue LadderGroundOffset => SystemOptions?.LadderOptions?.GroundStartOffset ?? AppSettings.Default.LadderGroundOffset;

    public static FxValue InclinedLadderAngle => SystemOptions?.LadderOptions?.InclineAngle ?? AppSettings.Default.InclinedLadderAngle;

    public static FxValue LadderWidth => SystemOptions?.LadderOptions?.LadderWidth ?? AppSettings.Default.LadderWidth;

    public static OutsideLadderAccessTypes OutsideLadderAccessType => SystemOptions?.DeckAccessOptions?.OutsideAccessType ?? AppSettings.Default.OutsideLadderAccessType;

    public static InsideLadderAccessTypes InsideLadderAccessType => SystemOptions?.DeckAccessOptions?.InsideAccessType ?? AppSettings.Default.InsideLadderAccessType;

    public static FxValue OutsideLadderAccessSize => SystemOptions?.DeckAccessOptions?.OutsideAccessSize ?? AppSettings.Default.OutsideLadderAccessSize;

    public static FxValue InsideLadderAccessLength => SystemOptions?.DeckAccessOptions?.InsideAccessLength ?? AppSettings.Default.InsideLadderAccessSize;

    public static FxValue InsideLadderAccessWidth => SystemOptions?.DeckAccessOptions?.InsideAccessWidth ?? AppSettings.Default.InsideLadderAccessWidth;

    public static FxValue LadderCageSpacing => SystemOptions?.LadderOptions?.LadderCageSpacing ?? AppSettings.Default.LadderCageSpacing;

    public static FxValue LadderCageStartHeight => SystemOptions?.LadderOptions?.LadderCageStartHeight ?? AppSettings.Default.LadderCageStartHeight;

    public static BraceType BraceType => SystemOptions?.PlanBraceOptions?.BraceType ?? AppSettings.Default.BraceType;

    public static BraceType SupportBraceType => SystemOptions?.BayLayoutOptions?.BaseSupportBracing?.BraceType ?? AppSettings.Default.SupportBraceType;

    public static int FaceBraceSpacing => SystemOptions?.BracingOptions?.FaceBraceSpacing ?? AppSettings.Default.FaceBraceSpacing;

    public static bool VerticalBraceEndBays => SystemOptions?.BracingOptions?.FaceBraceAtEnd ?? AppSettings.Default.VerticalBraceEndBays;

    public static TieType TieType => SystemOptions?.TieOptions?.TieType ?? AppSettings.Default.TieType;

    /// <summary>
    /// With no tie option, the minimum spacing depends on the design standard: EN gives the string
    /// "15ft", any other standard gives "26ft", each converted to an FxValue.
    /// </summary>
    public static FxValue TiesMinVerticalSpacing => SystemOptions?.TieOptions?.MinVerticalSpacing ?? (FxValue)(DesignStandard == DesignStandard.EN ? "15ft" : "26ft");

    /// <summary>
    /// The fallback ratio is 3 for EN and 4 for other standards.
    /// </summary>
    public static double TiesStartHeightToBaseRatio => SystemOptions?.TieOptions?.HeightToBaseRatio ?? (DesignStandard == DesignStandard.EN ? 3 : 4);

    /// <summary>
    /// With no tie option, the tie spacing in levels is the minimum spacing divided by the level
    /// height, rounded up with a 1e-6 tolerance. For example, 26ft over a 6.5ft level gives exactly
    /// 4, and 15ft (4.572 m) over 2 m gives 3.
    /// </summary>
    public static int TiesVerticalSpacing => SystemOptions?.TieOptions?.VerticalSpacing ?? MathLib.Ceiling(TiesMinVerticalSpacing / LevelHeight, 1e-6);

    public static int TiesHorizontalSpacing => SystemOptions?.TieOptions?.HorizontalSpacing ?? AppSettings.Default.TieHorizontalSpacing;

    public static int StairTowerNumLevels => SystemOptions?.StairOptions?.NumLevels ?? AppSettings.Default.StairTowerNumLevels;

    /// <summary>
    /// Both stair guardrail counts read the same option and differ only in their AppSettings
    /// fallback.
    /// </summary>
    public static int StairNumGuardrails_FullBay => SystemOptions?.StairOptions?.NumStairGuardrails ?? AppSettings.Default.StairNumGuardrails_FullBay;

    public static int StairNumGuardrails_Compact => SystemOptions?.StairOptions?.NumStairGuardrails ?? AppSettings.Default.StairNumGuardrails_Compact;

    public static PlanBraceConfig PlanBraceConfig => SystemOptions?.PlanBraceOptions?.PlanBraceConfig ?? AppSettings.Default.PlanBraceConfig;

    /// <summary>
    /// The wall scaffold properties go through GetWallScaffoldLayoutOptions. On a cache miss, that
    /// call may load the system and attach default wall options to it.
    /// </summary>
    public static StructureCornerType WallScaffoldCornerType => GetWallScaffoldLayoutOptions()?.CornerType ?? AppSettings.Default.WallScaffoldCornerType;

    public static StructureCornerType WallScaffoldConnectorType => GetWallScaffoldLayoutOptions()?.ConnectorType ?? AppSettings.Default.WallScaffoldConnectorType;

    public static FxValue WallOffset => GetWallScaffoldLayoutOptions()?.WallOffset ?? AppSettings.Default.WallOffset;

    /// <summary>
    /// Falls back to the same app setting as the straight wall offset.
    /// </summary>
    public static FxValue CircularWallOffset => GetCircularScaffoldLayoutOptions()?.WallOffset ?? AppSettings.Default.WallOffset;

    public static FxValue MaxWallOffset => AppSettings.Default.MaxWallOffset;

    public static FxValue WallScaffTopOffset => GetWallScaffoldLayoutOptions()?.TopOffset ?? AppSettings.Default.ScaffoldTopOffset;

    /// <summary>
    /// The boiler fallbacks are fixed strings, and the metric or US variant is chosen by IsMetric
    /// at each read.
    /// </summary>
    public static FxValue BoilerLength => GetBoilerScaffoldLayoutOptions()?.BoilerOptions?.Length ?? (FxValue)(IsMetric ? "10m" : "30ft");

    public static FxValue BoilerWidth => GetBoilerScaffoldLayoutOptions()?.BoilerOptions?.Width ?? (FxValue)(IsMetric ? "10m" : "30ft");

    public static FxValue BoilerHeight => GetBoilerScaffoldLayoutOptions()?.BoilerOptions?.Height ?? (FxValue)(IsMetric ? "25m" : "80ft");

    public static FxValue BoilerSlopeAngle => GetBoilerScaffoldLayoutOptions()?.BoilerOptions?.SlopeAngle ?? (FxValue)"55deg";

    public static FxValue BoilerFlatSlopeAngle => GetBoilerScaffoldLayoutOptions()?.BoilerOptions?.FlatSlopeAngle ?? (FxValue)"10deg";

    public static FxValue BoilerNoseTopAngle => GetBoilerScaffoldLayoutOptions()?.BoilerOptions?.NoseTopAngle ?? (FxValue)"30deg";

    public static FxValue BoilerNoseStartHeight => GetBoilerScaffoldLayoutOptions()?.BoilerOptions?.NoseStartHeight ?? (FxValue)(IsMetric ? "16m" : "50ft");

    public static FxValue BoilerNoseDepth => GetBoilerScaffoldLayoutOptions()?.BoilerOptions?.NoseDepth ?? (FxValue)(IsMetric ? "3m" : "10ft");

    public static FxValue BoilerBaseBeamSize => GetBoilerScaffoldLayoutOptions()?.BoilerOptions?.BaseBeamSize ?? (FxValue)(IsMetric ? "2m" : "79in");

    public static FxValue BoilerThroatOpening => GetBoilerScaffoldLayoutOptions()?.BoilerOptions?.ThroatOpening ?? (FxValue)(IsMetric ? "1.2m" : "4ft");

    public static FxValue BoilerThroatHeaderSize => GetBoilerScaffoldLayoutOptions()?.BoilerOptions?.ThroatHeaderSize ?? (FxValue)(IsMetric ? "1.5m" : "57in");

    /// <summary>
    /// Defaults to the resolved runner size, so the throat headers follow the runner bay size.
    /// </summary>
    public static FxValue BoilerThroatHeaderSpacing => GetBoilerScaffoldLayoutOptions()?.BoilerOptions?.ThroatHeaderSpacing ?? RunnerSize;

    /// <summary>
    /// Root of every fallback chain above: the database context's options first, then the app
    /// default system's options. It is null only if both are null.
    /// </summary>
    public static SystemOptions SystemOptions => DbContextManager.Default.SystemOptions ?? AppSystemOptions;

    public static UnitSystem UnitSystem => SystemOptions?.UnitOptions?.UnitSystem ?? DbContextManager.Default.UnitSystem;

    public static bool IsMetric => UnitSystem == UnitSystem.Metric;

    /// <summary>
    /// Reads the default system's metric unit options once it is loaded, and otherwise the built-in
    /// metric defaults. USUnitOptions does the same for US units.
    /// </summary>
    public static UnitOptions MetricUnitOptions => _defaultSystem?.GetMetricUnitOptions() ?? UnitOptions.GetDefaults(UnitSystem.Metric);

    public static UnitOptions USUnitOptions => _defaultSystem?.GetUSUnitOptions() ?? UnitOptions.GetDefaults(UnitSystem.US);

    /// <summary>
    /// Lazily loads the default system the first time, or whenever it has no entity. It then
    /// returns its options, or null if loading left no system.
    /// </summary>
    public static SystemOptions AppSystemOptions
    {
        get
        {
            if (_defaultSystem?.Entity == null)
                LoadDefaultSystemOptions();

            return _defaultSystem?.SystemOptions;
        }
    }

    /// <summary>
    /// The getter falls back to a manufacturer built from the resolved SystemType and Manufacturer.
    /// The setter only changes the in-memory app options and ignores a null value or missing
    /// options; SaveDefaultOptions persists the change.
    /// </summary>
    public static SystemManufacturer DefaultSystem
    {
        get => AppSystemOptions?.SystemManufacturer ?? new SystemManufacturer(SystemType, Manufacturer);
        set
        {
            if (AppSystemOptions != null && value != null)
            {
                AppSystemOptions.SystemType = value.SystemType;
                AppSystemOptions.Manufacturer = value.Manufacturer;
            }
        }
    }

    /// <summary>
    /// Order matters: the cache is emptied first, the default system is loaded or created next, and
    /// its unit options must exist before DisplayUnits is configured from them.
    /// </summary>
    public static void LoadDefaultSystemOptions()
    {
        systemsDict = new Dictionary<SystemManufacturer, ScaffoldSystem>();
        _defaultSystem = new ScaffoldSystem();
        _defaultSystem.LoadDefault();

        if (_defaultSystem.IsNew) // Entity is never null: an unfound system leaves an empty one
        {
            // Adds the default system to the master database and loads it again, so the system
            // used afterwards is the stored one.
            MasterDbHelper.AddDefaultScaffoldSystem();
            _defaultSystem.LoadDefault();
        }

        if (_defaultSystem.SystemOptions.UnitOptions == null)
        {
            // Default systems without unit options get the metric defaults, saved at once so the
            // next load finds them.
            _defaultSystem.SystemOptions.UnitOptions = UnitOptions.GetDefaults(UnitSystem.Metric);
            _defaultSystem.Save();
        }

        // Must come after the unit option step, because MetricUnitOptions and USUnitOptions read
        // _defaultSystem and need its unit options set.
        DisplayUnits.SetDefaultDisplayUnits(UnitSystem.Metric, MetricUnitOptions.GetDisplayUnits());
        DisplayUnits.SetDefaultDisplaySmallUnits(UnitSystem.Metric, MetricUnitOptions.GetDisplaySmallUnits());
        DisplayUnits.SetDefaultDisplayUnits(UnitSystem.US, USUnitOptions.GetDisplayUnits());
        DisplayUnits.SetDefaultDisplaySmallUnits(UnitSystem.US, USUnitOptions.GetDisplaySmallUnits());

        // Display unit lookups are bound to this system's UnitOptions instance. Replacing that
        // instance later leaves these delegates pointing at the old one.
        DisplayUnits.DisplayUnitFunc = _defaultSystem.SystemOptions.UnitOptions.GetDisplayUnit;
        DisplayUnits.DisplaySmallUnitFunc = _defaultSystem.SystemOptions.UnitOptions.GetDisplaySmallUnit;

        // Display unit changes are written back into the app options. AppSystemOptions does not
        // reload here, because LoadDefault leaves the system with an entity.
        DisplayUnits.DisplayUnitChanged += AppSystemOptions.UnitOptions.SetDisplayUnit;
        DisplayUnits.DisplaySmallUnitChanged += AppSystemOptions.UnitOptions.SetDisplaySmallUnit;
    }

    /// <summary>
    /// Requires the default system to be loaded first, directly or through AppSystemOptions; before
    /// that, _defaultSystem is null.
    /// </summary>
    public static void SaveDefaultOptions() => _defaultSystem.Save();

    /// <summary>
    /// Lookup order: an exact key match first. For an empty or generic manufacturer, any cached
    /// generic entry of the same system type is tried next. Otherwise the system is loaded and
    /// cached under the requested key. A cached null is returned as null.
    /// </summary>
    public static ScaffoldSystem GetScaffoldSystem(SystemManufacturer system)
    {
        if (!systemsDict.IsNullOrEmpty())
        {
            if (systemsDict.ContainsKey(system))
            {
                return systemsDict[system];
            }
            else if (system.Manufacturer.IsNullOrEmpty() || system.IsGeneric())
            {
                // When no generic entry matches, FirstOrDefault yields a default pair whose Value
                // is null, which sends the code on to loading below.
                var sys = systemsDict.FirstOrDefault(x => x.Key.IsGeneric() && x.Key.SystemType == system.SystemType).Value;
                return sys ?? (systemsDict[system] = ScaffoldSystem.GetScaffoldSystem(system));
            }
        }

        // Also reached when the cache is empty, so the first lookup after LoadDefaultSystemOptions
        // always loads from the database.
        return systemsDict[system] = ScaffoldSystem.GetScaffoldSystem(system);
    }

    /// <summary>
    /// Uses the exact key only, without the generic matching of GetScaffoldSystem. It stores the
    /// CreateFrom result rather than the caller's instance, then saves the system.
    /// </summary>
    public static void SaveWallScaffoldSystemOptions(SystemOptions options, SystemManufacturer system)
    {
        if (!systemsDict.ContainsKey(system))
        {
            systemsDict[system] = ScaffoldSystem.GetScaffoldSystem(system);
        }

        if (systemsDict[system] != null)
        {
            systemsDict[system].WallScaffoldSystemOptions = SystemOptions.CreateFrom(options);
            systemsDict[system].Save();
        }
    }

    /// <summary>
    /// On a miss, builds wall options from the current SystemOptions, the wall layout defaults for
    /// the system type and default side options. It attaches them to the cached system without
    /// saving, so they are lost unless something saves that system later.
    /// </summary>
    public static SystemOptions GetWallScaffoldSystemOptions(SystemManufacturer system)
    {
        if (!systemsDict.ContainsKey(system))
        {
            systemsDict[system] = ScaffoldSystem.GetScaffoldSystem(system);
        }

        var options = systemsDict.GetValueOrDefault(system)?.WallScaffoldSystemOptions;
        if (options == null)
        {
            options = SystemOptions.CreateFrom(SystemOptions);
            options.BayLayoutOptions = BayLayoutOptions.DefaultWallScaffoldLayoutOptions(system.SystemType);

            if (options.SideOptions == null)
                options.SideOptions = SideOptions.DefaultOptions();

            if (systemsDict[system] != null)
                systemsDict[system].WallScaffoldSystemOptions = options;
        }

        return options;
    }

    /// <summary>
    /// Builds the options from the master database's factory options for the system type plus wall
    /// layout defaults. The result is neither cached nor saved.
    /// </summary>
    public static SystemOptions GetWallScaffoldFactoryOptions(SystemManufacturer system)
    {
        var options = SystemOptions.CreateFrom(MasterDbHelper.GetFactorySystemOptions(system.SystemType));
        options.BayLayoutOptions = BayLayoutOptions.DefaultWallScaffoldLayoutOptions(system.SystemType);

        if (options.SideOptions == null)
            options.SideOptions = SideOptions.DefaultOptions();

        return options;
    }

    public static BayLayoutOptions GetWallScaffoldLayoutOptions(SystemManufacturer system) => GetWallScaffoldSystemOptions(system)?.BayLayoutOptions;

    /// <summary>
    /// Prefers the active document's wall options. Otherwise it looks up the system named by the
    /// current SystemOptions, which must then be non-null.
    /// </summary>
    public static SystemOptions GetWallScaffoldSystemOptions() => DbContextManager.Default.ActiveDocument?.ScaffoldSystem?.WallScaffoldSystemOptions ?? GetWallScaffoldSystemOptions(SystemOptions.SystemManufacturer);

    public static BayLayoutOptions GetWallScaffoldLayoutOptions() => GetWallScaffoldSystemOptions()?.BayLayoutOptions;

    /// <summary>
    /// Same flow as the wall scaffold saver, applied to the circular options slot.
    /// </summary>
    public static void SaveCircularScaffoldSystemOptions(SystemOptions options, SystemManufacturer system)
    {
        if (!systemsDict.ContainsKey(system))
        {
            systemsDict[system] = ScaffoldSystem.GetScaffoldSystem(system);
        }

        if (systemsDict[system] != null)
        {
            systemsDict[system].CircularScaffoldSystemOptions = SystemOptions.CreateFrom(options);
            systemsDict[system].Save();
        }
    }

    /// <summary>
    /// Like the wall getter, but with circular layout defaults, and the bay layout's circular
    /// options are read before returning.
    /// </summary>
    public static SystemOptions GetCircularScaffoldSystemOptions(SystemManufacturer system)
    {
        if (!systemsDict.ContainsKey(system))
        {
            systemsDict[system] = ScaffoldSystem.GetScaffoldSystem(system);
        }

        var options = systemsDict.GetValueOrDefault(system)?.CircularScaffoldSystemOptions;
        if (options == null)
        {
            options = SystemOptions.CreateFrom(SystemOptions);
            options.BayLayoutOptions = BayLayoutOptions.DefaultCircularScaffoldLayoutOptions(system.SystemType);

            if (options.SideOptions == null)
                options.SideOptions = SideOptions.DefaultOptions();

            if (systemsDict[system] != null)
                systemsDict[system].CircularScaffoldSystemOptions = options;
        }

        options.GetBayLayoutOptions().GetCircularLayoutOptions();
        return options;
    }

    public static SystemOptions GetCircularScaffoldFactoryOptions(SystemManufacturer system)
    {
        var options = SystemOptions.CreateFrom(MasterDbHelper.GetFactorySystemOptions(system.SystemType));
        options.BayLayoutOptions = BayLayoutOptions.DefaultCircularScaffoldLayoutOptions(system.SystemType);

        if (options.SideOptions == null)
            options.SideOptions = SideOptions.DefaultOptions();

        return options;
    }

    public static BayLayoutOptions GetCircularScaffoldLayoutOptions(SystemManufacturer system) => GetCircularScaffoldSystemOptions(system)?.BayLayoutOptions;

    public static SystemOptions GetCircularScaffoldSystemOptions() => DbContextManager.Default.ActiveDocument?.ScaffoldSystem?.CircularScaffoldSystemOptions ?? GetCircularScaffoldSystemOptions(SystemOptions.SystemManufacturer);

    public static BayLayoutOptions GetCircularScaffoldLayoutOptions() => GetCircularScaffoldSystemOptions()?.BayLayoutOptions;

    /// <summary>
    /// Stores the options through SetLadderOptions and also as the LadderOptions property, then
    /// saves the system.
    /// </summary>
    public static void SaveLadderAccessOptions(LadderOptions options, SystemManufacturer system)
    {
        if (!systemsDict.ContainsKey(system))
        {
            systemsDict[system] = ScaffoldSystem.GetScaffoldSystem(system);
        }

        if (systemsDict[system] != null)
        {
            systemsDict[system].SystemOptions?.SetLadderOptions(options);
            systemsDict[system].SystemOptions.LadderOptions = options;
            systemsDict[system].Save();
        }
    }

    /// <summary>
    /// Tries the cached system's ladder options for the type first, then the current SystemOptions.
    /// A null ladder type is passed on to GetLadderOptions unchanged. The caller receives the
    /// CreateFrom result, not the stored object.
    /// </summary>
    public static LadderOptions GetLadderAccessOptions(SystemManufacturer system, LadderTypes? ladderType = null)
    {
        if (!systemsDict.ContainsKey(system))
        {
            systemsDict[system] = ScaffoldSystem.GetScaffoldSystem(system);
        }

        var options = systemsDict
            .GetValueOrDefault(system)?.SystemOptions?.GetLadderOptions(ladderType);

        if (options == null)
            options = SystemOptions?.GetLadderOptions(ladderType);

        return LadderOptions.CreateFrom(options);
    }

    /// <summary>
    /// Falls back to the built-in ladder defaults for the type when the factory options have none.
    /// </summary>
    public static LadderOptions GetLadderAccessFactoryOptions(SystemManufacturer system, LadderTypes? ladderType = null)
    {
        var options = SystemOptions.CreateFrom(MasterDbHelper.GetFactorySystemOptions(system.SystemType));
        return LadderOptions.CreateFrom(options?.GetLadderOptions(ladderType) ?? LadderOptions.GetDefaultLadderOptions(ladderType));
    }

    /// <summary>
    /// Unlike the overload above, this returns the stored ladder options object itself, without
    /// CreateFrom.
    /// </summary>
    public static LadderOptions GetLadderAccessOptions(LadderTypes? ladderType = null) => DbContextManager.Default.ActiveDocument?.ScaffoldSystem?.SystemOptions?.GetLadderOptions(ladderType) ?? SystemOptions?.GetLadderOptions(ladderType);

    /// <summary>
    /// Goes through GetScaffoldSystem, so an empty or generic manufacturer can resolve to a cached
    /// generic entry. The wall, circular and boiler savers use the exact key instead.
    /// </summary>
    public static void SaveStairTowerSystemOptions(SystemOptions options, SystemManufacturer system)
    {
        var systemData = GetScaffoldSystem(system);
        if (systemData != null)
        {
            systemData.StairTowerSystemOptions = SystemOptions.CreateFrom(options);
            systemData.Save();
        }
    }

    /// <summary>
    /// On a miss, builds stair tower defaults from the current SystemOptions and, unlike the wall,
    /// circular and boiler getters, saves them to the system at once.
    /// </summary>
    public static SystemOptions GetStairTowerSystemOptions(SystemManufacturer system)
    {
        var systemData = GetScaffoldSystem(system);
        var options = systemData?.StairTowerSystemOptions;
        if (options == null)
        {
            options = SystemOptions.CreateFrom(SystemOptions);
            options.BayLayoutOptions = BayLayoutOptions.DefaultStairTowerOptions(system.SystemType);

            if (options.SideOptions == null)
                options.SideOptions = SideOptions.DefaultOptions();

            if (systemData != null)
            {
                systemData.StairTowerSystemOptions = options;
                systemData.Save();
            }
        }

        return options;
    }

    public static SystemOptions GetStairTowerFactoryOptions(SystemManufacturer system)
    {
        var options = SystemOptions.CreateFrom(MasterDbHelper.GetFactorySystemOptions(system.SystemType));
        options.BayLayoutOptions = BayLayoutOptions.DefaultStairTowerOptions(system.SystemType);

        if (options.SideOptions == null)
            options.SideOptions = SideOptions.DefaultOptions();

        return options;
    }

    public static BayLayoutOptions GetStairTowerLayoutOptions(SystemManufacturer system) => GetStairTowerSystemOptions(system)?.BayLayoutOptions;

    public static SystemOptions GetStairTowerSystemOptions() => DbContextManager.Default.ActiveDocument?.ScaffoldSystem?.StairTowerSystemOptions ?? GetStairTowerSystemOptions(SystemOptions.SystemManufacturer);

    public static BayLayoutOptions GetStairTowerLayoutOptions() => GetStairTowerSystemOptions()?.BayLayoutOptions;

    /// <summary>
    /// Same flow as the wall scaffold saver, applied to the boiler options slot.
    /// </summary>
    public static void SaveBoilerScaffoldSystemOptions(SystemOptions options, SystemManufacturer system)
    {
        if (!systemsDict.ContainsKey(system))
        {
            systemsDict[system] = ScaffoldSystem.GetScaffoldSystem(system);
        }

        if (systemsDict[system] != null)
        {
            systemsDict[system].BoilerScaffoldSystemOptions = SystemOptions.CreateFrom(options);
            systemsDict[system].Save();
        }
    }

    /// <summary>
    /// Like the wall getter, but with boiler layout defaults. Boiler tie defaults are also added
    /// when the copied options have no tie options.
    /// </summary>
    public static SystemOptions GetBoilerScaffoldSystemOptions(SystemManufacturer system)
    {
        if (!systemsDict.ContainsKey(system))
        {
            systemsDict[system] = ScaffoldSystem.GetScaffoldSystem(system);
        }

        var options = systemsDict.GetValueOrDefault(system)?.BoilerScaffoldSystemOptions;
        if (options == null)
        {
            options = SystemOptions.CreateFrom(SystemOptions);
            options.BayLayoutOptions = BayLayoutOptions.DefaultBoilerScaffoldLayoutOptions(system.SystemType);

            if (options.SideOptions == null)
                options.SideOptions = SideOptions.DefaultOptions();

            if (options.TieOptions == null)
                options.TieOptions = TieOptions.DefaultBoilerTieOptions();

            if (systemsDict[system] != null)
                systemsDict[system].BoilerScaffoldSystemOptions = options;
        }

        options.GetBayLayoutOptions().GetBoilerOptions();
        return options;
    }

    public static SystemOptions GetBoilerScaffoldFactoryOptions(SystemManufacturer system)
    {
        var options = SystemOptions.CreateFrom(MasterDbHelper.GetFactorySystemOptions(system.SystemType));
        options.BayLayoutOptions = BayLayoutOptions.DefaultBoilerScaffoldLayoutOptions(system.SystemType);

        if (options.SideOptions == null)
            options.SideOptions = SideOptions.DefaultOptions();

        return options;
    }

    public static SystemOptions GetBoilerScaffoldSystemOptions() => DbContextManager.Default.ActiveDocument?.ScaffoldSystem?.BoilerScaffoldSystemOptions ?? GetBoilerScaffoldSystemOptions(SystemOptions.SystemManufacturer);

    public static BayLayoutOptions GetBoilerScaffoldLayoutOptions() => GetBoilerScaffoldSystemOptions()?.BayLayoutOptions;

    /// <summary>
    /// Sets the base unit for each unit type: millimetres for length, radians for angle, and so on.
    /// These base units differ from the metric and US display units set in
    /// LoadDefaultSystemOptions.
    /// </summary>
    public static void InitInternalUnits()
    {
        UnitsHelper.SetBaseUnits(new Dictionary<UnitType, string>()
        {
            { UnitType.Length, "mm" },
            { UnitType.Angle, "rad" },
            { UnitType.Area, "mm2" },
            { UnitType.Volume, "mm3" },
            { UnitType.Mass, "kg" },
            { UnitType.Force, "N" },
            { UnitType.Power, "W" },
            { UnitType.Pressure, "Pa" },
            { UnitType.Temperature, "°C" },
            { UnitType.Time, "min" },
        });
    }

    /// <summary>
    /// A null manufacturer or SystemTypes.None means the app defaults. Otherwise the lookup tries
    /// the specific system, then its generic counterpart, then the app defaults.
    /// </summary>
    public static SystemOptions GetSystemOptions(SystemManufacturer system)
    {
        if (system == null || system.SystemType == SystemTypes.None)
        {
            return AppSystemOptions;
        }
        return (GetScaffoldSystem(system)?.SystemOptions) ?? (GetScaffoldSystem(system.ToGeneric())?.SystemOptions) ?? AppSystemOptions;
    }

    /// <summary>
    /// Mirrors GetSystemOptions' lookup order. If neither the specific nor the generic system is
    /// found, it returns without saving anything.
    /// </summary>
    public static void SaveSystemOptions(SystemManufacturer system)
    {
        if (system == null || system.SystemType == SystemTypes.None)
        {
            SaveDefaultOptions();
        }
        else
        {
            var sys = GetScaffoldSystem(system) ?? GetScaffoldSystem(system.ToGeneric());
            if (sys == null)
                return;

            sys.Save();
        }
    }

    /// <summary>
    /// Clears only the plank edge offset cache; the scaffold system cache is untouched.
    /// </summary>
    public static void ResetSettings() => plankEdgeOffsets.Clear();

    /// <summary>
    /// Computes the offset on the first request per type and caches the number. For example, the
    /// first Wood request reads the wood offset from the decking options, and later Wood requests
    /// reuse that number.
    /// </summary>
    public static double GetPlankEdgeOffset(PlankType plankType)
    {
        if (!plankEdgeOffsets.ContainsKey(plankType))
        {
            plankEdgeOffsets[plankType] = GetPlankEdgeOffsetValue(plankType).Result(0);
        }

        return plankEdgeOffsets.GetValueOrDefault(plankType, (double)AppSettings.Default.PlankEdgeOffset);
    }

    /// <summary>
    /// Steel, SteelOffset and any unlisted type use the general edge offset option. The other types
    /// ask DeckingOptions per type, and each has the AppSettings fallback written beside it.
    /// </summary>
    private static FxValue GetPlankEdgeOffsetValue(PlankType plankType) => plankType switch
    {
        PlankType.Steel => SystemOptions?.DeckingOptions?.EdgeOffset ?? AppSettings.Default.PlankEdgeOffset,
        PlankType.SteelOffset => SystemOptions?.DeckingOptions?.EdgeOffset ?? AppSettings.Default.PlankEdgeOffset,
        PlankType.Wood => SystemOptions?.DeckingOptions?.GetPlankEdgeOffset(PlankType.Wood) ?? AppSettings.Default.PlankEdgeOffset_Wood,
        PlankType.Aluminum => SystemOptions?.DeckingOptions?.GetPlankEdgeOffset(PlankType.Aluminum) ?? AppSettings.Default.PlankEdgeOffset_Steel,
        PlankType.AluminumFD => SystemOptions?.DeckingOptions?.GetPlankEdgeOffset(PlankType.AluminumFD) ?? AppSettings.Default.PlankEdgeOffset_Alum,
        PlankType.AluminumFDH => SystemOptions?.DeckingOptions?.GetPlankEdgeOffset(PlankType.AluminumFDH) ?? AppSettings.Default.PlankEdgeOffset_Alum,
        PlankType.LaminatedWood => SystemOptions?.DeckingOptions?.GetPlankEdgeOffset(PlankType.LaminatedWood) ?? AppSettings.Default.PlankEdgeOffset_Wood,
        PlankType.EFXWood => SystemOptions?.DeckingOptions?.GetPlankEdgeOffset(PlankType.EFXWood) ?? AppSettings.Default.PlankEdgeOffset_Alum,
        _ => SystemOptions?.DeckingOptions?.EdgeOffset ?? AppSettings.Default.PlankEdgeOffset,
    };

    /// <summary>
    /// Ringlock maps to Disc and Cuplock to Cup; every other system type, None included, maps to
    /// Ring.
    /// </summary>
    public static VerticalNodeTypes GetNodeType(SystemTypes sysType) => sysType switch
    {
        SystemTypes.Ringlock => VerticalNodeTypes.Disc,
        SystemTypes.Cuplock => VerticalNodeTypes.Cup,
        _ => VerticalNodeTypes.Ring,
    };

    /// <summary>
    /// Node types are tested as flags, Ring before Cup, so a value with both flags gets the ring
    /// diameter. Any other type uses the per-system diameter for the resolved SystemType, not the
    /// system the node type came from.
    /// </summary>
    public static FxValue GetNodeDiameter(VerticalNodeTypes nodeType)
    {
        if (nodeType.HasFlag(VerticalNodeTypes.Ring))
            return AppSettings.Default.RingNodeDia;
        else if (nodeType.HasFlag(VerticalNodeTypes.Cup))
            return AppSettings.Default.CupNodeDia;

        return AppSettings.Default.GetNodeDiameter(SystemType);
    }
}
