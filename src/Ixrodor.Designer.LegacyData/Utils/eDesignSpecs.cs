/*
 * Design specification codes, each on a single bit, without the Flags attribute.
 */
namespace Ixrodor.Designer.LegacyData.Utils
{
    public enum eDesignSpecs
    {
        None    = 0,
        OSHA    = 0x1,
        CalOSHA = 0x2,
        OHSC    = 0x4,
        TG20    = 0x8,
    }
}
