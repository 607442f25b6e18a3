/*
 * A PolyLine3 built through the protected side-count constructor, which requires exactly four
 * points and appends the first again, giving five points and four segments. Each SetP method
 * returns a new quad with one corner replaced, and the point-adding methods return null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ixrodor.Designer.Math3D
{
    public class Quad3 : PolyLine3
    {

        public Quad3(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3) : base(4, p0, p1, p2, p3)
        {
        }

        public Quad3(IEnumerable<Vector3> points) : base(4, points)
        {
        }

        public Quad3(params Vector3[] points) : base(4, points)
        {
        }

        public Vector3 P0 { get { return this[0]; } }
        public Vector3 P1 { get { return this[1]; } }
        public Vector3 P2 { get { return this[2]; } }
        public Vector3 P3 { get { return this[3]; } }

        public Segment3 S1 { get { return Segments.First(); } }
        public Segment3 S2 { get { return Segments.Skip(1).First(); } }
        public Segment3 S3 { get { return Segments.Skip(2).First(); } }
        /// <summary>
        /// The closing segment, from P3 back to P0.
        /// </summary>
        public Segment3 S4 { get { return Segments.Last(); } }

        public Quad3 SetP0(Vector3 x)
        {
            return new Quad3(x, P1, P2, P3);
        }

        public Quad3 SetP1(Vector3 x)
        {
            return new Quad3(P0, x, P2, P3);
        }

        public Quad3 SetP2(Vector3 x)
        {
            return new Quad3(P0, P1, x, P3);
        }

        public Quad3 SetP3(Vector3 x)
        {
            return new Quad3(P0, P1, P2, x);
        }

        /// <summary>
        /// Hides the base To2D with new, so it skips collinear merging; a call through a PolyLine3
        /// reference still merges.
        /// </summary>
        public new Quad2 To2D()
        {
            return new Quad2(Points.Select(x => x.To2D()));
        }

        public override bool IsClosed()
        {
            return true;
        }

        /// <summary>
        /// Returns null only through a Quad3-typed reference, because new hides the base method
        /// rather than overriding it.
        /// </summary>
        public new PolyLine3 InsertPointAt(int index, Vector3 point)
        {
            return null;
        }

        public new PolyLine3 AddPoint(Vector3 point)
        {
            return null;
        }
    }
}
