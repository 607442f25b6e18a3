/*
 * Circular layout choices numbered 0 to 2, Rectangular being 0.
 */
namespace Ixrodor.Designer.LegacyData
{
    public enum eCircularLayoutType
    {
        Rectangular = 0,
        AllTrapezoid = 1,
        Ext3Leg = 2
    }
}
