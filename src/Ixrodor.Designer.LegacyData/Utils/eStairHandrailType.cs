namespace Ixrodor.Designer.LegacyData.Utils
{
    /// <summary>
    /// Not marked Flags, but the combined members add bits: 2+4=6 and 8+4=12.
    /// </summary>
    public enum eStairHandrailType
    {
        None = 0,
        DiagonalBrace = 2,
        StandardGuardrail = 4,
        StairHandrail = 8,
        ChildSafeGuardrail = 32,
        DiagonalPlusGuardrail = DiagonalBrace + StandardGuardrail,
        HandrailPlusGuardrail = StairHandrail + StandardGuardrail
    }
}
