using System;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// An area of a deck to be covered with planks: planks of <see cref="PlankLength"/> laid side by side across the <see cref="Span"/>,
    /// leaving the start and end offsets and an optional gap (e.g. a ladder opening) free.
    /// </summary>
    public class PlankArea
    {
        /// <summary>
        /// Only a BayLevel supplies plank length (runner length) and span (bearer length). For any
        /// other element both stay 0, and Validate fails.
        /// </summary>
        public PlankArea(IBayElementModel element)
        {
            if (element is BayLevel level)
            {
                PlankLength = level.GetRunnerLength();
                Span = level.GetBearerLength();
            }
            // Plank type comes from the level, else from the element if it is a Bay, else from its
            // parent bay, else the enum default. A null element gives the default.
            PlankType = (element as BayLevel)?.PlankType ?? (element as Bay ?? element?.ParentBay)?.PlankType ?? default;
        }

        public PlankArea(double plankLength, double span, PlankType plankType)
        {
            PlankLength = plankLength;
            Span = span;
            PlankType = plankType;
        }

        /// <summary>
        /// Length of the planks
        /// </summary>
        public double PlankLength { get; set; }

        /// <summary>
        /// Distance across which the planks are laid
        /// </summary>
        public double Span { get; set; }

        public PlankType PlankType { get; set; }

        public IntervalD LengthTol { get; set; } = IntervalD._1in;

        public PlankSelection LayoutType { get; set; } = PlankSelection.Any;

        /// <summary>
        /// Distance at the start of the span kept free of planks
        /// </summary>
        public double StartOffset { get; set; }

        /// <summary>
        /// Distance at the end of the span kept free of planks
        /// </summary>
        public double EndOffset { get; set; }

        /// <summary>
        /// Clearance between the planks and the edge on the <see cref="EdgeOffsetSides"/>
        /// </summary>
        public double EdgeOffset { get; set; }

        public LayoutPosition EdgeOffsetSides { get; set; } = LayoutPosition.Both;

        /// <summary>
        /// Gap within the span (from the span start) kept free of planks
        /// </summary>
        public IntervalD MidGap { get; set; }

        /// <summary>
        /// The gap as it results from the planks selected
        /// </summary>
        public IntervalD UpdatedMidGap { get; set; }

        public IntervalD GapPositionTol { get; set; } = IntervalD.From(50);

        public IntervalD GapSizeTol { get; set; } = IntervalD._25mm;

        /// <summary>
        /// Span before the gap (the whole bearing distance without a gap)
        /// </summary>
        public double Span1 => MidGap == null ? GetBearingDistance() : Math.Max(0, MidGap.Min - StartOffset);

        /// <summary>
        /// Span after the gap
        /// </summary>
        public double Span2 => MidGap == null ? 0 : Math.Max(0, Span - EndOffset - MidGap.Max);

        /// <summary>
        /// Planks are laid on both sides of the gap
        /// </summary>
        public bool SplitPlanks => MidGap != null && Span1 > 0 && Span2 > 0;

        /// <summary>
        /// Sets a gap of the given width in the middle of the span
        /// </summary>
        public void SetMidGap(double width)
        {
            // The gap is centred on the full span and ignores the offsets. E.g. span 3000, width
            // 600 gives 1200..1800. Span1 then runs from StartOffset to 1200, and Span2 from 1800
            // to Span − EndOffset, each clamped at 0. Edge offsets are subtracted only when there
            // is no gap.
            MidGap = new IntervalD(Span / 2 - width / 2, Span / 2 + width / 2);
        }

        /// <summary>
        /// Falls back to the requested gap until the plank selection has set an updated one.
        /// </summary>
        public IntervalD GetUpdatedMidGap() => UpdatedMidGap ?? MidGap;

        /// <summary>
        /// Distance available for the planks between the offsets
        /// </summary>
        public double GetBearingDistance()
        {
            // Edge clearance counts twice for Both, once for Start or End, and not at all
            // otherwise. E.g. span 3000, start and end offsets 100, EdgeOffset 25 on both sides:
            // 3000 − 100 − 100 − 50 = 2750.
            int edges = EdgeOffsetSides == LayoutPosition.Both ? 2 : (EdgeOffsetSides == LayoutPosition.Start || EdgeOffsetSides == LayoutPosition.End ? 1 : 0);
            return Span - StartOffset - EndOffset - EdgeOffset * edges;
        }

        public Result Validate()
        {
            if (PlankLength <= 0)
                return Result.Fail("Plank length must be greater than zero");
            if (Span <= 0 || GetBearingDistance() <= 0)
                return Result.Fail("No space left to plank");
            return Result.Ok();
        }
    }
}
