/*
 * Resolves icon keys for one command by name and size, through indexers and Exists overloads that
 * all end in the two-argument Get; a call without a size uses OpeningIcon.Rriginal. The XPath
 * document, navigator and namespace resolver fields are shared state for InsertNamespacePrefix,
 * which rewrites a path to use the prefix the resolver maps to the navigator's namespace.
 * GetImageKey returns a key for a sized icon only when a matching .png file exists.
 */
namespace ValleLia.Commands.Common
{
    using System;
    using System.Xml;
    using System.Xml.XPath;
    using System.IO;
    using static ValleLia.Application;

    public partial class OpeningEditIconManager
    {
        private string commandID = "";
        private XPathDocument xpathDocument = null;
        private XPathNavigator xpathNavigator = null;
        private IXmlNamespaceResolver namespaceResolver = null;

        /// <summary>
        /// commandID is assigned before Initialize runs, so it is already set during that call.
        /// </summary>
        public OpeningEditIconManager(string commandID)
        {
            this.commandID = commandID;
            this.Initialize();
        }

        public string this[string name, OpeningIcon iconSize]
        {
            get
            {
                return this.Get(name, iconSize);
            }
        }

        public string this[string name]
        {
            get
            {
                return this.Get(name, OpeningIcon.Rriginal);
            }
        }

        public bool Exists(string name, OpeningIcon iconSize)
        {
            // A null result and an empty string both count as absent.
            bool b = !string.IsNullOrEmpty(Get(name, iconSize));
            GC.KeepAlive(this);
            return b;
        }

        public bool Exists(string name)
        {
            bool b = !string.IsNullOrEmpty(Get(name, OpeningIcon.Rriginal));
            GC.KeepAlive(this);
            return b;
        }

        public string Get(string name)
        {
            return this.Get(name, OpeningIcon.Rriginal);
        }

        /// <summary>
        /// Example with prefix "p": "//Icon/Item" loses one leading slash to give "/Icon/Item" and
        /// root "/"; every "/" then becomes "/p:", giving "/p:Icon/p:Item", and the result is
        /// "//p:Icon/p:Item". Only steps that follow a "/" get the prefix, and with no prefix the
        /// path is returned unchanged.
        /// </summary>
        private string InsertNamespacePrefix(string xpath)
        {
            string root = "";

            if (xpath.StartsWith("//"))
            {
                // remove top "/"
                xpath = xpath.Substring(1);
                // The stripped slash is added back at the end, so the descendant axis survives;
                // without stripping it, the replace would produce "/p:/p:Icon".
                root = "/";
            }

            // The prefix is looked up for the namespace of the navigator's current node.
            string prefix = namespaceResolver.LookupPrefix(xpathNavigator.NamespaceURI);

            if (!string.IsNullOrEmpty(prefix))
            {
                const string rep = "/";
                xpath = xpath.Replace(rep, string.Format("/{0}:", prefix));
            }

            string val = root + xpath;
            GC.KeepAlive(this);
            return val;
        }

        /// <summary>
        /// OpeningIcon.Rriginal returns the key with no file check. Small checks SmallImages, and
        /// every other size checks LargeImages. Example: key "open" at Small is found only if
        /// SmallImages contains "open.png"; otherwise the result is an empty string.
        /// </summary>
        private string GetImageKey(string imageKey, OpeningIcon iconSize)
        {
            if (iconSize == OpeningIcon.Rriginal)
                return imageKey;

            string filePath;
            if (iconSize == OpeningIcon.Small)
            {
                const string pngExt = ".png";
                filePath = Path.Combine(Directories.SmallImages, imageKey + pngExt);
            }
            else
            {
                const string pngExt = ".png";
                filePath = Path.Combine(Directories.LargeImages, imageKey + pngExt);
            }

            if (File.Exists(filePath))
            {
                GC.KeepAlive(this);
                return imageKey;
            }
            return "";
        }
    }
}
