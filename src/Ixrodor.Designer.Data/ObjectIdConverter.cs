using System;
using Newtonsoft.Json;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Writes a LiteDB ObjectId as its hex string
    /// </summary>
    public class ObjectIdConverter : JsonConverter
    {
        /// <summary>
        /// Only the exact ObjectId type is handled.
        /// </summary>
        public override bool CanConvert(Type objectType) => objectType == typeof(LiteDB.ObjectId);

        /// <summary>
        /// A null or empty string, or a token that is not a string, gives null instead of throwing.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var value = reader.Value as string;
            return string.IsNullOrEmpty(value) ? null : new LiteDB.ObjectId(value);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A null ObjectId is written as JSON null.
            writer.WriteValue(value?.ToString());
        }
    }
}
