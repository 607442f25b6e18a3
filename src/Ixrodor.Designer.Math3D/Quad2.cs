/*
 * A closed four-cornered PolyLine2 whose constructors pass 4 as the side count to the base, with
 * named corner and side accessors. Each setter returns a new Quad2 with one corner replaced, and
 * the point-adding methods return null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ixrodor.Designer.Math3D
{
    public class Quad2 : PolyLine2
    {
        public Quad2(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3) : base(4, p0, p1, p2, p3)
        {
        }

        public Quad2(IEnumerable<Vector2> points) : base(4, points)
        {
        }
        public Quad2(params Vector2[] points) : base(4, points)
        {
        }

        public Vector2 P0 { get { return this[0]; } }
        public Vector2 P1 { get { return this[1]; } }
        public Vector2 P2 { get { return this[2]; } }
        public Vector2 P3 { get { return this[3]; } }

        public Segment2 S1 { get { return Segments.First(); } }
        public Segment2 S2 { get { return Segments.Skip(1).First(); } }
        public Segment2 S3 { get { return Segments.Skip(2).First(); } }
        public Segment2 S4 { get { return Segments.Last(); } }

        public Quad2 SetA(Vector2 x)
        {
            return new Quad2(x, P1, P2, P3);
        }

        public Quad2 SetB(Vector2 x)
        {
            return new Quad2(P0, x, P2, P3);
        }

        public Quad2 SetC(Vector2 x)
        {
            return new Quad2(P0, P1, x, P3);
        }

        public Quad2 SetD(Vector2 x)
        {
            return new Quad2(P0, P1, P2, x);
        }

        /// <summary>
        /// Reports closed without comparing any points.
        /// </summary>
        public override bool IsClosed()
        {
            return true;
        }

        /// <summary>
        /// Keeps the first four points of the base offset result to rebuild a Quad2.
        /// </summary>
        public override PolyLine2 Offset(double offset)
        {
            return new Quad2(base.Offset(offset).Points.Take(4));
        }

        /// <summary>
        /// Hides the base method with new, so null comes back only through a Quad2-typed reference;
        /// a call through a PolyLine2 reference reaches the base version.
        /// </summary>
        public new PolyLine2 InsertPointAt(int index, Vector2 point)
        {
            return null;
        }

        public new PolyLine2 AddPoint(Vector2 point)
        {
            return null;
        }
    }
}
