/*
 * Treats a set of bay verticals that stack at one plan position as a single column. The base and
 * top verticals are found by grouping vertical ends with RoundBy(25), then taking the
 * lowest-bottom group and the highest-top group. Most column properties delegate to whichever of
 * those two verticals carries a base jack or a header. Deck-adapter and spigotless-top decisions
 * combine the header type, per-vertical or system options, and whether the levels at the top node
 * are planked. FitMaterials picks lengths to cover a height, and CombinedVerticals splits a flat
 * vertical list into such groups by plan position and overlapping elevation.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using Vector3 = Ixrodor.Designer.Math3D.Vector3;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Typed List of <see cref="BayVertical"/>
    /// </summary>
    public class VerticalGroup : EntityModelList<BayVertical, BayVerticalData>
    {
        internal override void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.Items_CollectionChanged(sender, e);
            if (e?.NewItems != null)
            {
                foreach (BayVertical item in e.NewItems)
                {
                }
            }
        }

        /// <summary>
        /// Among the verticals sharing the lowest bottom end, prefers the first with a base jack;
        /// otherwise takes the tallest, since GetBaseVerticals orders by descending effective
        /// height. Null for an empty group.
        /// </summary>
        public BayVertical BaseVertical => GetBaseVerticals().GetFirst(x => x.HasBaseJack) ??
                                           GetBaseVerticals().FirstOrDefault();

        /// <summary>
        /// Among the verticals sharing the highest top end, prefers the first with a header,
        /// otherwise the tallest; null for an empty group.
        /// </summary>
        public BayVertical TopVertical => GetTopVerticals().GetFirst(x => x.HasHeader) ??
                                          GetTopVerticals().FirstOrDefault();

        /// <summary>
        /// These properties read BaseVertical or TopVertical without null checks, so they need a
        /// non-empty group.
        /// </summary>
        public bool HasBaseJack => BaseVertical.HasBaseJack;
        public bool HasBaseCollar => BaseVertical.HasBaseCollar;
        public bool HasHeader => TopVertical.HasHeader;
        public JackType BaseType => BaseVertical.BaseJackType;
        public HeaderType HeaderType => TopVertical.HeaderType;
        /// <summary>
        /// True for both screw jack and screw pin bases.
        /// </summary>
        public bool HasScrewJack => BaseType == JackType.ScrewJack || BaseType == JackType.ScrewPin;
        public int NumSillBoards => BaseVertical.NumSillBoards;
        public FxValue BaseJackHeight => BaseVertical.BaseJackHeight;
        public FxValue TopJackHeight => TopVertical.TopJackHeight;
        public FxValue CasterSize => BaseVertical.CasterSize;
        public FxValue BaseRotation => BaseVertical.BaseRotation;
        public FxValue TopRotation => TopVertical.TopRotation;

        public double TopNodeElevation => TopVertical.TopNode.Z;
        public double BaseNodeElevation => BaseVertical.BottomNode.Z;

        /// <summary>
        /// Top node of TopVertical minus bottom node of BaseVertical; for example, 3000 minus 500
        /// gives 2500. GetEffectiveHeight computes the same value.
        /// </summary>
        public double EffectiveHeight => TopNodeElevation - BaseNodeElevation;

        public FxValue NodeSpacing => BaseVertical.NodeSpacing;
        public double NodeSpacing_v => NodeSpacing.Result(0);

        /// <summary>
        /// Unlike the node-based properties, this returns 0 on an empty group through the
        /// null-conditional call and GetValueOrDefault.
        /// </summary>
        public double GetTopElevation(BayTopTarget limit) => (TopVertical?.GetTopElevation(limit)).GetValueOrDefault();

        public double GetBaseElevation(BayBaseTarget limit) => (BaseVertical?.GetBaseElevation(limit)).GetValueOrDefault();

        /// <summary>
        /// Span between the chosen top and base targets, both defaulting to vertical endpoints; an
        /// empty group yields 0.
        /// </summary>
        public double GetTotalLength(BayBaseTarget baseLimit = BayBaseTarget.VerticalEndpoint,
            BayTopTarget topLimit = BayTopTarget.VerticalEndpoint)
        {
            return GetTopElevation(topLimit) - GetBaseElevation(baseLimit);
        }

        /// <summary>
        /// Bottom ends are rounded with RoundBy(25) before grouping so that nearby ends share a
        /// key; groups come out lowest Z first.
        /// </summary>
        public IEnumerable<IGrouping<Vector3, BayVertical>> GroupByVerticalBottom()
        {
            return from x in Items
                group x by x.BottomEnd.RoundBy(25)
                into g
                orderby g.Key.Z
                select g;
        }

        /// <summary>
        /// Same grouping for top ends; GetTopVerticals takes the last group, which is the highest.
        /// </summary>
        public IEnumerable<IGrouping<Vector3, BayVertical>> GroupByVerticalTop()
        {
            return from x in Items
                group x by x.TopEnd.RoundBy(25)
                into g
                orderby g.Key.Z
                select g;
        }

        /// <summary>
        /// Get all the verticals that has its that as its base elevation.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<BayVertical> GetBaseVerticals()
        {
            // Takes the lowest bottom-end group and orders it tallest first; with no items this
            // gives an empty sequence.
            return GroupByVerticalBottom().FirstOrDefault()?.OrderByDescending(x => x.EffectiveHeight) ??
                   Enumerable.Empty<BayVertical>();
        }

        /// <summary>
        /// Get all the verticals that has its that as it's top
        /// </summary>
        /// <returns></returns>
        public IEnumerable<BayVertical> GetTopVerticals()
        {
            // Takes the highest top-end group, tallest first; empty when there are no items.
            return GroupByVerticalTop().LastOrDefault()?.OrderByDescending(x => x.EffectiveHeight) ??
                   Enumerable.Empty<BayVertical>();
        }

        public double GetEffectiveHeight()
        {
            return TopVertical.TopNode.Z - BaseVertical.BottomNode.Z;
        }

        /// <summary>
        /// A call with no arguments binds to this overload, not the defaulted one. It measures
        /// between vertical end points, while GetTotalHeight extends to the header top and the base
        /// jack bottom.
        /// </summary>
        public double GetTotalLength()
        {
            return TopVertical.TopEnd.Z - BaseVertical.BottomEnd.Z;
        }

        public double GetTotalHeight()
        {
            return TopVertical.GetHeaderTop().Z - BaseVertical.GetBaseJackBottom().Z;
        }

        public Bay GetTallestBay()
        {
            // Sorts ascending by effective height and takes the last item, so among equal heights
            // the last one in the stable sort wins.
            return Items.OrderBy(x => x.EffectiveHeight).LastOrDefault().ParentBay;
        }

        public double GetBayAngle()
        {
            return GetTallestBay().GetSideAngle(LayoutSides.XYZNeg);
        }

        public bool IsSpigotBracketVertical()
        {
            // False for an empty group.
            return BaseVertical?.IsSpigotBracketVertical() ?? false;
        }

        public bool UseDeckAdapter()
        {
            // A spigot header always uses the adapter, skipping the option and plank checks.
            if (HeaderType == HeaderType.Spigot)
            {
                return true;
            }

            // The top vertical's own option wins over the system-wide option; with neither set,
            // the answer is false.
            var check = TopVertical.VerticalOptions?.UseDeckAdapter ??
                        SettingsManager.SystemOptions?.VerticalOptions?.UseDeckAdapter ?? false;

            return check && CanUseDeckAdapter();
        }

        public bool CanUseDeckAdapter()
        {
            if (HeaderType == HeaderType.Spigot)
            {
                return true;
            }

            // Apart from spigot, only plain headers can qualify.
            if (HeaderType != HeaderType.Plain)
            {
                return false;
            }

            // Level bases are matched to this top-level node elevation within 0.0001.
            var topElevation = TopVertical.GetTopLevelNode().Z;

            // Each top vertical with a parent bay needs a level based at that elevation that is
            // planked; a missing level gives null and fails. With no such verticals, All returns
            // true.
            if (GetTopVerticals().Where(x => x.ParentBay != null)
                .Select(x => x.ParentBay.Levels.Items
                    .GetFirst(b => MathLib.Eq(b.GetBaseElevation(), topElevation, .0001)))
                .All(x => x?.IsPlanked == true))
            {
                return true;
            }

            return false;
        }

        public bool UseSpigotlessTop()
        {
            if (HeaderType != HeaderType.Plain)
            {
                return false;
            }

            // Resolved like UseDeckAdapter: the vertical's option first, then the system option,
            // then false. It also requires the same planking check.
            var check = TopVertical.VerticalOptions?.UseSpigotLessTop ??
                        SettingsManager.SystemOptions?.VerticalOptions?.UseSpigotLessTop ?? false;


            return check && CanUseDeckAdapter();
        }

        /// <summary>
        /// Greedy fit: one Bottom-type piece first, then repeated pieces of the other type, then an
        /// exact single match, then the closest one- or two-piece combination, and finally one
        /// longer piece for anything left.
        /// </summary>
        public IEnumerable<Material> FitMaterials(double height, List<Material> availableMaterials)
        {
            List<Material> mats = new List<Material>();

            // Tolerance in length units, used by every comparison below.
            var tol = 25;

            var starterSize = Items.Max(x => x.StartVerticalSize.Result());
            var defaultSize = Items.Max(x => x.DefaultVerticalSize.Result());

            // OrderBy on a bool puts false first, so firstMat is the first Bottom-type material
            // and lastMat the first non-Bottom one; each falls back to the other type when its own
            // is absent.
            var firstMat = availableMaterials.OrderBy(x => x.MaterialType != (int) MaterialTypes.Bottom)
                .FirstOrDefault();
            var lastMat = availableMaterials.OrderBy(x => x.MaterialType == (int) MaterialTypes.Bottom)
                .FirstOrDefault();

            var remainder = height;

            // Example: height 3000, starter 1000, standard 1500. The starter is taken, leaving
            // 2000. One standard is taken, leaving 500. The loop then stops because 500 is not
            // above 1475.
            if (remainder > (firstMat.Length.Result(0) - tol))
            {
                mats.Add(firstMat);
                remainder -= firstMat.Length.Result(0);
            }

            // The remainder can end slightly negative, down to minus the tolerance.
            while (remainder > (lastMat.Length.Result(0) - tol))
            {
                mats.Add(lastMat);
                remainder -= lastMat.Length.Result(0);
            }

            // A remainder within tolerance, including a negative one, means the height is covered.
            if (remainder <= tol)
            {
                return mats;
            }

            var mat = availableMaterials.FirstOrDefault(x => x.LengthEquals(remainder, tol));

            if (mat != null)
            {
                mats.Add(mat);
                return mats;
            }

            // If the remainder is shorter than the last available material, the last placed piece
            // is taken back and its length returned to the remainder, so one combination can cover
            // both.
            if (mats.Any() && remainder < availableMaterials.LastOrDefault().Length.Result(0) - tol)
            {
                remainder += mats.LastOrDefault()?.Length.Result(0) ?? 0;
                mats.RemoveLast();
            }

            // Chooses the one- or two-piece combination whose total length is closest to the
            // remainder. Combinations are requested with an interval from minus the tolerance to
            // twice NodeSpacing plus the tolerance.
            var combMaterials = MaterialHelper.GetCombinations(
                    availableMaterials.ToList(),
                    remainder, new IntervalD(-tol, SettingsManager.NodeSpacing * 2 + tol))
                .OrderBy(x => (x.Item1.Length.Result(0) + (x.Item2?.Length.Result(0) ?? 0u))
                    .AbsMinus(remainder))
                .FirstOrDefault();

            if (combMaterials != null)
            {
                mats.Add(combMaterials.Item1);

                if (combMaterials.Item2 != null)
                {
                    mats.Add(combMaterials.Item2);
                }

                remainder -= (combMaterials.Item1.Length.Result(0) + (combMaterials.Item2?.Length.Result(0) ?? 0u));
            }


            // Anything still above tolerance gets one more piece from GetMaterialByLength using
            // IntervalD.BestOver.
            if (remainder > tol)
            {
                mat = availableMaterials
                    .GetMaterialByLength(remainder, IntervalD.BestOver);

                if (mat != null)
                {
                    mats.Add(mat);
                }
            }

            return mats;
        }

        public bool ExcludedFromMetric(MetricsQuantityType metric)
        {
            // True only when every vertical excludes the metric; an empty group gives true.
            return Items.All(x => x.ExcludedFromMetric(metric));
        }

        public static IEnumerable<VerticalGroup> CombinedVerticals(IEnumerable<BayVertical> sourceVerticals)
        {
            if (sourceVerticals.IsNullOrEmpty())
            {
                yield break;
            }

            // Verticals are first split by GetNodeZFactor(2), then by plan position, then into
            // chains whose elevations overlap.
            var groupedByFactor = sourceVerticals.GroupBy(x => x.GetNodeZFactor(2));

            foreach (var group in groupedByFactor)
            {
                // A lone vertical of a stub bracket, or of a ledger bracket with no guardrail
                // sides, forms no group.
                if (group.Count() == 1 &&
                    group.GetFirst().ParentBay is BracketBay b &&
                    (b.IsStubBracket() || (b.IsLedgerBracket() && b.GuardrailSides == 0)))
                {
                    continue;
                }

                var verticals = group.OrderBy(x => x.BaseElevation).ToList();

                while (verticals.Count > 0)
                {
                    // Each pass seeds from the lowest remaining vertical; maxZ starts at that
                    // vertical's top end.
                    var firstVertical = verticals.OrderBy(x => x.BaseElevation).FirstOrDefault();
                    var maxZ = verticals.OrderBy(x => x.BaseElevation).FirstOrDefault()?.TopEnd.Z ?? 0;

                    // Candidates are the verticals whose GetXYOrder equals the seed's within 50,
                    // the seed included.
                    var coincidingVecticals = verticals
                        .Where(x => x.GetXYOrder().IsEqual(firstVertical.GetXYOrder(), 50)).OrderBy(x => x.BaseElevation)
                        .ToList();

                    if (!coincidingVecticals.IsNullOrEmpty())
                    {
                        List<BayVertical> result = new List<BayVertical>();

                        while (coincidingVecticals.Any())
                        {
                            // Collects every candidate starting below the current reach, then
                            // raises the reach to the highest top collected. Example: seed 0–2000,
                            // candidate 1900–4000 joins and maxZ becomes 4000, so a 3950–6000
                            // candidate joins on the next pass.
                            var elevatedVerticals = coincidingVecticals.Where(x => x.BottomEnd.Z < maxZ).ToList();

                            if (elevatedVerticals.IsNullOrEmpty())
                            {
                                break;
                            }

                            elevatedVerticals.ForEach(x => coincidingVecticals.Remove(x));

                            result.AddRange(elevatedVerticals);

                            maxZ = ((double) maxZ).Max(result.Max(x => x.TopEnd.Z));
                        }

                        if (result.IsNullOrEmpty())
                        {
                            continue;
                        }

                        // Collected verticals leave the pool so the outer loop moves on to the
                        // next seed.
                        result.ForEach(x => verticals.Remove(x));

                        // The same bracket rule is applied to a chain of one vertical.
                        if (result.Count == 1 &&
                            firstVertical.ParentBay is BracketBay b2 &&
                            (b2.IsStubBracket() || (b2.IsLedgerBracket() && b2.GuardrailSides == 0)))
                        {
                            continue;
                        }
                        
                        var vg = new VerticalGroup();
                        // Chains made only of stub-bracket tips are dropped.
                        if (!result.All(x => x.IsStubBracketTip()))
                        {
                            vg.AddItems(result);
                            yield return vg;
                        }
                    }
                }
            }
        }
    }
}
