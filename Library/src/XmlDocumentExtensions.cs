/*
 * Turns an XmlDocument into an XDocument with the same content, for LINQ to XML.
 */
using System.Xml;
using System.Xml.Linq;

namespace Library
{
    public static class XmlDocumentExtensions
    {
        public static XDocument ToXDocument(this XmlDocument xmlDocument)
        {
            using (XmlNodeReader reader = new XmlNodeReader(xmlDocument))
            {
                return XDocument.Load(reader);
            }
        }
    }
}
