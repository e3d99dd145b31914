/*
 * Implements a flat drop-down selector built on FlatButton. It keeps either a text list with
 * parallel image keys or a separate list of row/column button items, and selects from it by a
 * single index. The button-item list is read only when it exists and DropDownStyle is Button;
 * every other case reads the text list. Clicking the button opens a list-box form, a context menu
 * or a button-grid form, depending on DropDownStyle, and each path feeds the chosen index back
 * into Selected. The button face comes from GetButtonText and GetButtonImage, which read the same
 * index and fall back to the no-selection text and image key.
 */
using static ValleLia.Application;
using ValleLia.Math;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// Hides from the designer's property list the inherited FlatButton settings that this control
    /// fixes or replaces, and the collections and selection values that are set in code.
    /// </summary>
    public class FlatComboBoxDesigner:FlatButtonDesigner
    {
        protected override void PostFilterProperties(IDictionary properties)
        {
            // Base filtering runs first, so these removals apply on top of whatever the base
            // designer already dropped.
            base.PostFilterProperties(properties);
            properties.Remove("IconColor");
            // The drop-down button settings are assigned in the FlatComboBox constructor.
            properties.Remove("DropDownButton");
            properties.Remove("DropDownButtonFlatStyle");
            properties.Remove("DropDownMarkAlignmentBottom");
            properties.Remove("ShowText");
            properties.Remove("ButtonText");
            properties.Remove("ShowDisableChecked");
            properties.Remove("ShowDisableChecked");
            properties.Remove("DropDownButton");
            properties.Remove("Checked");
            properties.Remove("CheckOnClick");
            properties.Remove("ShowDisableChecked");
            // Items and selection are hidden here; ItemArray, ItemImageKeyArray and Selected stay
            // browsable as the design-time way to set them.
            properties.Remove("Items");
            properties.Remove("ItemImageKeys");
            properties.Remove("SelectedItem");
            properties.Remove("SelectedText");
        }
    }
    [Designer(typeof(FlatComboBoxDesigner))]
    public class FlatComboBox : FlatButton
    {
        #region メンバ
        /// <summary>
        /// An item equal to this text becomes a separator line in the Menu and LargeMenu
        /// drop-downs, but it still takes up an index in the item list.
        /// </summary>
        public const string Separator = "<Separator>";
        /// <summary>
        /// Row/column button items. Null means none have been added. Selection, text, image and
        /// IndexOf read this list instead of items only while it is non-null and DropDownStyle is
        /// Button.
        /// </summary>
        private List<DropDownFormFlatButtonList.Item> buttonItems;
        /// <summary>
        /// Item texts. In every case other than active button items, an index into this collection
        /// is the selection index.
        /// </summary>
        private StringCollection items = null;
        /// <summary>
        /// Image keys that line up with items by index. The collection may be shorter than items;
        /// the items past its end then have no image.
        /// </summary>
        private StringCollection itemImageKeys = null;
        /// <summary>
        /// -1 means nothing is selected. Nothing checks the range, so every reader treats an
        /// out-of-range value as no selection.
        /// </summary>
        private int selected = -1;
        private DropDownStyleFlags dropDownStyle = DropDownStyleFlags.ListBox;
        /// <summary>
        /// Passed to the button-grid form only when that form is built from items, not from button
        /// items.
        /// </summary>
        private int buttonBreakCount = 0;
        /// <summary>
        /// Width handed to the button-grid form before it is filled.
        /// </summary>
        private int itemWidth = 60;
        /// <summary>
        /// When false, menus hide both the check margin and the image margin, and menu items get
        /// neither an image nor a check mark.
        /// </summary>
        private bool showCheckMarginFlag = true;
        private string noSelectedText = "";
        private string noSelectedImageKey = "";
        private bool hideSelectedText = false;
        #endregion
        #region イベント
        /// <summary>
        /// Raised by the Selected setter whenever the index really changes, whether it is set in
        /// code, from a drop-down form or from a menu click.
        /// </summary>
        [Category("2.値")]
        [Description("選択の変更")]
        public event EventHandler SelectedChanged;
        /// <summary>
        /// Raised after a choice in the list-box form or the button-grid form has been applied to
        /// Selected; menu clicks do not raise it.
        /// </summary>
        [Category("2.値")]
        [Description("ドロップダウンで選択を選択")]
        public event EventHandler DropDownSelected;
        #endregion
        /// <summary>
        /// Turns on the drop-down button in its non-flat look. If setup throws, the partly built
        /// control is disposed and the exception is rethrown.
        /// </summary>
        public FlatComboBox() : base()
        {
            try
            {
                this.items = new StringCollection();
                this.itemImageKeys = new StringCollection();
                this.DropDownButton = true;
                this.DropDownButtonFlatStyle = false;
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }
        /// <summary>
        /// 項目一覧を取得します。
        /// </summary>
        public StringCollection Items
        {
            // Returns the live collection, so edits made through it change the items without
            // calling Invalidate.
            get { return (StringCollection)this.items; }
        }
        /// <summary>
        /// 項目のイメージキー一覧を取得します。
        /// </summary>
        public StringCollection ItemImageKeys
        {
            get { return (StringCollection)this.itemImageKeys; }
        }
        /// <summary>
        /// 項目の配列を取得または設定する。
        /// </summary>
        [Browsable(true)]
        [Description("アイテムの配列")]
        [Localizable(true)]
        [Category("6.アイテム")]
        public string[] ItemArray
        {
            // Returns a copy; changing the array does not change the items.
            get
            {
                string[] items = new string[this.items.Count];
                this.items.CopyTo(items, 0);
                return items;
            }
            set
            {
                // Replaces all items but leaves the selection index unchanged. The old index may
                // then point at a different item, or past the end, where it reads as no selection.
                this.items.Clear();
                this.items.AddRange(value);
                this.Invalidate();
            }
        }
        /// <summary>
        /// 項目のイメージキーの配列を取得または設定する
        /// </summary>
        [Browsable(true)]
        [Description("アイテムのイメージキーの配列")]
        [Category("6.アイテム")]
        public string[] ItemImageKeyArray
        {
            get
            {
                // Returns a copy, in the same way as ItemArray.
                string[] items = new string[this.itemImageKeys.Count];
                this.itemImageKeys.CopyTo(items, 0);
                return items;
            }
            set
            {
                // Keys are replaced independently of items; nothing here keeps the two counts
                // equal.
                this.itemImageKeys.Clear();
                this.itemImageKeys.AddRange(value);
                this.Invalidate();
            }
        }
        /// <summary>
        /// 選択中のインデックスを取得または設定する
        /// </summary>
        [Browsable(true)]
        [Description("インデックス")]
        [DefaultValue(-1)]
        [Category("6.アイテム")]
        public int Selected
        {
            get
            {
                return this.selected;
            }
            set
            {
                // Only a real change repaints and raises SelectedChanged; setting the same index
                // again does nothing. Example: with 3 items, setting 5 is stored and fires the
                // event, and readers then show the no-selection text.
                if (this.selected != value)
                {
                    this.selected = value;
                    this.Invalidate();
                    OnSelectedChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// ドロップダウンスタイルを取得または設定する
        /// </summary>
        [DefaultValue(DropDownStyleFlags.ListBox)]
        [Browsable(true)]
        [Description("ドロップダウンスタイル")]
        [Category("2.スタイル")]
        public DropDownStyleFlags DropDownStyle
        {
            get
            {
                return dropDownStyle;
            }
            set
            {
                // Read only when the button is clicked, so a change takes effect at the next
                // drop-down.
                this.dropDownStyle = value;
            }
        }
        /// <summary>
        /// チェックマージンの表示フラグを取得または設定する
        /// </summary>
        [DefaultValue(true)]
        [Browsable(true)]
        [Description("チェックマージンの表示")]
        [Category("2.スタイル")]
        public bool ShowCheckMarginFlag
        {
            get
            {
                return showCheckMarginFlag;
            }
            set
            {
                this.showCheckMarginFlag = value;
            }
        }
        /// <summary>
        /// ボタンの横方向移場合の数を取得または設定する
        /// </summary>
        [DefaultValue(0)]
        [Browsable(true)]
        [Description("ボタンの横方向の数")]
        [Category("6.アイテム")]
        public int ButtonBreakCount
        {
            get
            {
                return buttonBreakCount;
            }
            set
            {
                this.buttonBreakCount = value;
            }
        }
        /// <summary>
        /// ボタンアイテムの幅を取得または設定する
        /// </summary>
        [DefaultValue(0)]
        [Browsable(true)]
        [Description("アイテムの幅")]
        [Category("6.アイテム")]
        public int ItemWidth
        {
            get
            {
                return itemWidth;
            }
            set
            {
                itemWidth = value;
            }
        }
        /// <summary>
        /// 非選択時のテキストを取得または設定する
        /// </summary>
        [DefaultValue("")]
        [Browsable(true)]
        [Description("非選択時のテキスト")]
        [Category("6.アイテム")]
        public string NoSelectedText
        {
            get
            {
                return this.noSelectedText;
            }
            set
            {
                // Repaints because this text is shown whenever the index is out of range.
                this.noSelectedText = value;
                Invalidate();
            }
        }
        [Browsable(true)]
        [Description("非選択時のイメージキー")]
        [DefaultValue("")]
        [Category("6.アイテム")]
        public string NoSelectedImageKey
        {
            get
            {
                return noSelectedImageKey;
            }
            set
            {
                // Repaints because this key supplies the face image whenever the index is out of
                // range.
                noSelectedImageKey = value;
                Invalidate();
            }
        }
        [DefaultValue(false)]
        [Browsable(true)]
        [Description("選択中のテキストの表示非表示")]
        [Category("3.テキスト")]
        public bool HideSelectedText
        {
            get
            {
                return this.hideSelectedText;
            }
            set
            {
                hideSelectedText = value;
                Invalidate();
            }
        }
        /// <summary>
        /// 選択中のテキストを戻すまたは設定する
        /// </summary>
        public string SelectedItem
        {
            get
            {
                string value;
                // Unlike GetButtonText, an out-of-range index gives an empty string here rather
                // than NoSelectedText.
                if (buttonItems != null && DropDownStyle == DropDownStyleFlags.Button)
                {
                    if (selected >= 0 && selected < buttonItems.Count)
                    {
                        value = buttonItems[selected].Text;
                    }
                    else
                    {
                        value = string.Empty;
                    }
                }
                else if (this.selected >= 0 && selected < this.items.Count)
                {
                    value = this.items[selected];
                }
                else
                {
                    value = string.Empty;
                }
                return value;
            }
            set
            {
                // An unknown text gives -1, which clears the selection and raises SelectedChanged
                // if something was selected before.
                Selected = IndexOf(value);
            }
        }
        /// <summary>
        /// 選択中のテキストを戻すまたは設定する
        /// </summary>
        public string SelectedText
        {
            get
            {
                return SelectedItem;
            }
            set
            {
                // Same lookup as the SelectedItem setter, but it writes the field directly, so
                // SelectedChanged is not raised.
                int index = IndexOf(value);
                if (index != this.selected)
                {
                    this.selected = index;
                    Invalidate();
                }
            }
        }
        #region ボタンアイテム
        /// <summary>
        /// ボタン項目を追加する
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="column">列</param>
        /// <param name="text">テキスト</param>
        /// <param name="imageKey">イメージキー</param>
        public void AddButtonItem(int row,int column, string text, string imageKey)
        {
            // The list is created on first use and items are appended, so the order of calls sets
            // each item's index.
            if (buttonItems == null)
            {
                buttonItems = new List<DropDownFormFlatButtonList.Item>();
            }
            DropDownFormFlatButtonList.Item item = new DropDownFormFlatButtonList.Item();
            item.Row = row;
            item.Column = column;
            item.Text = text;
            item.ImageKey = imageKey;
            buttonItems.Add(item);
        }
        /// <summary>
        /// ボタン項目をクリヤする
        /// </summary>
        public void ClearButtonItem()
        {
            // Setting the list to null rather than emptying it sends every read back to the text
            // items, even in Button style.
            buttonItems = null;
        }
        #endregion
        /// <summary>
        /// インデックスを返します。見つからない場合は、-1 を返します。
        /// </summary>
        /// <param name="item">検索する対象</param>
        /// <returns>最初に見つかったインデックス。</returns>
        public int IndexOf(string item)
        {
            // Linear scan with ordinal string equality over whichever list is active. With
            // duplicates the first match wins.
            if (buttonItems != null && DropDownStyle == DropDownStyleFlags.Button)
            {
                for(int i=0; i < buttonItems.Count; ++i)
                {
                    if (buttonItems[i].Text == item)
                    {
                        return i;
                    }
                }
            }
            else
            {
                for (int i = 0; i < items.Count; ++i)
                {
                    if(items[i] == item)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// ボタンテキストを取得する
        /// </summary>
        /// <returns>ボタンテキスト</returns>
        public override string GetButtonText()
        {
            // When the text is hidden, null is returned whatever the selection, before any list is
            // read.
            if(hideSelectedText)
            {
                return null;
            }
            string value;
            if (buttonItems != null && DropDownStyle == DropDownStyleFlags.Button)
            {
                if (selected >= 0 && selected < buttonItems.Count)
                {
                    value = buttonItems[selected].Text;
                }
                else
                {
                    // An index outside the button items shows NoSelectedText, so an empty face is
                    // only possible if that text is empty.
                    value = noSelectedText;
                }
            }
            else
            { 
                if (selected>= 0 && selected < items.Count)
                {
                    value = items[selected];
                }
                else
                {
                    value = noSelectedText;
                }
            }
            return value;
        }
        /// <summary>
        /// ボタンイメージを取得する
        /// </summary>
        /// <returns>ボタンイメージ</returns>
        public override Image GetButtonImage()
        {
            Image image = null;
            // With active button items, an out-of-range index falls back to NoSelectedImageKey,
            // and a null or empty key gives no image.
            if (buttonItems != null && DropDownStyle == DropDownStyleFlags.Button)
            {
                string imageKey;
                if (selected>= 0 && selected <buttonItems.Count)
                {
                    imageKey = buttonItems[selected].ImageKey;
                }
                else
                {
                    imageKey = noSelectedImageKey;
                }
                if (!string.IsNullOrEmpty(imageKey))
                {
                    // LargeImage comes from the base class. When the matching application image
                    // list is null, the image is created through the designer helper instead.
                    if (LargeImage)
                    {
                        if (Application.LargeImages != null)
                        {
                            image = Application.LargeImages[imageKey];
                        }
                        else
                        {
                            image = Application.CreateLargeImageForDesigner(imageKey);
                        }
                    }
                    else
                    {
                        if (Application.SmallImages != null)
                        {
                            image = Application.SmallImages[imageKey];
                        }
                        else
                        {
                            image = Application.CreateSmallImageForDesigner(imageKey);
                        }
                    }
                }
            }
            else
            {
                string imageKey;
                // Three cases. An index that has a key uses that key. An index past the end of the
                // keys but within items gets no image. Anything else uses NoSelectedImageKey.
                // Example: 3 items and 2 keys, selected 2 gives no image, and selected -1 gives
                // the no-selection image.
                if (selected>= 0 && selected <itemImageKeys.Count)
                {
                    imageKey = itemImageKeys[selected];
                }
                else if(selected >= 0 && selected < items.Count)
                {
                    imageKey = null;
                }
                else
                {
                    imageKey = noSelectedImageKey;
                }
                if (!string.IsNullOrEmpty(imageKey))
                {
                    if (LargeImage)
                    {
                        if (Application.LargeImages != null)
                        {
                            image = Application.LargeImages[imageKey];
                        }
                        else
                        {
                            image = Application.CreateLargeImageForDesigner(imageKey);
                        }
                    }
                    else
                    {
                        if (Application.SmallImages != null)
                        {
                            image = Application.SmallImages[imageKey];
                        }
                        else
                        {
                            image = Application.CreateSmallImageForDesigner(imageKey);
                        }
                    }
                }
            }
            return image;
        }
        /// <summary>
        /// イベント発生を発生させる
        /// </summary>
        /// <param name="e">パラメータ</param>
        protected virtual void OnSelectedChanged(EventArgs e)
        {
            SelectedChanged?.Invoke(this, e);
        }
        /// <summary>
        /// ドロップダウンで選択のイベントを発生させる
        /// </summary>
        /// <param name="e">パラメータ</param>
        protected virtual void OnDropDownSelected(EventArgs e)
        {
            DropDownSelected?.Invoke(this, e);
        }
        /// <summary>
        /// ドロップダウンボタンをクリックした時の処理
        /// </summary>
        /// <param name="e">オリジナルパラメータ</param>
        protected override void OnButtonClick(EventArgs e)
        {
            // The base click handling runs first, then the drop-down that matches DropDownStyle
            // opens; a style with no case below opens nothing.
            base.OnButtonClick(e);
            switch (dropDownStyle)
            {
                case DropDownStyleFlags.ListBox:
                    {
                        // With no items, nothing opens.
                        if (items.Count == 0)
                        {
                            return;
                        }
                        DropDownFormListBox dropDownForm = new DropDownFormListBox();
                        int imageCount = itemImageKeys.Count;
                        // Images are passed only when every item has a key. If the counts differ,
                        // the form gets the texts alone, so all images are dropped, not only the
                        // missing ones.
                        if (items.Count == itemImageKeys.Count)
                        {
                            string[] _items = new string[items.Count];
                            string[] imageKeys = new string[items.Count];
                            for (int i = 0; i < items.Count; ++i)
                            {
                                _items[i] = items[i];
                                imageKeys[i] = itemImageKeys[i];
                            }
                            dropDownForm.SetDropDownItems(imageKeys, _items);
                        }
                        else
                        {
                            dropDownForm.SetDropDownItems(items);
                        }
                        // The form receives the current index, which may be -1.
                        dropDownForm.SelectedIndex = selected;
                        Rectangle contentRectangle = ClientRectangle;
                        // CalcBounds receives the control's client area converted to screen
                        // coordinates.
                        Rectangle contentRectangleContentRectangle = RectangleToScreen(contentRectangle);
                        dropDownForm.CalcBounds(contentRectangleContentRectangle);
                        // A new form and handler are created on each click; the chosen index comes
                        // back through DropDownListBox_Selected.
                        dropDownForm.Selected += DropDownListBox_Selected;
                        dropDownForm.Show(this);
                    }
                    break;
                case DropDownStyleFlags.Menu:
                case DropDownStyleFlags.LargeMenu:
                    {
                        if (items.Count == 0)
                        {
                            return;
                        }
                        ContextMenuStrip menu = new ContextMenuStrip();
                        // The margins are changed only when the flag is false; otherwise the menu
                        // keeps its default margins.
                        if (!ShowCheckMarginFlag)
                        {
                            menu.ShowCheckMargin = ShowCheckMarginFlag;
                            menu.ShowImageMargin = ShowCheckMarginFlag;
                        }
                        if(dropDownStyle == DropDownStyleFlags.LargeMenu)
                        {
                            // Large menus scale images to 32 by 32 logical pixels, converted to
                            // device pixels for the current DPI.
                            Size imageScalingSize = new Size(32, 32);
                            Size deviceImageScalingSize = Application.DpiHelper.ToDevice(imageScalingSize);
                            menu.ImageScalingSize = deviceImageScalingSize;
                        }
                        // One delegate is shared by every menu item; the item itself identifies
                        // which one was clicked.
                        EventHandler click = Menu_Click;
                        for (int i = 0; i < items.Count; ++i)
                        {
                            string separator = Separator;
                            // A separator keeps its index slot, because item i is still named i.
                            // Indexes after a separator therefore stay aligned with items.
                            if (items[i] == separator)
                            {
                                menu.Items.Add(new ToolStripSeparator());
                            }
                            else
                            {
                                ToolStripMenuItem item = new ToolStripMenuItem();
                                // The index is stored in the item name so that Menu_Click can read
                                // it back.
                                item.Name = i.ToString();
                                item.Text = items[i];
                                if (ShowCheckMarginFlag)
                                {
                                    // An image is set only for items that have a key at the same
                                    // index, and the check mark shows the current selection.
                                    if (i < itemImageKeys.Count)
                                    {
                                        if (dropDownStyle == DropDownStyleFlags.LargeMenu)
                                        {
                                            StringCollection collection = itemImageKeys;
                                            // The image is looked up directly in the application
                                            // image list, without the designer fallback used for
                                            // the button face.
                                            item.Image = Application.LargeImages[collection[i]];
                                        }
                                        else
                                        {
                                            StringCollection collection = itemImageKeys;
                                            item.Image = Application.SmallImages[collection[i]];
                                        }
                                    }
                                    item.Checked = i == selected;
                                }
                                item.Click += click;
                                menu.Items.Add(item);
                            }
                        }
                        Rectangle contentRectangle = ClientRectangle;
                        Rectangle contentRectangleContentRectangle = ClientRectangle;
                        // The menu is anchored at the bottom-left corner of the control, in client
                        // coordinates, and shown through Application.ContextMenu with this control
                        // as owner.
                        Point point = new Point(contentRectangleContentRectangle.Left, contentRectangle.Bottom);
                        Application.ContextMenu.Show(menu, this, point);
                    }
                    break;
                case DropDownStyleFlags.Button:
                    {
                        // The grid is built from the button items, each with its own row and
                        // column, when they exist. Otherwise it is built from the text items,
                        // image keys and ButtonBreakCount. If the chosen source is empty, nothing
                        // opens.
                        DropDownFormFlatButtonList dropDownForm = new DropDownFormFlatButtonList();
                        dropDownForm.ItemWidth = ItemWidth;
                        if (buttonItems != null)
                        {
                            if(buttonItems.Count == 0)
                            {
                                return;
                            }
                            // Passes the base ShowText setting and the current index along with
                            // the items.
                            dropDownForm.SetItems(buttonItems, ShowText, selected);
                        }
                        else
                        {
                            if (items.Count == 0)
                            {
                                return;
                            }
                            dropDownForm.SetItems(items, itemImageKeys, ShowText, buttonBreakCount, selected);
                        }
                        Rectangle contentRectangle = ClientRectangle;
                        Rectangle contentRectangleContentRectangle = RectangleToScreen(contentRectangle);
                        dropDownForm.CalcBounds(contentRectangleContentRectangle);
                        dropDownForm.Selected += DropDownListBox_Selected;
                        dropDownForm.Show(this);
                    }
                    break;
            }
        }
        /// <summary>
        /// ドロップダウンリストで選択された時のイベント処理
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">パラメータ</param>
        private void DropDownListBox_Selected(object sender, SelectedIndexEventArgs e)
        {
            // The index is checked against the active list, so an out-of-range index from the form
            // changes nothing. A valid one sets Selected, which may raise SelectedChanged, and
            // then DropDownSelected is raised even if the index did not change.
            if (buttonItems != null && DropDownStyle == DropDownStyleFlags.Button)
            {
                if (e.Index >= 0 && e.Index < buttonItems.Count)
                {
                    Selected = e.Index;
                    OnDropDownSelected(EventArgs.Empty);
                }
            }
            else
            {
                if (e.Index >= 0 && e.Index < items.Count)
                {
                    Selected = e.Index;
                    OnDropDownSelected(EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// メニューをクリックした時のイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item != null)
            {
                // The name written when the menu was built is parsed back and checked against
                // items; only SelectedChanged can follow, never DropDownSelected.
                int index = StringConvert.ToInt32(item.Name);
                if(0 <= index && index < items.Count)
                {
                    Selected = index;
                }
            }
        }
        #region 列挙型
        /// <summary>
        /// ドロップダウンスタイルを示す列挙型
        /// </summary>
        public enum DropDownStyleFlags
        {
            /// <summary>
            /// OnButtonClick handles only the values 0 to 3. DropDownList and Dropdownlist equal
            /// ListBox and so open the list box, while every value from 4 up opens no drop-down.
            /// </summary>
            ListBox,
            Menu,
            LargeMenu,
            Button,
            // the name that callers write for ListBox
            DropDownList = ListBox,
            /// <summary>
            /// Numbering resumes at 4, one past Button, so apart from the aliases no two listed
            /// names share a value.
            /// </summary>
            CanCheck = 4,
            CanRuleLine = 5,
            Combo = 6,
            ComboBoxList = 7,
            Default = 8,
            DropDown = 9,
            Dropdownlist = DropDownList,
            Extended = 10,
            FixedSingle = 11,
            Floating = 12,
            Focus = 13,
            ForcusOnly = 14,
            Full = 15,
            FullDropDown = 16,
            Image = 17,
            ImageButton = 18,
            ImageCombo = 19,
            ItemImage = 20,
            ItemsVerticalShow = 21,
            List = 22,
            ListOnly = 23,
            ListOnlyImageText = 24,
            Modetless = 25,
            NoTextBox = 26,
            OnlyFocus = 27,
            OnlyList = 28,
            Plane = 29,
            ReadOnly = 30,
            ReadOnlyEdit = 31,
            Shown = 32,
            Simple = 33,
            Stable = 34,
            StaticText = 35,
            Tile = 36,
        }        
        #endregion
    }
}
