/*
 * Lets JSON reading of a nullable Guid tolerate bad input: any value that fails to deserialize as
 * Guid? becomes null instead of throwing, so one bad field does not abort the whole read, while
 * writing uses the serializer's default output.
 */
using System;
using Newtonsoft.Json;

namespace Ixrodor.Designer.LegacyData
{
    public class NullableGuidConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType.IsAssignableFrom(typeof(Guid?));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                return serializer.Deserialize<Guid?>(reader);
            }
            catch
            {
                return null;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
