/*
 * Converts a LINQ to XML element into an XmlNode by loading it through its reader into a new
 * XmlDocument and returning that document's root, a separate copy of the element.
 */
using System.Xml;
using System.Xml.Linq;

namespace dotNETApiForJiraLibShared
{
    internal static class XElementExtensions
    {
        /// <summary>The element as an XmlNode (null stays null).</summary>
        public static XmlNode ToXmlNode(this XElement element)
        {
            if (element == null)
            {
                return null;
            }
            var doc = new XmlDocument();
            using (var reader = element.CreateReader())
            {
                doc.Load(reader);
            }
            return doc.DocumentElement;
        }
    }
}
