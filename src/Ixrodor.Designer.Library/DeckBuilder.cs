/*
 * Lays out the decking for one scaffold bay level: plain plank runs, inside-ladder access decks
 * with openings, transoms and hatches, connector-bay planks and boiler corner decks. Every created
 * part is registered with AddItem and also returned. AddBayLevelPlanks picks one layout method
 * from the level's configuration. Each layout method describes the space to fill with a PlankArea,
 * asks CalculatePlanks for a map from offset along the placement line to material, and turns that
 * map into positioned parts with AddPlankParts. The access-deck methods share one AccessDeckInfo
 * and overwrite its PlankType, OpeningWidth, OpeningLength, PlacementLine and HasFullSizePlanks as
 * they go, so later steps read values that earlier steps wrote. When the chosen plank widths shift
 * a centred opening, the inside ladder parts are translated to follow it, and failures are
 * reported through Notifications rather than thrown.
 */
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.Math3D;
using Ixrodor.Designer.Data;
using System;
using static Ixrodor.Designer.Math3D.MathLib;

namespace Ixrodor.Designer.Library
{
    public partial class DeckBuilder : PartCollection
    {
        /// <summary>
        /// Adds all necessary planks to a level based on its configuration.
        /// </summary>
        /// <param name="level">The <see cref="BayLevel"/> to plank.</param>
        public IEnumerable<Part> AddBayLevelPlanks(BayLevel level)
        {
            // Any exception raised while choosing or running a layout is reported against the
            // level's address, and an empty sequence is returned instead of the exception
            // propagating.
            try
            {
                // The checks run in a fixed order and the first match wins: skipped level, then
                // corner deck, then connector bay, then inside ladder access, and a plain straight
                // deck otherwise.
                if (level.SkipPlanks) return Enumerable.Empty<Part>();
                if (level.IsCornerDeck) return AddCornerDeck(level);
                if (level.ParentBay.IsConnectorBay) return AddConnectorBayDeck(level);
                if (level.HasInsideLadderAccess())
                {
                    // The info object gets this collection's Notifications and MaterialLookup, so
                    // any warnings it raises and any materials it resolves use the same sources as
                    // the rest of the layout.
                    var deckInfo = new AccessDeckInfo(level)
                    {
                        Notifications = Notifications,
                        MaterialLookup = MaterialLookup
                    };

                    // Hatch access is tested before UseMidTransom, so a hatch-type level never
                    // reaches the transom layouts.
                    if (deckInfo.InsideLadderAccessType == InsideLadderAccessTypes.InsideLadderHatch)
                    {
                        return AddHatchTypeAccessDeck(level, deckInfo);
                    }

                    if (deckInfo.UseMidTransom) return AddAccessDeckWithMidTransom(level, deckInfo);
                    return AddLadderAccessDeck(level, deckInfo);
                }

                // The plain layout is used for every level that is not skipped, not a corner deck,
                // not in a connector bay and has no inside ladder access.
                return AddStraightDeck(level);
            }
            catch (Exception ex)
            {
                Notifications.AddError("Error adding planks to " + level.GetElementAddress(), ex);
                return Enumerable.Empty<Part>();
            }
        }
        /// <summary>
        /// Creates planking for a face where an inside ladder is centered or on the side.
        /// </summary>
        /// <param name="level">The affected <see cref="BayLevel"/>.</param>
        /// <param name="deckInfo">An optional <see cref="AccessDeckInfo"/> object to use.</param>
        /// <returns>Returns a list of <see cref="Part"/>s representing the deck.</returns>
        private IEnumerable<Part> AddLadderAccessDeck(BayLevel level, AccessDeckInfo deckInfo)
        {
            // Parts are gathered here and this list is returned even after a caught exception, so
            // a deck that fails partway still returns the planks already built.
            var results = new List<Part>();
            try
            {
                // Without a supplied info object, one is built from the level alone.
                if (deckInfo == null) deckInfo = new AccessDeckInfo(level);
                var plankType = deckInfo.PlankType;
                // Both flags apply only to a centred ladder. The not-parallel case cuts the
                // opening across the first-pass planks with a mid gap. The parallel case cuts it
                // along the second-pass planks.
                var isCenteredVerticalNotParallelToRunners = deckInfo.IsMiddleLadder && !deckInfo.IsLadderParallelToRunners;
                var isCenteredVerticalParallelToRunners = deckInfo.IsMiddleLadder && deckInfo.IsLadderParallelToRunners;

                // This edge offset is for runner-length planks. It is subtracted later when the
                // length of the cross planks in the second half is worked out.
                var edgeOffset = GetPlankEdgeOffset(plankType, deckInfo.RunnerLength);
                //Section 3 First Half with no reinforcement
                var pA = new PlankArea(level)
                {
                    //Typically section 3 Planks are the same length as the runner side
                    PlankLength = deckInfo.RunnerLength,
                    Span = deckInfo.BearerLength,
                };

                // The first pass lays runner-length planks across the bearer, leaving room for the
                // opening. A centred not-parallel ladder gets a mid gap. A ladder at the start
                // corner of the bearer side, or at the end corner of the opposite side, pushes the
                // planks in by OpeningWidth from the start. Otherwise the room is left at the end.
                // For example, with OpeningWidth 600 at the start corner, the first plank begins
                // 600 along the placement line.
                if (isCenteredVerticalNotParallelToRunners)
                    pA.SetMidGap(deckInfo.OpeningWidth);
                else if (deckInfo.BearerSide.GetCornerPosition(deckInfo.LadderCorner) == LayoutPosition.Start || deckInfo.BearerSide.OppositeSide().GetCornerPosition(deckInfo.LadderCorner) == LayoutPosition.End)
                    pA.StartOffset = deckInfo.OpeningWidth;
                else
                    pA.EndOffset = deckInfo.OpeningWidth;

                // A centred opening has planks on both sides, so the edge offset applies at both
                // ends. Otherwise it applies at the start when the ladder bay side includes the
                // Right flag, and at the end when it does not.
                pA.EdgeOffsetSides = isCenteredVerticalNotParallelToRunners ? LayoutPosition.Both : (deckInfo.LadderBaySide.HasFlag(LayoutSides.Right) ? LayoutPosition.Start : LayoutPosition.End);
                pA.PlankType = plankType;
                pA.LengthTol = GetLengthTolerance(plankType);

                // The true argument allows wood planks to be substituted if no plank of the
                // requested type fits.
                var firstHalfPlankSelection = CalculatePlanks(pA, level, true);
                // PlankType is replaced with the type of the first non-null material actually
                // chosen, so later steps work with the plank that was really picked.
                if (!firstHalfPlankSelection.IsNullOrEmpty())
                {
                    deckInfo.PlankType = MaterialHelper.GetPlankType(firstHalfPlankSelection.Select(x => x.Value).FilterNulls().FirstOrDefault());

                    results.AddRange(AddPlankParts(firstHalfPlankSelection, level, deckInfo.PlacementLine, deckInfo.RunnerLength));
                    // UpdatedMidGap is only set when the chosen planks moved the gap's centre by
                    // more than 50. The ladder is then shifted by the difference between the two
                    // centres along its parent side's angle. For example, a requested mid of 1000
                    // against a found mid of 1040 gives -40. The vector is negated when the
                    // placement line points the same way as that side.
                    if (deckInfo.IsMiddleLadder && pA.UpdatedMidGap != null)
                    {
                        var ladderTransformation = pA.MidGap.Mid - pA.UpdatedMidGap.Mid;
                        //Move Ladders
                        var insideRuns = level.GetInsideLadderRun();
                        if (insideRuns != null && insideRuns.ParentSide.HasValue)
                        {
                            var sideAngle = level.ParentBay.GetSideAngle((LayoutSides) insideRuns.ParentSide);
                            var offsetPoint = Vector3Ext.PolarOffset(Vector3.Zero, ladderTransformation, sideAngle);

                            if (Angles.AreEqual(deckInfo.PlacementLine.XYAngle(), sideAngle, 0.5)) offsetPoint *= -1;
                            MoveCenterLadders(insideRuns, offsetPoint);
                        }
                    }

                    // HasFullSizePlanks records whether the first pass placed anything. The second
                    // half reads it below to choose its plank type and opening width.
                    deckInfo.HasFullSizePlanks = true;
                }
                else deckInfo.HasFullSizePlanks = false;

                // With no access type there is no opening to frame, so only the first-pass planks
                // are returned.
                if (deckInfo.InsideLadderAccessType == InsideLadderAccessTypes.None)
                {
                    return results.AsEnumerable();
                }

                //Section 3 Second Half with large reinforcement

                //This is to correctly determine planks for the access opening
                var secondHalfPlankArea = new PlankArea(level);

                // After a successful first pass, the cross planks are forced to TwoInch unless the
                // area's type is RCBS, and they take the edge offset of the first-pass plank type.
                if (deckInfo.HasFullSizePlanks)
                {
                    if (secondHalfPlankArea.PlankType != PlankType.RCBS) secondHalfPlankArea.PlankType = PlankType.TwoInch;
                    secondHalfPlankArea.EdgeOffset = GetPlankEdgeOffset(plankType);
                }
                else
                {
                    // When no full-size planks fit, the whole bearer length is treated as the
                    // opening.
                    deckInfo.OpeningWidth = deckInfo.BearerLength;
                }

                //Typically Section 3 will use the runners for support, so should be larger.
                secondHalfPlankArea.PlankLength = deckInfo.BearerLength - firstHalfPlankSelection.Where(x => x.Value != null).Sum(x => x.Value.Width.Result(0)) - edgeOffset;
                secondHalfPlankArea.Span = deckInfo.RunnerLength;
                secondHalfPlankArea.LayoutType = PlankSelection.PremiumOnly;
                if (deckInfo.HasFullSizePlanks)
                    //This allows it to increment plank sizes until it fits
                    secondHalfPlankArea.LengthTol = new IntervalD(0, 609.6);

                // The opening in the runner direction becomes a mid gap for a centred parallel
                // ladder. Otherwise it is a start offset when the ladder corner lies on the right
                // side of the runner side, and an end offset when it does not. The edge offset
                // goes on the same side as the offset.
                if (isCenteredVerticalParallelToRunners)
                    secondHalfPlankArea.SetMidGap(deckInfo.OpeningLength);
                else if (deckInfo.RunnerSide.RightSide().GetCornerPosition(deckInfo.LadderCorner) != LayoutPosition.None)
                {
                    secondHalfPlankArea.StartOffset = deckInfo.OpeningLength;
                    secondHalfPlankArea.EdgeOffsetSides = LayoutPosition.Start;
                }
                else
                {
                    secondHalfPlankArea.EndOffset = deckInfo.OpeningLength;
                    secondHalfPlankArea.EdgeOffsetSides = LayoutPosition.End;
                }

                // If the bearing width left after the offsets is narrower than the minimum plank
                // width, no cross plank can fit, so only the first pass is returned.
                if (secondHalfPlankArea.GetBearingDistance() < AppSettings.Default.PlankMinWidth)
                {
                    return results.AsEnumerable();
                }

                // The first-half variable is reused here to hold the second-pass selection.
                firstHalfPlankSelection = CalculatePlanks(secondHalfPlankArea, level, true);

                if (firstHalfPlankSelection.IsNullOrEmpty())
                {
                    Notifications.AddMaterialWarning(plankType.GetDescription(), deckInfo.OpeningWidth, level);
                    return results.AsEnumerable();
                }

                // The cross planks are laid from the runner side's base segment, reversed, so they
                // run in the opposite direction to the first-pass line.
                deckInfo.PlacementLine = level.SideSettings.GetBaseSegment(deckInfo.RunnerSide).Negate();

                // The line is shifted so the cross planks land beside the first-pass planks. For a
                // centred not-parallel ladder, it moves by the start of the gap as laid out by the
                // first pass. When the runner side has no ladder corner, it moves by bearer length
                // minus cross-plank length. For example, 2000 - 1275 shifts it 725 to the far
                // side.
                if (isCenteredVerticalNotParallelToRunners)
                    deckInfo.PlacementLine = deckInfo.PlacementLine.Offset(-pA.GetUpdatedMidGap().Min);
                else if (deckInfo.RunnerSide.GetCornerPosition(deckInfo.LadderCorner) == LayoutPosition.None)
                    deckInfo.PlacementLine = deckInfo.PlacementLine.Offset(-deckInfo.BearerLength + secondHalfPlankArea.PlankLength);
                else
                    deckInfo.PlacementLine = deckInfo.PlacementLine;

                // The type and edge offset are re-read from the materials actually chosen for the
                // cross planks.
                plankType = MaterialHelper.GetPlankType(firstHalfPlankSelection.FirstOrDefault().Value);
                edgeOffset = GetPlankEdgeOffset(firstHalfPlankSelection.Select(x => x.Value));

                // OpeningLength becomes what the cross planks leave of the runner length. For
                // example, a runner of 2400 with two planks of 225 and an offset of 50 leaves 2400
                // - 500 = 1900. It is passed through Fix(8).
                deckInfo.OpeningLength = deckInfo.RunnerLength.Minus(firstHalfPlankSelection.Select(x => x.Value).FilterNulls().Sum(x => x.Width.Result(0)) + edgeOffset).Fix(8);

                // The cross planks take the area's PlankLength rather than their material length.
                results.AddRange(AddPlankParts(firstHalfPlankSelection, level, deckInfo.PlacementLine, secondHalfPlankArea.PlankLength));
                // This is the same ladder shift as after the first pass, here driven by the
                // second-pass mid gap used for a centred parallel ladder.
                if (isCenteredVerticalParallelToRunners && secondHalfPlankArea.UpdatedMidGap != null)
                {
                    var ladderTransformation = secondHalfPlankArea.MidGap.Mid - secondHalfPlankArea.GetUpdatedMidGap().Mid;
                    //Move Ladders
                    LadderRun insideRuns = level.GetInsideLadderRun();
                    if (insideRuns != null && insideRuns.ParentSide.HasValue)
                    {
                        var sideAngle = level.ParentBay.GetSideAngle((LayoutSides) insideRuns.ParentSide);
                        var offsetPoint = Vector3Ext.PolarOffset(Vector3.Zero, ladderTransformation, sideAngle);

                        if (Angles.AreEqual(deckInfo.PlacementLine.XYAngle(), sideAngle, 0.5)) offsetPoint *= -1;
                        MoveCenterLadders(insideRuns, offsetPoint);
                    }
                }
            }
            catch (Exception ex)
            {
                Notifications.AddError("Error adding planks to " + level.GetElementAddress(), ex);
            }
            return results;
        }
        /// <summary>
        /// Adds deck transoms for an access deck.
        /// </summary>
        /// <param name="level">The affected <see cref="BayLevel"/>.</param>
        /// <param name="deckInfo">An optional <see cref="AccessDeckInfo"/> object to use.</param>
        /// <returns>Returns a list of <see cref="Part"/>s representing the deck.</returns>
        private IEnumerable<Part> AddAccessDeckWithMidTransom(BayLevel level, AccessDeckInfo deckInfo)
        {
            // Three transom layouts are chosen by flags. With full-size planks, the split deck
            // with an inside deck transom is used. Otherwise a centred ladder parallel to the
            // runners gets two mid transoms, and every other case gets one intermediate transom.
            if (deckInfo.HasFullSizePlanks)
            {
                return AddSplitDeckWithInsideDeckTransom(level, deckInfo);
            }
            else
            {
                if (deckInfo.IsMiddleLadder && deckInfo.IsLadderParallelToRunners)
                {
                    return AddSplitDeckWithDoubleMidTransom(level, deckInfo);
                }
                else return AddSplitDeckWithIntermediateTransom(level, deckInfo);
            }
        }

        /// <summary>
        /// Section 3 Scenario 3 Modified to add second transom.
        /// </summary>
        /// <param name="level">The affected <see cref="BayLevel"/>, typically a fall level.</param>
        /// <param name="deckInfo">The <see cref="AccessDeckInfo"/> information.</param>
        /// <returns>Returns a list of <see cref="Part"/>s representing the deck.</returns>
        private IEnumerable<Part> AddSplitDeckWithInsideDeckTransom(BayLevel level, AccessDeckInfo deckInfo)
        {
            var results = new List<Part>();
            try
            {
                // Without a supplied info object, one is built from the level alone.
                if (deckInfo == null) deckInfo = new AccessDeckInfo(level);

                // The opening is as wide as the transom. A deck-to-deck transom, or a 2x12 ledger
                // whose ActualOrLength is more than 12 inches short of its nominal Length, uses
                // the smaller of ActualLength and Length. For example, a nominal 2400 with an
                // ActualOrLength of 2000 falls under the first branch.
                if (deckInfo.DeckToDeckTransom || (deckInfo.MidTransom.MaterialGroup == MaterialGroup.Ledgers2x12 && deckInfo.MidTransom.ActualOrLength.Result(0) < (deckInfo.MidTransom.Length.Result(0) - 12.inches())))
                    deckInfo.OpeningWidth = Math.Min(deckInfo.MidTransom.ActualLength.Result(0), deckInfo.MidTransom.Length.Result(0));
                else deckInfo.OpeningWidth = deckInfo.MidTransom.Length.Result(0);

                var plankType = deckInfo.PlankType;
                var isCenteredVerticalNotParallelToRunners = deckInfo.IsMiddleLadder && !deckInfo.IsLadderParallelToRunners;

                GetPlankEdgeOffset(plankType, deckInfo.RunnerLength);
                var pA = new PlankArea(level)
                {
                    //Typically Section 3 Planks are the same length as the runner side
                    PlankLength = deckInfo.RunnerLength,
                    Span = deckInfo.BearerLength,
                };

                // The first pass follows the same placement rules as AddLadderAccessDeck. Here,
                // though, the edge offset is put on the same side as the opening offset.
                if (isCenteredVerticalNotParallelToRunners)
                    pA.SetMidGap(deckInfo.OpeningWidth);
                else if (deckInfo.BearerSide.GetCornerPosition(deckInfo.LadderCorner) == LayoutPosition.Start || deckInfo.BearerSide.OppositeSide().GetCornerPosition(deckInfo.LadderCorner) == LayoutPosition.End)
                {
                    pA.StartOffset = deckInfo.OpeningWidth;
                    pA.EdgeOffsetSides = LayoutPosition.Start;
                }
                else
                {
                    pA.EndOffset = deckInfo.OpeningWidth;
                    pA.EdgeOffsetSides = LayoutPosition.End;
                }

                pA.PlankType = plankType;
                pA.LengthTol = GetLengthTolerance(plankType);

                // This flag records that the ladders were already moved after the first pass, so
                // the later ladder move is skipped and the offset is not applied twice.
                var hasSecondPass = false;
                var firstHalfPlankSelection = CalculatePlanks(pA, level, true);
                if (!firstHalfPlankSelection.IsNullOrEmpty())
                {
                    // The first-pass material's plank type becomes the type requested for the
                    // planks between the transoms below.
                    plankType = MaterialHelper.GetPlankType(firstHalfPlankSelection.GetFirst().Value);
                    GetPlankEdgeOffset(plankType);

                    // The first-pass planks use pA.PlankLength, which is the runner length.
                    results.AddRange(AddPlankParts(firstHalfPlankSelection, level, deckInfo.PlacementLine, pA.PlankLength));
                    if (isCenteredVerticalNotParallelToRunners && pA.UpdatedMidGap != null)
                    {
                        var ladderTransformation = pA.MidGap.Mid - pA.UpdatedMidGap.Mid;
                        //Move Ladders
                        var insideRuns = level.GetInsideLadderRun();
                        if (insideRuns != null && insideRuns.ParentSide.HasValue)
                        {
                            var sideAngle = level.ParentBay.GetSideAngle((LayoutSides) insideRuns.ParentSide);
                            var offsetPoint = Vector3Ext.PolarOffset(Vector3.Zero, ladderTransformation, sideAngle);

                            if (Angles.AreEqual(deckInfo.PlacementLine.XYAngle(), sideAngle, 0.5)) offsetPoint *= -1;
                            MoveCenterLadders(insideRuns, offsetPoint);
                            hasSecondPass = true;
                        }
                    }
                }
                else deckInfo.HasFullSizePlanks = false;

                // Trap-door and no-access levels stop after the first pass, with no transom or
                // opening planks.
                if (deckInfo.InsideLadderAccessType == InsideLadderAccessTypes.None || deckInfo.InsideLadderAccessType == InsideLadderAccessTypes.InsideLadderTrapDoor)
                {
                    return results.AsEnumerable();
                }

                // plankDepth is the runner length not taken by the opening. With a double transom
                // it is halved, because planks sit on both sides of the opening. For example, a
                // runner of 2400 and an opening of 1000 give 1400, or 700 each with a double
                // transom, and a result under 12 inches aborts with a warning.
                var plankDepth = deckInfo.RunnerLength - deckInfo.OpeningLength;
                if (deckInfo.DoubleTransom) plankDepth /= 2.0;
                if (deckInfo.DoubleTransom && plankDepth < 12.inches())
                {
                    Notifications.AddWarning("Gap is too small to use deck transoms in " + level.GetElementAddress());
                    return results.AsEnumerable();
                }

                // These planks run along the runner between the transom and the deck edge. They
                // allow a length from 24 inches under to 6 inches over plankDepth, and use premium
                // stock only.
                var secondPlankArea = new PlankArea(level)
                {
                    PlankLength = plankDepth,
                    PlankType = plankType,
                    Span = deckInfo.BearerLength,
                    EdgeOffsetSides = LayoutPosition.Both,
                    LayoutType = PlankSelection.AllPremium,
                    LengthTol = new IntervalD(-24.inches(), 6.inches())
                };

                // The planks are confined to the bearer range of the opening. A centred gap uses
                // the updated gap bounds. A start-side opening sets EndOffset to bearer length
                // minus OpeningWidth, so with a bearer of 2000 and an opening of 600 the planks
                // stay within the first 600. Otherwise StartOffset is set so they fill the last
                // 600.
                if (isCenteredVerticalNotParallelToRunners && pA.MidGap != null)
                {
                    secondPlankArea.StartOffset = pA.GetUpdatedMidGap().Min;
                    secondPlankArea.EndOffset = deckInfo.BearerLength - pA.GetUpdatedMidGap().Max;
                }
                else if (deckInfo.BearerSide.GetCornerPosition(deckInfo.LadderCorner) == LayoutPosition.Start || deckInfo.BearerSide.OppositeSide().GetCornerPosition(deckInfo.LadderCorner) == LayoutPosition.End)
                {
                    secondPlankArea.EndOffset = deckInfo.BearerLength - deckInfo.OpeningWidth;
                }
                else
                {
                    secondPlankArea.StartOffset = deckInfo.BearerLength - deckInfo.OpeningWidth;
                }

                firstHalfPlankSelection = CalculatePlanks(secondPlankArea, level);
                var mt = firstHalfPlankSelection.GetFirst().Value;

                // A double transom with no fit gets one retry using TwoInch planks 6 inches
                // shorter. The retry is skipped when the type is already TwoInch.
                if (firstHalfPlankSelection.IsNullOrEmpty() && deckInfo.DoubleTransom && plankType != PlankType.TwoInch)
                {
                    secondPlankArea.PlankType = PlankType.TwoInch;
                    plankDepth = plankDepth.Minus(6.inches());
                    secondPlankArea.PlankLength = plankDepth;

                    firstHalfPlankSelection = CalculatePlanks(secondPlankArea, level);
                    mt = firstHalfPlankSelection.GetFirst().Value;
                }

                if (firstHalfPlankSelection.IsNullOrEmpty())
                {
                    Notifications.AddMaterialWarning(plankType.GetDescription(), deckInfo.OpeningWidth, level);
                    return results.AsEnumerable();
                }

                plankType = MaterialHelper.GetPlankType(firstHalfPlankSelection.GetFirst().Value);
                GetPlankEdgeOffset(plankType);

                // For stock lengths, the real material length replaces plankDepth and
                // OpeningLength is rederived. A double transom gives runner minus twice the depth,
                // for example 2400 - 2 × 700 = 1000. A single transom gives runner minus the
                // depth. A single-transom TwoInch layout keeps its OpeningLength.
                if (plankType != PlankType.TwoInch) plankDepth = mt.Length.Result(0);
                if (deckInfo.DoubleTransom)
                {
                    deckInfo.OpeningLength = (deckInfo.RunnerLength - plankDepth * 2);
                }
                else if (plankType != PlankType.TwoInch)
                {
                    deckInfo.OpeningLength = (deckInfo.RunnerLength - plankDepth);
                }

                secondPlankArea.PlankLength = plankDepth;

                var startLine = deckInfo.PlacementLine;
                // When the bearer side holds the ladder corner, the planks sit beyond the opening,
                // so the line is shifted by OpeningLength.
                if (deckInfo.BearerSide.HasCorner(deckInfo.LadderCorner)) startLine = startLine.Offset(-deckInfo.OpeningLength);
                results.AddRange(AddPlankParts(firstHalfPlankSelection, level, startLine, secondPlankArea.PlankLength));

                // The ladder move happens here only if the first pass did not already apply it.
                if (!hasSecondPass)
                {
                    if (isCenteredVerticalNotParallelToRunners && pA.UpdatedMidGap != null)
                    {
                        var ladderTransformation = pA.MidGap.Mid - pA.GetUpdatedMidGap().Mid;
                        //Move Ladders
                        var insideRuns = level.GetInsideLadderRun();
                        if (insideRuns != null && insideRuns.ParentSide.HasValue)
                        {
                            var sideAngle = level.ParentBay.GetSideAngle((LayoutSides) insideRuns.ParentSide);
                            var offsetPoint = Vector3Ext.PolarOffset(Vector3.Zero, ladderTransformation, sideAngle);

                            if (Angles.AreEqual(deckInfo.PlacementLine.XYAngle(), sideAngle, 0.5)) offsetPoint *= -1;
                            MoveCenterLadders(insideRuns, offsetPoint);
                        }
                    }
                }
                // The transom is built from the MidTransom material, linked to the level and
                // registered before its points are set.
                var hMem = Part.CreateHorizontalPart(HorizontalTypes.HorizontalOnDeck, deckInfo.MidTransom);
                hMem.AddRelatedElement(level);
                results.Add(hMem);
                AddItem(hMem);

                // The transom starts where the planks end when the ladder corner is not on the
                // bearer side. A centred gap places it so its middle sits at the gap centre. A
                // runner side without the ladder corner starts it at bearer length minus transom
                // length. The end point is then the transom length back along the bearer angle.
                if (!deckInfo.BearerSide.HasCorner(deckInfo.LadderCorner)) startLine = startLine.Offset(-secondPlankArea.PlankLength);
                hMem.StartPoint = startLine.A;
                if (isCenteredVerticalNotParallelToRunners && pA.MidGap != null)
                    hMem.StartPoint = startLine.PointAtDistance(pA.GetUpdatedMidGap().Mid - hMem.Length.Result(0) / 2.0);
                else if (deckInfo.RunnerSide.GetCornerPosition(deckInfo.LadderCorner) == LayoutPosition.None)
                {
                    hMem.StartPoint = startLine.PointAtDistance(deckInfo.BearerLength - hMem.Length);
                }
                hMem.EndPoint = Vector3Ext.PolarOffset(hMem.StartPoint, -deckInfo.MidTransom.Length.Result(0), deckInfo.BearerAngle);

                // A trap-door transom wider than 12 inches, with the ladder corner not on the
                // bearer side, is flipped end for end. That branch excludes the second transom, so
                // only the else path copies the transom OpeningLength back along the runner angle.
                if (HasTrapDoor(hMem.Material) && !deckInfo.BearerSide.HasCorner(deckInfo.LadderCorner))
                {
                    var tempPoint = hMem.StartPoint;
                    hMem.StartPoint = hMem.EndPoint;
                    hMem.EndPoint = tempPoint;
                }
                else if (deckInfo.DoubleTransom)
                {
                    var secondTransom = Part.CreateHorizontalPart(HorizontalTypes.HorizontalOnDeck, deckInfo.MidTransom);
                    secondTransom.StartPoint = Vector3Ext.PolarOffset(hMem.StartPoint, -deckInfo.OpeningLength, deckInfo.RunnerAngle);
                    secondTransom.EndPoint = Vector3Ext.PolarOffset(hMem.EndPoint, -deckInfo.OpeningLength, deckInfo.RunnerAngle);
                    AddItem(secondTransom);
                    results.Add(secondTransom);
                    secondTransom.AddRelatedElement(level);
                }
            }
            catch (Exception ex)
            {
                Notifications.AddError("Error adding planks to " + level.GetElementAddress(), ex);
            }
            return results;
        }

        private bool HasTrapDoor(Material transomMaterial)
        {
            // A null material compares as not equal through the null-conditional, so it yields
            // false. The width test is only reached for a trap-door material.
            return transomMaterial?.MaterialGroup == MaterialGroup.RockwellTrapDoor && transomMaterial.Width.Result(0) > 12.inches();
        }

        /// <summary>
        /// This layout serves a centred ladder parallel to the runners with no full-size planks. It
        /// lays two end strips of equal depth at both runner ends, a middle strip beside the
        /// opening between them, and one transom at each edge of the middle strip.
        /// </summary>
        private IEnumerable<Part> AddSplitDeckWithDoubleMidTransom(BayLevel level, AccessDeckInfo deckInfo)
        {
            var results = new List<Part>();
            try
            {
                // Without a supplied info object, one is built from the level alone.
                if (deckInfo == null) deckInfo = new AccessDeckInfo(level);
                var plankType = deckInfo.PlankType;
                GetPlankEdgeOffset(plankType, deckInfo.RunnerLength);
                var placementLine = level.GetPlankPlacementLine();

                #region first part of deck

                // Each end strip takes half of the runner length not used by the opening. For
                // example, a runner of 2400 and an opening of 800 give 800 per strip. TwoInch
                // planks lose a further 12 inches when the opening is narrower than two plank
                // widths.
                var plankDepth = (deckInfo.RunnerLength - deckInfo.OpeningLength) / 2.0;
                if (plankType == PlankType.TwoInch && deckInfo.OpeningLength < (SettingsManager.PlankWidth * 2))
                    plankDepth = plankDepth.Minus(12.inches());

                var pA = new PlankArea(level)
                {
                    PlankLength = plankDepth,
                    Span = deckInfo.BearerLength,
                    EdgeOffsetSides = LayoutPosition.Both,
                    PlankType = plankType,
                    LengthTol = GetLengthTolerance(plankType)
                };
                var planks = new Dictionary<double, Material>();
                // End strips under 12 inches cannot carry mid transoms, so a warning is raised and
                // the plain ladder access deck is returned instead.
                if (plankDepth < 12.inches())
                {
                    Notifications.AddWarning("Gap is too small to use mid-transoms in " + level.GetElementAddress());
                    results.AddRange(AddLadderAccessDeck(level, deckInfo));
                    return results.AsEnumerable();
                }

                // For stock plank types, the lookup pairs plank materials against strip depth plus
                // opening length. It keeps the non-null pair whose two lengths sum closest to the
                // runner length, and uses the first material's length as the strip length.
                if (plankType != PlankType.TwoInch)
                {
                    var combinations = MaterialHelper.GetCombinations(MaterialLookup.Planks[plankType], plankDepth + deckInfo.OpeningLength,
                        IntervalD._25mm);
                    if (!combinations.IsNullOrEmpty())
                    {
                        var match = combinations.Where(x => x.Item1 != null && x.Item2 != null).OrderBy(x => Math.Abs((x.Item1.Length.Result(0) + x.Item2.Length.Result(0)) - deckInfo.RunnerLength)).FirstOrDefault();
                        if (match != null)
                        {
                            pA.PlankLength = match.Item1.Length.Result(0);
                            planks = CalculatePlanks(pA, level, true);
                        }
                    }
                }

                // The fallback tolerance allows the strip to be cut down by the larger of 12
                // inches and depth minus 12 inches, and lengthened by 3 inches. For example, a
                // depth of 800 allows about -495 to +76.
                if (planks.IsNullOrEmpty())
                {
                    pA.LengthTol = new IntervalD(-Math.Max(12.inches(), plankDepth.Minus(12.inches())), 3.inches());
                    planks = CalculatePlanks(pA, level, true);
                }

                if (!planks.IsNullOrEmpty())
                {
                    var material = planks.GetFirst().Value;
                    plankType = MaterialHelper.GetPlankType(material);
                    // The same selection is placed twice: once at the placement line and once
                    // shifted by runner length minus depth, giving identical strips at both ends.
                    // OpeningLength becomes the runner length minus both strips.
                    if (plankType != PlankType.TwoInch) plankDepth = material.Length.Result(0);
                    deckInfo.OpeningLength = deckInfo.RunnerLength.Minus(plankDepth * 2);

                    results.AddRange(AddPlankParts(planks, level, placementLine, plankDepth));
                    placementLine = placementLine.Offset(-deckInfo.RunnerLength + plankDepth);
                    results.AddRange(AddPlankParts(planks, level, placementLine, plankDepth));
                }
                else
                {
                    Notifications.AddMaterialWarning(plankType.GetDescription(), pA.PlankLength, level);
                }

                #endregion first part of deck

                #region second part of deck

                // pA.PlankLength keeps the end-strip depth for the offset of the middle strip and
                // transoms below, while plankDepth now tracks the middle strip.
                pA.PlankLength = plankDepth;
                plankDepth = deckInfo.OpeningLength;

                var pB = new PlankArea(level)
                {
                    PlankLength = deckInfo.OpeningLength,
                    Span = deckInfo.BearerLength,
                    EdgeOffsetSides = LayoutPosition.End,
                    PlankType = plankType,
                    LengthTol = GetLengthTolerance(plankType)
                };

                // Here the side of the opening along the bearer is decided from the runner side's
                // corner position, not the bearer side's as in the other layouts.
                if (deckInfo.RunnerSide.GetCornerPosition(deckInfo.LadderCorner) != LayoutPosition.None)
                {
                    pB.StartOffset = deckInfo.OpeningWidth;
                    pB.EdgeOffsetSides = LayoutPosition.Start;
                }
                else
                {
                    pB.EndOffset = deckInfo.OpeningWidth;
                    pB.EdgeOffsetSides = LayoutPosition.End;
                }

                planks = CalculatePlanks(pB, level, true);

                // The line is reset to the level's base line. It is moved past the first end strip
                // only when middle planks are found, so without them the transoms start from the
                // unshifted line.
                placementLine = level.GetPlankPlacementLine();

                if (!planks.IsNullOrEmpty())
                {
                    var material = planks.GetFirst().Value;
                    plankType = MaterialHelper.GetPlankType(material);
                    if (plankType != PlankType.TwoInch) plankDepth = material.Length.Result(0);
                    placementLine = placementLine.Offset(-pA.PlankLength);
                    // OpeningLength is rederived from the middle strip's actual depth.
                    deckInfo.OpeningLength = deckInfo.RunnerLength.Minus(plankDepth);

                    results.AddRange(AddPlankParts(planks, level, placementLine, plankDepth));
                }
                else
                {
                    Notifications.AddMaterialWarning(plankType.GetDescription(), pB.PlankLength, level);
                }

                // The first transom lies on the inner edge of the first end strip, and the second
                // lies pB.PlankLength further along. Both span the full placement line.
                var hMem = Part.CreateHorizontalPart(HorizontalTypes.HorizontalOnDeck, deckInfo.MidTransom);
                hMem.AddRelatedElement(level);
                results.Add(hMem);
                AddItem(hMem);
                hMem.StartPoint = placementLine.A;
                hMem.EndPoint = placementLine.B;

                placementLine = placementLine.Offset(-pB.PlankLength);

                hMem = Part.CreateHorizontalPart(HorizontalTypes.HorizontalOnDeck, deckInfo.MidTransom);
                hMem.AddRelatedElement(level);
                results.Add(hMem);
                AddItem(hMem);
                hMem.StartPoint = placementLine.A;
                hMem.EndPoint = placementLine.B;

                #endregion second part of deck
            }
            catch (Exception ex)
            {
                Notifications.AddError("Error adding planks to " + level.GetElementAddress(), ex);
            }
            return results;
        }

        /// <summary>
        /// This layout places one strip of planks across the whole bearer and a second strip beside
        /// the opening, with a single transom on the line between them.
        /// </summary>
        private IEnumerable<Part> AddSplitDeckWithIntermediateTransom(BayLevel level, AccessDeckInfo deckInfo)
        {
            var results = new List<Part>();
            try
            {
                var plankType = deckInfo.PlankType;
                var plankEdgeOffset = GetPlankEdgeOffset(plankType, deckInfo.RunnerLength);
                var placementLine = level.GetPlankPlacementLine();
                var isCenteredVerticalNotParallelToRunners = deckInfo.IsMiddleLadder && !deckInfo.IsLadderParallelToRunners;

                #region first part of deck

                // The first strip takes the runner length left after the opening, with 12 inches
                // less for TwoInch when the opening is narrower than two plank widths.
                var plankDepth = deckInfo.RunnerLength.Minus(deckInfo.OpeningLength);
                if (plankType == PlankType.TwoInch && deckInfo.OpeningLength < (SettingsManager.PlankWidth * 2))
                    plankDepth = plankDepth.Minus(12.inches());

                var pA = new PlankArea(level)
                {
                    PlankLength = plankDepth,
                    Span = deckInfo.BearerLength,
                    EdgeOffsetSides = LayoutPosition.Both,
                    PlankType = plankType,
                    LengthTol = GetLengthTolerance(plankType)
                };
                var planks = new Dictionary<double, Material>();

                // For stock plank types, the code looks for a plank pair that fills the runner
                // length, using the opening length and a -150 to +300 window. If none fits, it
                // retries with TwoInch planks added to the candidates. The pair's second material
                // fixes the strip type, and its length becomes the strip length, or runner length
                // minus the first material's length when that material has variable length.
                if (plankType != PlankType.TwoInch)
                {
                    var combinations = MaterialHelper.GetCombinations(MaterialLookup.Planks[plankType], deckInfo.RunnerLength,
                        IntervalD._25mm);
                    if (!combinations.IsNullOrEmpty())
                    {
                        var match = MaterialHelper.GetBestCombination(combinations, deckInfo.RunnerLength, deckInfo.OpeningLength,
                                    new IntervalD(-150, 300));

                        if (match == null)
                        {
                            combinations = MaterialHelper.GetCombinations(MaterialLookup.Planks[plankType].Union(MaterialLookup.Planks[PlankType.TwoInch]), deckInfo.RunnerLength,
                                              IntervalD._25mm);

                            match = MaterialHelper.GetBestCombination(combinations, deckInfo.RunnerLength, deckInfo.OpeningLength,
                                    new IntervalD(-150, 300));
                        }

                        if (match != null)
                        {
                            pA.PlankType = MaterialHelper.GetPlankType(match.Item2);
                            pA.PlankLength = MaterialHelper.HasVariableLength(match.Item2) ? deckInfo.RunnerLength - match.Item1.Length.Result(0) : match.Item2.Length.Result(0);
                            planks = CalculatePlanks(pA, level, true);
                        }
                    }
                }

                // With no usable pair, the fallback allows strips 36 inches shorter to 6 inches
                // longer.
                if (planks.IsNullOrEmpty())
                {
                    pA.LengthTol = new IntervalD(-36.inches(), 6.inches());
                    planks = CalculatePlanks(pA, level, true);
                }

                // OpeningLength is what the first strip leaves of the runner. When the bearer side
                // holds the ladder corner, the strip is moved past the opening so it sits at the
                // far end.
                if (!planks.IsNullOrEmpty())
                {
                    var material = planks.GetFirst().Value;
                    plankType = MaterialHelper.GetPlankType(material);
                    if (plankType != PlankType.TwoInch) plankDepth = material.Length.Result(0);
                    deckInfo.OpeningLength = deckInfo.RunnerLength.Minus(plankDepth);
                    if (deckInfo.BearerSide.HasCorner(deckInfo.LadderCorner)) placementLine = placementLine.Offset(-deckInfo.OpeningLength);
                    results.AddRange(AddPlankParts(planks, level, placementLine, plankDepth));
                }

                #endregion first part of deck

                #region second part of deck

                // The second strip fills the opening length with the level's plank type and no
                // layout filter. The 25 mm tolerance applies only to non-TwoInch types, so TwoInch
                // keeps the tolerance used for the first strip.
                pA.PlankLength = deckInfo.OpeningLength;
                if (plankType != PlankType.TwoInch) pA.LengthTol = IntervalD._25mm;
                pA.PlankType = level.PlankType;
                pA.Span = deckInfo.BearerLength;
                pA.LayoutType = PlankSelection.None;

                // The bearer-direction room for the ladder is cut with the same mid-gap,
                // start-offset or end-offset rules as the ladder access deck.
                if (isCenteredVerticalNotParallelToRunners)
                    pA.SetMidGap(deckInfo.OpeningWidth);
                else if (deckInfo.BearerSide.GetCornerPosition(deckInfo.LadderCorner) == LayoutPosition.Start || deckInfo.BearerSide.OppositeSide().GetCornerPosition(deckInfo.LadderCorner) == LayoutPosition.End)
                {
                    pA.StartOffset = deckInfo.OpeningWidth;
                    pA.EdgeOffsetSides = LayoutPosition.Start;
                }
                else
                {
                    pA.EndOffset = deckInfo.OpeningWidth;
                    pA.EdgeOffsetSides = LayoutPosition.End;
                }

                planks = CalculatePlanks(pA, level, true);
                if (!planks.IsNullOrEmpty())
                {
                    var material = planks.GetFirst().Value;
                    plankType = MaterialHelper.GetPlankType(material);
                    plankEdgeOffset = GetPlankEdgeOffset(plankType);

                    // TwoInch and RCBS planks are laid at the opening length, while other types
                    // use their material length.
                    if (plankType == PlankType.TwoInch || plankType == PlankType.RCBS)
                        plankDepth = deckInfo.OpeningLength;
                    else plankDepth = material.Length.Result(0);

                    // The remaining opening width is the bearer length minus the planks' widths
                    // and the edge offset, with the offset counted twice for a centred ladder. For
                    // example, 2000 - 1200 - 2 × 50 = 700.
                    deckInfo.OpeningWidth = deckInfo.BearerLength.Minus(planks.Values.Where(x => x != null).Sum(x => x.Width.Result(0))).Minus(plankEdgeOffset * (deckInfo.IsMiddleLadder ? 2 : 1));

                    // The second strip starts at the base line when the bearer side holds the
                    // ladder corner. Otherwise it starts after the first strip's depth.
                    if (deckInfo.BearerSide.HasCorner(deckInfo.LadderCorner)) placementLine = deckInfo.PlacementLine;
                    else
                    {
                        placementLine = deckInfo.PlacementLine.Offset(-deckInfo.RunnerLength.Minus(deckInfo.OpeningLength));
                    }

                    results.AddRange(AddPlankParts(planks, level, placementLine, plankDepth));
                    if (isCenteredVerticalNotParallelToRunners && pA.UpdatedMidGap != null)
                    {
                        var ladderTransformation = pA.MidGap.Mid - pA.UpdatedMidGap.Mid;

                        //Move Ladders
                        var insideRuns = level.GetInsideLadderRun();
                        if (insideRuns != null && insideRuns.ParentSide.HasValue)
                        {
                            var sideAngle = level.ParentBay.GetSideAngle((LayoutSides) insideRuns.ParentSide);
                            var offsetPoint = Vector3Ext.PolarOffset(Vector3.Zero, ladderTransformation, sideAngle);

                            if (Angles.AreEqual(deckInfo.PlacementLine.XYAngle(), sideAngle, 0.5)) offsetPoint *= -1;
                            MoveCenterLadders(insideRuns, offsetPoint);
                        }
                    }
                }

                // The transom sits on the boundary between the two strips: OpeningLength in when
                // the bearer side holds the ladder corner, otherwise runner minus OpeningLength
                // in.
                var hMem = Part.CreateHorizontalPart(HorizontalTypes.HorizontalOnDeck, deckInfo.MidTransom);
                hMem.AddRelatedElement(level);
                results.Add(hMem);
                AddItem(hMem);

                if (deckInfo.BearerSide.HasCorner(deckInfo.LadderCorner))
                    placementLine = deckInfo.PlacementLine.Offset(-deckInfo.OpeningLength);
                else
                    placementLine = deckInfo.PlacementLine.Offset(-deckInfo.RunnerLength.Minus(deckInfo.OpeningLength));

                hMem.StartPoint = placementLine.A;
                hMem.EndPoint = placementLine.B;

                #endregion second part of deck
            }
            catch (Exception ex)
            {
                Notifications.AddError("Error adding planks to " + level.GetElementAddress(), ex);
            }
            return results;
        }

        private IEnumerable<Part> AddHatchTypeAccessDeck(BayLevel level, AccessDeckInfo deckInfo)
        {
            var results = new List<Part>();
            try
            {
                // Without a supplied info object, one is built from the level alone. A zero-length
                // placement line means there is nowhere to lay the deck.
                if (deckInfo == null) deckInfo = new AccessDeckInfo(level);
                if (deckInfo.PlacementLine.IsZero(0.01)) return results.AsEnumerable();

                // A hatch cannot sit on a side the planks run to, so with the current plank
                // direction this falls back to the plain ladder access deck.
                if (level.GetRunnerSides().ToList().Contains(deckInfo.LadderBaySide))
                {
                    Notifications.AddWarning("Unable to use access deck with current plank direction in " + level.GetElementAddress());
                    AddLadderAccessDeck(level, deckInfo);
                    return results.AsEnumerable();
                }

                double opening = 0;
                // Offset-ladder hatches are allowed only when the first inside run uses Aluminum18
                // ladders.
                var allowOffsetLadder = level.GetInsideLadderRuns().GetFirst()?.LadderMaterial == LadderMaterial.Aluminum18;
                var trapDoor = MaterialLookup.GetAccessDeck(deckInfo.RunnerLength,
                    deckInfo.PlankType, IntervalD._1in,
                    allowOffsetLadder);
                // The hatch must match the runner length within one inch and be within 12 inches
                // of the expected opening width. Otherwise a material warning is raised and the
                // plain ladder access deck is used.
                if (trapDoor == null || !trapDoor.WidthEquals(deckInfo.OpeningWidth, 12.inches()))
                {
                    Notifications.AddMaterialWarning("hatch deck", deckInfo.RunnerLength, level);
                    AddLadderAccessDeck(level, deckInfo);
                    return results.AsEnumerable();
                }

                var edgeOffset = GetPlankEdgeOffset(MaterialHelper.GetPlankType(trapDoor));

                // The opening is the hatch width plus the edge offset, and `opening` is the
                // hatch's offset along the placement line. A centred ladder is centred on the
                // bearer. A start-corner ladder starts at the edge offset. Any other ladder sits
                // flush at the end. For example, a bearer of 2000 and a 600 hatch with a 50 offset
                // give 650, centred at 675.
                deckInfo.OpeningWidth = trapDoor.Width.Result(0) + edgeOffset;
                if (deckInfo.IsMiddleLadder)
                {
                    opening = (deckInfo.BearerLength - deckInfo.OpeningWidth) / 2.0;
                }
                else if (deckInfo.BearerSide.GetCornerPosition(deckInfo.LadderCorner) == LayoutPosition.Start || deckInfo.BearerSide.OppositeSide().GetCornerPosition(deckInfo.LadderCorner) == LayoutPosition.End)
                {
                    opening = edgeOffset;
                }
                else
                {
                    opening = deckInfo.BearerLength - deckInfo.OpeningWidth;
                }

                // The hatch is placed as a single-entry plank map, and without a length argument
                // it takes its own material length.
                var usePlanks = AddPlankParts(new Dictionary<double, Material>()
                {
                    {opening, trapDoor}
                }, level, deckInfo.PlacementLine);
                results.AddRange(usePlanks);
                var plank = usePlanks.GetFirst();

                // When the hatch material reports the Ladder option, the horizontal-tube parts of
                // the ladder run that starts below this level are deleted and removed from the
                // assembly. Aluminum18 runs are left alone.
                if (trapDoor.HasOptionValue("Ladder", false))
                {
                    var insideRuns = level.GetInsideLadderRun();
                    if (insideRuns?.LadderMaterial != LadderMaterial.Aluminum18)
                    {
                        var ladRun = level.GetInsideLadderRuns().GetFirst(x => x.StartLevelIndex < level.Index);
                        if (ladRun != null)
                        {
                            var parts = Assembly.Parts
                                .Where(x => x.PartClass == PartGroups.HorizontalTubes)
                                .Where(x => x.RelatedItems.Any(b => b.id == ladRun.Id)).ToList();

                            if (!parts.IsNullOrEmpty()) Notifications.AddInformation("Access deck with built-in ladders found. Removing extra ladder(s) under deck...");
                            foreach (var p in parts)
                            {
                                p.Delete();
                                Assembly.Parts.RemoveItem(p);
                            }
                        }
                    }
                }
                // The surrounding planks run the runner length and leave a mid gap exactly the
                // hatch's width, since GapSizeTol is zero. The gap's position may move by about an
                // inch.
                var pA = new PlankArea(deckInfo.RunnerLength, deckInfo.BearerLength, deckInfo.PlankType);
                if (!deckInfo.IsMiddleLadder) pA.EdgeOffsetSides = deckInfo.LadderPlacementSide == LayoutPosition.Start ? LayoutPosition.Start : LayoutPosition.End;
                pA.PlankType = deckInfo.PlankType;
                pA.LengthTol = GetLengthTolerance(deckInfo.PlankType);
                pA.MidGap = new IntervalD(opening, opening + deckInfo.OpeningWidth);
                pA.GapSizeTol = IntervalD.Zero;
                pA.GapPositionTol = IntervalD._1in;

                // When the hatch sits within twice the edge offset of the start, the gap is
                // anchored at 0 with the hatch's width. For example, with an offset of 50, an
                // opening of 50 is under 100.
                if (plank != null && opening < edgeOffset * 2)
                {
                    //Lengthen Opening when near edges
                    pA.MidGap = new IntervalD(0, plank.Width);
                }

                var planks = CalculatePlanks(pA, level, true);
                if (!planks.IsNullOrEmpty())
                {
                    deckInfo.PlankType = MaterialHelper.GetPlankType(planks.Select(x => x.Value).FilterNulls().FirstOrDefault());

                    if (deckInfo.IsMiddleLadder)
                    {
                        results.AddRange(AddPlankParts(planks, level, deckInfo.PlacementLine, deckInfo.RunnerLength));
                        // For a centred hatch, the updated gap centre minus half the hatch width
                        // gives the new hatch start. The hatch is moved there only when that
                        // differs from the original offset by more than 25. PointAt takes this as
                        // a fraction of the bearer length.
                        var openingChange = pA.GetUpdatedMidGap().Mid - plank.Width.Result(0.0) / 2;
                        if (!Eq(openingChange, opening, 25.0)) plank.MoveTo(deckInfo.PlacementLine.PointAt(openingChange / deckInfo.BearerLength));
                    }
                    else results.AddRange(AddPlankParts(planks, level, deckInfo.PlacementLine, deckInfo.RunnerLength));
                }

                // When the ladder corner lies on the bearer side, the hatch is turned around. Its
                // start moves to the far end of its current segment, offset by its width at right
                // angles, and its end is set RealLength back along the reversed direction.
                if (plank != null && deckInfo.BearerSide.GetCornerPosition(deckInfo.LadderCorner) != LayoutPosition.None)
                {
                    var segment = plank.GetSegment();
                    plank.StartPoint = Vector3Ext.PolarOffset(segment.B, plank.Width,
                        (double)segment.XYAngle() + Math.PI / 2);

                    plank.EndPoint = Vector3Ext.PolarOffset(plank.StartPoint, plank.RealLength,
                        segment.XYAngle() + Math.PI);
                }
            }
            catch (Exception ex)
            {
                Notifications.AddError("Error adding planks to " + level.GetElementAddress(), ex);
            }
            return results;
        }

        /// <summary>
        /// Adds planking to a level that does not scale any material substitutions.
        /// </summary>
        /// <param name="level">The affected bay level</param>
        public IEnumerable<Part> AddStraightDeck(BayLevel level)
        {
            try
            {
                // The whole level is one plank area of runner length by bearer length using the
                // level's plank type.
                var plankArea = new PlankArea(level.GetRunnerLength(), level.GetBearerLength(), level.PlankType);
                var placementLine = level.GetPlankPlacementLine();

                if (placementLine.IsZero(0.01)) return Enumerable.Empty<Part>();
                // Too narrow a span only raises a warning here, and CalculatePlanks then returns
                // no planks for the same span test.
                if (plankArea.Span < MaterialLookup.MinPlankWidths.GetValueOrDefault(plankArea.PlankType, SettingsManager.PlankWidth))
                {
                    Notifications.AddWarning("Unable to add platform at " + level.GetElementAddress());
                }
                var selectPlanks = CalculatePlanks(plankArea, level);
                if (!selectPlanks.IsNullOrEmpty())
                {
                    // Planks are laid at the runner length, not their material length.
                    return AddPlankParts(selectPlanks, level, placementLine, level.GetRunnerLength());
                }
            }
            catch (Exception ex)
            {
                Notifications.AddError("Error adding planks to " + level.GetElementAddress(), ex);
            }
            return Enumerable.Empty<Part>();
        }

        public IEnumerable<Part> AddCornerDeck(BayLevel level)
        {
            try
            {
                // The level's bay is taken as a connector bay. The corner side is the first
                // collapsed side, then the first double-leg side, then the shortest side, and a
                // value of 0 means the previous search found none.
                var conBay = level.ParentBay as ConnectorBay;
                var side = conBay.GetCollapsedSides().FirstOrDefault();
                if (side == 0) side = conBay.GetDoubleLegSides().FirstOrDefault();
                if (side == 0) side = conBay.GetShortestSide().Item1;

                var conVerticals = conBay.Verticals.GetSideVerticals(side);

                // The deck is linked to the first vertical of that side, and its edges come from
                // the two base segments beside the side.
                var left = conVerticals.Item1;
                var leftSegment = level.SideSettings.GetBaseSegment(side.LeftSide());
                var rightSegment = level.SideSettings.GetBaseSegment(side.RightSide());

                // referenceSpan is the larger of the shorter neighbour and half the longer one.
                // For example, 1200 and 3000 give max(1200, 1500) = 1500. sizeCompare is 0 when
                // the two lengths differ by less than 100, and otherwise gives which one is
                // longer.
                var referenceTol = new IntervalD(Math.Min(leftSegment.Length, rightSegment.Length), Math.Max(leftSegment.Length, rightSegment.Length));
                var referenceSpan = Math.Max(referenceTol.Min, referenceTol.Max / 2.0);
                var sizeCompare = referenceTol.Length.Is0(100) ? 0 : leftSegment.Length.CompareTo(rightSegment.Length);

                // Candidates must match the bay's corner deck shape. When the parent boiler
                // scaffold has no corner deck type set, every corner deck material is allowed. The
                // following fallbacks relax the filter by shape.
                var possibleMaterials = MaterialLookup[MaterialGroup.BoilerCornerDecks].Where(x => x.CustomOptions.CornerDeckShape == conBay.CornerDeckShape).ToList();

                var parentStructure = conBay.ParentStructure as BoilerScaffold;
                if (parentStructure != null && (parentStructure.DeckingOptions == null || !parentStructure.DeckingOptions.CornerDeckType.HasValue))
                {
                    possibleMaterials = MaterialLookup[MaterialGroup.BoilerCornerDecks].ToList();
                }

                if (possibleMaterials.IsNullOrEmpty() && conBay.CornerDeckShape == CornerDeckShape.Standard) {
                    possibleMaterials = MaterialLookup[MaterialGroup.BoilerCornerDecks].Where(x => x.CustomOptions.CornerDeckShape.HasValue).ToList();
                    if (possibleMaterials.IsNullOrEmpty()) possibleMaterials = MaterialLookup[MaterialGroup.BoilerCornerDecks].ToList();
                }
                if (possibleMaterials.IsNullOrEmpty() && conBay.CornerDeckShape == CornerDeckShape.See) possibleMaterials = MaterialLookup[MaterialGroup.BoilerCornerDecks].Where(x => x.LengthEquals(x.Width.Result(0), 10)).ToList();
                if (possibleMaterials.IsNullOrEmpty() && conBay.CornerDeckShape == CornerDeckShape.SeeNotch) possibleMaterials = MaterialLookup[MaterialGroup.BoilerCornerDecks].Where(x => !x.CustomOptions.CornerDeckShape.HasValue).ToList();

                if (possibleMaterials.IsNullOrEmpty())
                {
                    Notifications.AddMaterialWarning($"{conBay.CornerDeckShape} shape corner deck", null, (IBayElementModel)level);
                    return Enumerable.Empty<Part>();
                }

                // The default pick is the best length match to referenceSpan, without trimming.
                var targetMat = MaterialHelper.GetMaterialByLength(referenceSpan, possibleMaterials, fitType: MaterialFitType.BestFitNoTrim);

                // For the Three shape, or SeeNotch with unequal sides, the code first looks for a
                // material whose length and width are within 150 of the right and left segments.
                // Next it tries near-zero-width materials within 300 of the right length, closest
                // to the left length. Last, it takes a best length fit to the right segment.
                if (sizeCompare != 0 && conBay.CornerDeckShape == CornerDeckShape.SeeNotch || conBay.CornerDeckShape == CornerDeckShape.Three)
                {
                    var sameSizePossibleMaterials = possibleMaterials.Where(x => x.Width.Result(0).Is0(5));
                    targetMat = possibleMaterials.Where(x => x.Width.HasValue).FirstOrDefault(
                                    x => Eq(rightSegment.Length, x.Length.Result(0), 150) && Eq(leftSegment.Length, x.Width.Result(0), 150)) ??
                                sameSizePossibleMaterials.Where(x => x.Width.HasValue).Where(x => Eq(rightSegment.Length, x.Length.Result(0), 300)).OrderBy(x => Math.Abs(leftSegment.Length - x.Width.Result(0)))
                                                         .FirstOrDefault();

                    if (targetMat == null) targetMat = MaterialHelper.GetMaterialByLength(rightSegment.Length, possibleMaterials, fitType: MaterialFitType.BestFitNoTrim);
                }

                if (targetMat != null)
                {
                    // The right segment gives the deck's base edge, the left segment its top edge,
                    // and the point at key 0.5 is the base midpoint of the opposite side. The Z
                    // rotation follows the right segment.
                    var deck = Part.CreatePart(PartGroups.CornerDeck, targetMat);
                    deck.AddRelatedElement(level);
                    deck.AddRelatedElement(left);

                    deck.StartPoint = rightSegment.A;
                    deck.EndPoint = rightSegment.B;

                    deck.TopStartPoint = leftSegment.A;
                    deck.TopEndPoint = leftSegment.B;

                    var centerPoint = level.GetBaseMidPoint(side.OppositeSide());

                    deck.Points[0.5f] = centerPoint;

                    deck.RotationZ = rightSegment.XYAngle();
                    AddItem(deck);
                    return new List<Part>() {deck};
                }
            }
            catch (Exception ex)
            {
                Notifications.AddError("Error adding planks to " + level.GetElementAddress(), ex);
            }
            return Enumerable.Empty<Part>();
        }

        public IEnumerable<Part> AddConnectorBayDeck(BayLevel level)
        {
            var results = new List<Part>();
            try
            {
                // A straight connector bay is planked by AddStraightDeck, whose parts are
                // registered through AddItem, while this method returns an empty sequence.
                if (level.ParentBay.IsStraightBay()) {
                    AddStraightDeck(level);
                    return Enumerable.Empty<Part>();
                }
                // Connector bays use TwoInch planks unless the level is RCBS, matching how
                // GetNumPlanks counts non-straight bays.
                var plankType = level.PlankType == PlankType.RCBS ? level.PlankType : PlankType.TwoInch;
                var runLen = level.GetRunnerLength();
                var bearerLen = level.GetBearerLength();
                var bearerSide = level.GetBearerSide();
                var runnerSide = level.GetRunnerSide();
                var bearingAngle = level.ParentBay.GetSideAngle(runnerSide);
                var barSide = level.ParentBay.GetSideAngle(bearerSide);

                var placementLine = level.GetPlankPlacementLine();
                if (placementLine.IsZero(0.01))
                {
                    return results;
                }

                var plankEdgeOffset = GetPlankEdgeOffset(plankType, runLen);

                // TwoInch and RCBS materials may differ from the runner length by -150 to +1000
                // when the reference plank is looked up.
                var httpLusTol = plankType == PlankType.TwoInch || plankType == PlankType.RCBS ? new IntervalD(-150, 1000) : IntervalD.From(25);

                var materials = MaterialLookup.GetPlankMaterials(plankType, runLen, httpLusTol);

                if (materials.IsNullOrEmpty())
                {
                    Notifications.AddMaterialWarning(plankType.GetDescription(), runLen, level);
                    return results;
                }
                var plank = materials.FirstOrDefault();
                var width = plank.Width.Result() ?? SettingsManager.PlankWidth.Result(0);
                plankEdgeOffset = GetPlankEdgeOffset(plankType, plank.Length.Result(0));
                // The plank count fills the bearer less two edge offsets, rounding up when within
                // 0.1 of a plank, with a minimum of 1. The offset is then recomputed to centre the
                // planks. For example, (1500 - 100) / 225 + 0.1 gives 6, and the new offset is
                // (1500 - 1350) / 2 = 75.
                var numPlanks = ((bearerLen - (plankEdgeOffset * 2.0)) / width + 0.1).Floor(0.000001);
                if (numPlanks == 0) numPlanks = 1;
                plankEdgeOffset = ((bearerLen - (width * numPlanks)) / 2);

                var settings = level.ParentBay.DeckingOptions;
                // With UseSameSize, one material chosen by runner length is used for every plank.
                // Each plank starts on the placement line and ends at the projection of that start
                // onto the opposite bearer side.
                if (settings?.UseSameSize == true)
                {
                    plank = MaterialHelper.GetMaterialByLength(runLen, MaterialLookup.Planks[plankType], MaterialFitType.TrimAllowed);
                    if (plank != null)
                    {
                        var bearerPlacementLine = level.SideSettings.GetBaseSegment(bearerSide.OppositeSide());
                        for (var i = 0; i < numPlanks; i++)
                        {
                            var part = Part.CreatePart(PartGroups.LoadingDeckPlank, plank);
                            part.AddRelatedElement(level);
                            part.CustomOptions.PlankType = plankType;
                            var offset = (i * width + plankEdgeOffset) / placementLine.Length;
                            part.StartPoint = placementLine.PointAt(offset);
                            part.EndPoint = bearerPlacementLine.Project(part.StartPoint);
                            AddItem(part);
                        }
                    }
                }
                else
                {
                    // Each plank's material is sized by the distance across the bay measured at
                    // the plank's centreline, because a non-straight bay tapers. The part is then
                    // placed at its leading edge. Opposite sides run in opposite directions, so
                    // one point uses 1 - offset. For example, a bearer of 1500 with an offset of
                    // 75 and width 225 measures the first plank at 0.2 and places it at 0.05.
                    for (var i = 0; i < numPlanks; i++)
                    {
                        var offset = (plankEdgeOffset + (i + 0.5) * width) / bearerLen;
                        var point2 = level.GetBasePointAt(bearerSide, 1 - offset);
                        var point1 = level.GetBasePointAt(bearerSide.OppositeSide(), offset);
                        runLen = point1.DistanceTo(point2);

                        offset = (plankEdgeOffset + (i + 0) * width) / bearerLen;
                        point2 = level.GetBasePointAt(bearerSide, 1 - offset);
                        point1 = level.GetBasePointAt(bearerSide.OppositeSide(), offset);

                        plank = MaterialHelper.GetMaterialByLength(runLen, MaterialLookup.Planks[plankType],
                            MaterialFitType.TrimAllowed);
                        if (plank != null)
                        {
                            var part = Part.CreatePart(PartGroups.LoadingDeckPlank, plank);
                            part.CustomOptions.PlankType = plankType;
                            part.AddRelatedElement(level);
                            part.StartPoint = point1;
                            part.EndPoint = point2;
                            AddItem(part);
                            results.Add(part);
                        }
                        else
                        {
                            Notifications.AddMaterialWarning(plankType.GetDescription(), runLen, level);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Notifications.AddError("Error adding planks to " + level.GetElementAddress(), ex);
            }
            return results;
        }

        /// <summary>
        /// Finds planks that fit within the available space given a set of requirements.
        /// </summary>
        /// <param name="plankArea">A <see cref="PlankArea"/> populated with options.</param>
        public Dictionary<double, Material> CalculatePlanks(PlankArea plankArea, IBayElementModel level, bool woodPlanksSubs = true)
        {
            // Keys are offsets along the placement line, and a null value marks where a split gap
            // begins.
            var results = new Dictionary<double, Material>();
            // Invalid areas, and spans narrower than the minimum width for the plank type, return
            // an empty map.
            if (plankArea.Validate().Failed) return results;
            if (plankArea.Span < MaterialLookup.MinPlankWidths.GetValueOrDefault(plankArea.PlankType, SettingsManager.PlankWidth)) return results;

            // This edge offset comes from the type and length, and is replaced below once the
            // candidate materials are known.
            plankArea.EdgeOffset = GetPlankEdgeOffset(plankArea.PlankType, plankArea.PlankLength);
            // The lookup uses the length passed through Fix(4), the area's tolerance and its
            // layout filter. On failure it retries without the layout filter. Where substitution
            // is allowed, it then tries wood planks, and finally wood planks that may overhang up
            // to 2 ft.
            var availPlanks = MaterialLookup.GetPlankMaterials(plankArea.PlankType, plankArea.PlankLength.Fix(4), plankArea.LengthTol, plankArea.LayoutType).ToList();
            if (availPlanks.IsNullOrEmpty())
            {
                Notifications.AddMaterialWarning(plankArea.PlankType.GetDescription(), plankArea.PlankLength, level, "Application will attempt to use wood planks instead");
                availPlanks = MaterialLookup.GetPlankMaterials(plankArea.PlankType, plankArea.PlankLength, plankArea.LengthTol).ToList();

                //Emergency measures to handle Premium Platform Planks
                if (availPlanks.IsNullOrEmpty() & woodPlanksSubs)
                {
                    availPlanks = MaterialLookup.GetWoodPlanks(plankArea.PlankLength.Fix(4)).ToList();
                    if (availPlanks.IsNullOrEmpty())
                    {
                        Notifications.AddMaterialWarning("wood planks", plankArea.PlankLength, level, "Unable to find wood plank replacement.");
                        availPlanks = MaterialLookup.GetWoodPlanks(plankArea.PlankLength, maxOverhang: (FxValue)"2 ft").ToList();
                    }
                }
            }
            if (availPlanks.IsNullOrEmpty())
            {
                Notifications.AddMaterialWarning(plankArea.PlankType.GetDescription(), plankArea.PlankLength, level);
                return results;
            }
            // When candidates have different lengths, only those nearest the wanted length are
            // kept. For example, for 2400 with stock of 2400 and 3000, only the 2400 stock
            // remains. These are then ordered by priority and widest first, or widest first for
            // FillWidthStockOnly.
            if (availPlanks.GroupBy(x => x.Length).Count() > 1) availPlanks = availPlanks.GroupBy(x => Math.Abs(Math.Abs(x.Length.Result(0) - plankArea.PlankLength).Fix(1))).OrderBy(x => x.Key).FirstOrDefault().ToList();
            availPlanks = availPlanks.OrderBy(x => x.ActivePriority).ThenByDescending(x => x.Width.Result(0)).ToList();
            if (plankArea.LayoutType == PlankSelection.FillWidthStockOnly) availPlanks = availPlanks.OrderByDescending(x => x.Width.Result(0)).ThenBy(x => x.ActivePriority).ToList();

            // The edge offset becomes the largest StartOffset formula among the candidates,
            // keeping the earlier value when none defines one.
            plankArea.EdgeOffset = GetPlankEdgeOffset(availPlanks, plankArea.EdgeOffset);

            //Code that shifts when the minimum width plank doesn't fit

            var start = plankArea.StartOffset;
            var end = plankArea.EndOffset;

            var minPlankWidth = availPlanks.Where(x => x.Width.HasValue).Min(x => x.Width.Result(0));
            start = plankArea.StartOffset;
            // When neither side of a split fits even the narrowest plank, a single narrowest plank
            // is centred on the span if it fits. For example, a span of 300 with a 225 plank
            // starts at 37.5. Otherwise the map is returned empty.
            if (Math.Max(plankArea.Span1, plankArea.Span2) < minPlankWidth)
            {
                if (plankArea.Span > minPlankWidth)
                {
                    start = (plankArea.Span - minPlankWidth) / 2.0;
                    results.Add(start.Fix(8), availPlanks.FirstOrDefault(x => x.Width.Result(0).Eq(minPlankWidth, 25)));
                }
                return results;
            }
            // For a split layout, the gap position tolerance is widened by half the gap size
            // tolerance and never drops below 50 either way.
            if (plankArea.SplitPlanks)
            {
                var minGapPosTolerance = Max(-plankArea.GapPositionTol.Min + (plankArea.GapSizeTol.Max / 2), 50.0);
                var maxGapPosTolerance = Max(plankArea.GapPositionTol.Max - (plankArea.GapSizeTol.Min / 2), 50.0);
                var targetLength = plankArea.Span1;
                var firstHalfPlanks = FindBestCombination(availPlanks, targetLength, new IntervalD(-minGapPosTolerance, maxGapPosTolerance));
                // The first half is reversed before being laid from the start, so the order of the
                // chosen widths is flipped across the span.
                firstHalfPlanks.Reverse();
                var firstHalfPlankLength = firstHalfPlanks.Sum(x => x.Width.Result(0));
                // Any shortfall of the first half is carried into the second half's target. For
                // example, if Span1 is 900 and 675 is chosen, the second target is Span2 + 225.
                targetLength = plankArea.Span2 + (targetLength - firstHalfPlankLength);
                var secondHalfPlanks = FindBestCombination(availPlanks, targetLength, new IntervalD(-minGapPosTolerance, maxGapPosTolerance));
                var secondHalfPlankLength = secondHalfPlanks.Sum(x => x.Width.Result(0));
                // The real gap runs from the end of the first half to the start of the second.
                // UpdatedMidGap is set only when its centre is more than 50 from the requested
                // one, and callers use that to move ladders.
                var currentGapPostion = new IntervalD(start + firstHalfPlankLength, plankArea.Span - end - secondHalfPlankLength);
                if (!Eq(currentGapPostion.Mid, plankArea.MidGap.Mid, 50.0)) plankArea.UpdatedMidGap = currentGapPostion;

                foreach (var pl in firstHalfPlanks)
                {
                    results.Add(start.Fix(8), pl);
                    start += pl.Width.Result(0);
                }
                // The null entry marks the gap start. AddPlankParts skips null values, so it
                // creates no part.
                results.Add(start.Fix(8), null);
                // The second half is laid flush against the span's end, less the end offset.
                start = plankArea.Span - secondHalfPlankLength - end;//Added End Offset
                foreach (var pl in secondHalfPlanks)
                {
                    results.Add(start.Fix(8), pl);
                    start += pl.Width.Result(0);
                }
            }
            else
            {
                var bearingDistance = plankArea.GetBearingDistance();
                // For a single run, the chosen widths must land between 50 under and 25 over the
                // bearing distance.
                var selectedPlanks = FindBestCombination(availPlanks, bearingDistance, new IntervalD(-50.0, 25.0));
                var selectWidth = selectedPlanks.Sum(x => x.Width.Result(0)); //Using result is ok because this calculation is done in MM.
                var spaceAvail = bearingDistance - selectWidth;
                // The spare space is shared between and around the planks but capped at 25 when
                // either end offset exceeds 250, and at 10 otherwise. For example, 100 spare over
                // three planks gives 25, capped to 10.
                var gap = spaceAvail / (selectedPlanks.Count + 1);
                if (Max(plankArea.StartOffset, plankArea.EndOffset) > 250.0) gap = Min(gap, 25.0);
                else gap = Min(gap, 10.0);

                // With no gap and both edges offset, the run is centred. With the end edge offset,
                // it is flush with the end offset. Before a gap with Span2 zero, it ends 10 short
                // of the gap. With Span1 zero, it starts at the gap's end. In any other case it
                // starts at StartOffset.
                if (plankArea.MidGap == null && plankArea.EdgeOffsetSides == LayoutPosition.Both)
                {
                    //Center Planks with gaps
                    start = plankArea.StartOffset + (bearingDistance - selectWidth - (gap * (selectedPlanks.Count - 1))) / 2;
                }
                else if (plankArea.MidGap == null && plankArea.EdgeOffsetSides == LayoutPosition.End)
                {
                    start = plankArea.Span - plankArea.EndOffset - selectWidth;
                }
                else if (plankArea.MidGap?.Min > selectWidth && plankArea.Span2 == 0)
                {
                    start = plankArea.MidGap.Min - selectWidth - 10.0;
                }
                else if (plankArea.Span1 == 0)
                {
                    start = plankArea.MidGap.Max;
                }

                foreach (var p in selectedPlanks)
                {
                    results.Add(start.Fix(8), p);
                    start = start + p.Width.Result(0) + gap;
                }
            }

            return results;
        }
        /// <summary>
        /// Gets the number of planks based on a bays level configuration.
        /// </summary>
        /// <returns>An <see cref="int"/> representing the numer of planks in a <see cref="BayLevel"/>.</returns>
        public static int GetNumPlanks(Bay bay)
        {
            // The count comes from the top planked level, or from the top level when none is
            // planked.
            return GetNumPlanks(bay.Levels.GetTopPlankedLevel() ?? bay.Levels.TopLevel);
        }
        /// <summary>
        /// Gets the number of planks based on a bay's level configuration.
        /// </summary>
        /// <param name="level">A <see cref="BayLevel"/> to use as a reference.</param>
        /// <returns>An <see cref="int"/> representing the numer of planks in a <see cref="BayLevel"/>.</returns>
        public static int GetNumPlanks(BayLevel level)
        {
            var plankType = level.PlankType;
            // Non-straight bays are counted with TwoInch planks unless RCBS, matching
            // AddConnectorBayDeck.
            if (level.ParentBay != null && !level.ParentBay.IsStraightBay() && plankType != PlankType.RCBS) plankType = PlankType.TwoInch;
            return GetNumPlanks(level.GetRunnerLength(), level.GetBearerLength(), plankType);
        }
        /// <summary>
        /// Gets the number of planks based on a level configuration.
        /// </summary>
        /// <returns>An <see cref="int"/> representing the numer of planks in a set of bay rule params.</returns>
        public static int GetNumPlanks(double length, double span, PlankType plankType)
        {
            // The first estimate is the span less two edge offsets, plus 25, divided by the
            // setting's plank width and floored. For example, (1400 + 25) / 225 gives 6. When
            // stock of that type and length exists, the count of FindBestCombination's selection
            // replaces the estimate.
            var plankEdgeOffset = SettingsManager.GetPlankEdgeOffset(plankType);
            span -= plankEdgeOffset * 2;
            var plankWidth = (double) SettingsManager.PlankWidth;
            var numPlanks = ((span + 25.0) / plankWidth).Floor(0.000001);

            if (!DbContextManager.Default.MaterialLookup.Planks[plankType].IsNullOrEmpty())
            {
                var materials = DbContextManager.Default.MaterialLookup.GetPlankMaterials(plankType, length).ToList();
                if (materials.Any())
                {
                    numPlanks = FindBestCombination(materials, span, IntervalD.From(25)).Count();
                }
            }

            return numPlanks;
        }

        /// <summary>
        /// Used to find planks that will fit within a different length.
        /// </summary>
        private static IEnumerable<Tuple<Material, Material>> GetCombinations(IEnumerable<Material> materials, double targetSum, IntervalD tol)
        {
            // The widest material is paired with every material, itself included, whose combined
            // width meets the target within tol. When it is too wide to pair but no wider than
            // target plus tol.Max, it is listed alone with a null partner. The search then
            // recurses on the rest.
            var results = new List<Tuple<Material, Material>>();
            // Materials of width 1 or less are dropped. For example, widths 300, 225 and 150 with
            // a target of 450 and ±25 give the pairs (300, 150) and (225, 225).
            materials = materials.Where(x => x.Width.Result(0) > 1).OrderByDescending(x => x.Width.Result(0));
            var first = materials.FirstOrDefault();

            if (first.Width.Result(0) <= targetSum)
            {
                var combinations = materials.Where(x => (x.Width.Result(0) + first.Width.Result(0)).Eq(targetSum, tol)).Select(x =>
                    new Tuple<Material, Material>(first, x));

                if (!combinations.IsNullOrEmpty()) results.AddRange(combinations);
            }
            else if (first.Width.Result(0) <= (targetSum + tol.Max))
                results.Add(new Tuple<Material, Material>(first, null));

            if (materials.Count() >= 2) results.AddRange(GetCombinations(materials.Skip(1), targetSum, tol));

            return results;
        }

        private void MoveCenterLadders(LadderRun ladRun, Vector3 translation)
        {
            // Nothing moves without an assembly or a ladder run, or when the translation is
            // effectively zero.
            if (Assembly == null || ladRun == null || translation.IsZero(0.0001)) return;
            var allParts = new List<Part>();

            //There is currently no other way to determine which LadderRun a part is a part of.
            foreach (var p in Assembly.Parts.Where(x => x.RelatedItems.Any(y => y.id == ladRun.Id)))
            {
                // Parts are linked to the run only through their related-item id. Horizontal tubes
                // are left in place, and only the other parts of the run are translated.
                if (!p.IsHorizontalTube()) allParts.Add(p);
            }

            // The matching parts are gathered into a list before any is translated, so the query
            // is fully run before parts change.
            foreach (var p in allParts)
            {
                p.Translate(translation);
            }
        }

        public IEnumerable<Part> AddPlankParts(Dictionary<double, Material> planks, BayLevel level, Segment3 placementLine, double? plankLength = null)
        {
            var partList = new List<Part>();
            var angle = placementLine.XYAngle() + (Math.PI / 2); // into the bay: its sides run clockwise, the placement line against them

            // Null values are gap markers from split layouts and produce no part.
            foreach (var plank in planks.Where(x => x.Value != null))
            {
                var part = Part.CreatePart(PartGroups.LoadingDeckPlank, plank.Value);
                part.CustomOptions.PlankType = MaterialHelper.GetPlankType(plank.Value);

                part.AddRelatedElement(level);
                // The map key is a distance along the line and is divided by the line length to
                // get PointAt's fraction. For example, 450 on a 2000 line gives 0.225. Each plank
                // then extends plankLength, or its own material length, at right angles to the
                // line.
                part.StartPoint = placementLine.PointAt(plank.Key / placementLine.Length);
                part.EndPoint = part.StartPoint.PolarOffset(plankLength ?? plank.Value.Length.Result(0), angle);

                AddItem(part);
                partList.Add(part);
            }
            return partList;
        }

        public static IntervalD GetLengthTolerance(PlankType plType, bool shortPlanks = false)
        {
            // Short planks allow TwoInch 24 inches under and nothing over, and other types 12
            // under to 6 over. Otherwise TwoInch allows 3 under to 24 over, and other types use
            // the one-inch interval.
            if (shortPlanks) return plType == PlankType.TwoInch ? new IntervalD(-24.inches(), 0) : new IntervalD(-12.inches(), 6.inches());
            return plType == PlankType.TwoInch ? new IntervalD(-3.inches(), 24.inches()) : IntervalD._1in;
        }
        /// <summary>
        /// Gets the plank edge offset for a plank type.
        /// </summary>
        /// <param name="plankType">The plank type to look up.</param>
        /// <param name="length">An optional plank length to match.</param>
        /// <returns>A double representing the plank edge offset</returns>
        public double GetPlankEdgeOffset(PlankType plankType = PlankType.Unknown, double? length = null)
        {
            // Unknown and RH fall back to the plank type from settings.
            if (plankType == PlankType.Unknown || plankType == PlankType.RH) plankType = SettingsManager.PlankType;

            var availPlanks = MaterialLookup.Planks[plankType];

            if (!availPlanks.IsNullOrEmpty())
            {
                List<Material> lowerLengthMatch = null;
                if (length != null)
                {
                    // With a length given, only planks within an inch of it that define a
                    // StartOffset are considered. If none match, every plank of the type that
                    // defines one is used.
                    lowerLengthMatch = MaterialHelper.GetMaterialsByLength(availPlanks, length.Value, IntervalD._1in).Where(x => !x.CustomOptions.StartOffset.IsNullOrEmpty()).ToList();
                }

                if (lowerLengthMatch.IsNullOrEmpty())
                    lowerLengthMatch = availPlanks.Where(x => !x.CustomOptions.StartOffset.IsNullOrEmpty()).ToList();

                // The largest offset evaluated in millimetres wins. When no plank yields one, the
                // settings offset for the type is returned.
                var offSet = lowerLengthMatch.Select(x => FormulaEvaluator.Eval(x.CustomOptions.StartOffset, "mm")).FilterNulls().MaxOrDefault();
                if (offSet != null) return (double)offSet.Value.ToFxValue(UnitType.Millimeters);
            }
            return SettingsManager.GetPlankEdgeOffset(plankType);
        }

        public double GetPlankEdgeOffset(IEnumerable<Material> plankMaterials, double? defaultValue = null)
        {
            // An empty material list returns the default, or 0 when there is none.
            if (plankMaterials.IsNullOrEmpty()) return defaultValue.GetValueOrDefault();
            var hikeMaterials = plankMaterials.FilterNulls().Where(x => !x.CustomOptions.StartOffset.IsNullOrEmpty());
            if (!hikeMaterials.IsNullOrEmpty())
            {
                // When any material defines a StartOffset, the largest evaluated value is
                // returned.
                var value = hikeMaterials.Select(x => FormulaEvaluator.Eval(x.CustomOptions.StartOffset, "mm")).MaxOrDefault();
                if (value != null) return value.Value;
            }
            // Otherwise the default is used, or the settings offset for the plank type shared by
            // the most materials, with the last group in the ordering winning ties.
            var plankType = plankMaterials.GroupBy(x => MaterialHelper.GetPlankType(x)).OrderBy(x => x.Count()).LastOrDefault().Key;
            return defaultValue ?? SettingsManager.GetPlankEdgeOffset(plankType);
        }

    }

}
