/*
 * Holds database-backed child models for one LiteDB collection and loads, saves and deletes them
 * as a group. Load clears the list, queries with Criteria and wraps each entity through
 * DbEntityModel.CreateFrom. Save deletes stored entries that were removed or marked deleted,
 * upserts dirty ones, then clears RemovedItems. The UseMasterDb flag chooses between a short-lived
 * master-db repository, disposed after each call, and the default context repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ixrodor.Designer.Data;
using LiteDB;

namespace Ixrodor.Designer.Library
{
    public class DbEntityModelCollection<TChild, TChildEntity>:EntityModelList<TChild,TChildEntity> where TChild:IDbEntityModel<TChild, TChildEntity> where TChildEntity:IDbEntityBase
    {
        public DbEntityModelCollection() {}

        /// <summary>
        /// Gets or sets the criteria to use for filtering child items.
        /// </summary>
        public Expression<Func<TChildEntity, bool>> Criteria { get; set; }

        /// <summary>
        /// Each item pushes its own undo snapshot; the collection keeps no snapshot of its
        /// membership.
        /// </summary>
        public void ApplyChanges() => ForEach(x=>x.ApplyChanges());

        public void UndoChanges() => ForEach(x=>x.UndoChanges());

        /// <summary>
        /// Gets or sets a value indicating whether use the instace-level or the master db.
        /// </summary>
        /// <value><c>true</c> if use master db; otherwise, <c>false</c>.</value>
        protected bool UseMasterDb { get; set; } = false;
        
        public virtual bool CollectionExists()
        {
            var db = UseMasterDb ? new DbRepository(LiteDbManager.MasterDbFilePath) : DbContextManager.Default.GetRepository();
            var exists = db.Database.CollectionExists(LiteDbManager.GetCollectionName<TChildEntity>());
            if (UseMasterDb) db.Dispose();
            return exists;
        }

        public virtual void Load()
        {
            Items.Clear();

            // An unset Criteria is replaced by a match-all filter, which is then kept for later
            // Load calls.
            if (Criteria == null) Criteria = x => true;

            var db = UseMasterDb ? new DbRepository(LiteDbManager.MasterDbFilePath) : DbContextManager.Default.GetRepository();
            // ToList runs the query before the master repository may be disposed.
            foreach (var entity in db.Database.GetCollection<TChildEntity>().Query().Where(Criteria).ToList())
                AddItem(DbEntityModel<TChild, TChildEntity>.CreateFrom(entity));
            if (UseMasterDb) db.Dispose();
            MarkClean(true);
        }

        public virtual void Save()
        {
            // Dirty includes new models, so unsaved children get upserted; deleted items are
            // skipped even when dirty.
            var child = Items.Where(x => x.IsDirty && !x.IsDeleted).ToList();
            // Delete targets are non-empty entities of deleted items plus entities of items
            // removed from the list, kept only when they have an id. Union drops duplicates by the
            // entity's equality. This query is deferred and runs in the delete loop below.
            var childEntityDelete = Items.Where(x => x.IsDeleted).Select(x=>x.Entity).Where(x => !x.IsNullOrEmpty())
                .Union(RemovedItems.Select(x=>x.Entity))
                .Where(x => x.id != null);
            
            // Mapping before the upsert gives new children their Id.
            child.ForEach(x => x.MapToEntity());
            
            var db = UseMasterDb ? new DbRepository(LiteDbManager.MasterDbFilePath) : DbContextManager.Default.GetRepository();
            var collection = db.Database.GetCollection<TChildEntity>();
            // Deletes run before upserts.
            foreach (var target in childEntityDelete) db.Delete<TChildEntity>(target.id);
            foreach (var target in child.Select(x => x.Entity)) db.Upsert<TChildEntity>(target);
            if (UseMasterDb) db.Dispose();
            // RemovedItems is cleared only after the writes, so a Save that throws keeps them for
            // a retry.
            RemovedItems.Clear();
            MarkClean(true);
            
        }

        public virtual void Load(Expression<Func<TChildEntity, bool>> criteria)
        {
            Criteria = criteria;
            Load();
        }

        public virtual int DeleteAll()
        {
            // Clears the in-memory items, then deletes every document in the collection and
            // returns the count LiteDB reports.
            Items.Clear();
            var db = UseMasterDb ? new DbRepository(LiteDbManager.MasterDbFilePath) : DbContextManager.Default.GetRepository();
            var count = db.Database.GetCollection<TChildEntity>().DeleteAll();
            if (UseMasterDb) db.Dispose();
            return count;
        }

        public static IEnumerable<TChild> FetchAll(Expression<Func<TChildEntity, bool>> filter = null)
        {
            // A null filter makes Load fall back to match-all.
            var model = new DbEntityModelCollection<TChild, TChildEntity>();
            model.Load(filter);
            return model.Items;
        }
    }
}
