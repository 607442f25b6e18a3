using Ixrodor.Exchange.Core;
using Ixrodor.Exchange.Data.Entities;
using Ixrodor.Exchange.Library.Base;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Ixrodor.Exchange.Library
{
    /// <summary>
    /// Properties are looked up by Key using IsEqual, and the first match wins when keys repeat.
    /// </summary>
    public class CustomPropertyList : EntityModelList<CustomProperty, CustomPropertyData>
    {
        #region Overrides

        /// <summary>
        /// Indexer by: CustomProperty Key.
        /// </summary>
        public CustomProperty this[string key] => Items.FirstOrDefault(x => x.Key.IsEqual(key));
        #endregion

        #region Handlers

        protected override void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Item changes are re-raised with the key as a prefix, for example "Radius.Value".
            RaisePropertiesChanged(new[] { (sender as CustomProperty)?.Key + "." + e.PropertyName });
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets property typeGeneric or distance unit values. If value is 'null' the Item will be removed from
        /// internal Items list.
        /// </summary>
        public CustomProperty SetCustomPropertyValue<T>(T value, [CallerMemberName] string key = null)
        {
            var prop = GetCustomProperty(key);
            // A null value removes the entry directly from Items, and no key change is raised here
            // for the removal.
            if (value == null)
            {
                if (prop != null)
                    Items.Remove(prop);
                return null;
            }

            if (prop == null)
            {
                // A new property fixes its TypeName from this value. A later set with a different
                // type throws in CustomProperty.Value.
                prop = CustomProperty.Create(key, value);
                AddItem(prop);
                // EnumChoice is assigned only when the property is first created.
                if (value?.GetType().IsEnum == true)
                    prop.ValueKind = CustomPropertyType.EnumChoice;
            }
            else
                prop.Value = value;

            RaisePropertiesChanged(new[] { key });

            return prop;
        }

        /// <summary>
        /// Sets a distance value with the "m" unit.
        /// If value is 'null' the Item will be removed from internal Items list.
        /// </summary>
        public CustomProperty SetDistancePropertyValue(double? value, [CallerMemberName] string key = null)
        {
            var prop = SetCustomPropertyValue(value, key);
            if (prop == null)
                return null;
            // Unit and ValueKind are reapplied on every non-null set, so they also overwrite
            // values on an existing entry.
            prop.Unit = "m";
            prop.ValueKind = CustomPropertyType.Distance;
            return prop;
        }

        /// <summary>
        /// Sets an angle value with the "deg" unit.
        /// If value is 'null' the Item will be removed from internal Items list.
        /// </summary>
        public CustomProperty SetAnglePropertyValue(double? value, [CallerMemberName] string key = null)
        {
            var prop = SetCustomPropertyValue(value, key);
            if (prop == null)
                return null;
            prop.Unit = "deg";
            prop.ValueKind = CustomPropertyType.Distance;
            return prop;
        }

        /// <summary>
        /// Gets CustomProperty instance.
        /// </summary>
        public CustomProperty GetCustomProperty(string key)
        {
            return Items.FirstOrDefault(x => x.Key.IsEqual(key));
        }

        /// <summary>
        /// Gets CustomProperty value if found.
        /// </summary>
        public object GetValue(string key)
        {
            return GetCustomProperty(key)?.Value;
        }

        /// <summary>
        /// Gets property typeGeneric value unconverted, it means unit text type will return text not value.
        /// </summary>
        public T GetCustomPropertyValue<T>([CallerMemberName] string key = null)
        {
            var prop = GetCustomProperty(key);
            if (prop == null || prop.Value == null)
                return default(T);
            // Enums are returned only when the stored value already is T, and otherwise this
            // throws. Value types are returned by cast, and IConvertible values are converted
            // using the current culture, so a stored long 3 read as int? gives 3.
            var t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            Type v = prop.Value.GetType().BaseType;
            if (t.IsEnum && prop.Value is T)
                return (T)prop.Value;
            if (t.IsEnum)
                throw new InvalidEnumArgumentException("Use GetCustomPropertyEnumValue method instead");


            if ((t.IsValueType || v.IsValueType) && prop.Value is T)
                return (T)prop.Value;

            // A stored string such as "2.5" read as double goes through Convert.ChangeType, so the
            // decimal separator follows the current culture.
            if (prop.Value is IConvertible)
                return (T)Convert.ChangeType(prop.Value, t);

            if (t == prop.Value.GetType() || t == prop.Value.GetType().BaseType)
                return (T)prop.Value;

            // Last resort for complex values is a JSON round trip into T, which builds a new
            // instance rather than returning the stored one.
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(prop.Value));
        }

        /// <summary>
        /// Gets property typeGeneric value unconverted, it means unit text type will return text not value.
        /// </summary>
        public T? GetCustomPropertyEnumValue<T>([CallerMemberName] string key = null) where T : struct
        {
            var prop = GetCustomProperty(key);
            if (prop == null || prop.Value == null)
                return default(T?);

            var t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            // Boxed enum values have Enum as their base type and are unboxed directly. Any other
            // stored value, such as a name or a number, is parsed by NullEnumParse.
            if (prop.Value.GetType().BaseType == typeof(Enum))
                return (T)prop.Value;

            return EnumExtentions.NullEnumParse<T>(prop.Value);
        }

        /// <summary>
        /// Returns all Items results as string.
        /// </summary>
        public IEnumerable<string> GetCustomPropertyValueStrings()
        {
            return Items.Where(x => x.Value != null).Select(x => x.Value.ToString());
        }

        /// <summary>
        /// Gets all registered Key strings.
        /// </summary>
        public IEnumerable<string> GetCustomPropertyKeys()
        {
            return Items.Select(x => x.Key);
        }

        /// <summary>
        /// Evaluates if any of the properties represent a value or contains it based on second parameter(true=match exact value).
        /// </summary>
        public bool HasCustomPropertyValue(string value, bool exactValue = false)
        {
            // Empty search text never matches. Without exactValue, each value's text is checked
            // for containing the search text.
            if (value.IsNullOrEmpty())
                return false;
            var valueStrings = GetCustomPropertyValueStrings().ToList();
            if (exactValue)
            {
                return valueStrings.Any(x => x.IsEqual(value));
            }

            return valueStrings.Any(x => x.HasString(value));
        }

        /// <summary>
        /// Evaluates if any of the properties have a name(Key) equal to the given key.
        /// </summary>
        public bool HasCustomPropertyKey(string key)
        {
            return GetCustomPropertyKeys().Any(x => x.IsEqual(key));
        }

        /// <summary>
        /// Evaluates if Key/Value exists, value will be checket as contained not an exact match. Use HasCustomPropertyValue to have more control on values comparison
        /// </summary>
        public bool HasCustomPropertyKeyValue(string key, string value)
        {
            var prop = GetCustomProperty(key);
            // False when the key is missing, the value is null or the search text is empty.
            return prop?.Value != null && !value.IsNullOrEmpty() && prop.Value.ToString().HasString(value);
        }


        #endregion
    }
}
