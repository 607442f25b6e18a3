/*
 * Head orientations: Horizontal is 0, VerticalUp and VerticalDown are +1 and -1, and further
 * positions take 2 to 7.
 */
namespace Ixrodor.Exchange.Core
{
    public enum HeadAlignment
    {
        Horizontal = 0,
        VerticalUp = 1,
        VerticalDown = -1,
        BOTTOM = 2,
        MEASUREMENT_LINE = 3,
        StartAboveEnd = 4,
        StartBelowEnd = 5,
        StartEqualsEnd = 6,
        TOP = 7,
    }
}
