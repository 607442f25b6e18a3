/*
 * Contract for a concept model item: an entity model with related parts that can point to a parent
 * item of the same kind. It holds the system type and manufacturer, one settings object per
 * feature area (bracing, verticals, sides, decking, loads, ladders, access, stairs, fall
 * protection, ties, bay layout), plank and guardrail choices and a guardrail count.
 */
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    public interface IConceptModelItem : IEntityModel, IHasRelatedParts
    {
        IConceptModelItem ParentModel { get; set; }
        SystemTypes SystemType { get; set; }
        string Manufacturer { get; set; }
        BracingOptions BracingOptions { get; set; }
        PlanBraceOptions PlanBraceOptions { get; set; }
        VerticalOptions VerticalOptions { get; set; }
        SideOptions SideOptions { get; set; }
        SystemOptions SystemOptions { get; set; }
        DeckingOptions DeckingOptions { get; set; }
        LoadOptions LoadOptions { get; set; }
        LadderOptions LadderOptions { get; set; }
        DeckAccessOptions DeckAccessOptions { get; set; }
        StairOptions StairOptions { get; set; }
        FallProtectionOptions FallProtectionOptions { get; set; }
        TieOptions TieOptions { get; set; }
        BayLayoutOptions LayoutOptions { get; set; }
        PlankType PlankType { get; set; }
        GuardrailType GuardrailType { get; set; }
        HorizontalTypes GuardrailMaterial { get; set; }
        int NumGuardrails { get; set; }
    }
}
