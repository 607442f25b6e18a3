/*
 * Roles a horizontal member plays: None and four roles numbered 0 to 4, Is-prefixed aliases for
 * three of them, and separate values 5 to 9.
 */
namespace Ixrodor.Exchange.Core
{
    public enum HorizontalUse
    {
        None,
        Runner,
        Bearer,
        Guardrail,
        PlanBrace,
        IsBearer = Bearer,
        IsGuardrail = Guardrail,
        IsPlanBrace = PlanBrace,
        IsRunner = 5,
        Main = 6,
        Plank = 7,
        Support = 8,
        Transom = 9,
    }
}
