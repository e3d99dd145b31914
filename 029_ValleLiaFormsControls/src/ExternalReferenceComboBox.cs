/*
 * Implements a combo-style value box whose choices are items identified by a numeric ID, each with
 * a name and group, plus an optional extra "一覧" entry that is represented by a sentinel ID.
 * Callers fill the list through SetItems or AddItem, and choose the current item through
 * SelectedExternalID. The list order drives the next/previous keyboard navigation, the drop-down
 * contents and the lookup that draws the selected item's text. Every change of selection that goes
 * through the setter, the drop-down or navigation raises SelectedChanged and repaints. ClearItems
 * resets the selection to 0 silently.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;
using ValleLia.Tools;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// 選択肢の一覧を表示するコンボボックスコントロールです。
    /// </summary>
    [global::System.ComponentModel.Designer(typeof(ExternalReferenceComboBoxDesigner))]
    public class ExternalReferenceComboBox : ValueBox
    {
        /// <summary>
        /// Sentinel ID that stands for the "一覧" entry rather than a real item; selection,
        /// navigation and drawing compare against it.
        /// </summary>
        private static uint AllExternalID = 0x80000000;

        /// <summary>
        /// One list entry as it was added; lookups match ExternalID against the selection, and the
        /// first matching entry in list order wins.
        /// </summary>
        private class Item
        {
            public uint ExternalID;
            public string GroupName;
            public string Name;
        }

        /// <summary>
        /// Insertion order defines the drop-down order and the step order of OnNextItem and
        /// OnPrevItem.
        /// </summary>
        private List<Item> externalReferenceItems = null;

        private bool showAllExternal = false;

        /// <summary>
        /// Stays 0 after construction and after ClearItems; otherwise it holds an ID validated by
        /// the SelectedExternalID setter or reached through navigation.
        /// </summary>
        private uint selectedExternalID = 0;

        /// <summary>
        /// 既定値を持つコンストラクタです。
        /// </summary>
        public ExternalReferenceComboBox()
            : base()
        {
            this.Style = ValueBoxStyle.ListComboBox;
            this.externalReferenceItems = new List<Item>();
            this.showAllExternal = false;
            this.selectedExternalID = 0;
        }

        /// <summary>
        /// 選択が変更された時に発生します。
        /// </summary>
        [global::System.ComponentModel.Category("4.値"),
        global::System.ComponentModel.Description("選択が変更された時に発生します。"),
        global::System.ComponentModel.Browsable(true)]
        public event EventHandler SelectedChanged;

        /// <summary>
        /// 一覧の項目を表示/非表示を設定します。
        /// </summary>
        [global::System.ComponentModel.Browsable(true),
        global::System.ComponentModel.Category("2.スタイル"),
        global::System.ComponentModel.DefaultValue(false),
        global::System.ComponentModel.Description("一覧の項目を表示/非表示を設定します。")]
        public bool ShowAllExternal
        {
            get
            {
                return this.showAllExternal;
            }
            set
            {
                this.showAllExternal = value;
            }
        }


        /// <summary>
        /// 選択している項目の ID を取得または設定します。
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        public uint SelectedExternalID
        {
            get
            {
                return this.selectedExternalID;
            }
            set
            {
                // A value equal to the current selection returns at once, so it is never
                // re-validated even if it is no longer in the list.
                if (value != this.selectedExternalID)
                {
                    uint id = 0;
                    if ((this.showAllExternal) && (value == AllExternalID))
                    {
                        id = AllExternalID;
                    }
                    else
                    {
                        if (this.externalReferenceItems.Count >= 1)
                        {
                            // An unknown ID falls back to the "一覧" entry or to the first item. For
                            // example, with items 5 and 7, ShowAllExternal false and value 9, id
                            // becomes 5; if 5 was already selected, no event fires.
                            id = (this.showAllExternal) ? AllExternalID :
                                 this.externalReferenceItems[0].ExternalID;
                            foreach (Item item in this.externalReferenceItems)
                            {
                                if (item.ExternalID == value)
                                {
                                    id = value;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // With an empty list, the only possible results are the sentinel (when
                            // ShowAllExternal is true) or 0.
                            id = (this.showAllExternal) ? AllExternalID : 0;
                        }
                    }
                    // The event and repaint happen only when validation produced a different ID,
                    // not merely a different requested value.
                    if (this.selectedExternalID != id)
                    {
                        this.selectedExternalID = id;
                        this.OnSelectedChanged(EventArgs.Empty);
                        this.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// 選択した項目が一覧の場合は true を返します。
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        public bool SelectedAllExternal
        {
            get
            {
                return (this.SelectedExternalID == AllExternalID);
            }
            set
            {
                // The assigned bool is ignored and the sentinel is always requested. Because this
                // goes through the SelectedExternalID setter, without ShowAllExternal it resolves
                // to the first item, or to 0 when the list is empty.
                this.SelectedExternalID = AllExternalID;
            }

        }


        public void SetItems(ValleLia.Tools.ExternalReferenceSetting externalReferenceSetting, bool enableOnly)
        {
            IEnumerator enumerator = externalReferenceSetting.GetEnumerator();
            // The loop is written out by hand, so the enumerator is disposed in finally when it
            // implements IDisposable, the same way foreach would dispose it.
            try
            {
                while (enumerator.MoveNext())
                {
                    ValleLia.Tools.ExternalReferenceSetting.Item item =
                        (ValleLia.Tools.ExternalReferenceSetting.Item)enumerator.Current;
                    // When enableOnly is true, disabled entries are skipped. Items are appended to
                    // the existing list and the current selection is not revalidated.
                    if (enableOnly && !item.Enabled)
                    {
                        continue;
                    }
                    this.AddItem(item);
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        public void SetItems(ValleLia.Tools.ExternalReferenceSetting externalReferenceSetting)
        {
            // The short overload always passes enableOnly as true, so only enabled entries are
            // added.
            this.SetItems(externalReferenceSetting,true);
        }

        public void AddItem(uint id, string groupName, string name)
        {
            // An empty or null group is replaced by a fixed label, so every stored item has a
            // non-empty GroupName.
            if (string.IsNullOrEmpty(groupName))
            {
                groupName = "グループ未設定";
            }
            Item item = new Item();
            item.ExternalID = id;
            item.GroupName = groupName;
            item.Name = name;
            // Duplicates are not checked; for a repeated ID, the setter and OnNextItem find the
            // first copy, while OnPrevItem finds the last.
            this.externalReferenceItems.Add(item);
        }

        public void AddItem(ValleLia.Tools.ExternalReferenceSetting.Item externalReferenceItem)
        {
            this.AddItem(externalReferenceItem.ID,
                         externalReferenceItem.GroupName,
                         externalReferenceItem.Name);
        }

        /// <summary>
        /// 一覧から項目を削除します。
        /// </summary>
        public void ClearItems()
        {
            this.externalReferenceItems.Clear();
            // The field is assigned directly, so no SelectedChanged is raised and no repaint is
            // requested here.
            this.selectedExternalID = 0;
        }

        #region 関数

        /// <summary>
        /// ドロップダウンボタンがクリックされると発生します。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDropDown(EventArgs e)
        {
            // A new form is built on each drop-down, copying the items in list order so it shows
            // the same choices and order as navigation.
            DropDownFormExternalReference form = new DropDownFormExternalReference(this.showAllExternal);

            foreach (Item item in this.externalReferenceItems)
            {
                form.AddItem(item.ExternalID, item.GroupName, item.Name);
            }

            form.SelectedExternalID = this.selectedExternalID;
            form.ExpandAll();

            Rectangle area = this.BoxBounds;
            Rectangle location = this.RectangleToScreen(area);
            // The box bounds are converted to screen coordinates because the form is a separate
            // top-level window positioned next to the control.
            form.CalcBounds(location);
            // The user's choice returns through DropDown_Selected, which passes it to the
            // validating SelectedExternalID setter.
            form.Selected += new DropDownFormExternalReferenceSelectedEventHandler(this.DropDown_Selected);
            form.Show(this);
        }

        /// <summary>
        /// 次の項目に選択を移動します。
        /// </summary>
        protected override void OnNextItem(EventArgs e)
        {
            if (this.selectedExternalID == AllExternalID)
            {
                if (this.externalReferenceItems.Count >= 1)
                {
                    // From the "一覧" entry, Next moves to the first item; with an empty list
                    // nothing changes.
                    this.selectedExternalID = this.externalReferenceItems[0].ExternalID;
                    this.OnSelectedChanged(EventArgs.Empty);
                    this.Invalidate();
                }
            }
            else
            {
                // The scan stops before the last index, so the last item has no successor and the
                // selection stays put. For IDs 5, 7, 9 with 9 selected, num is 2, indexes 0 and 1
                // do not match, and nothing happens; an ID not in the list also leaves the
                // selection unchanged.
                int num = this.externalReferenceItems.Count - 1;
                for (int index = 0; index < num; index++)
                {
                    if (this.externalReferenceItems[index].ExternalID == this.selectedExternalID)
                    {
                        this.selectedExternalID = this.externalReferenceItems[index + 1].ExternalID;
                        this.OnSelectedChanged(EventArgs.Empty);
                        this.Invalidate();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 前の項目に選択を移動します。
        /// </summary>
        protected override void OnPrevItem(EventArgs e)
        {
            // The scan runs backward, so the last copy of a duplicated ID is the one that moves.
            // When the sentinel is selected, no item matches and Prev does nothing.
            for (int index = this.externalReferenceItems.Count - 1; index >= 0; index--)
            {
                if (this.externalReferenceItems[index].ExternalID == this.selectedExternalID)
                {
                    if (index != 0)
                    {
                        this.selectedExternalID = this.externalReferenceItems[index - 1].ExternalID;
                        this.OnSelectedChanged(EventArgs.Empty);
                        this.Invalidate();
                    }
                    else if (this.showAllExternal)
                    {
                        this.selectedExternalID = AllExternalID;
                        this.OnSelectedChanged(EventArgs.Empty);
                        this.Invalidate();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// 項目を描画します。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            ControlPaint.FillRectangle(e.Graphics, e.Bounds, e.BackColor);
            String name = "";
            // When the sentinel is selected and ShowAllExternal is false, name stays empty and a
            // blank box is drawn.
            if (this.selectedExternalID == AllExternalID)
            {
                if (this.showAllExternal)
                {
                    name = "一覧";
                }
            }
            else
            {
                foreach (Item item in this.externalReferenceItems)
                {
                    if (item.ExternalID != this.selectedExternalID)
                    {
                        continue;
                    }
                    if (!string.IsNullOrEmpty(item.GroupName))
                    {
                        string head;
                        string tail;
                        head = item.GroupName;
                        tail = ")";
                        // The text is formatted as the name followed by the group in parentheses,
                        // for example Name "A" and group "G" give "A (G)".
                        name = item.Name + " (" + head + tail;
                    }
                    else
                    {
                        name = item.Name;
                    }
                    break;
                }
            }

            ControlPaint.DrawTextItem(
                e.Graphics, name, e.Font, e.Bounds, e.ForeColor);
            if ((e.State & DrawItemState.Focus) != 0)
            {
                e.DrawFocusRectangle();
            }
            if (this.ShowToolTipWhenOverflow)
            {
                // The width is measured with the control's Font and compared against the item
                // bounds; the tooltip is set only when the text is wider, and cleared otherwise.
                Size size = ControlPaint.MeasureTextItem(name, this.Font);
                if (size.Width > e.Bounds.Width)
                {
                    this.SetToolTipText(name);
                }
                else
                {
                    this.SetToolTipText(null);
                }
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// 選択が変更された時に発生します。
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnSelectedChanged(EventArgs e)
        {
            // The null-conditional call makes this a no-op when nothing is subscribed.
            this.SelectedChanged?.Invoke(this, e);
        }

        #endregion
        #region Event Handlers

        private void DropDown_Selected(object sender, uint id)
        {
            // Going through the property means an ID from the drop-down gets the same validation
            // and fallback, and raises the event only on a real change.
            this.SelectedExternalID = id;
        }

        #endregion
    }
}
