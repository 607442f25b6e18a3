/*
 * Ladder cage options, numbered 0 to 4.
 */
namespace Ixrodor.Exchange.Core
{
    public enum LadderCageType
    {
        None,
        LadderCage,
        TubeClamp,
        Middle = 3,
        TopAndIntermediate = 4,
    }
}
