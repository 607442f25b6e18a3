/*
 * Six combinable direction bits with axis and position aliases.
 */
using System;

namespace Ixrodor.Exchange.Core
{
    [Serializable, Flags]
    public enum Directions3d
    {
        /// <summary>
        /// All is 63, the OR of Front 1, Left 2, Back 4, Right 8, Up 16 and Down 32.
        /// </summary>
        All = Front | Back | Left | Right | Up | Down,
        Base = Down,
        Bottom = Down,
        Negative_X = Left,
        Negative_Y = Front,
        Positive_X = Right,
        Positive_Y = Back,
        Top = Up,
        None = 0,
        Front = 1,
        Back = 1 << 2,
        Left = 1 << 1,
        Right = 1 << 3,
        Up = 1 << 4,
        Down = 1 << 5
    }
}
