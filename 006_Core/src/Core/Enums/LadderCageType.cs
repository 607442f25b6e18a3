namespace Ixrodor.Exchange.Core
{
    public enum LadderCageType
    {
        None,
        LadderCage,
        TubeClamp
    }
}
