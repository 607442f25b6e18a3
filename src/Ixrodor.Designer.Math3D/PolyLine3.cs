/*
 * Stores an ordered 3D point list and the segments joining neighbours, and answers length,
 * distance, area, plane and containment queries on it. Constructors fill Points and Segments once,
 * and each editing method builds a new PolyLine3, leaving this one unchanged. Several queries go
 * through the XY projection: To2D merges collinear projected segments, and
 * PointAtProjectedDistance, VerticalProject and Contains work on that 2D view before mapping back
 * to 3D.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixrodor.Designer.Math3D
{
    public class PolyLine3
    {
        /// <summary>
        /// n points give n-1 segments between neighbours, and zero or one point gives none.
        /// </summary>
        public PolyLine3(params Vector3[] points)
        {
            Points = new List<Vector3>(points);
            Segments = new List<Segment3>();
            for (var i = 0; i < Points.Count - 1; i++)
            {
                Segments.Add(new Segment3(Points[i], Points[i + 1]));
            }
        }

        public PolyLine3(IEnumerable<Vector3> points) : this(points.ToArray())
        {
        }

        /// <summary>
        /// A positive numSides requires exactly that many points and appends the first one again to
        /// close the ring, so a,b,c,d becomes a,b,c,d,a with four segments; otherwise it builds an
        /// open polyline.
        /// </summary>
        protected PolyLine3(int numSides, params Vector3[] points)
        {
            Points = new List<Vector3>(points);
            if (numSides > 0)
            {
                if (points.Count() != numSides)
                    throw new ArgumentException("Invalid number of points provided");
                Points.Add(points[0]);
            }
            Segments = new List<Segment3>();
            for (var i = 0; i < Points.Count - 1; i++)
            {
                Segments.Add(new Segment3(Points[i], Points[i + 1]));
            }
        }
        protected PolyLine3(int numSides, IEnumerable<Vector3> points) : this(numSides, points.ToArray())
        {
        }

        /// <summary>
        /// A segment's start is added only when it differs from the previous end, so (a,b),(b,c)
        /// gives a,b,c, but (a,b),(d,e) gives a,b,d,e while Segments keeps just the two segments.
        /// </summary>
        public PolyLine3(IEnumerable<Segment3> segments)
        {
            Points = new List<Vector3>();
            foreach (var s in segments)
            {
                if (Points.Count == 0 || !Points[Points.Count - 1].IsEqual(s.A))
                    Points.Add(s.A);
                Points.Add(s.B);
            }
            Segments = segments.ToList();
        }

        public List<Vector3> Points { get; private set; }
        public List<Segment3> Segments { get; private set; }

        public Vector3 this[int index]
        {
            get { return Points[index]; }
        }

        public double Length { get { return Segments.Sum(x => x.Length); } }

        public static bool operator ==(PolyLine3 left, PolyLine3 right)
        {
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);
            return left.Equals(right);
        }

        public static bool operator !=(PolyLine3 left, PolyLine3 right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Like Equals, but each pair of points only has to match within tolerance; a null other
        /// gives false.
        /// </summary>
        public bool IsEqual(PolyLine3 other, double tolerance = 0.0001)
        {
            if (Points.Count != other?.Points.Count)
                return false;

            for (var i = 0; i < Points.Count; i++)
            {
                if (!Points[i].IsEqual(other.Points[i], tolerance))
                    return false;
            }
            return true;
        }

        public bool Equals(PolyLine3 other)
        {
            if (other == null)
                return false;

            if (Points.Count != other?.Points.Count)
                return false;

            for (var i = 0; i < Points.Count; i++)
            {
                if (!Points[i].Equals(other.Points[i]))
                    return false;
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            var other = obj as PolyLine3;
            return (other != null && Equals(other));
        }
        public override int GetHashCode()
        {
            return HashCodeProvider.CombineMany(Points);
        }

        public bool IsEmpty()
        {
            return Points.Count == 0;
        }

        public bool IsPoint(double tol = 0.0001)
        {
            return MathLib.Is0(Length, tol);
        }

        /// <summary>
        /// Needs at least one point, since the indexer throws on an empty list.
        /// </summary>
        public virtual bool IsClosed()
        {
            return this[0] == this[Points.Count - 1];
        }

        /// <summary>
        /// True when every point lies within tol of the chord from the first to the last point; an
        /// empty polyline gives true.
        /// </summary>
        public bool IsLine(double tol = 0.0001)
        {
            var seg = new Segment3(Points.FirstOrDefault(), Points.LastOrDefault());
            return Points.All(x => seg.Contains(x, tol));
        }

        /// <summary>
        /// Example: 0.25 on a length of 10 asks for distance 2.5.
        /// </summary>
        public Vector3 PointAt(double amount)
        {
            if (amount > 1 || amount < 0)
                throw new ArgumentException("fraction must be between 0 and 1");
            return PointAtDistance(amount * Length);
        }

        /// <summary>
        /// Distances past either end clamp to that end point. Otherwise the lengths of consecutive
        /// point pairs accumulate until reaching the pair whose span holds the distance. For
        /// (0,0,0),(3,0,0),(3,4,0) and distance 5, the second span starts at 3, so the result is
        /// (3,0,0) + 2*(0,1,0) = (3,2,0).
        /// </summary>
        public Vector3 PointAtDistance(double distance)
        {
            var length = Length;

            if (distance >= length) return Points.Last();
            if (distance <= 0) return Points.First();

            var curDist = 0d;
            var idx = 0;
            while (true)
            {
                var endDist = curDist + Points[idx].DistanceTo(Points[idx + 1]);

                if (curDist <= distance && endDist > distance)
                {
                    var segDist = distance - curDist;

                    var dir = Points[idx].VectorTo(Points[idx + 1]).Normalize();

                    return Points[idx] + (segDist * dir);
                }

                curDist = endDist;

                idx++;
            }
        }

        /// <summary>
        /// distance is measured along the merged XY projection, and the 2D point found there is
        /// lifted to the height of the 3D segment above it. If no segment's projection lies within
        /// 0.01 of that point, Vector3Ext.EmptyValue is returned.
        /// </summary>
        public Vector3 PointAtProjectedDistance(double distance)
        {
            var line = To2D();
            if (distance >= line.Length) return Points.Last();
            if (distance <= 0) return Points.First();

            var pointOnXY = To2D().PointAtDistance(distance);
            var seg = Segments.FirstOrDefault(x => x.To2D().Contains(pointOnXY, 0.01));
            if (seg == null)
                return Vector3Ext.EmptyValue;

            if (MathLib.Angles.IsZero(seg.AngleFromXY(), 0.5))
                return pointOnXY.To3D(seg.A.Z);

            // h is how far into this segment's projection the point lies. With earlier projections
            // summing to 4 and a distance of 6, h is 2, and a slope whose tangent is 0.5 raises Z
            // by 1 above the segment's start.
            var h = distance - Segments.TakeWhile(x => !ReferenceEquals(x, seg)).Sum(x => x.To2D().Length);
            var z = seg.A.Z + Math.Tan(seg.AngleFromXY()) * h;

            return pointOnXY.To3D(z);
        }

        public Segment3 SegmentAt(Vector3 point)
        {
            return Segments.FirstOrDefault(x => x.To2D().Contains(point.To2D(), 0.01));
        }

        /// <summary>
        /// Throws unless some segment is within 0.01 of the point. Earlier segments add their full
        /// length and the containing one adds the part from its start, so lengths 3 and 4 with the
        /// point 1 into the second give 4.
        /// </summary>
        public double DistanceToPoint(Vector3 point)
        {
            if (!IsOnPolyLine(point, 0.01))
                throw new Exception("Point is not on the polyline");

            var length = 0.0;
            foreach (var seg in Segments)
            {
                if (seg.Contains(point, 0.01))
                {
                    length += seg.A.DistanceTo(point);
                    break;
                }
                length += seg.Length;
            }

            return length;
        }

        /// <summary>
        /// Shoelace area of the XY projection, closing the list first if needed; each edge adds (x2
        /// - x1) * (y2 + y1). The unit square's edges give 0, 0, -2, 0, so the area is 2 / 2 = 1.
        /// </summary>
        public double Area()
        {
            var pnts = Points.ToList();
            if (!IsClosed())
                pnts.Add(pnts[0]);
            return MathLib.Abs(Math.Abs(pnts.Take(pnts.Count - 1).Select((p, i) => (pnts[i + 1].X - p.X) * (pnts[i + 1].Y + p.Y)).Sum()) / 2);
        }

        /// <summary>
        /// With no segments the default Vector3 is returned, and on ties the earlier segment wins.
        /// </summary>
        public Vector3 ClosestPointTo(Vector3 p)
        {
            double minDist = double.MaxValue;
            Vector3 closest = new Vector3();
            foreach (var seg in Segments)
            {
                var closestPnt = seg.ClosestPointTo(p);
                var dist = p.DistanceTo(closestPnt);
                if (dist < minDist)
                {
                    minDist = dist;
                    closest = closestPnt;
                }
            }

            return closest;
        }

        /// <summary>
        /// Uses the point's distance along the XY chord, measured from the first point toward the
        /// last, as the projected distance. This equals the distance along the polyline when the
        /// polyline's projection is straight. A chord shorter than 0.01 returns the first point.
        /// </summary>
        public Vector3 VerticalProject(Vector3 point)
        {
            var projectedLine = new Segment2(Points.FirstOrDefault().To2D(), Points.LastOrDefault().To2D());
            if (projectedLine.IsPoint(0.01))
                return Points.FirstOrDefault();
            var projPnt = projectedLine.Project(point.To2D());
            return PointAtProjectedDistance(projPnt.DistanceTo(projectedLine.A));
        }

        public Plane? GetPlane()
        {
            if (Points.Count < 3)
                return null;
            return Plane.CreateFromVertices(this[0], this[1], this[2]);
        }

        /// <summary>
        /// Points from the fourth onward are tested against the plane of the first three; three or
        /// fewer points count as planar.
        /// </summary>
        public bool IsAllInPlane(double tolerance = 0.0001)
        {
            if (Points.Count <= 3)
                return true;

            var plane = GetPlane().Value;
            for (var i = 3; i < Points.Count; i++)
            {
                if (!plane.Contains(this[i], tolerance))
                    return false;
            }
            return true;
        }

        public bool IsOnPolyLine(Vector3 p, double tolerance = 0.0001)
        {
            foreach (var seg in Segments)
            {
                if (seg.Contains(p, tolerance))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Needs a closed, planar ring with more than three points (a closed triangle stores four),
        /// and the point must lie on its plane; the inside test then runs in XY.
        /// </summary>
        public bool Contains(Vector3 point, double tolerance = 0.0001)
        {
            if (!IsClosed() || !IsAllInPlane())
                return false;

            if (Points.Count <= 3 || !GetPlane().Value.Contains(point, tolerance))
                return false;

            return To2D().Contains(point.To2D(), tolerance);
        }

        public Vector3? FirstPointOrDefault()
        {
            return Points.Count == 0 ? (Vector3?)null : this[0];
        }
        public Vector3? LastPointOrDefault()
        {
            return Points.Count == 0 ? (Vector3?)null : this[Points.Count - 1];
        }

        public PolyLine3 Clone()
        {
            return new PolyLine3(Points);
        }

        /// <summary>
        /// A null point removes the entry at index and a value replaces it. An empty polyline
        /// accepts any non-negative index and returns an empty or a single-point polyline.
        /// </summary>
        public PolyLine3 SetPointAt(int index, Vector3? point)
        {
            if (index < 0 || (Points.Count > 0 && index >= Points.Count))
                throw new IndexOutOfRangeException();
            if (Points.Count == 0 && !point.HasValue)
                return new PolyLine3(new Vector3[] { });
            if (Points.Count == 0)
                return new PolyLine3(point.Value);
            var newpnts = Points.ToList();
            if (!point.HasValue)
                newpnts.RemoveAt(index);
            else
                newpnts[index] = point.Value;
            return new PolyLine3(newpnts);
        }
        public PolyLine3 SetFirstPoint(Vector3? point)
        {
            return SetPointAt(0, point);
        }
        public PolyLine3 SetLastPoint(Vector3? point)
        {
            // Math.Max keeps the index at 0 on an empty polyline, which SetPointAt accepts.
            return SetPointAt(Math.Max(Points.Count - 1, 0), point);
        }

        /// <summary>
        /// An index equal to the count appends, and an empty polyline throws.
        /// </summary>
        public PolyLine3 InsertPointAt(int index, Vector3 point)
        {
            if (Points.Count == 0 || index > Points.Count)
                throw new IndexOutOfRangeException();
            var newpnts = Points.ToList();
            newpnts.Insert(index, point);
            return new PolyLine3(newpnts);
        }

        public PolyLine3 AddPoint(Vector3 point)
        {
            var newpnts = Points.ToList();
            newpnts.Add(point);
            return new PolyLine3(newpnts);
        }

        /// <summary>
        /// Each segment is offset on its own and the result is rebuilt through the segment
        /// constructor, so at corners where offset segments don't meet, both ends stay as points.
        /// </summary>
        public PolyLine3 Offset(double offset)
        {
            return new PolyLine3(Segments.Select(x => x.Offset(offset)));
        }

        // projected in XY Plane
        public Segment2 ProjectedLine { get { return new Segment2(Points.First().To2D(), Points.Last().To2D()); } }

        /// <summary>
        /// Merges each run of consecutive XY segments that AreCollinear accepts (tolerance 1) into
        /// one segment, testing each new segment against the merged one so far. The first Dequeue
        /// throws when there are no segments.
        /// </summary>
        public PolyLine2 To2D()
        {
            var queue = new Queue<Segment2>(Segments.Select(x => x.To2D()));
            var newSegments = new List<Segment2>();
            var firstSeg = queue.Dequeue();

            newSegments.Add(firstSeg);

            while (queue.Any())
            {
                var currentSeg = queue.Dequeue();
                if (Segment2.AreCollinear(firstSeg, currentSeg, 1))
                {
                    newSegments.Remove(firstSeg);
                    firstSeg = firstSeg.ExtendBy(currentSeg.Length);
                    newSegments.Add(firstSeg);
                }
                else
                {
                    newSegments.Add(currentSeg);
                    firstSeg = currentSeg;
                }
            }
            return new PolyLine2(newSegments);
        }

        /// <summary>
        /// Pops segments last-first and negates each one before rebuilding.
        /// </summary>
        public PolyLine3 Reverse()
        {
            var queue = new Stack<Segment3>(Segments);
            var newSegments = new List<Segment3>();
            while (queue.Any())
            {
                newSegments.Add(queue.Pop().Negate());
            }

            return new PolyLine3(newSegments);
        }

        public PolyLine3 Translate(Vector3 offset)
        {
            return new PolyLine3(Points.Select(x => x.Translate(offset)));
        }
    }
}
