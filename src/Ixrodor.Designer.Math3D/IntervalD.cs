namespace Ixrodor.Designer.Math3D
{
    /// <summary>
    /// A signed tolerance window around a target value, e.g. new IntervalD(-24in, 6in) accepts a value
    /// from 24in under to 6in over the target.
    /// </summary>
    public class IntervalD
    {
        public IntervalD(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; }
        public double Max { get; }
        /// <summary>
        /// For BestFit, Mid is NaN because -∞ + ∞ is undefined. Length is +∞ for any open-ended
        /// window.
        /// </summary>
        public double Mid => (Min + Max) / 2;
        public double Length => Max - Min;

        public static readonly IntervalD Zero = new IntervalD(0, 0);
        public static readonly IntervalD ExactFit = new IntervalD(0, 0);
        public static readonly IntervalD BestFit = new IntervalD(double.NegativeInfinity, double.PositiveInfinity);
        public static readonly IntervalD BestOver = new IntervalD(0, double.PositiveInfinity);
        public static readonly IntervalD BestUnder = new IntervalD(double.NegativeInfinity, 0);
        public static readonly IntervalD TubeTol = new IntervalD(-100, 500);
        public static readonly IntervalD _1in = From(MathLib._1in);
        public static readonly IntervalD _6in = From(MathLib._6in);
        public static readonly IntervalD _1ft = From(MathLib._1ft);
        public static readonly IntervalD _25mm = From(MathLib._25mm);

        /// <summary>
        /// The interval ±x
        /// </summary>
        public static IntervalD From(double? x) => new IntervalD(-(x ?? 0).Abs(), (x ?? 0).Abs());

        /// <summary>
        /// Scales both bounds, so _1in * 2 gives -50.8 to 50.8.
        /// </summary>
        public static IntervalD operator *(IntervalD interval, double factor) => new IntervalD(interval.Min * factor, interval.Max * factor);

        /// <summary>
        /// tol widens both edges, so _1in accepts 25.40005 but not 25.5.
        /// </summary>
        public bool Contains(double x, double tol = MathLib.E_04) => x.IsWithin(Min, Max, tol);

        /// <summary>
        /// How far a difference lies from the target relative to the window (0 = on target); an open window counts the plain distance
        /// </summary>
        public double ClosenessFactor(double? diff)
        {
            // A null diff counts as 0, and the sign is dropped, so under and over score alike.
            // _1in (length 50.8) with diff -12.7 gives 0.25.
            var distance = diff.GetValueOrDefault().Abs();
            return double.IsInfinity(Length) ? distance : distance / Length;
        }
    }
}
