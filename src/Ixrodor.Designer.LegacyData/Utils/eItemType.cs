/*
 * Item origin codes numbered 0 to 3; plain values, not flags.
 */
namespace Ixrodor.Designer.LegacyData.Utils
{
    public enum eItemType
    {
        Default = 0,
        UserAdded = 1,
        PartMod = 2,
        Internal = 3
    }
}
