/*
 * Keeps a map from part ID strings to a processing-degree ratio, and stores per-language display
 * flags in the same map as keys made of "Contains" plus the language name with a value of 0. The
 * string indexer reads and writes ratios and treats 0 as "no entry"; the language indexer adds or
 * removes the flag keys. Copy merges another instance language by language, and Clone is built on
 * it. Save/Load store the map as Item elements in XML, and Write/Read store it as a count followed
 * by key/value pairs in a binary stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// 加工度合いデータベース設定クラス
    /// </summary>
    [Serializable]
    public class FablicateDBSettings
    {
        /// <summary>
        /// 加工度合いデータベース設定クラス
        /// </summary>
        public FablicateDBSettings()
        {
            // Every instance gets its own dictionary, so Copy and Clone never share storage
            // between instances.
            allDBs = new Dictionary<string, double>();
        }

        /// <summary>
        /// 加工度合い比率の取得
        /// </summary>
        /// <param name="partsFullID">DB管理ID</param>
        public double this[string partsFullID]
        {
            get
            {
                // A missing ID reads as 0, so an unknown part and a part whose ratio is 0 look the
                // same to callers.
                var value = 0.0;
                if (allDBs.TryGetValue(partsFullID, out value))
                    return value;
                return 0;
            }
            set
            {
                // Setting 0 removes the entry instead of storing it, so the map only holds nonzero
                // ratios besides the flag keys, which keeps Save and Write output small.
                if (value == 0)
                {
                    if (allDBs.ContainsKey(partsFullID))
                        allDBs.Remove(partsFullID);
                }
                else
                    allDBs[partsFullID] = value;
            }
        }

        /// <summary>
        /// 各言語のパーツリスト表示の有効性
        /// </summary>
        // インデクサと同じ（DB[partsFullID]、LanguageFlag[language] の形の呼び出し用）
        public double get_DB(string partsFullID) { return this[partsFullID]; }
        public double GetDB(string partsFullID) { return this[partsFullID]; }
        public void set_DB(string partsFullID, double value) { this[partsFullID] = value; }
        public bool get_LanguageFlag(SpotPartsTreeLanguage language) { return this[language]; }
        public void set_LanguageFlag(SpotPartsTreeLanguage language, bool value) { this[language] = value; }

        public bool this[SpotPartsTreeLanguage language]
        {
            // The flag key uses the enum member's name, e.g. "ContainsJP" for
            // SpotPartsTreeLanguage.JP; only the key's presence matters.
            get{return allDBs.ContainsKey("Contains" + language);}
            set
            {
                var key = "Contains" + language;
                // The value 0 is written straight into the dictionary; going through the string
                // indexer would delete it again.
                if (value)
                    allDBs[key] = 0;
                else
                    allDBs.Remove(key);
            }
        }            

        /// <summary>
        /// 加工度合いDBが存在するのか
        /// </summary>
        /// <param name="partsFullID">DB管理ID</param>
        public bool ContainsDB(string partsFullID) => allDBs.ContainsKey(partsFullID);

        /// <summary>
        /// 設定のコピー
        /// </summary>
        /// <param name="source">コピー元</param>
        /// <param name="allCopy">全ての言語のパーツに対して有効か？</param>
        public void Copy(FablicateDBSettings source, bool allCopy)
        {
            // A null source simply empties this instance.
            if (source == null)
                allDBs.Clear();
            else
            {
                // When allCopy is true, all three languages are forced on; otherwise each language
                // follows the source's own flag.
                var jap = allCopy || source[SpotPartsTreeLanguage.JP];
                var chi = allCopy || source[SpotPartsTreeLanguage.CN];
                var eng = allCopy || source[SpotPartsTreeLanguage.EN];
                // With every language selected, the target is emptied, and the loop below copies
                // the whole source, flags included.
                if (jap && chi && eng)
                    allDBs.Clear();
                else
                {
                    // If the source sets no flag, languages are inferred from the source's part
                    // keys through PartsID, stopping once all three are found. Example: if every
                    // source part is CN, only chi becomes true, and JP and EN parts in this
                    // instance survive.
                    if (!jap && !chi && !eng)
                    {
                        foreach (var p in source.allDBs.Keys)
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
                        // A source with no recognizable part language falls back to JP alone.
                        if (!jap && !chi && !eng)
                            jap = true;
                    }

                    // Keys are collected first, because removing from a Dictionary while
                    // enumerating its Keys throws InvalidOperationException.
                    var removes = new List<string>();
                    foreach (var p in allDBs.Keys)
                    {
                        // All flag keys of the target are dropped, so after the copy its flags are
                        // exactly those of the source.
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
                        allDBs.Remove(r);
                }

                // Source flag keys are always copied. Part keys are copied only when their
                // language is selected; parts of other languages leave valid false and are
                // skipped.
                foreach (var p in source.allDBs.Keys)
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
                    allDBs[p] = source.allDBs[p];
                }
            }
        }

        /// <summary>
        /// 設定のコピー
        /// </summary>
        /// <param name="source">コピー元</param>
        public void Copy(FablicateDBSettings source) => Copy(source, true);

        /// <summary>
        /// 設定のクローン
        /// </summary>
        public FablicateDBSettings Clone()
        {
            // Copy here runs with allCopy true, which clears the new instance and copies every
            // entry into its own dictionary.
            var result = new FablicateDBSettings();
            result.Copy(this);
            return result;
        }

        /// <summary>
        /// 全データのクリア
        /// </summary>
        public void Clear() => allDBs.Clear();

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

            if (allDBs.Count > 0)
            {
                foreach (var id in allDBs.Keys)
                {
                    // Each entry becomes one Item, with the key as GUID and the ratio as DB; flag
                    // keys are written too, with DB 0.
                    var element = doc.CreateElement("Item", parent.NamespaceURI);
                    if (element != null)
                    {
                        parent.AppendChild(element);
                        element.SetAttribute("GUID", id);
                        var db = allDBs[id];
                        element.SetAttribute("DB", db.ToString());
                    }
                }
            }
            // No exception is caught here, so a failing save throws rather than returning false.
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
            // The map is cleared before the file is opened, so a failed load leaves the instance
            // empty.
            allDBs.Clear();
            var doc = Xml.OpenXmlDocument(filename);
            if (doc == null)
                return false;
            var parent = doc.DocumentElement;
            if (parent == null)
                return false;

            foreach (var child in parent.ChildNodes)
            {
                var element = child as XmlElement;
                if (element != null)
                {
                    // Only Item elements are read, and a repeated GUID keeps its last value.
                    // Values go straight into the dictionary, which is how the flag keys with 0
                    // come back.
                    if (element.Name == "Item")
                        allDBs[element.GetAttribute("GUID")] = StringConvert.ToDouble(element.GetAttribute("DB"));
                }
            }
            return true;
        }

        /// <summary>
        /// ストリームから設定を復元
        /// </summary>
        /// <param name="stream">ストリーム</param>
        public void Read(Stream stream)
        {
            allDBs.Clear();
            // The layout is an Int32 count, then for each entry a length-prefixed string and a
            // double, matching Write. A count of 0 or less reads nothing further.
            var reader = new BinaryReader(stream);
            var count = reader.ReadInt32();
            if (count > 0)
            {
                var sum = count;
                while (sum-- > 0)
                {
                    var id = reader.ReadString();
                    allDBs[id] = reader.ReadDouble();
                }
            }
        }

        /// <summary>
        /// ストリームに設定を書き込む
        /// </summary>
        /// <param name="stream">ストリーム</param>
        public void Write(Stream stream)
        {
            // The writer is flushed but not disposed, so the caller's stream stays open.
            var writer = new BinaryWriter(stream);
            var count = allDBs.Count;
            writer.Write(count);
            foreach (var p in allDBs.Keys)
            {
                writer.Write(p);
                writer.Write(allDBs[p]);
            }
            writer.Flush();
        }

        /// <summary>
        /// 加工度合い比率
        /// </summary>
        private Dictionary<string, double> allDBs;
    }
}
