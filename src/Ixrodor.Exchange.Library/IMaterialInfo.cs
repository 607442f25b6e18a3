using System.Drawing;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Library
{
    /// <summary>
    /// Material description shared by a catalogue material and the material info kept on a part or custom object.
    /// </summary>
    public interface IMaterialInfo
    {
        /// <summary>
        /// Every member is nullable or a reference type, so any of them may be unset and readers
        /// must allow for null.
        /// </summary>
        SystemTypes? SystemType { get; set; }

        string Manufacturer { get; set; }

        string PartNumber { get; set; }

        string Description { get; set; }

        Color? Color { get; set; }

        MaterialGroup? MaterialGroup { get; set; }

        double? Weight { get; set; }

        double? Density { get; set; }
    }
}
