/*
 * Describes how two walls meet in plan, working from the 2D lines of their wall faces.
 * GetWallJointInfo returns null unless the lines overlap and one end of the first wall lies on the
 * second line. When they do meet, it records which side of each wall touches, the vertical end
 * lines at those sides, the inside angle and the signed heading difference. The computed flags and
 * JointType classify the joint from these stored values. AreConnected tries both wall orders.
 */
using Ixrodor.Designer.Math3D;
using System;
using static Ixrodor.Designer.Math3D.MathLib;
using Trig = Ixrodor.Designer.Math3D.MathLib.Angles;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
	public class WallJointInfo
	{
		public LayoutPosition JointSide1 { get; private set; }
		public LayoutPosition JointSide2 { get; private set; }

		public double InsideAngle { get; private set; }
		public double RelativeAngle { get; private set; }

		public Segment3 VerticalSegment1 { get; private set; }
		public Segment3 VerticalSegment2 { get; private set; }

		public double HorizontalOverlap { get; private set; }

		/// <summary>
		/// The tolerance of 0.5 is passed straight to Trig.AreEqual.
		/// </summary>
		public bool Perpendicular => Trig.AreEqual(InsideAngle, Math.PI / 2, 0.5);
		public bool Collinear => Trig.IsStraight(InsideAngle);
		/// <summary>
		/// A continuous joint has an equal heading on both walls and no horizontal overlap between
		/// their lines.
		/// </summary>
		public bool Continuous => Trig.AreEqual(RelativeAngle, 0, 0.5) && Is0(HorizontalOverlap);

		/// <summary>
		/// The result is +1 or -1 from the sign of the heading difference, or 0 when there is none.
		/// </summary>
		public int DirectionSign => Math.Sign(RelativeAngle);

		public double? VerticalOverlap()
		{
			// Both end lines are projected onto Z, and the method returns the length of their
			// common part, or null when they share none.
			return Segment3.GetOverlappingSegment(VerticalSegment1.ProjectToZ(), VerticalSegment2.ProjectToZ())?.Length;
		}

		public WallJointType JointType
		{
			get
			{
				// Only the second wall's side is used to classify the joint: NONE gives None,
				// START or END gives Corner, and MIDDLE gives T.
				if (JointSide2 == LayoutPosition.NONE)
				{
					return WallJointType.None;
				}
				if (JointSide2 != LayoutPosition.MIDDLE)
				{
					return WallJointType.Corner;
				}
				return WallJointType.T;
			}
		}

		public static WallJointInfo GetWallJointInfo(WallObject wall1, WallObject wall2)
		{
			var line1 = wall1.WallFace.Line2D;
			var line2 = wall2.WallFace.Line2D;

			var info = new WallJointInfo();

			// The overlap is checked before the connection sides, so lines that do not overlap
			// return null straight away.
			var overlap = Segment2.GetOverlappingSegment(line1, line2);

			if (overlap == null)
				return null;

			info.HorizontalOverlap = overlap.Length;

			var conn = GetConnectionSides(wall1, wall2);

			if (conn == null)
			{
				return null;
			}

			info.JointSide1 = conn.Side1;
			info.JointSide2 = conn.Side2;

			info.VerticalSegment1 = (conn.Side1 == LayoutPosition.START) ? wall1.WallFace.StartLine : wall1.WallFace.EndLine;
			info.VerticalSegment2 = (conn.Side2 == LayoutPosition.START) ? wall2.WallFace.StartLine : wall2.WallFace.EndLine;

			info.InsideAngle = line1.AngleTo(line2);
			info.RelativeAngle = line2.Angle() - line1.Angle();

			return info;
		}

		public static WallConnectionSides GetConnectionSides(WallObject wall1, WallObject wall2)
		{
			var line1 = wall1.WallFace.Line2D;
			var line2 = wall2.WallFace.Line2D;

			// The first wall's start point A is tested before its end point B, so when both lie on
			// the second line, START wins. For example, if A sits halfway along line2, the
			// fraction is 0.5 and the result is (START, MIDDLE).
			if (line2.Contains(line1.A))
			{
				var frac = line2.FractionAt(line1.A);

				if (frac.Eq(0))
				{
					return new WallConnectionSides(LayoutPosition.START, LayoutPosition.START);
				}
				if (frac.Eq(1))
				{
					return new WallConnectionSides(LayoutPosition.START, LayoutPosition.END);
				}
				return new WallConnectionSides(LayoutPosition.START, LayoutPosition.MIDDLE);
			}

			if (line2.Contains(line1.B))
			{
				var frac = line2.FractionAt(line1.B);

				if (frac.Eq(0))
				{
					return new WallConnectionSides(LayoutPosition.END, LayoutPosition.START);
				}
				if (frac.Eq(1))
				{
					return new WallConnectionSides(LayoutPosition.END, LayoutPosition.END);
				}
				return new WallConnectionSides(LayoutPosition.END, LayoutPosition.MIDDLE);
			}

			return null;
		}

		public static bool AreConnected(WallObject wall1, WallObject wall2)
		{
			var conn = GetConnectionSides(wall1, wall2);

			// A result whose AtSameSide is true is not counted. Swapping the arguments catches
			// joints where only the second wall's end lies on the first wall.
			if (conn != null && !conn.AtSameSide())
				return true;

			conn = GetConnectionSides(wall2, wall1);

			if (conn != null && !conn.AtSameSide())
				return true;

			return false;
		}
	}
}
