/*
 * Stores per-part weights keyed by part or folder ID strings: plain maps for pipes, joints,
 * valves, ducts and electrical parts, plus size-to-weight tables and oversize weights for duct and
 * electrical IDs that allow custom sizes. The setters, Load and the two binary readers fill the
 * maps. GetWeight sends a lookup to the map that holds the path, and the duct and electric getters
 * take the first table size at or above the requested size, then the oversize weight, then the
 * caller's default. Save and the binary writers persist the same maps. Copy merges another
 * instance per language, using flags kept as marker keys in the pipe map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// 重量設定クラス
    /// </summary>
    public class WeightSettings
    {
        #region フィールド

        /// <summary>
        /// 継手部品の重量辞書
        /// </summary>
        private Dictionary<string, double> joints;

        /// <summary>
        /// パイプ部品の重量辞書
        /// </summary>
        private Dictionary<string, double> pipes;

        /// <summary>
        /// バルブ部品の重量辞書
        /// </summary>
        private Dictionary<string, double> valves;

        /// <summary>
        /// ダクト部品の重量辞書
        /// </summary>
        private Dictionary<string, double> ducts;

        /// <summary>
        /// 電気部品の重量辞書
        /// </summary>
        private Dictionary<string, double> electrics;

        /// <summary>
        /// カスタムサイズダクト部品の重量辞書
        /// </summary>
        private Dictionary<string, Dictionary<double, double>> customSizeDucts;

        /// <summary>
        /// カスタムサイズ電気部品の重量辞書
        /// </summary>
        private Dictionary<string, Dictionary<double, double>> customSizeElectrics;

        /// <summary>
        /// カスタムオーバーサイズダクト部品の重量辞書
        /// </summary>
        private Dictionary<string, double> customOverSizeDucts;

        /// <summary>
        /// カスタムオーバーサイズ部品の重量辞書
        /// </summary>
        private Dictionary<string, double> customOverSizeElectrics;

        #endregion フィールド

        #region 公開メソッド・プロパティ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WeightSettings()
        {
            // 辞書作成
            joints          = new Dictionary<string, double>();
            // Besides pipe weights, this map holds the language flags set through the LanguageFlag
            // indexer. Each flag is a key made of "Contains" plus the language name, stored with
            // weight 0, so Save, WritePipeJointValve, Copy and Clone carry the flags along with
            // the ordinary pipe entries.
            pipes           = new Dictionary<string, double>();
            valves          = new Dictionary<string, double>();
            ducts           = new Dictionary<string, double>();
            electrics       = new Dictionary<string, double>();
            // Each custom-size map sends a folder ID to a size-to-weight table. The setters fill
            // these tables in ascending size order because GetDuctWeight and GetElectricWeight
            // scan the keys in enumeration order and take the first size that fits.
            customSizeDucts = new Dictionary<string, Dictionary<double, double>>();
            customSizeElectrics = new Dictionary<string, Dictionary<double, double>>();
            // The oversize maps hold the weight returned when a requested size is larger than
            // every size in the folder's table, or when the folder has no table at all.
            customOverSizeDucts = new Dictionary<string, double>();
            customOverSizeElectrics = new Dictionary<string, double>();
        }

        /// <summary>
        /// 継手部品の重量セット
        /// </summary>
        /// <param name="path">フォルダフルID</param>
        /// <param name="value">対象部品の重量</param>
        public void set_Joint(string path, double value)
        {
            // Adds or overwrites the weight for this ID without checking the key or value. A
            // weight of 0 is stored as given, but GetJointWeight treats a near-zero weight as
            // unset and returns the caller's default instead.
            joints[path] = value;
        }

        /// <summary>
        /// パイプ部品の重量セット
        /// </summary>
        /// <param name="path">フォルダフルID</param>
        /// <param name="value">対象部品の重量</param>
        public void set_Pipe(string path, double value)
        {
            // Same add-or-overwrite rule as set_Joint. A key that starts with "Contains" lands in
            // the same map as the language flags, so the LanguageFlag indexer and Copy treat it as
            // a flag key.
            pipes[path] = value;
        }

        /// <summary>
        /// バルブ部品の重量セット
        /// </summary>
        /// <param name="path">フォルダフルID</param>
        /// <param name="value">対象部品の重量</param>
        public void set_Valve(string path, double value)
        {
            // Valve weights follow the same zero-means-unset rule when read back through
            // GetValveWeight.
            valves[path] = value;
        }

        /// <summary>
        /// ダクト部品の重量セット
        /// </summary>
        /// <param name="path">フォルダフルID</param>
        /// <param name="value">対象部品の重量</param>
        public void set_Duct(string path, double value)
        {
            // Plain duct weights are consulted by GetDuctWeight only when EnabledCustomSize
            // rejects the ID. For custom-size duct IDs a value set here is ignored by lookups,
            // though Save, WriteDuctElectric and Copy still carry it.
            ducts[path] = value;
        }

        /// <summary>
        /// 電気部品の重量セット
        /// </summary>
        /// <param name="path">フォルダフルID</param>
        /// <param name="value">対象部品の重量</param>
        public void set_Electric(string path, double value)
        {
            // Plain electrical weights are used by GetElectricWeight only for IDs that
            // EnabledCustomSize rejects, as with set_Duct.
            electrics[path] = value;
        }

        /// <summary>
        /// カスタムサイズダクト部品の重量セット
        /// </summary>
        /// <param name="folderID">登録フォルダ</param>
        /// <param name="items">登録アイテムサイズ、重量</param>
        public void set_CustomSizeDucts(string folderID, Dictionary<double, double> items)
        {
            // A null or empty folder ID, or a null table, is ignored without any signal to the
            // caller. Otherwise the caller's table is copied into a new dictionary with its keys
            // inserted in ascending order. Later changes to the caller's dictionary therefore do
            // not reach this instance, and the threshold scan in GetDuctWeight sees the sizes
            // smallest first.
            if (!string.IsNullOrEmpty(folderID) && items != null)
            {
                Dictionary<double, double> value = new Dictionary<double, double>();
                List<double> keys = new List<double>(items.Keys);
                // Example: items {300:9, 100:5} give keys [100, 300], so the stored table
                // enumerates 100 and then 300. This relies on the new dictionary yielding its
                // entries in insertion order, since nothing is ever removed from it here.
                keys.Sort();
                for (int index = 0; index < keys.Count; ++index)
                {
                    value[keys[index]] = items[keys[index]];
                }

                // This replaces the folder's whole table, so sizes from an earlier table are
                // dropped. The folder's oversize weight lives in a separate map and is left as it
                // was.
                customSizeDucts[folderID] = value;
            }
        }

        /// <summary>
        /// カスタムサイズ電気部品の重量セット
        /// </summary>
        /// <param name="folderID">登録フォルダ</param>
        /// <param name="items">登録アイテムサイズ、重量</param>
        public void set_CustomSizeElectrics(string folderID, Dictionary<double, double> items)
        {
            // Same as set_CustomSizeDucts, but for the electrical custom-size map. A null or empty
            // ID or a null table is ignored, and the caller's table is copied in ascending key
            // order, replacing any earlier table for the folder.
            if (!string.IsNullOrEmpty(folderID) && items != null)
            {
                Dictionary<double, double> value = new Dictionary<double, double>();
                List<double> keys = new List<double>(items.Keys);
                keys.Sort();
                for (int index = 0; index < keys.Count; ++index)
                {
                    value[keys[index]] = items[keys[index]];
                }

                customSizeElectrics[folderID] = value;
            }
        }

        /// <summary>
        /// カスタムサイズダクト部品の重量セット
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <param name="customSize">カスタムサイズ</param>
        /// <param name="weight">重量</param>
        public void set_CustomSizeDuct(string folderPath, double customSize, double weight)
        {
            Dictionary<double, double> item = null;
            // Adds or replaces one size in a folder's table. A null or empty path, or a size that
            // Calc.IsNearZero treats as zero, is ignored. Negative sizes and any weight, including
            // 0, are accepted. A near-zero weight stored here makes GetDuctWeight return the
            // default for that size bucket. Keys are matched exactly, so a size that differs from
            // a stored one only by rounding becomes a separate row, while ContainsCustomSizeDuct
            // and RemoveCustomSizeDuct compare with Calc.IsNearValue.
            if (!string.IsNullOrEmpty(folderPath) && !Calc.IsNearZero(customSize))
            {
                item = null;
                // An existing table is edited in place first. A new key added this way can
                // enumerate after larger keys, which is why the table is rebuilt in sorted order
                // below.
                if (customSizeDucts.TryGetValue(folderPath, out item))
                {
                    item[customSize] = weight;
                }
                else
                {
                    item = new Dictionary<double, double>();
                    item[customSize] = weight;

                    // 自動昇順ソートした辞書を作る
                    customSizeDucts[folderPath] = item;
                }

                // Example: table {100:5, 300:9} plus size 200 with weight 7 may enumerate 100,
                // 300, 200 after the edit; the rebuilt table enumerates 100, 200, 300. The rebuild
                // also replaces the reference held in the map, so a dictionary returned earlier by
                // GetCustomSizeDuctWeightList is no longer the stored one.
                Dictionary<double, double> itemSort = new Dictionary<double, double>();
                List<double> keys = new List<double>(item.Keys);
                keys.Sort();
                for (int index = 0; index < keys.Count; ++index)
                {
                    itemSort[keys[index]] = item[keys[index]];
                }

                // 自動昇順ソートした辞書
                customSizeDucts[folderPath] = itemSort;
            }
        }

        /// <summary>
        /// カスタムサイズ電気部品の重量セット
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <param name="customSize">カスタムサイズ</param>
        /// <param name="weight">重量</param>
        public void set_CustomSizeElectric(string folderPath, double customSize, double weight)
        {
            Dictionary<double, double> item = null;
            // Mirrors set_CustomSizeDuct for the electrical custom-size map: the same input
            // checks, an exact-key edit, then a sorted rebuild that replaces the stored table
            // reference.
            if (!string.IsNullOrEmpty(folderPath) && !Calc.IsNearZero(customSize))
            {
                item = null;
                if (customSizeElectrics.TryGetValue(folderPath, out item))
                {
                    item[customSize] = weight;
                }
                else
                {
                    item = new Dictionary<double, double>();
                    item[customSize] = weight;

                    // 自動昇順ソートした辞書を作る
                    customSizeElectrics[folderPath] = item;
                }

                Dictionary<double, double> itemSort = new Dictionary<double, double>();
                List<double> keys = new List<double>(item.Keys);
                keys.Sort();
                for (int index = 0; index < keys.Count; ++index)
                {
                    itemSort[keys[index]] = item[keys[index]];
                }

                // 自動昇順ソートした辞書
                customSizeElectrics[folderPath] = itemSort;
            }
        }

        /// <summary>
        /// カスタムオーバーサイズダクト部品の重量取得
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <returns>取得したカスタムオーバーサイズ部品重量</returns>
        public double get_CustomOverSizeDuct(string folderPath)
        {
            // TryGetValue writes 0 to weight when the folder has no oversize entry. An absent
            // entry and a stored 0 therefore both read as 0 to the caller.
            double weight = 0;

            customOverSizeDucts.TryGetValue(folderPath, out weight);

            return weight;
        }

        /// <summary>
        /// カスタムオーバーサイズダクト部品の重量セット
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <param name="customOverSize">カスタムオーバーサイズ部品重量</param>
        public void set_CustomOverSizeDuct(string folderPath, double customOverSize)
        {
            // Unlike set_CustomSizeDuct, this setter has no check on the path or the value.
            // Storing 0 makes GetDuctWeight fall back to the default rather than return 0.
            customOverSizeDucts[folderPath] = customOverSize;
        }

        /// <summary>
        /// カスタムオーバーサイズ電気部品の重量取得
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <returns>取得したカスタムオーバーサイズ部品重量</returns>
        public double get_CustomOverSizeElectric(string folderPath)
        {
            // As with the duct version, an absent folder and a stored 0 both come back as 0.
            double weight = 0;

            customOverSizeElectrics.TryGetValue(folderPath, out weight);

            return weight;
        }

        /// <summary>
        /// カスタムオーバーサイズ電気部品の重量セット
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <param name="customOverSize">カスタムオーバーサイズ部品重量</param>
        public void set_CustomOverSizeElectric(string folderPath, double customOverSize)
        {
            // No checks on the path or the value; a stored 0 reads as unset in GetElectricWeight.
            customOverSizeElectrics[folderPath] = customOverSize;
        }

        /// <summary>
        /// 言語フラグ取得
        /// </summary>
        /// <param name="language">言語タイプ</param>
        /// <returns>言語フラグ</returns>
        [System.Runtime.CompilerServices.IndexerName("LanguageFlag")]
        public bool this[SpotPartsTreeLanguage language]
        {
            get
            {
                // Example: language JP gives the key "ContainsJP". The flag is true exactly when
                // the pipe map holds that key, whatever weight is stored with it.
                string key = "Contains" + language.ToString();
                return pipes.ContainsKey(key);
            }

            set
            {
                string key = "Contains" + language.ToString();

                // Setting true stores the marker with weight 0, and setting false removes it;
                // Dictionary.Remove on an absent key simply returns false. Because the weight is
                // 0, GetPipeWeight returns the caller's default if a flag key is ever looked up as
                // a pipe.
                if (value)
                {
                    pipes[key] = 0;
                }
                else
                {
                    pipes.Remove(key);
                }
            }
        }

        /// <summary>
        /// カスタムサイズを有効にするかを判定する
        /// </summary>
        /// <param name="partsID">部品フルID</param>
        /// <returns>判定結果(trueで有効)</returns>
        public static bool EnabledCustomSize(string partsID)
        {
            // Parses the full ID into a PartsID and returns true when any of the listed duct or
            // electrical type checks matches; any other ID gets false. GetDuctWeight and
            // GetElectricWeight call this on every lookup to choose between the plain weight map
            // and the size-based tables, so adding a type here moves that type's lookups to the
            // custom-size tables.
            PartsID id = new PartsID(partsID);

            if (id != null)
            {
                if (id.IsRectMetalDuct() || id.IsSpiralDuct() || id.IsCircleDuct() || id.IsCardboardDuct() ||
                    id.IsElRack() || id.IsElDuct() || id.IsElLaceway() || id.IsElBusduct() || id.IsElFlexiblePipe())
                {
                    // 有効にする
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ファイル読込
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>読み込んだかを返します(trueで成功)</returns>
        public bool Load(string filename)
        {
            #region 初期化

            // Entries read from the file are merged into the current maps. Nothing is cleared
            // first, so keys absent from the file keep their earlier values and keys present in it
            // are overwritten. The method returns false only when Xml.OpenXmlDocument yields null
            // or the document has no root element; otherwise it returns true.
            XmlDocument xmlDocument = Xml.OpenXmlDocument(filename);

            if (xmlDocument == null)
            {
                return false;
            }

            XmlElement root = xmlDocument.DocumentElement;

            if (root == null)
            {
                return false;
            }

            #endregion 初期化

            // Each root child is matched by element name through the chain below: Pipe, Joint,
            // Valve, Duct, Electric. Other elements, including the Version element that Save
            // writes, fall through every branch and are ignored. Non-element nodes such as
            // comments or whitespace also fall through, because the as-casts yield null for them.
            foreach (XmlNode child in root.ChildNodes)
            {
                #region Pipe

                XmlElement pipe = child as XmlElement;
                if (pipe != null && pipe.Name == "Pipe")
                {
                    string name = pipe.GetAttribute("Name");
                    // The Name attribute becomes the key as written, and XmlElement.GetAttribute
                    // gives an empty string when the attribute is absent. The language flag keys
                    // that Save writes as Pipe elements come back into the pipe map this way, so
                    // flags set before Save are restored by Load.
                    double weightPipe = StringConvert.ToDouble(pipe.InnerText);
                    pipes[name] = weightPipe;
                }

                #endregion Pipe

                #region Joint

                else
                {
                    XmlElement joint = child as XmlElement;
                    if (joint != null && joint.Name == "Joint")
                    {
                        string name = joint.GetAttribute("Name");
                        double weightJoint = StringConvert.ToDouble(joint.InnerText);
                        joints[name] = weightJoint;
                    }

                    #endregion Joint

                    #region Valve

                    else
                    {
                        XmlElement valve = child as XmlElement;
                        if (valve != null && valve.Name == "Valve")
                        {
                            string name = valve.GetAttribute("Name");
                            double weightValve = StringConvert.ToDouble(valve.InnerText);
                            valves[name] = weightValve;
                        }

                        #endregion Valve

                        #region Duct

                        else
                        {
                            XmlElement duct = child as XmlElement;
                            if (duct != null && duct.Name == "Duct")
                            {
                                string name = duct.GetAttribute("Name");
                                // size counts every child element, not only Item elements. Any
                                // element child at all moves the duct into the custom-size branch
                                // and away from the plain-weight branch.
                                int size = 0;
                                Dictionary<double, double> items = new Dictionary<double, double>();

                                // カスタムサイズ重量読み込み
                                foreach (XmlNode item in duct.ChildNodes)
                                {
                                    XmlElement data = item as XmlElement;
                                    if (data != null)
                                    {
                                        ++size;

                                        if (data.Name == "Item")
                                        {
                                            // Each Item element gives one table row: the
                                            // CustomSize attribute is the key and the element text
                                            // is the weight. A repeated CustomSize overwrites the
                                            // earlier row. Rows are stored in file order and not
                                            // sorted here, so the threshold scan in GetDuctWeight
                                            // sees them in the order they appear in the file.
                                            double customSize = StringConvert.ToDouble(data.GetAttribute("CustomSize"));
                                            double weight = StringConvert.ToDouble(data.InnerText);
                                            items[customSize] = weight;
                                        }
                                        else if (data.Name == "CustomOverSize")
                                        {
                                            // The CustomOverSize text goes to the separate
                                            // oversize map under the duct's name, whether or not
                                            // any Item rows come with it.
                                            double overSize = StringConvert.ToDouble(data.InnerText);
                                            customOverSizeDucts[name] = overSize;
                                        }
                                    }
                                }

                                // カスタムサイズ重量が有る
                                if (size > 0)
                                {
                                    // Example: a Duct with only a CustomOverSize child counts size
                                    // 1 and stores an empty table, so the name appears in
                                    // customSizeDucts with no rows. GetDuctWeight then finds the
                                    // table, scans nothing and falls through to the oversize
                                    // weight. The table replaces any earlier table stored for the
                                    // same name.
                                    customSizeDucts[name] = items;
                                }

                                // もし、カスタムサイズ重量なしなら通常重量読み込む
                                else
                                {
                                    // 通常重量
                                    double weightDuct = StringConvert.ToDouble(duct.InnerText);
                                    // With no element children, the duct's whole inner text is
                                    // read as its plain weight.
                                    ducts[name] = weightDuct;
                                }
                            }

                            #endregion Duct

                            #region Electric

                            else
                            {
                                // Electric elements are parsed exactly like Duct elements, but
                                // into the plain electrical, electrical custom-size and electrical
                                // oversize maps.
                                XmlElement electric = child as XmlElement;
                                if (electric != null && electric.Name == "Electric")
                                {
                                    // 名前取得
                                    string name = electric.GetAttribute("Name");
                                    int size = 0;
                                    Dictionary<double, double> items = new Dictionary<double, double>();

                                    // カスタムサイズ重量読み込み
                                    foreach (XmlNode item in electric.ChildNodes)
                                    {
                                        XmlElement data = item as XmlElement;
                                        if (data != null)
                                        {
                                            ++size;

                                            // カスタムサイズ重量読み込みサイズがあったら
                                            if (data.Name == "Item")
                                            {
                                                double customSize = StringConvert.ToDouble(data.GetAttribute("CustomSize"));
                                                double weight = StringConvert.ToDouble(data.InnerText);
                                                items[customSize] = weight;
                                            }

                                            // カスタムサイズ重量読み込みオーバーサイズがあったら
                                            else if (data.Name == "CustomOverSize")
                                            {
                                                double overSize = StringConvert.ToDouble(data.InnerText);
                                                customOverSizeElectrics[name] = overSize;
                                            }
                                        }
                                    }

                                    // カスタムサイズ重量が有る
                                    if (size > 0)
                                    {
                                        customSizeElectrics[name] = items;
                                    }

                                    // もし、カスタムサイズ重量なしなら通常重量読み込む
                                    else
                                    {
                                        // 通常重量読み込み
                                        double weightElectric = StringConvert.ToDouble(electric.InnerText);
                                        electrics[name] = weightElectric;
                                    }
                                }

                                #endregion Electric
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// ファイル書込
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>書き込んだかを返します(trueで成功)</returns>
        public bool Save(string filename)
        {
            #region 初期化

            // Builds a fresh document from Xml.CreateXmlDocument, whose root element must already
            // exist. A null document or an absent root returns false before anything reaches the
            // disk. The file is written by a single xmlDocument.Save call at the end, so an early
            // return leaves any existing file as it was.
            XmlDocument xmlDocument = Xml.CreateXmlDocument();

            if (xmlDocument == null)
            {
                return false;
            }

            XmlElement root = xmlDocument.DocumentElement;

            if (root == null)
            {
                return false;
            }

            XmlElement eleConfig = null;       // 重量格納(XML)

            string strAttrName = "Version";
            // The Version element is written first, with the text 1.0. Load skips it because its
            // name matches none of the entry branches.
            eleConfig = xmlDocument.CreateElement(strAttrName, root.NamespaceURI);

            // バージョンを書き込む
            if (eleConfig != null)
            {
                root.AppendChild(eleConfig);
                eleConfig.InnerText = "1.0";
            }

            #endregion 初期化

            #region 重量を書き込む

            // Elements are written in this order: Version; then Pipe, Joint, Valve, plain Duct and
            // plain Electric elements; then Duct elements with tables and oversize-only Duct
            // elements; then the same two groups for Electric. Load dispatches on each element's
            // name, so it does not depend on this order. The pipe loop also writes the language
            // flag keys as Pipe elements with text 0.
            foreach (string pipePath in pipes.Keys)
            {
                // 設定
                strAttrName = "Pipe";
                eleConfig = xmlDocument.CreateElement(strAttrName, root.NamespaceURI);

                if (eleConfig != null)
                {
                    root.AppendChild(eleConfig);

                    eleConfig.SetAttribute("Name", pipePath);

                    double weight = pipes[pipePath];
                    eleConfig.InnerText = weight.ToString();
                }
            }

            foreach (string jointPath in joints.Keys)
            {
                // 設定
                strAttrName = "Joint";
                eleConfig = xmlDocument.CreateElement(strAttrName, root.NamespaceURI);

                if (eleConfig != null)
                {
                    root.AppendChild(eleConfig);

                    eleConfig.SetAttribute("Name", jointPath);

                    double weight = joints[jointPath];
                    eleConfig.InnerText = weight.ToString();
                }
            }

            foreach (string valvePath in valves.Keys)
            {
                // 設定
                strAttrName = "Valve";
                eleConfig = xmlDocument.CreateElement(strAttrName, root.NamespaceURI);

                if (eleConfig != null)
                {
                    root.AppendChild(eleConfig);

                    eleConfig.SetAttribute("Name", valvePath);

                    double weight = valves[valvePath];
                    eleConfig.InnerText = weight.ToString();
                }
            }

            // A plain duct weight is written as a Duct element whose only content is the weight
            // text. Load recognises this form because the element has no element children.
            foreach (string ductPath in ducts.Keys)
            {
                // 設定
                strAttrName = "Duct";
                eleConfig = xmlDocument.CreateElement(strAttrName, root.NamespaceURI);

                if (eleConfig != null)
                {
                    root.AppendChild(eleConfig);

                    eleConfig.SetAttribute("Name", ductPath);

                    double weight = ducts[ductPath];
                    eleConfig.InnerText = weight.ToString();
                }
            }

            foreach (string electricPath in electrics.Keys)
            {
                // 設定
                strAttrName = "Electric";
                eleConfig = xmlDocument.CreateElement(strAttrName, root.NamespaceURI);

                if (eleConfig != null)
                {
                    root.AppendChild(eleConfig);

                    eleConfig.SetAttribute("Name", electricPath);

                    double weight = electrics[electricPath];
                    eleConfig.InnerText = weight.ToString();
                }
            }

            // カスタムサイズ書き込み
            foreach (string ductPath in customSizeDucts.Keys)
            {
                // 設定
                strAttrName = "Duct";
                // A duct with a custom-size table gets its own Duct element, with one Item child
                // per row in the table's enumeration order. If the same name also has a plain
                // weight, the file holds two Duct elements with that name, and Load sends each one
                // to its own map.
                eleConfig = xmlDocument.CreateElement(strAttrName, root.NamespaceURI);

                if (eleConfig != null)
                {
                    root.AppendChild(eleConfig);

                    eleConfig.SetAttribute("Name", ductPath);

                    Dictionary<double, double> data = customSizeDucts[ductPath];

                    foreach (double size in data.Keys)
                    {
                        strAttrName = "Item";
                        XmlElement eItem = xmlDocument.CreateElement(strAttrName, root.NamespaceURI);

                        if (eItem != null)
                        {
                            eleConfig.AppendChild(eItem);
                            strAttrName = "CustomSize";
                            // Each Item carries the size in the CustomSize attribute and the
                            // weight as its text, which is the form Load reads.
                            eItem.SetAttribute(strAttrName, size.ToString());
                            double weight = data[size];
                            eItem.InnerText = weight.ToString();
                        }
                    }

                    // CustomOverSize is always written, as 0 when it is absent. Oversize weights
                    // without a custom-size table are written separately below.
                    strAttrName = "CustomOverSize";
                    XmlElement overSize = xmlDocument.CreateElement(strAttrName, root.NamespaceURI);

                    if (overSize != null)
                    {
                        eleConfig.AppendChild(overSize);
                        double weight = 0;
                        // Example: a table with no oversize entry writes CustomOverSize 0. After
                        // Load, the oversize map holds 0 for that name, which GetDuctWeight treats
                        // as unset, so the lookup still ends at the default.
                        customOverSizeDucts.TryGetValue(ductPath, out weight);
                        overSize.InnerText = weight.ToString();
                    }
                }
            }

            // カスタムサイズ表なしのダクトオーバーサイズ書き込み
            foreach (string ductPath in customOverSizeDucts.Keys)
            {
                // Names that have a table were already written with their oversize child above, so
                // skipping them keeps a single CustomOverSize per name. When such an oversize-only
                // Duct element is loaded, it gets an empty table, because its CustomOverSize child
                // counts as a custom-size entry.
                if (customSizeDucts.ContainsKey(ductPath))
                {
                    continue;
                }

                eleConfig = xmlDocument.CreateElement("Duct", root.NamespaceURI);

                if (eleConfig != null)
                {
                    root.AppendChild(eleConfig);
                    eleConfig.SetAttribute("Name", ductPath);

                    XmlElement overSize = xmlDocument.CreateElement("CustomOverSize", root.NamespaceURI);

                    if (overSize != null)
                    {
                        eleConfig.AppendChild(overSize);
                        overSize.InnerText = customOverSizeDucts[ductPath].ToString();
                    }
                }
            }

            // カスタムサイズ電気書き込み
            foreach (string electricPath in customSizeElectrics.Keys)
            {
                // 設定
                strAttrName = "Electric";
                // Electrical tables and electrical oversize-only entries are written exactly like
                // the duct ones, but under Electric elements.
                eleConfig = xmlDocument.CreateElement(strAttrName, root.NamespaceURI);

                if (eleConfig != null)
                {
                    root.AppendChild(eleConfig);

                    eleConfig.SetAttribute("Name", electricPath);

                    Dictionary<double, double> data = customSizeElectrics[electricPath];

                    foreach (double size in data.Keys)
                    {
                        strAttrName = "Item";
                        XmlElement eItem = xmlDocument.CreateElement(strAttrName, root.NamespaceURI);

                        if (eItem != null)
                        {
                            eleConfig.AppendChild(eItem);
                            strAttrName = "CustomSize";
                            eItem.SetAttribute(strAttrName, size.ToString());
                            double weight = data[size];
                            eItem.InnerText = weight.ToString();
                        }
                    }

                    strAttrName = "CustomOverSize";
                    XmlElement overSize = xmlDocument.CreateElement(strAttrName, root.NamespaceURI);

                    if (overSize != null)
                    {
                        eleConfig.AppendChild(overSize);
                        double weight = 0;
                        customOverSizeElectrics.TryGetValue(electricPath, out weight);
                        overSize.InnerText = weight.ToString();
                    }
                }
            }

            // カスタムサイズ表なしの電気オーバーサイズ書き込み
            foreach (string electricPath in customOverSizeElectrics.Keys)
            {
                if (customSizeElectrics.ContainsKey(electricPath))
                {
                    continue;
                }

                eleConfig = xmlDocument.CreateElement("Electric", root.NamespaceURI);

                if (eleConfig != null)
                {
                    root.AppendChild(eleConfig);
                    eleConfig.SetAttribute("Name", electricPath);

                    XmlElement overSize = xmlDocument.CreateElement("CustomOverSize", root.NamespaceURI);

                    if (overSize != null)
                    {
                        eleConfig.AppendChild(overSize);
                        overSize.InnerText = customOverSizeElectrics[electricPath].ToString();
                    }
                }
            }

            #endregion 重量を書き込む

            // XmlDocument.Save creates or overwrites the file. Any exception it throws propagates
            // to the caller instead of becoming a false result.
            xmlDocument.Save(filename);

            return true;
        }

        /// <summary>
        /// パイプ、継手、バルブの重量を読み込む
        /// </summary>
        /// <param name="stream">ファイルストリーム</param>
        public void ReadPipeJointValve(Stream stream)
        {
            #region 初期化

            // Reads the layout that WritePipeJointValve produces. For pipes, joints and valves in
            // that order, it reads an Int32 count followed by that many length-prefixed strings,
            // each followed by a Double. Entries merge into the existing maps and overwrite
            // duplicate keys. The reader is never disposed, so the caller's stream stays open,
            // positioned after the valve section. A stream that ends early makes BinaryReader
            // throw EndOfStreamException.
            BinaryReader br = new BinaryReader(stream);

            #endregion 初期化

            #region パイプ重量読み込み

            // A count of 0 or less skips the section. The loop trusts the count, so the sections
            // must be read in exactly the order they were written.
            int pipeCount = br.ReadInt32();
            for (int index = 0; index < pipeCount; ++index)
            {
                string key = br.ReadString();
                pipes[key] = br.ReadDouble();
            }

            #endregion パイプ重量読み込み

            #region 継手重量読み込み

            int jointCount = br.ReadInt32();
            for (int index = 0; index < jointCount; ++index)
            {
                string key = br.ReadString();
                joints[key] = br.ReadDouble();
            }

            #endregion 継手重量読み込み

            #region バルブ重量読み込み

            int valveCount = br.ReadInt32();
            for (int index = 0; index < valveCount; ++index)
            {
                string key = br.ReadString();
                valves[key] = br.ReadDouble();
            }

            #endregion バルブ重量読み込み
        }

        /// <summary>
        /// ダクト、電気の重量を読み込む
        /// </summary>
        /// <param name="stream">ファイルストリーム</param>
        public void ReadDuctElectric(Stream stream)
        {
            #region 初期化

            // Reads the layout that WriteDuctElectric produces, in this order: plain ducts, plain
            // electrics, duct custom-size tables, electrical custom-size tables, duct oversize
            // weights and electrical oversize weights. As in ReadPipeJointValve, entries merge
            // into the current maps and the stream is left open after the last section.
            BinaryReader br = new BinaryReader(stream);

            #endregion 初期化

            #region ダクト重量読み込み

            int ductCount = br.ReadInt32();

            for (int index = 0; index < ductCount; ++index)
            {
                string key = br.ReadString();
                ducts[key] = br.ReadDouble();
            }

            #endregion ダクト重量読み込み

            #region 電気重量読み込み

            int electricCount = br.ReadInt32();

            for (int index = 0; index < electricCount; ++index)
            {
                string key = br.ReadString();
                electrics[key] = br.ReadDouble();
            }

            #endregion 電気重量読み込み

            #region カスタムサイズダクト重量読み込み

            int loopCount;

            // Each custom-size table is stored as its key, then an Int32 giving the number of
            // Double values that follow, then those values alternating between size and weight.
            int customSizeCount = br.ReadInt32();

            // 個数分処理する

            for (int index = 0; index < customSizeCount; ++index)
            {
                // キーとサイズ取得
                string key = br.ReadString();
                int size = br.ReadInt32();

                Dictionary<double, double> item = new Dictionary<double, double>();
                // Even positions hold a size, and odd positions hold the weight for the size just
                // read. Example: count 4 with values 100, 5, 200, 7 gives {100:5, 200:7}: position
                // 0 reads 100, 1 stores 100→5, 2 reads 200, 3 stores 200→7. With an odd count the
                // last size is read but never stored. Rows keep the stream's order and are not
                // re-sorted here.
                double customSize = 0;

                // サイズ数あれば処理する

                for (loopCount = 0; loopCount < size; ++loopCount)
                {
                    double weight;

                    // カスタムサイズなら

                    if ((loopCount & 1) == 0)
                    {
                        customSize = br.ReadDouble();
                    }

                    // 重量サイズなら

                    else
                    {
                        weight = br.ReadDouble();
                        // A repeated size within the same table overwrites the earlier weight.
                        item[customSize] = weight;
                    }
                }

                // アイテム登録
                customSizeDucts[key] = item;
            }

            #endregion カスタムサイズ重量読み込み

            #region カスタムサイズ電気重量読み込み

            // 個数取得
            int customSizeElectricCount = br.ReadInt32();

            // 個数分処理する

            for (int index = 0; index < customSizeElectricCount; ++index)
            {
                // キーとサイズ取得
                string key = br.ReadString();
                int size = br.ReadInt32();

                // The same size-then-weight pairing as the duct tables; each finished table
                // replaces any existing electrical table for the key.
                Dictionary<double, double> item = new Dictionary<double, double>();
                double customSize = 0;

                // サイズ数あれば処理する

                for (loopCount = 0; loopCount < size; ++loopCount)
                {
                    double weight;

                    // カスタムサイズなら

                    if ((loopCount & 1) == 0)
                    {
                        customSize = br.ReadDouble();
                    }

                    // 重量サイズなら

                    else
                    {
                        weight = br.ReadDouble();
                        item[customSize] = weight;
                    }
                }

                // アイテム登録
                customSizeElectrics[key] = item;
            }

            #endregion カスタムサイズ電気重量読み込み

            #region ダクトオーバーサイズ重量読み込み

            // Oversize weights are plain key and Double pairs. They come after both table sections
            // and include entries whose folder has no table.
            int customOverSizeDuctCount = br.ReadInt32();

            // 個数分処理する

            for (int index = 0; index < customOverSizeDuctCount; ++index)
            {
                // キー取得
                string key = br.ReadString();

                // 重量取得、アイテム登録
                customOverSizeDucts[key] = br.ReadDouble();
            }

            #endregion ダクトオーバーサイズ重量読み込み

            #region 電気オーバーサイズ重量読み込み

            // Electrical oversize weights are read last, with the same key and Double pairing as
            // the duct ones.
            int customOverSizeElectricCount = br.ReadInt32();

            // 個数分処理する

            for (int index = 0; index < customOverSizeElectricCount; ++index)
            {
                // キー取得
                string key = br.ReadString();

                // 重量取得、アイテム登録
                customOverSizeElectrics[key] = br.ReadDouble();
            }

            #endregion 電気オーバーサイズ重量読み込み
        }

        /// <summary>
        /// パイプ、継手、バルブの重量を書き込む
        /// </summary>
        /// <param name="stream">ファイルストリーム</param>
        public void WritePipeJointValve(Stream stream)
        {
            // Writes each map as its Count followed by one key and one weight per entry, in the
            // dictionary's enumeration order. Because the count comes from Count, it always
            // matches the number of pairs written. The writer is flushed but not disposed, so the
            // stream stays open for further writes.
            BinaryWriter bw = new BinaryWriter(stream);

            #region パイプ重量書き込み

            int pipeCount = pipes.Count;
            // Language flag keys in the pipe map are written as ordinary pipe entries with weight
            // 0, and ReadPipeJointValve restores them as flags.
            bw.Write(pipeCount);

            foreach (string key in pipes.Keys)
            {
                bw.Write(key);
                bw.Write(pipes[key]);
            }

            #endregion

            #region 継手重量書き込み

            int jointCount = joints.Count;
            bw.Write(jointCount);

            foreach (string key in joints.Keys)
            {
                bw.Write(key);
                bw.Write(joints[key]);
            }

            #endregion

            #region バルブ重量書き込み

            int valveCount = valves.Count;
            bw.Write(valveCount);

            foreach (string key in valves.Keys)
            {
                bw.Write(key);
                bw.Write(valves[key]);
            }

            #endregion

            // BinaryWriter.Flush also flushes the underlying stream, so buffered bytes reach it
            // before the method returns even though the writer is never disposed.
            bw.Flush();
        }

        /// <summary>
        /// ダクト、電気の重量を書き込む
        /// </summary>
        /// <param name="stream">ファイルストリーム</param>
        public void WriteDuctElectric(Stream stream)
        {
            // Writes the six sections that ReadDuctElectric expects, in the same order. A change
            // to the order or content of any section here needs the same change in that reader.
            BinaryWriter bw = new BinaryWriter(stream);

            #region ダクト重量書き込み

            int ductCount = ducts.Count;
            bw.Write(ductCount);

            foreach (string key in ducts.Keys)
            {
                bw.Write(key);
                bw.Write(ducts[key]);
            }

            #endregion

            #region 電気重量書き込み

            int electricCount = electrics.Count;
            bw.Write(electricCount);

            foreach (string key in electrics.Keys)
            {
                bw.Write(key);
                bw.Write(electrics[key]);
            }

            #endregion

            #region カスタムサイズダクト重量書き込み

            // カスタムサイズダクトデータサイズ計算
            Dictionary<string, int> ductSizes = new Dictionary<string, int>();

            // The value written for each table is twice its row count, which is the number of
            // Doubles that follow. Example: table {100:5, 200:7, 300:9} writes 6, then 100, 5,
            // 200, 7, 300, 9. Rows are written in the table's enumeration order, so a sorted table
            // reads back sorted.
            foreach (string key in customSizeDucts.Keys)
            {
                ductSizes[key] = customSizeDucts[key].Count * 2;
            }

            // カスタムサイズダクト個数書き込み
            bw.Write(customSizeDucts.Count);

            foreach (string key in customSizeDucts.Keys)
            {
                bw.Write(key);              // フォルダパス書き込み
                bw.Write(ductSizes[key]);   // カスタムサイズ数

                // カスタムサイズ重量書き込み
                Dictionary<double, double> item = customSizeDucts[key];

                foreach (double customSize in item.Keys)
                {
                    bw.Write(customSize);                  // カスタムサイズ
                    bw.Write(item[customSize]);            // 重量
                }
            }

            #endregion

            #region カスタムサイズ電気重量書き込み

            // カスタムサイズ電気データサイズ計算
            Dictionary<string, int> electricSizes = new Dictionary<string, int>();

            // Electrical tables use the same doubled count and the same size-then-weight layout.
            foreach (string key in customSizeElectrics.Keys)
            {
                electricSizes[key] = customSizeElectrics[key].Count * 2;
            }

            // カスタムサイズ電気個数書き込み
            bw.Write(customSizeElectrics.Count);

            foreach (string key in customSizeElectrics.Keys)
            {
                bw.Write(key);                  // フォルダパス書き込み
                bw.Write(electricSizes[key]);   // カスタムサイズ数

                // カスタムサイズ重量書き込み
                Dictionary<double, double> item = customSizeElectrics[key];

                foreach (double customSize in item.Keys)
                {
                    bw.Write(customSize);                  // カスタムサイズ
                    bw.Write(item[customSize]);            // 重量
                }
            }

            #endregion

            #region ダクトオーバーサイズ重量

            int customOverSizeDuctCount = customOverSizeDucts.Count;
            // Oversize weights are written even when they have no custom-size table, as in the
            // XML Save.
            bw.Write(customOverSizeDuctCount);

            // Each oversize entry is a key and a Double; ReadDuctElectric reads this section after
            // both table sections.
            foreach (string key in customOverSizeDucts.Keys)
            {
                bw.Write(key);
                bw.Write(customOverSizeDucts[key]);
            }

            #endregion

            #region 電気オーバーサイズ重量

            int customOverSizeElectricCount = customOverSizeElectrics.Count;
            bw.Write(customOverSizeElectricCount);

            foreach (string key in customOverSizeElectrics.Keys)
            {
                bw.Write(key);
                bw.Write(customOverSizeElectrics[key]);
            }

            #endregion

            bw.Flush();
        }

        /// <summary>
        /// 重量設定をクローンする
        /// </summary>
        /// <returns>重量設定のクローン</returns>
        public WeightSettings Clone()
        {
            // Creates an empty instance and runs Copy with allCopy true. The clone receives every
            // entry whose ID language is JP, CN or EN, plus all pipe-map keys starting with
            // "Contains". Custom-size tables are copied into new dictionaries, so editing the
            // clone's tables does not change this instance. Entries whose language is none of
            // those three are not copied.
            WeightSettings clone = new WeightSettings();

            clone.Copy(this, true);

            return clone;
        }

        /// <summary>
        /// 重量設定をコピーする
        /// </summary>
        /// <param name="source">コピー元</param>
        /// <param name="allCopy">全コピー</param>
        public void Copy(WeightSettings source, bool allCopy)
        {
            // Decides which languages to take from source, removes those languages from this
            // instance, then copies the source's entries for them. With allCopy true, all three
            // languages are selected. Otherwise a language is selected when source has its flag
            // set through the LanguageFlag indexer.
            bool jp;
            bool cn;
            bool en;

            // Example: allCopy false with source flags JP and EN set gives jp and en true and cn
            // false. With allCopy true, all three are true whatever the flags say.
            if (!allCopy && !source[SpotPartsTreeLanguage.JP])
            {
                jp = false;
            }
            else
            {
                jp = true;
            }

            if (!allCopy && !source[SpotPartsTreeLanguage.CN])
            {
                cn = false;
            }
            else
            {
                cn = true;
            }

            if (!allCopy && !source[SpotPartsTreeLanguage.EN])
            {
                en = false;
            }
            else
            {
                en = true;
            }

            // 全言語が対象ならすべてクリアする
            bool clearAll = jp && cn && en;

            // 部品言語の有りを確認する
            if (!jp && !cn && !en)
            {
                // source パイプを読み込む
                foreach (string path in source.pipes.Keys)
                {
                    // Reached only when source has none of the three flags set. The languages are
                    // then inferred from the IDs stored in source, scanning pipes, joints, valves,
                    // ducts and electrics in turn; custom-size and oversize maps are not scanned.
                    // The JP, CN and EN flag keys are absent in this case, so none of them is
                    // parsed here. clearAll was fixed before this scan, so inferred languages
                    // always go through the per-language removal below, even when all three are
                    // found.
                    PartsID partsID = new PartsID(path);
                    SpotPartsTreeLanguage language = partsID.GetPartsLanguage();
                    switch (language)
                    {
                        case SpotPartsTreeLanguage.JP:
                        {
                            jp = true;
                            break;
                        }

                        case SpotPartsTreeLanguage.CN:
                        {
                            cn = true;
                            break;
                        }

                        case SpotPartsTreeLanguage.EN:
                        {
                            en = true;
                            break;
                        }
                    }

                    // Ends the scan as soon as every language has been seen; the checks wrapping
                    // each later loop then skip the remaining maps.
                    if (jp && cn && en)
                    {
                        break;
                    }
                }

                if (!jp || !cn || !en)
                {
                    // source 継手を読み込む
                    foreach (string path in source.joints.Keys)
                    {
                        PartsID partsID = new PartsID(path);
                        SpotPartsTreeLanguage language = partsID.GetPartsLanguage();
                        switch (language)
                        {
                            case SpotPartsTreeLanguage.JP:
                            {
                                jp = true;
                                break;
                            }

                            case SpotPartsTreeLanguage.CN:
                            {
                                cn = true;
                                break;
                            }

                            case SpotPartsTreeLanguage.EN:
                            {
                                en = true;
                                break;
                            }
                        }

                        if (jp && cn && en)
                        {
                            break;
                        }
                    }
                }

                if (!jp || !cn || !en)
                {
                    // source バルブを読み込む
                    foreach (string path in source.valves.Keys)
                    {
                        PartsID partsID = new PartsID(path);
                        SpotPartsTreeLanguage language = partsID.GetPartsLanguage();
                        switch (language)
                        {
                            case SpotPartsTreeLanguage.JP:
                            {
                                jp = true;
                                break;
                            }

                            case SpotPartsTreeLanguage.CN:
                            {
                                cn = true;
                                break;
                            }

                            case SpotPartsTreeLanguage.EN:
                            {
                                en = true;
                                break;
                            }
                        }

                        if (jp && cn && en)
                        {
                            break;
                        }
                    }
                }

                if (!jp || !cn || !en)
                {
                    // source ダクトを読み込む
                    foreach (string path in source.ducts.Keys)
                    {
                        PartsID partsID = new PartsID(path);
                        SpotPartsTreeLanguage language = partsID.GetPartsLanguage();
                        switch (language)
                        {
                            case SpotPartsTreeLanguage.JP:
                            {
                                jp = true;
                                break;
                            }

                            case SpotPartsTreeLanguage.CN:
                            {
                                cn = true;
                                break;
                            }

                            case SpotPartsTreeLanguage.EN:
                            {
                                en = true;
                                break;
                            }
                        }

                        if (jp && cn && en)
                        {
                            break;
                        }
                    }
                }

                if (!jp || !cn || !en)
                {
                    // source 電気を読み込む
                    foreach (string path in source.electrics.Keys)
                    {
                        PartsID partsID = new PartsID(path);
                        SpotPartsTreeLanguage language = partsID.GetPartsLanguage();
                        switch (language)
                        {
                            case SpotPartsTreeLanguage.JP:
                            {
                                jp = true;
                                break;
                            }

                            case SpotPartsTreeLanguage.CN:
                            {
                                cn = true;
                                break;
                            }

                            case SpotPartsTreeLanguage.EN:
                            {
                                en = true;
                                break;
                            }
                        }

                        if (jp && cn && en)
                        {
                            break;
                        }
                    }
                }

                // どの言語タイプにも一致しない場合は日本語として扱う
                if (!jp && !cn && !en)
                {
                    // Example: a source with no flags whose IDs all resolve to languages other
                    // than JP, CN and EN ends with JP selected. The copy loops then skip every
                    // source entry except pipe-map keys starting with "Contains", while the
                    // removal below still deletes this instance's JP entries.
                    jp = true;
                }
            }

            #region destinationを処理する

            // clearAll is true only when all three languages were selected before any inference,
            // that is, with allCopy true or with all three flags set on source. Every map here,
            // including the flag keys, is then emptied before copying.
            if (clearAll)
            {
                // すべてクリアする
                pipes.Clear();
                joints.Clear();
                valves.Clear();
                ducts.Clear();
                electrics.Clear();
                customSizeDucts.Clear();
                customSizeElectrics.Clear();
                customOverSizeDucts.Clear();
                customOverSizeElectrics.Clear();
            }
            else
            {
                // dest String型作成
                List<string> deleteValues;

                //パイプ
                deleteValues = new List<string>();

                // Otherwise only entries whose ID language is selected are removed. In the pipe
                // map every key starting with "Contains" is removed too, so after the copy this
                // instance's flag keys are exactly the source's. Keys are collected first and
                // removed after the loop, so the Keys collection is not changed while it is being
                // enumerated.
                foreach (string path in pipes.Keys)
                {
                    // 言語設定の場合は、削除する
                    if (path.StartsWith("Contains"))
                    {
                        deleteValues.Add(path);
                        continue;
                    }

                    // An entry whose language is none of JP, CN or EN matches no case and is kept,
                    // whichever languages were selected.
                    PartsID partsID = new PartsID(path);
                    SpotPartsTreeLanguage lang = partsID.GetPartsLanguage();
                    switch (lang)
                    {
                        case SpotPartsTreeLanguage.JP:
                        {
                            if (jp)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }

                        case SpotPartsTreeLanguage.CN:
                        {
                            if (cn)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }

                        case SpotPartsTreeLanguage.EN:
                        {
                            if (en)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }
                    }
                }

                foreach (string deleteValue in deleteValues)
                {
                    pipes.Remove(deleteValue);
                }

                //継手
                deleteValues = new List<string>();

                // The joint, valve, duct and electric maps follow the same rule without the
                // flag-key check, since the indexer stores flags only in the pipe map.
                foreach (string path in joints.Keys)
                {
                    PartsID partsID = new PartsID(path);
                    SpotPartsTreeLanguage lang = partsID.GetPartsLanguage();
                    switch (lang)
                    {
                        case SpotPartsTreeLanguage.JP:
                        {
                            if (jp)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }

                        case SpotPartsTreeLanguage.CN:
                        {
                            if (cn)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }

                        case SpotPartsTreeLanguage.EN:
                        {
                            if (en)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }
                    }
                }

                foreach (string deleteValue in deleteValues)
                {
                    joints.Remove(deleteValue);
                }

                //バルブ
                deleteValues = new List<string>();

                foreach (string path in valves.Keys)
                {
                    PartsID partsID = new PartsID(path);
                    SpotPartsTreeLanguage lang = partsID.GetPartsLanguage();
                    switch (lang)
                    {
                        case SpotPartsTreeLanguage.JP:
                        {
                            if (jp)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }

                        case SpotPartsTreeLanguage.CN:
                        {
                            if (cn)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }

                        case SpotPartsTreeLanguage.EN:
                        {
                            if (en)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }
                    }
                }

                foreach (string deleteValue in deleteValues)
                {
                    valves.Remove(deleteValue);
                }

                //ダクト
                deleteValues = new List<string>();

                foreach (string path in ducts.Keys)
                {
                    PartsID partsID = new PartsID(path);
                    SpotPartsTreeLanguage lang = partsID.GetPartsLanguage();
                    switch (lang)
                    {
                        case SpotPartsTreeLanguage.JP:
                        {
                            if (jp)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }

                        case SpotPartsTreeLanguage.CN:
                        {
                            if (cn)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }

                        case SpotPartsTreeLanguage.EN:
                        {
                            if (en)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }
                    }
                }

                foreach (string deleteValue in deleteValues)
                {
                    ducts.Remove(deleteValue);
                }

                //電気
                deleteValues = new List<string>();

                foreach (string path in electrics.Keys)
                {
                    PartsID partsID = new PartsID(path);
                    SpotPartsTreeLanguage lang = partsID.GetPartsLanguage();
                    switch (lang)
                    {
                        case SpotPartsTreeLanguage.JP:
                        {
                            if (jp)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }

                        case SpotPartsTreeLanguage.CN:
                        {
                            if (cn)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }

                        case SpotPartsTreeLanguage.EN:
                        {
                            if (en)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }
                    }
                }

                foreach (string deleteValue in deleteValues)
                {
                    electrics.Remove(deleteValue);
                }

                //ダクトカスタムサイズ
                deleteValues = new List<string>();

                // The custom-size and oversize maps are filtered by the same language rule.
                // Removing a custom-size table drops all of its rows at once.
                foreach (string path in customSizeDucts.Keys)
                {
                    PartsID partsID = new PartsID(path);
                    SpotPartsTreeLanguage lang = partsID.GetPartsLanguage();
                    switch (lang)
                    {
                        case SpotPartsTreeLanguage.JP:
                        {
                            if (jp)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }

                        case SpotPartsTreeLanguage.CN:
                        {
                            if (cn)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }

                        case SpotPartsTreeLanguage.EN:
                        {
                            if (en)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }
                    }
                }

                foreach (string deleteValue in deleteValues)
                {
                    customSizeDucts.Remove(deleteValue);
                }

                //電気カスタムサイズ
                deleteValues = new List<string>();

                foreach (string path in customSizeElectrics.Keys)
                {
                    PartsID partsID = new PartsID(path);
                    SpotPartsTreeLanguage lang = partsID.GetPartsLanguage();
                    switch (lang)
                    {
                        case SpotPartsTreeLanguage.JP:
                        {
                            if (jp)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }

                        case SpotPartsTreeLanguage.CN:
                        {
                            if (cn)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }

                        case SpotPartsTreeLanguage.EN:
                        {
                            if (en)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }
                    }
                }

                foreach (string deleteValue in deleteValues)
                {
                    customSizeElectrics.Remove(deleteValue);
                }

                // ダクトカスタムオーバーサイズ
                deleteValues = new List<string>();

                foreach (string path in customOverSizeDucts.Keys)
                {
                    PartsID partsID = new PartsID(path);
                    SpotPartsTreeLanguage lang = partsID.GetPartsLanguage();
                    switch (lang)
                    {
                        case SpotPartsTreeLanguage.JP:
                        {
                            if (jp)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }

                        case SpotPartsTreeLanguage.CN:
                        {
                            if (cn)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }

                        case SpotPartsTreeLanguage.EN:
                        {
                            if (en)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }
                    }
                }

                foreach (string deleteValue in deleteValues)
                {
                    customOverSizeDucts.Remove(deleteValue);
                }

                // 電気カスタムオーバーサイズ
                deleteValues = new List<string>();

                foreach (string path in customOverSizeElectrics.Keys)
                {
                    PartsID partsID = new PartsID(path);
                    SpotPartsTreeLanguage lang = partsID.GetPartsLanguage();
                    switch (lang)
                    {
                        case SpotPartsTreeLanguage.JP:
                        {
                            if (jp)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }

                        case SpotPartsTreeLanguage.CN:
                        {
                            if (cn)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }

                        case SpotPartsTreeLanguage.EN:
                        {
                            if (en)
                            {
                                deleteValues.Add(path);
                            }

                            break;
                        }
                    }
                }

                foreach (string deleteValue in deleteValues)
                {
                    customOverSizeElectrics.Remove(deleteValue);
                }
            }

            #endregion

            #region sourceのアイテムをコピーする

            // Copies source entries for the selected languages. In the pipe map, keys starting
            // with "Contains" skip the language check and are copied as they are. Any other key
            // whose language is not selected, or is none of JP, CN and EN, is skipped by continue,
            // which inside a switch within a foreach moves on to the next key.
            foreach (string path in source.pipes.Keys)
            {
                // 言語設定の場合は、そのままコピーする
                if (!path.StartsWith("Contains"))
                {
                    PartsID partsID = new PartsID(path);
                    SpotPartsTreeLanguage lang = partsID.GetPartsLanguage();
                    switch (lang)
                    {
                        case SpotPartsTreeLanguage.JP:
                        {
                            if (!jp)
                            {
                                continue;
                            }

                            break;
                        }

                        case SpotPartsTreeLanguage.CN:
                        {
                            if (!cn)
                            {
                                continue;
                            }

                            break;
                        }

                        case SpotPartsTreeLanguage.EN:
                        {
                            if (!en)
                            {
                                continue;
                            }

                            break;
                        }

                        default:
                        {
                            continue;
                        }
                    }
                }

                pipes[path] = source.pipes[path];
            }

            // Example with allCopy false and only the JP flag set on source: jp is true and cn and
            // en are false. This instance keeps its CN and EN joints, loses its JP joints and
            // receives the source's JP joints; the source's CN and EN joints are ignored.
            foreach (string path in source.joints.Keys)
            {
                PartsID partsID = new PartsID(path);
                SpotPartsTreeLanguage lang = partsID.GetPartsLanguage();
                switch (lang)
                {
                    case SpotPartsTreeLanguage.JP:
                    {
                        if (!jp)
                        {
                            continue;
                        }

                        break;
                    }

                    case SpotPartsTreeLanguage.CN:
                    {
                        if (!cn)
                        {
                            continue;
                        }

                        break;
                    }

                    case SpotPartsTreeLanguage.EN:
                    {
                        if (!en)
                        {
                            continue;
                        }

                        break;
                    }

                    default:
                    {
                        continue;
                    }
                }

                joints[path] = source.joints[path];
            }

            foreach (string path in source.valves.Keys)
            {
                PartsID partsID = new PartsID(path);
                SpotPartsTreeLanguage lang = partsID.GetPartsLanguage();
                switch (lang)
                {
                    case SpotPartsTreeLanguage.JP:
                    {
                        if (!jp)
                        {
                            continue;
                        }

                        break;
                    }

                    case SpotPartsTreeLanguage.CN:
                    {
                        if (!cn)
                        {
                            continue;
                        }

                        break;
                    }

                    case SpotPartsTreeLanguage.EN:
                    {
                        if (!en)
                        {
                            continue;
                        }

                        break;
                    }

                    default:
                    {
                        continue;
                    }
                }

                valves[path] = source.valves[path];
            }

            foreach (string path in source.ducts.Keys)
            {
                PartsID partsID = new PartsID(path);
                SpotPartsTreeLanguage lang = partsID.GetPartsLanguage();
                switch (lang)
                {
                    case SpotPartsTreeLanguage.JP:
                    {
                        if (!jp)
                        {
                            continue;
                        }

                        break;
                    }

                    case SpotPartsTreeLanguage.CN:
                    {
                        if (!cn)
                        {
                            continue;
                        }

                        break;
                    }

                    case SpotPartsTreeLanguage.EN:
                    {
                        if (!en)
                        {
                            continue;
                        }

                        break;
                    }

                    default:
                    {
                        continue;
                    }
                }

                ducts[path] = source.ducts[path];
            }

            foreach (string path in source.electrics.Keys)
            {
                PartsID partsID = new PartsID(path);
                SpotPartsTreeLanguage lang = partsID.GetPartsLanguage();
                switch (lang)
                {
                    case SpotPartsTreeLanguage.JP:
                    {
                        if (!jp)
                        {
                            continue;
                        }

                        break;
                    }

                    case SpotPartsTreeLanguage.CN:
                    {
                        if (!cn)
                        {
                            continue;
                        }

                        break;
                    }

                    case SpotPartsTreeLanguage.EN:
                    {
                        if (!en)
                        {
                            continue;
                        }

                        break;
                    }

                    default:
                    {
                        continue;
                    }
                }

                electrics[path] = source.electrics[path];
            }

            foreach (string path in source.customSizeDucts.Keys)
            {
                PartsID partsID = new PartsID(path);
                SpotPartsTreeLanguage lang = partsID.GetPartsLanguage();
                switch (lang)
                {
                    case SpotPartsTreeLanguage.JP:
                    {
                        if (!jp)
                        {
                            continue;
                        }

                        break;
                    }

                    case SpotPartsTreeLanguage.CN:
                    {
                        if (!cn)
                        {
                            continue;
                        }

                        break;
                    }

                    case SpotPartsTreeLanguage.EN:
                    {
                        if (!en)
                        {
                            continue;
                        }

                        break;
                    }

                    default:
                    {
                        continue;
                    }
                }

                // Each table is copied into a new dictionary in the source's enumeration order, so
                // the two instances never share a table and later edits on one do not show in the
                // other.
                Dictionary<double, double> items = source.customSizeDucts[path];
                Dictionary<double, double> newItems = new Dictionary<double, double>();

                foreach (double key in items.Keys)
                {
                    newItems[key] = items[key];
                }

                customSizeDucts[path] = newItems;
            }

            foreach (string path in source.customSizeElectrics.Keys)
            {
                PartsID partsID = new PartsID(path);
                SpotPartsTreeLanguage lang = partsID.GetPartsLanguage();
                switch (lang)
                {
                    case SpotPartsTreeLanguage.JP:
                    {
                        if (!jp)
                        {
                            continue;
                        }

                        break;
                    }

                    case SpotPartsTreeLanguage.CN:
                    {
                        if (!cn)
                        {
                            continue;
                        }

                        break;
                    }

                    case SpotPartsTreeLanguage.EN:
                    {
                        if (!en)
                        {
                            continue;
                        }

                        break;
                    }

                    default:
                    {
                        continue;
                    }
                }

                Dictionary<double, double> items = source.customSizeElectrics[path];
                Dictionary<double, double> newItems = new Dictionary<double, double>();

                foreach (double key in items.Keys)
                {
                    newItems[key] = items[key];
                }

                customSizeElectrics[path] = newItems;
            }

            // Oversize weights are plain values, so copying the number is enough.
            foreach (string path in source.customOverSizeDucts.Keys)
            {
                PartsID partsID = new PartsID(path);
                SpotPartsTreeLanguage lang = partsID.GetPartsLanguage();
                switch (lang)
                {
                    case SpotPartsTreeLanguage.JP:
                    {
                        if (!jp)
                        {
                            continue;
                        }

                        break;
                    }

                    case SpotPartsTreeLanguage.CN:
                    {
                        if (!cn)
                        {
                            continue;
                        }

                        break;
                    }

                    case SpotPartsTreeLanguage.EN:
                    {
                        if (!en)
                        {
                            continue;
                        }

                        break;
                    }

                    default:
                    {
                        continue;
                    }
                }

                customOverSizeDucts[path] = source.customOverSizeDucts[path];
            }

            foreach (string path in source.customOverSizeElectrics.Keys)
            {
                PartsID partsID = new PartsID(path);
                SpotPartsTreeLanguage lang = partsID.GetPartsLanguage();
                switch (lang)
                {
                    case SpotPartsTreeLanguage.JP:
                    {
                        if (!jp)
                        {
                            continue;
                        }

                        break;
                    }

                    case SpotPartsTreeLanguage.CN:
                    {
                        if (!cn)
                        {
                            continue;
                        }

                        break;
                    }

                    case SpotPartsTreeLanguage.EN:
                    {
                        if (!en)
                        {
                            continue;
                        }

                        break;
                    }

                    default:
                    {
                        continue;
                    }
                }

                customOverSizeElectrics[path] = source.customOverSizeElectrics[path];
            }

            #endregion
        }

        /// <summary>
        /// 重量設定をコピーする
        /// </summary>
        /// <param name="source">コピー元</param>
        public void Copy(WeightSettings source)
        {
            // Equivalent to a full copy: this instance is cleared and then takes every source
            // entry whose language is JP, CN or EN, plus all flag keys.
            Copy(source, true);
        }

        /// <summary>
        /// 重量取得
        /// </summary>
        /// <param name="path">パス</param>
        /// <param name="size">サイズ</param>
        /// <param name="defaultWeight">初期重量値</param>
        /// <returns>重量</returns>
        public double GetWeight(string path, double size, double defaultWeight)
        {
            // パイプ重量検索
            if (pipes.ContainsKey(path))
            {
                // The maps are tried in a fixed order: pipes, joints, valves, then ducts and
                // electrics including their custom-size tables. The first map that holds the path
                // decides the result even if it stores 0, in which case the type-specific getter
                // returns the default. A path found only in an oversize map matches none of these
                // checks and gets defaultWeight.
                return GetPipeWeight(path, defaultWeight);
            }

            // 継手重量検索
            if (joints.ContainsKey(path))
            {
                return GetJointWeight(path, defaultWeight);
            }

            // バルブ重量検索
            if (valves.ContainsKey(path))
            {
                return GetValveWeight(path, defaultWeight);
            }

            // ダクト、ダクトカスタム重量検索
            if (ducts.ContainsKey(path) || customSizeDucts.ContainsKey(path))
            {
                // A path that is in the plain duct map but passes EnabledCustomSize is still
                // routed here, and GetDuctWeight then ignores the plain weight and uses the
                // custom-size tables.
                return GetDuctWeight(path, size, defaultWeight);
            }

            // 電気、電気カスタム重量検索
            if (electrics.ContainsKey(path) || customSizeElectrics.ContainsKey(path))
            {
                return GetElectricWeight(path, size, defaultWeight);
            }

            // No map holds the path, so the caller's default is returned unchanged.
            return defaultWeight;
        }

        /// <summary>
        /// 重量取得
        /// </summary>
        /// <param name="path">パス</param>
        /// <param name="defaultWeight">デフォルト重量</param>
        /// <returns>重量</returns>
        public double GetWeight(string path, double defaultWeight)
        {
            // The size -1.0 makes GetDuctWeight and GetElectricWeight return defaultWeight for any
            // ID that EnabledCustomSize accepts, because negative sizes fail their size check. IDs
            // it rejects still get their plain weight.
            return GetWeight(path, -1.0, defaultWeight);
        }

        /// <summary>
        /// パイプ重量取得
        /// </summary>
        /// <param name="path">path</param>
        /// <param name="defaultWeight">デフォルト重量</param>
        /// <returns>重量</returns>
        public double GetPipeWeight(string path, double defaultWeight)
        {
            // パイプ重量検索
            if (pipes.ContainsKey(path))
            {
                // A stored weight that Calc.IsNearZero treats as zero means no weight was set, so
                // the default is returned instead. The language flag keys, stored with 0, read the
                // same way.
                double weight = pipes[path];

                // 重量参照なしチェック
                if (Calc.IsNearZero(weight))
                {
                    return defaultWeight;
                }

                return weight;
            }

            return defaultWeight;
        }

        /// <summary>
        /// 継手重量取得
        /// </summary>
        /// <param name="path">パス</param>
        /// <param name="defaultWeight">デフォルト重量</param>
        /// <returns>重量</returns>
        public double GetJointWeight(string path, double defaultWeight)
        {
            // 継手重量検索
            if (joints.ContainsKey(path))
            {
                // Same zero-means-unset rule as GetPipeWeight.
                double weight = joints[path];

                // 重量参照なしチェック
                if (Calc.IsNearZero(weight))
                {
                    return defaultWeight;
                }

                return weight;
            }

            return defaultWeight;
        }

        /// <summary>
        /// バルブ重量取得
        /// </summary>
        /// <param name="path">パス</param>
        /// <param name="defaultWeight">デフォルト重量</param>
        /// <returns>重量</returns>
        public double GetValveWeight(string path, double defaultWeight)
        {
            // バルブ重量検索
            if (valves.ContainsKey(path))
            {
                // Same zero-means-unset rule as GetPipeWeight.
                double weight = valves[path];

                // 重量参照なしチェック
                if (Calc.IsNearZero(weight))
                {
                    return defaultWeight;
                }

                return weight;
            }

            return defaultWeight;
        }

        /// <summary>
        /// ダクト重量取得
        /// </summary>
        /// <param name="path">パス</param>
        /// <param name="customSize">カスタムサイズ</param>
        /// <param name="defaultWeight">デフォルト重量</param>
        /// <returns>重量</returns>
        public double GetDuctWeight(string path, double customSize, double defaultWeight)
        {
            // Resolves a duct weight in steps. IDs that EnabledCustomSize rejects use only the
            // plain duct map. Otherwise a positive size is looked up in the folder's table by
            // exact key, then by the first table size at or above it, then through the oversize
            // weight. Each step that lands on a near-zero weight returns defaultWeight instead of
            // moving on to the next step.
            Dictionary<double, double> item = null;

            // カスタムサイズ対象かチェック
            if (!EnabledCustomSize(path))
            {
                // ダクト重量検索
                double weight = 0.0;
                // Example: a rejected ID with plain weight 12.5 returns 12.5; with 0 or no entry
                // it returns defaultWeight. The size argument plays no part on this path.
                if (ducts.TryGetValue(path, out weight))
                {
                    if (!Calc.IsNearZero(weight))
                    {
                        return weight;
                    }
                }

                return defaultWeight;
            }

            // サイズチェック
            if (Calc.IsNearZero(customSize) || customSize < 0)
            {
                // Sizes that are negative or near zero, including the -1.0 passed by the
                // two-argument GetWeight, return the default without touching the tables or the
                // oversize map.
                return defaultWeight;
            }

            // ダクト重量検索
            item = null;

            // カスタムサイズアイテムなしの場合はすぐ抜ける
            if (!customSizeDucts.TryGetValue(path, out item))
            {
                // With no table for the folder, only the oversize weight can apply, whatever the
                // requested size.
                double overSizeWeight = 0.0;
                if (customOverSizeDucts.TryGetValue(path, out overSizeWeight))
                {
                    if (!Calc.IsNearZero(overSizeWeight))
                    {
                        return overSizeWeight;
                    }
                }

                return defaultWeight;
            }

            // カスタムサイズ重量検索
            double weightData = 0;
            // An exact key match is tried first. A stored near-zero weight for that size returns
            // the default rather than trying larger sizes.
            if (item.TryGetValue(customSize, out weightData))
            {
                if (Calc.IsNearZero(weightData))
                {
                    return defaultWeight;
                }

                return weightData;
            }

            // サイズ検索
            foreach (double size in item.Keys)
            {
                // 誤差を考慮して比較する
                if (Calc.IsNearValue(customSize, size) || customSize < size)
                {
                    // 重量を探す
                    if (Calc.IsNearZero(item[size]))
                    {
                        // A fitting size whose weight is near zero ends the lookup with the
                        // default; larger sizes are not tried.
                        return defaultWeight;
                    }

                    // The scan takes the first key in enumeration order that is near-equal to or
                    // larger than the requested size. That is the smallest fitting size only when
                    // the table enumerates in ascending order, as the setters arrange. Example:
                    // table {100:5, 200:7, 300:9} with size 150: 100 fails, 200 fits, so 7 is
                    // returned.
                    double weight = item[size];

                    return weight;
                }
            }

            // オーバーサイズ
            double overSize = 0.0;

            // Reached when the requested size is larger than every table size, or when the table
            // is empty. Example: table {100:5, 200:7, 300:9} with size 350 returns the oversize
            // weight if one is stored and not near zero, and defaultWeight otherwise.
            if (customOverSizeDucts.TryGetValue(path, out overSize))
            {
                if (!Calc.IsNearZero(overSize))
                {
                    return overSize;
                }
            }

            // 初期化重量
            return defaultWeight;
        }

        /// <summary>
        /// 電気重量取得
        /// </summary>
        /// <param name="path">パス</param>
        /// <param name="customSize">カスタムサイズ</param>
        /// <param name="defaultWeight">デフォルト重量</param>
        /// <returns>重量</returns>
        public double GetElectricWeight(string path, double customSize, double defaultWeight)
        {
            // Same resolution order as GetDuctWeight, over the plain electrical map, the
            // electrical custom-size tables and the electrical oversize map.
            Dictionary<double, double> item = null;

            // カスタムサイズ対象かチェック
            if (!EnabledCustomSize(path))
            {
                // 電気重量検索
                double weight = 0.0;
                if (electrics.TryGetValue(path, out weight))
                {
                    if (!Calc.IsNearZero(weight))
                    {
                        return weight;
                    }
                }

                return defaultWeight;
            }

            // サイズチェック
            if (Calc.IsNearZero(customSize) || customSize < 0)
            {
                // As in GetDuctWeight, a zero or negative size, including -1.0 from the
                // two-argument GetWeight, short-circuits to the default.
                return defaultWeight;
            }

            // 電気重量検索
            item = null;

            // カスタムサイズアイテムなしの場合はすぐ抜ける
            if (!customSizeElectrics.TryGetValue(path, out item))
            {
                double overSizeWeight = 0.0;
                if (customOverSizeElectrics.TryGetValue(path, out overSizeWeight))
                {
                    if (!Calc.IsNearZero(overSizeWeight))
                    {
                        return overSizeWeight;
                    }
                }

                return defaultWeight;
            }

            // カスタムサイズ重量検索
            double weightData = 0;
            if (item.TryGetValue(customSize, out weightData))
            {
                if (Calc.IsNearZero(weightData))
                {
                    return defaultWeight;
                }

                return weightData;
            }

            // サイズ検索
            foreach (double size in item.Keys)
            {
                // 誤差を考慮して比較する
                if (Calc.IsNearValue(customSize, size) || customSize < size)
                {
                    // 重量を探す
                    if (Calc.IsNearZero(item[size]))
                    {
                        return defaultWeight;
                    }

                    double weight = item[size];

                    return weight;
                }
            }

            // オーバーサイズ
            double overSize = 0.0;

            if (customOverSizeElectrics.TryGetValue(path, out overSize))
            {
                if (!Calc.IsNearZero(overSize))
                {
                    return overSize;
                }
            }

            // 初期化重量
            return defaultWeight;
        }

        /// <summary>
        /// パイプ検索
        /// </summary>
        /// <param name="path">path</param>
        /// <returns>検索結果(trueで成功)</returns>
        public bool ContainsPipe(string path)
        {
            // Also true for the language flag keys, which live in the pipe map.
            bool bRet = pipes.ContainsKey(path);

            return bRet;
        }

        /// <summary>
        /// 継手検索
        /// </summary>
        /// <param name="path">path</param>
        /// <returns>検索結果(trueで成功)</returns>
        public bool ContainsJoint(string path)
        {
            bool bRet = joints.ContainsKey(path);

            return bRet;
        }

        /// <summary>
        /// バルブ検索
        /// </summary>
        /// <param name="path">パス</param>
        /// <returns>検索結果(trueで成功)</returns>
        public bool ContainsValve(string path)
        {
            bool bRet = valves.ContainsKey(path);

            return bRet;
        }

        /// <summary>
        /// ダクト検索
        /// </summary>
        /// <param name="path">パス</param>
        /// <returns>検索結果(trueで成功)</returns>
        public bool ContainsDuct(string path)
        {
            bool bRet = ducts.ContainsKey(path);

            return bRet;
        }

        /// <summary>
        /// 電気検索
        /// </summary>
        /// <param name="path">パス</param>
        /// <returns>検索結果(trueで成功)</returns>
        public bool ContainsElectric(string path)
        {
            bool bRet = electrics.ContainsKey(path);

            return bRet;
        }

        /// <summary>
        /// 部品検索
        /// </summary>
        /// <param name="path">パス</param>
        /// <returns>検索結果(trueで成功)</returns>
        public bool Contains(string path)
        {
            // Checks the five plain maps only. A path that has just a custom-size table or an
            // oversize weight reports false here, while GetWeight still finds a custom-size table.
            bool bRet = false;

            if (pipes.ContainsKey(path) || joints.ContainsKey(path) || valves.ContainsKey(path) ||
                ducts.ContainsKey(path) || electrics.ContainsKey(path))
            {
                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// ダクトカスタムサイズ検索
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <param name="customSize">カスタムサイズ</param>
        /// <returns>登録確認(trueで登録)</returns>
        public bool ContainsCustomSizeDuct(string folderPath, double customSize)
        {
            // Unlike the exact key used by set_CustomSizeDuct, this compares every stored size
            // with Calc.IsNearValue, so a size that differs only by rounding still counts as
            // registered. An unknown folder returns false.
            Dictionary<double, double> item = null;

            if (!customSizeDucts.TryGetValue(folderPath, out item))
            {
                return false;
            }

            foreach (double size in item.Keys)
            {
                // 誤差を考慮して比較する
                if (Calc.IsNearValue(customSize, size))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 電気カスタムサイズ検索
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <param name="customSize">カスタムサイズ</param>
        /// <returns>登録確認(trueで登録)</returns>
        public bool ContainsCustomSizeElectric(string folderPath, double customSize)
        {
            // The same tolerant comparison, against the folder's electrical table.
            Dictionary<double, double> item = null;

            if (!customSizeElectrics.TryGetValue(folderPath, out item))
            {
                return false;
            }

            foreach (double size in item.Keys)
            {
                // 誤差を考慮して比較する
                if (Calc.IsNearValue(customSize, size))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ダクトカスタムサイズ値を取得する
        /// </summary>
        /// <param name="folderID">フォルダフルID</param>
        /// <returns>カスタムサイズの値</returns>
        public Dictionary<double, double> GetCustomSizeDuctWeightList(string folderID)
        {
            // A registered folder returns the stored table itself, not a copy, so changes the
            // caller makes go straight into these settings. An unknown folder returns a new empty
            // dictionary that is not stored, so adding to it changes nothing here.
            Dictionary<double, double> items = null;
            if (!customSizeDucts.TryGetValue(folderID, out items))
            {
                return new Dictionary<double, double>();
            }

            return items;
        }

        /// <summary>
        /// 電気カスタムサイズ値を取得する
        /// </summary>
        /// <param name="folderID">フォルダフルID</param>
        /// <returns>カスタムサイズの値</returns>
        public Dictionary<double, double> GetCustomSizeElectricWeightList(string folderID)
        {
            // Same sharing rule as GetCustomSizeDuctWeightList: the live electrical table, or a
            // new empty dictionary that is not stored.
            Dictionary<double, double> items = null;
            if (!customSizeElectrics.TryGetValue(folderID, out items))
            {
                return new Dictionary<double, double>();
            }

            return items;
        }

        /// <summary>
        /// ダクトカスタムサイズを削除する
        /// </summary>
        /// <param name="folderFullID">フォルダフルID</param>
        /// <param name="customSize">カスタムサイズ</param>
        public void RemoveCustomSizeDuct(string folderFullID, double customSize)
        {
            // Unknown folders are ignored. The table stays registered even when its last size is
            // removed, so GetDuctWeight then finds an empty table and falls through to the
            // oversize weight.
            Dictionary<double, double> items = null;
            if (!customSizeDucts.TryGetValue(folderFullID, out items))
            {
                return;
            }

            double weight;

            // 一致するサイズが存在するか検索
            if (items.TryGetValue(customSize, out weight))
            {
                // 一致したサイズを削除する
                items.Remove(customSize);
            }
            else
            {
                // 誤差分を検索する
                foreach (double size in items.Keys)
                {
                    // When no key equals the size exactly, the first key that Calc.IsNearValue
                    // accepts is removed. break stops the scan right away, so at most one size
                    // goes and the Keys collection is not enumerated after it changes.
                    if (Calc.IsNearValue(customSize, size))
                    {
                        // 誤差分は、削除する
                        items.Remove(size);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 電気カスタムサイズを削除する
        /// </summary>
        /// <param name="folderFullID">フォルダフルID</param>
        /// <param name="customSize">カスタムサイズ</param>
        public void RemoveCustomSizeElectric(string folderFullID, double customSize)
        {
            // Same exact-then-tolerant removal as RemoveCustomSizeDuct, on the electrical table.
            Dictionary<double, double> items = null;
            if (!customSizeElectrics.TryGetValue(folderFullID, out items))
            {
                return;
            }

            double weight;

            // 一致するサイズが存在するか検索
            if (items.TryGetValue(customSize, out weight))
            {
                // 一致したサイズを削除する
                items.Remove(customSize);
            }
            else
            {
                // 誤差分を検索する
                foreach (double size in items.Keys)
                {
                    if (Calc.IsNearValue(customSize, size))
                    {
                        // 誤差分は、削除する
                        items.Remove(size);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Convert loose flange part to sus flange part
        /// 
        /// 継手部品フルIDをSUSフランジ側に変換してコピーする
        /// </summary>
        public void LooseFlangeConvert(PathConvertInfos pathConvertInfos)
        {
            // 部品フルID用辞書作成
            Dictionary<string, double> searchJoints = new Dictionary<string, double>();

            // 継手部品の全パスを検索
            foreach (string path in joints.Keys)
            {
                // Builds a new joint map holding every existing entry plus, for each joint whose
                // folder has a conversion target, a copy under the converted ID with the same
                // weight. The new map replaces joints only at the end, so the loop never changes
                // the collection it is enumerating. A later key that was already added as a
                // converted ID fails this check, so it keeps the converted weight and is not
                // converted itself.
                if (!searchJoints.ContainsKey(path))
                {
                    // 元の継手部パスを登録
                    searchJoints.Add(path, joints[path]);

                    // パス解析
                    PartsID partsID = new PartsID(path);

                    // 変更先パス検索
                    string sitePath = pathConvertInfos[partsID.FolderFullID];
                    // pathConvertInfos is indexed by the joint's FolderFullID, and a null or empty
                    // result leaves only the unconverted entry. Otherwise the ID keeps its other
                    // parts, takes SheetID and FolderID from the target, and partsID.FullID is
                    // added as the new key unless that key is already present, in which case the
                    // first weight added stays.
                    if (string.IsNullOrEmpty(sitePath))
                    {
                        continue;
                    }

                    // 変換後のパスを解析
                    PartsID newPartsID = new PartsID(sitePath);

                    // シートIDを取得
                    partsID.SheetID = newPartsID.SheetID;

                    // フォルダIDを取得
                    partsID.FolderID = newPartsID.FolderID;

                    // 重複登録チェック
                    if (!searchJoints.ContainsKey(partsID.FullID))
                    {
                        // 変換後のパスを登録
                        searchJoints.Add(partsID.FullID, joints[path]);
                    }
                }
            }

            // 変換した重量辞書を差し替え
            joints = searchJoints;
        }

        #endregion 公開メソッド・プロパティ
    }
}
