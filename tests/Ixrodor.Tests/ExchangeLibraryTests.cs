using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data;
using Ixrodor.Exchange.Data.Entities;
using Ixrodor.Exchange.Library;
using Xunit;

namespace Ixrodor.Tests
{
    // The Exchange library works on one process-wide data file (DbContextManager.Default).
    [Collection("ExchangeDataFile")]
    public class ExchangeLibraryTests : IDisposable
    {
        private readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "xch-" + Guid.NewGuid().ToString("N"))).FullName;
        private DbContext Context => DbContextManager.Default;

        private string OpenNewFile()
        {
            var path = Path.Combine(_dir, "design.scaffold");
            Context.OpenDataFile(path);
            return path;
        }

        public void Dispose()
        {
            Context.CloseDataFile();
            Directory.Delete(_dir, true);
        }

        private static Material Ledger(string partNo, double length) => new Material
        {
            PartNumber = partNo, Description = "Ledger " + length, MaterialGroup = MaterialGroup.Ledgers,
            SystemType = SystemTypes.RING, Length = length, Weight = 4 * length,
        };

        [Fact]
        public void DocumentMetadataIsSavedAndReadBack()
        {
            var path = OpenNewFile();
            var doc = Context.ActiveDocument;
            doc.Name = "Tank farm";
            doc.Project = new ProjectInfo { JobNumber = "J-17", Notes = "Night work", SiteLocation = new Address { City = "Oslo" } };
            doc.Project.CustomProperties.AddItem(CustomProperty.Create("Client", "ACME"));
            doc.Drawing = new DrawingInfo { FileName = "plan.vsdx", Transform = new Transform { Position = new ValueSet3<double>(1, 2, 3) } };
            doc.Drawing.PlanPage = new PageOptions { Width = 0.42, ScaleFactor = 50, Margins = new Thickness(0.01, 0.01, 0.01, 0.02) };
            doc.Revisions.AddItem(new Revision { Number = "A", Author = "JS" });
            doc.People.Estimator = new Person { Name = "Ann", Phone = "555-0100", Email = "ann@site.example.org", Address = new Address { Email = "ann@example.org" } };
            doc.CustomProperties.AddItem(CustomProperty.Create("Phase", 2));
            doc.Save();
            Context.CloseDataFile();

            Context.OpenDataFile(path);
            var back = Context.ActiveDocument;
            Assert.Equal("Tank farm", back.Name);
            Assert.Equal(new Version(Constants.FileVersion), back.FileVersion);
            Assert.Equal("J-17", back.Project.JobNumber);
            Assert.Equal("Oslo", back.Project.SiteLocation.City);
            Assert.Equal("Night work", back.Project.Notes);
            Assert.Equal("ACME", back.Project.CustomProperties["Client"].Value);
            Assert.Equal(3, back.Drawing.Transform.Position.Value.Z);
            Assert.Equal(21, back.Drawing.PlanPage.GetPageWidth(), 6);
            Assert.Equal(1, back.Drawing.PlanPage.GetPageMargins().Value.Bottom.Value, 6);
            Assert.Equal("JS", back.Revisions.Items.Single().Author);
            Assert.Equal("ann@example.org", back.People.Estimator.Address.Email);
            Assert.Equal(("555-0100", "ann@site.example.org"), (back.People.Estimator.Phone, back.People.Estimator.Email));
            Assert.Equal(2, back.CustomProperties.GetCustomPropertyValue<int>("Phase"));
        }

        [Fact]
        public void MaterialCatalogueIsStoredExportedImportedAndMatched()
        {
            OpenNewFile();
            var catalogue = new MaterialCollection();
            var withPriority = Ledger("L-307", 3.07);
            withPriority.CustomOptions.AddItem(CustomProperty.Create("Priority", 3)); // a single option is written as one element, not a list
            catalogue.AddItems(new[] { Ledger("L-257", 2.57), withPriority });
            catalogue.Save();

            var loaded = new MaterialCollection();
            loaded.Load();
            Assert.Equal(3.07, loaded["L-307"].Length);
            Assert.Equal(SystemTypes.RING, MaterialCollection.FetchAll(x => x.partNo == "L-257").Single().SystemType);

            foreach (var file in new[] { "cat.xml", "cat.json" })
            {
                var path = Path.Combine(_dir, file);
                var imported = new MaterialCollection();
                if (file.EndsWith(".xml")) { loaded.ExportToXml(path); imported.ImportFromXml(path); }
                else { loaded.ExportToJson(path); imported.ImportFromJson(path); }
                Assert.Equal(new[] { "L-257", "L-307" }, imported.Items.Select(x => x.PartNumber).OrderBy(x => x));
                Assert.Equal(12.28, imported["L-307"].Weight.Value, 6);
                Assert.Equal("3", imported["L-307"].CustomOptions.GetValue("Priority").ToString());
            }

            var match = MaterialFinder.Match(new Material { MaterialGroup = MaterialGroup.Ledgers, SystemType = SystemTypes.RING, Length = 2.6 });
            Assert.Equal("L-257", match.Single().PartNumber);
        }

        [Fact]
        public void PartsCustomObjectsBomAndMetricsAreStoredInTheFile()
        {
            OpenNewFile();
            var ledger = Ledger("L-257", 2.57);
            ledger.Save();

            var boiler = new CustomObject { ObjectType = CustomObjectTypes.Boiler, Length = 12, Number = 7, WorkPhase = 2.5 };
            boiler.BoilerOptions = new BoilerOptionsData { height = 30, pendants = new List<BoilerPendantData> { new BoilerPendantData { width = 1.5 } } };
            boiler.Save();

            var part = Part.CreateHorizontalPart(HorizontalTypes.Ledger, ledger);
            part.StartPoint = new ValueSet3<double>(0, 0, 2);
            part.EndPoint = new ValueSet3<double>(2.57, 0, 2);
            part.CustomObject = boiler;
            var parts = new PartCollection();
            parts.AddItem(part);
            parts.Save();

            var bom = new BomCollection();
            bom.AddItems(new[] { new MaterialQuantity { Material = ledger, Quantity = 10 }, new MaterialQuantity { Material = ledger, Quantity = 2 } });
            bom.Save();
            new MaterialQuantity { Material = Ledger("L-307", 3.07), Quantity = 3 }.Save(); // its material is not saved yet

            var metrics = new MetricsCollection();
            metrics.AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.Weight, UnitName = "TWT", UnitValue = 123.4 });
            metrics.Save();

            var back = PartCollection.FetchAll().Single();
            Assert.Equal("L-257", back.PartNumber);
            Assert.Equal(HorizontalTypes.Ledger, back.CustomOptions.HorizontalType);
            Assert.Equal(2.57, back.EndPoint.Value.X);
            Assert.Equal(30, back.CustomObject.BoilerOptions.height);
            var boilerBack = CustomObjectCollection.FetchAll().Single();
            Assert.Equal(1.5, boilerBack.BoilerOptions.pendants.Single().width);
            Assert.Equal((7, 2.5), (boilerBack.Number, boilerBack.WorkPhase));

            var bomBack = new BomCollection();
            bomBack.Load();
            Assert.Equal(15, bomBack.GetTotalQuantity());
            Assert.Equal(12 * 4 * 2.57 + 3 * 4 * 3.07, bomBack.GetTotalWeight(), 6);
            Assert.Equal(10, bomBack["L-257"].Quantity);
            Assert.Equal(3, bomBack["L-307"].Quantity);

            var metric = MetricsCollection.FetchAll().Single();
            Assert.Equal(MetricsQuantityType.Weight, metric.MetricsType);
            Assert.Equal(123.4, metric.UnitValue);
        }

        [Fact]
        public void FilesAreAttachedToTheDataFileAndReadBack()
        {
            OpenNewFile();
            var bytes = new byte[] { 137, 80, 78, 71, 1, 2, 3 };
            Context.UploadFile(Constants.Thumbnail3dImageName, Constants.Thumbnail3dImageName, new MemoryStream(bytes));

            Assert.Equal(bytes.Length, Context.GetFile(Constants.Thumbnail3dImageName).Length);
            Assert.Equal(bytes, Context.DownloadFileBytes(Constants.Thumbnail3dImageName));
            var target = Path.Combine(_dir, "thumb.png");
            Context.DownloadFile(Constants.Thumbnail3dImageName, target, true);
            Assert.Equal(bytes, File.ReadAllBytes(target));

            Assert.True(Context.DeleteFile(Constants.Thumbnail3dImageName));
            Assert.Null(Context.GetFile(Constants.Thumbnail3dImageName));
            Assert.False(Context.DeleteFile(Constants.Thumbnail3dImageName));
        }

        [Theory]
        [InlineData("design.db")]
        [InlineData("design")]
        [InlineData(" ")]
        public void DataFilePathMustEndInScaffold(string fileName)
        {
            var path = Path.Combine(_dir, fileName);
            Assert.Throws<ArgumentException>(() => Context.OpenDataFile(string.IsNullOrWhiteSpace(fileName) ? fileName : path));
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void DataFileMayBeABareFileNameButNotEmpty()
        {
            var folder = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(_dir);
            try { Context.OpenDataFile("bare.scaffold"); }
            finally { Directory.SetCurrentDirectory(folder); }
            Assert.True(File.Exists(Path.Combine(_dir, "bare.scaffold")));
            Assert.NotNull(Context.ActiveDocument);

            var error = Assert.Throws<ArgumentException>(() => Context.OpenDataFile(""));
            Assert.StartsWith("The database file path is required", error.Message);
        }

        [Fact]
        public void LegacyXmlMaterialsAreConvertedToMetres()
        {
            var path = Path.Combine(_dir, "legacy.xml");
            File.WriteAllText(path, "<ArrayOfMaterial><Material><PartNo>LG-2</PartNo><MaterialGroup>Ledgers</MaterialGroup>" +
                "<SupportedScafSystemList>RING;CUPT</SupportedScafSystemList><Length>2570</Length><Weight>10.5</Weight>" +
                "<Active>true</Active><Priority>3</Priority></Material><Material><Description>no part number</Description></Material></ArrayOfMaterial>");
            var materials = new MaterialCollection();
            materials.ImportFromXml(path);

            var ledger = materials["LG-2"];
            Assert.Equal(2.57, ledger.Length.Value, 6);
            Assert.Equal(SystemTypes.RING | SystemTypes.CUP, ledger.SystemType);
            Assert.Equal(3, ledger.CustomOptions.GetCustomPropertyValue<int>("Priority"));
            Assert.Equal(20, materials.Items[1].PartNumber.Length);
            Assert.NotEqual(ledger.Id, materials.Items[1].Id);
        }

        [Theory]
        [InlineData(" l-257 ", null, null, true, "L-257")]      // part number first, case and blanks ignored
        [InlineData("X", 2.60, null, true, "L-257")]            // within the default 0.05 tolerance
        [InlineData("X", 2.65, null, true, "")]                 // outside it
        [InlineData("X", 2.65, 0.1, true, "L-257")]             // wider tolerance
        [InlineData("X", 9.00, null, false, "L-257,L-307")]     // length not matched
        public void MaterialFinderMatchesByPartNumberOrDimensions(string partNo, double? length, double? tolerance, bool matchLength, string expected)
        {
            var lookup = new[] { Ledger("L-257", 2.57), Ledger("L-307", 3.07), new Material { PartNumber = "V-200", MaterialGroup = MaterialGroup.Verticals, Length = 2.57 } }
                .Select(x => x.MapAndGetEntity()).ToList();
            var criteria = new MaterialFinder.MatchCriteria { MatchLength = matchLength, LengthTolerance = tolerance ?? MaterialFinder.MatchCriteria.DimensionTol };
            var input = new MaterialData { partNo = partNo, materialGroup = MaterialGroup.Ledgers, length = length };

            Assert.Equal(expected, string.Join(",", MaterialFinder.Match(input, lookup, criteria).Select(x => x.partNo)));
        }

        [Fact]
        public void MaterialFinderRefusesOtherSystems()
        {
            var lookup = new[] { Ledger("L-257", 2.57).MapAndGetEntity() };
            var asked = new MaterialData { partNo = "X", materialGroup = MaterialGroup.Ledgers, length = 2.57, systems = SystemTypes.KWIK };
            Assert.Empty(MaterialFinder.Match(asked, lookup));
            asked.systems = SystemTypes.RING;
            Assert.Equal("L-257", Assert.Single(MaterialFinder.Match(asked, lookup)).partNo);
        }

        [Fact]
        public void EntitiesCloneAndCompareWithoutIds()
        {
            var material = Ledger("L-257", 2.57).MapAndGetEntity();
            var clone = (MaterialData)material.Clone();
            clone.id = LiteDB.ObjectId.NewObjectId();

            Assert.True(material.IsEqual(clone));
            Assert.False(((IEntityBase)material).IsEqual(clone));
            clone.length = 2.5;
            Assert.False(material.IsEqual(clone));
            Assert.False(new MaterialData().IsEqual(new MaterialData()));
            Assert.Equal(material.partNo, EntityBase.FromBinary<MaterialData>(material.ToBinary()).partNo);
        }
    }
}
