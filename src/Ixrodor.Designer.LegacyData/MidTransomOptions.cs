using System;
using System.Runtime.Serialization;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;

namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    /// Transom options for helping to satisfy NCT compliance.
    /// </summary>
    [DataContract]
    public class MidTransomOptions : BaseOptions
    {
        #region Fields

        /// <summary>
        /// No DataMember here sets a Name, so each field name is its serialized key; renaming a
        /// field, the misspelt _EqaulDeckSplit included, would leave existing data unread into it.
        /// </summary>
        [DataMember]
        public eContentAlignment? _Alignment;

        [DataMember]
        public eMidTransomType? _TransomType;

        /// <summary>
        /// Distances and spacing are stored unchecked; null means not set.
        /// </summary>
        [DataMember]
        public Double? _Spacing;

        [DataMember]
        public Double? _StartDistance;

        [DataMember]
        public Double? _LateralOffset;

        /// <summary>
        /// Nullable flags let callers tell an unset value from an explicit false.
        /// </summary>
        [DataMember]
        public Boolean? _ButtDecks;

        [DataMember]
        public Boolean? _RemoveLedgers;

        [DataMember]
        public Boolean? _AddMidTransoms;

        [DataMember]
        public Double? _MaxDeckLength;

        [DataMember]
        public Boolean? _EqaulDeckSplit;

        /// <summary>
        /// Stored as given; no range is enforced, so zero or negative counts pass through.
        /// </summary>
        [DataMember]
        public Int32? _Quantity;

        #endregion

        #region Properties

        /// <summary>
        /// Instruct the layout designer to add transoms to the scaffold.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [add mid transoms]; otherwise, <c>false</c>.
        /// </value>
        public Boolean? AddMidTransoms
        {
            get
            {
                return _AddMidTransoms;
            }
            set
            {
                _AddMidTransoms = value;
            }
        }

        /// <summary>
        /// Gets or sets the bridging beam alignment.
        /// </summary>
        /// <value>
        /// The bridging beam alignment.
        /// </value>
        public eContentAlignment? Alignment
        {
            get
            {
                return _Alignment;
            }

            set
            {
                _Alignment = value;
            }
        }

        /// <summary>
        /// Gets or sets the bridging beam spacing.
        /// </summary>
        /// <value>
        /// The bridging beam spacing.
        /// </value>
        public double? Spacing
        {
            get
            {
                return _Spacing;
            }

            set
            {
                _Spacing = value;
            }
        }

        /// <summary>
        /// Gets or sets the start distance for bridging beam.
        /// </summary>
        /// <value>
        /// The start distance.
        /// </value>
        public double? StartDistance
        {
            get
            {
                return _StartDistance;
            }

            set
            {
                _StartDistance = value;
            }
        }

        /// <summary>
        /// Gets or sets the num for transoms to add.
        /// </summary>
        /// <value>
        /// The quantity.
        /// </value>
        public int? Quantity
        {
            get
            {
                return _Quantity;
            }

            set
            {
                _Quantity = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of transom to add(Need to look at the scaffold layout designer to see mid transom types).
        /// </summary>
        /// <value>
        /// The type of the transom.
        /// </value>
        public eMidTransomType? TransomType
        {
            get
            {
                return _TransomType;
            }

            set
            {
                _TransomType = value;
            }
        }

        /// <summary>
        /// Gets or sets the lateral offset to set while adding mid transoms.
        /// </summary>
        /// <value>
        /// The lateral offset.
        /// </value>
        public double? LateralOffset
        {
            get
            {
                return _LateralOffset;
            }

            set
            {
                _LateralOffset = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [equal deck split].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [equal deck split]; otherwise, <c>false</c>.
        /// </value>
        public bool? EqualDeckSplit
        {
            get
            {
                // Reads and writes the misspelt field, which keeps its serialized name.
                return _EqaulDeckSplit;
            }

            set
            {
                _EqaulDeckSplit = value;
            }
        }

        /// <summary>
        /// Gets or sets the length of the maximum deck.
        /// </summary>
        /// <value>
        /// The length of the maximum deck.
        /// </value>
        public double? MaxDeckLength
        {
            get
            {
                return _MaxDeckLength;
            }

            set
            {
                _MaxDeckLength = value;
            }
        }

        /// <summary>
        /// Instruct scaffold layout designer to butt decks to each other.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [butt decks]; otherwise, <c>false</c>.
        /// </value>
        public bool? ButtDecks
        {
            get
            {
                return _ButtDecks;
            }

            set
            {
                _ButtDecks = value;
            }
        }

        /// <summary>
        /// Remove ledgers below ledgers with transoms.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [remove ledgers]; otherwise, <c>false</c>.
        /// </value>
        public bool? RemoveLedgers
        {
            get
            {
                return _RemoveLedgers;
            }

            set
            {
                _RemoveLedgers = value;
            }
        }
        #endregion
    }
}
