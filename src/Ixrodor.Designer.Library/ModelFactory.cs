/*
 * Builds, copies and reshapes bay models. Each bay gets four corner verticals, a set of levels and
 * per-side settings whose ledgers carry materials, and then has its transforms reset. Regular bays
 * are laid out as a rectangle from runner and bearer lengths. Bracket bays hang off one side of a
 * parent bay's level. Connector bays are an isosceles trapezoid built from four corner points.
 * Duplication and conversion copy a bay, then copy each child bay recursively through DuplicateBay
 * and reattach the copies. The remaining helpers add or remove levels across many bays and find
 * where the next bay should start.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Math3D;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Factory for creating and modifying <see cref="Bay"/> models
    /// </summary>
    public partial class ModelFactory
    {
        /// <summary>
        /// Create a new <see cref="Bay"/> using the default settings
        /// </summary>
        public static T CreateNewBay<T>() where T : Bay
        {
            // Activator.CreateInstance<T> needs a public parameterless constructor on T and throws
            // MissingMethodException otherwise.
            T qBay = Activator.CreateInstance<T>();

            // Bracket bays get a number only when NumberBracketBays is on, and every other type is
            // always numbered. The test compares the exact type, so a type derived from BracketBay
            // counts as not a bracket bay here.
            if (AppSettings.Default.NumberBracketBays || typeof(T) != typeof(BracketBay))
            {
                qBay.Number = DbContextManager.Default.GetNextBayNumber();
            }

            return qBay;
        }

        /// <summary>
        /// Create a new <see cref="Bay"/> T from an existing <see cref="Bay"/>
        /// </summary>
        public static T CreateNewBay<T>(Bay sourceBay) where T : Bay
        {
            T qBay = Bay.CreateFrom<T>(sourceBay);

            if (AppSettings.Default.NumberBracketBays || typeof(T) != typeof(BracketBay))
            {
                qBay.Number = DbContextManager.Default.GetNextBayNumber();
            }
            else
            {
                // Cleared explicitly, unlike the parameterless overload, so an unnumbered bracket
                // copy ends with no number whatever Number CreateFrom set.
                qBay.Number = null;
            }

            return qBay;
        }

        /// <summary>
        /// Create a full new <see cref="Bay"/> model using the specified parameters
        /// </summary>
        public static Bay CreateBay(MaterialLengthPair runner, MaterialLengthPair bearer, Vector3 basePoint, FxValue? rotation = null)
        {
            Bay qBay = CreateNewBay<Bay>();
            qBay.BasePoint = basePoint;
            qBay.BayType = BayType.REGULAR;

            // The runner may be null here, which makes qRunnerSize null; both sizes are later read
            // through Result with a fallback argument of 0.
            FxValue? qRunnerSize = runner?.GetLength(AppSettings.Default.RunnerSize);
            FxValue qBearerSize = bearer.GetLength(AppSettings.Default.BearerSize);

            double angle = rotation.Result(0);

            // The footprint is a rectangle: point 1 lies the runner length along the angle, and
            // points 2 and 3 lie the bearer length at a quarter turn. For example, base (0,0),
            // angle 0, runner 2000 and bearer 1000 give (0,0), (2000,0), (2000,1000) and (0,1000).
            Vector3[] points = new Vector3[4];

            points[0] = basePoint;
            points[1] = points[0].PolarOffset(qRunnerSize.Result(0), angle).FixedRound();
            points[2] = points[1].PolarOffset(qBearerSize.Result(0), angle + Math.PI / 2).FixedRound();
            points[3] = points[0].PolarOffset(qBearerSize.Result(0), angle + Math.PI / 2).FixedRound();

            // Corners are added counterclockwise BL, BR, TR, TL with indices 0 to 3, matching the
            // points array, so each vertical's layout tag agrees with its position.
            qBay.Verticals.Items.Add(new BayVertical() { ParentLayout = TransformLayout.BL, Index = 0, BasePoint = points[0] });
            qBay.Verticals.Items.Add(new BayVertical() { ParentLayout = TransformLayout.BR, Index = 1, BasePoint = points[1] });
            qBay.Verticals.Items.Add(new BayVertical() { ParentLayout = TransformLayout.TR, Index = 2, BasePoint = points[2] });
            qBay.Verticals.Items.Add(new BayVertical() { ParentLayout = TransformLayout.TL, Index = 3, BasePoint = points[3] });

            qBay.Verticals.ForEach(x => x.MapToEntity());

            // A regular bay starts with two levels, and only the top one is planked.
            qBay.Levels.Items.Add(new BayLevel() { Index = 0 });
            qBay.Levels.Items.Add(new BayLevel() { Index = 1 });
			qBay.Levels.TopLevel.IsPlanked = true;

            qBay.Levels.ForEach(x => x.MapToEntity());

            qBay.SideSettings.AddAllFaces();

            // FRONT and BACK span BL–BR and TL–TR, the runner edges, so they take the runner
            // material; LEFT and RIGHT span the bearer edges.
            qBay.SideSettings[LayoutSides.FRONT].GetSideOptions().GetLedgerOptions().SetMaterial(runner.Material, runner.Length);
            qBay.SideSettings[LayoutSides.RIGHT].GetSideOptions().GetLedgerOptions().SetMaterial(bearer.Material, bearer.Length);
            qBay.SideSettings[LayoutSides.BACK].GetSideOptions().GetLedgerOptions().SetMaterial(runner.Material, runner.Length);
            qBay.SideSettings[LayoutSides.LEFT].GetSideOptions().GetLedgerOptions().SetMaterial(bearer.Material, bearer.Length);
            qBay.SideSettings.ForEach(x => x.MapToEntity());

            // SystemOptions is read null-conditionally, so the brace direction is set only when
            // options exist and the system type is MOD_SAFE.
            if (DbContextManager.Default.SystemOptions?.SystemType == SystemTypes.MOD_SAFE)
            {
                qBay.VerticalBraceDirection = HeadDirection.AB;
            }

            // Called after verticals, levels and sides are all in place, so the reset sees the
            // finished bay.
            qBay.ResetTransforms();

            return qBay;
        }

        /// <summary>
        /// Create a <see cref="Bay"/> model using the specified runner and bearer <see cref="Material"/>
        /// </summary>
        public static Bay CreateBay(Vector3 basePoint, Material runner = null, Material bearer = null, FxValue? angle = null)
        {
            // Missing materials fall back to the context defaults; if a default is also missing,
            // the method throws before any bay is created.
            if (runner == null)
            {
                runner = DbContextManager.Default.DefaultRunner;
            }

            if (bearer == null)
            {
                bearer = DbContextManager.Default.DefaultBearer;
            }

            if (runner == null || bearer == null)
            {
                throw new ArgumentNullException();
            }

            // Each pair carries a null length, which leaves the length to GetLength in the main
            // overload.
            return CreateBay((runner, null), (bearer, null), basePoint, angle);
        }

        /// <summary>
        /// Create a <see cref="Bay"/> model using the default <see cref="Material"/> with the specified runner and bearer sizes
        /// </summary>
        public static Bay CreateBay(Vector3 basePoint, FxValue runnerSize, FxValue bearerSize, FxValue? angle = null)
        {
            // The lookup searches for a ledger or tube matching the requested size; when none is
            // found, the default runner or bearer is used instead.
            var qRunnerStock = DbContextManager.Default.MaterialLookup.FindLedgerOrTube((double)runnerSize, IntervalD.ExactFit, IntervalD.From(304.8)) ?? DbContextManager.Default.DefaultRunner;
            var qBearerStock = DbContextManager.Default.MaterialLookup.FindLedgerOrTube((double)bearerSize, IntervalD.ExactFit, IntervalD.From(304.8)) ?? DbContextManager.Default.DefaultBearer;

            // Only tube stock keeps the requested size as an explicit length; a ledger is passed
            // with a null length, so its own length applies.
            return CreateBay(
                (qRunnerStock, qRunnerStock.IsTube() ? (FxValue?)runnerSize : null),
                (qBearerStock, qBearerStock.IsTube() ? (FxValue?)bearerSize : null),
                basePoint,
                angle
            );
        }

        /// <summary>
        /// Add a bracketbay @ a BayLevel's level
        /// </summary>
        public static BracketBay AddBracketBayTo(BayLevel level, LayoutSides attachSide, Material bracket = null)
        {
            return AddBracketBay(level.ParentBay, level.Index, attachSide, bracket);
        }

        /// <summary>
        /// Add a bracketbay @ a BayLevel's level
        /// </summary>
        public static BracketBay AddBracketBay(Bay parentBay, int levelIndex, LayoutSides attachSide, Material bracket = null)
        {
            // A bracket material that is not supplied falls back to the default side bracket,
            // which is taken before the parent is validated.
            if (bracket == null)
            {
                bracket = DbContextManager.Default.DefaultSideBracket;
            }

            if (parentBay == null 
                || parentBay.Verticals.Items.IsNullOrEmpty() 
                || parentBay.Levels.Items.IsNullOrEmpty())
            {
                throw new ArgumentException("Invalid parent Bay");
            }

            BayLevel qParentLevel = parentBay.Levels.GetLevelByIndex(levelIndex);

            if (qParentLevel == null)
            {
                throw new ArgumentOutOfRangeException("Invalid Bay level to support this Bracket Bay");
            }

            // If the level already has a bracket bay on this side, that bay is returned as is, so
            // repeated calls never add a second bracket.
            var qSmartBay = qParentLevel.GetBracketBay(attachSide);
            
            if (qSmartBay != null)
            {
                return qSmartBay; 
            }

            // The parent's ledger on the attach side is reused for the bracket's support and
            // overhang sides.
            var qLedger = parentBay.GetLedgerMaterial(attachSide);

            qSmartBay = CreateNewBay<BracketBay>();
            qSmartBay.SupportLevelIndex = levelIndex;
            qSmartBay.ParentSide = attachSide;
            // The bracket rests on the parent through the side opposite the one it is attached at,
            // so a bracket on the parent's RIGHT has its support on its own opposite side.
            qSmartBay.SupportSide = attachSide.OppositeSide();
            // Netting and working flags carry over only when the parent level has them on the
            // attach side, and they land on the bracket's overhang side.
            if (qParentLevel.NettingSides.HasFlag(attachSide))
            {
                qSmartBay.NettingSides = qSmartBay.OverhangSide;
            }
            if (qParentLevel.WorkingSides.HasFlag(attachSide))
            {
                qSmartBay.WorkingSides = qSmartBay.OverhangSide;
            }
            // The parent is set first, then the parent's options are persisted onto the bracket.
            qSmartBay.SetParentBay(parentBay);
            qSmartBay.PersistOptions(parentBay.SystemOptions);

            // When the parent defines top-level options, the bracket drops its own top-level,
            // guardrail and plank-type settings that came from the persisted options.
            if (parentBay?.SystemOptions.TopLevelOptions != null)
            {
                qSmartBay.SystemOptions.TopLevelOptions = null;

                if (qSmartBay.SideOptions != null)
                {
                    qSmartBay.SideOptions.NumGuardrails = null;
                    qSmartBay.SideOptions.GuardrailType = null;
                    qSmartBay.SideOptions.GuardrailMaterial = null;
                }

                if (qSmartBay.DeckingOptions != null)
                {
                    qSmartBay.DeckingOptions.PlankType = null;
                }
            }

            // Unlike CreateBay, no base points are given here.
            qSmartBay.Verticals.Items.Add(new BayVertical() { ParentLayout = TransformLayout.BL, Index = 0 });
            qSmartBay.Verticals.Items.Add(new BayVertical() { ParentLayout = TransformLayout.BR, Index = 1 });
            qSmartBay.Verticals.Items.Add(new BayVertical() { ParentLayout = TransformLayout.TR, Index = 2 });
            qSmartBay.Verticals.Items.Add(new BayVertical() { ParentLayout = TransformLayout.TL, Index = 3 });

            // A bracket bay has a single level, and it is planked.
            qSmartBay.Levels.Items.Add(new BayLevel() { Index = 0 });
            qSmartBay.Levels.BaseLevel.IsPlanked = true;

            qSmartBay.SideSettings.AddAllFaces();

            // The support and overhang sides use the parent's ledger, and the two sides in
            // SideBracketSides use the bracket material.
            qSmartBay.SideSettings[qSmartBay.SupportSide].SideOptions.GetLedgerOptions().SetMaterial(qLedger);
            qSmartBay.SideSettings[qSmartBay.SideBracketSides.Item1].SideOptions.GetLedgerOptions().SetMaterial(bracket);
            qSmartBay.SideSettings[qSmartBay.OverhangSide].SideOptions.GetLedgerOptions().SetMaterial(qLedger);
            qSmartBay.SideSettings[qSmartBay.SideBracketSides.Item2].SideOptions.GetLedgerOptions().SetMaterial(bracket);

            qSmartBay.ResetTransforms();

            // Runs after ResetTransforms and clears the support side, the side facing the parent.
            qSmartBay.ClearSides(qSmartBay.SupportSide, true);

            if (qSmartBay.IsStubBracket())
            {
                qSmartBay.Levels.BaseLevel.GuardrailSides = LayoutSides.NONE;
            }

            // Bracket bays get no base jacks at any corner.
            qSmartBay.BaseJackSides = LayoutCorners.NONE;
            qSmartBay.Verticals.ForEach(x => x.SetParentBay(qSmartBay)); // the verticals inherit the bracket's own options now
            // Planks run NEGATIVE when a side bracket is on the LEFT and POSITIVE otherwise.
            qSmartBay.PlankDirection = qSmartBay.SideBracketSides.Contains(LayoutSides.LEFT) ? AlignDirection.NEGATIVE : AlignDirection.POSITIVE;

            return qSmartBay;
        }

        /// <summary>
        /// Builds a trapezoid whose short base is the inner span and whose long top edge is the
        /// outer span, centred on each other. The outer span comes from the runner or a best-fit
        /// lookup near 2500, falling back to 2500. The inner span comes from the bearer or a lookup
        /// near half the outer span within -250 to 750, falling back to 1250.
        /// </summary>
        public static ConnectorBay CreateConnectorBay(Vector3 basePoint, FxValue? runner = null, FxValue? bearer = null)
        {
            double dOuterSpan = (runner ?? DbContextManager.Default.MaterialLookup.FindLedgerOrTube(2500, IntervalD.BestFit, IntervalD.TubeTol)?.Length)?.Result(0) ?? 2500;

            double dInnerSpan = (bearer ?? DbContextManager.Default.MaterialLookup.FindLedgerOrTube(0.5 * dOuterSpan, new IntervalD(-250, 750), IntervalD.TubeTol)?.Length)?.Result(0) ?? 1250;

            // The square root below is real only while the offset stays below the inner span,
            // which needs the inner span to exceed a third of the outer. The 0.375 threshold
            // triggers a retry before that limit: with outer 2500 an inner of 900 is under 937.5,
            // so a span at or above 1250 is sought next.
            if (dInnerSpan < 0.375 * dOuterSpan)
            {
                dInnerSpan = DbContextManager.Default.MaterialLookup.FindLedgerOrTube(0.5 * dOuterSpan, IntervalD.BestOver, IntervalD.TubeTol)?.Length?.Result(0)
                    ?? DbContextManager.Default.MaterialLookup.FindLedgerOrTube(1250, IntervalD.BestFit, IntervalD.TubeTol)?.Length.Result(0)
                    ?? 1250;
            }

            // Half the difference puts the short base centred under the long edge: 2500 and 1250
            // give an offset of 625.
            double dSpanOffset = (dOuterSpan - dInnerSpan) / 2;

            var qCorners = new Dictionary<LayoutCorners, Vector3>();

            // The depth makes each slanted side exactly the inner span long. With inner 1250 and
            // offset 625 the depth is sqrt(1562500 − 390625) ≈ 1082.5, and BL (625,0) to TL
            // (0,1082.5) measures 1250.
            var dLength = MathLib.Sqrt(MathLib.Pow(dInnerSpan, 2) - MathLib.Pow(dSpanOffset, 2));

            qCorners[LayoutCorners.BL] = Vector3Ext.PolarOffset(basePoint, dSpanOffset, 0);
            qCorners[LayoutCorners.BR] = Vector3Ext.PolarOffset(qCorners[LayoutCorners.BL], dInnerSpan, 0);
            qCorners[LayoutCorners.TL] = Vector3Ext.Translate(basePoint, 0, dLength);
            qCorners[LayoutCorners.TR] = Vector3Ext.PolarOffset(qCorners[LayoutCorners.TL], dOuterSpan, 0);

            return CreateConnectorBay(qCorners);
        }

        public static ConnectorBay CreateConnectorBay(Dictionary<LayoutCorners, Vector3> corners)
        {
            // Exactly four entries are required, and they must be the BL, BR, TR and TL keys; any
            // other key fails at the indexer below with KeyNotFoundException.
            if (corners.Count() != 4)
            {
                throw new ArgumentException("4 corner points are required");
            }

            ConnectorBay qConnectorBay = CreateNewBay<ConnectorBay>();
            qConnectorBay.BasePoint = corners[LayoutCorners.BL];
            qConnectorBay.BayType = BayType.CONNECTOR;

            qConnectorBay.Verticals.Items.Add(new BayVertical() { ParentLayout = TransformLayout.BL, Index = 0, BasePoint = corners[LayoutCorners.BL] });
            qConnectorBay.Verticals.Items.Add(new BayVertical() { ParentLayout = TransformLayout.BR, Index = 1, BasePoint = corners[LayoutCorners.BR] });
            qConnectorBay.Verticals.Items.Add(new BayVertical() { ParentLayout = TransformLayout.TR, Index = 2, BasePoint = corners[LayoutCorners.TR] });
            qConnectorBay.Verticals.Items.Add(new BayVertical() { ParentLayout = TransformLayout.TL, Index = 3, BasePoint = corners[LayoutCorners.TL] });

            qConnectorBay.Levels.Items.Add(new BayLevel() { Index = 0 });
            qConnectorBay.Levels.TopLevel.IsPlanked = true;

            qConnectorBay.SideSettings.AddAllFaces();

            // Each side's ledger length is the measured corner distance in millimetres; the
            // default trapezoid gives FRONT 1250, RIGHT 1250, BACK 2500 and LEFT 1250.
            qConnectorBay.SideSettings[LayoutSides.FRONT].SideOptions.SetLedgerOptions(corners[LayoutCorners.BL].DistanceTo(corners[LayoutCorners.BR]).ToFxValue(UnitType.MM), null);
            qConnectorBay.SideSettings[LayoutSides.RIGHT].SideOptions.SetLedgerOptions(corners[LayoutCorners.BR].DistanceTo(corners[LayoutCorners.TR]).ToFxValue(UnitType.MM), null);
            qConnectorBay.SideSettings[LayoutSides.BACK].SideOptions.SetLedgerOptions(corners[LayoutCorners.TR].DistanceTo(corners[LayoutCorners.TL]).ToFxValue(UnitType.MM), null);
            qConnectorBay.SideSettings[LayoutSides.LEFT].SideOptions.SetLedgerOptions(corners[LayoutCorners.TL].DistanceTo(corners[LayoutCorners.BL]).ToFxValue(UnitType.MM), null);
            // Where a BAND horizontal is found for a side's ledger options, it replaces the ledger
            // material; otherwise the length-only setting stays.
            qConnectorBay.SideSettings.ForEach(x => { var qBandMaterial = x.LedgerOptions.GetMaterial(DbContextManager.Default.MaterialLookup.AllHorizontals, HorizontalTypes.BAND); if (qBandMaterial != null) { x.LedgerOptions.SetMaterial(qBandMaterial, null, false); } });

            qConnectorBay.ResetTransforms();

            return qConnectorBay;
        }

        /// <summary>
        /// Convert the specified <see cref="Bay"/> into a <see cref="ConnectorBay"/> preserving structural members and child bays
        /// </summary>
        public static ConnectorBay ConvertToConnectorBay(Bay regularBay)
        {
            ConnectorBay newBay = ConnectorBay.CreateFrom(regularBay);

            // The type tests call DuplicateBay with the child's concrete type as T, so each copy
            // is created as a BracketBay, ConnectorBay or plain Bay to match its child.
            foreach (var child in regularBay.ChildBays.Items)
            {
                if (child is BracketBay bracket)
                {
                    newBay.ChildBays.Items.Add(DuplicateBay(bracket));
                }
                else if (child is ConnectorBay connector)
                {
                    newBay.ChildBays.Items.Add(DuplicateBay(connector));
                }
                else
                {
                    newBay.ChildBays.Items.Add(DuplicateBay(child));
                }
            }

            // The converted bay has no ladders, is no longer a stair landing, and is detached from
            // a parent stair tower.
            newBay.AddLadders = false;
            newBay.LadderRuns.Clear();

            if (newBay.IsStairLandingBay)
            {
                newBay.BayType = BayType.REGULAR;
            }

            if (regularBay.ParentStructure is StairTower)
            {
                newBay.ParentStructureId = null;
            }

            // Done after all copies are added, so every copied child points to the new bay rather
            // than to the original.
            newBay.ChildBays.ForEach(x => x.SetParentBay(newBay));

            newBay.PersistOptions(regularBay.SystemOptions);

            return newBay;
        }

        /// <summary>
        /// Create a copy of an existing <see cref="Bay"/> at the new basepoint and preserving structural members and child bays
        /// </summary>
        public static T DuplicateBay<T>(T sourceBay, Vector3? newBasePoint = null) where T : Bay
        {
            // Copies recurse through the whole tree of child bays; each copy is numbered by the
            // rules of CreateNewBay for its type.
            T newBay = CreateNewBay<T>(sourceBay);

            foreach (var child in sourceBay.ChildBays.Items)
            {
                if (child is BracketBay bracket)
                {
                    newBay.ChildBays.Items.Add(DuplicateBay(bracket));
                }
                else if (child is ConnectorBay connector)
                {
                    newBay.ChildBays.Items.Add(DuplicateBay(connector));
                }
                else
                {
                    newBay.ChildBays.Items.Add(DuplicateBay(child));
                }
            }

            newBay.AddLadders = false;
            newBay.LadderRuns.Clear();

            if (newBay.IsStairLandingBay) 
            {
                newBay.BayType = BayType.REGULAR;
            }

            if (sourceBay.ParentStructure is StairTower)
            {
                newBay.ParentStructureId = null;
            }

            newBay.ChildBays.ForEach(x => x.SetParentBay(newBay));

            // The move happens after the children are reattached, and the source options are
            // persisted last.
            if (newBasePoint != null)
            {
                newBay.MoveTo(newBasePoint.Value);
            }

            newBay.PersistOptions(sourceBay.SystemOptions);

            return newBay;
        }

        /// <summary>
        /// Create a new <see cref="Bay"/> model from an existing <see cref="Bay"/> at the specified side and using at the specified material
        /// </summary>
        public static Bay CreateBayAtSide(Bay sourceBay, LayoutSides side, MaterialLengthPair newMaterial)
        {
            // A null pair passes null material and length to the other overload.
            return CreateBayAtSide(sourceBay, side, newMaterial?.Material, newMaterial?.Length);
        }

        /// <summary>
        /// Add level to each <see cref="Bay"/> in the collection and skip stair bays unless enforced
        /// </summary>
        public static void AddLevelToBays(IEnumerable<Bay> bays, bool enforce = false)
        {
            foreach (Bay qBay in bays)
            {
                // Stair and stair landing bays are skipped unless enforce is set.
                if (!enforce && (qBay.IsStairBay || qBay.IsStairLandingBay))
                {
                    continue;
                }

                var qLevel = qBay.Levels.AddLevel(null, false);

                // On a bracket bay, every level above the base has its side-bracket ledgers reset;
                // ToList takes a snapshot before the edges are changed.
                if (qBay.IsBracketBay && qLevel.Index > 0)
                {
                    var qBracketEdges = qLevel.SideSettings.Where(x => x.HasSideBracketLedger()).ToList();
                    
                    foreach (var qEdge in qBracketEdges)
                    {
                        qEdge.LedgerOptions.ResetMaterial();
                    }
                }
            }
        }

        /// <summary>
        /// Remove top <see cref="BayLevel"/> from specified <see cref="Bay"/>'s from the collection and skip stair bays unless enforced
        /// </summary>
        public static void RemoveTopLevels(IEnumerable<Bay> bays, bool enforce = false)
        {
            // Bays with one level are filtered out, so this method never leaves a bay without a
            // level.
            foreach (Bay qBay in bays.Where(x => x.Levels.Count() > 1))
            {
                if (!enforce && (qBay.IsStairBay || qBay.IsStairLandingBay))
                {
                    continue;
                }

                if (qBay.IsBracketBay && qBay.Levels.Count() == 1)
                {
                    continue;
                }

                qBay.Levels.RemoveLevel();
            }
        }

        /// <summary>
        /// Get the next basepoint given the Bay and the side of the bay to build next to
        /// Optionally supply a new length for the bay being built
        /// </summary>
        public static Vector3 GetNextBayBasePoint(Bay bay, LayoutSides side, FxValue? newSize = null)
        {
            Vector3 point;

            switch (side)
            {
                case LayoutSides.RIGHT:
                    // On the RIGHT, the next bay starts at this bay's BR vertical, so the two bays
                    // share an edge; on the BACK it starts at the TL vertical.
                    point = bay.Verticals[LayoutCorners.BR].BasePoint;
                    break;
                case LayoutSides.FRONT:
                    // On the FRONT, the left base segment is reversed and extended by the new
                    // size, or by this bay's left length when no size is given, and its B end is
                    // used.
                    point = bay.GetSideBaseSegment(LayoutSides.LEFT).Negate().ExtendBy(newSize.Result() ?? bay.GetSideLength(LayoutSides.LEFT)).B;
                    break;
                case LayoutSides.LEFT:
                    // On the LEFT, the front base segment is extended by the new size, or by the
                    // front length, and its B end is used.
                    point = bay.GetSideBaseSegment(LayoutSides.FRONT).ExtendBy(newSize.Result() ?? bay.GetSideLength(LayoutSides.FRONT)).B;
                    break;
                case LayoutSides.BACK:
                    point = bay.Verticals[LayoutCorners.TL].BasePoint;
                    break;
                default:
                    // Any other side value returns the bay's own base point.
                    point = bay.BasePoint;
                    break;
            }

            return point;
        }
    }
}
