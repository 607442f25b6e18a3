/*
 * Holds MetricsQuantity models read from the repository's Metrics set. Load clears the current
 * items and queries with the current Criteria, which defaults to matching every record. It wraps
 * each record through MetricsQuantity.CreateFrom. The static FetchAll builds a new collection,
 * loads it with an optional filter, and returns its items.
 */
using Ixrodor.Exchange.Data.Entities;
using Ixrodor.Exchange.Library.Base;
using LiteDB;
using System;
using System.Linq.Expressions;
using System.Linq;
using System.Collections.Generic;

namespace Ixrodor.Exchange.Library
{
    public class MetricsCollection : DbEntityModelCollection<MetricsQuantity, MetricsQuantityData>
    {
        public static MetricsCollection CreateFrom(IEnumerable<MetricsQuantityData> entities)
        {
            var list = new MetricsCollection();
            list.AddItems(entities.Select(x => MetricsQuantity.CreateFrom(x)));
            return list;
        }

        override public void Load()
        {
            Items.Clear();
            // A null Criteria becomes match-all, so an unset filter loads the whole set.
            if (Criteria == null) Criteria = x => true;
            using (var repo = DbContextManager.Default.GetRepository())
            AddItems(repo.Metrics.Where(Criteria).ToList().Select(x => MetricsQuantity.CreateFrom(x)));
            MarkClean(true);
        }

        public new static IEnumerable<MetricsQuantity> FetchAll(Expression<Func<MetricsQuantityData, bool>> filter = null)
        {
            var collection = new MetricsCollection();
            collection.Load(filter);
            return collection.Items;
        }

        public MetricsCollection() : base() { }


    }
}
