using System;
using System.IO;
using System.IO.Compression;
using System.IO.Packaging;
using System.Linq;
using System.Text;
using Ixrodor.Designer;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.LegacyData;
using Ixrodor.Designer.LegacyData.Utils;
using Ixrodor.Designer.Library;
using Ixrodor.Designer.Library.Utility;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data;
using Ixrodor.Exchange.Data.Viewer;
using LiteDB;
using Xunit;
using ExchangeContext = Ixrodor.Exchange.Library.DbContextManager;

namespace Ixrodor.Tests
{
    [Collection("ExchangeDataFile")]
    public class DesignerStartTests : DesignerTestFolder
    {
        public DesignerStartTests() => DesignerAddIn.Load();

        public override void Dispose()
        {
            DesignerAddIn.CloseDrawing();
            base.Dispose();
        }

        // A drawing as Visio saves it: the document part with the Designer's version cell and one page, "Plan";
        // a legacy drawing holds its scaffold data in a /Scaffold/ScafData.xml part
        string MakeDrawing(string name, string version = "", string legacyData = null)
        {
            const string main = "http://schemas.microsoft.com/office/visio/2012/main", rels = "http://schemas.microsoft.com/visio/2010/relationships/";
            var path = Path.Combine(dir, name);
            using var package = Package.Open(path, FileMode.Create);
            var document = AddPart(package, null, "/visio/document.xml", "application/vnd.ms-visio.drawing.main+xml", rels + "document",
                $"<VisioDocument xmlns='{main}'><DocumentSheet><Section N='User'><Row N='ScaffoldID'><Cell N='Prompt' V='{version}'/></Row></Section></DocumentSheet></VisioDocument>");
            var cells = string.Concat("PageWidth PageHeight PageScale DrawingScale PageLeftMargin PageRightMargin PageBottomMargin PageTopMargin".Split(' ').Select(x => $"<Cell N='{x}' V='1' U='IN'/>"));
            var pages = AddPart(package, document, "/visio/pages/pages.xml", "application/vnd.ms-visio.pages+xml", rels + "pages",
                $"<Pages xmlns='{main}' xmlns:r='http://schemas.openxmlformats.org/officeDocument/2006/relationships'><Page NameU='Plan' Name='Plan'><PageSheet>{cells}</PageSheet><Rel r:id='rId1'/></Page></Pages>");
            AddPart(package, pages, "/visio/pages/page1.xml", "application/vnd.ms-visio.page+xml", rels + "page", $"<PageContents xmlns='{main}'/>");
            if (legacyData != null)
                AddPart(package, null, "/Scaffold/ScafData.xml", "application/xml", "https://www.ixrodor.com/ScaffoldDesigner/ScafData", legacyData);
            return path;
        }

        static PackagePart AddPart(Package package, PackagePart source, string uri, string type, string relationship, string xml)
        {
            var part = package.CreatePart(new Uri(uri, UriKind.Relative), type);
            using (var stream = part.GetStream())
                stream.Write(Encoding.UTF8.GetBytes(xml));
            if (source == null)
                package.CreateRelationship(part.Uri, TargetMode.Internal, relationship);
            else
                source.CreateRelationship(part.Uri, TargetMode.Internal, relationship, "rId1");
            return part;
        }

        [Fact]
        public void DesignIsSavedIntoTheDrawingAndReadBackOnReopening()
        {
            var drawing = MakeDrawing("new.vsdx");
            var doc = DesignerAddIn.OpenDrawing(drawing).Value;
            Assert.Equal("new", doc.Description);
            doc.ProjectName = "Tower";
            doc.ScaffoldSystem = ScaffoldSystem.GetScaffoldSystem(new SystemManufacturer(SystemTypes.Ringlock, null));
            var bay = ModelFactory.CreateNewBay<Bay>();
            DbContextManager.Default.ActiveModel.AddBayItem(bay);
            DbContextManager.Default.ActiveModel.Save();
            DesignerAddIn.SaveDrawing();
            DesignerAddIn.CloseDrawing();

            doc = DesignerAddIn.OpenDrawing(drawing).Value;
            doc.ConceptModel.LoadAllObjects();
            Assert.Equal("Tower", doc.ProjectName);
            Assert.Equal(SystemTypes.Ringlock, DbContextManager.Default.ActiveModel.System.SystemType);
            Assert.Equal(bay.Number, Assert.Single(doc.ConceptModel.Bays.Items).Number);
            Assert.Equal(bay.Number + 1, DbContextManager.Default.GetNextBayNumber());
        }

        [Fact]
        public void VisioPackageTellsTheDataTypeAndTakesTheDesignOutAndIn()
        {
            var drawing = MakeDrawing("made.vsdx");
            Assert.True(VisioHelper.ExtractDataFile(drawing).Failed);

            var dbFile = Path.Combine(dir, "design.addb");
            File.WriteAllBytes(dbFile, new byte[] { 1, 2, 3 });
            using (var visio = new VisioPackage(drawing))
            {
                Assert.Equal(DesignDataFileType.Unknown, visio.GetDataFileType());
                visio.AddScaffoldData(dbFile);
                Assert.Equal(DesignDataFileType.LiteDb, visio.GetDataFileType());
            }
            var extracted = VisioHelper.ExtractDataFile(drawing, Path.Combine(dir, "out.tmp")).Value;
            Assert.Equal(Path.Combine(dir, "out.addb"), extracted);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(extracted));
        }

        [Fact]
        public void LegacyDrawingIsConvertedOnOpening()
        {
            var scaffold = new Scaffold { ID = Guid.NewGuid(), TagNo = "T-100" };
            var model = new ScafModel { ID = Guid.NewGuid() };
            var bay = new ScafBay { ID = Guid.NewGuid(), ModelID = model.ID, ParentElementID = model.ID, dbScafOptions = "{\"_StairOptions\":{\"_StairBayWidth\":1219.2,\"_StairwayBayLength\":2438.4}}" };
            ScafEntityData Record<T>(T x, Guid? parentId) where T : BaseEntityWithGuidId => new ScafEntityData { TypeName = typeof(T).Name, ID = x.ID, ParentID = parentId,
                XmlData = xExtensions.DCSerialize(x).Replace("Ixrodor.Designer.LegacyData", "Ixrodor.ScaffoldDesigner.Data.ScafEntities") };
            var records = new[] { Record(scaffold, null), Record(model, scaffold.ID), Record(bay, model.ID),
                Record(new ScafBayLevel { ID = Guid.NewGuid(), ModelID = model.ID, ParentElementID = bay.ID }, bay.ID) };
            var legacy = xExtensions.XmlSerialize(new ScafDocData { ScaffoldID = scaffold.ID, ScafEntityDataList = records.ToList() }, true);
            var drawing = MakeDrawing("old.vsdx", legacyData: legacy);
            using (var visio = new VisioPackage(drawing))
                Assert.Equal(DesignDataFileType.Xml, visio.GetDataFileType());
            Assert.Equal("6.5", VisioHelper.GetDesignerShortVersion(drawing));

            var doc = DesignerAddIn.OpenDrawing(drawing).Value;
            Assert.Equal("T-100", doc.TagNumber);
            doc.ConceptModel.LoadAllObjects();
            var converted = Assert.Single(doc.ConceptModel.Bays.Items);
            Assert.Single(converted.Levels.Items);
            Assert.Equal((2438.4, 1219.2), (converted.SystemOptions.StairOptions.StairBayLength.Result(0), converted.SystemOptions.StairOptions.StairBayWidth.Result(0)));
            Assert.True(File.Exists(drawing + ".v6_5.bak"));
            Assert.Equal(AppSettings.ProductVersion, VisioHelper.GetDesignerVersion(drawing).Value);
            using (var visio = new VisioPackage(drawing))
                Assert.Equal(DesignDataFileType.LiteDb, visio.GetDataFileType());
        }

        [Fact]
        public void OpenDesignIsExportedToAnExchangeFile()
        {
            var drawing = MakeDrawing("export.vsdx");
            var doc = DesignerAddIn.OpenDrawing(drawing).Value;
            doc.ScaffoldSystem = ScaffoldSystem.GetScaffoldSystem(new SystemManufacturer(SystemTypes.Ringlock, null));
            var ledger = DbContextManager.Default.MaterialLookup[MaterialGroup.Ledgers].First();
            var part = Part.CreateHorizontalPart(HorizontalTypes.StandardLedger, ledger);
            part.StartPoint = Vector3.Zero;
            part.EndPoint = new Vector3(ledger.Length.Result(0), 0, 0);
            doc.Assembly.Parts.AddItem(part);
            doc.Assembly.Save();

            var file = DataExchange.CreateExchangeFile(Path.Combine(dir, "export.scaffold"));
            DataExchange.AddFile(file, drawing, "export.vsdx");
            var exchange = ExchangeContext.Default;
            try
            {
                Assert.Equal("export", exchange.ActiveDocument.Drawing.FileName);
                Assert.Equal(SystemTypes.Ringlock, exchange.ActiveDocument.SystemOptions.SystemType);
                Assert.Equal(ledger.PartNumber, Assert.Single(Ixrodor.Exchange.Library.MaterialCollection.FetchAll()).PartNumber);
                var exported = Assert.Single(Ixrodor.Exchange.Library.PartCollection.FetchAll());
                Assert.Equal(ledger.Length.ResultIn("m"), exported.Material.Length);
                Assert.Equal(ledger.Length.ResultIn("m").Value, exported.Points[1].x.Value, 6);
                Assert.Equal(File.ReadAllBytes(drawing), exchange.DownloadFileBytes("export.vsdx"));
            }
            finally
            {
                exchange.CloseDataFile();
            }
        }

        [Fact]
        public void ExchangeFileIsPublishedToTheViewer()
        {
            DesignerAddIn.OpenDrawing(MakeDrawing("publish.vsdx"));
            var png = new byte[] { 137, 80, 78, 71 };
            DbContextManager.Default.GetRepository().UploadFile(Constants.Thumbnail3dImageName, Constants.Thumbnail3dImageName, new MemoryStream(png));
            var file = DataExchange.CreateExchangeFile(Path.Combine(dir, "publish.scaffold"));
            ExchangeContext.Default.CloseDataFile();
            var data = File.ReadAllBytes(file);

            Assert.True(DataExchange.ExportToViewer(file).Success); // the launcher stand-in, rundll32.exe, was started
            Assert.False(File.Exists(file));
            var upload = File.ReadAllText(Path.Combine(DataExchange.ViewerExchangeFolder, "Upload.scaffoldvr")).Deserialize<VRModel>();
            Assert.Equal("publish", upload.name);
            Assert.Equal((ulong)data.Length, upload.dataSize);
            Assert.Equal(png, upload.previewImage);
            var unpacked = new MemoryStream();
            new GZipStream(new MemoryStream(upload.scaffoldData), CompressionMode.Decompress).CopyTo(unpacked);
            Assert.Equal(data, unpacked.ToArray());

            Assert.Equal("File not found", Assert.Single(DataExchange.ExportToViewer(file).Warnings).Message);
        }

        [Theory]
        [InlineData("7.1.0", "7.1.0")]
        [InlineData("8.0.2", "6.4.777")]
        [InlineData("", null)]
        public void DesignerVersionIsReadFromTheDrawing(string cell, string version)
        {
            var result = VisioHelper.GetDesignerVersion(MakeDrawing("v.vsdx", cell));
            Assert.Equal(version, result.Value?.ToString());
            Assert.Equal(version == null, result.Failed);
        }

        [Fact]
        public void UnreadableLegacyDataOrNoVisioDocumentIsRefused()
        {
            var drawing = MakeDrawing("bad.vsdx", legacyData: "<NotScaffoldData/>");
            Assert.True(DesignerAddIn.OpenDrawing(drawing).Failed);
            Assert.Null(DbContextManager.Default.ActiveDocument);

            var other = Path.Combine(dir, "other.vsdx");
            Package.Open(other, FileMode.Create).Close();
            Assert.Throws<Exception>(() => DesignerAddIn.OpenDrawing(other));
        }
    }
}
