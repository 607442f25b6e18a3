/*
 * Keeps a bay's levels ordered by their Index, tracks the lowest and highest as BaseLevel and
 * TopLevel, and answers height and node queries by summing per-level values in index order.
 * AddLevel and RemoveLevel renumber neighbouring levels, copy or delete the bracket bays tied to a
 * level, and for top-anchored edits move the parent bay vertically. RelHeights caches cumulative
 * base heights; GetBaseHeight builds it lazily and only ResetTransforms empties it, so
 * ResetTransforms must follow any change to heights or order for GetBaseHeight to stay current.
 */
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Ixrodor.Designer.Core;

namespace Ixrodor.Designer.Library
{
	public class BayLevelList : EntityModelList<BayLevel, BayLevelData>
	{
		/// <summary>
		/// Maps a level Index to the summed height of all lower levels; an empty dictionary means
		/// the cache has not been built yet.
		/// </summary>
		private Dictionary<int, double> RelHeights = new Dictionary<int, double>();

		internal override void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			base.Items_CollectionChanged(sender, e);
			// Move events are ignored here, so the Moves issued by the reordering below do not
			// restart this pass.
			if (e.Action != NotifyCollectionChangedAction.Move)
			{
				var newItems = e?.NewItems;
				if (newItems != null && ParentBay != null)
				{
					foreach (var newItem in newItems)
					{
						((BayLevel)newItem).SetParentBay(ParentBay);
					}
				}
				var ordered = Items.OrderBy(x => x.Index).ToList();
				var source = Items.Select(x => x.Index);
				var source2 = ordered.Select(x => x.Index);
				// Compares the joined index sequences of the current and sorted orders; for
				// example 0,2,1 against 0,1,2 differ, so each level is moved into its sorted
				// position.
				if (Items.Count > 1 && source2.StringJoin() != source.StringJoin())
				{
					for (var i = 0; i < ordered.Count; i++)
					{
						Items.Move(Items.IndexOf(ordered[i]), i);
					}
				}
				// Both become null when the list is empty.
				TopLevel = ordered.LastOrDefault();
				BaseLevel = ordered.FirstOrDefault();
			}
		}

		/// <summary>
		/// Indexes by level Index, not by position; the setter inserts at that Index and shifts
		/// levels with an equal or higher Index up by one.
		/// </summary>
		public new BayLevel this[int index]
		{
			get
			{
				return Items.FirstOrDefault(x => x.Index == index);
			}
			set
			{
				value.Index = index;
				foreach (var level in Items.Where(x => x.Index >= index))
				{
					level.Index++;
				}
				AddItem(value);
			}
		}

		public Bay ParentBay
		{
			get;
			set;
		}

		/// <summary>
		/// Falls back to 0 when there is no top level.
		/// </summary>
		public int TopLevelIndex => TopLevel?.Index ?? 0;

		public BayLevel TopLevel
		{
			get
			{
				return GetValue<BayLevel>("TopLevel");
			}
			set
			{
				SetValue(value, "TopLevel");
			}
		}

		public BayLevel BaseLevel
		{
			get
			{
				return GetValue<BayLevel>("BaseLevel");
			}
			set
			{
				SetValue(value, "BaseLevel");
			}
		}

		public Vector3 BasePoint => ParentBay?.BasePoint ?? new Vector3(0.0, 0.0, 0.0);

		public double BaseElevation => BasePoint.Z;

		public IEnumerable<BayLevel> ActiveItems()
		{
			return Items.Where(x => !x.Skip);
		}

		public IEnumerable<BayLevel> GetOrderedLevels(bool skipTopLevel = false)
		{
			if (skipTopLevel)
			{
				return Items.Where(x => x.Index != TopLevelIndex).OrderBy(x => x.Index);
			}
			return Items.OrderBy(x => x.Index);
		}

		public IEnumerable<BayLevel> GetPlankedLevels()
		{
			return Items.Where(x => x.IsPlanked).OrderBy(x => x.Index);
		}

		public BayLevel GetTopPlankedLevel()
		{
			return GetPlankedLevels().LastOrDefault();
		}

		public BayLevel GetFistPlankedLevel()
		{
			return GetPlankedLevels().FirstOrDefault();
		}

		public BayLevel GetLevelByIndex(int index)
		{
			return Items.FirstOrDefault(x => x.Index == index);
		}

		public int GetBaseNodeIndex(int levelIndex)
		{
			var result = 0;
			if (levelIndex > 0 && !Items.IsNullOrEmpty())
			{
				// Sums node counts of the lowest levelIndex levels; for example levelIndex 2 over
				// levels with 4 and 6 nodes gives 10.
				result = GetOrderedLevels().Take(levelIndex).Sum(x => x.GetMaxNumNodes());
			}
			return result;
		}

		public double GetBaseHeight(int levelIndex = 0)
		{
			// Built only when empty; heights 2000 and 1500 give 0 for Index 0 and 2000 for Index
			// 1.
			if (RelHeights.IsNullOrEmpty())
			{
				lock (RelHeights)
				{
					var num = 0.0;
					foreach (var BayLevel in GetOrderedLevels())
					{
						RelHeights[BayLevel.Index] = num;
						num += BayLevel.GetHeight();
					}
				}
			}
			// An Index missing from the cache returns 0.
			return RelHeights.GetValueOrDefault(levelIndex, 0.0);
		}

		public double GetTotalHeight(bool skipTopLevel = false)
		{
			double result = 0;
			if (!Items.IsNullOrEmpty())
			{
				result = GetOrderedLevels(skipTopLevel).Sum(x => x.GetHeight());
			}
			return result;
		}

		public int GetTotalNodes(bool skipTopLevel = false)
		{
			var result = 0;
			if (!Items.IsNullOrEmpty())
			{
				result = GetOrderedLevels(skipTopLevel).Sum(x => x.GetMaxNumNodes());
			}
			return result;
		}

		public BayLevel GetBelowTopLevel() { return Items.FirstOrDefault(x => x.Index == (TopLevelIndex - 1)); }

		public void ResetTransforms()
		{
			var baseElevation = 0.0;
			foreach (var level in GetOrderedLevels())
			{
				// Each level's base point sits above the bay's base point by the summed heights of
				// the levels below it.
				level.BasePoint = BasePoint.OffsetZ(baseElevation);
				baseElevation += level.GetHeight();
				if (ParentBay != null)
				{
					foreach (var sideSetting in level.SideSettings.Items.Where(x => x.LedgerOptions?.BaySize != null))
					{
						var baySize = sideSetting.LedgerOptions.BaySize.Result(0);
						var sideLength = ParentBay.GetSideLength(sideSetting.ParentSide.GetValueOrDefault());
						// Ledger options whose bay size differs from the side length by more than
						// 100 have their material reset.
						if (MathLib.AbsMinus(baySize, sideLength) > 100.0)
						{
							sideSetting.LedgerOptions.ResetMaterial(true, false);
						}
					}
				}
			}
			foreach (var level2 in Items.Where(x => x.IsPlanked).ToList())
			{
				level2.GetNumPlanks(true);
			}
			// Clearing here makes the next GetBaseHeight call rebuild from the new heights.
			RelHeights.Clear();
		}

		public BayLevel AddLevel(int? levelIndex = null, bool topAnchored = false, double? levelHeight = null)
		{
			if (levelIndex == null)
			{
				// By default, a top-anchored insert goes at the bottom (Index 0), and any other
				// insert goes above the current top level.
				levelIndex = (topAnchored ? 0 : ParentBay.Levels.TopLevelIndex);
			}
			else if (!ParentBay.Levels.Items.Select(x => x.Index).Contains(levelIndex.Value))
			{
				throw new IndexOutOfRangeException("Level index is out of range");
			}
			BayLevel level = null;
			// This level is the template for the new one; it is null when the list is empty.
			var levelByIndex = GetLevelByIndex(MathLib.Max(levelIndex.Value, 0));
			if (Items.Count() == 0)
			{
				level = new BayLevel
				{
					Index = 0
				};
			}
			else
			{
				level = BayLevel.CreateFrom(levelByIndex);
				// With levels 0..2, AddLevel(1) creates Index 2 and the old level 2 becomes 3;
				// top-anchored inserts take levelIndex itself.
				level.Index = levelIndex.Value + (topAnchored ? 0 : 1);
				// The template becomes planked if GetNextLevel returns a planked level.
				if (levelByIndex.GetNextLevel()?.IsPlanked ?? false)
				{
					levelByIndex.IsPlanked = true;
				}
				Items.Where(x => x.Index >= level.Index).ToList().ForEach(delegate(BayLevel x)
				{
					x.Index++;
				});
			}
			if (levelHeight.HasValue)
			{
				level.SetHeight(levelHeight.Value);
			}
			AddItem(level);
			if (topAnchored)
			{
				// Lowers the bay by the new level's height so that its top stays at the same
				// elevation.
				ParentBay.Translate(0.0, 0.0, -level.GetHeight());
				ParentBay.ResetTransforms();
			}
			if (levelByIndex != null)
			{
				// Bracket bays on the template are duplicated, raised by the elevation difference,
				// and made to support the new level.
				var toAdd2 = level.GetBaseElevation() - levelByIndex.GetBaseElevation();
				var list = levelByIndex.GetBracketBays().ToList();
				if (!list.IsNullOrEmpty())
				{
					foreach (var dupeFrom in list)
					{
						var bracketBay = ModelFactory.DuplicateBay<BracketBay>(dupeFrom);
						bracketBay.Translate(new Vector3(0.0, 0.0, toAdd2));
						ParentBay.ChildBays.AddItem(bracketBay);

						//What level does it support?
						bracketBay.SupportLevelIndex = level.Index;

						bracketBay.SetParentBay(ParentBay);

					}
				}
			}
			return level;
		}

		public IEnumerable<BayLevel> AddLevels(int numLevels, int? levelIndex = null, bool topAnchored = false)
		{
			var result = new List<BayLevel>();
			var bayLevel = AddLevel(levelIndex, topAnchored);
			result.Add(bayLevel);
			levelIndex = bayLevel.Index;
			// When numLevels is 1 or less, exactly one level is added; otherwise, without top
			// anchoring, the added levels take consecutive indices.
			for (var i = 0; i < numLevels - 1; i++)
			{
				result.Add(AddLevel(levelIndex, topAnchored));
				levelIndex = levelIndex + 1;
			}
			return result;
		}

		public void RemoveLevel(int? levelIndex = null, bool topAnchored = false)
		{
			if (levelIndex == null)
			{
				levelIndex = (topAnchored ? 0 : ParentBay.Levels.TopLevelIndex);
			}
			else if (!ParentBay.Levels.Items.Select(x => x.Index).Contains(levelIndex.Value))
			{
				throw new IndexOutOfRangeException("Level index is out of range");
			}
			// The last remaining level can never be removed.
			if (ParentBay.Levels.Items.Count == 1)
			{
				throw new InvalidOperationException("Cannot remove level");
			}
			var bayLevel = ParentBay.Levels.Items.FirstOrDefault(x => x.Index == levelIndex.Value);
			// Bracket bays are flagged deleted and detached before their level is removed.
			foreach (var bracketBay in bayLevel.GetBracketBays().ToList())
			{
				bracketBay.IsDeleted = true;
				ParentBay.ChildBays.Items.Remove(bracketBay);
			}
			ParentBay.Levels.RemoveItem(bayLevel);
			if (topAnchored)
			{
				// Raises the bay by the removed level's height to keep its top fixed.
				ParentBay.Translate(0.0, 0.0, bayLevel.GetHeight());
				ParentBay.ResetTransforms();
			}
			// Closes the gap left in the indices.
			foreach (var item in ParentBay.Levels.Items.Where(x => x.Index > levelIndex.Value))
			{
				item.Index--;
			}
			// The removed level's ladder runs get their top index lowered, and their start index
			// lowered too when it is at or above the removed Index.
			foreach (var ladderRun in bayLevel.GetLadderRuns().ToList())
			{
				ladderRun.TopLevelIndex--;
				if (ladderRun.StartLevelIndex >= bayLevel.Index)
				{
					ladderRun.StartLevelIndex--;
				}
			}
			if (ParentBay.Levels.Count() == 1)
			{
				// A bay left with one level has that level planked.
				ParentBay.Levels.BaseLevel.IsPlanked = true;
			}
		}
	}
}
