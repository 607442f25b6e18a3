using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data;
using Ixrodor.Exchange.Data.Entities;
using LiteDB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

namespace Ixrodor.Exchange.Library
{
    /// <summary>
    /// Holds one cached repository for the configured data file and the document loaded from it.
    /// </summary>
    public class DbContext
    {

        #region Constructor

        internal DbContext()
        {
            // Database configuration runs once, before the first context is used.
            if (!DbManager.DatabaseConfigured)
                DbManager.ConfigDatabase();
        }

        #endregion

        #region Properties

        public string DataFilePath { get; private set; }

        private static string PathRequired => string.Format(Resources.DatabaseFilePathIsRequired, "The database file path");

        public Document ActiveDocument { get; set; }

        #endregion

        #region Repository

        private DbRepository _dbRepository;

        public DbRepository GetRepository()
        {
            // The cached repository is reused until it raises OnDisposed, and the handler then
            // clears the cache. Because every using block over GetRepository disposes this shared
            // instance, the next call opens a fresh one.
            if (_dbRepository != null)
                return _dbRepository;

            if (string.IsNullOrWhiteSpace(DataFilePath))
                throw new IxrodorException(PathRequired);

            _dbRepository = DbRepository.New(DataFilePath);

            // The existence check runs after the repository is opened. CreateDataFile reaches this
            // for a path that did not exist beforehand.
            if (!File.Exists(DataFilePath))
            {
                throw new FileNotFoundException("Database file '" + DataFilePath + "' could not be found");
            }

            _dbRepository.OnDisposed += _dbRepository_Disposed;

            return _dbRepository;
        }

        private void _dbRepository_Disposed(object sender, EventArgs e)
        {
            if (_dbRepository != null)
            {
                // Unsubscribes so that the disposed repository keeps no reference back to this
                // context.
                _dbRepository.OnDisposed -= _dbRepository_Disposed;
            }

            _dbRepository = null;
        }
        #endregion

        #region Project management

        public void SaveChanges()
        {
            if (_dbRepository == null || _dbRepository.IsDisposed)
                return;
            // Only checkpoints LiteDB, which flushes its log into the data file. Does nothing when
            // no repository is open.
            _dbRepository.Database.Checkpoint();
        }

        private void DisposeRepository()
        {
            if (_dbRepository == null || _dbRepository.IsDisposed)
                return;
            _dbRepository.Dispose();
        }

        private void SetDatabaseFilePath(string dbFilePath)
        {
            DataFilePath = dbFilePath;
            GetRepository();
        }

        private void CreateDataFile(string dbFilePath)
        {
            // Creates any missing folders on the target path.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(dbFilePath)));
            if (string.IsNullOrWhiteSpace(dbFilePath))
                throw new ArgumentException(PathRequired);
            SetDatabaseFilePath(dbFilePath);
            // A new file receives a root Document. InitDocument throws when a file has none.
            var doc = new Document { FileInfo = new FileInfo() };
            doc.Save();
            ActiveDocument = doc;
        }

        public DbRepository OpenDataFile(string dbFilePath)
        {
            if (string.IsNullOrWhiteSpace(dbFilePath))
                throw new ArgumentException(PathRequired);
            // Disposes the current repository before switching files, so the cache is cleared and
            // the new path is used.
            DisposeRepository();

            if (!File.Exists(dbFilePath))
            {
                CreateDataFile(dbFilePath);
            }
            else
            {
                SetDatabaseFilePath(dbFilePath);
                InitDocument();
            }

            return GetRepository();
        }

        public void CloseDataFile()
        {
            DisposeRepository();
            ActiveDocument = null;
        }

        void InitDocument()
        {
            DocumentData doc;
            // Disposing here also drops the cached repository, so the final GetRepository in
            // OpenDataFile opens it again.
            using (var rep = GetRepository())
            {
                doc = rep.Documents.FirstOrDefault();
                if (doc == null)
                    throw new IxrodorException("Root Document data not found");
            }
            ActiveDocument = Document.CreateFrom(doc);
            // Marked clean so that a freshly loaded document does not count as changed.
            ActiveDocument?.MarkClean();
        }




        #endregion

        #region File Storage

        /// <summary>
        /// Upload a file to datafile
        /// </summary>
        /// <param name="id">File ID. Use 'path/filename.ext' to upload with a custom path</param>
        /// <param name="fileName">Complete filename (with path)</param>
        public LiteFileInfo<string> UploadFile(string id, string fileName)
        {
            using (var rep = GetRepository())
            {
                return rep.Database.FileStorage.Upload(id, fileName);
            }
        }

        /// <summary>
        /// Upload a file to datafile
        /// </summary>
        /// <param name="id">File ID. Use 'path/filename.ext' to upload with a custom path</param>
        /// <param name="filename">Complete filename (with path). This or 'stream' must be set</param>
        /// <param name="stream">Source data stream. This or 'filename' must be set</param>
        /// <param name="metadata">Data to be stored with file</param>
        public LiteFileInfo<string> UploadFile(string id, string filename, Stream stream, BsonDocument metadata = null)
        {
            using (var rep = GetRepository())
            {
                return rep.Database.FileStorage.Upload(id, filename, stream, metadata);
            }
        }


        /// <summary>
        /// Get file from Storage
        /// </summary>
        /// <param name="idOrFileName">File id or Filename (with path) whichever is used to store</param>
        public LiteFileInfo<string> GetFile(string idOrFileName)
        {
            // Not wrapped in using, so the cached repository stays open. Every stored file is
            // scanned, matching either the id or the filename.
            return GetRepository().Database.FileStorage.FindAll()
                .Where(x => x.Id.IsEqual(idOrFileName) || x.Filename.IsEqual(idOrFileName)).FirstOrDefault();
        }

        /// <summary>
        /// Get files.
        /// </summary>
        /// <param name="predicate">Optional linq search condition</param>
        public IEnumerable<LiteFileInfo<string>> GetFiles(Expression<Func<LiteFileInfo<string>, bool>> predicate = null)
        {
            // A null predicate returns all files. The list is materialized before returning.
            return GetRepository().Database.FileStorage.Find(predicate ?? (x => true)).ToList();
        }

        /// <summary>
        /// Returns all file names.
        /// </summary>
        public IEnumerable<string> GetFileNames()
        {
            using (var rep = GetRepository())
            {
                return rep.Database.FileStorage.FindAll().Select(x => x.Filename).ToList();
            }
        }

        /// <summary>
        /// Permanently removes file from storage.
        /// </summary>
        /// <param name="idOrFileName">File id or Filename (with path) whichever is used to store</param>
        public bool DeleteFile(string idOrFileName)
        {
            // Resolves by id or filename first, then deletes by the stored id.
            var result = GetFile(idOrFileName);
            if (result == null)
                return false;

            using (var rep = GetRepository())
            {
                return rep.Database.FileStorage.Delete(result.Id);
            }
        }

        /// <summary>
        /// Download file
        /// </summary>
        /// <param name="idOrFileName">File id or Filename (with path) whichever is used to store</param>
        /// <param name="stream">Destination stream</param>
        public LiteFileInfo<string> DownloadFile(string idOrFileName, Stream stream)
        {
            var fileInfo = GetFile(idOrFileName);
            if (fileInfo == null)
                return null;
            return GetRepository().Database.FileStorage.Download(fileInfo.Id, stream);
        }

        /// <summary>
        /// Download file
        /// </summary>
        /// <param name="idOrFileName">File id or Filename (with path) whichever is used to store</param>
        /// <param name="fileName">Destination filename (with path)</param>
        /// <param name="overwrite">Overwrite the destination file if it exists</param>
        public LiteFileInfo<string> DownloadFile(string idOrFileName, string fileName, bool overwrite)
        {
            var fileInfo = GetFile(idOrFileName);
            if (fileInfo == null)
                return null;
            using (var rep = GetRepository())
            {
                return rep.Database.FileStorage.Download(fileInfo.Id, fileName, overwrite);
            }
        }

        /// <summary>
        /// Download the file into byte array (stream)
        /// </summary>
        public byte[] DownloadFileBytes(string idOrFileName)
        {
            var fileInfo = GetFile(idOrFileName);
            if (fileInfo == null)
                return null;
            using (var stream = new MemoryStream())
            {
                // ToArray copies the whole buffer whatever the stream position is.
                GetRepository().Database.FileStorage.Download(fileInfo.Id, stream);
                stream.Position = 0;
                return stream.ToArray();
            }
        }

        #endregion
    }
}
