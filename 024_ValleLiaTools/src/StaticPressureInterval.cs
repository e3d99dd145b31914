/*
 * Holds the data for one interval in a static pressure loss calculation and builds its totals.
 * Alongside name, external duct ID, air volume and display flags, the interval keeps an ordered
 * list of member/device IDs and a dictionary from ID to StaticPressureResults. The ID list sets
 * the order for grouping, start and end point lookup and saving, while the dictionary holds the
 * results. GetResultSum walks the IDs in order and merges results into StaticPressureResultSum
 * entries, and GetAllPressure totals those entries. Load and Save store every field under keys
 * built from baseKey through SettingsProvider, and override tables are written by SaveOldData and
 * read back by ConvertLoadData.
 */
using System.Collections.Generic;
using ValleLia.Math;
using System.Text;
using System.Runtime.InteropServices;
using System;

namespace ValleLia.Tools {
    /// <summary>区間静圧損失計算で使用する区間データ</summary>
    public class StaticPressureInterval {
        #region 内部変数
        /// <summary>名称</summary>
        private string name;
        /// <summary>外部ダクトID</summary>
        private uint externalID;
        /// <summary>部材・機器ID</summary>
        private List<uint> ids;
        // add-sta 2010/01/29 単体配置の機器のみの場合用 ここから
        /// <summary>単体配置のID</summary>
        private List<uint> singleIds;
        // add-sta 2010/01/29 単体配置の機器のみの場合用 ここまで
        /// <summary>風量</summary>
        private double airVolume;
        /// <summary>計算結果</summary>
        private Dictionary<uint, StaticPressureResults> results;
        // add-sta 2010/01/01
        /// <summary>配管表示のおん/おふ</summary>
        private bool displayRubber;
        // add-sta 2010/02/23
        /// <summary>パネルが折りたたまれているか</summary>
        private bool panelCollapse;
        // add-sta 2010/04/12
        /// <summary>前区間と接続しているか</summary>
        private bool connectedBefore;
        /// <summary>次区間と接続しているか</summary>
        private bool connectedNext;
        #endregion

        #region プロパティ
        /// <summary>名称</summary>
        public string Name {
            set { this.name = value; }
            get { return name; }
        }
        /// <summary>外部ダクトID</summary>
        public uint ExternalID {
            set { this.externalID = value; }
            get { return externalID; }
        }
        /// <summary>風量</summary>
        public double AirVolume {
            set { this.airVolume = value; }
            get { return airVolume; }
        }
        /// <summary>計算結果</summary>
        public Dictionary<uint, StaticPressureResults> Results {
            // Returns the dictionary the object itself uses, not a copy. Entries added here
            // directly do not put their ID into the IDs list, unlike Set, so GetResultSum,
            // GetAllResultList and the start and end point lookups, which walk the IDs list, will
            // not see them.
            get { return this.results; }
        }
        /// <summary>追加IDリスト</summary>
        public List<uint> IDs {
            // Returns the live list. Its order decides grouping in GetResultSum, the search
            // direction in GetStartPoint and GetEndPoint, and the saved index order, so reordering
            // it changes those results.
            get { return this.ids; }
        }
        /// <summary>単体配置のIDリスト</summary>
        public List<uint> StaticPressureIntervalSingleIDs {
            get { return this.singleIds; }
        }
        // add-str 2010/01/01 配管表示
        /// <summary>配管表示</summary>
        public bool DisplayRubber {
            set { this.displayRubber = value; }
            get { return this.displayRubber; }
        }
        // add-end 2010/01/01 配管表示
        // add-sta 2010/02/23
        /// <summary>パネルが折りたたまれているか</summary>
        public bool PanelCollapse {
            set { this.panelCollapse = value; }
            get { return this.panelCollapse; }
        }
        // add-end 2010/02/23

        /// <summary>前区間と接続しているか</summary>
        public bool ConnectedBefore {
            get {
                return this.connectedBefore;
            }
            set {
                this.connectedBefore = value;
            }
        }

        /// <summary>次区間と接続しているか</summary>
        public bool ConnectedNext {
            get {
                return this.connectedNext;
            }
            set {
                this.connectedNext = value;
            }
        }
        #endregion


        /// <summary>とりあえずnewしやすいように作っているだけ</summary>
        public StaticPressureInterval() {
            // Every collection is created here, so the other methods use them without null checks.
            // Copy and Load clear and refill these same instances rather than replacing them.
            this.ids = new List<uint>();
            // add-sta 2010/01/29 単体配置の機器のみ
            this.singleIds = new List<uint>();
            // add-end 2010/01/29 単体配置の機器のみ
            this.results = new Dictionary<uint, StaticPressureResults>();
            // add-sta 2010/02/23
            this.panelCollapse = false;
            // add-end 2010/02/23
        }

        #region 等値比較
        /// <summary>等値比較</summary>
        /// <param name="obj">比較オブジェクト</param>
        /// <returns>falseなら異なる, trueなら等しい</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object obj) {

            // A null argument or one of another type compares unequal. The remaining checks cover
            // every field, stopping at the first difference.
            StaticPressureInterval other = obj as StaticPressureInterval;
            if(other == null) {
                return false;
            }

            // String inequality in C# compares by value, so two separately built names with the
            // same text count as equal.
            if(this.name != other.name) { return false; }
            if(this.externalID != other.externalID) { return false; }
            // The air volumes must match exactly as doubles, so values that differ only by
            // rounding make the intervals unequal.
            if(this.airVolume != other.airVolume) { return false; }
            // ID lists must match in both length and order. For example, [3,5] and [5,3] are
            // unequal even though they hold the same IDs.
            if(this.ids.Count != other.ids.Count) { return false; }
            {
                for(int loop = 0; loop < this.ids.Count; ++loop) {
                    if(this.ids[loop] != other.ids[loop]) { return false; }
                }
            }
            // add-sta 2010/01/29 単体配置のID
            if(this.singleIds.Count != other.singleIds.Count) { return false; }
            {
                for(int loop = 0; loop < this.singleIds.Count; ++loop) {
                    if(this.singleIds[loop] != other.singleIds[loop]) { return false; }
                }
            }
            // add-end 2010/01/29 単体配置のID
            if(this.results.Count != other.results.Count) { return false; }
            // The counts are already known to be equal, so finding every key of other in this
            // proves that both key sets are identical.
            foreach(uint key in other.results.Keys) {
                if(!this.results.ContainsKey(key)) { return false; }
                // Each pair of result sets is compared by StaticPressureResults.Equals.
                if(this.results[key].Equals(other.results[key]) == false) { return false; }
            }
            // add-str 2010/01/01 配管表示
            if(this.displayRubber != other.displayRubber) { return false; }
            // add-end 2010/01/01 配管表示
            // add-sta 2010/02/23
            if(this.panelCollapse != other.panelCollapse) { return false; }
            // add-end 2010/02/23
            if(this.connectedBefore != other.connectedBefore) { return false; }
            if(this.connectedNext != other.connectedNext) { return false; }
            // 処理がここまできたら等しい
            return true;

        }
        #endregion

        #region コンテンツ操作
        /// <summary>IDを登録する</summary>
        /// <param name="id">ID</param>
        public void Add(uint id) {
            // A duplicate ID is ignored and a new ID goes at the end, so an ID keeps the position
            // where it was first added.
            if(!ids.Contains(id)) {
                ids.Add(id);
            }
        }

        /// <summary>静圧損失のリストを設定する</summary>
        /// <param name="result">静圧損失のリスト</param>
        public void Set(StaticPressureResults result) {
            // The ID comes from the result itself. If a result with that ID already exists it is
            // replaced, and its place in the list is kept. For example, with ids [5,7], setting a
            // result with ID 9 gives ids [5,7,9], while setting one with ID 5 leaves the order as
            // it is.
            uint id = result.ID;
            if(!ids.Contains(id)) {
                ids.Add(id);
            }
            results[id] = result;
        }

        /// <summary>IDを削除する</summary>
        /// <param name="index">ID番号</param>
        public void RemoveAt(int index) {
            // An index outside 0..Count-1, including the -1 that Remove passes for an unknown ID,
            // does nothing. The results entry is removed first because ids[index] is needed to
            // find its key before the list entry is taken out.
            if(index >= 0 && index < ids.Count) {
                results.Remove(ids[index]);
                ids.RemoveAt(index);
            } else {
            }
        }

        /// <summary>静圧損失要素を削除する</summary>
        /// <param name="results">静圧損失要素</param>
        public void Remove(StaticPressureResults results) {
            List<uint> l = this.ids;
            // IndexOf gives -1 when the result's ID is not in the list, so RemoveAt then leaves
            // everything unchanged. A results entry whose ID is missing from the list is not
            // removed this way.
            this.RemoveAt(l.IndexOf(results.ID));
        }

        /// <summary>機器だけの区間かどうか</summary>
        /// <returns>true:機器のみ, false:それ以上</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsMachineOnly() {
            // This checks the results dictionary, not the ID list. With no results at all the loop
            // does not run and the method returns true.
            foreach(StaticPressureResults sta in results.Values) {
                if(sta.IsMachine() == false) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>同経路のものの上書きをクリアする</summary>
        public void ClearOverwrite() {
            // Passes ClearOverwrite on to each stored result set.
            foreach(StaticPressureResults result in this.results.Values) {
                result.ClearOverwrite();
            }
        }

        /// <summary>静圧リストを1つのリストにして返す</summary>
        /// <returns>静圧リストを1つのリスト</returns>
        public List<StaticPressureResult> GetAllResultList() {
            // Result lists are joined in ID-list order. IDs that have no results entry are
            // skipped, and results whose keys are missing from the ID list are left out.
            List<StaticPressureResult> retLists = new List<StaticPressureResult>();
            foreach(uint id in this.ids) {
                if (this.results.ContainsKey(id)) {
                    retLists.AddRange(this.results[id].ResultList);
                }
            }
            return retLists;
        }

        /// <summary>要素の総静圧損失のリストを返す</summary>
        /// <param name="sumUp">まとめるかどうか</param>
        /// <returns>要素の総静圧損失のリスト</returns>
        // add 2010/02/17
        public List<StaticPressureResultSum> GetResultSum([MarshalAs(UnmanagedType.U1)]bool sumUp) {
            // A result is merged into an existing entry when IsSameType matches. Otherwise it
            // starts a new entry whose KeyID is taken from the first result and its owning ID.
            // Each entry's Ids collects the member/device IDs that fed into it.
            List<StaticPressureResultSum> retList = new List<StaticPressureResultSum>();
            foreach(uint id in this.ids) {
                if(this.results.ContainsKey(id)) {
                    foreach(StaticPressureResult result in this.results[id]) {
                        // Hidden results are left out here, so they add to no entry and to no
                        // total built from this list.
                        if(result.Hide == true) {
                            continue;// 機器・部材非表示対応
                        }
                        bool done = false;

                        if(sumUp) {
                            // When everything is summed up, a result can merge into a matching
                            // entry from anywhere earlier in the list. Results of one type from
                            // IDs that are not next to each other therefore end up in one entry.
                            foreach(StaticPressureResultSum sum in retList) {
                                // 全体をまとめる場合
                                if(sum.IsSameType(result)) {
                                    sum.Add(result);
                                    // One ID can supply several results to the same entry, so it
                                    // is added to Ids only once.
                                    if(!sum.Ids.Contains(id)) {
                                        sum.Ids.Add(id);
                                    }
                                    done = true;
                                } else {
                                    // 同じでなければ何もしない
                                }
                            }
                            // If any entry took the result, creating a new entry is skipped.
                            if(done) {
                                continue;
                            }
                        } else {
                            // 区間ごとの場合
                            if(result.IsDuct() && retList.Count > 0) {
                                StaticPressureResultSum sum = retList[retList.Count - 1];
                                if(sum.IsSameType(result)) {
                                    sum.Add(result);
                                    if(!sum.Ids.Contains(id)) {
                                        sum.Ids.Add(id);
                                    }
                                    done = true;
                                    continue;
                                }
                            } else {
                            }
                        }

                        // 新規登録はここだけ 処理するリストが無いか、今回回した部材・機器がダクト系で、処理リスト最後尾と一致しない
                        string idKeyID = string.Format("{0}(id:{1})", result.ObjectName, id);
                        StaticPressureResultSum newSum = new StaticPressureResultSum(result);
                        newSum.KeyID = idKeyID;
                        // The guard keeps the ID from appearing twice, whatever the constructor
                        // has already put into Ids.
                        if(!newSum.Ids.Contains(id)) {
                            newSum.Ids.Add(id);
                        }
                        retList.Add(newSum);
                    }
                }
            }
            return retList;
        }

        /// <summary>要素の総静圧損失のリストを返す</summary>
        /// <returns>要素の総静圧損失のリスト</returns>
        // add 2010/02/17
        public List<StaticPressureResultSum> GetResultSum() {
            // With no argument, results of the same type are summed across the whole interval.
            return this.GetResultSum(true);
        }


        /// <summary>始点の経路の座標を求める</summary>
        /// <param name="point">始点の経路の座標</param>
        /// <param name="id">始点の経路のある部材・機器のID</param>
        /// <returns>失敗したらfalse</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetStartPoint(ref Point point, ref uint id) {
            // The search walks the IDs from the front and uses the first one that has a results
            // entry, returning its rubber start point and ID. If no ID has results it returns
            // false and leaves point and id unchanged.
            StaticPressureResults sta = null;
            for(int loop = 0; loop < this.ids.Count; ++loop) {
                sta = null;
                if(this.results.TryGetValue(ids[loop], out sta)) {
                    Point p = sta.RubberStartPoint;
                    point = p;
                    id = sta.ID;
                    return true;
                }
            }
            return false;
        }

        /// <summary>終点の経路の座標を求める</summary>
        /// <param name="point">終点の経路の座標</param>
        /// <param name="id">終点の経路のある部材・機器のID</param>
        /// <returns>失敗したらfalse</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetEndPoint(ref Point point, ref uint id) {
            StaticPressureResults sta = null;
            // The search mirrors GetStartPoint but walks from the last ID backward and uses
            // RubberEndPoint. With ids [4,8,9] where only 4 and 8 have results, it reports the end
            // point of 8.
            for(int loop = this.ids.Count - 1; loop >= 0; --loop) {
                sta = null;
                if(this.results.TryGetValue(this.ids[loop], out sta)) {
                    Point p = sta.RubberEndPoint;
                    point = p;
                    id = sta.ID;
                    return true;
                }
            }
            return false;
        }

        /// <summary>この区間の静圧総和を求める</summary>
        /// <returns>静圧総和[パスカル]</returns>
        public double GetAllPressure() {
            double sum = 0.0;
            // The total uses the summed grouping, so hidden individual results are already left
            // out. Entries whose own Hide is set are skipped below.
            List<StaticPressureResultSum> results = this.GetResultSum(true);
            foreach(StaticPressureResultSum result in results) {
                if(result.Hide == false) {
                    sum += result.GetPressure();
                }
            }
            return sum;
        }


        /// <summary>クローン作成</summary>
        /// <returns>クローン作成</returns>
        public StaticPressureInterval Clone() {
            // A new empty interval is filled through Copy, so the clone gets its own lists and its
            // own copies of the result objects.
            StaticPressureInterval interval = new StaticPressureInterval();
            interval.Copy(this);
            return interval;
        }

        /// <summary>代入</summary>
        /// <param name="source">ｺﾋﾟｰ元</param>
        public void Copy(StaticPressureInterval source) {
            // A null source leaves this object unchanged.
            if(source != null) {
                // 代入
                name = source.name;
                externalID = source.externalID;
                airVolume = source.airVolume;
                // The lists are cleared and refilled element by element, so this object keeps its
                // own list instances and later changes to the source lists do not reach it.
                ids.Clear();
                foreach(uint id in source.ids) {
                    ids.Add(id);
                }
                singleIds.Clear();
                foreach(uint id in source.singleIds) {
                    singleIds.Add(id);
                }
                // Each non-null result set is copied into a new StaticPressureResults under the
                // same key, and null values stay null.
                results.Clear();
                if(source.results.Count > 0) {
                    foreach(uint id in source.results.Keys) {
                        if(source.results[id] != null) {
                            StaticPressureResults srcResults = source.results[id];
                            StaticPressureResults dstResults = new StaticPressureResults();
                            dstResults.Copy(srcResults);
                            results[id] = dstResults;
                        } else {
                            results[id] = null;
                        }
                    }
                }
                displayRubber = source.displayRubber;
                panelCollapse = source.panelCollapse;
                connectedBefore = source.connectedBefore;
                connectedNext = source.connectedNext;
            }
        }
        #endregion

        #region ファイル読み書き
        /// <summary>
        /// 区間の静圧ファイルをlistに格納する
        /// </summary>
        /// <param name="baseKey">baseKey</param>
        /// <param name="setting">SettingsProvider</param>
        /// <param name="version">バージョン情報</param>
        /// <returns>変換が成功したか。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Load(string baseKey, SettingsProvider setting, int version) {
            {
                // Each block builds its key as baseKey plus a fixed suffix. The local starts at a
                // default value and is passed by ref, so the field receives whatever GetValue
                // leaves in it.
                string tmp = "";
                string key;
                System.Text.StringBuilder keyString = new System.Text.StringBuilder(baseKey);
                keyString.Append("Name");
                key = keyString.ToString();
                setting.GetValue(key, ref tmp);
                this.name = tmp;
            }
            {
                uint tmp = 0;
                string key;
                System.Text.StringBuilder keyString = new System.Text.StringBuilder(baseKey);
                keyString.Append("ExternalID");
                key = keyString.ToString();
                setting.GetValue(key, ref tmp);
                this.externalID = tmp;
            }
            {
                // The ID count is read first and then each entry. For example, baseKey "A." with
                // count 2 reads "A.IdsCount", "A.Ids.0" and "A.Ids.1". A count of zero or less
                // leaves the list empty.
                int cnt = 0;
                string key;
                System.Text.StringBuilder keyString = new System.Text.StringBuilder(baseKey);
                keyString.Append("IdsCount");
                key = keyString.ToString();

                setting.GetValue(key, ref cnt);

                // The list is cleared before reading, so loading into an existing object replaces
                // its IDs instead of adding to them.
                this.ids.Clear();
                for(int loop = 0; loop < cnt; ++loop) {
                    uint id = 0;
                    string key2 = string.Format(baseKey + "Ids.{0}", loop);
                    setting.GetValue(key2, ref id);
                    this.ids.Add(id);
                }
            }
            // add-sta 2010/01/29 単体配置のID
            {
                // The single-placement IDs use the same count-then-index scheme under the
                // "SIdsCount" and "SIds." keys.
                int cnt = 0;
                string key;
                System.Text.StringBuilder keyString = new System.Text.StringBuilder(baseKey);
                keyString.Append("SIdsCount");
                key = keyString.ToString();

                setting.GetValue(key, ref cnt);

                this.singleIds.Clear();
                for(int loop = 0; loop < cnt; ++loop) {
                    uint id = 0;
                    string key2 = string.Format(baseKey + "SIds.{0}", loop);
                    setting.GetValue(key2, ref id);
                    this.singleIds.Add(id);
                }
            }
            // add-end 2010/01/29 単体配置のID
            {
                double tmp = 0.0;
                string key;
                System.Text.StringBuilder keyString = new System.Text.StringBuilder(baseKey);
                keyString.Append("AirVolume");
                key = keyString.ToString();
                setting.GetValue(key, ref tmp);
                this.airVolume = tmp;
            }
            {
                int cnt = 0;
                string key;
                System.Text.StringBuilder keyString = new System.Text.StringBuilder(baseKey);
                keyString.Append("ResCount");
                key = keyString.ToString();

                setting.GetValue(key, ref cnt);

                // Each result set is read from its own prefix, such as baseKey "A." giving
                // "A.Results.0.". Sets whose Load returns false are dropped. The rest are stored
                // under their own ID, so a later set with the same ID replaces an earlier one.
                // Nothing checks these keys against the ID list read above.
                this.results.Clear();
                for(int loop = 0; loop < cnt; ++loop) {
                    StaticPressureResults result = new StaticPressureResults();
                    // add-str 2010/01/01 古いバージョンとの整合性確保・ファイルからの読み込み
                    if(result.Load(string.Format(baseKey + "Results.{0}.", loop), setting, version)) {
                        // add-end 2010/01/01
                        this.results[result.ID] = result;
                    }
                }
            }
            // add-sta 2010/01/01 配管表示
            {
                // If GetValue does not set a value, the flag stays false.
                bool val = false;
                string key;
                System.Text.StringBuilder keyString = new System.Text.StringBuilder(baseKey);
                keyString.Append("DispRubber");
                key = keyString.ToString();
                setting.GetValue(key, ref val);
                this.displayRubber = val;
            }
            // add-end 2010/01/01 配管表示
            // add-sta 2010/02/23
            {
                bool val = false;
                string key;
                System.Text.StringBuilder keyString = new System.Text.StringBuilder(baseKey);
                keyString.Append("PanelCollapse");
                key = keyString.ToString();
                setting.GetValue(key, ref val);
                this.panelCollapse = val;
            }
            // add-end 2010/02/23
            // add-sta 2010/04/20
            {
                bool val = false;
                string key;
                System.Text.StringBuilder keyString = new System.Text.StringBuilder(baseKey);
                keyString.Append("Before");
                key = keyString.ToString();
                setting.GetValue(key, ref val);
                this.connectedBefore = val;
            }
            {
                bool val = false;
                string key;
                System.Text.StringBuilder keyString = new System.Text.StringBuilder(baseKey);
                keyString.Append("Next");
                key = keyString.ToString();
                setting.GetValue(key, ref val);
                this.connectedNext = val;
            }
            // add-end 2010/04/20
            // add-sta 2010/01/01 古いバージョンとの整合性確保
            this.ConvertLoadData(baseKey, setting, version);
            // add-end 2010/01/01
            return true;
        }



        /// <summary>
        /// リストを区間の静圧ファイルに格納する
        /// </summary>
        /// <param name="baseKey">baseKey</param>
        /// <param name="setting">SettingsProvider</param>
        /// <returns>変換が成功したか。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Save(string baseKey, SettingsProvider setting) {
            {
                // Save writes the same keys that Load reads, so any suffix change must be made in
                // both methods.
                string tmp = this.name;
                string key;
                System.Text.StringBuilder keyString = new System.Text.StringBuilder(baseKey);
                keyString.Append("Name");
                key = keyString.ToString();
                setting.SetValue(key, tmp);
            }
            {
                uint tmp = this.externalID;

                string key;
                System.Text.StringBuilder keyString = new System.Text.StringBuilder(baseKey);
                keyString.Append("ExternalID");
                key = keyString.ToString();
                setting.SetValue(key, tmp);
            }
            {
                // The count is written before the entries so that Load knows how many indexed keys
                // to read.
                int cnt = this.ids.Count;
                string key;
                System.Text.StringBuilder keyString = new System.Text.StringBuilder(baseKey);
                keyString.Append("IdsCount");
                key = keyString.ToString();

                setting.SetValue(key, cnt);

                for(int loop = 0; loop < this.ids.Count; ++loop) {
                    uint tmp = this.ids[loop];
                    string key2 = string.Format(baseKey + "Ids.{0}", loop);
                    setting.SetValue(key2, tmp);
                }
            }
            // add-sta 2010/01/29 単体配置のID
            {
                int cnt = this.singleIds.Count;
                string key;
                System.Text.StringBuilder keyString = new System.Text.StringBuilder(baseKey);
                keyString.Append("SIdsCount");
                key = keyString.ToString();

                setting.SetValue(key, cnt);

                for(int loop = 0; loop < this.singleIds.Count; ++loop) {
                    uint tmp = this.singleIds[loop];
                    string key2 = string.Format(baseKey + "SIds.{0}", loop);
                    setting.SetValue(key2, tmp);
                }
            }
            // add-end 2010/01/29 単体配置のID
            {
                double val = this.airVolume;
                string key;
                System.Text.StringBuilder keyString = new System.Text.StringBuilder(baseKey);
                keyString.Append("AirVolume");
                key = keyString.ToString();

                setting.SetValue(key, val);
            }
            {
                {
                    // The results count comes from the dictionary, not from the ID list, so the
                    // two counts can differ.
                    int cnt = this.results.Count;
                    string key;
                    System.Text.StringBuilder keyString = new System.Text.StringBuilder(baseKey);
                    keyString.Append("ResCount");
                    key = keyString.ToString();

                    setting.SetValue(key, cnt);
                }
                int loop = 0;
                // Result sets are written in the dictionary's enumeration order with a separate
                // counter, giving indices 0..Count-1. Load re-keys each set by its own ID, so the
                // order does not affect lookup.
                foreach(StaticPressureResults result in this.results.Values) {
                    result.Save(string.Format(baseKey + "Results.{0}.", loop), setting);
                    loop++;
                }
            }
            // add-str 2010/01/01 配管表示
            {
                bool val = this.displayRubber;
                string key;
                System.Text.StringBuilder keyString = new System.Text.StringBuilder(baseKey);
                keyString.Append("DispRubber");
                key = keyString.ToString();
                setting.SetValue(key, val);
            }
            // add-end 2010/01/01 配管表示
            // add-sta 2010/02/23
            {
                bool val = this.panelCollapse;
                string key;
                System.Text.StringBuilder keyString = new System.Text.StringBuilder(baseKey);
                keyString.Append("PanelCollapse");
                key = keyString.ToString();
                setting.SetValue(key, val);
            }
            // add-end 2010/02/23
            // add-sta 2010/04/20
            {
                bool val = this.connectedBefore;
                string key;
                System.Text.StringBuilder keyString = new System.Text.StringBuilder(baseKey);
                keyString.Append("Before");
                key = keyString.ToString();
                setting.SetValue(key, val);
            }
            {
                bool val = this.connectedNext;
                string key;
                System.Text.StringBuilder keyString = new System.Text.StringBuilder(baseKey);
                keyString.Append("Next");
                key = keyString.ToString();
                setting.SetValue(key, val);
            }
            // add-end 2010/04/20
            // add-sta 2010/01/01 古いバージョンとの整合性確保
            this.SaveOldData(baseKey, setting);
            // add-end 2010/01/01
            return true;
        }

        /// <summary>
        /// 区間の静圧ファイルをlistに格納する
        /// </summary>
        /// <param name="baseKey">baseKey</param>
        /// <param name="setting">SettingsProvider</param>
        /// <param name="version">バージョン情報</param>
        /// <memo>read時に変更</memo>
        // add-str 2010/01/01 古いバージョンとの整合性確保
        public void ConvertLoadData(string baseKey, SettingsProvider setting, int version) {
            // Data saved with version 2 or later skips this conversion completely. For older data
            // the overrides are read from four tables, each holding a count and indexed entries.
            if(version < 2) {
                List<StaticPressureResultSum> lists = null;
                {
                    int dicCount = 0;
                    // If a count key is absent, dicCount stays 0 and that table is skipped.
                    setting.GetValue(baseKey + "OwLenCount", ref dicCount);
                    // 区間ファイルから静圧区間のデータを取得する
                    if(dicCount > 0) {
                        // The grouped list is built only once, when the first non-empty table
                        // appears, and is then shared. All four tables therefore act on the same
                        // entry objects.
                        if(lists == null) { lists = this.GetResultSum(true); }
                        Dictionary<string, double> dic = new Dictionary<string, double>();
                        for(int loop = 0; loop < dicCount; ++loop) {
                            string key = "";
                            // Each pair is read from "OwLen.{i}.Key" and "OwLen.{i}.Len". If a key
                            // appears more than once, the later value replaces the earlier one.
                            setting.GetValue(baseKey + "OwLen." + loop + ".Key", ref key);
                            double len = 0.0;
                            setting.GetValue(baseKey + "OwLen." + loop + ".Len", ref len);
                            dic[key] = len;
                        }
                        // Only entries whose KeyID, in the form "ObjectName(id:N)", appears in the
                        // table receive the stored value through OverwritePressure. The other
                        // entries are left unchanged.
                        foreach(StaticPressureResultSum sum in lists) {
                            if(dic.ContainsKey(sum.KeyID)) {
                                sum.OverwritePressure(dic[sum.KeyID]);
                            }
                        }
                    }
                }
                {
                    int dicCount = 0;
                    // The "OwLen2" table uses the same layout but goes to OverwriteLength.
                    setting.GetValue(baseKey + "OwLen2Count", ref dicCount);
                    // 区間ファイルから静圧区間のデータを取得する
                    if(dicCount > 0) {
                        if(lists == null) { lists = this.GetResultSum(true); }
                        Dictionary<string, double> dic = new Dictionary<string, double>();
                        for(int loop = 0; loop < dicCount; ++loop) {
                            string key = "";
                            setting.GetValue(baseKey + "OwLen2." + loop + ".Key", ref key);
                            double len = 0.0;
                            setting.GetValue(baseKey + "OwLen2." + loop + ".Len", ref len);
                            dic[key] = len;
                        }
                        foreach(StaticPressureResultSum sum in lists) {
                            if(dic.ContainsKey(sum.KeyID)) {
                                sum.OverwriteLength(dic[sum.KeyID]);
                            }
                        }
                    }
                }
                {
                    int dicCount = 0;
                    // The "OwName" table stores strings and goes to OverwriteName.
                    setting.GetValue(baseKey + "OwNameCount", ref dicCount);
                    // 区間ファイルから静圧区間のデータを取得する
                    if(dicCount > 0) {
                        if(lists == null) { lists = this.GetResultSum(true); }
                        Dictionary<string, string> dic = new Dictionary<string, string>();
                        for(int loop = 0; loop < dicCount; ++loop) {
                            string key = "";
                            setting.GetValue(baseKey + "OwName." + loop + ".Key", ref key);
                            string name = "";
                            setting.GetValue(baseKey + "OwName." + loop + ".Name", ref name);
                            dic[key] = name;
                        }
                        foreach(StaticPressureResultSum sum in lists) {
                            if(dic.ContainsKey(sum.KeyID)) {
                                sum.OverwriteName(dic[sum.KeyID]);
                            }
                        }
                    }
                }
                // オブジェクト非表示用
                {
                    int dicCount = 0;
                    // The hide table stores only keys, so being listed is what marks an entry as
                    // hidden.
                    setting.GetValue(baseKey + "OwHideCount", ref dicCount);
                    // 区間ファイルから静圧区間のデータを取得する
                    if(dicCount > 0) {
                        if(lists == null) { lists = this.GetResultSum(true); }
                        Dictionary<string, bool> dic = new Dictionary<string, bool>();
                        for(int loop = 0; loop < dicCount; ++loop) {
                            string key = "";
                            setting.GetValue(baseKey + "OwHide." + loop + ".Key", ref key);
                            // Every listed key maps to true, so each matching entry is hidden.
                            dic[key] = true;
                        }
                        foreach(StaticPressureResultSum sum in lists) {
                            if(dic.ContainsKey(sum.KeyID)) {
                                sum.SetHide(dic[sum.KeyID]);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 現在の設定を古いバージョンのファイルシステムに保存する
        /// </summary>
        /// <param name="baseKey">baseKey</param>
        /// <param name="setting">SettingsProvider</param>
        /// <memo>write時に変更</memo>
        public void SaveOldData(string baseKey, SettingsProvider setting) {
            // This grouping repeats GetResultSum(true) with two differences: hidden results are
            // kept, so their hide flags can be saved, and each result goes only into the first
            // matching entry.
            List<StaticPressureResultSum> lists = new List<StaticPressureResultSum>();
            foreach(uint id in this.ids) {
                if(this.results.ContainsKey(id)) {
                    foreach(StaticPressureResult result in this.results[id]) {
                        bool done = false;
                        // 全体をまとめる場合
                        foreach(StaticPressureResultSum sum in lists) {
                            if(sum.IsSameType(result)) {
                                sum.Add(result);
                                if(!sum.Ids.Contains(id)) {
                                    sum.Ids.Add(id);
                                }
                                done = true;
                                break;
                            }
                        }
                        if(done) {
                            continue;
                        }
                        {
                            // The key uses the same "ObjectName(id:N)" form as GetResultSum, so
                            // ConvertLoadData can match the saved values back to entries.
                            string idKeyID = string.Format("{0}(id:{1})", result.ObjectName, id);
                            StaticPressureResultSum newSum = new StaticPressureResultSum(result);
                            newSum.KeyID = idKeyID;
                            if(!newSum.Ids.Contains(id)) {
                                newSum.Ids.Add(id);
                            }
                            lists.Add(newSum);
                        }
                    }
                }
            }
            // Each table collects only entries that differ from their defaults, keyed by KeyID.
            Dictionary<string, double> pressureDic = new Dictionary<string, double>();
            Dictionary<string, double> resistanceDic = new Dictionary<string, double>();
            Dictionary<string, string> nameDic = new Dictionary<string, string>();
            Dictionary<string, bool> hideDic = new Dictionary<string, bool>();
            foreach(StaticPressureResultSum sum in lists) {
                // For an overwritten pressure the value saved is PressureLossUnit.
                if(sum.IsOverwritedPressure()) {
                    pressureDic[sum.KeyID] = sum.PressureLossUnit;
                }
                // A length is saved only when the total length differs from the default total,
                // compared exactly as doubles.
                if(sum.GetAllLength() != sum.GetDefaultAllLength()) {
                    resistanceDic[sum.KeyID] = sum.GetAllLength();
                }
                if(sum.IsOverwritedName()) {
                    nameDic[sum.KeyID] = sum.DisplayName;
                }
                // Only hidden entries are recorded, so every value in hideDic is true.
                if(sum.Hide) {
                    hideDic[sum.KeyID] = sum.Hide;
                }
            }
            {
                // Each table writes its count first and then entries 0..n-1 in the dictionary's
                // enumeration order. This is the layout ConvertLoadData reads back.
                int id = 0;
                {
                    int dicCount = pressureDic.Count;
                    setting.SetValue(baseKey + "OwLenCount", dicCount);
                }
                foreach(string key in pressureDic.Keys) {
                    setting.SetValue(baseKey + "OwLen." + id + ".Key", key);
                    double len = pressureDic[key];
                    setting.SetValue(baseKey + "OwLen." + id + ".Len", len);
                    id++;
                }
            }
            {
                int id = 0;
                {
                    int dicCount = resistanceDic.Count;
                    setting.SetValue(baseKey + "OwLen2Count", dicCount);
                }
                foreach(string key in resistanceDic.Keys) {
                    setting.SetValue(baseKey + "OwLen2." + id + ".Key", key);
                    double len = resistanceDic[key];
                    setting.SetValue(baseKey + "OwLen2." + id + ".Len", len);
                    id++;
                }
            }
            {
                int id = 0;
                {
                    int dicCount = nameDic.Count;
                    setting.SetValue(baseKey + "OwNameCount", dicCount);
                }
                foreach(string key in nameDic.Keys) {
                    setting.SetValue(baseKey + "OwName." + id + ".Key", key);
                    string name = nameDic[key];
                    setting.SetValue(baseKey + "OwName." + id + ".Name", name);
                    id++;
                }
            }
            {
                int id = 0;
                {
                    int dicCount = hideDic.Count;
                    setting.SetValue(baseKey + "OwHideCount", dicCount);
                }
                foreach(string key in hideDic.Keys) {
                    // hideDic holds only true values, so every key is written, the indices have no
                    // gaps and the count written above matches them.
                    if(hideDic[key]) {
                        setting.SetValue(baseKey + "OwHide." + id + ".Key", key);
                        id++;
                    }
                }
            }
        }
        #endregion

        /// <summary>ID検索</summary>
        /// <param name="id">ID</param>
        /// <returns>見つからなかったらfalse</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(uint id) {
            // The lookup checks only the ordered ID list, not the results dictionary or the
            // single-placement IDs.
            return ids.Contains(id);
        }
    }
}
