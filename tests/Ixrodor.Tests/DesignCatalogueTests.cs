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
    }
}
