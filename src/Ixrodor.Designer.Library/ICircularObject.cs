/*
 * Extends the custom object contract with optional outer radius, thickness and height values plus
 * start and end points in 3D.
 */
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.Core;

namespace Ixrodor.Designer.Library
{
    public interface ICircularObject : ICustomObject
    {
        FxValue? OuterRadius { get; set; }
        FxValue? Thickness { get; set; }
        FxValue? Height { get; set; }
        Ixrodor.Designer.Math3D.Vector3 StartPoint { get; set; }
        Ixrodor.Designer.Math3D.Vector3 EndPoint { get; set; }
    }
}
