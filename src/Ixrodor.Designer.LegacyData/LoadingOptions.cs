using System;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    /// Loading options fro every scaffold bay.
    /// </summary>
    [DataContract]
    public class LoadingOptions : BaseOptions
    {
        #region Fields

        [DataMember]
        public Double? _UnitWindLoad;

        /// <summary>
        /// Serialized as _NumUsableDecks but exposed as NumWorkingLevels. The field name is the
        /// stored contract name, so only the property can be renamed without affecting existing
        /// data.
        /// </summary>
        [DataMember]
        public Int32? _NumUsableDecks;

        [DataMember]
        public Double? _UnitLiveLoad;

        #endregion

        #region Properties

        /// <summary>
        /// Amount of weight can be applied to the scaffold as live load
        /// </summary>
        /// <value>
        /// The unit live load.
        /// </value>
        public Double? UnitLiveLoad
        {
            get
            {
                return _UnitLiveLoad;
            }
            set
            {
                _UnitLiveLoad = value;
            }
        }

        /// <summary>
        /// Number of working levels. i.e levels only containing either guardrail,
        /// planks, balasting
        /// </summary>
        /// <value>
        /// The number of working levels.
        /// </value>
        public Int32? NumWorkingLevels
        {
            get
            {
                return _NumUsableDecks;
            }
            set
            {
                _NumUsableDecks = value;
            }
        }

        /// <summary>
        /// Amount of wind load the scaffold can withstand
        /// </summary>
        /// <value>
        /// The unit wind load.
        /// </value>
        public Double? UnitWindLoad
        {
            get
            {
                return _UnitWindLoad;
            }
            set
            {
                _UnitWindLoad = value;
            }
        }

        #endregion
    }
}
