/*
 * Turns what the user enters in the parts search dialog into one search expression, and keeps the
 * dialog's entity panel and thumbnail task in step. The keyword box is split into tokens by
 * SplitKeyword and parsed by the list overload of CreateExpression into a tree in which OR binds
 * tighter than the implicit AND between terms. Each row of the three-column condition grid becomes
 * one expression through the other CreateExpression overload, and GetMatchingExpression ANDs the
 * keyword result with the condition result. The grid's column order of name, value and type is set
 * in InitializeDataGridView, and every reader indexes cells 0, 1 and 2, so the two must change
 * together. UpdateBaseEntity and AdjustControls read the shared entityProperties, entityImages and
 * pageIndex fields, while StartImageCreate and StopImageCreate own the background thumbnail task,
 * its cancellation source and its queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// 部品選択ダイアログ
    /// </summary>
    public partial class PartsSearchDialog : Form, IMoveFocusByEnterKey
    {
        /// <summary>
        /// 詳細条件表示用データグリッド初期化
        /// </summary>
        /// <returns>
        /// なし
        /// </returns>
        private void InitializeDataGridView()
        {
            //詳細条件のデータグリッド初期化
            this.propertiesDataGridView.AutoGenerateColumns = false;
            //ヘッダーをセンタリング
            this.propertiesDataGridView.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            // AutoGenerateColumns is off for the properties grid, so binding a list of key/value
            // pairs to it in UpdateBaseEntity does not create columns from the bound type's
            // properties.
            this.conditionDataGridView.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            //カラム
            DataGridViewCustomTextColumn nameColumn = new DataGridViewCustomTextColumn();
            // Columns are added in the order name, value, type. ValidateConditions, GetConditions
            // and GetMatchingExpressionFromCondition read cells by index 0, 1 and 2, so inserting
            // or reordering a column here shifts all of them.
            nameColumn.Name = "Name";
            nameColumn.HeaderText = "項目(部分一致)";
            nameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            nameColumn.FillWeight = 100;
            nameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            nameColumn.ShowDropDownButton = true;
            this.conditionDataGridView.Columns.Add(nameColumn);

            DataGridViewCustomTextColumn valueColumn = new DataGridViewCustomTextColumn();
            valueColumn.Name = "Value";
            valueColumn.HeaderText = "値";
            valueColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            valueColumn.FillWeight = 100;
            valueColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            valueColumn.ShowDropDownButton = true;
            this.conditionDataGridView.Columns.Add(valueColumn);

            //検索条件の「条件ボタン+テキストボックス」列
            DataGridViewCustomTextColumn typeColumn = new DataGridViewCustomTextColumn();
            typeColumn.Name = "Type";
            typeColumn.HeaderText = "条件";
            typeColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            // FillWeight 75 against 100 for the other two columns makes the type column three
            // quarters as wide as each of them. For example, 550 pixels of fill space splits into
            // 200, 200 and 150.
            typeColumn.FillWeight = 75;
            typeColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            // The type cell cannot be typed into. Its value is read back with
            // Unboxing<ConditionType> by every reader.
            typeColumn.ReadOnly = true;
            typeColumn.ShowDropDownButton = true;
            this.conditionDataGridView.Columns.Add(typeColumn);

            // One empty row gives the user a row to fill in. Rows whose name cell is empty are
            // skipped by all three readers, so this row alone adds no condition.
            this.conditionDataGridView.Rows.Add();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// サブコントロールの位置/サイズの調整
        /// </summary>
        /// <returns>
        /// なし
        /// </returns>
        private void AdjustControls()
        {
            // True when at least one entity page is loaded. In that case panel 1 ends up shown
            // (Panel1Collapsed false) and the add-keyword button visible.
            bool panel1Collapsed = (entityProperties != null && entityProperties.Count >= 1);

            // The layout changes only when the split container is in the opposite state from the
            // one wanted, which is when Panel1Collapsed equals this flag. Otherwise it already
            // matches, and the early return keeps the button offset below from being applied
            // twice.
            if (panel1Collapsed != this.mainSplitContainer.Panel1Collapsed) {
                GC.KeepAlive(this);
                return;
            }

            this.mainSplitContainer.Panel1Collapsed = !panel1Collapsed;

            this.addKeywordButton.Visible = panel1Collapsed;

            int buttonsWidthDiff;

            // With entities, the buttons move by addKeywordButton.Left + addKeywordButton.Right -
            // keywordValueBox.Right - searchButton.Left. For example, 300 + 380 - 290 - 300 gives
            // 90 pixels to the right.
            if (panel1Collapsed) {
                int keywordValueBoxRight = this.keywordValueBox.Right;
                int addKeywordButtonWidth = this.addKeywordButton.Right - keywordValueBoxRight - this.searchButton.Left;
                buttonsWidthDiff = this.addKeywordButton.Left + addKeywordButtonWidth;
            }
            else {
                // Without entities, the buttons move by addKeywordButton.Left - searchButton.Left.
                // After the 90-pixel shift above, searchButton.Left is 390, so 300 - 390 gives
                // -90, which moves the buttons back.
                int searchButtonLeftDistance = this.searchButton.Left;
                buttonsWidthDiff = this.addKeywordButton.Left - searchButtonLeftDistance;
            }

            // Both buttons move by the same amount, so the spacing between them is kept.
            this.searchButton.Left += buttonsWidthDiff;
            this.settingButton.Left += buttonsWidthDiff;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Follows ActiveControl down through nested ContainerControls to the innermost focused
        /// control. Returns null when the form has no active control, and returns a container
        /// itself when that container has no active child.
        /// </summary>
        private Control GetActiveControl()
        {
            Control parentControl = this.ActiveControl;

            if (parentControl == null) {
                return null;
            }

            ContainerControl parentContainerControl = parentControl as ContainerControl;
            if (parentContainerControl != null) {
                do {
                    parentControl = parentContainerControl.ActiveControl;

                    if (parentControl == null) {
                        return parentContainerControl;
                    }

                    // The loop stops at the first active control that is not a ContainerControl,
                    // and that control is returned below.
                    parentContainerControl = parentControl as ContainerControl;
                } while (parentContainerControl != null);
            }

            return parentControl;
        }

        /// <summary>
        /// 実体のサムネイル画像、プロパティ群情報の更新
        /// </summary>
        /// <returns>
        /// なし
        /// </returns>
        private void UpdateBaseEntity()
        {
            // The fields are read once into locals, so the null and range checks and the indexing
            // below all use the same list instances.
            List<List<KeyValuePair<string, string>>> entityProperties = this.entityProperties;

            List<Image> entityImages = this.entityImages;

            // When either list is null, nothing on screen changes and the previously shown page
            // stays displayed.
            if (entityProperties != null && entityImages != null) {
                // entityImages is indexed with the same pageIndex, so it needs at least as many
                // entries as entityProperties, or the image lookup throws.
                if (pageIndex >= 0 && pageIndex < entityProperties.Count) {
                    //部品に関する情報
                    List<KeyValuePair<string, string>> properties = entityProperties[pageIndex];

                    //サムネイル画像
                    Image image = entityImages[pageIndex] ?? this.partsListView.DefaultImage;

                    this.propertiesDataGridView.DataSource = properties;
                    // For pageIndex 0 of three pages, the label below reads "1 / 3", Previous is
                    // disabled and Next is enabled. With a single page, both buttons are disabled.
                    this.thumbnailPictureBox.Image = image;

                    //ページ番号の設定
                    this.pageLabel.Text = (pageIndex + 1) + " / " + entityProperties.Count;

                    //「前へ」ボタンを押せるかどうかの初期化
                    this.prevEntityButton.Enabled = (pageIndex == 0) ? false : true;

                    //「次へ」ボタンを押せるかどうかの初期化
                    this.nextEntityButton.Enabled = (pageIndex == entityProperties.Count - 1) ? false : true;
                }
                else {
                    // An out-of-range index, including an empty list, clears the thumbnail and the
                    // bound properties, shows "0 / 0" and turns both navigation buttons off.
                    this.thumbnailPictureBox.Image = null;

                    this.propertiesDataGridView.DataSource = null;
                    this.pageLabel.Text = "0 / 0";
                    //「前へ」ボタンを押せるかどうかの初期化
                    this.prevEntityButton.Enabled = false;
                    //「次へ」ボタンを押せるかどうかの初期化
                    this.nextEntityButton.Enabled = false;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 詳細条件DataGridViewの値が数値である必要がある種別かどうかと、数値ではない値とで条件を満たしていないかどうかのチェック
        /// </summary>
        /// <returns>
        ///   この詳細条件DataGridViewの内容が条件を満たしている場合は true それ以外で false
        /// </returns>
        private bool ValidateConditions()
        {
            // Scratch target for TryParseDouble. Only whether parsing succeeds matters here.
            double numberValue = 0;

            for (int i = 0; i < this.conditionDataGridView.RowCount; i++) {
                // Rows with no name or no value are not checked. For such rows CreateExpression
                // builds no numeric comparison, so a number is not needed.
                if(string.IsNullOrEmpty(this.conditionDataGridView[0, i].Value as string)) {
                    continue;
                }

                string conditionValue = this.conditionDataGridView[1, i].Value as string;

                if (string.IsNullOrEmpty(conditionValue)) {
                    continue;
                }

                // Only the four ordering comparisons need a number. Equality and contains rows
                // accept any text, because CreateExpression falls back to string matching for
                // them.
                switch (Unboxing<ConditionType>(this.conditionDataGridView[2, i].Value)) {
                    case ConditionType.Greater:
                    case ConditionType.GreaterOrEquals:
                    case ConditionType.LessOrEquals:
                    case ConditionType.Less:
                        // The first non-numeric value stops the loop with a warning. For example,
                        // a value "M3" under Greater shows the message and returns false.
                        if (!TryParseDouble(conditionValue, ref numberValue)) {
                            ValleLia.Application.MessageBox.ShowWarning("詳細条件で数値ではない値に条件「より大きい」「以上」「以下」「未満」が設定されています。", this.Text);
                            return false;
                        }
                        break;
                }
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 詳細条件DataGridViewの各行が条件に設定している値と種別から配列を作成
        /// </summary>
        /// <returns>
        ///   各行が条件に設定している値と種別
        /// </returns>
        private SearchCondition[] GetConditions()
        {
            //検索条件（詳細条件）
            List<SearchCondition> conditions = new List<SearchCondition>();

            // Every row with a non-empty name is copied, with its value even when that value is
            // null or empty, giving one entry per named row in grid order. Unlike
            // GetMatchingExpressionFromCondition, nothing is dropped here for a missing value or a
            // non-numeric comparison.
            for (int i = 0; i < this.conditionDataGridView.RowCount; i++) {
                string name = this.conditionDataGridView[0, i].Value as string;
                string conditionValue = this.conditionDataGridView[1, i].Value as string;
                ConditionType type = Unboxing<ConditionType>(this.conditionDataGridView[2, i].Value);

                if (!string.IsNullOrEmpty(name)) {
                    SearchCondition condition = new SearchCondition();
                    condition.Name = name;
                    condition.Value = conditionValue;
                    condition.Type = type;
                    conditions.Add(condition);
                }
            }

            SearchCondition[] conditionArray = conditions.ToArray();
            GC.KeepAlive(this);
            return conditionArray;
        }

        /// <summary>
        /// この詳細条件で検索するための検索式を作成して取得
        /// </summary>
        /// <returns>
        ///   この詳細条件で検索するための検索式
        /// </returns>
        private MatchingExpression GetMatchingExpression()
        {
            //キーワードによる検索条件を検索式に
            MatchingExpression keywordMatchingExpression = GetMatchingExpressionFromKeyword();

            //検索条件（詳細条件）を検索式に
            MatchingExpression conditionMatchingExpression = GetMatchingExpressionFromCondition();

            //検索式（キーワード）と検索式（詳細条件）を結合して検索式（全て）にする
            if (keywordMatchingExpression == null) {
                // When both sources are empty, the result is null, meaning no search expression at
                // all. When only one is present, it is returned unchanged.
                return conditionMatchingExpression;
            }

            if (conditionMatchingExpression == null) {
                return keywordMatchingExpression;
            }

            // With both present, the keyword expression is the left operand of the AND and the
            // condition expression the right.
            AndOperatorExpression combinedExpression = new AndOperatorExpression();
            combinedExpression.Expression1 = keywordMatchingExpression;
            combinedExpression.Expression2 = conditionMatchingExpression;
            GC.KeepAlive(this);
            return combinedExpression;
        }

        /// <summary>
        /// キーワードによる検索条件を検索式に変換
        /// </summary>
        /// <returns>
        ///   キーワードによる検索条件の検索式
        /// </returns>
        private MatchingExpression GetMatchingExpressionFromKeyword()
        {
            string keywordValue = keywordValueBox.Value;

            // Blank or whitespace-only input yields null rather than an empty expression, so
            // GetMatchingExpression can fall back to the conditions alone.
            if (string.IsNullOrWhiteSpace(keywordValueBox.Value)) {
                GC.KeepAlive(this);
                return null;
            }

            List<string> words = SplitKeyword(keywordValue.Trim());
            // SplitKeyword can return an empty list. For example, ")" alone is dropped as an
            // unmatched bracket, and that case also yields null.
            if (words.Count == 0) {
                GC.KeepAlive(this);
                return null;
            }

            // The whole token list, indices 0 to Count - 1, is parsed as one range.
            MatchingExpression matchingExpression = CreateExpression(words, 0, words.Count - 1);
            GC.KeepAlive(this);
            return matchingExpression;
        }

        /// <summary>
        /// 詳細条件の検索条件を検索式に変換
        /// </summary>
        /// <returns>
        ///   詳細条件の検索条件の検索式
        /// </returns>
        private MatchingExpression GetMatchingExpressionFromCondition()
        {
            //詳細条件
            List<MatchingExpression> matchingExpressions = new List<MatchingExpression>(conditionDataGridView.RowCount);

            // Each row goes through the three-argument CreateExpression. Rows that return null (no
            // name, a non-numeric comparison value, or an unknown type) are left out, while a
            // named row with an empty value under a non-equality type still adds a TrueExpression.
            for (int i = 0; i < conditionDataGridView.RowCount; i++) {
                string target = conditionDataGridView[0, i].Value as string;
                string value = conditionDataGridView[1, i].Value as string;
                ConditionType type = Unboxing<ConditionType>(conditionDataGridView[2, i].Value);

                //詳細条件の条件文字列作成
                MatchingExpression matchingExpression = CreateExpression(target, value, type);

                if (matchingExpression != null) {
                    matchingExpressions.Add(matchingExpression);
                }
            }

            if (matchingExpressions.Count == 0) {
                GC.KeepAlive(this);
                return null;
            }

            if (matchingExpressions.Count == 1) {
                MatchingExpression expression = matchingExpressions[0];
                GC.KeepAlive(this);
                return expression;
            }

            //条件が複数ある場合は全てANDで結合
            AndOperatorExpression combinedExpression = new AndOperatorExpression();
            // Rows are chained left-deep in grid order: rows a, b and c give (a AND b) AND c.
            combinedExpression.Expression1 = matchingExpressions[0];
            combinedExpression.Expression2 = matchingExpressions[1];

            for (int i = 2; i < matchingExpressions.Count; i++) {
                AndOperatorExpression expression = new AndOperatorExpression();
                expression.Expression1 = combinedExpression;
                expression.Expression2 = matchingExpressions[i];
                combinedExpression = expression;
            }

            GC.KeepAlive(this);
            return combinedExpression;
        }

        /// <summary>
        /// スペース、全角スペース、括弧、等号、二重引用符で文字列を分割してListで取得
        /// </summary>
        /// <param name="keyword">
        ///   スペース、全角スペース、括弧、等号、二重引用符で分割する文字列
        /// </param>
        /// <returns>
        ///   スペース、全角スペース、括弧、等号、二重引用符で分割した文字列のリスト
        /// </returns>
        private List<string> SplitKeyword(string keyword)
        {
            //分割するキーワードリスト
            List<string> keywordList = new List<string>();

            //括弧nest数
            int nestCount = 0;

            // start marks the first character of the word being collected. Each separator adds
            // keyword[start..i) as a token when that span is non-empty, then moves start past
            // itself.
            int start = 0;

            for (int i = 0; i < keyword.Length; i++) {
                char c = keyword[i];

                switch (c) {
                    // Straight and both curly double quotes open a quoted token, which runs to the
                    // next quote of any of the three kinds.
                    case '"':
                    case '”':
                    case '“':
                        //括弧、等号を検出したら分割
                        if (i > start) {
                            keywordList.Add(keyword.Substring(start, i - start));
                        }
                        string keyword2;

                        // The quoted token is rebuilt with straight quotes around the inner text,
                        // so the parser only tests for '"'. An unclosed quote takes the rest of
                        // the string, and a quote as the final character yields an empty quoted
                        // token.
                        if (i < keyword.Length - 1) {
                            string stopWord = "\"”“";
                            int end = keyword.IndexOfAny(stopWord.ToCharArray(), i + 1);
                            keyword2 = end >= 0 ? '"' + keyword.Substring(i + 1, end - i - 1) + '"' : '"' + keyword.Substring(i + 1) + '"';
                        }
                        else {
                            keyword2 = "\"\"";
                        }

                        keywordList.Add(keyword2);
                        // Skipping keyword2.Length - 1 lands i on the closing quote, because the
                        // rebuilt token is as long as the original span. For a"bc"d, the quote at
                        // 1 gives "\"bc\"" of length 4, i becomes 4, and d starts a new token at
                        // 5. With no closing quote, i passes the end and the loop stops.
                        i += keyword2.Length - 1;
                        start = i + 1;
                        break;
                    case '(':
                    case '（':
                        //括弧、等号を検出したら分割
                        if (i > start) {
                            keywordList.Add(keyword.Substring(start, i - start));
                        }

                        // Full-width brackets are stored as ASCII "(", so the parser compares
                        // against one form. nestCount counts the brackets still open.
                        keywordList.Add("(");
                        nestCount++;
                        start = i + 1;
                        break;
                    case ')':
                    case '）':
                        //括弧、等号を検出したら分割
                        if (i > start) {
                            keywordList.Add(keyword.Substring(start, i - start));
                        }

                        // A ")" with no open "(" is dropped, so the list never closes more groups
                        // than it opens.
                        if (nestCount >= 1) {
                            keywordList.Add(")");
                            nestCount--;
                        }

                        start = i + 1;
                        break;
                    case '=':
                    case '＝':
                        //括弧、等号を検出したら分割
                        if (i > start) {
                            keywordList.Add(keyword.Substring(start, i - start));
                        }

                        // Full-width and ASCII equals signs both become "=", which the parser
                        // treats as the separator between a name and its value.
                        keywordList.Add("=");
                        start = i + 1;
                        break;
                    case '|':
                    case '｜':
                        //括弧、等号を検出したら分割
                        if (i > start) {
                            keywordList.Add(keyword.Substring(start, i - start));
                        }

                        // Both bar characters become "|", which the parser handles the same way as
                        // the word or.
                        keywordList.Add("|");
                        start = i + 1;
                        break;
                    case ' ':
                    // Ordinary and ideographic spaces only separate words and add no token. A run
                    // of spaces adds no empty tokens because of the i > start test.
                    case '　':
                        //スペースを検出したら分割
                        if (i > start) {
                            keywordList.Add(keyword.Substring(start, i - start));
                        }
                        start = i + 1;
                        break;
                    default:
                        // Any other character belongs to the current word and is picked up later
                        // by Substring.
                        continue;
                }
            }

            //末尾のキーワード
            if (keyword.Length > start) {
                // The last word has no separator after it, so it is added here.
                keywordList.Add(keyword.Substring(start));
            }

            if (nestCount > 0) {
                // Each bracket still open gets a closing ")" at the end, so "(a or b" becomes (,
                // a, or, b, ). Together with the dropped stray closers, this keeps brackets
                // balanced, which the parser's bracket matching relies on.
                for (int i = nestCount; i > 0; i--) {
                    keywordList.Add(")");
                }
            }

            //キーワード(and,or)で大文字と小文字を統一
            //+全角ラテン文字も
            CompareInfo compare = CultureInfo.InvariantCulture.CompareInfo;

            for (int i = 0; i < keywordList.Count; i++) {
                // The comparison ignores case and width, so AND, And and their full-width forms
                // all become the lowercase form the parser tests for. Quoted tokens keep their
                // quotes and are never turned into operators.
                if (compare.Compare(keywordList[i], "and", CompareOptions.IgnoreCase | CompareOptions.IgnoreWidth) == 0) {
                    keywordList[i] = "and";
                }
                else if (compare.Compare(keywordList[i], "or", CompareOptions.IgnoreCase | CompareOptions.IgnoreWidth) == 0) {
                    keywordList[i] = "or";
                }
            }

            GC.KeepAlive(this);
            return keywordList;
        }

        /// <summary>
        /// 指定した名前、値、条件種別から検索式を作成
        /// 項目名がアスタリスクの場合は全ての項目名を対象にした検索式を作成
        /// </summary>
        /// <param name="name">
        ///   プロパティ名
        /// </param>
        /// <param name="value">
        ///   プロパティ値
        /// </param>
        /// <param name="type">
        ///   条件種別
        /// </param>
        /// <returns>
        ///   指定した名前と値と条件種別の検索式、条件が設定されていない場合はnull
        /// </returns>
        private MatchingExpression CreateExpression(string name, string value, ConditionType type)
        {
            // A row without a name produces no expression, and the caller leaves it out.
            if (string.IsNullOrEmpty(name)) {
                GC.KeepAlive(this);
                return null;
            }

            // An empty value under Equals or NotEquals does not stop here, so it goes on to build
            // an equality expression below.
            if (string.IsNullOrEmpty(value) && type != ConditionType.Equals && type != ConditionType.NotEquals) {
                GC.KeepAlive(this);
                //値と条件種別が入力されていない条件は無視
                //ただし「等しい」「等しくない」の場合は値が無くてもたまたま完全一致または不一致が成り立つあるので無視しない
                return new TrueExpression();
            }

            //項目名がアスタリスクの場合は全ての項目を対象にするため null にする
            string separator;
            // Only a name of exactly "*" gives a null Target. Names such as " *" or "*size" are
            // used as literal names.
            if (name == "*") {
                separator = null;
            }
            else {
                separator = name;
            }

            //数値変換の試行
            double numberValue = 0;
            // The value is parsed once up front. Contains and NotContains ignore the result and
            // always match on the text.
            bool success = TryParseDouble(value, ref numberValue);

            if (type == ConditionType.Contains) {
                //次の条件：含む
                ContainsExpression expression = new ContainsExpression();
                expression.Target = separator;
                expression.Value = value;
                GC.KeepAlive(this);
                return expression;
            }
            else if (type == ConditionType.NotContains) {
                //次の条件：含まない
                NotContainsExpression expression = new NotContainsExpression();
                expression.Target = separator;
                expression.Value = value;
                GC.KeepAlive(this);
                return expression;
            }
            else if (type == ConditionType.Greater) {
                //次の条件：より大きい、以上
                if (!success) {
                    // A non-numeric value under an ordering comparison returns null, so the row is
                    // left out without a message. ValidateConditions is what warns about this
                    // case.
                    return null;
                }
                GreaterExpression expression = new GreaterExpression();
                expression.Target = separator;
                expression.Value = numberValue;
                GC.KeepAlive(this);
                return expression;
            }
            else if (type == ConditionType.GreaterOrEquals) {
                //次の条件：より大きい、以上
                if (!success) {
                    return null;
                }
                GreaterOrEqualsExpression expression = new GreaterOrEqualsExpression();
                expression.Target = separator;
                expression.Value = numberValue;
                GC.KeepAlive(this);
                return expression;
            }
            else if (type == ConditionType.Equals) {
                //次の条件：等しい
                if (success) {
                    EqualsExpression expression = new EqualsExpression();
                    expression.Target = separator;
                    expression.Value = numberValue;
                    GC.KeepAlive(this);
                    return expression;
                }
                else {
                    ExactMatchExpression expression = new ExactMatchExpression();
                    expression.Target = separator;
                    expression.Value = value;
                    GC.KeepAlive(this);
                    return expression;
                }
            }
            else if (type == ConditionType.NotEquals) {
                //次の条件：等しくない
                if (success) {
                    NotEqualsExpression expression = new NotEqualsExpression();
                    expression.Target = separator;
                    expression.Value = numberValue;
                    GC.KeepAlive(this);
                    return expression;
                }
                else {
                    NotExactMatchExpression expression = new NotExactMatchExpression();
                    expression.Target = separator;
                    expression.Value = value;
                    GC.KeepAlive(this);
                    return expression;
                }
            }
            else if (type == ConditionType.LessOrEquals) {
                //次の条件：より小さい、以下
                if (!success) {
                    return null;
                }
                LessOrEqualsExpression expression = new LessOrEqualsExpression();
                expression.Target = separator;
                expression.Value = numberValue;
                GC.KeepAlive(this);
                return expression;
            }
            else if (type == ConditionType.Less) {
                //次の条件：より小さい、以下
                if (!success) {
                    return null;
                }
                LessExpression expression = new LessExpression();
                expression.Target = separator;
                expression.Value = numberValue;
                GC.KeepAlive(this);
                return expression;
            }
            else {
                //タイプを取得できない場合は無視
                GC.KeepAlive(this);
                // A type that matches none of the listed kinds produces no expression, so the row
                // is left out.
                return null;
            }
        }

        /// <summary>
        /// キーワードリストから検索式を作成
        /// </summary>
        /// <param name="keywords">
        ///   スペース、全角スペース、括弧、等号、二重引用符で分割した文字列のリスト
        /// </param>
        /// <param name="start">
        ///   検索式の作成を始めるリストの要素番号
        /// </param>
        /// <param name="end">
        ///   検索式の作成を終えるリストの要素番号
        /// </param>
        /// <returns>
        ///   キーワードリストから作成した検索式
        /// </returns>
        private MatchingExpression CreateExpression(List<string> keywords, int start, int end)
        {
            // Most keywords add exactly one slot here. A slot is null when its keyword produces
            // nothing on its own, such as a name waiting for its "=" or the rest of a bracketed
            // group, so s can find the slot of the previous keyword. The nulls are removed after
            // the loop.
            List<MatchingExpression> expressions = new List<MatchingExpression>();

            // Besides i, the loop carries e = i - 1 (previous keyword), j = i + 1 (next keyword),
            // s = i - start - 1 (slot of the previous keyword) and c = end - i (keywords left).
            // Every step that moves i moves all five together.
            for (int i = start, s = -1, c = end - start, e = start - 1, j = start + 1; i <= end; i++, c--, s++, e++, j++) {
                if (keywords[i] == "(") {
                    // The matching closing bracket, past any nested group, ends the range of the
                    // recursive call and the padding counts below; the loop then goes on after it.
                    int index = j;
                    // depth counts the "(" tokens opened since j. Because SplitKeyword balances
                    // brackets, input it produced has its matching ")" within the range.
                    for (int depth = 1; index <= end; index++) {
                        if (keywords[index] == "(") {
                            depth++;
                        }
                        else if (keywords[index] == ")" && --depth == 0) {
                            break;
                        }
                    }
                    // The group is parsed recursively without its brackets. An empty pair "()"
                    // gives a range with j greater than index - 1, and therefore null.
                    MatchingExpression expression = CreateExpression(keywords, j, index - 1);

                    if (expression != null) {
                        expressions.Add(expression);
                        // A non-null group takes the slot of "(", and its inner keywords and ")"
                        // are padded with nulls. A null group pads every keyword. Either way the
                        // group leaves index - i + 1 slots, one per keyword from "(" to ")".
                        if (j <= index) {
                            for (int count = index - j + 1; count > 0; count--) {
                                expressions.Add(null);
                            }
                        }
                    }
                    else {
                        if (i <= index) {
                            for (int count = index - i + 1; count > 0; count--) {
                                expressions.Add(null);
                            }
                        }
                    }
                    // Moving every counter by the same skip keeps e, j and s in step with the new
                    // i.
                    int skip = index - i;
                    i += skip;
                    c -= skip;
                    s += skip;
                    e += skip;
                    j += skip;
                    continue;
                }
                else if (keywords[i] == "or" || keywords[i] == "|") {
                    // An or or | at either end of the range lacks an operand on one side and adds
                    // nothing. Otherwise an OrOperatorExpression placeholder is added, and it gets
                    // its operands after the loop.
                    if (i != start && i != end) {
                        expressions.Add(new OrOperatorExpression());
                    }
                    continue;
                }
                else if (keywords[i] == "and") {
                    // An explicit and is only a placeholder. It is removed after the loop, because
                    // neighbouring terms are ANDed anyway.
                    if (i != start && i != end) {
                        expressions.Add(new AndOperatorExpression());
                    }
                    continue;
                }
                else if (keywords[i] == "=") {
                    //左側に項目名がある場合
                    if (i > start && expressions[s] == null) {
                        //左側が「)」か「=」の場合は無効
                        if (keywords[e] == ")" || keywords[e] == "=") {
                            // A null slot also comes from a group's padding or from a previous
                            // "=". A ")" or "=" just before this one is therefore not taken as a
                            // name, and this "=" produces nothing.
                            expressions.Add(null);
                            continue;
                        }

                        if (i < end) {
                            // The value must be a plain word or quoted text. If "(", an operator
                            // or another "=" follows, the name and "=" produce nothing.
                            if (!(keywords[j] == "(" || keywords[j] == "or" || keywords[j] == "|" || keywords[j] == "and" || keywords[j] == "=")) {
                                if (keywords[j].StartsWith("\"")) {
                                    //右側の値が二重引用符で囲まれている場合は値を完全一致
                                    ExactMatchExpression expression = new ExactMatchExpression();
                                    // Quotes are trimmed from both sides. For size="M3" this gives
                                    // Target size and Value M3, and ExactMatchForTarget is set
                                    // only when the name itself was quoted, as in "size"="M3".
                                    expression.Target = keywords[e].Trim('"');
                                    expression.Value = keywords[j].Trim('"');
                                    //キーワードの左側、他方の右側に二重引用符がある場合は対象（左側）完全一致
                                    expression.ExactMatchForTarget = keywords[e].StartsWith("\"");
                                    expressions.Add(expression);

                                    // The value keyword is consumed here by advancing all counters
                                    // past it. A name, "=" and value therefore leave two slots
                                    // (the null and this expression) for three keywords.
                                    i++;
                                    c--;
                                    s++;
                                    e++;
                                    j++;
                                }
                                else {
                                    // An unquoted value gives a ContainsExpression with the value
                                    // as typed. For size=M3, Target is size and Value is M3.
                                    ContainsExpression expression = new ContainsExpression();
                                    expression.Target = keywords[e].Trim('"');
                                    expression.Value = keywords[j];
                                    //キーワードの左側、他方の右側に二重引用符がある場合は対象（左側）完全一致
                                    expression.ExactMatchForTarget = keywords[e].StartsWith("\"");
                                    expressions.Add(expression);

                                    i++;
                                    c--;
                                    s++;
                                    e++;
                                    j++;
                                }
                            }
                            else {
                                expressions.Add(null);
                            }
                        }
                        else {
                            // A trailing "=" after a name, as in size= at the end of the input,
                            // gives a ContainsExpression with only its Target set.
                            ContainsExpression expression = new ContainsExpression();
                            expression.Target = keywords[e].Trim('"');
                            expressions.Add(expression);
                        }
                        continue;
                    }

                    // An "=" at the start of the range, or with no pending name before it,
                    // produces nothing.
                    expressions.Add(null);
                    continue;
                }
                else {
                    //右側に「=」がある場合は項目名
                    if (i < end) {
                        // A word directly before "=" is a name. It gets a null slot and is read
                        // back through e when the "=" is reached.
                        if (keywords[j] == "=") {
                            expressions.Add(null);
                            continue;
                        }
                    }
                    // A word with no "=" becomes a match on its value with no Target set. Quoted
                    // text gives an exact match, and anything else a contains match, so bolt gives
                    // a ContainsExpression with Value bolt.
                    if (keywords[i].StartsWith("\"")) {
                        //二重引用符で囲まれている場合は完全一致
                        ExactMatchExpression expression = new ExactMatchExpression();
                        expression.Value = keywords[i].Trim('"');
                        expressions.Add(expression);
                    }
                    else {
                        ContainsExpression expression = new ContainsExpression();
                        expression.Value = keywords[i];
                        expressions.Add(expression);
                    }
                }
            }

            //検索結果がnullの要素を除去
            for (int i = expressions.Count - 1; i >= 0; i--) {
                // Nulls are removed first, so operator placeholders end up next to the terms they
                // sit between.
                if (expressions[i] == null) {
                    expressions.RemoveAt(i);
                }
            }

            //「AND演算子式」を除去
            for (int i = expressions.Count - 1; i >= 1; i--) {
                // AND placeholders are dropped from index 1 on. Terms left side by side are ANDed
                // by the chain at the end.
                if (expressions[i].GetType() == typeof(AndOperatorExpression)) {
                    expressions.RemoveAt(i);
                }
            }

            //先頭の「OR演算子式」を削除
            if (expressions.Count >= 1) {
                // Leading and trailing ORs appear when the term on one side produced nothing. For
                // example, size= or bolt leaves only the OR and bolt after the nulls are gone.
                // Such ORs have no operand and are removed.
                while (expressions[0].GetType() == typeof(OrOperatorExpression)) {
                    expressions.RemoveAt(0);
                    if (expressions.Count < 1) {
                        break;
                    }
                }
            }

            //末尾の「OR演算子式」を削除
            if (expressions.Count >= 1) {
                while (true) {
                    int lastIndex = expressions.Count - 1;
                    if (expressions[lastIndex].GetType() != typeof(OrOperatorExpression)) {
                        break;
                    }
                    expressions.RemoveAt(expressions.Count - 1);
                    if (expressions.Count < 1) {
                        break;
                    }
                }
            }

            //連続した「OR演算子式」を削除
            for (int i = expressions.Count - 1; i >= 1; i--) {
                // Of several ORs in a row only the first is kept, so a or or b parses like a or b.
                if (expressions[i].GetType() == typeof(OrOperatorExpression) && expressions[i - 1].GetType() == typeof(OrOperatorExpression)) {
                    expressions.RemoveAt(i);
                }
            }

            //「OR演算子式」の左右の式を統合
            for (int i = expressions.Count - 2, left = i - 1, right = i + 1; i >= 1; i--, left--, right--) {
                OrOperatorExpression orExpression = expressions[i] as OrOperatorExpression;
                if (orExpression != null) {
                    orExpression.Expression1 = expressions[left];
                    orExpression.Expression2 = expressions[right];
                    expressions.RemoveAt(right);
                    expressions.RemoveAt(left);
                    i--;
                    right--;
                    left--;
                }
            }

            // No term survived, for example when the input held only operators or empty brackets.
            if (expressions.Count == 0) {
                //キーワードリスト唯一の要素がnullで
                //キーワードが括弧不整合で消されてなくなった場合
                GC.KeepAlive(this);
                return null;
            }

            if (expressions.Count == 1) {
                MatchingExpression expression = expressions[0];
                GC.KeepAlive(this);
                return expression;
            }

            // The remaining terms are ANDed left-deep in input order: a b c gives (a AND b) AND c.
            AndOperatorExpression mergedExpression = new AndOperatorExpression();
            mergedExpression.Expression1 = expressions[0];
            mergedExpression.Expression2 = expressions[1];

            for (int i = 2; i < expressions.Count; i++) {
                AndOperatorExpression expression = new AndOperatorExpression();
                expression.Expression1 = mergedExpression;
                expression.Expression2 = expressions[i];
                mergedExpression = expression;
            }

            GC.KeepAlive(this);
            return mergedExpression;
        }

        /// <summary>
        /// サムネイル生成タスク開始
        /// </summary>
        /// <returns>
        /// なし
        /// </returns>
        private void StartImageCreate()
        {
            // The queue is created only once and kept across stops and restarts. StopImageCreate
            // disposes only the task and its cancellation source.
            if (partsImageCreateQueue == null)
                partsImageCreateQueue = new BlockingCollection<ImageCreateArgs>();

            // Each start needs a new cancellation source, because StopImageCreate cancels,
            // disposes and clears the previous one.
            imageCreateCancelTokenSource = new CancellationTokenSource();

            // LongRunning asks the scheduler for a dedicated thread instead of a pool thread.
            // Passing the token to the constructor makes the task end as cancelled without running
            // if Cancel comes before it starts.
            imageCreateTask = new Task(CreateImage, imageCreateCancelTokenSource.Token, TaskCreationOptions.LongRunning);
            imageCreateTask.Start();

            GC.KeepAlive(this);
        }

        /// <summary>
        /// サムネイル生成停止（同期処理）
        /// </summary>
        /// <returns>
        /// なし
        /// </returns>
        private void StopImageCreate()
        {
            // With no task present the method does nothing, so a second call returns at once.
            if (imageCreateTask != null) {
                try {
                    imageCreateCancelTokenSource.Cancel();
                    // Cancel only signals the token, so Wait is polled in 100 ms slices, with
                    // DoEvents processing window messages between timeouts. Wait returns true once
                    // the task has ended, and throws when the task was cancelled or faulted.
                    while (!imageCreateTask.Wait(100)) {
                        //サムネイル生成タスクが処理終了するか例外が発生するまで
                        //チェック間隔100ms ごとにタイムアウトを繰り返す
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
                catch (AggregateException e) {
                    // Wait wraps task exceptions in an AggregateException. Cancellation shows up
                    // as OperationCanceledException (TaskCanceledException derives from it) and is
                    // expected, while any other inner exception rethrows the whole
                    // AggregateException.
                    foreach (var ex in e.InnerExceptions) {
                        if (!(ex is OperationCanceledException)) {
                            //キャンセルによる例外以外は再スローする
                            throw;
                        }
                    }
                }
                finally {
                    //サムネイル生成タスク停止、リソース解放
                    imageCreateTask?.Dispose();
                    // The task and source are disposed and cleared even when an exception is
                    // rethrown, so the next StartImageCreate begins with a new task and source,
                    // and a repeated stop finds nothing to do.
                    imageCreateCancelTokenSource?.Dispose();
                    imageCreateTask = null;
                    imageCreateCancelTokenSource = null;
                }
            }
        }
    }
}
