/*
 * Builds and maintains a scaffold that runs along one side of a set of walls. InitScaffold checks
 * the walls, picks the working side from the placement side and snaps the runner and bearer sizes
 * to fixed-length materials. CreateScaffold offsets the walls' plan outline into a placement line,
 * walks its segments and lays regular bays along each one, adding connector bays at corners.
 * UpdateScaffold then sets planked levels, braces, ties and guardrails on the bays it finds. Every
 * bay passes through the AddChildBay override, which stamps it with the current segment's group
 * tag, links it to the walls under its jack points and fits its base and top elevations to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using LiteDB;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Wall-type structure whose bays follow the plan outline of its Walls, offset to the
    /// PlacementSide. The run is split into one group of bays per outline segment.
    /// </summary>
    public class WallScaffold : Structure
    {
        /// <summary>
        /// Shared message template; {0} is filled with "initializing", "building" or "updating"
        /// depending on which phase failed.
        /// </summary>
        private const string buildError = "Error {0} wall scaffold";
        /// <summary>
        /// Segment index, as a string, of the segment CreateScaffold is working on. AddChildBay
        /// copies it onto every bay, so bays added for segment i (including the connector bay at
        /// its start) carry tag "i". CreateScaffold later finds the previous segment's bays through
        /// this tag. InitScaffold resets it to null.
        /// </summary>
        private string groupTag;
        /// <summary>
        /// Gap added to a segment's end offset when return transoms are used; see kwikGap in
        /// CreateScaffold.
        /// </summary>
        private double kwikOffset = 83d;

        /// <summary>
        /// Sets the structure type to Wall so the structure is stored and looked up as a wall
        /// scaffold.
        /// </summary>
        public WallScaffold()
        {
            StructureType = Exchange.Core.StructureType.Wall;
        }

        /// <summary>
        /// Loads from stored data and forces the Wall structure type.
        /// </summary>
        protected WallScaffold(StructureData entity) : base(entity)
        {
            StructureType = Exchange.Core.StructureType.Wall;
        }

        /// <summary>
        /// Copies another structure; unlike the other two constructors, it does not set
        /// StructureType here.
        /// </summary>
        protected WallScaffold(Structure other) : base(other)
        {
        }

        /// <summary>
        /// Returns null for a null entity instead of throwing, so callers must check the result.
        /// </summary>
        public static WallScaffold CreateFrom(StructureData entity)
        {
            if (entity != null)
            {
                return new WallScaffold(entity);
            }
            return null;
        }

        /// <summary>
        /// Same null-in, null-out rule as the overload above.
        /// </summary>
        public static WallScaffold CreateFrom(Structure other)
        {
            if (other != null)
            {
                return new WallScaffold(other);
            }
            return null;
        }

        /// <summary>
        /// Passes the predicate over stored StructureData to the generic base Fetch, typed as
        /// WallScaffold.
        /// </summary>
        public static WallScaffold Fetch(
            System.Linq.Expressions.Expression<Func<StructureData, bool>> criteria)
        {
            return Fetch<WallScaffold>(criteria);
        }

        /// <summary>
        /// Re-evaluated on each access. It yields the connector bays that CreateScaffold adds at
        /// corners and at the ends of short legs.
        /// </summary>
        public IEnumerable<Bay> CornerBays => ChildBays.Where(x => x.IsConnectorBay);

        /// <summary>
        /// Must hold at least one wall before InitScaffold runs. CreateScaffold and AddChildBay
        /// read its plan outline, heights and joints.
        /// </summary>
        public WallList Walls { get; set; }

        /// <summary>
        /// Getters in this group fall back to a default when LayoutOptions is null, but setters
        /// write through LayoutOptions directly, so they need it to be non-null.
        /// </summary>
        public bool IndependentRuns
        {
            get { return LayoutOptions?.IndependentRuns ?? false; }
            set { LayoutOptions.IndependentRuns = value; }
        }

        public StructureCornerType CornerType
        {
            get { return LayoutOptions?.CornerType ?? SettingsManager.WallScaffoldCornerType; }
            set { LayoutOptions.CornerType = value; }
        }

        public StructureCornerType ConnectorType
        {
            get { return LayoutOptions?.ConnectorType ?? SettingsManager.WallScaffoldConnectorType; }
            set { LayoutOptions.ConnectorType = value; }
        }

        /// <summary>
        /// A view on the WithRt flag of CornerType. Setting it rewrites CornerType through that
        /// property's setter and leaves the other corner flags unchanged.
        /// </summary>
        public bool UseReturnTransom
        {
            get { return CornerType.HasFlag(StructureCornerType.WithRt); }
            set { CornerType = CornerType.SetFlag(StructureCornerType.WithRt, value); }
        }

        public FxValue TopOffset
        {
            get { return LayoutOptions?.TopOffset ?? SettingsManager.WallScaffTopOffset; }
            set { LayoutOptions.TopOffset = value; }
        }

        /// <summary>
        /// The "0" defaults convert implicitly to FxValue, so an unset offset reads as zero.
        /// </summary>
        public FxValue BaseOffset
        {
            get { return LayoutOptions?.BaseOffset ?? "0"; }
            set { LayoutOptions.BaseOffset = value; }
        }

        /// <summary>
        /// Start and end map to the left and right offsets in LayoutOptions. They trim an open
        /// placement line, or are applied per segment on a closed one.
        /// </summary>
        public FxValue StartOffset
        {
            get { return LayoutOptions?.LeftOffset ?? "0"; }
            set { LayoutOptions.LeftOffset = value; }
        }

        public FxValue EndOffset
        {
            get { return LayoutOptions?.RightOffset ?? "0"; }
            set { LayoutOptions.RightOffset = value; }
        }

        /// <summary>
        /// Read through a null-conditional chain with a settings fallback. The setter goes through
        /// the Get... accessors of each options level. CreateScaffold uses this size to place
        /// corner apexes.
        /// </summary>
        public override FxValue InnerConnectorSize
        {
            get { return SystemOptions?.BayLayoutOptions?.InnerConnector?.BaySize ?? SettingsManager.MinConnectorSize; }
            set { GetSystemOptions().GetBayLayoutOptions().GetInnerConnectorOptions().BaySize = value; }
        }

        /// <summary>
        /// The missing-walls check throws inside the try block, so the caller gets an error
        /// notification rather than an exception.
        /// </summary>
        public override Result InitScaffold()
        {
            try
            {
                if (Walls == null || !Walls.Any())
                    throw new InvalidOperationException("Wall objects are required");

                // A failure in the base initialisation is reported as a warning, and none of the
                // wall-specific setup below runs.
                if (base.InitScaffold().Failed)
                {
                    return Notifications.AddWarning(string.Format(buildError, "initializing"));
                }

                // Right placement works from the bay's Top side and left placement from its Bottom
                // side. AddChildBay copies this onto every bay, and UpdateScaffold uses it to
                // choose tie sides.
                WorkingSides = PlacementSide == LayoutPlacement.Right
                    ? LayoutSides.Top
                    : LayoutSides.Bottom;

                // Cleared so that no bay added before CreateScaffold sets a segment index carries
                // a tag from an earlier build.
                groupTag = null;

                //Fix material lengths if has Runner, Bearer
                if (RunnerMaterial != null && !RunnerMaterial.HasVariableLength() &&
                    !RunnerMaterial.Length.IsEq(RunnerSize, 10))
                {
                    RunnerSize = RunnerMaterial.Length ?? RunnerSize;
                }
                // Same snapping for the bearer, whose size also sets the distance between the
                // placement line and the bearer line in CreateScaffold.
                if (BearerMaterial != null && !BearerMaterial.HasVariableLength() &&
                    !BearerMaterial.Length.IsEq(BearerSize, 10))
                {
                    BearerSize = BearerMaterial.Length ?? BearerSize;
                }

                return Result.Ok();
            }
            catch (Exception ex)
            {
                return Notifications.AddError(string.Format(buildError, "initializing"), ex);
            }
        }

        public override Result CreateScaffold()
        {
            try
            {
                // Base build failure stops the build with a warning before any bay is placed.
                if (base.CreateScaffold().Failed)
                {
                    return Notifications.AddWarning(string.Format(buildError, "building"));
                }

                // The top offset must leave at least two node spacings on the lowest wall.
                // Example: MinHeight 3000 and NodeSpacing 500 allow a TopOffset of up to 2000.
                if (TopOffset > Walls.MinHeight - NodeSpacing * 2)
                {
                    return Notifications.AddError(
                        "Top wall offset is too large and won't allow fitting any scaffold bay");
                }

                // Flips the offset direction of the polyline so that the bays land on the chosen
                // side of the walls.
                int sign = PlacementSide == LayoutPlacement.Right ? -1 : 1;
                // Widths and reference-line offsets are averaged over all walls, so walls of
                // different thickness share one offset distance.
                double avgWidth = Walls.Items.Average(x => x.Width.Result(0));
                double refAverage = Walls.Items.Average(x => x.RefLineOffset.Result(0));
                // Distance from the wall outline to the scaffold: WallOffset plus the wall depth
                // on the chosen side. Example: width 200, reference offset 50 and WallOffset 100
                // give 150 on the right and 250 on the left.
                double offset = WallOffset.Result(0) + (
                                    PlacementSide == LayoutPlacement.Right
                                        ? refAverage
                                        : avgWidth - refAverage);

                // On the right side the placement line is pushed out by one bearer. Because the
                // bearer line below is offset back by the same amount, on both sides the pair of
                // lines spans from the wall offset to the wall offset plus one bearer.
                if (sign == -1)
                {
                    offset += BearerSize.Result(0);
                }

                PolyLine2 placementLine = Walls.Project2D.Offset(offset * sign);
                // Only an open line is trimmed here. ExtendEnds with negative values shortens each
                // end by its offset, and offsets within 0.01 of zero are ignored. Closed lines
                // apply the offsets per segment further down.
                if (!placementLine.IsClosed())
                {
                    if (!StartOffset.IsZero(0.01) || !EndOffset.IsZero(0.01))
                    {
                        placementLine = placementLine.ExtendEnds(-StartOffset.Result(0), -EndOffset.Result(0));
                    }
                }
                // When an offset closed loop no longer winds the same way as the wall outline, the
                // bays cannot fit on this side, so the build stops.
                if (placementLine.IsClosed() && placementLine.IsClockWise() != Walls.Project2D.IsClockWise())
                {
                    return Notifications.AddError("Scaffold bays cannot be built in this side of the wall");
                }

                // Bearer line that runs parallel to the placement line, one bearer width away. Its
                // segments are read by index alongside the placement segments to measure how
                // corners cut into each segment.
                PolyLine2 bearerPlacementLine = placementLine.Offset(BearerSize.Result(0) * -sign);
                // True only for Kwik corners on a generic Kwik system, or on a locking Kwik system
                // that uses return transoms. It changes how corners are trimmed and how corner
                // connector bays are built.
                bool attachReturnTransom =
                    CornerType.HasFlag(StructureCornerType.Kwik) &&
                    (IsGenericKwik ||
                     (SystemType == SystemTypes.LockingKwik && UseReturnTransom));
                double uprightGap = SettingsManager.MinGuardrailGap;
                double connectorSize = InnerConnectorSize;

                // Corner trim for Kwik corners: 150 when transoms are attached, otherwise 0.
                // kwikGap is kwikOffset when return transoms are used. Example: with RT on, the
                // end gap is 83; with RT off on a generic Kwik system, it is 150.
                double kwikSizeOffset = attachReturnTransom ? 150 : 0;
                double kwikGap = UseReturnTransom ? kwikOffset : kwikSizeOffset;
                // Elevation for the first bay, taken from the first wall at the start of the
                // placement line less BaseOffset. Later bays reuse lastBay's base elevation
                // instead.
                double baseElevation = Walls.Items.FirstOrDefault().BaseElevationAt(placementLine.Points[0].To3D()) - BaseOffset.Result(0);
                // Last bay placed, carried across segments. It gives the next bay's elevation, and
                // CreateBayAtSide attaches new bays to it.
                Bay lastBay = null;

                // One pass per outline segment. The index i also becomes the group tag of the bays
                // built in this pass.
                for (int i = 0; i < placementLine.Segments.Count; i++)
                {
                    Segment2 currSegment = placementLine.Segments[i];
                    // Segments shorter than the minimum guardrail gap get a warning and no bays.
                    // Later segments then see no bays tagged with this index.
                    if (currSegment.Length < AppSettings.Default.MinGuardrailGap.Result(0))
                    {
                        Notifications.AddWarning("Wall section is too small to add scaffold bays");
                        continue;
                    }
                    Segment2 currBearerSegment = bearerPlacementLine.Segments[i];
                    // On a closed line the neighbours wrap around. Example with four segments: i=0
                    // uses segment 3 as its previous one, and i=3 uses segment 0 as its next one.
                    // On an open line the indexes -1 and Count fall outside the list, and the null
                    // checks below treat them as open ends.
                    Segment2 prevSegment = placementLine.Segments.GetElementAt((i == 0 && placementLine.IsClosed()
                                                                ? placementLine.Segments.Count()
                                                                : i) - 1);
                    Segment2 nextSegment = placementLine.Segments.GetElementAt(i == placementLine.Segments.Count() - 1 && placementLine.IsClosed()
                                                                ? 0
                                                                : i + 1);

                    //Useful for building corner bays
                    FxValue inAngle = FxValue.CreateAngle(currSegment.Angle());
                    // Signed turn at each joint; its sign tells inside from outside corners. The
                    // unsigned AngleTo values below feed the apex distances. Open ends use 0deg.
                    FxValue inExAngle = prevSegment == null
                        ? (FxValue)"0deg"
                        : FxValue.CreateAngle(prevSegment.SignedAngleTo(currSegment));
                    FxValue outExAngle = nextSegment == null
                        ? (FxValue)"0deg"
                        : FxValue.CreateAngle(currSegment.SignedAngleTo(nextSegment));

                    FxValue inIntAngle = prevSegment == null
                        ? (FxValue)"0deg"
                        : FxValue.CreateAngle(prevSegment.AngleTo(currSegment));
                    FxValue outIntAngle = nextSegment == null
                        ? (FxValue)"0deg"
                        : FxValue.CreateAngle(currSegment.AngleTo(nextSegment));
                    // Distance from the corner to where a connector of connectorSize fits between
                    // two segments meeting at that angle: half the size divided by the sine of
                    // half the angle. Example: size 700 at a 90deg joint gives 350 / sin 45deg ≈
                    // 495. Open ends use 0.
                    double startApex = prevSegment == null ? 0 : (connectorSize / 2) / Math.Sin(inIntAngle.Result(0) / 2);
                    double endApex = nextSegment == null ? 0 : (connectorSize / 2) / Math.Sin(outIntAngle.Result(0) / 2);

                    // A joint counts as square when it is within 0.1 degree of a right angle.
                    bool isRightJoinIn = MathLib.Angles.IsRightAngle_deg(inExAngle.ResultIn("deg", 0), 0.1);
                    bool isRightJoinOut = MathLib.Angles.IsRightAngle_deg(outExAngle.ResultIn("deg", 0), 0.1);
                    // Corner treatment at each end is the structure's CornerType, or None where
                    // the segment has no neighbour.
                    StructureCornerType cornerIn = prevSegment == null
                        ? StructureCornerType.None
                        : CornerType;
                    StructureCornerType cornerOut = nextSegment == null
                        ? StructureCornerType.None
                        : CornerType;

                    // Kwik and Return corners are only built at square joints. Any other angle
                    // falls back to an outside double corner.
                    if (!isRightJoinIn)
                    {
                        if (cornerIn.HasFlag(StructureCornerType.Kwik) || cornerIn.HasFlag(StructureCornerType.Return))
                        {
                            cornerIn = StructureCornerType.OutDbl;
                        }
                    }

                    if (!isRightJoinOut)
                    {
                        if (cornerOut.HasFlag(StructureCornerType.Kwik) || cornerOut.HasFlag(StructureCornerType.Return))
                        {
                            cornerOut = StructureCornerType.OutDbl;
                        }
                    }

                    // Outside corners are either OutDbl or ConnectEdge. They decide which
                    // horizontal lookup is used and whether a connector bay links to the
                    // neighbouring run.
                    bool hasOutSideCornerIn = cornerIn.HasFlag(StructureCornerType.OutDbl) ||
                                              cornerIn.HasFlag(StructureCornerType.ConnectEdge);
                    bool hasOutSideCornerOut = cornerOut.HasFlag(StructureCornerType.OutDbl) ||
                                               cornerOut.HasFlag(StructureCornerType.ConnectEdge);

                    // A connector bay is expected at an end that has a neighbour, unless the
                    // corner is exactly OutDbl with a turn of 90deg or more.
                    bool buildConnectorBayStart = prevSegment != null && (inExAngle < "90deg" || cornerIn != StructureCornerType.OutDbl);
                    bool buildConnectorBayEnd = nextSegment != null && (outExAngle < "90deg" || cornerOut != StructureCornerType.OutDbl);

                    //Adjust start/end offsets
                    double baySegStartOffset = placementLine.IsClosed() ? StartOffset.Result(0) : 0;
                    double baySegEndOffset = placementLine.IsClosed() ? EndOffset.Result(0) : 0;

                    // Fit window passed to the material lookups: 25 when an end connector bay will
                    // close the gap, otherwise the upright gap.
                    IntervalD backCoverage = IntervalD.From(
                        buildConnectorBayEnd ? 25 : uprightGap);

                    if (cornerIn != StructureCornerType.None)
                    {
                        // OutDbl start: on a positive turn, the trim is the distance along this
                        // segment to the projection of the bearer-line point at startApex.
                        // Otherwise the apex distance itself is used.
                        if (cornerIn.HasFlag(StructureCornerType.OutDbl))
                        {
                            baySegStartOffset += inExAngle > "0deg"
                                ? currSegment.Project(currBearerSegment.PointAtDistance(startApex)).DistanceTo(currSegment.A)
                                : startApex;
                        }
                        else if (cornerIn.HasFlag(StructureCornerType.Kwik))
                        {
                            // Kwik start moves the start backwards. On a positive turn it moves
                            // back by kwikSizeOffset; otherwise by half of it plus the projected
                            // distance of the bearer line's start, so the run reaches into the
                            // corner.
                            baySegStartOffset -= inExAngle > "0deg"
                                ? kwikSizeOffset
                                : (kwikSizeOffset / 2) + currSegment.Project(currBearerSegment.A).DistanceTo(currSegment.A);
                        }
                        else
                        {
                            // Any other corner trims by the bearer line's projected start only on
                            // a positive turn.
                            baySegStartOffset += inExAngle > "0deg"
                                ? currSegment.Project(currBearerSegment.A).DistanceTo(currSegment.A)
                                : 0;
                        }
                    }

                    if (cornerOut != StructureCornerType.None)
                    {
                        // OutDbl end mirrors the start case, using the bearer segment shortened by
                        // endApex from its end.
                        if (cornerOut.HasFlag(StructureCornerType.OutDbl))
                        {
                            baySegEndOffset += outExAngle > "0deg"
                                ? currSegment.Project(currBearerSegment.ExtendBy(-endApex).B).DistanceTo(currSegment.B)
                                : endApex;
                        }
                        else
                        {
                            baySegEndOffset += outExAngle > "0deg"
                                ? currSegment.Project(currBearerSegment.B).DistanceTo(currSegment.B)
                                : 0;
                            // With transoms attached, the end also leaves kwikGap, and the fit
                            // window tightens to 20 with return transoms or to half of
                            // kwikSizeOffset without them.
                            if (attachReturnTransom)
                            {
                                baySegEndOffset += kwikGap;
                                backCoverage = UseReturnTransom ? IntervalD.From(20) : IntervalD.From(kwikSizeOffset / 2);
                            }
                        }
                    }

                    attachReturnTransom =
                                CornerType.HasFlag(StructureCornerType.Kwik) &&
                                (IsGenericKwik ||
                                 (SystemType == SystemTypes.LockingKwik && UseReturnTransom));

                    // Set before any bay of this segment is added, so the start connector bay
                    // built below is grouped with this segment.
                    groupTag = $"{i}";

                    //Last part in between and add last bay
                    double sectionLength = currSegment.Length - baySegStartOffset - baySegEndOffset;
                    if (sectionLength < minLegDist)
                    {
                        Notifications.AddWarning("Wall section is too small to add scaffold bays");
                        continue;
                    }

                    var mats = new List<MaterialLengthPair>();
                    // If the section fits within one runner, a single ledger or tube is looked up.
                    // A variable-length match takes the whole section, and a fixed one leaves its
                    // shortfall. With no match, the segment is skipped with a warning.
                    if (sectionLength <= RunnerSize)
                    {
                        //Try find a match for segment required length
                        Material mat = MaterialLookup.FindLedgerOrTube(sectionLength, backCoverage, new IntervalD(-1000, 150));
                        if (mat != null)
                        {
                            double matLength = (mat.HasVariableLength() ? sectionLength : mat.Length.Result(0));
                            mats.Add((mat, matLength));
                            sectionLength -= matLength;
                        }
                        else
                        {
                            Notifications.AddWarning("Unable to find any ledger material for this wall section");
                            continue;
                        }
                    }
                    else
                    {
                        // Longer sections are filled with whole runners. Example: 4505 with
                        // RunnerSize 2000 takes two runners and leaves 505.
                        while (sectionLength >= RunnerSize.Result(0))
                        {
                            mats.Add(MaterialLengthPair.Create(RunnerMaterial));
                            sectionLength -= RunnerSize.Result(0);
                        }
                    }

                    Vector2 basePoint = currSegment.PointAtDistance(baySegStartOffset);

                    // Continues at the previous bay's base elevation so that runs stay level
                    // across corners.
                    Vector3 pos = basePoint.To3D(lastBay?.BaseElevation ?? baseElevation);
                    // A lone segment with no neighbours and a small remainder is shifted instead
                    // of filled: by the whole remainder if an end connector follows, otherwise by
                    // half. Example: a 400 remainder shifts the run by 200.
                    if (nextSegment == null && prevSegment == null && sectionLength <= uprightGap)
                    {
                        pos = pos.PolarOffset(buildConnectorBayEnd ? sectionLength : sectionLength / 2, inAngle.Result(0));
                        sectionLength = 0;
                    }
                    else if (sectionLength >= uprightGap)
                    {
                        // Outside a ConnectEdge end, the lower bound of the fit window widens to
                        // BestUnder's minimum so that a shorter piece can be accepted.
                        if (cornerOut != StructureCornerType.ConnectEdge)
                        {
                            backCoverage = new IntervalD(IntervalD.BestUnder.Min, backCoverage.Max);
                        }

                        // An outside corner at the end needs a real horizontal; otherwise a tube
                        // is also allowed. The match is appended after the runners and reduces the
                        // remainder.
                        Material ledgerTubeMat = hasOutSideCornerOut
                            ? MaterialLookup.FindHorizontal(sectionLength, backCoverage, RunnerType)
                            : MaterialLookup.FindHorizontalOrTube(sectionLength, backCoverage,
                                                                 new IntervalD(IntervalD.BestUnder.Min, backCoverage.Max),
                                                                 RunnerType);
                        if (ledgerTubeMat != null)
                        {
                            double matLength = ledgerTubeMat.HasVariableLength()
                                ? sectionLength
                                : (ledgerTubeMat.Length.Result(0));
                            mats.Add((ledgerTubeMat, matLength));
                            sectionLength -= matLength;
                        }
                    }

                    // No material means no bays for this segment, and no further warning is given.
                    if (mats.IsNullOrEmpty())
                    {
                        continue;
                    }

                    // Without a start connector or an outside end corner, a leftover of at least
                    // minLegDist is absorbed by shifting the run along the segment, fully or by
                    // half as above.
                    if (!buildConnectorBayStart && sectionLength.Abs() >= minLegDist && !hasOutSideCornerOut)
                    {
                        pos = pos.PolarOffset(buildConnectorBayEnd ? sectionLength : sectionLength / 2, inAngle.Result(0));
                        sectionLength = 0;
                    }

                    for (int j = 0; j < mats.Count; j++)
                    {
                        // The first bay of a segment copies the last regular bay when there is
                        // one, so it keeps that bay's levels and settings. Otherwise a new bay is
                        // made from the material and the bearer.
                        if (j == 0)
                        {
                            Bay linkBay = GetLastRegularBay();
                            if (linkBay != null)
                            {
                                lastBay = ModelFactory.DuplicateBay(linkBay, pos);

                                lastBay.ChangeLedger(LayoutSides.Bottom, mats[j], LayoutSides.Left);
                                lastBay.Rotate(inAngle.Result(0) - lastBay.GetSideAngle(LayoutSides.Top), null); // the top side runs along the bay, the bottom one back

                                // A start connector bay links to the previous segment's bays only
                                // when that segment produced bays tagged i-1. At i=0 the tag "-1"
                                // never matches, so the closing corner of a loop is handled by the
                                // mirror branch on the last segment.
                                if ((hasOutSideCornerIn | attachReturnTransom) && ChildBays.Items.Any(x => x.GroupTag == (i - 1).ToString()))
                                {
                                    // The connector starts as a copy of the new bay. Its top
                                    // verticals then move onto the previous run's last bay and its
                                    // bottom verticals onto the new bay, so it spans the corner.
                                    ConnectorBay cbay = ModelFactory.ConvertToConnectorBay(ModelFactory.DuplicateBay(lastBay));
                                    // Previous run's last bay, by OrderX.
                                    Bay prevBay = ChildBays.Items
                                        .Where(x => x.GroupTag == (i - 1).ToString())
                                        .OrderBy(x => x.OrderX)
                                        .LastOrDefault();

                                    cbay.Verticals[LayoutCorners.TopRight].MoveTo(prevBay.Verticals[LayoutCorners.BottomRight].BasePoint.To2D());
                                    cbay.Verticals[LayoutCorners.TopLeft].MoveTo(prevBay.Verticals[LayoutCorners.BottomLeft].BasePoint.To2D());

                                    //Connect both left side or right side elements
                                    if (attachReturnTransom)
                                    {
                                        // With transoms attached, the connector's sides and
                                        // verticals are skipped so that it only carries the
                                        // horizontals across. The corners it takes from lastBay
                                        // depend on the sign of the turn.
                                        cbay.SideSettings[LayoutSides.Right].Skip = true;
                                        cbay.SideSettings[LayoutSides.Left].Skip = true;

                                        cbay.Verticals.ForEach(x => x.Skip = true);
                                        cbay.Verticals[LayoutCorners.BottomRight].MoveTo(lastBay.Verticals[
                                            inExAngle > 0
                                                ? LayoutCorners.TopLeft
                                                : LayoutCorners.BottomRight].BasePoint.To2D());
                                        cbay.Verticals[LayoutCorners.BottomLeft].MoveTo(lastBay.Verticals[
                                            inExAngle > 0
                                                ? LayoutCorners.BottomLeft
                                                : LayoutCorners.TopRight].BasePoint.To2D());

                                        cbay.GetDeckingOptions().UseSameSize = true;

                                        double cbayRunnerLength = cbay.Levels.BaseLevel.GetRunnerLength();
                                        double prevRunnerLength = prevBay.Levels.TopLevel.GetRunnerLength();

                                        // Decking is skipped when the connector's runner is under
                                        // 100, when return transoms are used, or when it is under
                                        // the upright gap and no plank fits the previous bay's
                                        // runner length.
                                        if (cbayRunnerLength < 100 || UseReturnTransom ||
                                            (cbayRunnerLength < uprightGap && DbContextManager.Default.MaterialLookup.GetPlankMaterials(prevBay.PlankType, prevRunnerLength).IsNullOrEmpty()))
                                        {
                                            cbay.GetDeckingOptions().SkipPlanks = true;
                                        }

                                        if (UseReturnTransom)
                                        {
                                            // Marks the previous bay's right side as RtLeg;
                                            // UpdateScaffold finds bays by this mark to set the
                                            // ledger type of each level.
                                            prevBay.SideSettings[LayoutSides.Right].LedgerType = HorizontalTypes.RtLeg;
                                        }
                                    }
                                    else
                                    {
                                        cbay.Verticals[LayoutCorners.BottomRight].MoveTo(lastBay.Verticals[LayoutCorners.TopRight].BasePoint.To2D());
                                        cbay.Verticals[LayoutCorners.BottomLeft].MoveTo(lastBay.Verticals[LayoutCorners.TopLeft].BasePoint.To2D());
                                    }

                                    // Side materials and transforms are reset after the verticals
                                    // move, so they match the connector's new shape.
                                    cbay.ResetSideMaterials(resetLedgerType: true);
                                    cbay.ResetTransforms();
                                    AddChildBay(cbay);
                                }

                                // Added after its connector so that bay order follows the run.
                                // AddChildBay overwrites WorkingSides, so the side added below
                                // must come after this call.
                                AddChildBay(lastBay);
                            }
                            else
                            {
                                lastBay = ModelFactory.CreateBay(mats[j], new MaterialLengthPair(BearerMaterial, null), pos, inAngle);
                                AddChildBay(lastBay);
                            }

                            // When the signed turn, adjusted by the placement sign, is negative,
                            // the left side also becomes a working side. Example: left placement
                            // with a +90deg turn gives -90 and adds Left.
                            if (-sign * inExAngle < 0)
                            {
                                lastBay.WorkingSides = lastBay.WorkingSides.AddSides(LayoutSides.Left);
                            }
                        }
                        else
                        {
                            // Each further material becomes a bay attached to the right side of
                            // the previous one.
                            lastBay = ModelFactory.CreateBayAtSide(lastBay, LayoutSides.Right, mats[j]);
                            AddChildBay(lastBay);
                        }
                    }

                    if (cornerOut != StructureCornerType.None)
                    {
                        // With no start corner, the segment's bays shift forward by the leftover,
                        // so the gap moves to the start and the end meets the corner.
                        if (cornerIn == StructureCornerType.None && sectionLength.Abs() >= minLegDist && !hasOutSideCornerOut)
                        {
                            Vector2 vect = currSegment.Direction() * sectionLength;
                            foreach (var bay in ChildBays.Where(x => x.GroupTag == groupTag))
                            {
                                bay.Translate(vect.To3D());
                            }
                        }

                        // A leftover of at least minLegDist at a non-OutDbl end becomes a leg
                        // connector bay of exactly that length. Plain Kwik corners without
                        // transoms require an exact material fit; other corners accept the best
                        // piece under.
                        if (sectionLength >= minLegDist && !cornerOut.HasFlag(StructureCornerType.OutDbl))
                        {
                            Material legMat = MaterialLookup.FindLedgerOrTube(sectionLength, IntervalD.From(minLegDist),
                                cornerOut.HasFlag(StructureCornerType.Kwik) && !attachReturnTransom
                                    ? IntervalD.ExactFit
                                    : IntervalD.BestUnder);

                            if (legMat != null)
                            {
                                lastBay = ModelFactory.CreateBayAtSide(lastBay, LayoutSides.Right, legMat, FxValue.CreateDistance(sectionLength));
                                ConnectorBay cbay = ModelFactory.ConvertToConnectorBay(lastBay);

                                AddChildBay(cbay);
                                // Unless this is a Kwik corner without transoms, a leg of exactly
                                // minLegDist carries only planks. A longer leg skips its sides and
                                // verticals.
                                if (!cornerOut.HasFlag(StructureCornerType.Kwik) | attachReturnTransom)
                                {
                                    //Connect only one side
                                    if (sectionLength <= minLegDist)
                                    {
                                        cbay.IsPlankOnly = true;
                                    }
                                    else
                                    {
                                        cbay.SideSettings[LayoutSides.Right].Skip = true;
                                        cbay.SideSettings[LayoutSides.Left].Skip = true;

                                        cbay.Verticals.ForEach(x => x.Skip = true);
                                    }
                                }
                            }
                        }

                        // Return corner: a bearer-width bay is added to the right of the last
                        // regular bay, moved past the leftover when a leg connector was just
                        // added.
                        if (cornerOut.HasFlag(StructureCornerType.Return))
                        {
                            Bay linkBay = GetLastRegularBay();
                            lastBay = ModelFactory.CreateBayAtSide(linkBay, LayoutSides.Right, BearerMaterial);
                            if (ChildBays.Items.LastOrDefault().IsConnectorBay)
                            {
                                lastBay.Translate((currSegment.Direction() * sectionLength).To3D(0));
                            }
                            AddChildBay(lastBay);

                            // Turns under 90deg, adjusted by the placement sign, also make the
                            // right side a working side.
                            if (nextSegment != null && -sign * outExAngle < "90deg")
                            {
                                lastBay.WorkingSides = lastBay.WorkingSides.AddSides(LayoutSides.Right);
                            }
                        }
                        else if (i == placementLine.Segments.Count() - 1 && (hasOutSideCornerOut | attachReturnTransom))
                        {
                            //Mirror
                            Bay lb = ChildBays.GetFirst();
                            ConnectorBay cbay = ModelFactory.ConvertToConnectorBay(ModelFactory.DuplicateBay(lastBay));

                            cbay.Verticals[LayoutCorners.TopRight].MoveTo(lastBay.Verticals[LayoutCorners.BottomRight].BasePoint.To2D());
                            cbay.Verticals[LayoutCorners.TopLeft].MoveTo(lastBay.Verticals[LayoutCorners.BottomLeft].BasePoint.To2D());

                            if (attachReturnTransom)
                            {
                                cbay.SideSettings[LayoutSides.Right].Skip = true;
                                cbay.SideSettings[LayoutSides.Left].Skip = true;

                                cbay.Verticals.ForEach(x => x.Skip = true);
                                cbay.Verticals[LayoutCorners.BottomRight].MoveTo(lb.Verticals[
                                    inExAngle > 0
                                        ? LayoutCorners.TopLeft
                                        : LayoutCorners.BottomRight].BasePoint.To2D());
                                cbay.Verticals[LayoutCorners.BottomLeft].MoveTo(lb.Verticals[
                                    inExAngle > 0
                                        ? LayoutCorners.BottomLeft
                                        : LayoutCorners.TopRight].BasePoint.To2D());

                                cbay.GetDeckingOptions().UseSameSize = true;

                                double cbayRunnerLenth = cbay.Levels.BaseLevel.GetRunnerLength();

                                if (cbayRunnerLenth < 100 || UseReturnTransom ||
                                   (cbayRunnerLenth < uprightGap && DbContextManager.Default.MaterialLookup.GetPlankMaterials(
                                                      lastBay.PlankType,
                                                      lastBay.Levels.BaseLevel.GetRunnerLength()).IsNullOrEmpty()))
                                {
                                    cbay.GetDeckingOptions().SkipPlanks = true;
                                }

                                if (UseReturnTransom)
                                {
                                    lastBay.SideSettings[LayoutSides.Right].LedgerType =
                                        HorizontalTypes.RtLeg;
                                }
                            }
                            else
                            {
                                cbay.Verticals[LayoutCorners.BottomRight].MoveTo(lb.Verticals[LayoutCorners.TopRight].BasePoint.To2D());
                                cbay.Verticals[LayoutCorners.BottomLeft].MoveTo(lb.Verticals[LayoutCorners.TopLeft].BasePoint.To2D());
                            }

                            cbay.ResetSideMaterials(resetLedgerType: true);
                            cbay.ResetTransforms();
                            AddChildBay(cbay);
                        }
                    }
                }

                // Each wall records this structure on the placement side, and all bays reset their
                // transforms once placement is done.
                Walls.ForEach(x => x.AddRelatedStructure(this, new TransformLayout { Placement = PlacementSide }));
                ChildBays.ForEach(x => x.ResetTransforms());

                return Result.Ok();
            }
            catch (Exception ex)
            {
                return Notifications.AddError(string.Format(buildError, "building"), ex);
            }
        }

        public override Result UpdateScaffold()
        {
            try
            {
                if (base.UpdateScaffold().Failed)
                {
                    return Notifications.AddWarning(string.Format(buildError, "updating"));
                }

                // With no bays in memory they are loaded from storage. If none are found, the call
                // succeeds with a message and nothing changes.
                if (!ChildBays.Any())
                {
                    LoadChildBays();
                    if (!ChildBays.Any())
                    {
                        return Result.Ok("No child bay to update");
                    }
                }

                // Includes connector bays at this point, so the plank rules apply to them too.
                var singleBays = ChildBays.Items.OrderBy(b => b.OrderX).ToList();

                ///////////////////////////////////////
                // Set plank levels
                ///////////////////////////////////////
                if (NodesPerLevel <= 2 && PlankedLevelsConfig == PlankedLevels.Standard)
                {
                    PlankedLevelsConfig = PlankedLevels.EveryOther;
                }

                //Reset existing for update
                singleBays.SelectMany(x => x.Levels.GetPlankedLevels()).ToList().ForEach(x => x.IsPlanked = false);
                switch (PlankedLevelsConfig)
                {
                    case PlankedLevels.Standard:
                        singleBays.ForEach(b =>
                        {
                            b.Levels.Where(x => x.CanBePlanked()).ToList().ForEach(l => l.IsPlanked = true);
                        });
                        break;
                    case PlankedLevels.EveryOther:
                    case PlankedLevels.EveryOtherExcludeBase:
                        // The enum's numeric value is the step. Z orders are collected across all
                        // bays, so bays of different heights are planked at the same heights. Top
                        // levels are always planked.
                        int nth = (int)PlankedLevelsConfig;

                        var zOrders = singleBays.SelectMany(x => x.Levels.Items).Where(x => x.CanBePlanked()).Select(x => x.GetZOrder()).Distinct().OrderByDescending(x => x).ToList();
                        var plankedZOrders = zOrders.GetEveryNthMember(nth).ToList();
                        singleBays.ForEach(b =>
                        {
                            b.Levels.Items.Where(l => l.IsTopLevel() || plankedZOrders.Contains(l.GetZOrder()))
                                    .ToList()
                                    .ForEach(l => l.IsPlanked = true);
                        });
                        break;
                    case PlankedLevels.EveryOtherExcludeBelowTop:
                        singleBays.ForEach(b =>
                        {
                            b.Levels.Where(l => l.IsTopLevel())
                                    .ToList()
                                    .ForEach(l => l.IsPlanked = true);
                        });
                        break;
                    case PlankedLevels.EveryOtherBelowTop:
                        singleBays.ForEach(b =>
                        {
                            b.Levels.Where(l => l.IsTopLevel() || l.IsBelowTopLevel())
                                    .ToList()
                                    .ForEach(l => l.IsPlanked = true);
                        });
                        break;
                    case PlankedLevels.EveryOtherStagingBoardsHeight:
                        singleBays.ForEach(b =>
                        {
                            // Planks the top level and the two below it, by index distance from
                            // the top.
                            b.Levels.Where(l => (l.ParentBay.Levels.TopLevelIndex - l.Index).IsInSet(0, 1, 2))
                                    .ToList()
                                    .ForEach(l => l.IsPlanked = true);
                        });
                        break;
                    default:
                        break;
                }

                // A non-zero start level removes planks from levels that cannot use fall
                // protection.
                if (PlankStartLevel != 0)
                {
                    //Reset planked levels
                    singleBays.ForEach(b =>
                    {
                        b.Levels.GetPlankedLevels()
                        .Where(x => x.IsPlanked && !x.CanUseFallProtection())
                        .ToList().ForEach(l => l.IsPlanked = false);
                    });
                }

                // On bays marked RtLeg, each level's right face gets an RtLeg ledger when planked
                // and the bearer type otherwise, and its side material is rebuilt to match.
                if (UseReturnTransom)
                {
                    foreach (var bay in ChildBays.Items.Where(x => x.SideSettings[LayoutSides.Right].LedgerType == HorizontalTypes.RtLeg))
                    {
                        foreach (var lev in bay.Levels.Items)
                        {
                            lev.SideSettings
                                .GetOrCreateFace(LayoutSides.Right)
                                .LedgerType = lev.IsPlanked
                                    ? HorizontalTypes.RtLeg
                                    : BearerType;

                            lev.ResetSideMaterial(LayoutSides.Right, true, false);
                        }
                    }
                }

                ModelSearch.RejoinBays(ChildBays.Items, true, false);

                // Rebuilt after rejoining without connector bays, so braces and ties land only on
                // regular bays.
                singleBays = ChildBays.Items.Where(x => !x.IsConnectorBay).ToList().OrderBy(b => b.OrderX).ToList();
                double maxOrder = singleBays.LastOrDefault().OrderX;
                int i = 0;
                // Independent runs brace and tie each segment on its own; otherwise the bays are
                // grouped by parent structure id, or by an empty key when there is none.
                var baysGrouped = singleBays.GroupBy(x => IndependentRuns ? x.GroupTag : x.ParentStructureId?.ToString() ?? "");

                ///////////////////////////////////////
                // Add face braces
                ///////////////////////////////////////
                if (FaceBraceSpacing != 0 || FaceBraceAtEnd)
                {
                    foreach (var bayGroup in baysGrouped)
                    {
                        HeadDirection curDir = HeadDirection.Up;
                        i = 0;
                        // Index of the last bay in the group, so the end checks below apply per
                        // group.
                        maxOrder = bayGroup.Count() - 1;
                        foreach (var b in bayGroup.Select(x => x))
                        {
                            // Bays at or below BraceMinBaySize get no brace, but still advance the
                            // count. Example: spacing 3 over seven bays braces indexes 0, 3 and 6.
                            if (b.GetSideLength(LayoutSides.Bottom) > AppSettings.Default.BraceMinBaySize)
                            {
                                if ((FaceBraceSpacing != 0 && i % FaceBraceSpacing == 0) ||
                                    (FaceBraceAtEnd && (i == 0 || i == maxOrder)))
                                {
                                    b.VerticalBraceSides = LayoutSides.Bottom | LayoutSides.Top;
                                    b.SideSettings[LayoutSides.Bottom].BraceDirection = curDir;
                                    b.SideSettings[LayoutSides.Top].BraceDirection = curDir.OppositeDirection();
                                    // Direction flips only after a braced bay, so consecutive
                                    // braces alternate, and the bottom and top faces of one bay
                                    // always point opposite ways.
                                    curDir = curDir.OppositeDirection();
                                }
                            }
                            i++;
                        }
                    }
                }

                ///////////////////////////////////////
                // Add lateral braces
                ///////////////////////////////////////
                if (LateralBraceSpacing != 0 || LateralBraceAtEnd)
                {
                    foreach (var bayGroup in baysGrouped)
                    {
                        i = 0;
                        maxOrder = bayGroup.Count() - 1;
                        foreach (var b in bayGroup.Select(x => x))
                        {
                            // Left-side braces go on every spacing-th bay and on the first one;
                            // the last bay gets a right-side brace when end braces are set.
                            if ((LateralBraceSpacing != 0 && i % LateralBraceSpacing == 0) ||
                                (LateralBraceAtEnd && i == 0))
                            {
                                b.VerticalBraceSides = b.VerticalBraceSides.AddSides(LayoutSides.Left);
                            }
                            if (LateralBraceAtEnd && i == maxOrder)
                            {
                                b.VerticalBraceSides = b.VerticalBraceSides.AddSides(LayoutSides.Right);
                            }
                            i++;
                        }
                    }

                }
                ///////////////////////////////////
                //Add supported ties
                ///////////////////////////////////
                if (TieHorizontalSpacing != 0)
                {
                    // With no vertical spacing set, it is the floor of 15ft or 26ft, depending on
                    // the design standard, divided by the level height. Example: 26ft over 2m
                    // levels is about 3.96, so ties go every 3 levels.
                    int tieVertSpacing = TieVerticalSpacing == 0
                        ? (((FxValue)(SettingsManager.DesignStandard == DesignStandard.Layher ? "15ft" : "26ft")).Result(0) / LevelHeight.Result(0)).Floor()
                        : TieVerticalSpacing;
                    foreach (var bayGroup in baysGrouped)
                    {
                        i = 0;
                        maxOrder = bayGroup.Count() - 1;
                        foreach (var b in bayGroup.Select(x => x))
                        {
                            // Structure-level working side picks the tie sides: Top gives Top and
                            // Left, and otherwise Right and Bottom.
                            LayoutSides rtSide = WorkingSides == LayoutSides.Top ? LayoutSides.Top : LayoutSides.Right;
                            LayoutSides standSide = WorkingSides == LayoutSides.Top ? LayoutSides.Left : LayoutSides.Bottom;

                            if (i % TieHorizontalSpacing == 0)
                            {
                                b.GetTieOptions().VerticalSpacing = tieVertSpacing;
                                b.TieOptions.StartLevel = TieStartLevel;

                                // With Kwik corners, the first bay is tied only on its end side;
                                // other tied bays use the standing side.
                                if (b.OrderX == 0 && CornerType.HasFlag(StructureCornerType.Kwik))
                                {
                                    //Add start/end ties only
                                    b.TieSupportSides = rtSide;
                                }
                                else
                                {
                                    b.TieSupportSides = standSide;
                                }

                                b.ResetLevelTies();
                            }

                            // The last bay of each group also gets an end-side tie, added to any
                            // tie it already has.
                            if (i == maxOrder)
                            {
                                b.GetTieOptions().VerticalSpacing = tieVertSpacing;
                                b.TieOptions.StartLevel = TieStartLevel;
                                b.TieSupportSides = b.TieSupportSides.AddSides(rtSide);
                                b.ResetLevelTies();
                            }

                            i++;
                        }
                    }

                    ///////////////////////////////////////
                    // Add plan braces
                    ///////////////////////////////////////
                    var levGroup = singleBays
                        .Where(x => x.IsStraightBay() && x.GetSideLength(LayoutSides.Bottom) > 600)
                        .SelectMany(x => x.Levels.Items)
                        .GroupBy(x => x.ZOrder);

                    if (PlanBraceConfig != Exchange.Core.PlanBraceConfig.None)
                    {
                        // Every level that has tie support gets a plan brace.
                        levGroup.SelectMany(x => x).Where(x => x.TieSupportSides != LayoutSides.None).ToList().ForEach(x => x.AddPlanBrace = true);
                        // Alternate mode braces every level at a height that already has one, and
                        // flips every second one down in bay order.
                        if (PlanBraceConfig == Exchange.Core.PlanBraceConfig.Alternate)
                        {
                            foreach (var grp in levGroup)
                            {
                                if (grp.Any(x => x.AddPlanBrace))
                                {
                                    grp.ToList().ForEach(l => l.AddPlanBrace = true);
                                    grp.OrderBy(x => x.ParentBay.OrderX).ToList().GetEveryNthMember(2).ToList().ForEach(l =>
                                    {
                                        l.PlanBraceDirection = HeadDirection.Down;
                                    });
                                }
                            }
                        }
                    }
                }

                // Guardrails follow each bay's working sides, including the sides CreateScaffold
                // added at corners.
                ChildBays.ForEach(x => x.SetGuardrails(x.WorkingSides, false, true));

                return Result.Ok();
            }
            catch (Exception ex)
            {
                return Notifications.AddError(string.Format(buildError, "updating"), ex);
            }
        }

        //Get last bay that is not a connector
        private Bay GetLastRegularBay()
        {
            // Skips connector bays and bays no longer than the minimum guardrail gap, so narrow
            // bays are passed over when picking a bay to copy or attach to.
            return ChildBays.GetLast(x => !x.IsConnectorBay && x.GetSideLength(LayoutSides.Bottom) > SettingsManager.MinGuardrailGap);
        }

        private Bay GetLastConnectorBay()
        {
            return ChildBays.GetLast(x => x.IsConnectorBay);
        }

        /// <summary>
        /// Matches bays whose GroupTag is the segment's hash code as a string, in bay number order.
        /// </summary>
        private IEnumerable<Bay> GetBaysBySegment(Segment2 seg)
        {
            return ChildBays.Where(x => x.GroupTag == seg.GetHashCode().ToString()).OrderBy(x => x.Number);
        }

        protected override void AddChildBay(Bay bay)
        {
            // Base registration runs first. Tag and working sides are then overwritten, so callers
            // adjust WorkingSides after this method.
            base.AddChildBay(bay);

            bay.GroupTag = groupTag;
            bay.WorkingSides = WorkingSides;
            var jackPoints = bay.Verticals.GetBaseJackPoints();
            double angle = bay.GetSideAngle(LayoutSides.Top);
            // Walls under the two right-hand jack points whose face runs within 0.5 degree of the
            // bay's top side. The bay can span a joint, so these may be two different walls.
            var wallLeft = Walls.GetWallsAt(jackPoints[LayoutCorners.TopRight]).GetFirstOrDefault(x =>
                                                        MathLib.Angles.AreEqual(x.WallFace.XYAngle(), angle, 0.5));
            var wallRight = Walls.GetWallsAt(jackPoints[LayoutCorners.BottomRight]).GetFirstOrDefault(x =>
                                                        MathLib.Angles.AreEqual(x.WallFace.XYAngle(), angle, 0.5));

            // Spread handling applies when the bay spans two walls whose heights differ where they
            // meet.
            bool useMaxSpread = (wallLeft != wallRight) && !wallLeft.GetHeightAt(1).Eq(wallRight.GetHeightAt(0));

            // Distances from the left jack points to the nearest wall joint decide which wall sets
            // the elevation when the heights differ.
            double distLeft = Walls.ClosestJointDistanceTo(jackPoints[LayoutCorners.TopLeft]);
            double distRight = Walls.ClosestJointDistanceTo(jackPoints[LayoutCorners.BottomLeft]);

            // Links are recorded both ways; the bay sees each wall on the opposite side.
            wallLeft.AddRelatedBay(bay, new TransformLayout { Placement = PlacementSide });
            bay.AddRelatedCustomObject(wallLeft, new TransformLayout { Placement = PlacementSide.OppositeSide() });
            if (wallLeft != wallRight)
            {
                wallRight.AddRelatedBay(bay, new TransformLayout { Placement = PlacementSide });
                bay.AddRelatedCustomObject(wallRight, new TransformLayout { Placement = PlacementSide.OppositeSide() });
            }

            double baseElevationLeft = wallLeft.BaseElevationAt(jackPoints[LayoutCorners.TopRight]) - BaseOffset.Result(0);
            double baseElevationRight = wallRight.BaseElevationAt(jackPoints[LayoutCorners.BottomRight]) - BaseOffset.Result(0);

            if (bay.IsConnectorBay)
            {
                // A connector bay takes the higher of the two bases. A spanning bay follows the
                // side farther from the joint. Example: distLeft 1200 and distRight 300 give both
                // sides the left elevation.
                baseElevationLeft = baseElevationRight = MathLib.Max(baseElevationRight, baseElevationLeft);
            }
            else if (useMaxSpread)
            {
                if (distLeft >= distRight)
                {
                    baseElevationRight = baseElevationLeft;
                }
                else
                {
                    baseElevationLeft = baseElevationRight;
                }
            }

            Dictionary<LayoutCorners, double> baseHeights = new Dictionary<LayoutCorners, double>
            {
                [LayoutCorners.TopRight] = baseElevationLeft,
                [LayoutCorners.BottomRight] = baseElevationRight,
                [LayoutCorners.BottomLeft] = baseElevationRight,
                [LayoutCorners.TopLeft] = baseElevationLeft
            };

            double topElevationLeft = wallLeft.TopElevationAt(jackPoints[LayoutCorners.TopRight]) - TopOffset.Result(0);
            double topElevationRight = wallRight.TopElevationAt(jackPoints[LayoutCorners.BottomRight]) - TopOffset.Result(0);

            if (bay.IsConnectorBay)
            {
                // A connector bay takes the lower top. A spanning bay follows the left side when
                // it is at least as far from the joint, or when it is more than 20% of the right
                // distance and its top is more than a level higher. Example: 300 vs 1000 with tops
                // 6000 and 3500 and LevelHeight 2000 picks the left.
                topElevationLeft = topElevationRight = MathLib.Min(topElevationRight, topElevationLeft);
            }
            else if (useMaxSpread)
            {

                if (distLeft >= distRight || distLeft > distRight * 0.2 && topElevationLeft > topElevationRight + LevelHeight)
                {
                    topElevationRight = topElevationLeft;
                }
                else
                {
                    topElevationLeft = topElevationRight;
                }
            }

            Dictionary<LayoutCorners, double> topHeights = new Dictionary<LayoutCorners, double>
            {
                [LayoutCorners.TopRight] = topElevationLeft.Fix(),
                [LayoutCorners.BottomRight] = topElevationRight.Fix(),
                [LayoutCorners.BottomLeft] = topElevationRight.Fix(),
                [LayoutCorners.TopLeft] = topElevationLeft.Fix()
            };
            // Target top is the average of the two side tops.
            double bayElevation = (topHeights[LayoutCorners.TopRight] + topHeights[LayoutCorners.BottomRight]) / 2;
            // Only the first bay is sized here. CreateScaffold copies later bays from an earlier
            // regular bay, so they start with its levels.
            if (bay.OrderX == 0)
            {
                // Height for levels: target top minus the average base and the part below the base
                // node.
                double totalHeight = bayElevation - baseElevationLeft.Average(baseElevationRight) - bay.BelowBaseNodeHeight;

                bay.NodesPerLevel = NodesPerLevel;

                // Unless the top is measured to a level, the guardrail nodes above the top level
                // are taken off.
                if (!TopOffsetTarget.ToString().HasString("Level"))
                {
                    totalHeight -= bay.Levels.TopLevel.GetMaxNumGuardrailNodes() * bay.NodeSpacing_v;
                }

                if (totalHeight < NodeSpacing_v * 2)
                {
                    // The bay stays added, but returning here skips the jack and plank settings
                    // below.
                    Notifications.AddWarning("Unable to add bay at this location. Target height is too small");
                    return;
                }

                // A two-level bay that is too tall shrinks its level below the top. Otherwise a
                // level is removed and the total height is spread over the rest.
                if (totalHeight < bay.Levels.GetTotalHeight(true) && bay.Levels.Count() == 2)
                {
                    bay.Levels.GetBelowTopLevel().SetHeight(totalHeight);
                }
                else
                {
                    bay.Levels.RemoveLevel();
                    bay.SetTotalLevelHeight(totalHeight);
                }

                double delta = bayElevation - bay.GetTopElevation(TopOffsetTarget);
                double jackMax = (bay.VerticalOptions.JackMaxHeight ?? SettingsManager.JackMaxHeight).Result(0);

                // A gap of a full level or more adds a level and measures the gap again.
                if (delta >= bay.LevelHeight)
                {
                    bay.Levels.AddLevel();
                    bay.ResetTransforms();
                    delta = bayElevation - bay.GetTopElevation(TopOffsetTarget);
                }

                if (delta >= bay.NodeSpacing_v * 2)
                {
                    // A gap of at least two node spacings gets a bottom level of whole spacings,
                    // and the bay rises by that height. Example: a gap of 1300 with spacing 500
                    // adds 1000.
                    double remainder = (delta / bay.NodeSpacing_v).Floor() * bay.NodeSpacing_v;
                    bay.Levels.AddLevel(0, true, remainder);
                    bay.Translate(0, 0, remainder);

                    bay.ResetTransforms();
                    delta = bayElevation - bay.GetTopElevation(TopOffsetTarget);
                }

                // A single-bay gap of at least jackMax and under two spacings is clamped to
                // jackMax.
                if (delta >= jackMax && !useMaxSpread && delta < bay.NodeSpacing_v * 2)
                {
                    delta = jackMax;
                }

                bay.Translate(0, 0, delta);

                bay.SetBaseElevations(baseHeights, BaseOffsetTarget);
                // All levels above the first are planked on the first bay.
                bay.Levels.Items.Skip(1).ToList().ForEach(x => x.IsPlanked = true);
                BasePoint = bay.BasePoint;
            }
            else if (!Walls.AllFlatAndSameHeight())
            {
                bay.SetTopElevations(topHeights, TopOffsetTarget);
                bay.SetBaseElevations(baseHeights, BaseOffsetTarget);
            }


            // Sloped wall bases switch that side's verticals to equal-step jacks that follow the
            // slope.
            if (!wallLeft.WallFace.IsBaseFlat())
            {
                bay.Verticals[LayoutCorners.TopRight].BaseJackType = JackType.EqualSteps;
                bay.Verticals[LayoutCorners.TopLeft].BaseJackType = JackType.EqualSteps;
                bay.Verticals[LayoutCorners.TopRight].VerticalOptions.BaseSlope = FxValue.CreateAngle(wallLeft.WallFace.BaseSlopeAngle());
                bay.Verticals[LayoutCorners.TopLeft].VerticalOptions.BaseSlope = FxValue.CreateAngle(wallLeft.WallFace.BaseSlopeAngle());
            }
            if (!wallRight.WallFace.IsBaseFlat())
            {
                bay.Verticals[LayoutCorners.BottomRight].BaseJackType = JackType.EqualSteps;
                bay.Verticals[LayoutCorners.BottomLeft].BaseJackType = JackType.EqualSteps;

                bay.Verticals[LayoutCorners.BottomRight].VerticalOptions.BaseSlope = FxValue.CreateAngle(wallRight.WallFace.BaseSlopeAngle());
                bay.Verticals[LayoutCorners.BottomLeft].VerticalOptions.BaseSlope = FxValue.CreateAngle(wallRight.WallFace.BaseSlopeAngle());
            }

            // Full-height levels above the structure's base are planked. Ground levels of two
            // spacings or less are then unplanked, so this order decides levels that match both.
            bay.Levels.Where(x => x.GetHeight() >= LevelHeight
                                  && x.BaseElevation > BaseElevation)
                      .ToList().ForEach(x => x.IsPlanked = true);
            bay.Levels.Where(x => x.GetHeight() <= NodeSpacing_v * 2 && x.IsGroundLevel()).ToList().ForEach(x => x.IsPlanked = false);
        }
    }
}
