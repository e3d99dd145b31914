/*
 * Base class for rectangular-duct commands. It reads and writes a fabrication exchange XML file,
 * which is encrypted on disk, and compares the parsed records. LoadXml and SaveXml wrap file
 * streams in a CryptoStream. Both get their Rijndael key and IV from GetRijndaelManaged, which
 * derives them from the current user name, so files round-trip only under the same user name.
 * ParseXml loads the fixed file name from the temporary directory. It turns each "Parts" element
 * into a RectDuctExportValue. RectDuctExportValue.Equals compares two records category by
 * category. FabricateDuctExportValueSortKey is a string list with value-based equality.
 */
using static ValleLia.Application;
using ValleLia.Commands.Common;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// 角ダクトの共通コマンド
    /// </summary>
    [Serializable]
    public abstract class RectDuctCommonCommand : CommandCommon
    {
        #region constants ------------------------------------
        /// <summary>
        /// ParseXml appends this name to Directories.Temporary to locate the encrypted exchange
        /// file it reads.
        /// </summary>
        public const string FPCXmlFileName = "RebroLinkToMirozo.xml";
        public const string FPCLinkFileExtension = "RebroLinkToMirozo";
        public const string FPCLinkFilePassword = "PASSWORD_PLACEHOLDER";
        #endregion

        #region types ------------------------------------
        /// <summary>
        /// 要素ExportValue
        /// </summary>
        public class RectDuctExportValue
        {
            /// <summary>
            /// Filled from "Item" children of the "系統" category, as Key to Value; the Note
            /// attribute is dropped. The "要素ID" entry is ignored by Equals when comparing values.
            /// </summary>
            public Dictionary<string, string> Systematics;

            /// <summary>
            /// Filled from the "加工方法" category. Each Item Key maps to a pair of (Value, Note).
            /// </summary>
            public Dictionary<string, KeyValuePair<string, string>> Methods;

            /// <summary>
            /// Filled from the "部材" category, stored as (Value, Note) pairs in the same way as
            /// Methods.
            /// </summary>
            public Dictionary<string, KeyValuePair<string, string>> PartsInfos;

            /// <summary>
            /// Filled from the "パラメータ" category, as Key to Value only.
            /// </summary>
            public Dictionary<string, string> Parameters;

            /// <summary>
            /// Holds one dictionary per "Opening" element of the "開口" category. The list order
            /// follows the XML order, and Equals compares the entries by position.
            /// </summary>
            public List<Dictionary<string, KeyValuePair<string, string>>> Openings;

            /// <summary>
            /// Filled from the "プロパティ" category, as Key to Value only.
            /// </summary>
            public Dictionary<string, string> Properties;

            /// <summary>
            /// Every collection starts empty rather than null, so Equals and ParseXml can read
            /// Count and index without null checks.
            /// </summary>
            public RectDuctExportValue()
            {
                this.Systematics = new Dictionary<string, string>();
                this.Methods = new Dictionary<string, KeyValuePair<string, string>>();
                this.PartsInfos = new Dictionary<string, KeyValuePair<string, string>>();
                this.Parameters = new Dictionary<string, string>();
                this.Openings = new List<Dictionary<string, KeyValuePair<string, string>>>();
                this.Properties = new Dictionary<string, string>();
            }

            /// <summary>
            /// 整合性判定
            /// </summary>
            /// <param name="obj"></param>
            /// <returns>
            /// true 同じ
            /// false 異なる
            /// </returns>
            public override bool Equals(object obj)
            {
                // Any object that is not a RectDuctExportValue, including null, compares unequal.
                RectDuctExportValue compare = obj as RectDuctExportValue;

                if (compare == null)
                    return false;

                int methodsCount, partsInfosCount, parametersCount, openingsCount, propertiesCount;

                // The counts are all checked before any contents. Together with the per-key
                // ContainsKey checks below, equal counts prove that both dictionaries have exactly
                // the same key sets, because dictionary keys are unique.
                if (this.Systematics.Count != compare.Systematics.Count)
                    return false;

                methodsCount = compare.Methods.Count;
                if (this.Methods.Count != methodsCount)
                    return false;

                partsInfosCount = compare.PartsInfos.Count;
                if (this.PartsInfos.Count != partsInfosCount)
                    return false;

                parametersCount = compare.Parameters.Count;
                if (this.Parameters.Count != parametersCount)
                    return false;

                openingsCount = compare.Openings.Count;
                if (this.Openings.Count != openingsCount)
                    return false;

                propertiesCount = compare.Properties.Count;
                if (this.Properties.Count != propertiesCount)
                    return false;

                // The "要素ID" key must exist on both sides, but its value is skipped. For example,
                // two records that differ only in 要素ID ("10" and "11") still compare equal.
                foreach (string key in this.Systematics.Keys)
                {
                    if (!compare.Systematics.ContainsKey(key))
                        return false;

                    if (key == "要素ID")
                        continue;

                    if (this.Systematics[key] != compare.Systematics[key])
                        return false;
                }

                // KeyValuePair.Equals compares both the Value and the Note. A record whose Note
                // differs for the same key is therefore unequal.
                foreach (string key in this.Methods.Keys)
                {
                    if (!compare.Methods.ContainsKey(key))
                        return false;

                    if (!this.Methods[key].Equals(compare.Methods[key]))
                        return false;
                }

                foreach (string key in this.PartsInfos.Keys)
                {
                    if (!compare.PartsInfos.ContainsKey(key))
                        return false;

                    if (!this.PartsInfos[key].Equals(compare.PartsInfos[key]))
                        return false;
                }

                foreach (string key in this.Parameters.Keys)
                {
                    if (!compare.Parameters.ContainsKey(key))
                        return false;

                    if (this.Parameters[key] != compare.Parameters[key])
                        return false;
                }

                // Openings are matched by index, not by content. Two records holding the same
                // openings in a different order compare unequal. The earlier count check keeps
                // compare.Openings[index] in range.
                for (int index = 0; index < this.Openings.Count; ++index)
                {
                    Dictionary<string, KeyValuePair<string, string>> openings = this.Openings[index];
                    Dictionary<string, KeyValuePair<string, string>> compareOpenings = compare.Openings[index];

                    if (openings.Count != compareOpenings.Count)
                        return false;

                    foreach (string key in openings.Keys)
                    {
                        if (!compareOpenings.ContainsKey(key))
                            return false;

                        if (!openings[key].Equals(compareOpenings[key]))
                            return false;
                    }
                }

                foreach (string key in this.Properties.Keys)
                {
                    if (!compare.Properties.ContainsKey(key))
                        return false;

                    if (this.Properties[key] != compare.Properties[key])
                        return false;
                }

                // Reached only when every category has matching keys and values, with 要素ID values
                // excepted.
                return true;
            }
        }


        /// <summary>
        /// 加工ID,開口情報,部材リストのソートキー
        /// </summary>
        public class FabricateDuctExportValueSortKey : List<string>
        {
            /// <summary>
            /// The hash XORs the string hashes, so it ignores order. For example, ["a","b"] and
            /// ["b","a"] hash the same. An element that appears twice cancels itself out, so
            /// ["x","x"] hashes to 0. Lists that Equals treats as equal always get the same hash.
            /// </summary>
            public override int GetHashCode()
            {
                int hashCode = 0;
                using (var enumerator = GetEnumerator())
                {
                    if (enumerator.MoveNext())
                    {
                        do
                        {
                            string str = enumerator.Current;
                            hashCode = hashCode ^ str.GetHashCode();
                        }
                        while (enumerator.MoveNext());
                    }
                }

                return hashCode;
            }

            /// <summary>
            /// 整合性判定
            /// </summary>
            /// <param name="obj"></param>
            /// <returns>
            /// true 同じ
            /// false 異なる
            /// </returns>
            public override bool Equals(object obj)
            {
                // Any List<string> is accepted, not only this type. Elements are compared in order
                // with the string != operator, which compares by value.
                List<string> compare = obj as List<string>;
                if (compare == null)
                    return false;

                if (this.Count != compare.Count)
                    return false;

                for (int index = 0; index < this.Count; ++index)
                {
                    if (this[index] != compare[index])
                        return false;
                }

                return true;
            }
        }


        /// <summary>
        /// エクスポートモード
        /// </summary>
        public enum ExportModes
        {
            LinkFile,
            Chart,
            StraightList,
            FlangeList
        }
        #endregion

        #region constructor -----------------------------------------

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RectDuctCommonCommand()
        {
        }

        # endregion Constructor

        #region xml helper function
        /// <summary>
        /// 暗号化されたXMLデータを復号して読み込む
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        protected XmlDocument LoadXml(string fileName)
        {
            // The stream chain is file → decrypting CryptoStream → XmlDocument, so XML is parsed
            // from the plaintext as it is decrypted.
            XmlDocument doc = null;

            try
            {
                using (FileStream streamLoad = new FileStream(fileName, FileMode.Open))
                using (ICryptoTransform decryptor = this.GetRijndaelManaged().CreateDecryptor())
                using (CryptoStream cryptStreamLoad = new CryptoStream(streamLoad, decryptor, CryptoStreamMode.Read))
                {
                    doc = new XmlDocument();
                    doc.Load(cryptStreamLoad);
                }
            }
            catch (Exception)
            {
                // Any failure gives null, with no exception passed to the caller. This covers a
                // missing file, a file encrypted under a different user name, and malformed XML.
                doc = null;
            }
            return doc;
        }

        /// <summary>
        /// 暗号化XMLをパースする
        /// </summary>
        /// <returns></returns>
        protected List<RectDuctCommonCommand.RectDuctExportValue> ParseXml()
        {

            // The list is created first so that every early exit below returns an empty list
            // rather than null.
            List<RectDuctCommonCommand.RectDuctExportValue> exportValues = new List<RectDuctCommonCommand.RectDuctExportValue>();

            string fabricateExportFile = FPCXmlFileName;
            // The file always comes from the fixed name in the temporary directory; no path is
            // passed in.
            XmlDocument doc = this.LoadXml(Directories.Temporary + fabricateExportFile);

            if (doc == null)
                return exportValues;

            XmlElement root = doc.DocumentElement;

            if (root == null)
                return exportValues;

            foreach (var element in root.ChildNodes)
            {
                XmlElement xmlElement = element as XmlElement;

                if (xmlElement == null)
                    continue;

                // Only root children named "Parts" produce records. Each one yields exactly one
                // RectDuctExportValue, even if it holds no Category elements.
                if (xmlElement.Name != "Parts")
                    continue;

                RectDuctCommonCommand.RectDuctExportValue exportValue = new RectDuctCommonCommand.RectDuctExportValue();

                foreach (var partsNode in xmlElement.ChildNodes)
                {
                    XmlElement partsElement = partsNode as XmlElement;

                    if (partsElement == null)
                        continue;

                    if (partsElement.Name != "Category")
                        continue;

                    string key = partsElement.GetAttribute("Key");
                    string childKey;
                    string attributeValue;
                    string address;

                    // The Category's "Key" attribute picks the target collection. "開口" has its own
                    // nested layout, and every other key goes through the Item loop under default.
                    // XmlElement.GetAttribute returns an empty string for an absent attribute, so
                    // a missing Key falls to default.
                    switch (key)
                    {
                        case "開口":
                            foreach (var childNode in partsElement.ChildNodes)
                            {
                                XmlElement childElement = childNode as XmlElement;
                                if (childElement == null)
                                    continue;

                                if (childElement.Name != "Opening")
                                    continue;

                                Dictionary<string, KeyValuePair<string, string>> propertys = new Dictionary<string, KeyValuePair<string, string>>();

                                // The Opening's own Value is stored under its Note. For example,
                                // Value="A" and Note="N1" give the entry "N1" → ("A","N1"). The
                                // Item children are added to the same dictionary afterwards.
                                attributeValue = childElement.GetAttribute("Value");
                                address = childElement.GetAttribute("Note");

                                KeyValuePair<string, string> newValuePair = new KeyValuePair<string, string>(attributeValue, address);
                                propertys[address] = newValuePair;

                                foreach (var propertyChildNode in childElement.ChildNodes)
                                {
                                    XmlElement propertyChildElement = propertyChildNode as XmlElement;

                                    if (propertyChildElement == null)
                                        continue;

                                    if (propertyChildElement.Name != "Item")
                                        continue;

                                    childKey = propertyChildElement.GetAttribute("Key");
                                    attributeValue = propertyChildElement.GetAttribute("Value");
                                    address = propertyChildElement.GetAttribute("Note");

                                    KeyValuePair<string, string> newPropValuePair = new KeyValuePair<string, string>(attributeValue, address);

                                    // An Item whose Key equals the Opening's Note, or a repeated
                                    // Item Key, overwrites the earlier entry.
                                    propertys[childKey] = newPropValuePair;
                                }

                                exportValue.Openings.Add(propertys);
                            }
                            break;
                        default:
                            foreach (var childNode in partsElement.ChildNodes)
                            {
                                XmlElement childElement = childNode as XmlElement;

                                if (childElement == null)
                                    continue;

                                if (childElement.Name != "Item")
                                    continue;

                                childKey = childElement.GetAttribute("Key");
                                attributeValue = childElement.GetAttribute("Value");
                                address = childElement.GetAttribute("Note");

                                // Categories other than the five listed are read but stored
                                // nowhere. A repeated Key within a category keeps the last value.
                                switch (key)
                                {
                                    case "系統":
                                        exportValue.Systematics[childKey] = attributeValue;
                                        break;
                                    case "パラメータ":
                                        exportValue.Parameters[childKey] = attributeValue;
                                        break;
                                    case "プロパティ":
                                        exportValue.Properties[childKey] = attributeValue;
                                        break;
                                    case "加工方法":
                                        KeyValuePair<string, string> newPropValuePair;

                                        newPropValuePair = new KeyValuePair<string, string>(attributeValue, address);

                                        exportValue.Methods[childKey] = newPropValuePair;
                                        break;

                                    case "部材":
                                        KeyValuePair<string, string> newDetailPropValuePair;

                                        newDetailPropValuePair = new KeyValuePair<string, string>(attributeValue, address);

                                        exportValue.PartsInfos[childKey] = newDetailPropValuePair;
                                        break;
                                }
                            }
                            break;

                    }

                }


                // Records are appended in document order, which is the order that Equals relies on
                // when comparing Openings.
                exportValues.Add(exportValue);
            }

            return exportValues;
        }

        /// <summary>
        /// XMLを保存する
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        protected bool SaveXml(string fileName, XmlDocument doc)
        {
            bool isValid = true;

            try
            {
                // FileMode.Create creates or truncates the file before anything is encrypted, so a
                // failure after this point can leave an empty or partial file behind while the
                // method returns false.
                using (FileStream streamSave = new FileStream(fileName, FileMode.Create))
                using (ICryptoTransform encryptor = this.GetRijndaelManaged().CreateEncryptor())
                using (CryptoStream cryptStreamSave = new CryptoStream(streamSave, encryptor, CryptoStreamMode.Write))
                {
                    doc.Save(cryptStreamSave);

                    // When the "角ダクト加工" debug flag is on, an unencrypted copy is also written to
                    // "RebroLinkToMirozoDebug.xml" in the same directory.
                    if (ValleLia.Application.get_Debug("角ダクト加工"))
                    {
                        string parentDirectory = Directory.GetParent(fileName).ToString();
                        string saveXmlPath = parentDirectory + '\\' + "RebroLinkToMirozoDebug.xml";
                        doc.Save(saveXmlPath);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception yields false. This includes a null doc, an unwritable path, and a
                // failure while writing the debug copy.
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// 暗号化に必要なRgindaelインスタンスを作成する
        /// </summary>
        /// <returns></returns>
        protected RijndaelManaged GetRijndaelManaged()
        {
            string saltString = "SALT_PLACEHOLDER";
            // The password is the login name of the current user. Because of this, LoadXml can
            // decrypt a file written by SaveXml only under the same user name.
            string passwordString = Environment.UserName;
            byte[] salt = System.Text.Encoding.UTF8.GetBytes(saltString);
            Rfc2898DeriveBytes pwdBytes = new Rfc2898DeriveBytes(passwordString, salt);
            pwdBytes.IterationCount = 1000;

            RijndaelManaged rijndael = new RijndaelManaged();
            // Successive GetBytes calls continue one PBKDF2 output stream. With the
            // RijndaelManaged defaults of a 256-bit key and 128-bit block, the key is the first 32
            // bytes and the IV the next 16. Swapping these two lines would change both values, and
            // files written before the change could no longer be read.
            rijndael.Key = pwdBytes.GetBytes(rijndael.KeySize / 8);
            rijndael.IV = pwdBytes.GetBytes(rijndael.BlockSize / 8);
            return rijndael;
        }
        #endregion
    }
}
