/*
 * Holds a table of purpose entries, each tying a kind and a version range to a four-digit code, a
 * code kept as a string, a name, a purpose type and a layer name, and converts the table to and
 * from XML. Load reads each PurposeTable element, whose attributes give the kind and version
 * range, and flattens its Item children into list entries. Save groups entries by kind and version
 * range again, one PurposeTable each. Translation rewrites names in place through a dictionary,
 * the two code lookups map one code form to the other within old or new version rows, and the
 * static methods give default codes per kind.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Xml;

namespace ValleLia.Tools
{
    /// <summary>
    /// パーパスリストのエレメント.
    /// </summary>
    public class CEQPurpose
    {
        /// <summary>
        /// 種別(ダクト/配管/電気/消火)
        /// </summary>
        public string Kind;
        /// <summary>
        /// 系統
        /// </summary>
        public string SubKind;
        /// <summary>
        /// BeBridgeコード(４桁).
        /// </summary>
        public uint BeBridgeCode4;
        /// <summary>
        /// BeBridgeコード(３桁).
        /// </summary>
        public string BeBridgeCode5;
        /// <summary>
        /// BeBridge名称
        /// </summary>
        public string BeBridgeName;
        /// <summary>
        /// 用途
        /// </summary>
        public string PurposeType;
        /// <summary>
        /// レイヤー
        /// </summary>
        public string LayerName;
        /// <summary>
        /// バージョン(開始)
        /// </summary>
        public double VersionS;
        /// <summary>
        /// バージョン(終了)
        /// </summary>
        public double VersionE;

        /// <summary>
        /// Picks the code form for a version: any version above 4.0 returns BeBridgeCode5, so 4.5
        /// and 5.0 both get it, while 4.0 and below get BeBridgeCode4 as a decimal string, e.g.
        /// 1203 gives "1203". The attribute gives the compiled indexer the name BeBridgeCode
        /// instead of the default Item.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("BeBridgeCode")]
        public string this[double version]
        {
            get
            {
                if (4.0 < version)
                {
                    return BeBridgeCode5;
                }
                return BeBridgeCode4.ToString();
            }
        }
    }

    /// <summary>
    /// パーパスリスト.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class CEQPurposeList : List<CEQPurpose>
    {
        /// <summary>
        /// ファイルを読み込む.
        /// </summary>
        /// <param name="path">ファイル名</param>
        /// <returns>成功したらtrue</returns>
        public bool Load(string path)
        {
            // Any load failure, whether a missing file or malformed XML, comes back from the
            // helper as null and ends here with false, leaving the list unchanged.
            XmlDocument doc = Xml.OpenXmlDocument(path);
            if (doc == null)
            {
                return false;
            }

            XmlElement rootElem = doc.DocumentElement;
            if (rootElem == null)
            {
                return false;
            }

            // These names must match the ones in Save, since both methods use the same layout: a
            // root whose PurposeTable children carry Kind, VersionS and VersionE and hold Item
            // children with the remaining attributes.
            string tagPurposeTable = "PurposeTable";
            string tagItem = "Item";
            string attrKind = "Kind";
            string attrSubKind = "SubKind";
            string attrBeBridgeCode4 = "BeBridgeCode4";
            string attrBeBridgeCode5 = "BeBridgeCode5";
            string attrBeBridgeName = "BeBridgeName";
            string attrPurposeType = "PurposeType";
            string attrLayerName = "LayerName";
            string attrVersionS = "VersionS";
            string attrVersionE = "VersionE";

            // <PurposeTable>
            foreach (XmlNode node in rootElem.ChildNodes)
            {
                // Only element children count; text, comment and whitespace nodes are skipped, as
                // are elements under the root with any name other than PurposeTable.
                XmlElement ParentElem = node as XmlElement;
                if (ParentElem == null)
                {
                    continue;
                }

                if (ParentElem.Name == tagPurposeTable)
                {
                    foreach (XmlNode node1 in ParentElem.ChildNodes)
                    {
                        XmlElement elem = node1 as XmlElement;
                        if (elem == null)
                        {
                            continue;
                        }

                        if (elem.Name == tagItem)
                        {
                            // Entries are added in document order, table by table, after any
                            // already in the list, so loading twice holds every row twice.
                            CEQPurpose purpose = new CEQPurpose();

                            // Kind and the version range come from the enclosing table element, so
                            // every Item in one table gets the same three values.
                            purpose.Kind = ParentElem.GetAttribute(attrKind);
                            purpose.VersionS = StringConvert.ToDouble(ParentElem.GetAttribute(attrVersionS));
                            purpose.VersionE = StringConvert.ToDouble(ParentElem.GetAttribute(attrVersionE));

                            // Missing Item attributes come back from GetAttribute as empty
                            // strings, not null; Save treats empty SubKind, BeBridgeName,
                            // PurposeType and LayerName as absent and does not write them.
                            purpose.SubKind = elem.GetAttribute(attrSubKind);
                            purpose.BeBridgeCode4 = StringConvert.ToUInt32(elem.GetAttribute(attrBeBridgeCode4));
                            purpose.BeBridgeCode5 = elem.GetAttribute(attrBeBridgeCode5);
                            purpose.BeBridgeName = elem.GetAttribute(attrBeBridgeName);
                            purpose.PurposeType = elem.GetAttribute(attrPurposeType);
                            purpose.LayerName = elem.GetAttribute(attrLayerName);

                            this.Add(purpose);
                        }
                    }
                }
            }

            // True means the file parsed and had a root element, even if no PurposeTable or Item
            // was found and nothing was added.
            return true;
        }

        /// <summary>
        /// ファイルへ書き込む.
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        /// <returns>成功したらtrue</returns>
        public bool Save(string fileName)
        {
            CEQPurpose purpose;
            XmlElement purposeTableElem = null; // <PurposeTable>
            XmlElement itemElem;

            // The new document already has a root element in the helper's default namespace, and
            // each element created below takes that namespace URI.
            XmlDocument doc = Xml.CreateXmlDocument();
            if (doc == null)
            {
                return false;
            }
            XmlElement rootElem = doc.DocumentElement;
            if (rootElem == null)
            {
                return false;
            }

            // Maps a kind-and-version key to its table element, so entries that share a kind and
            // version range land in one PurposeTable whatever their order in the list.
            Dictionary<string, XmlElement> kindList = new Dictionary<string, XmlElement>();

            string tagPurposeTable = "PurposeTable";
            string tagItem = "Item";
            string attrKind = "Kind";
            string attrSubKind = "SubKind";
            string attrBeBridgeCode4 = "BeBridgeCode4";
            string attrBeBridgeCode5 = "BeBridgeCode5";
            string attrBeBridgeName = "BeBridgeName";
            string attrPurposeType = "PurposeType";
            string attrLayerName = "LayerName";
            string attrVersionS = "VersionS";
            string attrVersionE = "VersionE";

            // <PurposeTable>
            for (int i = 0; i < this.Count; i++)
            {
                purpose = this[i];
                purposeTableElem = null;

                // For example, kind ダクト with versions 4 and 5 gives the key "ダクト|4|5"; any
                // difference in kind, start or end version makes a separate table.
                string key = purpose.Kind + "|" + purpose.VersionS + "|" + purpose.VersionE;

                if (kindList.TryGetValue(key, out purposeTableElem) == false)
                {
                    // A table element is created the first time its key is seen and is appended to
                    // the root at once, so tables appear in the order of their first entry in the
                    // list.
                    purposeTableElem = doc.CreateElement(tagPurposeTable, rootElem.NamespaceURI);
                    if (purposeTableElem == null)
                    {
                        continue;
                    }
                    rootElem.AppendChild(purposeTableElem);

                    purposeTableElem.SetAttribute(attrKind, purpose.Kind);
                    // "#.0" always writes one decimal place and drops a leading zero, so in a
                    // culture that uses a period, 4 becomes "4.0" and 0 becomes ".0".
                    purposeTableElem.SetAttribute(attrVersionS, purpose.VersionS.ToString("#.0"));
                    purposeTableElem.SetAttribute(attrVersionE, purpose.VersionE.ToString("#.0"));

                    kindList[key] = purposeTableElem;
                }

                if (purposeTableElem != null)
                {
                    // Each entry becomes one Item under its table, in list order; BeBridgeCode5 is
                    // written even when it is empty.
                    itemElem = doc.CreateElement(tagItem, purposeTableElem.NamespaceURI);
                    if (itemElem != null)
                    {
                        purposeTableElem.AppendChild(itemElem);

                        itemElem.SetAttribute(attrBeBridgeCode5, purpose.BeBridgeCode5);
                        // The four-digit code is left out only for electric (電気) entries whose
                        // table starts at exactly version 5; every other entry writes it, even
                        // when it is 0.
                        if ((purpose.Kind != "電気") || (purpose.VersionS != 5))
                        {
                            itemElem.SetAttribute(attrBeBridgeCode4, purpose.BeBridgeCode4.ToString());
                        }
                        if (string.IsNullOrEmpty(purpose.SubKind) == false)
                        {
                            itemElem.SetAttribute(attrSubKind, purpose.SubKind);
                        }
                        if (string.IsNullOrEmpty(purpose.BeBridgeName) == false)
                        {
                            itemElem.SetAttribute(attrBeBridgeName, purpose.BeBridgeName);
                        }
                        if (string.IsNullOrEmpty(purpose.PurposeType) == false)
                        {
                            itemElem.SetAttribute(attrPurposeType, purpose.PurposeType);
                        }
                        if (string.IsNullOrEmpty(purpose.LayerName) == false)
                        {
                            itemElem.SetAttribute(attrLayerName, purpose.LayerName);
                        }
                    }
                }
            }

            // Exceptions from writing the file are not caught here, so a failed write throws
            // instead of returning false.
            doc.Save(fileName);
            return true;
        }

        /// <summary>
        /// 系統/レイヤー名を置き換える.
        /// </summary>
        /// <param name="words">英（日）ワードセット</param>
        /// <returns>見つからない系統/レイヤー名</returns>
        public System.Collections.Specialized.StringCollection Translation(Dictionary<string, string> words) {
            // A null dictionary returns null and leaves every entry untouched, unlike an empty
            // dictionary, which marks every non-empty name as missing.
            if (words == null) {
                return null;
            }

            // Collects each source string that had no translation, once, in order of first
            // occurrence across all three fields.
            System.Collections.Specialized.StringCollection list = new System.Collections.Specialized.StringCollection();

            for (int i = 0; i < this.Count; i++) {
                // Entries are class instances, so the assignments below change the stored entries
                // in place.
                var item = this[i];
                string layerKey = null;
                string newString = null;

                // 系統翻訳
                if (string.IsNullOrEmpty(item.SubKind) == false) {
                    newString = null;
                    if (words.TryGetValue(item.SubKind, out newString) == false) {
                        if (list.Contains(item.SubKind) == false) {
                            list.Add(item.SubKind);
                        }
                        // An untranslated value is wrapped in "++" markers, e.g. "Supply" becomes
                        // "++Supply++", while the unwrapped original goes into the returned list.
                        newString = "++" + item.SubKind + "++";
                    }
                    item.SubKind = newString;
                }

                // BeBridge名称翻訳
                if (string.IsNullOrEmpty(item.BeBridgeName) == false) {
                    layerKey = null;
                    // BeBridgeName and LayerName go through the same lookup as SubKind, with one
                    // dictionary and one missing list, so a string missing in two fields is listed
                    // once.
                    if (words.TryGetValue(item.BeBridgeName, out layerKey) == false) {
                        if (list.Contains(item.BeBridgeName) == false) {
                            list.Add(item.BeBridgeName);
                        }
                        layerKey = "++" + item.BeBridgeName + "++";
                    }
                    item.BeBridgeName = layerKey;
                }

                // レイヤー名翻訳
                if (string.IsNullOrEmpty(item.LayerName) == false) {
                    layerKey = null;
                    if (words.TryGetValue(item.LayerName, out layerKey) == false) {
                        if (list.Contains(item.LayerName) == false) {
                            list.Add(item.LayerName);
                        }
                        layerKey = "++" + item.LayerName + "++";
                    }
                    item.LayerName = layerKey;
                }
            }
            return list;
        }

        /// <summary>
        /// BeBridgeコード(4桁→3桁) .
        /// </summary>
        /// <param name="kind">種別</param>
        /// <param name="code4">BeBridgeコード(4桁)</param>
        /// <returns>正規のBeBridgeコード(3桁)</returns>
        public string GetBeBridgeCode5(string kind, uint code4) {
            // Starts from a fallback per kind that matches the version-5 results of
            // GetDuctDefaultCode, GetPipeDefaultCode and GetElectricDefaultCode; any other kind,
            // including 消火, falls back to an empty string.
            string code = "";

            if (kind == "ダクト") {
                code = "0";
            } else if (kind == "配管") {
                code = "A00";
            } else if (kind == "電気") {
                code = "A0";
            }
            foreach (var purpose in this) {
                // Only rows whose version range ends below 5.0 are searched, so a row ending at
                // exactly 5.0 never matches; the first row matching both kind and four-digit code
                // wins, so list order decides among duplicates.
                if (purpose.VersionE < 5.0) {
                    if ((purpose.Kind == kind) && (purpose.BeBridgeCode4 == code4)) {
                        code = purpose.BeBridgeCode5;
                        break;
                    }
                }
            }
            return code;
        }

        /// <summary>
        /// BeBridgeコード(3桁→4桁) .
        /// </summary>
        /// <param name="kind">種別</param>
        /// <param name="code5">BeBridgeコード(3桁)</param>
        /// <returns>正規のBeBridgeコード(4桁)</returns>
        public uint GetBeBridgeCode4(string kind, string code5) {
            // 0 is returned when no row matches, so a caller cannot tell a missing code from a
            // stored 0.
            uint code = 0;
            foreach (var purpose in this) {
                // Only rows starting at version 5.0 or later are searched, the counterpart of
                // GetBeBridgeCode5 searching rows that end below 5.0; code5 is compared ordinally
                // and case-sensitively, and the first match wins.
                if (5.0 <= purpose.VersionS) {    // バージョン5以降
                    if ((purpose.Kind == kind) && (purpose.BeBridgeCode5 == code5)) {
                        code = purpose.BeBridgeCode4;
                        break;
                    }
                }
            }
            return code;
        }

        /// <summary>
        /// 配管の初期値のコードを得る（水道等あればそれを入れておく）.
        /// </summary>
        /// <param name="version">バージョン</param>
        /// <returns>コード</returns>
        public static string GetPipeDefaultCode(double version) {
            // The threshold is 5.0 inclusive, unlike the indexer's strict 4.0, so a version of 4.5
            // gets the pre-5 default here yet selects BeBridgeCode5 in the indexer.
            if (5.0 <= version) {	// バージョン5以降
                return "A00";
            } else {
                return "0";
            }
        }
        /// <summary>
        /// ダクトの初期値のコードを得る（空調系があればそれを入れておく）.
        /// </summary>
        /// <param name="version">バージョン</param>
        /// <returns>コード</returns>
        public static string GetDuctDefaultCode(double version) {
            // Both branches return the same value, so the duct default does not depend on the
            // version.
            if (5.0 <= version) {	// バージョン5以降
                return "0";
            } else {
                return "0";
            }
        }
        /// <summary>
        /// 電気の初期値のコードを得る（一般または動力にしておきたい）.
        /// </summary>
        /// <param name="version">バージョン</param>
        /// <returns>コード</returns>
        public static string GetElectricDefaultCode(double version) {
            // As with the duct default, the version does not change the result.
            if (5.0 <= version) {	// バージョン5以降
                return "A0";
            } else {
                return "A0";
            }
        }
        /// <summary>
        /// 消火の初期値のコードを得る（一般またはスプリンクラー）.
        /// </summary>
        /// <param name="version">バージョン</param>
        /// <returns>コード</returns>
        public static string GetSprinklerDefaultCode(double version) {
            // From version 5.0 on the fire-fighting default differs from the pipe default; below
            // 5.0 both return the same code.
            if (5.0 <= version) {	// バージョン5以降
                return "D00";
            } else {
                return "0";
            }
        }
    }
}
