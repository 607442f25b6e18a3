/*
 * Typed entity model contract: holds an entity, maps state to and from it, returns a mapped entity
 * or a clone, and resets mappings.
 */
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.Data;
using LiteDB;

namespace Ixrodor.Designer.Library
{
    public interface IEntityModel<TEntity> : IEntityModel
        where TEntity : IEntityBase
    {
        TEntity Entity { get; set; }
        void MapToEntity();
        void MapFromEntity(TEntity entity);
        TEntity MapAndGetEntity();
        void ResetMappings();
        TEntity CloneEntity();
    }
}
