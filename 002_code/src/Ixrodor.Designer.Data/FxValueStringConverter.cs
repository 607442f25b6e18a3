using System;
using Ixrodor.Designer.Core;
using Newtonsoft.Json;

namespace Ixrodor.Designer.Data
{
    /// <summary>
    /// Writes an FxValue as its formula text, e.g. "2.5 m", and reads it back from that text
    /// </summary>
    public class FxValueStringConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(FxValue) || objectType == typeof(FxValue?);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var text = reader.Value?.ToString();
            if (string.IsNullOrEmpty(text))
                return objectType == typeof(FxValue) ? new FxValue() : null;
            return (FxValue)text;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((FxValue?)value)?.F);
        }
    }
}
