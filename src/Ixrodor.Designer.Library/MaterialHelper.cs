/*
 * Translates between the program's material-group, horizontal-type, guardrail-type, plank,
 * toeboard and ladder enumerations, and picks catalog materials by length. The conversion pairs
 * are not inverses of each other. Several groups collapse onto one horizontal or guardrail type,
 * and the reverse switch returns one representative, so a round trip can change the value or yield
 * None. The length selectors filter and rank material lists by nominal Length or ActualLength
 * against a tolerance, with ActivePriority as the tiebreak. FindBestCombination fills a target
 * length greedily from the longest pieces and then calls GetCombinations to swap the last piece
 * for the closest one- or two-piece fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.Math3D;
using Ixrodor.Designer.Core;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Holds no state. Every member is static, and many are extension methods on Material or on
    /// material sequences, so they can be called as material.IsTube() and similar.
    /// </summary>
    public static class MaterialHelper
    {
        /// <summary>
        /// The mapping is many-to-one. Both side-bracket groups give Handrail, both tube groups
        /// give Tube, three frame groups give FrameRail and three hang groups give HangRail. Any
        /// group not listed, including None, gives HorizontalTypes.None.
        /// </summary>
        public static HorizontalTypes GetHorizontalType(MaterialGroup group)
        {
            switch (group)
            {
                case MaterialGroup.Guardrail:
                    return HorizontalTypes.Guardrail;
                case MaterialGroup.DoubleSideBracket:
                    return HorizontalTypes.Handrail;
                case MaterialGroup.TubeSideBracket:
                    return HorizontalTypes.Handrail;
                case MaterialGroup.Toeboard:
                    return HorizontalTypes.ToeBoard;
                case MaterialGroup.Kickplate:
                    return HorizontalTypes.Kickplate;
                case MaterialGroup.VariableTubeMaterial:
                    return HorizontalTypes.Tube;
                case MaterialGroup.TubeMaterial:
                    return HorizontalTypes.Tube;
                case MaterialGroup.BridgingBeamsLM:
                    return HorizontalTypes.BridgeBeam;
                case MaterialGroup.Midrail:
                    return HorizontalTypes.Midrail;
                case MaterialGroup.FrameGuardLM:
                    return HorizontalTypes.FrameGuard;
                case MaterialGroup.SawBarSteel:
                    return HorizontalTypes.SawBar;
                case MaterialGroup.FrameGuardrailFrameLM:
                    return HorizontalTypes.FrameGuardrail;
                case MaterialGroup.TubeHandrail:
                    return HorizontalTypes.FrameRail;
                case MaterialGroup.FrameMidrail:
                    return HorizontalTypes.FrameRail;
                case MaterialGroup.FrameGuardrail:
                    return HorizontalTypes.FrameRail;
                case MaterialGroup.HangSingleHandRail:
                    return HorizontalTypes.HangRail;
                case MaterialGroup.HangGuardrailTG:
                    return HorizontalTypes.HangRail;
                case MaterialGroup.HangMidrail:
                    return HorizontalTypes.HangRail;
                case MaterialGroup.StandardLedger:
                    return HorizontalTypes.StandardLedger;
                case MaterialGroup.Transom:
                    return HorizontalTypes.Transom;
                case MaterialGroup.DoubleLedger:
                    return HorizontalTypes.DoubleLedger;
                case MaterialGroup.Trusses:
                    return HorizontalTypes.Truss;
                // SideBracketsIn falls through to the same return as SideBracket.
                case MaterialGroup.SideBracket:
                case MaterialGroup.SideBracketsIn:
                    return HorizontalTypes.SideBracket;
                case MaterialGroup.BridgingBeams:
                    return HorizontalTypes.BridgingBeam;
                case MaterialGroup.LadderBeams:
                    return HorizontalTypes.LadderBeam;
                case MaterialGroup.InFillLedger:
                    return HorizontalTypes.InfillLedger;
                default:
                    return HorizontalTypes.None;
            }
        }

        /// <summary>
        /// A null horizontal type maps to MaterialGroup.None rather than null, unlike the nullable
        /// guardrail overloads further down, which return null.
        /// </summary>
        public static MaterialGroup ConvertToMaterialGroup(HorizontalTypes? horzType)
        {
            if (horzType == null)
            {
                return MaterialGroup.None;
            }

            return ConvertToMaterialGroup(horzType.Value);
        }

        /// <summary>
        /// Reverses GetHorizontalType by picking one representative group per type, so Handrail
        /// gives DoubleSideBracket even when it came from TubeSideBracket. FrameRail,
        /// StandardLedger, Transom, DoubleLedger, Truss, SideBracket, BridgingBeam, LadderBeam and
        /// InfillLedger all give None, so a round trip through those loses the group.
        /// </summary>
        public static MaterialGroup ConvertToMaterialGroup(HorizontalTypes horzType)
        {
            switch (horzType)
            {
                case HorizontalTypes.Guardrail:
                    return MaterialGroup.Guardrail;
                case HorizontalTypes.Handrail:
                    return MaterialGroup.DoubleSideBracket;
                case HorizontalTypes.ToeBoard:
                    return MaterialGroup.Toeboard;
                case HorizontalTypes.Kickplate:
                    return MaterialGroup.Kickplate;
                case HorizontalTypes.Tube:
                    return MaterialGroup.VariableTubeMaterial;
                case HorizontalTypes.BridgeBeam:
                    return MaterialGroup.BridgingBeamsLM;
                case HorizontalTypes.Midrail:
                    return MaterialGroup.Midrail;
                case HorizontalTypes.FrameGuard:
                    return MaterialGroup.FrameGuardLM;
                case HorizontalTypes.SawBar:
                    return MaterialGroup.SawBarSteel;
                case HorizontalTypes.FrameGuardrail:
                    return MaterialGroup.FrameGuardrailFrameLM;
                case HorizontalTypes.HangRail:
                    return MaterialGroup.HangSingleHandRail;
                default:
                    return MaterialGroup.None;
            }
        }

        /// <summary>
        /// Returns null, not HorizontalTypes.None, when the material or its group is missing. This
        /// lets callers tell a missing group apart from a group that has no horizontal type.
        /// </summary>
        public static HorizontalTypes? GetHorizontalType(this Material material)
        {
            if (material == null || material.MaterialGroup == null)
            {
                return null;
            }

            return GetHorizontalType(material.MaterialGroup.Value);
        }

        /// <summary>
        /// A null type gives GuardrailType.None.
        /// </summary>
        public static GuardrailType ConvertToGuardrailType(HorizontalTypes? horzType)
        {
            if (horzType == null)
            {
                return GuardrailType.None;
            }

            return ConvertToGuardrailType(horzType.Value);
        }

        /// <summary>
        /// Rail-like types (guardrail, tube, midrail, toeboard, kickplate, frame rail, handrail)
        /// are Standard, and the three frame and beam types are Steel. Everything else, such as
        /// HangRail, SawBar or the ledgers, is None. Cable, Aluminum and Vertical never come out of
        /// this mapping.
        /// </summary>
        public static GuardrailType ConvertToGuardrailType(HorizontalTypes horzType)
        {
            switch (horzType)
            {
                case HorizontalTypes.Guardrail:
                    return GuardrailType.Standard;
                case HorizontalTypes.Tube:
                    return GuardrailType.Standard;
                case HorizontalTypes.Midrail:
                    return GuardrailType.Standard;
                case HorizontalTypes.ToeBoard:
                    return GuardrailType.Standard;
                case HorizontalTypes.Kickplate:
                    return GuardrailType.Standard;
                case HorizontalTypes.FrameRail:
                    return GuardrailType.Standard;
                case HorizontalTypes.Handrail:
                    return GuardrailType.Standard;
                case HorizontalTypes.BridgeBeam:
                    return GuardrailType.Steel;
                case HorizontalTypes.FrameGuard:
                    return GuardrailType.Steel;
                case HorizontalTypes.FrameGuardrail:
                    return GuardrailType.Steel;
                default:
                    return GuardrailType.None;
            }
        }

        /// <summary>
        /// A null input stays null instead of being converted. Otherwise FrameRail is passed
        /// explicitly as the fallback for unmapped values.
        /// </summary>
        public static HorizontalTypes? ConvertToHorizontalType(GuardrailType? guardrailType)
        {
            if (guardrailType != null)
            {
                return ConvertToHorizontalType(guardrailType.Value, HorizontalTypes.FrameRail);
            }

            return null;
        }

        /// <summary>
        /// Steel, Cable and Aluminum all collapse to FrameGuardrail, so the material distinction is
        /// lost. Standard gives Guardrail. Vertical, None and any other value return
        /// defaultGuardType, which is FrameRail unless the caller supplies another.
        /// </summary>
        public static HorizontalTypes ConvertToHorizontalType(GuardrailType guardrailType, HorizontalTypes defaultGuardType = HorizontalTypes.FrameRail)
        {
            switch (guardrailType)
            {
                case GuardrailType.Steel:
                    return HorizontalTypes.FrameGuardrail;
                case GuardrailType.Cable:
                    return HorizontalTypes.FrameGuardrail;
                case GuardrailType.Aluminum:
                    return HorizontalTypes.FrameGuardrail;
                case GuardrailType.Standard:
                    return HorizontalTypes.Guardrail;
                default:
                    return defaultGuardType;
            }
        }

        /// <summary>
        /// Unlike ConvertToGuardrailType, the default here is Standard, so None or any unrelated
        /// group such as a plank reports Standard. This inverts GetGuardrailMaterialGroup for
        /// FrameGuardrail, FrameGuardrailFrameLM, FrameMidrail and TubeHandrail. BridgingBeamsLM
        /// and FrameGuardLM also give Steel, but Steel maps back to FrameGuardrailFrameLM.
        /// </summary>
        public static GuardrailType GetGuardrailType(MaterialGroup group)
        {
            switch (group)
            {
                case MaterialGroup.FrameGuardrail:
                    return GuardrailType.Cable;
                case MaterialGroup.FrameGuardrailFrameLM:
                    return GuardrailType.Steel;
                case MaterialGroup.FrameMidrail:
                    return GuardrailType.Aluminum;
                case MaterialGroup.TubeHandrail:
                    return GuardrailType.Vertical;
                case MaterialGroup.BridgingBeamsLM:
                    return GuardrailType.Steel;
                case MaterialGroup.FrameGuardLM:
                    return GuardrailType.Steel;
                default:
                    return GuardrailType.Standard;
            }
        }

        /// <summary>
        /// Null in gives null out; any other value defers to the non-nullable overload.
        /// </summary>
        public static MaterialGroup? GetGuardrailMaterialGroup(GuardrailType? guardrailType)
        {
            if (guardrailType != null)
            {
                return GetGuardrailMaterialGroup(guardrailType.Value);
            }

            return null;
        }

        /// <summary>
        /// Standard, None and any other unlisted value fall back to the plain Guardrail group.
        /// </summary>
        public static MaterialGroup GetGuardrailMaterialGroup(GuardrailType guardrailType)
        {
            switch (guardrailType)
            {
                case GuardrailType.Steel:
                    return MaterialGroup.FrameGuardrailFrameLM;
                case GuardrailType.Vertical:
                    return MaterialGroup.TubeHandrail;
                case GuardrailType.Cable:
                    return MaterialGroup.FrameGuardrail;
                case GuardrailType.Aluminum:
                    return MaterialGroup.FrameMidrail;
                default:
                    return MaterialGroup.Guardrail;
            }
        }

        /// <summary>
        /// Only these three groups count. SideBracketsIn, which GetHorizontalType maps to
        /// SideBracket, returns false here.
        /// </summary>
        public static bool IsSideBracket(MaterialGroup group)
        {
            return (group == MaterialGroup.TubeSideBracket) || (group == MaterialGroup.DoubleSideBracket) || (group == MaterialGroup.SideBracket);
        }

        /// <summary>
        /// Allows you to check IsSideBracket with null check of object
        /// </summary>
        public static bool IsSideBracket(this Material material)
        {
            if (material == null || material.MaterialGroup == null)
            {
                return false;
            }

            return IsSideBracket(material.MaterialGroup.Value);
        }

        /// <summary>
        /// True for the three frame guardrail groups and for the two groups IsBridgingBeam accepts.
        /// TubeHandrail, which GetGuardrailType reports as Vertical, is not included, matching the
        /// GuardrailType overload below.
        /// </summary>
        public static bool IsFrameGuardrail(MaterialGroup group)
        {
            return (group == MaterialGroup.FrameGuardrailFrameLM) ||
                    (group == MaterialGroup.FrameGuardrail) ||
                    (group == MaterialGroup.FrameMidrail) ||
                    (group == MaterialGroup.BridgingBeamsLM) ||
                    (group == MaterialGroup.FrameGuardLM);
        }

        /// <summary>
        /// Allows you to check IsFrameGuardrail with null check of object
        /// </summary>
        public static bool IsFrameGuardrail(Material material)
        {
            // A null material or a null group is replaced by MaterialGroup.None, which is not in
            // the list, so the result is false.
            return IsFrameGuardrail(material?.MaterialGroup ?? MaterialGroup.None);
        }

        /// <summary>
        /// Aluminum, Cable and Steel count as frame kinds; Standard, Vertical and None do not.
        /// </summary>
        public static bool IsFrameGuardrail(GuardrailType guardrailType)
        {
            switch (guardrailType)
            {
                case GuardrailType.Aluminum:
                    return true;
                case GuardrailType.Cable:
                    return true;
                case GuardrailType.Steel:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// These are the same two groups IsFrameGuardrail also accepts, so every bridging beam
        /// passes that test too.
        /// </summary>
        public static bool IsBridgingBeam(MaterialGroup matGroup)
        {
            return matGroup == MaterialGroup.BridgingBeamsLM || matGroup == MaterialGroup.FrameGuardLM;
        }

        public static bool IsBridgingBeam(Material material)
        {
            // A null material or null group falls back to None, which gives false.
            return IsBridgingBeam(material?.MaterialGroup ?? MaterialGroup.None);
        }

        /// <summary>
        /// TubeMaterial, VariableTubeMaterial
        /// </summary>
        public static bool IsTube(MaterialGroup group)
        {
            return (group == MaterialGroup.TubeMaterial) ||
                        (group == MaterialGroup.VariableTubeMaterial);
        }

        /// <summary>
        /// Allows you to check IsTube with null check of object
        /// </summary>
        public static bool IsTube(this Material material)
        {
            if (material == null || material.MaterialGroup == null)
            {
                return false;
            }

            return IsTube(material.MaterialGroup.Value);
        }

        /// <summary>
        /// TubeMaterial, VariableTubeMaterial, FrameGuardLM, SawBarPlank, CoverPlate
        /// </summary>
        public static bool HasVariableLength(this Material material)
        {
            // IsTube handles a null MaterialGroup itself, and comparing a null nullable group with
            // an enum value is false. A material without a group therefore yields false rather
            // than throwing.
            if (material == null)
            {
                return false;
            }

            return (IsTube(material)) ||
                    (material.MaterialGroup == MaterialGroup.FrameGuardLM) ||
                    (material.MaterialGroup == MaterialGroup.SawBarPlank) ||
                    (material.MaterialGroup == MaterialGroup.CoverPlate);
        }

        /// <summary>
        /// Returns plank type based on material group
        /// </summary>
        public static PlankType GetPlankType(MaterialGroup group)
        {
            // Groups not listed, including None, give PlankType.None. LadderLandingMesh maps to
            // LadderLanding, while the LadderLanding group maps to LadderLandingSquare.
            switch (group)
            {
                case MaterialGroup.SawBarPlank:
                    return PlankType.SawBar;
                case MaterialGroup.WireMeshPlank:
                    return PlankType.WireMesh;
                case MaterialGroup.LadderLandingMesh:
                    return PlankType.LadderLanding;
                case MaterialGroup.LadderLanding:
                    return PlankType.LadderLandingSquare;
                case MaterialGroup.LandingTube:
                    return PlankType.LandingTube;
                case MaterialGroup.LUDM3Plank:
                    return PlankType.LUDM3;
                case MaterialGroup.FiberglassPlank:
                    return PlankType.FiberglassGrate;
                case MaterialGroup.AluminumPlank:
                    return PlankType.AluminumPlank;
                case MaterialGroup.FormedSheetPlank:
                    return PlankType.FormedSheetPlank;
                case MaterialGroup.SteelPlank:
                    return PlankType.Steel;
                case MaterialGroup.WoodPlank:
                    return PlankType.Wood;
                default:
                    return PlankType.None;
            }
        }

        /// <summary>
        /// A null material or missing group gives PlankType.None instead of throwing.
        /// </summary>
        public static PlankType GetPlankType(this Material material)
        {
            if (material == null || material.MaterialGroup == null)
            {
                return PlankType.None;
            }

            return GetPlankType(material.MaterialGroup.Value);
        }

        /// <summary>
        /// material must not be null, because MaterialGroup is read without a check. A null group
        /// falls through the nullable switch to ToeBoardType.None. The ToeBoard group maps to
        /// Steel, while ToeboardLM maps to Toeboard.
        /// </summary>
        public static ToeBoardType GetToeboardType(this Material material)
        {
            switch (material.MaterialGroup)
            {
                case MaterialGroup.KickplateLM:
                    return ToeBoardType.Kickplate;
                case MaterialGroup.CoverPlate:
                    return ToeBoardType.CoverPlate;
                case MaterialGroup.ToeboardLM:
                    return ToeBoardType.Toeboard;
                case MaterialGroup.ToeBoard:
                    return ToeBoardType.Steel;
                default:
                    return ToeBoardType.None;
            }
        }

        /// <summary>
        /// Any unlisted ladder material falls back to the steel bracket group, so the result is
        /// never MaterialGroup.None.
        /// </summary>
        public static MaterialGroup GetLadderMaterialGroup(LadderMaterial ladderMaterial)
        {
            switch (ladderMaterial)
            {
                case LadderMaterial.Aluminum:
                    return MaterialGroup.AluminumLadderBracket;
                case LadderMaterial.Steel:
                    return MaterialGroup.SteelLadderBracket;
                case LadderMaterial.Wire:
                    return MaterialGroup.LadderWireStubSupportBracket;
                case LadderMaterial.Fiberglass:
                    return MaterialGroup.FiberglassLadderBracket;
                case LadderMaterial.GatorGuardrail:
                    return MaterialGroup.GatorGuardrailBracket;
                case LadderMaterial.Top:
                    return MaterialGroup.FrameLadderBracket;
                case LadderMaterial.Vertical:
                    return MaterialGroup.VerticalLadderBracket;
                default:
                    return MaterialGroup.SteelLadderBracket;
            }
        }

        /// <summary>
        /// Reverses the overload above, returning the LadderMaterial for a bracket's group. Any
        /// other group, including a null one, gives Steel. material itself must not be null.
        /// </summary>
        public static LadderMaterial GetLadderMaterialGroup(Material material)
        {
            switch (material.MaterialGroup)
            {
                case MaterialGroup.AluminumLadderBracket:
                    return LadderMaterial.Aluminum;
                case MaterialGroup.SteelLadderBracket:
                    return LadderMaterial.Steel;
                case MaterialGroup.LadderWireStubSupportBracket:
                    return LadderMaterial.Wire;
                case MaterialGroup.FiberglassLadderBracket:
                    return LadderMaterial.Fiberglass;
                case MaterialGroup.GatorGuardrailBracket:
                    return LadderMaterial.GatorGuardrail;
                case MaterialGroup.FrameLadderBracket:
                    return LadderMaterial.Top;
                case MaterialGroup.VerticalLadderBracket:
                    return LadderMaterial.Vertical;
                default:
                    return LadderMaterial.Steel;
            }
        }

        /// <summary>
        /// Builds a lazy query that keeps materials passing LengthEquals within tol, ranks them by
        /// GetLengthDiffRatio so the closest relative fit comes first, and breaks ties by
        /// ActivePriority. The source is enumerated again each time the result is enumerated.
        /// </summary>
        public static IEnumerable<Material> GetMaterialsByLength(this IEnumerable<Material> mats, double length, IntervalD tol)
        {
            return mats.Where(x => x.LengthEquals(length, tol)).OrderBy(x => x.GetLengthDiffRatio(length, tol)).ThenBy(x => x.ActivePriority);
        }

        public static Material GetMaterialByLength(this IEnumerable<Material> mats, double length, IntervalD tol)
        {
            // Returns null when nothing lies within tol.
            return GetMaterialsByLength(mats, length, tol).FirstOrDefault();
        }

        /// <summary>
        /// Uses the same ranking as GetMaterialsByLength, but tests RealLengthEquals and sorts by
        /// GetActualLengthDiffRatio.
        /// </summary>
        public static IEnumerable<Material> GetMaterialsByActualLength(this IEnumerable<Material> mats, double length, IntervalD tol)
        {
            return mats.Where(x => x.RealLengthEquals(length, tol)).OrderBy(x => x.GetActualLengthDiffRatio(length, tol)).ThenBy(x => x.ActivePriority);
        }

        public static Material GetMaterialByActualLength(this IEnumerable<Material> mats, double length, IntervalD tol)
        {
            return GetMaterialsByActualLength(mats, length, tol).FirstOrDefault();
        }

        /// <summary>
        /// Returns a list of combinations of 2 materials that matches the target
        /// </summary>
        public static IEnumerable<Tuple<Material, Material>> GetCombinations(IEnumerable<Material> materials, double targetTotalLength, IntervalD tol, bool allowSingle = true)
        {
            // The method is recursive. Each level takes the longest remaining material as first
            // and pairs it with every material in the list, itself included, so one material can
            // be used twice. It then recurses without that material, so each unordered pair is
            // found once, at the level of its longer member. Example with lengths 3000, 2000 and
            // 1000 and a target of 4000: level one yields (3000, 1000), level two yields (2000,
            // 2000), level three finds nothing, and recursion stops once one material remains.
            List<Tuple<Material, Material>> list = new List<Tuple<Material, Material>>();

            if (materials.IsNullOrEmpty())
            {
                return list;
            }

            // validate all mats have a length
            materials = materials.Where(x => x.Length.Result(0) > 1).OrderByDescending(x => x.Length.Result(0));

            // materials is a deferred query, so FirstOrDefault, Count and the recursive Skip each
            // re-run the filter and the sort. The recursion goes as deep as the number of
            // materials longer than 1.
            Material first = materials.FirstOrDefault();

            if (first == null)
            {
                return list;
            }

            // Pairs are tried only when the longest piece is no longer than the target. When it is
            // longer, any pair with it would be longer still.
            if (first.Length.Result(0) <= targetTotalLength)
            {
                var result = materials.Where(x => (x.Length.Result(0) + first.Length.Result(0)).Eq(targetTotalLength, tol))
                            .Select(x => new Tuple<Material, Material>(first, x));

                if (!result.IsNullOrEmpty())
                {
                    list.AddRange(result);
                }

                // The single (first, null) entry is added after that level's pairs. Callers that
                // cannot handle a null second item must pass allowSingle as false.
                if (allowSingle && first.Length.Result(0).Eq(targetTotalLength, tol))
                {
                    list.Add(new Tuple<Material, Material>(first, null));
                }
            }
            else if (allowSingle && (first.Length.Result(0) <= (targetTotalLength + tol.Max)))
            {
                // A single piece slightly longer than the target is still accepted when the
                // overshoot is at most tol.Max, e.g. 4005 for a target of 4000 with tol.Max of 10.
                list.Add(new Tuple<Material, Material>(first, null));
            }

            // iterate down the list until we find a two combination length that matches
            if (materials.Count() >= 2)
            {
                list.AddRange(GetCombinations(materials.Skip(1), targetTotalLength, tol, allowSingle));
            }

            return list;
        }

        /// <summary>
        /// Given a list of 2 material tuples, return 1 set with the first in the set as close in length to first length
        /// </summary>
        public static Tuple<Material, Material> GetBestCombination(IEnumerable<Tuple<Material, Material>> sourceSets, double targetTotalLength, double fistLength, IntervalD tol)
        {
            // Returns null for empty input. The single-item tuples GetCombinations can produce are
            // dropped by the next filter, because their Item2 is null.
            if (sourceSets.IsNullOrEmpty())
            {
                return null;
            }

            // Length is checked for null on both items before any Result call below.
            var sets = sourceSets.Where(x => x.Item1?.Length != null && x.Item2?.Length != null).ToList();

            // Pairs whose first item has the LUDMeters option and whose second does not are also
            // added reversed, unless the reverse is already present. This gives the other piece a
            // chance to be the one compared against fistLength.
            var swap = sets.Where(x => x.Item1.HasOptionValue(Option.LUDMeters) && !x.Item2.HasOptionValue(Option.LUDMeters)).ToList();

            // only need to swap the first LUDM because the 2nd one will be added
            foreach (var set in swap.Where(x => !sets.Any(s => s.Item2 == x.Item1 && s.Item1 == x.Item2)))
            {
                sets.Add(new Tuple<Material, Material>(set.Item2, set.Item1));
            }

            // The first pass prefers fixed-length first pieces within tol of fistLength. It takes
            // the first such set in list order, not the closest one.
            var results = sets.Where(x => !HasVariableLength(x.Item1) && MathLib.IsWithin(MathLib.AbsMinus(x.Item1.Length.Result(0), fistLength), tol)).ToList();
            if (results.IsNullOrEmpty())
            {
                // The fallback admits variable-length first pieces and, only here, sorts by
                // distance to fistLength. For example, first lengths 2990 and 3010 against 3000
                // tie at 10 and keep their list order.
                results = sets.Where(x => MathLib.IsWithin(MathLib.AbsMinus(x.Item1.Length.Result(0), fistLength), tol)).ToList();

                if (!results.IsNullOrEmpty())
                {
                    results = results.OrderBy(x => MathLib.AbsMinus(x.Item1.Length.Result(0), fistLength)).ToList();
                }
            }

            if (!results.IsNullOrEmpty())
            {
                return results.FirstOrDefault();
            }

            return null;
        }

        public static List<Material> FindBestCombination(IList<Material> materials, double targetLength, IntervalD tol)
        {
            List<Material> retVal = new List<Material>();

            if (materials.IsNullOrEmpty())
            {
                return retVal;
            }

            // min is taken over all materials, including those of length 1 or less that the greedy
            // pass ignores. A target below min + tol.Min cannot be built, so an empty list is
            // returned.
            var min = materials.Min(x => x.Length.Result(0));

            if (targetLength < (min + tol.Min))
            {
                return retVal;
            }

            double remainder = targetLength;

            // optimize list from largest to smallest
            var source = materials.Where(x => x.Length.Result(0) > 1).OrderByDescending(x => x.Length.Result(0)).ToList();

            // set first to biggest length that fits into target
            var current = source.FirstOrDefault();
            // current starts as the longest piece, and the loop may add it many times. source
            // holds the shorter pieces still to try once current no longer fits.
            source.RemoveFirst();
            // The loop runs until the remainder is within |tol.Min| of zero or no piece fits. A
            // piece is taken while the remainder is at least its length minus tol.Max, so the
            // remainder can go slightly negative. Otherwise, the longest source piece strictly
            // shorter than the remainder becomes current and is removed from source.
            while (current != null && remainder > Math.Abs(tol.Min))
            {
                if (remainder >= (current.Length.Result(0) - tol.Max) || MathLib.IsWithin((current.Length.Result(0) - remainder), tol))
                {
                    retVal.Add(current);
                    remainder = MathLib.Minus(remainder, current.Length.Result(0));
                }
                else if (source.Any(x => MathLib.LT(x.Length.Result(0), remainder)))
                {
                    current = source.FirstOrDefault(x => MathLib.LT(x.Length.Result(0), remainder));
                    source.Remove(current);
                }
                else
                {
                    current = null;
                }
            }

            // Clamps the overshoot allowed by the tolerance, so the comparisons below see zero.
            if (remainder < 0)
            {
                remainder = 0;
            }

            // A remainder within |tol.Min| means the greedy fill is close enough, so it is
            // returned as is.
            if (MathLib.LT(remainder, Math.Abs(tol.Min)))
            {
                return retVal;
            }

            // Add back the last material used to find closet fit
            if (retVal.Any())
            {
                // Returning the last piece to the remainder lets the one- or two-piece search
                // replace it. For a target of 6500 with pieces of 3000, 2000 and 1500, the greedy
                // pass takes 3000 twice and leaves 500. No piece is shorter than 500, so the
                // remainder becomes 3500.
                remainder = MathLib.Add(remainder, retVal.LastOrDefault().Length.Result(0));
            }

            // find combo that gets based on remainder
            var last = GetCombinations(materials, remainder,
                new IntervalD(tol.Min * 2, tol.Max * 2),
                true).OrderBy(x => MathLib.AbsMinus(MathLib.Add((x.Item1.Length.Result(0)), (x.Item2?.Length.Result(0) ?? 0)), remainder)).FirstOrDefault();

            // The search above runs over the full material list, doubles the tolerance on both
            // sides and keeps the combination whose total is closest to the remainder. In the
            // example, (2000, 1500) totals exactly 3500.
            if (last != null)
            {
                double total = MathLib.Add((last.Item1.Length.Result(0)), (last.Item2?.Length.Result(0) ?? 0));

                // first remove the smaller material
                if (retVal.IsNullOrEmpty() || Math.Abs(total - remainder) < Math.Abs(retVal.LastOrDefault().Length.Result(0) - remainder))
                {
                    // The combination replaces the last greedy piece only when its total is closer
                    // to the remainder than that piece alone. In the example, |3500 - 3500| = 0
                    // beats |3000 - 3500| = 500, giving 3000, 2000, 1500. When the greedy pass
                    // took nothing, the combination is used on its own.
                    if (retVal.Any())
                    {
                        retVal.Remove(retVal.Last());
                    }

                    retVal.Add(last.Item1);

                    if (last.Item2 != null)
                    {
                        retVal.Add(last.Item2);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns a filtered list of materials by a length based on the length extension in the tol at a certain fit
        /// example; any length within 25mm in either direction of one another
        /// </summary>
        public static IEnumerable<Material> GetMaterialsByLength(double length, IEnumerable<Material> materials, MaterialFitType fitType = MaterialFitType.ExactTol, double tol = 25)
        {
            // Unlike the extension overloads, tol here is one symmetric double, 25 by default,
            // passed to Eq, GTE and LTE.
            if (materials.IsNullOrEmpty())
            {
                return new List<Material>();
            }

            // retVal holds every material within tol, nearest first. The Exact, default, LessExact
            // and GreaterExact cases build on it, while the two Specific cases rescan all
            // materials.
            var retVal = materials.Where(x => x.Length.Result(0).Eq(length, tol)).OrderBy(x => Math.Abs(MathLib.Minus(x.Length.Result(0), length))).ToList();

            // The default label sits in the middle of the switch but only catches values no other
            // case names, such as ExactTol. The cases after it still match their own values.
            switch (fitType)
            {
                case MaterialFitType.Exact:
                    return retVal;
                default:
                    if (!retVal.IsNullOrEmpty())
                    {
                        return retVal;
                    }

                    // When nothing is within tol, this falls back to the materials at the single
                    // nearest distance. For 2500 and lengths 2000, 3000 and 3100, the distances
                    // are 500, 500 and 600, so 2000 and 3000 are returned, ordered by
                    // ActivePriority. Grouping uses exact double distances.
                    return materials.GroupBy(x => MathLib.AbsMinus(x.Length.Result(0), length)).OrderBy(x => x.Key).GetFirst().OrderBy(x => x.ActivePriority).ToList();
                case MaterialFitType.GreaterSpecific:
                    // GreaterSpecific keeps lengths at or above the target under GTE with tol and
                    // lists the smallest excess first. LessSpecific mirrors this below the target.
                    return materials.Where(x => x.Length.Result(0).GTE(length, tol)).OrderBy(x => MathLib.Minus(x.Length.Result(0), length)).ToList();
                case MaterialFitType.LessSpecific:
                    return materials.Where(x => x.Length.Result(0).LTE(length, tol)).OrderBy(x => MathLib.AbsMinus(length, x.Length.Result(0))).ToList();
                case MaterialFitType.LessExact:
                    // The Exact variants narrow retVal with a near-zero tolerance, so LessExact
                    // keeps only pieces no longer than the target, nearest first.
                    return retVal.Where(x => x.Length.Result(0).LTE(length, .0001)).ToList();
                case MaterialFitType.GreaterExact:
                    return retVal.Where(x => x.Length.Result(0).GTE(length, .0001)).ToList();
            }
        }

        /// <summary>
        /// Returns a filtered list of materials by a length based on the length extension in the tol at a certain fit
        /// example; any length within 25mm in either direction of one another
        /// </summary>
        public static IEnumerable<Material> GetMaterialsByRealLength(double length, IEnumerable<Material> materials, MaterialFitType fitType = MaterialFitType.ExactTol, double tol = 25)
        {
            if (materials.IsNullOrEmpty())
            {
                return new List<Material>();
            }

            // Makes the same selection as GetMaterialsByLength, measured on ActualLength instead
            // of Length.
            var retVal = materials.Where(x => x.ActualLength.Result(0).Eq(length, tol)).OrderBy(x => Math.Abs(MathLib.Minus(x.ActualLength.Result(0), length))).ToList();

            switch (fitType)
            {
                case MaterialFitType.Exact:
                    return retVal;
                default:
                    if (!retVal.IsNullOrEmpty())
                    {
                        return retVal;
                    }

                    return materials.GroupBy(x => MathLib.AbsMinus(x.ActualLength.Result(0), length)).OrderBy(x => x.Key).GetFirst().OrderBy(x => x.ActivePriority).ToList();
                case MaterialFitType.GreaterSpecific:
                    return materials.Where(x => x.ActualLength.Result(0).GTE(length, tol)).OrderBy(x => MathLib.Minus(x.ActualLength.Result(0), length)).ToList();
                case MaterialFitType.LessSpecific:
                    // Here LessSpecific orders by the signed shortfall rather than by absolute
                    // distance.
                    return materials.Where(x => x.ActualLength.Result(0).LTE(length, tol)).OrderBy(x => MathLib.Minus(length, x.ActualLength.Result(0))).ToList();
                case MaterialFitType.LessExact:
                    return retVal.Where(x => x.ActualLength.Result(0).LTE(length, .0001)).ToList();
                case MaterialFitType.GreaterExact:
                    return retVal.Where(x => x.ActualLength.Result(0).GTE(length, .0001)).ToList();
            }
        }

        /// <summary>
        /// Get exact length for a given fit type
        /// </summary>
        public static Material GetMaterialByLength(double length, IEnumerable<Material> materials, MaterialFitType fitType = MaterialFitType.Exact, double tol = 25)
        {
            // Defaults to Exact, not ExactTol. The final OrderBy on ActivePriority outranks the
            // closeness order of the list, and since OrderBy is stable, closeness only breaks
            // ties. Returns null when no material matches.
            return GetMaterialsByLength(length, materials, fitType, tol).OrderBy(x => x.ActivePriority).FirstOrDefault();
        }


        /// <summary>
        /// Get exact length for a given fit type
        /// </summary>
        public static Material GetMaterialByActualLength(double length, IEnumerable<Material> materials, MaterialFitType fitType = MaterialFitType.Exact, double tol = 25)
        {
            // Behaves like GetMaterialByLength, but goes through GetMaterialsByRealLength.
            return GetMaterialsByRealLength(length, materials, fitType, tol).OrderBy(x => x.ActivePriority).FirstOrDefault();
        }


        /// <summary>
        /// Gets the best bracket for a LadderMaterial setting
        /// </summary>
        public static Material GetLadderBracket(LadderMaterial ladderMaterial, IEnumerable<Material> brMats, double? width = null)
        {
            // When width is given, only brackets whose Length equals it within 0.0001 are
            // considered, and the first bracket in input order with the matching option wins.
            // Wire, Fiberglass and GatorGuardrail all look for the same Single option. Top,
            // Vertical and any other value return null.
            switch (ladderMaterial)
            {
                case LadderMaterial.Aluminum:
                    // Aluminum accepts either the LaddersAlum option or the Vertical and Alum
                    // options together; Steel below has the same shape.
                    return brMats.Where(x => width == null ? true : (x.Length.Result(0)).Eq(width.Value, .0001)).FirstOrDefault(x => x.HasOptionValue("LaddersAlum", false) ||
                                                           (x.HasOptionValue("Vertical", false) && x.HasOptionValue("Alum", false)));
                case LadderMaterial.Steel:
                    return brMats.Where(x => width == null ? true : (x.Length.Result(0)).Eq(width.Value, .0001)).FirstOrDefault(x => x.HasOptionValue("LaddersSteel", false) ||
                                                           (x.HasOptionValue("Vertical", false) && x.HasOptionValue("Steel", false)));
                case LadderMaterial.Wire:
                    return brMats.Where(x => width == null ? true : (x.Length.Result(0)).Eq(width.Value, .0001)).FirstOrDefault(x => x.HasOptionValue("Single", false));
                case LadderMaterial.Fiberglass:
                    return brMats.Where(x => width == null ? true : (x.Length.Result(0)).Eq(width.Value, .0001)).FirstOrDefault(x => x.HasOptionValue("Single", false));
                case LadderMaterial.GatorGuardrail:
                    return brMats.Where(x => width == null ? true : (x.Length.Result(0)).Eq(width.Value, .0001)).FirstOrDefault(x => x.HasOptionValue("Single", false));
                default:
                    return null;
            }
        }
    }
}
