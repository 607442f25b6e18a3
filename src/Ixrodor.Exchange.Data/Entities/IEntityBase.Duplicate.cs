/*
 * Contracts for entities: IEntityBase provides cloning and BSON and JSON output, and IDbEntityBase
 * adds the id and parent id that stored records carry.
 */
using System;

using LiteDB;

namespace Ixrodor.Exchange.Data.Entities
{
    public interface IEntityBase
    {
        Object Clone();

        BsonValue ToBson();

        String ToJson();
    }

    public interface IDbEntityBase : IEntityBase
    {
        ObjectId id { get; set; }

        ObjectId parentId { get; set; }
    }
}
