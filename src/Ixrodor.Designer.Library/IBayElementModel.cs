/*
 * Contract for an element placed in a bay: an entity model with related parts that references its
 * parent bay. It carries a base point, elevation and transform, optional layout corner, side,
 * position and placement values, and a string address from GetElementAddress.
 */
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Math3D;

namespace Ixrodor.Designer.Library
{
    public interface IBayElementModel : IEntityModel, IHasRelatedParts
    {
        Ixrodor.Designer.Data.RelatedItemType ElementType { get; set; }
        Bay ParentBay { get; set; }
        SystemTypes SystemType { get; }
        FxValue NodeSpacing { get; }
        Ixrodor.Designer.Math3D.Vector3 BasePoint { get; set; }
        double BaseElevation { get; set; }
        Transform Transform { get; set; }
        TransformLayout? ParentLayout { get; set; }
        LayoutCorners? ParentCorner { get; set; }
        LayoutSides? ParentSide { get; set; }
        LayoutPosition? ParentPosition { get; set; }
        LayoutPlacement? ParentPlacement { get; set; }

        string GetElementAddress();
    }
}
