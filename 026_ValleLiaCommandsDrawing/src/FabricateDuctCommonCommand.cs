/*
 * Reads and writes encrypted XML that describes duct parts, and compares the parsed parts. LoadXml
 * and SaveXml open the file through a CryptoStream whose key and IV come from GetRijndaelManaged,
 * so both directions use the same cipher. ParseXml loads the fixed file in the temporary directory
 * and turns each Parts element into a FabricateDuctExportValue. The value's Equals, and the
 * string-list key type with its own hash, let callers find parts that carry equal data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace ValleLia.Commands.Drawing
{
    [Serializable]
    public abstract class FabricateDuctCommonCommand : FabricateCommand
    {
        /// <summary>
        /// ParseXml loads this name, joined straight onto the temporary directory path.
        /// </summary>
        public const string FPCXmlFileName = "RebroLinkToMirozo.xml";
        public const string FPCLinkFileExtension = "RebroLinkToMirozo";
        public const string FPCLinkFilePassword = "<link-file-password>";

        public enum ExportModes
        {
            LinkFile,
            Chart,
            StraightList,
            FlangeList
        }

        /// <summary>
        /// Sequence of strings used as a key whose equality goes by content rather than by
        /// reference.
        /// </summary>
        public class FabricateDuctExportValueSortKey : List<string>
        {
            /// <summary>
            /// XORs the element hashes, so order is ignored; for example ["a","b"] and ["b","a"]
            /// share a hash, and Equals then tells them apart.
            /// </summary>
            public override int GetHashCode()
            {
                int result = 0;

                foreach (string item in this)
                {
                    result = result ^ item.GetHashCode();
                }

                return result;
            }

            /// <summary>
            /// Accepts any List&lt;string&gt;, not only this type, and needs the same count and
            /// ordinal string equality at each index.
            /// </summary>
            public override bool Equals(object obj)
            {
                int i;

                List<string> keys = obj as List<string>;
                if (keys == null)
                    return false;

                if (Count != keys.Count)
                    return false;

                for (i = 0; i < Count; i = i + 1)
                {
                    if (this[i] != keys[i])
                        return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Data for one Parts element, grouped by Category; the KeyValuePair entries hold the XML
        /// Value as Key and the Note as Value.
        /// </summary>
        public class FabricateDuctExportValue
        {
            public Dictionary<string, string> Systematics;
            public Dictionary<string, KeyValuePair<string, string>> Methods;
            public Dictionary<string, KeyValuePair<string, string>> PartsInfos;
            public Dictionary<string, string> Parameters;
            public List<Dictionary<string, KeyValuePair<string, string>>> Openings;
            public Dictionary<string, string> Properties;

            public FabricateDuctExportValue()
            {
                Systematics = new Dictionary<string, string>();
                Methods = new Dictionary<string, KeyValuePair<string, string>>();
                PartsInfos = new Dictionary<string, KeyValuePair<string, string>>();
                Parameters = new Dictionary<string, string>();
                Openings = new List<Dictionary<string, KeyValuePair<string, string>>>();
                Properties = new Dictionary<string, string>();
            }

            /// <summary>
            /// Checks all six counts first. Because counts match, finding every own key in the
            /// other side means both sides have the same key set.
            /// </summary>
            public override bool Equals(object obj)
            {
                int i;

                FabricateDuctExportValue value = obj as FabricateDuctExportValue;
                if (value == null)
                    return false;

                if (Systematics.Count != value.Systematics.Count)
                    return false;
                if (Methods.Count != value.Methods.Count)
                    return false;
                if (PartsInfos.Count != value.PartsInfos.Count)
                    return false;
                if (Parameters.Count != value.Parameters.Count)
                    return false;
                if (Openings.Count != value.Openings.Count)
                    return false;
                if (Properties.Count != value.Properties.Count)
                    return false;

                Dictionary<string, KeyValuePair<string, string>> d0, d1;
                KeyValuePair<string, string> v1, v2, v3;

                foreach (string key0 in Systematics.Keys)
                {
                    // Operator precedence makes this read as "key missing, or (key is not 要素ID and
                    // values differ)". 要素ID must be present in both, but its value is never
                    // compared.
                    if (!value.Systematics.ContainsKey(key0) || key0 != "要素ID"
                        && Systematics[key0] != value.Systematics[key0])
                        return false;
                }

                foreach (string key1 in Methods.Keys)
                {
                    if (!value.Methods.ContainsKey(key1))
                        return false;
                    v1 = value.Methods[key1];
                    if (!Methods[key1].Equals(v1))
                        return false;
                }

                foreach (string key2 in PartsInfos.Keys)
                {
                    if (!value.PartsInfos.ContainsKey(key2))
                        return false;
                    v2 = value.PartsInfos[key2];
                    if (!PartsInfos[key2].Equals(v2))
                        return false;
                }

                foreach (string key3 in Parameters.Keys)
                {
                    if (!value.Parameters.ContainsKey(key3))
                        return false;
                    if (Parameters[key3] != value.Parameters[key3])
                        return false;
                }

                // Openings are compared by position, so the same openings in a different order
                // count as unequal.
                for (i = 0; i < Openings.Count; i = i + 1)
                {
                    d0 = Openings[i];
                    d1 = value.Openings[i];
                    if (d0.Count != d1.Count)
                        return false;
                    foreach (string skey in d0.Keys)
                    {
                        if (!d1.ContainsKey(skey))
                            return false;
                        v3 = d1[skey];
                        if (!d0[skey].Equals(v3))
                            return false;
                    }
                }

                foreach (string key4 in Properties.Keys)
                {
                    if (!value.Properties.ContainsKey(key4))
                        return false;
                    if (Properties[key4] != value.Properties[key4])
                        return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Returns null on any failure, including a missing file (FileMode.Open), a wrong key, or
        /// malformed XML. Callers treat null as "nothing to read".
        /// </summary>
        protected XmlDocument LoadXml(string fileName)
        {
            XmlDocument xmlDocument;
            CryptoStream cryptoStream = null;
            FileStream fileStream = null;
            xmlDocument = null;
            try
            {
                fileStream = new FileStream(fileName, FileMode.Open);
                ICryptoTransform cryptoTransform = GetRijndaelManaged().CreateDecryptor();
                cryptoStream = new CryptoStream(fileStream, cryptoTransform, CryptoStreamMode.Read);
                xmlDocument = new XmlDocument();
                // With no resolver, external entities and DTDs referenced by the decrypted XML are
                // not fetched.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(cryptoStream);
            }
            catch (Exception)
            {
                xmlDocument = null;
            }
            finally
            {
                // The crypto stream is closed before the file stream it wraps.
                if(cryptoStream != null) cryptoStream.Close();
                if (fileStream != null) fileStream.Close();
            }
            return xmlDocument;
        }

        /// <summary>
        /// Always returns a list and never null. An unreadable file or one with no root element
        /// gives an empty list.
        /// </summary>
        protected List<FabricateDuctExportValue> ParseXml()
        {
            var results = new List<FabricateDuctExportValue>();

            var doc = LoadXml(Application.Directories.Temporary + FPCXmlFileName);
            if (doc == null)
                return results;

            var node = doc.DocumentElement;
            if (node == null)
                return results;

            // Only direct Parts children of the root are read. Each one yields one value, even if
            // it has no recognised categories.
            foreach (XmlNode xn in node.ChildNodes)
            {
                XmlElement xroot = xn as XmlElement;
                if (xroot == null || xroot.Name != "Parts")
                    continue;

                FabricateDuctExportValue depict = new FabricateDuctExportValue();
                foreach (XmlNode xn1 in xroot.ChildNodes)
                {
                    XmlElement xnode = xn1 as XmlElement;
                    if (xnode == null || xnode.Name != "Category")
                        continue;

                    // GetAttribute returns an empty string when an attribute is absent, so a
                    // Category without Key matches no branch and is skipped.
                    string key = xnode.GetAttribute("Key");
                    if (key == "系統" || key == "パラメータ" || key == "プロパティ")
                    {
                        foreach (XmlNode xn2 in xnode.ChildNodes)
                        {
                            XmlElement xitem = xn2 as XmlElement;
                            if (xitem == null || xitem.Name != "Item")
                                continue;

                            string value = xitem.GetAttribute("Value");
                            string nkey = xitem.GetAttribute("Key");
                            // Within a category, a later Item with the same Key overwrites the
                            // earlier one.
                            if (key == "系統")
                                depict.Systematics[nkey] = value;
                            else if (key == "パラメータ")
                                depict.Parameters[nkey] = value;
                            else
                                depict.Properties[nkey] = value;
                        }
                    }
                    else if (key == "加工方法" || key == "部材")
                    {
                        foreach (XmlNode xn2 in xnode.ChildNodes)
                        {
                            XmlElement xitem = xn2 as XmlElement;
                            if (xitem == null || xitem.Name != "Item")
                                continue;

                            string nkey = xitem.GetAttribute("Key");
                            string value = xitem.GetAttribute("Value");
                            // The Note attribute is stored as the pair's second element for both
                            // 加工方法 and 部材 items.
                            string sizeClass = xitem.GetAttribute("Note");
                            if (key == "加工方法")
                            {
                                KeyValuePair<string, string> v
                                    = new KeyValuePair<string, string>(value, sizeClass);
                                depict.Methods[nkey] = v;
                            }
                            else
                            {
                                KeyValuePair<string, string> v
                                    = new KeyValuePair<string, string>(value, sizeClass);
                                depict.PartsInfos[nkey] = v;
                            }
                        }
                    }
                    else if (key == "開口")
                    {
                        foreach (XmlNode xn2 in xnode.ChildNodes)
                        {
                            XmlElement xichildren = xn2 as XmlElement;
                            if (xichildren == null || xichildren.Name != "Opening")
                                continue;
                            // Each Opening element becomes its own dictionary. The first entry is
                            // keyed by the Opening's Note and holds (Value, Note).
                            var addOper = new Dictionary<string, KeyValuePair<string, string>>();
                            var value = xichildren.GetAttribute("Value");
                            var note = xichildren.GetAttribute("Note");
                            var kvpair = new KeyValuePair<string, string>(value, note);
                            // A child Item whose Key equals this Note replaces the entry, because
                            // items are written later.
                            addOper[note] = kvpair;

                            foreach (XmlNode xn3 in xichildren.ChildNodes)
                            {
                                XmlElement xitem = xn3 as XmlElement;
                                if (xitem == null || xitem.Name != "Item")
                                    continue;

                                var key3 = xitem.GetAttribute("Key");
                                value = xitem.GetAttribute("Value");
                                note = xitem.GetAttribute("Note");
                                kvpair = new KeyValuePair<string, string>(value, note);
                                addOper[key3] = kvpair;
                            }

                            depict.Openings.Add(addOper);
                        }
                    }
                }

                results.Add(depict);
            }

            return results;
        }

        /// <summary>
        /// Returns false if anything in the try block throws; the partial file may then remain.
        /// FileMode.Create truncates an existing file.
        /// </summary>
        protected bool SaveXml(string fileName, XmlDocument doc)
        {
            CryptoStream cryptoStream = null;
            FileStream fileStream = null;
            bool res = true;
            fileStream = null;
            cryptoStream = null;
            try
            {
                fileStream = new FileStream(fileName, FileMode.Create);
                ICryptoTransform cryptoTransform = GetRijndaelManaged().CreateEncryptor();
                cryptoStream = new CryptoStream(fileStream, cryptoTransform, CryptoStreamMode.Write);
                doc.Save(cryptoStream);
                // When this debug flag is set, an unencrypted copy is also written beside the
                // target file. A failure there makes the whole call return false.
                if (Application.get_Debug("角ダクト加工"))
                {
                    string parent = Directory.GetParent(fileName).ToString();
                    doc.Save(parent + @"\" + "RebroLinkToMirozoDebug.xml");
                }
            }
            catch (Exception)
            {
                res = false;
            }
            finally
            {
                // Closing the crypto stream flushes the final padded block; it must happen before
                // the file stream closes.
                if (cryptoStream != null)
                    cryptoStream.Close();
                if (fileStream != null)
                    fileStream.Close();
            }

            return res;
        }

        /// <summary>
        /// Builds a new cipher on each call. Key and IV are derived the same way every time, so
        /// LoadXml can read what SaveXml wrote.
        /// </summary>
        protected RijndaelManaged GetRijndaelManaged()
        {
            RijndaelManaged rijndaelManaged;
            Rfc2898DeriveBytes rfc2898DeriveBytes;
            byte[] salt = Encoding.UTF8.GetBytes("<encryption-salt>");
            // The password is the current user name, so a file decrypts only for a process running
            // under the same user name.
            rfc2898DeriveBytes = new Rfc2898DeriveBytes(Environment.UserName, salt);
            rfc2898DeriveBytes.IterationCount = 1000;
            rijndaelManaged = new RijndaelManaged();
            // With the default 256-bit key size this takes 32 bytes. The next call continues the
            // same derived stream, so the IV differs from the key.
            rijndaelManaged.Key = rfc2898DeriveBytes.GetBytes(rijndaelManaged.KeySize / 8);
            // The default block size is 128 bits, so the IV is 16 bytes.
            rijndaelManaged.IV = rfc2898DeriveBytes.GetBytes(rijndaelManaged.BlockSize / 8);
            return rijndaelManaged;
        }
    }
}
