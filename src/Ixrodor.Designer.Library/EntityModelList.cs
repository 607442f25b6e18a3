/*
 * Extends the collection model with helpers that copy each child model's values into its entity
 * and return those entities, either all of them or those matching a predicate.
 */
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;
using System;

namespace Ixrodor.Designer.Library
{
    public class EntityModelList<TChild,TChildEntity> : CollectionModel<TChild> where TChild:IEntityModel<TChildEntity> where TChildEntity:IEntityBase
    {
        public EntityModelList() { }

        public void MapToChildEntities()
        {
            foreach (var item in Items) item.MapToEntity();
        }

        /// <summary>
        /// With mapChildModels true, every item is mapped first so the entities reflect current
        /// edits; the Select is lazy, so Entity is read on enumeration.
        /// </summary>
        public IEnumerable<TChildEntity> GetEntityModels(bool mapChildModels = true)
        {
            if (Items.IsNullOrEmpty())
                return Enumerable.Empty<TChildEntity>();
            else
            {
                if (mapChildModels)
                    MapToChildEntities();
                return Items.Select(x => x.Entity);
            }
        }

        /// <summary>
        /// Each item is mapped and tested through MapAndGetEntity lazily, only when the result is
        /// enumerated.
        /// </summary>
        public IEnumerable<TChild> GetItems(Func<TChildEntity, bool> predicate) =>
            Items.Where(x => predicate(x.MapAndGetEntity()));
    }
}
