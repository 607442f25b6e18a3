using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Library;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Json strings are stored in the DbEntityBase.Data property.
    ///
    /// Keep in mind that bay actions when saved store only the changes to the bay (ex: a symmetrical bay remove with -2 bays, 2 actions).
    /// You must create a transient bay when saved and apply all the actions (for serde).  This said, Bay's actions are not tracked
    ///     within the model.
    ///
    /// All ToModel and ToEntity functions must guarantee to reconstruct the bay perfectly.  The only way to guarantee this is to apply all actions
    /// specified by the object.  This is a slower way of loading bays (since the process of applying each action is defined by every class impacted
    /// by the ssp).
    ///
    /// Children and Parent references are stored in ModelBase and Bay.
    ///
    /// There are two main ways to load bays. (1) From the repository.  This is a requirement for child/parent relationships.  (2) From the DCN
    ///     layout file.  This also caused child/parent relationships.
    ///
    /// If you create a new concept, the bays from layout will not be loaded into a new concept.  If you create a new concept, then select an existing
    ///     concept.  When the selection is made, then the bays will be pulled from the layout.  That is the bay's that are listed in the standards and
    ///     the component rules.
    /// </summary>
    public class BayCollection : DbEntityModelCollection<Bay, BayData>
    {
        public ConceptModel ActiveModel => DbContextManager.Default.ActiveModel;

        public override void Load()
        {
            Items.Clear();
            // A null Criteria becomes match-all and stays assigned for later loads.
            Criteria = Criteria ?? (_ => true);

            // Bay.LoadBay receives the repository, so every bay must be built inside this using
            // block before it is disposed.
            using (var db = DbContextManager.Default.GetRepository())
            {
                var bays = db.Bays.Where(Criteria).ToEnumerable();

                foreach (var bayData in bays)
                {
                    var bay = Bay.LoadBay(bayData, db);
                    AddItem(bay);
                }
            }

            // Marking clean after the adds keeps freshly loaded bays from being treated as unsaved
            // changes.
            MarkClean();
        }

        /// <summary>
        /// Items is not cleared here, so the loaded bays are added alongside whatever is already
        /// present.
        /// </summary>
        public void Load(params LiteDB.ObjectId[] objIds)
        {
            var db = DbContextManager.Default.GetRepository();

            var bays = db.Bays.Where(x => objIds.Contains(x.id)).ToEnumerable();

            foreach (var bayData in bays)
            {
                var bay = Bay.LoadBay(bayData, db);
                AddItem(bay);
            }

            // Marks the whole collection clean, including items that were dirty before this call.
            MarkClean();
        }

        public override void Save()
        {
            // Deleted bays are never saved even when dirty; only live dirty bays are written.
            var parents = Items.Where(x => !x.IsDeleted && x.IsDirty).ToList();
            // Union collapses an entity that is both flagged deleted and in RemovedItems, so it is
            // deleted once. Entities may be null or carry no id yet; the loop below skips those.
            var deleting = Items.Where(x => x.IsDeleted).Select(x => x.Entity).Union(RemovedItems.Select(x => x.Entity));

            var db = DbContextManager.Default.GetRepository();
            var col = db.Database.GetCollection<BayData>();

            //Remove any bays that have just been disconnected
            foreach (var bay in deleting.Where(x => x?.id != null))
            {
                db.Delete<BayData>(bay.id);
            }

            foreach (var parent in parents)
            {
                parent.Save();
            }

            // Clearing RemovedItems after the deletes keeps the next Save from deleting the same
            // records again.
            RemovedItems.Clear();
            MarkClean();
        }

        /// <summary>
        /// Returns the bay for the given data, loading it with its child bays and parents into the active model
        /// when it is not there yet, followed by its child bays.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private static IEnumerable<Bay> GetOrLoadBayAndChildBays(BayData item, DbRepository db)
        {
            // Looking in the active model first returns the instance already there instead of
            // building a second copy of the same bay.
            var bay = DbContextManager.Default.ActiveModel.FindLocalBay(item.id);

            if (bay == null)
            {
                bay = Bay.CreateFrom(item);
                bay.LoadChildBays(db);
                bay.LoadParents();
                // Adding the bay here lets later fetches of the same id return this instance.
                DbContextManager.Default.ActiveModel.AddBayItem(bay);
            }

            // Loading and adding to the active model happen before the first yield, so a caller
            // that takes only the first element still gets a fully loaded bay.
            yield return bay;

            // Only direct child bays are yielded; grandchildren are not, which is why a
            // three-level bay does not come back whole.
            foreach (var childBay in bay.ChildBays.Items)
            {
                yield return childBay;
            }
        }

        /// <summary>
        /// FetchAllBays(null/ObjectId) returns bay and child bays by parent bay.<param/>
        /// ex: FetchBays(x=>x.parentbayid.Equals(null).  Or if you know the specific bayId
        ///         FetchAllBays(x=>x.parentid.Equals(bayId)) which returns child bays.
        /// </summary>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static IEnumerable<Bay> FetchAllBays(Expression<Func<BayData, bool>> predicate)
        {
            var items = new List<Bay>();

            var db = DbContextManager.Default.GetRepository();

            foreach (var item in db.Bays
                .Where(predicate ?? (x => true))
                .Where(x => x.parentId == null).ToEnumerable())
            {
                items.AddRange(GetOrLoadBayAndChildBays(item, db).ToList());
            }

            return items;
        }

        /// <summary>
        /// FetchBays(varaible list of ids) returns the bays associated with that id, but
        /// also finds and returns any child bays.  For example a bay with two child bays.
        ///
        /// A bay with three levels would return a bay only.
        ///
        /// It calls GetChildBays to fill out the childbay integration.
        /// </summary>
        /// <param name="objIds"></param>
        /// <returns></returns>
        public static IEnumerable<Bay> FetchBays(params LiteDB.ObjectId[] objIds)
        {
            var items = new List<Bay>();

            var db = DbContextManager.Default.GetRepository();
            // No parentId filter here, so passing a child id returns that child plus its own child
            // bays. An empty id list returns an empty list.
            foreach (var item in db.Bays.Where(x => objIds.Contains(x.id)).ToEnumerable())
            {
                items.AddRange(GetOrLoadBayAndChildBays(item, db).ToList());
            }

            return items;
        }

        /// <summary>
        /// FetchAll() returns all bays within the database
        /// </summary>
        public static IEnumerable<Bay> FetchAll()
        {
            return FetchAllBays(x => true);
        }

        public static IEnumerable<Bay> FetchNearbyBays(BayData targetBay, double factor = 2)
        {
            var items = new List<Bay>();

            var db = DbContextManager.Default.GetRepository();

            // No de-duplication here, and child bays are not filtered out, so a bay can appear
            // both on its own and as a child of a nearby parent.
            foreach (var item in GetNearbyBays(targetBay, db.Bays.ToEnumerable(), factor))
            {
                items.AddRange(GetOrLoadBayAndChildBays(item, db).ToList());
            }

            return items;
        }

        /// <summary>
        /// This function is complexe.  Targetbays are the current view.  If a target bay is identified it will find bays nearby.  This
        /// will also cover mulitple Bays within a Bay (since a Bay must point to it's parent for this function to work and only xlsx
        /// files can have 2 bays in a Bay Group.  With Katana bays both highlighted must be the parentBay non-null value.
        /// </summary>
        public static IEnumerable<Bay> FetchNearbyBays(IEnumerable<BayData> targetbays, double factor = 2)
        {
            //Since bays can have mulitple bays (dcn's with two bays inside of them) we might get multiple bays, so the dictionary is keeping
            // track of any bays it's already found.
            Dictionary<LiteDB.ObjectId, Bay> baysSeen = new Dictionary<LiteDB.ObjectId, Bay>();

            var db = DbContextManager.Default.GetRepository();

            foreach (var targetbay in targetbays)
            {
                // Every bay in the repository is read and filtered in memory, once per target bay.
                foreach (var item in GetNearbyBays(targetbay, db.Bays.ToEnumerable(), factor))
                {
                    if (!baysSeen.ContainsKey(item.id))
                    {
                        // GetFirst keeps only the bay itself, so child bays are not returned by
                        // this overload, unlike the single-target one.
                        baysSeen.Add(item.id, GetOrLoadBayAndChildBays(item, db).GetFirst());
                    }
                }
            }

            return baysSeen.Select(x => x.Value);
        }

        private static IEnumerable<BayData> GetNearbyBays(BayData targetBay, IEnumerable<BayData> sourceBays, double factor = 2)
        {
            // The limit is inclusive: a proximity factor of exactly 2 counts as nearby with the
            // default factor.
            return sourceBays.Where(x => DataExt.GetProximityFactor(targetBay, x) <= factor);
        }

        /// <summary>
        /// If there are any child bays they are included.
        /// </summary>
        public IEnumerable<Bay> GetAllBays()
        {
            if (Items.IsNullOrEmpty()) return Enumerable.Empty<Bay>();
            // Union removes a bay that appears both in Items and among the child bays, so it is
            // counted once.
            return Items.Union(Items.SelectMany(x => x.GetAllChildBays()));
        }

        /// <summary>
        /// This method utilizes a strategy design pattern.  It can return any set of bays using the conditions supplied at run-time.
        ///
        /// <param name="predicate">A function that accepts one parameter (Bay) and returns a boolean.</param>
        ///
        /// --Predicate strategies
        /// 1) Active bays only.  This returns all the bays that are considered within the design.
        /// 2) Return a count of bays.
        /// 3) Return a specific bay type between: AEM, PC, and PI
        /// 4) Return a bay by key.
        /// 5) Return bays within a certain proximity factor.  This uses fibonacci convention on x and y and difference in levels on z to determine nearness.
        /// </summary>
        public IEnumerable<Bay> GetActiveBays(Func<Bay, bool> predicate = null)
        {
            // Only active bays reach the predicate; a null predicate keeps all of them.
            return GetAllBays().Where(x => x.Active).Where(predicate ?? (x => true));
        }

        /// <summary>
        /// Actual count of leg members.  This does not consider the column name in the heading.  It counts the number of vertical structures
        /// for a bay.  It is useful for answering the question "How many legs does this bay have?"
        /// </summary>
        public IEnumerable<VerticalGroup> GetCombinedVerticals(Func<Bay, bool> predicate = null)
        {
            return VerticalGroup.CombinedVerticals(GetActiveBays(predicate).SelectMany(x => x.Verticals.ActiveItems()));
        }

        public int GetTotalBays(Func<Bay, bool> predicate = null)
        {
            // Child bays are counted too, since GetAllBays includes them.
            return GetActiveBays(predicate).Where(x => !x.ExcludedFromMetric(MetricsQuantityType.BayCount)).Count();
        }

        public int GetTotalBayLevels(Func<Bay, bool> predicate = null)
        {
            return GetActiveBays(predicate).Where(x => !x.ExcludedFromMetric(MetricsQuantityType.BayLevels)).Sum(x => x?.Levels.Count()) ?? 0;
        }

        public int GetTotalDeckLevels(Func<Bay, bool> predicate = null)
        {
            // Null bays give null, which Sum skips; Sum over nullable values yields 0 for no bays.
            return GetActiveBays(predicate).Where(x => !x.ExcludedFromMetric(MetricsQuantityType.BayDecks)).Sum(x => x?.GetTotalDeckLevels()) ?? 0;
        }

        public double GetTotalDeckArea(Func<Bay, bool> predicate = null)
        {
            return GetActiveBays(predicate).Where(x => !x.ExcludedFromMetric(MetricsQuantityType.BayDeckArea)).Sum(x => x?.GetTotalDeckArea()) ?? 0;
        }

        /// <summary>
        /// FootPrint counts come from the base of the rack. Therefore a bay with
        /// multiple levels will only count the one base of the bay like deck area.
        /// If one bay has a different height than another bay then it will get ignored.
        /// </summary>
        public double GetTotalFootPrint(Func<Bay, bool> predicate)
        {
            // Exclusion here uses the BayCount metric type, and predicate has no default but null
            // still means all active bays.
            return GetActiveBays(predicate)
                 .Where(x => !x.ExcludedFromMetric(MetricsQuantityType.BayCount))
                 .Sum(x => x?.GetBaseArea()) ?? 0;
        }

        public double GetTotalVolume(Func<Bay, bool> predicate = null,
            BayBaseTarget baseLimit = BayBaseTarget.ZeroBaseElevation,
            BayTopTarget topLimit = BayTopTarget.AbsoluteTop,
            MetricsAggregateFunction aggFunc = MetricsAggregateFunction.Sum)
        {
            return GetActiveBays(predicate)
                 .Where(x => !x.ExcludedFromMetric(MetricsQuantityType.Volume))
                 .Sum(x => x?.GetVolume(baseLimit, topLimit, aggFunc)) ?? 0;
        }

        public double GetMaxBayHeight(Func<Bay, bool> predicate = null,
            BayBaseTarget baseLimit = BayBaseTarget.ZeroBaseElevation,
            BayTopTarget topLimit = BayTopTarget.AbsoluteTop,
            MetricsAggregateFunction aggFunc = MetricsAggregateFunction.Max)
        {
            // Max over nullable values returns null on an empty sequence, so no bays gives 0
            // instead of an exception.
            return GetActiveBays(predicate)
                 .Where(x => !x.ExcludedFromMetric(MetricsQuantityType.MaximumBayHeight))
                 .Max(x => x?.GetTotalHeight(baseLimit, topLimit, aggFunc)) ?? 0;
        }

        public double GetMaxScaffoldHeight(Func<Bay, bool> predicate = null,
            BayBaseTarget baseLimit = BayBaseTarget.ZeroBaseElevation,
            BayTopTarget topLimit = BayTopTarget.AbsoluteTop,
            MetricsAggregateFunction aggFunc = MetricsAggregateFunction.Max)
        {
            double maxHeight = GetActiveBays(predicate).Where(x => !x.ExcludedFromMetric(MetricsQuantityType.MaxScaffoldHeight)).Max(x => x?.GetTopElevation(topLimit, aggFunc)) ?? 0;
            // The Max aggregate is swapped to Min for the base so the lowest base is used while
            // the top stays the highest, e.g. tops 10 and 12 with bases 0 and -1 give 12 - (-1) =
            // 13. Top and base use different exclusion types, so they can be taken from different
            // sets of bays; with no bays both sides fall back to 0.
            double baseHeight = GetActiveBays(predicate).Where(x => !x.ExcludedFromMetric(MetricsQuantityType.MinScaffoldHeight)).Min(x => x?.GetBaseElevation(baseLimit, aggFunc == MetricsAggregateFunction.Max ? MetricsAggregateFunction.Min : aggFunc)) ?? 0;

            return maxHeight - baseHeight;
        }

        public double GetTotalLegLength(Func<Bay, bool> predicate = null,
            BayBaseTarget baseLimit = BayBaseTarget.ZeroBaseElevation,
            BayTopTarget topLimit = BayTopTarget.AbsoluteTop)
        {
            // Works on combined verticals rather than per-bay verticals, and only active verticals
            // of active bays are included.
            return GetCombinedVerticals(predicate)
                .Where(x => !x.ExcludedFromMetric(MetricsQuantityType.TotalLegLength))
                 .Sum(x => x?.GetTotalLength(baseLimit, topLimit)) ?? 0;
        }

        public double GetMaxLegLength(Func<Bay, bool> predicate = null,
            BayBaseTarget baseLimit = BayBaseTarget.ZeroBaseElevation,
            BayTopTarget topLimit = BayTopTarget.AbsoluteTop)
        {
            return GetCombinedVerticals(predicate)
                .Where(x => !x.ExcludedFromMetric(MetricsQuantityType.MinLegLength))
                 .Max(x => x?.GetTotalLength(baseLimit, topLimit)) ?? 0;
        }

        public double GetBaseElevation(Func<Bay, bool> predicate = null,
            BayBaseTarget limit = BayBaseTarget.ZeroBaseElevation,
            MetricsAggregateFunction aggFunc = MetricsAggregateFunction.Sum)
        {
            // Each bay reports its base with aggFunc, then the lowest of those is taken across
            // bays.
            return GetActiveBays(predicate)
                .Where(x => !x.ExcludedFromMetric(MetricsQuantityType.MinScaffoldHeight))
                 .Min(x => x?.GetBaseElevation(limit, aggFunc)) ?? 0;
        }

        public double GetTopElevation(Func<Bay, bool> predicate = null,
            BayTopTarget limit = BayTopTarget.AbsoluteTop,
            MetricsAggregateFunction aggFunc = MetricsAggregateFunction.Sum)
        {
            // Each bay reports its top with aggFunc, then the highest of those is taken across
            // bays.
            return GetActiveBays(predicate)
                .Where(x => !x.ExcludedFromMetric(MetricsQuantityType.MaxElevation))
                 .Max(x => x?.GetTopElevation(limit, aggFunc)) ?? 0;
        }

        public double GetMaxElevation(Func<Bay, bool> predicate = null)
        {
            // Fixed to the deck set and the per-bay maximum.
            return GetTopElevation(predicate, BayTopTarget.DeckSet, MetricsAggregateFunction.Max);
        }

        public double GetMinElevation(Func<Bay, bool> predicate = null)
        {
            // Fixed to the leg member and the per-bay minimum.
            return GetBaseElevation(predicate, BayBaseTarget.LegMember, MetricsAggregateFunction.Min);
        }

        public double GetTotalBayLength(Func<Bay, bool> predicate = null)
        {
            return GetActiveBays(predicate)
                .Where(x => !x.ExcludedFromMetric(MetricsQuantityType.BayLength))
                         .Sum(x => x?.GetBayLength()) ?? 0;
        }

        public double GetTotalLevelLength(Func<Bay, bool> predicate = null)
        {
            return GetActiveBays(predicate)
                .Where(x => !x.ExcludedFromMetric(MetricsQuantityType.BayLevellength))
                         .Sum(x => x?.GetTotalLevelLength()) ?? 0;
        }

        public double GetTotalDeckLength(Func<Bay, bool> predicate = null)
        {
            return GetActiveBays(predicate)
                .Where(x => !x.ExcludedFromMetric(MetricsQuantityType.BayDeckLength))
                         .Sum(x => x?.GetTotalDeckLength()) ?? 0;
        }

        public double GetTotalVerticalLadderLength(Func<Bay, bool> predicate = null)
        {
            return GetActiveBays(predicate)
                .Where(x => !x.ExcludedFromMetric(MetricsQuantityType.BayTotalVerticalLadderLength))
                         .Sum(x => x?.GetTotalVerticalLadderLength()) ?? 0;
        }

        public double GetTotalOpenSideLength(Func<Bay, bool> predicate = null)
        {
            // Exclusion here follows the BayCount metric type.
            return GetActiveBays(predicate)
                .Where(x => !x.ExcludedFromMetric(MetricsQuantityType.BayCount))
                         .Sum(x => x?.GetTotalOpenSideLength()) ?? 0;
        }

        public double GetExternalSurfaceAra(Func<Bay, bool> predicate = null,
                                            BayBaseTarget baseLimit = BayBaseTarget.ZeroBaseElevation,
                                            BayTopTarget topLimit = BayTopTarget.AbsoluteTop,
                                            MetricsAggregateFunction aggFunc = MetricsAggregateFunction.Sum)
        {
            return GetActiveBays(predicate)
                .Where(x => !x.ExcludedFromMetric(MetricsQuantityType.BayExternalArea))
                         .Sum(x => x?.GetExternalSurfaceAra(baseLimit, topLimit, aggFunc)) ?? 0;
        }

        public double GetWorkingSurfaceArea(Func<Bay, bool> predicate = null,
                                            BayBaseTarget baseLimit = BayBaseTarget.ZeroBaseElevation,
                                            BayTopTarget topLimit = BayTopTarget.AbsoluteTop,
                                            MetricsAggregateFunction aggFunc = MetricsAggregateFunction.Sum)
        {
            return GetActiveBays(predicate)
                .Where(x => !x.ExcludedFromMetric(MetricsQuantityType.BayWorkingArea))
                         .Sum(x => x?.GetWorkingSurfaceArea(baseLimit, topLimit, aggFunc)) ?? 0;
        }

        public double GetTotalNettingArea(Func<Bay, bool> predicate = null)
        {
            return GetActiveBays(predicate)
                .Where(x => !x.ExcludedFromMetric(MetricsQuantityType.BayNettingArea))
                         .Sum(x => x?.GetTotalNettingArea()) ?? 0;
        }
    }
}
