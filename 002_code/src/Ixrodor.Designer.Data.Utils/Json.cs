using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Data.Utils
{
    public static class Json
    {
        public static string Serialize<T>(T value)
        {
            return JsonHelper.Serialize(value, null, new ObjectIdConverter());
        }

        public static T Deserialize<T>(string json)
        {
            return JsonHelper.Deserialize<T>(json, null, new ObjectIdConverter());
        }
    }
}
