/*
 * Provides the search and replace input panel: two value boxes, buttons that raise events for the
 * owning command, and two newest-first history lists, one of search strings and one of replacement
 * strings. AcquireParameters loads both lists from indexed Parameters keys, and UpdateParameters
 * trims them and writes them back. Each button click raises its event first, then moves the
 * current non-empty text to the front of the matching list through AddHistory. The history buttons
 * open a DropDownFormPinList filled from one list; its Closed callback copies the chosen text back
 * into the box and the pin states back into Keep.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.General
{
    public partial class TextReplacePanel : UserControl, ICommandChildPanel
    {
        /// <summary>
        /// 履歴リストボックスの最大個数
        /// </summary>
        const int HistoryMaxCount = 20;

        /// <summary>
        /// Each key gets the entry index appended, so replace entry 3 is stored under this text
        /// followed by "3"; the TEXT key holds the string and the KEEP key its pin flag.
        /// </summary>
        const string PARAMETER_TEXTBOX_REPLACE_HISTORY_TEXT = "CmdPanel.General.TextBoxReplace.HistoryText";
        const string PARAMETER_TEXTBOX_REPLACE_HISTORY_KEEP = "CmdPanel.General.TextBoxReplace.HistoryKeep";
        const string PARAMETER_TEXTBOX_SEARCH_HISTORY_TEXT = "CmdPanel.General.TextBoxSearch.HistoryText";
        const string PARAMETER_TEXTBOX_SEARCH_HISTORY_KEEP = "CmdPanel.General.TextBoxSearch.HistoryKeep";

        /// <summary>
        /// リンクボックスの一覧
        /// </summary>
        List<TextReplacePanel.TextHistory> searchHistories;
        /// <summary>
        /// Both lists are ordered newest first, with index 0 the most recent text. Between saves
        /// they can hold more than HistoryMaxCount entries, because AddHistory can insert past the
        /// limit when an entry is unpinned.
        /// </summary>
        List<TextReplacePanel.TextHistory> replaceHistories;

        /// <summary>
        /// Reads and writes go straight to the text boxes, so the panel keeps no separate copy of
        /// either string.
        /// </summary>
        public string searchString { get => this.textBoxSearch.Text;set => this.textBoxSearch.Text = value; }
        public string replaceString { get => this.textBoxReplace.Text;set => this.textBoxReplace.Text = value; }

        public TextReplacePanel()
        {
            // If setup fails, the partly built control is disposed and the exception is rethrown
            // to the caller.
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                Text = "文字の置換";
                replaceHistories = new List<TextReplacePanel.TextHistory>();
                searchHistories = new List<TextReplacePanel.TextHistory>();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public virtual void AcquireParameters()
        {
            // Indices 0 to 19 are read for both lists. A missing text (null) is skipped, so a gap
            // in the stored indices moves later entries up instead of leaving an empty slot. A
            // missing keep flag reads as false.
            for (int i = 0; i < HistoryMaxCount; i++)
            {
                string history1 = Parameters.GetString(PARAMETER_TEXTBOX_REPLACE_HISTORY_TEXT + i, null);
                bool keep1 = Parameters.GetBoolean(PARAMETER_TEXTBOX_REPLACE_HISTORY_KEEP + i, false);
                string history0 = Parameters.GetString(PARAMETER_TEXTBOX_SEARCH_HISTORY_TEXT + i, null);
                bool keep0 = Parameters.GetBoolean(PARAMETER_TEXTBOX_SEARCH_HISTORY_KEEP + i, false);
                //nullの処理を行わないと参照例外が出る。
                if (history1 != null)
                {
                    this.replaceHistories.Add(new TextReplacePanel.TextHistory(history1, keep1));
                }
                if (history0 != null)
                {
                    this.searchHistories.Add(new TextReplacePanel.TextHistory(history0, keep0));
                }
            }
        }

        public virtual void UpdateParameters()
        {
            // Trims the list to HistoryMaxCount before saving. Each pass removes the last unpinned
            // entry at index 1 or later, so the newest entry at index 0 is never picked here.
            // Example: 22 entries with only indices 5 and 9 unpinned removes 9, then 5, leaving
            // 20. If no unpinned entry remains from index 1 on, everything from index 20 onward is
            // dropped at once, pinned or not.
            if (this.replaceHistories.Count > HistoryMaxCount)
            {
                while (this.replaceHistories.Count > HistoryMaxCount)
                {
                    bool removed = false;
                    for (int j = this.replaceHistories.Count - 1; j > 0; j--)
                    {
                        if (!this.replaceHistories[j].Keep)
                        {
                            this.replaceHistories.RemoveAt(j);
                            removed = true;
                            break;
                        }
                    }
                    if (!removed)
                    {
                        int count1 = this.replaceHistories.Count - HistoryMaxCount;
                        this.replaceHistories.RemoveRange(HistoryMaxCount, count1);
                    }
                }
            }
            // Writes the text and pin flag of each entry by index; the break stops after index 19
            // even if the list is longer.
            for (int i = 0; i < this.replaceHistories.Count; i++)
            {
                string history1 = this.replaceHistories[i].Text;
                Parameters.set_String(PARAMETER_TEXTBOX_REPLACE_HISTORY_TEXT + i, history1);
                bool keep1 = this.replaceHistories[i].Keep;
                Parameters.set_Boolean(PARAMETER_TEXTBOX_REPLACE_HISTORY_KEEP + i, keep1);
                if (i + 1 >= HistoryMaxCount)
                {
                    break;
                }
            }
            // Applies the same trimming and saving to the search list, using its own keys.
            if (this.searchHistories.Count > HistoryMaxCount)
            {
                while (this.searchHistories.Count > HistoryMaxCount)
                {
                    bool removed = false;
                    for (int j = this.searchHistories.Count - 1; j > 0; j--)
                    {
                        if (!this.searchHistories[j].Keep)
                        {
                            this.searchHistories.RemoveAt(j);
                            removed = true;
                            break;
                        }
                    }
                    if (!removed)
                    {
                        int count1 = this.searchHistories.Count - HistoryMaxCount;
                        this.searchHistories.RemoveRange(HistoryMaxCount, count1);
                    }
                }
            }
            for (int i = 0; i < this.searchHistories.Count; i++)
            {
                string history0 = this.searchHistories[i].Text;
                Parameters.set_String(PARAMETER_TEXTBOX_SEARCH_HISTORY_TEXT + i, history0);
                bool keep0 = this.searchHistories[i].Keep;
                Parameters.set_Boolean(PARAMETER_TEXTBOX_SEARCH_HISTORY_KEEP + i, keep0);
                if (i + 1 >= HistoryMaxCount)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// One history entry: the text shown in the drop-down and whether it is pinned (Keep).
        /// Pinned entries survive trimming in UpdateParameters, except when every candidate is
        /// pinned. A list full of pinned entries makes AddHistory refuse new text.
        /// </summary>
        public class TextHistory
        {
            /// <summary>
            /// リンクボックスの値
            /// </summary>
            public string Text;
            /// <summary>
            /// 残すかどうか
            /// </summary>
            public bool Keep;

            /// <summary>
            /// 履歴設定を初期化
            /// </summary>
            /// <param name="text">リンクボックスの構成文字列</param>
            /// <param name="keep">残すかどうか</param>
            public TextHistory(string text, bool keep)
            {
                this.Text = text;
                this.Keep = keep;
            }
            public TextHistory()
            {

            }
        }

        /// <summary>
        /// Every event starts with an empty delegate, so raising it with no subscribers does not
        /// throw.
        /// </summary>
        public event EventHandler TextLinkBoxChanged = delegate { };

        /// <summary>
        /// The button events are raised with null sender and args, before the clicked texts are
        /// added to history.
        /// </summary>
        public event EventHandler OnReplaceButton_Clicked = delegate { };

        public event EventHandler OnReplaceAllButton_Clicked = delegate { };

        public event EventHandler OnSearchButton_Clicked = delegate { };

        /// <summary>
        /// Relays the search box's ValueChanged with the original sender and args.
        /// </summary>
        public event EventHandler SearchTextBoxChanged = delegate { };


        /// <summary>
        /// DropDownFormPinListの値が確定したときに呼ばれるイベント 検索
        /// </summary>
        /// <param name="text">編集した値</param>
        /// <param name="checkes">チェック配列</param>
        public void DropDownSearchClosed(string text, List<bool> checkes)
        {
            // A null or empty text leaves the search box unchanged, so closing the drop-down
            // without a choice keeps what was typed.
            if (!string.IsNullOrEmpty(text))
            {
                this.searchString = text;
            }
            // Copies pin states by position: flag i goes to entry i, stopping at the shorter of
            // the two lists. Example: 3 entries and 2 flags update entries 0 and 1 and leave entry
            // 2 as it was.
            if (0 < checkes.Count)
            {
                for (int i = 0; i < searchHistories.Count; ++i)
                {
                    searchHistories[i].Keep = checkes[i];
                    if (i + 1 >= checkes.Count)
                    {
                        break;
                    }
                }
            }
            // Raised whether or not anything changed.
            TextLinkBoxChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// checkboxの値が確定したときに呼ばれるイベント 置換
        /// </summary>
        /// <param name="text">checkboxで確定した値</param>
        public void DropDownReplaceClosed(string text, List<bool> checkes)
        {
            // Follows the same rules as DropDownSearchClosed, applied to the replace box and the
            // replace list.
            if (!string.IsNullOrEmpty(text))
            {
                this.replaceString = text;
            }
            if (0 < checkes.Count)
            {
                for (int i = 0; i < this.replaceHistories.Count; ++i)
                {
                    this.replaceHistories[i].Keep = checkes[i];
                    if (i + 1 >= checkes.Count)
                    {
                        break;
                    }
                }
            }
            TextLinkBoxChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// 履歴に追加する処理
        /// </summary>
        /// <param name="isSearch">検索か置換か</param>
        public void AddHistory(List<TextReplacePanel.TextHistory> histories, bool isSearch)
        {
            // A new entry starts unpinned. If the same text is already in the list, its pin flag
            // is carried over.
            bool keep = false;
            string text;
            if (isSearch)
            {
                text = this.searchString;
            }
            else
            {
                text = this.replaceString;
            }
            // When the list is full, the text is accepted only if some entry is unpinned or
            // already equals the text. Otherwise an error message is shown and nothing is added.
            // The list is not trimmed here, so an accepted add can bring it to 21 entries or more
            // until UpdateParameters runs.
            if (histories.Count >= HistoryMaxCount)
            {
                bool hasSpace = false;
                var m = 0;
                if (0 < histories.Count)
                {
                    do
                    {
                        if (histories[m].Keep == false || histories[m].Text == text)
                        {
                            hasSpace = true;
                            break;
                        }
                        m++;

                    } while (m < histories.Count);
                }

                if (!hasSpace)
                {
                    if (isSearch)
                    {
                        ValleLia.Application.Message.Error("検索する文字列の履歴に空きがありません。これ以上履歴に追加できません。");
                    }
                    else
                    {
                        ValleLia.Application.Message.Error("置換する文字列の履歴に空きがありません。これ以上履歴に追加できません。");
                    }

                    return;
                }
            }
            // Moves a matching entry to the front instead of adding a duplicate. Example: ["a",
            // "b", "c"] with text "b" removes index 1 and inserts "b" at 0, giving ["b", "a",
            // "c"]. A match already at index 0 returns with no change.
            var i = 0;
            if (0 < histories.Count)
            {
                do
                {
                    if (histories[i].Text == text)
                    {
                        if (i == 0)
                        {
                            return;
                        }
                        keep = histories[i].Keep;
                        histories.RemoveAt(i);
                        break;
                    }
                } while (++i < histories.Count);
            }

            histories.Insert(0, new TextReplacePanel.TextHistory(text, keep));
            // Callers pass the field itself, so this assigns the same list object back to it.
            if (isSearch)
            {
                this.searchHistories = histories;
            }
            else
            {
                this.replaceHistories = histories;
            }
        }


        private void buttonReplace_Click(object sender, System.EventArgs e)
        {
            // The event is raised before the history update, so handlers see the box texts but not
            // yet the updated lists. Empty texts are never added.
            this.OnReplaceButton_Clicked(null, null);
            if (!string.IsNullOrEmpty(this.searchString))
            {
                this.AddHistory(this.searchHistories, true);
            }
            if (!string.IsNullOrEmpty(this.replaceString))
            {
                this.AddHistory(this.replaceHistories, false);
            }
        }

        private void buttonAllReplace_Click(object sender, System.EventArgs e)
        {
            this.OnReplaceAllButton_Clicked(null, null);
            if (!string.IsNullOrEmpty(this.searchString))
            {
                this.AddHistory(this.searchHistories, true);
            }
            if (!string.IsNullOrEmpty(this.replaceString))
            {
                this.AddHistory(this.replaceHistories, false);
            }
        }



        private void buttonSearch_Click(object sender, System.EventArgs e)
        {
            this.OnSearchButton_Clicked(null, null);
            if (!string.IsNullOrEmpty(this.searchString))
            {
                this.AddHistory(this.searchHistories, true);
            }
        }

        private void buttonSearchHistory_Click(object sender, System.EventArgs e)
        {
            //検索文字列のコンボボックスをクリックした時の処理
            DropDownFormPinList dropDownFormPinList = new DropDownFormPinList();
            dropDownFormPinList.StartPosition = FormStartPosition.Manual;
            // Places the drop-down just below the search box. The box's panel location is
            // converted to screen coordinates, moved right by the X offset from BoxBounds and
            // moved down by the control height.
            Point point = this.textBoxSearch.Location;
            // Converts the text box position from panel coordinates into screen coordinates.
            point = this.PointToScreen(point);
            Rectangle enableRect = textBoxSearch.BoxBounds;
            point.X = enableRect.X + point.X;
            point.Y = this.textBoxSearch.Size.Height + point.Y;
            dropDownFormPinList.Location = point;
            // When the drop-down closes, DropDownSearchClosed receives the chosen text and the
            // final pin states.
            dropDownFormPinList.Closed = dropDownFormPinList.Closed + new DropDownFormPinList.TextHistoryCloseEventHandler(DropDownSearchClosed);
            foreach (var history1 in this.searchHistories)
            {
                // Items are added in list order, so each check flag's position matches the history
                // index that DropDownSearchClosed writes it to.
                dropDownFormPinList.AddItem(history1.Text, history1.Keep);
            }
            dropDownFormPinList.Show(ValleLia.Application.MainForm);
        }

        private void buttonReplaceHistory_Click(object sender, System.EventArgs e)
        {
            //置換する文字列のコンボボックスをクリックした時の処理
            DropDownFormPinList dropDownFormPinList = new DropDownFormPinList();
            // Uses the same layout and flow as the search drop-down, but is filled from the
            // replace list and answered by DropDownReplaceClosed.
            dropDownFormPinList.StartPosition = FormStartPosition.Manual;
            Point point = this.textBoxReplace.Location;
            point = this.PointToScreen(point);
            Rectangle enableRect = textBoxSearch.BoxBounds;
            point.X = enableRect.X + point.X;
            point.Y = this.textBoxReplace.Size.Height + point.Y;
            dropDownFormPinList.Location = point;
            dropDownFormPinList.Closed = dropDownFormPinList.Closed + new DropDownFormPinList.TextHistoryCloseEventHandler(DropDownReplaceClosed);
            foreach (var history0 in this.replaceHistories)
            {
                dropDownFormPinList.AddItem(history0.Text, history0.Keep);
            }
            dropDownFormPinList.Show(ValleLia.Application.MainForm);
        }



        private void textBoxSearch_ValueChanged(object sender, EventArgs e)
        {
            SearchTextBoxChanged(sender, e);
        }
    }
}
