/*
 * Base classes that give every entity BSON, JSON and gzip-binary conversions through the global
 * LiteDB mapper. DbEntityBase adds the id and parentId used by stored collections.
 */
using System;

using LiteDB;

using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data.Utils;

namespace Ixrodor.Exchange.Data.Entities
{
    public abstract class EntityBase : IEntityBase
    {
        public virtual Object Clone()
        {
            // Makes a deep copy by serializing to BSON and mapping back into the same runtime
            // type.
            return BsonMapper.Global.Deserialize(GetType(), ToBson());
        }

        public virtual BsonValue ToBson()
        {
            return BsonMapper.Global.Serialize(this);
        }

        /// <summary>
        /// Uses LiteDB's JSON form of the BSON value; ToJson uses Newtonsoft through Utils.Json.
        /// The two produce different text.
        /// </summary>
        public virtual string ToLiteJson() => JsonSerializer.Serialize(ToBson());

        public virtual String ToJson() => Utils.Json.Serialize(this);

        public static T FromBson<T>(BsonValue value)
        {
            return BsonMapper.Global.Deserialize<T>(value);
        }

        public static T FromJson<T>(String json)
        {
            return BsonMapper.Global.Deserialize<T>(JsonSerializer.Deserialize(json));
        }

        public virtual byte[] ToBinary()
        {
            // Compresses the LiteDB JSON text. FromBinary reverses this, so binaries must be read
            // back with FromBinary.
            return GZipHelper.Compress(ToLiteJson());
        }

        public static T FromBinary<T>(byte[] snapShot)
        {
            var json = GZipHelper.DecompressToString(snapShot);
            var bson = JsonSerializer.Deserialize(json);

            return BsonMapper.Global.Deserialize<T>(bson);
        }
    }

    public abstract class DbEntityBase : EntityBase, IDbEntityBase
    {
        public ObjectId id { get; set; }

        public ObjectId parentId { get; set; }
    }
}
