using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ixrodor.Exchange.Data.Entities;

namespace Ixrodor.Exchange.Library.Base
{
    /// <summary>
    /// List of models read from and saved to their collection of the Exchange file.
    /// </summary>
    public class DbEntityModelCollection<TModel, TEntity> : EntityModelList<TModel, TEntity>
        where TModel : DbEntityModel<TModel, TEntity>
        where TEntity : IDbEntityBase, new()
    {
        /// <summary>
        /// Filter used by Load().
        /// </summary>
        public Expression<Func<TEntity, bool>> Criteria { get; set; }

        public virtual void Load()
        {
            // Items.Clear() records nothing in RemovedItems, but removals already pending are
            // kept.
            Items.Clear();
            if (Criteria == null)
                Criteria = x => true;

            using (var repository = DbContextManager.Default.GetRepository())
            {
                // ToList reads everything before the repository is disposed.
                AddItems(repository.Query<TEntity>().Where(Criteria).ToList()
                    .Select(x => DbEntityModel<TModel, TEntity>.CreateFrom(x)));
            }
            MarkClean(true);
        }

        public void Load(Expression<Func<TEntity, bool>> criteria)
        {
            Criteria = criteria;
            Load();
        }

        /// <summary>
        /// Upserts all items and deletes the removed ones.
        /// </summary>
        public virtual void Save()
        {
            // Computed first: an item removed and then added again with the same Id is upserted,
            // not deleted. Items with no Id were never stored, so there is nothing to delete.
            var removed = RemovedItems.Where(x => x.Id != null && !Items.Any(y => y.Id == x.Id)).ToList();
            // Mapping first gives new items their ids before the upsert.
            MapToChildEntities();

            using (var repository = DbContextManager.Default.GetRepository())
            {
                foreach (var item in removed)
                    repository.Delete<TEntity>(item.Id);
                foreach (var item in Items)
                    repository.Upsert(item.Entity);
            }

            RemovedItems.Clear();
            foreach (var item in Items)
                item.MarkClean(false);
            MarkClean(true);
        }

        public static IEnumerable<TModel> FetchAll(Expression<Func<TEntity, bool>> filter = null)
        {
            var collection = new DbEntityModelCollection<TModel, TEntity>();
            // A null filter loads every document.
            collection.Load(filter);
            return collection.Items;
        }
    }
}
