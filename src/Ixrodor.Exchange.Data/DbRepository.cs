/*
 * Wraps one LiteDB file as a repository with a typed queryable for each entity collection, plus
 * helpers for file storage. Instances are created through New, which checks the extension, or
 * GetActiveDb, which opens DbManager.ActiveDbFile. Collection names come from the global
 * BsonMapper resolver that DbManager.ConfigDatabase sets. Dispose runs its cleanup once, then
 * raises OnDisposed.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;

using Ixrodor.Exchange.Core;

using LiteDB;

using Ixrodor.Exchange.Data.Entities;

namespace Ixrodor.Exchange.Data
{
    public class DbRepository : LiteRepository
    {
        public String DbFilePath { get; private set; }

        public Boolean IsDisposed { get; private set; }

        [Browsable(false)]
        public event EventHandler OnDisposed;

        /// <summary>
        /// Protected, so outside code has to go through New or GetActiveDb.
        /// </summary>
        protected DbRepository(String fileName) :
            base(new ConnectionString()
            {
                Filename = fileName,
                Password = null,
            })
        {
            DbFilePath = fileName;
        }

        public static DbRepository New(string fileName)
        {
            // The check compares against DbManager.DbFileExtension as it is at call time. For
            // example, "a.scaffold" passes and "a.db" throws.
            if (!Path.GetExtension(fileName).IsEqual(DbManager.DbFileExtension, true, true))
            {
                throw new ArgumentException("Incorrect file extension", nameof(fileName));
            }
            return new DbRepository(fileName);
        }

        /// <summary>
        /// Each call opens a new repository on the active file; the caller owns it and must dispose
        /// it.
        /// </summary>
        internal static DbRepository GetActiveDb()
        {
            if (DbManager.ActiveDbFile.IsNullOrEmpty())
            {
                throw new InvalidOperationException("Active database file has not been set");
            }
            return new DbRepository(DbManager.ActiveDbFile);
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so OnDisposed fires at most once.
            if (IsDisposed)
            {
                return;
            }
            base.Dispose(disposing);
            IsDisposed = true;
            // Raised after the base class has closed the database, so handlers must not use this
            // repository.
            OnDisposed?.Invoke(this, new EventArgs());
        }

        public ILiteQueryable<MaterialData> Materials => Query<MaterialData>();

        public ILiteQueryable<MaterialQuantityData> BOM => Query<MaterialQuantityData>();

        public ILiteQueryable<MetricsQuantityData> Metrics => Query<MetricsQuantityData>();

        public ILiteQueryable<PartData> Parts => Query<PartData>();

        public ILiteQueryable<CustomObjectData> CustomObjects => Query<CustomObjectData>();

        public ILiteQueryable<DocumentData> Documents => Query<DocumentData>();

        /// <summary>
        /// Returns the first document in the Documents collection, or null when there is none.
        /// </summary>
        public DocumentData RootDocument => Documents.FirstOrDefault();

        public T SingleOrDefaultById<T>(ObjectId id, String collection = null)
        {
            // Passing a collection name overrides the one resolved from T.
            return Query<T>(collection).Where("_id = @0", id).SingleOrDefault();
        }

        public ObjectId GetRefId<T>(T parent, String refName)
        {
            // Reads the stored "$id" of the reference property refName from the mapped parent
            // document. A null parent gives null.
            return BsonMapper.Global.ToDocument<T>(parent)?[refName]["$id"].AsObjectId;
        }

        public LiteFileInfo<String> UploadFile(string id, string fileName)
        {
            return Database.FileStorage.Upload(id, fileName);
        }

        public LiteFileInfo<String> UploadFile(string id, string filename, Stream stream, BsonDocument metadata = null)
        {
            return Database.FileStorage.Upload(id, filename, stream, metadata);
        }

        public LiteFileInfo<string> GetFile(String idOrFileName)
        {
            // Loads every file entry and returns the first one whose id or file name matches, so a
            // file name shared by several files returns just one of them.
            return Database.FileStorage.FindAll()
                .Where(x => x.Id.IsEqual(idOrFileName, true, true) || x.Filename.IsEqual(idOrFileName, true, true))
                .FirstOrDefault();
        }

        public IEnumerable<LiteFileInfo<String>> GetFiles(Expression<Func<LiteFileInfo<string>, bool>> predicate)
        {
            return Database.FileStorage.Find(predicate);
        }

        public IEnumerable<String> GetFileNames()
        {
            return Database.FileStorage.FindAll().Select(x => x.Filename);
        }

        /// <summary>
        /// Looks up the file by id or file name first. Returns false when nothing matches,
        /// otherwise the result of deleting it.
        /// </summary>
        public bool DeleteFile(String idOrFileName)
        {
            LiteFileInfo<String> fileInfo = GetFile(idOrFileName);
            if (fileInfo == null)
            {
                return false;
            }
            return Database.FileStorage.Delete(fileInfo.Id);
        }
    }
}
