using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library;

public partial class BayLevel
{
    /// <summary>
    /// A level can carry fall protection (guardrails) on the sides that are neither loading nor working sides.
    /// </summary>
    public bool CanUseFallProtection() => (LoadingSides | WorkingSides) != TransformLayout.AllLayoutSides;
}
