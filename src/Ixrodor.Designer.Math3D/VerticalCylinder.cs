using System;

namespace Ixrodor.Designer.Math3D
{
    public class VerticalCylinder
    {
        public VerticalCylinder(Circle3 baseCircle, double height)
        {
            BaseCircle = baseCircle;
            Height = height;
        }

        public Circle3 BaseCircle { get; }
        public double Height { get; }

        /// <summary>
        /// Vertical segment (on this cylinder's axis) over the heights both cylinders share; null when they share none
        /// </summary>
        public Segment3 GetVerticalOverlap(VerticalCylinder other)
        {
            // The overlap runs from the higher base to the lower top: spans 0 to 3 and 2 to 5
            // overlap from 2 to 3.
            var bottom = Math.Max(BaseCircle.Center.Z, other.BaseCircle.Center.Z);
            var top = Math.Min(BaseCircle.Center.Z + Height, other.BaseCircle.Center.Z + other.Height);
            // Cylinders that only touch, with bottom equal to top, give a zero-length segment, not
            // null.
            if (bottom.GT(top))
            {
                return null;
            }
            // The segment lies at this cylinder's base centre in X and Y, whatever the other's
            // centre is. Math.Max keeps its end no lower than its start.
            return new Segment3(BaseCircle.Center.SetZ(bottom), BaseCircle.Center.SetZ(Math.Max(bottom, top)));
        }
    }
}
