/*
 * Represents a 2D polyline as an ordered point list plus a segment list that joins each point to
 * the next. Every constructor fills Points first and then derives Segments from it, so the two
 * lists agree when construction ends. The editing methods never change this instance's lists: they
 * copy the points or segments, change the copy and build a new polyline from it. Many queries
 * first check IsClosed, which treats the polyline as closed when its first and last points lie
 * within 0.01 of each other; Encloses, Area, GetAngles, Offset, Reverse and ExtendEnds all branch
 * on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixrodor.Designer.Math3D
{
    public class PolyLine2 : IEquatable<PolyLine2>
    {
        #region Constructors
        public PolyLine2(params Vector2[] points)
        {
            if(points.Count() < 2)
            {
                throw new ArgumentException("Two or more points are required");
            }
            // A closed input repeats its start at the end. Distinct would drop that trailing copy,
            // so the last point is removed before de-duplicating and added back afterwards:
            // A,B,C,A becomes A,B,C then A,B,C,A.
            if(points.FirstOrDefault() == points.LastOrDefault())
            {
                Points = new List<Vector2>(points.Take(points.Count() - 1).Distinct());
                Points.Add(points.LastOrDefault());
            }
            else
            {
                // Distinct removes repeats anywhere in the list and keeps first occurrences, so
                // A,B,A,C becomes A,B,C.
                Points = new List<Vector2>(points.Distinct());
            }
            // n points give n-1 segments, each from Points[i] to Points[i+1].
            Segments = new List<Segment2>();
            for(int i = 0; i < Points.Count - 1; i++)
            {
                Segments.Add(new Segment2(Points[i], Points[i + 1]));
            }
        }
        public PolyLine2(IEnumerable<Vector2> points) : this(points.ToArray()) {}
        /// <summary>
        /// Builds a fixed-sided shape without de-duplicating. With numSides 3, the points A,B,C
        /// become A,B,C,A. With A,B,C,A, only three points remain after the start is dropped, so it
        /// throws. With five or more points, only the first four are kept and nothing is appended.
        /// </summary>
        protected PolyLine2(int numSides, params Vector2[] points)
        {
            if(points.Count() < 2)
            {
                throw new ArgumentException("Two or more points are required");
            }
            
            Points = new List<Vector2>(points.Take(numSides + 1));
            
            if(Points.Count < numSides)
            {
                throw new ArgumentException($"Unable to construct a {numSides}-sided polygon from provided points");
            }

            if(Points.Count == numSides && Points.First() == Points.Last())
            {
                throw new ArgumentException($"Unable to construct a {numSides}-sided polygon from provided points");
            }

            if(Points.Count == numSides)
            {
                Points.Add(Points.First());
            }
            
            Segments = new List<Segment2>();
            // Exactly numSides segments are built, which is why Points must hold numSides+1
            // entries by this point.
            for(int i = 0; i < numSides; i++)
            {
                Segments.Add(new Segment2(Points[i], Points[i + 1]));
            }
        }
        protected PolyLine2(int numSides, IEnumerable<Vector2> points) : this(numSides, points.ToArray()) {}
        /// <summary>
        /// Each segment's B is always added. Its A is added only when no point already in the list
        /// is IsEqual to it with tolerance 1. Chained segments A-B, B-C therefore give A,B,C. A
        /// segment whose start is loose adds both of its points, so the rebuilt segments include an
        /// extra segment that joins the gap.
        /// </summary>
        public PolyLine2(IEnumerable<Segment2> segments)
        {
            Points = new List<Vector2>();
            foreach (var seg in segments)
            {
                if(!Points.Any(x => x.IsEqual(seg.A, 1)))
                {
                    Points.Add(seg.A);
                }
                Points.Add(seg.B);
            }
            Segments = new List<Segment2>();
            for (int i = 0; i < Points.Count - 1; i++)
            {
                Segments.Add(new Segment2(Points[i], Points[i + 1]));
            }
        }
        #endregion
        
        #region Properties
        public List<Vector2> Points { get; private set; }
        public List<Segment2> Segments { get; private set; }
        public Vector2 this[int index] => Points[index];
        public double Length => Segments.Sum(x => x.Length);
        /// <summary>
        /// Recomputed on every access; LINQ Min and Max throw on an empty point list.
        /// </summary>
        public BoundingBox2 BoundingBox => new BoundingBox2(
            new Vector2(Points.Min(x => x.X), Points.Min(x => x.Y)),
            new Vector2(Points.Max(x => x.X), Points.Max(x => x.Y))
        );
        #endregion
        
        #region Operators
        /// <summary>
        /// A null left side is equal only to a null right side.
        /// </summary>
        public static bool operator ==(PolyLine2 left, PolyLine2 right) => left?.Equals(right) ?? object.ReferenceEquals(right, null);
        public static bool operator !=(PolyLine2 left, PolyLine2 right) => !(left == right);
        #endregion
        
        #region Public
        /// <summary>
        /// Points are compared pairwise in order, so the same shape traced in reverse or from
        /// another start point is not equal. A null other fails the count check and returns false.
        /// </summary>
        public bool Equals(PolyLine2 other, double tolerance)
        {
            if(Points.Count != other?.Points.Count)
            {
                return false;
            }
            
            for(int i = 0; i < Points.Count; i++)
            {
                if(!Points[i].IsEqual(other.Points[i], tolerance))
                {
                    return false;
                }
            }
            return true;
        }
        public bool Equals(PolyLine2 other)
        {
            if(Points.Count != other?.Points.Count)
            {
                return false;
            }
            
            for(var i = 0; i < Points.Count; i++)
            {
                if(!Points[i].Equals(other.Points[i]))
                {
                    return false;
                }
            }
            return true;
        }
        public override bool Equals(object obj) => (obj is PolyLine2 && Equals((PolyLine2) obj));
        /// <summary>
        /// Hashes the same ordered points that exact Equals compares.
        /// </summary>
        public override int GetHashCode() => HashCodeProvider.CombineMany(Points);
        public virtual bool IsClosed() => this[0].IsEqual(this[Points.Count - 1], 0.01);
        public bool IsConvex() => !GetAngles().Select(x => MathLib.Angles.ToDegrees(x)).Any(x => x > 180);
        /// <summary>
        /// Counts negative turns against half the point count using integer division. With 5
        /// points, at least 3 turns must be negative.
        /// </summary>
        public bool IsClockWise() => GetRelativeAngles().Where(x => x < 0).Count() > Points.Count / 2;
        public bool IsEmpty => Points.Count == 0;
        public bool IsPoint(double tol = 0.0001) => Length.Is0(tol);
        /// <summary>
        /// Every point must lie within tol of the straight segment from the first point to the
        /// last.
        /// </summary>
        public bool IsLine(double tol = 0.0001)
        {
            var seg = new Segment2(Points.FirstOrDefault(), Points.LastOrDefault());
            return Points.All(x => seg.Contains(x, tol));
        }
        /// <summary>
        /// Turns are rounded to whole degrees. The polyline is valid when at most one turn is
        /// negative and not exactly -180.
        /// </summary>
        public bool IsValid() => GetRelativeAngles().Select(x => MathLib.Angles.ToDegrees(x).Round(0)).ToList().Where(x => (x != -180 && x < 0)).Count() <= 1;
        public Vector2 PointAt(double amount)
        {
            if(amount > 1 || amount < 0)
            {
                throw new ArgumentException("fraction must be between 0 and 1");
            }
            
            return PointAtDistance(amount * Length);
        }
        /// <summary>
        /// Distance is measured along the path and clamped to the end points. Example: for
        /// (0,0),(3,0),(3,4), distance 5 skips the first side (0 to 3) and lands 2 along the second
        /// side, giving (3,2).
        /// </summary>
        public Vector2 PointAtDistance(double distance)
        {
            var length = Length;
            if(distance >= length)
            {
                return Points.Last();
            }

            if (distance <= 0)
            {
                return Points.First();
            }

            var currentDistance = 0.0;
            for (var i = 0; ; i++)
            {
                var sideLength = Points[i].DistanceTo(Points[i + 1]);
                var newDistance = currentDistance + sideLength;

                if (currentDistance <= distance && newDistance > distance)
                {
                    var delta = distance - currentDistance;
                    var dir = Points[i].VectorTo(Points[i + 1]).Normalize();
                    return Points[i] + delta * dir;
                }
                else
                {
                    currentDistance = newDistance;
                }
            }
        }
        /// <summary>
        /// Returns the first segment within 0.01 of the point, or default when none matches.
        /// </summary>
        public Segment2 SegmentAt(Vector2 point) => Segments.FirstOrDefault(x => x.Contains(point, 0.01));
        /// <summary>
        /// Adds the full lengths of the segments before the first one containing the point, then
        /// the part of that segment from its A to the point.
        /// </summary>
        public double DistanceToPoint(Vector2 point)
        {
            if(!Contains(point, 0.01))
            {
                throw new Exception("Point is not on the polyline");
            }
            
            double ret = 0;
            foreach (var item in Segments)
            {
                if(item.Contains(point, 0.01))
                {
                    ret += item.A.DistanceTo(point);
                    break;
                }
                ret += item.Length;
            }
            return ret;
        }
        /// <summary>
        /// Earlier segments win ties. With no segments, it returns a default Vector2.
        /// </summary>
        public Vector2 ClosestPointTo(Vector2 point)
        {
            var closestDist = double.MaxValue;
            var closest = new Vector2();
            foreach (var item in Segments)
            {
                var testPoint = item.ClosestPointTo(point);
                var distTo = point.DistanceTo(testPoint);
                if (distTo < closestDist)
                {
                    closestDist = distTo;
                    closest = testPoint;
                }
            }
            return closest;
        }
        /// <summary>
        /// Uses an even-odd ray-crossing test. j trails i and starts at the last point, so the edge
        /// from the last point to the first is included too.
        /// </summary>
        public bool Encloses(Vector2 p)
        {
            if (!IsClosed())
            {
                return false;
            }

            if (p.X < BoundingBox.Min.X || p.X > BoundingBox.Max.X || p.Y < BoundingBox.Min.Y || p.Y > BoundingBox.Max.Y)
            {
                return false;
            }

            var inside = false;
            for (int i = 0, j = Points.Count - 1; i < Points.Count; j = i++)
            {
                // The half-open Y test counts a crossing exactly at a vertex only once. It also
                // ensures that the two Y values differ before the division.
                if (((Points[i].Y > p.Y) != (Points[j].Y > p.Y)) &&
                    (p.X < (Points[j].X - Points[i].X) * (p.Y - Points[i].Y) / (Points[j].Y - Points[i].Y) + Points[i].X))
                {
                    inside = !inside;
                }
            }
            return inside;
        }
        public bool Contains(Vector2 p, double tol = 0.0001) => Segments.Any(x => x.Contains(p, tol));
        /// <summary>
        /// Only vertices are tested: each polyline's points are checked against the other
        /// polyline's segments.
        /// </summary>
        public bool CollideWith(PolyLine2 other, double tolerance = 0.0001) => Points.Any(x => other.Contains(x, tolerance)) || other.Points.Any(x => Contains(x, tolerance));
        public double Area()
        {
            if(!IsClosed())
            {
                return 0;
            }
            
            // Trapezoid form of the shoelace sum. For the square (0,0),(1,0),(1,1),(0,1),(0,0),
            // the terms are 0, 0, -2 and 0, so the area is |-2|/2 = 1.
            return Points.Take(Points.Count - 1).Select((p, i) => (Points[i + 1].X - p.X) * (Points[i + 1].Y + p.Y)).Sum().Abs() / 2.0;
        }
        /// <summary>
        /// Turns each relative turn into an interior angle in radians: π plus the turn, or π minus
        /// it, depending on winding. For an open polyline, the first entry stays 0.
        /// </summary>
        public IEnumerable<double> GetAngles()
        {
            var angles = GetRelativeAngles().ToList();
            var dir = IsClockWise();
            for(int i = 0; i < angles.Count; i++)
            {
                if(i != 0 || IsClosed())
                {
                    // 180.0 * (Math.PI / 180) is π.
                    angles[i] = 180.0 * (Math.PI / 180) + (angles[i] * (dir ? 1 : -1));
                }
            }
            return angles;
        }
        /// <summary>
        /// Yields one entry per point except the last. Entry i is the signed turn from segment i-1
        /// into segment i. Entry 0 uses the last segment when the polyline is closed, otherwise it
        /// is 0.
        /// </summary>
        public IEnumerable<double> GetRelativeAngles()
        {
            for(int i = 0; i < Points.Count - 1; i++)
            {
                yield return i == 0 ? (IsClosed() ? Segments.LastOrDefault().SignedAngleTo(Segments[i], 1) : 0.0) : Segments[i - 1].SignedAngleTo(Segments[i], 1);
            }
        }
        /// <summary>
        /// Rebuilding through the constructor applies the de-duplication again.
        /// </summary>
        public PolyLine2 Clone() => new PolyLine2(Points);
        public PolyLine3 To3D(double z) => new PolyLine3(Segments.Select(x => x.To3D(z)));
        /// <summary>
        /// A null point removes the entry and any other point replaces it. The result goes back
        /// through the constructor, so duplicates are dropped and fewer than two points throws.
        /// </summary>
        public PolyLine2 SetPointAt(int index, Vector2? point)
        {
            if (index < 0 || index >= Points.Count)
            {
                throw new IndexOutOfRangeException();
            }

            if (Points.Count == 0 && point == null)
            {
                return new PolyLine2();
            }

            if (Points.Count == 0)
            {
                return new PolyLine2(point.Value);
            }

            var npoints = Points.ToList();
            if (point == null) {
                npoints.RemoveAt(index);
            }
            else { 
                npoints[index] = point.Value;
            }
            
            return new PolyLine2(npoints);
        }
        public PolyLine2 SetFirstPoint(Vector2? point) => SetPointAt(0, point);
        public PolyLine2 SetLastPoint(Vector2? point) => SetPointAt(Points.Count - 1, point);
        /// <summary>
        /// Index may equal Count, which appends the point.
        /// </summary>
        public PolyLine2 InsertPointAt(int index, Vector2 point)
        {
            if (Points.Count == 0 || index < 0 || index > Points.Count)
            {
                throw new IndexOutOfRangeException();
            }

            var npoints = Points.ToList();
            npoints.Insert(index, point);
            return new PolyLine2(npoints);
        }
        public PolyLine2 AddPoint(Vector2 point)
        {
            var npoints = Points.ToList();
            npoints.Add(point);
            return new PolyLine2(npoints);
        }
        /// <summary>
        /// Each segment is shifted on its own, then neighbouring shifted segments are cut or
        /// lengthened to meet at their intersection. The last-to-first pair is joined only when the
        /// polyline is closed. Where no intersection is found, the ends stay apart, and the segment
        /// constructor links them.
        /// </summary>
        public virtual PolyLine2 Offset(double offset)
        {
            var ret = new List<Segment2>();
            foreach (var seg in Segments)
            {
                ret.Add(seg.Offset(offset));
            }

            for (int i = 0; i < Segments.Count; i++)
            {
                if (i == Segments.Count - 1 && !IsClosed())
                    continue;
                var iNext = (i == Segments.Count - 1 ? 0 : i + 1);
                var isect = ret[i].IntersectionWith(ret[iNext], true) ?? Vector2Ext.EmptyValue;
                if (!isect.IsEmpty())
                {
                    ret[i] = ret[i].SetB(isect);
                    ret[iNext] = ret[iNext].SetA(isect);
                }
            }
            return new PolyLine2(ret);
        }
        /// <summary>
        /// For closed polylines, the first segment stays first, so segments S0..S3 become
        /// S0,S3,S2,S1, each negated. For open polylines, all segments are reversed.
        /// </summary>
        public PolyLine2 Reverse()
        {
            var newSegs = new List<Segment2>();
            if (IsClosed())
            {
                newSegs.Add(Segments[0].Negate());
                var remamining = new Stack<Segment2>(Segments.Skip(1));
                while (remamining.Any())
                {
                    newSegs.Add(remamining.Pop().Negate());
                }
            }
            else
            {
                var remamining = new Stack<Segment2>(Segments);
                while (remamining.Any())
                {
                    newSegs.Add(remamining.Pop().Negate());
                }
            }
            return new PolyLine2(newSegs);
        }
        /// <summary>
        /// Closed or empty polylines are returned as the same instance. Otherwise only the first
        /// segment's start and the last segment's end are extended; middle segments are kept
        /// unchanged.
        /// </summary>
        public PolyLine2 ExtendEnds(double start, double end)
        {
            if (IsClosed() || Segments.Count == 0)
            {
                return this;
            }

            if (Segments.Count == 1)
            {
                return new PolyLine2(new List<Segment2>() { Segments.FirstOrDefault().ExtendEnds(start, end) });
            }

            var newSegs = new List<Segment2>();
            newSegs.Add(Segments.FirstOrDefault().ExtendEnds(start, 0));
            if (Segments.Count > 2)
            {
                newSegs.AddRange(Segments.Skip(1).Take(Segments.Count - 2));
            }
            newSegs.Add(Segments.LastOrDefault().ExtendEnds(0, end));
            return new PolyLine2(newSegs);
        }
        #endregion
        
        #region Private
        private PolyLine2 Translate(Vector2 offset) => new PolyLine2(Points.Select(x => x.Translate(offset)));
        /// <summary>
        /// Shifts the whole polyline so its first point lands on basePoint.
        /// </summary>
        private PolyLine2 TranslateTo(Vector2 basePoint) => Translate(basePoint - Points[0]);
        #endregion
    }
}
