/*
 * Turns bay verticals into shoring parts by stacking materials along each combined group of
 * coinciding verticals. For each group it may add a base jack under the bottom end, a base collar,
 * a run of vertical posts chosen to fill the group's height, and a header above the top end.
 * Materials come from the default material lookup. Any material that cannot be found produces a
 * warning instead of a part. Errors are caught per group, so one bad group is reported and the
 * remaining groups are still built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;
using Ixrodor.Exchange.Data;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Core;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// VerticalPartFactory representing a collection of vertical parts.
    /// </summary>
    public class VerticalPartFactory : PartCollection
    {
        #region Constructors for creating a new root instance
        /// <summary>
        /// Create a new VerticalPartFactory instance.
        /// </summary>
		public VerticalPartFactory() : base()
		{
		}
        #endregion

        /// <summary>
        /// Adds the parts of each stack of coinciding verticals: base jack, base collar, the vertical posts
        /// fitted to the stack height and the header on top.
        /// </summary>
        public void AddVerticalParts(IEnumerable<BayVertical> verticals)
        {
            var lookup = DbContextManager.Default.MaterialLookup;
            foreach (var group in VerticalGroup.CombinedVerticals(verticals))
            {
                var baseVertical = group.BaseVertical;
                var topVertical = group.TopVertical;
                try
                {
                    var bottom = baseVertical.BottomEnd;
                    if (group.HasBaseJack)
                    {
                        // CasterJack uses adjustable casters, CasterFixed uses fixed casters,
                        // SwivelScrewJack uses swivel screw jacks, and any other base type uses
                        // plain screw jacks.
                        var jackGroup = group.BaseType == JackType.CasterJack ? MaterialGroup.AdjCasters
                            : group.BaseType == JackType.CasterFixed ? MaterialGroup.FixCasters
                            : group.BaseType == JackType.SwivelScrewJack ? MaterialGroup.SwivelScrewJacks : MaterialGroup.ScrewJacks;
                        // The jack runs from the jack bottom given by the base vertical up to the
                        // vertical's bottom end.
                        AddVerticalPart(PartGroups.BaseJack, lookup[jackGroup].FirstOrDefault(), baseVertical.GetBaseJackBottom(), bottom, baseVertical);
                    }
                    if (group.HasBaseCollar)
                    {
                        var collar = lookup[MaterialGroup.BaseCollars].FirstOrDefault();
                        // If no collar is found, the offset is 0, and AddVerticalPart then warns
                        // and skips the part.
                        AddVerticalPart(PartGroups.VerticalPost, collar, bottom, bottom.OffsetZ(collar?.Length.Result(0) ?? 0), baseVertical);
                    }

                    var start = bottom;
                    // Candidate posts are sorted longest first and fitted to the span from the
                    // bottom end to the top vertical's top end.
                    foreach (var material in group.FitMaterials(topVertical.TopEnd.Z - bottom.Z, lookup.VerticalPosts.OrderByDescending(x => x.Length.Result(0)).ToList()))
                    {
                        // Each post begins where the previous one ended. For example, a 3.0 span
                        // fitted with lengths 2.0 and 1.0 gives parts from 0 to 2.0 and from 2.0
                        // to 3.0 above the bottom.
                        var end = start.OffsetZ(material.Length.Result(0));
                        AddVerticalPart(PartGroups.VerticalPost, material, start, end, baseVertical);
                        start = end;
                    }

                    if (group.HasHeader)
                    {
                        AddVerticalPart(PartGroups.ShoringHeader, lookup[MaterialGroup.ShoringHeaders].FirstOrDefault(), topVertical.TopEnd, topVertical.GetHeaderTop(), topVertical);
                    }
                }
                catch (Exception x)
                {
                    // Reports the error with the base vertical's address and moves on to the next
                    // group.
                    Notifications?.AddError("Error adding vertical parts at " + baseVertical?.GetElementAddress(), x);
                }
            }
        }

        private void AddVerticalPart(PartGroups partGroup, Material material, Vector3 start, Vector3 end, BayVertical vertical)
        {
            // FirstOrDefault on an empty material group gives null, so a missing material only
            // warns and adds no part.
            if (material == null)
            {
                Notifications?.AddMaterialWarning(partGroup.ToString(), vertical);
                return;
            }
            var part = new PartInfo(start, end, material, vertical) { partGroup = partGroup }.CreatePart();
            AddItem(part);
        }
    }
}
