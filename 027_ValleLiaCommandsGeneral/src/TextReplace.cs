/*
 * Finds Text entities whose formatted string contains the panel's search string, steps through
 * those matches one at a time, and replaces either the current match or every match in the chosen
 * scope. OnInitialize builds the target and replace panels, wires their events to the handlers
 * here and creates the match list; OnStart then switches to selection scope when entities were
 * preselected. Matches live in searchedItems with searchedIndex pointing at the current one, and
 * SetRubber highlights only that one, so every handler that clears or moves the list calls
 * SetRubber afterwards. Formatted strings are split with StringConvert.DivStringFormat, only
 * segments without a command are searched and edited, and the pieces are joined back. Texts left
 * empty by a replacement are taken out of the selection and deleted.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using StringCollection = System.Collections.Specialized.StringCollection;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 文字列を置換する機能を提供します。
    /// </summary>
    public class TextReplace : Command
    {
        #region フィールド

        // 編集する幾何要素の集合。
        private SelectEntity selectEntities;
        /// <summary>
        /// targetPanel decides the search scope through its radio buttons; panel supplies
        /// searchString and replaceString and raises the button and text-box events.
        /// </summary>
        private TextReplaceTargetPanel targetPanel;
        private TextReplacePanel panel;

        // 検索された幾何要素の集合。
        private DbEntities searchedEntities;

        // 検索ピースの一覧
        private List<PartsSearchPanel.SearchItem> searchedItems;
        /// <summary>
        /// Position of the highlighted match in searchedItems; every path that refills the list
        /// resets it to 0 first, and SetRubber reads it only while the list is non-empty.
        /// </summary>
        private int searchedIndex;

        // 編集する幾何要素の集合。
        private SelectEntity cmdSelectEntity;

        #endregion

        #region プロパティ

        /// <summary>
        /// ペーパー空間の編集モードであるか調べます。
        /// <para>ツールがペーパー空間の編集モードであるなら、値は true です。</para>
        /// </summary>
        public bool IsPaper
        {
            get { return (DrawingMode == DrawingMode.Paper) ? true : false; }
        }

        #endregion

        #region イベント ハンドラ

        /// <summary>
        /// 置換ボタン パネルのイベント ハンドラ メソッドです。
        /// </summary>
        public void OnReplaceButton_Clicked(object sender, EventArgs e)
        {
            // The replace path runs only when a search has produced matches and the index still
            // points into the list; otherwise control drops to the search path below, so the first
            // click after a change only searches.
            if (searchedItems.Count >= 1)
            {
                if (searchedIndex <= searchedItems.Count - 1)
                {
                    // 置換するデータを設定して、データを書き替えます。
                    uint id = searchedItems[searchedIndex].ID;
                    // The entity is fetched again by its stored ID from the current scope so the
                    // edit reaches the live object; if it is not a Text the click does nothing.
                    var text = GetEntities()[id] as Text;
                    if (text == null)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                    // ReplaceText changes only the first occurrence, so repeated clicks on the
                    // same text walk through its occurrences one by one.
                    text.StringFormat = ReplaceText(text.StringFormat);

                    // 置換後の文字が空ならば、幾何要素を消去します。
                    bool deleteFlag = false;
                    // The ID is removed from the selection before Delete so the selection never
                    // keeps a deleted entity.
                    if (String.IsNullOrEmpty(text.StringFormat)) {
                        selectEntities.Remove(text.ID);
                        text.Delete();
                        deleteFlag = true;
                    }

                    // 置換された図面を更新します。
                    FlushUpdateEntities();

                    // 置換した結果、再検索される場合は、検索ピースを更新し置換ピースを
                    // 次に置換するピースに移します。置換した結果、再検索されない場合は、
                    // この検索ピースを除外し次の置換するピースに移します。
                    if (!deleteFlag && SearchText(text.StringFormat)) {
                        // The text still matches, so the index stays put and only its label and
                        // box are refreshed, since both changed; e.g. "AAB" with search "A" and
                        // replacement "C" becomes "CAB", which still contains "A".
                        searchedItems[searchedIndex].Name1 = text.String;
                        searchedItems[searchedIndex].Box = text.GetBoundingBox();
                    } else {
                        // The text was deleted or no longer matches, so the highlight moves on;
                        // the stale item stays in the list until the list is rebuilt.
                        searchedIndex++;
                    }

                    // 最後の置換ならば、検索ピースの先頭から置換する設定をして、再検索します。
                    if (searchedIndex >= searchedItems.Count) {
                        // Past the last item, the list is rebuilt by a fresh search of the scope,
                        // which warns if nothing is left to find.
                        searchedIndex = 0;
                        searchedItems.Clear();
                        SearchText();
                    } else {
                        // Otherwise only the highlight moves to the item now at searchedIndex.
                        SetRubber();
                    }
                    return;
                }
            }

            // 検索が行われていないなら、検索を行い、設定がなければ警告します。
            if (String.IsNullOrEmpty(panel.searchString)) {
                ValleLia.Application.MessageBox.ShowWarning("検索する文字列を入力して下さい。", "文字の置換");
                GC.KeepAlive(this);
            } else {
                searchedIndex = 0;
                searchedItems.Clear();
                SearchText();
            }
        }

        /// <summary>
        /// 全て置換ボタン パネルのイベント ハンドラ メソッドです。
        /// </summary>
        public void OnReplaceAllButton_Clicked(object sender, EventArgs e) {
            // 検索する文字が設定されていないなら、警告します。
            if (String.IsNullOrEmpty(panel.searchString)) {
                ValleLia.Application.MessageBox.ShowWarning("検索する文字列を入力して下さい。", "文字の置換");
                GC.KeepAlive(this);
                return;
            }

            // 検索する文字が設定されているなら、一致する文字を置換します。
            int count = 0;
            // Replace All goes over every entity in the current scope at once and ignores the
            // match list.
            foreach (DbEntity entity in GetEntities().Values) {
                Text text = entity as Text;
                if (text == null) continue;

                // Keeps only texts of the space being edited: model texts in model mode, non-model
                // texts in paper mode.
                if (text.IsModel == !IsPaper) {
                    // count is passed by ref and accumulates occurrences over all texts, feeding
                    // the message below.
                    text.StringFormat = ReplaceTextAll(text.StringFormat, ref count);

                    // 置換後の文字が空ならば、幾何要素を消去します。
                    if (String.IsNullOrEmpty(text.StringFormat)) {
                        selectEntities.Remove(text.ID);
                        text.Delete();
                    }
                }
            }

            // 置換が行われたならば、置換を修了します。
            const string caption = "文字の置換";
            // Updates are flushed only when something matched, so a failed Replace All does not
            // flush.
            if (count > 0) {
                string message = string.Format("{0}個の文字を置換しました。", count);
                ValleLia.Application.MessageBox.ShowInformation(message, caption);
                FlushUpdateEntities();

            }
            // 置換が行われなかったならば、警告します。
            else {
                ValleLia.Application.MessageBox.ShowWarning("置換する文字列が見つかりませんでした。", caption);
            }

            // 検索ピースを初期化して、ラバーバンドを初期化します。
            searchedItems.Clear();
            // With the list now empty, SetRubber clears the highlight; searchedIndex is left as is
            // because every refill resets it.
            SetRubber();
        }

        /// <summary>
        /// 検索ボタン パネルのイベント ハンドラ メソッドです。
        /// </summary>
        public void OnSearchButton_Clicked(object sender, EventArgs e) {
            // 検索する文字列が設定されていないなら、警告します。
            if (String.IsNullOrEmpty(panel.searchString)) {
                ValleLia.Application.MessageBox.ShowWarning("検索する文字列を入力して下さい。", "文字の置換");
                GC.KeepAlive(this);
            }

            // 検索する文字列が設定されているなら、文字列が見つかるまで検索し続けます。
            else {
                // 検索ピースがあり、次の検索文字列が残っているならば、次を検索できます。
                if (searchedItems.Count >= 1) {
                    // Stepping forward: with 3 matches the index goes 0, 1, 2 on successive clicks
                    // without searching again.
                    if (searchedIndex < searchedItems.Count - 1) {
                        searchedIndex++;
                        SetRubber();
                        return;
                    }
                }

                // 検索ピースがあり、次の検索文字列が残っていないならば、初期化して検索します。
                if (searchedItems.Count >= 1) {
                    // At the last match the user is told the search has finished, and execution
                    // falls through to rebuild the list from index 0.
                    if (searchedIndex >= searchedItems.Count - 1) {
                        ValleLia.Application.MessageBox.ShowInformation("検索が終了しました。", "文字の置換");
                    }
                }

                // 検索する文字列が設定されているなら、文字列を検索して全てを検索ペーピスに追加します。
                // (検索ペーピスにピースがあり、次の検索文字がない場合は、文字列を検索です。)
                searchedIndex = 0;
                searchedItems.Clear();
                // With an empty list no message is shown; this simply performs the first search.
                SearchText();
            }
        }

        /// <summary>
        /// 検索文字列を変更した時の処理を行います。
        /// </summary>
        public void SearchTextBoxChanged(object sender, EventArgs e) {
            // 変更したら、検索ピースを初期化します。
            searchedIndex = 0;
            searchedItems.Clear();
            SetRubber();
        }
        #endregion

        #region イベント ハンドラ

        /// <summary>
        /// 要素の編集位置を選ぶラジオ ボタンが押された時の処理を行います。
        /// <para>要素の編集位置は、[図面編集]、[カレントビューのみ編集する]、[現在の
        /// レイアウトのみ編集する] から選択します。ラジオボタンを押して項目が選択
        /// された時、この処理が呼び出されます。</para>
        /// </summary>
        public void OnRadioButton_Changed(object sender, EventArgs e) {
            // 検索ピースのラバーバンドをクリアします。
            searchedIndex = 0;
            searchedItems.Clear();
            SetRubber();

            // 選択した要素の編集のメッセージを表示します。
            if (targetPanel.IsSelect) {
                OperationMessage = "選択した要素の文字列を置換します";
            }

            // 図面全体の編集のメッセージを表示します。
            else if (targetPanel.IsAll) {
                OperationMessage = "図面全体の文字列を置換します";
            }

            // ペーパー空間の編集のメッセージを表示します。
            else if (IsPaper) {
                OperationMessage = "現在のレイアウトの文字列を置換します";
            }

            // モデル空間の編集のメッセージを表示します。
            else {
                OperationMessage = "カレントビューの文字列を置換します";
            }
        }

        #endregion

        #region プライベート メソッド

        /// <summary>
        /// [カレントビューのみ編集する]、[現在のレイアウトのみ編集する] ラジオ ボタンの
        /// テキストを設定します。
        /// </summary>
        private void ChangeRadioButtonCurText()
        {
            // ペーパー空間の編集なら、[現在のレイアウトのみ編集する] を設定します。
            if (IsPaper)
                targetPanel.RadioButtonCurText = "現在のレイアウトのみ検索する";

            // モデル空間の編集なら、[カレントビューのみ編集する] を設定します。
            else
                targetPanel.RadioButtonCurText = "カレントビューのみ検索する";
            // Called from OnStart and OnModeChanged so the current-scope label follows the
            // model/paper mode.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 検索した幾何要素の集合を取得します。
        /// </summary>
        private DbEntities GetEntities()
        {
            // Scope priority: whole drawing, then selected entities, then texts on the current
            // paper layout, then entities of the current viewport. Callers still filter with "as
            // Text" and IsModel because not every branch is limited to Text.
            DbEntities entities;

            // 図面全体に対しての編集なら、図面全体から要素を検索します。
            if (targetPanel.IsAll)
                entities = FindEntities(typeof(Text));

            // 選択した要素に対しての編集なら、選択した要素を検索します。
            else if (targetPanel.IsSelect)
                entities = selectEntities.GetEntities();

            // ペーパー空間に対しての編集なら、ペーパー空間から要素を検索します。
            else if (IsPaper)
                entities = FindEntities(PaperEntity_Callback);

            // カレントビューに対しての編集なら、カレントビューから要素を検索します。
            else
                entities = FindViewportEntities(CurrentViewport);

            return entities;
        }

        /// <summary>
        /// 指定された文字列に、検索する文字列が存在するか調べます。
        /// <para>検索する文字列が存在するなら、true を返します。</para>
        /// </summary>
        /// <param name="text">書式付きの文字列。</param>
        private bool SearchText(string text)
        {
            // DivStringFormat fills parallel collections; the loop indexes command and parts by
            // the index of strings, so all of them must have the same count.
            StringCollection strings = new StringCollection();
            StringCollection parts;
            StringCollection command = new StringCollection();
            StringCollection underlined;
            StringCollection reserved;

            reserved = new StringCollection();
            underlined = new StringCollection();
            parts = new StringCollection();
            StringConvert.DivStringFormat(text, strings, command, reserved, underlined, parts);

            // 分割した文字列を検索して、検索する文字列が存在すれば、true を返します。
            for (int i = 0; i < strings.Count; i++) {
                // Segments carrying a command are skipped; only plain segments in parts are
                // searched, so the search string is not found inside formatting codes.
                if (String.IsNullOrEmpty(command[i])) {
                    if (parts[i].IndexOf(panel.searchString) >= 0) {
                        GC.KeepAlive(this);
                        return true;
                    }
                }
            }

            // 検索する文字列が存在しないなら、false を返します。
            return false;
        }

        /// <summary>
        /// 指定された文字列を検索します。
        /// 検索された場合は、文字列が検索ピースの集合に登録します。
        /// </summary>
        private void SearchText()
        {
            // A null scope clears any matches and highlight and returns without the not-found
            // warning.
            DbEntities entities = GetEntities();
            if (entities == null) {
                searchedItems.Clear();
                searchedIndex = 0;
                SetRubber();
                return;
            }

            // 検索する文字列を探し、検索ピースの集合に登録します。
            foreach (DbEntity entity in entities.Values) {
                Text text = entity as Text;
                if (text == null) continue;

                // Matches are appended in the order entities.Values yields them; callers clear the
                // list beforehand, so this method only adds.
                if (text.IsModel == !IsPaper) {
                    if (SearchText(text.StringFormat)) {
                        PartsSearchPanel.SearchItem item = SetSearchItem(text);
                        searchedItems.Add(item);
                    }
                }
            }

            // 検索ピースが検索できなかったなら、警告を表示します。
            if (searchedItems.Count <= 0)
                ValleLia.Application.MessageBox.ShowWarning("検索しましたが文字列が見つかりませんでした。", "文字の置換");

            // 検索した文字列ピースからラバーバンドを設定し、図面を再描画します。 
            SetRubber();
        }

        /// <summary>
        /// テキストからパーツ検索ピースを取得します。
        /// </summary>
        private PartsSearchPanel.SearchItem SetSearchItem(Text textEntity)
        {
            // ID is what OnReplaceButton_Clicked uses to fetch the entity again; Name1 holds the
            // plain String rather than StringFormat, and Name1 and Box are the fields refreshed
            // after a replacement.
            PartsSearchPanel.SearchItem item = new PartsSearchPanel.SearchItem();
            item.ID = textEntity.ID;
            item.LayoutID = textEntity.LayoutID;
            item.Name1 = textEntity.String;
            item.BasePoint = textEntity.BasePoint;
            item.BasePoint.Round(0);
            Box box = textEntity.GetBoundingBox();
            item.Box = box;
            GC.KeepAlive(this);
            return item;
        }

        /// <summary>
        /// 指定された書式付き文字列の中にある文字列を、置換します。
        /// </summary>
        /// <param name="text">書式付きの文字列。</param>
        private string ReplaceText(string text)
        {
            int index;
            string before;

            // 書式付きの文字列を分割します。
            StringCollection strings = new StringCollection();
            StringCollection command = new StringCollection();
            StringCollection reserved;
            StringCollection underlined;
            StringCollection parts;

            reserved = new StringCollection();
            underlined = new StringCollection();
            parts = new StringCollection();
            StringConvert.DivStringFormat(text, strings, command, reserved,
                underlined, parts);

            // 分割した文字列に、検索する文字列があるか調べます。
            for (int i = 0; i < strings.Count; i++)
            {
                // 分割した文字列にコマンドがあるなら、次を調べます。
                if (!String.IsNullOrEmpty(command[i])) continue;

                // 分割した文字列に、置換する文字列があるなら、置換して終ります。
                index = parts[i].IndexOf(panel.searchString);
                // Worked example: segment "ABCABC", search "BC", replacement "X": index is 1, "A"
                // + "X" + Substring(3) = "AXABC"; the break stops after this first hit, so other
                // segments stay unchanged.
                if (index >= 0)
                {
                    // 置換する位置で分割して、新しい文字列を書き込みます。
                    before = parts[i].Substring(0, index);
                    before += panel.replaceString;
                    int pos = panel.searchString.Length + index;
                    before += parts[i].Substring(pos);
                    parts[i] = before;
                    break;
                }
            }

            // 文字列を書式付きの文字列にして、呼び出し先に返します。
            string ret = StringConvert.JoinStringFormat(strings, command, reserved,
                underlined, parts);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// 指定された書式付き文字列の中にある文字列を、置換します。
        /// </summary>
        /// <param name="format">書式付きの文字列。</param>
        /// <param name="count">検索して一致した個数。</param>
        private string ReplaceTextAll(string format, ref int count)
        {
            // 書式付きの文字列を分割します。
            StringCollection strings = new StringCollection();
            StringCollection command = new StringCollection();
            StringCollection reserved;
            StringCollection underlined;
            StringCollection parts;

            reserved = new StringCollection();
            underlined = new StringCollection();
            parts = new StringCollection();
            StringConvert.DivStringFormat(format, strings, command, reserved,
                underlined, parts);

            // 分割した文字列から、検索する文字列があるか調べて、置換えます。
            for (int i = 0; i < strings.Count; i++)
            {
                // 分割した文字列にコマンドがあるなら、次を検索します。
                if (!String.IsNullOrEmpty(command[i])) continue;

                // This loop only counts; it steps one character past each hit, so overlapping hits
                // are counted: "AAA" with "AA" finds index 0 and index 1, count += 2.
                int index = 0;
                while (true)
                {
                    int next;
                    // 文字列を検索して、検索する文字列がなかったら、
                    // 置換する処理を終ります。
                    index = parts[i].IndexOf(panel.searchString, index);
                    if (index < 0) break;

                    // 文字列がみつかった個数を引数に加算して、
                    // 次に移る位置を設定します。
                    count++;
                    next = index + 1;

                    // 文字列の最後を検索しているなら、繰り返しを終ります。
                    if (parts[i].Length == next || next < 0) break;
                    index = next;
                }

                // String.Replace then changes every non-overlapping occurrence from left to right,
                // so "AAA" with "AA" → "X" becomes "XA".
                parts[i] = parts[i].Replace(panel.searchString, panel.replaceString);
            }

            // 文字列を書式付きの文字列にして、呼び出し先に返します。
            string ret = StringConvert.JoinStringFormat(strings, command, reserved,
                underlined, parts);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// ラバーバンドを設定します。
        /// </summary>
        private void SetRubber()
        {
            // ラバーバンドを検索して、検索ピースの集合と置き換えます。
            if (searchedItems.Count > 0) {
                // Only the current match is highlighted, wrapped in a one-item array for
                // RubberOfPartsSearch.
                List<PartsSearchPanel.SearchItem> items = new List<PartsSearchPanel.SearchItem>();
                items.Add(searchedItems[searchedIndex]);
                RubberOfPartsSearch rubber = new RubberOfPartsSearch(items.ToArray());
                SetPartsSearchRubberItem(rubber);
            }

            // 検索ピースがないなら、ラバーバンドをクリアします。
            else {
                // With no matches, passing null clears any earlier highlight.
                SetPartsSearchRubberItem(null);
            }

            // ラバーバンドと図面を再表示して、レイアウトを変更します。
            SetRedrawLayout();
            RedrawShading();
        }

        /// <summary>
        /// ペーパー空間の幾何要素であるか調べる処理を行います。
        /// <para>ペーパー空間の幾何要素であるなら true を返します。</para>
        /// </summary>
        private bool PaperEntity_Callback(DbEntity entity)
        {
            // Filter for FindEntities in paper mode: only non-model Text on the current layout
            // passes.
            Text text = entity as Text;
            if (text == null) return false;

            // ペーパー空間の幾何要素ではないなら、false を返します。
            if (text.IsModel) {
                GC.KeepAlive(this);
                return false;
            }

            return (text.LayoutID == CurrentLayoutID);
        }

        #endregion

        #region コマンド状態

        /// <summary>
        /// 選択された要素に対してこのコマンドを実行できるかを設定します。
        /// </summary>
        public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
        {
            // Enabled when nothing is selected, or when at least one selected item is a Text; a
            // selection of only lines, for example, disables the command.
            status.Enabled = false;
            if (selectEntity.Count > 0)
            {
                for (int i = 0; i < selectEntity.Count; i++)
                {
                    if (selectEntity[i].Entity is Text)
                    {
                        status.Enabled = true;
                        break;
                    }
                }
            }
            else
            {
                status.Enabled = true;
            }
        }

        #endregion

        #region メソッド
        public override bool OnInitialize(string[] cmd, String[] args, SelectEntity selectEntity)
        {
            // 編集する幾何要素を取得して、文字列を置換するパネルを追加します。
            this.selectEntities = selectEntity;

            // 編集タイプのパネルを生成して、ボタンのイベント ハンドラを設定し、パネルを
            // ツールに追加します。
            targetPanel = new TextReplaceTargetPanel();
            // The target panel is added before the replace panel.
            AddPanel(targetPanel, 20);
            panel = new TextReplacePanel();
            panel.OnReplaceButton_Clicked += new EventHandler(OnReplaceButton_Clicked);
            panel.OnReplaceAllButton_Clicked += new EventHandler(OnReplaceAllButton_Clicked);
            panel.OnSearchButton_Clicked += new EventHandler(OnSearchButton_Clicked);
            panel.SearchTextBoxChanged += new EventHandler(SearchTextBoxChanged);
            targetPanel.OnRadioButton_Changed += new EventHandler(OnRadioButton_Changed);
            AddPanel(panel, 20);

            // 検索ピースを生成します。
            searchedItems = new List<PartsSearchPanel.SearchItem>();
            searchedIndex = 0;

            // ラジオ ボタンが変更されたことを呼び出して、初期化します。
            OnRadioButton_Changed(null, null);
            // Calling the radio handler here sets the initial operation message for the default
            // scope.
            return true;
        }

        /// <summary>
        /// 文字を置換ツールが開始される時に、一回だけ呼び出されます。
        /// このメソッドをオーバーライドすると、ツールが使われた時の初期設定を記述できます。
        /// </summary>
        public override void OnStart()
        {
            // 選択する要素があるなら、編集タイプのパネルの所を [選択した要素のみ
            // 編集する] を設定します。
            if (selectEntities.Count > 0)
                targetPanel.IsSelect = true;

            // 文字列を置換する幾何要素を設定して、編集タイプに応じてラジオ ボタンの
            // 文字を設定します。
            SelectItem = selectEntities;
            ChangeRadioButtonCurText();
        }

        /// <summary>
        /// 文字を置換ツールが終了する時に、一回だけ呼び出されます。
        /// このメソッドをオーバーライドすると、ツールを終了する時の後処理が記述できます。
        /// </summary>
        public override void OnEnd()
        {
            // 文字列を置換した幾何要素の集合を破棄して、置換ピースを初期化します。
            selectEntities.Clear();
            searchedItems.Clear();
            SetRubber();
        }

        /// <summary>
        /// ユーザがこのコマンドが動作中にモデル空間、ペーパー空間を切り替えた時に呼ばれます。
        /// </summary>
        public override void OnModeChanged()
        {
            // [カレントビューのみ編集する]、[現在のレイアウトのみ編集する] ラジオ ボタンの
            // テキストを設定して、ラジオ ボタンが押された時の処理を行います。
            ChangeRadioButtonCurText();
            // After the label changes the scope is re-evaluated; the selection from the previous
            // space is then dropped together with the matches.
            OnRadioButton_Changed(null, null);

            // 文字列を置換した幾何要素の集合を破棄して、置換ピースを初期化します。
            selectEntities.Clear();
            searchedItems.Clear();
            SetRubber();
        }

        /// <summary>
        /// ユーザーがマウスの左ボタンを押した時に呼び出されます。
        /// </summary>
        public override void OnEnter()
        {
            // ツールを終了させます。
            CommandEnd();
        }

        /// <summary>
        /// ユーザーがマウスの左ボタンを押して、OnEnter メソッドが呼び出される時に呼び出されます。
        /// <para>OnEnter メソッドより前に呼び出されます。</para>
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ユーザーがマウスの右ボタンを押した時に呼び出されます。
        /// </summary>
        public override void OnBack()
        {
            // 置き換えが行われていないなら、ツールを終了させます。
            if (FlushCount > 0) {
                // While flushed changes exist, a right click calls Undo; only when FlushCount is
                // zero does it end the command.
                Undo();
            } else {
                CommandEnd();
            }
        }

        /// <summary>
        /// ユーザーがマウスの右ボタンを押して、OnBack メソッドが呼び出される時に呼び出されます。
        /// <para>OnBack メソッドより前に呼び出されます。</para>
        /// </summary>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 文字置換ツールが起動中にユーザーが幾何要素を選択した時に呼び出されます。
        /// <para>デフォルトでは Command.OnSelectingItem 、文字要素を選択で
        /// きるように実装します。</para>
        /// </summary>
        public override bool OnSelectingEntity(DbEntity entity)
        {
            // 選択された要素が、文字要素であるなら、true。
            if (entity as Text != null) {
                // Only Text entities can be picked while this command runs.
                return true;
            }
            return false;
        }

        /// <summary>
        /// 文字置換ツールが起動中にユーザーが幾何要素を選択した、
        /// または解除した時に呼び出されます。
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            // 文字置換を編集タイプして、[選択した要素を編集する] が押されていないなら、
            // 押すように設定します。
            if (!targetPanel.IsSelect) {
                // Selecting something switches the scope to the selection; emptying the selection
                // does not switch it back.
                if (selectEntities.Count > 0) {
                    targetPanel.IsSelect = true;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンテキストメニューが表示される時にコールされます。
        /// <para>コンテキストメニューを表示する場合は、コンテキストフォームを使用して
        /// 次のようなコードを記述します。</para>
        /// </summary>
        public override void OnShownContextForm(ContextForm contextForm)
        {
            // A new context panel is created each time the menu opens, bound to this command so
            // its buttons call the same handlers as the replace panel.
            TextReplaceContext panel = new TextReplaceContext(this);

            contextForm.Panel = panel;

            GC.KeepAlive(this);
        }
        #endregion
    }
}
