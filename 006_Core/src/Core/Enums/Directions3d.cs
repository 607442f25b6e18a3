using System;

namespace Ixrodor.Exchange.Core
{
    [Serializable, Flags]
    public enum Directions3d
    {
        None = 0,
        Front = 1,
        Back = 1 << 2,
        Left = 1 << 1,
        Right = 1 << 3,
        Up = 1 << 4,
        Down = 1 << 5
    }
}
