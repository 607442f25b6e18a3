using System.Collections.Generic;
using System.Linq;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Whether a side feature (ledger, guardrail...) is on, off or not set for each bay side
    /// </summary>
    public class FeatureSides
    {
        static readonly LayoutSides[] BaySides = { LayoutSides.Front, LayoutSides.Left, LayoutSides.Back, LayoutSides.Right };

        public Dictionary<LayoutSides, bool> sides { get; set; } = new Dictionary<LayoutSides, bool>();

        /// <summary>
        /// Setting null removes the side's entry, so the getter reports null (not set) rather than
        /// false.
        /// </summary>
        public bool? this[LayoutSides side]
        {
            get => sides.TryGetValue(side, out var value) ? value : (bool?)null;
            set
            {
                if (value.HasValue) sides[side] = value.Value;
                else sides.Remove(side);
            }
        }

        public bool? GetSideValue(LayoutSides? side) => side.HasValue ? this[side.Value] : null;

        public bool HasAnyLocalValue() => sides.Count > 0;

        /// <summary>
        /// All four sides are set to true.
        /// </summary>
        public static FeatureSides AllSides() => (FeatureSides)(LayoutSides.Front | LayoutSides.Left | LayoutSides.Back | LayoutSides.Right);

        public static explicit operator LayoutSides(FeatureSides featureSides)
        {
            // Only sides explicitly true count; false and unset both drop out. A null instance
            // gives None.
            return featureSides == null ? LayoutSides.None
                : BaySides.Where(x => featureSides[x] == true).Aggregate(LayoutSides.None, (all, x) => all | x);
        }

        public static explicit operator FeatureSides(LayoutSides layoutSides)
        {
            // Every one of the four sides gets true or false, so none is left unset. Front|Back
            // gives Front and Back true, Left and Right false.
            var result = new FeatureSides();
            foreach (var side in BaySides)
                result[side] = layoutSides.HasFlag(side);
            return result;
        }
    }
}
