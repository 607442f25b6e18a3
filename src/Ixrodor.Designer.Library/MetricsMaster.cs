/*
 * Loads the stored metric quantities and, only when nothing is loaded, seeds a fixed list of
 * default quantities, gives each a unit type and saves them. The constructor sets UseMasterDb
 * before any call, so the Load and Save calls below always run with that flag set.
 * GetOrCreateMetrics returns the base collection's Items, whether they were loaded or just seeded.
 */
using Ixrodor.Exchange.Core;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Ixrodor.Designer.Library
{
    public class MetricsMaster : MetricsCollection
    {
        public MetricsMaster()
        {
            // Set here so the flag is already in place when GetOrCreateMetrics first calls Load.
            UseMasterDb = true;
        }
        public override IEnumerable<MetricsQuantity> GetOrCreateMetrics()
        {
            // Load runs on every call, so stored quantities always win over the defaults.
            Load();

            // LINQ Any over the collection itself: a single loaded item is enough to skip seeding.
            if (!this.Any())
            {
                AddDefaultMetrics();
            }

            // The same Items list is returned in both cases, so callers cannot tell whether it was
            // loaded or freshly seeded.
            return Items;
        }
        private void AddDefaultMetrics()
        {

            // Clearing first means the seed never adds to leftover items, so the collection holds
            // exactly the entries below.
            Clear();
            // The three vertical leg entries all measure up from the nominal facade plane and
            // differ only in their top limit: bay height, top horizontal plane or top deck plane.
            AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.VerticalLeg, UnitName = "LLL", Description = "Total Vertical Leg Length", BayTopLimit = BayTopTarget.BayHeight, BayBaseLimit = BayBaseTarget.NominalFacadePlane });
            AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.VerticalLeg, UnitName = "LLTG", Description = "Total Vertical Leg Length To Top Horizontal", BayTopLimit = BayTopTarget.TopHorizontalPlane, BayBaseLimit = BayBaseTarget.NominalFacadePlane });
            AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.VerticalLeg, UnitName = "LLTL", Description = "Total Vertical Leg Length To Top Deck", BayTopLimit = BayTopTarget.TopDeckPlane, BayBaseLimit = BayBaseTarget.NominalFacadePlane });
            AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.DeckingArea, UnitName = "TDA", Description = "Total Decking Area", BayType = MetricsBayTypes.StandardBay });
            AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.Volume, UnitName = "VOL", Description = "Total Volume", BayType = MetricsBayTypes.StandardBay, BayTopLimit = BayTopTarget.TopHorizontalPlane, BayBaseLimit = BayBaseTarget.NominalFacadePlane });
            AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.NettingArea, UnitName = "NET", Description = "Total Netting Area", BayTopLimit = BayTopTarget.BayHeight, BayBaseLimit = BayBaseTarget.NominalFacadePlane });
            // The three level counts differ only in BayType: standard bays, side brackets and
            // modified bays.
            AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.NumberOfLevels, UnitName = "TPL", Description = "Total Planked Levels", BayType = MetricsBayTypes.StandardBay });
            AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.NumberOfLevels, UnitName = "TPSBL", Description = "Total Planked Side Bracket Levels", BayType = MetricsBayTypes.SideBrackets });
            AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.NumberOfLevels, UnitName = "TPCL", Description = "Total Planked Cantilever Levels", BayType = MetricsBayTypes.ModifiedBay });
            AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.ScaffoldElevationMax, UnitName = "MAXE", Description = "Highest Scaffold Elevation", BayTopLimit = BayTopTarget.BayHeight, BayBaseLimit = BayBaseTarget.NominalFacadePlane, BayType = MetricsBayTypes.StandardBay });
            AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.ScaffoldElevationMin, UnitName = "MINE", Description = "Lowest Scaffold Elevation", BayTopLimit = BayTopTarget.BayHeight, BayBaseLimit = BayBaseTarget.NominalFacadePlane, BayType = MetricsBayTypes.StandardBay });
            AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.PieceCount, UnitName = "TNP", Description = "Total Number of Pieces" });
            AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.Weight, UnitName = "TWT", Description = "Total Weight" });
            AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.LinearPlankedLevelLength, UnitName = "LPLL", Description = "Total Linear Planked Level Length", BayType = MetricsBayTypes.StandardBay });
            AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.ToeBoardLength, UnitName = "TTBL", Description = "Total ToeBoard Length", BayType = MetricsBayTypes.StandardBay });
            AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.PlankLength, UnitName = "TPLL", Description = "Total Plank Length", BayType = MetricsBayTypes.StandardBay });
            // This reuses the UnitName "LLL" of the first vertical leg entry, so UnitName alone
            // does not identify a default; MetricsType tells them apart.
            AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.LinearLevelLength, UnitName = "LLL", Description = "Total Linear Level Length", BayType = MetricsBayTypes.StandardBay });
            AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.LinearBayLength, UnitName = "LBL", Description = "Total Linear Bay Length", BayType = MetricsBayTypes.StandardBay });
            // Both surface areas measure from guard rail level rather than the facade plane.
            AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.WorkingSurfaceArea, UnitName = "WSA", Description = "Total Working Surface Area", BayTopLimit = BayTopTarget.TopHorizontalPlane, BayBaseLimit = BayBaseTarget.GuardRailLevel, BayType = MetricsBayTypes.StandardBay });
            AddItem(new MetricsQuantity { MetricsType = MetricsQuantityType.ExternalSurfaceArea, UnitName = "XSA", Description = "Total External Surface Area", BayTopLimit = BayTopTarget.TopHorizontalPlane, BayBaseLimit = BayBaseTarget.GuardRailLevel, BayType = MetricsBayTypes.StandardBay });

            // Unit types are filled in after every item is added and are derived only from
            // MetricsType. Each default sets MetricsType, so GetValueOrDefault never falls back to
            // the default enum value here.
            foreach (var item in Items)
            {
                item.UnitType = MetricsQuantity.GetUnitType(item.MetricsType.GetValueOrDefault());
            }

            // Saving the seeded list means the next Load finds items, so the defaults are written
            // only once.
            Save();

        }

    }
}
