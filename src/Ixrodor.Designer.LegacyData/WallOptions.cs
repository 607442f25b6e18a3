using System.Runtime.Serialization;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;
using System.Collections.Generic;

namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    /// Public fields are serialized under their own names, underscores included; renaming one stops
    /// existing data from filling it.
    /// </summary>
    [DataContract]
    public class WallOptions : BaseOptions
    {
        [DataMember]
        public double? _Height;
        [DataMember]
        public double? _RefLineOffset;
        [DataMember]
        public double? _Thickness;
        /// <summary>
        /// Example: {0: 100, 5: 120} gives elevation 100 at offset 3 and 120 at offset 7.
        /// </summary>
        [DataMember]
        public Dictionary<double, double> _BaseElevations;  //Key = Offset, Value would be the elevation that's applicable from the offset forward
        [DataMember]
        public Dictionary<double, double> _TopElevations;   //Key = Offset, Value would be the elevation that's applicable from the offset forward
        [DataMember]
        public bool? _Hide3DView;
        [DataMember]
        public ScafPoint _StartPoint;
        [DataMember]
        public ScafPoint _EndPoint;
        [DataMember]
        public bool? _IsSloped;

        public enum eWallJointType
        {
            None = 0,
            EndToStart = 1,
            EndToEnd = 2,
            StartToEnd = 3,
            StartToStart = 4,
            EndOnT_Joint = 5,
            StartOnT_Joint = 6,
            T_JointToEnd = 7,
            T_JointToStart = 8
        }
    }
}
