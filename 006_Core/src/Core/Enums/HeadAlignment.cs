namespace Ixrodor.Exchange.Core
{
    public enum HeadAlignment
    {
        Horizontal = 0,
        VerticalUp = 1,
        VerticalDown = -1
    }
}
