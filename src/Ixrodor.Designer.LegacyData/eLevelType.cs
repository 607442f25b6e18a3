/*
 * Level roles: Default 0, BaseLevel 1, TopLevel 2; plain values.
 */
namespace Ixrodor.Designer.LegacyData
{
    public enum eLevelType
    {
        Default = 0,
        BaseLevel = 1,
        TopLevel = 2
    }
}
