using Ixrodor.Designer.Core;
using System.Linq;
using Ixrodor.Designer.Data;
using Ixrodor.Designer.Math3D;

namespace Ixrodor.Designer.Library
{
    public static class DataExt
    {
        public static VerticalCylinder GetBounds(BayData bay)
        {
            if (!bay.boundsRadius.HasValue)
            {
                var pts = bay.verticals.Select(x => x.transform.position.AsVector3().GetValueOrDefault()).ToArray().Distinct().ToArray();
                var circle = Circle3.FromPoints(pts);
                return new VerticalCylinder(circle,(bay.height ?? 2000));
            }
            var orgCenter = bay.transform?.position.AsVector3() ?? Vector3.Zero;
            var center = bay.boundsCenter?.AsVector3() ?? orgCenter;
            var radius = new Circle3(center, bay.boundsRadius.Value);
            return new VerticalCylinder(radius, (bay.height ?? SettingsManager.NodeSpacing.Result(0)).Max(500));
        }
      
        public static Circle3 GetBaseCircle(BayData bay)
        {
            if (!bay.boundsRadius.HasValue)
            {
                var pts = bay.verticals.Select(x => x.transform.position.AsVector3().GetValueOrDefault()).ToArray().Distinct().ToArray();
                return Circle3.FromPoints(pts);
            }
            return GetBounds(bay)?.BaseCircle;
        }
        public static double? GetProximityFactor(BayData bay1, BayData bay2)
        {
            if (bay1 == bay2)
            {
                return 0;
            }
            var thisCircle = GetBaseCircle(bay1).SetZ(0);
            var otherCircle = GetBaseCircle(bay2).SetZ(0);
            if (thisCircle == null || otherCircle == null)
            {
                return null;
            }
            return thisCircle.ProximityFactorTo(otherCircle);
        }
    }
}
