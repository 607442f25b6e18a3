/*
 * Bridging beam kinds numbered 0 to 5, with None as zero.
 */
namespace Ixrodor.Designer.LegacyData.Utils
{
    public enum eBridgingBeamType
    {
        None = 0,
        LatticeGirder = 1,
        LatticeBeam = 2,
        Truss = 3,
        LadderBeam = 4,
        LoadingBay = 5,
    }
}
