/*
 * Keeps processing ratios per weld type as a list of dictionaries, one for each of the first seven
 * WeldType values, each mapping part ID strings to a nonzero ratio. The per-language display flags
 * live only in the first dictionary, as keys of "Contains" plus the language name. The indexers
 * read and write ratios with range checks and treat 0 as absent. Copy merges another instance
 * language by language across every dictionary, and Clone is built on it. Save/Load and Write/Read
 * persist all dictionaries to XML or a binary stream. When the input lacks a version marker or
 * holds fewer than seven types, both loaders fill the WedgeSocket dictionary from Butt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// 内部溶接一体化データベース設定クラス
    /// </summary>
    [Serializable]
    public class WeldDBSettings
    {
        /// <summary>
        /// 内面溶接の数
        /// </summary>
        public const int WeldTypeCount = 7;

        /// <summary>
        /// 内部溶接一体化データベース設定クラス
        /// </summary>
        public WeldDBSettings()
        {
            // One dictionary per index, with (int)WeldType from Butt (0) to WedgeSocket (6). Load,
            // Read and the flag indexer index into the list directly, so it must keep at least
            // these seven entries.
            allWelds = new List<Dictionary<string, double>>();
            for (var i = 0; i < WeldTypeCount; i++)
                allWelds.Add(new Dictionary<string, double>());
        }

        /// <summary>
        /// 溶接率取得
        /// </summary>
        /// <param name="weldType">溶接タイプ</param>
        /// <param name="partsFullID">DB管理ID</param>
        // インデクサと同じ（WeldDB[...]、LanguageFlag[language] の形の呼び出し用）
        public double get_WeldDB(WeldType weldType, string partsFullID) { return this[weldType, partsFullID]; }
        public void set_WeldDB(WeldType weldType, string partsFullID, double value) { this[weldType, partsFullID] = value; }
        public bool get_LanguageFlag(SpotPartsTreeLanguage language) { return this[language]; }
        public void set_LanguageFlag(SpotPartsTreeLanguage language, bool value) { this[language] = value; }

        /// <summary>
        /// The enum is cast to its number. Members valued 7 to 13 fall outside the list, so for
        /// them the getter returns 0 and the setter does nothing.
        /// </summary>
        public double this[WeldType weldType, string partsFullID]
        {
            get { return this[(int) weldType, partsFullID]; }
            set { this[(int) weldType, partsFullID] = value; }
        }

        /// <summary>
        /// 溶接率取得
        /// </summary>
        /// <param name="weldTypeNo">溶接タイプ番号</param>
        /// <param name="partsFullID">DB管理ID</param>
        public double this[int weldTypeNo, string partsFullID]
        {
            get
            {
                // An index that is negative or not below Count reads as 0 instead of throwing.
                if (weldTypeNo >= 0 && weldTypeNo < allWelds.Count)
                {
                    var value = 0.0;
                    if (allWelds[weldTypeNo].TryGetValue(partsFullID, out value))
                        return value;
                    return 0;
                }

                return 0;
            }
            set
            {
                if (weldTypeNo >= 0 && weldTypeNo < allWelds.Count)
                {
                    // Zero removes the entry, so the dictionaries only hold nonzero ratios besides
                    // the flag keys.
                    if (value == 0)
                    {
                        if (allWelds[weldTypeNo].ContainsKey(partsFullID))
                            allWelds[weldTypeNo].Remove(partsFullID);
                    }
                    else
                        allWelds[weldTypeNo][partsFullID] = value;
                }
            }
        }

        /// <summary>
        /// 各言語のパーツリスト表示の有効性
        /// </summary>
        public bool this[SpotPartsTreeLanguage language]
        {
            // Flags live only in dictionary 0 (Butt), under keys such as "ContainsEN" with value
            // 0. Reading this[0, "ContainsEN"] therefore still returns 0.
            get { return allWelds[0].ContainsKey("Contains" + language); }
            set
            {
                var key = "Contains" + language;
                if (value)
                    allWelds[0][key] = 0;
                else
                    allWelds[0].Remove(key);
            }
        }
        
        /// <summary>
        /// 溶接DBが存在するのか
        /// </summary>
        /// <param name="weldType">溶接タイプ</param>
        /// <param name="partsFullID">DB管理ID</param>
        public bool ContainsWeld(WeldType weldType, string partsFullID) => allWelds[(int) weldType].ContainsKey(partsFullID);

        /// <summary>
        /// 溶接DBが存在するのか
        /// </summary>
        /// <param name="weldTypeNo">溶接タイプ番号</param>
        /// <param name="partsFullID">DB管理ID</param>
        public bool ContainsWeld(int weldTypeNo, string partsFullID) => allWelds[weldTypeNo].ContainsKey(partsFullID);
        
        /// <summary>
        /// 設定のコピー
        /// </summary>
        /// <param name="source">コピー元</param>
        /// <param name="allCopy">全ての言語のパーツに対して有効か？</param>
        public void Copy(WeldDBSettings source, bool allCopy)
        {
            // Clear empties each dictionary but keeps all of them in the list.
            if (source == null)
                Clear();
            else
            {
                // When allCopy is true, all three languages are forced on; otherwise each one
                // follows the source's flag key in its dictionary 0.
                var jap = allCopy || source[SpotPartsTreeLanguage.JP];
                var chi = allCopy || source[SpotPartsTreeLanguage.CN];
                var eng = allCopy || source[SpotPartsTreeLanguage.EN];
                if (jap && chi && eng)
                    Clear();
                else
                {
                    if (!jap && !chi && !eng)
                    {
                        // Languages are inferred from the part keys of every source dictionary.
                        // The inner break leaves only the current dictionary, but once all three
                        // are true the remaining passes change nothing.
                        for (var i = 0; i < source.allWelds.Count; i++)
                        {
                            foreach (var p in source.allWelds[i].Keys)
                            {
                                switch (new PartsID(p).GetPartsLanguage())
                                {
                                    case SpotPartsTreeLanguage.JP: jap = true; break;
                                    case SpotPartsTreeLanguage.CN: chi = true; break;
                                    case SpotPartsTreeLanguage.EN: eng = true; break;
                                }

                                if (jap && chi && eng)
                                    break;
                            }
                        }
                        // Falls back to JP when no source key yields a known language.
                        if (!jap && !chi && !eng)
                            jap = true;
                    }

                    // In every target dictionary, all flag keys and the parts of selected
                    // languages are dropped. The removal list is built per dictionary because
                    // removing while enumerating Keys throws.
                    for (var i = 0; i < allWelds.Count; i++)
                    {
                        var removes = new List<string>();
                        foreach (var p in allWelds[i].Keys)
                        {
                            if (p.StartsWith("Contains"))
                                removes.Add(p);
                            else
                            {
                                switch (new PartsID(p).GetPartsLanguage())
                                {
                                    case SpotPartsTreeLanguage.JP: if (jap) removes.Add(p); break;
                                    case SpotPartsTreeLanguage.CN: if (chi) removes.Add(p); break;
                                    case SpotPartsTreeLanguage.EN: if (eng) removes.Add(p); break;
                                }
                            }
                        }
                        foreach (var r in removes)
                            allWelds[i].Remove(r);
                    }
                }
                // Grows the target to the source's length so index i below is valid; instances
                // built by the constructor both hold seven already.
                while (allWelds.Count < source.allWelds.Count)
                    allWelds.Add(new Dictionary<string, double>());
                // Flag keys are always copied; part keys only when their language is selected.
                // Example: with allCopy false and a source that only has ContainsEN, eng is true.
                // EN parts in every type are replaced by the source's, JP and CN parts stay, and
                // the target's flags become the source's.
                for (var i = 0; i < source.allWelds.Count; i++)
                {
                    foreach (var p in source.allWelds[i].Keys)
                    {
                        if (!p.StartsWith("Contains"))
                        {
                            var valid = false;
                            switch (new PartsID(p).GetPartsLanguage())
                            {
                                case SpotPartsTreeLanguage.JP: valid = jap; break;
                                case SpotPartsTreeLanguage.CN: valid = chi; break;
                                case SpotPartsTreeLanguage.EN: valid = eng; break;
                            }
                            if (!valid)
                                continue;
                        }
                        allWelds[i][p] = source.allWelds[i][p];
                    }
                }
            }
        }

        /// <summary>
        /// 設定のコピー
        /// </summary>
        /// <param name="source">コピー元</param>
        public void Copy(WeldDBSettings source) => Copy(source, true);

        /// <summary>
        /// 設定のクローン
        /// </summary>
        public WeldDBSettings Clone()
        {
            // Copy runs with allCopy true, so the clone gets a full copy of every dictionary,
            // flags included, in storage of its own.
            var result = new WeldDBSettings();
            result.Copy(this);
            return result;
        }

        /// <summary>
        /// 全データのクリア
        /// </summary>
        public void Clear()
        {
            foreach (var welds in allWelds)
                welds.Clear();
        }
        
        /// <summary>
        /// 設定をxmlファイルに保存
        /// </summary>
        /// <param name="filename">xmlファイル名</param>
        /// <returns>正否</returns>
        public bool Save(string filename)
        {
            // If the helper yields no document or no root element, the method returns false
            // without writing a file.
            var doc = Xml.CreateXmlDocument();
            if (doc == null)
                return false;
            var parent = doc.DocumentElement;
            if (parent == null)
                return false;
            XmlElement element;

            // The Version "2.0" element is what Load checks; a file without it is read as version
            // 1.0.
            element = doc.CreateElement("Version", parent.NamespaceURI);
            if (element != null)
            {
                parent.AppendChild(element);
                element.InnerText = "2.0";
            }

            // One WeldDBs element per non-empty dictionary, with its index as the WeldType
            // attribute. Empty types are omitted and stay empty on Load, and the flag keys in
            // dictionary 0 are written as Weld entries with DB 0.
            for (var i = 0; i < allWelds.Count; i++)
            {
                if (allWelds[i].Count > 0)
                {
                    element = doc.CreateElement("WeldDBs", parent.NamespaceURI);
                    if (element != null)
                    {
                        parent.AppendChild(element);
                        element.SetAttribute("WeldType", i.ToString());
                        foreach (var id in allWelds[i].Keys)
                        {
                            var e = doc.CreateElement("Weld", parent.NamespaceURI);
                            if (e != null)
                            {
                                element.AppendChild(e);
                                e.SetAttribute("GUID", id);
                                var db = allWelds[i][id];
                                e.SetAttribute("DB", db.ToString());
                            }
                        }
                    }
                }
            }
            doc.Save(filename);
            return true;
        }

        /// <summary>
        /// xmlファイルから設定を復元
        /// </summary>
        /// <param name="filename">xmlファイル名</param>
        /// <returns>正否</returns>
        public bool Load(string filename)
        {
            // Clearing first means a failed load leaves every dictionary empty.
            Clear();
            var doc = Xml.OpenXmlDocument(filename);
            if (doc == null)
                return false;
            var parent = doc.DocumentElement;
            if (parent == null)
                return false;

            // The default of 1.0 makes a file without a Version element take the older-layout path
            // below.
            var version = 1.0;
            foreach (var child in parent.ChildNodes)
            {
                var element = child as XmlElement;
                if (element != null)
                {
                    if (element.Name == "WeldDBs")
                    {
                        // WeldType is the dictionary index; values of WeldTypeCount or more are
                        // skipped. Each child's GUID and DB go into that dictionary, and a
                        // repeated GUID keeps its last value.
                        var type = StringConvert.ToInt32(element.GetAttribute("WeldType"));
                        if (type >= WeldTypeCount)
                            continue;
                        foreach (var c in element.ChildNodes)
                        {
                            XmlElement e = c as XmlElement;
                            allWelds[type][e.GetAttribute("GUID")] = StringConvert.ToDouble(e.GetAttribute("DB"));
                        }
                    }
                    else if (element.Name == "Version")
                        version = StringConvert.ToDouble(element.InnerText);
                }
            }

            // The Version element is only evaluated after the loop, so its position in the file
            // does not matter. Below version 2, every Butt entry, flag keys included, is copied
            // into WedgeSocket, overwriting equal keys. Example: a file holding only WeldType 0
            // with part A = 0.5 loads as A = 0.5 in both Butt and WedgeSocket.
            var jap = allWelds[(int) WeldType.Butt];
            var eng = allWelds[(int) WeldType.WedgeSocket];
            if (version < 2 && jap.Count > 0)
            {
                foreach (var p in jap.Keys)
                    eng[p] = jap[p];
            }
            
            return true;
        }

        /// <summary>
        /// ストリームから設定を復元
        /// </summary>
        /// <param name="stream">ストリーム</param>
        public void Read(Stream stream)
        {
            Clear();
            // The layout is an Int32 list count, then for each list an Int32 entry count and pairs
            // of a string and a double, matching Write.
            var reader = new BinaryReader(stream);
            var count = reader.ReadInt32();
            if (count > 0)
            {
                // Reads min(count, 7) lists. With count = 6, lists 0 to 5 are read and the loop
                // stops after i = 5.
                for (var i = 0; i < WeldTypeCount; i++)
                {
                    var nums = reader.ReadInt32();
                    if (nums > 0)
                    {
                        var sum = nums;
                        while (sum-- > 0)
                        {
                            var id = reader.ReadString();
                            allWelds[i][id] = reader.ReadDouble();
                        }
                    }
                    // Stops once the stream's list count is used up, so extra lists past seven are
                    // never read.
                    if (i + 1 >= count)
                        break;
                }
            }

            var jap = allWelds[(int)WeldType.Butt];
            var eng = allWelds[(int)WeldType.WedgeSocket];
            // A stream with fewer than seven lists has no WedgeSocket data, so that dictionary is
            // filled from Butt. With count 0 or less nothing was read, Butt is empty, and nothing
            // is copied.
            if (count < WeldTypeCount && jap.Count > 0)
            {
                foreach (var p in jap.Keys)
                    eng[p] = jap[p];
            }
        }

        /// <summary>
        /// ストリームに設定を書き込む
        /// </summary>
        /// <param name="stream">ストリーム</param>
        public void Write(Stream stream)
        {
            var writer = new BinaryWriter(stream);
            // Instances built by the constructor write 7 here, so reading the stream back never
            // triggers the Butt-to-WedgeSocket copy.
            var count = allWelds.Count;
            writer.Write(count);
            foreach (var welds in allWelds)
            {
                writer.Write(welds.Count);
                foreach (var p in welds.Keys)
                {
                    writer.Write(p);
                    writer.Write(welds[p]);
                }
            }
            // The writer is flushed but not disposed, so the caller's stream stays open.
            writer.Flush();
        }

        /// <summary>
        /// 溶接のタイプ
        /// </summary>
        public enum WeldType
        {
            /// <summary>
            /// つきあわせ
            /// </summary>
            Butt,

            /// <summary>
            /// フランジ或いは異材継ぎのつきあわせ
            /// </summary>
            Flange,

            /// <summary>
            /// 分岐管
            /// </summary>
            Boss,

            /// <summary>
            /// サドル
            /// </summary>
            Saddle,

            /// <summary>
            /// 丸環補強
            /// </summary>
            HousingRing,

            /// <summary>
            /// 長環補強
            /// </summary>
            HousingShoulder,

            /// <summary>
            /// 楔ソケット
            /// </summary>
            WedgeSocket
            ,
            // 呼び出し側が使う項目
            サドル溶接 = 7,
            ハウジング_ショルダー型 = 8,
            ハウジング_リング型 = 9,
            フランジ溶接 = 10,
            ボス溶接 = 11,
            楔止め板 = 12,
            突合せ溶接 = 13,
        }

        /// <summary>
        /// 溶接タイプごとの溶接の比率
        /// </summary>
        private List<Dictionary<string, double>> allWelds;
    }
}
