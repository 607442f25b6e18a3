using System;
using System.IO;
using System.Linq;
using Ixrodor.Designer;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Library;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using LiteDB;
using Xunit;

namespace Ixrodor.Tests
{
    // the design and master databases, AppSettings and DbContextManager.Default are shared static state
    [Collection("ExchangeDataFile")]
    public class DesignModelTests : DesignerTestFolder
    {
        string DbPath => Path.Combine(dir, "Drawing", LiteDbManager.DocumentDbFileName);

        void Open()
        {
            MasterDbHelper.EnsureMasterDbExists();
            SettingsManager.LoadDefaultSystemOptions();
            DbContextManager.Default.OpenDataFile(DbPath);
        }

        // made here: the seeded catalogue yields no default runner or bearer yet
        static Material Ledger(FxValue length) => Material.CreateFrom(new MaterialData { id = ObjectId.NewObjectId(), partNo = "L" + length.Formula(), length = length, materialGroup = MaterialGroup.Ledgers });

        // a new bay takes its options from the document's settings, as a structure's bays do
        static Bay NewBay(double x) => ModelFactory.CreateBay((Ledger("2.5 m"), null), (Ledger("1.25 m"), null), new Vector3(x, 0, 0)).Do(b => b.PersistOptions());

        [Fact]
        public void DesignIsSavedAndLoaded()
        {
            Open();
            var model = DbContextManager.Default.ActiveModel;
            var bay = NewBay(1000);
            model.AddBayItem(bay);
            var structure = new Structure { Label = "S1" };
            model.AddStructure(structure);
            bay.SetParentStructure(structure);
            model.AddCustomObject(new WallObject { Length = "3 m", Height = "2 m", Show3dView = false });
            model.RotationZ = 0.5; // a new design has no transform yet
            model.GetVerticalOptions().NodeSpacing = "0.5 m";
            var basePoint = bay.BasePoint;
            model.Save();
            DbContextManager.Default.ActiveDocument.ProjectName = "P1";
            DbContextManager.Default.ActiveDocument.Save();

            DbContextManager.Default.OpenDataFile(DbPath);
            var doc = DbContextManager.Default.ActiveDocument;
            Assert.Equal("P1", doc.ProjectName);
            model = doc.ConceptModel;
            var loaded = model.GetOrLoadBay(bay.Id);
            Assert.Equal("S1", loaded.ParentStructure.Label);
            model.LoadAllObjects(true);
            Assert.Equal(loaded.Id, model.Bays.Items.Single().Id);
            Assert.Equal(bay.Number, loaded.Number);
            Assert.Equal(basePoint, loaded.BasePoint);
            Assert.Equal(0, loaded.RotationZ, 6);
            Assert.Equal(2, loaded.Levels.Items.Count);
            Assert.All(loaded.Levels.TopLevel.SideSettings.Items, x => Assert.Equal(loaded.Levels.TopLevel.Id, x.ParentId));
            Assert.Equal(new Vector3(3500, 1250, 0), loaded.Verticals.Items[2].BasePoint);
            Assert.Equal("S1", model.Structures.Items.Single().Label);
            var wall = Assert.IsType<WallObject>(model.CustomObjects.Items.Single());
            Assert.Equal((false, true), (wall.Show3dView, wall.ShowInAssembly));
            Assert.Equal(0.5, model.RotationZ, 6);
            Assert.Equal((FxValue)"0.5 m", model.VerticalOptions.NodeSpacing);
        }

        static string P(Vector3 v) => $"({v.X:0.#},{v.Y:0.#},{v.Z:0.#})";

        [Fact]
        public void BaysAreCreatedAndEdited()
        {
            Open();
            var bay = NewBay(0);
            Assert.Equal(2500, bay.GetSideLength(LayoutSides.Front), 3);
            Assert.Equal(1250, bay.GetSideLength(LayoutSides.Left), 3);

            var twin = ModelFactory.DuplicateBay(bay, new Vector3(0, 5000, 0));
            Assert.Equal(bay.Number + 1, twin.Number);
            twin.Rotate(Math.PI / 2, twin.BasePoint);
            Assert.Equal(Math.PI / 2, twin.RotationZ, 6);
            twin.Translate(new Vector3(100, 0, 0));
            Assert.Equal("(100,7500,0)", P(twin.Verticals[LayoutCorners.BR].BasePoint));
            Assert.Equal(2500, twin.GetSideLength(LayoutSides.Front), 3);

            ModelFactory.AddLevelToBays(new[] { bay });
            Assert.Equal(4000, bay.Levels.GetTotalHeight(true));
            ModelFactory.RemoveTopLevels(new[] { bay });
            Assert.Equal(2, bay.Levels.Items.Count);
            bay.SetTotalLevelHeight(6000);
            Assert.Equal(4, bay.Levels.Items.Count);
            bay.Levels.RemoveLevel(0, true);
            Assert.Equal(2000, (double)bay.BaseElevation);
            Assert.Equal(2000, bay.Levels.GetOrderedLevels().First().BasePoint.Z, 3);

            var bracket = ModelFactory.AddBracketBay(bay, 1, LayoutSides.Front, Material.CreateFrom(new MaterialData { id = ObjectId.NewObjectId(), partNo = "B", length = "0.75 m", materialGroup = MaterialGroup.SideBrackets }));
            Assert.Same(bracket, bay.Levels.GetLevelByIndex(1).GetBracketBay(LayoutSides.Front));

            var connector = ModelFactory.CreateConnectorBay(new Vector3(0, -3000, 0), "2.5 m", "1.25 m");
            Assert.Equal(1250, connector.GetSideLength(LayoutSides.Front), 3);
            Assert.Equal(2500, connector.GetSideLength(LayoutSides.Back), 3);
        }

        [Fact]
        public void AdjoiningBaysAreFound()
        {
            Open();
            var bay = NewBay(0);
            var right = NewBay(2500);
            var far = NewBay(20000);
            var bays = new[] { bay, right, far };
            ModelSearch.FindAndSetAdjoiningBays(bays);
            Assert.Equal(new[] { right }, bay.GetAdjoiningBays());
            Assert.Equal(LayoutSides.Left, bay.AdjoiningBays[LayoutSides.Right].Single().Side);
            Assert.Empty(far.GetAdjoiningBays());
            ModelSearch.RejoinBays(bays);
            Assert.Single(bay.Levels.TopLevel.AdjoiningLevels[LayoutSides.Right]);
        }

        [Fact]
        public void LadderRunsFollowTheBay()
        {
            Open();
            var bay = NewBay(0);
            ModelFactory.AddLevelToBays(new[] { bay });
            bay.AddLadders = true;
            bay.LevelsPerLadderRun = 1;
            bay.LadderRuns.UpdateLadderRuns(true);
            Assert.Equal(new[] { (0, 1), (1, 2) }, bay.LadderRuns.Items.Select(x => (x.StartLevelIndex, x.TopLevelIndex)));
            var run = bay.LadderRuns.Items[1];
            // vertical ladders (InclinedLadders is off): 6 in over the deck, straight up to 3 ft over the top deck (4000 + 914.4)
            Assert.Equal(2152.4, run.GetStartPoint().Z, 3);
            Assert.Equal(2762, run.GetTotalLength(), 3);

            ModelFactory.RemoveTopLevels(new[] { bay });
            bay.LadderRuns.UpdateLadderRuns();
            Assert.Equal(new[] { (0, 1) }, bay.LadderRuns.Items.Select(x => (x.StartLevelIndex, x.TopLevelIndex)));
        }

        [Fact]
        public void ModelsAreSavedUndoneValidatedAndDeleted()
        {
            Open();
            var wall = new WallObject { Length = "3 m", Height = "2 m" };
            wall.Save();
            Assert.False(wall.IsDirty);
            wall.ApplyChanges();
            wall.Length = "5 m";
            wall.UndoChanges();
            Assert.Equal((FxValue)"3 m", wall.Length);
            wall.RedoChanges();
            Assert.Equal((FxValue)"5 m", wall.Length);

            wall.Length = "1 mm";
            wall.Validate();
            Assert.False(wall.IsValid);
            Assert.Contains(nameof(WallObject.Length), wall.Errors.Keys);
            wall.Length = "4 m";
            wall.Save();
            Assert.Equal((FxValue)"4 m", Assert.IsType<WallObject>(CustomObject.Fetch(wall.Id)).Length);

            var walls = new CustomObjectCollection();
            walls.Load();
            walls.AddItem(new WallObject { Length = "2 m" });
            walls.Save();
            Assert.Equal(2, CustomObjectCollection.FetchAll().Count());
            wall.Delete();
            Assert.Null(CustomObject.Fetch(wall.Id));
            Assert.Equal(1, walls.DeleteAll());
        }

        [Fact]
        public void MetricsAreCalculated()
        {
            Open();
            var doc = DbContextManager.Default.ActiveDocument;
            var bay = NewBay(0);
            doc.ConceptModel.AddBayItem(bay);
            Assert.Equal(2500 * 1250 * 3000.0, bay.GetVolume());
            Assert.Equal(3000, bay.GetTotalHeight());
            Assert.Equal(2500 * 1250.0, bay.GetTotalDeckArea());

            doc.CalculateMetrics();
            double? Metric(string name) => doc.Metrics.Items.Single(x => x.UnitName == name).BaseValue;
            Assert.Equal(2500 * 1250.0, Metric("TDA"));
            Assert.Equal(1, Metric("TPL"));
            Assert.Equal(2500, Metric("LBL"));

            doc.Metrics.Items.Single(x => x.UnitName == "TDA").Description = "Deck";
            doc.Metrics.SaveAsDefault();
            Assert.Equal("Deck", new MetricsMaster().GetOrCreateMetrics().Single(x => x.UnitName == "TDA").Description);
            Assert.Equal(doc.Metrics.Items.Count, new MetricsCollection().GetOrCreateMetrics().Count());
        }

        [Fact]
        public void CollectionSavesOnlyChangesAndDeletesRemovedItems()
        {
            Open();
            var walls = new CustomObjectCollection();
            walls.AddItems(new[] { new WallObject { Length = "2 m" }, new WallObject { Length = "3 m" } });
            Assert.All(walls.Items, x => Assert.True(x.IsNew && x.IsDirty));
            walls.Save();
            Assert.All(walls.Items, x => Assert.False(x.IsDirty));

            var kept = (WallObject)walls.Items[0];
            kept.Length = "4 m";
            kept.MarkClean(); // a clean item is not written again
            walls.RemoveItem(walls.Items[1]);
            walls.Save();
            Assert.Equal((FxValue)"2 m", CustomObjectCollection.FetchWallObjects(x => true).Single().Length);
        }

        [Fact]
        public void BayLevelChangesOutOfRangeAreRefused()
        {
            Open();
            var bay = NewBay(0);
            Assert.Throws<ArgumentException>(() => bay.SetTotalLevelHeight(100));
            Assert.Throws<IndexOutOfRangeException>(() => bay.Levels.AddLevel(5));
            bay.Levels.RemoveLevel();
            Assert.Throws<InvalidOperationException>(() => bay.Levels.RemoveLevel());
        }

        [Fact]
        public void SettingsComeFromDocumentThenDefaultSystemThenAppSettings()
        {
            SettingsManager.LoadDefaultSystemOptions(); // a fresh master DB gets its default system
            Assert.NotNull(ScaffoldSystem.Fetch(ScaffoldSystem.DefaultSystemName).SystemOptions.UnitOptions);
            DbContextManager.Default.OpenDataFile(DbPath);
            Assert.Equal((FxValue)"500 mm", SettingsManager.NodeSpacing);
            Assert.Equal(AppSettings.Default.PlankWidth, SettingsManager.PlankWidth);

            var own = new SystemOptions { VerticalOptions = new VerticalOptions { NodeOptions = new NodeOptions { TopOffset = "50 mm" } } };
            own.SetParentOptions(SettingsManager.AppSystemOptions);
            Assert.Equal((FxValue)"500 mm", own.VerticalOptions.NodeSpacing);
            Assert.Equal((FxValue)"50 mm", own.VerticalOptions.NodeOptions.TopOffset);

            var system = new ScaffoldSystem { Name = "Mine", SystemOptions = own };
            DbContextManager.Default.ActiveDocument.ScaffoldSystem = system;
            Assert.Equal((FxValue)"50 mm", SettingsManager.TopNodeDistance);
            system.Save();
            Assert.Equal((FxValue)"50 mm", ScaffoldSystem.Fetch("Mine").SystemOptions.VerticalOptions.NodeOptions.TopOffset);
            system.Delete();
            Assert.Null(ScaffoldSystem.Fetch("Mine"));

            // a child keeps what it sets and takes the rest from its parent, each value under its own name
            var parent = new SystemOptions
            {
                BayLayoutOptions = new BayLayoutOptions { SideOptions = new SideOptions { BracingOptions = new BracingOptions { FaceBraceSpacing = 5, LateralBraceSpacing = 8, FaceBraceAtEnd = true, LateralBraceAtEnd = false } } },
                StairOptions = new StairOptions { StairMaterialInfo = new() { [StairComponent.Stairway] = new MaterialInfo { PartNo = "PARENT" }, [StairComponent.Shortcut] = new MaterialInfo { PartNo = "SC" } } },
            };
            var child = new SystemOptions { StairOptions = new StairOptions { StairMaterialInfo = new() { [StairComponent.Stairway] = new MaterialInfo { PartNo = "OWN" } } } };
            child.InheritFrom(parent);
            var bracing = child.BayLayoutOptions.SideOptions.BracingOptions;
            Assert.Equal((5, 8, true, false), (bracing.FaceBraceSpacing, bracing.LateralBraceSpacing, bracing.FaceBraceAtEnd, bracing.LateralBraceAtEnd));
            Assert.Equal("OWN SC", string.Join(" ", child.StairOptions.StairMaterialInfo.OrderBy(x => x.Key).Select(x => x.Value.PartNo)));
            Assert.Equal(PlankedBays.Perimeter | PlankedBays.Internal, new DeckingOptions { InternalPlanking = true }.PlankedBays);
        }
    }
}
