namespace Ixrodor.Designer.Library {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Ixrodor.Designer.Core;
	using Ixrodor.Exchange.Core;
	using Math3D;

	public partial class CircularScaffold {

		/// <summary>
		/// Calculates the location of ledgers around the circle with trapezoid bays: the runners of each bay span the same
		/// central angle on the exterior and the work face circle, the bearers are radial.
		/// </summary>
		private Result DoTrapezoidLayout() {
			double fillAngle = FillAngle.ResultIn("deg");
			double standardAngle = TargetCircle.CentralAngle_deg(RunnerSize.Result());
			if (MathLib.IsNaNOrInfinity(standardAngle) || standardAngle <= 0) {
				return Notifications.AddError("Unable to build scaffold layout for selected materials and tank dimensions.", null);
			}

			List<(double angle, Material material)> bays = new List<(double, Material)>();
			if (IdenticalBays) {
				// the fewest equal bays that are not larger than a standard bay
				int count = Math.Max(1, (int)Math.Ceiling(MathLib.Divide(fillAngle, standardAngle) - 0.01));
				double angle = fillAngle / count;
				Material ledger = FindTargetLedger(angle);
				if (ledger == null) {
					return Notifications.AddWarning("Unable to find material for runner ledger (" + TargetCircle.ChordLength(MathLib.Angles.FromDegrees(angle)).ToFxDistance().DisplayFormula(2) + ")");
				}
				bays.AddRange(Enumerable.Repeat((angle, ledger), count));
			} else {
				Material runner = RunnerMaterial;
				if (FitBestLedger) {
					// the ledger that leaves the smallest remainder
					Material best = GetCandidLedgerMaterials().Where(x => x.Length.Result(0) > 0).OrderBy(x => fillAngle % TargetCircle.CentralAngle_deg(x.Length.Result(0))).FirstOrDefault();
					if (best != null) {
						runner = best;
						standardAngle = TargetCircle.CentralAngle_deg(best.Length.Result(0));
					}
				}
				int count = MathLib.Divide(fillAngle, standardAngle).Floor(1e-6);
				double leftOver = fillAngle - count * standardAngle;
				bays.AddRange(Enumerable.Repeat((standardAngle, runner), count));
				// Remainders of 0.01 degrees or less are dropped, so the last bay may stop that
				// far short of the fill angle.
				if (leftOver > 0.01) {
					// A leftover whose chord is below MinLegDist is merged into the preceding bay,
					// which can make that bay wider than standard. With no preceding bay, the
					// leftover still becomes a bay of its own.
					if (bays.Any() && TargetCircle.ChordLength(MathLib.Angles.FromDegrees(leftOver)) < AppSettings.Default.MinLegDist) {
						// too small for a bay of its own: the last bay takes it
						leftOver += bays.Last().angle;
						bays.RemoveAt(bays.Count - 1);
					}
					// FindTargetLedger can return null here. The loop below then looks up a ledger
					// or tube per circle by chord length.
					bays.Add((leftOver, FindTargetLedger(leftOver)));
				}
			}

			// The two cursors advance by the same angle, so both runners of a trapezoid bay span
			// the same central angle.
			double outerAngleFromStart = StartAngle.ResultIn("deg");
			double innerAngleFromStart = outerAngleFromStart;
			for (int i = 0; i < bays.Count; i++) {
				int bayNo = i + 1;
				double angle = bays[i].angle;
				// Only the target side takes the chosen material. The other side is looked up by
				// its own chord length.
				Material outerMaterial = MaterialTargetSide == StructureSide.Outside ? bays[i].material : null;
				Material innerMaterial = MaterialTargetSide == StructureSide.Inside ? bays[i].material : null;
				outerMaterial = outerMaterial ?? DbContextManager.Default.MaterialLookup.FindLedgerOrTube(ExteriorCircle.ChordLength(MathLib.Angles.FromDegrees(angle)), IntervalD.ExactFit, IntervalD._1ft);
				innerMaterial = innerMaterial ?? DbContextManager.Default.MaterialLookup.FindLedgerOrTube(WorkFaceCircle.ChordLength(MathLib.Angles.FromDegrees(angle)), IntervalD.ExactFit, IntervalD._1ft);

				LayoutHorizontal outerLedger = new LayoutHorizontal { Material = outerMaterial, StraightBay = false, BayNo = bayNo };
				// Without a material, or for a tube, the chord length is stored as the bay size so
				// the tube can be cut to fit.
				if (outerMaterial == null || outerLedger.IsTube()) {
					outerLedger.Horizontal.BaySize = ExteriorCircle.ChordLength(MathLib.Angles.FromDegrees(angle)).ToFxDistance();
				}
				LayoutHorizontal innerLedger = new LayoutHorizontal { Material = innerMaterial, StraightBay = false, BayNo = bayNo };
				if (innerMaterial == null || innerLedger.IsTube()) {
					innerLedger.Horizontal.BaySize = WorkFaceCircle.ChordLength(MathLib.Angles.FromDegrees(angle)).ToFxDistance();
				}
				AddOutsideLedger(angle, outerLedger, ref outerAngleFromStart);
				AddInsideLedger(angle, innerLedger, ref innerAngleFromStart);
				// Bearers join the runners just added for this bay, so they must follow
				// AddOutsideLedger and AddInsideLedger. The bottom bearer runs from the exterior
				// end to the work-face start; the top bearer runs the reverse way.
				AddBearerLedger(ExteriorRunners.LastOrDefault(), WorkFaceRunners.LastOrDefault(), new LayoutHorizontal { Material = BearerMaterial, BaySide = LayoutSides.Bottom, BayNo = bayNo });
				AddBearerLedger(WorkFaceRunners.LastOrDefault(), ExteriorRunners.LastOrDefault(), new LayoutHorizontal { Material = BearerMaterial, BaySide = LayoutSides.Top, BayNo = bayNo });
			}
			if (AddSideBrackets && BracketMaterial != null) {
				AddBracketBayLedgers();
			}
			return Result.Ok();
		}

		/// <summary>
		/// A ledger (or else a tube) for a runner spanning the central angle on the target circle
		/// </summary>
		private Material FindTargetLedger(double angle) {
			double length = TargetCircle.ChordLength(MathLib.Angles.FromDegrees(angle));
			return MaterialHelper.GetMaterialByLength(length, DbContextManager.Default.MaterialLookup.Ledgers, MaterialFitType.Closest, 25)
				?? DbContextManager.Default.MaterialLookup.FindLedgerOrTube(length, IntervalD.ExactFit, IntervalD._1ft);
		}

		/// <summary>
		/// The connector ledger which, paired with a standard bay, fills the fill angle with the smallest remainder
		/// </summary>
		private MaterialLengthPair FindBestConnector() {
			double fillAngle = FillAngle.ResultIn("deg");
			double standardAngle = TargetCircle.CentralAngle_deg(RunnerSize.Result());
			// Remainder of the fill angle after whole pairs of one standard bay and one connector
			// of the given length.
			Func<double, double> leftOver = length => {
				double pairAngle = standardAngle + TargetCircle.CentralAngle_deg(length);
				return fillAngle - MathLib.Divide(fillAngle, pairAngle).Floor(1e-6) * pairAngle;
			};

			Material ledger = GetCandidLedgerMaterials().OrderBy(x => leftOver(x.Length.Result(0))).FirstOrDefault();
			// A ledger is accepted when it leaves at most 1 degree unfilled.
			if (ledger != null && leftOver(ledger.Length.Result(0)) <= 1) {
				return new MaterialLengthPair(ledger, null);
			}

			// a tube cut to the length that closes the circle
			Material tube = GetCandidTubeMaterials().FirstOrDefault(x => x.IsTube());
			if (tube != null) {
				double connectorSize = (ledger ?? tube).Length.Result(0);
				int count = Math.Max(1, MathLib.Divide(fillAngle, standardAngle + TargetCircle.CentralAngle_deg(connectorSize)).Floor(1e-6));
				// The connector is stretched so that count pairs fill the angle exactly. With a
				// fill of 360, a standard angle of 10 and a connector angle of 6, count = 22 and
				// the connector becomes 360 / 22 − 10 ≈ 6.36 degrees. A result of zero or less
				// means the standard bay alone exceeds each share, and the method falls back
				// below.
				double connectorAngle = fillAngle / count - standardAngle;
				if (connectorAngle > 0) {
					return new MaterialLengthPair(tube, TargetCircle.ChordLength(MathLib.Angles.FromDegrees(connectorAngle)).ToFxDistance());
				}
			}
			return new MaterialLengthPair(ledger ?? OuterConnectorMaterial, null);
		}

		/// <summary>
		/// Adds the side bracket ledgers of the straight bays and the runners of the bracket bays filling the gaps between them
		/// </summary>
		private void AddBracketBayLedgers() {
			double bracketSize = BracketSize.Result(0);
			Dictionary<int, (Vector3 start, Vector3 end)> fronts = new Dictionary<int, (Vector3, Vector3)>();
			foreach (LayoutHorizontal runner in WorkFaceRunners.Where(x => x.StraightBay && x.BayNo != null)) {
				// brackets stand square to the runner, towards the tank
				double angle = runner.StartPoint.Mid(runner.EndPoint).VectorTo(CenterPoint).XYAngle() + (ScaffoldIsInside ? Math.PI : 0);
				Vector3 frontStart = runner.StartPoint.PolarOffset(bracketSize, angle);
				Vector3 frontEnd = runner.EndPoint.PolarOffset(bracketSize, angle);
				SideBrackets.Add(new LayoutHorizontal { Material = BracketMaterial, StraightBay = true, BayNo = runner.BayNo, StartPoint = runner.StartPoint, EndPoint = frontStart });
				SideBrackets.Add(new LayoutHorizontal { Material = BracketMaterial, StraightBay = true, BayNo = runner.BayNo, StartPoint = runner.EndPoint, EndPoint = frontEnd });
				BracketSupportRunners.Add(new LayoutHorizontal { Material = runner.Material, StraightBay = true, BayNo = runner.BayNo, StartPoint = runner.EndPoint, EndPoint = runner.StartPoint });
				BracketFrontRunners.Add(new LayoutHorizontal { Material = runner.Material, StraightBay = true, BayNo = runner.BayNo, StartPoint = frontStart, EndPoint = frontEnd });
				// The bracket fronts are keyed by bay number for the gap-filling pass below.
				fronts[runner.BayNo.Value] = (frontStart, frontEnd);
			}

			// Max over nullable bay numbers is null when none is set, which gives 0.
			int lastBayNo = WorkFaceRunners.Max(x => x.BayNo) ?? 0;
			foreach (LayoutHorizontal runner in WorkFaceRunners.Where(x => !x.StraightBay && x.BayNo != null)) {
				int prev = runner.BayNo.Value - 1;
				int next = runner.BayNo.Value + 1;
				// On a full circle the neighbours wrap around, so the first and last trapezoid
				// bays still find straight neighbours.
				if (IsFullCircle) {
					prev = prev < 1 ? lastBayNo : prev;
					next = next > lastBayNo ? 1 : next;
				}
				// A trapezoid bay gets bracket runners only when straight bays with brackets lie
				// on both sides of it.
				if (!fronts.ContainsKey(prev) || !fronts.ContainsKey(next)) {
					continue;
				}
				// the bracket corners next to the runner's ends
				Vector3[] corners = { fronts[prev].start, fronts[prev].end, fronts[next].start, fronts[next].end };
				// Each end takes the nearest of the four neighbouring bracket corners, so the
				// front runner bridges the gap between the two bracket fronts.
				Vector3 frontStart = corners.OrderBy(x => x.DistanceTo(runner.StartPoint)).First();
				Vector3 frontEnd = corners.OrderBy(x => x.DistanceTo(runner.EndPoint)).First();
				LayoutHorizontal front = new LayoutHorizontal { StraightBay = false, BayNo = runner.BayNo, StartPoint = frontStart, EndPoint = frontEnd };
				front.Material = DbContextManager.Default.MaterialLookup.FindLedgerOrTube(frontStart.DistanceTo(frontEnd), IntervalD.ExactFit, IntervalD._1ft);
				if (front.Material == null || front.IsTube()) {
					front.Horizontal.BaySize = frontStart.DistanceTo(frontEnd).ToFxDistance();
				}
				BracketSupportRunners.Add(new LayoutHorizontal { Material = runner.Material, StraightBay = false, BayNo = runner.BayNo, StartPoint = runner.EndPoint, EndPoint = runner.StartPoint });
				BracketFrontRunners.Add(front);
			}
		}

		/// <summary>
		/// Elevation of the top level of the scaffold
		/// </summary>
		private FxValue GetTopLevelElevation() {
			return BaseElevation + LayoutOptions.LayoutLevels.GetTotalHeight();
		}
	}
}
