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
    public class DesignModelTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "ixr-model-" + Guid.NewGuid().ToString("N"));
        readonly Func<Type, string> exchangeNames = BsonMapper.Global.ResolveCollectionName;

        public DesignModelTests()
        {
            Directory.CreateDirectory(dir);
            LiteDbManager.CustomMasterDbFolder = Path.Combine(dir, "Data");
            LiteDbManager.UserDataBackupFolder = Path.Combine(dir, "Backups");
            AppSettings.SettingsFolderPath = Path.Combine(dir, "Settings");
            LiteDbManager.ConfigDatabase();
            BsonMapper.Global.ResolveCollectionName = LiteDbManager.GetCollectionName;
        }

        public void Dispose()
        {
            DbContextManager.Default.CloseDataFile();
            BsonMapper.Global.ResolveCollectionName = exchangeNames;
            Directory.Delete(dir, true);
        }

        string DbPath => Path.Combine(dir, "Drawing", LiteDbManager.DocumentDbFileName);

        void Open()
        {
            MasterDbHelper.EnsureMasterDbExists();
            SettingsManager.LoadDefaultSystemOptions();
            DbContextManager.Default.OpenDataFile(DbPath);
        }

        static Material Ledger(FxValue length) => Material.CreateFrom(new MaterialData { id = ObjectId.NewObjectId(), partNo = "L" + length.Formula(), length = length, materialGroup = MaterialGroup.Ledgers });

        static Bay NewBay(double x) => ModelFactory.CreateBay((Ledger("2.5 m"), null), (Ledger("1.25 m"), null), new Vector3(x, 0, 0));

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
            model.AddCustomObject(new WallObject { Length = "3 m", Height = "2 m" });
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
            Assert.Equal(Math.PI, loaded.RotationZ, 6);
            Assert.Equal(2, loaded.Levels.Items.Count);
            Assert.Equal(new Vector3(3500, 1250, 0), loaded.Verticals.Items[2].BasePoint);
            Assert.Equal("S1", model.Structures.Items.Single().Label);
            Assert.IsType<WallObject>(model.CustomObjects.Items.Single());
            Assert.Equal((FxValue)"0.5 m", model.VerticalOptions.NodeSpacing);
        }

        [Fact]
        public void DefaultSystemOptionsLoadOnFreshMasterDb()
        {
            var sys = new ScaffoldSystem(); sys.LoadDefault();
            MasterDbHelper.AddDefaultScaffoldSystem();
            using (var db = new DbRepository(LiteDbManager.MasterDbFilePath)) { var d = db.ScaffoldSystems.ToList(); Console.WriteLine(d.Count + " " + d[0].ToJson()); }
            sys.LoadDefault();
            Console.WriteLine("E " + sys.Entity?.ToJson());
            Console.WriteLine("S " + (sys.SystemOptions == null));
            SettingsManager.LoadDefaultSystemOptions();
            Assert.NotNull(SettingsManager.AppSystemOptions.UnitOptions);
        }
    }
}
