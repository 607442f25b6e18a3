using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// A horizontal (ledger, bearer, bracket) planned by a structure layout before its bays are made.
    /// </summary>
    public class LayoutHorizontal
    {
        public HorizontalOptions Horizontal { get; } = new HorizontalOptions();

        public Material Material
        {
            get => Horizontal.Material;
            set => Horizontal.Material = value;
        }

        /// <summary>
        /// An explicit bay size overrides the material length. The value is null when neither is
        /// set.
        /// </summary>
        public FxValue? Length => Horizontal.BaySize ?? Material?.Length;

        public bool StraightBay { get; set; }

        public int? BayNo { get; set; }

        public LayoutSides BaySide { get; set; }

        public LedgerPostAction? PostAction { get; set; }

        public Vector3 StartPoint { get; set; }

        public Vector3 EndPoint { get; set; }

        /// <summary>
        /// Segment and Angle are recomputed from StartPoint and EndPoint on every read.
        /// </summary>
        public Segment3 Segment => new Segment3(StartPoint, EndPoint);

        public double Angle => Segment.XYAngle();

        public bool IsTube() => Horizontal.IsTube();
    }
}
