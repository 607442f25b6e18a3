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
            DbContextManager.Default.OpenDataFile(Path.Combine(dir, "Design", LiteDbManager.DocumentDbFileName));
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
            Assert.Equal((241.3, 0), (lookup.GetMinPlankWidth(PlankType.Steel, 2438.4), lookup.GetMinPlankWidth(PlankType.Steel, 99000))); // 9.5 in steel planks; none 99 m long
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

        static string P(Vector3 v) => $"({v.X:0.#},{v.Y:0.#})";

        Part[] BuildModel(IEnumerable<Bay> bays)
        {
            foreach (var bay in bays)
                DbContextManager.Default.ActiveModel.AddBayItem(bay);
            DbContextManager.Default.ActiveDocument.Assembly.Build().Wait();
            return DbContextManager.Default.ActiveDocument.Assembly.Parts.GetItems().ToArray();
        }

        [Fact]
        public void BaysArePlacedBesideEachOtherAndBracketsStandOutwards()
        {
            var bay = ModelFactory.CreateBay(new Vector3(1000, 2000, 0)); // RL080 x RL040: 2438.4 x 1219.2
            Assert.Equal("(1000,2000) 0", $"{P(bay.BasePoint)} {bay.RotationZ}");
            Assert.Equal("(3438.4,3219.2)", P(bay.Verticals[LayoutCorners.TopRight].BasePoint));

            // a bay made at a side shares exactly that side; 5 ft ledgers run away from it
            var rl050 = DbContextManager.Default.MaterialLookup.FindHorizontal(1524, IntervalD.ExactFit, HorizontalTypes.StandardLedger);
            foreach (var side in new[] { LayoutSides.Front, LayoutSides.Left, LayoutSides.Back, LayoutSides.Right })
            {
                var beside = ModelFactory.CreateBayAtSide(bay, side, rl050);
                var (own, shared) = (bay.GetSideBaseSegment(side), beside.GetSideBaseSegment(side.OppositeSide()));
                Assert.Equal(P(own.B) + P(own.A), P(shared.A) + P(shared.B));
                Assert.Equal(1524, beside.GetSideLength(side.LeftSide()), 1);
            }
            var moved = ModelFactory.DuplicateBay(bay, bay.Verticals[LayoutCorners.BottomRight].BasePoint);
            Assert.Equal("(3438.4,2000)", P(moved.BasePoint));
            moved.MoveTo(new Vector3(0, 0, 0));
            Assert.Equal("(2438.4,1219.2)", P(moved.Verticals[LayoutCorners.TopRight].BasePoint));

            // an 880 mm RSS3B bracket on the back at 2 m stands out behind the bay
            var bracket = ModelFactory.AddBracketBay(bay, 1, LayoutSides.Back);
            Assert.Equal("(1000,3219.2) (3438.4,3219.2) (3438.4,4099.2) (1000,4099.2)",
                string.Join(" ", new[] { LayoutCorners.BottomLeft, LayoutCorners.BottomRight, LayoutCorners.TopRight, LayoutCorners.TopLeft }.Select(x => P(bracket.Verticals[x].BasePoint))));
            Assert.Equal("RSS3B RSS3B", $"{bracket.GetLedgerMaterial(LayoutSides.Left).PartNumber} {bracket.GetLedgerMaterial(LayoutSides.Right).PartNumber}");
            var parts = BuildModel(new Bay[] { bay, bracket });
            Assert.Equal(2, parts.Count(x => x.Material?.PartNumber == "RSS3B"));
            var planks = parts.Where(x => x.Material?.GetPlankType() == PlankType.Steel).ToList();
            Assert.Equal(3, planks.Count(x => x.StartPoint.Y > 3219.2)); // 4 in the bay, 3 on the bracket
            Assert.All(planks, x => Assert.True(x.StartPoint.X.IsWithin(1000, 3438.4) && x.EndPoint.X.IsWithin(1000, 3438.4) && x.StartPoint.Y.IsWithin(2000, 4099.2)));
        }

        [Fact]
        public void WallScaffoldIsBuiltAlongWalls()
        {
            // an L turning right: by default the bays stand left of the walls, on the outer side, 1 ft off their 200 mm
            var walls = new WallList(new[]
            {
                new WallObject { StartPoint = new Vector3(0, 0, 0), EndPoint = new Vector3(10000, 0, 0), Height = "6 m", Width = "200 mm" },
                new WallObject { StartPoint = new Vector3(10000, 0, 0), EndPoint = new Vector3(10000, -5000, 0), Height = "6 m", Width = "200 mm" },
            });
            var wall = new WallScaffold { Walls = walls };
            var result = wall.Build();
            Assert.True(result.Success, Messages(result));
            var bays = wall.ChildBays.Items.OrderBy(x => x.OrderX).ToList();
            // 10504.8 mm: 4 x 8 ft + RL024 (730); 5504.8 mm: 2 x 8 ft + RL020 (2 ft)
            Assert.Equal("2438.4 2438.4 2438.4 2438.4 730 2438.4 2438.4 609.6", string.Join(" ", bays.Select(x => x.GetSideLength(LayoutSides.Front).ToString("0.#"))));
            Assert.All(bays, x => Assert.Equal(x.GetLedgerMaterial(LayoutSides.Back).Length.Result(0), x.GetSideLength(LayoutSides.Back), 1));
            Assert.All(bays.Take(5), x => Assert.Equal("504.8 1724", $"{x.BasePoint.Y:0.#} {x.Verticals[LayoutCorners.TopLeft].BasePoint.Y:0.#}"));
            Assert.All(bays.Skip(5), x => Assert.Equal("10504.8 11724", $"{x.BasePoint.X:0.#} {x.Verticals[LayoutCorners.TopLeft].BasePoint.X:0.#}"));

            var parts = BuildModel(bays);
            // ledgers at 3 levels, guardrails twice on the outer side and on the 4 end frames, none on shared frames
            Assert.Equal(6 * 6, parts.Count(x => x.Material?.PartNumber == "RL080"));
            Assert.Equal(6 * 2, parts.Count(x => x.Material?.PartNumber == "RCGR080"));
            Assert.Equal(10 * 3, parts.Count(x => x.Material?.PartNumber == "RL040"));
            Assert.Equal(4 * 2, parts.Count(x => x.Material?.PartNumber == "RCGR040"));
            Assert.Equal(6 * 4, parts.Count(x => x.Material?.GetPlankType() == PlankType.Steel)); // 8 ft planks only
        }

        [Fact]
        public void BoilerScaffoldIsBuilt()
        {
            var boiler = new BoilerScaffold { SystemOptions = SystemOptions.CreateFrom(SettingsManager.GetBoilerScaffoldSystemOptions()), BoilerObject = new BoilerObject { Length = "6 m", Width = "4 m", Height = "8 m" } };
            var result = boiler.Build();
            Assert.True(result.Success, Messages(result));
            // 4 ft, 8 ft, 4 ft along (6 m less 16 ft, halved: 561.6 off the side walls); 4 ft, 3 ft, 4 ft across (323.6 off the front and back walls)
            var corners = boiler.ChildBays.Items.SelectMany(x => x.Verticals.Items).Select(x => x.BasePoint).ToList();
            Assert.Equal(9, boiler.ChildBays.Items.Count);
            Assert.Equal((561.6, 5438.4, 323.6, 3676.4), (Math.Round(corners.Min(x => x.X), 1), Math.Round(corners.Max(x => x.X), 1), Math.Round(corners.Min(x => x.Y), 1), Math.Round(corners.Max(x => x.Y), 1)));
        }

        [Fact]
        public void CircularScaffoldAndStairTowerAreBuilt()
        {
            // trapezoid bays between the work face ring (3 m + 1 ft) and the outer ring (+ 4 ft): the outer runners 8 ft
            var circular = new CircularScaffold { TankObject = new TankObject { OuterRadius = "3 m", Height = "6 m" } };
            var result = circular.Build();
            Assert.True(result.Success, Messages(result));
            var bays = circular.ChildBays.Items;
            Assert.Equal(12, bays.Count(x => x is ConnectorBay && x.CanBeBuilt()));
            double Radius(Bay bay, LayoutCorners corner) => bay.Verticals[corner].BasePoint.To2D().DistanceTo(new Vector2(0, 0));
            Assert.All(bays, x => Assert.Equal("4524 4524 3304.8 3304.8", string.Join(" ", new[] { LayoutCorners.TopLeft, LayoutCorners.BottomLeft, LayoutCorners.TopRight, LayoutCorners.BottomRight }.Select(c => Radius(x, c).ToString("0.#")))));
            Assert.Equal(24, BuildModel(bays).Count(x => x.Material?.MaterialGroup == MaterialGroup.Jack)); // 12 bearer lines, 2 legs each

            // the rectangle layout around a 6 m tank: straight bays 8 ft along the ring and 4 ft across, their inner corners on the
            // work face ring (6 m + 1 ft), the outer ones on the ring through the chord 4 ft further out; connector bays between them
            var rect = new CircularScaffold { SystemOptions = SystemOptions.CreateFrom(SettingsManager.GetCircularScaffoldSystemOptions()), TankObject = new TankObject { OuterRadius = "6 m", Height = "5 m" } };
            rect.LayoutOptions.CircularLayoutOptions.LayoutType = CircularLayoutType.Rectangle;
            result = rect.Build();
            Assert.True(result.Success, Messages(result));
            var straight = rect.ChildBays.Items.Where(x => x is not ConnectorBay).ToList();
            Assert.Equal(10, straight.Count);
            Assert.All(straight, x => Assert.Equal("2438.4 2438.4 1219.2 1219.2 7504.7 7504.7 6304.8 6304.8", string.Join(" ",
                new[] { LayoutSides.Left, LayoutSides.Right, LayoutSides.Front, LayoutSides.Back }.Select(s => x.GetSideLength(s).ToString("0.#"))
                .Concat(new[] { LayoutCorners.TopLeft, LayoutCorners.BottomLeft, LayoutCorners.TopRight, LayoutCorners.BottomRight }.Select(c => Radius(x, c).ToString("0.#"))))));
            Assert.Equal(10, rect.ChildBays.Items.Count(x => x is ConnectorBay && x.CanBeBuilt()));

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
