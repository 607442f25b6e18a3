using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Ixrodor.Exchange.Data.Entities;
using LiteDB;

namespace Ixrodor.Exchange.Library.Base
{
    /// <summary>
    /// Model of an entity stored in its own collection of the Exchange file (DbContextManager.Default).
    /// </summary>
    public class DbEntityModel<TModel, TEntity> : EntityModel<TEntity>
        where TModel : DbEntityModel<TModel, TEntity>
        where TEntity : IDbEntityBase, new()
    {
        protected DbEntityModel()
        {
        }

        protected DbEntityModel(TEntity entity) : base(entity)
        {
        }

        protected DbEntityModel(TModel other) : base(other)
        {
        }

        /// <summary>
        /// TModel needs a constructor, of any visibility, taking exactly TEntity. A null entity
        /// gives null.
        /// </summary>
        public static TModel CreateFrom(TEntity entity)
        {
            if (entity == null)
                return null;
            return (TModel)typeof(TModel)
                .GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new[] { typeof(TEntity) }, null)
                .Invoke(new object[] { entity });
        }

        public static TModel Fetch(Expression<Func<TEntity, bool>> criteria)
        {
            // Null when no entity matches.
            return CreateFrom(FetchEntity(criteria));
        }

        public static TModel Fetch(ObjectId id)
        {
            return Fetch(x => x.id == id);
        }

        protected static TEntity FetchEntity(Expression<Func<TEntity, bool>> criteria)
        {
            // Each fetch opens and disposes its own repository.
            using (var repository = DbContextManager.Default.GetRepository())
            {
                return repository.Query<TEntity>().Where(criteria).FirstOrDefault();
            }
        }

        public override void MapFromEntity(TEntity entity)
        {
            Id = entity.id;
            ParentId = entity.parentId;
            base.MapFromEntity(entity);
        }

        public override void MapToEntity()
        {
            base.MapToEntity();
            // A new model gets its ObjectId on the first map. The id is written back to Id, so
            // later saves upsert the same document.
            Entity.id = Id ?? (Id = ObjectId.NewObjectId());
            Entity.parentId = ParentId;
        }

        public virtual void Save()
        {
            MapToEntity();
            using (var repository = DbContextManager.Default.GetRepository())
            {
                repository.Upsert(Entity);
            }
            // Reached only after the upsert, so a failing save leaves the model dirty.
            MarkClean(true);
        }
    }
}
