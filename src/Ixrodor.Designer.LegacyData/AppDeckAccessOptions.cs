/*
 * Holds deck access settings in two groups. Inside access covers vertical type, fall protection,
 * opening length and width, and ladder access type. Outside access covers vertical type, entrance
 * size and side, and entrance type. A position transform is also kept. Each serialized field is
 * exposed by a property that reads and writes it directly, except Position, which creates its
 * TransformOptions on first read.
 */
using Ixrodor.Designer.LegacyData.Utils;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    [DataContract()]
    public class DeckAccessOptions : BaseOptions
    {
        /// <summary>
        /// Data members take their field names by default, so renaming a field changes the name
        /// written to and expected from serialized data.
        /// </summary>
        [DataMember()]
        public eAccessVerticalType? _InsideAccessVerticalType;
        [DataMember()]
        public bool? _InsideFallProtection;
        [DataMember()]
        public double? _InsideAccessWidth;
        [DataMember()]
        public double? _InsideAccessLength;
        [DataMember()]
        public eInternalLadderAccessType? _InsideAccessType;
        [DataMember()]
        public eAccessVerticalType? _OutsideAccessVerticalType;
        [DataMember()]
        public double? _OutsideEntranceSize;
        [DataMember()]
        public eUsedSide? _OutsideEntranceSide;
        [DataMember()]
        public eLadderEntranceType? _OutsideAccessType;
        [DataMember()]
        public TransformOptions _Position;

        public TransformOptions Position
        {
            get
            {
                // A null field is replaced by a new TransformOptions here, whether it was never
                // set or was set to null through the setter, so the getter never returns null;
                // reading Position also leaves _Position non-null for serialization.
                if (_Position == null)
                {
                    _Position = new TransformOptions();
                }
                return _Position;
            }
            set => _Position = value;
        }

        public eLadderEntranceType? OutsideAccessType
        {
            get => _OutsideAccessType;
            set => _OutsideAccessType = value;
        }

        public eUsedSide? OutsideEntranceSide
        {
            get => _OutsideEntranceSide;
            set => _OutsideEntranceSide = value;
        }

        public double? OutsideEntranceSize
        {
            get => _OutsideEntranceSize;
            set => _OutsideEntranceSize = value;
        }

        public eAccessVerticalType? OutsideAccessVerticalType
        {
            get => _OutsideAccessVerticalType;
            set => _OutsideAccessVerticalType = value;
        }

        public eInternalLadderAccessType? InsideAccessType
        {
            get => _InsideAccessType;
            set => _InsideAccessType = value;
        }

        public double? InsideAccessLength
        {
            get => _InsideAccessLength;
            set => _InsideAccessLength = value;
        }

        public double? InsideAccessWidth
        {
            get => _InsideAccessWidth;
            set => _InsideAccessWidth = value;
        }

        public bool? InsideFallProtection
        {
            get => _InsideFallProtection;
            set => _InsideFallProtection = value;
        }

        public eAccessVerticalType? InsideAccessVerticalType
        {
            get => _InsideAccessVerticalType;
            set => _InsideAccessVerticalType = value;
        }

    }

}
