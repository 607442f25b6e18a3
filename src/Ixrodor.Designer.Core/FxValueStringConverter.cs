using System;
using Ixrodor.Exchange.Core;
using Newtonsoft.Json;

namespace Ixrodor.Designer.Core
{
    /// <summary>
    /// Writes an FxValue as its formula and reads it back from the formula.
    /// </summary>
    public class FxValueStringConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(FxValue) || objectType == typeof(FxValue?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var formula = reader.Value?.ToString();

            // Blank text reads as default(FxValue) for the plain struct and as null for FxValue?.
            if (formula.IsNullOrWhiteSpace())
                return objectType == typeof(FxValue) ? default(FxValue) : (object)null;

            return (FxValue)formula;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var fx = (FxValue)value;
            // An empty value is written as JSON null, which ReadJson turns back into default or
            // null.
            writer.WriteValue(fx.IsEmpty() ? null : fx.Formula());
        }
    }
}
