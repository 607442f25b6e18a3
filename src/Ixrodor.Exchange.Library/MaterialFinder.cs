/*
 * Finds the materials that correspond to a given material. The Material overloads map it to its
 * entity and wrap the results, and the overloads with no lookup list search every MaterialData
 * stored in the database; all of them end in the last overload. That overload matches in tiers:
 * same id, then same part number, then attribute filters on group, systems, manufacturer and
 * dimensions within tolerances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data;
using Ixrodor.Exchange.Data.Entities;

namespace Ixrodor.Exchange.Library
{
    public static class MaterialFinder
    {
        /// <summary>
        /// The Match flags choose which attributes filter in the attribute tier, and each tolerance
        /// is an absolute difference in the entity's units. DimensionTol is read when an instance
        /// is created, so changing it affects only instances created later.
        /// </summary>
        public class MatchCriteria
        {
            public static double DimensionTol { get; set; } = 0.05;
            public double LengthTolerance { get; set; } = MatchCriteria.DimensionTol;
            public double WidthTolerance { get; set; } = MatchCriteria.DimensionTol;
            public double HeightTolerance { get; set; } = MatchCriteria.DimensionTol;
            public double WeightTolerance { get; set; } = MatchCriteria.DimensionTol;
            public bool MatchWeight { get; set; } = false;
            public bool MatchLength { get; set; } = true;
            public bool MatchWidth { get; set; } = true;
            public bool MatchHeight { get; set; } = true;
            public bool MatchActualLength { get; set; } = false;
            public bool MatchMaterialGroup { get; set; } = true;
            public bool MatchSystem { get; set; } = true;
            public bool MatchManufacturer { get; set; } = false;
        }

        /// <summary>
        /// Returns empty when the material is null or maps to no entity; otherwise it searches the
        /// whole database.
        /// </summary>
        public static IEnumerable<Material> Match(Material inputMaterial, MaterialFinder.MatchCriteria criteria = null)
        {
            if (inputMaterial?.MapAndGetEntity() == null)
            {
                return Enumerable.Empty<Material>();
            }

            var matches = MaterialFinder.Match(inputMaterial.MapAndGetEntity(), criteria);

            return matches?.Select(x => Material.CreateFrom(x));
        }

        public static IEnumerable<Material> Match(Material inputMaterial, IEnumerable<Material> lookupMaterials, MaterialFinder.MatchCriteria criteria = null)
        {
            if (inputMaterial?.MapAndGetEntity() == null)
            {
                return Enumerable.Empty<Material>();
            }

            // The lookup list is mapped lazily, and the matching code enumerates it several times,
            // so MapAndGetEntity runs again on each pass.
            var matches = Match(inputMaterial.Entity, lookupMaterials.Select(x => x.MapAndGetEntity()), criteria);

            return matches?.Select(x => Material.CreateFrom(x));
        }

        public static IEnumerable<MaterialData> Match(MaterialData inputMaterial, MaterialFinder.MatchCriteria criteria = null)
        {
            using (var db = DbContextManager.Default.GetRepository())
            {
                // The collection is copied to a list before the repository is disposed, so the
                // lazy result can still be enumerated after the using block ends.
                var allMatData = db.Database.GetCollection<MaterialData>().FindAll().ToList();

                return Match(inputMaterial, allMatData.AsEnumerable(), criteria);
            }
        }

        public static IEnumerable<MaterialData> Match(MaterialData inputMaterial, IEnumerable<MaterialData> lookupMaterials, MaterialFinder.MatchCriteria criteria = null)
        {
            if (criteria == null)
            {
                criteria = new MatchCriteria();
            }

            // An id match returns at once and ignores every criteria flag.
            var queryMaterial = lookupMaterials.Where(x => x.id == inputMaterial.id);
            if (queryMaterial.Any())
            {
                return queryMaterial;
            }

            // In the part number tier, MatchCriteria is ignored. A known group still narrows the
            // result, and an emptied result is returned as it is rather than falling through to
            // the next tier. If any remaining entry has an equal description, only those entries
            // are returned.
            queryMaterial = lookupMaterials
                .Where(x => x.partNo.IsEqual(inputMaterial.partNo, true, true));
            if (queryMaterial.Any())
            {
                if (inputMaterial.materialGroup.HasValue)
                {
                    queryMaterial = queryMaterial.Where(x => x.materialGroup == inputMaterial.materialGroup);
                }

                if (!inputMaterial.description.IsNullOrWhiteSpace() &&
                    queryMaterial.Any(x => x.description.IsEqual(inputMaterial.description, true, true)))
                {
                    return queryMaterial.Where(x => x.description.IsEqual(inputMaterial.description, true, true));
                }

                return queryMaterial;
            }

            // The attribute tier is reached only when nothing shares the id or the part number.
            queryMaterial = lookupMaterials;
            if (inputMaterial.materialGroup.HasValue && criteria.MatchMaterialGroup)
            {
                queryMaterial = queryMaterial.Where(x => x.materialGroup == inputMaterial.materialGroup);
            }

            if (inputMaterial.systems.HasValue && criteria.MatchSystem)
            {
                var criteriaList = inputMaterial.systems.Value.GetFlags<SystemTypes>();
                // A candidate is kept if it shares at least one system flag with the input. If
                // none does, the result is empty when any candidate has systems; when no candidate
                // has systems, all of them are kept.
                var temp = queryMaterial.Where(x => x.systems.HasValue && criteriaList.Any(y => (x.systems.Value).HasFlag(y)));

                if (!temp.IsNullOrEmpty())
                {
                    queryMaterial = temp;
                }
                else
                {
                    // Return empty if there are any systems in the lookup materials.
                    if (queryMaterial.Any(x => x.systems.HasValue))
                    {
                        return temp;
                    }
                }
            }

            if (!inputMaterial.manufacturer.IsNullOrEmpty() && criteria.MatchManufacturer)
            {
                queryMaterial = queryMaterial.Where(x => x.manufacturer.IsEqual(inputMaterial.manufacturer, true, true));
                if (queryMaterial.IsNullOrEmpty())
                {
                    return Enumerable.Empty<MaterialData>();
                }
            }

            // Candidates without a length are dropped, and the comparison is strict: with the
            // default 0.05, an input of 2.0 keeps 2.03 but not 2.1.
            if (inputMaterial.length.HasValue && criteria.MatchLength)
            {
                queryMaterial = queryMaterial
                    .Where(x => x.length.HasValue && Math.Abs(x.length.Value - inputMaterial.length.Value) < criteria.LengthTolerance);
                if (queryMaterial.IsNullOrEmpty())
                {
                    return Enumerable.Empty<MaterialData>();
                }
            }

            if (inputMaterial.actualLength.HasValue && criteria.MatchActualLength)
            {
                // Actual length reuses LengthTolerance and is off by default.
                queryMaterial = queryMaterial
                    .Where(x => x.actualLength.HasValue && Math.Abs(x.actualLength.Value - inputMaterial.actualLength.Value) < criteria.LengthTolerance);
                if (queryMaterial.IsNullOrEmpty())
                {
                    return Enumerable.Empty<MaterialData>();
                }
            }

            if (inputMaterial.width.HasValue && criteria.MatchWidth)
            {
                queryMaterial = queryMaterial
                    .Where(x => x.width.HasValue && Math.Abs(x.width.Value - inputMaterial.width.Value) < criteria.WidthTolerance);
                if (queryMaterial.IsNullOrEmpty())
                {
                    return Enumerable.Empty<MaterialData>();
                }
            }

            if (inputMaterial.height.HasValue && criteria.MatchHeight)
            {
                queryMaterial = queryMaterial
                    .Where(x => x.height.HasValue && Math.Abs(x.height.Value - inputMaterial.height.Value) < criteria.HeightTolerance);
                if (queryMaterial.IsNullOrEmpty())
                {
                    return Enumerable.Empty<MaterialData>();
                }
            }

            if (inputMaterial.weight.HasValue && criteria.MatchWeight)
            {
                // Weight matching is off by default and uses WeightTolerance.
                queryMaterial = queryMaterial
                    .Where(x => x.weight.HasValue && Math.Abs(x.weight.Value - inputMaterial.weight.Value) < criteria.WeightTolerance);
                if (queryMaterial.IsNullOrEmpty())
                {
                    return Enumerable.Empty<MaterialData>();
                }
            }

            // The result is a deferred query, so each enumeration runs the filters again over
            // lookupMaterials.
            return queryMaterial;
        }
    }
}
