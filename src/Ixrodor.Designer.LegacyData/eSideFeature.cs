/*
 * Side feature codes 0 to 11, plain sequential values rather than flags, with None as zero.
 */
namespace Ixrodor.Designer.LegacyData
{
    public enum eSideFeature
    {
        None = 0,
        Ledger = 1,
        Guardrail = 2,
        ToeBoard = 3,
        VerticalBrace = 4,
        SideBracket = 5,
        Tie = 6,
        Netting = 7,
        StairGuardrail = 8,
        Building = 9,
        Loading = 10,
        Skip = 11
    }
}
