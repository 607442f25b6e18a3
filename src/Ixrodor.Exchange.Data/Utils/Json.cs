/*
 * Newtonsoft JSON helpers for entities, with the ObjectId converter always added. Serialize drops
 * null properties, so empty entities serialize to "{}".
 */
using System;

using Newtonsoft.Json;

using Ixrodor.Exchange.Core;

namespace Ixrodor.Exchange.Data.Utils
{
    public static class Json
    {
        public static String Serialize<T>(T value)
        {
            return JsonHelper.Serialize(value, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }, new ObjectIdConverter());
        }

        public static T Deserialize<T>(String json)
        {
            // Deserialize passes null settings, so only the converter is added to whatever
            // defaults JsonHelper applies.
            return JsonHelper.Deserialize<T>(json, null, new ObjectIdConverter());
        }
    }
}
