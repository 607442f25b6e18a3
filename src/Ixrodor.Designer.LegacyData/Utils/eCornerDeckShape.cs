/*
 * Corner deck shapes with implicit values 0 to 4, None first.
 */
namespace Ixrodor.Designer.LegacyData.Utils
{
    public enum eCornerDeckShape
    {
        None,
        Triangle,
        Square,
        Rectangle,
        Pie
    }
}
