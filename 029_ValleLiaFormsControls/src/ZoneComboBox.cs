/*
 * A flat button that works like a drop-down list of zones from a ZoneCategory. It keeps an index
 * into the category, shows the selected zone's name as the button text, and uses the zone's color
 * as the icon color. A click opens a DropDownFormZone sized to this control's width and placed
 * from its screen rectangle. A pick in that form comes back through DropDownListBox_Selected into
 * Selected, which recolors the icon, repaints the button and raises SelectedChanged.
 */
namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// ドロップダウンリストボタン。
    /// </summary>
    [System.ComponentModel.Designer(typeof(ZoneComboBoxDesigner))]
    public class ZoneComboBox :FlatButton
    {
        /// <summary>
        /// ゾーン区分。
        /// </summary>
        private ValleLia.Tools.ZoneCategory zoneCategory;
        /// <summary>
        /// ゾーン区分の索引。
        /// </summary>
        private int selected;

        /// <summary>
        /// 選択の変更
        /// </summary>
        [System.ComponentModel.Description("選択の変更")]
        [System.ComponentModel.Category("ZoneComboBox")]
        public event System.EventHandler SelectedChanged;

        /// <summary>
        /// ドロップダウン部分が非表示になると発生します
        /// </summary>
        [System.ComponentModel.Description("ドロップダウン部分が非表示になると発生します")]
        [System.ComponentModel.Category("ZoneComboBox")]
        public event System.EventHandler DropDownClosed;

        /// <summary>
        /// デフォルトコンストラクタ。
        /// </summary>
        public ZoneComboBox()
        {
            // If any base-class property setter throws, the partly built control is disposed and
            // the same exception is rethrown.
            try
            {
                // 選択していない状態にする。
                this.selected = -1;

                this.ShowColorIcon = true;

                // 下矢印ボタンを指定する。
                this.DropDownButton = true;

                // フラットボタンスタイルにする。
                this.FlatStyle = false;
            }
            catch
            {
                this.Dispose();

                throw;
            }
        }

        /// <summary>
        /// ゾーン区分。
        /// </summary>
        public ValleLia.Tools.ZoneCategory ZoneCategory
        {
            get { return this.zoneCategory; }
            set
            {
                // The current index is kept and looked up again in the new category for the icon
                // color; unlike Selected, this setter neither repaints nor raises SelectedChanged.
                this.zoneCategory = value;

                this.UpdateIconColor();
            }
        }
        /// <summary>
        /// ゾーン区分の索引。
        /// </summary>
        public int Selected
        {
            get { return this.selected; }
            set
            {
                // Assigning the index already held does nothing, so no repaint and no event fire.
                if (this.selected != value)
                {
                    this.selected = value;

                    this.UpdateIconColor();

                    this.Invalidate();

                    // The event fires last, so handlers already see the new index and icon color.
                    this.OnSelectedChanged(System.EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// コンボボックスのテキスト。
        /// </summary>
        public string SelectedText
        {
            get
            {
                ValleLia.Tools.ZoneData zone;
                var category = this.zoneCategory;
                var text = string.Empty;

                if (category != null)
                {
                    // The index may still be -1 from the constructor; if the lookup yields no
                    // zone, the text stays empty.
                    zone = category[this.selected];

                    if (zone != null)
                    {
                        text = zone.Name;
                    }
                }

                return text;
            }
            set
            {
                ValleLia.Tools.ZoneCategory category = this.zoneCategory;

                if (category != null)
                {
                    // The index is written straight to the field, so this path raises no
                    // SelectedChanged and does not repaint, and whatever IndexOf returns is kept
                    // as is.
                    this.selected = category.IndexOf(value);
                }
                else
                {
                    this.selected = -1;
                }

                this.UpdateIconColor();
            }
        }
        /// <summary>
        /// 選択値。
        /// </summary>
        public ValleLia.Tools.ZoneData SelectedZoneData
        {
            get
            {
                ValleLia.Tools.ZoneCategory category = this.zoneCategory;

                if (category == null)
                {
                    return null;
                }
                else
                {
                    // Returns whatever the category gives for the current index, with no range
                    // check here.
                    return category[this.selected];
                }
            }
        }

        /// <summary>
        /// 要素数。
        /// </summary>
        public int Count
        {
            get
            {
                ValleLia.Tools.ZoneCategory category = this.zoneCategory;

                if (category == null)
                {
                    return 0;
                }
                else
                {
                    return category.Count;
                }
            }
        }

        /// <summary>
        /// ボタンテキスト文字列の取得。
        /// </summary>
        public override string GetButtonText()
        {
            // The button text follows SelectedText, so it is empty when there is no category or no
            // zone at the index.
            return this.SelectedText;
        }
        /// <summary>
        /// ボタンの形に現す図形の取得者。
        /// </summary>
        public override System.Drawing.Image GetButtonImage()
        {
            return null;
        }

        /// <summary>
        /// コンボボックスの値が変化した場合に発生します。
        /// </summary>
        protected virtual void OnSelectedChanged(System.EventArgs e)
        {
            // Copying the event to a local first means the null check and the call use the same
            // delegate even if a handler is removed in between.
            var changed = this.SelectedChanged;

            if (changed != null)
            {
                // 選択の変更イベントを発生させる。
                changed(this, e);
            }
        }

        /// <summary>
        /// ドロップダウンボタンを押した場合に発生します。
        /// </summary>
        protected override void OnButtonClick(System.EventArgs e)
        {
            // ボタンをクリックした場合に発生するイベント。
            base.OnButtonClick(e);

            DropDownFormZone listBox;
            ValleLia.Tools.ZoneCategory category = this.zoneCategory;

            // Nothing opens when there is no category or it has no zones.
            if (category != null && category.Count > 0)
            {
                // クライアントの領域を求める。
                System.Drawing.Rectangle clientRect = this.ClientRectangle;

                // クライアントの領域をスクリーンの座標で求める。
                System.Drawing.Rectangle screenRect = this.RectangleToScreen(clientRect);

                // リストボックスのフォームを指定する。
                listBox = new DropDownFormZone();

                // ベースにしているコンボボックスの幅を指定する。
                listBox.Width = this.Width;

                // リストデータを指定する。
                listBox.SetItems(this.zoneCategory, this.selected);

                // 選択ボタンをクリックした場合の動作を追加する。
                listBox.Selected += new DropDownFormZone.SelectedEventHandler(this.DropDownListBox_Selected);

                // 計算した位置にリストボックスを移動する。
                listBox.CalcBounds(screenRect);

                // Each click builds a new form, and its Selected event is the only path by which a
                // pick flows back into this control.
                listBox.Show(this);
            }
        }
        /// <summary>
        /// リストボックスの文字列を選択した場合。
        /// </summary>
        private void DropDownListBox_Selected(int index)
        {
            // 親クラスのアイテム番号を変更する。
            this.Selected = index;

            // The Selected setter already recolors when the index changes; this call also recolors
            // when the same index is picked again.
            this.UpdateIconColor();
        }

        /// <summary>
        /// 色を更新する。
        /// </summary>
        private void UpdateIconColor()
        {
            // Color.Empty is used both when there is no category and when the index yields no
            // zone, for example while the index is -1.
            if (this.zoneCategory != null)
            {
                var zone = this.zoneCategory[this.Selected];

                if (zone != null)
                {
                    var color = zone.Color;

                    this.IconColor = color;
                }
                else
                {
                    this.IconColor = System.Drawing.Color.Empty;
                }
            }
            else
            {
                this.IconColor = System.Drawing.Color.Empty;
            }
        }
    }
}
