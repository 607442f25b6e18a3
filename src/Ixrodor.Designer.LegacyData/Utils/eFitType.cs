/*
 * Fit modes numbered 0 to 5; plain codes, not flags.
 */
namespace Ixrodor.Designer.LegacyData.Utils
{
    public enum eFitType
    {
        ExactFit = 0,
        BestFit = 1,
        BestOver = 2,
        BestUnder = 3,
        ExactOver = 4,
        ExactUnder = 5
    }
}
