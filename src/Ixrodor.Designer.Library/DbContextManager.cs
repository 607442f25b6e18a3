using System;
using System.IO;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using LiteDB;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// The add-in's context: the open design database (DesignerDocument.addb) and what is read from it
    /// </summary>
    public static class DbContextManager
    {

        #region Default context logic

        /// <summary>
        /// Guards only the lazy creation below, so concurrent first reads still get a single shared
        /// context. Use of the context afterwards is not locked.
        /// </summary>
        private static readonly object _lock = new object();

        private static DbContext dbContext;

        public static DbContext Default
        {
            get
            {
                lock (_lock) return dbContext ?? (dbContext = new DbContext());
            }
        }

        #endregion
    }

    public class DbContext
    {

        #region Constructor

        /// <summary>
        /// Internal, so outside this assembly a context is only reached through
        /// DbContextManager.Default. LiteDB is configured once, before any repository can be
        /// opened.
        /// </summary>
        internal DbContext()
        {
            if (!LiteDbManager.DatabaseConfigured)
                LiteDbManager.ConfigDatabase();
        }

        #endregion

        #region Properties

        public string DbFilePath { get; private set; }

        public DesignDocument ActiveDocument { get; set; }

        public ConceptModel ActiveModel => ActiveDocument?.ConceptModel;

        public Assembly ActiveAssembly => ActiveDocument?.Assembly;

        public SystemOptions SystemOptions => ActiveDocument?.SystemOptions;

        /// <summary>
        /// With no document open, this falls back to the local display units instead of returning
        /// null.
        /// </summary>
        public UnitSystem UnitSystem => ActiveDocument?.UnitSystem ?? DisplayUnits.LocalUnitSystem;

        public ResultNotifications Notifications { get; } = new ResultNotifications();

        private MaterialList _materialLookup;

        /// <summary>
        /// Master db materials of the active model's system and manufacturer
        /// </summary>
        public MaterialList MaterialLookup
        {
            get
            {
                // Null when no model is active. The shared list is then retargeted to a null
                // system rather than rebuilt.
                var system = ActiveModel?.System;
                if (_materialLookup == null)
                    _materialLookup = new MaterialList();
                // The list is reused across calls. Its System is reassigned only when the active
                // model's system has changed.
                if (!Equals(_materialLookup.System, system))
                    _materialLookup.System = system;
                return _materialLookup;
            }
        }

        public Material DefaultRunner => MaterialLookup.FindLedgerOrTube(SettingsManager.RunnerSize.Result(0), IntervalD.ExactFit, IntervalD.BestOver);

        public Material DefaultBearer => MaterialLookup.FindLedgerOrTube(SettingsManager.BearerSize.Result(0), IntervalD.ExactFit, IntervalD.BestOver);

        /// <summary>
        /// Falls back to the first side bracket when none matches the configured size. It is null
        /// only when there are no side brackets.
        /// </summary>
        public Material DefaultSideBracket => MaterialHelper.GetMaterialByLength(MaterialLookup.SideBrackets, SettingsManager.BracketSize.Result(0), IntervalD.BestFit) ?? MaterialLookup.SideBrackets.FirstOrDefault();

        private int _lastBayNumber;

        /// <summary>
        /// Next free bay number: above every bay saved in the document and every bay of the active model
        /// </summary>
        public int? GetNextBayNumber()
        {
            // Starts from the last number handed out, so repeated calls keep increasing before
            // anything is saved. Example: last 4, saved max 7, model max 5 gives 8, and 8 is
            // remembered.
            int max = _lastBayNumber;
            // The saved bays are read only while a file is open, because GetRepository throws
            // without a path. Max over no bays yields null, which counts as 0.
            if (!string.IsNullOrWhiteSpace(DbFilePath))
                max = Math.Max(max, GetRepository().Bays.ToEnumerable().Max(x => x.number) ?? 0);
            if (ActiveModel?.Bays != null)
                max = Math.Max(max, ActiveModel.Bays.Items.Max(x => x.Number) ?? 0);
            return _lastBayNumber = max + 1;
        }

        #endregion

        #region Repository

        private DbRepository _dbRepository;

        public DbRepository GetRepository()
        {
            // An open repository is reused. A disposed one is replaced by a new repository on the
            // same path.
            if (_dbRepository != null && !_dbRepository.IsDisposed)
                return _dbRepository;

            if (string.IsNullOrWhiteSpace(DbFilePath))
                throw new IxrodorException("Database file path is required");

            _dbRepository = new DbRepository(DbFilePath);
            // Subscribing lets a dispose from any caller clear the cached reference through the
            // handler below.
            _dbRepository.OnDisposed += _dbRepository_Disposed;

            return _dbRepository;
        }

        private void _dbRepository_Disposed(object sender, EventArgs e)
        {
            // Always unsubscribe from the repository that raised the event, so it is not held by
            // this context.
            if (sender is DbRepository repository)
                repository.OnDisposed -= _dbRepository_Disposed;

            // Clear the field only when the event comes from the current repository, so a late
            // event from an older one cannot drop a newer one.
            if (ReferenceEquals(sender, _dbRepository))
                _dbRepository = null;
        }

        public void DisposeDbRepository()
        {
            // The field is left set here. GetRepository already treats a disposed repository as
            // absent.
            if (_dbRepository == null || _dbRepository.IsDisposed)
                return;
            _dbRepository.Dispose();
        }

        #endregion

        #region Project management

        /// <summary>
        /// Open the design database of a drawing, creating it with an empty document when it does not exist
        /// </summary>
        public DbRepository OpenDataFile(string dbFilePath)
        {
            if (string.IsNullOrWhiteSpace(dbFilePath))
                throw new ArgumentException("Database file path is required");

            // The previous repository, document and bay counter are dropped before the path
            // changes, so nothing from the old file leaks into the new one.
            CloseDataFile();
            DbFilePath = dbFilePath;

            if (!File.Exists(dbFilePath))
            {
                // CreateDirectory does nothing when the folder already exists. GetFullPath lets a
                // bare file name resolve to the working directory.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(dbFilePath)));
                var doc = new DesignDocument
                {
                    CreatedOn = DateTime.Now,
                    CreatedBy = Environment.UserName,
                    CreateVersion = AppSettings.ProductVersion?.ToString(),
                    ConceptModel = new ConceptModel(),
                    Assembly = new Assembly { Transform = new Transform() },
                };
                // The new document becomes active before anything is saved. The model and assembly
                // are saved before the document that holds them.
                ActiveDocument = doc;
                doc.ConceptModel.Save();
                doc.Assembly.Save();
                doc.Save();
            }
            else
            {
                // An existing file without a root document is an error rather than being treated
                // as new.
                var data = GetRepository().RootDocument;
                if (data == null)
                    throw new IxrodorException("Root Document data not found");
                ActiveDocument = DesignDocument.CreateFrom(data);
                // Freshly loaded data is marked clean so that loading alone does not count as a
                // change.
                ActiveDocument?.MarkClean();
            }

            return GetRepository();
        }

        public void CloseDataFile()
        {
            DisposeDbRepository();
            ActiveDocument = null;
            DbFilePath = null;
            // Bay numbering for the next file starts again from that file's own bays.
            _lastBayNumber = 0;
        }

        #endregion

        #region File Storage

        /// <summary>
        /// Get file from Storage
        /// </summary>
        /// <param name="idOrFileName">File id or Filename (with path) whichever is used to store</param>
        public LiteFileInfo<string> GetFile(string idOrFileName)
        {
            return GetRepository().GetFile(idOrFileName);
        }

        #endregion
    }
}
