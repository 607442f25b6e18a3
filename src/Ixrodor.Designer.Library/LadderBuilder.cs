using System;
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using static Ixrodor.Designer.Core.ExtMethods;
using static Ixrodor.Designer.Math3D.MathLib;
using static Ixrodor.Designer.Math3D.MathLib.Angles;
using static Ixrodor.Designer.Math3D.Vector3Ext;
using static Ixrodor.Designer.Library.MaterialHelper;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Builds the parts of a LadderRun (ladder sections, hooks, cages, support tubes and clamps)
    /// into this collection. Every method except AddLadderCages catches its own errors and reports
    /// them through Notifications, so parts added before a failure stay in the collection.
    /// </summary>
    public class LadderBuilder : PartCollection
    {
        /// <summary>
        /// Stacks vertical ladder sections upward from the run's start point. A null or empty
        /// material list returns without a warning. On the non-hook-on path, an empty combination
        /// posts a material warning and adds nothing.
        /// </summary>
        public void AddVerticalLadders(LadderRun ladRun, List<Material> materials, Material bracketMaterial)
        {
            try
            {
                if (materials.IsNullOrEmpty())
                {
                    // No ladder materials available. Do not show warning
                    return;
                }

                var ladRotation = ladRun.RotationZ;
                // Bounds handed to the combination search: -76.2 to 914.4 (-3 in to +36 in). The
                // hook-on branch narrows them to ±76.2.
                IntervalD ladderWindow = new IntervalD(-76.2, 914.4);

                var offsetPoint = ladRun.GetStartPoint();
                var totalLength = ladRun.GetTotalLength();

                // Hook-on ladders take their length from the bay level heights, not from
                // GetTotalLength.
                if (ladRun.IsHookOnLadder)
                {
                    var compensationMaterials = new List<KeyValuePair<Material, double>>();

                    ladderWindow = new IntervalD(-76.2, 76.2);

                    // Sorted by Index so that Take(Count - 1) drops the top level. With a single
                    // level the summed height is 0.
                    var bayLevels = ladRun.GetBayLevels().OrderBy(x => x.Index).ToList();

                    // Sum vertical heights first
                    totalLength = bayLevels.Take(bayLevels.Count - 1).Sum(x => x.GetHeight());

                    if (ladRun.IsInside || ladRun.HasSplitOutsideOpening() == false)
                    {
                        // Add vertical height for ladder material
                        if (ladRun.DeckAccessOptions.OutsideAccessType != OutsideLadderAccessTypes.None)
                        {
                            // Adds the top level's guardrail node count times the vertical node
                            // spacing, e.g. 3 nodes × 500 adds 1500.
                            totalLength += bayLevels.LastOrDefault().GetNumGuardrailNodes(ladRun.ParentSide.GetValueOrDefault()) * ladRun.NodeSpacing_v;
                        }
                    }

                    // Get material combination
                    var materialCombo = FindBestCombination(materials, totalLength, ladderWindow);

                    // Each section starts where the previous material length ends. No
                    // empty-combination warning is given on this path.
                    foreach (var material in materialCombo)
                    {
                        var itLadder = Part.CreatePart(PartGroups.HoistableLadder, material);
                        itLadder.AddRelatedElement(ladRun);
                        itLadder.RotationZ = ladRun.RotationZ;
                        itLadder.StartPoint = offsetPoint;
                        itLadder.EndPoint = itLadder.StartPoint.OffsetZ((double)itLadder.Length);
                        AddItem(itLadder);

                        // Offset for next ladder
                        offsetPoint = offsetPoint.OffsetZ(material.Length.Result());
                    }
                }
                else
                {
                    // Only an inside run that starts at the base level is shortened. It is
                    // shortened only when there is no parent bay or the base level is not planked.
                    if (ladRun.IsInside && ladRun.StartLevelIndex == 0)
                    {
                        // subtract the extra cut off length for the level cap if the level is not planked
                        if (ladRun.ParentBay == null || ladRun.ParentBay.Levels.BaseLevel.IsPlanked == false)
                        {
                            // 152.4 is 6 in, e.g. 3048 becomes 2895.6.
                            totalLength = totalLength - 152.4;
                        }
                    }

                    // Get material combination
                    var materialCombo = FindBestCombination(materials, totalLength, ladderWindow);

                    // Check if 0 length combo returned (no material found)
                    if (materialCombo.Count == 0)
                    {
                        Notifications.AddMaterialWarning("ladder", ladRun);
                        return;
                    }

                    // Only the first section gets a start hook; every section gets an end hook.
                    var firstBracket = true;
                    var i = 1;
                    // Absolute value, so the hook length does not change sign with the side of the
                    // start offset. The axis used follows the ladder orientation.
                    var verticalOffset = Math.Abs(ladRun.LadderOrientation == AlignDirection.Vertical ? ladRun.GetStartOffset().Y : ladRun.GetStartOffset().X);
                    // Deck top used below to keep end hooks under the deck.
                    var deckElevation = ladRun.ParentBay.GetTopElevation(BayTopTarget.StandardDeck);

                    foreach (var material in materialCombo)
                    {
                        // build ladder
                        var itLadder = Part.CreatePart(PartGroups.HoistableLadder, material);
                        itLadder.AddRelatedElement(ladRun);
                        itLadder.StartPoint = offsetPoint;
                        itLadder.EndPoint = itLadder.StartPoint.OffsetZ((double)itLadder.Length);
                        itLadder.RotationZ = ladRotation;
                        AddItem(itLadder);

                        // Without bracket material, only the ladder sections are added and i is
                        // never advanced.
                        if (bracketMaterial != null)
                        {
                            if (firstBracket)
                            {
                                firstBracket = false;

                                // add hook bracket start
                                var itHook = Part.CreatePart(PartGroups.LadderHooks, bracketMaterial);
                                itHook.RotationZ = ladRun.RotationZ;
                                itHook.AddRelatedElement(ladRun);
                                itHook.CustomOptions.Width = itLadder.Width;
                                // The start hook sits 304.8 (12 in) above the bottom of the first
                                // section.
                                itHook.StartPoint = itLadder.StartPoint.OffsetZ(304.8);
                                // The hook runs horizontally out from the ladder by
                                // verticalOffset, at a right angle to the ladder rotation.
                                itHook.EndPoint = itHook.StartPoint.PolarOffset(verticalOffset, ladRotation + (Math.PI / 2));
                                itHook.ParentId = itLadder.Id;
                                AddItem(itHook);
                            }

                            // add hook bracket end
                            var itEndHook = Part.CreatePart(PartGroups.LadderHooks, bracketMaterial);
                            itEndHook.RotationZ = ladRun.RotationZ;
                            itEndHook.AddRelatedElement(ladRun);
                            itEndHook.CustomOptions.Width = itLadder.Width;
                            // The end hook sits 304.8 below the top of each section before the
                            // deck cap is applied.
                            itEndHook.StartPoint = itLadder.EndPoint.OffsetZ(-304.8);

                            // this little ditty prevents the hooks from going above the deck on regular bays.
                            if (itEndHook.StartPoint.Z >= deckElevation)
                            {
                                // If the startpoint is still above the regular bay deck, move it 100mm below the deck.
                                itEndHook.StartPoint = itEndHook.StartPoint.SetZ(Math.Max(itLadder.StartPoint.Z, deckElevation - 100));
                            }

                            itEndHook.EndPoint = itEndHook.StartPoint.PolarOffset(verticalOffset, ladRotation + (Math.PI / 2));

                            // i starts at 1 and is compared before the increment, so this is true
                            // only for the last section. Its hook drops a further 304.8 after the
                            // deck cap.
                            if (i++ == materialCombo.Count())
                            {
                                // add hook end
                                itEndHook.StartPoint = itEndHook.StartPoint.OffsetZ(-304.8);
                                itEndHook.EndPoint = itEndHook.EndPoint.OffsetZ(-304.8); // the bracket stays level
                            }

                            // Ties each hook to its own section; AddSupportTubes later finds these
                            // hooks through the run.
                            itEndHook.ParentId = itLadder.Id;
                            AddItem(itEndHook);
                        }

                        // Update for next ladder
                        offsetPoint = itLadder.EndPoint;
                    }
                }

            }
            catch (Exception ex)
            {
                // log error
                Notifications.AddError($"Error adding vertical ladders at {ladRun.GetElementAddress()}", ex);
            }
        }

        /// <summary>
        /// Places one inclined ladder section with an optional outside platform bracket and
        /// couplers. It also sets ladRun.OutsideInclinedLadderBracket, which AddSupportTubes reads,
        /// even when it returns early for lack of material.
        /// </summary>
        public void AddInclinedLadders(LadderRun ladRun, List<Material> ladderMaterials, Material bracketMaterial, Material couplerMaterial)
        {
            try
            {
                if (ladderMaterials.IsNullOrEmpty())
                {
                    // No ladder materials available. Do not show warning
                    return;
                }

                // Update OutsideInclineLadderBracket Flag
                if (!ladRun.IsInside && bracketMaterial != null)
                {
                    ladRun.OutsideInclinedLadderBracket = true;
                }
                else
                {
                    ladRun.OutsideInclinedLadderBracket = false;
                }

                var ladRotation = ladRun.RotationZ;
                var totalLength = ladRun.GetTotalLength();

                // if the height of the ladder == the build level height,
                //   then recalculate the angle
                if (ladRun.IsHookOnLadder)
                {
                    // calculate the angle based on the length of the material selected.
                    //
                    //  if the material is larger than the build height, a 90 degree crossbrace will be added.
                    //  if material is shorter than the build height, an error SHOULD happen at the Vertical Check
                    //   and the ladder WILL appear as is....(this is by design).  The whole reason why the DesignerVertiucalStress
                    //   ladder check won't check to see if the ladder has a 90 degree crossbrace...its infinite load carrying capacity
                    if (Eq(totalLength, ladRun.DefaultLevelHeight.Result(), 152.4))
                    {
                        // The angle is fitted to the first material's length, e.g. a level height
                        // of 2000 on a 4000 ladder gives asin(0.5) = 30°.
                        ladRun.InclinedAngle = Math.Asin(ladRun.DefaultLevelHeight.Result(0) / ladderMaterials.FirstOrDefault().Length.Result(0)).ToFxValue(UnitType.Angle);
                        totalLength = ladRun.GetTotalLength(); // re-calculating the hook to hook length
                    }
                }


                // We had developed a little algorithm that would check to see if we could start a ladder at ground level.
                var ladderWindow = new IntervalD(-304.8, 914.4);

                // check to see if the ladder position is groundlevel, and if it is, adjust window just in case
                if (ladRun.IsInside && ladRun.GroundLevel)
                {
                    // Inside ground-level runs on an unplanked or missing base get a symmetric
                    // ±609.6 (24 in) window.
                    if (ladRun.ParentBay == null || ladRun.ParentBay.Levels.BaseLevel.IsPlanked == false)
                    {
                        ladderWindow = new IntervalD(-609.6, 609.6);
                    }
                }

                // looks like we had an exception for the ground start setting and dynamic analysis motifs
                if (ladRun.OutsideInclinedLadderBracket)
                {
                    // Never combined with the ground-level window, because the flag is only set
                    // for outside runs.
                    ladderWindow = new IntervalD(0, 914.4);
                }

                // find appropriate material
                //  NOTE:  There is NO shim reduction method available for inclined ladders.  If a shim is required in addition to the angle,
                //         use the dynamic calculation with the customized values.
                //         ...shim reductions are also the issues that the users see where the TopPlate is calculated based on the length of the Material for the Bay.
                var material = MaterialHelper.GetMaterialByLength(ladderMaterials, totalLength, ladderWindow);
                // Fallback: length recomputed as the vertical rise over sin(angle), e.g. a rise of
                // 3000 at 60° gives 3464.1, then matched within 25.
                if (material == null)
                {
                    // Calculate a new length based on the angle input
                    totalLength = (ladRun.GetTopDeckHeight() - ladRun.GetStartPoint().Z) / Math.Sin(ladRun.InclinedAngle.Result(0));

                    material = GetMaterialByLength(totalLength, ladderMaterials, tol: 25);
                    if (material == null)
                    {
                        // Material Not found
                        Notifications.AddMaterialWarning("inclined ladder", totalLength, ladRun);
                        // No parts are added for this run.
                        return;
                    }
                }

                // build ladder
                var itLadder = Part.CreatePart(PartGroups.HoistableLadder, material);
                itLadder.AddRelatedElement(ladRun);
                itLadder.RotationZ = ladRun.RotationZ;
                itLadder.StartPoint = ladRun.GetStartPoint();
                itLadder.EndPoint = ladRun.GetTopPoint();
                // Keeps the original start-to-top direction; its XY angle is reused after the
                // start point or the angle change.
                var seg3 = new Segment3(itLadder.StartPoint, itLadder.EndPoint);

                // check options
                var angleInRad = ladRun.InclinedAngle.Result(0);
                // check for in line
                if (ladRun.StartBayLevel.HasInsideLadderAccess() && ladRun.LadderOptions.StackedInLine == true)
                {
                    // recalc start point for maximum offset if there is not enough room for for the required ladder inside access walk area.
                    // NOTE: base on current design there will always be at least 914.4mm to work with.
                    var opening = ladRun.GetTopDeckHeight();
                    // The horizontal toe is the opening over tan(angle), e.g. 2000 at 60° gives
                    // 1154.7. If that is under the needed access plus 25.4, the toe grows by at
                    // most 914.4, capped at the need.
                    var toeSpaceNeeded = ladRun.LadderOptions.InsideAccessLength.Result(0);
                    var virtualToe = opening / Math.Tan(ladRun.InclinedAngle.Result(0));
                    if (virtualToe < toeSpaceNeeded + 25.4) // 1 inch is very minimal and there is an issue with rounding(in the beck algorithm).
                    {
                        virtualToe = Math.Min(virtualToe + 914.4, toeSpaceNeeded);
                        // Continuing the example, a need of 1500 gives a toe of 1500 and
                        // atan2(2000, 1500) = 53.13°. The start moves back by 345.3 along the
                        // ladder's XY direction.
                        angleInRad = Math.Atan2(opening, virtualToe);

                        itLadder.StartPoint = itLadder.StartPoint.PolarOffset(
                            (opening / Math.Tan(ladRun.InclinedAngle.Result(0))) - virtualToe,
                            seg3.XYAngle());
                    }
                }

                // The end point comes from the material length at the final angle, so the
                // section's true length is the material's. GetTopPoint only fixes its direction.
                // For example, 4000 at 53.13° gives a horizontal run of 2400 and a rise of 3200.
                var horizontalLength = Multiply(material.Length.Result(0), Math.Cos(angleInRad));

                itLadder.EndPoint = itLadder.StartPoint.PolarOffset(horizontalLength, seg3.XYAngle())
                                                                .OffsetZ(Multiply(material.Length.Result(0), Math.Sin(angleInRad)));
                AddItem(itLadder);

                // Add outside inclined ladder platform
                if (ladRun.OutsideInclinedLadderBracket)
                {
                    // The bracket starts at the top base node and runs the bracket length along
                    // the run rotation, reversed unless on Side1.
                    var itInclinedLadderBracket = Part.CreateHorizontalPart(HorizontalTypes.InclinedBracket, bracketMaterial);
                    var multiplier = (ladRun.ParentPosition == LayoutPosition.Side1) ? 1 : -1; // the ladder's rotation turns with the clockwise sides
                    var zRotation = ladRun.RotationZ;
                    itInclinedLadderBracket.StartPoint = ladRun.GetTopBaseNode();
                    itInclinedLadderBracket.EndPoint = itInclinedLadderBracket.StartPoint.PolarOffset(multiplier * bracketMaterial.Length.Result(),
                                                                                                        zRotation: zRotation);
                    itInclinedLadderBracket.AddRelatedElement(ladRun);
                    itInclinedLadderBracket.SetParentPart(itLadder);
                    AddItem(itInclinedLadderBracket);
                }

                // Outside runs get two clamps at each end. Inside runs get two top clamps only,
                // and inside hook-on runs get none.
                if (couplerMaterial != null)
                {
                    // No clamps for inside hook-on ladders
                    if (!ladRun.IsInside || !ladRun.IsHookOnLadder)
                    {
                        // add end clamps
                        for (int i = 0; i < 2; i++)
                        {
                            AddClamp(itLadder.EndPoint, couplerMaterial, itLadder, ladRun);
                        }

                        // add start clamps
                        if (ladRun.IsInside == false)
                        {
                            for (int i = 0; i < 2; i++)
                            {
                                AddClamp(itLadder.StartPoint, couplerMaterial, itLadder, ladRun);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // log error
                Notifications.AddError($"Error adding inclined ladders at {ladRun.GetElementAddress()}", ex);
            }
        }

        /// <summary>
        /// Stacks ladder cages from a start height with a gap between them. It has no error
        /// handling of its own, so exceptions reach the caller.
        /// </summary>
        public void AddLadderCages(LadderRun ladRun, IEnumerable<Material> ladderCages, double ladderWidth)
        {
            // Picks the cage whose length is within 1 of LadderCageHeight, else the first cage.
            var ladCage = ladderCages.GetFirst(x => x.LengthEquals(ladRun.LadderOptions.LadderCageHeight.Result(0), 1)) ?? ladderCages.GetFirst();

            // [distance from base to the 1st ladder cage needs to be no longer than half the length of the LADDER CAGE]
            var cagePosZ = ladRun.GroundLevel ? ladRun.LadderCageStartHeight.Result(0) : Math.Max(ladCage.Length.Result(0) * 2, 1500);

            var spacing = ladRun.LadderCageSpacing.Result();
            // Rounded count of cage-plus-gap pitches that fit. For example, a height of 9000,
            // start 1800, cage 900 and spacing 300 give 7200 / 1200 = 6. A start above the total
            // height adds no cages.
            var ladCageCount = RoundToInt((ladRun.GetTotalHeight() - cagePosZ) / (ladCage.Length.Result() + spacing));

            var offsetPoint = ladRun.GetStartPoint().OffsetZ(cagePosZ);
            for (int i = 0; i < ladCageCount; i++)
            {
                var itLadderCage = Part.CreatePart(PartGroups.LadderCage, ladCage);
                itLadderCage.SystemType = ladRun.SystemType;
                itLadderCage.StartPoint = offsetPoint;
                itLadderCage.EndPoint = itLadderCage.StartPoint.OffsetZ((double)itLadderCage.Length);
                itLadderCage.CustomOptions.Width = ladderWidth.ToFxDistance();
                itLadderCage.RotationZ = ladRun.RotationZ;

                itLadderCage.AddRelatedElement(ladRun);
                AddItem(itLadderCage);

                offsetPoint = itLadderCage.EndPoint.OffsetZ(ladRun.LadderCageSpacing.Result());
            }

        }

        /// <summary>
        /// Builds support tubes from parts this collection already holds for the run. The vertical
        /// path needs ladder sections and LadderHooks added first, and the inclined path reads
        /// OutsideInclinedLadderBracket.
        /// </summary>
        public void AddSupportTubes(LadderRun ladRun, IEnumerable<Material> tubeMaterials, Material clampMaterial)
        {

            try
            {
                // Don't add support tubes to verticals with inclined ladders.  Inclined - no safety
                if (ladRun.IsInside && ladRun.IsInclined)
                {
                    return;
                }

                // Helper variables...
                var mult = ladRun.ParentPosition == LayoutPosition.Side2 ? -1 : 1;

                // vertical position doesn't matter for inclines, but it affects regular inverted vertical ladder supports
                var zRotation = ladRun.ParentBay.GetSideAngle(ladRun.ParentSide.GetValueOrDefault());

                // With no related ladder sections, the vertical path adds nothing and gives no
                // warning.
                var ladderPartsList = GetRelatedParts(ladRun, PartGroups.HoistableLadder).ToList();
                var hooksList = GetRelatedParts(ladRun, PartGroups.LadderHooks).ToList();

                // Calculate Inclined Support Tubes
                if (ladRun.IsInclined)
                {
                    zRotation = ladRun.RotationZ;

                    // Step 1: Calculate horizontal tube placement for the 90* option
                    var mat = GetMaterialByActualLength(1219.2, tubeMaterials, tol: 25);
                    if (ladRun.OutsideInclinedLadderBracket == false
                        && mat != null)
                    {
                        // first get the perpendicular point in which the start of tube has to be parallel to the bay
                        var pt = ladRun.GetTopBaseNode();

                        var tube = Part.CreatePart(PartGroups.SupportTube, mat);
                        // The start is 609.6 ahead of the top base node and one tube diameter to
                        // the side. The tube then runs back its full length, so a 1219.2 tube is
                        // centred on the node.
                        tube.StartPoint = pt.PolarOffset(609.6, zRotation)
                                           .PolarOffset((double)AppSettings.Default.TubeDia, zRotation - mult * Math.PI / 2);
                        tube.EndPoint = tube.StartPoint.PolarOffset(-mat.ActualLength.Result(), zRotation);
                        tube.AddRelatedElement(ladRun);

                        AddItem(tube);

                        // add horizontal clamps for the support tube
                        if (clampMaterial != null)
                        {
                            for (int i = 0; i < 2; i++)
                            {
                                // i = 0 clamps the tube start and i = 1 clamps its midpoint; the
                                // far end gets no clamp.
                                AddClamp(tube.StartPoint.PolarOffset(-i * mat.ActualLength.Result() / 2, zRotation), clampMaterial, tube, ladRun);
                            }
                        }
                    }

                    // Step 2: Calculate tube placement for the incline stack.
                    mat = GetMaterialByActualLength(609.6, tubeMaterials, tol: 25);
                    if (mat != null)
                    {
                        var tube = Part.CreatePart(PartGroups.SupportTube, mat);
                        var seg3 = new Segment3(ladRun.GetStartPoint(), ladRun.GetTopPoint());
                        // Clear height from base plate top to ground module top, less one tube
                        // diameter. Its fraction of the total height picks the point on the ladder
                        // line.
                        var opening = ladRun.ParentBay.GetBaseElevation(BayBaseTarget.GroundModuleTop) - ladRun.ParentBay.GetBaseElevation(BayBaseTarget.BasePlateTop) - AppSettings.Default.TubeDia;
                        var pt = seg3.PointAt((double)(opening / ladRun.GetTotalHeight()));
                        pt = pt.PolarOffset((double)(AppSettings.Default.TubeDia * 1.5), seg3.XYAngle());

                        // The 609.6 tube is centred on that point along the run rotation; only its
                        // start is clamped.
                        tube.StartPoint = pt.PolarOffset(mult * mat.ActualLength.Result() / 2, zRotation);
                        tube.EndPoint = pt.PolarOffset(-mult * mat.ActualLength.Result() / 2, zRotation);
                        tube.AddRelatedElement(ladRun);
                        AddItem(tube);
                        //clamps
                        if (clampMaterial != null)
                        {
                            AddClamp(tube.StartPoint, clampMaterial, tube, ladRun);
                        }

                    }

                }
                else
                {
                    // Calculate VERTICAL Support Tubes
                    if (!ladderPartsList.IsNullOrEmpty())
                    {
                        if (ladRun.AddVerticalSupportTube || ladRun.AddHorizontalSupportTubes)
                        {
                            if (ladRun.AddVerticalSupportTube)
                            {
                                // Get total length
                                var totalLength = ladderPartsList.Sum(x => (double)x.Length);
                                var materialCombo = new List<Material>();
                                // Allowed bounds are -609.6 to +152.4 inside and -304.8 to +609.6
                                // outside. The fallback target is 304.8 shorter for inside runs.
                                var mat = MaterialHelper.GetMaterialByActualLength(tubeMaterials, totalLength,
                                    new IntervalD(ladRun.IsInside ? -609.6 : -304.8, ladRun.IsInside ? 152.4 : 609.6));
                                if (mat == null)
                                {
                                    // Try again with smaller tolerances
                                    mat = GetMaterialByActualLength(totalLength - (ladRun.IsInside ? 304.8 : 0), tubeMaterials, tol: 25);
                                }

                                if (mat != null)
                                {
                                    materialCombo.Add(mat);

                                    // Subtracted length from totalLength
                                    var remainingLength = totalLength - materialCombo.Sum(x => x.ActualLength.Result(0));
                                    // Tubes keep being added while the remainder is at least the
                                    // larger of 914.4 and the shortest tube plus 304.8. For
                                    // example, a shortest tube of 1000 gives 1304.8.
                                    var shortestMat = Math.Max(914.4, tubeMaterials.Min(x => x.Length.Result(0)) + 304.8);

                                    while (remainingLength >= shortestMat)
                                    {
                                        // Add Additional complimentary materials
                                        mat = MaterialHelper.GetMaterialByActualLength(tubeMaterials, remainingLength,
                                                    new IntervalD(ladRun.IsInside ? -609.6 : -304.8, ladRun.IsInside ? 152.4 : 609.6));

                                        if (mat == null)
                                        {
                                            // Try again with smaller tolerances
                                            mat = GetMaterialByActualLength(remainingLength - (ladRun.IsInside ? 304.8 : 0), tubeMaterials, tol: 25);
                                        }

                                        if (mat != null)
                                        {
                                            materialCombo.Add(mat);

                                            // Update remaining length
                                            remainingLength = totalLength - materialCombo.Sum(x => x.ActualLength.Result(0));
                                        }
                                        else
                                        {
                                            // Forces the loop to end when no tube fits the
                                            // remainder.
                                            remainingLength = 0;
                                        }
                                    }

                                    // Start Adding Support Tubes...
                                    var startOffset = ladRun.GetStartOffset();
                                    // Inside runs offset by the start offset's Y less one tube
                                    // diameter; outside runs use the absolute X.
                                    var startPoint = ladRun.GetStartPoint().PolarOffset((ladRun.IsInside ? (double)(startOffset.Y - AppSettings.Default.TubeDia) : Math.Abs(startOffset.X)), Normalize180(ladRun.RotationZ) + (Math.PI / 2));
                                    var curLength = totalLength - materialCombo.Sum(x => x.ActualLength.Result());
                                    // Centres the tube stack on the ladder sections. For example,
                                    // 6000 of ladder and 6400 of tube leave -400, so the first
                                    // tube starts 200 below the lowest section.
                                    var curPt = ladderPartsList.Min(x => x.StartPoint.Z) + curLength / 2;

                                    foreach (var material in materialCombo)
                                    {
                                        var tube = Part.CreatePart(PartGroups.SupportTube, material);
                                        tube.StartPoint = new Vector3(startPoint.X, startPoint.Y, curPt);
                                        tube.EndPoint = tube.StartPoint.OffsetZ(material.ActualLength.Result());
                                        tube.AddRelatedElement(ladRun);
                                        AddItem(tube);

                                        // Update offset
                                        curPt = tube.EndPoint.Z;
                                    }

                                    //add tube clamp
                                    var temp_vertical_support_tubes = GetRelatedParts(ladRun, PartGroups.SupportTube).ToList();
                                    if (clampMaterial != null)
                                    {
                                        // Brackets
                                        foreach (var bracket in hooksList)
                                        {
                                            // Each hook is parented to the first tube whose height
                                            // span contains it within 500.
                                            var platform = temp_vertical_support_tubes.FirstOrDefault(x => bracket.StartPoint.Z.IsWithin(x.StartPoint.Z, x.EndPoint.Z, 500));
                                            bracket.SetParentPart(platform);
                                            AddClamp(bracket.StartPoint, clampMaterial, platform, ladRun);
                                        }
                                    }
                                }
                                else
                                {
                                    // Material Not found
                                    Notifications.AddWarning("Unable to find vertical support tubes for ladders");
                                }
                            }

                            // Calculate Horizontal Support Tubes
                            if (ladRun.AddHorizontalSupportTubes && !ladRun.IsInside && ladRun.LadderOrientation == AlignDirection.Horizontal)
                            {
                                // Outside Side2 runs use the right neighbour side; every other run
                                // uses the left.
                                var parentSide = (ladRun.ParentPosition == LayoutPosition.Side2 && !ladRun.IsInside ?
                                                 ladRun.ParentSide.RightSide() :
                                                 ladRun.ParentSide.LeftSide()).GetValueOrDefault();

                                // The tube must cover the side length plus 304.8, within -152.4 to
                                // +609.6.
                                var mat = MaterialHelper.GetMaterialByLength(tubeMaterials,
                                          ladRun.ParentBay.GetSideLength(parentSide) + 304.8,
                                          new IntervalD(-152.4, 609.6));

                                if (mat != null)
                                {
                                    // Prepare angles and offsets
                                    zRotation = ladRun.ParentBay.GetSideAngle(parentSide);
                                    if (ladRun.ParentPosition == LayoutPosition.Side2 && ladRun.IsInside == false)
                                    {
                                        // Mirrors the side angle for outside Side2 runs, matching
                                        // the side chosen above.
                                        zRotation = -zRotation;
                                    }

                                    var p1 = ladRun.ParentBay.GetBasePoints()[parentSide.GetLayoutCorners().Item1];
                                    var p2 = ladRun.ParentBay.GetBasePoints()[parentSide.GetLayoutCorners().Item2];

                                    p2 = p2.PolarOffset(ladRun.LadderWidth.Result() / 2, zRotation).PolarOffset((double)AppSettings.Default.TubeDia, zRotation + (Math.PI / 2)); // offset normal from bay start corners, outwards of the clockwise side
                                    p1 = p1.PolarOffset((double)AppSettings.Default.TubeDia, zRotation + (Math.PI / 2)); // offset normal from bay start corners, outwards of the clockwise side

                                    // Add tubes for each bracket
                                    foreach (var itPart in hooksList)
                                    {
                                        // One horizontal tube per hook, at that hook's height
                                        // between the two side corners.
                                        var i1 = p1.SetZ(itPart.StartPoint.Z);
                                        var i2 = p2.SetZ(itPart.StartPoint.Z);

                                        // build tube, add clamps, and add related
                                        AddTubeClamps(new PartInfo(i1, i2, mat, ladRun), clampMaterial);
                                    }
                                }
                                else
                                {
                                    // Material Not found
                                    Notifications.AddWarning("Unable to find horizontal support tubes for ladders");
                                }
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                // log error
                Notifications.AddError($"Error adding ladder support tubes at {ladRun.GetElementAddress()}", ex);
            }
        }
    }
}
