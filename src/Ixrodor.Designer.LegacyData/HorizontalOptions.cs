using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;
using System;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    /// Horizontal (Ledger,Transom,Etc...) materital options for any process in Scaffold Designer
    /// I such as Layout Designer, Building Default Options, etc.
    /// </summary>
    [DataContract]
    public class HorizontalOptions : BaseOptions
    {
        #region Fields

        // The part no.
        [DataMember]
        public string _PartNo;

        // The material identifier
        [DataMember]
        public string _MaterialID;

        // The bay size
        [DataMember]
        public Double? _BaySize;

        // The layout level type
        [DataMember]
        public eHorizontalType? _MaterialType;

        // The split side for splits or adjustments method
        [DataMember]
        public eUsedSide? _SplitSide;

        // The options used with layout level with different horizontal options.
        [DataMember]
        public HorizontalOptions _SplitOptions;

        #endregion

        #region Properties

        /// <summary>
        /// Material id used for legacy systems
        /// </summary>
        /// <value>
        /// The material identifier.
        /// </value>
        public String MaterialID
        {
            get
            {
                return _MaterialID;
            }
            set
            {
                _MaterialID = value;
            }
        }

        /// <summary>
        /// part number used for legacy systems
        /// </summary>
        /// <value>
        /// The no of the part.
        /// </value>
        public String PartNo
        {
            get
            {
                return _PartNo;
            }
            set
            {
                _PartNo = value;
            }
        }

        /// <summary>
        /// Materail Type of the the Horizontal Material for layout
        /// </summary>
        /// <value>
        /// The type of the material.
        /// </value>
        public eHorizontalType? MaterialType
        {
            get
            {
                return _MaterialType;
            }
            set
            {
                _MaterialType = value;
            }
        }

        /// <summary>
        /// Length of the element.
        /// </summary>
        /// <value>
        /// The length.
        /// </value>
        public Double? Length
        {
            get
            {
                // Length is serialized under _BaySize.
                return _BaySize;
            }
            set
            {
                _BaySize = value;
            }
        }

        /// <summary>
        /// Gets or sets the side to be used in cases where scaffold layout algoritham need to adjust the layout
        /// for any reason.
        /// </summary>
        /// <value>
        /// The side.
        /// </value>
        public eUsedSide? SplitSide
        {
            get
            {
                // Falls back to the split options' side when none is stored here.
                return _SplitSide ?? SplitOptions?.SplitSide;
            }
            set
            {
                // Writes the value to both this instance and its split options so either read
                // returns it; the nested setter repeats this down any chain of split options.
                if (SplitOptions != null)
                {
                    SplitOptions.SplitSide = value;
                    _SplitSide = value;
                    return;
                }

                _SplitSide = value;
            }
        }

        /// <summary>
        /// Gets or sets the option used in splits
        /// </summary>
        /// <value>
        /// The split options.
        /// </value>
        public HorizontalOptions SplitOptions
        {
            get
            {
                return _SplitOptions;
            }
            set
            {
                _SplitOptions = value;
            }
        }

        #endregion

        /// <summary>
        /// Gets the scaffold layout options.
        /// </summary>
        /// <returns></returns>
        public HorizontalOptions GetSplitOptions()
        {
            // Creates and stores empty split options on first use, so changes made through the
            // result persist.
            return SplitOptions ?? (SplitOptions = new HorizontalOptions());
        }

        /// <summary>
        /// Method used to identify if the class is empty.
        /// </summary>
        /// <returns>
        /// bool
        /// </returns>
        public override bool IsEmpty()
        {
            // Without a material type the options count as empty even if other fields are set. A
            // Ledger with no material id, part number or length is also empty; SplitOptions plays
            // no part in this check.
            return ToJson() == "{}"
                || !MaterialType.HasValue
                || (MaterialType == eHorizontalType.Ledger
                    && MaterialID == null
                    && PartNo == null
                    && !Length.HasValue);
        }
    }
}
