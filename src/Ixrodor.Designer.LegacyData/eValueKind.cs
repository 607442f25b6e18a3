/*
 * Value kind codes numbered 0 to 9, from Text through Json; plain values, not flags.
 */
using System;

namespace Ixrodor.Designer.LegacyData
{
    public enum eValueKind
    {
        Text = 0,
        Distance = 1,
        Angle = 2,
        Count = 3,
        Number = 4,
        Bool = 5,
        Formula = 6,
        Enum = 7,
        CSV= 8,
        Json = 9
    }
}
