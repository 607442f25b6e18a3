using System;

namespace Ixrodor.Designer.Core
{
    /// <summary>
    /// Sides of a bay in plan (the older vocabulary). The bits are the same as
    /// LayoutSides and Directions3d, so values cast between them unchanged.
    /// </summary>
    /// <remarks>
    /// The other names are synonyms. They are declared in this order so that
    /// ToString() still gives Front, Left, Back and Right, which the legacy code
    /// composes into eCorner and eContentAlignment names.
    /// </remarks>
    [Flags]
    public enum eSide
    {
        None = 0,
        Front = 1,
        Left = 2,
        Back = 4,
        Right = 8,
        /// <summary>
        /// Up and Down are not bay sides, so A leaves them out.
        /// </summary>
        Up = 16,
        Down = 32,

        // in the plan view the front is drawn at the top
        Top = Front,
        Bottom = Back,
        // the compass names follow Directions3d: south is the front (Negative_Y), north the back
        South = Front,
        North = Back,
        East = Right,
        West = Left,
        Upper = Front,
        Lower = Back,

        Undefined = None,
        // the common (all sides) options are keyed by no side
        Center = None,
        Common = Center,

        /// <summary>
        /// This is an exact combination name, so ToString of Left | Right gives Left_Right rather
        /// than two names.
        /// </summary>
        Left_Right = Left | Right,
        // all bay sides
        A = Front | Left | Back | Right
    }
}
