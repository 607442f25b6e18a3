using Ixrodor.Exchange.Core;
using Ixrodor.Designer.LegacyData.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixrodor.Designer.LegacyData
{
    /// <summary>
    /// Provides options used in Pricing API for creating material list.
    /// </summary>
    public class MaterialOptions
    {
        #region Properties

        /// <summary>
        /// Gets or sets the type of the building object.
        /// </summary>
        /// <value>
        /// The type of the building object.
        /// </value>
        public String BuildingObjType { get; set; }

        /// <summary>
        /// Gets or sets the type of the section.
        /// </summary>
        /// <value>
        /// The type of the section.
        /// </value>
        public String SectionType { get; set; }

        /// <summary>
        /// Gets or sets the material.
        /// </summary>
        /// <value>
        /// The material.
        /// </value>
        public String Material { get; set; }

        /// <summary>
        /// Gets or sets the hand side.
        /// </summary>
        /// <value>
        /// The hand side.
        /// </value>
        public String HandSide { get; set; }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        public String Position { get; set; }

        /// <summary>
        /// Gets or sets the alignment.
        /// </summary>
        /// <value>
        /// The alignment.
        /// </value>
        public String Alignment { get; set; }

        /// <summary>
        /// Gets or sets the type of the vertical.
        /// </summary>
        /// <value>
        /// The type of the vertical.
        /// </value>
        public String VerticalType { get; set; }

        /// <summary>
        /// Gets or sets the type of the header.
        /// </summary>
        /// <value>
        /// The type of the header.
        /// </value>
        public String HeaderType { get; set; }

        /// <summary>
        /// Gets or sets the type of the stair support.
        /// </summary>
        /// <value>
        /// The type of the stair support.
        /// </value>
        public String StairSupportType { get; set; }

        /// <summary>
        /// Gets or sets the stair default guardrail.
        /// </summary>
        /// <value>
        /// The stair default guardrail.
        /// </value>
        public String StairDefaultGuardrail { get; set; }

        /// <summary>
        /// Gets or sets the type of the stair handrail.
        /// </summary>
        /// <value>
        /// The type of the stair handrail.
        /// </value>
        public String StairHandrailType { get; set; }

        /// <summary>
        /// Gets or sets the guardrail feature.
        /// </summary>
        /// <value>
        /// The guardrail feature.
        /// </value>
        public String GuardrailFeature { get; set; }

        /// <summary>
        /// Gets or sets the type of the stair.
        /// </summary>
        /// <value>
        /// The type of the stair.
        /// </value>
        public String StairType { get; set; }

        /// <summary>
        /// Gets or sets the type of the stair landing.
        /// </summary>
        /// <value>
        /// The type of the stair landing.
        /// </value>
        public String StairLandingType { get; set; }

        /// <summary>
        /// Gets or sets the type of the transom.
        /// </summary>
        /// <value>
        /// The type of the transom.
        /// </value>
        public String TransomType { get; set; }

        /// <summary>
        /// Gets or sets the units.
        /// </summary>
        /// <value>
        /// The units.
        /// </value>
        public String Units { get; set; }

        /// <summary>
        /// Gets or sets the type of the bridging beam.
        /// </summary>
        /// <value>
        /// The type of the bridging beam.
        /// </value>
        public String BridgingBeamType { get; set; }

        /// <summary>
        /// Gets or sets the type of the deck.
        /// </summary>
        /// <value>
        /// The type of the deck.
        /// </value>
        public String DeckType { get; set; }

        /// <summary>
        /// Gets or sets the shape of the corner deck.
        /// </summary>
        /// <value>
        /// The shape of the corner deck.
        /// </value>
        public String CornerDeckShape { get; set; }

        /// <summary>
        /// Gets or sets the type of the ladder.
        /// </summary>
        /// <value>
        /// The type of the ladder.
        /// </value>
        public String LadderType { get; set; }

        /// <summary>
        /// Gets or sets the type of the bracket.
        /// </summary>
        /// <value>
        /// The type of the bracket.
        /// </value>
        public String BracketType { get; set; }

        /// <summary>
        /// Gets or sets the type of the node.
        /// </summary>
        /// <value>
        /// The type of the node.
        /// </value>
        public String NodeType { get; set; }

        /// <summary>
        /// Gets or sets the manufacturer.
        /// </summary>
        /// <value>
        /// The manufacturer.
        /// </value>
        public String Manufacturer { get; set; }

        /// <summary>
        /// Gets or sets the stair steps.
        /// </summary>
        /// <value>
        /// The stair steps.
        /// </value>
        public String StairSteps { get; set; }

        /// <summary>
        /// Gets or sets the priority.
        /// </summary>
        /// <value>
        /// The priority.
        /// </value>
        public String Priority { get; set; }

        /// <summary>
        /// Gets or sets the width of the stair.
        /// </summary>
        /// <value>
        /// The width of the stair.
        /// </value>
        public String StairWidth { get; set; }

        /// <summary>
        /// Gets or sets the minimum distance.
        /// </summary>
        /// <value>
        /// The minimum distance.
        /// </value>
        public String MinDistance { get; set; }

        /// <summary>
        /// Gets or sets the maximum distance.
        /// </summary>
        /// <value>
        /// The maximum distance.
        /// </value>
        public String MaxDistance { get; set; }

        /// <summary>
        /// Gets or sets the depth.
        /// </summary>
        /// <value>
        /// The depth.
        /// </value>
        public String Depth { get; set; }

        /// <summary>
        /// Gets or sets the spacing.
        /// </summary>
        /// <value>
        /// The spacing.
        /// </value>
        public String Spacing { get; set; }

        /// <summary>
        /// Gets or sets the angle.
        /// </summary>
        /// <value>
        /// The angle.
        /// </value>
        public String Angle { get; set; }

        /// <summary>
        /// Gets or sets the group tag.
        /// </summary>
        /// <value>
        /// The group tag.
        /// </value>
        public String GroupTag { get; set; }

        /// <summary>
        /// Gets or sets the reference part no.
        /// </summary>
        /// <value>
        /// The reference part no.
        /// </value>
        public String RefPartNo { get; set; }

        /// <summary>
        /// Sets the json of or key value pairs, in case some part additional data need to accumulated.
        /// </summary>
        /// <value>
        /// The part mods.
        /// </value>
        public String PartMods { get; set; }

        /// <summary>
        /// Gets or sets the add to leg length.
        /// </summary>
        /// <value>
        /// The add to leg length.
        /// </value>
        public String AddToLegLength { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Gets the part mods.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, double> GetPartMods()
        {
            // Null or empty PartMods yields null, not an empty dictionary.
            if (PartMods.IsNullOrEmpty())
                return null;

            var modifiedOptions = new Dictionary<string, double>();
            // JSON is tried first: an object mapping names to numbers, e.g. {"A":2}.
            if (PartMods.IsValidJson())
            {
                // Valid JSON of another shape, such as an array or non-numeric values, makes
                // DeserializeObject throw rather than fall through to the list format.
                modifiedOptions = JsonConvert.DeserializeObject<Dictionary<string, double>>(PartMods);
            }

            // Text that is not JSON, or JSON that produced nothing, is read as a comma-separated
            // list of names.
            if (modifiedOptions.IsNullOrEmpty())
            {
                // Each trimmed name becomes a key whose value is how often it appears, e.g. "A, B,
                // A" gives A=2 and B=1. Blank entries, as in "A,,B", yield an empty-string key.
                modifiedOptions = PartMods
                        .Split(',').Select(x => x.Trim())
                        .GroupBy(x => x)
                        .Select(y => new { Key = y.Key, Value = y.Count() })
                        .ToDictionary(p => p.Key, p => Convert.ToDouble(p.Value));

                // Rewrites PartMods as JSON, so this getter has a side effect and later calls take
                // the JSON path with the same counts.
                PartMods = JsonConvert.SerializeObject(modifiedOptions);
            }

            // Whenever PartMods is not empty the result holds at least one entry, since Split
            // always returns at least one element.
            return modifiedOptions;
        }
        #endregion
    }
}
