using System.IO;
using Newtonsoft.Json;

namespace Ixrodor.Exchange.Core
{
    public static class JsonHelper
    {
        /// <summary>
        /// A null settings gives Json.NET defaults; each converter is added after any converters in
        /// settings.
        /// </summary>
        public static string Serialize(this object value, JsonSerializerSettings settings = null, params JsonConverter[] converters)
        {
            var serializer = Create(settings, converters);
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T Deserialize<T>(this string json, JsonSerializerSettings settings = null, params JsonConverter[] converters)
        {
            var serializer = Create(settings, converters);
            using (var reader = new JsonTextReader(new StringReader(json)))
                return serializer.Deserialize<T>(reader);
        }

        /// <summary>
        /// A new serializer is built on every call, so converters passed here never reach other
        /// calls.
        /// </summary>
        static JsonSerializer Create(JsonSerializerSettings settings, JsonConverter[] converters)
        {
            var serializer = JsonSerializer.Create(settings);
            foreach (var converter in converters)
                serializer.Converters.Add(converter);

            return serializer;
        }
    }
}
