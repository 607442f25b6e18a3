/*
 * Converts ValueSet3<double> and its nullable form for Newtonsoft.Json, scaling each coordinate:
 * reading multiplies x, y and z by 1000, writing multiplies by 0.001, so 2500 is written as 2.5
 * and read back as 2500.
 */
using System;
using Ixrodor.Exchange.Core;
using Newtonsoft.Json;

namespace Ixrodor.Designer.Core
{
    public class ValueSet3MetricConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return (objectType == typeof(ValueSet3<double>) || objectType == typeof(ValueSet3<double>?));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            // Reads the token as an object, turns it back into JSON text and deserializes that as
            // ValueSet3<double> before scaling.
            var valueSet = JsonConvert.DeserializeObject<ValueSet3<double>>(serializer.Deserialize(reader).ToString());
            return new ValueSet3<double>(Factor(valueSet.x, (1000d)),
                                     Factor(valueSet.y, (1000d)),
                                     Factor(valueSet.z, (1000d)));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                // Writes an empty string rather than a JSON null, and ReadJson turns only a null
                // token back into null.
                writer.WriteValue(string.Empty);
                return;
            }

            var valueSet = (ValueSet3<double>)value;
            writer.WriteStartObject();

            writer.WritePropertyName("x");
            writer.WriteValue(Factor(valueSet.x, (0.001)));
           
            writer.WritePropertyName("y");
            writer.WriteValue(Factor(valueSet.y, (0.001)));
           
            writer.WritePropertyName("z");
            writer.WriteValue(Factor(valueSet.z, (0.001)));
           
            writer.WriteEndObject();
        }
        
        /// <summary>
        /// A missing coordinate stays null instead of being scaled.
        /// </summary>
        private double? Factor(double? value, double factor)
        {
            if (value.HasValue)
                return (value * factor);
            return null;
        }
    }
}
