using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;
using Newtonsoft.Json;

namespace Ixrodor.Designer.Data.Utils
{
    public static class Json
    {
        // nulls are left out, so an entity with nothing set serialises to "{}"
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        /// <summary>
        /// A new ObjectIdConverter is passed on every call, so ObjectId values are written as hex
        /// strings. Nulls are skipped by the shared settings.
        /// </summary>
        public static string Serialize<T>(T value)
        {
            return JsonHelper.Serialize(value, settings, new ObjectIdConverter());
        }

        /// <summary>
        /// Reads with the same settings and converter as Serialize, so hex strings written there
        /// come back as ObjectId.
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            return JsonHelper.Deserialize<T>(json, settings, new ObjectIdConverter());
        }
    }
}
