/*
 * Keeps an ordered list of marker classifications, each holding named tabs whose entries are
 * EntityKey markers, and offers lookup, edit and persistence on that tree. Lookups go from
 * classification name to tab name to position. The marker operations and the add, copy, rename and
 * delete operations all start from those lookups and return -1, false, null or EntityKey.Empty
 * when a name is not found. Settings (Load/Save) and dictionary (Read/Write) persistence both
 * store a count under "MarkerClassificationCount" and then each classification under
 * "MarkerClassification." plus its position, so each pair must use the same key scheme.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ValleLia.Tools
{
    /// <summary>
    /// マーカー管理情報
    /// </summary>
    public class MarkerManagementInfos
    {
        #region フィールド

        /// <summary>
        /// マーカーに関連するキーの名称
        /// </summary>
        public const string MarkerLinkageName = "Marker";

        /// <summary>
        /// 変更履歴のマーカーとピン紐づけに関連するキーの名称
        /// </summary>
        public const string PinLinkageName = "MarkerToPin";

        /// <summary>
        /// マーカー間ジャンプで関連するキーの名称
        /// </summary>
        public const string MarkerTargetEntityLinkageName = "MarkerTargetEntity";

        /// <summary>
        /// 初回起動時のタブ名称
        /// </summary>
        public const string DefaultClassificationTabName = "変更履歴";

        /// <summary>
        /// マーカーファイルのバージョン
        /// </summary>
        public const int MarkerFileVer = 1;

        #endregion

        #region ローカル変数

        /// <summary>
        /// 分類の一覧
        /// </summary>
        private List<MarkerManagementClassification> classifications;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MarkerManagementInfos()
        {
            // Starts with an empty list, so Count is 0 and every name lookup returns null until
            // classifications are added or read.
            classifications = new List<MarkerManagementClassification>();
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// 登録されている分類の個数
        /// </summary>
        public int Count
        {
            // Counts only the classifications, not their tabs or markers.
            get { return classifications.Count; }
        }

        #endregion

        #region インデクサ
        /// <summary>
        /// 分類名とタブ名と順番を指定すると、そのタブに登録されているエンティティキーを返す
        /// </summary>
        /// <param name="classificationName">分類名</param>
        /// <param name="tabName">タブ名</param>
        /// <param name="index">順番</param>
        /// <returns>エンティティキー（なければEntityKey.Empty）</returns>
        public EntityKey this[string classificationName, string tabName, int index]
        {
            get
            {
                // Resolves the tab through the two-name indexer, so a missing classification, a
                // null or empty tab name, or a missing tab all end here as null.
                MarkerManagementTab tab = this[classificationName, tabName];
                if (tab == null)
                {
                    return EntityKey.Empty;
                }
                // Checks the range so that a bad position returns EntityKey.Empty instead of
                // throwing. For a tab holding 3 markers, index 3 or -1 gives Empty and index 2
                // gives the last marker.
                if (index < 0 || index >= tab.Count)
                {
                    return EntityKey.Empty;
                }
                return tab[index];
            }
        }

        /// <summary>
        /// 分類名とタブ名を指定すると、そのタブを返す
        /// </summary>
        /// <param name="classificationName">分類名</param>
        /// <param name="tabName">タブ名</param>
        /// <returns>タブ（なければnull）</returns>
        public MarkerManagementTab this[string classificationName, string tabName]
        {
            get
            {
                // Looks up the classification first, so a tab name is only searched inside that
                // one classification.
                MarkerManagementClassification classification = this[classificationName];
                if (classification == null)
                {
                    return null;
                }
                if (string.IsNullOrEmpty(tabName))
                {
                    return null;
                }
                // Scans the tabs in order with an exact, case-sensitive string comparison and
                // returns the first tab whose name matches.
                foreach (MarkerManagementTab tab in classification)
                {
                    if (tab.Name == tabName)
                    {
                        return tab;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 分類名を指定すると、それに対する分類を返す
        /// </summary>
        /// <param name="classificationName">分類名</param>
        /// <returns>分類（なければnull）</returns>
        public MarkerManagementClassification this[string classificationName]
        {
            get
            {
                // A null or empty name never matches, even if a classification has an empty name.
                if (string.IsNullOrEmpty(classificationName))
                {
                    return null;
                }
                // Linear scan through GetEnumerator, so lookups cost time in proportion to the
                // number of classifications, and the first match wins if names repeat.
                foreach (MarkerManagementClassification i in this)
                {
                    if (i.Name == classificationName)
                    {
                        return i;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 順番を指定すると、それに対する分類を返す
        /// </summary>
        /// <param name="index">順番</param>
        /// <returns>分類</returns>
        public MarkerManagementClassification this[int index]
        {
            get
            {
                // Unlike the name indexers, this passes straight to List, so a position outside
                // 0..Count-1 throws ArgumentOutOfRangeException instead of returning null.
                return classifications[index];
            }
        }

        #endregion

        #region メソッド（分類全件）

        /// <summary>
        /// 分類を全件消す
        /// </summary>
        public void Clear()
        {
            classifications.Clear();
        }

        /// <summary>
        /// 読
        /// </summary>
        /// <param name="settings">設定</param>
        /// <returns>true/false</returns>
        public bool Load(SettingsProvider settings)
        {
            // 何かが異常
            if (settings == null)
            {
                return false;
            }

            // 消す
            classifications.Clear();

            // 件数
            int count = 0;
            // count starts at 0, so if GetValue leaves it unchanged the loop below does not run
            // and the list stays empty.
            settings.GetValue("MarkerClassificationCount", ref count);

            // 読む
            for (int i = 0; i < count; i++)
            {
                MarkerManagementClassification v = new MarkerManagementClassification();
                // Only classifications whose own Load succeeds are kept. When one fails, the later
                // ones shift down one position, and the method still returns true.
                if (v.Load("MarkerClassification." + i, settings))
                {
                    classifications.Add(v);
                }
            }

            // true means only that settings was not null, not that every classification loaded.
            return true;
        }

        /// <summary>
        /// 書
        /// </summary>
        /// <param name="settings">設定</param>
        /// <returns>true/false</returns>
        public bool Save(SettingsProvider settings)
        {
            // 何かが異常
            if (settings == null)
            {
                return false;
            }

            // 件数
            settings.SetValue("MarkerClassificationCount", classifications.Count);

            // 書く
            int i = 0;
            foreach (MarkerManagementClassification v in this)
            {
                // The position is counted here rather than taken from the list, so the keys run
                // "MarkerClassification.0", ".1", and so on, matching the keys Load reads back.
                v.Save("MarkerClassification." + i, settings);
                i++;
            }

            // できた
            return true;
        }

        /// <summary>
        /// 読
        /// </summary>
        /// <param name="reader">辞書</param>
        public void Read(DictionaryReader reader)
        {
            if (reader == null)
            {
                return;
            }

            // 消す
            classifications.Clear();

            // 件数
            int count = 0;
            // Same count key as Load, but read through the dictionary reader.
            reader.ReadInt32("MarkerClassificationCount", ref count);

            // 読む
            for (int i = 0; i < count; i++)
            {
                MarkerManagementClassification c = new MarkerManagementClassification();
                // Unlike Load, every classification is added whatever its Read finds, so positions
                // always match the stored indices 0..count-1.
                c.Read(reader, "MarkerClassification." + i);
                classifications.Add(c);
            }
        }

        /// <summary>
        /// 書
        /// </summary>
        /// <param name="writer">辞書</param>
        public void Write(DictionaryWriter writer)
        {
            if (writer == null)
            {
                return;
            }

            // 件数
            writer.WriteInt32("MarkerClassificationCount", classifications.Count);

            // 書く
            int i = 0;
            foreach (MarkerManagementClassification c in this)
            {
                // Writes with the same key numbering that Read expects.
                c.Write(writer, "MarkerClassification." + i);
                i++;
            }
        }

        /// <summary>
        /// クローン
        /// </summary>
        /// <returns>複製</returns>
        public MarkerManagementInfos Clone()
        {
            MarkerManagementInfos result = new MarkerManagementInfos();
            // Copy builds new classification objects, so changing the clone does not change this
            // instance through its classifications.
            result.Copy(this);
            return result;
        }

        /// <summary>
        /// 参照するもの見てコピー
        /// </summary>
        /// <param name="source">コピー元</param>
        public void Copy(MarkerManagementInfos source)
        {
            // Replaces the list rather than clearing it, so a list the source still holds is never
            // altered. Each classification is copied through its own Copy.
            classifications = new List<MarkerManagementClassification>();
            foreach (MarkerManagementClassification i in source.classifications)
            {
                MarkerManagementClassification newClassificaiton = new MarkerManagementClassification();
                newClassificaiton.Copy(i);
                classifications.Add(newClassificaiton);
            }
        }

        /// <summary>
        /// 同じものか
        /// </summary>
        /// <param name="source">ほかの設定</param>
        /// <returns>true/false</returns>
        public bool Equals(MarkerManagementInfos source)
        {
            // Compares counts first, then compares classifications pair by pair in order. The same
            // classifications in a different order are not equal. This overload takes
            // MarkerManagementInfos, so it does not override object.Equals.
            int count = source.classifications.Count;
            if (this.classifications.Count != count)
            {
                return false;
            }
            for (int i = 0; i < this.classifications.Count; i++)
            {
                List<MarkerManagementClassification> classifications1 = source.classifications;
                if (!this.classifications[i].Equals(classifications1[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// デフォルト設定追加
        /// </summary>
        public void AddDefSetting()
        {
            // Uses the same constant for both the classification name and its first tab name.
            int classificationIndex = this.AddClassification(MarkerManagementInfos.DefaultClassificationTabName);
            this.classifications[classificationIndex].AddTab(MarkerManagementInfos.DefaultClassificationTabName);
        }

        /// <summary>
        /// マーカー管理内の分類を列挙
        /// </summary>
        /// <returns>列挙子</returns>
        public virtual IEnumerator GetEnumerator()
        {
            // foreach over this class uses this method by pattern, which yields classifications in
            // list order. Derived classes can override it to change what those loops see.
            return ((IEnumerable)classifications).GetEnumerator();
        }

        #endregion

        #region メソッド（分類）

        /// <summary>
        /// 分類名の一覧を取得
        /// </summary>
        /// <returns>分類名の一覧</returns>
        public List<string> GetClassificationList()
        {
            // Names come back in the current list order, which SortClassifitations and
            // CopyClassification can change.
            List<string> result = new List<string>();
            foreach (MarkerManagementClassification classification in this)
            {
                result.Add(classification.Name);
            }
            return result;
        }

        /// <summary>
        /// 分類追加
        /// </summary>
        /// <param name="newName">名前</param>
        /// <returns>場所、エラーのときは-1</returns>
        public int AddClassification(string newName)
        {
            // 同名の分類があればエラー
            if (this[newName] != null)
            {
                return -1;
            }

            // 新しい分類
            MarkerManagementClassification newClassification = new MarkerManagementClassification();
            newClassification.Name = newName;
            classifications.Add(newClassification);

            // 新しい分類の場所
            return this.Count - 1;
        }

        /// <summary>
        /// 分類のコピー
        /// </summary>
        /// <param name="srcName">コピー元の名前</param>
        /// <param name="newName">コピー後の名前</param>
        /// <returns>場所、エラーなら-1</returns>
        public int CopyClassification(string srcName, string newName)
        {
            MarkerManagementClassification srcClassificaiton = this[srcName];
            if (srcClassificaiton == null)
            {
                return -1;
            }

            // 新しい分類
            MarkerManagementClassification newClassification = new MarkerManagementClassification();
            newClassification.Name = newName;
            // Only the tab names are carried over through GetTabList and AddTab, not the markers
            // held in the source tabs.
            foreach (string tabName in srcClassificaiton.GetTabList())
            {
                newClassification.AddTab(tabName);
            }

            // 挿入する
            int result = classifications.IndexOf(srcClassificaiton) + 1;
            classifications.Insert(result, newClassification);
            return result;
        }

        /// <summary>
        /// 分類名を変える
        /// </summary>
        /// <param name="oldName">古い名前</param>
        /// <param name="newName">新しい名前</param>
        /// <returns>分類の場所（エラー時は-1）</returns>
        public int RenameClassification(string oldName, string newName)
        {
            MarkerManagementClassification old = this[oldName];
            if (old == null)
            {
                return -1;
            }
            // Renames in place, so the position is unchanged and the returned index is where it
            // already was.
            old.Name = newName;
            return classifications.IndexOf(old);
        }

        /// <summary>
        /// 分類を消す
        /// </summary>
        /// <param name="classificationName">消す分類の名前</param>
        /// <returns>消した分類の場所、エラー時は-1</returns>
        public int DeleteClassification(string classificationName)
        {
            MarkerManagementClassification classification = this[classificationName];
            if (classification == null)
            {
                return -1;
            }
            // IndexOf finds this exact object, because the lookup returned the list's own
            // instance.
            int result = classifications.IndexOf(classification);
            classifications.RemoveAt(result);
            return result;
        }

        /// <summary>
        /// 順序を入れ替える
        /// </summary>
        /// <param name="classificationNames">分類名リスト</param>
        /// <returns>良い:成功 その他:失敗</returns>
        public bool SortClassifitations(List<string> classificationNames)
        {
            // Builds the new order in a separate list, so an unknown name returns false and leaves
            // the current order as it was.
            List<MarkerManagementClassification> newClassificatoins = new List<MarkerManagementClassification>();
            foreach (string name in classificationNames)
            {
                MarkerManagementClassification classification = this[name];
                if (classification == null)
                {
                    // 異常時は中断
                    return false;
                }
                newClassificatoins.Add(classification);
            }
            // Only classifications named in the list are kept. Any not named are dropped, and a
            // name given twice adds the same object twice.
            this.classifications.Clear();
            this.classifications.AddRange(newClassificatoins);
            return true;
        }

        #endregion

        #region メソッド（タブとマーカー連動）

        /// <summary>
        /// マーカー追加
        /// </summary>
        /// <param name="classificationName">分類名</param>
        /// <param name="tabName">タブ名</param>
        /// <param name="marker">追加するマーカー</param>
        /// <returns>良い:成功 その他:失敗</returns>
        public bool AddMarker(string classificationName, string tabName, EntityKey marker)
        {
            MarkerManagementTab tab = this[classificationName, tabName];
            if (tab == null)
            {
                // 異常
                return false;
            }
            // The tab reports failure as -1. Any other marker number counts as success.
            int markerNo = tab.AddMarker(marker);
            return markerNo != -1;
        }

        /// <summary>
        /// マーカー挿入
        /// </summary>
        /// <param name="classificationName">分類名</param>
        /// <param name="tabName">タブ名</param>
        /// <param name="marker">追加するマーカー</param>
        /// <param name="index">挿入する場所</param>
        /// <returns>良い:成功 その他:失敗</returns>
        public bool InsertMarker(string classificationName, string tabName, EntityKey marker, int index)
        {
            MarkerManagementTab tab = this[classificationName, tabName];
            if (tab == null)
            {
                return false;
            }
            int countBefore = tab.Count;
            // InsertMarker's result is not used. Success is judged only by whether the tab's count
            // changed.
            tab.InsertMarker(marker, index);
            return tab.Count != countBefore;
        }

        /// <summary>
        /// マーカー削除
        /// </summary>
        /// <param name="classificationName">分類名</param>
        /// <param name="tabName">タブ名</param>
        /// <param name="marker">削除するマーカー</param>
        /// <returns>良い:成功 その他:失敗</returns>
        public bool RemoveMarker(string classificationName, string tabName, EntityKey marker)
        {
            MarkerManagementTab tab = this[classificationName, tabName];
            if (tab == null)
            {
                return false;
            }
            // Success or failure comes straight from the tab's own removal.
            return tab.RemoveMarker(marker);
        }

        /// <summary>
        /// タブ上のマーカーの順番を返す
        /// </summary>
        /// <remarks>１オリジン</remarks>
        /// <param name="classificationName">分類名</param>
        /// <param name="tabName">タブ名</param>
        /// <param name="marker">マーカー</param>
        /// <returns>マーカー番号 ない場合は-1</returns>
        public int GetMarkerNo(string classificationName, string tabName, EntityKey marker)
        {
            MarkerManagementTab tab = this[classificationName, tabName];
            if (tab == null)
            {
                return -1;
            }
            // The tab gives a 0-based position, which this converts to 1-based. Position 0 returns
            // 1, and a marker not found still returns -1.
            int result = tab.IndexOf(marker);
            if (result == -1)
            {
                return -1;
            }
            else
            {
                return result + 1;
            }
        }

        #region 全マーカー

        /// <summary>
        /// 全マーカーを取得
        /// </summary>
        /// <returns>全マーカー</returns>
        public List<EntityKey> GetAllMarker()
        {
            List<EntityKey> result = new List<EntityKey>();
            // Flattens the tree by classification, then tab, then marker, so a marker held in
            // several tabs appears once for each tab.
            foreach (MarkerManagementClassification c in this)
            {
                foreach (MarkerManagementTab t in c)
                {
                    foreach (EntityKey marker in t)
                    {
                        result.Add(marker);
                    }
                }
            }
            return result;
        }

        #endregion

        #endregion
    }
}
