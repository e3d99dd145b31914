/*
 * Keeps one feature's settings as string key/value pairs in memory, backed by an XML file under
 * the user's local application data folder. The constructor only builds the file path. Nothing is
 * read until Load is called, so before that every getter returns its default. The typed properties
 * convert to and from the stored strings and fall back to a default when a key is missing or
 * cannot be parsed. Load replaces the in-memory values with the file's contents, and Save writes
 * all of them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;

namespace RebroLauncher
{
    /// <summary>
    /// Setters change only the in-memory values; Save writes them back to the file.
    /// </summary>
    public class Settings
    {
        #region Constructors
        public Settings(int featureID)
        {
            // Each feature ID gets its own subfolder, so ID 7 maps to a path ending in
            // \7\Settings.xml.
            path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
                string.Format("\\TALDEVIA Systems\\Rebro LicenseManager\\{0}\\Settings.xml", featureID);
            dictionary = new Dictionary<string, string>();
        }
        #endregion

        #region Properties
        public bool AutoRun
        {
            // These MarshalAs attributes only affect how the bool crosses an interop boundary, as
            // one byte; managed callers see an ordinary bool.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // A missing key means true here, whereas Electric and Academic default to false.
                if (!dictionary.ContainsKey("AutoRun"))
                {
                    return true;
                }

                try
                {
                    // bool.Parse accepts "True" or "false" in any case, which matches what the
                    // setter writes. Text such as "yes" throws and falls through to true.
                    return bool.Parse(dictionary["AutoRun"]);
                }
                catch (Exception)
                {
                    return true;
                }
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Stores "True" or "False"; the change reaches the file only after Save.
                dictionary["AutoRun"] = value.ToString();
            }
        }

        public bool Electric
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                if (!dictionary.ContainsKey("Electric"))
                {
                    return false;
                }

                try
                {
                    return bool.Parse(dictionary["Electric"]);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                dictionary["Electric"] = value.ToString();
            }
        }

        public bool Academic
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                if (!dictionary.ContainsKey("Academic"))
                {
                    return false;
                }

                try
                {
                    return bool.Parse(dictionary["Academic"]);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                dictionary["Academic"] = value.ToString();
            }
        }

        public string LoginServer
        {
            // A missing key yields an empty string, not null.
            get { return GetString("LoginServer"); }
            // A null value can be stored here, but Save writes it as empty text, so it comes back
            // as "" after the next Load.
            set { dictionary["LoginServer"] = value; }
        }

        public int LoginPort
        {
            // Both a missing value and a non-numeric one give 443. For example, "abc" gives 443
            // and "8080" gives 8080.
            get { return GetInt("LoginPort", 443); }
            set { dictionary["LoginPort"] = value.ToString(); }
        }

        public bool LoginUseSsl
        {
            get { return GetBool("LoginUseSsl", true); }
            set { dictionary["LoginUseSsl"] = value.ToString(); }
        }

        public string SubLoginServer
        {
            get { return GetString("SubLoginServer"); }
            set { dictionary["SubLoginServer"] = value; }
        }

        public int SubLoginPort
        {
            get { return GetInt("SubLoginPort", 443); }
            set { dictionary["SubLoginPort"] = value.ToString(); }
        }

        public bool SubLoginUseSsl
        {
            get { return GetBool("SubLoginUseSsl", true); }
            set { dictionary["SubLoginUseSsl"] = value.ToString(); }
        }
        #endregion

        #region Public Methods
        public void Load()
        {
            // Clearing first stops keys that are no longer in the file from surviving an earlier
            // load. If the file is missing or malformed, the exception is swallowed and all
            // getters return defaults.
            dictionary.Clear();
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps external DTDs and entities from being fetched while parsing.
            doc.XmlResolver = null;
            try
            {
                doc.Load(path);
                XmlElement root = doc.DocumentElement;
                if (root != null)
                {
                    foreach (XmlNode node in root.ChildNodes)
                    {
                        XmlElement element = node as XmlElement;
                        // Only direct children named Value that have a non-empty Key are read. If
                        // a Key repeats, the last occurrence wins.
                        if (element != null && element.Name == "Value")
                        {
                            string key = element.GetAttribute("Key");
                            if (!string.IsNullOrEmpty(key))
                            {
                                dictionary[key] = element.InnerText;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // Writes every value as a Value element with its Key, the form Load reads.
        public void Save()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Settings");
            // The declaration is appended before the root so that it becomes the document's first
            // node.
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            doc.AppendChild(root);
            foreach (KeyValuePair<string, string> pair in dictionary)
            {
                XmlElement element = doc.CreateElement("Value");
                element.SetAttribute("Key", pair.Key);
                element.InnerText = pair.Value ?? string.Empty;
                root.AppendChild(element);
            }
            // Creates any missing folders on the path. An existing file is overwritten, and unlike
            // Load, errors here reach the caller.
            new FileInfo(path).Directory.Create();
            doc.Save(path);
        }
        #endregion

        #region Private Methods
        private string GetString(string key)
        {
            return dictionary.ContainsKey(key) ? dictionary[key] : string.Empty;
        }

        private int GetInt(string key, int defaultValue)
        {
            int result;
            // TryParse means bad text never throws here, unlike the try/catch pattern the first
            // three bool properties use.
            return dictionary.ContainsKey(key) && int.TryParse(dictionary[key], out result) ? result : defaultValue;
        }

        private bool GetBool(string key, bool defaultValue)
        {
            bool result;
            return dictionary.ContainsKey(key) && bool.TryParse(dictionary[key], out result) ? result : defaultValue;
        }
        #endregion

        #region Fields
        private string path;
        /// <summary>
        /// Keys use the default ordinal, case-sensitive comparison, so "autorun" in the file would
        /// not match AutoRun.
        /// </summary>
        private Dictionary<string, string> dictionary;
        #endregion
    }
}
