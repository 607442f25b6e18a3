using System;

namespace Ixrodor.Exchange.Core
{
    /// <summary>
    /// EnumChoice shares 3 with Enum and Input shares 2 with Formula, so ToString of either value
    /// may print either name.
    /// </summary>
    [Serializable]
    public enum CustomPropertyType
    {
        Unknown = 0,

        //Non-Modifiable input
        Quantity = 1, //manual modification not supported

        //Masked input - User can modify
        Formula = 2,
        Enum = 3,
        CSV = 4,
        Json = 5,

        Binary = 6,

        EnumChoice = Enum,
        Distance = 7,
        Value = 8,
        Metric = 9,
        Input = Formula

    }
}
