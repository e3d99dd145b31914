/*
 * Loads one XML file from the application Files directory and answers XPath queries against its
 * document element. The document element's namespace is registered as prefix root, so element
 * names in that namespace need root: in queries.
 */
using System.Xml;

namespace ValleLia.Entities.FacilityItems
{
    public class XmlLoader
    {
        private XmlDocument doc;
        private XmlNamespaceManager mng;


        public XmlLoader(string xmlFilename)
        {
            doc = new XmlDocument();
            // The file name is appended to Directories.Files as it is, with no separator added.
            doc.Load(ValleLia.Application.Directories.Files + xmlFilename);
            mng = new XmlNamespaceManager(doc.NameTable);
            string prefix = "root";
            mng.AddNamespace(prefix, doc.DocumentElement.NamespaceURI);
        }


        public XmlNode GetNode(string xpath)
        {
            // SelectSingleNode gives null when nothing matches.
            XmlNode result = doc.DocumentElement.SelectSingleNode(xpath, mng);

            return result;
        }


        public XmlNodeList GetNodes(string xpath)
        {
            XmlNodeList result = doc.DocumentElement.SelectNodes(xpath, mng);

            return result;
        }
    }
}
