using System;
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Geometric queries between bays, and the steps that store each bay's adjoining bays and
    /// adjoining levels on the bays themselves.
    /// </summary>
    public static class ModelSearch
    {
        /// <summary>
        /// Only bays whose proximity factor to the target is strictly below this are adjoining
        /// candidates. A factor of 1.5 qualifies; exactly 2 does not.
        /// </summary>
        public const double MinProximityFactor = 2;

        /// <summary>
        /// this method finds the coplanar sides of the two bays
        /// here we are not expecting the alignment of those sides, we are just sure that they are on the same plane with a tolerance.
        /// </summary>
        /// <param name="bay1"></param>
        /// <param name="bay2"></param>
        /// <param name="tol"></param>
        /// <returns></returns>
        public static IEnumerable< (LayoutSides side1, LayoutSides side2)> GetCoplanarSides(Bay bay1, Bay bay2, double tol = 1)
        {
            // This is an iterator, so the null check only runs when the result is first
            // enumerated. A null bay gives an empty sequence rather than an exception.
            if (bay1 == null || bay2 == null)
            {
                yield break;
            }

            var side1Panels = bay1.GetSidePanels();
            var side2Panels = bay2.GetSidePanels();
            foreach (var panel1 in side1Panels)
            {
                foreach (var panel2 in side2Panels)
                {
                    // Every side pair is tested and each match is yielded, so one side can appear
                    // in several pairs.
                    if (Panel3.AreCoplanar(panel1.Value, panel2.Value, tol))
                    {
                       yield return (panel1.Key, panel2.Key);
                    }
                }
            }
        }

        public static IEnumerable<(LayoutSides side1, LayoutSides side2)> GetAlignedSides(Bay bay1, Bay bay2, double tol = 1)
        {
            if (bay1 == null || bay2 == null)
            {
                yield break;
            }
            var side1Panels = bay1.GetSidePanels();
            var side2Panels = bay2.GetSidePanels();
            foreach (var panel1 in side1Panels)
            {
                foreach (var panel2 in side2Panels)
                {
                    if (Panel3.AreAligned(panel1.Value, panel2.Value, tol))
                    {
                        yield return (panel1.Key, panel2.Key);
                    }
                }
            }
        }

        public static IEnumerable<(LayoutSides side1, LayoutSides side2)> GetOverlappingSides(Bay bay1, Bay bay2, double minOverlapRatio = 0.1)
        {
            if (bay1 == null || bay2 == null)
            {
                yield break;
            }
            var side1Panels = bay1.GetSidePanels();
            var side2Panels = bay2.GetSidePanels();
            foreach (var panel1 in side1Panels)
            {
                foreach (var panel2 in side2Panels)
                {
                    if (Panel3.AreOverlapping(panel1.Value, panel2.Value, minOverlapRatio))
                    {
                        yield return (panel1.Key, panel2.Key);
                    }
                }
            }
        }

        /// <summary>
        /// this method finds the adjoining sides of the two bays
        /// </summary>
        /// <param name="bay1"></param>
        /// <param name="bay2"></param>
        /// <param name="minOverlapRatio"></param>
        /// <returns></returns>
        public static IEnumerable<(LayoutSides side1, LayoutSides side2)> GetAdjoiningSides(Bay bay1, Bay bay2, double minOverlapRatio = 0.1, bool equalSize = false)
        {
            if (bay1 == null || bay2 == null)
            {
                yield break;
            }

            // Bays that share no vertical range never adjoin, so the side search is skipped. This
            // call can also run ResetTransforms on either bay.
            var verticalOverlap = GetVerticalOverlap(bay1, bay2);
            if (verticalOverlap == null)
            {
                yield break;
            }

            var side1Panels = bay1.GetSidePanels();
            var side2Panels = bay2.GetSidePanels();
            foreach (var panel1 in side1Panels)
            {
                foreach (var panel2 in side2Panels)
                {
                    if (Panel3.AreAdjoining(panel1.Value, panel2.Value, minOverlapRatio, 25))
                    {
                        if (equalSize)
                        {
                            // With equalSize set, adjoining panels must also match in length
                            // within 50.
                            if (MathLib.Eq(panel1.Value.Length, panel2.Value.Length, 50))
                            {
                                yield return (panel1.Key, panel2.Key);
                            }
                        } else
                        {
                            yield return (panel1.Key, panel2.Key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Find all aligned bays on each side, in this method we do not need the exact overlap measurements, we fairly need to know  any two bays are aligned, if so we need to know how much they are aligned.
        /// </summary>
        /// <param name="bay"></param>
        /// <param name="bays"></param>
        /// <param name="minOvarlapRatio"></param>
        /// <returns></returns>
        public static Dictionary<LayoutSides, List<(Bay bay, LayoutSides side)>> FindAlignedBays(Bay targetBay, IEnumerable<Bay> bays , double minOvarlapRatio = 0.1)
        {
            var result = new Dictionary<LayoutSides, List<(Bay, LayoutSides)>>();
            // Every side gets a list up front, so the indexer below never throws. Sides with no
            // aligned bay stay present with empty lists.
            foreach (var side in TransformLayout.AllLayoutSides.ToList())
            {
                result[side] = new List<(Bay, LayoutSides)>();
            }
            foreach (var bay in bays)
            {
                if (bay == targetBay)
                {
                    continue;
                }

                // for every bay, find the overlapping sides and set the corresponding side in the result

                var overlappingSides = GetAlignedSides(targetBay, bay, minOvarlapRatio);
                if (!overlappingSides.IsNullOrEmpty())
                {
                    // Only the first matching side pair per bay is recorded. Each FirstOrDefault
                    // restarts the iterator and repeats the panel search.
                    result[overlappingSides.FirstOrDefault().side1].Add((bay, overlappingSides.FirstOrDefault().side2));
                }
            }
            return result;
        }

        /// <summary>
        /// Bounds are built on demand. Neither bay may be null, because Bounds is read without a
        /// check.
        /// </summary>
        public static Segment3 GetVerticalOverlap(Bay bay1, Bay bay2)
        {
            if (bay1.Bounds == null)
            {
                bay1.ResetTransforms();
            }

            if (bay2.Bounds == null)
            {
                bay2.ResetTransforms();
            }

            return bay1.Bounds.GetVerticalOverlap(bay2.Bounds);
        }

        /// <summary>
        /// find all the adjoining bays on each side
        /// </summary>
        /// <param name="bay"></param>
        /// <param name="bays"></param>
        /// <param name="minOvarlapRatio"></param>
        /// <param name="equalSize"></param>
        /// <returns></returns>
        public static Dictionary<LayoutSides, List<Bay.AdjoiningBay>> FindAdjoiningBays(Bay targetBay, IEnumerable<Bay> bays, double minOvarlapRatio = 1, bool equalSize = false)
        {
            var result = new Dictionary<LayoutSides, List<Bay.AdjoiningBay>>();
            foreach (var bay in bays)
            {
                if (bay == targetBay)
                {
                    continue;
                }

                // for every bay, find the overlapping sides and set the corresponding side in the result
                var overlappingSides = GetAdjoiningSides(targetBay, bay, minOvarlapRatio, equalSize);
                if (!overlappingSides.IsNullOrEmpty())
                {
                    var side = overlappingSides.FirstOrDefault().side1;
                    // Unlike FindAlignedBays, a side has a key only once a bay is found on it.
                    if (!result.ContainsKey(side))
                    {
                        result.Add(side, new List<Bay.AdjoiningBay>());
                    }
                    result[side].Add(new Bay.AdjoiningBay(bay, overlappingSides.FirstOrDefault().side2));
                }
            }
            return result;
        }

        public static void FindAndSetAdjoiningBays(IEnumerable<Bay> bays, double minOvarlapRatio = 1, bool equalSize = false)
        {
            foreach (var bay in bays)
            {
                // For each bay the candidate filter re-enumerates the whole sequence, so the cost
                // grows with the square of the bay count.
                bay.AdjoiningBays = FindAdjoiningBays(bay, bays.Where((x) => x.GetProximityFactorTo(bay) < MinProximityFactor), minOvarlapRatio, equalSize);
            }
        }

        /// <summary>
        /// find all the adjoining levels on each side, but here we have no need for the measurements, just we need to know which level belongs to which side
        /// </summary>
        /// <param name="level"></param>
        /// <param name="elevationTol"></param>
        /// <returns></returns>
        public static Dictionary<LayoutSides, List<BayLevel.AdjoiningLevel>> FindAdjoiningLevels(BayLevel level, double elevationTol = 50)
        {
            // Returns null rather than an empty map when there is nothing to search. Callers
            // assign that null straight to AdjoiningLevels.
            if (level.ParentBay == null || level.ParentBay.AdjoiningBays.IsNullOrEmpty())
            {
                return null;
            }
            var result = new Dictionary<LayoutSides, List<BayLevel.AdjoiningLevel>>();
            foreach (var side in TransformLayout.AllLayoutSides.ToList())
            {
                result[side] = new List<BayLevel.AdjoiningLevel>();
            }
            var baseElevation = level.BaseElevation;

            // here we can simply find the level with the closest elevation to the current level and use it
            foreach (var side in level.ParentBay.AdjoiningBays)
            {
                foreach (var adjacentBay in side.Value)
                {
                    // The first level whose base elevation is within elevationTol is taken, not
                    // necessarily the closest. The level is keyed by this bay's side and carries
                    // the side on the adjacent bay.
                    var otherBayLevel = adjacentBay.Bay.Levels.GetFirst((x) => MathLib.Eq(x.BaseElevation, baseElevation, elevationTol));

                    // add the bay level the same as the side we have iterating on in the adjacent bay
                    if (otherBayLevel != null)
                    {
                        result[side.Key].Add(new BayLevel.AdjoiningLevel(otherBayLevel, adjacentBay.Side));
                    }
                }
            }

            // The keys are copied with ToList so the dictionary is not modified while it is being
            // enumerated. Sides without levels are dropped.
            foreach (var side in result.Where((x) => x.Value.IsNullOrEmpty()).Select((x)=> x.Key).ToList())
            {
                result.Remove(side);
            }
            return result;
        }

        public static void FindAndSetAdjoiningBayLevels(IEnumerable<Bay> bays, double minOvarlapRatio = 1, bool equalSize = false, double elevationTol = 50)
        {
            foreach (var targetBay in bays)
            {
                // Each bay gets the whole set as candidates, and self-matches are skipped in
                // FindAdjoiningBays. The default ratio here is 1, unlike the 0.1 of the single-bay
                // overload.
                FindAndSetAdjoiningBayLevels(targetBay, bays, minOvarlapRatio, equalSize, elevationTol);
            }
        }

        public static void FindAndSetAdjoiningBayLevels(Bay targetBay, IEnumerable<Bay> nearByBays, double minOvarlapRatio = 0.1, bool equalSize = false, double elevationTol = 50)
        {
            if (nearByBays.IsNullOrEmpty())
            {
                // With no candidates, the existing AdjoiningBays and level links are left
                // unchanged.
                return;
            }
            targetBay.AdjoiningBays = FindAdjoiningBays(targetBay, nearByBays.Where((x) => x.GetProximityFactorTo(targetBay) < MinProximityFactor), minOvarlapRatio, equalSize);
            if (targetBay.AdjoiningBays.IsNullOrEmpty())
            {
                // AdjoiningBays is already replaced here, possibly with an empty map, but the
                // levels keep their previous AdjoiningLevels.
                return;
            }
            foreach (var level in targetBay.Levels.Items)
            {
                level.AdjoiningLevels = FindAdjoiningLevels(level, elevationTol);
            }
        }

        /// <summary>
        /// fetch all the nearby bays and set the adjoining bays for the target bay
        /// </summary>
        /// <param name="targetBay"></param>
        /// <param name="minOvarlapRatio"></param>
        /// <param name="equalSize"></param>
        /// <param name="elevationTol"></param>
        public static void FetchAndSetAdjoiningBayLevels(Bay targetBay, double minOvarlapRatio = 0.1, bool equalSize = false, double elevationTol = 50)
        {
            // FetchNearbyBays reads targetBay.Entity, so the entity must be mapped first.
            targetBay.MapToEntity();

            var nearByBays = BayCollection.FetchNearbyBays(targetBay.Entity).ToList();

            if (nearByBays.IsNullOrEmpty())
            {
                return;
            }

            // remove the targetBay from the nearbyBays
            nearByBays.Remove(targetBay);
            // No proximity filter is applied here; every fetched bay is a candidate.
            targetBay.AdjoiningBays = FindAdjoiningBays(targetBay, nearByBays, minOvarlapRatio, equalSize);
            if (targetBay.AdjoiningBays.IsNullOrEmpty())
            {
                return;
            }
            // The neighbours are added to the active model only when at least one adjoins.
            DbContextManager.Default.ActiveModel.Bays.AddItems(targetBay.GetAdjoiningBays());

            foreach (var level in targetBay.Levels.Items)
            {
                level.AdjoiningLevels = FindAdjoiningLevels(level, elevationTol);
            }
        }

        public static void FetchAndSetAdjoiningBayLevels(IEnumerable<Bay> targetBays, double minOvarlapRatio = 0.1, bool equalSize = false, double elevationTol = 50)
        {
            var nearByBays = BayCollection.FetchNearbyBays(targetBays.Select((x) => x.MapAndGetEntity()));
            if (nearByBays.IsNullOrEmpty())
            {
                return;
            }
            // The union lets the fetched bays get their own adjoining links too, not just the
            // targets.
            ModelSearch.FindAndSetAdjoiningBayLevels(targetBays.Union(nearByBays), minOvarlapRatio, equalSize, elevationTol);
            DbContextManager.Default.ActiveModel.Bays.AddItems(targetBays.SelectMany((x) => x.GetAdjoiningBays()));
        }

        /// <summary>
        /// A Computing method to rejoin the bays after a transformation in the code, or after some changes applied on the bay itself, this method should only be used on already fetched bays
        /// this is over using and not best practice, but we are safer to have a method to rejoin the bays if we are not sure about the refreshed state of the bays
        /// </summary>
        /// <param name="bays"></param>
        /// <param name="joinBracketBays"></param>
        public static void RejoinBays(IEnumerable<Bay> bays, bool joinBracketBays = true, bool refetch = false)
        {
            // Adjoining data is cleared before anything is recomputed. With refetch set, no
            // recomputation happens in this method.
            bays.ToList().ForEach((x)=>x.ResetAdjoiningBays(refetch));
            
            // update the bays
            if (!refetch) ModelSearch.FindAndSetAdjoiningBayLevels(bays);
            foreach (var bay in bays)
            {
                // This runs for every bay, whether or not adjoining links were recomputed.
                bay.ResetElements(true);
                bay.ResetTransforms();
            }

            if (joinBracketBays)
            {
                // Bracket bays are rejoined with joinBracketBays false, so the recursion stops
                // after one level.
                bays = bays.SelectMany((x) => x.BracketBays).ToList();
                if (!bays.IsNullOrEmpty())
                {
                    RejoinBays(bays, false);
                }
            }
        }

        public static void JoinBays(Bay bay1, Bay bay2, bool joinBracketBays = true)
        {
            // 1. first find the adjoining sides between bay1 and bay2
            bay1.ResetAdjoiningBays();
            bay2.ResetAdjoiningBays();
            // Only the pair is passed, so bay1's map can hold at most one side, with one entry
            // facing bay2.
            ModelSearch.FindAndSetAdjoiningBayLevels(new List<Bay>() { bay1, bay2 });

            // if not found, then return
            if (bay1.AdjoiningBays.IsNullOrEmpty())
            {
                return;
            }

            // get the adjoining sides measurements
            var sideOnBay1 = bay1.AdjoiningBays.FirstOrDefault().Key;
            var sideOnBay2 = bay1.AdjoiningBays.FirstOrDefault().Value.FirstOrDefault().Side;
            GetAdjoiningSides(bay1, bay2, 25);

            // in order to do so we need to revert any bracket bay changes
            if (bay1.IsBracketBay)
            {
                bay1.RejoinSide(sideOnBay1);
            }
            if (bay2.IsBracketBay)
            {
                bay2.ClearSides(sideOnBay2);
            }
            
            // this means bothe bays are actual outer bays
            if (!bay1.IsBracketBay && !bay2.IsBracketBay && bay1.Levels.Count() == bay2.Levels.Count() && bay1.BaseElevation.IsEq(bay2.BaseElevation))
            {
                bay1.RejoinSide(sideOnBay1);
                bay2.RejoinSide(sideOnBay2);
            }

            if (joinBracketBays)
            {
                // so are there any bracket bays beside the adjoining sides
                // find the bracket bays that are neither on the adjoining side nor on its opposite side, on bay1 and bay2, and do the same thing
                var bay1bracketBaysOnside = bay1.BracketBays.Where((x) => x.ParentSide != sideOnBay1 && x.ParentSide != sideOnBay1.OppositeSide());
                var bay2bracketBaysOnside = bay2.BracketBays.Where((x) => x.ParentSide != sideOnBay2 && x.ParentSide != sideOnBay2.OppositeSide());

                // The bays face each other, so bay1's left side corresponds to bay2's right side.
                // The reverse pairing is handled by the next loop.
                foreach (var brBay1 in bay1bracketBaysOnside.Where((x) => x.ParentSide == sideOnBay1.LeftSide()))
                {
                    // The pair must overlap vertically by more than bay1's vertical node spacing.
                    // A null overlap compares as false.
                    var brBay2 = bay2bracketBaysOnside.Where((x) => x.ParentSide == sideOnBay2.RightSide()).FirstOrDefault((x) => ModelSearch.GetVerticalOverlap(x, brBay1)?.Length > bay1.NodeSpacing_v);
                    if (brBay2 != null)
                    {
                        // This recursion keeps joinBracketBays true, so nested bracket bays are
                        // joined as well.
                        JoinBays(brBay1, brBay2);
                    }
                }

                foreach (var brBay1 in bay1bracketBaysOnside.Where((x) => x.ParentSide == sideOnBay1.RightSide()))
                {
                    var brBay2 = bay2bracketBaysOnside.Where((x) => x.ParentSide == sideOnBay2.LeftSide()).FirstOrDefault((x) => ModelSearch.GetVerticalOverlap(x, brBay1)?.Length > bay1.NodeSpacing_v);
                    if (brBay2 != null)
                    {
                        JoinBays(brBay1, brBay2);
                    }
                }
            }
        }
    }
}
