/*
 * Serialization base for the data entities. It offers Clone, BSON, LiteDB JSON, Json-helper JSON
 * and GZip-compressed forms, driven by LiteDB's global BsonMapper or the Json helper. DbEntityBase
 * adds the id and parentId ObjectIds for stored records. OptionsEntityBase marks option objects
 * that have no id of their own.
 */
using LiteDB;
using NLog;
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.Data.Utils;

namespace Ixrodor.Designer.Data
{
    //--------------------------------------------------------------------------
    public abstract class EntityBase : IEntityBase
    {
        // These should not be overriden
        //
        public virtual object Clone()
        {
            // Deep copy by round-tripping through BSON with the runtime type, so fields of derived
            // classes are kept. Members the mapper does not map are lost in the copy.
            return BsonMapper.Global.Deserialize(GetType(), ToBson());
        }

        public virtual BsonValue ToBson()
        {
            return BsonMapper.Global.Serialize(this);
        }

        public static T FromBson<T>(BsonValue value)
        {
            return BsonMapper.Global.Deserialize<T>(value);
        }

        public virtual string ToLiteJson()
        {
            // LiteDB's JSON text is a different format from ToJson, so read it back with
            // FromLiteJson, not FromJson.
            return  JsonSerializer.Serialize(ToBson());
        }

        public static T FromLiteJson<T>(string json)
        {
            return BsonMapper.Global.Deserialize<T>(JsonSerializer.Deserialize(json));
        }

        public virtual string ToJson()
        {
            return Json.Serialize(this);
        }


        public static T FromJson<T>(string json)
        {
            return Json.Deserialize<T>(json);
        }


        public virtual byte[] ToBinary()
        {
            // Pairs with FromBinary: the LiteDB JSON text, GZip-compressed.
            return GZipHelper.Compress(ToLiteJson());
        }

        public static T FromBinary<T>(byte[] snapShotBytes)
        {
            var jsontext = GZipHelper.DecompressToString(snapShotBytes);
            return FromLiteJson<T>(jsontext);
        }

        public static string ToCompressedJson(EntityBase entity)
        {
            var json = entity.ToJson();
            // Built from ToJson, not the LiteDB form, so only FromCompressedJson reads it back.
            return GZipHelper.CompressToString(json);
        }

        public static T FromCompressedJson<T>(string compressedData)
        {
            var jsonText = GZipHelper.DecompressToString(compressedData);
            return FromJson<T>(jsonText);
        }

    }

    //--------------------------------------------------------------------------
    public abstract class DbEntityBase : EntityBase, IDbEntityBase
    {
        public ObjectId id { get; set; }
        /// <summary>
        /// Stores the id of the owning record.
        /// </summary>
        public ObjectId parentId { get; set; }
    }

    //--------------------------------------------------------------------------
    public abstract class OptionsEntityBase : EntityBase, IOptionsEntityBase
    {

    }
}
