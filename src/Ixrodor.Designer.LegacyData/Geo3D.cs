/*
 * Holds a point as three nullable coordinates and converts it to the math types. AsValueSet3D
 * passes the nullable values through. AsVector3 substitutes Double.Epsilon for each missing
 * coordinate, so a missing value becomes the smallest positive double rather than 0.
 */
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.Math3D;
using System;

namespace Ixrodor.Designer.LegacyData
{
    [Serializable]
    public class Geo3D
    {
        public Geo3D()
        {
        }
        public Geo3D(double? x, double? y, double? z)
        {
            this.x = x;
            this.y = y;
            this.z = z;

        }
        public double? x;
        public double? y;
        public double? z;

        public ValueSet3<double> AsValueSet3D()
        {
            return new ValueSet3<double>(x, y, z);
        }

        public Vector3 AsVector3()
        {
            return new Vector3(
                x ?? Double.Epsilon,
                y ?? Double.Epsilon,
                z ?? Double.Epsilon);
        }
    }
}
