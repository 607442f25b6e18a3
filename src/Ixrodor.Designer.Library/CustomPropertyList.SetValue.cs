using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Ixrodor.Exchange.Core;

namespace Ixrodor.Designer.Library
{
    public partial class CustomPropertyList : IEnumerable<CustomProperty>
    {
        /// <summary>
        /// Sets the value of the property with the given key; a null value removes the property.
        /// </summary>
        public CustomProperty SetCustomPropertyValue<T>(T value, [CallerMemberName] string key = null)
        {
            // The key defaults to the calling member's name, so a wrapper property named Width
            // stores under "Width".
            var prop = GetCustomProperty(key);
            if (value == null)
            {
                if (prop != null)
                    RemoveItem(prop);
                return null;
            }

            if (prop == null)
            {
                prop = CustomProperty.Create(key, value);
                // EnumChoice is set only when the property is created. Updating an existing
                // property keeps its ValueKind.
                if (value.GetType().IsEnum)
                    prop.ValueKind = CustomPropertyType.EnumChoice;
                AddItem(prop);
            }
            else
                prop.Value = value;

            // The null branch returns earlier, so this runs only after an add or an update.
            RaisePropertiesChanged(key);
            return prop;
        }

        public IEnumerator<CustomProperty> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
