/*
 * Reads option definitions from an XML file into a dictionary keyed by ID. LoadOptionSetting
 * recurses into Category elements to build a dotted category path and passes OptionSetting
 * elements to CreateOptionSetting. A running sort number is threaded through the recursion, so
 * entries are numbered in document order across categories. Lookups by ID return null rather than
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ValleLia.Tools
{
    public class OptionSetting
    {
        public string ID;
        public string Category;
        public string Name;
        public string Type;
        public int SortNo;
    }

    public class OptionSettings
    {
        private Dictionary<string, OptionSetting> dictionary;

        public OptionSettings() => this.dictionary = new Dictionary<string, OptionSetting>();

        public Dictionary<string, OptionSetting>.KeyCollection Keys
        {
            get
            {
                Dictionary<string, OptionSetting>.KeyCollection keys = this.dictionary.Keys;
                GC.KeepAlive((object)this);
                return keys;
            }
        }

        public Dictionary<string, OptionSetting>.ValueCollection Values
        {
            get
            {
                Dictionary<string, OptionSetting>.ValueCollection values = this.dictionary.Values;
                GC.KeepAlive((object)this);
                return values;
            }
        }

        /// <summary>
        /// Null or empty IDs return null before the lookup, because Dictionary rejects a null key.
        /// Unknown IDs also return null.
        /// </summary>
        public OptionSetting this[string id]
        {
            get
            {
                if (string.IsNullOrEmpty(id))
                {
                    GC.KeepAlive((object)this);
                    return (OptionSetting)null;
                }
                OptionSetting optionSetting;
                if (!this.dictionary.TryGetValue(id, out optionSetting))
                    optionSetting = (OptionSetting)null;
                GC.KeepAlive((object)this);
                return optionSetting;
            }
        }

        /// <summary>
        /// Unlike the indexer, a null id here makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public bool Contains(string id)
        {
            return this.dictionary.ContainsKey(id);
        }

        /// <summary>
        /// XmlDocument.Load throws on a missing file or malformed XML instead of returning false.
        /// The root element is not treated as a category, so its children start with an empty
        /// category path.
        /// </summary>
        public bool Load(string fileName)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(fileName);
            XmlElement documentElement = xmlDocument.DocumentElement;
            if (documentElement == null)
            {
                GC.KeepAlive((object)this);
                return false;
            }
            this.LoadOptionSetting(documentElement, string.Empty, 0);
            return true;
        }

        /// <summary>
        /// Returns the next unused sort number so numbering continues after a nested category. For
        /// example, root children Category A holding Category B with two OptionSettings give
        /// category A.B with numbers 0 and 1, and a following sibling gets 2.
        /// </summary>
        private int LoadOptionSetting(XmlElement xmlElement, string category, int sortNo)
        {
            foreach (XmlNode childNode in xmlElement.ChildNodes)
            {
                if (childNode is XmlElement childElement)
                {
                    if (childElement.Name == "Category")
                    {
                        string str;
                        if (string.IsNullOrEmpty(category))
                            str = childElement.GetAttribute("Name");
                        else
                            str = category + "." + childElement.GetAttribute("Name");
                        sortNo = this.LoadOptionSetting(childElement, str, sortNo);
                    }
                    else if (childElement.Name == "OptionSetting")
                    {
                        OptionSetting optionSetting = this.CreateOptionSetting(childElement, category, sortNo);
                        if (optionSetting != null)
                        {
                            // A repeated ID replaces the earlier entry, yet the counter still
                            // advances, so the surviving entry keeps the later number.
                            this.dictionary[optionSetting.ID] = optionSetting;
                            ++sortNo;
                        }
                    }
                }
            }
            GC.KeepAlive((object)this);
            return sortNo;
        }

        /// <summary>
        /// Returns null for elements without an ID or whose Viewer attribute is not exactly True.
        /// The comparison is case-sensitive, so true is rejected. Type stays null when there is no
        /// OptionType child element.
        /// </summary>
        private OptionSetting CreateOptionSetting(XmlElement xmlElement, string category, int sortNo)
        {
            string attribute = xmlElement.GetAttribute("ID");
            if (string.IsNullOrEmpty(attribute))
            {
                GC.KeepAlive((object)this);
                return (OptionSetting)null;
            }
            if (xmlElement.GetAttribute("Viewer") != "True")
            {
                GC.KeepAlive((object)this);
                return (OptionSetting)null;
            }
            OptionSetting optionSetting = new OptionSetting();
            optionSetting.ID = attribute;
            optionSetting.Category = category;
            optionSetting.Name = xmlElement.GetAttribute("Name");
            optionSetting.SortNo = sortNo;
            if (xmlElement["OptionType"] is XmlElement typeElement)
                optionSetting.Type = typeElement.InnerText;
            GC.KeepAlive((object)this);
            return optionSetting;
        }
    }
}
