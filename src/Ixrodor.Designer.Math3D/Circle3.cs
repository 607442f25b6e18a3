using System;
using System.Linq;

namespace Ixrodor.Designer.Math3D
{
    /// <summary>
    /// Horizontal circle (in a plane parallel to XY)
    /// </summary>
    public class Circle3
    {
        public Circle3(Vector3 center, double radius)
        {
            Center = center;
            Radius = radius;
        }

        public Vector3 Center { get; }
        public double Radius { get; }

        /// <summary>
        /// Circle round the points: centred on their average in XY at the level of the lowest point, through the farthest one
        /// </summary>
        public static Circle3 FromPoints(params Vector3[] points)
        {
            // The centre takes the lowest point's Z. An empty array throws from Average. Points
            // (0,0,5) and (2,0,3) give centre (1,0,3).
            var center = new Vector3(points.Average(p => p.X), points.Average(p => p.Y), points.Min(p => p.Z));
            // The radius uses XY distance only, so heights never widen the circle; the points
            // above give radius 1.
            return new Circle3(center, points.Max(p => p.To2D().DistanceTo(center.To2D())));
        }

        /// <summary>
        /// Central angle (degrees) that a chord of the given length spans
        /// </summary>
        public double CentralAngle_deg(double? chord) => MathLib.Angles.ToDegrees(2 * Math.Asin((chord.GetValueOrDefault() / (2 * Radius)).Clamp(-1, 1)));

        /// <summary>
        /// Length of the chord that spans the central angle (radians)
        /// </summary>
        public double ChordLength(double angle) => 2 * Radius * Math.Sin(angle / 2);

        /// <summary>
        /// Distance from the centre to a chord of the given length
        /// </summary>
        public double ChordDistance(double? chord) => Math.Sqrt(Math.Max(0, Radius * Radius - (chord.GetValueOrDefault() / 2).Sqr()));

        /// <summary>
        /// Distance from the centre to the chord that spans the central angle (radians)
        /// </summary>
        public double ChordDistanceByAngle(double angle) => Radius * Math.Cos(angle / 2);

        /// <summary>
        /// Distance between the centres in XY relative to the sum of the radii (below 1 the circles overlap)
        /// </summary>
        public double ProximityFactorTo(Circle3 other) => Center.To2D().DistanceTo(other.Center.To2D()) / (Radius + other.Radius);

        /// <summary>
        /// Returns a new circle with the same radius; this instance is unchanged.
        /// </summary>
        public Circle3 SetZ(double z) => new Circle3(Center.SetZ(z), Radius);
    }
}
