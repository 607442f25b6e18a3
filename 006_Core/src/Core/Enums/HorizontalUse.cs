namespace Ixrodor.Exchange.Core
{
    public enum HorizontalUse
    {
        None,
        Runner,
        Bearer,
        Guardrail,
        PlanBrace
    }
}
