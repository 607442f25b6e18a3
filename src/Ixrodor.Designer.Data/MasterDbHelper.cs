/*
 * Creates, seeds, backs up and restores the master LiteDB database, and reads scaffold system
 * settings back out of it. EnsureMasterDbExists drives seeding in a fixed order: stock materials,
 * then the default system, then the generic CupLock, Ringlock and Kwikstage systems, whose
 * settings come from GetFactorySystemOptions. Every method opens its own DbRepository on
 * LiteDbManager.MasterDbFilePath and disposes it before returning, so no connection or state is
 * shared between calls. The lookup methods pick a system by name, by type and manufacturer, or as
 * the default, each falling back to a looser match when the exact one is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Ixrodor.Exchange.Core.EnumExtentions;
using LiteDB;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using System.IO;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Static-only helper; each public method stands alone and can be called in any order once the
    /// master file exists.
    /// </summary>
    public class MasterDbHelper
    {
        #region Constants

        /// <summary>
        /// Name given to the system inserted by AddDefaultScaffoldSystem. GetDefaultScaffoldSystem
        /// matches it with a case-sensitive ==, while GetScaffoldSystem(string) compares names
        /// ignoring case.
        /// </summary>
        const string DefaultSystemName = "__Default__";

        #endregion

        #region Database Backup/Restore

        /// <summary>
        /// Ensures the master database exists and that it has the minimal default database data seeded
        /// </summary>
        /// <param name="seedData">If true existing database is deleted and new one is created with seed data.  If false a new database file is created only if one does not already exist.</param>
        /// <returns> True if file already existed and was not seeded again, otherwise false.</returns>
        public static bool EnsureMasterDbExists(bool seedData = false)
        {
            // Records whether the file existed before anything is touched; this flag decides both
            // the early exit and whether a delete is needed.
            bool result = File.Exists(LiteDbManager.MasterDbFilePath);

            // Existing file and no reseed requested: nothing is created or changed, and true tells
            // the caller the old data was kept.
            if (result && seedData == false)
                return true;

            //Make sure the master db folder exists
            Directory.CreateDirectory(LiteDbManager.MasterDbFolder);

            if (!result || seedData)
            {
                // When reseeding, the old file is removed first so seeding starts from a fresh
                // file.
                if (result)
                    File.Delete(LiteDbManager.MasterDbFilePath);

                // Seeding order: materials first, then the default system, then the three generic
                // systems. Each step opens and closes its own repository.
                AddStockMaterials();

                AddDefaultScaffoldSystem();

                AddGenericScaffoldSystems();
            }

            // False covers both outcomes where seeding ran: a brand-new file and a reseeded one.
            return false;
        }

        /// <summary>
        /// Copies the database file to a backup file
        /// </summary>
        /// <param name="destDbFilePath"></param>
        public static string BackupMasterDatabase(string destDbFilePath = null)
        {
            // No master file means nothing to copy, and null is returned instead of a path.
            if (!File.Exists(LiteDbManager.MasterDbFilePath))
                return null;

            // With no destination given, the file name carries the current local time down to the
            // second, e.g. "Database Backup 2024-03-05-142530.db", so backups taken in different
            // seconds do not collide.
            if (destDbFilePath.IsNullOrEmpty())
            {
                var backupFileName = string.Format("Database Backup {0:yyyy-MM-dd-HHmmss}.db", DateTime.Now);
                destDbFilePath = Path.Combine(LiteDbManager.DataBackupFolder, backupFileName);
            }

            // The third argument allows overwriting, so an existing file at the destination is
            // replaced rather than causing an exception.
            File.Copy(LiteDbManager.MasterDbFilePath, destDbFilePath, true);

            // Returns the path actually used, which is the generated one when the caller passed
            // null or an empty string.
            return destDbFilePath;
        }

        /// <summary>
        /// Restores database from backup
        /// </summary>
        /// <param name="sourceDbFilePath"></param>
        /// <param name="materialMasterOnly">Restores only material master</param>
        public static void RestoreMasterDatabaseBackup(string sourceDbFilePath, bool materialMasterOnly = true)
        {
            // A missing backup file is ignored silently; nothing in the master database changes.
            if (!File.Exists(sourceDbFilePath))
                return;

            // Partial restore: only the material and part-mods-profile collections are replaced.
            // Scaffold systems and any other collections in the master stay as they are.
            if (materialMasterOnly)
            {
                using (var backupRep = new DbRepository(sourceDbFilePath))
                using (var dbRep = new DbRepository(LiteDbManager.MasterDbFilePath))
                {
                    // Each collection is fully cleared before the upsert, so records that exist
                    // only in the current master are dropped instead of being merged with the
                    // backup.
                    var matMaster = dbRep.Database.GetCollection<MaterialData>();
                    matMaster.DeleteAll();
                    matMaster.Upsert(backupRep.Materials.ToEnumerable());

                    var matPartModsMaster = dbRep.Database.GetCollection<PartModsProfileData>();
                    matPartModsMaster.DeleteAll();
                    matPartModsMaster.Upsert(backupRep.PartModsProfiles.ToEnumerable());
                }
            }
            else
            {
                // Full restore overwrites the whole master file with the backup file.
                File.Copy(sourceDbFilePath, LiteDbManager.MasterDbFilePath, true);
            }
        }

        /// <summary>
        /// Reloads the built-in stock materials into the master. With deleteUserAdded true the
        /// whole material collection is cleared first; with false only records flagged
        /// stockMaterial are removed, so user-added materials survive and the stock set is
        /// rewritten around them.
        /// </summary>
        public static void AddStockMaterials(bool deleteUserAdded = true)
        {
            //Init Id's with constant time stamp so will match if loaded again
            var time = (int)new DateTimeOffset(new DateTime(2020, 12, 25)).ToUnixTimeSeconds();
            // The two fixed values below feed the ObjectId constructor together with the fixed
            // timestamp, so every generated id depends only on the counter.
            var machinedId = 0x00c84658;
            var pid = (short)0x5048;
            // Counter for the last ObjectId part. The first stock material without an id gets
            // 1000000, the next 1000001, and so on, in the order GetAllStockMaterials returns
            // them.
            var increment = 1000000;

            using (var dbRep = new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                var matMaster = dbRep.Database.GetCollection<MaterialData>();

                // Clearing must come before the upsert; otherwise stock records that were renamed
                // or dropped from the stock list would linger.
                if (deleteUserAdded)
                    matMaster.DeleteAll();
                else
                    matMaster.DeleteMany(x => x.stockMaterial == true);

                var stockMats = MaterialMaster.GetAllStockMaterials();

                foreach (var mat in stockMats)
                {
                    // Every stock record is stamped with the current time, even when its content
                    // is unchanged from the last load.
                    mat.lastModified = DateTime.Now;

                    // Materials without a version string are given "6.0".
                    if (mat.version.IsNullOrEmpty())
                        mat.version = "6.0";

                    // Only missing ids are generated; materials that already carry an id keep it.
                    if (mat.id == null)
                        mat.id = new ObjectId(time, machinedId, pid, increment++);
                }

                // Upsert writes all stock materials in one call, updating records whose id already
                // exists and inserting the rest.
                matMaster.Upsert(stockMats);
            }
        }


        /// <summary>
        /// Builds a reverse index of material references. Each material's
        /// customOptions.RelatedPartRefs lists part numbers it points to, and the result holds one
        /// MaterialRef per referenced material, whose MatReferences list the materials pointing at
        /// it. For example, if A lists B and C, the result has entries for B and C, each with A in
        /// MatReferences.
        /// </summary>
        public static List<MaterialRef> GetMaterialReferences(IEnumerable<MaterialData> mats)
        {
            var matRefs = new List<MaterialRef>();

            // Null or empty input gives an empty list, never null.
            if (mats.IsNullOrEmpty())
                return matRefs;

            // Only materials whose customOptions is not null or empty are scanned.
            foreach (var mat in mats.Where(x => !x.customOptions.IsNullOrEmpty()))
            {
                var matRefPartNos = mat.customOptions.RelatedPartRefs.ToList();

                if (matRefPartNos.IsNullOrEmpty())
                    continue;

                // The referencing material's entry is reused when it is already in the list;
                // otherwise a new entry is built here but not added to matRefs, so it appears only
                // inside other entries' MatReferences.
                var matRef = matRefs.FirstOrDefault(x => x.MaterialId == mat.id) ?? new MaterialRef() { MaterialId = mat.id, PartNumber = mat.partNo };

                foreach (var matRefItem in matRefPartNos)
                {
                    // Referenced part numbers are matched with IsEqual against entries already
                    // collected, so several referrers to the same part share one entry.
                    var matFound = matRefs.FirstOrDefault(x => x.PartNumber.IsEqual(matRefItem));

                    if (matFound == null)
                    {
                        // Part numbers that match no material in the input are skipped, and no
                        // entry is created for them.
                        var matRefData = mats.FirstOrDefault(x => x.partNo.IsEqual(matRefItem));
                        if (matRefData == null)
                            continue;

                        matFound = new MaterialRef() { MaterialId = matRefData.id, PartNumber = matRefData.partNo };
                        matRefs.Add(matFound);
                    }

                    // No duplicate check: if a material lists the same part twice, it is added
                    // twice to that part's MatReferences.
                    matFound.MatReferences.Add(matRef);
                }
            }

            return matRefs;
        }

        #endregion


        #region Default/Generic System Options and Configurations


        /// <summary>
        /// Adds current app settings to the master db as default system
        /// </summary>
        public static void AddDefaultScaffoldSystem()
        {
            // Inserts a new record on each call; EnsureMasterDbExists calls it only after a fresh
            // file has been started.
            using (var dbRep = new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                var defaultSys = new ScaffoldSystemData();
                defaultSys.name = DefaultSystemName;
                defaultSys.description = "Default Application System Settings";
                // The default system gets the Other settings, which read most node values from
                // AppSettings rather than from fixed values.
                defaultSys.systemOptions = GetFactorySystemOptions(SystemTypes.Other);

                dbRep.Insert(defaultSys);
            }
        }

        /// <summary>
        /// Returns a new options tree for the given system type. CupLock, Ringlock and Kwikstage
        /// use fixed node geometry and angle limits; any other value falls through to the Other
        /// branch, driven mostly by AppSettings. Measurements are plain strings such as "500 mm" or
        /// "10 deg", assigned straight to the option fields.
        /// </summary>
        public static SystemOptionsData GetFactorySystemOptions(SystemTypes system)
        {
            // This instance is replaced in every branch below, so it only gives the variable a
            // starting value.
            var options = new SystemOptionsData();

            if (system == SystemTypes.CupLock)
            {
                // Runner, bearer and bracket sizes and types come from AppSettings, so factory
                // options differ between installs with different settings.
                options = new SystemOptionsData
                {
                    systemType = SystemTypes.CupLock,
                    manufacturer = SystemTypes.CupLock.ToString(),
                    bayLayoutOptions = new BayLayoutOptionsData()
                    {
                        runnerOptions = new HorizontalOptionsData { baySize = AppSettings.Default.RunnerSize, materialType = AppSettings.Default.RunnerType },
                        bearerOptions = new HorizontalOptionsData { baySize = AppSettings.Default.BearerSize, materialType = AppSettings.Default.BearerType },
                        bracketOptions = new HorizontalOptionsData { baySize = AppSettings.Default.BracketSize, materialType = HorizontalTypes.Bracket }
                    }
                };

                // CupLock nodes: cup type, 500 mm spacing, 80 mm from the base and 420 mm from the
                // top, right-angle tolerance 10 deg, minimum inner angle 90 deg, and no starter.
                options.verticalOptions = new VerticalOptionsData
                {
                    headerType = HeaderType.TypeA,
                    baseType = JackType.Full,
                    sillBoards = 1,
                    addStarter = false,
                    optimizeSize = true,
                    addBaseJack = true,
                    addHeader = true,
                    nodeOptions = new NodeOptionsData
                    {
                        nodeDia = "6 in",
                        baseOffset = "80 mm",
                        topOffset = "420 mm",
                        levelNodes = 4,
                        nodeType = VerticalNodeTypes.Cup,
                        spacing = "500 mm",
                        rightAnglesTol = "10 deg",
                        minInnerAngle = "90 deg"
                    }
                };

                options.bayLayoutOptions.sideOptions = new SideOptionsData
                {
                    ledger = true,
                    guardrail = true,
                    bracingOptions = new BracingOptionsData { braceType = BraceType.Single },
                    fallProtectionOptions = new FallProtectionOptionsData
                    {
                        guardrailType = AppSettings.Default.GuardrailType,
                        numGuardrails = AppSettings.Default.NumGuardrails,
                        toeBoardType = AppSettings.Default.ToeBoardType
                    }
                };

                // The TrapDoor entry in edgeOffsets uses 2 in in place of the general 1.5 in
                // edgeOffset.
                options.deckingOptions = new DeckingOptionsData
                {
                    plankType = AppSettings.Default.PlankType,
                    edgeOffset = "1.5 in",
                    edgeOffsets = new Dictionary<PlankType, FxValue>() { { PlankType.TrapDoor, "2 in" } }
                };

                options.stairOptions = new StairOptionsData
                {
                    stairTowerType = StairTowerType.CupLock,
                    innerHandrailType = StairHandrailType.SwingingCE,
                    outerHandrailType = StairHandrailType.SwingingCE,
                    stairBayRunner = new HorizontalOptionsData { baySize = "8 ft" },
                    stairBayBearer = new HorizontalOptionsData { baySize = "4 ft" },
                    numLevels = AppSettings.Default.StairTowerNumLevels,
                    stairWidth = "4 ft"
                };
            }
            else if (system == SystemTypes.Ringlock)
            {
                // Ringlock shares the CupLock layout apart from the node and stair values set
                // below.
                options = new SystemOptionsData
                {
                    systemType = SystemTypes.Ringlock,
                    manufacturer = SystemTypes.Ringlock.ToString(),
                    bayLayoutOptions = new BayLayoutOptionsData()
                    {
                        runnerOptions = new HorizontalOptionsData { baySize = AppSettings.Default.RunnerSize, materialType = AppSettings.Default.RunnerType },
                        bearerOptions = new HorizontalOptionsData { baySize = AppSettings.Default.BearerSize, materialType = AppSettings.Default.BearerType },
                        bracketOptions = new HorizontalOptionsData { baySize = AppSettings.Default.BracketSize, materialType = HorizontalTypes.Bracket }
                    }
                };

                // Ringlock turns on the starter and sets a mid-angle tolerance, which the other
                // branches leave unset. Its 45 deg minimum inner angle permits diagonal
                // connections that the CupLock 90 deg limit does not.
                options.verticalOptions = new VerticalOptionsData
                {
                    headerType = HeaderType.TypeA,
                    baseType = JackType.Full,
                    sillBoards = 1,
                    addStarter = true,
                    optimizeSize = true,
                    addBaseJack = true,
                    addHeader = true,
                    nodeOptions = new NodeOptionsData
                    {
                        nodeDia = "6 in",
                        baseOffset = "60 mm",
                        topOffset = "100 mm",
                        levelNodes = 4,
                        nodeType = VerticalNodeTypes.Ring,
                        spacing = "500 mm",
                        rightAnglesTol = "5 deg",
                        midAngleTol = "15 deg",
                        minInnerAngle = "45 deg"
                    }
                };

                options.bayLayoutOptions.sideOptions = new SideOptionsData
                {
                    ledger = true,
                    guardrail = true,
                    bracingOptions = new BracingOptionsData { braceType = BraceType.Single },
                    fallProtectionOptions = new FallProtectionOptionsData
                    {
                        guardrailType = AppSettings.Default.GuardrailType,
                        numGuardrails = AppSettings.Default.NumGuardrails,
                        toeBoardType = AppSettings.Default.ToeBoardType
                    }
                };

                options.deckingOptions = new DeckingOptionsData
                {
                    plankType = AppSettings.Default.PlankType,
                    edgeOffset = "1.5 in",
                    edgeOffsets = new Dictionary<PlankType, FxValue>() { { PlankType.TrapDoor, "2 in" } }
                };

                // Stair tower type is set to CupLock here as well; only the bay bearer and stair
                // width change, to 3.5 ft.
                options.stairOptions = new StairOptionsData
                {
                    stairTowerType = StairTowerType.CupLock,
                    innerHandrailType = StairHandrailType.SwingingCE,
                    outerHandrailType = StairHandrailType.SwingingCE,
                    stairBayRunner = new HorizontalOptionsData { baySize = "8 ft" },
                    stairBayBearer = new HorizontalOptionsData { baySize = "3.5 ft" },
                    numLevels = AppSettings.Default.StairTowerNumLevels,
                    stairWidth = "3.5 ft"
                };
            }
            else if (system == SystemTypes.Kwikstage)
            {
                // Kwikstage fixes the bearer at 50in as a Bearer2APost and the bracket at 766mm
                // instead of reading them from AppSettings; the runner still comes from
                // AppSettings.
                options = new SystemOptionsData
                {
                    systemType = SystemTypes.Kwikstage,
                    manufacturer = SystemTypes.Kwikstage.ToString(),
                    bayLayoutOptions = new BayLayoutOptionsData()
                    {
                        runnerOptions = new HorizontalOptionsData { baySize = AppSettings.Default.RunnerSize, materialType = AppSettings.Default.RunnerType },
                        bearerOptions = new HorizontalOptionsData { baySize = "50in", materialType = HorizontalTypes.Bearer2APost },
                        bracketOptions = new HorizontalOptionsData { baySize = "766mm", materialType = HorizontalTypes.Bracket }
                    }
                };

                // Kwikstage nodes are pockets at 495 mm spacing, 190 mm from the base and 305 mm
                // from the top, with an 80 deg minimum inner angle.
                options.verticalOptions = new VerticalOptionsData
                {
                    headerType = HeaderType.TypeA,
                    baseType = JackType.Full,
                    sillBoards = 1,
                    addStarter = false,
                    optimizeSize = true,
                    addBaseJack = true,
                    addHeader = true,
                    nodeOptions = new NodeOptionsData
                    {
                        nodeDia = "6 in",
                        baseOffset = "190 mm",
                        topOffset = "305 mm",
                        levelNodes = 4,
                        nodeType = VerticalNodeTypes.Pocket,
                        spacing = "495 mm",
                        rightAnglesTol = "5 deg",
                        minInnerAngle = "80 deg"
                    }
                };

                options.bayLayoutOptions.sideOptions = new SideOptionsData
                {
                    ledger = true,
                    guardrail = true,
                    bracingOptions = new BracingOptionsData { braceType = BraceType.Single },
                    fallProtectionOptions = new FallProtectionOptionsData
                    {
                        guardrailType = AppSettings.Default.GuardrailType,
                        numGuardrails = AppSettings.Default.NumGuardrails,
                        toeBoardType = AppSettings.Default.ToeBoardType
                    }
                };

                // The edge offset is given in metric (37.5 mm) while the TrapDoor entry stays at 2
                // in.
                options.deckingOptions = new DeckingOptionsData
                {
                    plankType = AppSettings.Default.PlankType,
                    edgeOffset = "37.5 mm",
                    edgeOffsets = new Dictionary<PlankType, FxValue>() { { PlankType.TrapDoor, "2 in" } }
                };

                // Kwikstage is the only branch with its own stair tower type; stair bearer and
                // width are both 1270 mm.
                options.stairOptions = new StairOptionsData
                {
                    stairTowerType = StairTowerType.Kwikstage,
                    innerHandrailType = StairHandrailType.SwingingCE,
                    outerHandrailType = StairHandrailType.SwingingCE,
                    stairBayRunner = new HorizontalOptionsData { baySize = "8 ft" },
                    stairBayBearer = new HorizontalOptionsData { baySize = "1270 mm" },
                    numLevels = AppSettings.Default.StairTowerNumLevels,
                    stairWidth = "1270 mm"
                };
            }
            else
            {
                //Unknown type - Use AppDefaults
                options = new SystemOptionsData
                {
                    systemType = SystemTypes.Other,
                    bayLayoutOptions = new BayLayoutOptionsData()
                    {
                        runnerOptions = new HorizontalOptionsData { baySize = AppSettings.Default.RunnerSize, materialType = AppSettings.Default.RunnerType },
                        bearerOptions = new HorizontalOptionsData { baySize = AppSettings.Default.BearerSize, materialType = AppSettings.Default.BearerType },
                        bracketOptions = new HorizontalOptionsData { baySize = AppSettings.Default.BracketSize, materialType = HorizontalTypes.Bracket }
                    }
                };

                // Node diameter, offsets, nodes per level and spacing all come from AppSettings;
                // only the cup node type and the 30 deg minimum inner angle are fixed.
                options.verticalOptions = new VerticalOptionsData
                {
                    headerType = HeaderType.TypeA,
                    baseType = JackType.Full,
                    optimizeSize = true,
                    addBaseJack = true,
                    addHeader = true,
                    nodeOptions = new NodeOptionsData
                    {
                        nodeDia = AppSettings.Default.RingNodeDia,
                        baseOffset = AppSettings.Default.BaseNodeDistance,
                        topOffset = AppSettings.Default.TopNodeDistance,
                        levelNodes = AppSettings.Default.NodesPerLevel,
                        nodeType = VerticalNodeTypes.Cup,
                        spacing = AppSettings.Default.NodeSpacing,
                        minInnerAngle = "30 deg",
                    }
                };

                options.deckingOptions = new DeckingOptionsData
                {
                    plankType = AppSettings.Default.PlankType,
                    edgeOffset = "1.5 in",
                    edgeOffsets = new Dictionary<PlankType, FxValue>() { { PlankType.TrapDoor, "2 in" } }
                };

                options.stairOptions = new StairOptionsData
                {
                    stairTowerType = StairTowerType.CupLock,
                    innerHandrailType = StairHandrailType.SwingingCE,
                    outerHandrailType = StairHandrailType.SwingingCE,
                    stairBayRunner = new HorizontalOptionsData { baySize = "8 ft" },
                    stairBayBearer = new HorizontalOptionsData { baySize = "4 ft" },
                    numLevels = AppSettings.Default.StairTowerNumLevels,
                    stairWidth = "4 ft"
                };

                options.bayLayoutOptions.sideOptions = new SideOptionsData
                {
                    ledger = true,
                    guardrail = true,
                    bracingOptions = new BracingOptionsData { braceType = BraceType.Single },
                    fallProtectionOptions = new FallProtectionOptionsData
                    {
                        guardrailType = AppSettings.Default.GuardrailType,
                        numGuardrails = AppSettings.Default.NumGuardrails,
                        toeBoardType = AppSettings.Default.ToeBoardType
                    }
                };
            }

            return options;
        }


        /// <summary>
        /// Adds common scaffold systems to the master db with likely defaults
        /// </summary>
        public static void AddGenericScaffoldSystems()
        {
            // Inserts three systems on every call, each named by the enum description of its type
            // and filled from GetFactorySystemOptions.
            using (var dbRep = new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                //CupLock
                var scafData = new ScaffoldSystemData();
                scafData.name = SystemTypes.CupLock.GetDescription();
                scafData.description = "System scaffold with cup nodes";
                scafData.systemOptions = GetFactorySystemOptions(SystemTypes.CupLock);

                dbRep.Insert(scafData);


                //Ringlock
                scafData = new ScaffoldSystemData();
                scafData.name = SystemTypes.Ringlock.GetDescription();
                scafData.description = "System scaffold with ring/rosette nodes";
                scafData.systemOptions = GetFactorySystemOptions(SystemTypes.Ringlock);

                dbRep.Insert(scafData);

                //Kwikstage
                scafData = new ScaffoldSystemData();
                scafData.name = SystemTypes.Kwikstage.GetDescription();
                scafData.description = "Kwikstage system scaffold with pocket nodes";
                scafData.systemOptions = GetFactorySystemOptions(SystemTypes.Kwikstage);

                dbRep.Insert(scafData);
            }
        }

        /// <summary>
        /// Scans all stored systems and returns the first whose name matches ignoring case
        /// (invariant culture), or null if none matches.
        /// </summary>
        public static ScaffoldSystemData GetScaffoldSystem(string name)
        {
            using (var dbRep = new DbRepository(LiteDbManager.MasterDbFilePath))
                return dbRep.ScaffoldSystems.Where(x => x.name.Equals(name, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
        }

        /// <summary>
        /// Gets scaffold system with system options that match the system type and the manufacturer entered
        /// or the first that is customized if there is no manufacturer match
        /// </summary>
        /// <param name="system"></param>
        /// <returns></returns>
        public static ScaffoldSystemData GetScaffoldSystem(SystemManufacturer system)
        {
            using (var dbRep = new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                // All systems are loaded into memory before filtering, so the repository can be
                // disposed before the result is used.
                var scafData = dbRep.ScaffoldSystems.ToEnumerable().ToList();

                // An Other request skips the type filter, so every stored system, of any type, is
                // a candidate.
                if (system.SystemType != SystemTypes.Other)
                    scafData = scafData.Where(x => x.systemOptions?.systemType == (SystemTypes)system.SystemType).ToList();

                // The default system is passed over when any other candidate exists; it is
                // returned only when it is the sole one left, and the result is null when nothing
                // matched.
                var result = scafData.FirstOrDefault(x => x.name != DefaultSystemName) ?? scafData.GetFirst();

                if (!system.Manufacturer.IsNullOrEmpty())
                {
                    // The manufacturer is compared against the ScaffoldSystemData record, not
                    // against its systemOptions. A match overrides the earlier pick; no match
                    // keeps it.
                    result = scafData.GetFirst(x => !x.manufacturer.IsNullOrEmpty() && x.manufacturer.IsEqual(system.Manufacturer)) ?? result;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets system options that match the scaffold system name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static SystemOptionsData GetSystemOptions(string name)
        {
            // Null when no system has that name, so the caller gets null options rather than an
            // exception.
            var systemData = GetScaffoldSystem(name);
            return systemData?.systemOptions;
        }

        /// <summary>
        /// Gets first system matching categories
        /// </summary>
        /// <param name="systemManufacturer"></param>
        /// <returns></returns>
        public static SystemOptionsData GetSystemOptions(SystemManufacturer systemManufacturer)
        {
            // Uses the same type and manufacturer fallbacks as
            // GetScaffoldSystem(SystemManufacturer); null only when no system survives the type
            // filter.
            var systemData = GetScaffoldSystem(systemManufacturer);
            return systemData?.systemOptions;
        }

        /// <summary>
        /// Fallback chain: the record named with the default constant, then the first system of
        /// type Other, then the first stored system, and finally null for an empty collection.
        /// </summary>
        public static ScaffoldSystemData GetDefaultScaffoldSystem()
        {
            using (var dbRep = new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                var scafData = dbRep.ScaffoldSystems.ToEnumerable().ToList();

                var result = scafData.GetFirst(x => x.name == DefaultSystemName) ?? scafData.GetFirst(x => x.systemOptions?.systemType == SystemTypes.Other) ?? scafData.GetFirst();

                return result;
            }
        }

        #endregion Default System Options and Configurations
    }
}
