/*
 * Wraps a LiteDB entity in a model that can be fetched, loaded, saved and deleted. Static
 * CreateFrom builds the concrete TObject by reflection, and Fetch runs a criteria query through
 * FetchEntities, takes the first match and wraps it. The database methods choose a repository by
 * the static useMasterDb flag. When the flag is set, they open a new DbRepository on the master db
 * file and dispose it afterwards; otherwise they use the default context's repository and leave it
 * open. MapToEntity and MapFromEntity copy Id and ParentId between model and entity around the
 * base mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;
using LiteDB;
using Newtonsoft.Json;
using System.Reflection;
using System.Xml.Serialization;

namespace Ixrodor.Designer.Library
{
    /// <typeparam name="TObject">The 1st type parameter.</typeparam>
    /// <typeparam name="TEntity">The 2nd type parameter.</typeparam>
    public class DbEntityModel<TObject, TEntity> : EditableEntityBase<TEntity>, IDbEntityModel<TObject, TEntity> where TObject :IDbEntityModel<TObject,TEntity> where TEntity:IDbEntityBase
    {
        /// <summary>
        /// Each closed generic type has its own copy of this flag; when true, every query, save and
        /// delete here opens and disposes its own repository on the master db file.
        /// </summary>
        protected static bool useMasterDb = false;


        protected DbEntityModel(){}
        protected DbEntityModel(TEntity entity) : base(entity){}

        protected DbEntityModel(TObject other) : base(other as EditableEntityBase<TEntity>){}
        
        public static TObject CreateFrom(TEntity entity)
        {
            if (entity == null) return default(TObject);
            // TObject must declare a non-public instance constructor taking exactly one TEntity;
            // without one GetConstructor returns null and the Invoke call throws.
            return (TObject) typeof(TObject)
                .GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.CreateInstance, null,
                    new[] {typeof(TEntity)}, null).Invoke(new object[] {entity});
        }

        public static TObject CreateFrom(TObject other)
        {
            if (other == null) return default(TObject);
            // Same reflection lookup as above, but TObject needs a non-public constructor taking
            // one TObject, used as a copy constructor.
            return (TObject) typeof(TObject)
                .GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.CreateInstance, null,
                    new[] {typeof(TObject)}, null).Invoke(new object[] {other});
        }

        /// <summary>
        /// The first matching entity is wrapped through CreateFrom, which yields default when
        /// nothing matched, and Do then calls MarkClean(false) on the result.
        /// </summary>
        public static TObject Fetch(Expression<Func<TEntity, bool>> criteria) =>
            CreateFrom(FetchEntity(criteria)).Do(x => x.MarkClean(false));

        

        public static TObject Fetch(ObjectId id)
        {
            // The cast through IDbEntityBase lets the lambda reach id for any TEntity meeting the
            // constraint.
            return Fetch(x => (x as IDbEntityBase).id == id);
        }

        

        /// <summary>
        /// All matches are loaded into a list and only the first is kept, or default when there are
        /// none.
        /// </summary>
        protected static TEntity FetchEntity(Expression<Func<TEntity, bool>> criteria) => FetchEntities(criteria).FirstOrDefault();

        protected static TEntity FetchEntity(ObjectId id)
        {
            return FetchEntity(x => (x as IDbEntityBase).id == id);
        }

        public override void MapToEntity()
        {
            base.MapToEntity();
            // A model gets a new ObjectId the first time it is mapped, so it has a key before the
            // upsert in Save; later maps reuse that Id.
            Entity.id = Id ?? (Id= ObjectId.NewObjectId());
            Entity.parentId = ParentId;
        }

        public override void MapFromEntity(TEntity entity)
        {
            this.Id = entity.id;
            this.ParentId = entity.parentId;
            base.MapFromEntity(entity);
        }

        /// <summary>
        /// Because MapToEntity assigns an id, a model that has been mapped but not yet saved no
        /// longer counts as new by this test.
        /// </summary>
        public virtual bool IsNew => Entity?.id == null;

        /// <summary>
        /// New models always count as dirty, so a collection Save upserts them even with no changed
        /// properties.
        /// </summary>
        public override bool IsDirty => base.IsDirty || IsNew;

        protected static IEnumerable<TEntity> FetchEntities(Expression<Func<TEntity, bool>> criteria)
        {
            if (criteria == null)
                throw new IxrodorException("Criteria is required");
            var db = useMasterDb ? new DbRepository(LiteDbManager.MasterDbFilePath) : DbContextManager.Default.GetRepository();
            // Skip 0 and limit int.MaxValue return every match, and ToList materializes them
            // before the master repository is disposed on the next line.
            var result = db.Database.GetCollection<TEntity>().Find(criteria, 0, int.MaxValue)?.ToList();
            if (useMasterDb) db.Dispose();
            return result;
        }
        
        public virtual void Load(Expression<Func<TEntity, bool>> criteria)
        {
            if (criteria == null)
            {
                // Without criteria the model's own Id is used; the lambda captures this model, so
                // Id is read when the query runs.
                if (this.Id != null)
                    criteria = x => (x as IDbEntityBase).id == Id;
                else
                    throw new IxrodorException("Criteria is required");
            }

            Entity = FetchEntity(criteria);
            // When nothing matches, Entity is left null and the model's properties keep their
            // previous values.
            if (Entity == null) return;

            MapFromEntity(Entity);
            MarkClean(true);
        }

        public virtual void Save()
        {
            // Mapping runs first so a new model has its Id before the upsert.
            MapToEntity();
            if (Entity == null)
                return;
                
            var db = useMasterDb ? new DbRepository(LiteDbManager.MasterDbFilePath) : DbContextManager.Default.GetRepository();
            // Id is refreshed from the entity only when Upsert returns true, while MarkClean runs
            // either way.
            if (db.Upsert(Entity))
                Id = Entity.id;

            MarkClean(true);
            if (useMasterDb) db.Dispose();
        }



        public virtual void Delete()
        {
            // Models with no entity or no id have nothing stored and are ignored.
            if (Entity?.id == null) return;
            var db = useMasterDb ? new DbRepository(LiteDbManager.MasterDbFilePath) : DbContextManager.Default.GetRepository();
            // Only a successful delete clears Entity and sets IsDeleted; otherwise the model stays
            // unchanged.
            if (db.Delete<TEntity>(Entity.id))
            {
                Entity = default(TEntity);
                IsDeleted = true;
            }
            if (useMasterDb) db.Dispose();
        }
    }
}
