/*
 * Keeps a bill of materials with one entry per material id: adding an item whose material is
 * already present folds its quantities into the existing entry instead of storing a second one.
 * ClearAll bypasses the in-memory list and deletes stored records straight from the LiteDB
 * collection, keeping those flagged as added by the user.
 */
using Ixrodor.Designer.Data;
using LiteDB;
using System.Collections.Generic;
using System.Linq;

namespace Ixrodor.Designer.Library
{
	public class BomCollection : DbEntityModelCollection<MaterialQuantity, MaterialQuantityData>
	{
		public void ClearAll()
		{
			var collection = ((LiteRepository)DbContextManager.Default.GetRepository())
				.Database.GetCollection<MaterialQuantityData>();

			// The results are materialised before deleting so the collection is not modified while
			// it is being enumerated.
			var list = collection.FindAll().ToList();

			foreach (var bom in list)
			{
				// A null flag counts as not user-added, so such records are deleted too.
				if (bom.userAdded != true)
				{
					collection.Delete(bom.id);
				}
			}
		}

		public override void AddItem(MaterialQuantity item)
		{
			var itemAlreadyExists = GetFirst(x => x.MaterialId == item.MaterialId);

			if (itemAlreadyExists != null)
			{
				// Missing values count as zero: an existing Quantity of 2 plus an incoming 3 gives
				// 5, and null plus 4 gives 4.
				itemAlreadyExists.Quantity = itemAlreadyExists.Quantity.GetValueOrDefault() + item.Quantity.GetValueOrDefault();
				itemAlreadyExists.QuantityMod = itemAlreadyExists.QuantityMod.GetValueOrDefault() + item.QuantityMod.GetValueOrDefault();

				// A modifier that sums to zero, such as 1.5 plus -1.5, is stored as null rather
				// than 0.
				if (itemAlreadyExists.QuantityMod == 0.0)
				{
					itemAlreadyExists.QuantityMod = null;
				}
			}
			else
			{
				base.AddItem(item);
			}
		}

		public override void AddItems(IEnumerable<MaterialQuantity> items)
		{
			foreach (var item in items)
			{
				// Each item goes through AddItem, so duplicates within the same batch are merged
				// as well.
				AddItem(item);
			}
		}
	}
}
