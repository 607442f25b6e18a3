using System.Collections.Generic;
using Ixrodor.Exchange.Core;
using LiteDB;
using Newtonsoft.Json;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data.Utils;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Options for a bay's multi-level layout. Every field is nullable, so an unset value stays
    /// distinct from an explicit zero or false.
    /// </summary>
    public class BayLayoutOptionsData : OptionsEntityBase
    {
        //
        // New Bay mutiple level structure 
        // also works for single level, scaffold, or boiler bays
        // but not simple frames
        // Applied at the Bay / Plug-in level, not the model level
        //
        public FxValue? length { get; set; }
        public FxValue? width { get; set; }
        public FxValue? height { get; set; }
        public int? numLevels { get; set; }
        public int? numBaysLong { get; set; }
        public int? numBaysWide { get; set; }
        public TransformLayout? parentLayout { get; set; }

        // This is a global value used to pad out the length of guardrails around circular structures
        //  Created after determining very narrow top ledgers caused the top guardrails in
        //  circular structures to be rotated wrong.
        public FxValue? minGuardrailGap { get; set; }

        // This is the height of any step or platform bays added to the circular structure
        public FxValue? stepHeight { get; set; }

        // This is the number of nodes in a step
        public int? stepNodes { get; set; }

        public bool? independentRuns { get; set; }

        // SIDES ... designates whether a per side object should be inserted
        //STAIRS ... ditto
        public SideOptionsData sideOptions { get; set; }
        public BracingOptionsData topSupportBraceOptions { get; set; }
        public BracingOptionsData baseSupportBraceOptions { get; set; }
        public HorizontalOptionsData runnerOptions { get; set; }
        public HorizontalOptionsData bearerOptions { get; set; }
        public HorizontalOptionsData bracketOptions { get; set; }
        public HorizontalOptionsData innerConnector { get; set; }
        public HorizontalOptionsData outerConnector { get; set; }

        /// <summary>
        /// Ledgers along and across each keep a list of options, unlike the single runner, bearer
        /// and bracket options above.
        /// </summary>
        public List<HorizontalOptionsData> ledgersAlong { get; set; }

        public List<HorizontalOptionsData> ledgersAcross { get; set; }

        /// <summary>
        /// Along and across get separate bounding paths, each with its own base and top points and
        /// building offsets.
        /// </summary>
        public BoundingPathOptionsData boundingPathAlong { get; set; }
        public BoundingPathOptionsData boundingPathAcross { get; set; }

        public BayBaseTarget? baseOffsetTarget { get; set; }//whether the structure support beam or transoms are placed above or below the bottom connectors
        public BayTopTarget? topOffsetTarget { get; set; }//whether the structure top support or transoms are placed above or below the top connectors

        public FaceOffsetTarget? faceOffsetTarget { get; set; }
        
        public BracketConfig? bracketConfig { get; set; }
        public PlankedLevels? plankedLevels { get; set; }

        public bool? topNetting { get; set; }
        public bool? bottomNetting { get; set; }

        public int? topLevelStepNodes { get; set; }

        // Defaults to the model ladder locations
        public List<TransformData> ladderLocations { get; set; }

        // Defaults to the model stair locations
        public List<TransformData> stairLocations { get; set; }

        public StructureCornerType? cornerType { get; set; }
        /// <summary>
        /// connectorType reuses StructureCornerType, the same enum as cornerType.
        /// </summary>
        public StructureCornerType? connectorType { get; set; }

        // Special offsets for a given side of the bay
        //
        public Dictionary<Directions3d, FxValue> sideOffsets { get; set; }

        public Directions3d? lockedSides { get; set; }

        // Gauntlet level or irregular shaped structures
        public List<BayLevelOptionsData> layoutLevels { get; set; }

        // New attributes for pause-points/temporary attachments
        public BayLevelOptionsData topLevelOptions { get; set; }
        /// <summary>
        /// Base counterpart of topLevelOptions, held apart from the layoutLevels list.
        /// </summary>
        public BayLevelOptionsData baseLevelOptions { get; set; }

        /// <summary>
        /// Nested option blocks. Null means the block was never set for this bay.
        /// </summary>
        public CircularLayoutOptionsData circularOptions { get; set; }
        public BoilerOptionsData boilerOptions { get; set; }


        /// <summary>
        /// BayLevelOptionsData also has featureSides, for settings on a single level.
        /// </summary>
        public SideFeatureSettingsData featureSides { get; set; }


    }
}
