/*
 * Extension readers for LINQ to XML elements: attribute values and child elements, as raw text or
 * parsed into structs through Parse<T>. Attributes are found by exact name with no namespace,
 * while children match on local name through IsEqual, whatever their namespace. A missing
 * attribute or child gives null, or the supplied default for the typed child reader.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Ixrodor.Exchange.Core
{
    public static class XmlHelper
    {
        /// <summary>
        /// Returns null only when the attribute is absent. A present attribute, even with empty
        /// text, is passed to Parse&lt;T&gt;.
        /// </summary>
        public static T? GetAttribValue<T>(this XElement element, string attName) where T : struct
        {
            var value = element.Attribute(attName);
            if (value != null)
            {
                return value.Value.Parse<T>();
            }

            return null;
        }

        /// <summary>
        /// Returns the attribute's text as an object, or null when the attribute is absent.
        /// </summary>
        public static object GetAttribValue(this XElement element, string attName)
        {
            var value = element.Attribute(attName);
            if (value != null)
            {
                return value.Value;
            }

            return null;
        }

        /// <summary>
        /// Checks direct children only, not deeper descendants.
        /// </summary>
        public static List<XElement> GetChildElements(this XElement element, string childName)
        {
            return element.Elements().Where(x => x.Name.LocalName.IsEqual(childName)).ToList();
        }

        /// <summary>
        /// Returns the first matching child in document order, or null when there is none.
        /// </summary>
        public static XElement GetChildElement(this XElement element, string childName)
        {
            var children = element.GetChildElements(childName);
            if (!children.IsNullOrEmpty())
            {
                return children.FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// XElement.Value joins all text inside the child, including nested elements. A missing
        /// child gives null.
        /// </summary>
        public static string GetChildElementValue(this XElement element, string childName)
        {
            var value = element.GetChildElement(childName);
            return value?.Value;
        }

        /// <summary>
        /// A missing child, or one with empty text, returns defaultValue, which is null unless the
        /// caller passes one. Any other text goes to Parse&lt;T&gt;.
        /// </summary>
        public static T? GetChildElementValue<T>(this XElement element, string childName, T? defaultValue = default(T?))  where T : struct
        {
            var value = element.GetChildElementValue(childName);
            if (!value.IsNullOrEmpty())
            {
                return value.Parse<T>();
            }

            return defaultValue;
        }
    }
}
