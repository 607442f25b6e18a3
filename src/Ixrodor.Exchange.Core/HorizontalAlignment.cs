/*
 * Horizontal placement choices. Center aliases Middle (4), and Centered is the separate value 5.
 */
namespace Ixrodor.Exchange.Core
{
    public enum HorizontalAlignment
    {
        None = 0,
        Left = 1, //Front
        Right = 2, //Back
        Middle = 4,
        Center = Middle,
        Centered = 5,
    }
}
