/*
 * Collection utilities: chunking a list, building subsets in two ways, finding pairs that sum to a
 * target, and picking the most frequent element. The subset methods produce 2^n results, so they
 * are only practical on small inputs.
 */
namespace Ixrodor.Designer.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Math3D;
    using Exchange.Core;

    public static class ListHelper
    {
        /// <summary>
        /// Yields consecutive chunks; the last may be shorter, e.g. 12 items with size 5 gives 5,
        /// 5, 2.
        /// </summary>
        public static IEnumerable<List<T>> SplitList<T>(List<T> source, int nSize = 5)
        {
            for (var i = 0; i < source.Count; i += nSize)
            {
                yield return source.GetRange(i, Math.Min(nSize, source.Count - i));
            }
        }

        /// <summary>
        /// Builds every non-empty subset, 2^n - 1 of them, keeping input order; for [a, b] it
        /// yields [a], [b], [a, b].
        /// </summary>
        public static List<T[]> CreateSubsets<T>(T[] sequence)
        {
            var retVal = new List<T[]>();
            for (var i = 0; i < sequence.Length; ++i)
            {
                // The count is taken before adding, so subsets created in this pass are not
                // extended with the same element again.
                var count = retVal.Count;
                retVal.Add(new[] { sequence[i] });
                for (var j = 0; j < count; ++j)
                {
                    var n = new T[retVal[j].Length + 1];
                    retVal[j].CopyTo(n, 0);
                    n[n.Length - 1] = sequence[i];
                    retVal.Add(n);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Builds all subsets first and then filters by size, so the cost is still exponential even
        /// for small num.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> GetSubsets<T>(T[] sequence, int num)
        {
            return CreateSubsets(sequence).Where(x => x.Count() == num);
        }

        /// <summary>
        /// Recursive and lazy: unlike CreateSubsets it includes the empty set, and the nested
        /// sequences are re-evaluated each time they are enumerated.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> SubSetsOf<T>(IEnumerable<T> source)
        {
            if (source.IsNullOrEmpty())
                return Enumerable.Repeat(Enumerable.Empty<T>(), 1);

            var element = source.Take(1);
            var rootSetByCursor = SubSetsOf(source.Skip(1));
            var leftPart = rootSetByCursor.Select((set) => element.Concat(set));
            return leftPart.Concat(rootSetByCursor);
        }

        /// <summary>
        /// Returns pairs (largest remaining, x) whose sum matches the target under Eq with tol,
        /// then recurses on the rest. With {6, 4, 3}, a target of 10 and an exact match, it finds
        /// (6, 4); an element can pair with itself, so {5} gives (5, 5).
        /// </summary>
        public static IEnumerable<Tuple<double, double>> GetCombinations(IEnumerable<double> sequence, double tagetSum, IntervalD tol)
        {
            var retVal = new List<Tuple<double, double>>();

            if (sequence.IsNullOrEmpty())
                return retVal;

            sequence = sequence.OrderByDescending(x => x);
            var maxValue = sequence.FirstOrDefault();

            // A largest value above the target is not paired, but recursion still goes on to the
            // smaller values.
            if (maxValue <= tagetSum)
            {

                var subsetResults = sequence
                    .Where(x => (x + maxValue).Eq(tagetSum, tol))
                    .Select(x => new Tuple<double, double>(maxValue, x));

                if (!subsetResults.IsNullOrEmpty())
                {
                    retVal.AddRange(subsetResults);
                }
            }

            if (sequence.Count() >= 2)
                retVal.AddRange(GetCombinations(sequence.Skip(1), tagetSum, tol));

            return retVal;
        }

        /// <summary>
        /// Nulls are dropped first; among tied counts, the group whose value appears first wins; an
        /// empty input gives default(T).
        /// </summary>
        public static T MostCommon<T>(this IEnumerable<T> list)
        {
            return list
                .FilterNulls()
                .GroupBy(i => i)
                .OrderByDescending(grp => grp.Count())
                .Select(grp => grp.Key).FirstOrDefault();
        }
    }
}
