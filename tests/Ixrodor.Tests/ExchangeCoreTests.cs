using System;
using Ixrodor.Exchange.Core;
using Xunit;

namespace Ixrodor.Tests
{
    public class ExchangeCoreTests
    {
        // a user formula with units is evaluated to mm, stored in internal units and shown again
        [Theory]
        [InlineData("5' 6\"", "ft-in", 1676.4, "5' 6\"")]
        [InlineData("1.5 m", "m", 1500, "1.5 m")]
        [InlineData("3ft + 2in", "in", 965.2, "38 in")]
        public void Formula_EvaluatesToMmAndFormatsBack(string input, string displayUnit, double mm, string shown)
        {
            // Compared to 6 decimals. Example: 5' 6" = 66 in × 25.4 = 1676.4 mm; 3ft + 2in = 38 in
            // = 965.2 mm.
            Assert.Equal(mm, FormulaHelper.Evaluate(input, "mm", "mm").Value, 6);
            // Formatting goes back from mm to the display unit, so a sum of units is shown as one
            // total ("38 in").
            Assert.Equal(shown, FormulaHelper.ConvertFrom(mm, "mm").ToFormula(displayUnit));
        }

        [Theory]
        [InlineData("abc")]
        [InlineData("5 xyz")]
        public void Formula_NotValid_GivesNull(string input)
        {
            // Unknown words and unknown units both give null or false; none of these calls throws.
            Assert.Null(FormulaHelper.Evaluate(input, "mm", "mm"));
            Assert.Null(ValueUnit.Parse(input));
            Assert.False(FormulaHelper.IsValidFormula(input));
        }

        [Fact]
        public void Units_LookupsAndConvert()
        {
            Assert.Equal("ft", FormulaHelper.FindUnitSymbol("5' 6\""));
            Assert.Equal(UnitType.Mass, "lbs".GetUnitType());
            Assert.Equal(UnitType.Distance, "ft-in".GetUnitType());
            Assert.Equal("in", UnitsHelper.FindUnit("Inches").Value.Symbol);
            // 5.5 ft × 12 = 66 in; the long unit name "feet" is accepted as well as a symbol.
            Assert.Equal(66, FormulaHelper.Convert(5.5, "feet", "in"));
            // Units of different types (distance to mass) throw InvalidCastException; an unknown
            // unit throws ArgumentException.
            Assert.Throws<InvalidCastException>(() => FormulaHelper.Convert(1, "m", "kg"));
            Assert.Throws<ArgumentException>(() => FormulaHelper.Convert(1, "m", "parsec"));
        }

        [Fact]
        public void Parse_GivesNullWhenTextIsNoValue()
        {
            Assert.Equal(2.5, "2.5".Parse<double>());
            // Text with a unit is not a plain number, so Parse gives null rather than 1.5.
            Assert.Null("1.5 m".Parse<double>());
        }

        [Fact]
        public void EnumFlags_AddRemoveListAndParse()
        {
            var sides = LayoutSides.Front.AddFlag(LayoutSides.Right);
            Assert.Equal(LayoutSides.Front, sides.RemoveFlag(LayoutSides.Right));
            Assert.Equal(new[] { LayoutSides.Front, LayoutSides.Right }, sides.GetFlags<LayoutSides>());
            Assert.Equal(LayoutSides.Left | LayoutSides.Back, LayoutSides.None.SetFlags(new[] { LayoutSides.Left, LayoutSides.Back }, true));
            Assert.True(sides.Is(LayoutSides.T | LayoutSides.R));
            Assert.Equal("T-side", LayoutSides.Front.GetDescription());
            Assert.Equal("TL", LayoutCorners.TopLeft.ToString());
            Assert.Equal(LayoutSides.Back, "b".NullEnumParse<LayoutSides>(true));
            Assert.Null("Sideways".NullEnumParse<LayoutSides>());
        }
    }
}
