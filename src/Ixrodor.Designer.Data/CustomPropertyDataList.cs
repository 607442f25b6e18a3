/*
 * A list of CustomPropertyData used as a key/value store. SetOption adds, replaces or removes an
 * entry by key. GetOption finds the first entry whose key matches through IsEqual. GetValue and
 * GetEnumValue read values back with type conversion. The list itself does not keep keys unique,
 * so only the first match is ever read or changed.
 */
using Ixrodor.Exchange.Core;
using Ixrodor.Designer.Core;
using Ixrodor.Designer.Data.Utils;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Ixrodor.Designer.Data
{
    public class CustomPropertyDataList : List<CustomPropertyData>
    {
        public void SetOption(string key, object value)
        {
            var keyValue = GetOption(key);
            // A null value deletes the entry rather than storing null, so a later GetValue gives
            // null or default.
            if (value == null)
            {
                if (keyValue != null) Remove(keyValue);
                return;
            }

            if (keyValue == null)
            {
                Add(CustomPropertyData.Create(key, value));
                return;
            }

            // Only value is replaced; typeName keeps the type of the value first stored by Create.
            keyValue.value = value;
        }

        /// <summary>
        /// For a non-nullable value-type T the null test is always false, so a value such as 0 is
        /// stored rather than removing the entry.
        /// </summary>
        public void SetOption<T>(string key, T value)
        {
            var keyValue = GetOption(key);
            if (value == null)
            {
                if (keyValue != null) Remove(keyValue);
                return;
            }

            if (keyValue == null)
            {
                Add(CustomPropertyData.Create(key, value));
                return;
            }

            keyValue.value = value;
        }

        public CustomPropertyData GetOption(string key)
        {
            // Returns null when no entry matches.
            return this.FirstOrDefault(x => x.key.IsEqual(key));
        }

        public object GetValue(string key)
        {
            return GetOption(key)?.value;
        }

        public T GetValue<T>(string key)
        {
            var option = GetOption(key);

            // A missing key and a stored null both give default(T), for example 0 for int and null
            // for int?.
            if (option?.value == null)
            {
                return default(T);
            }

            // Automatic conversion for Enums, don't do Json serialize
            if (option.value.GetType().BaseType == typeof(Enum))
                return (T)option.value;

            // Automatice conversion for FxValues only
            // Specifically not for FxValuePair types
            if (option.value.GetType().BaseType == typeof(FxValue))
                return (T)option.value;

            // Primitives and strings go through Convert.ChangeType to the underlying type of a
            // nullable T. For example, a stored long 5 read as int? converts to int 5, which then
            // casts to int?. A conversion that is not possible throws.
            if (option.value.GetType().IsValueType || option.value is string)
                return (T)Convert.ChangeType(option.value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));

            // Any other object is rebuilt as T through a JSON round trip, so the caller gets a new
            // instance rather than the stored one.
            return Json.Deserialize<T>(Json.Serialize(option.value));
        }

        public T? GetEnumValue<T>(string key) where T : struct
        {
            var option = GetOption(key);

            if (option?.value == null)
            {
                return null;
            }

            // Parses the value's ToString text, so a stored enum and a stored name string are read
            // the same way.
            return EnumExtentions.NullEnumParse<T>(option.value.ToString());
        }

    }
}
