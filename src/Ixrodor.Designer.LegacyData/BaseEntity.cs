/*
 * Empty abstract data-contract root that the serializable entity classes derive from.
 */
namespace Ixrodor.Designer.LegacyData
{
    using System.Runtime.Serialization;

    [DataContract]
    public abstract class BaseEntity
    {
    }
}
