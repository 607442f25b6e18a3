/*
 * Generates the stair parts of a scaffold design, for single stair bays and for whole stair
 * towers. AddStairMaterials goes through each active stair level of a bay. It picks a stairway
 * material set and places the stairway, stringers, treads, diagonal-brace or guardrail handrails
 * and handrail posts, then turns matching ledgers into stair supports. AddCompactStairMaterials
 * works on a tower: landing planks, landing handrails, a fallback handrail post and landing decks,
 * built through a shared DeckBuilder whose items are copied in at the end. AddStairStepDownBracket
 * places one bracket at the foot of the lowest flight. The _handrailPostAdded flag is set by the
 * per-bay pass and read by the tower pass, so bay stairs must be built first for the tower pass to
 * skip a second post. Failures are caught per level or per tower and reported through
 * Notifications rather than thrown.
 */
using System;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.LegacyData;
using Ixrodor.Exchange.Core.Materials;
using System.Collections.Generic;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Builds parts from the material lists set on its public fields. Results go to the inherited
    /// AddItem and problems to Notifications.
    /// </summary>
    public class StairBuilder : PartFactory
    {
        /// <summary>
        /// Candidate stair material sets. Every GetStairway call in this class searches this list,
        /// so the stairway chosen for a level depends entirely on what the caller loaded here.
        /// </summary>
        public List<StairMaterialSet> StairMaterials;
        /// <summary>
        /// Post material passed to AddAccessVertical. When it is null, each spot that wants a post
        /// raises a "handrail post" material warning instead. AddCompactStairMaterials may
        /// overwrite it with a post found among the access verticals.
        /// </summary>
        public Material HandrailPost;
        /// <summary>
        /// Gap-deck materials that can replace a support ledger under a stairway. If this is null
        /// or empty, a stairway flagged for gap decks falls through to the transom check.
        /// </summary>
        public List<Material> GapDecks;
        /// <summary>
        /// Set true whenever a handrail post is placed, in either method. AddCompactStairMaterials
        /// reads it to skip the landing-deck handrails and the fallback post. Nothing here resets
        /// it, so it stays true for the rest of this builder's life.
        /// </summary>
        private bool _handrailPostAdded = false;
        /// <summary>
        /// Backing field for the lazily created DeckBuilder property.
        /// </summary>
        private DeckBuilder _deckBuilder;

        /// <summary>
        /// Created on first use with this builder's Assembly. The same instance then gathers planks
        /// across calls until AddCompactStairMaterials copies its Items into this factory.
        /// </summary>
        public DeckBuilder DeckBuilder => _deckBuilder ?? (_deckBuilder = new DeckBuilder {Assembly = this.Assembly});

        /// <summary>
        /// Add stairway and stringers to parts list when bay is a stair bay
        /// </summary>
        /// <param name="bay"></param>
        public void AddStairMaterials(Bay bay)
        {
            // Non-stair bays produce no parts at all.
            if (!bay.IsStairBay)
                return;
            // Each active level marked AddStairs carries its own flight of stairs; all other
            // levels are ignored.
            var stairLevels = bay.Levels.ActiveItems().Where(x => x.AddStairs).ToList();

            // determine the tower stringer spacing of the stair bay
            var towerType = bay.StairOptions.StairTowerType ?? DbContextManager.Default.SystemOptions?.StairOptions?.StairTowerType ?? default(StairTowerType);
            // The tower type falls back from the bay options to the system options, then to the
            // enum default. The leg count later suppresses inner guardrails on four-legged towers
            // and limits inner diagonal braces.
            var towerLegs = StairTower.GetStairTowerNumLegs(towerType);

            // Each level runs inside its own try, so an exception on one flight is logged and the
            // remaining levels still get built.
            foreach (var bayLevel in stairLevels)
            {
                try
                {
                    // The level's vertical node spacing is the step between handrail rows: row i
                    // sits (i+1) spacings above the stair segment points.
                    var stringerSpacing = bayLevel.NodeSpacing_v;

                    // get the vertical stair height for level
                    var stairHt = bayLevel.GetHeight().ToFxDistance();

                    // get the appropriate stairway material
                    var stairway = bayLevel.StairOptions.GetStairway(StairMaterials, stairHeight: stairHt) ?? 
                                   bay.StairOptions.GetStairway(StairMaterials, stairHeight: stairHt) ??
                                   (bay.ParentStructure as StairTower)?.StairOptions.GetStairway(StairMaterials, stairHeight: stairHt);
                    // The stairway is chosen from the level options first, then the bay, then the
                    // parent stair tower, each searched by the level height; the first non-null
                    // result wins. If none match, the level is skipped with a warning and gets no
                    // stair parts.
                    if (stairway == null)
                    {
                        Notifications.AddMaterialWarning("stairway", bayLevel);
                        continue;
                    }

                    // add the stairway material - treads are added on line below - need the tread before stairway for computations
                    var stairwayPart = Part.CreatePart(PartGroups.Stairway, stairway.Stairway);
                    // One stairway part per flight carries the step count as its quantity.
                    stairwayPart.CustomOptions.Quantity = stairway.NumSteps;
                    // These untrimmed corner segments run the full stair side. The right one sets
                    // the flight's plan angle, which is reused for rotation and for the
                    // perpendicular post offsets.
                    var leftSeg = bayLevel.GetStairLeftSegment();
                    var rightSeg = bayLevel.GetStairRightSegment();
                    var stairwayAngle = rightSeg.XYAngle();

                    // Rest-deck lengths come from the level's left/right override, else the
                    // stairway default, and are 0 when the stairway has no rest deck at that end.
                    // They trim the working segments below and become the rail offsets.
                    double startRestDeck = stairway.HasStartRestDeck ? (bayLevel.StairOptions.LeftRestDeckSize.Result() ?? stairway.StartRestDeckSize) : 0;
                    double endRestDeck = stairway.HasEndRestDeck ? (bayLevel.StairOptions.RightRestDeckSize.Result() ?? stairway.EndRestDeckSize) : 0;

                    // A segment that collapses to a point means the stair corners cannot be found.
                    // The level is skipped before the stairway part is added, so it leaves no
                    // parts.
                    if (leftSeg.IsPoint() || rightSeg.IsPoint())
                    {
                        Notifications.AddWarning($"Cannot locate stair corner points at Level {bayLevel.Index} in Bay {bayLevel.ParentBay.Index}");
                        continue;
                    }

                    // get the segments
                    var workingSeg = bayLevel.GetStairRightSegment(startRestDeck, endRestDeck);
                    // Trimmed copies of the three stair lines, each shortened by the rest decks.
                    // The right one carries the stairway and right stringer, the inner one the
                    // left stringer and tread ends, and the left one the anchors for the landing
                    // ledgers.
                    var innerSeg = bayLevel.GetStairInnerSegment(startRestDeck, endRestDeck);
                    var outerSeg = bayLevel.GetStairLeftSegment(startRestDeck, endRestDeck);

                    // add the stairway material - treads are added on line above - need the tread before stairway for computations
                    stairwayPart.StartPoint = workingSeg.A;
                    // By default the stairway spans only the trimmed run between the rest decks.
                    stairwayPart.EndPoint = workingSeg.B;
                    stairwayPart.RotationZ = stairwayAngle;

                    // if stairway includes rest decks, the resize the requested stairway seg, otherwise include the top and bottom in a layout
                    if (stairway.BuiltinRestDeckSides.HasFlag(LayoutPosition.Start))
                    {
                        // When the stairway material has a rest deck built in at this end, the
                        // part starts at the untrimmed corner instead. The rest deck length is
                        // then recorded as an offset, which keeps the deck inside the part.
                        stairwayPart.StartPoint = rightSeg.A;
                        stairwayPart.CustomOptions.StartOffset = FxValue.CreateDistance(startRestDeck);
                    }
                    if (stairway.BuiltinRestDeckSides.HasFlag(LayoutPosition.End))
                    {
                        stairwayPart.EndPoint = rightSeg.B;
                        stairwayPart.CustomOptions.EndOffset = FxValue.CreateDistance(endRestDeck);
                    }

                    // add relationship to bay level then add the stairway to the assembly
                    stairwayPart.AddRelatedElement(bayLevel);
                    // The stairway is tied to its level before being added, so later lookups by
                    // level, such as the support search at the end of this loop, can find it.
                    AddItem(stairwayPart);

                    // if this is a stair unit (meaning a single part includes treads, stringers, and handrails), create an understair fill part if it has been selected
                    if (stairway.IsStairUnit)
                    {
                        // A stair unit only gets an extra understair fill part when its material
                        // offers the Understair option. That part shares the stairway's start
                        // point and uses the same hide flags as the emptied stairway below.
                        if (stairway.Stairway.HasOptionValue(StairType.Understair.ToString()))
                        {
                            var understairPart = Part.CreatePart(PartGroups.Stairway, stairway.Stairway);
                            understairPart.StartPoint = stairwayPart.StartPoint;
                            understairPart.Visibility = HideFlags.Frame | HideFlags.Hardware | HideFlags.Warnings;
                            understairPart.AddRelatedElement(bayLevel);
                            AddItem(understairPart);
                        }
                    }

                    // Built-up stairways keep the stairway part as a hidden, material-less parent,
                    // and the stringers and treads attached to it stand for the flight. Stair
                    // units and stairways without a left stringer keep their stairway material.
                    if (!stairway.IsStairUnit && stairway.LeftStringer != null)
                    {
                        // remove the stairway part becuase the treads are being added below
                        stairwayPart.Material = null;
                        stairwayPart.Visibility = HideFlags.Frame | HideFlags.Hardware | HideFlags.Warnings;

                        // regular stairways need stringers added
                        var stairStringer = Part.CreatePart(PartGroups.Stringer, stairway.LeftStringer);
                        // The left stringer follows the inner segment and the right one the
                        // working segment, each rotated to its own plan angle.
                        stairStringer.StartPoint = innerSeg.A;
                        stairStringer.EndPoint = innerSeg.B;
                        stairStringer.RotationZ = innerSeg.XYAngle();
                        stairStringer.SetParentPart(stairwayPart);
                        AddItem(stairStringer);

                        if (stairway.RightStringer != null)
                        {
                            stairStringer = Part.CreatePart(PartGroups.Stringer, stairway.RightStringer);
                            stairStringer.StartPoint = stairwayPart.StartPoint;
                            stairStringer.StartPoint = workingSeg.A;
                            stairStringer.EndPoint = workingSeg.B;
                            stairStringer.RotationZ = workingSeg.XYAngle();
                            stairStringer.SetParentPart(stairwayPart);
                            AddItem(stairStringer);
                        }

                        // tread placement between the stringers
                        if (stairway.StairTread != null)
                        {
                            // Treads sit at the middle of each step as fractions of the run. For
                            // example, NumSteps 4 gives stepSize 0.25 and treads at 0.125, 0.375,
                            // 0.625 and 0.875, and the loop stops at 1.125. Each tread spans from
                            // the inner stringer to the working stringer at the same fraction.
                            double stepSize = 1d/stairway.NumSteps;
                            double halfStep = stepSize/2;
                            while (halfStep < 1)
                            {
                                var tread = Part.CreatePart(PartGroups.Tread, stairway.StairTread);
                                tread.StartPoint = innerSeg.PointAt(halfStep);
                                tread.EndPoint = workingSeg.PointAt(halfStep);
                                tread.RotationZ = new Segment3(tread.StartPoint, tread.EndPoint).XYAngle();
                                tread.SetParentPart(stairwayPart);
                                AddItem(tread);
                                halfStep += stepSize;
                            }
                        }
                        else
                        {
                            // Without a tread material the stringers are still placed, and the
                            // warning reports the stair width so a tread of that size can be
                            // supplied.
                            Notifications.AddMaterialWarning("stair tread", stairway.StairWidth.Result(0), bayLevel);
                        }
                    }

                    // add handrails
                    if (bayLevel.StairOutHandrailType == StairHandrailType.Diagonal || bayLevel.StairInHandrailType == StairHandrailType.Diagonal)
                    {
                        // Diagonal handrails are braces whose run is the right side length. With
                        // an in-bay rest deck and a landing deck, both rest decks come off; for
                        // example, 3000 − (700 + 700) gives a 1600 run.
                        double sideLength = bayLevel.GetSideLength(LayoutSides.Right);
                        if (bayLevel.StairOptions.InBayRestDeck != LayoutPosition.None
                            && stairway.LandingDeck != null)
                        {
                            sideLength = sideLength - (startRestDeck + endRestDeck);
                        }
                        // The brace is first looked up by run and rise with a tolerance of 25.
                        // Next comes a face brace whose actual length fits the hypotenuse within
                        // 25 mm; for example, a 1600 run with a 1200 rise needs 2000. Last is the
                        // nearest tube length to the right segment.
                        Material faceBrace = MaterialLookup.GetFaceBrace(sideLength, stairHt, 25);
                        if (faceBrace == null)
                        {
                            faceBrace = MaterialHelper.GetMaterialByActualLength(MaterialLookup.FaceBraces, Calc.Hypotenuse(sideLength, stairHt), IntervalD._25mm);
                            if (faceBrace == null)
                            {
                                faceBrace = MaterialHelper.GetMaterialByLength(rightSeg.Length, MaterialLookup.Tubes, MaterialFitType.Nearest, 25);
                            }
                        }
                        // Without any brace material the `continue` skips everything after this
                        // point for the level, including guardrails and stair supports.
                        if (faceBrace == null)
                        {
                            Notifications.AddMaterialWarning("diagonal brace stair handrail", bayLevel);
                            continue;
                        }

                        // build right handrails by default
                        int numHandrails = bay.StairOptions.NumStairGuardrails ?? 2;
                        var handrailSegLeft = rightSeg.A;
                        var handrailSegRight = rightSeg.B;
                        // An in-bay rest deck always gets two rows, plus landing ledgers and posts
                        // around the rest deck area.
                        if (!stairway.InBayRestDeckSides.Equals(LayoutPosition.None))
                        {
                            numHandrails = 2;
                            // The landing ledger must match the start rest deck within ±25.4. When
                            // a ledger is found, startRestDeck takes its nominal length, which
                            // changes every later offset on this level. A tube fallback leaves
                            // startRestDeck unchanged.
                            var handrailLedger = MaterialHelper.GetMaterialByLength(MaterialLookup.Ledgers, startRestDeck, new IntervalD(-25.4d, 25.4d));
                            if (handrailLedger == null)
                                handrailLedger = MaterialHelper.GetMaterialByLength(MaterialLookup.Tubes, startRestDeck, IntervalD._25mm);
                            else
                                startRestDeck = handrailLedger.Length.Result(0);

                            // The handrail width is the bay side to the right of the stair's
                            // right-hand side. Half of it is used for the mid ledger and the inner
                            // post offsets.
                            var handrailLen = bay.GetSideLength(bayLevel.StairRightHandSide.RightSide());

                            // The mid ledger covers half the handrail width, as a ledger if one
                            // fits within 25 mm, else as a tube. It is skipped when neither
                            // exists.
                            var midLedger = MaterialHelper.GetMaterialByLength(MaterialLookup.Ledgers, handrailLen / 2, IntervalD._25mm)
                                            ?? MaterialHelper.GetMaterialByLength(MaterialLookup.Tubes, handrailLen / 2, IntervalD._25mm);

                            // Brace anchors start at the trimmed working segment ends, not at the
                            // bay corners.
                            var handrailSegLeft0 = workingSeg.A;
                            var handrailSegRight0 = workingSeg.B;
                            // Posts go at both working-segment ends for an outer diagonal. One
                            // more goes a full handrail width sideways (flight angle plus 90°): at
                            // the start on the base level, or at the end on a level below the top,
                            // where it belongs to the next level up. Two more go at half width for
                            // an inner diagonal.
                            if (HandrailPost != null)
                            {
                                _handrailPostAdded = true;
                                if (bayLevel.StairOutHandrailType == StairHandrailType.Diagonal)
                                {
                                    AddAccessVertical(handrailSegLeft0, HandrailPost, bayLevel);
                                    AddAccessVertical(handrailSegRight0, HandrailPost, bayLevel);
                                }
                                if (bayLevel.IsBaseLevel())
                                    AddAccessVertical(handrailSegLeft0.PolarOffset(handrailLen, stairwayAngle + (Math.PI / 2)), HandrailPost, bayLevel);
                                else if (bayLevel.IsBelowTopLevel())
                                    AddAccessVertical(handrailSegRight0.PolarOffset(handrailLen, stairwayAngle + (Math.PI / 2)), HandrailPost, bayLevel.GetNextLevel(1));
                                if (bayLevel.StairInHandrailType == StairHandrailType.Diagonal)
                                {
                                    AddAccessVertical(handrailSegLeft0.PolarOffset(handrailLen / 2, stairwayAngle + (Math.PI / 2)), HandrailPost, bayLevel);
                                    AddAccessVertical(handrailSegRight0.PolarOffset(handrailLen / 2, stairwayAngle + (Math.PI / 2)), HandrailPost, bayLevel);
                                }
                            }
                            else
                            {
                                Notifications.AddMaterialWarning("handrail post");
                            }

                            // Raising the anchors by one spacing here makes row i sit at (i+1)
                            // spacings, matching the offsets used in the branch without rest
                            // decks.
                            handrailSegLeft = handrailSegLeft0.OffsetZ(stringerSpacing);
                            handrailSegRight = handrailSegRight0.OffsetZ(stringerSpacing);

                            // Each row adds an outer brace and, when a landing ledger exists,
                            // ledgers that close the rest deck area at the same height.
                            for (int i = 0; i < numHandrails; i++)
                            {
                                if (bayLevel.StairOutHandrailType == StairHandrailType.Diagonal)
                                {
                                    AddBrace(handrailSegLeft.OffsetZ(i*stringerSpacing),
                                             handrailSegRight.OffsetZ(i*stringerSpacing), 
                                                faceBrace, MaterialLookup.SwivelClamps.FirstOrDefault(), 
                                                bayLevel, LayoutSides.Right);
                                }
                                if (handrailLedger != null)
                                {
                                    if (bayLevel.StairOutHandrailType == StairHandrailType.Diagonal)
                                    {
                                        // A closing ledger on the right-hand side is only added
                                        // where no adjoining level already covers that side. At
                                        // the top end the check uses the next level's planked
                                        // neighbours and is never made on the top level.
                                        if (!bayLevel.GetSidesWithAdjoiningLevels().HasFlag(bayLevel.StairRightHandSide))
                                            AddHorizontal(rightSeg.A.OffsetZ((i + 1)*stringerSpacing), handrailSegLeft.OffsetZ(i * stringerSpacing), handrailLedger, bayLevel, bayLevel.StairRightHandSide, true, false);
                                        if (!bayLevel.IsTopLevel() && !bayLevel.GetNextLevel(1).GetSidesWithAdjoiningPlankedLevels().HasFlag(bayLevel.StairRightHandSide))
                                            AddHorizontal(rightSeg.B.OffsetZ((i + 1) * stringerSpacing), handrailSegRight.OffsetZ(i * stringerSpacing), handrailLedger, bayLevel, bayLevel.StairRightHandSide, true, false);
                                    }
                                    // Ledgers across the ends of the flight run from the left
                                    // corner to the outer segment end, with a mid ledger from
                                    // there to the inner segment. The start end is handled only on
                                    // the base level and the finishing end only below the top
                                    // level.
                                    if (bayLevel.IsBaseLevel() || bayLevel.IsBelowTopLevel())
                                    {
                                        var loc = outerSeg.A.OffsetZ((i + 1) * stringerSpacing);
                                        if (bayLevel.IsBaseLevel())
                                        {
                                            AddHorizontal(leftSeg.A.OffsetZ((i + 1) * stringerSpacing),
                                                          loc, handrailLedger, bayLevel, bayLevel.StairLeftHandSide);
                                            if (midLedger != null)
                                                AddHorizontal(loc, innerSeg.A.OffsetZ((i + 1) * stringerSpacing), midLedger, bayLevel, bayLevel.StairBottomSide);
                                        }

                                        loc = outerSeg.B.OffsetZ((i + 1) * stringerSpacing);
                                        if (bayLevel.IsBelowTopLevel())
                                        {
                                            AddHorizontal(leftSeg.B.OffsetZ((i + 1) * stringerSpacing),
                                                          loc, handrailLedger, bayLevel, bayLevel.StairLeftHandSide);
                                            if (midLedger != null)
                                                AddHorizontal(loc, innerSeg.B.OffsetZ((i + 1) * stringerSpacing), midLedger, bayLevel, bayLevel.StairTopSide);
                                        }
                                    }
                                }
                            }

                            // Inner diagonal rows count from 1, so they sit at 1..n spacings, the
                            // same heights as the outer rows raised earlier.
                            if (bayLevel.StairInHandrailType == StairHandrailType.Diagonal)
                            {
                                for (int i = 1; i <= numHandrails; i++)
                                {
                                    AddBrace(innerSeg.A.OffsetZ(i * stringerSpacing),
                                             innerSeg.B.OffsetZ(i * stringerSpacing),
                                                faceBrace, MaterialLookup.SwivelClamps.FirstOrDefault(),
                                                bayLevel, LayoutSides.Right);
                                }
                            }
                        }
                        else
                        {
                            // Without in-bay rest decks, the outer braces run along the full right
                            // segment at (i+1) spacings.
                            for (int i = 0; i < numHandrails; i++)
                            {
                                if (bayLevel.StairOutHandrailType == StairHandrailType.Diagonal)
                                {
                                    AddBrace(handrailSegLeft.OffsetZ((i + 1)*stringerSpacing),
                                             handrailSegRight.OffsetZ((i + 1)*stringerSpacing), 
                                                faceBrace, MaterialLookup.SwivelClamps.FirstOrDefault(), 
                                                bayLevel, LayoutSides.Right);
                                }
                            }
                            if (bayLevel.StairInHandrailType == StairHandrailType.Diagonal)
                            {
                                // Inner diagonal braces are built for any tower that does not have
                                // four legs, and for FourDoubleWide. Normal stairs use the full
                                // left segment; compact stairs use the line midway between the
                                // left and right corners.
                                if (towerLegs != 4 || towerType == StairTowerType.FourDoubleWide)
                                {
                                    if (!bay.HasCompactStairs)
                                    {
                                        handrailSegLeft = leftSeg.A;
                                        handrailSegRight = leftSeg.B;
                                    }
                                    else
                                    {
                                        handrailSegLeft = Vector3Ext.Mid(leftSeg.A, rightSeg.A);
                                        handrailSegRight = Vector3Ext.Mid(leftSeg.B, rightSeg.B);
                                    }
                                    for (int i = 0; i < numHandrails; i++)
                                    {
                                        AddBrace(handrailSegLeft.OffsetZ((i + 1) * stringerSpacing),
                                                 handrailSegRight.OffsetZ((i + 1) * stringerSpacing),
                                                    faceBrace, MaterialLookup.SwivelClamps.FirstOrDefault(),
                                                    bayLevel, LayoutSides.Left);
                                    }

                                    // in compact towers, the starting point might not exist
                                    if (bay.HasCompactStairs && !MaterialLookup.AccessVerticals.IsNullOrEmpty())
                                    {
                                        // Compact towers place a post at the inner brace start,
                                        // and below the top level at its end on the next level.
                                        // This only happens when access verticals exist at all.
                                        if (HandrailPost != null)
                                        {
                                            _handrailPostAdded = true;
                                            AddAccessVertical(handrailSegLeft, HandrailPost, bayLevel);
                                            if (bayLevel.IsBelowTopLevel())
                                                AddAccessVertical(handrailSegRight, HandrailPost, bayLevel.GetNextLevel(1));
                                        }
                                        else
                                        {
                                            Notifications.AddMaterialWarning("handrail post");
                                        }

                                    }
                                }
                            }
                        }
                    }

                    // add guard outer rail next
                    bool innerGuardrailAdded = false;
                    // The outer side takes a guardrail when its type includes the Guardrail flag
                    // or is exactly ChildSafe. Child-safe asks for the child-safe guardrail and
                    // falls back to the regular outer handrail.
                    if (bayLevel.StairOutHandrailType.HasFlag(StairHandrailType.Guardrail) ||
                        bayLevel.StairOutHandrailType == StairHandrailType.ChildSafe)
                    {
                        Material outerHandrail = bayLevel.StairOutHandrailType != StairHandrailType.ChildSafe ?
                            stairway.OuterHandrail :
                            stairway.ChildSafeGuardrail ?? stairway.OuterHandrail;

                        if (outerHandrail != null)
                        {
                            // if this is a child safe guardrail, notate this for the user
                            if (bayLevel.StairOutHandrailType != StairHandrailType.ChildSafe && outerHandrail.HasOptionValue("ChildSafe"))
                            {
                                // The user is told when a regular guardrail was requested but the
                                // only material available is marked ChildSafe.
                                Notifications.AddWarning(new [] {"Unable to find regular stair guardrails", "An available child-safe guardrail is being used instead."});
                            }

                            // The outer rail spans the untrimmed right segment, and the rest decks
                            // become start and end offsets. Its length is the plan (2D) length, so
                            // the rise of the stair does not count.
                            var outerRail = Part.CreatePart(PartGroups.HandRail, outerHandrail);
                            AddItem(outerRail);
                            outerRail.AddRelatedElement(bayLevel);
                            outerRail.StartPoint = rightSeg.A;
                            outerRail.EndPoint = rightSeg.B;
                            outerRail.CustomOptions.StartOffset = startRestDeck.ToFxDistance();
                            outerRail.CustomOptions.EndOffset = endRestDeck.ToFxDistance();
                            // The inner rail is placed here only for non-compact stairs on towers
                            // that do not have four legs. Other cases are left to the separate
                            // inner-rail block below, which uses innerGuardrailAdded to avoid
                            // placing it twice.
                            outerRail.CustomOptions.Length = rightSeg.To2D().Length.ToFxDistance();

                            // add the guard inner rail
                            if (!bay.HasCompactStairs && towerLegs != 4 && (bayLevel.StairInHandrailType == StairHandrailType.Guardrail || bayLevel.StairInHandrailType == StairHandrailType.ChildSafe))
                            {
                                // The inner rail prefers the inner handrail, falling back to the
                                // outer one. Child-safe swaps in the child-safe guardrail unless
                                // the material already is one. The level just below the top level
                                // uses the extended top handrail when the stairway has one.
                                outerHandrail = stairway.InnerHandrail ?? outerHandrail; // insert a fallback to outerHandrail if innerHandrail is not found
                                if (bayLevel.StairInHandrailType == StairHandrailType.ChildSafe)
                                {
                                    if (!outerHandrail.HasOptionValue("ChildSafe"))
                                        outerHandrail = stairway.ChildSafeGuardrail ?? outerHandrail;
                                }
                                else if (bayLevel.Index == bayLevel.ParentBay.Levels.TopLevel.Index - 1 && stairway.ExtendedTopHandrail != null)
                                {
                                    // account for steep stairs - handrail bottom to handrail bottom
                                    outerHandrail = stairway.ExtendedTopHandrail;
                                }

                                outerRail = Part.CreatePart(PartGroups.HandRail, outerHandrail);
                                AddItem(outerRail);
                                outerRail.AddRelatedElement(bayLevel);
                                outerRail.StartPoint = leftSeg.A;
                                outerRail.EndPoint = leftSeg.B;
                                outerRail.CustomOptions.StartOffset = startRestDeck.ToFxDistance();
                                outerRail.CustomOptions.EndOffset = endRestDeck.ToFxDistance();
                                outerRail.CustomOptions.Length = leftSeg.To2D().Length.ToFxDistance();
                                innerGuardrailAdded = true;
                            }
                        }
                        else
                        {
                            Notifications.AddMaterialWarning("stair handrail", bayLevel, $"An outer stair handrail was not found for {stairway.Description}");
                        }
                    }

                    // add the compact stair handrail for the inner stair OR a standard inner stair handrail
                    if (bayLevel.StairInHandrailType == StairHandrailType.Guardrail && !innerGuardrailAdded)
                    {
                        // This block only handles a plain Guardrail inner side that was not placed
                        // above, for example on compact stairs, on four-legged towers, or when the
                        // outer side is not a guardrail.
                        Material outerHandrail = stairway.InnerHandrail;
                        
                        // if building a compact stairway and we're not on the top level of the stairs, then use the regular guard as the compact inner stair guard
                        if (towerType != StairTowerType.FourDouble && bay.HasCompactStairs)
                        {
                            // Compact stairs below the top level use the extended top handrail as
                            // the inner guard, except on FourDouble towers.
                            if (bayLevel.IsBelowTopLevel() && stairway.ExtendedTopHandrail != null)
                                outerHandrail = stairway.ExtendedTopHandrail;
                        }

                        if (outerHandrail != null)
                        {
                            var innerRail = Part.CreatePart(PartGroups.HandRail, outerHandrail);
                            AddItem(innerRail);
                            innerRail.AddRelatedElement(bayLevel);
                            // FourDouble and compact stairs run the inner rail down the middle
                            // between the two sides; otherwise it follows the left segment. The
                            // length always comes from the left segment's plan length.
                            if (towerType == StairTowerType.FourDouble)
                            {
                                // place at the halfway location between the two opposing sides and start at the tower start
                                innerRail.StartPoint = Vector3Ext.Mid(leftSeg.A, rightSeg.A);
                                innerRail.EndPoint = Vector3Ext.Mid(leftSeg.B, rightSeg.B);
                            }
                            else if (bay.HasCompactStairs)
                            {
                                // place at the halfway location between the two opposing sides and start at the tower start
                                innerRail.StartPoint = Vector3Ext.Mid(leftSeg.A, rightSeg.A);
                                innerRail.EndPoint = Vector3Ext.Mid(leftSeg.B, rightSeg.B);
                            }
                            else
                            {
                                innerRail.StartPoint = leftSeg.A;
                                innerRail.EndPoint = leftSeg.B;
                            }
                            
                            innerRail.CustomOptions.StartOffset = startRestDeck.ToFxDistance();
                            innerRail.CustomOptions.EndOffset = endRestDeck.ToFxDistance();
                            innerRail.CustomOptions.Length = leftSeg.To2D().Length.ToFxDistance();

                            // A handrail counts as extended when it has the ExtendedTopHandrail
                            // option, or when its nominal and actual lengths agree within 0.01.
                            // That agreement means the material has no end offset.
                            bool isExtendedHandrail = outerHandrail.HasOptionValue(StairGuardrailType.ExtendedTopHandrail.ToString())
                                                      || outerHandrail.Length.IsEq(outerHandrail.ActualLength, 0.01); // if material has no end offset, we know it's an extended handrail

                            // add a post if stairway is compact and building a compact tower and the handrail is extended handrail
                            // extendedHandrail to have ends cut at an angle, making it incompatible with the ActualLength property
                            if (bay.HasCompactStairs && !MaterialLookup.AccessVerticals.IsNullOrEmpty()
                                && isExtendedHandrail)
                            {
                                // Both posts are tied to this level, unlike the diagonal branch,
                                // which ties the upper post to the next level.
                                if (HandrailPost != null) 
                                {
                                    _handrailPostAdded = true;
                                    AddAccessVertical(innerRail.StartPoint, HandrailPost, bayLevel);
                                    if (bayLevel.IsBelowTopLevel())
                                        AddAccessVertical(innerRail.EndPoint, HandrailPost, bayLevel);
                                }
                                else
                                {
                                    Notifications.AddMaterialWarning("handrail post");
                                }
                            }
                        }
                        else
                        {
                            Notifications.AddMaterialWarning("stair handrail", bayLevel, $"An inner stair handrail was not found for {stairway.Description} stairs");
                        }
                    }

                    // determine if stair supports should be added
                    if (stairway != null && stairway.StairSupportType != StairSupportType.Nothing)
                    {
                        // Stair supports are ledgers on this level that are not Main, are as long
                        // as the bay's bottom side (within 0.01), and have their midpoint, rounded
                        // by 50, equal to the rounded midpoint of that side.
                        var bearerLength = bay.GetSideLength(bayLevel.StairBottomSide);
                        var midPoint = bayLevel.GetBasePointAt(bayLevel.StairBottomSide, .5).RoundBy(50);
                        var guardBearers = Assembly.Parts.GetRelatedParts(bayLevel)
                                                    .Where(x => x.Material.GetHorizontalType() == HorizontalTypes.Ledger)
                                                    .Where(x => x.CustomOptions.HorizontalUse != HorizontalUse.Main
                                                            && x.Length.IsEq(bearerLength, .01)
                                                            && Vector3Ext.Mid(x.StartPoint, x.EndPoint).RoundBy(50).Equals(midPoint)).ToList();

                        // pick up guards from upper level
                        // looking for the right base level match
                        if (!bayLevel.IsTopLevel() && !bayLevel.GetNextLevel().AddStairs)
                        {
                            // When the level above carries no stairs, its ledger on the opposite
                            // side, at the top of this flight, is also treated as a support.
                            var nextBayLevel = bayLevel.GetNextLevel();
                            midPoint = nextBayLevel.GetBasePointAt(bayLevel.StairBottomSide.OppositeSide(), .5).RoundBy(50);
                            guardBearers.AddRange(Assembly.Parts.GetRelatedParts(nextBayLevel)
                                                        .Where(x => x.Material.GetHorizontalType() == HorizontalTypes.Ledger)
                                                        .Where(x => x.CustomOptions.HorizontalUse != HorizontalUse.Main
                                                                && x.Length.IsEq(bearerLength, .01)
                                                                && Vector3Ext.Mid(x.StartPoint, x.EndPoint).RoundBy(50).Equals(midPoint)));
                        }

                        // Each support ledger keeps its position but changes material in place to
                        // a gap deck or transom within 25 mm of its length, and its use becomes
                        // Support. A ledger with no length match stays as it was.
                        foreach (var p in guardBearers)
                        {
                            // The gap-deck branch wins whenever its flag is set and gap decks are
                            // loaded. The transom is only tried when that branch is not taken.
                            if (stairway.StairSupportType.HasFlag(StairSupportType.GapDeck) && !GapDecks.IsNullOrEmpty())
                            {
                                // find a gap deck that's the right length
                                var gapDeck = MaterialHelper.GetMaterialByLength(GapDecks, p.Length, IntervalD._25mm);
                                if (gapDeck != null)
                                {
                                    p.Material = gapDeck;
                                    p.CustomOptions.HorizontalUse = HorizontalUse.Support;
                                }
                            }
                            else if (stairway.StairSupportType.HasFlag(StairSupportType.Transom))
                            {
                                // find a transom that's the right length
                                var transom = MaterialHelper.GetMaterialByLength(MaterialLookup.Transoms, p.Length, IntervalD._25mm);
                                if (transom != null)
                                {
                                    p.Material =transom;
                                    p.CustomOptions.HorizontalUse = HorizontalUse.Support;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The message names the level's element address so the failing flight can be
                    // found.
                    Notifications.AddError(string.Format("Error adding stair components to {0}", bayLevel.GetElementAddress()), ex);
                }
            }
        }

        /// <summary>
        /// Adds the parts a stair tower needs beyond its per-bay flights: landing planks for
        /// stacked stairs, or landing handrails, then a fallback post and in-bay landing decks.
        /// Everything runs in one try, so an exception stops the rest of the tower.
        /// </summary>
        public void AddCompactStairMaterials(StairTower tower)
        {
            try
            {
                // One stairway set is chosen for the whole tower from the tower options, without a
                // height filter.
                StairMaterialSet tStairway = tower.StairOptions.GetStairway(StairMaterials);

                // find each bay type
                tower.LoadChildBays();
                // Child bays must be loaded before they are checked. Without a stairway or any
                // child bays, nothing is added.
                if (tStairway == null || tower.ChildBays.Items.IsNullOrEmpty())
                    return;
                // The stair bay used for the whole tower is StairBay_B, and it must have at least
                // one stair level.
                Bay tBay = tower.StairBay_B;
                if (tBay.Levels.Count(x => x.AddStairs) == 0)
                    return;
                // The highest stair level anchors the top landing handrails and the fallback post.
                var bayLevel = tBay.Levels.Items.Where(x => x.AddStairs).OrderBy(x => x.Index).LastOrDefault();

                /* Landing Decks
                 * Stacked stairs are planked above the lower stairs *
                 * only needed to be done for stacked stairs
                 */
                if (tower.StackedStairs)
                {
                    // for the stacked stairs, plank the area above the lower stairs to give a landing
                    var area = new PlankArea(tStairway.StairLength.Result(0), tBay.GetSideLength(bayLevel.GetBearerSide()) - tStairway.StairWidth.Result(0), bayLevel.PlankType);
                    // For stacked stairs the landing strip beside the flight is one stair long and
                    // as wide as the bearer side less the stair width; for example, 2000 − 700
                    // gives 1300. Its plank layout is computed once against the bay.
                    var dict = DeckBuilder.CalculatePlanks(area, tBay, true);
                    // The bay layout and area dimensions are kept so that a level with a different
                    // plank type can change the area and the next level can restore it.
                    var bayDict = dict;
                    var bayPlankLength = area.PlankLength;
                    var baySpan = area.Span;
                    // If the bay cannot be planked for that area, no landing is built.
                    if (!dict.IsNullOrEmpty())
                    {
                        // Starting from the second level, a level gets a landing when it carries
                        // stairs or is the top level above a stair level, since the planks cover
                        // the flight below.
                        foreach (var level in tBay.Levels.Items.Skip(1).Where(x => x.AddStairs || (x.IsTopLevel() && x.GetNextLevel(-1).AddStairs)))
                        {
                            try
                            {
                                // A level whose level below carries no stairs still gets a landing
                                // when it has stairs itself. Two stacked flights facing different
                                // directions cannot support a landing and are skipped.
                                var prevLevel = level.GetNextLevel(-1);

                                // if this level & the next level are not stairway levels, then skip it
                                if (!prevLevel.AddStairs && !level.AddStairs)
                                    continue;

                                // for when a previous level is stairway a level level, but don't have the same stairway direction - these stairs, can't really be supported so skip this
                                if (prevLevel.AddStairs && level.AddStairs && prevLevel.StairDirection != level.StairDirection)
                                    continue;

                                // A level with its own plank type gets a new layout sized to the
                                // stair length and width. The level is skipped when no planks fit.
                                if (level.PlankType != tBay.PlankType)
                                {
                                    // change the plank dimensions
                                    area.PlankLength = tStairway.StairLength.Result(0);
                                    area.Span = tStairway.StairWidth.Result(0);

                                    // calculated a new layout with the different material lengths
                                    dict = DeckBuilder.CalculatePlanks(area, level, true);
                                    if (dict.IsNullOrEmpty())
                                        continue;
                                }
                                else
                                {
                                    // Levels matching the bay's plank type reuse the bay layout
                                    // and restore the original area size.
                                    dict = bayDict;
                                    area.PlankLength = bayPlankLength;
                                    area.Span = baySpan;
                                }

                                // one stairway length from the edge
                                var workingSeg = level.GetPlankPlacementLine();
                                // The landing covers the last area.Span of the plank placement
                                // line; for example, a 2000 line with a 1300 span starts at 700.
                                var adjFinalSeg = new Segment3(workingSeg.PointAtDistance(workingSeg.Length - area.Span), workingSeg.B);

                                // The planks are queued in the DeckBuilder and only reach this
                                // factory in the final AddItems.
                                DeckBuilder.AddPlankParts(dict, level, adjFinalSeg, tStairway.StairLength.Result());
                            }
                            catch (Exception ex)
                            {
                                Notifications.AddError("Error adding stair landing decks to " + level.GetElementAddress(), ex);
                            }
                        }
                    }
                }
                else if (tStairway.InnerHandrail != null
                         && tStairway.TopHandrail != null
                         && tower.InBayLandingSides.HasFlag(LayoutPosition.End))
                {
                    // add the 2-Wide to 4-Wide handrail that spans the landing deck area
                    var hdrl = Part.CreatePart(PartGroups.HandRail, tStairway.TopHandrail);
                    AddItem(hdrl);

                    // use the top level handrail, if tower is 2x3 then use the bay level above the bayLevel (which is the top level of the last level on the opposite bay)
                    hdrl.AddRelatedElement(bayLevel.IsTopLevel() ? bayLevel : bayLevel.GetNextLevel());

                    // Non-stacked towers with a landing at the end get one top handrail across the
                    // landing. It starts at the inner segment end trimmed by the end rest deck and
                    // runs along the right-hand side angle. Its length is the handrail's actual
                    // length, else the start rest deck size.
                    var angle = tBay.GetSideAngle(bayLevel.StairRightHandSide);
                    var len = tStairway.TopHandrail?.ActualLength.Result() ?? tStairway.StartRestDeckSize;
                    hdrl.StartPoint = bayLevel.GetStairInnerSegment(0, tStairway.EndRestDeckSize).B;
                    hdrl.EndPoint = hdrl.StartPoint.PolarOffset(len, angle);
                }
                else if (tStairway.LandingDeckHandrail != null
                         && tower.InBayLandingSides != LayoutPosition.None
                         && !_handrailPostAdded)
                {
                    // Without that top handrail, a landing deck handrail is used, but only when
                    // some landing side exists and no handrail post was placed earlier.
                    var handrail = tStairway.LandingDeckHandrail;
                    var bearerSide = tBay.GetSideAngle(bayLevel.StairRightHandSide);
                    var hdrlLength = handrail.ActualLength ?? tStairway.StairWidth;
                    // Each landing handrail runs half the handrail's actual length, or half the
                    // stair width, at right angles to the right-hand side; for example, 1400 gives
                    // a 700 run.
                    var middlePoint = hdrlLength.Result() / 2;

                    // add for top level
                    var hdrl = Part.CreatePart(PartGroups.HandRail, tStairway.LandingDeckHandrail);
                    AddItem(hdrl);

                    // use the top level handrail, if tower is 2x3 then use the bay level above the bayLevel (which is the top level of the last level on the opposite bay)
                    hdrl.AddRelatedElement(bayLevel.IsTopLevel() ? bayLevel : bayLevel.GetNextLevel());
                    // The upper rail starts at the untrimmed inner segment end of the top stair
                    // level. The lower rail starts at the inner segment start of the base level,
                    // each on its own side's angle.
                    hdrl.StartPoint = bayLevel.GetStairInnerSegment(0, 0).B;
                    hdrl.EndPoint = hdrl.StartPoint.PolarOffset(middlePoint, bearerSide + (Math.PI / 2));

                    // now for the bottom level
                    var baseLevel = tBay.Levels.BaseLevel;
                    // The second rail repeats the calculation for the base level, whose right-hand
                    // side may differ from the top stair level's.
                    hdrl = Part.CreatePart(PartGroups.HandRail, tStairway.LandingDeckHandrail);
                    AddItem(hdrl);

                    hdrl.AddRelatedElement(baseLevel);
                    bearerSide = tBay.GetSideAngle(baseLevel.StairRightHandSide);
                    hdrlLength = tStairway.LandingDeckHandrail.ActualLength ?? tStairway.StairWidth;
                    middlePoint = hdrlLength.Result() / 2;
                    hdrl.StartPoint = baseLevel.GetStairInnerSegment(0, 0).A;
                    hdrl.EndPoint = hdrl.StartPoint.PolarOffset(middlePoint, bearerSide + (Math.PI / 2));
                }

                // add handrail post for situation when we expect there to be one, but one doesn't exist
                if (tower.StairTowerType == StairTowerType.TwoByFour
                    && !_handrailPostAdded // hasn't been added a prior process above
                    && !tower.LandingBays.IsNullOrEmpty()) // We expect there to be more than one bay - two bays to connect the landing decks
                {
                    /* Logic to find HandrailPost material
                     * because of the expected state after completing this step, there must be a selected vertical material
                     */
                    var lvl = tBay.Levels.GetBelowTopLevel();

                    // A TwoByFour tower with landing bays still needs a post when none was placed.
                    // The post is searched among the access verticals as CompactStairPost, then
                    // InHandrailPost, then OutHandrailPost. The result overwrites HandrailPost for
                    // all later calls, including a null result.
                    HandrailPost = MaterialLookup.AccessVerticals.FirstOrDefault(x => x.HasOptionValue(VerticalType.CompactStairPost.ToString()));
                    if (HandrailPost == null)
                    {
                        HandrailPost = MaterialLookup.AccessVerticals.FirstOrDefault(x => x.HasOptionValue(VerticalType.InHandrailPost.ToString()));

                        if (HandrailPost == null)
                        {
                            HandrailPost =
                                MaterialLookup.AccessVerticals.FirstOrDefault(x =>
                                    x.HasOptionValue(VerticalType.OutHandrailPost.ToString()));
                        }
                    }

                    if (HandrailPost != null)
                    {
                        // The post stands at the inner segment end of the top stair level but is
                        // tied to the level below the top.
                        var seg = bayLevel.GetStairInnerSegment();
                        AddAccessVertical(seg.B, HandrailPost, lvl);
                    }
                    else
                    {
                        Notifications.AddMaterialWarning("handrail post");
                    }
                }

                // Add Landing Decks
                if (tower.InBayLandingSides == LayoutPosition.Both && tStairway.LandingDeck != null)
                {
                    // A single entry keyed 0 holds the landing deck, so AddPlankParts lays only
                    // that material.
                    var landingDictionary = new Dictionary<double, Material>
                    {
                        { 0, tStairway.LandingDeck }
                    };
                    // With landings on both sides, each stair level gets a landing deck strip on
                    // its right-hand side, cut to the deck width and passed through Negate.
                    foreach (var level in tBay.Levels.Where(x => x.AddStairs).ToList())
                    {
                        // Note: this method relies on the fact that the landing deck plank is the same depth as the normal deck plank, so the same adjustment can be made
                        var adjFinalSeg = level.SideSettings.GetBaseSegment(level.StairRightHandSide)
                                                    .SetLength(tStairway.LandingDeck.Width.Result())
                                                    .Negate();

                        DeckBuilder.AddPlankParts(landingDictionary, level, adjFinalSeg);

                        // A non-stair level above gets a matching strip on the opposite side, so
                        // the top of the flight also has a landing.
                        var nextLevel = level.GetNextLevel();
                        if (nextLevel != null && !nextLevel.AddStairs)
                        {
                            adjFinalSeg = nextLevel.SideSettings.GetBaseSegment(level.StairRightHandSide.OppositeSide())
                                                    .SetLength(tStairway.LandingDeck.Width.Result())
                                                    .Negate();

                            DeckBuilder.AddPlankParts(landingDictionary, nextLevel, adjFinalSeg);
                        }
                    }
                }

                // Copies every plank the DeckBuilder holds into this factory. It is only reached
                // when no early return was taken.
                AddItems(DeckBuilder.Items);
            }
            catch (Exception ex)
            {
                // Any failure in the tower steps ends up here, reported against the tower's
                // address.
                Notifications.AddError("Error adding stair components to " + tower.GetElementAddress(), ex);
            }
        }

        /// <summary>
        /// Add a step-down bracket at the foot of the stairs on the base level of the stair tower
        /// </summary>
        public void AddStairStepDownBracket(StairTower tower)
        {
            // Needs a bracket material, a loaded stair bay and a base level with stairs. It
            // returns quietly when the stairs are absent and warns when the bracket material is
            // absent.
            try
            {
                // Only the first material in the StairBrackets group is ever used.
                var bracket = MaterialLookup[MaterialGroup.StairBrackets].FirstOrDefault();
                if (bracket == null)
                {
                    Notifications.AddMaterialWarning("stair step-down bracket");
                    return;
                }

                tower.LoadChildBays(null);
                // Only the first stair bay whose base level carries stairs gets a bracket; other
                // stair bays in the tower get none.
                var baseLevel = tower.ChildBays.Items.Where(x => x.IsStairBay).Select(x => x.Levels.BaseLevel).FirstOrDefault(x => x != null && x.AddStairs);
                if (baseLevel == null)
                    return;

                // The bracket spans the base level's bottom side segment and is rotated to its
                // plan angle.
                var seg = baseLevel.SideSettings.GetBaseSegment(baseLevel.StairBottomSide);
                var part = Part.CreatePart(PartGroups.StairPart, bracket);
                part.StartPoint = seg.A;
                part.EndPoint = seg.B;
                part.RotationZ = seg.XYAngle();
                part.AddRelatedElement(baseLevel);
                AddItem(part);
            }
            catch (Exception ex)
            {
                // Errors are reported against the tower instead of being thrown to the caller.
                Notifications.AddError("Error adding step-down bracket to " + tower.GetElementAddress(), ex);
            }
        }
    }
}
