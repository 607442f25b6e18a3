using System;
using System.IO;
using Ixrodor.Designer;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Library;
using LiteDB;

namespace Ixrodor.Tests
{
    // A temporary folder for the master database, its backups and the settings. LiteDB's global mapper names the
    // collections the Designer's way meanwhile: it is shared with the Exchange library, which names them its own way,
    // so every class that uses this joins the "ExchangeDataFile" collection.
    public abstract class DesignerTestFolder : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, so the master database, backups and settings
        /// never meet those of another test.
        /// </summary>
        protected readonly string dir = Directory.CreateTempSubdirectory("ixr-").FullName;
        /// <summary>
        /// The Exchange resolver is kept so Dispose can restore it; the global mapper outlives the
        /// test.
        /// </summary>
        readonly Func<Type, string> exchangeNames = BsonMapper.Global.ResolveCollectionName;

        protected DesignerTestFolder()
        {
            LiteDbManager.CustomMasterDbFolder = Path.Combine(dir, "Data");
            LiteDbManager.UserDataBackupFolder = Path.Combine(dir, "Backups");
            AppSettings.SettingsFolderPath = Path.Combine(dir, "Settings");
            LiteDbManager.ConfigDatabase();
            BsonMapper.Global.ResolveCollectionName = LiteDbManager.GetCollectionName;
        }

        public virtual void Dispose()
        {
            // The data file is closed before its folder is deleted, so no file in the folder is
            // still held open.
            DbContextManager.Default.CloseDataFile();
            BsonMapper.Global.ResolveCollectionName = exchangeNames;
            Directory.Delete(dir, true);
        }
    }
}
