using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixrodor.Designer;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;
using LiteDB;
using Xunit;

namespace Ixrodor.Tests
{
    // LiteDB's global mapper is shared with the Exchange library, which names collections its own way
    [Collection("ExchangeDataFile")]
    public class DesignerDataTests : DesignerTestFolder
    {
        /// <summary>
        /// The repository is opened and disposed on each call so the master file is not held open
        /// between steps.
        /// </summary>
        static List<MaterialData> MasterMaterials()
        {
            using (var db = new DbRepository(LiteDbManager.MasterDbFilePath))
                return db.Materials.ToList();
        }

        [Fact]
        public void MasterDbIsCreatedAndSeeded()
        {
            // The first call creates the file and returns false; the second finds it and returns
            // true.
            Assert.False(MasterDbHelper.EnsureMasterDbExists());
            Assert.True(MasterDbHelper.EnsureMasterDbExists());
            // The master database lives under this test's folder.
            Assert.StartsWith(dir, LiteDbManager.MasterDbFilePath);
            // The app data path is rooted and contains forward slashes only.
            Assert.True(Path.IsPathRooted(LiteDbManager.AppDataFolder) && !LiteDbManager.AppDataFolder.Contains('\\'));

            var mats = MasterMaterials();
            Assert.Contains(mats, x => x.partNo == MaterialMaster.WarningPartNo && x.isInternal == true);
            foreach (var system in new[] { SystemTypes.CupLock, SystemTypes.Ringlock, SystemTypes.CwHd48 })
                Assert.Contains(mats, x => x.systems == system);
            // 914.4 - 48.26 = 866.14 mm, checked to three decimals.
            Assert.Equal(914.4 - 48.26, mats.First(x => x.partNo == "RL030").actualLength.Value.Result(0), 3); // 3 ft less 1.9 in

            Assert.Equal("Default Application System Settings", MasterDbHelper.GetDefaultScaffoldSystem().description);
            Assert.Equal(SystemTypes.Ringlock.GetDescription(), MasterDbHelper.GetScaffoldSystem(new SystemManufacturer(SystemTypes.Ringlock, null)).name);
            var kwik = MasterDbHelper.GetSystemOptions(SystemTypes.Kwikstage.GetDescription());
            Assert.Equal(VerticalNodeTypes.Pocket, kwik.verticalOptions.nodeOptions.nodeType);
            Assert.Equal((FxValue)"2 in", kwik.deckingOptions.edgeOffsets[PlankType.TrapDoor]);
            Assert.Equal(HorizontalTypes.Bracket, MasterDbHelper.GetFactorySystemOptions(SystemTypes.CupLock).bayLayoutOptions.bracketOptions.materialType);
        }

        [Fact]
        public void DefaultSystemTakesNodeOffsetsAndBearerTypeFromTheirOwnSettings()
        {
            // Load first so the test starts from the saved settings rather than changes left by
            // another test.
            AppSettings.Default.Load();
            // BearerType is changed only in memory; the Load at the end drops it again.
            AppSettings.Default.BearerType = HorizontalTypes.Transom;
            MasterDbHelper.EnsureMasterDbExists();

            var options = MasterDbHelper.GetDefaultScaffoldSystem().systemOptions;
            // The default system's node offsets are 100 mm at the base and 400 mm at the top.
            // Runners stay Ledger while bearers follow the BearerType setting.
            Assert.Equal(((FxValue)"100 mm", (FxValue)"400 mm"), (options.verticalOptions.nodeOptions.baseOffset, options.verticalOptions.nodeOptions.topOffset));
            Assert.Equal((HorizontalTypes.Ledger, HorizontalTypes.Transom), (options.bayLayoutOptions.runnerOptions.materialType, options.bayLayoutOptions.bearerOptions.materialType));
            // Manufacturer systems also take the bearer type from the setting.
            foreach (var system in new[] { SystemTypes.CupLock, SystemTypes.Ringlock })
                Assert.Equal(HorizontalTypes.Transom, MasterDbHelper.GetSystemOptions(new SystemManufacturer(system, null)).bayLayoutOptions.bearerOptions.materialType);
            AppSettings.Default.Load();
        }

        [Fact]
        public void MasterDbBackupIsRestoredWholeOrMaterialsOnly()
        {
            MasterDbHelper.EnsureMasterDbExists();
            var count = MasterMaterials().Count;
            var backup = MasterDbHelper.BackupMasterDatabase();
            Assert.StartsWith(LiteDbManager.DataBackupFolder, backup);

            using (var db = new DbRepository(LiteDbManager.MasterDbFilePath))
            {
                // Internal materials survive, so the restore below has to bring back only the
                // non-internal ones.
                db.DeleteMany<MaterialData>(x => x.isInternal != true);
                db.Insert(new ScaffoldSystemData { name = "Mine" });
            }

            // A materials-only restore returns the material count and keeps the added system
            // "Mine"; the full restore below removes it.
            MasterDbHelper.RestoreMasterDatabaseBackup(backup, materialMasterOnly: true);
            Assert.Equal(count, MasterMaterials().Count);
            Assert.NotNull(MasterDbHelper.GetScaffoldSystem("Mine"));

            MasterDbHelper.RestoreMasterDatabaseBackup(backup, materialMasterOnly: false);
            Assert.Null(MasterDbHelper.GetScaffoldSystem("Mine"));
        }

        [Fact]
        public void AppSettingsAreSavedLoadedAndReset()
        {
            AppSettings.Default.Load();
            // After Load a settings file exists on disk.
            Assert.True(File.Exists(AppSettings.SettingsFilePath));

            AppSettings.Default.NumGuardrails = 3;
            AppSettings.Default.LevelHeight = "2.5 m";
            AppSettings.Default.Save();
            AppSettings.Default.Load();
            Assert.Equal(3, AppSettings.Default.NumGuardrails);
            Assert.Equal((FxValue)"2.5 m", AppSettings.Default.LevelHeight);

            // The reset affects only the named setting: NumGuardrails returns to its default of 2
            // while LevelHeight keeps its saved value.
            AppSettings.Default.ResetToDefault(nameof(AppSettings.NumGuardrails));
            Assert.Equal(2, AppSettings.Default.NumGuardrails);
            Assert.Equal((FxValue)"2.5 m", AppSettings.Default.LevelHeight);
        }

        [Fact]
        public void DocumentDbStoresDesignAndAttachments()
        {
            var path = Path.Combine(dir, LiteDbManager.DocumentDbFileName);
            using (var db = new DbRepository(path))
            {
                var model = new ConceptModelData
                {
                    groupTag = "M1",
                    transform = new TransformData { position = new ValueSet3<double>(1, 2, 3), layout = new TransformLayout { Sides = LayoutSides.Front } },
                };
                var assembly = new AssemblyData { groupTag = "A1" };
                db.Insert(model);
                db.Insert(assembly);
                db.Insert(new DocumentData { project = "P1", conceptModel = model, assembly = assembly });
                // The string "2 in" converts to FxValue as the dictionary value.
                db.Insert(new BayData { modelId = model.id, systemOptions = new SystemOptionsData { deckingOptions = new DeckingOptionsData { edgeOffsets = new Dictionary<PlankType, FxValue> { { PlankType.TrapDoor, "2 in" } } } } });
                db.UploadFile("$/plan", "plan.png", new MemoryStream(new byte[] { 1, 2, 3 }));
            }

            using (var db = new DbRepository(path))
            {
                // Entity types are stored under collection names of their own, such as Models and
                // Bays.
                Assert.True(db.Database.CollectionExists("Models") && db.Database.CollectionExists("Bays"));
                var doc = db.RootDocument;
                Assert.Equal("P1", doc.project);
                Assert.Equal("M1", doc.conceptModel.groupTag);
                Assert.Equal("A1", doc.assembly.groupTag);
                Assert.Equal(3, doc.conceptModel.transform.position.Value.Z);
                Assert.Equal(LayoutSides.Front, doc.conceptModel.transform.layout.Value.Sides);
                Assert.Equal((FxValue)"2 in", db.Bays.First().systemOptions.deckingOptions.edgeOffsets[PlankType.TrapDoor]);

                // Files are listed by file name, not by their "$/plan" id.
                Assert.Equal(new[] { "plan.png" }, db.GetFileNames());
                // Lookup by file name ignores case.
                Assert.Equal(3, db.GetFile("PLAN.PNG").Length);
                // Delete takes the id; the file name does not match.
                Assert.True(db.DeleteFile("$/plan"));
                Assert.False(db.DeleteFile("plan.png"));
            }
        }

        [Fact]
        public void CustomOptionsKeepTheirTypesThroughTheDatabase()
        {
            var mat = new MaterialData
            {
                customOptions = new MaterialOptionsData
                {
                    Priority = 2.5, NumSteps = 3, AddToLegLength = true, VerticalType = VerticalType.BaseCollar,
                    RefPartNo = "A1, B2", PartMods = new List<PartModData> { new PartModData { partNo = "X1", quantity = 2 } }
                }
            };

            // Each option must keep its type both on the original and after Clone.
            foreach (var options in new[] { mat.customOptions, ((MaterialData)mat.Clone()).customOptions })
            {
                Assert.Equal(2.5, options.Priority);
                Assert.Equal(3, options.NumSteps);
                Assert.True(options.AddToLegLength);
                Assert.Equal(VerticalType.BaseCollar, options.VerticalType);
                // RefPartNo "A1, B2" is split on the comma and trimmed into two refs.
                Assert.Equal(new[] { "A1", "B2" }, options.RelatedPartRefs);
                Assert.Equal("X1", options.PartMods.Single().partNo);
            }

            mat.customOptions.Priority = null;
            // Setting an option to null removes it, so GetOption returns null.
            Assert.Null(mat.customOptions.GetOption(nameof(MaterialOptionsData.Priority)));
        }

        [Fact]
        public void EntitiesAreComparedWithoutTheirIds()
        {
            var a = new MaterialData { id = ObjectId.NewObjectId(), partNo = "P1", length = "2 m" };
            var b = new MaterialData { id = ObjectId.NewObjectId(), partNo = "P1", length = "2 m" };
            Assert.True(a.IsSameAs(b));
            b.length = "3 m";
            Assert.False(a.IsSameAs(b));
            // Two blank entities do not count as the same.
            Assert.False(new MaterialData().IsSameAs(new MaterialData()));
        }

        [Fact]
        public void StockMaterialIdsStayTheSameWhenSeededAgain()
        {
            MasterDbHelper.EnsureMasterDbExists();
            // Materials are keyed by oldId, falling back to partNo + description, to match them
            // across seeding.
            var first = MasterMaterials().ToDictionary(x => x.oldId ?? x.partNo + x.description, x => x.id);
            MasterDbHelper.AddStockMaterials();
            var second = MasterMaterials();
            // Seeding again adds no new ids, and each material keeps its earlier id.
            Assert.Equal(first.Count, second.Select(x => x.id).Distinct().Count());
            Assert.All(second, x => Assert.Equal(first[x.oldId ?? x.partNo + x.description], x.id));
        }
    }
}
