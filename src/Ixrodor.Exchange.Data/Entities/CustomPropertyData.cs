/*
 * Stores loosely typed key/value properties and provides a list type that sets, removes and reads
 * them by key, converting stored values to the requested type on read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data.Utils;

namespace Ixrodor.Exchange.Data.Entities
{
    public class CustomPropertyData : EntityBase
    {
        public CustomPropertyData() { }

        public string key { get; set; }

        public object value { get; set; }

        public string typeName { get; set; }

        public string description { get; set; }

        public string unit { get; set; }

        public CustomPropertyType? valueKind { get; set; }

        /// <summary>
        /// Records the full name of the value's runtime type, or null for a null value; unit and
        /// valueKind stay unset.
        /// </summary>
        public static CustomPropertyData Create(string key, object value, string description = null)
        {
            return new CustomPropertyData
            {
                key = key,
                value = value,
                description = description,
                typeName = value?.GetType().FullName
            };
        }
    }

    public class CustomPropertyDataList : List<CustomPropertyData>
    {
        public CustomPropertyDataList() { }
        public CustomPropertyDataList(IEnumerable<CustomPropertyData> collection) : base(collection) { }

        /// <summary>
        /// A null value removes the entry for key if present; an unknown key adds a new entry;
        /// otherwise the existing entry's value is replaced in place.
        /// </summary>
        public void SetCustomProperty(string key, object value)
        {
            CustomPropertyData obj = GetCustomProperty(key);
            if (value == null)
            {
                if (obj != null) Remove(obj);
            }
            else if (obj == null)
                Add(CustomPropertyData.Create(key, value));
            else
                obj.value = value;
        }

        /// <summary>
        /// For a non-nullable value type T the null test never passes, so such values are always
        /// stored.
        /// </summary>
        public void SetCustomProperty<T>(string key, T value)
        {
            CustomPropertyData obj = GetCustomProperty(key);
            if (value == null)
            {
                if (obj != null) Remove(obj);
            }
            else if (obj == null)
                Add(CustomPropertyData.Create(key, value));
            else
                obj.value = value;
        }

        public CustomPropertyData GetCustomProperty(string key)
        {
            // Returns only the first match, or null when no key matches.
            return this.FirstOrDefault(x => x.key.IsEqual(key, true, true));
        }

        public object GetCustomPropertyValue(string key)
        {
            CustomPropertyData data = GetCustomProperty(key);
            return data?.value;
        }

        public T GetCustomPropertyValue<T>(string key)
        {
            CustomPropertyData data = GetCustomProperty(key);
            if (data?.value == null)
                return default;
            // Enum values are unboxed directly without conversion.
            if (data.value.GetType().BaseType == typeof(Enum))
                return (T)data.value;
            if (data.value.GetType().IsValueType || data.value is string)
                return (T)Convert.ChangeType(data.value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
            // Other reference values are turned to text and parsed with Json.Deserialize.
            return Json.Deserialize<T>(data.value.ToString());
        }

        public T? GetCustomPropertyEnumValue<T>(string key) where T : struct
        {
            CustomPropertyData data = GetCustomProperty(key);
            // A missing or null entry yields null rather than a default enum member.
            if (data?.value == null)
                return default;
            return data.value.ToString().NullEnumParse<T>(false);
        }
    }
}
