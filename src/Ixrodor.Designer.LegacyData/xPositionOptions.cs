/*
 * Data-contract position data: private serialized fields hold start and end coordinates, the
 * per-axis order values, the rotation and the placement enums, and public properties give access
 * to them. BasePoint and EndPoint combine the coordinate triples into ScafPoint values. ParentSide
 * prefers the stored PlanSide and falls back to a value derived from Alignment.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    [DataContract]
    public class xPositionOptions : BaseOptions
    {
        #region Datamembers
        /// <summary>
        /// The serializer stores these private fields under their own names, such as _X0, and does
        /// not store the properties, so renaming a field changes the stored format.
        /// </summary>
        [DataMember] private double? _Rotation;
        [DataMember] private double? _X0;
        [DataMember] private double? _Y0;
        [DataMember] private double? _Z0;
        [DataMember] private double? _XOrder;
        [DataMember] private double? _YOrder;
        [DataMember] private double? _ZOrder;
        [DataMember] private double? _X1;
        [DataMember] private double? _Y1;
        [DataMember] private double? _Z1;
        [DataMember] private eContentAlignment? _Alignment;
        [DataMember] private ePlacement? _Placement;
        [DataMember] private eDirection? _Direction;
        [DataMember] private eSide? _PlanSide;
        [DataMember] private eUsedSide? _EndSide;
        #endregion

        #region Properties

        public double? Rotation
        {
            get { return _Rotation; }
            set { _Rotation = value; }
        }

        public eContentAlignment? Alignment
        {
            get { return _Alignment; }
            set { _Alignment = value; }
        }

        public ePlacement? Placement
        {
            get { return _Placement; }
            set { _Placement = value; }
        }
        public eDirection? Direction
        {
            get { return _Direction; }
            set { _Direction = value; }
        }
        public eSide? PlanSide
        {
            get { return _PlanSide; }
            set { _PlanSide = value; }
        }

        public eUsedSide? EndSide
        {
            get { return _EndSide; }
            set { _EndSide = value; }
        }

        /// <summary>
        /// X, Y and Z map to the fields ending in 0, the start or base coordinates, while X1, Y1
        /// and Z1 hold the end coordinates.
        /// </summary>
        public double? X
        {
            get { return _X0; }
            set { _X0 = value; }
        }

        public double? Y
        {
            get { return _Y0; }
            set { _Y0 = value; }
        }

        public double? Z
        {
            get { return _Z0; }
            set { _Z0 = value; }
        }
        public double? X1
        {
            get { return _X1; }
            set { _X1 = value; }
        }

        public double? Y1
        {
            get { return _Y1; }
            set { _Y1 = value; }
        }

        public double? Z1
        {
            get { return _Z1; }
            set { _Z1 = value; }
        }
        public double? XOrder
        {
            get { return _XOrder; }
            set { _XOrder = value; }
        }

        public double? YOrder
        {
            get { return _YOrder; }
            set { _YOrder = value; }
        }

        public double? ZOrder
        {
            get { return _ZOrder; }
            set { _ZOrder = value; }
        }

        /// <summary>
        /// Null unless both X and Y are set; a missing Z becomes 0, so X=2, Y=3 with no Z gives the
        /// point (2, 3, 0). The setter expects a non-null point and copies all three coordinates.
        /// </summary>
        public ScafPoint BasePoint
        {
            get
            {
                if (X.HasValue && Y.HasValue)
                    return new ScafPoint(X.Value, Y.Value, Z ?? 0.0);
                else
                    return null;
            }
            set
            {
                X = value.X;
                Y = value.Y;
                Z = value.Z;
            }
        }
        /// <summary>
        /// Same rule as BasePoint, applied to X1, Y1 and Z1.
        /// </summary>
        public ScafPoint EndPoint
        {
            get
            {
                if (X1.HasValue && Y1.HasValue)
                    return new ScafPoint(X1.Value, Y1.Value, Z1 ?? 0.0);
                else
                    return null;
            }
            set
            {
                X1 = value.X;
                Y1 = value.Y;
                Z1 = value.Z;
            }
        }
        #endregion

        /// <summary>
        /// Returns PlanSide when it is set, otherwise the bay sides derived from Alignment,
        /// otherwise null. The setter writes only PlanSide, so once PlanSide holds a value,
        /// Alignment no longer affects the result.
        /// </summary>
        public eSide? ParentSide
        {
            get => PlanSide ?? Alignment?.ToBaySides();
            set => PlanSide = value;
        }
    }
}
