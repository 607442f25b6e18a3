/*
 * Holds the placement of a legacy element as serializable Geo3D vectors and nullable values, with
 * wrapper properties that read and write the backing fields directly. Convenience properties
 * expose single vector components or converted points. Their getters return null when the vector
 * is missing. Their setters go through the Get...3D methods or build the vector explicitly, so a
 * missing vector is created before a component is written.
 */
using Ixrodor.Designer.Core;
using Ixrodor.Designer.LegacyData.Utils;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData {
    [DataContract]
    public class TransformOptions : BaseOptions {

        [DataMember]
        public Geo3D _BasePoint;
        [DataMember]
        public Geo3D _EndPoint;
        [DataMember]
        public Geo3D _Rotations;
        [DataMember]
        public Geo3D _Scale;
        [DataMember]
        public Geo3D _Order;
        [DataMember]
        public int? _Index;
        [DataMember]
        public bool? _Skip;
        [DataMember]
        public eContentAlignment? _Alignment;
        [DataMember]
        public ePlacement? _Placement;
        [DataMember]
        public eDirection? _Direction;
        [DataMember]
        public eSide? _PlanSide;
        [DataMember]
        public eUsedSide? _EndSide;

        public Geo3D BasePoint3D { get => _BasePoint; set => _BasePoint = value; }
        public Geo3D EndPoint3D { get => _EndPoint; set => _EndPoint = value; }
        public Geo3D Rotations3D { get => _Rotations; set => _Rotations = value; }
        public Geo3D Order3D { get => _Order; set => _Order = value; }
        public Geo3D Scale3D { get => _Scale; set => _Scale = value; }
        public eContentAlignment? Alignment { get => _Alignment; set => _Alignment = value; }
        public ePlacement? Placement { get => _Placement; set => _Placement = value; }
        public eDirection? Direction { get => _Direction; set => _Direction = value; }
        public eSide? PlanSide { get => _PlanSide; set => _PlanSide = value; }


        public eUsedSide? EndSide { get => _EndSide; set => _EndSide = value; }

        public int? Index { get => _Index; set => _Index = value; }
        public bool? Skip { get => _Skip; set => _Skip = value; }


        /// <summary>
        /// Converts between Geo3D and ScafPoint on every access; the getter yields null when no
        /// base point is stored, and EndPoint works the same way.
        /// </summary>
        public ScafPoint BasePoint {
            get => BasePoint3D?.ToScafPoint();
            set => BasePoint3D = value.ToGeo3D();
        }


        public ScafPoint EndPoint {
            get => EndPoint3D?.ToScafPoint();
            set => EndPoint3D = value.ToGeo3D();
        }

        /// <summary>
        /// Rotation is the z component of the rotation vector; setting it creates the vector
        /// through GetRotations3D when it is absent.
        /// </summary>
        public double? Rotation { get => Rotations3D?.z; set => GetRotations3D().z = value; }

        /// <summary>
        /// An explicit PlanSide wins; otherwise the side is derived from Alignment via ToBaySides,
        /// giving null when both are unset. The setter writes only PlanSide, so after PlanSide is
        /// cleared Alignment supplies the value again.
        /// </summary>
        public eSide? ParentSide {
            get => PlanSide ?? Alignment?.ToBaySides();
            set => PlanSide = value;
        }

        /// <summary>
        /// XOrder, YOrder and ZOrder map to x, y and z of Order3D; writing any one creates the
        /// vector first if needed.
        /// </summary>
        public double? XOrder { get => Order3D?.x; set => GetOrder3D().x = value; }
        public double? YOrder { get => Order3D?.y; set => GetOrder3D().y = value; }
        public double? ZOrder { get => Order3D?.z; set => GetOrder3D().z = value; }




        /// <summary>
        /// With no base point, setting BaseZ to 5 stores Geo3D(0, 0, 5), so x and y start at zero;
        /// otherwise only z changes. EndZ behaves the same for the end point.
        /// </summary>
        public double? BaseZ { get => BasePoint3D?.z; set { if (BasePoint3D == null) { BasePoint3D = new Geo3D(0, 0, value); } else { BasePoint3D.z = value; } } }

        public double? EndZ { get => EndPoint3D?.z; set { if (EndPoint3D == null) { EndPoint3D = new Geo3D(0, 0, value); } else { EndPoint3D.z = value; } } }



        /// <summary>
        /// Returns the stored vector, first creating and storing a default Geo3D if it is null, so
        /// callers can write components without a null check; the other Get...3D methods follow the
        /// same pattern.
        /// </summary>
        public Geo3D GetBasePoint3D() {
            return BasePoint3D ?? (BasePoint3D = new Geo3D());
        }

        public Geo3D GetEndPoint3D() {
            return EndPoint3D ?? (EndPoint3D = new Geo3D());
        }

        public Geo3D GetRotations3D() {
            return Rotations3D ?? (Rotations3D = new Geo3D());
        }

        public Geo3D GetScale3D() {
            return Scale3D ?? (Scale3D = new Geo3D());
        }

        public Geo3D GetOrder3D() {
            return Order3D ?? (Order3D = new Geo3D());
        }
    }
}
