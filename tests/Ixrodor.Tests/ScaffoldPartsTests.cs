using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ixrodor.Designer;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Library;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using Xunit;

namespace Ixrodor.Tests
{
    // each scaffold kind built by Assembly.Build on a new Ringlock design in US units (the stock Ringlock catalogue's sizes)
    [Collection("ExchangeDataFile")]
    public class ScaffoldPartsTests : DesignerTestFolder
    {
        /// <summary>
        /// Field initialisers run before the constructor, so this holds the setting as it was
        /// before Load and the switch to US units; Dispose puts it back.
        /// </summary>
        readonly bool metric = AppSettings.IsMetric;
        DesignDocument doc;

        public ScaffoldPartsTests()
        {
            AppSettings.Default.Load();
            // Set after Load so no loaded setting leaves the tests metric.
            AppSettings.IsMetric = false;
            MasterDbHelper.EnsureMasterDbExists();
            OpenDrawing("Design");
        }

        public override void Dispose()
        {
            AppSettings.IsMetric = metric;
            base.Dispose();
        }

        void OpenDrawing(string name)
        {
            // Each name opens its own document file under the test folder, so the builds in the
            // loop never share a drawing.
            DbContextManager.Default.OpenDataFile(Path.Combine(dir, name, LiteDbManager.DocumentDbFileName));
            doc = DbContextManager.Default.ActiveDocument;
            doc.ScaffoldSystem = ScaffoldSystem.Fetch(SystemTypes.Ringlock.GetDescription());
            doc.UnitSystem = UnitSystem.US;
        }

        Bay AddBay(double x)
        {
            var bay = ModelFactory.CreateBay(new Vector3(x, 0, 0), "8ft", "4ft");
            doc.ConceptModel.AddBayItem(bay);
            return bay;
        }

        List<Part> Parts(PartGroups group) => doc.Assembly.Parts.GetItems().Where(x => x.PartClass == group).ToList();

        /// <summary>
        /// Parts without material are not counted.
        /// </summary>
        int Count(string partNo) => doc.Assembly.Parts.GetItems().Count(x => x.Material?.PartNumber == partNo);

        // the BOM's "WARNING Some materials missing or substituted" line
        void AssertNoMissingMaterial()
        {
            // Save the assembly, then the BOM table, then read a new collection from store, so the
            // check sees the saved BOM and not the one in memory.
            doc.Assembly.Save();
            doc.SaveBomTable();
            var bom = new BomCollection();
            bom.Load();
            Assert.DoesNotContain(bom.GetItems(), x => x.Material?.PartNumber == "WARNING");
        }

        [Fact]
        public async Task BaysGetGuardrailsToeboardsBaseJacksAndPlanks()
        {
            AddBay(0);
            await doc.Assembly.Build();
            // open on four sides: two California guardrails and a steel toeboard a side on the top level
            Assert.Equal(4, Count("RCGR080"));
            Assert.Equal(4, Count("RCGR040"));
            Assert.Equal(2, Count("RST080"));
            Assert.Equal(2, Count("RST040"));
            Assert.Equal(4, Count("RSP080"));
            Assert.Equal(Enumerable.Repeat("SJ24", 4), Parts(PartGroups.BaseJack).Select(x => x.Material.PartNumber));
            AssertNoMissingMaterial();

            // The bays are 8 ft = 2438.4 mm long, so they are placed end to end at 0, 2438.4 and
            // 4876.8.
            AddBay(2438.4);
            AddBay(4876.8);
            ModelSearch.RejoinBays(doc.ConceptModel.Bays.Items); // as the host joins bays placed side by side
            await doc.Assembly.Build();
            // three adjoining bays share 8 standards; front, back and the two end frames stay open, shared frames get none
            Assert.Equal(12, Count("RCGR080"));
            Assert.Equal(4, Count("RCGR040"));
            Assert.Equal(6, Count("RST080"));
            Assert.Equal(2, Count("RST040"));
            Assert.Equal(12, Count("RSP080"));
            // 4 + 4 standards along the run, one jack each.
            Assert.Equal(Enumerable.Repeat("SJ24", 8), Parts(PartGroups.BaseJack).Select(x => x.Material.PartNumber));
            AssertNoMissingMaterial();
        }

        [Fact]
        public async Task InclinedLaddersAreBuiltOnAThreeLevelBay()
        {
            var bay = AddBay(0);
            ModelFactory.AddLevelToBays(new[] { bay });
            bay.InclinedLadders = true;
            bay.AddLadders = true;
            // This is called after the ladder flags are set, so the runs are laid out with them.
            bay.LadderRuns.UpdateLadderRuns(true);
            await doc.Assembly.Build();
            // one aluminium ladder a run: levels 0-1 and 1-2
            var ladders = Parts(PartGroups.Ladder);
            Assert.Equal(2, ladders.Count);
            Assert.All(ladders, x => Assert.Equal(MaterialGroup.LaddersSingleAlum, x.Material.MaterialGroup));
            // both at the middle of their side, 75 degrees steep, crossing the side 500 mm above the upper deck and reaching 111 mm
            // over it at 914.4 mm above the deck: run 0-1 outside the left side (x 0) from the ground under the base jacks,
            // 2864.8 / tan 75 + 37.5 = 805.1 mm out; run 1-2 inside the right side (x 2438.4) from level 1, 2500 / tan 75 + 37.5 = 707.4 mm in
            string P(Vector3 v) => $"({v.X:0.#},{v.Y:0.#},{v.Z:0.#})";
            // Sorted by height because part order is not part of the check, and printed to one
            // decimal so float noise does not fail the compare.
            Assert.Equal("(-805.1,609.6,-364.8) (1731,609.6,2000)", string.Join(" ", ladders.OrderBy(x => x.StartPoint.Z).Select(x => P(x.StartPoint))));
            Assert.Equal("(111,609.6,2914.4) (2549.4,609.6,4914.4)", string.Join(" ", bay.LadderRuns.Items.Select(x => P(x.GetTopPoint()))));
        }

        [Fact]
        public async Task VerticalLaddersAreBuiltOnAThreeLevelBay()
        {
            var bay = AddBay(0);
            ModelFactory.AddLevelToBays(new[] { bay });
            bay.InclinedLadders = false; // vertical ladders
            bay.AddLadders = true;
            bay.LadderRuns.UpdateLadderRuns(true);
            await doc.Assembly.Build();
            string P(Vector3 v) => $"({v.X:0.#},{v.Y:0.#},{v.Z:0.#})";
            string Ends(PartGroups group) => string.Join(" ", Parts(group).OrderBy(x => x.StartPoint.Z).Select(x => P(x.StartPoint) + "-" + P(x.EndPoint)));
            // one run 0-2 outside the left side (x 0), from 6 in over the ground under the base jacks (-364.8 + 152.4) to 3 ft over
            // the top deck (4914.4): 5126.8 mm of steel ladders, 7 ft, 7 ft and 3 ft. Turned across the side (the outside default) it
            // stands by the side's first corner, 100 mm along the side and 75 mm + half its 18 in width out; its brackets reach back
            // 100 mm to the line of the corner standard: 1 ft over the foot, 1 ft under each joint, the top ladder's under the top deck
            Assert.Equal(new[] { "SAL07", "SAL07", "SAL03" }, Parts(PartGroups.HoistableLadder).OrderBy(x => x.StartPoint.Z).Select(x => x.Material.PartNumber));
            Assert.All(Parts(PartGroups.HoistableLadder), x => Assert.Equal(MaterialGroup.Ladders, x.Material.MaterialGroup));
            // X is -(75 + 457.2 / 2) = -303.6. The ladders stack 2133.6 + 2133.6 + 914.4 from
            // -212.4, to 1921.2, 4054.8 and 4969.2, which is 54.8 past 4914.4.
            Assert.Equal("(-303.6,100,-212.4)-(-303.6,100,1921.2) (-303.6,100,1921.2)-(-303.6,100,4054.8) (-303.6,100,4054.8)-(-303.6,100,4969.2)", Ends(PartGroups.HoistableLadder));
            // The hooks are at -212.4 + 304.8 = 92.4, 1921.2 - 304.8 = 1616.4 and 4054.8 - 304.8 =
            // 3750, and the last two both sit at 3750.
            Assert.Equal("(-303.6,100,92.4)-(-303.6,0,92.4) (-303.6,100,1616.4)-(-303.6,0,1616.4) (-303.6,100,3750)-(-303.6,0,3750) (-303.6,100,3750)-(-303.6,0,3750)", Ends(PartGroups.LadderHooks));

            // along the side (the bay's ladder direction Left) it stands at the middle of the side 100 mm out, its brackets reaching the frame
            bay.LadderOptions.Direction = AlignDirection.Left;
            // Runs are rebuilt after the direction change; without it the build would reuse the
            // runs laid out for the old direction.
            bay.LadderRuns.UpdateLadderRuns(true);
            await doc.Assembly.Build();
            Assert.Equal("(-100,609.6,-212.4)-(-100,609.6,1921.2) (-100,609.6,1921.2)-(-100,609.6,4054.8) (-100,609.6,4054.8)-(-100,609.6,4969.2)", Ends(PartGroups.HoistableLadder));
            Assert.Equal("(-100,609.6,92.4)-(0,609.6,92.4) (-100,609.6,1616.4)-(0,609.6,1616.4) (-100,609.6,3750)-(0,609.6,3750) (-100,609.6,3750)-(0,609.6,3750)", Ends(PartGroups.LadderHooks));
        }

        [Fact]
        public async Task StairTowerGetsAStairwayALevel()
        {
            var ctx = DbContextManager.Default;
            // Four levels give the four stairways checked below.
            var tower = new StairTower { SystemOptions = SettingsManager.GetStairTowerSystemOptions(), NumLevels = 4, RunnerMaterial = ctx.DefaultRunner, BearerMaterial = ctx.DefaultBearer };
            Assert.True(tower.Build().Success);
            await doc.Assembly.Build();
            // the Ringlock staircase unit of an 8 ft x 4 ft stair bay, one a flight
            Assert.Equal(Enumerable.Repeat("RSCU08", 4), Parts(PartGroups.Stairway).Select(x => x.Material.PartNumber));
            AssertNoMissingMaterial();
        }

        // the wall bays' first node is 4311.4 (1 ft jack and 60 over the 3946.6 chair top); under the roof less the 3 ft top offset and
        // 2 guardrail nodes, 9 m leaves 2774.2 over it, one 2 m level; 8 m leaves 1774.2: the wall bays are one deck, the others reach down
        [Theory]
        [InlineData(9, 6311.4, 7751.4)]
        [InlineData(8, 4311.4, 5751.4)]
        public async Task BoilerScaffoldGetsBaseBeamsAndSupportChairs(int height, double deck, double top)
        {
            var boiler = new BoilerScaffold { SystemOptions = SystemOptions.CreateFrom(SettingsManager.GetBoilerScaffoldSystemOptions()), BoilerObject = new BoilerObject { Length = "7 m", Width = "3 m", Height = $"{height} m" } };
            doc.ConceptModel.AddCustomObject(boiler.BoilerObject);
            doc.ConceptModel.AddStructure(boiler);
            Assert.True(boiler.Build().Success);
            await doc.Assembly.Build();
            // Rounding to 0.1 lets Distinct and equality group values that differ only by float
            // error.
            double R(double v) => System.Math.Round(v, 1);
            // bays 4 ft, 5 ft (1.5136 m left over), 8 ft, 4 ft from 1 ft off the left wall; two 4 ft rows, (3 m - 8 ft) / 2 off the front and back walls
            var lines = new[] { 280.8, 1500, 2719.2 };
            var jacks = Parts(PartGroups.BaseJack);
            // 5 lines of standards along the length x 3 across gives 15.
            Assert.Equal(15, jacks.Count);
            Assert.Equal(lines, jacks.Select(x => R(x.StartPoint.Y)).Distinct().OrderBy(y => y));
            // jacks stand on the 55° hopper slopes (4127.9 high at the walls, tan 55° = 1.4281) on support chairs (20 in, half of it
            // under the jack), and on the base beams in the throat (562.3, where the slopes meet the 79 in beams): 304.8 -> 3692.6 + 254,
            // 1524 -> 1951.4 + 254, 3048 on a beam, 5486.4 (1513.6 from the right wall) -> 1966.3 + 254, 6705.6 -> 3707.5 + 254
            Assert.Equal(new[] { (304.8, 3946.6), (1524, 2205.4), (3048, 562.3), (5486.4, 2220.3), (6705.6, 3961.5) },
                jacks.Select(x => (R(x.StartPoint.X), R(x.StartPoint.Z))).Distinct().OrderBy(x => x.Item1));
            Assert.All(jacks, x => Assert.InRange(x.EndPoint.Z - x.StartPoint.Z, 76.2, 1000)); // within the jack's 3 in - 1 m
            // a 79 in base beam across the throat under each line of standards
            var beams = Parts(PartGroups.BoilerBaseBeam);
            Assert.Equal(lines, beams.Select(x => R(x.StartPoint.Y)).OrderBy(y => y));
            // 4503.3 - 2496.7 = 2006.6 mm (79 in), centred on 3500, half the 7 m length.
            Assert.All(beams, x => Assert.Equal((2496.7, 4503.3, 562.3), (R(x.StartPoint.X), R(x.EndPoint.X), R(x.StartPoint.Z))));
            // a support chair under each base jack on the slopes, none in the throat
            var chairs = Parts(PartGroups.BoilerSupportChair);
            // 4 of the 5 lines along the length stand on the slopes, 4 x 3 = 12; the throat line
            // stands on the beams.
            Assert.Equal(12, chairs.Count);
            // Each chair starts 254 mm (10 in, half of its 20 in) under its jack's foot.
            Assert.All(chairs, c => Assert.Contains(jacks, j => R(j.StartPoint.X) == R(c.StartPoint.X) && R(j.StartPoint.Y) == R(c.StartPoint.Y) && R(j.StartPoint.Z - 254) == R(c.StartPoint.Z)));
            // one deck; the standards stack from the collars (4251.4 at the walls) in 0.5 m steps past the top node + 100, under the roof less 3 ft
            Assert.Equal(new[] { deck }, Parts(PartGroups.Plank).Select(x => R(x.StartPoint.Z)).Distinct());
            Assert.Equal(top, R(Parts(PartGroups.VerticalPost).Max(x => x.EndPoint.Z)));
            // For 9 m that is under 9000 - 914.4 = 8085.6.
            Assert.True(top < height * 1000 - 914.4);
        }

        [Fact]
        public async Task BoilerScaffoldGetsSideBracketBays()
        {
            var boiler = new BoilerScaffold { SystemOptions = SystemOptions.CreateFrom(SettingsManager.GetBoilerScaffoldSystemOptions()), BoilerObject = new BoilerObject { Length = "7 m", Width = "5 m", Height = "9 m" } };
            doc.ConceptModel.AddCustomObject(boiler.BoilerObject);
            doc.ConceptModel.AddStructure(boiler);
            boiler.BracketSides = LayoutSides.Left | LayoutSides.Front;
            Assert.True(boiler.Build().Success);
            await doc.Assembly.Build();
            double R(double v) => System.Math.Round(v, 1);
            // 3 x 2 bays, an 880 mm bracket in from the 1 ft left offset and from the (5 m - 880 - 8 ft - 4 ft) / 2 front offset
            var bays = boiler.ChildBays.Items.Where(x => !x.IsConnectorBay).ToList();
            Assert.Equal(6, bays.Count);
            var corners = bays.SelectMany(x => x.Verticals.Items).Select(x => x.BasePoint).ToList();
            // 304.8 + 880 = 1184.8, and (5000 - 880 - 2438.4 - 1219.2) / 2 = 231.2, + 880 =
            // 1111.2.
            Assert.Equal((1184.8, 1111.2), (R(corners.Min(x => x.X)), R(corners.Min(x => x.Y))));
            // a bracket bay at each of the three deck levels of the two left and three front bays, reaching out to the offsets
            var brackets = bays.SelectMany(x => x.BracketBays).ToList();
            // 3 front bays x 3 decks = 9, and 2 left bays x 3 = 6.
            Assert.Equal(new[] { (LayoutSides.Front, 9), (LayoutSides.Left, 6) }, brackets.GroupBy(x => x.ParentSide.Value).Select(x => (x.Key, x.Count())).OrderBy(x => x.Key));
            Assert.Equal(new[] { 4311.4, 6311.4, 8311.4 }, brackets.Select(x => R(x.BasePoint.Z)).Distinct().OrderBy(z => z));
            Assert.All(brackets.Where(x => x.ParentSide == LayoutSides.Left).SelectMany(x => x.Verticals.Items), v => Assert.InRange(R(v.BasePoint.X), 304.8, 1184.8));
            Assert.All(brackets.Where(x => x.ParentSide == LayoutSides.Front).SelectMany(x => x.Verticals.Items), v => Assert.InRange(R(v.BasePoint.Y), 231.2, 1111.2));
            Assert.All(brackets, x => Assert.Equal("RSS3B", x.GetBracketMaterial().PartNumber));
            // the corner between them is a connector bay from the front bracket's end to the left one's
            var corner = boiler.ChildBays.Items.Single(x => x.IsConnectorBay).Verticals.Items.Select(x => x.BasePoint).ToList();
            Assert.Equal((304.8, 231.2), (R(corner.Min(x => x.X)), R(corner.Min(x => x.Y))));
            // one side bracket a bracket line and deck (4 front, 3 left), no 2'11" ledger bays, no jack under a bracket: 3 x 4 standards
            Assert.Equal(21, Count("RSS3B"));
            Assert.Equal(0, Count("RL211"));
            // The 3 x 2 bays have 4 x 3 = 12 standards, and the brackets add none.
            Assert.Equal(12, Parts(PartGroups.BaseJack).Count);
        }

        [Fact]
        public async Task TwentyBuildsOnNewDrawingsGiveNoError()
        {
            var errors = new List<string>();
            void OnError(System.Exception e, string msg, string caller) => errors.Add(msg + e);
            MessageEvents.ErrorMessageShowEvent += OnError;
            try
            {
                for (int i = 0; i < 20; i++)
                {
                    OpenDrawing("Drawing" + i);
                    AddBay(0);
                    await doc.Assembly.Build();
                    errors.AddRange(DbContextManager.Default.Notifications.Errors.Select(x => x.FlattenMessages()));
                    // A new drawing with one bay gives the same 44 parts on every pass, so nothing
                    // carries over from the drawings opened before.
                    Assert.Equal(44, doc.Assembly.Parts.Count());
                }
            }
            finally { MessageEvents.ErrorMessageShowEvent -= OnError; }
            Assert.Empty(errors);
        }
    }
}
