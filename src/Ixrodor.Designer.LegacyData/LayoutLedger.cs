using System.Runtime.Serialization;
using Ixrodor.Designer.Core;

namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    ///   LayoutLedger used as an option for generating building layout
    /// </summary>
    [DataContract]
    public class LayoutLedger : BaseOptions
    {
        #region Properties

        /// <summary>
        /// Gets or sets the horizontal options.
        /// </summary>
        /// <value>
        /// The horizontal.
        /// </value>
        [DataMember]
        public HorizontalOptions Horizontal { get; set; }

        /// <summary>
        /// Gets or sets the start point of the ledger.
        /// </summary>
        /// <value>
        /// The start point.
        /// </value>
        [DataMember]
        public ScafPoint StartPoint { get; set; }

        /// <summary>
        /// Gets or sets the end point of the ledger.
        /// </summary>
        /// <value>
        /// The end point.
        /// </value>
        [DataMember]
        public ScafPoint EndPoint { get; set; }

        /// <summary>
        /// Gets or sets the side.
        /// </summary>
        /// <value>
        /// The side.
        /// </value>
        [DataMember]
        public eSide BaySide { get; set; } = eSide.None;

        /// <summary>
        /// Identification of whether a layout contains a stright bay or an adjusted bay.
        /// An adjusted bay may be diagonal, or may be parallel with an offset spacing from
        /// the walls.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is straight bay; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsStraightBay { get; set; }

        /// <summary>
        /// Gets or sets the bay no.
        /// </summary>
        /// <value>
        /// The bay no.
        /// </value>
        [DataMember]
        public int? BayNo { get; set; }

        /// <summary>
        /// Gets or sets the ledger action.
        /// </summary>
        /// <value>
        /// The ledger action.
        /// </value>
        [DataMember]
        public eLedgerAction? LedgerAction { get; set; }
        #endregion
    }
}
