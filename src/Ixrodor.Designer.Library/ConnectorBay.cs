using System;
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;
using LiteDB;
using Math = System.Math;

namespace Ixrodor.Designer.Library
{
	/// <summary>
	/// A bay whose type is always Connector, whichever constructor creates it.
	/// </summary>
	public class ConnectorBay : Bay
	{
		#region Constructors ..................................................
		public ConnectorBay()
		{
			BayType = Exchange.Core.BayType.Connector;
		}

		protected ConnectorBay(BayData entity) : base(entity)
		{
			BayType = Exchange.Core.BayType.Connector;
		}

		/// <summary>
		/// A bay converted from another bay keeps its base data but drops ladders: AddLadders is
		/// turned off and the ladder runs start empty.
		/// </summary>
		protected ConnectorBay(Bay other) : base(other)
		{
			BayType = Exchange.Core.BayType.Connector;
			AddLadders = false;
			LadderRuns = new LadderRunList();
		}

		public static ConnectorBay CreateFrom(BayData entity)
		{
			return entity != null ? new ConnectorBay(entity) : null;
		}

		public static ConnectorBay CreateFrom(Bay other)
		{
			return other != null ? new ConnectorBay(other) : null;
		}

		public static ConnectorBay Fetch(ObjectId id)
		{
			return Fetch<ConnectorBay>(x => x.id == id);
		}

		public static ConnectorBay Fetch(System.Linq.Expressions.Expression<Func<BayData, bool>> criteria)
		{
			return Fetch<ConnectorBay>(criteria);
		}

		#endregion

		#region Methods .......................................................

		/// <summary>
		/// A side with common legs has no direction of its own, so its angle comes from the
		/// opposite side. When the opposite side is also common, it comes from the right-hand side
		/// turned back a quarter turn.
		/// </summary>
		public override double GetSideAngle(Exchange.Core.LayoutSides side)
		{
			if (HasCommonLegsAt(side))
			{
				if (HasCommonLegsAt(side.OppositeSide()))
				{
					return base.GetSideAngle(side.RightSide()) - (Math.PI / 2);
				}

				return base.GetSideAngle(side.OppositeSide());
			}

			return base.GetSideAngle(side);
		}

		public override void ResetSideMaterial(Exchange.Core.LayoutSides side, bool resetLedgerType = true, bool resetGuardType = false)
		{
			base.ResetSideMaterial(side, resetLedgerType, resetGuardType);
			SideSettings.ForEach(
				x =>
				{
					// Each side's ledger bay size is set from the side's current length, after the
					// base reset has run.
					x.LedgerOptions.BaySize = FxValue.CreateDistance(GetSideLength(x.ParentSide.GetValueOrDefault()));
				}
			);
		}

		public bool IsConvex()
		{
			return GetBaseQuad().To2D().IsConvex();
		}

		public override bool CanBeBuilt()
		{
			return IsStraightBay() ? base.CanBeBuilt() : GetBaseQuad().To2D().IsValid();
		}

		public void UpdateBasePoints(Dictionary<LayoutCorners, Vector3> points)
		{
			foreach (var vert in Verticals.Items.Where(x => x.ParentCorner.HasValue))
			{
				if (points.ContainsKey(vert.ParentCorner.Value))
				{
					vert.MoveTo(points[vert.ParentCorner.Value]);
				}

				// Both sides meeting at the corner are reset, even when this corner was not in the
				// dictionary and did not move.
				var (side1, side2) = vert.ParentCorner.Value.GetLayoutSides();
				ResetSideMaterial(side1);
				ResetSideMaterial(side2);

				// The bay's BasePoint always follows the vertical at corner One.
				if (vert.ParentCorner.Value == LayoutCorners.One)
				{
					BasePoint = vert.BasePoint;
				}
			}
		}

		/// <summary>
		/// A corner missing from the points counts as matching. The default tolerance of 1.0 is far
		/// looser than the 0.0001 that UpdateCornerPoints uses.
		/// </summary>
		public bool BasePointsMatch(Dictionary<LayoutCorners, Vector3> points, double tol = 1.0)
		{
			return Verticals.GetBasePoints().All(
				x =>
				{
					return !points.ContainsKey(x.Key) || x.Value.IsEqual(points[x.Key], tol);
				}
			);
		}

		public IEnumerable<LayoutSides> GetCollapsedSides()
		{
			// A side counts as collapsed when its length is at most MinLegDist, within 0.0001.
			return TransformLayout.AllLayoutSides.ToList().Where(x => GetSideLength(x).LTE(AppSettings.Default.MinLegDist.Result(), 0.0001));
		}

		public IEnumerable<LayoutSides> GetDoubleLegSides()
		{
			return TransformLayout.AllLayoutSides.ToList().Where(x => GetSideLength(x).LTE(AppSettings.Default.RingNodeDia.Result(), 0.0001));
		}

		public bool CanHaveCornerDeck()
		{
			return !GetCollapsedSides().IsNullOrEmpty() || !GetDoubleLegSides().IsNullOrEmpty();
		}

		public IEnumerable<(BayVertical v1, BayVertical v2)> GetCommonVerticals()
		{
			// Each collapsed side gives the pair of verticals at its two ends. Only v2 is removed
			// in GetActiveVerticals, so a shared leg counts once.
			return GetCollapsedSides().Select(x => Verticals.GetSideVerticals(x));
		}

		public IEnumerable<BayVertical> GetActiveVerticals()
		{
			return Verticals.Items.Except(GetCommonVerticals().Select(x => x.v2));
		}

		#endregion

		#region Ledgers .......................................................

		public override Result ChangeLedger(LayoutSides side, MaterialLengthPair newMaterial, LayoutSides? lockSide = null)
		{
			if (newMaterial?.Material == null)
			{
				return Result.Fail("Material is required");
			}

			var currentMaterial = GetLedgerMaterialLengthPair(side);

			// An equal material returns Ok without moving any vertical.
			if (currentMaterial != null && newMaterial == currentMaterial)
			{
				return Result.Ok("Materials are the same");
			}

			var settings = SideSettings[side];

			// Sides Two and Four run the other way, so origin, end, lock side and lock point are
			// all mirrored for them.
			var isReverseSide = side == LayoutSides.Two || side == LayoutSides.Four;
			var centerline = GetSideBaseSegment(side);
			var (origin, endPoint) = isReverseSide ? (centerline.A, centerline.B) : (centerline.B, centerline.A);
			var lockSideA = isReverseSide ? side.RightSide() : side.LeftSide();
			var prevLine = GetSideBaseSegment(lockSideA);
			var lockPoint = isReverseSide ? prevLine.B : prevLine.A;

			var newDist = (double)newMaterial.GetLength();
			var prevDist = prevLine.Length;
			var dir = newDist > GetSideLength(side) ? -1 : 1; // -1=shrink, 1=grow
			var closingLine = new Segment3(origin, lockPoint);
			var sideDist = closingLine.Length;

			// Validate triangle side lengths (a + b > c, c > 0, b+c > a, c+a > b, a+c > b)
			if (sideDist > (newDist + prevDist) || sideDist < Math.Abs(newDist - prevDist))
			{
				return Result.Fail("Unable to change ledger size").WithWarning($"Cannot change ({side.ToString()})-side ledger material on Bay {Index} as it will make other ledgers invalid.");
			}

			// Law of cosines: Find the distance from the new side origin to the
			// right angle of the new triangle.
			var hyp = dir * (newDist * newDist - prevDist * prevDist - sideDist * sideDist) / (2 * sideDist);

			// Divide that by the overall length of the closing line to get a ratio
			// of the distance we need to use to find the point.
			var midPoint = closingLine.PointAt((sideDist + dir * hyp) / sideDist);

			// Using Pythagorean theorem, solve for the sides of the right triangle
			//   formed when dropping the height of the triangle down from the
			//   right angle to the closing line.
			// Substitute our values for the three sides.
			var sideHeight = Math.Sqrt(prevDist * prevDist - hyp * hyp);

			// Use some trig to find the point at the base of the triangle
			//   and calculate the offset between that and the current origin
			//   of the side.
			var perpPoint = midPoint.PolarOffset(sideHeight, closingLine.XYAngle() + (isReverseSide ? -1 : 1) * (Math.PI / 2));

			// Only X and Y are offset, rounded to three decimals and measured from the side's end
			// point, so the vertical's height is kept.
			var xOffset = Math.Round(perpPoint.X - endPoint.X, 3);
			var yOffset = Math.Round(perpPoint.Y - endPoint.Y, 3);

			// Move the vertical in the correct direction.
			var verts = Verticals.GetSideVerticals(side);
			(isReverseSide ? verts.Item2 : verts.Item1).Translate(xOffset, yOffset);

			// Reset the side point and calculate new ledger size.
			UpdateCornerPoints(GetBasePoints());
			// The material is set after the corner update, so the side reset caused by the move
			// runs before the chosen material is stored.
			settings.SetLedgerMaterial(newMaterial);

			return Result.Ok();
		}

		public bool UpdateCornerPoints(Dictionary<LayoutCorners, Vector3> points, bool resetMaterials = true)
		{
			var changed = false;
			foreach (var vert in Verticals.Items)
			{
				// A vertical without a corner is looked up under the default corner value, so it
				// moves only if the points contain that key.
				var c = vert.ParentCorner ?? 0;

				// The 0.0001 tolerance keeps unchanged points from counting as moves and
				// triggering a material reset.
				if (points.ContainsKey(c) && !points[c].IsEqual(vert.BasePoint, 0.0001))
				{
					vert.MoveTo(points[c]);
					changed = true;
				}
			}

			if (changed && resetMaterials)
			{
				ResetSideMaterials();
			}

			// Transforms are reset even when nothing moved.
			ResetTransforms();
			return changed;
		}

		#endregion
	}
}
