using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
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
    // design db opened through DbContextManager.Default on a seeded master DB in a temp folder
    [Collection("ExchangeDataFile")]
    public class DesignBuildTests : DesignerTestFolder
    {
        readonly bool metric = AppSettings.IsMetric;

        public DesignBuildTests()
        {
            AppSettings.Default.Load();
            AppSettings.IsMetric = false; // the stock Ringlock catalogue has the US default bay sizes
            MasterDbHelper.EnsureMasterDbExists();
            DbContextManager.Default.OpenDataFile(Path.Combine(dir, "Design", "DesignerDocument.addb"));
            DbContextManager.Default.ActiveDocument.ScaffoldSystem = ScaffoldSystem.Fetch(SystemTypes.Ringlock.GetDescription());
        }

        public override void Dispose()
        {
            AppSettings.IsMetric = metric;
            base.Dispose();
        }

        [Fact]
        public void CatalogueMaterialsAreLookedUp()
        {
            var ctx = DbContextManager.Default;
            var lookup = ctx.MaterialLookup;
            Assert.Equal("RL080", ctx.DefaultRunner.PartNumber);
            Assert.Equal("RL040", ctx.DefaultBearer.PartNumber);
            Assert.Contains(ctx.DefaultSideBracket, lookup.SideBrackets);
            Assert.NotEmpty(lookup.FaceBraces);
            Assert.NotEmpty(lookup.Planks[PlankType.Steel]);
            Assert.NotEmpty(lookup.ToeBoards[ToeBoardType.Steel]);
            Assert.NotEmpty(new MaterialList(x => true).Transoms);
            Assert.Same(ctx.DefaultRunner, lookup.FindHorizontal(2438.4, IntervalD.ExactFit, HorizontalTypes.StandardLedger));
        }

        List<string> errors = new List<string>();

        Bay[] AddBays(int count, double elevation = 0)
        {
            var model = DbContextManager.Default.ActiveModel;
            var bays = Enumerable.Range(0, count).Select(i => ModelFactory.CreateBay(new Vector3(i * 2438.4, 0, elevation))).ToArray();
            foreach (var bay in bays)
                model.Bays.AddItem(bay);
            return bays;
        }

        [Fact]
        public async Task AssemblyIsBuiltAndBomSaved()
        {
            MessageEvents.ErrorMessageShowEvent += OnError;
            try
            {
                AddBays(2);
                var doc = DbContextManager.Default.ActiveDocument;
                await doc.Assembly.Build();
                Assert.Empty(errors);
                doc.Assembly.Save();
                Assert.False(doc.SaveBomTable().HasErrors);
                var bom = new BomCollection();
                bom.Load();
                var runners = doc.Assembly.Parts.GetItems().Count(x => x.Material?.PartNumber == "RL080"); // ledgers and the guardrails they stand in for
                Assert.True(runners >= 8); // 2 bays x 2 levels x front and back
                Assert.Equal(8, doc.Assembly.Parts.GetItems().Count(x => x.Material?.GetPlankType() == PlankType.Steel));
                // 6 standards of 3.5 m: the longest piece first, then what fits the rest
                var posts = doc.Assembly.Parts.GetItems().Where(x => x.Material?.MaterialGroup == MaterialGroup.VerticalPost).Select(x => x.Material.PartNumber).ToList();
                Assert.Equal(12, posts.Count);
                Assert.Equal(6, posts.Count(x => x == "RV300"));
                Assert.Equal(runners, bom.GetItems().Single(x => x.Material.PartNumber == "RL080").Quantity);
            }
            finally { MessageEvents.ErrorMessageShowEvent -= OnError; }
        }

        // three adjoining 2438.4 x 1219.2 bays standing at 500 mm, levels 2000 mm apart, the back side working: the first
        // two decked at 2500 with guardrails of 2 nodes (500 mm) above; the third has one more level (4500), not decked
        [Fact]
        public async Task MetricsComeFromTheBaysLimits()
        {
            var bays = AddBays(3, 500);
            foreach (var bay in bays)
                bay.WorkingSides = LayoutSides.Back;
            ModelFactory.AddLevelToBays(new[] { bays[2] });
            bays[2].Levels.TopLevel.IsPlanked = false;
            var doc = DbContextManager.Default.ActiveDocument;
            await doc.Assembly.Build();
            doc.CalculateMetrics();
            double Metric(string name) => doc.Metrics.Items.Single(x => x.UnitName == name && x.BayTopLimit != null).BaseValue.Value;

            // 8 standards from the base level: 4 under the first two bays only, 4 carrying the third bay
            Assert.Equal(4 * 2000 + 4 * 4000, Metric("LLL"), 3); // to the top level
            Assert.Equal(4 * 3000 + 4 * 4000, Metric("LLTG"), 3); // to the top guardrail (none on the third bay)
            Assert.Equal(8 * 2000, Metric("LLTL"), 3); // to the top deck
            Assert.Equal(2438.4 * 1219.2 * (3000 + 3000 + 4000), Metric("VOL"), 3);
            Assert.Equal(4500, Metric("MAXE"), 3);
            Assert.Equal(500, Metric("MINE"), 3);
            Assert.Equal(2438.4 * (1000 + 1000 + 2000), Metric("WSA"), 3); // from the first deck to the top guardrail
        }

        static string Messages(Result r) => string.Join(" / ", r.Reasons.Select(x => x.Message + (x as ExceptionalError)?.Exception))
            + string.Join(" / ", DbContextManager.Default.Notifications.Items.SelectMany(n => n.Reasons).Select(x => x.Message + (x as ExceptionalError)?.Exception));

        [Fact]
        public void WallScaffoldIsBuiltAlongWalls()
        {
            var walls = new WallList(new[]
            {
                new WallObject { StartPoint = new Vector3(0, 0, 0), EndPoint = new Vector3(8000, 0, 0), Height = "6 m", Width = "200 mm" },
                new WallObject { StartPoint = new Vector3(8000, 0, 0), EndPoint = new Vector3(8000, 6000, 0), Height = "6 m", Width = "200 mm" },
            });
            var wall = new WallScaffold { Walls = walls };
            var result = wall.Build();
            Assert.True(result.Success, Messages(result));
            Assert.NotEmpty(wall.ChildBays.Items);
        }

        [Fact]
        public void BoilerScaffoldIsBuilt()
        {
            var boiler = new BoilerScaffold { SystemOptions = SettingsManager.GetBoilerScaffoldSystemOptions(), BoilerObject = new BoilerObject { Length = "6 m", Width = "4 m", Height = "8 m" } };
            var result = boiler.Build();
            Assert.True(result.Success, Messages(result));
            Assert.NotEmpty(boiler.ChildBays.Items);
        }

        [Fact]
        public void CircularScaffoldAndStairTowerAreBuilt()
        {
            var circular = new CircularScaffold { TankObject = new TankObject { OuterRadius = "5 m", Height = "6 m" } };
            var result = circular.Build();
            Assert.True(result.Success, Messages(result));
            Assert.NotEmpty(circular.ChildBays.Items);

            var tower = new StairTower();
            result = tower.Build();
            Assert.True(result.Success, Messages(result));
            Assert.NotEmpty(tower.ChildBays.Items);
        }

        [Fact]
        public void DeckBuilderFillsTheBayWidthWithRunnerLengthPlanks()
        {
            var level = AddBays(1)[0].Levels.TopLevel;
            var planks = new DeckBuilder { Assembly = DbContextManager.Default.ActiveAssembly }.AddBayLevelPlanks(level).ToList();
            Assert.NotEmpty(planks);
            Assert.All(planks, x => Assert.Equal(PlankType.Steel, x.Material.GetPlankType()));
            Assert.All(planks, x => Assert.Equal(2438.4, x.Material.Length.Result(0), 1));
            Assert.InRange(planks.Sum(x => x.Material.Width.Result(0)), 900, 1219.2);
        }

        // the stock catalogue's groups (Designer.Data MaterialMaster) as the builders look them up
        [Theory]
        [InlineData(MaterialGroup.Horizontals, HorizontalTypes.StandardLedger)]
        [InlineData(MaterialGroup.AlumTube, HorizontalTypes.Tube)]
        public void CatalogueGroupsGiveHorizontalTypes(MaterialGroup group, HorizontalTypes type)
        {
            Assert.Equal(type, MaterialHelper.GetHorizontalType(group));
        }

        [Theory]
        [InlineData(5500, "3000,2000,500")]
        [InlineData(2600, "2000,500")]
        [InlineData(400, "500")]
        [InlineData(300, "")]
        public void BestCombinationCoversTheLength(double target, string expected)
        {
            var mats = new[] { 3000, 2000, 1000, 500 }.Select(x => new Material { Length = FxValue.CreateDistance(x) }).ToList();
            var result = MaterialHelper.FindBestCombination(mats, target, new IntervalD(-150, 150));
            Assert.Equal(expected, string.Join(",", result.Select(x => x.Length.Result(0))));
        }

        void OnError(Exception e, string msg, string caller) => errors.Add(msg + ": " + e);
    }
}
