using Ixrodor.Designer.Core;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Flags, types and counts are nullable plain values. Measurements, including rotations and
    /// slopes, are FxValue and carry their unit. nodeOptions starts null.
    /// </summary>
    public class VerticalOptionsData : OptionsEntityBase
    {
        public bool? addBaseJack { get; set; }
        public bool? addHeader { get; set; }
        public bool? addStarter { get; set; }
        public bool? optimizeSize { get; set; }
        public bool? spigotLessTop { get; set; }
        public bool? useDeckAdapter { get; set; }

        public JackType? baseType { get; set; }
        public HeaderType? headerType { get; set; }
        public AlignDirection? sillBoardDirection { get; set; }

        /// <summary>
        /// Counts rather than lengths, so no unit applies.
        /// </summary>
        public int? sillBoards { get; set; }
        public int? baseExtraNodes { get; set; }
        public int? topExtraNodes { get; set; }

        public FxValue? baseCollarSize { get; set; }
        public FxValue? baseJackHeight { get; set; }
        public FxValue? topJackHeight { get; set; }
        public FxValue? baseRotation { get; set; }
        public FxValue? topRotation { get; set; }
        public FxValue? baseSlope { get; set; }
        public FxValue? topSlope { get; set; }
        public FxValue? casterSize { get; set; }
        public FxValue? defaultSize { get; set; }
        public FxValue? startSize { get; set; }
        public FxValue? topSize { get; set; }
        public FxValue? jackMinHeight { get; set; }
        public FxValue? jackMaxHeight { get; set; }
        public FxValue? levelHeight { get; set; }
        public FxValue? minLegDist { get; set; }
        public FxValue? pinHeight { get; set; }
        public FxValue? startElevation { get; set; }

        public NodeOptionsData nodeOptions { get; set; }
    }
}
