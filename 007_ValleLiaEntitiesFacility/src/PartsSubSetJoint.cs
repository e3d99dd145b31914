/*
 * Holds one joint setting of a PartsSubSet: a name, match conditions, a path that selects a branch
 * group in the parts sheets, and a dictionary that maps shape-type strings to ordered lists of
 * joint type nodes. Read and Write store it in a flat key/value format, and Copy and the info
 * get/set methods rebuild the same state. Find is the core search. It normalises the requested
 * shape type through a chain of fallbacks, then scans that type's node list in up to three passes
 * with relaxed area conditions, also tries port-swapped variants, and picks a part ID. The parent
 * supplies the parts sheets. The path and language select the joint group whose folders feed
 * default node creation, renaming and the FacilityEntity lookups.
 */
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 部品集合継手クラス
    /// </summary>
    [Serializable]
    public class PartsSubSetJoint
    {
        #region プライベート変数

        /// <summary>
        /// Shown as the joint's name; both ConvertParts overloads overwrite it with the name of an
        /// ancestor tree node of the group's folders.
        /// </summary>
        private string name;                                            // 名称
        /// <summary>
        /// When null, both IsMatch overloads return true without checking anything. Reading the
        /// Conditions property replaces a null here with an empty condition set.
        /// </summary>
        private PartsSubSetJointConditions conditions;                  // 継手の条件
        /// <summary>
        /// Key into the joint groups. IsBendJoint, IsRefrigerantJoint and IsCardboardJoint compare
        /// it with fixed strings, and ConvertParts(PathConvertInfos) can rewrite it.
        /// </summary>
        private string path;                                            // 分岐グループの部品の祖先フォルダ
        /// <summary>
        /// Stays null until Read, Copy, AddNode or SetPartsSubSetJointInfo creates it. Find walks
        /// each list in order and stops at the first full match, so list order is search priority.
        /// </summary>
        private Dictionary<string, List<PartsSubSetJointTypeNode>> nodes;   // <形状タイプ, 家口継手リスト＞
        /// <summary>
        /// Null means no custom data; Write records that case as a false ".Custom" flag.
        /// </summary>
        private SettingsProvider customData;                              // カスタム
        /// <summary>
        /// Passed to every node and joint data created here. When set, it is also the source of
        /// PartsSheets.
        /// </summary>
        private PartsSubSet parent;                                     // 親　PartsSubSet
        /// <summary>
        /// Selects the joint groups that GetJointGroup consults first, and the language of the
        /// question parts ID that Find returns.
        /// </summary>
        private SpotPartsTreeLanguage language;                         // 対象言語

        /// <summary>
        /// 部品書
        /// </summary>
        [NonSerialized]
        private PartsSheets partsSheets;
        #endregion プライベート変数

        #region コンストラクタ

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="subset">親</param>
        public PartsSubSetJoint(PartsSubSet subset)
        {
            // The parent is fixed here, because Parent has no setter. The language starts at the
            // application default until Read, Copy, ConvertParts or SetPartsSubSetJointInfo
            // replaces it.
            this.parent = subset;
            //多言語対応
            this.language = Application.SpotPartsTreeDefaultLanguage;
        }

        /// <summary>
        /// 複製元の内容をコピーする（深いコピー）。
        /// 親の部材構成集はこのオブジェクトのものを保ち、継手ノードもこの親で作り直す。
        /// </summary>
        /// <param name="source">複製元</param>
        public void Copy(PartsSubSetJoint source)
        {
            // Strings are immutable, so sharing them with the source is enough.
            this.name = source.name;
            this.path = source.path;

            // The conditions are copied into a new object, so later edits on either joint do not
            // reach the other.
            if (source.conditions != null)
            {
                this.conditions = new PartsSubSetJointConditions();
                this.conditions.Copy(source.conditions);
            }
            else
            {
                this.conditions = null;
            }

            // Each node is rebuilt rather than shared. A null source dictionary stays null here
            // instead of becoming empty.
            if (source.nodes != null)
            {
                this.nodes = new Dictionary<string, List<PartsSubSetJointTypeNode>>();
                foreach (var pair in source.nodes)
                {
                    var keyList = new List<PartsSubSetJointTypeNode>();
                    foreach (PartsSubSetJointTypeNode sourceNode in pair.Value)
                    {
                        // The new node gets this object's parent, not the source's parent, so the
                        // copies belong to this subset.
                        var node = new PartsSubSetJointTypeNode(this.parent);
                        node.Copy(sourceNode);
                        keyList.Add(node);
                    }
                    this.nodes.Add(pair.Key, keyList);
                }
            }
            else
            {
                this.nodes = null;
            }

            // Custom data is cloned, so the two joints do not share one settings object.
            this.customData = (source.customData != null) ? source.customData.Clone() : null;
            this.language = source.language;
            // The parts sheets reference itself is shared. It is only consulted when this joint
            // has no parent.
            this.partsSheets = source.partsSheets;
        }

        #endregion コンストラクタ

        #region プロパティ

        /// <summary>
        /// Name : 名称
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Path : 分岐グループの部品の祖先フォルダ
        /// </summary>
        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        /// <summary>
        /// JointTypeNodes : 継手リストの集合
        /// キー:形状タイプ、値:家口継手リスト
        /// <code>
        ///   Key         : 形状タイプ
        ///   JointDataKey: 分岐グループの該当フォルダ。SheetID＋'\'＋folderID
        /// </code>
        /// </summary>
        public Dictionary<string, List<PartsSubSetJointTypeNode>> JointTypeNodes
        {
            // Returns the live dictionary, which may be null. Changes made by callers act directly
            // on this joint's nodes.
            get { return nodes; }
        }

        /// <summary>
        /// JointTypeNodeList : 指定した形状タイプの位置合わせ部品リスト (indexer)
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("JointTypeNodeList")]
        public List<PartsSubSetJointTypeNode> this[string jointType]
        {
            get
            {
                // A null dictionary or an unknown type both give null. InsertNode, RemoveAtNode
                // and the index lookup treat null as "no such shape type". A found list is
                // returned live, not copied.
                if (nodes != null && nodes.ContainsKey(jointType))
                {
                    return nodes[jointType];
                }
                return null;
            }
        }

        /// <summary>
        /// Conditions : 部品抽出対象となる部品の位置合わせ部品に対する属性条件
        /// </summary>
        public PartsSubSetJointConditions Conditions
        {
            get
            {
                // Lazy creation means this getter never returns null. After the first read,
                // IsMatch delegates to the empty set instead of short-cutting to true, and Write
                // emits the set.
                if (this.conditions == null)
                {
                    this.conditions = new PartsSubSetJointConditions();
                }
                return this.conditions;
            }
            set { this.conditions = value; }
        }

        /// <summary>
        /// カスタムデータ
        /// </summary>
        public SettingsProvider CustomData
        {
            get { return this.customData; }
            set { this.customData = value; }
        }

        /// <summary>
        /// Parent : 親
        /// </summary>
        public PartsSubSet Parent
        {
            get { return this.parent; }
        }

        /// <summary>
        /// 部品書
        /// </summary>
        public PartsSheets PartsSheets
        {
            get
            {
                // The parent's sheets take precedence. The field copied by Copy is only the
                // fallback when there is no parent.
                if (this.parent != null)
                {
                    return this.parent.GetPartsSheets();
                }
                return this.partsSheets;
            }
        }

        /// <summary>
        /// Language : 対象言語
        /// </summary>
        public SpotPartsTreeLanguage Language
        {
            get { return this.language; }
            set { this.language = value; }
        }
        #endregion プロパティ

        #region publicメソッド（String型パス指定）

        /// <summary>
        /// String型パス指定から該当する分岐グループ部品の部品ID一覧取得
        /// </summary>
        /// <param name="partsSheets">部品書</param>
        /// <param name="path">分岐グループの該当フォルダのパス</param>
        /// <param name="lan">関心対象言語</param>
        /// <returns>パスが該当するフォルダの部品ID一覧 (見つからない場合はnull)</returns>
        public static List<PartsFolder> GetPartsFolders(PartsSheets partsSheets, string path, SpotPartsTreeLanguage lan)
        {
            // Returns null for an empty path, null sheets or a path missing from that language's
            // groups. Otherwise it returns a list, which can be empty. There is no fallback to
            // other groups here, unlike GetJointGroup(true).
            if (!String.IsNullOrEmpty(path) && partsSheets != null)
            {
                List<PartsFolder> folders = new List<PartsFolder>();
                PartsJointGroups jigs = PartsSheets.GetPartsJointGroups(lan);
                if (!jigs.ContainsKey(path))
                {
                    return null;
                }
                foreach (PartsJointGroupItem jigi in jigs[path])
                {
                    // A group item whose sheet and folder cannot be resolved is skipped, so the
                    // list can be shorter than the group.
                    PartsFolder folder = partsSheets.GetPartsFolder(jigi.SheetID, jigi.FolderID);
                    if (folder != null)
                    {
                        folders.Add(folder);
                    }
                }
                return folders;
            }
            return null;
        }

        /// <summary>
        /// 分岐グループの該当フォルダの部品ID集合取得
        /// </summary>
        /// <param name="checkExeLanguage">現在の設定言語を優先的にチェックする</param>
        /// <returns>パスが該当するフォルダの部品ID一覧 (見つからない場合はnull)</returns>
        public List<PartsFolder> GetPartsFolders(bool checkExeLanguage)
        {
            // Going through GetJointGroup gives the same language fallback rule and the same null
            // cases, and a null group propagates as null.
            PartsJointGroup jigs = this.GetJointGroup(checkExeLanguage);
            if (jigs == null)
            {
                return null;
            }
            List<PartsFolder> folders = new List<PartsFolder>();
            // Resolved through the property, so the parent's sheets are used whenever a parent
            // exists.
            PartsSheets partsSheets = this.PartsSheets;
            foreach (PartsJointGroupItem jigi in jigs)
            {
                PartsFolder folder = partsSheets.GetPartsFolder(jigi.SheetID, jigi.FolderID);
                if (folder != null)
                {
                    folders.Add(folder);
                }
            }
            return folders;
        }

        /// <summary>
        /// String型部品ID (SheetID＋'\'＋folderID) から分岐グループを取得
        /// </summary>
        /// <param name="checkExeLanguage">現在の設定言語を優先的にチェックする</param>
        /// <returns>分岐グループ (見つからない場合はnull)</returns>
        public PartsJointGroup GetJointGroup(bool checkExeLanguage)
        {
            // Both a non-empty path and a parent are required; without a parent this returns null.
            if (!String.IsNullOrEmpty(path) && this.parent != null)
            {
                PartsJointGroups jigs;
                SpotPartsTreeLanguage lan = this.language;
                // The first lookup always uses this joint's own language.
                jigs = PartsSheets.GetPartsJointGroups(lan);
                // With true, a miss in the language's groups falls back to the parameterless
                // GetPartsJointGroups(); with false, only the language's groups count. For
                // example, with a path present only in the fallback groups, true finds the group
                // and false returns null.
                if (checkExeLanguage)
                {
                    if (jigs.ContainsKey(path))
                    {
                        return jigs[path];
                    }
                    jigs = PartsSheets.GetPartsJointGroups();
                }
                if (!jigs.ContainsKey(path))
                {
                    return null;
                }
                return jigs[path];
            }
            return null;
        }

        /// <summary>
        /// 分岐グループを取得 (現在の設定言語を優先的にチェックする)
        /// </summary>
        /// <returns>分岐グループ (見つからない場合はnull)</returns>
        public PartsJointGroup GetJointGroup()
        {
            // Most lookups that feed FacilityEntity use this fallback form through
            // GetPartsFolders(true). Default node creation, renaming and ExistJoint pass false
            // instead.
            return this.GetJointGroup(true);
        }
        #endregion publicメソッド（String型パス指定）

        #region IReadOrWrite メンバ

        /// <summary>
        /// 辞書形式でのファイル読込
        /// </summary>
        /// <param name="reader">DictionaryReader</param>
        /// <param name="key">キー</param>
        public void Read(DictionaryReader reader, string key)
        {
            // Counters and keys are refilled by ref from the reader for each entry.
            int nodeCount = 0;
            int keyListCount = 0;
            string keyListKey = null;
            string sheetID = null;

            //Format ver1.30.4
            reader.ReadString(key + ".Name", ref this.name);

            //条件
            this.conditions = new PartsSubSetJointConditions();
            // Conditions are always replaced by a fresh object before reading, so a loaded joint
            // has non-null conditions even when the stored data had none.
            conditions.Read(reader, key + ".Co");

            //分岐グループオブジェクトを取得するキー
            reader.ReadString(key + ".Path", ref this.path);
            //ノードディクショナリ
            bool exsitLan = false;
            //ver1.32.0 多言語対応
            SpotPartsTreeLanguage lan = Application.SpotPartsTreeDefaultLanguage;
            // Any previous nodes are discarded. When ".Count" is missing, the dictionary ends up
            // empty, not null.
            this.nodes = new Dictionary<string, List<PartsSubSetJointTypeNode>>();
            // The layout is: key.Count is the number of shape types, key.i.Key is the shape type,
            // key.i.Count is the list length, and node j is under key.i.j. For example, with key
            // "J": "J.0.Key"="S", "J.0.Count"=2, and nodes under "J.0.0" and "J.0.1".
            if (reader.ReadInt32(key + ".Count", ref nodeCount))
            {
                for (int i = 0; i < nodeCount; ++i)
                {
                    // Reset before each read so that a missing ".Key" entry cannot reuse the
                    // previous entry's shape type.
                    keyListKey = null;
                    if (reader.ReadString(key + "." + i + ".Key", ref keyListKey))
                    {
                        // An entry with a missing or empty key is skipped together with its nodes.
                        // The index i still advances, so the following entries keep their
                        // numbering.
                        if (!String.IsNullOrEmpty(keyListKey))
                        {
                            List<PartsSubSetJointTypeNode> keyList = new List<PartsSubSetJointTypeNode>();
                            if (reader.ReadInt32(key + "." + i + ".Count", ref keyListCount))
                            {
                                for (int j = 0; j < keyListCount; ++j)
                                {
                                    PartsSubSetJointTypeNode node = new PartsSubSetJointTypeNode(this.parent);
                                    node.Read(reader, key + "." + i + "." + j);
                                    // (i + j) == 0 holds only for the first node of the first
                                    // entry. That node's sheet ID gives the language guess; if the
                                    // first entry was skipped, no node provides one.
                                    if (node.JointData != null && (i + j) == 0)
                                    {
                                        lan = PartsSheet.GetLanguage(node.JointData.SheetID);
                                        exsitLan = true;
                                    }
                                    keyList.Add(node);
                                }
                            }
                            // Dictionary.Add throws ArgumentException if the same shape type
                            // appears twice in the stored data.
                            this.nodes.Add(keyListKey, keyList);
                        }
                    }
                }
            }
            // The fallback reads the fixed key "P.0.SheetID", which is not built from key, and
            // only uses it when it is non-empty.
            if (!exsitLan)
            {
                sheetID = null;
                reader.ReadString("P.0.SheetID", ref sheetID);
                if (!String.IsNullOrEmpty(sheetID))
                {
                    lan = PartsSheet.GetLanguage(sheetID);
                }
            }
            //カスタムデータ
            bool custom = false;
            // If ".Custom" is absent, custom stays false and any previous custom data is dropped.
            reader.ReadBoolean(key + ".Custom", ref custom);
            if (custom)
            {
                this.customData = new SettingsProvider();
                this.customData.Read(reader, key + ".Custom");
            }
            else
            {
                this.customData = null;
            }
            //多言語対応
            reader.ReadEnum<SpotPartsTreeLanguage>(key + ".Language", ref lan);
            // The guessed language was passed by ref as the default value, so a stored ".Language"
            // entry overrides it; without that entry the guess, or else the application default,
            // is kept.
            this.language = lan;
        }

        /// <summary>
        /// 辞書形式でのファイル書込
        /// </summary>
        /// <param name="writer">DictionaryWriter</param>
        /// <param name="key">キー</param>
        public void Write(DictionaryWriter writer, string key)
        {
            string key2;
            int i;
            int j;
            string name = this.name;
            writer.WriteString(key + ".Name", name);


            //条件
            if (this.conditions != null)
            {
                // No ".Co" entries are written for null conditions. Read then creates an empty
                // set, so null comes back as an empty set after a round trip.
                this.conditions.Write(writer, key + ".Co");
            }
            //分岐グループオブジェクトを取得するキー
            string path = this.path;
            writer.WriteString(key + ".Path", path);

            //ノードディクショナリ
            Dictionary<string, List<PartsSubSetJointTypeNode>> nodes = this.nodes;
            string keyListKey;
            List<PartsSubSetJointTypeNode> keyList;
            // When the dictionary is null, no ".Count" is written, so Read restores an empty
            // dictionary rather than null.
            if (nodes != null)
            {
                key2 = ".Count";
                writer.WriteInt32(key + key2, nodes.Count);
                i = 0;
                // i numbers the keys in enumeration order, which produces the key.i.* layout that
                // Read walks from 0 to Count - 1.
                foreach (string key2Key in nodes.Keys)
                {
                    keyListKey = key2Key;
                    key2 = ".Key";
                    writer.WriteString(key + "." + i + key2, keyListKey);
                    // For a null list the ".Key" is still written but no per-entry ".Count". Read
                    // then stores an empty list under that shape type.
                    keyList = this.nodes[key2Key];
                    if (keyList != null)
                    {
                        key2 = ".Count";
                        writer.WriteInt32(key + "." + i + key2, keyList.Count);
                        j = 0;
                        // The Count check makes this do-while behave like a plain while loop over
                        // the list.
                        if (0 < keyList.Count)
                        {
                            do
                            {
                                // A null node is skipped, but the written count still includes it,
                                // so its index is left without entries.
                                if (keyList[j] != null)
                                {
                                    key2 = ".";
                                    keyList[j].Write(writer, key + "." + i + key2 + j);
                                }
                                j = j + 1;
                            }
                            while (j < keyList.Count);
                        }
                    }
                    i = i + 1;
                }
            }
            SettingsProvider customData = this.customData;
            if (customData != null)
            {
                // The flag and the data share the ".Custom" prefix; Read checks the flag first and
                // only then reads the data.
                writer.WriteBoolean(key + ".Custom", true);
                customData.Write(writer, key + ".Custom");
            }
            else
            {
                writer.WriteBoolean(key + ".Custom", false);
            }
            //多言語対応
            SpotPartsTreeLanguage lan = this.language;
            // The language is always written, so Read uses it instead of the guess taken from the
            // first node's sheet.
            writer.WriteEnum<SpotPartsTreeLanguage>(key + ".Language", lan);
            // Only keeps this object reachable until this point; it has no other effect on the
            // data.
            System.GC.KeepAlive(this);
        }
        #endregion

        #region 継手ノード系メソッド

        /// <summary>
        /// 継手ノード追加
        /// </summary>
        /// <param name="jointType">形状タイプ</param>
        /// <param name="node">家口継手ノード</param>
        public void AddNode(string jointType, PartsSubSetJointTypeNode node)
        {
            // The dictionary is created on demand. A new type gets a one-element list, and an
            // existing type appends at the end, which is the lowest priority in Find's scan. The
            // same node can be added twice.
            if (nodes == null)
            {
                nodes = new Dictionary<string, List<PartsSubSetJointTypeNode>>();
            }
            if (!nodes.ContainsKey(jointType))
            {
                List<PartsSubSetJointTypeNode> keyList = new List<PartsSubSetJointTypeNode>();
                keyList.Add(node);
                nodes.Add(jointType, keyList);
            }
            else
            {
                nodes[jointType].Add(node);
            }
        }

        /// <summary>
        /// 継手ノード挿入
        /// </summary>
        /// <param name="jointType">形状タイプ</param>
        /// <param name="index">インデックス</param>
        /// <param name="node">家口継手ノード</param>
        public void InsertNode(string jointType, int index, PartsSubSetJointTypeNode node)
        {
            // For an existing type, List.Insert throws ArgumentOutOfRangeException when index is
            // negative or greater than Count. For an unknown type the index is ignored and the
            // node becomes the first element of a new list.
            List<PartsSubSetJointTypeNode> keyList = this[jointType];
            if (keyList != null)
            {
                keyList.Insert(index, node);
            }
            else
            {
                AddNode(jointType, node);
            }
        }

        /// <summary>
        /// 継手ノード削除
        /// </summary>
        /// <param name="jointType">形状タイプ</param>
        /// <param name="index">削除インデックス</param>
        public void RemoveAtNode(string jointType, int index)
        {
            // An unknown type is ignored. An out-of-range index throws from List.RemoveAt. A list
            // emptied this way stays under its key until DeleteJointTypeNodeKeyByOptimize removes
            // it.
            List<PartsSubSetJointTypeNode> keyList = this[jointType];
            if (keyList != null)
            {
                keyList.RemoveAt(index);
            }
        }

        /// <summary>
        /// 全ノードクリア
        /// </summary>
        public void ClearNode()
        {
            // Removes the entries but keeps the dictionary object, so nodes stays non-null after
            // this.
            if (nodes != null)
            {
                nodes.Clear();
            }
        }

        #endregion 継手ノード系メソッド

        #region 継手マッチ系メソッド

        /// <summary>
        /// リストアイテムとの条件マッチ判定(１接続口)
        /// </summary>
        /// <param name="items"> チェーンアイテム </param>
        /// <param name="partMatch"></param>
        /// <returns></returns>
        public bool IsMatch(ChainedItems items, ref bool partMatch)
        {
            // With no conditions, partMatch is left unchanged.
            if (this.conditions == null)
            {
                //条件なしはマッチ
                return true;
            }
            // The condition set decides the match and writes partMatch.
            bool match = this.conditions.IsMatch(items, ref partMatch);
            System.GC.KeepAlive(this);
            return match;
        }

        /// <summary>
        /// リストアイテムとの条件マッチ判定(１接続口)
        /// </summary>
        /// <param name="items"> チェーンアイテム </param>
        /// <returns></returns>
        public bool IsMatch(ChainedItems items)
        {
            // Same rule as the overload above, but without the partial-match flag.
            if (this.conditions == null)
            {
                //条件なしはマッチ
                return true;
            }
            bool match = this.conditions.IsMatch(items);
            System.GC.KeepAlive(this);
            return match;
        }

        /// <summary>
        /// 指定した部品IDと一致する継手リスト内のインデックス取得
        /// </summary>
        /// <param name="partsID">部品ID</param>
        /// <param name="jointType">形状タイプ</param>
        /// <returns>継手リスト内にpartIDと一致するインデックス (指定した部品IDを含まない場合は-1)</returns>
        public int GetPartsSubSetJointTypeNodeIndex(PartsID partsID, string jointType)
        {
            // Only the sheet and folder are compared, not the item. For example, in a list [A, B,
            // A2] where A and A2 share a folder, the result is 0. The result is -1 for an unknown
            // type, an empty list or no match.
            List<PartsSubSetJointTypeNode> keyList = this[jointType];
            if (keyList != null && keyList.Count > 0)
            {
                int index = 0;
                foreach (PartsSubSetJointTypeNode jointNode in keyList)
                {
                    if (partsID.IsEqualFolder(jointNode.JointData.SheetID, jointNode.JointData.FolderID))
                    {
                        return index;
                    }
                    ++index;
                }
            }
            return -1;
        }

        /// <summary>
        /// 検索
        /// </summary>
        /// <param name="sizetable">サイズテーブル</param>
        /// <param name="jointType">形状タイプ</param>
        /// <param name="inputItems">チェーンアイテム</param>
        /// <param name="parentNo"></param>
        /// <param name="reverse"></param>
        /// <param name="result">検索結果</param>
        /// <param name="otherJointCcontainsSH">
        /// 反転状態で、他の接続口側の継手にS(H)があるかどうか
        /// S(H)じゃなかったら、S(H)を検索する
        ///</param>
        /// <returns></returns>
        public PartsID Find(SizeTable sizetable, string jointType, ChainedItems inputItems, short parentNo, ref bool reverse, ref PartsSubSetJointData.FindResult result, bool otherJointCcontainsSH)
        {
            // defaultReverse is the reverse flag that belongs to bestPartsID. The ref parameter
            // reverse tracks the node currently being tried and is set from defaultReverse before
            // returning a best candidate.
            bool defaultReverse = false;
            PartsID bestPartsID = null;
            PartsID tmpPartsID = null;
            PartsID lastPartsID = null;
            PartsID reversePartsID = null;
            // A score of 0 means "no size-up candidate yet" in the comparisons below, so the first
            // size-up candidate is always accepted.
            double bestSizeScore = 0.0f;
            PartsSubSetJointData.FindResult bestResult = PartsSubSetJointData.FindResult.Match;
            ChainedItems items;
            bool areaCondition = false;

            // A null dictionary or an empty requested type skips everything and returns null.
            if (this.nodes != null && !String.IsNullOrEmpty(jointType))
            {
                if (Application.Debug)
                {
                    Application.Message.Debug("継手検索表示", String.Format("\t・{0}から検索します", this.name));
                }
                // The search works on a copy, so the port swaps below never change the caller's
                // collection.
                items = new ChainedItems();
                items.Copy(inputItems);

                //両切りS字の場合は反転する
                bool isTwoCutsScurve = false;
                // When only the opposite vertical variant of T-90 exists, it is used with ports 1
                // and 2 swapped. For example, "T-90(U)" with only "T-90(D)" configured searches
                // "T-90(D)", and the returned reverse flag is flipped.
                if (!this.nodes.ContainsKey(jointType))
                {
                    if (jointType == "T-90(U)" && this.nodes.ContainsKey("T-90(D)"))
                    {
                        jointType = "T-90(D)";
                        isTwoCutsScurve = true;
                    }
                    else if (jointType == "T-90(D)" && this.nodes.ContainsKey("T-90(U)"))
                    {
                        jointType = "T-90(U)";
                        isTwoCutsScurve = true;
                    }
                }
                if (isTwoCutsScurve)
                {
                    // The swap is built from inputItems and replaces the copy made above.
                    items = ExchangeChainedItemSize(inputItems, 1, 2);
                }
                // Fallback chain for a missing type: "S(H)" becomes "S"; then (U) or (D) is
                // stripped under the cardboard or rectangular rule; then the type is cut to its
                // first character; and finally "C" gives null and anything else gives the question
                // parts ID.
                if (!this.nodes.ContainsKey(jointType))
                {
                    //S(H)検索作成
                    if (jointType == "S(H)")
                    {
                        // When the other port's joint is already S(H), this search returns null
                        // instead of falling back to "S", so both ends are not S(H).
                        if (otherJointCcontainsSH)
                        {
                            //両端がS(H)は検索しない
                            return null;
                        }
                        jointType = "S";
                    }
                    if (!this.nodes.ContainsKey(jointType))
                    {
                        //ダンボール局部のS(D)は(U)を取り除いて検索する
                        //ex) S(UD), S(DU)->S(UD), S(U)->S(UD) など
                        if (IsCardboardJoint() == true || (IsRectJoint() == true && IsBusductSameChainedItemSize(jointType, inputItems) == false))
                        {
                            //(U)(D)が含まれていたら、(U)(D)を取り除いて検索
                            if (jointType.Contains("(U)") == true)
                            {
                                jointType = jointType.Replace("(U)", "");
                            }
                            else if (jointType.Contains("(D)") == true)
                            {
                                jointType = jointType.Replace("(D)", "");
                            }                            
                        }

                        if (!this.nodes.ContainsKey(jointType))
                        {
                            //最大は1桁。2桁以上、括弧されている場合は、最後の括弧を取り除いて、１桁の条件にする (3.2.0:L-22.5対応)
                            //ex) S(UD), S(DU)->S, T-90(D)->T, さらにいない場合はエラー
                            //多言語対応前はここで削除していたが、条件付きの場合は複数存在するので、削除しない。（T-90(D)とか ex) R-90(A/C)）
                            //L-90（紛体）が(D)ll[D:上] or (U)l[U：下]どちらが検索に引っ掛かってもうまくいかないので抜ける
                            if (IsBendJoint() == false || !(jointType.Contains("(")))
                            {
                                jointType = jointType.Substring(0, 1);
                            }
                            if (!this.nodes.ContainsKey(jointType))
                            {
                                //Cタイプの特別処理(U)→局部家口。(D)→抜口
                                //ドア口などはC(U)は引っかかってぐるぐる同じ回転が行われ・・・
                                //ここでヒットしないなら処理回転抜け
                                if (jointType == "C")
                                {
                                    return null;
                                }


                                //多言語対応
                                return PartsID.GetQuestionPartsID(this.language);
                            }
                        }
                    }
                }
                //size最大継手をリストから探す
                List<PartsSubSetJointTypeNode> nodeList = this.nodes[jointType];
                // From here on, jointType is the key actually found in the dictionary, so the "S"
                // and CanJointReverse checks below see the normalised type.
                bestPartsID = null;
                lastPartsID = null;
                bestResult = PartsSubSetJointData.FindResult.Match;
                areaCondition = false;
                bool matched = false;
                int layer;
                // Pass 0 uses areaCondition false. Each pass that neither matches nor returns sets
                // areaCondition true, so passes 1 and 2 hand true to node.Find. Pass 1 also skips
                // nodes whose joint data has differing junctions, and pass 2 does not.
                for (layer = 0; layer < 3; ++layer)
                {
                    if (layer > 0 && Application.Debug)
                    {
                        Application.Message.Debug("継手検索表示", "\t条件を緩和" + layer);
                    }
                    // Scores restart in each pass, but bestPartsID is not reset. A candidate kept
                    // by the same-size S rule therefore carries into the next pass, where weaker
                    // results cannot displace it.
                    bestSizeScore = 0;
                    double sizeScore = 0;
                    int maxSizeup = 0;
                    int maxSizeupSub = 0;
                    foreach (PartsSubSetJointTypeNode node in nodeList)
                    {
                        if (layer != 2 && areaCondition)
                        {
                            //ver2.0から、「緩和」で、「位置合わせ品の内外が一致しない時は緩和は効かない」
                            //エリア属性の場合はlayer２まで継続する
                            if (!node.JointData.IsSameJunctions())
                            {
                                continue;
                            }
                        }
                        // Only nodes whose own conditions accept the ports are searched; the
                        // others are passed over silently.
                        if (node.IsMatch(items) == true)
                        {
                            // Cleared before each forward attempt, so reverse is true only after a
                            // reversed full match.
                            reverse = false;
                            tmpPartsID = null;
                            // node.Find writes the candidate ID, its size score and the size-up
                            // count into tmpPartsID, sizeScore and maxSizeup.
                            PartsSubSetJointData.FindResult findResult = node.Find(sizetable, items, parentNo, ref tmpPartsID, ref sizeScore, areaCondition, ref maxSizeup);
                            // The caller's result is overwritten for every node tried, so after a
                            // full scan it reflects the last node, unless a reversed full match
                            // sets it to Match.
                            result = findResult;
                            lastPartsID = tmpPartsID;
                            switch (findResult)
                            {
                                // A larger size-up count wins, and a tie goes to the smaller
                                // score. For example: A (count 1, score 5) is taken first; B (1,
                                // 3) replaces it; then C (2, 9) replaces B.
                                case PartsSubSetJointData.FindResult.Sizeuped:
                                    if (bestSizeScore == 0 || maxSizeup > maxSizeupSub || (maxSizeup == maxSizeupSub && bestSizeScore > sizeScore))
                                    {
                                        bestSizeScore = sizeScore;
                                        bestPartsID = tmpPartsID;
                                        defaultReverse = reverse;
                                        maxSizeupSub = maxSizeup;
                                        bestResult = PartsSubSetJointData.FindResult.Sizeuped;
                                    }
                                    break;
                                // These weaker results only fill an empty slot, so the first such
                                // node in list order is kept.
                                case PartsSubSetJointData.FindResult.MismatchesRoot:
                                case PartsSubSetJointData.FindResult.MatchPartCondition:
                                case PartsSubSetJointData.FindResult.MismatchesRootPartCondition:
                                    if (bestPartsID == null)	//ベスト部品IDが未設定ならば更新する。
                                    {
                                        bestPartsID = tmpPartsID;
                                        defaultReverse = reverse;
                                        bestResult = result;
                                    }
                                    break;
                            }
                            //ベストなパターンなら、チェック終了
                            if (result == PartsSubSetJointData.FindResult.Match)
                            {
                                matched = true;
                                break;
                            }

                            //部分条件の結果を優先順位の区分にまとめる
                            PartsSubSetJointData.FindResult resultLevel;
                            // This folds the part-condition variants into their plain levels and
                            // Mismatches into NotFound, so that the reversed retry below can be
                            // gated by level.
                            switch (result)
                            {
                                case PartsSubSetJointData.FindResult.MatchPartCondition:
                                    resultLevel = PartsSubSetJointData.FindResult.Match;
                                    break;
                                case PartsSubSetJointData.FindResult.SizeupedPartCondition:
                                    resultLevel = PartsSubSetJointData.FindResult.Sizeuped;
                                    break;
                                case PartsSubSetJointData.FindResult.MismatchesRootPartCondition:
                                    resultLevel = PartsSubSetJointData.FindResult.MismatchesRoot;
                                    break;
                                case PartsSubSetJointData.FindResult.Mismatches:
                                    resultLevel = PartsSubSetJointData.FindResult.NotFound;
                                    break;
                                default:
                                    resultLevel = result;
                                    break;
                            }

                            //反転した接続チャンネルをチェックする条件にする
                            bool reverseAreaCondition = areaCondition;
                            if (layer == 0 && node.JointData.IsSameJunctions())
                            {
                                reverseAreaCondition = true;
                            }
                            // The retry runs only for shape types listed in CanJointReverse, and
                            // only when IsReverseChainedItem accepts the node's reversed junctions
                            // for ports 1 and 2. It searches a copy with those two ports swapped.
                            if (this.CanJointReverse(jointType) && PartsSubSet.IsReverseChainedItem(reverseAreaCondition, node.JointData.ReverseJunction(), items[1], items[2], sizetable))
                            {
                                if (Application.Debug)
                                {
                                    Application.Message.Debug("継手検索表示", "\t口の材料や凹凸タイプを反転して検索");
                                }
                                reversePartsID = null;
                                ChainedItems itemsTmp = ExchangeChainedItemSize(items, 1, 2);
                                PartsSubSetJointData.FindResult findResultTmp = node.Find(sizetable, itemsTmp, parentNo, ref reversePartsID, ref sizeScore, areaCondition, ref maxSizeup);
                                // A reversed result is considered only when the forward level was
                                // NotFound or Sizeuped. A reversed size-up competes under the same
                                // ranking rule. A weaker reversed result replaces the best only
                                // after a forward NotFound, and it replaces the best even when one
                                // is already set. A reversed full match becomes the answer with
                                // reverse set to true.
                                if (resultLevel == PartsSubSetJointData.FindResult.NotFound || resultLevel == PartsSubSetJointData.FindResult.Sizeuped)
                                {
                                    if (findResultTmp == PartsSubSetJointData.FindResult.Sizeuped)
                                    {
                                        if (bestSizeScore == 0 || maxSizeup > maxSizeupSub || (maxSizeup == maxSizeupSub && bestSizeScore > sizeScore))
                                        {
                                            bestSizeScore = sizeScore;
                                            bestPartsID = reversePartsID;
                                            defaultReverse = true;
                                            maxSizeupSub = maxSizeup;
                                            bestResult = PartsSubSetJointData.FindResult.Sizeuped;
                                        }
                                    }
                                    else if ((findResultTmp == PartsSubSetJointData.FindResult.MismatchesRoot || findResultTmp == PartsSubSetJointData.FindResult.MatchPartCondition || findResultTmp == PartsSubSetJointData.FindResult.MismatchesRootPartCondition) && resultLevel == PartsSubSetJointData.FindResult.NotFound)
                                    {
                                        bestPartsID = reversePartsID;
                                        defaultReverse = true;
                                        bestResult = findResultTmp;
                                    }
                                    else if (findResultTmp == PartsSubSetJointData.FindResult.Match)
                                    {
                                        tmpPartsID = reversePartsID;
                                        result = PartsSubSetJointData.FindResult.Match;
                                        reverse = true;
                                    }
                                }
                            }

                            //ベストなパターンなら、チェック終了
                            if (result == PartsSubSetJointData.FindResult.Match)
                            {
                                matched = true;
                                break;
                            }
                        }
                    }
                    // A full match, forward or reversed, skips the remaining passes.
                    if (matched)
                    {
                        break;
                    }

                    //bestPartIDがnullじゃない=条件に合致する部品が見つかった
                    //S字で両方が同じ大きさの場合は、条件を緩和して検索を続ける
                    if (bestPartsID != null)
                    {
                        // For "S", a best item ID of the form "a×b" with equal numbers keeps
                        // searching in the next pass. For example, "200×200" continues, while
                        // "200×150" returns here. The pos > 0 check requires text before the last
                        // "×".
                        bool sameSize = false;
                        if (jointType == "S")
                        {
                            int pos = bestPartsID.ItemID.LastIndexOf("×");
                            if (pos > 0)
                            {
                                string itemName = bestPartsID.ItemID.Substring(0, pos);
                                string rotateItemName = bestPartsID.ItemID.Substring(pos + 1);
                                double itemSize = StringConvert.ToDouble(itemName);
                                double rotateItemSize = StringConvert.ToDouble(rotateItemName);
                                sameSize = (itemSize == rotateItemSize);
                            }
                        }
                        if (!sameSize)
                        {
                            // The flag belonging to the best candidate is restored and then
                            // inverted for the swapped T-90 case.
                            reverse = defaultReverse;
                            if (isTwoCutsScurve)
                            {
                                reverse = !defaultReverse;
                            }
                            // The candidate instance is returned as is, with its item ID. The
                            // fallback after all three passes instead returns a copy with the item
                            // ID cleared.
                            return bestPartsID;
                        }
                    }

                    areaCondition = true;
                }

                // The loop variable layer keeps the pass in which the match happened, which is
                // checked next.
                if (matched)
                {
                    // For an "S" match in pass 0, when the best candidate came from a
                    // part-condition match, nodes are scanned for the one in the best candidate's
                    // folder. If that part's 分岐タイプ property equals "F", the best candidate and its
                    // reverse flag replace the full match.
                    if (layer == 0 && jointType == "S" && bestPartsID != null && bestResult == PartsSubSetJointData.FindResult.MatchPartCondition)
                    {
                        foreach (PartsSubSetJointTypeNode node in nodeList)
                        {
                            if (bestPartsID.IsEqualFolder(node.JointData.SheetID, node.JointData.FolderID))
                            {
                                PartsItem pi = PartsSheets.GetPartsItem(bestPartsID);
                                if (pi != null)
                                {
                                    string bunki = "F";
                                    if (pi.GetPropertyValue("分岐タイプ") == bunki)
                                    {
                                        //分岐タイプが「F」の場合は、いくら条件が厳しくても、S(U)[D:下]部品になる
                                        tmpPartsID = bestPartsID;
                                        reverse = defaultReverse;
                                        break;
                                    }
                                    else if (tmpPartsID.IsEqualFolder(node.JointData.SheetID, node.JointData.FolderID))
                                    {
                                        //ベスト部品IDが同等の部品IDのものであれば、検索終了。（例：同じ部品の同じ口どうしでの採用サイズ違い）
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    //両切りS字の場合は反転する
                    if (isTwoCutsScurve)
                    {
                        // Undoes the port swap made for the opposite T-90 variant.
                        reverse = !reverse;
                    }
                    // A new PartsID is returned, so the caller does not hold the node's instance.
                    return new PartsID(tmpPartsID);
                }

                //両切りS字の場合は反転する
                if (isTwoCutsScurve)
                {
                    // The flip also applies when no full match was found.
                    reverse = !reverse;
                }
                // With no full match, the best candidate identifies the folder only: its copy has
                // the item ID cleared. Without a best candidate, the raw ID from the last node
                // tried is returned, which may be null.
                if (bestPartsID != null)
                {
                    PartsID retPartsID = new PartsID(bestPartsID);
                    retPartsID.ItemID = "";
                    return retPartsID;
                }
                return lastPartsID;
            }

            return null;
        }

        /// <summary>
        /// 分岐グループのデフォルト部品から継手ノードを作成する
        /// </summary>
        /// <param name="rectAngleDuct"></param>
        public bool SetNodesDefault(bool rectAngleDuct)
        {
            // Existing nodes are removed first. Folders come from this language's group only,
            // without the fallback.
            if (this.nodes != null)
            {
                this.nodes.Clear();
            }
            List<PartsFolder> folders = GetPartsFolders(false);
            // The result is true whenever group folders exist, even if no folder qualifies and no
            // node is added.
            if (folders != null && folders.Count != 0)
            {
                //フォルダから形状タイプを作る
                foreach (PartsFolder folder in folders)
                {
                    //形状タイプを持っていない場合は、分岐グループに存在したとしても無視
                    if (String.IsNullOrEmpty(folder.GetPropertyValue("形状タイプ", "")))
                    {
                        continue;
                    }

                    //デフォルトを持っていない場合は、分岐グループに存在したとしても無視
                    if (folder.GetPropertyValue("デフォルト", "") == "TRUE")
                    {
                        string jType = null;
                        Dictionary<short, JunctionCondition> jCon = null;
                        GetJointData(folder, ref jType, ref jCon);
                        if (!String.IsNullOrEmpty(jType))
                        {
                            //部品を追加
                            PartsSubSetJointTypeNode jn = new PartsSubSetJointTypeNode(this.parent);
                            PartsSubSetJointData joint = new PartsSubSetJointData(this.parent);
                            joint.JointName = folder.GetPropertyValue("名称");	//名称
                            // For example, sheet "S1" and folder "F9" give "GUID\S1\F9", which is
                            // the form IsJointSetting compares against.
                            joint.AssemblyPath = "GUID\\" + folder.SheetID + "\\" + folder.FolderID;	//部品アセンブリ
                            joint.JunctionConditions = jCon;

                            //jointを更新
                            PartsFolder jfolder = joint.GetPartsFolder();
                            // The joint resolves its folder from the assembly path just set and
                            // then refreshes itself from it, so these three assignments must come
                            // first.
                            joint.UpdateFromParts(jfolder);
                            jn.JointData = joint;

                            // Nodes are appended in folder order, which becomes their search order
                            // in Find.
                            this.AddNode(jType, jn);
                        }
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// フォルダー属性の情報から形状タイプと接続チャンネル配列を作る
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="jointType"></param>
        /// <param name="junctionConditions"></param>
        public static bool GetJointData(PartsFolder folder, ref string jointType, ref Dictionary<short, JunctionCondition> junctionConditions)
        {
            // A null folder returns false and leaves both ref arguments unchanged. Otherwise they
            // are replaced, and a missing shape type yields an empty string.
            if (folder != null)
            {
                jointType = folder.GetPropertyValue("形状タイプ", "");
                junctionConditions = new Dictionary<short, JunctionCondition>();
                string key;

                foreach (string propKey in folder.GetPropertyKeys())
                {
                    key = propKey;

                    // The last character of a property key gives the port number from the circled
                    // digits. ① gives port 1, ② gives port 2, and so on. Keys that
                    // do not end in a circled digit give 0 and are ignored.
                    short no = (short)("①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳".IndexOf(key[key.Length - 1]) + 1);

                    // For example, "接合工法タイプ②" sets ConnectTypeName on port 2. A circled-digit key
                    // with some other prefix still creates an empty entry for its port.
                    if (no > 0)
                    {
                        JunctionCondition jc;
                        // One JunctionCondition per port collects the method, concave/convex and
                        // material names from separate properties.
                        if (junctionConditions.ContainsKey(no))
                        {
                            jc = junctionConditions[no];
                        }
                        else
                        {
                            jc = new JunctionCondition();
                            junctionConditions.Add(no, jc);
                        }

                        if (key.StartsWith("接合工法タイプ"))
                        {
                            jc.ConnectTypeName = folder.GetPropertyValue(key);
                        }
                        else if (key.StartsWith("接合凹凸タイプ"))
                        {
                            jc.InsertTypeName = folder.GetPropertyValue(key);
                        }
                        else if (key.StartsWith("接合材料タイプ"))
                        {
                            jc.PipeTypeName = folder.GetPropertyValue(key);
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 継手設定されているかどうかを調べる
        /// </summary>
        /// <param name="jointType"></param>
        /// <param name="jointPath"></param>
        /// <returns></returns>
        public bool IsJointSetting(string jointType, string jointPath)
        {
            // An exact type is tried first, then its first character; for example, a missing
            // "L-90(D)" is looked up as "L". The assembly path must match exactly, which is
            // case-sensitive.
            if (this.nodes != null && !String.IsNullOrEmpty(jointType))
            {
                if (!this.nodes.ContainsKey(jointType))
                {
                    jointType = jointType.Substring(0, 1);
                    if (!this.nodes.ContainsKey(jointType))
                    {
                        return false;
                    }
                }
                List<PartsSubSetJointTypeNode> nodeList = this.nodes[jointType];
                if (nodeList != null && nodeList.Count != 0)
                {
                    foreach (PartsSubSetJointTypeNode jointTypeNode in nodeList)
                    {
                        if (jointTypeNode.JointData != null)
                        {
                            if (jointTypeNode.JointData.AssemblyPath == jointPath)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// 角ダクト継手かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsRectJoint()
        {
            // True when any folder of this language's group, without fallback, has a rectangular
            // entity type. Find calls this during type fallback, so it re-resolves the folders on
            // each such call.
            List<PartsFolder> folders = GetPartsFolders(false);
            if (folders != null && folders.Count != 0)
            {
                foreach (PartsFolder folder in folders)
                {
                    if (FacilityEntity.IsRectJoint(folder.EntityTypeName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 指定した接続口の通り番号を交換した接続チャンネル配列を取得
        /// </summary>
        /// <param name="items"></param>
        /// <param name="no1"></param>
        /// <param name="no2"></param>
        public static ChainedItems ExchangeChainedItemSize(ChainedItems items, short no1, short no2)
        {
            // The result holds copies, and only their port numbers change. For example, ports {1,
            // 2, 3} with no1 = 1 and no2 = 2 give 1→2, 2→1 and 3 unchanged. If only one of the two
            // ports exists, it keeps its number. Null or empty input gives an empty collection,
            // not null.
            ChainedItems retItems = new ChainedItems();
            if (items != null && items.Count > 0)
            {
                foreach (ChainedItem tItem in items.Dictionary.Values)
                {
                    ChainedItem item = new ChainedItem();
                    item.Copy(tItem);
					if (tItem.No == no1 && items.ContainsKey(no2))
					{
						item.No = no2;
					}
					else if (tItem.No == no2 && items.ContainsKey(no1))
					{
						item.No = no1;
					}
                    retItems.Add(item);
                }
            }
            return retItems;
        }

        /// <summary>
        /// バスダクトのL-90で接続口のサイズが一致するかどうかチェック
        /// </summary>
        /// <param name="jointType"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        public bool IsBusductSameChainedItemSize(string jointType, ChainedItems items)
        {
            // Only an "L-90(" type with both ports in the busduct category is checked; every other
            // case returns true.
            if (items != null)
            {
                if (jointType.StartsWith("L-90(") == true)
                {
                    ChainedItem item1 = items[1];
                    ChainedItem item2 = items[2];
                    if (item1 != null && item2 != null && item1.Size.IsElBusductCategory() && item2.Size.IsElBusductCategory())
                    {
                        // When the two ports differ in both normal and Y direction and port 1's
                        // normal is parallel to port 2's Y vector, the sizes must match crosswise.
                        // For example, port 1 at W = 400, H = 100 and port 2 at W = 100, H = 400
                        // match. Parallel ports need equal W and H.
                        if (item1.Normal.IsParallel(item2.Normal) == false && item1.YVector.IsParallel(item2.YVector) == false)
                        {
                            if (item1.Normal.IsParallel(item2.YVector) == false)
                            {
                                return true;
                            }
                            return item1.Size.W == item2.Size.H && item1.Size.H == item2.Size.W;
                        }
                        return item1.Size.W == item2.Size.W && item1.Size.H == item2.Size.H;
                    }   
                }
            }
            return true;
        }

        /// <summary>
        /// チェーンアイテムのコピーを取得
        /// </summary>
        /// <param name="items"></param>
        public ChainedItems CopyChainedItems(ChainedItems items)
        {
            // Each copy takes port 1's size. For example, port 1 at 300×200 and port 2 at 250×150
            // give two copies that are both 300×200.
            ChainedItems retItems = new ChainedItems();
            ChainedItem st1 = items[1];
            if (items != null && items.Count > 0)
            {
                foreach (ChainedItem tItem in items.Dictionary.Values)
                {
                    ChainedItem item = new ChainedItem();
                    item.Copy(tItem);
                    item.Size.Copy(st1.Size);
                    retItems.Add(item);
                }
            }
            return retItems;
        }
        #endregion 継手マッチ系メソッド

        #region 部品データ系メソッド

        /// <summary>
        /// 言語対応（名称変更、部品変更で呼ばれる
        /// </summary>
        /// <param name="language"></param>
        public void ConvertParts(SpotPartsTreeLanguage language)
        {
            // The language is set first, so the folder lookup below uses the new language's group.
            this.language = language;

            if (this.nodes != null && this.nodes.Count != 0)
            {
                foreach (List<PartsSubSetJointTypeNode> noteList in nodes.Values)
                {
                    if (noteList != null && noteList.Count != 0)
                    {
                        foreach (PartsSubSetJointTypeNode jointData in noteList)
                        {
                            // Each node converts its own parts to the same language.
                            jointData.ConvertParts(language);
                        }
                    }
                }
            }

            List<PartsFolder> folders = GetPartsFolders(false);
            if (folders != null && folders.Count != 0)
            {
                foreach (PartsFolder folder in folders)
                {
                    // The tree for the target language is searched by the folder's full ID;
                    // folders that are not in that tree are passed over.
                    SpotPartsTreeItem item = Application.get_SpotPartsTreeSystem(language).FindTreeItem(folder.FolderFullID);
                    if (item != null)
                    {
                        SpotPartsTree parent = item.Parent;
                        if (parent != null)
                        {
                            //名称を技術の名称なる法方に変える
                            //分岐グループを探す
                            SpotPartsTree tmp = parent;
                            // The walk climbs from the item's parent until a node of level 3 or
                            // less. For example, levels 5 → 4 → 3 stop at 3, and that node's name
                            // becomes the joint name. Only the first folder that reaches such a
                            // node is used.
                            while (tmp != null)
                            {
                                if (tmp.Level <= 3)
                                {
                                    break;
                                }
                                tmp = tmp.Parent;
                            }
                            if (tmp != null)
                            {
                                this.name = tmp.Name;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // Only keeps this object reachable; it does not touch the data.
                System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 変換情報（追加、削除時に使われる）
        /// </summary>
        /// <param name="infos"></param>
        public void ConvertParts(PathConvertInfos infos)
        {
            //分岐グループ名を変更
            string tmp = infos.Convert("分岐グループ\\" + this.path);
            // The path changes only when the conversion changed the prefixed string. The
            // "分岐グループ\\" prefix is removed from the stored result.
            if (tmp != "分岐グループ\\" + this.path)
            {
                // For example, path "A_B" is converted as "分岐グループ\A_B". A result of "分岐グループ\C_D"
                // is stored as "C_D", and an unchanged result leaves the path as it is.
                this.path = tmp.StartsWith("分岐グループ\\") ? tmp.Substring("分岐グループ\\".Length) : tmp;
            }

            if (this.nodes != null && this.nodes.Count != 0)
            {
                foreach (List<PartsSubSetJointTypeNode> noteList in nodes.Values)
                {
                    if (noteList != null && noteList.Count != 0)
                    {
                        foreach (PartsSubSetJointTypeNode jointData in noteList)
                        {
                            // Every node is converted with the same infos, so node paths follow
                            // the same renames.
                            jointData.ConvertParts(infos);
                        }

                    }
                }
            }
            //名称
            List<PartsFolder> folders = GetPartsFolders(false);
            if (folders != null && folders.Count != 0)
            {
                foreach (PartsFolder folder in folders)
                {
                    // This overload uses the default tree, not a tree for this joint's language.
                    SpotPartsTreeItem item = Application.SpotPartsTreeSystem.FindTreeItem(folder.FolderFullID);
                    if (item != null)
                    {
                        SpotPartsTree parent = item.Parent;
                        if (parent != null)
                        {
                            //名称を技術の名称なる法方に変える
                            //分岐グループを探す
                            SpotPartsTree tmpTree = parent;
                            while (tmpTree != null)
                            {
                                if (tmpTree.Level <= 3)
                                {
                                    break;
                                }
                                tmpTree = tmpTree.Parent;
                            }
                            if (tmpTree != null)
                            {
                                this.name = tmpTree.Name;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                System.GC.KeepAlive(this);
            }
        }

		/// <summary>
		/// 継手名称やエンドチェンジを作る
		/// </summary>
		/// <returns></returns>
		public bool ConvertParts2()
		{
            // Existing nodes are kept. At most one node is added, and false means no folder
            // qualified or the group was missing.
            List<PartsFolder> folders = GetPartsFolders(false);
            if (folders != null && folders.Count != 0)
            {
                //フォルダから形状タイプを作る
				foreach (PartsFolder folder in folders)
				{
					//形状タイプを持っていない場合は、分岐グループに存在したとしても無視
                    if (String.IsNullOrEmpty(folder.GetPropertyValue("形状タイプ", "")))
					{
						continue;
					}
					//継手設備以外
					if (!FacilityEntity.IsPipeBend(folder.EntityTypeName))
					{
						continue;
					}
					string jType = null;
					Dictionary<short, JunctionCondition> jCon = null;
                    GetJointData(folder, ref jType, ref jCon);
					if (!String.IsNullOrEmpty(jType))
					{
						//部品を追加
						PartsSubSetJointTypeNode jn = new PartsSubSetJointTypeNode(this.parent);
						PartsSubSetJointData joint = new PartsSubSetJointData(this.parent);
						joint.JointName = folder.GetPropertyValue("名称");	//名称
						joint.AssemblyPath = "GUID\\" + folder.SheetID + "\\" + folder.FolderID;	//部品アセンブリ
						joint.JunctionConditions = jCon;

						//jointを更新
						PartsFolder jfolder = joint.GetPartsFolder();
						joint.UpdateFromParts(jfolder);
						jn.JointData = joint;

						this.AddNode(jType, jn);
						// Stops at the first qualifying folder, so only the first qualifying
						// folder in group order becomes a node.
						return true;	
					}
				}
				return false;
			}
			return false;
		}

        #endregion 部品データ系メソッド

        #region 配管継手判定

        /// <summary>
        /// ダクト　Zフロアーエルボの情報を取得
        /// </summary>
        /// <returns></returns>
        public PartsID GetDuctElbowFolderPartsID()
        {
            // This lookup and the ones below pass the group's folders with the language fallback,
            // and FacilityEntity picks the part ID.
            PartsID retPartsID = FacilityEntity.GetDuctElbowFolderPartsID(GetPartsFolders(true));
            System.GC.KeepAlive(this);
            return retPartsID;
        }

        /// <summary>
        /// ダクトのホッパーの情報を取得
        /// </summary>
        /// <returns></returns>
        public PartsID GetDuctHopperFolderPartsID()
        {
            // A cardboard path selects the cardboard hopper lookup; any other path uses the
            // general duct hopper.
            if (this.IsCardboardJoint())
            {
                PartsID retPartsID = FacilityEntity.GetCardboardDuctHopperFolderPartsID(GetPartsFolders(true));
                System.GC.KeepAlive(this);
                return retPartsID;
            }
            else
            {
                PartsID retPartsID = FacilityEntity.GetDuctHopperFolderPartsID(GetPartsFolders(true));
                System.GC.KeepAlive(this);
                return retPartsID;
            }
        }

        /// <summary>
        /// ダンボールダクトのホッパーの情報を取得
        /// </summary>
        /// <returns></returns>
        public PartsID GetCardboardDuctHopperFolderPartsID()
        {
            // Same folders as above, but the cardboard lookup is used regardless of the path.
            PartsID retPartsID = FacilityEntity.GetCardboardDuctHopperFolderPartsID(GetPartsFolders(true));
            System.GC.KeepAlive(this);
            return retPartsID;
        }



        /// <summary>
        /// Sカーブの情報を取得
        /// </summary>
        /// <returns></returns>
        public PartsID GetDuctScurveFolderPartsID()
        {
            // The cardboard path decides between the two S-curve lookups, as in the hopper case.
            if (this.IsCardboardJoint())
            {
                PartsID retPartsID = FacilityEntity.GetCardboardDuctScurveFolderPartsID(GetPartsFolders(true));
                System.GC.KeepAlive(this);
                return retPartsID;
            }
            else
            {
                PartsID retPartsID = FacilityEntity.GetDuctScurveFolderPartsID(GetPartsFolders(true));
                System.GC.KeepAlive(this);
                return retPartsID;
            }
        }



        /// <summary>
        /// バンプホッパーの情報を取得
        /// </summary>
        /// <returns></returns>
        public PartsID GetDuctBumpHopperFolderPartsID()
        {
            PartsID retPartsID = FacilityEntity.GetDuctBumpHopperFolderPartsID(GetPartsFolders(true));
            System.GC.KeepAlive(this);
            return retPartsID;
        }

        /// <summary>
        /// キューブ　シリンダ用のバンプホッパーの情報を取得
        /// </summary>
        /// <returns></returns>
        public PartsID GetDuctCubeCylinderBumpHopperFolderPartsID(bool checkExeLanguage)
        {
            // The caller decides whether the language fallback applies, unlike the parameterless
            // overload below.
            PartsID retPartsID = FacilityEntity.GetDuctCubeCylinderBumpHopperFolderPartsID(GetPartsFolders(checkExeLanguage));
            System.GC.KeepAlive(this);
            return retPartsID;
        }

        /// <summary>
        /// キューブ　シリンダ用のバンプホッパーの情報を取得
        /// </summary>
        /// <returns></returns>
        public PartsID GetDuctCubeCylinderBumpHopperFolderPartsID()
        {
            PartsID retPartsID = FacilityEntity.GetDuctCubeCylinderBumpHopperFolderPartsID(GetPartsFolders(true));
            System.GC.KeepAlive(this);
            return retPartsID;
        }

        /// <summary>
        /// ダクト分岐の情報を取得
        /// </summary>
        /// <returns></returns>
        public PartsID GetDuctBranchFolderPartsID()
        {
            // Branch, separator and rack lookups share this form and differ only in which
            // FacilityEntity method picks the part.
            PartsID retPartsID = FacilityEntity.GetDuctBranchFolderPartsID(GetPartsFolders(true));
            System.GC.KeepAlive(this);
            return retPartsID;
        }

        /// <summary>
        /// 二口ダクト分岐のセパレータの情報を取得
        /// </summary>
        /// <returns></returns>
        public PartsID GetDuctSeparaterFolderPartsID()
        {
            PartsID retPartsID = FacilityEntity.GetDuctSeparaterFolderPartsID(GetPartsFolders(true));
            System.GC.KeepAlive(this);
            return retPartsID;
        }

        /// <summary>
        /// ダクト2分岐の情報を取得
        /// </summary>
        /// <returns></returns>
        public PartsID GetDuctBranch2FolderPartsID()
        {
            PartsID retPartsID = FacilityEntity.GetDuctBranch2FolderPartsID(GetPartsFolders(true));
            System.GC.KeepAlive(this);
            return retPartsID;
        }

        /// <summary>
        /// ダクト3分岐の情報を取得
        /// </summary>
        /// <returns></returns>
        public PartsID GetDuctBranch3FolderPartsID()
        {
            PartsID retPartsID = FacilityEntity.GetDuctBranch3FolderPartsID(GetPartsFolders(true));
            System.GC.KeepAlive(this);
            return retPartsID;
        }

        /// <summary>
        /// ダクト3口のセパレータの情報を取得
        /// </summary>
        /// <returns></returns>
        public PartsID GetDuctSeparater3FolderPartsID()
        {
            PartsID retPartsID = FacilityEntity.GetDuctSeparater3FolderPartsID(GetPartsFolders(true));
            System.GC.KeepAlive(this);
            return retPartsID;
        }

        /// <summary>
        /// エルボの取得
        /// </summary>
        /// <returns></returns>
        public PartsID GetElRackElbowFolderPartsID()
        {
            PartsID retPartsID = FacilityEntity.GetElRackElbowFolderPartsID(GetPartsFolders(true));
            System.GC.KeepAlive(this);
            return retPartsID;
        }

        /// <summary>
        /// 分岐部品の取得
        /// </summary>
        /// <returns></returns>
        public PartsID GetElRackFittingElbowFolderPartsID()
        {
            PartsID retPartsID = FacilityEntity.GetElRackFittingElbowFolderPartsID(GetPartsFolders(true));
            System.GC.KeepAlive(this);
            return retPartsID;
        }

        /// <summary>
        /// ダクト円形分岐ホッパーを取得する
        /// </summary>
        /// <returns></returns>
        public PartsID GetCircleDuctHopperFolderPartsID()
        {
            PartsID retPartsID = FacilityEntity.GetCircleDuctHopperFolderPartsID(GetPartsFolders(true));
            System.GC.KeepAlive(this);
            return retPartsID;
        }

        /// <summary>
        /// らせんダクトエルボの情報を取得
        /// </summary>
        /// <returns></returns>
        public PartsID GetSpiralDuctElbowFolderPartsID(double ductSize, double curvature)
        {
            // The duct size and curvature are passed through unchanged to the FacilityEntity
            // selection.
            PartsID retPartsID = FacilityEntity.GetSpiralDuctElbowFolderPartsID(GetPartsFolders(true), ductSize, curvature);
            System.GC.KeepAlive(this);
            return retPartsID;
        }

        /// <summary>
        /// スパイラルダクトが含まれる部品書名称（「スパイラルダクト90（鏡）」「スパイラルダクト90（国交省基準）」）を取得する。
        /// </summary>
        /// <returns></returns>
        public string GetSpiralPartsSheet()
        {
            // Returns the sheet ID of the first folder whose parts ID lies in a spiral parts
            // sheet, or null when there is none.
            List<PartsFolder> folders = this.GetPartsFolders(true);
            if (folders != null && folders.Count > 0)
            {
                foreach (PartsFolder folder in folders)
                {
                    string fID = folder.FolderID;
                    PartsID partsID = new PartsID(folder.SheetID, fID);
                    if (partsID != null && partsID.IsSpiralPartsSheet())
                    {
                        string sheetId = folder.SheetID;
                        return sheetId;
                    }
                }
            }
            return null;
        }

        #endregion 配管継手判定

        #region オーバーライド

        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            PartsSubSetJoint joint = obj as PartsSubSetJoint;
            if (joint == null)
            {
                return false;
            }

            // Fields are compared in order: name, conditions, path, custom data, nodes. The first
            // difference returns false.
            if (this.name != joint.name)
            {
                System.GC.KeepAlive(this);
                return false;
            }

            // Going through the property creates empty condition sets on both joints when their
            // fields are null, so comparing changes that state.
            if (!this.Conditions.Equals(joint.Conditions))
            {
                System.GC.KeepAlive(this);
                return false;
            }

            if (this.path != joint.path)
            {
                System.GC.KeepAlive(this);
                return false;
            }

            SettingsProvider targetData = joint.customData;
            if (!SettingsProvider.Equal(this.customData, targetData))
            {
                System.GC.KeepAlive(this);
                return false;
            }
            Dictionary<string, List<PartsSubSetJointTypeNode>> thisNodes = this.nodes;
            Dictionary<string, List<PartsSubSetJointTypeNode>> targetNodes = joint.nodes;
            // When both dictionaries exist, they must have equal counts and the same keys. Each
            // pair of lists is compared element-wise by position, so the same nodes in another
            // order are unequal. A pair where either list is null is not compared.
            if (thisNodes != null && targetNodes != null)
            {
                if (thisNodes.Count != targetNodes.Count)
                {
                    System.GC.KeepAlive(this);
                    return false;
                }
                else
                {
                    foreach (string key in this.nodes.Keys)
                    {
                        if (!joint.nodes.ContainsKey(key))
                        {
                            System.GC.KeepAlive(this);
                            return false;
                        }
                        else
                        {
                            if (this[key] != null && joint[key] != null)
                            {
                                if (this[key].Count != joint[key].Count)
                                {
                                    System.GC.KeepAlive(this);
                                    return false;
                                }
                                else
                                {
                                    for (int i = 0; i < this[key].Count; ++i)
                                    {
                                        if (!this[key][i].Equals(joint[key][i]))
                                        {
                                            System.GC.KeepAlive(this);
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        #endregion オーバーライド

        #region 部品書更新等に伴う対応メソッド

        /// <summary>
        /// 同じ部品が存在するかどうか
        /// </summary>
        /// <param name="folderFullPath"></param>
        /// <returns></returns>
        public bool ExistJoint(string folderFullPath)
        {
            // Uses this language's group without fallback and compares each item's full folder ID
            // exactly.
            PartsJointGroup jg = GetJointGroup(false);
            if (jg != null)
            {
                foreach (PartsJointGroupItem jgi in jg)
                {
                    if (jgi != null && jgi.FolderFullID == folderFullPath)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion 部品書更新等に伴う対応メソッド

        #region WCF通信

        /// <summary>
        /// Nodes is always set, even when empty. Null lists are left out, conditions are filled
        /// only when present, and custom data is cloned.
        /// </summary>
        public PartsSubSetJointInfo GetPartsSubSetJointInfo()
        {
            PartsSubSetJointInfo info = new PartsSubSetJointInfo();
            info.Name = name;
            if (conditions != null)
            {
                info.Conditions = conditions.GetPartsSubSetJointConditionsInfo();
            }
            info.Path = path;
            info.Nodes = new Dictionary<string, List<PartsSubSetJointTypeNodeInfo>>();
            if (nodes != null && nodes.Count > 0)
            {
                foreach (string key in nodes.Keys)
                {
                    if (nodes[key] != null)
                    {
                        List<PartsSubSetJointTypeNodeInfo> list = new List<PartsSubSetJointTypeNodeInfo>();
                        for (int i = 0; i < nodes[key].Count; i++)
                        {
                            list.Add(nodes[key][i].GetPartsSubSetJointTypeNodeInfo());
                        }
                        info.Nodes[key] = list;
                    }
                }
            }
            SettingsProvider provider = this.customData;
            if (provider != null)
            {
                info.CustomData = provider.Clone();
            }
            info.Language = language;
            return info;
        }

        /// <summary>
        /// Null info returns false and leaves the joint unchanged. Name, path and language are
        /// always overwritten. Conditions, nodes and custom data are replaced only when info
        /// carries them (nodes only when the map is non-empty), so otherwise the current values
        /// stay.
        /// </summary>
        public bool SetPartsSubSetJointInfo(PartsSubSetJointInfo info)
        {
            if (info == null)
            {
                return false;
            }
            this.name = info.Name;
            if (info.Conditions != null)
            {
                this.conditions = new PartsSubSetJointConditions();
                this.conditions.SetPartsSubSetJointConditionsInfo(info.Conditions);
            }
            this.path = info.Path;
            if (info.Nodes != null && info.Nodes.Count > 0)
            {
                this.nodes = new Dictionary<string, List<PartsSubSetJointTypeNode>>();
                foreach (string key in info.Nodes.Keys)
                {
                    if (info.Nodes[key] != null)
                    {
                        List<PartsSubSetJointTypeNode> list = new List<PartsSubSetJointTypeNode>();
                        for (int i = 0; i < info.Nodes[key].Count; i++)
                        {
                            // Nodes are created with this joint's parent, as in Copy and Read.
                            PartsSubSetJointTypeNode node = new PartsSubSetJointTypeNode(this.parent);
                            node.SetPartsSubSetJointTypeNodeInfo(info.Nodes[key][i]);
                            list.Add(node);
                        }
                        // Indexer assignment means a key delivered again replaces the earlier list
                        // instead of throwing.
                        this.nodes[key] = list;
                    }
                }
            }
            SettingsProvider provider = info.CustomData;
            if (provider != null)
            {
                this.customData = provider.Clone();
            }
            this.language = info.Language;
            return true;
        }

        #endregion WCF通信

        #region プライベートメソッド

        /// <summary>
        /// 曲管かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsBendJoint()
        {
            // Exact comparison of the path with four fixed values. Find uses this result to keep
            // parenthesised types whole.
            if (Path == "ベンド_ベンド")
            {
                return true;
            }
            if (Path == "フレキベンド_フレキベンド")
            {
                return true;
            }
            if (Path == "電気ベンド_電気ベンド")
            {
                return true;
            }
            if (Path == "ケーブルベンド_ケーブルベンド")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 冷媒用継手
        /// </summary>
        /// <returns></returns>
        public bool IsRefrigerantJoint()
        {
            // 冷媒用継手( 1管式)
            if (Path == "冷媒用継手_冷媒継手(1管式)")
            {
                // True for the three refrigerant paths only; any other path, including null, gives
                // false.
                return true;
            }
            // 冷媒用継手(2管式)
            else if (Path == "冷媒用継手_冷媒継手(2管式)")
            {
                return true;
            }
            // 冷媒用継手(3管式)
            else if (Path == "冷媒用継手_冷媒継手(3管式)")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ダンボールの継手かどうか
        /// </summary>
        /// <returns></returns>
        public bool IsCardboardJoint()
        {
            // One fixed path. It drives the (U)/(D) stripping in Find and the choice between the
            // hopper and S-curve lookups.
            if (Path == "ダンボールダクト_ダンボールダクト局部")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 最適化用ノードキー取得
        /// </summary>
        /// <returns></returns>
        public List<string> GetDeleteJointTypeNodeKeysByOptimize()
        {
            // Keys are only collected here, because removing them while enumerating the dictionary
            // would throw. For example, {"S": [], "L": [n]} yields ["S"], which is then passed to
            // DeleteJointTypeNodeKeyByOptimize.
            List<string> deleteKeys = new List<string>();
            if (this.nodes != null && this.nodes.Count > 0)
            {
                foreach (string jointTypeNode in this.nodes.Keys)
                {
                    if (this[jointTypeNode] == null || this[jointTypeNode].Count == 0)
                    {
                        deleteKeys.Add(jointTypeNode);
                    }
                }
            }
            System.GC.KeepAlive(this);
            return deleteKeys;
        }

        /// <summary>
        /// 最適化用ノードキー削除
        /// </summary>
        /// <returns></returns>
        public void DeleteJointTypeNodeKeyByOptimize(List<string> deleteKeys)
        {
            if (this.nodes != null && this.nodes.Count > 0)
            {
                // Dictionary.Remove ignores keys that are absent; a null or empty dictionary skips
                // the loop.
                foreach (string jointTypeNode in deleteKeys)
                {
                    this.nodes.Remove(jointTypeNode);
                }
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 反転可能な継手かどうか
        /// </summary>
        /// <param name="jointType"></param>
        /// <returns></returns>
        private bool CanJointReverse(string jointType)
        {
            // Exact string match, so suffixed forms such as "L-90(D)" are not reversible. Find
            // calls this with the type after its fallbacks.
            if (
                jointType == "T-90" ||
                jointType == "S" ||
                jointType == "S(H)" ||
                jointType == "L-90" || 
                jointType == "L-45" || 
                jointType == "X-90" || 
                jointType == "L-180" || 
                jointType == "L-80" || 
                jointType == "L-60" || 
                jointType == "L-30" || 
                jointType == "L-22.5" || 
                jointType == "L-11.25" || 
                jointType == "L-10" || 
                jointType == "L-5.625" || 
                jointType == "L")
            {
                return true;
            }
            return false;
        }

        #endregion プライベートメソッド
    }
}
