using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ixrodor.Designer;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Library;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;
using LiteDB;
using Xunit;

namespace Ixrodor.Tests
{
    [Collection("ExchangeDataFile")]
    public class DesignCatalogueTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "ixr-cat-" + Guid.NewGuid().ToString("N"));
        readonly Func<Type, string> exchangeNames = BsonMapper.Global.ResolveCollectionName;

        public DesignCatalogueTests()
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

        [Fact]
        public void MaterialIsSavedFetchedAndDeletedInTheMasterDb()
        {
            var mat = new Material { PartNumber = "TST-1", Description = "Test ledger", Length = "2 m", Weight = "10 kg",
                MaterialGroup = MaterialGroup.Ledger, SupportedSystems = SystemTypes.Ringlock, Color = System.Drawing.Color.Red };
            mat.CustomOptions.Angle = "45 deg";
            mat.CustomOptions.Priority = 2;
            mat.CustomOptions.VerticalType = VerticalType.BaseCollar;
            mat.PartMods.AddItem(new PartMod { PartNumber = "CLAMP", Quantity = 2 });
            mat.Save();
            Assert.NotNull(mat.Id);
            Assert.False(mat.IsDirty);

            var got = Material.Fetch(x => x.partNo == "TST-1");
            Assert.Equal(mat.Id, got.Id);
            Assert.Equal(2000, got.Length.Result(0), 6);
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), got.CustomColor.ToArgb());
            Assert.Equal(Math.PI / 4, got.Angle.Result(0), 6);
            Assert.Equal(2, got.ActivePriority);
            Assert.Equal((int)VerticalType.BaseCollar, got.MaterialType);
            Assert.Equal("CLAMP", got.PartMods.Items.Single().PartNumber);
            Assert.True(got.HasOptionValue(VerticalType.BaseCollar));

            var info = got.ToMaterialInfo();
            Assert.Equal(mat.Id, info.Id);
            Assert.Equal(SystemTypes.Ringlock, info.System);

            var list = new MaterialCollection();
            list.Load(x => x.partNo == "TST-1");
            Assert.Equal("Test ledger", list.Items.Single().Description);

            var again = new Material { Id = mat.Id };
            again.Load(null);
            again.Description = "Changed";
            again.Save();
            Assert.Equal("Changed", Material.Fetch(mat.Id).Description);

            again.Delete();
            Assert.True(again.IsDeleted);
            Assert.Null(Material.Fetch(mat.Id));
        }

        [Fact]
        public void LegacyMaterialMasterIsImportedIntoTheMasterDb()
        {
            var json = "[{'ID':'~M1','PartNo':'L2000','Description':'Ledger 2m','Length':2000,'Weight':10.5,'Active':true,'Priority':3,"
                + "'SupportedScafSystemList':'Ringlock','dbMaterialGroup':" + (int)MaterialGroup.Ledger + ","
                + "'dbCustomOptions':'{\\'_Angle\\':\\'45\\',\\'PartMods\\':\\'CLAMP,CLAMP\\',\\'Manufacturer\\':\\'Acme\\'}'},"
                + "{'ID':'M2','PartNo':'X1','Length':1,'Active':false}]";
            var path = Path.Combine(dir, "legacy.mm");
            File.WriteAllText(path, GZipHelper.CompressToString(json.Replace('\'', '"')));

            var read = Ixrodor.Designer.Library.LegacyData.MaterialConverter.ImportMaterialsFromLegacyMaster(path).ToList();
            Assert.Equal(new[] { "L2000", "X1" }, read.Select(x => x.PartNumber));

            Ixrodor.Designer.Library.LegacyData.MaterialConverter.ImportOldMaterialMaster(path);
            var mat = Material.Fetch(x => x.partNo == "L2000");
            Assert.Equal(MaterialGroup.Ledger, mat.MaterialGroup);
            Assert.Equal(SystemTypes.Ringlock, mat.SupportedSystems);
            Assert.Equal("Acme", mat.Manufacturer);
            Assert.Equal(3, mat.ActivePriority);
            Assert.Equal(2000, mat.Length.Result(0), 6);
            Assert.Equal(Math.PI / 4, mat.Angle.Result(0), 6);
            Assert.Equal(2, mat.PartMods.Items.Single(x => x.PartNumber == "CLAMP").Quantity);
            Assert.Equal(MaterialGroup.Other, Material.Fetch(x => x.partNo == "X1").MaterialGroup);

            Ixrodor.Designer.Library.LegacyData.MaterialConverter.ImportOldMaterialMaster(path, false);
            var all = new MaterialCollection();
            all.Load();
            Assert.Equal(mat.Id, all.Items.Single(x => x.PartNumber == "L2000").Id);
            Assert.Equal(2, all.Items.Count);

            File.WriteAllText(path, "<Materials><Material><PartNo>T1</PartNo><Length>1500</Length><MaterialGroup>Ledger</MaterialGroup>"
                + "<Active>true</Active><SupportedScafSystemList>Cuplock</SupportedScafSystemList><dbCustomOptions>{\"_Spacing\":\"2 in\"}</dbCustomOptions></Material></Materials>");
            var xml = Ixrodor.Designer.Library.LegacyData.MaterialConverter.ImportMaterialsFromOldXmlFile(path).Single();
            Assert.Equal(20, xml.oldId.Length);
            Assert.Equal(MaterialGroup.Ledger, xml.materialGroup);
            Assert.Equal(SystemTypes.Cuplock, xml.systems);
            Assert.Equal(1500, xml.length.Result(0), 6);
            Assert.Equal("2 in", xml.customOptions.Spacing);
        }
    }
}
