/*
 * Serializable ladder materials and kinds, with display text on the first seven. Alum is 0, so a
 * field that was never assigned reads as Alum, and Aluminum and Au share that value.
 */
using System;
using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    [Serializable]
    public enum LadderMaterial
    {
        [Description("Alum. (modular)")]
        Alum = 0,
        [Description("Steel (modular)")]
        Steel = 1,
        [Description("Timber (single)")]
        Timber = 2,
        [Description("Alum. (single)")]
        SingleAlum = 5,
        [Description("Steel (single)")]
        SingleSteel = 6,
        [Description("Built-in (Access Deck)")]
        BuiltInDeck = 7,
        [Description("Hook-on Type")]
        HookOn = 8,
        Aluminum = Alum,
        Aluminum18 = 9,
        Au = Alum,
        Fiberglass = 11,
        GatorGuardrail = 12,
        Nested = 13,
        Other = 14,
        Ship = 15,
        Top = 16,
        Vertical = 17,
        WellDone = 18,
        Wire = 19,
    }
}
