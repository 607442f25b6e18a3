/*
 * Building geometry shape codes numbered 0 to 12 with None as zero; these are plain sequential
 * values, not flags.
 */
namespace Ixrodor.Designer.LegacyData.Utils
{
    public enum eBuildingObjType
    {
        None = 0,
        Wall = 1,
        Tank = 2,
        Pipe = 3,
        Sphere = 4,
        CurvedWall = 5,
        CurvedPipe = 6,
        Slab = 7,
        QuadMesh = 8,
        TriMesh = 9,
        Beam = 10,
        Dome = 11,
        Cone = 12
    }
}
