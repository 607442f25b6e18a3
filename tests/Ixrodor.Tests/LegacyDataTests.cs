using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData;
using Ixrodor.Designer.LegacyData.Utils;
using Xunit;

namespace Ixrodor.Tests
{
    public class LegacyDataTests
    {
        // One record of a legacy document: the entity as the old Designer stored it (DataContract XML under its
        // old CLR namespace, or JSON) with the type and parent keys beside it.
        static ScafEntityData Record<T>(T entity, Guid? parentId, bool json) where T : BaseEntityWithGuidId
        {
            var data = new ScafEntityData { TypeName = entity.GetType().Name, ID = entity.ID, ParentID = parentId };
            if (json)
                data.JsonData = entity.JsonSerialize();
            else
                data.XmlData = xExtensions.DCSerialize(entity).Replace("Ixrodor.Designer.LegacyData", "Ixrodor.ScaffoldDesigner.Data.ScafEntities");
            return data;
        }

        // A scaffold, a model, a structure with two bays, two levels in each bay.
        static string WriteLegacyFile(string folder, bool json)
        {
            var scaffold = new Scaffold { ID = Guid.NewGuid(), TagNo = "T-100" };
            var model = new ScafModel { ID = Guid.NewGuid(), BasePoint = new ScafPoint(0, 0, 450), dbTieType = (int)eTieType.PushPull, dbScrewJackType = (int)eJackType.SwivelSJ, dbScafOptions = null, dbCornerType = (int)eCornerType.Overlapping };
            var structure = new ScafStructure { ID = Guid.NewGuid(), ModelID = model.ID, dbScafOptions = "{}", dbGuardrailType = (int)eGuardrailType.Guardrail3, dbGuardrailSides = (int)(eSide.Front | eSide.Left), dbStrJackType = (int)eJackType.BasePlate };
            var bay1 = new ScafBay { ID = Guid.NewGuid(), ModelID = model.ID, ParentElementID = structure.ID, Index = 0, dbHasLadders = false };
            var bay2 = new ScafBay { ID = Guid.NewGuid(), ModelID = model.ID, ParentElementID = structure.ID, Index = 1, dbScafOptions = "{}", dbGuardrailSides = (int)eSide.Right, dbHasLadders = true, dbLadderRunConfig = (int)eLadderRunConfig.External, dbLadderMaterial = (int)eLadderMaterial.Steel };
            var records = new List<ScafEntityData> { Record(scaffold, null, json), Record(model, scaffold.ID, json), Record(structure, model.ID, json), Record(bay1, structure.ID, json), Record(bay2, structure.ID, json) };
            foreach (var bay in new[] { bay1, bay2 })
                for (int i = 0; i < 2; i++)
                    records.Add(Record(new ScafBayLevel { ID = Guid.NewGuid(), ModelID = model.ID, ParentElementID = bay.ID, Index = i }, bay.ID, json));

            var doc = new ScafDocData { ScaffoldID = scaffold.ID, ScafEntityDataList = records };
            var path = Path.Combine(folder, json ? "ScaffoldData.json" : "ScafData.xml");
            File.WriteAllText(path, json ? doc.JsonSerialize() : xExtensions.XmlSerialize(doc, true));
            return path;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LoadsLegacyScaffoldDataWithInheritedSettings(bool json)
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            try
            {
                var doc = ScafDocData.DeserializeFromFile(WriteLegacyFile(folder, json));
                doc.RebuildObjectGraph(doc.ScafEntityDataList);

                Assert.Equal("T-100", doc.ScaffoldData.GetEntity<Scaffold>().TagNo);
                var model = Assert.Single(doc.ModelDataList).GetEntity<ScafModel>();
                var strData = Assert.Single(doc.GetElements<ScafStructure>());
                var structure = strData.GetEntity<ScafStructure>();
                var bayData = doc.GetChildren(strData).ToList();
                Assert.Equal(doc.GetElements<ScafBay>(), bayData);
                Assert.IsType<ScafBay>(bayData[0].GetEntity());

                // join the tree as the program does: each element knows its model and parent
                structure.Model = model;
                var bays = bayData.Select(x => x.GetEntity<ScafBay>()).ToList();
                foreach (var bay in bays)
                {
                    bay.Model = model;
                    bay.ParentStructure = structure;
                    bay.ChildElements ??= new List<ScafElement>();
                    foreach (var level in doc.GetChildren(bayData[bay.Index]).Select(x => x.GetEntity<ScafBayLevel>()))
                    {
                        level.OwnerBay = bay;
                        bay.ChildElements.Add(level);
                    }
                    Assert.Equal(new[] { 0, 1 }, bay.BayLevels.Select(x => x.Index));
                }

                // structure's legacy columns moved into its options, model's are read through
                Assert.Equal(eSide.Front | eSide.Left, structure.GuardrailSides);
                Assert.Equal(eJackType.BasePlate, structure.Options.VerticalOptions.BaseJackType);
                Assert.Equal(eTieType.PushPull, model.TieType);
                Assert.Equal((eCornerType.Overlapping, null), (model.CornerType, model.dbCornerType)); // moved into the options

                // bay 1 has no own settings: it inherits from its structure, then the model
                Assert.Equal(eGuardrailType.Guardrail3, bays[0].GuardrailType);
                Assert.Equal(eSide.Front | eSide.Left, bays[0].GuardrailSides);
                Assert.Equal(eJackType.BasePlate, bays[0].BaseJackType);
                Assert.Equal(eTieType.PushPull, bays[0].TieType);
                Assert.False(bays[0].HasLadders);

                // bay 2 keeps its own sides and ladders
                Assert.Equal(eSide.Right, bays[1].GuardrailSides);
                Assert.True(bays[1].HasLadders);
                Assert.True(bays[1].HasExternalLadders());
                Assert.Equal(eLadderMaterial.Steel, bays[1].LadderMaterial);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
        [Theory]
        [InlineData(eSide.None, eCorner.None, "")]
        [InlineData(eSide.Front, eCorner.Front_Right, "T/R")]
        [InlineData(eSide.Front | eSide.Left, eCorner.Front_Right | eCorner.Left_Front, "T/R,T/L")]
        [InlineData(eSide.Back | eSide.Right, eCorner.Back_Left | eCorner.Right_Back, "B/L,B/R")]
        public void SidesAndCornersConvert(eSide sides, eCorner corners, string cornerLabels)
        {
            Assert.Equal(corners, sides.ToCorners());
            Assert.Equal(cornerLabels, sides.ToCornerLabelsString());
            Assert.Equal(sides, sides.ToEnumList().Select(x => xExtensions.SidesToCorner(x, x.PrevSide())).Select(xExtensions.CornerToSideStart).ToEnum());
            Assert.Equal(sides, xExtensions.StringToEnum(sides.ToAppListString()));
        }

        [Theory]
        [InlineData(eSide.Front, eSide.Right, eCorner.Front_Right)]
        [InlineData(eSide.Right, eSide.Front, eCorner.Front_Right)]
        [InlineData(eSide.Left, eSide.Back, eCorner.Back_Left)]
        [InlineData(eSide.Front, eSide.Back, eCorner.None)]
        public void TwoSidesMeetInACorner(eSide side1, eSide side2, eCorner corner)
        {
            Assert.Equal(corner, xExtensions.SidesToCorner(side1, side2));
        }

        [Theory]
        [InlineData(eSide.Front, eUsedSide.Start, eContentAlignment.Front_Right)]
        [InlineData(eSide.Front, eUsedSide.End, eContentAlignment.Left_Front)]
        [InlineData(eSide.Left, eUsedSide.Start, eContentAlignment.Left_Front)]
        [InlineData(eSide.Back, eUsedSide.Middle, eContentAlignment.Back)]
        public void SideEndsAlignToCorners(eSide side, eUsedSide end, eContentAlignment alignment)
        {
            Assert.Equal(alignment, side.ConvertToContentAlignment(end));
            Assert.Equal(alignment, alignment.ToBaySides().ToContentAlignment());
        }

        [Theory]
        [InlineData(eSide.Front)]
        [InlineData(eSide.Left)]
        [InlineData(eSide.Back | eSide.Right)]
        [InlineData(eSide.Front | eSide.Left | eSide.Back | eSide.Right)]
        public void SideSettingsReadBackOnTheirSides(eSide sides)
        {
            var settings = new SideSettings();
            Assert.Equal(sides, settings.GetFeatureSideValues(eSideFeature.Guardrail, sides));
            settings.GuardrailSides = sides;
            Assert.Equal(sides, settings.GuardrailSides);
            Assert.Equal(sides, new FeatureSideValue(sides).ToSideEnum());
        }

        [Theory]
        [InlineData("Plus", 0.1, 0.2, 0.3)]
        [InlineData("Minus", 0.3, 0.1, 0.2)]
        [InlineData("Times", 1.1, 3, 3.3)]
        [InlineData("DevBy", 1, 3, 0.3333333333)]
        [InlineData("Minus", 1e30, 1e30, 0)]
        [InlineData("Times", 1e30, 2, 2e30)]
        [InlineData("DevBy", 1e30, 4, 2.5e29)]
        public void DecimalArithmeticHasNoBinaryNoise(string op, double a, double b, double expected)
        {
            var result = op switch { "Plus" => a.Plus(b), "Minus" => a.Minus(b), "Times" => a.Times(b), _ => a.DevBy(b) };
            Assert.Equal(expected, result);
        }

        [Fact]
        public void ComparesWithinTolerance()
        {
            Assert.True(1.0.EQ(1.0000001));
            Assert.False(1.0.EQ(1.001));
            Assert.True(1.0.LE(1.0000001) && 1.0000001.GE(1.0));
            Assert.Equal(3, 2.995.Round());
            Assert.Equal(2, 2.995.Truncate(0.001));
            Assert.Equal(0.995, 2.995.DecimalPart(), 9);
        }
    }
}
