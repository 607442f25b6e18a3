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
    }
}
