using System;
using System.ComponentModel;
using System.Globalization;
using Newtonsoft.Json;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Converts an object to and from its JSON text.
    /// </summary>
    public class JsonTypeConverter<T> : TypeConverter
    {
        /// <summary>
        /// Only strings are handled here; every other source type falls back to the base
        /// TypeConverter rules.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A non-string value goes to the base ConvertFrom, which throws NotSupportedException.
            return value is string json ? JsonConvert.DeserializeObject<T>(json) : base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Serializes the runtime value rather than T; a null value becomes the JSON text null.
            return destinationType == typeof(string) ? JsonConvert.SerializeObject(value) : base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
