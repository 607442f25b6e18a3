/*
 * Generates the horizontal parts of a scaffold layout for a set of bays: ledgers and bearers,
 * guardrail rails, loading gates, ladder swing gates, tie-bars and guardrail posts. On the calling
 * thread, the method first loads each optional material group that some bay, level or face asks
 * for, warning when a requested group is empty, and stores the clamp material in a field. It then
 * groups the active levels of buildable bays by ZOrder and runs one task per group. Each task
 * walks every level and every layout side: it picks a ledger material, places or reuses a
 * horizontal, then places guardrails and posts. Parts already placed between the same two points
 * are found with GetHorizontalsAt and are reused, re-materialed or left alone instead of
 * duplicated, and Items is returned after all tasks finish.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Core.Materials;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Part factory whose only public member is AddHorizontalParts. AddHorizontal, AddItem,
    /// RemoveItem, GetHorizontalsAt, GetFirst, GetLastPartOfType, AddTubeClamps, AddAccessVertical
    /// and Items are all called without a receiver, so they come from the PartFactory base.
    /// </summary>
    public class HorizontalPartFactory : PartFactory
    {
        /// <summary>
        /// Clamp material passed to every AddHorizontal call and to AddTubeClamps for tube posts.
        /// It is written once in AddHorizontalParts before any level task starts, so the tasks only
        /// read it. It holds the first right-angle clamp, else the first general clamp, and stays
        /// null when both lists are empty.
        /// </summary>
        Material clampMaterial { get; set; }

        /// <summary>
        /// Takes the active bays and returns the factory's Items once every per-ZOrder task has
        /// completed. activeBays is enumerated several times, so a lazily built sequence is
        /// evaluated again on each pass. The material lists loaded here are captured by the task
        /// lambdas and are only read inside them.
        /// </summary>
        public async Task<IEnumerable<Part>> AddHorizontalParts(IEnumerable<Bay> activeBays)
        {
            // Guardrails
            var activeLevels = activeBays.SelectMany(x => x.Levels.Items).Where(x => x.IsActive).ToList();
            // activeLevels holds every active level of the given bays, including levels of bays
            // that later fail CanBeBuilt. activeFaces joins the bays' side settings with those
            // levels' side settings, and Union drops duplicates. Both lists are used only by the
            // pre-checks that decide which optional material groups to look up.
            var activeFaces = activeBays.SelectMany(x => x.SideSettings.Items).Union(activeLevels.SelectMany(x => x.SideSettings.Items)).ToList();

            #region California Guardrails

            List<Material> calGuardrails = null;
            // A group is requested when any bay's own or top-level guardrail type, any active
            // level's type or any face's type names it. When nothing asks for it the list stays
            // null. When the lookup finds nothing, a warning is raised but the empty list is kept,
            // so null and empty are distinct states for these lists.
            if (activeBays.Any(x => x.GuardrailType == GuardrailType.California || (x?.TopLevelGuardrailType == GuardrailType.California)) || activeLevels.Any(x => x.GuardrailType == GuardrailType.California) || activeFaces.Any(x => x.GuardrailType == GuardrailType.California))
            {
                calGuardrails = MaterialLookup.GetMaterials(MaterialGroup.K66California).ToList();
                if (calGuardrails.IsNullOrEmpty())
                {
                    Notifications.AddMaterialWarning("california guardrail");
                }
            }

            #endregion

            #region Mesh-guard Guardrails

            List<Material> meshGuards = null;
            if (activeBays.Any(x => x.GuardrailType == GuardrailType.MeshGuard || (x?.TopLevelGuardrailType == GuardrailType.MeshGuard)) || activeLevels.Any(x => x.GuardrailType == GuardrailType.MeshGuard) || activeFaces.Any(x => x.GuardrailType == GuardrailType.MeshGuard))
            {
                meshGuards = MaterialLookup.GetMaterials(MaterialGroup.MeshGuard).ToList();
                if (meshGuards.IsNullOrEmpty())
                {
                    Notifications.AddMaterialWarning("mesh-guard");
                }
            }

            #endregion

            #region Child-safe Guardrails

            List<Material> childSafeGuardrails = null;
            if (activeBays.Any(x => x.GuardrailType == GuardrailType.ChildSafe || (x?.TopLevelGuardrailType == GuardrailType.ChildSafe)) || activeLevels.Any(x => x.GuardrailType == GuardrailType.ChildSafe) || activeFaces.Any(x => x.GuardrailType == GuardrailType.ChildSafe))
            {
                childSafeGuardrails = MaterialLookup.GetMaterials(MaterialGroup.ChildSafeGuardrail).ToList();
                if (childSafeGuardrails.IsNullOrEmpty())
                {
                    Notifications.AddMaterialWarning("child-safe guardrail");
                }
            }

            #endregion

            #region Frame Guardrails

            List<Material> frameGuardrails = null;
            // Frame guardrails come from MaterialLookup.GuardrailFrames rather than a material
            // group. Under a KwikStage-only license the list is never loaded and only a general
            // warning is raised. The side loop later turns a Frame guardrail type into Solid under
            // the same license, so the Frame branch there does not read this null list.
            if (activeBays.Any(x => x.GuardrailType == GuardrailType.Frame || (x?.TopLevelGuardrailType == GuardrailType.Frame)) || activeLevels.Any(x => x.GuardrailType == GuardrailType.Frame) || activeFaces.Any(x => x.GuardrailType == GuardrailType.Frame))
            {
                if (License.KwikStageOnly)
                {
                    Notifications.AddWarning("Frame guardrails are not available in KwikStage-only license");
                }
                else
                {
                    frameGuardrails = MaterialLookup.GuardrailFrames.ToList();
                    if (frameGuardrails.IsNullOrEmpty())
                    {
                        Notifications.AddMaterialWarning("frame guardrail");
                    }
                }
            }

            #endregion

            #region Loading Gates

            List<Material> loadingGates = null;

            // Loading gates are looked up only when some active level has a nonzero LoadingSides
            // value. Each level builds its gate only when this list is non-empty.
            if (activeLevels.Any(x => x.LoadingSides != 0))
            {
                loadingGates = MaterialLookup.GetMaterials(MaterialGroup.LoadingGate).ToList();
                if (loadingGates.IsNullOrEmpty())
                {
                    Notifications.AddMaterialWarning("loading gate");
                }
            }

            #endregion

            #region Tie-bars

            List<Material> tieBars = null;
            // Tie-bars are looked up only for tube systems. Unlike the other groups, an empty
            // result raises no warning. The bracket tie-bar step checks the list with
            // IsNullOrEmpty before using it.
            if (activeBays.Any(x => x.SystemType == SystemTypes.Tube))
            {
                tieBars = MaterialLookup.GetMaterials(MaterialGroup.TieBar).ToList();
            }

            #endregion

            #region Guardrail Posts

            Material guardPost = null;
            Material handrailPost = null;
            // Both posts stay null when there are no access verticals, and in that case the
            // VerticalPosts fallbacks inside this block are never reached. Posts are later added
            // only when the chosen post material is non-null.
            if (!MaterialLookup.AccessVerticals.IsNullOrEmpty())
            {
                // If any access vertical has an ActivePriority above 1, the one with the lowest
                // ActivePriority in the whole list wins, not only among those above 1. For
                // priorities 0.5, 2 and 3, the 0.5 entry is chosen.
                if (MaterialLookup.AccessVerticals.Any(x => x.ActivePriority > 1d))
                {
                    guardPost = MaterialLookup.AccessVerticals.OrderBy(x => x.ActivePriority).FirstOrDefault();
                }
                else
                {
                    // Without a priority override, the guard post comes from a preference chain.
                    // It tries the longest Rail3 vertical, then the first Rail4, then Handrail,
                    // then Rail2, and finally a plain vertical post whose length equals twice the
                    // horizontal node spacing within 1. With a node spacing of 500, that last step
                    // looks for a post of about 1000.
                    guardPost = MaterialLookup.AccessVerticals.Where(x => x.HasOptionValue(VerticalType.Rail3.ToString())).OrderBy(x => x.Length).LastOrDefault();
                    if (guardPost == null)
                    {
                        guardPost = MaterialLookup.AccessVerticals.FirstOrDefault(x => x.HasOptionValue(VerticalType.Rail4.ToString()));
                        if (guardPost == null)
                        {
                            guardPost = MaterialLookup.AccessVerticals.FirstOrDefault(x => x.HasOptionValue(VerticalType.Handrail.ToString()));
                            if (guardPost == null)
                            {
                                guardPost = MaterialLookup.AccessVerticals.FirstOrDefault(x => x.HasOptionValue(VerticalType.Rail2.ToString()));
                                if (guardPost == null)
                                {
                                    guardPost = MaterialLookup.VerticalPosts.FirstOrDefault(x => x.LengthEquals(SettingsManager.NodeSpacing.Result(0d) * 2d, 1d));
                                }
                            }
                        }
                    }
                }

                // The handrail post is chosen separately from the guard post. It tries Handrail,
                // then Rail2, then a vertical post whose length matches twice the node spacing
                // within 0.0001. It is only used as the post for split guardrails whose rail
                // material is not a tube.
                handrailPost = MaterialLookup.AccessVerticals.FirstOrDefault(x => x.HasOptionValue(VerticalType.Handrail.ToString()));
                if (handrailPost == null)
                {
                    handrailPost = MaterialLookup.AccessVerticals.FirstOrDefault(x => x.HasOptionValue(VerticalType.Rail2.ToString()));
                    if (handrailPost == null)
                    {
                        handrailPost = MaterialLookup.VerticalPosts.FirstOrDefault(x => MathLib.Eq(x.Length.Result(0d), SettingsManager.NodeSpacing.Result() * 2, 0.0001));
                    }
                }
            }

            #endregion

            #region Ladder Swing Gates

            // The list starts empty rather than null, so the side loop can call Any, Where and All
            // on it even when no bay asked for gates. Gates are sorted longest first, so
            // defaultSwingGate is the longest gate available, or null when none were loaded.
            List<Material> ladderSwingGates = new List<Material>();
            Material defaultSwingGate = null;

            // Gates are loaded only when some bay has external ladders and its own
            // DeckAccessOptions name an outside access type containing "Gate". A bay with null
            // DeckAccessOptions does not trigger the lookup, even though the level tasks fall back
            // to the settings default for its access type.
            if (activeBays.Any(x => x.HasExternalLadders() && x.DeckAccessOptions != null && x.DeckAccessOptions.OutsideAccessType.ToString().HasString("Gate", true)))
            {
                ladderSwingGates = MaterialLookup.GetMaterials(MaterialGroup.LadderSwingGate).OrderByDescending(x => x.Length.Result(0d)).ToList();
                if (ladderSwingGates.IsNullOrEmpty())
                {
                    Notifications.AddMaterialWarning("swing gate");
                }

                defaultSwingGate = ladderSwingGates.FirstOrDefault();
            }

            #endregion

            // Only need Right Angle Clamps for planks, then small amount for tie-bars
            clampMaterial = MaterialLookup.RightAngleClamps.FirstOrDefault() ?? MaterialLookup.Clamps.FirstOrDefault();
            // The warning depends only on the right-angle list, so it is raised even when a
            // general clamp was taken as the fallback.
            if (MaterialLookup.RightAngleClamps.IsNullOrEmpty())
            {
                Notifications.AddMaterialWarning("right angle clamp");
            }

            foreach (var bay in activeBays)
            {
                // Bays that fail CanBeBuilt are reported and then left out of the level set below.
                // Their levels were still counted in the material pre-checks above.
                if (!bay.CanBeBuilt())
                {
                    Notifications.AddWarning($"'{bay}' is invalid and cannot be built");
                }
            }
            // Only active levels of buildable bays get parts.
            var allActiveLevels = activeBays.Where(x => x.CanBeBuilt()).SelectMany(x => x.Levels.GetItems().Where(b => b.IsActive));

            // Levels that share a ZOrder go into one task and are processed one after another, in
            // the order the bays and levels are enumerated. Different ZOrder groups run
            // concurrently on the thread pool, and all of them add and look up parts through the
            // same factory methods.
            var bayLevelsByZ = allActiveLevels.GroupBy(x => x.ZOrder).ToList();
            var bayLevelTasks = new List<Task>();

            foreach (var levels in bayLevelsByZ)
            {
                // Each task captures its own group, because a foreach loop variable is fresh on
                // each iteration.
                bayLevelTasks.Add(Task.Run(() =>
                {
                    foreach (var level in levels)
                    {
                        // Each level has its own try block. An exception in one level is reported
                        // with that level's address, and the loop moves on to the next level in
                        // the same group.
                        try
                        {
                            var bay = level.ParentBay;
                            var isCornerDecking = bay.IsCornerDeck;
                            // The outside access type and size fall back to the SettingsManager
                            // defaults when the bay has no DeckAccessOptions. The size is turned
                            // into a number with Result(0d).
                            var outsideAccessType = bay.DeckAccessOptions?.OutsideAccessType ?? SettingsManager.OutsideLadderAccessType;
                            var outsideAccessSize = (bay.DeckAccessOptions?.OutsideAccessSize ?? SettingsManager.OutsideLadderAccessSize).Result(0d);
                            // These per-level masks are filled by the bracket step below and
                            // checked for each side in the side loop.
                            var skipLedgerSides = LayoutSides.None;
                            var skipGuardrailSides = LayoutSides.None;
                            // swingGate starts each level as the longest gate. The gate branch can
                            // replace it or set it to null, and that change carries over to the
                            // later sides of the same level.
                            Material swingGate = defaultSwingGate;

                            // Bracket Edge Ledger
                            if (bay is BracketBay bracketBay && level.IsBracketLevel())
                            {
                                // On a bracket level, the bracket bay's own settings can drop the
                                // tip ledger and the front guardrails on the overhang side by
                                // adding that side to the skip masks.
                                var sideType = bracketBay.OverhangSide;
                                if (bracketBay.SkipTipLedger())
                                {
                                    skipLedgerSides = skipLedgerSides.AddFlag(sideType);
                                }
                                if (bracketBay.SkipFrontGuardrails())
                                {
                                    skipGuardrailSides = skipGuardrailSides.AddFlag(sideType);
                                }
                                // A tie-bar is added along the overhang side when the bracket asks
                                // for one, tie-bars were loaded and the bay's face on that side is
                                // active. Its length must match the side within three inches
                                // (three times IntervalD._1in). It runs between the index-0 start
                                // and end nodes of that side.
                                if (bracketBay.HasTieBar() && !tieBars.IsNullOrEmpty() && level.ParentBay.SideSettings[sideType].IsActive)
                                {
                                    var tieBarMat = MaterialHelper.GetMaterialByLength(tieBars, level.GetSideLength(sideType), IntervalD._1in * 3d);
                                    if (tieBarMat == null)
                                    {
                                        Notifications.AddMaterialWarning("tie-bar", level.GetSideLength(sideType), level);
                                    }
                                    else
                                    {
                                        var startNode = level.GetSideStartNode(sideType, 0);
                                        var endNode = level.GetSideEndNode(sideType, 0);

                                        // Only build if we don't already have one here from a lower bay
                                        if (GetHorizontalsAt(startNode, endNode).IsNullOrEmpty())
                                        {
                                            AddHorizontal(tieBarMat, level, sideType, startNode, endNode);
                                        }
                                    }
                                }
                            }

                            // Loading Side
                            if (level.LoadingSides != LayoutSides.None && !loadingGates.IsNullOrEmpty() 
                                    && level.GetSideStartNumNodes(level.LoadingSides) >= 2 && level.GetSideEndNumNodes(level.LoadingSides) >= 2)
                            {
                                // A loading gate needs at least two nodes at both the start and
                                // the end of the loading side, and a gate material whose length
                                // matches the side within the ring-node diameter. It spans the
                                // index-0 nodes at each end, raised by two vertical node spacings:
                                // with a NodeSpacing_v of 500, that is 1000 above those nodes.
                                var length = level.GetSideLength(level.LoadingSides);
                                var loadingMat = loadingGates.FirstOrDefault(x => x.LengthEquals(length, AppSettings.Default.RingNodeDia.Result(0d)));
                                if (loadingMat != null)
                                {
                                    var loadingGate = Part.CreatePart(PartGroups.LoadingGate, loadingMat);
                                    loadingGate.SystemType = level.SystemType;
                                    loadingGate.StartPoint = level.GetSideStartNode(level.LoadingSides, 0).OffsetZ(level.NodeSpacing_v * 2d);
                                    loadingGate.EndPoint = level.GetSideEndNode(level.LoadingSides, 0).OffsetZ(level.NodeSpacing_v * 2d);
                                    loadingGate.AddRelatedElement(level);
                                    loadingGate.ParentSide = level.LoadingSides;
                                    AddItem(loadingGate);
                                }
                                else
                                {
                                    // Finding no matching gate only raises a warning with the side
                                    // length. The level's sides are still processed.
                                    Notifications.AddMaterialWarning("loading bay", length, level);
                                }
                            }

                            // Each side has its own try block, so a failure on one side is
                            // reported and the loop continues with the next side. Within a side
                            // the order is fixed: ledger material, bearer replacement, bracket and
                            // base-level overrides, split-ledger check, ledger placement, then
                            // guardrails and posts. The guardrail and post steps read type, mat2
                            // and horizontal as the ledger step left them.
                            foreach (var side in TransformLayout.AllLayoutSides.ToList())
                            {
                                try
                                {
                                    // GetFaceOrParent gives the face for this side, or a parent
                                    // face. An inactive face, or a side the bay reports as too
                                    // small, skips both ledgers and guardrails for that side.
                                    var face = level.SideSettings.GetFaceOrParent(side);

                                    // Check size in case it's come in from the side as a corner bay
                                    if (!face.IsActive || level.ParentBay.IsSideTooSmall(side))
                                    {
                                        continue;
                                    }

                                    // Ledger
                                    level.ResetSideMaterial(side, face?.LedgerOptions?.MaterialType == null);
                                    // ResetSideMaterial is told whether the face leaves its ledger
                                    // material type unset, before GetLedgerMaterial reads the
                                    // side's ledger material. mat keeps that unsplit choice, while
                                    // mat2 is the working ledger material for the rest of the
                                    // side.
                                    var mat = level.GetLedgerMaterial(side);

                                    var sideLength = level.GetSideLength(side);
                                    var isSplitLedger = face.LedgerSplitOptions != null && face.LedgerSplitSide.GetValueOrDefault() != LayoutPosition.None;			// Allow setting ledgers to split longer gaps instead of them going open
                                    var type = MaterialHelper.GetHorizontalType(mat) ?? HorizontalTypes.All;
                                    // With a split, splitLedgerLength is the configured bay size,
                                    // or the full side length when none is set. mat2 then comes
                                    // from the split options, filtered to the ledger's horizontal
                                    // type combined with Ledger. Without a split,
                                    // splitLedgerLength equals sideLength and mat2 is simply mat.
                                    var splitLedgerLength = isSplitLedger ? (face?.LedgerSplitOptions?.BaySize?.Result()).GetValueOrDefault(sideLength) : sideLength;
                                    var mat2 = isSplitLedger ? face.LedgerSplitOptions.GetMaterial(MaterialLookup.AllHorizontals, type | HorizontalTypes.Ledger) : mat;

                                    Part horizontal = null;
                                    // With no material, the warning names the expected type and
                                    // length, and type falls back to the level's configured ledger
                                    // type. Otherwise type follows mat2, and is None for a
                                    // material with no horizontal type.
                                    if (mat2 == null)
                                    {
                                        Notifications.AddMaterialWarning(type.GetDescription(), splitLedgerLength, level);
                                        type = level.GetLedgerType(side);
                                    }
                                    else
                                    {
                                        type = MaterialHelper.GetHorizontalType(mat2) ?? HorizontalTypes.None;
                                    }

                                    var isBearer = level.IsSideBearingPlanks(side);
                                    var mat3 = level.GetGuardrailMaterial(side);
                                    // On a side that bears planks, a ledger-type or typeless
                                    // choice is swapped for a bearer-capable member. mat2 is
                                    // replaced only when a default is found, and type keeps its
                                    // old value until the ledger is placed.
                                    if (isBearer)
                                    {
                                        // Planks = ledger is now bearer 1"x6" otherwise bearer is bearer
                                        if (type == HorizontalTypes.None || type == HorizontalTypes.Ledger)
                                        {
                                            Material matDefault = null;
                                            // On loading levels with more than two nodes, or with
                                            // at least two guardrail nodes on the loading side,
                                            // members tagged LoadingBay win. The order is: a
                                            // tagged bridging beam within one inch of the length,
                                            // then a tagged truss, then a Truss88, then any truss,
                                            // then any bridging beam of that length.
                                            if (level.LoadingSides != LayoutSides.None && (level.GetMaxNumNodes() > 2 || level.GetNumGuardrailNodes(level.LoadingSides) >= 2))
                                            {
                                                var sizeMatchMats = MaterialHelper.GetMaterialsByLength(MaterialLookup.BridgingBeams, splitLedgerLength, IntervalD._1in);
                                                var trussMats = MaterialHelper.GetMaterialsByLength(MaterialLookup.Trusses, splitLedgerLength, IntervalD._1in);
                                                if (!sizeMatchMats.IsNullOrEmpty() && sizeMatchMats.Any(x => x.HasOptionValue("LoadingBay")))
                                                {
                                                    matDefault = sizeMatchMats.FirstOrDefault(x => x.HasOptionValue("LoadingBay"));
                                                }
                                                else if (!trussMats.IsNullOrEmpty() && trussMats.Any(x => x.HasOptionValue("LoadingBay")))
                                                {
                                                    matDefault = trussMats.FirstOrDefault(x => x.HasOptionValue("LoadingBay"));
                                                }
                                                else
                                                {
                                                    matDefault = trussMats.FirstOrDefault(x => x.MaterialGroup == MaterialGroup.Truss88) ?? trussMats.FirstOrDefault() ?? sizeMatchMats.FirstOrDefault();
                                                }
                                            }
                                            else if (face.LedgerOptions?.MaterialType == null)
                                            {
                                                // Other bearer sides pick a default only when the
                                                // face sets no ledger material. They take a transom
                                                // of the ledger length and, above BearerThreshold,
                                                // fall back to a truss and then a bridging beam.
                                                // With a 2500 threshold and no transom, a 3000
                                                // length tries a truss next, while a 2000 length
                                                // stops after the transom. Only tube systems warn
                                                // when nothing is found.
                                                matDefault = MaterialHelper.GetMaterialByLength(splitLedgerLength, MaterialLookup.Transoms);
                                                if (matDefault == null && splitLedgerLength > AppSettings.Default.BearerThreshold.Result())
                                                {
                                                    matDefault = MaterialHelper.GetMaterialByLength(splitLedgerLength, MaterialLookup.Trusses);
                                                    if (matDefault == null)
                                                    {
                                                        matDefault = MaterialHelper.GetMaterialByLength(splitLedgerLength, MaterialLookup.BridgingBeams);
                                                    }
                                                }
                                                if (matDefault == null && bay.SystemType == SystemTypes.Tube)
                                                {
                                                    Notifications.AddMaterialWarning("transom or truss", splitLedgerLength, level);
                                                }
                                            }

                                            if (matDefault != null)
                                            {
                                                mat2 = matDefault;
                                            }
                                        }
                                    }

                                    // Guardrails on the overhang side of a bracket become ledgers or tubes
                                    if (type == HorizontalTypes.Guardrail && level.IsBracketLevel() && (bay as BracketBay).OverhangSide == side)
                                    {
                                        // The replacement becomes both mat2 and mat3, so the
                                        // ledger and the guardrail on that side use the same
                                        // member. A tube is only tried when no ledger fits. When
                                        // neither fits, a ledger warning is raised and both
                                        // materials keep their guardrail values.
                                        var guardMat = MaterialHelper.GetMaterialByLength(splitLedgerLength,
                                            MaterialLookup.Ledgers);
                                        if (guardMat == null)
                                        {
                                            guardMat = MaterialHelper.GetMaterialByLength(splitLedgerLength,
                                                MaterialLookup.Tubes, MaterialFitType.WithinMinus);
                                        }

                                        if (guardMat == null)
                                        {
                                            Notifications.AddMaterialWarning("ledger", splitLedgerLength, level);
                                        }
                                        else
                                        {
                                            mat2 = guardMat;
                                            mat3 = guardMat;
                                        }
                                    }

                                    // Ground facing Ledger options
                                    if (level.IsBaseLevel() && level.ParentBay.BaseJackSides != 0)
                                    {
                                        // On a base level of a bay with base jack sides, the swap
                                        // is skipped only when the level is planked and this side
                                        // bears the planks. Otherwise, if the face sets no ledger
                                        // material, a guardrail or pipe-fencing choice is swapped
                                        // for a ledger or tube of the split length. Unlike the
                                        // bracket case, only mat2 changes and no warning is raised
                                        // when nothing fits.
                                        if (!level.IsPlanked || !isBearer) // Don't bump ledgers on bearer levels
                                        {
                                            if (face?.LedgerOptions?.MaterialType == null)
                                            {
                                                if (type == HorizontalTypes.Guardrail || type == HorizontalTypes.PipeFencing)
                                                {
                                                    var guardMat = MaterialHelper.GetMaterialByLength(splitLedgerLength,
                                                        MaterialLookup.Ledgers);

                                                    if (guardMat == null)
                                                    {
                                                        guardMat = MaterialHelper.GetMaterialByLength(splitLedgerLength,
                                                            MaterialLookup.Tubes, MaterialFitType.WithinMinus);
                                                    }

                                                    if (guardMat != null)
                                                    {
                                                        mat2 = guardMat;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Split Ledgers
                                    if (isSplitLedger)
                                    {
                                        // For split ledgers, the material must match
                                        // splitLedgerLength within 304.8 for tubes or 25
                                        // otherwise. A 2070 ledger against a 2000 split is 70 off
                                        // and triggers the reset, while a 2200 tube is 200 off and
                                        // is kept. The reset clears the split options' material
                                        // and asks again over all horizontals with no type filter.
                                        if (mat2 == null || !MathLib.Eq(mat2.Length.Result(0d), splitLedgerLength, MaterialHelper.IsTube(mat2) ? 304.8 : 25d))
                                        {
                                            face.LedgerSplitOptions?.ResetMaterial();
                                            mat2 = face.LedgerSplitOptions.GetMaterial(MaterialLookup.AllHorizontals);
                                        }
                                    }

                                    // Start Node Position
                                    var offsetIn = (level.SideSettings.GetLedgerNodeOffset(side));

                                    // The ledger is raised by the face's ledger node offset,
                                    // measured in vertical node spacings, while bearer sides stay
                                    // at node-0 height. With an offset of 1 and a NodeSpacing_v of
                                    // 500, both ends move up 500.
                                    var start = level.GetSideStartNode(side, 0).OffsetZ((!isBearer ? offsetIn : 0) * level.NodeSpacing_v);				// Ledger level by node spacing
                                    var end = level.GetSideEndNode(side, 0).OffsetZ((!isBearer ? offsetIn : 0) * level.NodeSpacing_v);			// Ledger level by node spacing
                                    var ledgerSplitPosition = face.LedgerSplitSide.GetValueOrDefault();

                                    // Add ledgers; planked corner decks only get the ledgers set on the level itself
                                    if (level.LedgerSides.HasFlag(side) && !skipLedgerSides.HasFlag(side) && mat2 != null
                                        && (!(isCornerDecking && level.IsPlanked) || level.GetFeatureLocalValue(SideFeature.Ledger, side) == true))
                                    {
                                        // type is recomputed from the final mat2 before any
                                        // comparison with an existing part.
                                        type = MaterialHelper.GetHorizontalType(mat2) ?? HorizontalTypes.None;
                                        if (ledgerSplitPosition != LayoutPosition.None)
                                        {
                                            // A split ledger covers only part of the side. For
                                            // Start, end moves to splitLedgerLength from the start
                                            // along the side angle. For any other position, start
                                            // moves forward by sideLength minus splitLedgerLength,
                                            // so the piece still ends at the original end node.
                                            // With a 3000 side and a 2000 split at End, start
                                            // moves 1000 along the side.
                                            var tiltAngle = bay.GetSideAngle(side);
                                            switch (ledgerSplitPosition)
                                            {
                                                case LayoutPosition.Start:
                                                    end = start.PolarOffset(splitLedgerLength, tiltAngle);
                                                    break;
                                                default:
                                                    start = start.PolarOffset(sideLength - splitLedgerLength, tiltAngle);
                                                    break;
                                            }
                                        }

                                        // Only the first existing horizontal between the same two
                                        // points is examined. A new one is added when none exists,
                                        // or below when the lengths differ by more than 300.
                                        horizontal = GetHorizontalsAt(start, end).FirstOrDefault();
                                        if (horizontal == null)
                                        {
                                            horizontal = AddHorizontal(mat2, level, side, start, end);
                                        }
                                        else
                                        {
                                            // Don't double up on ledgers (usually this is caused by the above logic, but it's a good safe guard)
                                            if (Math.Abs((double)(horizontal.Length - mat2.Length.Result(0d))) > 300d) // Build another one if sizing is different enough
                                            {
                                                // An existing 3000 part and a 2500 mat2 differ by
                                                // 500, so a second horizontal is added on the same
                                                // nodes. At 2800 the difference is 200, and the
                                                // existing part is kept and possibly updated.
                                                horizontal = AddHorizontal(mat2, level, side, start, end);
                                            }
                                            else if (horizontal.GetRelatedBays().FirstOrDefault()?.IsConnectorBay == true)
                                            {
                                                // If this is attached to another bay, just use that instead of double rungs
                                                horizontal.Material = mat2;
                                                // This level takes over the existing part without
                                                // the type checks below: its material becomes mat2,
                                                // and the level and side are linked to it.
                                                horizontal.AddRelatedElement(level);
                                                horizontal.ParentSide = side;
                                            }
                                            else
                                            {
                                                // This runs before the plank check below, so the
                                                // plank replacement can only happen on sides that do
                                                // not bear planks.
                                                if (isBearer && horizontal.CustomOptions.HorizontalUse != HorizontalUse.Bearer)
                                                {
                                                    horizontal.CustomOptions.HorizontalUse = HorizontalUse.Bearer;
                                                }

                                                var horizontalType = MaterialHelper.GetHorizontalType(horizontal.Material);

                                                // An existing ledger used to support planks is
                                                // removed and rebuilt with mat2 when the new
                                                // material is not a plain ledger.
                                                if (horizontal.CustomOptions.HorizontalUse == HorizontalUse.Plank && horizontalType == HorizontalTypes.Ledger && type != HorizontalTypes.Ledger)
                                                {
                                                    RemoveItem(horizontal);
                                                    horizontal = AddHorizontal(mat2, level, side, start, end);
                                                }
                                                else if (horizontalType != type &&
                                                         horizontalType != HorizontalTypes.Tube &&
                                                         horizontalType != HorizontalTypes.Bearer &&
                                                         (type == HorizontalTypes.Tube || (type != HorizontalTypes.None && (horizontalType == HorizontalTypes.None ||
                                                          level.ParentBay.Number > (horizontal.GetRelatedBayLevels().FirstOrDefault()?.Index ?? 0)))))    // When we're swapping a guardrail out for a ledger, update it to the new material now. Otherwise it's already overridden by a later ledger or guard
                                                {
                                                    // Reached only when the types differ, the existing
                                                    // part is neither a tube nor a bearer, and the new
                                                    // type is Tube, or is not None while the existing
                                                    // type is None or this bay's Number exceeds the
                                                    // Index of the existing part's first related bay
                                                    // level (0 when it has none). In every other case
                                                    // the existing part is left unchanged.
                                                    horizontal.Material = mat2;
                                                    horizontal.AddRelatedElement(level);
                                                    horizontal.ParentSide = side;
                                                }
                                            }
                                        }
                                    }


                                    // Guardrails
                                    if (sideLength < AppSettings.Default.MinGuardrailGap && !bay.IsBracketBay)
                                    {
                                        // Sides shorter than MinGuardrailGap get no guardrails and
                                        // no post unless the bay is a bracket bay.
                                        continue;
                                    }

                                    if (!skipGuardrailSides.HasFlag(side) && level.GuardrailSides.HasFlag(side))
                                    {
                                        // Guardrails need the side to be in the level's
                                        // GuardrailSides and not skipped by the bracket step.
                                        // guardType falls back to the ledger's type when mat3 has
                                        // no horizontal type, and it is only compared with the
                                        // configured material type for straight bays.
                                        var guardType = MaterialHelper.GetHorizontalType(mat3) ?? type;

                                        var guardLength = (face?.GuardrailSplitOptions?.BaySize?.Result()).GetValueOrDefault(sideLength);
                                        if (face.GuardrailSplitOptions != null && face.GuardrailSplitSide.GetValueOrDefault() != LayoutPosition.None)
                                        {
                                            // When a guardrail split is active but has no bay size
                                            // of its own, the ledger split's BaySize is copied
                                            // onto the guardrail split options. This changes the
                                            // face settings themselves, not only this run's
                                            // guardLength.
                                            if (face.GuardrailSplitOptions.BaySize == null && face.LedgerSplitOptions?.BaySize != null)
                                            {
                                                face.GuardrailSplitOptions.BaySize = face.LedgerSplitOptions.BaySize;
                                                guardLength = face.GuardrailSplitOptions.BaySize.Result(0d);
                                            }

                                            // Match end types by default, otherwise this is confusing
                                            mat3 = face.GuardrailSplitOptions.GetMaterial(MaterialLookup.TubesAndLedgers, HorizontalTypes.Ledger);
                                        }
                                        var guardrailSplitPosition = face.GuardrailSplitSide.GetValueOrDefault();
                                        // feature is a rung mask: bit h-1 decides whether rung h
                                        // is built, and rungs beyond the mask's length are always
                                        // built. The access branches below can replace it.
                                        var feature = level.GetGuardrailConfig(side);
                                        var skipGuardrail = LayoutPosition.None;
                                        double gateWidth;
                                        // This branch covers the side that carries the outside
                                        // ladder access when the access type is not None. A plain
                                        // Ladder access leaves that side with no guardrails and no
                                        // post.
                                        if (level.HasOutsideLadderAccess() && level.GetOutsideAccessSide() == side && outsideAccessType != OutsideLadderAccessTypes.None)
                                        {
                                            var isGate = outsideAccessType.ToString().HasString("Gate", true);
                                            if (outsideAccessType == OutsideLadderAccessTypes.Ladder)
                                            {
                                                continue;
                                            }
                                            else if (outsideAccessType == OutsideLadderAccessTypes.Walkthrough)
                                            {
                                                // A walkthrough only changes the rung mask, and only
                                                // when the face has no explicit SkipGuardrails
                                                // setting. The mask {false, true} drops the lowest
                                                // rung, keeps the second, and leaves any higher
                                                // rungs built.
                                                if (face?.FallProtectionOptions?.SkipGuardrails == null)
                                                {
                                                    feature = new BitArray(new bool[] { false, true });
                                                }
                                            }
                                            else if (outsideAccessType == OutsideLadderAccessTypes.Steps || (isGate && !ladderSwingGates.Any(x => x.Length.Result(0d) <= guardLength)))
                                            {
                                                // Do nothing until we know size - Normal guardrails
                                                if (guardrailSplitPosition == LayoutPosition.None)
                                                {
                                                    // Adjust access by distance before swing gate
                                                    gateWidth = outsideAccessSize;
                                                    // Steps, and gate access where no gate fits within
                                                    // guardLength, leave a gap of outsideAccessSize: a
                                                    // 3000 side with a 600 access size gives guardLength
                                                    // 2400. skipGuardrail keeps the access placement
                                                    // side so the rails later sit on the other part of
                                                    // the side. A remainder below MinGuardrailGap, or no
                                                    // ledger or tube within the tolerances, ends the
                                                    // side. A non-tube match sets guardLength to its
                                                    // exact length.
                                                    skipGuardrail = level.GetOutsideAccessPlacementSide().GetValueOrDefault();
                                                    guardLength = sideLength - gateWidth;
                                                    if (guardLength < AppSettings.Default.MinGuardrailGap)
                                                    {
                                                        // Too small for guardrail
                                                        continue;
                                                    }

                                                    mat3 = MaterialLookup.FindLedgerOrTube(guardLength, IntervalD.From(150d), new IntervalD(-304.8, 609.6));
                                                    if (mat3 == null)
                                                    {
                                                        Notifications.AddMaterialWarning("guardrail", guardLength, level);
                                                        continue;
                                                    }
                                                    if (!MaterialHelper.IsTube(mat3))
                                                    {
                                                        guardLength = mat3.Length.Result(0d);
                                                    }
                                                }
                                                else if (!isGate)
                                                {
                                                    // With a guardrail split and an access that is not a
                                                    // gate, nothing is built on this side.
                                                    continue;
                                                }

                                                if (isGate)
                                                {
                                                    // For gate access that reached this branch, no gate
                                                    // part is placed and swingGate becomes null, also
                                                    // for the later sides of this level, so the warning
                                                    // below is raised.
                                                    swingGate = null;
                                                    if (guardrailSplitPosition != LayoutPosition.None)
                                                    {
                                                        // Skip if we'll be adding it twice
                                                        skipGuardrailSides = skipGuardrailSides.AddSides(side);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Select swing gate, if one is available and not already marked out
                                                if (!ladderSwingGates.IsNullOrEmpty())
                                                {
                                                    // If all ladder gates have widths
                                                    if (ladderSwingGates.All(x => x.Width.Result(0d) != 0d))
                                                    {
                                                        // If all of the options are wider than our side, use the narrowest one
                                                        if (ladderSwingGates.Min(x => x.Width.Result(0d) > sideLength))
                                                        {
                                                            // Min over a bool selector is true only when every
                                                            // gate yields true, that is, when every gate width
                                                            // exceeds sideLength. Otherwise the first gate whose
                                                            // width is within 25 of sideLength is taken, which
                                                            // may be null. This width step only runs when every
                                                            // gate reports a nonzero width.
                                                            swingGate = ladderSwingGates.OrderBy(x => x.Width.Result(0d)).FirstOrDefault();
                                                        }
                                                        else
                                                        {
                                                            swingGate = ladderSwingGates.FirstOrDefault(x => x.WidthEquals(sideLength, 25d));
                                                        }
                                                    }
                                                }

                                                // If we don't know the length, or it's too large for the side, calculate gate width then reduce the guardrails to match
                                                if (swingGate == null || swingGate.Length.Result(0d) > sideLength)
                                                {
                                                    // Because the candidates are sorted longest first, a
                                                    // 3000 side with gates of 900, 1200 and 3600 gets
                                                    // the 1200 gate.
                                                    swingGate = ladderSwingGates.Where(x => x.Length.Result(0d) <= sideLength).OrderByDescending(x => x.Length.Result(0d)).FirstOrDefault(); // Limit max length of gate to walkthrough max size
                                                }

                                                if (swingGate != null)
                                                {
                                                    // Adjust access by distance before swing gate
                                                    skipGuardrail = level.GetOutsideAccessPlacementSide().GetValueOrDefault();
                                                    // The gate part is registered and linked to the
                                                    // level and side before its points are set.
                                                    Part swingGatePart = null;
                                                    swingGatePart = Part.CreatePart(PartGroups.LadderSwingGate, swingGate);
                                                    swingGatePart.SystemType = level.SystemType;
                                                    AddItem(swingGatePart);
                                                    swingGatePart.AddRelatedElement(level);
                                                    swingGatePart.ParentSide = side;

                                                    var tiltAngle = level.ParentBay.GetSideAngle(side);

                                                    // The gate starts at node index 2 of the side's
                                                    // start, or of its end when the placement is End,
                                                    // and runs its own Length along the side angle. From
                                                    // the end it is turned by PI so that it points back
                                                    // along the side.
                                                    if (skipGuardrail != LayoutPosition.End)
                                                    {
                                                        swingGatePart.StartPoint = level.GetSideStartNode(side, 2);
                                                        swingGatePart.EndPoint = swingGatePart.StartPoint.PolarOffset((double)swingGatePart.Length, tiltAngle);
                                                    }
                                                    else
                                                    {
                                                        swingGatePart.StartPoint = level.GetSideEndNode(side, 2);
                                                        swingGatePart.EndPoint = swingGatePart.StartPoint.PolarOffset((double)swingGatePart.Length, tiltAngle + Math.PI);
                                                    }

                                                    gateWidth = swingGate != null ? swingGate.Length.Result(0d) : outsideAccessSize; // 2'x6' platform -OR- swing gate origin point
                                                    guardLength = sideLength - gateWidth;

                                                    // The gate stays in place even when the rest of the
                                                    // side is too short for a rail or the side is split;
                                                    // in those cases the side ends without rails or a
                                                    // post. For example, a 3000 side with a 1200 gate
                                                    // leaves a guardLength of 1800.
                                                    if (guardLength < AppSettings.Default.MinGuardrailGap || guardrailSplitPosition != LayoutPosition.None)
                                                    {
                                                        // We just put this here to make sure the gate would fit, but we're not actually replacing the guardrail
                                                        continue;
                                                    }

                                                    // Here the rail lookup allows a 76.2 length
                                                    // tolerance plus IntervalD.TubeTol. A non-tube match
                                                    // sets guardLength to its exact length, so the rails
                                                    // end where the part ends.
                                                    mat3 = MaterialLookup.FindLedgerOrTube(guardLength, IntervalD.From(76.2), IntervalD.TubeTol);
                                                    if (mat3 == null)
                                                    {
                                                        Notifications.AddMaterialWarning("guardrail", guardLength, level);
                                                        continue;
                                                    }

                                                    if (!MaterialHelper.IsTube(mat3))
                                                    {
                                                        guardLength = mat3.Length.Result(0d);
                                                    }
                                                }
                                            }

                                            if (isGate && swingGate == null)
                                            {
                                                // Add something useful, with record of why
                                                if (!ladderSwingGates.IsNullOrEmpty())
                                                {
                                                    // The warning differs depending on whether gates
                                                    // were loaded but none fit this level, or no gates
                                                    // were loaded at all.
                                                    Notifications.AddMaterialWarning("Swing gate", level, "Could not use any of the available swing gates for this level");
                                                }
                                                else
                                                {
                                                    Notifications.AddMaterialWarning("swing gate", level);
                                                }
                                            }
                                        }

                                        // If this is a split guardrail side, use offside guardrails
                                        if (skipGuardrail != LayoutPosition.None)
                                        {
                                            // When access took part of the side, rails are built
                                            // on the side opposite the access placement. A gate
                                            // placed at Start makes the rails split at End, so
                                            // each rail's start moves by sideLength minus
                                            // guardLength: with a 3000 side and an 1800 rail, it
                                            // moves 1200.
                                            guardrailSplitPosition = skipGuardrail.OppositeSide();
                                        }

                                        var guardrail = level.GetGuardrailType(side);
                                        // Under a KwikStage-only license, Frame becomes Solid,
                                        // matching the frame list that was never loaded in that
                                        // case.
                                        if (License.KwikStageOnly && guardrail == GuardrailType.Frame)
                                        {
                                            guardrail = GuardrailType.Solid;
                                        }

                                        // guardrailType is the horizontal type the level
                                        // configures for this side's guardrail material. It is
                                        // only compared with guardType for straight bays. message
                                        // is set by a specialty branch when no material of that
                                        // kind matched.
                                        var guardrailType = level.GetGuardrailMaterialType(side);
                                        string message = null;

                                        if (guardrail == GuardrailType.California)
                                        {
                                            // California rails keep mat3 when its length is within
                                            // 1 of guardLength; otherwise they take the first
                                            // California material within 25, or set message.
                                            // Mesh-guard, child-safe and frame follow the same
                                            // pattern, but also require mat3 to belong to their
                                            // own material group, and mesh-guard accepts a
                                            // difference of 10 instead of 1.
                                            if (mat3 == null || !mat3.LengthEquals(guardLength, 1)) // if we don't have a material or the guardrail size is off the specific length
                                            {
                                                // Use default size california guardrail
                                                var defaultCal = calGuardrails.FirstOrDefault(x => x.LengthEquals(guardLength, 25));
                                                if (defaultCal != null)
                                                {
                                                    mat3 = defaultCal;
                                                }
                                                else
                                                {
                                                    message = "California guardrail";
                                                }
                                            }
                                        }
                                        else if (guardrail == GuardrailType.MeshGuard)
                                        {
                                            if (!(mat3 == null) && mat3.LengthEquals(guardLength, 10) && mat3.MaterialGroup == MaterialGroup.MeshGuard)
                                            {
                                                // use default type
                                            }
                                            else
                                            {
                                                // Use default size mesh guard guardrail
                                                var defaultMeshGuard = meshGuards.FirstOrDefault(x => x.LengthEquals(guardLength, 25));
                                                if (defaultMeshGuard != null)
                                                {
                                                    mat3 = defaultMeshGuard;
                                                }
                                                else
                                                {
                                                    message = "Mesh-guard";
                                                }
                                            }
                                        }
                                        else if (guardrail == GuardrailType.ChildSafe)
                                        {
                                            if (!(mat3 == null) && mat3.LengthEquals(guardLength, 1) && mat3.MaterialGroup == MaterialGroup.ChildSafeGuardrail)
                                            {
                                                // use default type
                                            }
                                            else
                                            {
                                                // Use default size child-safe guardrail
                                                var defaultFrameGuard = childSafeGuardrails.FirstOrDefault(x => x.LengthEquals( guardLength, 25));
                                                if (defaultFrameGuard != null)
                                                {
                                                    mat3 = defaultFrameGuard;
                                                }
                                                else
                                                {
                                                    message = "Child-safe guardrail";
                                                }
                                            }
                                        }
                                        else if (guardrail == GuardrailType.Frame)
                                        {
                                            if (!(mat3 == null) && mat3.LengthEquals(guardLength, 1) && mat3.MaterialGroup == MaterialGroup.GuardrailFrame)
                                            {
                                                // use default type
                                            }
                                            else
                                            {
                                                // Use default size frame guardrail
                                                var defaultFrameGuard = frameGuardrails.FirstOrDefault(x => x.LengthEquals( guardLength, 25));
                                                if (defaultFrameGuard != null)
                                                {
                                                    mat3 = defaultFrameGuard;
                                                }
                                                else
                                                {
                                                    message = "Frame guardrail";
                                                }
                                            }
                                        }
                                        else if (bay.IsStraightBay())
                                        {
                                            // If the guardrail material doesn't fit the guardrail type, warn that it is being replaced
                                            if (guardrailType != guardType || mat3 == null)
                                            {
                                                // For straight bays with any other guardrail kind, a
                                                // warning is raised when the configured type differs
                                                // from the resolved one or there is no material,
                                                // unless the configured type is None, Ledger or
                                                // Bearer.
                                                switch (guardrailType)
                                                {
                                                    case HorizontalTypes.None:
                                                    case HorizontalTypes.Ledger:
                                                    case HorizontalTypes.Bearer:
                                                        break;
                                                    default:
                                                        Notifications.AddMaterialWarning(guardType.GetDescription(), guardLength, level, "Replacing with ledger or tube guardrails");
                                                        break;
                                                }
                                            }
                                        }

                                        if (!message.IsNullOrEmpty())
                                        {
                                            // A missing specialty material falls back to ledger or
                                            // tube rails. mat3 is cleared so the lookup below
                                            // runs, and a guardrail kind ordered after PipeFencing
                                            // in the enum becomes Solid with both rungs enabled.
                                            Notifications.AddMaterialWarning(message, guardLength, level, "Replacing with ledger or tube guardrails");
                                            mat3 = null;
                                            if (guardrail > GuardrailType.PipeFencing)
                                            {
                                                guardrail = GuardrailType.Solid;
                                                feature = new BitArray(new bool[] { true, true });
                                            }
                                        }

                                        // mat3 is kept only when its length is within 914.4 of
                                        // guardLength for tubes, or 25 otherwise. The ||
                                        // short-circuit means IsTube is only called on a non-null
                                        // mat3. If the replacement lookup within 25 mm fails, a
                                        // warning is raised and the side ends.
                                        if (mat3 == null || !mat3.LengthEquals(guardLength, MaterialHelper.IsTube(mat3) ? 914.4 : 25d))
                                        {
                                            // Use default size tube or ledger
                                            mat3 = MaterialLookup.FindLedgerOrTube(guardLength, IntervalD._25mm, IntervalD.TubeTol);
                                            if (mat3 == null)
                                            {
                                                Notifications.AddMaterialWarning("guardrail", guardLength, level);
                                                continue;
                                            }
                                        }

                                        var paths = new List<(Vector3, Vector3)>();
                                        // Rung nodes start one above the face's guardrail node
                                        // offset and go up by one per rung: with an offset of 1
                                        // and three rungs, node indices 2, 3 and 4 are used. When
                                        // access took part of the side, at most two rungs are
                                        // built.
                                        var nodeIndex = level.SideSettings.GetGuardrailNodeOffset(side) + 1;
                                        var offsideGuardrailNodes = new List<Vector3>();
                                        var numGuardrails = level.GetNumGuardrailNodes(side);
                                        if (skipGuardrail != LayoutPosition.None && numGuardrails > 2) { numGuardrails = 2; }
                                        for (int h = 1; h <= numGuardrails; h++)
                                        {
                                            start = level.GetSideStartNode(side, nodeIndex);
                                            end = level.GetSideEndNode(side, nodeIndex);
                                            if (guardrailSplitPosition != LayoutPosition.None)
                                            {
                                                var angle = bay.GetSideAngle(side);
                                                if (guardrailSplitPosition == LayoutPosition.Start)
                                                {
                                                    // On a split side, each rung is cut to guardLength
                                                    // from the start or the end, and its inner endpoint
                                                    // is stored. The lowest stored point later fixes the
                                                    // post position.
                                                    end = start.PolarOffset(guardLength, angle);
                                                    offsideGuardrailNodes.Add(end);
                                                }
                                                else
                                                {
                                                    start = start.PolarOffset(sideLength - guardLength, angle);
                                                    offsideGuardrailNodes.Add(start);
                                                }
                                            }

                                            paths.Add((start, end));
                                            nodeIndex += 1;		
                                        }
                                        
                                        // Frame-style rails become a single part on the second
                                        // path only. This needs no message and at least two paths,
                                        // and nothing is added when a horizontal already exists on
                                        // that path.
                                        if ((MaterialHelper.IsFrameGuardrail(guardrail) || MaterialHelper.IsFrameGuardrail(mat3)) && message.IsNullOrEmpty() && paths.Count > 1)
                                        {
                                            // If this is frame top-rail, we need to offset ledgers (happens in geometry())
                                            var path = paths[1];
                                            if (GetHorizontalsAt(path.Item1, path.Item2).IsNullOrEmpty()) // See if we'll overwrite the top rail
                                            {
                                                AddHorizontal(mat3, level, side, path.Item1, path.Item2, true, false);
                                                if (guardrail == GuardrailType.MeshGuard)
                                                {
                                                    // Mesh-guard requires top-rail tubing
                                                    var tube = MaterialLookup.FindLedgerOrTube(guardLength, IntervalD._25mm, IntervalD.TubeTol);
                                                    if (tube != null)
                                                    {
                                                        AddHorizontal(tube, level, side, path.Item1, path.Item2, true, false);
                                                    }
                                                }
                                            }

                                            // Only offset the ledger if we're not building a normal LvL feature ledger too -- this is the auto-gen only
                                            var feat = mat3.CustomOptions.GuardrailFeature;
                                            // When the frame material's GuardrailFeature has the
                                            // Offset flag, the ledger placed or reused earlier for
                                            // this side is removed from the factory and deleted.
                                            // This is skipped on bearer sides, and when the side
                                            // both carries an explicit local ledger feature and is
                                            // in LedgerSides. Because the ledger step can reuse
                                            // parts, horizontal may be a part that an earlier
                                            // level added.
                                            if (feat != null && !isBearer && horizontal != null && feat.Value.HasFlag(Ixrodor.Exchange.Core.Materials.GuardrailFeature.Offset) && !(level.SideSettings[side].GetFeatureLocalValue(SideFeature.Ledger) != null && level.LedgerSides.HasFlag(side)))
                                            {
                                                RemoveItem(GetFirst(x => x.Id == horizontal.Id));
                                                horizontal.Delete();
                                            }
                                        }
                                        else
                                        {
                                            // Normal guardrails
                                            for (int h = 1; h <= numGuardrails; h++)
                                            {
                                                // Rung h is built only when the mask allows it and
                                                // nothing exists on its path yet.
                                                if (h > feature.Count || feature.Get(h - 1))
                                                {
                                                    // Only build this level if our feature mask says to - so you can skip a higher or lower guardrail, but still have a solid of split guardrails.
                                                    var path = paths[h - 1];
                                                    if (GetHorizontalsAt(path.Item1, path.Item2).IsNullOrEmpty())
                                                    {
                                                        var railMat = mat3;
                                                        // California guardrails use exact-fit ledgers for
                                                        // every rung except the top one, falling back to
                                                        // mat3 when no exact ledger exists. The top rung
                                                        // gets the California material.
                                                        if (guardrail == GuardrailType.California && h != numGuardrails)
                                                        {
                                                            railMat = MaterialHelper.GetMaterialByLength(MaterialLookup.Ledgers, guardLength, IntervalD.ExactFit) ?? mat3;
                                                        }
                                                        AddHorizontal(railMat, level, side, path.Item1, path.Item2, true, false);
                                                        horizontal = GetLastPartOfType(PartGroups.AllGuardrails);
                                                    }
                                                }
                                            }
                                        }

                                        // Post
                                        var postMat = guardPost;
                                        // When only the guardrail is split, with no ledger split,
                                        // no access gap, and not a stair or stair-landing bay, a
                                        // post is planned on the side opposite the split. Its
                                        // material is a tube looked up for twice NodeSpacing_v
                                        // with a WithinPlus fit when the rails are tubes,
                                        // otherwise the handrail post when there is one, otherwise
                                        // the guard post.
                                        if (guardrailSplitPosition != LayoutPosition.None && ledgerSplitPosition == LayoutPosition.None && skipGuardrail == LayoutPosition.None
                                            && !bay.IsStairLandingBay && !bay.IsStairBay) // Stair Bays handle on their own
                                        {
                                            skipGuardrail = guardrailSplitPosition.OppositeSide();
                                            if (MaterialHelper.IsTube(mat3))
                                            {
                                                postMat = MaterialHelper.GetMaterialByLength(level.NodeSpacing_v * 2, MaterialLookup.Tubes, MaterialFitType.WithinPlus, 609.6);
                                            }
                                            else if (handrailPost != null)
                                            {
                                                postMat = handrailPost;
                                            }
                                        }

                                        if (skipGuardrail != LayoutPosition.None && postMat != null)
                                        {
                                            // An Upright post at least three vertical spacings
                                            // long also gets an intermediate horizontal: with a
                                            // NodeSpacing_v of 500, a post of 1500 or more
                                            // qualifies. The insert uses mat2, nothing when the
                                            // ledger type is Guardrail, or a standard ledger and
                                            // then a tube of the side length for other non-ledger
                                            // types. It goes at node 4 for Rail4 posts and node -1
                                            // otherwise, and only where no horizontal exists.
                                            if (postMat.MaterialGroup == MaterialGroup.Upright && postMat.Length.Result(0) >= (level.NodeSpacing_v * 3))
                                            {
                                                // Add intermediate ledger/tube at 3rd node for 6'-9"
                                                var insertMat = mat2;
                                                if (type == HorizontalTypes.Guardrail)
                                                {
                                                    insertMat = null;
                                                }
                                                else if (type != HorizontalTypes.None && type != HorizontalTypes.Ledger)
                                                {
                                                    insertMat = MaterialHelper.GetMaterialByLength(sideLength, MaterialLookup.StandardLedgers) ?? MaterialHelper.GetMaterialByLength(sideLength, MaterialLookup.Tubes, MaterialFitType.WithinPlus, 304.8); // Standard ledger for the base
                                                }

                                                if (insertMat != null)
                                                {
                                                    if (postMat.HasOptionValue(VerticalType.Rail4.ToString()))
                                                    {
                                                        start = level.GetSideStartNode(side, 4);
                                                        end = level.GetSideEndNode(side, 4);
                                                    }
                                                    else
                                                    {
                                                        start = level.GetSideStartNode(side, -1);
                                                        end = level.GetSideEndNode(side, -1);
                                                    }

                                                    if (GetHorizontalsAt(start, end).IsNullOrEmpty())
                                                    {
                                                        AddHorizontal(insertMat, level, side, start, end, true);
                                                    }
                                                }
                                            }

                                            // The post stands at the lowest stored rail endpoint,
                                            // with Z replaced by the level's base elevation while
                                            // X and Y are kept.
                                            var vertPoint = offsideGuardrailNodes.OrderBy(x => x.Z).FirstOrDefault();
                                            vertPoint = new Vector3				// Flip away from ground - existing material will hit the floor
                                            (
                                                vertPoint.X,
                                                vertPoint.Y,
                                                level.BaseElevation
                                            );

                                            // A tube post spans two vertical spacings and is fixed
                                            // with clampMaterial. Any other post is added as an
                                            // access vertical, given the same point for both ends.
                                            if (MaterialHelper.IsTube(postMat))
                                            {
                                                AddTubeClamps(new PartInfo(vertPoint, vertPoint.OffsetZ(level.NodeSpacing_v * 2), postMat, level, side), clampMaterial);
                                            }
                                            else
                                            {
                                                AddAccessVertical(new PartInfo(vertPoint, vertPoint, postMat, level, side));
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Errors on a side are reported with the side description and
                                    // the level address, and then the next side is processed.
                                    Notifications.AddError($"Error adding horizontals to {side.GetDescription()} of {level.GetElementAddress()}", e);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Notifications.AddError($"Error adding horizontals to {level.GetElementAddress()}", e);
                        }
                    }
                }));
            }
            // The tasks catch and report their exceptions per level and per side. The method
            // returns Items once every ZOrder group has finished.
            await Task.WhenAll(bayLevelTasks.ToArray());
            return Items;
        }

        /// <summary>
        /// Bundles the node pair, material, level and side into a PartInfo and passes it to the
        /// base overload together with clampMaterial, so every horizontal added here uses the clamp
        /// chosen before the tasks started. Rail calls pass isGuardrail as true.
        /// </summary>
        private Part AddHorizontal(Material mat, BayLevel level, LayoutSides baySide, Vector3 startNode, Vector3 endNode, bool isGuardrail = false, bool isBearer = false)
        {
            return AddHorizontal(new PartInfo(startNode, endNode, mat, level, baySide), isGuardrail, isBearer, clampMaterial);
        }
    }
}
