/*
 * Finds, reads and writes custom properties in the list by key, comparing keys with IsEqual. All
 * lookups go through the first matching entry, so duplicate keys past the first are never seen.
 * The typed getters try a series of conversions on the stored object in turn, with a JSON round
 * trip as the last resort. Change notifications from items are raised again on the list under
 * "Key.PropertyName" names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Ixrodor.Designer.Data;
using Ixrodor.Exchange.Core;
using Newtonsoft.Json;

namespace Ixrodor.Designer.Library
{
    public partial class CustomPropertyList : EntityModelList<CustomProperty, CustomPropertyData>
    {
        /// <summary>
        /// Gets the custom property with the given key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public CustomProperty this[string key]
        {
            get
            {
                // Returns null when no key matches, and only the first match when several do.
                return this.FirstOrDefault(x => x.Key.IsEqual(key));
            }
        }

        /// <inheritdoc />
        protected override void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // For example, a change to Value on the property keyed "Width" raises "Width.Value". A
            // sender that is not a CustomProperty gives ".Value".
            RaisePropertiesChanged($"{(sender as CustomProperty)?.Key}.{e.PropertyName}");
        }

        public CustomProperty SetFormulaValue(string value, string unit, [CallerMemberName] string key = null)
        {
            // A null or empty value is stored without evaluation. Any other value must evaluate,
            // or nothing is stored.
            if (!value.IsNullOrEmpty())
            {
                var result = FormulaHelper.Evaluate(value);
                if (result == null) throw new FormatException("Invalid format for a number or formula");
            }

            var existingCustomProperty = SetCustomPropertyValue(value, key);
            // When no property comes back, Unit and ValueKind are left untouched and null is
            // returned.
            if (existingCustomProperty == null) return null;
            existingCustomProperty.Unit = unit;
            existingCustomProperty.ValueKind = CustomPropertyType.Formula;
            return existingCustomProperty;
        }

        public CustomProperty GetCustomProperty(string key)
        {
            return this.FirstOrDefault(x => x.Key.IsEqual(key));
        }

        public object GetValue(string key)
        {
            return GetCustomProperty(key)?.Value;
        }

        public virtual T GetCustomPropertyValue<T>([CallerMemberName] string key = null)
        {
            var customProperty = GetCustomProperty(key);
            if (customProperty == null || customProperty.Value == null) return default;

            // Unwrapping Nullable lets a request for int? convert through int.
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            var baseType = customProperty.Value.GetType().BaseType;

            // A stored enum already of type T is returned as is. Any other enum request throws and
            // points callers to the enum getter.
            if (type.IsEnum && customProperty.Value is T)
                return ((T)customProperty.Value);
            if (type.IsEnum)
                throw new InvalidEnumArgumentException("Use GetCustomPropertyEnumValue method instead");

            // For example, a stored string "12" read as int goes through Convert.ChangeType and
            // gives 12. A string that is not a number makes ChangeType throw.
            if (customProperty.Value is IConvertible)
                return ((T) Convert.ChangeType(customProperty.Value, type));

            if (type.IsValueType || baseType.IsValueType)
                return ((T)customProperty.Value);

            // The value is cast directly when T is its exact type or its immediate base type.
            if (type == customProperty.Value.GetType() || type == customProperty.Value.GetType().BaseType)
                return (T)customProperty.Value;

            // This is the last resort: the value is serialized and then deserialized as T, so a
            // stored JSON object can fill a class.
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(customProperty.Value));
        }

        public T? GetCustomPropertyEnumValue<T>([CallerMemberName] string key = null) where T : struct, Enum
        {
            var customProperty = GetCustomProperty(key);
            // For the nullable return, default is null.
            if (customProperty == null || customProperty.Value == null) return default;
            
            var type = Nullable.GetUnderlyingType(typeof(T));

            var baseType = customProperty.Value.GetType().BaseType;
            // A boxed enum value is unboxed directly. Anything else, such as a string name, goes
            // through NullEnumParse.
            if (baseType.IsEnum)
                return ((T)customProperty.Value);

            return customProperty.Value.NullEnumParse<T>();
        }

        /// <summary>
        /// Gets all value strings
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetCustomPropertyValueStrings()
        {
            // Null values are skipped, so the count can be lower than the list's.
            return this.Where(x => x.Value != null).Select(x => x.Value.ToString());
        }

        /// <summary>
        /// Gets all key strings
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetOptionKeys()
        {
            return this.Select(x => x.Key);
        }

        /// <summary>
        /// Determines if list contains option with a given value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="exactValue"></param>
        /// <returns></returns>
        public bool HasCustomPropertyValue(string value, bool exactValue = false)
        {
            if (value.IsNullOrEmpty()) return false;
            var options = this.GetCustomPropertyValueStrings().ToList();
            // With exactValue the whole string must match through IsEqual. Otherwise HasString is
            // used as a partial match.
            return exactValue ? options.Any(x => x.IsEqual(value)) : options.Any(x => x.HasString(value));
        }

        public bool HasCustomPropertyKey(string key)
        {
            return this.GetOptionKeys().Any(x => x.IsEqual(key));
        }

        public bool HasCustomPropertyKeyValue(string key, string value)
        {
            // Compares the value's string form with HasString. A missing key, a null value or an
            // empty search all give false.
            return !value.IsNullOrEmpty() && GetCustomProperty(key)?.Value?.ToString()?.HasString(value) == true;
        }
    }
}
