/*
 * Lists the points a bay's base can be aligned to: five named targets that carry display text
 * through DescriptionAttribute, many alias names that resolve to those same numbers, and further
 * names with explicit numbers of their own.
 */
using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    /// <summary>
    /// Unnumbered members count up from None = 0, so BaseJack is 1 and FirstDeckLevel is 5. Each
    /// alias compares equal to its target, so Enum.ToString on a value shared by several names may
    /// return any one of them.
    /// </summary>
    public enum BayBaseTarget
    {
        None,
        [Description("Base Jack")]
        BaseJack,
        [Description("Bottom of Vertical")]
        VerticalBottom,
        [Description("First Node")]
        FirstNode,
        [Description("Base Level")]
        BaseLevel,
        [Description("First Deck Level")]
        FirstDeckLevel,
        VerticalNode = VerticalBottom,
        FirstDeck = FirstDeckLevel,
        BaseJackBottom = BaseJack,
        End = VerticalBottom,
        FirstDeckBase = FirstDeckLevel,
        FirstEnd = VerticalBottom,
        FirstJack = BaseJack,
        FirstPlank = FirstDeckLevel,
        FirstVert = BaseLevel,
        Floor = BaseLevel,
        Jack = BaseJack,
        NodeLocation = FirstNode,
        NodeOne = FirstNode,
        ParentBase = BaseLevel,
        Vertical = FirstNode,
        VerticalEndpoint = VerticalBottom,
        BASE_PLATE = BaseJack,
        /// <summary>
        /// BasePlateTop and the explicit numbers after it are all above 5, so none of them equals
        /// one of the five base targets.
        /// </summary>
        BasePlateTop = 7,
        BayFull = 8,
        BayOne = 9,
        BayThree = 10,
        BayTwo = 11,
        GRADE = BaseLevel,
        GroundModuleTop = 13,
        GuardRailLevel = FirstDeckLevel,
        // the structures' default base offset target: Bay.SetBaseElevations sets the base jack bottoms on the targets
        Ledger = BaseJack,
        LegMember = VerticalBottom,
        NoLimit = 17,
        NominalFacadePlane = BaseLevel,
        SubOne = 19,
        TransomTie = 20,
        ZeroBaseElevation = BaseLevel,
    }
}
