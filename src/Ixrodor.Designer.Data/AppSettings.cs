/*
 * Holds the designer's user settings as one shared instance that is read from and written to a
 * JSON file in the user's application-data folder. The Default getter creates an instance whose
 * constructor sets the static IsMetric flag from the current region, then calls Load, which
 * replaces the shared instance with the file's contents or writes a new file of defaults. Save,
 * ResetAll and ResetToDefault all work on that shared static instance, not on the instance they
 * are called on. Many sizes are stored as a private metric and US pair, and a JSON-ignored public
 * property picks one by IsMetric. The product version is read from file metadata and cached
 * separately.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;

namespace Ixrodor.Designer
{
    /// <summary>
    /// Every setting has a property initializer, so an instance built from JSON that lacks a key
    /// keeps the default. ResetToDefault relies on this.
    /// </summary>
    public class AppSettings
    {
        //backing fields
        private static string _settingsFileName = "appsettings.json";
        /// <summary>
        /// Current settings file format version. Load compares the stored FileVersion against it,
        /// so it must parse as a System.Version with at least a major and minor part.
        /// </summary>
        private static string _fileVersion = "1.1";

        /// <summary>
        /// New instances start at the current format version. An instance loaded from a file holds
        /// whatever version the file stored, until Load upgrades it.
        /// </summary>
        public string FileVersion { get; set; } = _fileVersion;

        /// <summary>
        /// The single shared instance. Default fills it lazily, and Load and ResetToDefault replace
        /// it with a new object, so a reference taken earlier from Default may hold old values
        /// afterwards.
        /// </summary>
        private static AppSettings _appSettings = null;
        /// <summary>
        /// Cached by ProductVersion on first read. It stays null until then, or until a caller
        /// assigns it.
        /// </summary>
        private static Version _productVersion = null;

        //exposed static properties
        public static readonly string AppCodeName = "Goose";
        /// <summary>
        /// Not used anywhere in this class.
        /// </summary>
        public static readonly string UpgradeBaseVersion = "6.4";
        public static readonly string ProductTitle = "Ixrodor Designer 2023";
        public static readonly string ProductName = "Ixrodor Designer";

        //implemented properties
        public static string SettingsFolderPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "Avontus", "Designer");
        /// <summary>
        /// Private, so callers reach settings through Default. Each construction overwrites the
        /// static IsMetric with the current region's measurement system, including the throwaway
        /// instance Default creates before loading.
        /// </summary>
        private AppSettings()
        {
            IsMetric = RegionInfo.CurrentRegion.IsMetric; 
        }

        /// <summary>
        /// Static, so it is not written to the settings file and is shared by every instance. All
        /// the metric/US switching properties below read it at call time, so changing it
        /// immediately changes what they return.
        /// </summary>
        public static bool IsMetric { get; set; }
        /// <summary>
        /// Computed on each access, so assigning SettingsFolderPath redirects every later Load,
        /// Save and ResetAll.
        /// </summary>
        public static string SettingsFilePath => Path.Combine(SettingsFolderPath, _settingsFileName);
        /// <summary>
        /// Lazy accessor for the shared instance. The new AppSettings is only used to run Load.
        /// Load assigns _appSettings itself, so what is returned is the loaded or freshly saved
        /// instance, not the one constructed here.
        /// </summary>
        public static AppSettings Default
        {
            get
            {
                if (_appSettings == null)
                {
                    _appSettings = new AppSettings();
                    _appSettings.Load();
                }
                return _appSettings;
            }
        }


        /// <summary>
        /// Found once and cached. Setting it overrides the cached value, and later reads never
        /// touch the files.
        /// </summary>
        public static Version ProductVersion
        {
            get
            {
                if (_productVersion == null)
                {
                    // Location of the assembly holding this class, used both to find its folder
                    // and as the fallback version source.
                    var assemblyPath = Assembly.GetExecutingAssembly()
                        .Location;

                    LogMan.Logger.Info($"Assembly path: {assemblyPath}");

                    // Looks for the executable next to this assembly, so the version reflects the
                    // application binary when both are in one folder.
                    var scaffoldDesignerExePath = Path.Combine(
                        Path.GetDirectoryName(assemblyPath),
                        $"ScaffoldDesigner.exe").Trim();

                    // If the executable exists its file version wins. Otherwise the assembly's own
                    // file version is parsed instead.
                    if (File.Exists(scaffoldDesignerExePath))
                    {
                        _productVersion = new Version(FileVersionInfo
                            .GetVersionInfo(scaffoldDesignerExePath).FileVersion);
                    }
                    else
                    {
                        _productVersion = new Version(FileVersionInfo
                            .GetVersionInfo(assemblyPath).FileVersion);
                    }
                }

                return _productVersion;
            }
            // Lets callers replace the cached version; assigning null makes the next read look it
            // up again.
            set => _productVersion = value;
        }

        //section: methods - instance

        public void Load()
        {
            // With no file, the else branch creates one from defaults, so after Load a settings
            // file always exists on disk unless writing fails.
            if (File.Exists(SettingsFilePath))
            {
                string jsonString = File.ReadAllText(SettingsFilePath);
                var settings = GetJsonSettings();

                // Deserializes with the same serializer settings Save uses, so enums, $type names
                // and the custom converters round-trip.
                _appSettings = jsonString.Deserialize<AppSettings>(settings);

                // Example: a file holding "1.0" compares below "1.1", so its version is raised and
                // the file rewritten; "1.1" or "1.2" is left as is. Save writes _appSettings,
                // which is the just-loaded instance.
                if (new Version(_appSettings.FileVersion) < new Version(_fileVersion))
                {
                    _appSettings.FileVersion = _fileVersion;
                    Save();
                }
            }
            else
            {
                //save the default items
                _appSettings = new AppSettings();
                // Persists the defaults so the next Load finds a file.
                _appSettings.Save();
            }
        }
        /// <summary>
        /// Always serializes the shared _appSettings, whichever instance this is called on.
        /// </summary>
        public void Save()
        {
            var settings = GetJsonSettings();
            string jsonString = _appSettings.Serialize(settings);
            // Creates the folder path if it is missing; it does nothing when the folder already
            // exists.
            Directory.CreateDirectory(SettingsFolderPath);
            File.WriteAllText(SettingsFilePath, jsonString);
        }
        public void ResetAll()
        {
            // When no file exists nothing happens, and in-memory values are kept. Otherwise the
            // file is deleted and Load, finding no file, writes and installs a fresh default
            // instance.
            if (File.Exists(SettingsFilePath))
            {
                //delete the settings file on disk
                File.Delete(SettingsFilePath);

                //reload the current _appSettings instance, so that it uses all default values
                Load();
            }
        }
        /// <summary>
        /// Resets one setting in memory only; call Save to persist it. The name must match a JSON
        /// key, which is the property name. JSON-ignored selectors such as RunnerSize are not keys,
        /// so their stored pair such as RunnerSize_M must be named instead. An unknown name removes
        /// nothing and just round-trips the settings.
        /// </summary>
        public void ResetToDefault(string propertyName)
        {
            var settings = GetJsonSettings();
            // Serializes the current shared instance and parses it into an editable JSON object.
            var obj = JObject.Parse(_appSettings.Serialize(settings));
            // Drops the key so deserialization leaves that property at its initializer default.
            obj.Remove(propertyName);
            // Replaces the shared instance with a new object instead of changing the old one in
            // place.
            _appSettings = obj.ToString().Deserialize<AppSettings>(settings);
        }

        /// <summary>
        /// Builds the serializer settings used by Load, Save and ResetToDefault. The indented
        /// output keeps the file readable. With TypeNameHandling.Auto a $type entry is written only
        /// where a value's runtime type differs from its declared type. StringEnumConverter stores
        /// enums by name, so a renamed enum member would no longer load.
        /// </summary>
        private static JsonSerializerSettings GetJsonSettings()
        {
            return new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                TypeNameHandling = TypeNameHandling.Auto,
                Converters =
                {
                    new StringEnumConverter(),
                    new FxValueStringConverter(),
                    new ObjectIdConverter(),
                }
            };
        }

        /// <summary>
        /// SystemTypes.Ring gets RingNodeDia; every other system type gets CupNodeDia.
        /// </summary>
        public FxValue GetNodeDiameter(SystemTypes systemType)
        {
            return systemType == SystemTypes.Ring ? RingNodeDia : CupNodeDia;
        }

        /// <summary>
        /// Not serialized; picks the metric or US base jack height by IsMetric at each read. The
        /// same pattern is used for every JSON-ignored size below.
        /// </summary>
        [JsonIgnore]
        public FxValue BaseJackHeight
            => IsMetric ? BaseJackHeight_M : BaseJackHeight_U;

        [JsonIgnore]
        public FxValue TopJackHeight
            => IsMetric ? TopJackHeight_M : TopJackHeight_U;
        //*******************************************************************************************************************************
        //structure/tie settings
        //zone: definitions
        public SystemTypes SystemType { get; set; }
        /// <summary>
        /// Like the other enum settings without an initializer, this defaults to the enum's zero
        /// value.
        /// </summary>
        public HeaderType HeaderType { get; set; }
        public DesignStandard DesignStandard { get; set; } = DesignStandard.Osha;
        public BracketConfig BracketConfig { get; set; } = BracketConfig.Outside;
        /// <summary>
        /// Size values are given as text with a unit and cast to FxValue, so metric and US units
        /// can be mixed in one group, as in NodeSpacing in millimetres beside RingNodeDia in
        /// inches.
        /// </summary>
        public FxValue NodeSpacing { get; set; } = (FxValue)"500 mm";
        public FxValue LevelHeight { get; set; } = (FxValue)"2m";
        public FxValue TopNodeDistance { get; set; } = (FxValue)"400 mm";
        public FxValue BaseNodeDistance { get; set; } = (FxValue)"100 mm";
        public FxValue RingNodeDia { get; set; } = (FxValue)"5 in";
        public FxValue CupNodeDia { get; set; } = (FxValue)"3 in";
        public int NodesPerLevel { get; set; } = 4;
        /// <summary>
        /// Private pair members are serialized only because of JsonProperty. Both the metric and US
        /// value are stored, so switching IsMetric keeps each one's own setting.
        /// </summary>
        [JsonProperty]
        private FxValue BaseJackHeight_M { get; set; } = (FxValue)"300 mm";
        [JsonProperty]
        private FxValue BaseJackHeight_U { get; set; } = (FxValue)"1 ft";
        [JsonProperty]
        private FxValue TopJackHeight_M { get; set; } = (FxValue)"300 mm";
        [JsonProperty]
        private FxValue TopJackHeight_U { get; set; } = (FxValue)"1 ft";
        /// <summary>
        /// Unlike the paired values, these sizes have one stored value that is used whatever
        /// IsMetric says.
        /// </summary>
        public FxValue JackMinHeight { get; set; } = (FxValue)"3 in";
        public FxValue JackMaxHeight { get; set; } = (FxValue)"1 m";
        public FxValue StartElevation { get; set; } = (FxValue)"0";
        public FxValue VerticalDefaultSize { get; set; } = (FxValue)"3 m";
        public FxValue VerticalStartSize { get; set; } = (FxValue)"3 m";
        public FxValue VerticalPinHeight { get; set; } = (FxValue)"6 in";
        public int NumSillBoards { get; set; } = 1;
        public bool UseBaseCollar { get; set; } = true;
        public JackType BaseJackType { get; set; } = JackType.Standard;
        public FxValue MinLegDist { get; set; } = (FxValue)"50 mm";
        public FxValue LedgerEndOffset { get; set; } = (FxValue)"1.5 in";
        public FxValue TubeDia { get; set; } = (FxValue)"1.9 in";
        public FxValue CasterSize { get; set; } = (FxValue)"12 in";
        public FxValue BraceMinBaySize { get; set; } = (FxValue)"0.5 m";
        public TieType TieType { get; set; } = TieType.Tube;
        public int TieHorizontalSpacing { get; set; } = 3;
        public int FaceBraceSpacing { get; set; } = 3;
        public BraceType BraceType { get; set; } = BraceType.Diagonal;
        public BraceType SupportBraceType { get; set; } = BraceType.Tube;
        public PlanBraceConfig PlanBraceConfig { get; set; } = PlanBraceConfig.Alternate;
        public bool VerticalBraceEndBays { get; set; } = true;
        //*******************************************************************************************************************************

        //*******************************************************************************************************************************
        //horizontal framing settings
        //zone: definitions
        //size - metric/US dependent values
        [JsonIgnore]
        public FxValue RunnerSize => IsMetric ? RunnerSize_M : RunnerSize_U;
        /// <summary>
        /// Example: with IsMetric true BearerSize returns "1.25 m"; with it false, "4 ft".
        /// </summary>
        [JsonIgnore]
        public FxValue BearerSize => IsMetric ? BearerSize_M : BearerSize_U;
        [JsonIgnore]
        public FxValue BracketSize => IsMetric ? BracketSize_M : BracketSize_U;
        [JsonIgnore]
        public FxValue OuterConnectorSize => IsMetric ? OuterConnectorSize_M : OuterConnectorSize_U;
        [JsonIgnore]
        public FxValue InnerConnectorSize => IsMetric ? InnerConnectorSize_M : InnerConnectorSize_U;
        [JsonIgnore]
        public FxValue MinConnectorSize => IsMetric ? MinConnectorSize_M : MinConnectorSize_U;
        /// <summary>
        /// Stored metric value behind RunnerSize; ResetToDefault must be given this name, not
        /// RunnerSize.
        /// </summary>
        [JsonProperty]
        private FxValue RunnerSize_M { get; set; } = (FxValue)"2.5 m";
        [JsonProperty]
        private FxValue RunnerSize_U { get; set; } = (FxValue)"8 ft";
        [JsonProperty]
        private FxValue BearerSize_M { get; set; } = (FxValue)"1.25 m";
        [JsonProperty]
        private FxValue BearerSize_U { get; set; } = (FxValue)"4 ft";
        [JsonProperty]
        private FxValue BracketSize_M { get; set; } = (FxValue)"1 m";
        [JsonProperty]
        private FxValue BracketSize_U { get; set; } = (FxValue)"3 ft";
        [JsonProperty]
        private FxValue OuterConnectorSize_M { get; set; } = (FxValue)"2.5 m";
        [JsonProperty]
        private FxValue OuterConnectorSize_U { get; set; } = (FxValue)"8 ft";
        [JsonProperty]
        private FxValue InnerConnectorSize_M { get; set; } = (FxValue)"0.75 m";
        [JsonProperty]
        private FxValue InnerConnectorSize_U { get; set; } = (FxValue)"2 ft";
        [JsonProperty]
        private FxValue MinConnectorSize_M { get; set; } = (FxValue)"300mm";
        [JsonProperty]
        private FxValue MinConnectorSize_U { get; set; } = (FxValue)"1ft";
        /// <summary>
        /// Single values used regardless of IsMetric.
        /// </summary>
        public FxValue RunnerTubeMaxSize { get; set; } = (FxValue)"13 ft";
        public FxValue BearerLedgerMaxSize { get; set; } = (FxValue)"7.5 ft";
        public FxValue TubeMinOverhang { get; set; } = (FxValue)"6 in";
        public bool EnforceBearerMaxSize { get; set; }
        //type
        public HorizontalTypes RunnerType { get; set; }
        /// <summary>
        /// No initializer, so it takes the HorizontalTypes zero value, while BracketType below
        /// defaults to Bracket.
        /// </summary>
        public HorizontalTypes BearerType { get; set; }
        public HorizontalTypes GuardrailMaterialType { get; set; }
        public HorizontalTypes BracketType { get; set; } = HorizontalTypes.Bracket;
        //*******************************************************************************************************************************

        //*******************************************************************************************************************************
        //ladder settings
        //zone: definitions
        public LadderTypes LadderType { get; set; }
        /// <summary>
        /// Count of levels, not a length.
        /// </summary>
        public int VerticalLadderRunLevels { get; set; } = 3;
        public int InclinedLadderRunLevels { get; set; } = 1;
        public LadderMaterial VerticalLadderMaterial { get; set; } = LadderMaterial.Steel;
        public LadderMaterial InclinedLadderMaterial { get; set; } = LadderMaterial.Aluminum;
        public LayoutSides InclinedLadderSide { get; set; } = LayoutSides.Outside;
        public LayoutSides VerticalLadderSide { get; set; } = LayoutSides.Outside;
        public LadderConfig VerticalLadderConfig { get; set; } = LadderConfig.Staggered;
        public LadderConfig InclinedLadderConfig { get; set; } = LadderConfig.Staggered;
        public OutsideLadderAccessTypes OutsideLadderAccessType { get; set; } = OutsideLadderAccessTypes.Gate;
        public InsideLadderAccessTypes InsideLadderAccessType { get; set; } = InsideLadderAccessTypes.Hatch;
        //sizes - metric/US dependent values
        [JsonIgnore]
        public FxValue OutsideLadderAccessSize => IsMetric ? OutsideLadderAccessSize_M : OutsideLadderAccessSize_U;
        [JsonIgnore]
        public FxValue InsideLadderAccessSize => IsMetric ? InsideLadderAccessSize_M : InsideLadderAccessSize_U;
        [JsonIgnore]
        public FxValue InsideLadderAccessWidth => IsMetric ? InsideLadderAccessWidth_M : InsideLadderAccessWidth_U;
        [JsonIgnore]
        public FxValue LadderAboveDeckHeight => IsMetric ? LadderAboveDeckHeight_M : LadderAboveDeckHeight_U;
        /// <summary>
        /// Unlike the other selectors this one has no JsonIgnore, and its metric and US values
        /// below are public properties rather than private JsonProperty members. Both are still
        /// serialized as public properties.
        /// </summary>
        public FxValue LadderStartOffset => IsMetric ? LadderStartOffset_M : LadderStartOffset_U;
        [JsonIgnore]
        public FxValue LadderGroundOffset => IsMetric ? LadderGroundOffset_M : LadderGroundOffset_U;
        [JsonIgnore]
        public FxValue LadderCageStartHeight => IsMetric ? LadderCageStartHeight_M : LadderCageStartHeight_U;
        [JsonProperty]
        private FxValue OutsideLadderAccessSize_M { get; set; } = (FxValue)"1 m";
        [JsonProperty]
        private FxValue OutsideLadderAccessSize_U { get; set; } = (FxValue)"3 ft";
        [JsonProperty]
        private FxValue InsideLadderAccessSize_M { get; set; } = (FxValue)"75 cm";
        [JsonProperty]
        private FxValue InsideLadderAccessSize_U { get; set; } = (FxValue)"30 in";
        [JsonProperty]
        private FxValue InsideLadderAccessWidth_M { get; set; } = (FxValue)"55 cm";
        [JsonProperty]
        private FxValue InsideLadderAccessWidth_U { get; set; } = (FxValue)"22 in";
        [JsonProperty]
        private FxValue LadderAboveDeckHeight_M { get; set; } = (FxValue)"90 cm";
        [JsonProperty]
        private FxValue LadderAboveDeckHeight_U { get; set; } = (FxValue)"3 ft";
        /// <summary>
        /// Metric value returned by LadderStartOffset when IsMetric is true; the US value below is
        /// returned otherwise.
        /// </summary>
        public FxValue LadderStartOffset_M { get; set; } = (FxValue)"15 cm";
        public FxValue LadderStartOffset_U { get; set; } = (FxValue)"6 in";
        [JsonProperty]
        private FxValue LadderGroundOffset_M { get; set; } = (FxValue)"15 cm";
        [JsonProperty]
        private FxValue LadderGroundOffset_U { get; set; } = (FxValue)"6 in";
        [JsonProperty]
        private FxValue LadderCageStartHeight_M { get; set; } = (FxValue)"3 m";
        [JsonProperty]
        private FxValue LadderCageStartHeight_U { get; set; } = (FxValue)"10 ft";
        public FxValue LadderCageSpacing { get; set; } = (FxValue)"50 cm";
        /// <summary>
        /// The unit is part of the text, so the angle is read as degrees rather than radians.
        /// </summary>
        public FxValue InclinedLadderAngle { get; set; } = (FxValue)"75 deg";
        public FxValue LadderWidth { get; set; } = (FxValue)"18 in";
        public FxValue LadderMinBaySize { get; set; } = (FxValue)"2 ft";
        //towers
        public int StairTowerNumLevels { get; set; } = 4;
        public int NumStairSteps { get; set; } = 8;
        public int StairNumGuardrails_FullBay { get; set; } = 2;
        public int StairNumGuardrails_Compact { get; set; } = 3;
        //*******************************************************************************************************************************

        //*******************************************************************************************************************************
        //decking settings
        //zone: definitions
        public PlankType PlankType { get; set; } = PlankType.Steel;
        public CornerDeckShape CornerDeckShape { get; set; } = CornerDeckShape.Square;
        /// <summary>
        /// A separate edge offset for each plank material, plus the PlankEdgeOffset value that
        /// follows.
        /// </summary>
        public FxValue PlankEdgeOffset_Steel { get; set; } = (FxValue)"1.5 in";
        public FxValue PlankEdgeOffset_Alum { get; set; } = (FxValue)"1.5 in";
        public FxValue PlankEdgeOffset_Wood { get; set; } = (FxValue)"2 in";
        public FxValue PlankEdgeOffset { get; set; } = (FxValue)"2 in";
        public FxValue PlankMinWidth { get; set; } = (FxValue)"3 in";
        public FxValue PlankMinGap { get; set; } = (FxValue)"10 cm";
        public FxValue PlankWidth { get; set; } = (FxValue)"9 in";
        public FxValue WoodPlankMinOverhang { get; set; } = (FxValue)"6 in";
        public FxValue WoodPlankMaxOverhang { get; set; } = (FxValue)"18 in";
        public FxValue BearerThreshold { get; set; } = (FxValue)"10 m";
        /// <summary>
        /// Plain count with no unit.
        /// </summary>
        public int UsableDeckLevels { get; set; } = 2;
        //unit live load (UL), in METRIC : [kPa = kN/m2]
        [JsonIgnore]
        public FxValue UnitLiveLoad => IsMetric ? UnitLiveLoad_M : UnitLiveLoad_U;
        /// <summary>
        /// Example: with IsMetric true UnitLiveLoad returns 2.4 kPa; with it false, 50 psf.
        /// </summary>
        [JsonProperty]
        private FxValue UnitLiveLoad_M { get; set; } = (FxValue)"2.4 kPa";
        [JsonProperty]
        private FxValue UnitLiveLoad_U { get; set; } = (FxValue)"50 psf";
        //output pdf sizes - metric/US dependent values
        [JsonIgnore]
        public FxValue PageWidth => IsMetric ? PageWidth_M : PageWidth_U;
        /// <summary>
        /// Example: metric gives a 420 mm by 297 mm page, US gives 17 in by 11 in.
        /// </summary>
        [JsonIgnore]
        public FxValue PageHeight => IsMetric ? PageHeight_M : PageHeight_U;
        /// <summary>
        /// Returns ThicknessFx rather than FxValue, and each stored margin below is built from one
        /// FxValue.
        /// </summary>
        [JsonIgnore]
        public ThicknessFx PageMargin => IsMetric ? PageMargin_M : PageMargin_U;
        [JsonProperty]
        private FxValue PageWidth_M { get; set; } = (FxValue)"420 mm";
        [JsonProperty]
        private FxValue PageWidth_U { get; set; } = (FxValue)"17 in";
        [JsonProperty]
        private FxValue PageHeight_M { get; set; } = (FxValue)"297 mm";
        [JsonProperty]
        private FxValue PageHeight_U { get; set; } = (FxValue)"11 in";
        /// <summary>
        /// A ThicknessFx instance created per settings object, so instances do not share it.
        /// </summary>
        [JsonProperty]
        private ThicknessFx PageMargin_M { get; set; } = new ThicknessFx((FxValue)"15 mm");
        [JsonProperty]
        private ThicknessFx PageMargin_U { get; set; } = new ThicknessFx((FxValue)"0.5 in");
        //*******************************************************************************************************************************

        //*******************************************************************************************************************************
        //protection settings
        //zone: definitions
        public GuardrailType GuardrailType { get; set; } = GuardrailType.Rail;
        /// <summary>
        /// Count of guardrails, not a height or spacing.
        /// </summary>
        public int NumGuardrails { get; set; } = 2;
        public ToeBoardType ToeBoardType { get; set; } = ToeBoardType.Steel;
        public FxValue MinGuardrailGap { get; set; } = (FxValue)"1 ft";
        public FxValue FallProtectionMinHeight { get; set; } = (FxValue)"1m";
        public bool IndependentToeBoards { get; set; }
        public bool NoToeBoardsWithNetting { get; set; }
        public bool FallProtectionForGroundLevel { get; set; }
        //*******************************************************************************************************************************

        //*******************************************************************************************************************************
        //perimeter settings
        //zone: definitions
        public bool PlankGroundLevel { get; set; }
        //*******************************************************************************************************************************

        //*******************************************************************************************************************************
        //wall scaffold
        public StructureCornerType WallScaffoldCornerType { get; set; } = StructureCornerType.Square;
        /// <summary>
        /// Uses the same StructureCornerType enum as WallScaffoldCornerType, but defaults to
        /// Connector instead of Square.
        /// </summary>
        public StructureCornerType WallScaffoldConnectorType { get; set; } = StructureCornerType.Connector;
        [JsonIgnore]
        public FxValue WallOffset => IsMetric ? WallOffset_M : WallOffset_U;
        [JsonIgnore]
        public FxValue ScaffoldTopOffset => IsMetric ? ScaffoldTopOffset_M : ScaffoldTopOffset_U;
        [JsonIgnore]
        public FxValue MaxWallOffset => IsMetric ? MaxWallOffset_M : MaxWallOffset_U;
        [JsonProperty]
        private FxValue WallOffset_M { get; set; } = (FxValue)"30cm";
        [JsonProperty]
        private FxValue WallOffset_U { get; set; } = (FxValue)"1ft";
        [JsonProperty]
        private FxValue ScaffoldTopOffset_M { get; set; } = (FxValue)"1m";
        [JsonProperty]
        private FxValue ScaffoldTopOffset_U { get; set; } = (FxValue)"3ft";
        [JsonProperty]
        private FxValue MaxWallOffset_M { get; set; } = (FxValue)"10m";
        [JsonProperty]
        private FxValue MaxWallOffset_U { get; set; } = (FxValue)"30ft";
        //*******************************************************************************************************************************

        //*******************************************************************************************************************************
        //general settings
        public bool ShowBomMaterialWarning { get; set; } = true;
        public bool NumberBracketBays { get; set; } = true;
        /// <summary>
        /// A plain double in megabytes, not an FxValue, so it carries no unit conversion.
        /// </summary>
        public double MaxViewerUploadSize_MB { get; set; } = 20d;
        //*******************************************************************************************************************************
    }
}
