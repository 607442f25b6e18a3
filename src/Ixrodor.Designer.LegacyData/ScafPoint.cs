using System.Runtime.Serialization;

using Ixrodor.Designer.Math3D;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    /// A point of the legacy scaffold data (X, Y, Z); two points are equal when their coordinates are.
    /// </summary>
    [DataContract]
    public class ScafPoint
    {
        public ScafPoint()
        {
        }

        public ScafPoint(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        [DataMember]
        public double X { get; set; }
        [DataMember]
        public double Y { get; set; }
        [DataMember]
        public double Z { get; set; }

        public ScafPoint Clone() => new ScafPoint(X, Y, Z);

        public ScafPoint GetOffset(double dx, double dy, double dz) => new ScafPoint(X + dx, Y + dy, Z + dz);

        /// <summary>The node <paramref name="numNodes"/> node spacings above this one.</summary>
        public ScafPoint GetNextNode(int numNodes, double nodeSpacing) => GetOffset(0, 0, numNodes * nodeSpacing);

        public ValueSet3<double> AsValueSet3D() => new ValueSet3<double>(X, Y, Z);

        public Vector3 AsVector3() => new Vector3(X, Y, Z);

        /// <summary>
        /// Coordinates compare exactly, so points that differ only by floating-point rounding are
        /// not equal.
        /// </summary>
        public override bool Equals(object obj) => obj is ScafPoint p && X == p.X && Y == p.Y && Z == p.Z;

        /// <summary>
        /// The hash follows the settable coordinates; changing a point while it is in a hash set or
        /// used as a dictionary key makes it unfindable.
        /// </summary>
        public override int GetHashCode() => (X, Y, Z).GetHashCode();

        /// <summary>
        /// Two nulls are equal; a null and a point never are.
        /// </summary>
        public static bool operator ==(ScafPoint a, ScafPoint b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(ScafPoint a, ScafPoint b) => !(a == b);
    }
}

