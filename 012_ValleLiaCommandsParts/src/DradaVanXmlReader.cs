/*
 * Loads an XML file once and runs XPath queries on it, binding a caller-chosen prefix to the root
 * element's namespace. Queries start either at the root element or at a navigator that an earlier
 * query returned.
 */
using System.Xml;
using System.Xml.XPath;

namespace ValleLia.Commands.Parts
{
    public class DradaVanXmlReader
    {
        private XPathDocument xmlSetting;

        private XPathNavigator xpathRoot;

        private XmlNamespaceManager xmlnsMngr;
        public DradaVanXmlReader(string xmlfile, string xpathPrefix)
        {
            XPathDocument d;
            // DTDs are parsed, but with no resolver set, nothing external is fetched.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(xmlfile, settings))
            {
                d = new XPathDocument(reader);
            }
            xmlSetting = d;
            XPathNavigator xPathNavigator = d.CreateNavigator();
            xpathRoot = xPathNavigator;
            // xpathRoot is this same navigator object, so moving it here makes root-level queries
            // start at the document element.
            xPathNavigator.MoveToChild(XPathNodeType.Element);
            xmlnsMngr = new XmlNamespaceManager(xpathRoot.NameTable);
            // Paths must use this prefix to match elements in the root's namespace; unprefixed
            // names match only elements that have no namespace.
            xmlnsMngr.AddNamespace(xpathPrefix, xpathRoot.NamespaceURI);
        }

        public XPathNavigator SelectSingleNode(XPathNavigator navi, string xpath)
        {
            XPathNavigator xPathNavigator = navi.SelectSingleNode(xpath, xmlnsMngr);
            return xPathNavigator;
        }

        public XPathNavigator SelectSingleNode(string xpath)
        {
            // Returns null when nothing matches.
            XPathNavigator xPathNavigator = xpathRoot.SelectSingleNode(xpath, xmlnsMngr);
            return xPathNavigator;
        }

        public XPathNodeIterator Select(XPathNavigator navi, string xpath)
        {
            XPathNodeIterator xPathNodeIterator = navi.Select(xpath, xmlnsMngr);
            return xPathNodeIterator;
        }

        public XPathNodeIterator Select(string xpath)
        {
            XPathNodeIterator xPathNodeIterator = xpathRoot.Select(xpath, xmlnsMngr);
            return xPathNodeIterator;
        }
    }
}
