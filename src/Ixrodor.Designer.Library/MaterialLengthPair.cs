using Ixrodor.Designer.Core;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// A material with the length it is used at (null: the material's own length).
    /// </summary>
    public class MaterialLengthPair
    {
        public MaterialLengthPair(Material material, FxValue? length)
        {
            Material = material;
            Length = length;
        }

        public Material Material { get; }

        public FxValue? Length { get; }

        public static MaterialLengthPair Create(Material material, FxValue? length = null) => new MaterialLengthPair(material, length);

        public static MaterialLengthPair Create(Material material, double? length) => new MaterialLengthPair(material, length.ToFxDistance());

        /// <summary>
        /// Falls back in order: own length, material length, the argument, then the default
        /// FxValue.
        /// </summary>
        public FxValue GetLength(FxValue? defaultLength = null) => Length ?? Material?.Length ?? defaultLength ?? default(FxValue);

        public static implicit operator MaterialLengthPair((Material material, FxValue? length) pair) => new MaterialLengthPair(pair.material, pair.length);

        public static implicit operator MaterialLengthPair((Material material, double? length) pair) => Create(pair.material, pair.length);

        public static bool operator ==(MaterialLengthPair left, MaterialLengthPair right)
        {
            if (ReferenceEquals(left, right))
                return true;
            if (left is null || right is null)
                return false;
            // Pairs match only when material ids agree and IsEq's result on the two lengths equals
            // whether either length is set. With both lengths null, the length test passes only if
            // IsEq returns false.
            return left.Material?.Id == right.Material?.Id && left.Length.IsEq(right.Length) == (left.Length.HasValue || right.Length.HasValue);
        }

        public static bool operator !=(MaterialLengthPair left, MaterialLengthPair right) => !(left == right);

        public override bool Equals(object obj) => obj is MaterialLengthPair other && this == other;

        /// <summary>
        /// Hashes on the material id alone, so pairs that compare equal, which always share an id,
        /// also share a hash.
        /// </summary>
        public override int GetHashCode() => Material?.Id?.GetHashCode() ?? 0;
    }
}
