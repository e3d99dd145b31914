/*
 * Builds a table of settings page descriptions, keyed by page ID, from an XML file. Load reads the
 * root element, and LoadInfo walks it recursively, carrying dotted category and subcategory paths
 * down through Category and SubCategory elements. Each Page element goes to CreateInfo, which
 * drops pages whose Options or Viewer attributes do not fit. Pages that pass are stored by ID, and
 * callers then read them through the indexer, Keys, Values and Contains.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml;

namespace ValleLia.Tools
{
    public class SettingsPageInfos
    {
        /// <summary>
        /// Keyed by the page's ID attribute; a later page with the same ID replaces the earlier
        /// one.
        /// </summary>
        private Dictionary<string, SettingsPageInfo> dictionary;

        // ＜コンストラクター＞
        public SettingsPageInfos() { dictionary = new Dictionary<string, SettingsPageInfo>(); }
        // ＜プロパティ＞
        public Dictionary<string, SettingsPageInfo>.KeyCollection Keys { get { return dictionary.Keys; } }
        public Dictionary<string, SettingsPageInfo>.ValueCollection Values { get { return dictionary.Values; } }
        public SettingsPageInfo this[string id]
        {
            get
            {
                // Null, empty and unknown IDs all yield null instead of throwing, so callers must
                // check the result.
                if (string.IsNullOrEmpty(id)) return null;

                SettingsPageInfo info = null;
                if (!dictionary.TryGetValue(id, out info))
                    return null;

                return info;
            }
        }

        // ＜メソッド＞
        public bool Contains(string id) { return dictionary.ContainsKey(id); }
        /// <summary>
        /// Returns false only when the document has no root element; a missing or malformed file
        /// throws from XmlDocument.Load. Pages are added to any already loaded, not cleared first.
        /// </summary>
        /// <summary>System.Collections.Specialized の文字列の集まりで渡すとき（Application.Info.GetOptions）</summary>
        public bool Load(string fileName, System.Collections.Specialized.StringCollection appOptions)
        {
            StringCollection options = new StringCollection();
            if (appOptions != null)
            {
                foreach (string option in appOptions)
                {
                    if (option != null && !options.Contains(option)) options.Add(option);
                }
            }
            return Load(fileName, options);
        }

        public bool Load(string fileName, StringCollection appOptions)
        {
            XmlDocument document = new XmlDocument();
            document.Load(fileName);
            XmlElement documentElement = document.DocumentElement;

            if (documentElement == null) return false;

            LoadInfo(documentElement, string.Empty, string.Empty, appOptions);

            return true;
        }

        private void LoadInfo(XmlElement xmlElement, string category, string subcategory, StringCollection appOptions)
        {
            // Text, comment and other non-element nodes are skipped; elements with any other name
            // are ignored along with their children.
            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                XmlElement childXmlElement = xmlNode as XmlElement;
                if (childXmlElement == null) continue;

                if (childXmlElement.Name == "Category")
                {
                    // Category names nest with dots, so Category Name="A" holding Category
                    // Name="B" gives "A.B" to pages inside; the subcategory path is passed through
                    // unchanged.
                    string newCategory = null;
                    if (string.IsNullOrEmpty(category))
                        newCategory = childXmlElement.GetAttribute("Name");
                    else
                        newCategory = category + "." + childXmlElement.GetAttribute("Name");

                    LoadInfo(childXmlElement, newCategory, subcategory, appOptions);
                }
                else if (childXmlElement.Name == "SubCategory")
                {
                    // Built the same way as categories but kept separately, so a page can carry
                    // both a category path and a subcategory path.
                    string newSubCategory = null;
                    if (string.IsNullOrEmpty(subcategory))
                        newSubCategory = childXmlElement.GetAttribute("Name");
                    else
                        newSubCategory = subcategory + "." + childXmlElement.GetAttribute("Name");

                    LoadInfo(childXmlElement, category, newSubCategory, appOptions);
                }
                else if (childXmlElement.Name == "Page")
                {
                    SettingsPageInfo info = CreateInfo(childXmlElement, category, subcategory, appOptions);
                    if (info != null)
                        dictionary[info.ID] = info;
                }
            }
        }

        private SettingsPageInfo CreateInfo(XmlElement xmlElement, string category, string subcategory, StringCollection appOptions)
        {
            string id = xmlElement.GetAttribute("ID");
            // Pages without an ID are dropped, since the ID is the dictionary key.
            if (string.IsNullOrEmpty(id)) return null;

            string optionText = xmlElement.GetAttribute("Options");
            // A missing attribute comes back as an empty string, which splits into one empty token
            // that is skipped, so such a page is not filtered.
            if (optionText != null)
            {
                string[] options = optionText.Split(',');

                for (int i = 0; i < options.Length; i++)
                {
                    string option = options[i];

                    if (!string.IsNullOrEmpty(option))
                    {
                        // A "!" token excludes the page when the named option is present; a plain
                        // token requires it. With Options="A,!B", appOptions {A} keeps the page
                        // and {A,B} drops it. appOptions must not be null once a page lists
                        // tokens.
                        if (option.StartsWith("!"))
                        {
                            if (appOptions.Contains(option.Remove(0, 1)))
                                return null;
                        }
                        else if (!appOptions.Contains(option))
                            return null;
                    }
                }
            }
            string viewer = xmlElement.GetAttribute("Viewer");
            // An empty or missing Viewer counts as "True"; any value other than the three accepted
            // ones drops the page.
            if (string.IsNullOrEmpty(viewer)) viewer = "True";
            if (viewer != "True" && viewer != "Only" && viewer != "x64") return null;

            SettingsPageInfo info = new SettingsPageInfo();
            info.ID = id;
            info.Category = category;

            if (string.IsNullOrEmpty(subcategory))
                info.SubCategory = "";
            else
                info.SubCategory = subcategory;

            info.Name = xmlElement.GetAttribute("Name");
            info.Type = xmlElement.GetAttribute("Type");

            string reflectValue = xmlElement.GetAttribute("Reflect");
            // Only the exact text "True" sets IsReflect; "true" or "1" leave it false.
            if (!string.IsNullOrEmpty(reflectValue) && reflectValue == "True")
                info.IsReflect = true;
            else
                info.IsReflect = false;

            return info;
        }
    }
}
