/*
 * Holds the serializable tie settings for a structure: tie type, starting level and node index,
 * vertical and horizontal spacing modes, a forced end tie, window opening size and tube extension.
 * Each [DataMember] field is nullable and wrapped by a pass-through property with no validation,
 * so null means not set and any number is stored as given.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    [DataContract]
    public class TieSupportOptions : BaseOptions
    {
        [DataMember] public int?                    _StartLevel;
        [DataMember] public double?                 _TubeExtension;
        [DataMember] public double?                 _WindowTieOpeningSize;
        [DataMember] public bool?                   _ForceEndTie;
        [DataMember] public eHorizontalSpacing?     _HorizontalSpacing;
        [DataMember] public eVerticalSpacing?       _VerticalSpacing;
        /// <summary>
        /// _StartNodeIndex and _StartLevel are independent nullable ints; nothing here checks them
        /// against the structure's node or level counts.
        /// </summary>
        [DataMember] public int?                    _StartNodeIndex;
        [DataMember] public eTieType?               _TieType;


        public eTieType? TieType
        {
            get  => _TieType;
            set => _TieType = value;
        }
        
        public int? StartNodeIndex
        {
            get  => _StartNodeIndex;
            set => _StartNodeIndex = value;
        }
        
        public int? StartLevel
        {
            get  => _StartLevel;
            set => _StartLevel = value;
        }

        public eVerticalSpacing? VerticalSpacing
        {
            get  => _VerticalSpacing;
            set => _VerticalSpacing = value;
        }


        public eHorizontalSpacing? HorizontalSpacing
        {
            get  => _HorizontalSpacing;
            set => _HorizontalSpacing = value;
        }

        /// <summary>
        /// ForceEndTie keeps null distinct from false, so an unset choice is not read as a refusal.
        /// </summary>
        public bool? ForceEndTie
        {
            get  => _ForceEndTie;
            set => _ForceEndTie = value;
        }

        public double? WindowTieOpeningSize
        {
            get  => _WindowTieOpeningSize;
            set => _WindowTieOpeningSize = value;
        }

        public double? TubeExtension
        {
            get  => _TubeExtension;
            set => _TubeExtension = value;
        }



    }
}
