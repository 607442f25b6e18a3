using Ixrodor.Exchange.Core.Materials;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Kinds of material told apart by <see cref="Material.MaterialType"/> (the material's vertical type).
    /// </summary>
    public enum MaterialTypes
    {
        /// <summary>
        /// Bottom has the same numeric value as VerticalType.BaseCollar, so a cast between the two
        /// enums keeps its meaning.
        /// </summary>
        Bottom = (int)VerticalType.BaseCollar
    }
}
