/*
 * Holds a marker filter made of four independent parts (selected tree paths, condition flags,
 * shape flags and a type-text check map) and turns them into SQL-style condition strings through
 * GetFilterTexts. The two reference fields use null to mean "not configured, let everything pass",
 * which Default sets, while Clear installs empty containers and zero flags so that nothing is
 * selected; the matching, filter-building, comparison and persistence code below all keep null and
 * empty apart. Tree nodes are keyed by the newline-joined path that GetNodePath builds.
 * SetCheckedTarget stores that string form, TryGetCheckedTarget and ContainsCheckedTarget match
 * against it, and GetTargetFilterText splits it back into Classification, Tab and Title levels.
 * Read and Write persist every part under one key prefix, and a stored Count of -1 carries the
 * null state across a round trip.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Tools
{
    /// <summary>
    /// マーカーフィルタの設定
    /// </summary>
    [Serializable()]
    public class MarkerFilterSetting
    {
        /// <summary>
        /// 対象（分類／タブ／タイトル）
        /// </summary>
        private StringCollection targets;

        /// <summary>
        /// 状態
        /// </summary>
        private ConditionFlags condition;

        /// <summary>
        /// 形状
        /// </summary>
        private ShapeFlags shape;

        /// <summary>
        /// 種別テキスト
        /// </summary>
        private Dictionary<string, bool> typeTextDict;

        #region 状態フラグ

        /// <summary>
        /// 状態フラグ
        /// </summary>
        [Flags()]
        public enum ConditionFlags : ushort
        {
            /// <summary>
            /// なし
            /// </summary>
            Empty = 0,

            /// <summary>
            /// OK
            /// </summary>
            OK = 0x0001,

            /// <summary>
            /// NG
            /// </summary>
            NG = 0x0002,

            /// <summary>
            /// 確認済み
            /// </summary>
            Confirmed = 0x0004,

            /// <summary>
            /// 未選択
            /// </summary>
            NotSelected = 0x0008,

            /// <summary>
            /// 全て
            /// </summary>
            Full = 0x000F
            ,
            // 呼び出し側が使う項目
            None = 16,
        }

        #endregion

        #region 形状フラグ

        /// <summary>
        /// 形状フラグ
        /// </summary>
        [Flags()]
        public enum ShapeFlags : ushort
        {
            /// <summary>
            /// なし
            /// </summary>
            Empty = 0,

            /// <summary>
            /// ピン
            /// </summary>
            Pin = 0x0001,

            /// <summary>
            /// 雲
            /// </summary>
            Cloud = 0x0002,

            /// <summary>
            /// 矢印
            /// </summary>
            Arrow = 0x0004,

            /// <summary>
            /// テキスト
            /// </summary>
            Text = 0x0008,

            /// <summary>
            /// 無し
            /// </summary>
            Nothing = 0x0010,

            /// <summary>
            /// 全て
            /// </summary>
            Full = 0x001F
            ,
            // 呼び出し側が使う項目
            None = 32,
        }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MarkerFilterSetting()
        {
            // 初期化
            this.Default();
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 既定値を設定します。
        /// </summary>
        public void Default()
        {
            // 対象：なし
            this.targets = null;

            // 状態：ＯＫ，ＮＧ，確認済，未選択
            this.condition = ConditionFlags.Full;

            // 形状：ピン，雲，矢印，テキスト，無し
            this.shape = ShapeFlags.Full;

            // 種別テキスト：なし
            this.typeTextDict = null;
        }

        /// <summary>
        /// クリアします。
        /// </summary>
        public void Clear()
        {
            // 対象：空
            this.targets = new StringCollection();

            // 状態：なし
            this.condition = ConditionFlags.Empty;

            // 形状：なし
            this.shape = ShapeFlags.Empty;

            // 種別テキスト：空
            this.typeTextDict = new Dictionary<string, bool>();
        }

        /// <summary>
        /// 対象ツリーノードに対するチェック状態を取得します。
        /// </summary>
        /// <param name="treeNode">対象ツリーノード</param>
        /// <param name="checked">チェック状態</param>
        /// <returns>判定結果(true:取得，false:取得不可)</returns>
        public bool TryGetCheckedTarget(TreeNode treeNode, ref bool @checked)
        {
            // ツリーのパスを取得 ( 分類\nタブ\nタイトル )
            string path = GetNodePath(treeNode);

            // 対象が未設定
            if (this.targets == null)
            {
                // An unset target list means every node counts as checked. Calling
                // SetCheckedTarget even once, with either value, replaces the null with a
                // collection and ends this pass-all behaviour.
                @checked = true;
                return true;
            }

            // すべての対象について
            foreach (string text in this.targets)
            {
                // ツリーのパスが一致
                if (path == text)
                {
                    // A match needs the node's full path to equal a stored entry exactly, so a
                    // stored parent path such as "A" does not make its child "A\nB" match here.
                    @checked = true;
                    return true;
                }
            }
            // When nothing matches, false is returned and @checked keeps whatever value the caller
            // passed in; this method never writes false into it.
            return false;
        }

        /// <summary>
        /// 対象ツリーノードに対するチェック状態を設定します。
        /// </summary>
        /// <param name="treeNode">対象ツリーノード</param>
        /// <param name="checked">チェック状態</param>
        public void SetCheckedTarget(TreeNode treeNode, bool @checked)
        {
            // 対象が未設定
            if (this.targets == null)
            {
                // 対象を生成
                this.targets = new StringCollection();
            }

            // ツリーのパスを取得 ( 分類\nタブ\nタイトル )
            string path = GetNodePath(treeNode);

            // チェックされた場合
            if (@checked)
            {
                // ツリーのパスにない場合
                if (!(this.targets.Contains(path)))
                {
                    // ツリーのパスを登録
                    this.targets.Add(path);
                }
            }
        }

        /// <summary>
        /// 対象のツリーノードをクリアします。
        /// </summary>
        public void ClearTargets()
        {
            // 対象を空として生成
            this.targets = new StringCollection();
        }

        /// <summary>
        /// 指定したパス名が対象に含まれている場合はtrueを返す
        /// </summary>
        /// <param name="className">分類名</param>
        /// <param name="tabName">タブ名</param>
        /// <returns>判定結果(true:含まれている，false:含まれていない)</returns>
        public bool ContainsCheckedTarget(string className, string tabName)
        {
            // 対象が未設定
            if (this.targets == null)
            {
                // Null targets mean no restriction, so any classification and tab are reported as
                // contained.
                return true;
            }

            // すべての対象について
            foreach (string target in this.targets)
            {
                // パス名の候補を作る
                List<string> pathList = new List<string>();

                // 分類＞タブ＞タイトル
                pathList.Add(className);

                // 分類：代理店アシスト選択で必要
                if (!string.IsNullOrEmpty(tabName))
                {
                    // With a tab name, a second candidate "class\ntab" is added and becomes the
                    // prefix tested below; className "A" and tabName "B" give the candidates "A"
                    // and "A\nB". The entry "A" on its own still matches the first candidate, so a
                    // stored classification covers all of its tabs.
                    pathList.Add(string.Format("{0}\n{1}", className, tabName));
                }

                string lastPath = "";
                foreach (string path in pathList)
                {
                    // 見つかった場合
                    if (target == path)
                    {
                        return true;
                    }
                    // After the loop lastPath holds the deepest candidate: the combined path when
                    // a tab name was given, otherwise the class name alone.
                    lastPath = path;
                }

                // 前方一致
                if (target.StartsWith(lastPath + "\n"))
                {
                    // A stored entry deeper than the candidate also counts. With the candidates
                    // "A" and "A\nB", the entry "A\nB\nTitle" starts with "A\nB\n" and returns
                    // true, while "A\nC\nTitle" passes neither test. The appended newline stops
                    // "A\nBX" from being taken as a child of "A\nB".
                    return true;
                }
            }
            // Reached only with a non-null collection in which no entry matched, which includes an
            // empty collection.
            return false;
        }

        /// <summary>
        /// 状態をクリアする
        /// </summary>
        public void ClearCondition()
        {
            // Empty is zero, so afterwards HasCondition is false for every single state, and the
            // condition clause keeps only rows with an empty Condition_Filter.
            this.condition = ConditionFlags.Empty;
        }

        /// <summary>
        /// 状態を設定する
        /// </summary>
        /// <param name="flag">状態</param>
        public void SetCondition(ConditionFlags flag)
        {
            // The flag is OR-ed into the current value rather than replacing it, so an exact set
            // needs ClearCondition first; passing Full selects all four states at once.
            this.condition |= flag;
        }

        /// <summary>
        /// 指定した状態を含んでいる場合trueを返す
        /// </summary>
        /// <param name="flag">比較する状態</param>
        /// <returns>判定結果(true:含まれている，false:含まれていない)</returns>
        public bool HasCondition(ConditionFlags flag)
        {
            // Enum.HasFlag tests that every bit of the argument is set. HasCondition(Empty) is
            // therefore always true, and HasCondition(Full) is true only when OK, NG, Confirmed
            // and NotSelected are all set. The None value, 16, lies outside the Full mask of 0x0F.
            return (this.condition).HasFlag(flag);
        }

        /// <summary>
        /// 形状をクリアする
        /// </summary>
        public void ClearShape()
        {
            // Zero shape bits make every single-shape HasShape test false, leaving only the
            // empty-value test in the shape clause.
            this.shape = ShapeFlags.Empty;
        }

        /// <summary>
        /// 形状を設定する
        /// </summary>
        /// <param name="flag">形状</param>
        public void SetShape(ShapeFlags flag)
        {
            // OR-ed in like SetCondition; passing Full sets all five shape bits, Nothing included.
            this.shape |= flag;
        }

        /// <summary>
        /// 指定した形状を含んでいる場合trueを返す
        /// </summary>
        /// <param name="flag">比較する形状</param>
        /// <returns>判定結果(true:含まれている，false:含まれていない)</returns>
        public bool HasShape(ShapeFlags flag)
        {
            // The same HasFlag rule applies: all of the argument's bits must be present, so Empty
            // always matches, and None, 32, is outside the Full mask of 0x1F.
            return (this.shape).HasFlag(flag);
        }

        /// <summary>
        /// 種別テキストをクリアする
        /// </summary>
        public void ClearTypeTexts()
        {
            // Leaves an empty, non-null dictionary, which differs from Default's null.
            // GetTypeFilterText then yields the Type_Filter IS NULL clause, and GetTypeListStatus
            // reports every listed type as Unchecked.
            this.typeTextDict = new Dictionary<string, bool>();
        }

        /// <summary>
        /// ボックス一覧のチェック状態を取得します。
        /// </summary>
        /// <param name="typeList">種別ボックス一覧</param>
        /// <returns>ボックス一覧のチェック状態</returns>
        public Dictionary<string, CheckState> GetTypeListStatus(List<string> typeList)
        {
            // チェック状態
            Dictionary<string, CheckState> statusDict = new Dictionary<string, CheckState>();

            // 未設定
            StringCollection undefineList = new StringCollection();

            // Collects the distinct check states seen among the listed types that have a stored
            // entry; its contents decide below what the undecided types inherit.
            HashSet<CheckState> setStateSet = new HashSet<CheckState>();

            // Duplicate names in typeList produce only one result entry, because statusDict is
            // indexed by name and undefineList skips repeats.
            foreach (string text in typeList)
            {
                // 種別辞書が設定されている場合
                if (this.typeTextDict != null)
                {
                    // ボックスが存在する
                    if (this.typeTextDict.ContainsKey(text))
                    {
                        // A stored true maps to Checked and a stored false to Unchecked.
                        // Dictionary keys that are absent from typeList are never looked at and do
                        // not influence the inherited state.
                        CheckState status = (this.typeTextDict[text] == true) ? CheckState.Checked : CheckState.Unchecked;
                        
                        // 種別が追加されている場合
                        setStateSet.Add(status);

                        // チェック状態
                        statusDict[text] = status;
                        
                    }
                    // ボックスが存在しない
                    else
                    {
                        // 未設定に追加
                        if (!(undefineList.Contains(text)))
                        {
                            // Listed types with no stored entry wait here until all stored states
                            // for the list are known.
                            undefineList.Add(text);
                        }
                    }
                }
                // 種別辞書が設定されていない場合
                else
                {
                    // チェック状態
                    statusDict[text] = CheckState.Checked;
                }
            }

            // 未設定が存在する場合
            if (undefineList.Count > 0)
            {
                // 状態
                CheckState state;

                // すべてチェックされていた場合
                if ((setStateSet.Count == 1) && setStateSet.Contains(CheckState.Checked))
                {
                    // 設定済みとあわせる
                    state = CheckState.Checked;
                }
                else
                {
                    // 未設定とあわせる
                    state = CheckState.Unchecked;
                }

                // すべての未設定対象について
                foreach (string text in undefineList)
                {
                    // チェック状態
                    statusDict[text] = state;
                }
            }
            // Worked example: stored {a:true, b:true} with the list [a, b, c] gives c Checked,
            // because only Checked was seen. Stored {a:true, b:false} gives c Unchecked. If none
            // of the listed types is stored, the seen set is empty and all of them come back
            // Unchecked. With a null dictionary every listed type is Checked.
            return statusDict;
        }

        /// <summary>
        /// 種別テキストを追加する
        /// </summary>
        /// <param name="text">テキスト</param>
        /// <param name="checked">チェック状態</param>
        public void AddTypeText(string text, bool @checked)
        {
            // 種別辞書が未生成の場合
            if (this.typeTextDict == null)
            {
                // Created lazily, so the first added text switches the setting from the
                // unrestricted null state to an explicit map. An existing text has its value
                // overwritten rather than duplicated.
                this.typeTextDict = new Dictionary<string, bool>();
            }
            // 種別に追加
            this.typeTextDict[text] = @checked;
        }

        /// <summary>
        /// 複製します。
        /// </summary>
        /// <param name="source">複製元</param>
        public void Copy(MarkerFilterSetting source)
        {
            // 複製
            this.targets = (source.targets != null) ? source.targets.Clone() : null;
            // The flags are value types and copy directly. Targets are copied through the
            // collection's own Clone, and a null source field stays null so the unrestricted state
            // carries over. A null source throws NullReferenceException on its first field access.
            this.condition = source.condition;
            this.shape = source.shape;
            // The Dictionary copy constructor gives this instance a dictionary of its own, so
            // later AddTypeText calls on either instance leave the other unchanged.
            this.typeTextDict = (source.typeTextDict != null)
                ? new Dictionary<string, bool>(source.typeTextDict)
                : null;
        }

        /// <summary>
        /// 複製を生成します。
        /// </summary>
        /// <returns>複製</returns>
        public MarkerFilterSetting Clone()
        {
            // The constructor runs Default first and Copy then overwrites all four fields, so none
            // of the defaults survive into the result.
            MarkerFilterSetting setting = new MarkerFilterSetting();
            setting.Copy(this);
            return setting;
        }

        /// <summary>
        /// 一致するか否かを判定します。
        /// </summary>
        /// <param name="setting">マーカーフィルタの設定</param>
        /// <returns>判定結果(true:一致，false:不一致)</returns>
        public bool IsEquals(MarkerFilterSetting setting)
        {
            // A null argument throws here. Targets are equal only when both are null, or when both
            // are non-null and the collection's IsEqual accepts them.
            StringCollection collection = setting.targets;

            // 対象が設定済みの場合
            if (this.targets != null)
            {
                // すべての対象が一致しない場合
                if ((collection ==  null) || !(this.targets.IsEqual(collection)))
                {
                    return false;
                }
            }
            // 対象が未設定の場合
            else
            {
                // 比較先の対象が設定済みの場合
                if (collection != null)
                {
                    return false;
                }
            }
            // 状態が一致しない場合
            if (this.condition != setting.condition)
            {
                // The flags compare as whole values, so the same states set in any order are
                // equal.
                return false;
            }
            // 形状が一致しない場合
            if (this.shape != setting.shape)
            {
                return false;
            }
            // 種別テキストが一致しない場合
            if (!(IsEqualTypeTextDict(this.typeTextDict, setting.typeTextDict)))
            {
                // The dictionary comparison ignores entry order but treats an empty map and null
                // as different, so a Clear()ed setting never equals a Default() one.
                return false;
            }
            return true;
        }

        /// <summary>
        /// フィルタ文を取得します。
        /// </summary>
        /// <returns>フィルタ文</returns>
        public string[] GetFilterTexts()
        {
            // Builds the clause list. The target clause is added only when targets are non-null,
            // the condition and shape clauses are always added, and the type clause only when the
            // type dictionary is non-null, so the result holds two to four strings.
            string targetText;

            // フィルタ文
            List<string> texts = new List<string>();

            // 対象
            {
                // 対象
                targetText = GetTargetFilterText();

                // 対象が有りの場合
                if (!(string.IsNullOrEmpty(targetText)))
                {
                    texts.Add(targetText);
                }

                // 状態
                texts.Add(GetConditionFilterText());

                // 形状
                texts.Add(GetShapeFilterText());
            }

            // 種別テキスト
            string typeText = GetTypeFilterText();

            // 種別テキストが有り
            if (!(string.IsNullOrEmpty(typeText)))
            {
                texts.Add(typeText);
            }

            return texts.ToArray();
        }

        /// <summary>
        /// 設定ファイルから取得します。
        /// </summary>
        /// <param name="settingsProvider">設定ファイル</param>
        /// <param name="key">キー</param>
        public void Read(SettingsProvider settingsProvider, string key)
        {
            // 対象
            ReadTargets(settingsProvider, key + "Targets.");
            // 状態
            this.condition = settingsProvider.GetEnum(key + "Condition", ConditionFlags.Full);
            // 形状
            this.shape = settingsProvider.GetEnum(key + "Shape", ShapeFlags.Full);
            // 種別テキスト
            ReadTypeTexts(settingsProvider, key + "TypeTexts.");
        }

        /// <summary>
        /// ディクショナリから取得します。
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="reader">ディクショナリ</param>
        public void Read(string key, DictionaryReader reader)
        {
            // 対象
            ReadTargets(key + "Targets.", reader);

            // 状態
            this.condition = ConditionFlags.Full;
            // The field is set to Full just before, so it stays Full whenever ReadEnum does not
            // assign through the ref. The settings-file overload gets the same default by passing
            // Full to GetEnum.
            reader.ReadEnum<ConditionFlags>(key + "Condition", ref this.condition);

            // 形状
            this.shape = ShapeFlags.Full;
            // Same fallback pattern for the shape mask.
            reader.ReadEnum<ShapeFlags>(key + "Shape", ref this.shape);

            // 種別テキスト
            ReadTypeTexts(key + "TypeTexts.", reader);
        }

        /// <summary>
        /// 設定ファイルに書き込みます。
        /// </summary>
        /// <param name="settingsProvider">設定ファイル</param>
        /// <param name="key">キー</param>
        public void Write(SettingsProvider settingsProvider, string key)
        {
            // 対象
            WriteTargets(settingsProvider, key + "Targets.");

            // 状態
            settingsProvider.SetValue(key + "Condition", this.condition);

            // 形状
            settingsProvider.SetValue(key + "Shape", this.shape);

            // 種別テキスト
            WriteTypeTexts(settingsProvider, key + "TypeTexts.");
        }

        /// <summary>
        /// ディクショナリに書き込みます。
        /// </summary>
        /// <param name="key">キー</param>
        /// <param name="writer">ディクショナリ</param>
        public void Write(string key, DictionaryWriter writer)
        {
            // 対象
            WriteTargets(key + "Targets.", writer);

            // 状態
            writer.WriteEnum(key + "Condition", this.condition);

            // 形状
            writer.WriteEnum(key + "Shape", this.shape);

            // 種別テキスト
            WriteTypeTexts(key + "TypeTexts.", writer);
        }

        /// <summary>
        /// ツリーのパスを取得します。
        /// </summary>
        /// <param name="treeNode">対象ツリーノード</param>
        /// <returns>ツリーのパス</returns>
        private string GetNodePath(TreeNode treeNode)
        {
            // Walks from the given node up to the root, inserting each Text at the front so the
            // root comes first. A root "A" with child "B" and grandchild "T" gives "A\nB\nT".
            List<string> pathList = new List<string>();
            TreeNode nextNode = treeNode;
            // A null node skips the loop and yields an empty string.
            while (nextNode != null)
            {
                pathList.Insert(0, nextNode.Text);
                nextNode = nextNode.Parent;
            }
            // The newline separator matches the one that ContainsCheckedTarget builds and
            // GetTargetFilterText splits on.
            return string.Join("\n", pathList);
        }

        /// <summary>
        /// 対象に対するフィルタ文を取得します。
        /// </summary>
        /// <returns>対象に対するフィルタ文</returns>
        private string GetTargetFilterText()
        {
            // 対象が未設定
            if (this.targets == null)
            {
                // Null targets add no clause at all. An empty collection instead falls through to
                // the Classification IS NULL clause at the end.
                return "";
            }

            // txtDict<親パス，子の要素一覧>
            Dictionary<string, List<string>> txtDict = new Dictionary<string, List<string>>();
            // Groups entries by parent path: all segments but the last form the key and the last
            // segment is the child. "A\nB\nT1" and "A\nB\nT2" share the key "A\nB" with children
            // T1 and T2, and a single-segment entry "C" goes under the empty key.
            foreach (string text in this.targets)
            {
                // txtを'\n'を含む要素で分割したリスト
                List<string> pathList = new List<string>(text.Split(new char[] { '\n' }));

                // 要素数
                int count = pathList.Count;

                // txtの'\n'を含んでいる場合
                string parentPath = null;
                string childText = null;
                // Split always returns at least one element, so count is 1 or more, and the else
                // branch handles a single-segment entry.
                if (count >= 2)
                {
                    // GetRange takes the first count-1 segments, so "A\nB\nT1" yields the parent
                    // "A\nB" and the child "T1".
                    parentPath = string.Join("\n", pathList.GetRange(0, count - 1));
                    childText = pathList[count - 1];
                }
                else
                {
                    parentPath = "";
                    childText = pathList[0];
                }
                if (!(txtDict.ContainsKey(parentPath)))
                {
                    txtDict[parentPath] = new List<string>();
                }

                // parentPathで子の要素一覧に格納しておく
                txtDict[parentPath].Add(childText);
            }
            List<string> filterList = new List<string>();

            // 列名リスト = ( "分類", "タブ", "内容" )
            string[] colNames = { "Classification", "Tab", "Title" };
            // Groups are visited in the dictionary's enumeration order, which sets the order of
            // the OR-ed clauses but not their meaning.
            foreach (string parentPath in txtDict.Keys)
            {
                // 親をSpritしてlevelsに格納
                string[] levels;
                // The empty key belongs to top-level entries and is mapped to zero levels, because
                // splitting "" would give one empty level.
                if (!string.IsNullOrEmpty(parentPath))
                {
                    levels = parentPath.Split(new char[] { '\n' });
                }
                else
                {
                    levels = new string[] {  };
                }
                int levelCount = levels.Length;

                // levelが3個あったら追加しない。
                if (levelCount < colNames.Length)
                {
                    // Only groups whose parent has zero, one or two levels produce a clause, which
                    // keeps colNames[levels.Length] within the three columns. Entries with four or
                    // more segments are dropped from the filter.
                    string result = "";
                    int i = 0;

                    // SQLで親の分を記述し
                    if (0 < levels.Length)
                    {
                        // The length check above guards this do-while, whose body would otherwise
                        // index levels[0] on an empty array. Each parent level is matched on the
                        // column at the same depth, and the tests are joined with AND.
                        do
                        {
                            // 一個目の場合はANDは入らない、
                            if (!string.IsNullOrEmpty(result))
                            {
                                result = result + " AND ";
                            }
                            result = result + CreateConditionalStatement(colNames[i], levels[i]);
                            i = i + 1;
                        }
                        while (i < levels.Length);
                    }
                    // subResult gathers the children on the next column down: Classification for
                    // top-level entries, Tab under a classification, Title under a classification
                    // and tab.
                    string subResult = "";

                    // 子が親が違うので、まだ取得されていないので、ここで取得する
                    string colName = colNames[levels.Length];
                    // Every child of the group becomes one equality test on that column, and the
                    // tests are joined with OR.
                    foreach (string child in txtDict[parentPath])
                    {
                        // 一個目の場合はORはいらないよ。
                        if (!string.IsNullOrEmpty(subResult))
                        {
                            subResult = subResult + " OR ";
                        }
                        subResult = subResult + CreateConditionalStatement(colName, child);
                    }

                    // 子を記述する
                    if (!string.IsNullOrEmpty(result))
                    {
                        result = result + " AND ";
                    }
                    const string endText = " )";
                    // The children are wrapped in parentheses so that their OR binds before the
                    // preceding ANDs. The group "A\nB" with T1 and T2 yields "Classification = 'A'
                    // AND Tab = 'B' AND ( Title = 'T1' OR Title = 'T2' )", and the top-level "C"
                    // yields "( Classification = 'C' )".
                    result = result + "( " + subResult + endText;
                    filterList.Add(result);
                }
            }

            // 分類のフィルタ文
            if (filterList.Count > 0)
            {
                // The group clauses are OR-ed, so a row passes when it satisfies any one group.
                return string.Join(" OR ", filterList);
            }
            // Reached when targets exist but produced no clause, either because the collection is
            // empty or because every entry was too deep. The clause accepts only rows whose
            // Classification is null.
            return "Classification IS NULL";
        }

        /// <summary>
        /// 状態に対するフィルタ文を取得します。
        /// </summary>
        /// <returns>状態に対するフィルタ文</returns>
        private string GetConditionFilterText()
        {
            // 状態が選択
            List<string> conditionList = new List<string>();
            // The empty string is always in the list, so rows whose Condition_Filter is '' pass
            // whatever flags are set. With every flag cleared the clause is " Condition_Filter IN
            // ( '' ) ".
            conditionList.Add("''");
            if (HasCondition(ConditionFlags.OK))
            {
                // Each set flag adds one quoted value taken from MarkerComment.ConditionTypes;
                // with Full set the list holds five entries, the empty string plus four values.
                conditionList.Add(string.Format("'{0}'", MarkerComment.ConditionTypes.OK));
            }
            if (HasCondition(ConditionFlags.NG))
            {
                conditionList.Add(string.Format("'{0}'", MarkerComment.ConditionTypes.NG));
            }
            if (HasCondition(ConditionFlags.Confirmed))
            {
                conditionList.Add(string.Format("'{0}'", MarkerComment.ConditionTypes.Confirmed));
            }
            if (HasCondition(ConditionFlags.NotSelected))
            {
                // NotSelected is written using ConditionTypes.None.
                conditionList.Add(string.Format("'{0}'", MarkerComment.ConditionTypes.None));
            }
            const string endText = " ) ";
            return " Condition_Filter IN ( " + string.Join(",", conditionList) + endText;
        }

        /// <summary>
        /// 形状に対するフィルタ文を取得します。
        /// </summary>
        /// <returns>形状に対するフィルタ文</returns>
        private string GetShapeFilterText()
        {
            // # 形状が選択
            string result = " ShapeType_Filter = '' ";
            // The clause always begins by accepting rows with an empty ShapeType_Filter, and each
            // set flag appends an OR with a LIKE substring test. A value that names several shapes
            // therefore passes when any one of them is selected.
            if (HasShape(ShapeFlags.Pin))
            {
                result = result + "OR ShapeType_Filter like '%Pin%' ";
            }
            if (HasShape(ShapeFlags.Cloud))
            {
                result = result + "OR ShapeType_Filter like '%Cloud%' ";
            }
            if (HasShape(ShapeFlags.Arrow))
            {
                result = result + "OR ShapeType_Filter like '%Arrow%' ";
            }
            if (HasShape(ShapeFlags.Text))
            {
                result = result + "OR ShapeType_Filter like '%Text%' ";
            }
            if (HasShape(ShapeFlags.Nothing))
            {
                // The Nothing flag matches the text None.
                result = result + "OR ShapeType_Filter like '%None%' ";
            }
            // With every shape flag cleared, only the empty-value test remains.
            return result;
        }

        /// <summary>
        /// 種別に対するフィルタ文を取得します。
        /// </summary>
        /// <returns>種別に対するフィルタ文</returns>
        private string GetTypeFilterText()
        {
            // 種別テキストが未設定
            if (this.typeTextDict == null)
            {
                // Null means no type restriction; GetFilterTexts omits the empty result.
                return "";
            }
            List<string> typeList = new List<string>();
            foreach (string key in this.typeTextDict.Keys)
            {
                // Only checked texts enter the IN list; unchecked ones are left out.
                if (this.typeTextDict[key])
                {
                    // Single quotes are doubled, so a text such as it's becomes 'it''s' inside the
                    // IN list.
                    string value = key.Replace("'", "''");
                    typeList.Add(string.Format("'{0}'", value));
                }
            }
            if (typeList.Count > 0)
            {
                return string.Format(" Type_Filter IN ( {0} ) ", string.Join(",", typeList));
            }
            // A non-null dictionary with nothing checked, including an empty one, yields a clause
            // that accepts only rows whose Type_Filter is null.
            return " Type_Filter IS NULL ";
        }
        
        /// <summary>
        /// 条件文を作成します。
        /// </summary>
        /// <param name="colName">列名</param>
        /// <param name="value">値</param>
        /// <returns>条件文</returns>
        private string CreateConditionalStatement(string colName, string value)
        {
            // Doubles single quotes so the value stays a single string literal: the value "x'y"
            // with the column Tab gives "Tab = 'x''y'". The column name is inserted as given.
            string newValue = value.Replace("'", "''");
            return string.Format("{0} = '{1}'", colName, newValue);
        }

        /// <summary>
        /// 値をエスケープします。
        /// </summary>
        /// <param name="value">値</param>
        /// <returns>値</returns>
        private string EscapeValue(string value)
        {
            string newValue = value.Replace("'", "''");
            return newValue;
        }

        /// <summary>
        /// 一致するか否かを判定します。
        /// </summary>
        /// <param name="collectionA">文字リスト１</param>
        /// <param name="collectionB">文字リスト２</param>
        /// <returns>判定結果(true:一致，false:不一致)</returns>
        private bool IsEqualStringCollection(StringCollection collectionA, StringCollection collectionB)
        {
            // 文字リスト１が設定の場合
            if (collectionA != null)
            {
                // 文字リスト２が設定の場合
                if (collectionB != null)
                {
                    return collectionA.IsEqual(collectionB);
                }
                // 文字リスト２が未設定の場合
                else
                {
                    return false;
                }
            }
            // 文字リスト１が未設定の場合
            else
            {
                // 文字リスト２が設定の場合
                if (collectionB != null)
                {
                    return false;
                }
            }
            // 文字リスト１，２が未設定の場合
            return true;
        }

        /// <summary>
        /// 一致するか否かを判定します。
        /// </summary>
        /// <param name="dictA">辞書１</param>
        /// <param name="dictB">辞書２</param>
        /// <returns>判定結果(true:一致，false:不一致)</returns>
        private bool IsEqualTypeTextDict(Dictionary<string, bool> dictA, Dictionary<string, bool> dictB)
        {
            // 辞書１が設定の場合
            if (dictA != null)
            {
                // 辞書２が設定の場合
                if (dictB != null)
                {
                    // 数が異なる場合
                    if (dictA.Count != dictB.Count)
                    {
                        // Equal counts, plus every key of the first dictionary found in the second
                        // with the same value, mean both hold the same key set, so entry order
                        // does not matter.
                        return false;
                    }

                    // すべてのキーについて
                    foreach (string key in dictA.Keys)
                    {
                        // すべてのキー，値が一致しない場合
                        if (!(dictB.ContainsKey(key)) || (dictA[key] != dictB[key]))
                        {
                            return false;
                        }
                    }
                }
                // 辞書２が未設定の場合
                else
                {
                    // Null equals only null; an empty dictionary is not treated as null.
                    return false;
                }
            }
            // 辞書１が未設定の場合
            else
            {
                // 辞書２が設定の場合
                if (dictB != null)
                {
                    return false;
                }
            }

            // 辞書１，２が未設定の場合
            return true;
        }

        #region 設定ファイル

        /// <summary>
        /// 対象を設定ファイルから読み込みます。
        /// </summary>
        /// <param name="settingsProvider">設定ファイル</param>
        /// <param name="key">設定キー</param>
        private void ReadTargets(SettingsProvider settingsProvider, string key)
        {
            int i;
            string text;

            // 数
            int count = -1;
            // count starts at -1 and keeps that value when the provider does not assign it. That
            // reads the same as the -1 that WriteTargets stores for a null collection, and both
            // leave targets null.
            settingsProvider.GetValue(key + "Count", ref count);

            // 数が設定済みの場合
            if (count >= 0)
            {
                // 対象を生成
                this.targets = new StringCollection();

                // すべての対象について
                text = null;
                // A stored count of 0 gives an empty, non-null collection, which matches no node
                // and produces the Classification IS NULL clause.
                for (i = 0; i < count; i++)
                {
                    // 対象を取得
                    text = "";
                    // Each item is reset to "" first, so a missing key reads as empty and is
                    // skipped by the check below, as is any repeat of an earlier item. The
                    // collection can therefore end up smaller than count.
                    settingsProvider.GetValue(key + i + ".Item", ref text);

                    // 対象が存在 かつ 未登録の場合
                    if (!(string.IsNullOrEmpty(text)) && !(this.targets.Contains(text)))
                    {
                        // 対象を登録
                        this.targets.Add(text);
                    }
                }
            }
            // 数が未設定の場合
            else
            {
                // 対象は未設定
                this.targets = null;
            }
        }

        /// <summary>
        /// 対象をディクショナリから読み込みます。
        /// </summary>
        /// <param name="key">設定キー</param>
        /// <param name="reader">ディクショナリ</param>
        private void ReadTargets(string key, DictionaryReader reader)
        {
            int i;
            string text = null;
            // Same -1 convention as the settings-file overload: a missing or -1 count leaves
            // targets null.
            int count = -1;

            // 数を取得
            reader.ReadInt32(key + "Count", ref count);

            // 数が設定の場合
            if (count >= 0)
            {
                // 対象を生成
                this.targets = new StringCollection();

                // すべての対象について
                for (i = 0; i < count; i++)
                {
                    // 値
                    text = "";
                    // Reset per item, so a missing entry is skipped rather than reusing the
                    // previous item's text.
                    reader.ReadString(key + i + ".Item", ref text);

                    // 対象が有りかつ未登録の場合
                    if (!(string.IsNullOrEmpty(text)) && !(this.targets.Contains(text)))
                    {
                        // 対象を登録
                        this.targets.Add(text);
                    }
                }
            }
            // 数が未設定
            else
            {
                // 対象は未設定
                this.targets = null;
            }
        }

        /// <summary>
        /// 対象を設定ファイルに書き込みます。
        /// </summary>
        /// <param name="settingsProvider">設定ファイル</param>
        /// <param name="key">設定キー</param>
        private void WriteTargets(SettingsProvider settingsProvider, string key)
        {
            int i;

            // 対象が設定の場合
            StringCollection targets = this.targets;
            // Items are written under indexes 0 to n-1 and the count last. Readers stop at the
            // count, so higher-index items left in the store by a longer earlier list are not read
            // back.
            if (targets != null)
            {
                // 対象数
                i = 0;

                // すべての対象について
                foreach (string text in targets)
                {
                    // 対象
                    settingsProvider.SetValue(key + i + ".Item", text);
                    i = i + 1;
                }

                // 対象数を記録
                settingsProvider.SetValue(key + "Count", i);
            }
            else
            {
                // 対象クリア数を記録
                settingsProvider.SetValue(key + "Count", -1);
            }
        }

        /// <summary>
        /// 対象をディクショナリに書き込みます。
        /// </summary>
        /// <param name="key">設定キー</param>
        /// <param name="writer">ディクショナリ</param>
        private void WriteTargets(string key, DictionaryWriter writer)
        {
            int i;

            // 対象が設定の場合
            StringCollection targets = this.targets;
            // -1 marks a null collection, so ReadTargets restores null rather than an empty list.
            // Two targets under the key "X.Targets." are written as X.Targets.0.Item,
            // X.Targets.1.Item and X.Targets.Count = 2.
            if (targets != null)
            {
                // 対象数
                i = 0;

                // すべての対象について
                foreach (string text in targets)
                {
                    // 値
                    writer.WriteString(key + i + ".Item", text);
                    i = i + 1;
                }

                // 対象数
                writer.WriteInt32(key + "Count", i);
            }
            else
            {
                // 対象クリア数
                writer.WriteInt32(key + "Count", -1);
            }
        }

        /// <summary>
        /// 種別テキストを設定ファイルから読み込みます。
        /// </summary>
        /// <param name="settingsProvider">設定ファイル</param>
        /// <param name="key">設定キー</param>
        private void ReadTypeTexts(SettingsProvider settingsProvider, string key)
        {
            int i;
            string text;
            string prefixKey;

            // 数
            string storedText = null;
            int count = -1;
            // A count of -1, whether stored or left over from a missing key, restores the null
            // dictionary.
            settingsProvider.GetValue(key + "Count", ref count);

            // 数が設定済みの場合
            if (count >= 0)
            {
                // 種別テキストディクショナリを生成
                this.typeTextDict = new Dictionary<string, bool>();

                // すべての対象について
                bool checked_;
                // Entries with empty text are skipped, and a text is stored only when GetValue for
                // its Checked key returns true, so an entry missing its flag is dropped. A
                // repeated text keeps the value read last.
                for (i = 0; i < count; i++)
                {
                    // 種別テキスト
                    prefixKey = key + i;
                    {
                        // テキスト
                        storedText = "";
                        settingsProvider.GetValue(prefixKey + ".Text", ref storedText);
                        text = storedText;

                        // テキストが有りの場合
                        if (!(string.IsNullOrEmpty(text)))
                        {
                            // 未チェック
                            checked_ = false;

                            // チェック状態
                            if (settingsProvider.GetValue(prefixKey + ".Checked", ref checked_))
                            {
                                // 種別テキストディクショナリに追加
                                this.typeTextDict[text] = checked_;
                            }
                        }
                    }
                }
            }
            else
            {
                // 種別テキストディクショナリは未設定
                this.typeTextDict = null;
            }
        }

        /// <summary>
        /// 種別テキストをディクショナリから読み込みます。
        /// </summary>
        /// <param name="key">設定キー</param>
        /// <param name="reader">ディクショナリ</param>
        private void ReadTypeTexts(string key, DictionaryReader reader)
        {
            int i;
            string text = null;

            // 数
            int count = -1;
            // Same -1 convention as the settings-file overload.
            reader.ReadInt32(key + "Count", ref count);

            // 数が設定済みの場合
            if (count >= 0)
            {
                // 種別テキストディクショナリを生成
                this.typeTextDict = new Dictionary<string, bool>();

                // すべての対象について
                for (i = 0; i < count; i++)
                {
                    // 種別テキスト
                    string prefixKey = key + i;
                    {
                        // テキスト
                        text = "";
                        reader.ReadString(prefixKey + ".Text", ref text);

                        // テキストが有りの場合
                        if (!(string.IsNullOrEmpty(text)))
                        {
                            // チェック状態
                            bool checked_ = false;
                            // Same rule as the settings-file reader: the entry is kept only when
                            // ReadBoolean returns true.
                            if (reader.ReadBoolean(prefixKey + ".Checked", ref checked_))
                            {
                                // ボックスに追加
                                this.typeTextDict[text] = checked_;
                            }
                        }
                    }
                }
            }
            // 数が未設定
            else
            {
                // 種別テキストディクショナリは未設定
                this.typeTextDict = null;
            }
        }

        /// <summary>
        /// 種別テキストを設定ファイルに書き込みます。
        /// </summary>
        /// <param name="settingsProvider">設定ファイル</param>
        /// <param name="key">設定キー</param>
        private void WriteTypeTexts(SettingsProvider settingsProvider, string key)
        {
            int i;
            string prefixKey;

            // 種別テキストディクショナリが設定済みの場合
            Dictionary<string, bool> typeTextDict = this.typeTextDict;
            if (typeTextDict != null)
            {
                // ボックス数
                int typeTextCount = typeTextDict.Count;
                // Here the count is written before the entries, the reverse of WriteTargets. Each
                // entry i gets a .Text key and a .Checked key under the prefix key + i, for
                // example "X.TypeTexts.0.Text" and "X.TypeTexts.0.Checked".
                settingsProvider.SetValue(key + "Count", typeTextCount);

                // すべての項目について
                i = 0;
                // Indexes follow the dictionary's enumeration order; ReadTypeTexts rebuilds the
                // same key-value pairs whatever that order is.
                foreach (string text in this.typeTextDict.Keys)
                {
                    // 種別テキスト
                    prefixKey = key + i;
                    {
                        // テキスト
                        settingsProvider.SetValue(prefixKey + ".Text", text);

                        // チェック状態
                        bool checked_ = this.typeTextDict[text];
                        settingsProvider.SetValue(prefixKey + ".Checked", checked_);
                    }
                    i = i + 1;
                }
            }
            else
            {
                // 種別テキストディクショナリ数を記録
                settingsProvider.SetValue(key + "Count", -1);
            }
        }

        /// <summary>
        /// 種別テキストをディクショナリに書き込みます。
        /// </summary>
        /// <param name="key">設定キー</param>
        /// <param name="writer">ディクショナリ</param>
        private void WriteTypeTexts(string key, DictionaryWriter writer)
        {
            int i;
            string prefixKey;

            // 種別テキストディクショナリが設定済みの場合
            Dictionary<string, bool> typeTextDict = this.typeTextDict;
            if (typeTextDict != null)
            {
                // ボックス数
                int typeTextCount = typeTextDict.Count;
                // Mirrors the settings-file writer: the count first, then one .Text and .Checked
                // pair per entry, or -1 when the dictionary is null.
                writer.WriteInt32(key + "Count", typeTextCount);

                // すべての項目について
                i = 0;
                foreach (string text in typeTextDict.Keys)
                {
                    // 種別テキスト
                    prefixKey = key + i;
                    {
                        // テキスト
                        writer.WriteString(prefixKey + ".Text", text);

                        // チェック状態
                        writer.WriteBoolean(prefixKey + ".Checked", this.typeTextDict[text]);
                    }
                    i = i + 1;
                }
            }
            else
            {
                // 種別テキストディクショナリ数を記録
                writer.WriteInt32(key + "Count", -1);
            }
        }

        #endregion

        #endregion
    }
}
