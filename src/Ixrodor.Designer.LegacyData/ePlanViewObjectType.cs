/*
 * Plan view object kinds numbered 0 to 3, None first.
 */
namespace Ixrodor.Designer.LegacyData
{
    public enum ePlanViewObjectType
    {
        None = 0,
        CADObject = 1,
        VectorImage = 2,
        RasterImage = 3
    }
}
