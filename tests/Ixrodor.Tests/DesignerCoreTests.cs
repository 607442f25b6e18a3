using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using Newtonsoft.Json;
using NLog;
using NLog.Targets;
using Xunit;

namespace Ixrodor.Tests
{
    [Collection("ExchangeDataFile")]
    public class DesignerCoreTests
    {
        // the program sets the internal units (mm, rad, kg) when FxValue is first used
        public DesignerCoreTests() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(FxValue).TypeHandle);

        // a formula value in internal units, shown in display units, added, compared and serialized
        [Fact]
        public void FormulaValue_InternalUnits_Display_Arithmetic_Json()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var length = new FxValue("1.5 m");
            Assert.Equal(1500, length.Result(0), 6);
            Assert.Equal(Math.PI / 2, FxValue.CreateAngle("90deg").Value.Result(0), 6);
            Assert.Equal(4.5359237, FxValue.CreateWeight("10 lb").Value.Result(0), 6);

            var system = DisplayUnits.LocalUnitSystem;
            var designUnits = DisplayUnits.DisplayUnitFunc;
            try
            {
                DisplayUnits.DisplayUnitFunc = null; // a loaded design shows its own units
                DisplayUnits.LocalUnitSystem = UnitSystem.Metric;
                Assert.Equal("1.5 m", length.DisplayFormula());
                DisplayUnits.LocalUnitSystem = UnitSystem.US;
                Assert.Equal("4.921 ft", length.DisplayFormula());
            }
            finally { DisplayUnits.LocalUnitSystem = system; DisplayUnits.DisplayUnitFunc = designUnits; }

            var sum = length + new FxValue("500 mm");
            Assert.Equal(2000, sum.Result(0), 6);
            Assert.True(sum > length && length == new FxValue("1500 mm"));
            Assert.Equal(11000, new FxValue("1.0000 m + 10000 mm").Result(0), 6);

            var settings = new JsonSerializerSettings { Converters = { new FxValueStringConverter(), new ValueSet3MetricConverter() } };
            var json = JsonConvert.SerializeObject(new { fx = sum, point = new Vector3(1000, 2500, 0).AsValueSet3D() }, settings);
            Assert.Contains("\"x\":1.0,\"y\":2.5", json);
            var back = JsonConvert.DeserializeAnonymousType(json, new { fx = default(FxValue), point = default(ValueSet3<double>) }, settings);
            Assert.Equal(2000, back.fx.Result(0), 6);
            Assert.Equal(2500, back.point.AsVector3().Y, 6);
            var unset = JsonConvert.DeserializeAnonymousType("{\"fx\":null,\"optional\":null}", new { fx = default(FxValue), optional = default(FxValue?) }, settings);
            Assert.True(unset.fx.IsEmpty());
            Assert.Null(unset.optional);
        }

        // side and corner algebra between the layout enums and the older eSide
        [Fact]
        public void LayoutSides_FlagsCornersAndOlderEnums()
        {
            var sides = TransformExtensions.ToLayoutSidesEnum(new[] { LayoutSides.Left, LayoutSides.Front, LayoutSides.Left });
            Assert.Equal(new[] { LayoutSides.Front, LayoutSides.Left }, sides.ToList());
            Assert.Equal(LayoutSides.Back, LayoutSides.Front.OppositeSide());
            Assert.Equal(LayoutSides.Left, LayoutSides.Front.RightSide());
            Assert.Equal(LayoutCorners.BottomRight | LayoutCorners.BottomLeft, sides.GetStartCorners());
            Assert.True(LayoutSides.Front.HasCorner(LayoutCorners.BottomLeft));
            Assert.Equal(LayoutCorners.TopLeft, new TransformLayout().WithSides(LayoutSides.Back).GetCorners());

            Assert.Equal("Front;Left", sides.ToOldEnum().ToListString());
            Assert.Equal("Left_Front", ((eContentAlignment)sides.ToOldEnum()).ToString());
            Assert.Equal(Directions3d.Front | Directions3d.Left, sides.ToDirection3d());
            Assert.Equal(sides, (Directions3d.Front | Directions3d.Left | Directions3d.Up).ToLayoutSides());

            // flag lists give the single flags, whatever combined names (All, A, Left_Right) the enum also has
            Assert.Equal(LayoutSides.Front | LayoutSides.Left | LayoutSides.Back | LayoutSides.Right, Directions3d.All.ToLayoutSides());
            Assert.Equal(new[] { 1, 2, 4, 8, 16, 32 }, Directions3d.All.ToList().Select(x => (int)x));
            Assert.Equal(new[] { eSide.Front, eSide.Left, eSide.Back, eSide.Right }, eSide.A.ToListString().Split(';').Select(x => x.EnumParse<eSide>()));
            Assert.Equal("L,R", Ixrodor.Designer.LegacyData.Utils.xExtensions.ToLabelsString(eSide.Left_Right));
        }

        // a warning a build reports lands in the log file
        [Fact]
        public void BuildWarnings_ReachLogFile()
        {
            LogMan.LogFilesPath = Path.Combine(Path.GetTempPath(), "ixrodor-log-" + Guid.NewGuid());
            new Ixrodor.Designer.Library.ResultNotifications().AddWarning("Bay 3: no ledger fits");

            LogManager.Flush();
            var file = ((FileTarget)LogManager.Configuration.FindTargetByName("logfile")).FileName.Render(LogEventInfo.CreateNullEvent());
            using var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            Assert.Contains("|WARN|Bay 3: no ledger fits", reader.ReadToEnd());
        }

        // pairs of lengths that make up a target, short by at most 100 and never over
        [Fact]
        public void ListHelper_PairsWithinTolerance()
        {
            var pairs = ListHelper.GetCombinations(new double[] { 2050, 1000, 1450, 950, 1560 }, 3000, new IntervalD(-100, 0));
            Assert.Equal(new[] { Tuple.Create(2050d, 950d), Tuple.Create(1450d, 1450d) }, pairs);
        }

        [Theory]
        [InlineData("2 m", null, null, null, 2000d)]
        [InlineData("250", 100d, 5000d, null, 250d)]
        [InlineData("50 mm", 100d, 5000d, null, -1d)]
        [InlineData("6 m", 100d, 5000d, null, -1d)]
        [InlineData("90 deg", null, null, null, -1d)]
        [InlineData("abc", null, null, null, -1d)]
        [InlineData("", null, null, null, -1d)]
        [InlineData("", null, null, true, null)]
        public void FormulaValidationRule_Limits(string value, double? min, double? max, bool? nullable, double? expected)
        {
            Assert.Equal(expected, new FormulaValidationRule(UnitType.Distance, min, max, nullable).Evaluate(value, -1));
        }

        [Fact]
        public void FxValueComparer_EmptyFirstThenBySize()
        {
            var values = new List<FxValue?> { new FxValue("2 m"), null, new FxValue("500 mm"), new FxValue(), new FxValue("1.5 m") };
            values.Sort(new FxValueComparer());
            Assert.Equal(new double?[] { null, null, 500, 1500, 2000 }, values.Select(x => x.Result()));
        }
    }
}
