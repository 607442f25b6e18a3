/*
 * Wraps a flat list of bay verticals and answers aggregate questions about their parent bays, base
 * elevations and distinct base positions. GetBaseElevation reduces the values that
 * GetBaseElevations reads at a chosen base target to one number, while GetUniqueBasePoints
 * clusters base points in plan.
 */
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    public class VerticalList : EntityModelList<BayVertical, BayVerticalData>
    {
        /// <summary>
        /// Gets parent bays to which the verticals belong.
        /// </summary>
        /// <value>The parent bays.</value>
        public IEnumerable<Bay> ParentBays => Items.Select(x=> x.ParentBay).FilterNulls();

        /// <summary>
        /// Gets list of base elevations
        /// </summary>
        /// <returns>The base elevations.</returns>
        /// <param name="limit">Limit.</param>
        public IEnumerable<double> GetBaseElevations(BayBaseTarget limit)
        {
            // Verticals without a base point are skipped for every target, even targets that read
            // other points.
            var filtered = Items.Where(x => x.BasePoint != null);
            IEnumerable<double> result = new List<double>();

            // A target not handled below gives an empty sequence.
            switch (limit)
            {
                case BayBaseTarget.Floor:
                    result = filtered.Select(x => x.BasePoint.Z);
                    break;
                case BayBaseTarget.NodeLocation:
                    result = filtered.Select(x => x.BottomNode.Z);
                    break;
                case BayBaseTarget.VerticalEndpoint:
                    result = filtered.Select(x => x.BottomEnd.Z);
                    break;
                case BayBaseTarget.BaseJackBottom:
                    result = filtered.Select(x => x.GetBaseJackBottom().Z);
                    break;
            }

            return result;
        }


        /// <summary>
        /// Gets the base elevation.
        /// </summary>
        /// <returns>The base elevation.</returns>
        /// <param name="limit">Limit.</param>
        public double GetBaseElevation(BayBaseTarget limit, MetricsAggregateFunction criteria = MetricsAggregateFunction.First)
        {
            double result;
            // Average, First and Last all throw on an empty sequence; an unlisted criterion
            // returns 0.
            switch (criteria)
            {
                case MetricsAggregateFunction.Average:
                    result = GetBaseElevations(limit).Average();
                    break;
                case MetricsAggregateFunction.First:
                    result = GetBaseElevations(limit).First();
                    break;
                case MetricsAggregateFunction.Last:
                    result = GetBaseElevations(limit).Last();
                    break;
                default:
                    result = 0;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Gets the unique base points.
        /// </summary>
        /// <returns>The unique base points.</returns>
        public IEnumerable<Vector3> GetUniqueBasePoints(int minCount = 0, int tolerance = 1)
        {
            // Base points are grouped by their 2D projection rounded by the tolerance, smallest
            // groups first.
            var grouped = Items.Select(x => x.BasePoint).GroupBy(x => x.To2D().RoundBy(tolerance)).OrderBy(x => x.Count());

            // With fewer positions than minCount, one point per position is returned, padded from
            // the smallest group. Example: minCount 3 and groups of sizes 1 and 2 give two points,
            // then Take(1) adds the size-1 group's point again.
            if (minCount > grouped.Count())
            {
                var result = grouped.Select(x => x.FirstOrDefault()).ToList();
                result.AddRange(grouped.FirstOrDefault()?.Take(minCount - result.Count).ToList() ?? Enumerable.Empty<Vector3>());
                return result;
            }

            // One representative point per rounded plan position.
            return grouped.Select(x => x.FirstOrDefault());
        }
    }
}
