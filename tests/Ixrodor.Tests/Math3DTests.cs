using System;
using Ixrodor.Designer.Math3D;
using Xunit;

namespace Ixrodor.Tests
{
    public class Math3DTests
    {
        [Fact]
        public void Geometry_AsTheBuildersUseIt()
        {
            // a wall base path: 3000 flat, then 4000 in plan rising 3000 (a 5000 long slope)
            var path = new PolyLine3(new Vector3(0, 0, 0), new Vector3(3000, 0, 0), new Vector3(3000, 4000, 3000));
            // 3000 flat + 5000 along the slope = 8000.
            Assert.Equal(8000, path.Length, 6);
            // 5500 = 3000 flat + 2500, half of the slope, so half of 4000 in plan and half of 3000
            // in height.
            Assert.True(path.PointAtDistance(5500).IsEqual(new Vector3(3000, 2000, 1500)));
            // The projected distance counts plan length only: 3000 + 2000 of the 4000 in plan
            // reaches the same point.
            Assert.True(path.PointAtProjectedDistance(5000).IsEqual(new Vector3(3000, 2000, 1500)));

            // the same path turned back along Y = 4000 before it rises: heights count along the plan path
            var bent = new PolyLine3(new Vector3(0, 0, 0), new Vector3(3000, 0, 0), new Vector3(3000, 4000, 0), new Vector3(0, 4000, 3000));
            // Plan lengths 3000 + 4000 + 3000; 8500 is 1500 into the last segment, so x = 1500 and
            // half its 3000 rise.
            Assert.True(bent.PointAtProjectedDistance(8500).IsEqual(new Vector3(1500, 4000, 1500)));
            // Three segments give back four points.
            Assert.Equal(4, new PolyLine3(bent.Segments).Points.Count);

            var seg = path.Segments[1];
            Assert.Equal(5000, seg.Length, 6);
            // A rise of 3000 over 4000 in plan gives atan2(3, 4), about 36.87°.
            Assert.Equal(Math.Atan2(3, 4), seg.AngleFromXY(), 9);
            // The point is projected onto the segment's plan line at x = 3000.
            Assert.True(seg.To2D().Project(new Vector2(0, 1000)).IsEqual(new Vector2(3000, 1000)));

            // a bay plan 2000 x 1000 built from its 4 corners
            var quad = new Quad2(new Vector2(0, 0), new Vector2(2000, 0), new Vector2(2000, 1000), new Vector2(0, 1000));
            Assert.Equal(4, quad.Segments.Count);
            // Perimeter 2 × (2000 + 1000) = 6000; area 2000 × 1000 = 2,000,000.
            Assert.Equal(6000, quad.Length, 6);
            Assert.Equal(2000000, quad.Area(), 6);
            Assert.True(quad.Encloses(new Vector2(1000, 500)));
            Assert.False(quad.Encloses(new Vector2(2500, 500)));
            // The corners are given counter-clockwise, which is why a positive offset goes
            // inwards.
            Assert.False(quad.IsClockWise());
            Assert.Equal(new Vector2(-100, 0), quad.SetA(new Vector2(-100, 0)).P0);

            // offset 100 to the left of each side = inwards on this counter-clockwise plan
            var inner = (Quad2)quad.Offset(100);
            // 100 in from each side leaves 1800 × 800.
            Assert.Equal(1800 * 800, inner.Area(), 6);
            Assert.True(inner.P0.IsEqual(new Vector2(100, 100)));
        }

        [Theory]
        [InlineData(1.00005, 1.0, 0.0001, true)]
        [InlineData(1.0002, 1.0, 0.0001, false)]
        [InlineData(1.0002, 1.0, 0.001, true)]
        public void MathLib_Eq_IsTolerant(double a, double b, double tol, bool expected)
        {
            // 1.0002 is 0.0002 off, outside 0.0001 and inside 0.001.
            Assert.Equal(expected, a.Eq(b, tol));
            Assert.Equal(expected, a.GTE(b, tol) && b.GTE(a, tol));
        }

        [Fact]
        public void MathLib_RoundingNoiseIsIgnored()
        {
            // In doubles 0.1 + 0.2 is 0.30000000000000004; Add and GT ignore that noise.
            Assert.Equal(0.3, 0.1.Add(0.2));
            Assert.False((0.1 + 0.2).GT(0.3));
            // Values a hair below or above a whole number floor or ceil to that number, not the
            // next one.
            Assert.Equal(3, (3 - 1e-9).Floor());
            Assert.Equal(3, (3 + 1e-9).Ceiling());
            Assert.True(5.0.IsWithin(5.00001, 6));
            Assert.False(4.9.IsWithin(5, 6));
        }

        [Theory]
        [InlineData(2000, 2100, true)]   // 100 over: inside (-24in, +6in)
        [InlineData(2000, 1400, true)]   // 600 under
        [InlineData(2000, 2200, false)]  // 200 over
        [InlineData(2000, 1300, false)]  // 700 under
        public void IntervalD_IsASignedWindowRoundTheTarget(double target, double length, bool fits)
        {
            var window = new IntervalD(-24 * MathLib._1in, 6 * MathLib._1in);
            // The window is signed and uneven, allowing more shortfall than excess, so the sign of
            // length minus target matters.
            Assert.Equal(fits, (length - target).IsWithin(window));
            Assert.Equal(fits, length.Eq(target, window));
        }

        [Fact]
        public void Segment2_IntersectionAndOverlap()
        {
            var a = new Segment2(new Vector2(0, 0), new Vector2(1000, 0));
            var b = new Segment2(new Vector2(1500, -100), new Vector2(1500, 100));
            // With false no point is found beyond a's end at x = 1000; with true the lines are
            // extended and meet at x = 1500.
            Assert.Null(a.IntersectionWith(b, false));
            Assert.Equal(new Vector2(1500, 0), a.IntersectionWith(b, true));
            // Parallel segments give null even when extended.
            Assert.Null(a.IntersectionWith(a.Offset(50), true)); // parallel

            // collinear: the common part; crossing: a zero length segment at the crossing; apart: null
            var overlap = Segment2.GetOverlappingSegment(a, new Segment2(new Vector2(1200, 0), new Vector2(600, 0)));
            // The common part runs from 600 to 1000 = 400; the second segment's reversed direction
            // does not matter.
            Assert.Equal(400, overlap.Length, 6);
            // Segments that only touch at an end give a zero length segment, not null.
            Assert.Equal(0, Segment2.GetOverlappingSegment(a, new Segment2(new Vector2(1000, 0), new Vector2(1000, 500))).Length, 6);
            Assert.Null(Segment2.GetOverlappingSegment(a, b));
        }

        [Theory]
        [InlineData(1000, 0, 0)]
        [InlineData(0, 1000, 90)]
        [InlineData(0, -1000, -90)]
        [InlineData(-1000, 1, 180)]
        public void Segment2_SignedAngleIsCounterClockwisePositive(double x, double y, double degrees)
        {
            var a = new Segment2(new Vector2(0, 0), new Vector2(1000, 0));
            var turn = a.SignedAngleTo(new Segment2(new Vector2(0, 0), new Vector2(x, y)), 0.5);
            // Counter-clockwise turns are positive; (-1000, 1) lies just above the negative X
            // axis, so it gives 180 rather than -180.
            Assert.Equal(degrees, MathLib.Angles.ToDegrees(turn), 0);
        }
    }
}
