using System.Collections.Generic;
using System.Xml.Linq;

namespace Ixrodor.Designer.Library.Utility
{
    /// <summary>
    /// The VisioPackage XML helpers in the extension form the converters call them in.
    /// </summary>
    public static class VisioXmlExtensions
    {
        /// <summary>
        /// Each overload forwards unchanged to the VisioPackage method of the same name, so
        /// behaviour on empty input or missing attributes is that method's.
        /// </summary>
        public static IEnumerable<XElement> GetXElementsByAttribute(this IEnumerable<XElement> xdocElements, string attributeName)
            => VisioPackage.GetXElementsByAttribute(xdocElements, attributeName);

        public static IEnumerable<XElement> GetXElementsByAttribute(this IEnumerable<XElement> xdocElements, string attributeName, string attributeValue)
            => VisioPackage.GetXElementsByAttribute(xdocElements, attributeName, attributeValue);

        public static VisioCellXml GetVisCell(this IEnumerable<XElement> xdocElements, string cellLongName)
            => VisioPackage.GetVisCell(xdocElements, cellLongName);
    }
}
