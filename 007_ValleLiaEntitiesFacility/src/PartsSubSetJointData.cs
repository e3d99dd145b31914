/*
 * Holds one joint entry of a parts subset and finds the catalogue part that fits a set of chained
 * connection points. The joint points to a PartsFolder through a backslash path; its second and
 * third segments are the sheet and folder IDs. The folder is reached through the parent subset's
 * sheets or, if there is no parent, through sheets passed to the constructor. UpdateFromParts
 * turns the folder's properties into per-point junction conditions, a root number and a main size
 * count, then parses the folder's item IDs into cached size rows. Find checks connection
 * conditions and picks a bus-duct, duct, pipe or refrigerant search from point 1's size type.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using ValleLia;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Databases;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 継手パーツサブセット継手データ
    /// </summary>
    [Serializable()]
    public class PartsSubSetJointData
    {
        #region 変数

        /// <summary>
        /// Saved by Write and compared by Equals; within the searches it only appears in Find's
        /// debug output.
        /// </summary>
        private string jointName = null;           //継手名称
        /// <summary>
        /// Backslash-separated path in which segment 1 is the sheet ID and segment 2 the folder ID,
        /// so "GUID\S1\F1" yields sheet "S1" and folder "F1", the form SetPartsSubSetJointDataInfo
        /// builds. Copy, Read and SetPartsSubSetJointDataInfo assign this field directly, so they
        /// bypass the AssemblyPath setter.
        /// </summary>
        private string assemblyPath = null;         //アセンブリ挿入パス

        /// <summary>
        /// Keyed by connection point number. UpdateFromParts files every property that has no
        /// trailing circled numeral, or no junction prefix, under key 0, and the indexer falls back
        /// to key 0, so that entry is the default for points without their own entry.
        /// </summary>
        private Dictionary<short, JunctionCondition> junctionConditions;    //接合条件
        /// <summary>
        /// 1 to 20 for a circled numeral, -1 when the folder value is "不定", and 0 when the value is
        /// not in the numeral list. The searches reject a part on root grounds only when this is
        /// above 0 and differs from a non-zero parent number.
        /// </summary>
        private short rootNo = 0;                   //主管位置
        /// <summary>
        /// One row per item ID of the folder, in ItemIDs order. It is built on demand by
        /// UpdatePartsSizeies, set to null by Read so the next search rebuilds it, and deep-copied
        /// by Copy.
        /// </summary>
        private List<List<double>> partsSizies = null;                      //パーツ名をサイズのリストに変換したリスト
        /// <summary>
        /// Read, Copy, the setter and SetPartsSubSetJointDataInfo store into this, but the
        /// MainSizeCount getter overwrites it on every call. Write and GetPartsSubSetJointDataInfo
        /// read the field itself, so they output whatever the last getter call or assignment left.
        /// </summary>
        private short mainSizeCount = 0;            //メインサイズ数

        /// <summary>
        /// When set, it takes precedence over partsSheets in the PartsSheets property, and
        /// therefore in every folder lookup.
        /// </summary>
        private PartsSubSet parent = null;                              //親
        /// <summary>
        /// Excluded from [Serializable] formatting, so after binary deserialization only the parent
        /// route to the sheets remains.
        /// </summary>
        [NonSerialized()]
        private PartsSheets partsSheets = null;                         //シートを保管している機能ブロックに依存するパーツシートリスト

        /// <summary>
        /// Cached segments of assemblyPath. They are also loaded from ".SheetID"/".FolderID" by
        /// Read and from the info object, and they are filled lazily by the SheetID and FolderID
        /// getters when empty.
        /// </summary>
        private string sheetID = null;
        private string folderID = null;

        #endregion


        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="partsSheets">シートを保管している機能ブロックに依存するパーツシートリスト</param>
        public PartsSubSetJointData(PartsSheets partsSheets)
        {
            // Sheets-only form; parent stays null, so PartsSheets returns these sheets.
            this.partsSheets = partsSheets;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent">親</param>
        public PartsSubSetJointData(PartsSubSet parent)
        {
            // Parent form; folder lookups go through parent.GetPartsSheets() on each call.
            this.parent = parent;
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// 継手名称
        /// </summary>
        public string JointName
        {
            get
            {
                return jointName;
            }

            set
            {
                jointName = value;
            }
        }

        /// <summary>
        /// アセンブリ挿入パス
        /// </summary>
        public string AssemblyPath
        {
            get
            {
                return assemblyPath;
            }

            set
            {
                assemblyPath = value;
                // IDs are refreshed only when the path has at least three segments; a null, empty
                // or shorter path such as "A\B" leaves the previously cached sheet and folder IDs
                // in place.
                if (!string.IsNullOrEmpty(value))
                {
                    string[] strs = assemblyPath.Split('\\');
                    if (strs != null && strs.Length > 2)
                    {
                        sheetID = strs[1];
                        folderID = strs[2];
                    }
                }
            }
        }

        /// <summary>
        /// 主管位置
        /// </summary>
        public short RootNo
        {
            get
            {
                return rootNo;
            }

            set
            {
                rootNo = value;
            }
        }

        /// <summary>
        /// 接合条件
        /// </summary>
        /// <param name="no">接続口番号</param>
        /// <returns>JunctionCondition 接合条件</returns>
        public JunctionCondition this[short no]
        {
            get
            {
                // Looks up the exact point first, then the key-0 default. With entries {0: c0, 1:
                // c1}, this[1] gives c1, this[2] gives c0, and with no 0 entry this[2] gives null.
                if (junctionConditions == null)
                {
                    return null;
                }
                else if (junctionConditions.ContainsKey(no))
                {
                    return junctionConditions[no];
                }
                if (junctionConditions.ContainsKey(0))
                {
                    return junctionConditions[0];
                }
                return null;
            }
        }

        /// <summary>
        /// 接合条件
        /// </summary>
        public Dictionary<short, JunctionCondition> JunctionConditions
        {
            get
            {
                return junctionConditions;
            }

            set
            {
                junctionConditions = value;
            }
        }

        /// <summary>
        /// パーツ名をサイズのリストに変換したリスト
        /// </summary>
        public List<List<double>> PartsSizies
        {
            get
            {
                return partsSizies;
            }

            set
            {
                partsSizies = value;
            }
        }

        /// <summary>
        /// メインサイズ数
        /// </summary>
        public short MainSizeCount
        {
            get
            {
                // Recomputed from the folder on every read and stored back: 2 when "形状タイプ" starts
                // with "B" and "メインサイズ" is not "FALSE", otherwise 1. With no reachable folder it
                // returns 1 whatever was stored.
                bool trueOn = true;
                mainSizeCount = 1;
                PartsFolder partsFolder = GetPartsFolder();
                if (partsFolder != null)
                {
                    string val = partsFolder.GetPropertyValue("形状タイプ");
                    if (!string.IsNullOrEmpty(val) && val.StartsWith("B"))
                    {
                        trueOn = true;
                        mainSizeCount = 2;
                        val = partsFolder.GetPropertyValue("メインサイズ");
                        if (!string.IsNullOrEmpty(val))
                        {
                            trueOn = trueOn && (val != "FALSE");
                        }
                        // trueOn can only turn false here through a "FALSE" main-size value, which
                        // drops a "B" shape back to one main size.
                        if (mainSizeCount == 2 && !trueOn)
                        {
                            mainSizeCount = 1;
                        }
                    }
                }

                return mainSizeCount;
            }

            set
            {
                // The stored value survives only until the next read of this property, which
                // replaces it.
                mainSizeCount = value;
            }
        }

        /// <summary>
        /// シートを保管している機能ブロックに依存するパーツシートリスト
        /// </summary>
        public PartsSheets PartsSheets
        {
            get
            {
                // The parent's sheets are fetched fresh on every access, so a change on the parent
                // side is seen at once.
                if (parent != null)
                {
                    return parent.GetPartsSheets();
                }
                else if (partsSheets != null)
                {
                    return partsSheets;
                }
                return null;
            }
        }

        /// <summary>
        /// 部品構成の定義に使用するID
        /// </summary>
        public string SheetID
        {
            get
            {
                // Needs only two path segments, whereas FolderID needs three, so "A\B" gives sheet
                // "B" and no folder.
                if (string.IsNullOrEmpty(sheetID))
                {
                    if (!string.IsNullOrEmpty(assemblyPath))
                    {
                        string[] strs = assemblyPath.Split('\\');
                        if (strs != null && strs.Length > 1)
                        {
                            sheetID = strs[1];
                        }
                    }
                }
                return sheetID;
            }
        }

        /// <summary>
        /// 部品のフォルダ名
        /// </summary>
        public string FolderID
        {
            get
            {
                // Same lazy fill as SheetID, using segment 2 of the path.
                if (string.IsNullOrEmpty(folderID))
                {
                    if (!string.IsNullOrEmpty(assemblyPath))
                    {
                        string[] strs = assemblyPath.Split('\\');
                        if (strs != null && strs.Length > 2)
                        {
                            folderID = strs[2];
                        }
                    }
                }
                return folderID;
            }
        }

        #endregion

        #region public メソッド

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="source">コピー元</param>
        public void Copy(PartsSubSetJointData source)
        {
            // parent and partsSheets are not copied, so the target keeps its own route to the
            // folders.
            this.jointName = source.jointName;
            this.assemblyPath = source.assemblyPath;
            this.rootNo = source.rootNo;
            this.mainSizeCount = source.mainSizeCount;
            this.sheetID = source.sheetID;
            this.folderID = source.folderID;

            // A fresh dictionary is created even when the source has none, so a copy of a source
            // with null conditions holds an empty dictionary. The JunctionCondition objects
            // themselves are shared with the source, not cloned.
            this.junctionConditions = new Dictionary<short, JunctionCondition>();
            if (source.junctionConditions != null)
            {
                foreach (short key in source.junctionConditions.Keys)
                {
                    junctionConditions.Add(key, source.junctionConditions[key]);
                }
            }

            // Size rows are copied value by value, so editing the copy's rows leaves the source's
            // rows unchanged.
            this.partsSizies = null;
            if (source.partsSizies != null)
            {
                this.partsSizies = new List<List<double>>();
                foreach (List<double> srcdouble in source.partsSizies)
                {
                    List<double> ddouble = new List<double>();
                    foreach (double val in srcdouble)
                    {
                        ddouble.Add(val);
                    }

                    this.partsSizies.Add(ddouble);
                }
            }
        }
        /// <summary>
        /// 継手データを読み込み
        /// </summary>
        /// <param name="reader">DictionaryReader</param>
        /// <param name="key">キー</param>
        public void Read(DictionaryReader reader, string key)
        {
            // Keys are the caller's prefix plus a suffix, matching what Write produces; fields
            // whose key is absent keep their current values.
            reader.ReadString(key + ".Name", ref jointName);
            reader.ReadString(key + ".Path", ref assemblyPath);
            reader.ReadString(key + ".SheetID", ref sheetID);
            reader.ReadString(key + ".FolderID", ref folderID);

            // The dictionary is replaced only when ".CoCount" exists; otherwise any conditions
            // already held are kept.
            int count = 0;
            if (reader.ReadInt32(key + ".CoCount", ref count))
            {
                this.junctionConditions = new Dictionary<short, JunctionCondition>();
                for (int i = 0; i < count; i++)
                {
                    short key2 = 0;
                    // Each slot stores its point number under ".Co.<slot>.Key"; a slot whose key
                    // cannot be read is skipped, so fewer entries than CoCount may result.
                    if (reader.ReadInt16(key + ".Co." + i + ".Key", ref key2))
                    {
                        JunctionCondition junctionCondition = new JunctionCondition();
                        junctionCondition.Read(reader, key + ".Co." + i);
                        junctionConditions.Add(key2, junctionCondition);
                    }
                }
            }

            // rootNo is not reset first, so a missing ".RootNo" keeps the previous value.
            reader.ReadInt16(key + ".RootNo", ref rootNo);

            // Cleared because the loaded conditions may change the duct/non-duct parsing, so the
            // next search rebuilds the rows.
            this.partsSizies = null;

            // Reset so that a missing ".MainSize" key yields 0 in the field; the getter still
            // recomputes from the folder when read.
            this.mainSizeCount = 0;
            reader.ReadInt16(key + ".MainSize", ref mainSizeCount);
        }

        /// <summary>
        /// 継手データを書き込み
        /// </summary>
        /// <param name="writer">DictionaryWriter</param>
        /// <param name="key">キー</param>
        public void Write(DictionaryWriter writer, string key)
        {
            // The field values are copied into locals and written under the same suffixes Read
            // expects.
            string name = this.jointName;
            writer.WriteString(key + ".Name", name);

            string assemblyPath = this.assemblyPath;
            writer.WriteString(key + ".Path", assemblyPath);

            string sheetID = this.sheetID;
            writer.WriteString(key + ".SheetID", sheetID);

            string folderID = this.folderID;
            writer.WriteString(key + ".FolderID", folderID);

            // When there are no conditions, ".CoCount" is not written, and Read then leaves its
            // existing dictionary untouched.
            Dictionary<short, JunctionCondition> junctionConditions = this.junctionConditions;
            if (junctionConditions != null)
            {
                writer.WriteInt32(key + ".CoCount", junctionConditions.Count);
                int slotIndex = 0;
                // Slots are numbered 0, 1, 2… in enumeration order and each carries its real point
                // number, so Read restores the keys whatever the order.
                foreach (short pointNo in this.junctionConditions.Keys)
                {
                    writer.WriteInt16(key + ".Co." + slotIndex + ".Key", pointNo);
                    this.junctionConditions[pointNo].Write(writer, key + ".Co." + slotIndex);
                    slotIndex++;
                }
            }

            short rootNo = this.rootNo;
            writer.WriteInt16(key + ".RootNo", rootNo);

            // Writes the stored field, not the getter's recomputed value.
            short mainSizeCount = this.mainSizeCount;
            writer.WriteInt16(key + ".MainSize", mainSizeCount);
        }

        /// <summary>
        /// パーツデータから情報を更新
        /// </summary>
        /// <param name="partsFolder">PartsFolder</param>
        /// <returns>bool true:成功　false:失敗</returns>
        public bool UpdateFromParts(PartsFolder partsFolder)
        {
            // Stays true unless a "メインサイズ" property reads "FALSE".
            bool erevreDuctFlag = true;
            if (partsFolder != null)
            {
                // Starts from one main size and a fresh condition set; with a null folder neither
                // is reset and only the final size update runs.
                this.mainSizeCount = 1;
                this.junctionConditions = new Dictionary<short, JunctionCondition>();

                foreach (string key in partsFolder.GetPropertyKeys())
                {
                    // The last character of the property key selects the point. IndexOf gives 0 to
                    // 19 for a circled numeral or -1 otherwise, so "接合工法タイプ②" gives no = 2 and a
                    // key ending in any other character gives 0.
                    int index = key.Length - 1;
                    short no = (short)("①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳".IndexOf(key[index]) + 1);

                    // Any property that is not one of the four junction kinds is forced to point
                    // 0, so an entry at key 0 is created whenever the folder has such a property.
                    if (no < 0
                        || (!key.StartsWith("接合工法タイプ")
                        && !key.StartsWith("接合凹凸タイプ")
                        && !key.StartsWith("接合材料タイプ")
                        && !key.StartsWith("接続口種類"))
                        )
                    {
                        no = 0;
                    }
                    JunctionCondition jundtionCondition;
                    // Properties of the same point, such as "接合工法タイプ①" and "接続口種類①", fill
                    // different fields of one shared condition.
                    if (junctionConditions.ContainsKey(no))
                    {
                        jundtionCondition = junctionConditions[no];
                    }
                    else
                    {
                        jundtionCondition = new JunctionCondition();
                        junctionConditions.Add(no, jundtionCondition);
                    }

                    if (key.StartsWith("接合工法タイプ"))
                    {
                        //ConnectType
                        jundtionCondition.ConnectTypeName = partsFolder.GetPropertyValue(key);
                    }
                    else if (key.StartsWith("接合凹凸タイプ"))
                    {
                        // InsertType 
                        jundtionCondition.InsertTypeName = partsFolder.GetPropertyValue(key);
                    }
                    else if (key.StartsWith("接合材料タイプ"))
                    {
                        // PipeType
                        jundtionCondition.PipeTypeName = partsFolder.GetPropertyValue(key);
                    }
                    else if (key.StartsWith("接続口種類"))
                    {
                        // SizeCategory
                        jundtionCondition.SizeCategory = partsFolder.GetPropertyValue(key);
                    }
                    else if (key.StartsWith("ルーツ位置"))
                    {
                        string fuse = "不定";
                        // "不定" stores -1, which the searches treat like 0 because they only test
                        // root numbers above 0.
                        if (partsFolder.GetPropertyValue(key) == fuse)
                        {
                            this.rootNo = -1;
                        }
                        else
                        {
                            string numberString = "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳";
                            // The whole value is looked up in the numeral list, so "③" gives 3 and
                            // any value not found gives 0.
                            this.rootNo = (short)(numberString.IndexOf(partsFolder.GetPropertyValue(key)) + 1);
                        }
                    }
                    else if (key.StartsWith("形状タイプ"))
                    {
                        if (partsFolder.GetPropertyValue(key).StartsWith("B"))
                        {
                            // Only raises the count; the "メインサイズ" check below may lower it again.
                            mainSizeCount = 2;
                        }
                    }
                    else if (key.StartsWith("メインサイズ"))
                    {
                        // Any single "FALSE" value switches the flag off for good.
                        erevreDuctFlag = erevreDuctFlag && (partsFolder.GetPropertyValue(key) != "FALSE");
                    }
                }
            }

            // Reading MainSizeCount recomputes the count from the folder reached through
            // GetPartsFolder() and stores it, replacing the count built in the loop; the flag then
            // lowers a result of 2 to 1.
            if (MainSizeCount == 2 && !erevreDuctFlag)
            {
                mainSizeCount = 1;
            }

            // The overall result is the size rebuild's: false when the folder is null or has no
            // items, or when no conditions exist.
            return UpdatePartsSizeies(partsFolder);
        }

        /// <summary>
        /// パーツデータから情報を更新
        /// </summary>
        /// <returns>bool true:成功　false:失敗</returns>
        public bool UpdateFromParts()
        {
            // Uses the folder named by the current path and sheets; a null folder is handled by
            // the overload.
            PartsFolder partsFolder = GetPartsFolder();

            return UpdateFromParts(partsFolder);
        }

        /// <summary>
        /// 継手データの検索
        /// </summary>
        /// <param name="sizetable">サイズ変換テーブル</param>
        /// <param name="items">連管要素ディクショナリー</param>
        /// <param name="parentNo">親管番号</param>
        /// <param name="partsID">部品ID</param>
        /// <param name="difference">差分</param>
        /// <param name="alleviation">条件緩和 true:接続条件の検査を行わない</param>
        /// <param name="matchCount">パーツの一致数</param>
        /// <returns>FindResult</returns>
        public FindResult Find(SizeTable sizetable, ChainedItems items, short parentNo, ref PartsID partsID, ref double difference, bool alleviation, ref int matchCount)
        {
            // Created here so that the type-specific searches, which call Clear on it, always
            // receive an instance from this path.
            if (partsID == null)
            {
                partsID = new PartsID();
            }

            if (Application.Debug)
            {
                Application.Message.Debug("継手検索表示", "\r\n" + "\t\t" + "・" + jointName + "(" + assemblyPath + ")");
                // Points are listed by number from 1 up to items.Count; missing numbers are
                // skipped.
                for (int index = 1; index <= items.Count; index++)
                {
                    short key = (short)index;
                    if (items.ContainsKey(key))
                    {
                        Application.Message.Debug("継手検索表示", "\t接続口" + "[" + index + "]=" + items[key].Point);
                        Application.Message.Debug("継手検索表示", "\t         " + items[key].Size + " " + items[key].ConnectTypeName + " " + items[key].InsertTypeName + " " + items[key].PipeTypeName
                            );
                    }
                }
            }

            // Only the pipe and refrigerant searches write difference, so other paths report 0.
            difference = 0.0;
            FindResult findResult = FindResult.Match;

            // 必須選択条件の「接続口種類」が使用可能かを検査
            bool spekePartsEngFlag = false;
            // Skipped when alleviation is set or when no conditions exist, in which case no
            // part-condition downgrade can occur.
            if (!alleviation && this.junctionConditions != null)
            {
                bool canConnect = true;
                if (items != null && items.Count > 0)
                {
                    // An item counts as failing only when this joint has an entry for its own
                    // point number and that entry rejects it. The parent item sets
                    // spekePartsEngFlag only when it does not fail.
                    foreach (ChainedItem item in items.Dictionary.Values)
                    {
                        //「接続口種類」が存在し、変更前の接続口が変更後の接続口に接続が不可なら
                        if (this.junctionConditions.ContainsKey(item.No) && !this[item.No].CanConnect(item))
                        {
                            canConnect = false;
                        }
                        else if (item.No == parentNo)
                        {
                            spekePartsEngFlag = true;
                        }
                    }
                    // Rejects the joint only if some item fails and the parent item did not pass.
                    // Example: parent 1 passes and point 2 fails, so the search continues with the
                    // flag set.
                    if (!canConnect && !spekePartsEngFlag)
                    {
                        return FindResult.MismatchesCondition;
                    }
                }
                // When every item passed, the flag is cleared so the result is not downgraded to a
                // part-condition variant.
                if (canConnect)
                {
                    spekePartsEngFlag = false;
                }
            }

            // this[1] may be the key-0 default. When no condition applies, or its size type is
            // none of those below, the initial Match is returned without a search filling partsID.
            if (junctionConditions != null && this[1] != null)
            {
                SizeType sizeType = this[1].SizeType;
                // The bus-duct category is tested before the size type, so it wins even when the
                // size type is also a duct.
                if (Size.IsElBusductCategory(this[1].SizeCategory))
                {
                    findResult = FindByBusDuct(items, parentNo, ref partsID);
                }
                else if (sizeType == SizeType.RectDuct || sizeType == SizeType.CircleDuct)
                {
                    findResult = FindByDuct(items, parentNo, ref partsID);
                }
                else if (sizeType == SizeType.Pipe)
                {
                    findResult = FindByPipe(sizetable, items, parentNo, ref partsID, ref difference, ref matchCount);
                }
                else if (sizeType == SizeType.RefrigerantPipe || sizeType == SizeType.RefrigerantPipe3)
                {
                    findResult = FindByRefrigerantPipe(sizetable, items, parentNo, ref partsID, ref difference, ref matchCount);
                }
            }

            // Maps results to their part-condition counterparts when the connection check found
            // only a partial fit; NotFound stays NotFound.
            if (spekePartsEngFlag)
            {
                if (findResult == FindResult.Match)
                {
                    findResult = FindResult.MatchPartCondition;
                    if (Application.Debug)
                    {
                        Application.Message.Debug("継手検索表示", "\t\t" + "○完全に一致した継手を取得(工法部分一致):" + partsID.FullID);
                    }
                }
                else if (findResult == FindResult.Sizeuped)
                {
                    findResult = FindResult.SizeupedPartCondition;
                    if (Application.Debug)
                    {
                        Application.Message.Debug("継手検索表示", "\t\t" + "△サイズアップした継手を取得(工法部分一致):" + partsID.FullID);
                    }
                }
                else if (findResult == FindResult.NotFound)
                {
                    if (Application.Debug)
                    {
                        Application.Message.Debug("継手検索表示", "\t\t" + "×継手を取得できなかった");
                    }
                }
                else if (findResult == FindResult.MismatchesRoot)
                {
                    findResult = FindResult.MismatchesRootPartCondition;
                    if (Application.Debug)
                    {
                        Application.Message.Debug("継手検索表示", "\t\t" + "×主管位置が一致しない(工法部分一致)");
                    }
                }
            }
            else if (Application.Debug)
            {
                // Without the partial flag the result is returned unchanged and only logged.
                if (findResult == FindResult.Match)
                {
                    Application.Message.Debug("継手検索表示", "\t\t" + "○完全に一致した継手を取得:" + partsID.FullID);
                }
                else if (findResult == FindResult.Sizeuped)
                {
                    Application.Message.Debug("継手検索表示", "\t\t" + "△サイズアップした継手を取得:" + partsID.FullID);
                }
                else if (findResult == FindResult.NotFound)
                {
                    Application.Message.Debug("継手検索表示", "\t\t" + "×継手を取得できなかった");
                }
                else if (findResult == FindResult.MismatchesRoot)
                {
                    Application.Message.Debug("継手検索表示", "\t\t" + "×主管位置が一致しない");
                }
            }

            return findResult;
        }

        /// <summary>
        /// 継手データの検索(ポリヘッダー用)
        /// </summary>
        /// <param name="sizetable">サイズ変換テーブル</param>
        /// <param name="items">連管要素のディクショナリー</param>
        /// <param name="partsID">部品集合ID</param>
        /// <returns>FindResult 検索結果</returns>
        public FindResult FindByPolyHeader(SizeTable sizetable, ChainedItems items, ref PartsID partsID)
        {
            // Search for headers with many outlets: a clamped main size, then rows sorted before
            // matching.
            PartsFolder partsFolder = GetPartsFolder();
            if (partsFolder == null)
            {
                return FindResult.NotFound;
            }

            // Unlike the other searches, this one creates or clears the ID itself, so callers may
            // pass null.
            if (partsID == null)
            {
                partsID = new PartsID();
            }
            else
            {
                partsID.Clear();
            }

            // An empty cache is rebuilt too, not just a null one, and the search ends if the
            // folder yields no rows.
            if (partsSizies == null || partsSizies.Count == 0)
            {
                UpdatePartsSizeies(partsFolder);
                if (partsSizies == null || partsSizies.Count == 0)
                {
                    return FindResult.NotFound;
                }
            }

            //スポットをチェック
            for (int index = 0; index < partsSizies[0].Count; index++)
            {
                if (partsSizies[0][index] <= 0)
                {
                    return FindResult.NotFound;
                }
            }

            List<double> sizes = new List<double>();

            string key;
            // Points must be numbered 1..items.Count without gaps; each size is converted to its
            // condition's size category before Value1 is taken, and points with no size add
            // nothing.
            for (int index = 1; index <= items.Count; index++)
            {
                short i = (short)index;
                if (!items.ContainsKey(i))
                {
                    sizes.Clear();
                    return FindResult.NotFound;
                }

                if (items[i].Size != null)
                {
                    JunctionCondition j = this[i];
                    if (j != null)
                    {
                        sizes.Add(items[i].Size.ExchangeSizeCategory(sizetable, j.SizeCategory).Value1);
                    }
                    else
                    {
                        sizes.Add(items[i].Size.Value1);
                    }
                }
            }

            // Nothing to match when every point lacks a size.
            if (sizes.Count == 0)
            {
                return FindResult.NotFound;
            }
            // With more than three sizes and rows shorter than the request, trailing sizes are
            // dropped when all equal the last size kept. Row length 3 with [50,25,20,20,20]
            // becomes [50,25,20]; [50,25,20,20,15] stays as is and fails the length test below.
            if (sizes.Count > 3 && partsSizies[0].Count < sizes.Count)
            {
                bool same = false;
                for (int i = partsSizies[0].Count; i < sizes.Count; i++)
                {
                    if (sizes[partsSizies[0].Count - 1] != sizes[i])
                    {
                        same = true;
                    }
                }

                if (!same)
                {
                    while (partsSizies[0].Count < sizes.Count)
                    {
                        sizes.RemoveAt(partsSizies[0].Count);
                    }
                }
            }

            // Lengths are compared against the first row only; rows of other lengths are filtered
            // out later.
            if (partsSizies[0].Count != sizes.Count)
            {
                return FindResult.NotFound;
            }

            // Each row is inserted before the first sorted row that is larger in any column.
            // [40,25] goes before [50,20] because 50 > 40, and [60,10] also goes before it because
            // 20 > 10.
            List<List<double>> sortedPartsSizies = new List<List<double>>();
            foreach (List<double> sizes2 in partsSizies)
            {
                if (sortedPartsSizies.Count == 0)
                {
                    sortedPartsSizies.Add(sizes2);
                }
                else
                {
                    int insert = -1;
                    for (int i = 0; i < sortedPartsSizies.Count; i++)
                    {
                        if (insert >= 0)
                        {
                            break;
                        }
                        for (int j = 0; j < sizes2.Count; j++)
                        {
                            if (sortedPartsSizies[i][j] > sizes2[j])
                            {
                                insert = i;
                                break;
                            }
                        }
                    }
                    if (insert >= 0)
                    {
                        sortedPartsSizies.Insert(insert, sizes2);
                        continue;
                    }
                    sortedPartsSizies.Add(sizes2);
                }
            }

            // minSize and maxSize are the first and last rows of that order.
            FindResult findResult = FindResult.Match;
            List<double> minSize = sortedPartsSizies[0];
            List<double> maxSize = sortedPartsSizies[sortedPartsSizies.Count - 1];
            // A main size below the smallest row is raised to it and the result becomes Sizeuped.
            if (minSize[0] > sizes[0])
            {
                sizes[0] = minSize[0];
                findResult = FindResult.Sizeuped;
            }
            else if (maxSize[0] < sizes[0])
            {
                // Above the largest row, the main size and every branch larger than that row's
                // first value are capped to it, also Sizeuped.
                sizes[0] = maxSize[0];
                for (int i = 1; i < sizes.Count; i++)
                {
                    if (maxSize[0] < sizes[i])
                    {
                        sizes[i] = maxSize[0];
                    }
                }

                findResult = FindResult.Sizeuped;
            }
            else
            {
                // Within range, the main size is snapped to the first sorted row whose first value
                // is equal or larger, and the result stays Match. Rows 25, 32, 40 with a main size
                // of 30 give 32.
                double v = sizes[0];
                foreach (List<double> stack in sortedPartsSizies)
                {
                    if (stack[0] == sizes[0])
                    {
                        v = stack[0];
                        break;
                    }

                    if (stack[0] > sizes[0])
                    {
                        v = stack[0];
                        break;
                    }
                }
                sizes[0] = v;
            }

            List<double> fusedPartsSizie = null;

            // Only rows of the request's length whose first value equals the (adjusted) main size
            // are candidates.
            foreach (List<double> stack in sortedPartsSizies)
            {
                if (stack.Count != sizes.Count || stack[0] != sizes[0])
                {
                    continue;
                }
                List<double> fusedPartsSizie2 = null;
                bool sameFlag = true;
                bool overFlag = false;
                // A branch larger than the row's value rules the row out.
                for (int i = 1; i < sizes.Count; i++)
                {
                    if (sizes[i] > stack[i])
                    {
                        overFlag = true;
                        break;
                    }

                    // The candidate can only ever be the row being examined, so the first row
                    // whose branches all fit becomes the fallback and ends the scan below.
                    if (fusedPartsSizie2 == null)
                    {
                        fusedPartsSizie2 = stack;
                    }
                    else
                    {
                        double tmpVal = stack[i] - sizes[i];
                        if (tmpVal < fusedPartsSizie2[i] - sizes[i])
                        {
                            fusedPartsSizie2 = stack;
                        }
                    }

                    if (sizes[i] != stack[i])
                    {
                        sameFlag = false;
                    }
                }

                if (overFlag)
                {
                    continue;
                }

                // Exact key: main size, then each row value joined by "×", for example [50,25]
                // gives "50×25"; a hit returns Match or the Sizeuped set by clamping.
                if (sameFlag)
                {
                    key = sizes[0].ToString();
                    for (int i = 1; i < stack.Count; i++)
                    {
                        key += "×" + stack[i].ToString();
                    }

                    // Item IDs are compared as strings, so the key must be formatted exactly as
                    // the item ID text.
                    foreach (string item in partsFolder.ItemIDs)
                    {
                        if (item == key)
                        {
                            partsID.SheetID = partsFolder.SheetID;
                            partsID.FolderID = partsFolder.FolderID;
                            partsID.ItemID = item;
                            return findResult;
                        }
                    }
                }

                // With a single size the branch loop does not run, no fallback is taken and the
                // scan moves on.
                if (fusedPartsSizie2 != null)
                {
                    fusedPartsSizie = fusedPartsSizie2;
                    break;
                }
            }

            // The fallback key is built from the chosen row; if several item IDs equal it, the
            // last is kept.
            if (fusedPartsSizie != null)
            {
                key = fusedPartsSizie[0].ToString();
                for (int i = 1; i < fusedPartsSizie.Count; i++)
                {
                    key += "×" + fusedPartsSizie[i].ToString();
                }

                foreach (string item in partsFolder.ItemIDs)
                {
                    if (item == key)
                    {
                        partsID.SheetID = partsFolder.SheetID;
                        partsID.FolderID = partsFolder.FolderID;
                        partsID.ItemID = item;
                    }
                }

                // Sizeuped is returned whether or not an item ID matched the key, so partsID may
                // remain cleared.
                return FindResult.Sizeuped;
            }

            // パーツが見つからず、一致するサイズが見つからない.
            return FindResult.NotFound;
        }

        /// <summary>
        /// 継手データの検索(冷媒用)
        /// </summary>
        /// <param name="sizetable">サイズ変換テーブル</param>
        /// <param name="items">連管要素のディクショナリー</param>
        /// <param name="parentNo">親管番号</param>
        /// <param name="partsID">部品集合ID</param>
        /// <param name="difference">差分</param>
        /// <param name="matchCount">パーツの一致数</param>
        /// <returns>FindResult 検索結果</returns>
        public FindResult FindByRefrigerantPipe(SizeTable sizetable, ChainedItems items, short parentNo, ref PartsID partsID, ref double difference, ref int matchCount)
        {
            // Refrigerant search in which the points contribute no sizes, only their count.
            PartsFolder partsFolder = GetPartsFolder();
            if (partsFolder == null)
            {
                return FindResult.NotFound;
            }

            string nodeFuse = "Node";
            string valueData = partsFolder.GetPropertyValue("動作タイプ");
            // Parts whose "動作タイプ" is "Node" are searched as ordinary pipes, with the same
            // arguments.
            if (valueData == nodeFuse)
            {
                return FindByPipe(sizetable, items, parentNo, ref partsID, ref difference, ref matchCount);
            }

            partsID.Clear();
            // Only a null cache is rebuilt here; an empty one is kept and simply finds nothing.
            if (partsSizies == null)
            {
                UpdatePartsSizeies(partsFolder);
                if (partsSizies == null)
                {
                    return FindResult.NotFound;
                }
            }

            // Every point from 1 to items.Count must exist and carry a refrigerant size, or the
            // search ends; each adds 0, so three points give [0,0,0].
            List<double> sizes = new List<double>();
            for (int index = 1; index <= items.Count; index++)
            {
                short i = (short)index;
                if (!items.ContainsKey(i))
                {
                    return FindResult.NotFound;
                }
                else if (items[i].Size != null && items[i].Size.IsRefrigerantPipeType())
                {
                    sizes.Add(0);
                }
                else
                {
                    //都合が悪い場合は冷媒配管ではない
                    return FindResult.NotFound;
                }
            }

            if (sizes.Count == 0)
            {
                return FindResult.NotFound;
            }

            // Candidate rows must have one value per point and 0 as their first value.
            List<double> fusedPartsSizie = null;
            string key;
            foreach (List<double> stack in partsSizies)
            {
                if (stack.Count != sizes.Count || stack[0] != sizes[0])
                {
                    continue;
                }

                List<double> fusedPartsSizie2 = null;
                bool sameFlag = true;
                bool overFlag = false;
                for (int i = 1; i < sizes.Count; i++)
                {
                    if (sizes[i] > stack[i])
                    {
                        overFlag = true;
                        break;
                    }

                    // difference is taken from the first branch of the accepted row, since later
                    // branches compare against that same row. Row [0,12,6] gives difference 12.
                    if (fusedPartsSizie2 == null)
                    {
                        fusedPartsSizie2 = stack;
                        difference = stack[i] - sizes[i];
                    }
                    else
                    {
                        double tmpVal = stack[i] - sizes[i];
                        if (tmpVal < fusedPartsSizie2[i] - sizes[i])
                        {
                            fusedPartsSizie2 = stack;
                            difference = stack[i] - sizes[i];
                        }
                    }

                    if (sizes[i] != stack[i])
                    {
                        sameFlag = false;
                    }
                }

                if (overFlag)
                {
                    continue;
                }

                // Only an all-zero row passes as the same, with a key like "0×0×0".
                if (sameFlag)
                {
                    key = sizes[0].ToString();
                    for (int i = 1; i < sizes.Count; i++)
                    {
                        key += "×" + sizes[i].ToString();
                    }

                    foreach (string item in partsFolder.ItemIDs)
                    {
                        if (item == key)
                        {
                            partsID.SheetID = partsFolder.SheetID;
                            partsID.FolderID = partsFolder.FolderID;
                            partsID.ItemID = item;

                            // A parent number of 0 skips the root check; partsID is already filled
                            // when MismatchesRoot is returned.
                            if (parentNo != 0)
                            {
                                short rootNo = this.rootNo;
                                if (rootNo > 0 && rootNo != parentNo)
                                {
                                    return FindResult.MismatchesRoot;
                                }
                            }
                            return FindResult.Match;
                        }
                    }
                }

                // The first row whose branches are all at least 0 becomes the fallback and ends
                // the scan.
                if (fusedPartsSizie2 != null)
                {
                    fusedPartsSizie = fusedPartsSizie2;
                    break;
                }
            }

            if (fusedPartsSizie != null)
            {
                key = fusedPartsSizie[0].ToString();
                for (int i = 1; i < fusedPartsSizie.Count; i++)
                {
                    key += "×" + fusedPartsSizie[i].ToString();
                }

                foreach (string item in partsFolder.ItemIDs)
                {
                    if (item == key)
                    {
                        partsID.SheetID = partsFolder.SheetID;
                        partsID.FolderID = partsFolder.FolderID;
                        partsID.ItemID = item;
                    }
                }

                // Counts positions where the request equals the row, for example row [0,12,6]
                // gives 1.
                matchCount = 0;
                for (int i = 0; i < sizes.Count; i++)
                {
                    if (sizes[i] == fusedPartsSizie[i])
                    {
                        matchCount++;
                    }
                }

                // The root check also applies to size-up results.
                if (parentNo != 0)
                {
                    short rootNo = this.rootNo;
                    if (rootNo > 0 && rootNo != parentNo)
                    {
                        return FindResult.MismatchesRoot;
                    }
                }

                return FindResult.Sizeuped;
            }

            // パーツ目見つからず、一致するサイズ見つからない.
            return FindResult.NotFound;
        }

        /// <summary>
        /// 継手データの検索(配管用)
        /// </summary>
        /// <param name="sizetable">サイズ変換テーブル</param>
        /// <param name="items">連管要素のディクショナリー</param>
        /// <param name="parentNo">親管番号</param>
        /// <param name="partsID">部品集合ID</param>
        /// <param name="difference">差分</param>
        /// <param name="matchCount">パーツの一致数</param>
        /// <returns>FindResult 検索結果</returns>
        public FindResult FindByPipe(SizeTable sizetable, ChainedItems items, short parentNo, ref PartsID partsID, ref double difference, ref int matchCount)
        {
            // General pipe search: builds sizes with the main size first, adjusts them, and
            // matches them against the cached rows.
            PartsFolder partsFolder = GetPartsFolder();
            if (partsFolder == null)
            {
                return FindResult.NotFound;
            }

            partsID.Clear();
            // Only a null cache is rebuilt here, as in the refrigerant search.
            if (partsSizies == null)
            {
                UpdatePartsSizeies(partsFolder);
                if (partsSizies == null)
                {
                    return FindResult.NotFound;
                }
            }

            List<double> sizes = new List<double>();

            // メインサイズの接続口
            short mainNo = MainSizeCount;
            // The main point is point 2 when two main sizes apply and point 2 exists, otherwise
            // point 1; the search ends if neither exists.
            if (!items.ContainsKey(mainNo))
            {
                mainNo = 1;
            }
            if (!items.ContainsKey(mainNo))
            {
                sizes.Clear();
                return FindResult.NotFound;
            }

            // The main size is converted to its condition's size category before Value1 is taken;
            // with no condition, the raw Value1 is used.
            if (items[mainNo].Size != null)
            {
                JunctionCondition mainCondition = this[mainNo];
                if (mainCondition != null)
                {
                    sizes.Add(items[mainNo].Size.ExchangeSizeCategory(sizetable, mainCondition.SizeCategory).Value1);
                }
                else
                {
                    sizes.Add(items[mainNo].Size.Value1);
                }
            }

            // Points 2 onward follow in number order whichever point gave the main size, and a
            // missing number ends the search.
            for (int index = 2; index <= items.Count; index++)
            {
                short i = (short)index;
                if (!items.ContainsKey(i))
                {
                    sizes.Clear();
                    return FindResult.NotFound;
                }

                if (items[i].Size != null)
                {
                    JunctionCondition j = this[i];
                    if (j != null)
                    {
                        sizes.Add(items[i].Size.ExchangeSizeCategory(sizetable, j.SizeCategory).Value1);
                    }
                    else
                    {
                        sizes.Add(items[i].Size.Value1);
                    }
                }
            }

            if (sizes.Count == 0)
            {
                return FindResult.NotFound;
            }

            // Starts as Match; only the Spot clamp below can change it before the matching loop.
            FindResult findResult = FindResult.Match;
            List<double> fusedPartsSizie = null;

            // スポットの場合はメインサイズを範囲内に丸める
            if (partsSizies.Count > 0)
            {
                // Only parts whose "動作タイプ" is "Spot" have their main size fitted into the range of
                // the rows.
                string spotFuse = "Spot";
                if (partsFolder.GetPropertyValue("動作タイプ") == spotFuse)
                {
                    // Clamped only when there is one size or the main size is not smaller than the
                    // second.
                    if (sizes.Count == 1 || (sizes.Count > 1 && sizes[0] >= sizes[1]))
                    {
                        // The first and last rows in item ID order serve as the bounds here,
                        // without sorting, and both must have the request's length.
                        List<double> minSize = partsSizies[0];
                        List<double> maxSize = partsSizies[partsSizies.Count - 1];
                        if (minSize.Count == sizes.Count && maxSize.Count == sizes.Count)
                        {
                            if (minSize[0] > sizes[0])
                            {
                                sizes[0] = minSize[0];
                                findResult = FindResult.Sizeuped;
                            }
                            else if (maxSize[0] < sizes[0])
                            {
                                sizes[0] = maxSize[0];
                                for (int i = 1; i < sizes.Count; i++)
                                {
                                    if (maxSize[0] < sizes[i])
                                    {
                                        sizes[i] = maxSize[0];
                                    }
                                }

                                findResult = FindResult.Sizeuped;
                            }
                            else
                            {
                                // Snaps to the first row in item ID order whose first value is
                                // equal or larger, keeping Match.
                                double v = sizes[0];
                                foreach (List<double> stack in partsSizies)
                                {
                                    if (stack[0] == sizes[0])
                                    {
                                        v = stack[0];
                                        break;
                                    }

                                    if (stack[0] > sizes[0])
                                    {
                                        v = stack[0];
                                        break;
                                    }
                                }
                                sizes[0] = v;
                            }
                        }
                    }
                }
            }

            // 同径呼出のSUS管サイズ変換
            string outsideFuse = "外径";
            // With "外径" conversion, two equal points of the same category get one side recomputed
            // across SUS-thin and other categories through Application.SizeTable.
            if (partsFolder.GetPropertyValue("同径呼出_SUS管サイズ変換") == outsideFuse)
            {
                ChainedItem item1 = items[1];
                ChainedItem item2 = items[2];
                JunctionCondition condition1 = this[1];
                JunctionCondition condition2 = this[2];
                if (item1 != null && item2 != null && condition1 != null && condition2 != null && sizes.Count > 1)
                {
                    // Only applies when items 1 and 2 have the same category and equal sizes.
                    if (item1.Size.Category == item2.Size.Category && item1.Size.IsEquals(item2.Size, sizetable))
                    {
                        // With no connect type on either item, the SUS-thin side's value is
                        // carried over to the other side's category.
                        if (string.IsNullOrEmpty(item1.ConnectTypeName) && string.IsNullOrEmpty(item2.ConnectTypeName))
                        {
                            // Point 1 is SUS-thin: a clone of item 1 gets point 1's category and
                            // the main size as Inside, then is converted to point 2's category to
                            // give the second size.
                            if (Size.IsSusthinPipeCategory(condition1.SizeCategory) && !Size.IsSusthinPipeCategory(condition2.SizeCategory))
                            {
                                Size size = item1.Size.Clone();
                                size.Category = condition1.SizeCategory;
                                size.Inside = sizes[0];
                                sizes[1] = size.ExchangeSizeCategory(Application.SizeTable, condition2.SizeCategory).Value1;
                            }
                            else if (!Size.IsSusthinPipeCategory(condition1.SizeCategory) && Size.IsSusthinPipeCategory(condition2.SizeCategory))
                            {
                                Size size = item2.Size.Clone();
                                size.Category = condition2.SizeCategory;
                                size.Inside = sizes[1];
                                sizes[0] = size.ExchangeSizeCategory(Application.SizeTable, condition1.SizeCategory).Value1;
                            }
                        }
                        else if (!Size.IsSusthinPipeCategory(condition1.SizeCategory) && Size.IsSusthinPipeCategory(condition2.SizeCategory))
                        {
                            // With a connect type present, the direction reverses: the
                            // non-SUS-thin side's value is converted into the SUS-thin side's
                            // category.
                            Size size = item1.Size.Clone();
                            size.Category = condition1.SizeCategory;
                            size.Inside = sizes[0];
                            sizes[1] = size.ExchangeSizeCategory(Application.SizeTable, condition2.SizeCategory).Value1;
                        }
                        else if (Size.IsSusthinPipeCategory(condition1.SizeCategory) && !Size.IsSusthinPipeCategory(condition2.SizeCategory))
                        {
                            Size size = item2.Size.Clone();
                            size.Category = condition2.SizeCategory;
                            size.Inside = sizes[1];
                            sizes[0] = size.ExchangeSizeCategory(Application.SizeTable, condition1.SizeCategory).Value1;
                        }
                    }
                }
            }

            string key;
            // Rows of any other length than the request are ignored.
            foreach (List<double> stack in partsSizies)
            {
                if (stack.Count != sizes.Count)
                {
                    continue;
                }

                // A row whose first value is 0 matches regardless of the requested sizes; its
                // exact item wins at once, otherwise it becomes the fallback while scanning
                // continues and later rows may replace it.
                if (stack[0] == 0)
                {
                    key = stack[0].ToString();
                    for (int i = 1; i < sizes.Count; i++)
                    {
                        key += "×" + stack[i].ToString();
                    }

                    foreach (string item in partsFolder.ItemIDs)
                    {
                        if (item == key)
                        {
                            partsID.SheetID = partsFolder.SheetID;
                            partsID.FolderID = partsFolder.FolderID;
                            partsID.ItemID = item;
                            if (parentNo != 0)
                            {
                                short rootNo = this.rootNo;
                                if (rootNo > 0 && rootNo != parentNo)
                                {
                                    return FindResult.MismatchesRoot;
                                }
                            }
                            return FindResult.Match;
                        }
                    }

                    // difference is not updated on this path.
                    fusedPartsSizie = stack;
                }
                else if (stack[0] == sizes[0])
                {
                    // Rows with the same main size are checked branch by branch.
                    List<double> fusedPartsSizie2 = null;
                    bool sameFlag = true;
                    bool overFlag = false;
                    for (int i = 1; i < sizes.Count; i++)
                    {
                        if (sizes[i] > stack[i])
                        {
                            overFlag = true;
                            break;
                        }

                        // The candidate is set at the first branch that differs, and difference is
                        // that branch's margin; equal branches leave it unset.
                        if (fusedPartsSizie2 == null)
                        {
                            if (sizes[i] != stack[i])
                            {
                                fusedPartsSizie2 = stack;
                                difference = stack[i] - sizes[i];
                            }
                        }
                        else
                        {
                            double tmpVal = stack[i] - sizes[i];
                            if (tmpVal < fusedPartsSizie2[i] - sizes[i])
                            {
                                fusedPartsSizie2 = stack;
                                difference = stack[i] - sizes[i];
                            }
                        }

                        if (sizes[i] != stack[i])
                        {
                            sameFlag = false;
                        }
                    }

                    if (overFlag)
                    {
                        continue;
                    }

                    // All branches equal: the exact key is tried and findResult (Match, or
                    // Sizeuped from the Spot clamp) is returned on a hit.
                    if (sameFlag)
                    {
                        key = sizes[0].ToString();
                        for (int i = 1; i < sizes.Count; i++)
                        {
                            key += "×" + sizes[i].ToString();
                        }

                        foreach (string item in partsFolder.ItemIDs)
                        {
                            if (item == key)
                            {
                                partsID.SheetID = partsFolder.SheetID;
                                partsID.FolderID = partsFolder.FolderID;
                                partsID.ItemID = item;
                                if (parentNo != 0)
                                {
                                    short rootNo = this.rootNo;
                                    if (rootNo > 0 && rootNo != parentNo)
                                    {
                                        return FindResult.MismatchesRoot;
                                    }
                                }
                                return findResult;
                            }
                        }
                    }

                    // Example: sizes [50,25] and rows [50,20], [50,32], [50,40]. The first row is
                    // skipped because 25 > 20; [50,32] becomes the fallback with difference 7 and
                    // ends the scan.
                    if (fusedPartsSizie2 != null)
                    {
                        fusedPartsSizie = fusedPartsSizie2;
                        break;
                    }
                }
            }

            // For the example above the key is "50×32", matchCount is 1 and the result is
            // Sizeuped.
            if (fusedPartsSizie != null)
            {
                key = fusedPartsSizie[0].ToString();
                for (int i = 1; i < fusedPartsSizie.Count; i++)
                {
                    key += "×" + fusedPartsSizie[i].ToString();
                }

                foreach (string item in partsFolder.ItemIDs)
                {
                    if (item == key)
                    {
                        partsID.SheetID = partsFolder.SheetID;
                        partsID.FolderID = partsFolder.FolderID;
                        partsID.ItemID = item;
                    }
                }

                // Counts positions where the request equals the fallback row, main size included.
                matchCount = 0;
                for (int i = 0; i < sizes.Count; i++)
                {
                    if (sizes[i] == fusedPartsSizie[i])
                    {
                        matchCount++;
                    }
                }

                if (parentNo != 0)
                {
                    short rootNo = this.rootNo;
                    if (rootNo > 0 && rootNo != parentNo)
                    {
                        return FindResult.MismatchesRoot;
                    }
                }

                return FindResult.Sizeuped;
            }

            // パーツが見つからず、一致するサイズが見つからない.
            return FindResult.NotFound;
        }

        /// <summary>
        /// 継手データの検索(ダクト用)
        /// </summary>
        /// <param name="items">連管要素のディクショナリー</param>
        /// <param name="parentNo">親管番号</param>
        /// <param name="partsID">部品集合ID</param>
        /// <returns>FindResult 検索結果</returns>
        public FindResult FindByDuct(ChainedItems items, short parentNo, ref PartsID partsID)
        {
            // Range search for ducts: the largest dimension of the points must fall in a
            // "low～high" item.
            PartsFolder partsFolder = GetPartsFolder();
            if (partsFolder == null)
            {
                return FindResult.NotFound;
            }

            partsID.Clear();

            // Scans points from 1 and stops at the first missing number; the largest MaxSize is
            // kept.
            double maxw = 0;
            for (int index = 1; index <= items.Count; index++)
            {
                short i = (short)index;
                if (!items.ContainsKey(i))
                {
                    break;
                }

                if (maxw < items[i].Size.MaxSize)
                {
                    maxw = items[i].Size.MaxSize;
                }
            }

            // Rounded with Calc.RoundUp at zero digits before comparison with the row bounds.
            maxw = Calc.RoundUp(maxw, 0);

            // An empty cache is rebuilt as well as a null one.
            if (partsSizies == null || partsSizies.Count == 0)
            {
                UpdatePartsSizeies(partsFolder);
                if (partsSizies == null || partsSizies.Count == 0)
                {
                    return FindResult.NotFound;
                }
            }

            string key;
            foreach (List<double> stack in partsSizies)
            {
                // Duct rows are [low, high]; rows whose lower bound exceeds the size are skipped.
                if (stack.Count != 2 || stack[0] > maxw)
                {
                    continue;
                }
                // An open-ended row parsed from "low～" or a bare number covers any larger size,
                // with the key "low～".
                if (stack[1] >= Double.MaxValue)
                {
                    key = stack[0].ToString() + "～";
                    foreach (string item in partsFolder.ItemIDs)
                    {
                        if (item == key)
                        {
                            partsID.SheetID = partsFolder.SheetID;
                            partsID.FolderID = partsFolder.FolderID;
                            partsID.ItemID = item;

                            if (parentNo != 0)
                            {
                                short rootNo = this.rootNo;
                                if (rootNo > 0 && rootNo != parentNo)
                                {
                                    return FindResult.MismatchesRoot;
                                }
                            }
                            return FindResult.Match;
                        }
                    }
                }
                else if (stack[1] >= maxw)
                {
                    // Otherwise the upper bound must reach the size. Example: size 450 with rows
                    // [0,300] and [300,600] skips the first and uses "300～600".
                    key = stack[0].ToString() + "～" + stack[1].ToString();
                    foreach (string item in partsFolder.ItemIDs)
                    {
                        if (item == key)
                        {
                            partsID.SheetID = partsFolder.SheetID;
                            partsID.FolderID = partsFolder.FolderID;
                            partsID.ItemID = item;
                            if (parentNo != 0)
                            {
                                short rootNo = this.rootNo;
                                if (rootNo > 0 && rootNo != parentNo)
                                {
                                    return FindResult.MismatchesRoot;
                                }
                            }
                            return FindResult.Match;
                        }
                    }
                }
            }

            return FindResult.NotFound;
        }

        /// <summary>
        /// 継手データの検索(電気ダクト用)
        /// </summary>
        /// <param name="items">連管要素のディクショナリー</param>
        /// <param name="parentNo">親管番号</param>
        /// <param name="partsID">部品集合ID</param>
        /// <returns>FindResult 検索結果</returns>
        public FindResult FindByBusDuct(ChainedItems items, short parentNo, ref PartsID partsID)
        {
            // Bus-duct search, either by size ranges or by paired width and height values per
            // point.
            PartsFolder partsFolder = GetPartsFolder();
            if (partsFolder == null)
            {
                return FindResult.NotFound;
            }

            partsID.Clear();

            if (partsSizies == null || partsSizies.Count == 0)
            {
                UpdatePartsSizeies(partsFolder);
                if (partsSizies == null || partsSizies.Count == 0)
                {
                    return FindResult.NotFound;
                }
            }

            //範囲指定のパーツを検査
            if (partsSizies[0].Count == 2 && !IsRectJoint())
            {
                // Keeps the largest MinSize among the points from 1 up to the first missing
                // number, despite the variable's name.
                double minSize = 0;
                for (int index = 1; index <= items.Count; index++)
                {
                    short i = (short)index;
                    if (!items.ContainsKey(i))
                    {
                        break;
                    }

                    if (minSize < items[i].Size.MinSize)
                    {
                        minSize = items[i].Size.MinSize;
                    }
                }
                // The range matching then proceeds as in FindByDuct, using this rounded value.
                minSize = Calc.RoundUp(minSize, 0);

                string key;
                foreach (List<double> stack in partsSizies)
                {
                    if (stack.Count != 2 || stack[0] > minSize)
                    {
                        continue;
                    }

                    if (stack[1] >= Double.MaxValue)
                    {
                        key = stack[0].ToString() + "～";
                        foreach (string item in partsFolder.ItemIDs)
                        {
                            if (item == key)
                            {
                                partsID.SheetID = partsFolder.SheetID;
                                partsID.FolderID = partsFolder.FolderID;
                                partsID.ItemID = item;

                                if (parentNo != 0)
                                {
                                    short rootNo = this.rootNo;
                                    if (rootNo > 0 && rootNo != parentNo)
                                    {
                                        return FindResult.MismatchesRoot;
                                    }
                                }
                                return FindResult.Match;
                            }
                        }
                    }
                    else if (stack[1] >= minSize)
                    {
                        key = stack[0].ToString() + "～" + stack[1].ToString();
                        foreach (string item in partsFolder.ItemIDs)
                        {
                            if (item == key)
                            {
                                partsID.SheetID = partsFolder.SheetID;
                                partsID.FolderID = partsFolder.FolderID;
                                partsID.ItemID = item;
                                if (parentNo != 0)
                                {
                                    short rootNo = this.rootNo;
                                    if (rootNo > 0 && rootNo != parentNo)
                                    {
                                        return FindResult.MismatchesRoot;
                                    }
                                }
                                return FindResult.Match;
                            }
                        }
                    }
                }

                return FindResult.NotFound;
            }

            // Paired form: rows hold two values per point, Value1 then Value2.
            if (partsSizies[0].Count == items.Count * 2 && items.Count > 0)
            {
                // Every point from 1 to items.Count is read here, so each must exist.
                List<double> sizes = new List<double>();
                for (int index = 1; index <= items.Count; index++)
                {
                    short i = (short)index;
                    sizes.Add(items[i].Size.Value1);
                    sizes.Add(items[i].Size.Value2);
                }
                string key;
                foreach (List<double> stack in partsSizies)
                {
                    // A row must have the request's length and match point 1's pair exactly.
                    if (stack.Count != sizes.Count || stack[0] != sizes[0] || stack[1] != sizes[1])
                    {
                        continue;
                    }
                    // With only one point, the exact first pair is enough for a Match.
                    bool sameFlag = (sizes.Count == 2 ? true : false);
                    bool conditionallyFlag = false;
                    for (int i = 2; i < sizes.Count; i += 2)
                    {
                        if (sameFlag || conditionallyFlag)
                        {
                            break;
                        }

                        // Checks points from 2 on and stops at the first whose pair is equal to,
                        // or within, the row's pair; a point that fits makes the row acceptable.
                        if (sizes[i] == stack[i])
                        {
                            if (sizes[i + 1] == stack[i + 1])
                            {
                                sameFlag = true;
                            }
                        }

                        // Example: request [100,50,80,40] against row [100,50,100,50]: point 2
                        // fits, so the key "100,50×100,50" gives Sizeuped.
                        if (sizes[i] <= stack[i])
                        {
                            if (sizes[i + 1] <= stack[i + 1])
                            {
                                conditionallyFlag = true;
                            }
                        }
                    }

                    if (!sameFlag && !conditionallyFlag)
                    {
                        continue;
                    }

                    // Pairs are joined with "," and points with "×", mirroring the item ID format
                    // parsed by GetPartsSize.
                    key = stack[0].ToString() + "," + stack[1].ToString();
                    for (int i = 2; i < stack.Count; i += 2)
                    {
                        key += "×" + stack[i].ToString() + "," + stack[i + 1].ToString();
                    }

                    foreach (string item in partsFolder.ItemIDs)
                    {
                        if (item == key)
                        {
                            partsID.SheetID = partsFolder.SheetID;
                            partsID.FolderID = partsFolder.FolderID;
                            partsID.ItemID = item;
                            // No root check is made in the paired form.
                            if (sameFlag)
                            {
                                return FindResult.Match;
                            }
                            else
                            {
                                return FindResult.Sizeuped;
                            }
                        }
                    }
                }
            }

            return FindResult.NotFound;
        }

        /// <summary>
        /// ジョイント名を取得
        /// </summary>
        /// <returns>PartsFolderの名称</returns>
        public string GetDisplayName()
        {
            // Returns null with no folder and an empty string when the folder has no "名称".
            PartsFolder partsFolder = GetPartsFolder();
            if (partsFolder == null)
            {
                return null;
            }

            return partsFolder.GetPropertyValue("名称", "");
        }

        /// <summary>
        /// CoD1とCoD2の条件が同じかをチェック
        /// </summary>
        /// <returns>bool true:CoD1とCoD2が同じ false:CoD1とCoD2が異なる</returns>
        public bool IsSameJunctions()
        {
            // No conditions counts as not the same; exactly one counts as the same.
            if (this.junctionConditions == null)
            {
                return false;
            }

            if (junctionConditions.Count == 1)
            {
                return true;
            }

            // Keys 1 up to Count − 1 are compared with key 1; with keys 0, 1 and 2 that means 1
            // and 2, and the entry at 0 is not compared.
            for (short no = 1; no < junctionConditions.Count; no++)
            {
                if (!junctionConditions[1].Equals(junctionConditions[no]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// パーツに設定されたメインサイズを取得
        /// </summary>
        /// <param name="itemID">ItemID</param>
        /// <returns>bool true:継手から接続口１　メインサイズ継手は管径あるいは個数 false:メインサイズ継手は寸法</returns>
        public bool IsReverseBySize(string itemID)
        {
            if (junctionConditions == null)
            {
                return true;
            }

            if (junctionConditions.Count < 2 || !junctionConditions.ContainsKey(1) || !junctionConditions.ContainsKey(2))
            {
                return true;
            }
            // Points 1 and 2 are indexed directly, so both must exist to be compared. Different
            // size categories count as reversed.
            string category = junctionConditions[2].SizeCategory;
            if (junctionConditions[1].SizeCategory != category)
            {
                return true;
            }

            // The item ID is parsed in the non-duct form, so "50×25" gives [50,25].
            List<double> sizes = GetPartsSize(false, itemID);
            if (sizes.Count < 2)
            {
                return false;
            }

            // "50×50" gives false, "50×25" gives true, and a single value such as "50" gives
            // false.
            if (sizes[0] == sizes[1])
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 逆接合を低減できるか
        /// </summary>
        /// <returns>逆接合を軽減する向きの番号 0:軽減不可</returns>
        public short ReverseJunction()
        {
            // Two main sizes always select point 2.
            if (MainSizeCount == 2)
            {
                //メインサイズが二つなら接続口２
                return 2;
            }

            // With no conditions, point 1 is returned.
            if (junctionConditions != null)
            {
                // Only a non-rectangular joint whose point-1 condition is a rectangular or
                // circular duct gets 0; other size types fall through to 1.
                if (this[1] != null && !IsRectJoint())
                {
                    SizeType sizeType = this[1].SizeType;

                    if (sizeType == SizeType.RectDuct || sizeType == SizeType.CircleDuct)
                    {
                        return 0;
                    }
                }
                else
                {
                    return 1;
                }
            }

            return 1;
        }

        /// <summary>
        /// 曲管の継手かを検査する
        /// </summary>
        /// <returns>trueの場合曲管</returns>
        public bool IsPipeBend()
        {
            // Decided by FacilityEntity from the folder's entity type name; false when no folder
            // is reachable.
            PartsFolder partsFolder = GetPartsFolder();
            if (partsFolder == null)
            {
                return false;
            }

            return FacilityEntity.IsPipeBend(partsFolder.EntityTypeName);
        }

        /// <summary>
        /// 角型継手継手かを検査する
        /// </summary>
        /// <returns>trueの場合角型継手</returns>
        public bool IsRectJoint()
        {
            // Same pattern as IsPipeBend; FindByBusDuct and ReverseJunction use it to leave
            // rectangular joints out of their range handling.
            PartsFolder partsFolder = GetPartsFolder();
            if (partsFolder == null)
            {
                return false;
            }

            return FacilityEntity.IsRectJoint(partsFolder.EntityTypeName);
        }

        /// <summary>
        /// 同一内容チェック
        /// </summary>
        /// <param name="obj">PartsSubSetJointData</param>
        /// <returns>bool true:同一 false:異なる</returns>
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

            // Instances of other types are unequal.
            PartsSubSetJointData jointData = obj as PartsSubSetJointData;
            if (jointData == null)
            {
                return false;
            }

            if (this.jointName != jointData.jointName)
            {
                return false;
            }

            if (this.assemblyPath != jointData.assemblyPath)
            {
                return false;
            }

            if (this.rootNo != jointData.rootNo)
            {
                return false;
            }

            // Uses the recomputing getter on both sides, so the main size counts come from each
            // joint's folder. sheetID, folderID and the size rows are not compared.
            if (this.MainSizeCount != jointData.MainSizeCount)
            {
                return false;
            }

            // Both dictionaries need the same keys and equal conditions under each key.
            if (this.junctionConditions != null && jointData.junctionConditions != null)
            {
                if (this.junctionConditions.Count != jointData.junctionConditions.Count)
                {
                    return false;
                }

                foreach (short index in this.junctionConditions.Keys)
                {
                    if (jointData.junctionConditions.ContainsKey(index))
                    {
                        if (!this[index].Equals(jointData[index]))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else if (!(this.junctionConditions == null && jointData.junctionConditions == null))
            {
                // A null dictionary equals only another null one; null and empty count as
                // different.
                return false;
            }

            return true;
        }

        /// <summary>
        /// PartsFolderを取得
        /// </summary>
        /// <param name="partsSheets">PartsSheets</param>
        /// <returns>PartsFolder</returns>
        public PartsFolder GetPartsFolder(PartsSheets partsSheets)
        {
            // Uses the SheetID and FolderID getters, so IDs missing from the cache are filled from
            // the path first.
            if (string.IsNullOrEmpty(assemblyPath))
            {
                return null;
            }
            if (partsSheets == null)
            {
                return null;
            }

            // The caller's sheets are used instead of those from parent or constructor.
            return partsSheets.GetPartsFolder(SheetID, FolderID);
        }

        /// <summary>
        /// PartsFolderを取得
        /// </summary>
        /// <returns>PartsFolder</returns>
        public PartsFolder GetPartsFolder()
        {
            // Same lookup through the PartsSheets property, which prefers the parent's sheets.
            if (string.IsNullOrEmpty(assemblyPath))
            {
                return null;
            }

            PartsSheets sheets = PartsSheets;
            if (sheets == null)
            {
                return null;
            }
            return sheets.GetPartsFolder(SheetID, FolderID);
        }

        /// <summary>
        /// PartsSubSetJointDataInfoを取得
        /// </summary>
        /// <returns>PartsSubSetJointDataInfo</returns>
        public PartsSubSetJointDataInfo GetPartsSubSetJointDataInfo()
        {
            // The info object carries sheet and folder IDs instead of the path.
            PartsSubSetJointDataInfo jointInfo = new PartsSubSetJointDataInfo();
            jointInfo.JointName = jointName;

            // The conditions dictionary is left null when there are no conditions.
            if (junctionConditions != null && junctionConditions.Count > 0)
            {
                jointInfo.JunctionConditions = new Dictionary<short, JunctionConditionInfo>();
                foreach (short no in junctionConditions.Keys)
                {
                    jointInfo.JunctionConditions[no] = junctionConditions[no].GetJunctionConditionInfo();
                }
            }
            jointInfo.RootNo = rootNo;
            // The stored field is used, not the recomputing getter.
            jointInfo.MainSizeCount = mainSizeCount;
            // The getters fill empty IDs from the path before they are copied.
            jointInfo.SheetID = SheetID;
            jointInfo.FolderID = FolderID;

            return jointInfo;
        }

        /// <summary>
        /// PartsSubSetJointDataInfoを設定
        /// </summary>
        /// <param name="info">PartsSubSetJointDataInfo</param>
        /// <returns>bool true:成功　false:失敗</returns>
        public bool SetPartsSubSetJointDataInfo(PartsSubSetJointDataInfo info)
        {
            // A null info changes nothing and reports false.
            if (info == null)
            {
                return false;
            }

            this.jointName = info.JointName;
            // Rebuilds the path so that segments 1 and 2 are the sheet and folder IDs, matching
            // what the ID getters and the AssemblyPath setter parse.
            this.assemblyPath = @"GUID\" + info.SheetID + @"\" + info.FolderID;

            // When the info has no conditions, any current conditions are kept rather than
            // cleared.
            if (info.JunctionConditions != null && info.JunctionConditions.Count > 0)
            {
                junctionConditions = new Dictionary<short, JunctionCondition>();
                foreach (short no in info.JunctionConditions.Keys)
                {
                    JunctionCondition condition = new JunctionCondition();
                    condition.SetJunctionConditionInfo(info.JunctionConditions[no]);

                    junctionConditions[no] = condition;
                }
            }
            this.rootNo = info.RootNo;
            this.mainSizeCount = info.MainSizeCount;
            this.sheetID = info.SheetID;
            this.folderID = info.FolderID;

            return true;
        }

        #endregion

        #region private メソッド

        /// <summary>
        /// PartsFolderのパーツをサイズに変換したリストを更新
        /// </summary>
        /// <param name="partsFolder">PartsFolder</param>
        /// <returns>bool true:成功　false:失敗</returns>
        private bool UpdatePartsSizeies(PartsFolder partsFolder)
        {
            // Leaves the cache unchanged and returns false when the folder is null or has no
            // items, or when there are no conditions.
            if (partsFolder == null || partsFolder.Count == 0)
            {
                return false;
            }
            if (junctionConditions == null || junctionConditions.Count == 0)
            {
                return false;
            }

            // Replaces the cache only after these checks pass, so a failed call keeps any older
            // rows.
            partsSizies = new List<List<double>>();

            bool ductSizeType = false;
            // The duct form is chosen when point 1's condition, or the key-0 default the indexer
            // returns instead, has a rectangular or circular duct size type.
            if (this[1] != null && (this[1].SizeType == SizeType.RectDuct || this[1].SizeType == SizeType.CircleDuct))
            {
                ductSizeType = true;
            }
            else if (this[1] == null && this[0] != null && (this[0].SizeType == SizeType.RectDuct || this[0].SizeType == SizeType.CircleDuct))
            {
                ductSizeType = true;
            }

            // One row per item ID in ItemIDs order, so row k describes item k.
            foreach (string itemID in partsFolder.ItemIDs)
            {
                partsSizies.Add(GetPartsSize(ductSizeType, itemID));
            }

            return true;
        }

        /// <summary>
        /// パーツ名をサイズのリストに変換
        /// </summary>
        /// <param name="ductSizeType">ダクトのサイズ形式か</param>
        /// <param name="itemID">パーツ</param>
        /// <returns>パーツをサイズに変換したリスト</returns>
        private List<double> GetPartsSize(bool ductSizeType, string itemID)
        {
            // Item IDs are turned into number lists in one of three shapes: "a×b×c", "a,b×c,d", or
            // "low～high".
            List<double> sizes = new List<double>();

            if (!ductSizeType)
            {
                // Splits on "×": "50×25×20" gives [50,25,20]; a trailing "×" ends the loop, and a
                // null or empty ID gives an empty list.
                string stringData = itemID;
                if (!string.IsNullOrEmpty(itemID))
                {
                    while (true)
                    {
                        int index = stringData.IndexOf("×");
                        // 区切り文字が見つからない場合
                        if (index == -1)
                        {
                            // 残りの文字列を格納する
                            sizes.Add(StringConvert.ToDouble(stringData));
                            break;
                        }

                        // 区切り文字で区切られた文字列をリストに追加
                        sizes.Add(StringConvert.ToDouble(stringData.Substring(0, index)));
                        // 文字列の残りを更新
                        stringData = stringData.Substring(index + 1);

                        // 文字列がなくなったら終了
                        if (String.IsNullOrEmpty(stringData))
                            break;
                    }
                }
            }
            else
            {
                // Paired duct form: "100,50×80,40" gives [100,50,80,40]; a segment without a comma
                // adds nothing.
                if (itemID.IndexOf(",") >= 0)
                {
                    string stringData = itemID;
                    if (!string.IsNullOrEmpty(itemID))
                    {
                        while (true)
                        {
                            int index2 = stringData.IndexOf("×");
                            // 区切り文字が見つからない場合
                            if (index2 == -1)
                            {
                                // 残りの文字列を格納する
                                int index = stringData.IndexOf(",");
                                if (index >= 0)
                                {
                                    sizes.Add(StringConvert.ToDouble(stringData.Substring(0, index)));
                                    sizes.Add(StringConvert.ToDouble(stringData.Substring(index + 1)));
                                }
                                break;
                            }

                            // Each "×"-separated segment is split at its first comma into two
                            // values.
                            string value = stringData.Substring(0, index2);
                            // 文字列の残りを更新
                            stringData = stringData.Substring(index2 + 1);
                            var index3 = value.IndexOf(",");
                            if (index3 >= 0)
                            {
                                sizes.Add(StringConvert.ToDouble(value.Substring(0, index3)));
                                sizes.Add(StringConvert.ToDouble(value.Substring(index3 + 1)));
                            }

                            // 文字列がなくなったら終了
                            if (string.IsNullOrEmpty(stringData))
                                break;
                        }
                    }
                }
                else
                {
                    int index = itemID.IndexOf("～");
                    // Range form: "300～600" gives [300,600], while "300～" and a bare "300" both
                    // give [300, Double.MaxValue], marking the range open-ended.
                    if (index == -1)
                    {
                        sizes.Add(StringConvert.ToDouble(itemID));
                        // Double.MaxValue is the open-end marker that FindByDuct and FindByBusDuct
                        // test for.
                        sizes.Add(Double.MaxValue);
                    }
                    else
                    {
                        sizes.Add(StringConvert.ToDouble(itemID.Substring(0, index)));
                        string key = itemID.Substring(index + 1);
                        if (string.IsNullOrEmpty(key))
                        {
                            sizes.Add(Double.MaxValue);
                        }
                        else
                        {
                            sizes.Add(StringConvert.ToDouble(key));
                        }
                    }
                }
            }
            return sizes;
        }

        #endregion

        #region 名前の定義されていない enum

        /// <summary>
        /// 検索結果
        /// </summary>
        public enum FindResult
        {
            /// <summary>
            /// 完全一致
            /// </summary>
            Match,
            /// <summary>
            /// サイズアップ
            /// </summary>
            Sizeuped,
            /// <summary>
            /// なし
            /// </summary>
            NotFound,
            /// <summary>
            /// 主管位置不一致
            /// </summary>
            MismatchesRoot,
            /// <summary>
            /// 条件不一致
            /// </summary>
            MismatchesCondition,
            /// <summary>
            /// 完全一致(工法部分一致)
            /// </summary>
            MatchPartCondition,
            /// <summary>
            /// サイズアップ(工法部分一致)
            /// </summary>
            SizeupedPartCondition,
            /// <summary>
            /// 主管位置不一致(工法部分一致)
            /// </summary>
            MismatchesRootPartCondition,
            /// <summary>
            /// 不一致（条件不一致）
            /// </summary>
            Mismatches = MismatchesCondition,
            /// <summary>
            /// サイズアップなしの一致（完全一致）
            /// </summary>
            UnSize = Match,
            // Part 005's piping create names: OK (完全一致), AllSizeWarring (a match found by size-up).
            OK = Match,
            /// <summary>
            /// Aliases share their target's number, so a comparison with OK or UnSize is true for
            /// Match, Mismatches for MismatchesCondition, and AllSizeWarring for Sizeuped. ToString
            /// on such a value may give any of the names that share it.
            /// </summary>
            AllSizeWarring = Sizeuped,
        }

        #endregion
    }
}
