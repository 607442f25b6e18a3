using Ixrodor.Exchange.Core;


namespace Ixrodor.Designer.Data
{
    //--------------------------------------------------------------------------
    /// <summary>
    /// A keyed custom property value.  The full type name of the value is
    /// stored along with it.
    /// </summary>
    public class CustomPropertyData : EntityBase
    {
        public string key { get; set; }
        public object value { get; set; }
        public string typeName { get; set; }

        // Optional
        public string description { get; set; }
        public string unit { get; set; }
        public CustomPropertyType? valueKind { get; set; }

        //----------------------------------------------------------------------
        public static CustomPropertyData Create(string key, object value, string description = null)
        {
            // typeName comes from the runtime type; for example, an int value gives
            // "System.Int32". A null value leaves typeName null, and unit and valueKind are not
            // set here.
            var option = new CustomPropertyData()
            {
                key = key,
                value = value,
                description = description,
                typeName = value?.GetType().FullName
            };
            return option;
        }
    }
}
