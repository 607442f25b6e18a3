/*
 * Ladder cage choices with implicit values 0 to 2, None first.
 */
namespace Ixrodor.Designer.LegacyData.Utils
{
    public enum eLadderCageType
    {
        None,
        LadderCage,
        TubeClamp
    }
}
