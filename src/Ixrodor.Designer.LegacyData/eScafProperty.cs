/*
 * Property name keys with implicit values 0 to 8, each name starting with a double underscore.
 */
namespace Ixrodor.Designer.LegacyData
{
    public enum eScafProperty
    {
        __EntityXmlData,
        __JsonData,
        __ID,
        __ParentID,
        __TypeName,
        __TypeFullName,
        __BaseTypeName,
        __BaseTypeFullName,
        __MaterialData,
    }
}
