/*
 * Plain parameter classes nested inside CustomObjectData.boilerOptions. They are not entities, so
 * they have no id, clone or conversion methods of their own. Every value is nullable, so settings
 * that are not set are left out of JSON output.
 */
using System;
using System.Collections.Generic;

using LiteDB;

using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data.Entities
{
    /// <summary>
    /// Dimensions, angles, flags and the list of pendants for one boiler object.
    /// </summary>
    public class BoilerOptionsData
    {
        public Double? length { get; set; }

        public Double? width { get; set; }

        public Double? height { get; set; }

        public Double? baseElevation { get; set; }

        public Double? topLength { get; set; }

        public Double? slopeAngle { get; set; }

        public Double? flatSlopeAngle { get; set; }

        public Boolean? skipFoundingSystem { get; set; }

        public HideFlags? pendantsVisibility { get; set; }

        public Boolean? addThroatHeaders { get; set; }

        public Boolean? flatBottom { get; set; }

        public Double? cornerChamfer { get; set; }

        public Double? throatHeaderSize { get; set; }

        public Double? throatHeaderSpacing { get; set; }

        public Double? throatOpening { get; set; }

        public Double? baseBeamSize { get; set; }

        public Boolean? addBullNose { get; set; }

        public Double? noseStartHeight { get; set; }

        public Double? noseTipHeight { get; set; }

        public Double? noseTopAngle { get; set; }

        public Double? noseDepth { get; set; }

        public Double? pendantsOffset { get; set; }

        public Double? pendantHeight { get; set; }

        public Double? aboveNoseDepth { get; set; }

        public Double? danceFloorHeight { get; set; }

        /// <summary>
        /// Each entry describes one pendant with its own distance, size, spacing and side offset.
        /// </summary>
        public List<BoilerPendantData> pendants { get; set; }
    }

    public class BoilerPendantData
    {
        public Double? distance { get; set; }

        public Double? width { get; set; }

        public Double? depth { get; set; }

        public Double? height { get; set; }

        public Double? spacing { get; set; }

        public Double? sideOffset { get; set; }
    }
}
