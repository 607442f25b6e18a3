/*
 * Wraps a LiteDB repository for design data. It exposes one query per stored data type and reads
 * ids held in reference fields. It also keeps files in LiteDB file storage, where a file can be
 * looked up by id or by filename. Disposal is observable: the instance records that it was
 * disposed and raises an event.
 */
using Ixrodor.Exchange.Core;
using LiteDB;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

namespace Ixrodor.Designer.Data
{
    public class DbRepository : LiteRepository
    {
        public DbRepository(ILiteDatabase database) : base(database) { }
        /// <summary>
        /// Only this constructor sets DbFilePath, and it stores the connection string exactly as
        /// given. The other constructors leave DbFilePath null.
        /// </summary>
        public DbRepository(string connectionString, BsonMapper mapper = null) : base(connectionString, mapper) { DbFilePath = connectionString; }
        public DbRepository(ConnectionString connectionString, BsonMapper mapper = null) : base(connectionString, mapper) { }
        public DbRepository(Stream stream, BsonMapper mapper = null) : base(stream, mapper) { } 

        [Browsable(false)]
        public event EventHandler OnDisposed;

        public string DbFilePath { get; private set; }
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// The base database is closed first, then IsDisposed is set, and the event is raised last.
        /// Handlers therefore already see IsDisposed as true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            IsDisposed = true;
            OnDisposed?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Each access builds a new query. No collection name is passed, so LiteDB resolves it
        /// through the mapper's ResolveCollectionName, which LiteDbManager.ConfigDatabase points at
        /// GetCollectionName. For example, DocumentData is read from "Documents".
        /// </summary>
        public ILiteQueryable<DocumentData> Documents => Query<DocumentData>();
        public ILiteQueryable<ScaffoldSystemData> ScaffoldSystems => Query<ScaffoldSystemData>();
        public ILiteQueryable<ConceptModelData> Models => Query<ConceptModelData>();
        public ILiteQueryable<AssemblyData> Assemblies => Query<AssemblyData>();
        public ILiteQueryable<BayData> Bays => Query<BayData>();
        public ILiteQueryable<StructureData> Structures => Query<StructureData>();
        public ILiteQueryable<CustomObjectData> CustomObjects => Query<CustomObjectData>();
        public ILiteQueryable<MaterialQuantityData> BOM => Query<MaterialQuantityData>();
        public ILiteQueryable<MaterialData> Materials => Query<MaterialData>();
        public ILiteQueryable<MetricsQuantityData> Metrics => Query<MetricsQuantityData>();
        public ILiteQueryable<PartData> Parts => Query<PartData>();
        public ILiteQueryable<PartModsProfileData> PartModsProfiles => Query<PartModsProfileData>();
        public ILiteQueryable<AttachmentData> AttachedModels => Query<AttachmentData>();

        /// <summary>
        /// The Include calls load the referenced conceptModel and assembly records together with
        /// the first document. The result is null when no document is stored.
        /// </summary>
        public DocumentData RootDocument => Documents.Include(x => x.conceptModel).Include(x => x.assembly).FirstOrDefault();

        public T SingleOrDefaultById<T>(ObjectId id, string collection = null)
        {
            // The id is bound as parameter @0 rather than written into the expression. Passing a
            // collection name overrides the name that would be resolved from T.
            return Query<T>(collection).Where("_id = @0", id).SingleOrDefault();
        }

        public ObjectId GetRefId<T>(T parent, string refName)
        {
            // A DbRef member serializes to a sub-document that holds "$id", so this maps the
            // parent to BSON and reads that id from the named field.
            return LiteDB.BsonMapper.Global.ToDocument(parent)?[refName]["$id"].AsObjectId;
        }

        #region File Storage //https://litedb.org/api/file-storage/

        public LiteFileInfo<string> UploadFile(string id, string fileName)
        {
            return Database.FileStorage.Upload(id, fileName);
        }

        public LiteFileInfo<string> UploadFile(string id, string filename, Stream stream, BsonDocument metadata = null)
        {
            return Database.FileStorage.Upload(id, filename, stream, metadata);
        }

        public LiteFileInfo<string> GetFile(string idOrFileName)
        {
            // Every file info is read and filtered in memory. The first entry whose Id or Filename
            // matches wins.
            return Database.FileStorage.FindAll().Where(x => x.Id.IsEqual(idOrFileName, true, true) || x.Filename.IsEqual(idOrFileName, true, true)).FirstOrDefault();
        }

        public IEnumerable<LiteFileInfo<string>> GetFiles(Expression<Func<LiteFileInfo<string>, bool>> predicate)
        {
            return Database.FileStorage.Find(predicate);
        }

        public IEnumerable<string> GetFileNames()
        {
            return Database.FileStorage.FindAll().Select(x => x.Filename);
        }

        public bool DeleteFile(string idOrFileName)
        {
            // The lookup goes through GetFile, so a caller can pass either an id or a filename.
            // The method returns false when neither matches.
            var file = GetFile(idOrFileName);
            if (file == null) return false;
            return Database.FileStorage.Delete(file.Id);
        }

        #endregion //File Storage
    }
}
