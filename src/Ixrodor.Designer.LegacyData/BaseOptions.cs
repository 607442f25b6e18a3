/*
 * Base of the persisted option classes. It stores a ClassType tag and serializes itself to JSON,
 * and it counts as empty when that JSON is exactly "{}". It also builds typed options from a
 * stored string, falling back to a default string and then to a fresh instance.
 */
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.LegacyData.Utils;
using System.Runtime.Serialization;

namespace Ixrodor.Designer.LegacyData
{
    [DataContract]
    public abstract class BaseOptions
    {
        [DataMember] public string _ClassType;
        public string ClassType
        {
            get => _ClassType;
            set => _ClassType = value;
        }

        public virtual string ToJson()
        {
            return this.JsonSerialize(true, false);
        }

        public virtual bool IsEmpty() => ToJson() == "{}";

        /// <summary>
        /// The stored property always wins, and the defaults are parsed only when it is null or
        /// empty. ClassType is filled with objectName only if the loaded value lacks one.
        /// </summary>
        public static T GetOrCreateOptions<T>(string dbStoredProperty, string objectName, string defaultSettings = null) where T : BaseOptions, new()
        {
            var o = default(T);
            if (!dbStoredProperty.IsNullOrEmpty())
                o = dbStoredProperty.JsonDeserialize<T>();
            else
            if (!defaultSettings.IsNullOrEmpty())
                o = defaultSettings.JsonDeserialize<T>();
            if (o == null)
                o = new T();
            if (o.ClassType.IsNullOrEmpty())
                o.ClassType = objectName;
            return o;
        }
    }
}
