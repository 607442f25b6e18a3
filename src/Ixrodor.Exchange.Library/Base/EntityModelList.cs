using System.Collections.Generic;
using System.Linq;
using Ixrodor.Exchange.Data.Entities;

namespace Ixrodor.Exchange.Library.Base
{
    public class EntityModelList<TModel, TEntity> : CollectionModel<TModel>
        where TModel : EntityModel<TEntity>
        where TEntity : IEntityBase, new()
    {
        /// <summary>
        /// Writes each item's properties into its Entity, creating the Entity when missing.
        /// </summary>
        public void MapToChildEntities()
        {
            foreach (var item in Items)
                item.MapToEntity();
        }

        public IEnumerable<TEntity> GetEntityModels(bool mapChildModels = true)
        {
            if (mapChildModels)
                MapToChildEntities();
            // A snapshot list of the items' own entity objects; later changes to Items are not
            // reflected.
            return Items.Select(x => x.Entity).ToList();
        }
    }
}
