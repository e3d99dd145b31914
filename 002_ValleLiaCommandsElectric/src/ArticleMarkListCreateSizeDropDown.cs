/*
 * Shows a small borderless tool window for editing the mark column width, the note column width
 * and two note-column checkboxes. The four public properties read and write the controls directly,
 * so the form keeps no copy of its own values. A caller sets the properties, places the window
 * with CalcBounds or by setting Bounds, and shows it. It reads the properties back when the window
 * closes. The Load and CheckedChanged handlers enable the fixed-width checkbox only when the note
 * column is enabled, and enable the note width box only when both boxes are checked.
 */
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 物品表作成サイズ
    /// </summary>
    public partial class ArticleMarkListCreateSizeDropDown : Form
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ArticleMarkListCreateSizeDropDown()
        {
            // Builds the controls and hooks up the Load and CheckedChanged handlers, so the
            // properties below must not be touched before this runs.
            InitializeComponent();
        }

        #region プロパティ
        /// <summary>
        /// 項目欄の幅
        /// </summary>
        public double MarkColumnWidth
        {
            get
            {
                // Returns the text box's current double value; the form has no backing field.
                return this.markColumnWidthTextBox.ValueDouble;
            }
            set
            {
                // Writes straight into the text box, so the value is shown as soon as the form
                // appears.
                this.markColumnWidthTextBox.ValueDouble = value;
            }
        }

        /// <summary>
        /// 備考欄の幅
        /// </summary>
        public double NoteColumnWidth
        {
            get
            {
                return this.noteColumnWidthTextBox.ValueDouble;
            }
            set
            {
                this.noteColumnWidthTextBox.ValueDouble = value;
            }
        }

        /// <summary>
        /// 備考欄表示の可否
        /// </summary>
        public bool NoteColumnEnabled
        {
            get
            {
                return this.noteColumnEnabledCheckBox.Checked;
            }
            set
            {
                // CheckBox raises CheckedChanged only when the value actually changes, so this
                // setter recomputes the enabled states only in that case.
                this.noteColumnEnabledCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// 備考欄幅
        /// </summary>
        public bool NoteColumnWidthFixed
        {
            get
            {
                return this.noteColumnWidthFixedCheckBox.Checked;
            }
            set
            {
                // Like NoteColumnEnabled, this triggers the enabled-state handler only when the
                // checked state really changes.
                this.noteColumnWidthFixedCheckBox.Checked = value;
            }
        }

        #endregion
        
        /// <summary>
        /// ドロップダウンの配置と座標を計算します。
        /// </summary>
        /// <param name="cellBounds">ドロップダウンを表示する正確な座標を指定します。</param>
        /// <param name="dropup">ドロップダウンの計算。最初はドロップダウン、上にスペースがない場合は計算 ドロップアップ。</param>
        public void CalcBounds(Rectangle cellBounds, bool dropup)
        {
            Size size;

            // The form's current Width and Height are taken as the size to place, so the window
            // keeps its designed size and only its position is computed.
            size = new Size();
            size.Width = this.Width;
            size.Height = this.Height;
            // With dropup true the rectangle comes from GetDropUpBounds, otherwise from
            // GetDropDownBounds. Either result replaces Bounds as a whole.
            if (dropup)
            {
                Rectangle rectangle = ValleLia.Forms.ControlPaint.GetDropUpBounds(cellBounds, size);
                this.Bounds = rectangle;
            }
            else
            {
                Rectangle rectangle = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, size);
                this.Bounds = rectangle;
            }
        }

        /// <summary>
        /// ドロップダウンの配置と座標を計算します。
        /// </summary>
        /// <param name="cellBounds">ドロップダウンを表示する正確な座標を指定します。</param>
        public void CalcBounds(Rectangle cellBounds)
        {
            // The one-argument form always places the window as a drop-down.
            this.CalcBounds(cellBounds, false);
        }

        /// <summary>
        /// Both Return and Escape close the window the same way, so a Closed handler sees whatever
        /// values the controls hold at that moment.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                this.Close();
                return true;
            }
            if (keyData == (Keys.Escape))
            {
                this.Close();
                return true;
            }

            // Other keys, such as Tab, keep their normal dialog handling.
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// 表示時にドロップダウンとして登録する
        /// </summary>
        /// <param name="e"></param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Registration with FormManager comes after the base call, so Shown subscribers run
            // before the form is added as a drop-down.
            ValleLia.Application.FormManager.AddDropDown(this);
        }

        /// <summary>
        /// 閉じた時に登録を解除する
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Removal from FormManager pairs with the registration in OnShown.
            ValleLia.Application.FormManager.Remove(this);
        }

        private void NoteColumnEnabledCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // 備考欄幅（標準）
            this.noteColumnWidthFixedCheckBox.Enabled = this.noteColumnEnabledCheckBox.Checked;

            // Changing Enabled raises no CheckedChanged, so the width-box rule is applied here by
            // calling its handler directly.
            this.NoteColumnWidthFixedCheckBox_CheckedChanged(this, null);
        }

        private void NoteColumnWidthFixedCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // For example, note column on and fixed off leaves the width box disabled; both on
            // enables it.
            this.noteColumnWidthTextBox.Enabled = (this.noteColumnEnabledCheckBox.Checked && this.noteColumnWidthFixedCheckBox.Checked);
        }

        private void ArticleMarkListCreateSizeDropDown_Load(object sender, EventArgs e)
        {
            // Setting a checkbox to the value it already has raises no event, so Load runs the
            // handlers once to make the initial enabled states match the values set before Show.
            this.NoteColumnEnabledCheckBox_CheckedChanged(this, null);
        }
    }
}
