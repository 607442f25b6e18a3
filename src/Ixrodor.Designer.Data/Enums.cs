using System;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Implicitly numbered after None; inserting a member shifts every later value.
    /// </summary>
    public enum RelatedItemType
    {
        None = 0,
        Bay,
        BayLevel,
        BaySide,
        BayVertical,
        LadderRun,
        Stairway,
        SideFace,
        Structure,
        CustomObject,
        CustomElement
    }

    /// <summary>
    /// Flags: values combine with |. Drawing is the only bit defined.
    /// </summary>
    [Flags]
    public enum UpgradeActions
    {
        None = 0,
        Drawing = 1
    }

    public enum AttachmentType
    {
        None = 0,
        Image,
        Document,
        EyeModel
    }

    public enum Plan2dImageType
    {
        None = 0
    }

    public enum CircularLayoutType
    {
        Standard = 0,
        Rectangle,
        ConnectionAngle
    }

    public enum LedgerPostAction
    {
        None = 0,
        Area,
        Boot
    }

    public enum PlankedLevels
    {
        Standard = 0,
        EveryLevel = 1,
        /// <summary>
        /// EveryOther shares the value 2 with OddLevelsOnly, so once stored the two cannot be told
        /// apart.
        /// </summary>
        EveryOther = 2,
        /// <summary>
        /// Level2 and Level3 take 3 and 4. Value 5 is unused because the next member is pinned to
        /// 6, and the members after it take 7 through 9.
        /// </summary>
        Level2,
        Level3,
        // the default of a structure: planks every other level from the top, as a wall scaffold plans EveryOther
        OddLevelsOnly = EveryOther,
        EveryOtherExcludeBase = 6,
        EveryOtherExcludeBelowTop,
        EveryOtherBelowTop,
        EveryOtherStagingBoardsHeight
    }

    public enum PlankSelection
    {
        None = 0,
        Any,
        Best,
        MatchWidth,
        FillWidthStockOnly,
        PremiumOnly,
        AllPremium
    }

    public enum FaceOffsetTarget
    {
        None = 0,
        Standard,
        Exact,
        Wall
    }

    /// <summary>
    /// Each member is a single bit, so a corner can carry several types at once. None (0) means no
    /// bits are set.
    /// </summary>
    [Flags]
    public enum StructureCornerType
    {
        None = 0,
        Square = 0x01,
        Kwik = 0x02,
        Return = 0x04,
        OutDbl = 0x08,
        ConnectEdge = 0x10,
        WithRt = 0x20,
        FullReach = 0x40,
        Connector = 0x80,
        Connector2Side = 0x100,
        Connector3Side = 0x200,
        Corner = 0x400,
        Corners = 0x800,
        CornerDeck = 0x1000
    }

    public enum StairComponent
    {
        Stairway = 0,
        Shortcut,
        ConvertedWalkway,
        ZigZagWalkway
    }

    /// <summary>
    /// Design features counted for usage metrics
    /// </summary>
    public enum DesignFeature
    {
        BAYS_USED_COUNT = 0,
        BAYS_REGULAR_USED_COUNT,
        BAYS_BRACKET_USED_COUNT,
        BAYS_CANTILEVER_USED_COUNT,
        BAYS_CONNECTOR_USED_COUNT,
        BAYS_LADDER_USED_COUNT,
        BAYS_STAIR_USED_COUNT,
        BAYS_STAIR_LANDING_USED_COUNT,
        BAY_LEVELS_USED_COUNT,
        BAY_LEVELS_PLANKED_USED_COUNT,
        BAY_LEVELS_LADDER_IN_USED_COUNT,
        BAY_LEVELS_LADDER_OUT_USED_COUNT,
        LADDER_RUN_USED_COUNT,
        LADDER_RUN_INSIDE_USED_COUNT,
        LADDER_RUN_OUTSIDE_USED_COUNT,
        LADDER_RUN_CAGE_USED_COUNT,
        TIE_SUPPORT_BAY_LEVEL_USED_COUNT,
        TIE_SUPPORT_SIDE_LAYOUT_COUNT,
        STAIR_TOWERS_USED,
        SCAFFOLD_WALLS_USED,
        SCAFFOLD_BOILERS_USED,
        CIRCULAR_SCAFFOLD_USED,
        FOUNDATION_USED
    }
}
