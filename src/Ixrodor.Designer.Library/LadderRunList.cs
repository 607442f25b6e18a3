/*
 * Builds, trims and orders the ladder runs of one bay from the bay's ladder settings.
 * AddLadderRuns clears the list and creates one run per step of levels, switching side or
 * alignment between runs. UpdateLadderRuns either rebuilds through AddLadderRuns or adjusts only
 * the highest run, and also sets planking on the base level and rest decks. Every collection
 * change passes through Items_CollectionChanged, which hands ParentBay to new runs and reorders
 * Items by Index. ParentBay must be set before either update method runs, because both dereference
 * it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Newtonsoft.Json;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
	/// <summary>
	/// Represents a list of <see cref="T:LadderRun" /> items.
	/// </summary>
	public class LadderRunList : EntityModelList<LadderRun, LadderRunData>
	{
		/// <summary>
		/// Gets the <see cref="LadderRun" /> with the matching <paramref name="index" />.
		/// </summary>
		/// <value>
		/// <see cref="LadderRun" />.
		/// </value>
		public LadderRun this[int index]
		{
			// Looks a run up by its Index value, not by its position in Items, and returns null
			// when no run has that index.
			get { return Items.FirstOrDefault(x => x.Index == index); }
			// Inserts at an index: runs at or above it move up by one, then the new run is added.
			// With indexes 0,1,2, setting [1] makes them 0,2,3 and gives the new run 1.
			set
			{
				value.Index = index;
				foreach (var next in Items.Where(x => x.Index >= index))
				{
					next.Index++;
				}
				Items.Add(value);
			}
		}

		internal override void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			base.Items_CollectionChanged(sender, e);
			// Only newly added runs receive ParentBay, and only once the list has one.
			if (e?.NewItems != null)
			{
				if (ParentBay != null)
				{
					foreach (var item in e.NewItems)
					{
						((LadderRun) item).SetParentBay(ParentBay);
					}
				}
			}

			// Keeps the position of each run in Items equal to its rank by Index. Indexes 0,2,1
			// give "021" against "012", so the runs are moved into order. When the strings match,
			// no move is made.
			var newList = Items.OrderBy(x => x.Index).ToList();
			if (Items.Count > 1)
			{
				var oldIndexes = Items.Select(x => x.Index).StringJoin("");
				var newIndexes = newList.Select(x => x.Index).StringJoin("");
				if (oldIndexes != newIndexes)
				{
					for (int i = 0; i < newList.Count; i++)
					{
						Items.Move(Items.IndexOf(newList[i]), i);
					}
				}
			}
		}

		public Bay ParentBay { get; set; }

		/// <summary>
		/// Falls back from the highest run to the bay's top level, then to 0.
		/// </summary>
		public int TopLevelIndex => LastLadderRun?.TopLevelIndex ?? ParentBay?.Levels?.TopLevelIndex ?? 0;

		public int FirstLevelIndex => FirstLadderRun?.StartLevelIndex ?? 0;

		public LadderRun LastLadderRun => Items.OrderBy(x => x.Index).LastOrDefault();

		public LadderRun FirstLadderRun => Items.OrderBy(x => x.Index).FirstOrDefault();


		/// <summary>
		/// Updates the ladder runs. Recalculate will clear all ladders and recalculate them.
		/// </summary>
		/// <param name="recalculate">if set to <c>true</c> [recalculate].</param>
		public void UpdateLadderRuns(bool recalculate = false)
		{
			// With ladders turned off the list is emptied. On recalculate, the base level is
			// unplanked unless it is a rest deck or can use fall protection.
			if (!ParentBay.AddLadders)
			{
				Items.Clear();
				if (recalculate)
				{
					var firstLevel = ParentBay.Levels.BaseLevel;
					if (!firstLevel.IsRestDeck() && firstLevel.IsPlanked && !firstLevel.CanUseFallProtection())
					{
						ParentBay.Levels.BaseLevel.IsPlanked = false;
					}
				}
				return;
			}
			var shortestSide = ParentBay.GetShortestSide();
			// A bay whose shortest side is below the minimum loses its inside runs. Work stops
			// there unless the bay has external ladders.
			if (shortestSide.Length < AppSettings.Default.LadderMinBaySize)
			{
				DbContextManager.Default.Notifications.AddError($"{ToString()} is too small for adding internal ladders",
					null);
				RemoveAll(x => x.IsInside);
				if (!ParentBay.HasExternalLadders()) return;
			}
			if (recalculate || Items.IsNullOrEmpty())
			{
				AddLadderRuns();
			}
			else if (!ParentBay.LadderRuns.Items.IsNullOrEmpty())
			{
				// Only the run that reaches highest is checked against the bay's current levels.
				var lastLadderRun = Items.OrderBy(x => x.TopLevelIndex).LastOrDefault();
				var topLevel = ParentBay.Levels.TopLevelIndex;
				// A run whose top equals its start spans no levels and is removed.
				if (lastLadderRun?.TopLevelIndex == lastLadderRun?.StartLevelIndex)
				{
					RemoveItem(lastLadderRun);
				}
				else if (lastLadderRun?.TopLevelIndex > topLevel)
				{
					if (lastLadderRun?.StartLevelIndex < topLevel)
					{
						lastLadderRun.TopLevelIndex = topLevel;
					}
					else
					{
						RemoveItem(lastLadderRun);
					}
				}
				else if (lastLadderRun?.TopLevelIndex != ParentBay.AccessTopLevel)
				{
					AddLadderRuns();
				}
			}
			if (recalculate)
			{
				var firstLevel = ParentBay.Levels.BaseLevel;
				if (Any() && !firstLevel.IsRestDeck() && firstLevel.IsPlanked && !firstLevel.CanUseFallProtection())
				{
					ParentBay.Levels.BaseLevel.IsPlanked = false;
				}

				// Rest decks are always planked. Those with outside ladder access and some
				// vertical bracing have their braces reset for the access side.
				var restDecks = ParentBay.Levels.Items.Where(x => x.IsRestDeck()).ToList();
				foreach (var next in restDecks)
				{
					next.IsPlanked = true;
					if (next.HasOutsideLadderAccess() && next.VerticalBraceSides != LayoutSides.None)
					{
						next.SetVerticalBraces(next.GetOutsideAccessSide().GetValueOrDefault(), false);
					}
				}
			}
		}

		public void AddLadderRuns()
		{
			Clear();
			// A value of 0 means automatic: one level per inclined run, otherwise a single run
			// from access start to access top.
			var levels = ParentBay.LevelsPerLadderRun;
			if (levels == 0)
			{
				levels = ParentBay.InclinedLadders ? 1 : ParentBay.AccessTopLevel - ParentBay.AccessStartLevel;
			}
			var shortestSide = ParentBay.GetShortestSide();
			var topSide = shortestSide.side;
			var alignment = ParentBay.LadderOptions?.SideAlignment ?? HorizontalAlignment.Center;
			var startSide = ParentBay.AccessStartSide;
			// Inclined inside ladders start one side to the right when the shortest side is under
			// 1000 and lies across the start side.
			if (ParentBay.InclinedLadders && ParentBay.LadderRunConfig.HasFlag(LadderConfig.Inside)
				&& topSide != startSide
				&& topSide != startSide.OppositeSide()
				&& ParentBay.GetSideLength(topSide) < 1000)
			{
				startSide = startSide.RightSide();
			}

			var tooSmallForInternal = ParentBay.GetShortestSide().Length < AppSettings.Default.LadderMinBaySize;
			if (tooSmallForInternal && ParentBay.HasInternalLadders())
			{
				DbContextManager.Default.Notifications.AddError(
					"Unable to add internal ladders. Bay is too small for internal ladders", null);
				if (!ParentBay.HasExternalLadders()) return;
			}

			var laddersPerSideCount = 0;
			// With 2 levels per run and access top 5, runs cover 0–2, 2–4 and 4–5, since each top
			// is capped.
			for (var levelIndex = ParentBay.LadderOptions.StartLevel ?? 0;
				levelIndex < ParentBay.AccessTopLevel;
				levelIndex += levels)
			{
				var ladderRun = new LadderRun
				{
					ParentSide = startSide,
					Index = laddersPerSideCount
				};
				ladderRun.LadderOptions = new LadderOptions {ParentOptions = ParentBay.LadderOptions};
				ladderRun.DeckAccessOptions = new DeckAccessOptions {ParentOptions = ParentBay.DeckAccessOptions};
				ladderRun.ParentSide = startSide;
				ladderRun.StartLevelIndex = levelIndex;
				ladderRun.TopLevelIndex = Math.Min(ladderRun.StartLevelIndex + levels, ParentBay.AccessTopLevel);
				ladderRun.IsInclined = ParentBay.InclinedLadders;
				// A run is inside for the Inside config, above level 0 for Thro or inclined runs,
				// and at level 0 for Easy.
				ladderRun.IsInside = ParentBay.LadderRunConfig.HasFlag(LadderConfig.Inside)
				                     || ParentBay.LadderRunConfig.HasFlag(LadderConfig.Thro) && levelIndex != 0
				                     || ParentBay.LadderRunConfig.HasFlag(LadderConfig.Easy) && levelIndex == 0
				                     || levelIndex != 0 && ladderRun.IsInclined;
				if (!ladderRun.IsInside && ladderRun.LadderMaterial == LadderMaterial.Nested)
				{
					ladderRun.LadderMaterial = (SettingsManager.InclinedLadderMaterial != LadderMaterial.Nested
						? SettingsManager.InclinedLadderMaterial
						: LadderMaterial.WellDone);
				}
				else if (ladderRun.LadderOptions.IsHookOnLadder && !ladderRun.IsInside)
				{
					ladderRun.LadderMaterial = ladderRun.IsInclined
						? SettingsManager.InclinedLadderMaterial
						: SettingsManager.VerticalLadderMaterial;
				}
				ladderRun.LadderOptions.Direction = AlignDirection.Right;
				if (!ladderRun.IsInside && (ladderRun.IsInclined || ParentBay.LadderOptions.Direction == AlignDirection.Left))
				{
					ladderRun.LadderOptions.Direction = AlignDirection.Left;
				}
				ladderRun.SideAlignment = alignment;
				// Skipped inside runs do not advance the counter or switch the side.
				if (ladderRun.IsInside && tooSmallForInternal) continue;
				AddItem(ladderRun);
				// Side or alignment switches for the next run unless stacked-in-line is set for
				// inside inclined runs.
				if (!ParentBay.LadderOptions.StackedInLine.GetValueOrDefault() ||
					!ParentBay.InclinedLadders || !ladderRun.IsInside)
				{
					if (ParentBay.InclinedLadders && ParentBay.LevelsPerLadderRun == 0)
					{
						if (ParentBay.LadderRunConfig.HasFlag(LadderConfig.Easy) && levelIndex == 0
						    && topSide != startSide
						    && topSide != startSide.OppositeSide())
						{
							startSide = startSide.LeftSide();
						}
					}
					else
					{
						// Right and Easy configs mirror the alignment, while the others move the
						// next run to the opposite side.
						if (ParentBay.LadderRunConfig.HasFlag(LadderConfig.Right)
							|| ParentBay.LadderRunConfig.HasFlag(LadderConfig.Easy))
							alignment = alignment.OppositeSide();
						else
							startSide = startSide.OppositeSide();
						if (ParentBay.LadderRunConfig.HasFlag(LadderConfig.Thro) && levelIndex == 0
						    && topSide != startSide
						    && topSide != startSide.OppositeSide())
						{
							startSide = ladderRun.ParentPosition == LayoutPosition.Left
								? startSide.RightSide()
								: startSide.LeftSide();
							alignment = alignment.OppositeSide();
						}
					}
				}
				ladderRun.Index = laddersPerSideCount++;
			}
		}
	}
}
