using System;

namespace Ixrodor.Designer.Math3D
{
    /// <summary>
    /// Vertical panel between two vertical lines (each from its base point up to its top point)
    /// </summary>
    public class Panel3
    {
        /// <summary>
        /// Each line's A must be its base point and B its top point, since BaseLine and TopLine
        /// take A and B respectively.
        /// </summary>
        public Panel3(Segment3 startLine, Segment3 endLine)
        {
            StartLine = startLine;
            EndLine = endLine;
        }

        public Segment3 StartLine { get; }
        public Segment3 EndLine { get; }
        /// <summary>
        /// BaseLine and TopLine are rebuilt on every access.
        /// </summary>
        public Segment3 BaseLine => new Segment3(StartLine.A, EndLine.A);
        public Segment3 TopLine => new Segment3(StartLine.B, EndLine.B);

        /// <summary>
        /// Base line projected on the XY plane
        /// </summary>
        public Segment2 Line2D => BaseLine.To2D();
        /// <summary>
        /// Plan length only, so a sloped base is measured by its horizontal run.
        /// </summary>
        public double Length => Line2D.Length;
        /// <summary>
        /// Heights are the lengths of the two vertical lines.
        /// </summary>
        public double MinHeight => Math.Min(StartLine.Length, EndLine.Length);
        public double MaxHeight => Math.Max(StartLine.Length, EndLine.Length);

        /// <summary>
        /// Horizontal unit normal, to the left of the base line's direction
        /// </summary>
        public Vector3 Normal => Vector3.Zero.PolarOffset(1, XYAngle() + Math.PI / 2);

        public double XYAngle() => BaseLine.XYAngle();
        public double BaseSlopeAngle() => BaseLine.AngleFromXY();
        public bool IsBaseFlat() => BaseLine.A.Z.Eq(BaseLine.B.Z);
        public bool IsTopFlat() => TopLine.A.Z.Eq(TopLine.B.Z);

        /// <summary>
        /// Vertical line across the panel at the fraction of its length
        /// </summary>
        public Segment3 MidLineAt(double amount) => new Segment3(BaseLine.PointAt(amount), TopLine.PointAt(amount));

        /// <summary>
        /// True when the other panel lies within this one's plan line (within tol) and the heights they share
        /// are at least overlapRatio of this panel's lowest height
        /// </summary>
        public bool HorizontallyContainsVerticallyOverlap(Panel3 other, double tol, double? overlapRatio)
        {
            // Shared height range, from the higher of the lowest base points to the lower of the
            // highest top points; zero or negative when they only touch or are apart.
            var overlap = Math.Min(Top, other.Top) - Math.Max(Bottom, other.Bottom);
            // A null overlapRatio accepts any positive shared height.
            return Line2D.Contains(other.Line2D, tol) && overlap > 0 && (overlap / MinHeight).GTE(overlapRatio ?? 0);
        }

        /// <summary>
        /// Both panels stand in one vertical plane (their plan lines are collinear within tol)
        /// </summary>
        public static bool AreCoplanar(Panel3 p, Panel3 q, double tol) => Segment2.AreCollinear(p.Line2D, q.Line2D, tol);

        /// <summary>
        /// Coplanar and facing the same way
        /// </summary>
        public static bool AreAligned(Panel3 p, Panel3 q, double tol) => AreCoplanar(p, q, tol) && MathLib.Angles.IsZero(p.Line2D.AngleTo(q.Line2D));

        /// <summary>
        /// Coplanar (within 1) and sharing at least minOverlapRatio of the shorter panel's length
        /// </summary>
        public static bool AreOverlapping(Panel3 p, Panel3 q, double minOverlapRatio) => AreCoplanar(p, q, 1) && OverlapRatio(p, q).GTE(minOverlapRatio);

        /// <summary>
        /// Coplanar within tol, facing each other (as the common side of two neighbours) and sharing at least minOverlapRatio of the shorter length
        /// </summary>
        public static bool AreAdjoining(Panel3 p, Panel3 q, double minOverlapRatio, double tol) =>
            AreCoplanar(p, q, tol) && MathLib.Angles.AreEqual(p.Line2D.AngleTo(q.Line2D), Math.PI) && OverlapRatio(p, q).GTE(minOverlapRatio);

        private double Bottom => Math.Min(BaseLine.A.Z, BaseLine.B.Z);
        private double Top => Math.Max(TopLine.A.Z, TopLine.B.Z);

        /// <summary>
        /// Share of the shorter panel's length that q's plan line covers on p's plan line. q's
        /// endpoint fractions are clamped to 0..1, so their order does not matter. Example: p
        /// length 10, q at fractions 0.5 to 1.5 gives (1 - 0.5) * 10 = 5; with q also of length 10
        /// the ratio is 0.5. Disjoint lines give a negative ratio.
        /// </summary>
        private static double OverlapRatio(Panel3 p, Panel3 q)
        {
            var line = p.Line2D;
            var t1 = line.FractionAt(q.Line2D.A);
            var t2 = line.FractionAt(q.Line2D.B);
            var overlap = (Math.Min(1, Math.Max(t1, t2)) - Math.Max(0, Math.Min(t1, t2))) * line.Length;
            return overlap / Math.Min(p.Length, q.Length);
        }
    }
}
