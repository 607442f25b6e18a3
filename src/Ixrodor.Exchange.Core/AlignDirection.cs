using System;
using System.ComponentModel;

namespace Ixrodor.Exchange.Core
{
    /// <summary>
    /// Every name is 0 or 1, apart from NEGATIVE (4) and POSITIVE (5). ToString of 0 or 1 may give
    /// any synonym, so compare values, not text.
    /// </summary>
    [Serializable]
    public enum AlignDirection
    {
        Across = Perpendicular,
        Along = Parallel,
        AlongTheLength = Parallel,
        Length = Parallel,
        Width = Perpendicular,
        [Description("Parallel")]
        Parallel = 0,
        [Description("Perpendicular")]
        Perpendicular,
        Horizontal = Perpendicular, // a ladder turned across its side (its horizontal support tubes); as a plank direction, Width
        Left = Parallel, // a ladder along its side, facing the frame
        NEGATIVE = 4,
        POSITIVE = 5,
        Right = Perpendicular, // a ladder turned a quarter turn from its side (LadderRun.GetRelativeAngle)
        Vertical = Parallel, // a ladder along its side, its hooks across to the frame; as a plank direction, Length
    }
}
