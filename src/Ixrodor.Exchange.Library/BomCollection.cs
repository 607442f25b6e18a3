/*
 * Holds bill-of-materials entries as MaterialQuantity models, built either from supplied
 * MaterialQuantityData records or from the repository's BOM set. Load clears the items, defaults
 * Criteria to match everything, queries the repository filtered by Criteria, wraps each record,
 * then calls MarkClean. The part-number indexer and the two totals work only over the items
 * currently held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Ixrodor.Exchange.Data;
using Ixrodor.Exchange.Data.Entities;
using Ixrodor.Exchange.Library;
using Ixrodor.Exchange.Library.Base;

using LiteDB;

namespace Ixrodor.Exchange.Library
{
	public class BomCollection : DbEntityModelCollection<MaterialQuantity, MaterialQuantityData>
	{
		public static BomCollection CreateFrom(IEnumerable<MaterialQuantityData> entities)
		{
			var newCollection = new BomCollection();

			newCollection.AddItems(entities.Select(x => MaterialQuantity.CreateFrom(x)));

			return newCollection;
		}



		/// <summary>
		/// Returns the first item whose material part number equals partNo, or null if none does;
		/// an item with no Material compares as null, so a null partNo matches it.
		/// </summary>
		public MaterialQuantity this[string partNo]
		{
			get
			{
				return Items.FirstOrDefault(x => x.Material?.PartNumber == partNo);
			}
		}



		/// <summary>
		/// Items with no quantity count as zero, so quantities 2, null and 3.5 total 5.5.
		/// </summary>
		public double GetTotalQuantity() => Items.Sum(x => x.Quantity.GetValueOrDefault());


		public double GetTotalWeight() => Items.Sum(x => x.TotalWeight);



		public override void Load()
		{
			// Reset current list
			//--------------------------------------------
			Items.Clear();


			// Create a filter if default set not provided
			//--------------------------------------------
			if (Criteria == null)
			{
				Criteria = x => true;
			}


			// Process database for requested list data
			//--------------------------------------------
			using (var repo = DbContextManager.Default.GetRepository())
			{
				// ToList runs the query while the repository is still open, before the records are
				// wrapped as models.
				AddItems(repo.BOM.Where(Criteria)
					.ToList()
					.Select(x => MaterialQuantity.CreateFrom(x)));
			}


			MarkClean(true);
		}


		/// <summary>
		/// Returns the items of a new collection loaded with filter.
		/// </summary>
		public static IEnumerable<MaterialQuantity> FetchAll(Expression<Func<MaterialQuantityData, bool>> filter = null)
		{
			var collection = new BomCollection();
			collection.Load(filter);

			return collection.Items;
		}
	}
}
