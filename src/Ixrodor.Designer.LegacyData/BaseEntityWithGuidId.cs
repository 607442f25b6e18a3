/*
 * Adds a serialized Guid identifier to the shared data-contract base, so every derived entity
 * carries one.
 */
namespace Ixrodor.Designer.LegacyData
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public abstract class BaseEntityWithGuidId : BaseEntity
    {
        [DataMember]
        public Guid ID { get; set; }
    }
}
