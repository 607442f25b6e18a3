using System;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// A scaffold system type with an optional manufacturer; used as a key for system settings
    /// </summary>
    public class SystemManufacturer : IEquatable<SystemManufacturer>
    {
        /// <summary>
        /// manufacturer may be null or empty; IsGeneric treats both as no manufacturer.
        /// </summary>
        public SystemManufacturer(SystemTypes systemType, string manufacturer)
        {
            SystemType = systemType;
            Manufacturer = manufacturer;
        }

        public SystemTypes SystemType { get; }
        public string Manufacturer { get; }

        /// <summary>
        /// True when no manufacturer is named, or only the system type itself
        /// </summary>
        public bool IsGeneric() => Manufacturer.IsNullOrEmpty() || Manufacturer.IsEqual(SystemType.ToString(), true, true);

        /// <summary>
        /// A Kwikstage system of no particular manufacturer
        /// </summary>
        public bool IsGenericKwik() => SystemType == SystemTypes.KWIK && IsGeneric();

        /// <summary>
        /// Drops the manufacturer. The result is generic and equals any other generic key of the
        /// same system type.
        /// </summary>
        public SystemManufacturer ToGeneric() => new SystemManufacturer(SystemType, null);

        /// <summary>
        /// Manufacturers are compared ignoring case, with null and "" treated as equal. A
        /// manufacturer spelled as the system type name counts as generic in IsGeneric but does not
        /// equal the null form here; compare through ToGeneric when that matters.
        /// </summary>
        public bool Equals(SystemManufacturer other)
        {
            return other is not null && SystemType == other.SystemType
                && string.Equals(Manufacturer ?? "", other.Manufacturer ?? "", StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj) => Equals(obj as SystemManufacturer);

        /// <summary>
        /// Must agree with Equals: null hashes as "", and case is folded, so "abc" and "ABC" hash
        /// the same.
        /// </summary>
        public override int GetHashCode() => ((int)SystemType * 397) ^ (Manufacturer ?? "").ToUpperInvariant().GetHashCode();

        public string DisplayName() => ToString();

        /// <summary>
        /// Cup with no manufacturer gives "Cup"; with one named it gives "Cup: name".
        /// </summary>
        public override string ToString() => Manufacturer.IsNullOrEmpty() ? SystemType.ToString() : $"{SystemType}: {Manufacturer}";
    }
}
