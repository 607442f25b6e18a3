using System;

namespace Ixrodor.Designer.Library
{
    /// <summary>
    /// Marks a property that is written to the design data file, with the value it has when none is stored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DatafilePropertyAttribute : Attribute
    {
        public DatafilePropertyAttribute(object defaultValue)
        {
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// Fixed when the attribute is applied; it may be null, and it is returned unchanged.
        /// </summary>
        public object DefaultValue { get; }
    }
}
