/*
 * Boiler settings: overall size and base elevation, slope angles, throat headers and opening, an
 * optional bull nose, and pendant placement, mostly as nullable FxValue measures that stay null
 * when unset. It derives from OptionsEntityBase, so it has the EntityBase cloning and
 * serialization. It is held by both BayLayoutOptionsData and CustomObjectData as boilerOptions.
 */
using System.Collections.Generic;
using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    public class BoilerOptionsData : OptionsEntityBase
    {
        public FxValue? length { get; set; }
        public FxValue? width { get; set; }
        public FxValue? height { get; set; }
        public FxValue? baseElevation { get; set; }
        public FxValue? topLength { get; set; }
        public FxValue? slopeAngle { get; set; }
        public FxValue? flatSlopeAngle { get; set; }
        public bool? skipFoundingSystem { get; set; }
        public HideFlags? pendantsVisibility { get; set; }
        public bool? addThroatHeaders { get; set; }
        public bool? flatBottom { get; set; }
        public FxValue? cornerChamfer { get; set; }
        public FxValue? throatHeaderSize { get; set; }
        public FxValue? throatHeaderSpacing { get; set; }
        public FxValue? throatOpening { get; set; }
        public FxValue? baseBeamSize { get; set; }
        public bool? addBullNose { get; set; }
        public FxValue? noseStartHeight { get; set; }
        public FxValue? noseTipHeight { get; set; }
        public FxValue? noseTopAngle { get; set; }
        public FxValue? noseDepth { get; set; }
        public FxValue? pendantsOffset { get; set; }
        public FxValue? pendantHeight { get; set; }
        public FxValue? aboveNoseDepth { get; set; }

        public FxValue? danceFloorHeight { get; set; }

        /// <summary>
        /// Each entry carries its own distance, size, spacing and side offset. The list is null
        /// until it is assigned.
        /// </summary>
        public List<BoilerPendantsOptionsData> pendants { get; set; }

    }
}
