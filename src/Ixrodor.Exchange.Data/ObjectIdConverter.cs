/*
 * Newtonsoft converter that writes a LiteDB ObjectId as a plain JSON string and reads it back. An
 * empty ObjectId maps to an empty string in both directions, and any other token type throws.
 */
using System;

using LiteDB;

using Newtonsoft.Json;
using JsonReader = Newtonsoft.Json.JsonReader;
using JsonWriter = Newtonsoft.Json.JsonWriter;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;

namespace Ixrodor.Exchange.Data
{
    public class ObjectIdConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(ObjectId);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType != JsonToken.String)
            {
                // Also rejects JSON null, so an ObjectId written by this converter is always a
                // string, never null.
                throw new Exception($"Unexpected token parsing ObjectId. Expected String, got {reader.TokenType}.");
            }

            var value = (string)reader.Value;
            // An empty or null string reads back as ObjectId.Empty, matching what WriteJson writes
            // for it.
            return !String.IsNullOrEmpty(value)
                ? new ObjectId(value)
                : ObjectId.Empty;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is ObjectId valueObjectId)
            {
                // ObjectId.Empty is written as "", otherwise the value's string form is written.
                writer.WriteValue(valueObjectId != ObjectId.Empty ? valueObjectId.ToString() : String.Empty);
            }
            else
            {
                throw new Exception("Expected ObjectId value.");
            }
        }
    }
}
