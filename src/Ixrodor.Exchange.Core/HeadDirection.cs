/*
 * Directions a head can face. Forward, Backward and Alternate are 0 to 2, aliases name those
 * three, and further directions take 3 to 13.
 */
using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    public enum HeadDirection
    {
        /// <summary>
        /// An alias may name a member declared later and takes that member's explicit value, so
        /// InwardFacing is 7 and OutwardFacing is 6.
        /// </summary>
        Alternated = Alternate,
        InwardFacing = Interior,
        OutwardFacing = Exterior,
        Standard = Forward,
        [Description("Forward")]
        Forward = 0,
        [Description("Backward")]
        Backward = 1,
        Alternate = 2,
        Start = Forward,
        End = Backward,
        Both = Alternate,
        AB = 3,
        AltSet1 = 4,
        Down = 5,
        Exterior = 6,
        Interior = 7,
        Left = 8,
        Mirrored = 9,
        Opposite = 10,
        OutsideRow = 11,
        Set = 12,
        Up = 13,
    }
}
