/*
 * Entity model for database-backed entities that adds undo support, loading by a LINQ predicate on
 * the entity, saving and deleting.
 */
using System;
using System.Linq.Expressions;
using Ixrodor.Designer.Data;

namespace Ixrodor.Designer.Library
{
    public interface IDbEntityModel<TEntity> : IEntityModel<TEntity>, IUndoableBase
        where TEntity : IDbEntityBase
    {
        void Load(Expression<Func<TEntity, bool>> criteria);
        void Save();
        void Delete();
    }
}
