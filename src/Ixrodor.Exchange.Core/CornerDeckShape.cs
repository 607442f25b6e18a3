/*
 * Serializable corner deck shapes, numbered 0 to 11, with None as 0.
 */
using System;

namespace Ixrodor.Exchange.Core
{
    [Serializable]
    public enum CornerDeckShape
    {
        None = 0,
        Triangle,
        Square,
        Rectangle,
        Pie,
        SixtyDegree = 5,
        Straight = 6,
        XY = 7,
        See = 8,
        SeeNotch = 9,
        Standard = 10,
        Three = 11,
    }
}
