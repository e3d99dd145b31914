/*
 * Edits a symbol's subscript text, text format, background, billboard flag and base alignment, and
 * mirrors each edit into the two panels passed to the constructor. The constructor reads the
 * current values from those panels while `skipEvent` is set, so the control handlers do not write
 * the values straight back. After that, each control's handler forwards its change to `panel`
 * (text) or `formatPanel` (format, background, billboard, alignment). The spuit button re-raises
 * `TextFormatSpuitButtonClick` with `formatPanel` as sender and then closes the hosting form. The
 * drop button opens a history list, and a non-empty choice is written into the text box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 選択項目ツールバーの番線コントロールクラスを表します。
    /// </summary>
    public partial class SymbolSubScriptAddContextPanel : UserControl
    {
        #region イベント

        /// <summary>スポイトボタンのクリックイベント。</summary>
        public event EventHandler TextFormatSpuitButtonClick;

        /// <summary>スポイトボタンのクリックイベントを発生させます。</summary>
        /// <param name="sender">イベントの送信元。</param>
        /// <param name="e">イベント データ。</param>
        protected void OnTextFormatSpuitButtonClick(object sender, EventArgs e)
        {
            // Copying the delegate to a local means the null check and the call both see the same
            // handler list.
            EventHandler handler = this.TextFormatSpuitButtonClick;
            if (handler != null)
                handler(sender, e);
        }

        #endregion

        #region プロパティ

        /// <summary>番線文字列を取得、設定します。</summary>
        public string SubScriptText
        {
            // This property only touches the text box; `panel` gets the new text solely through
            // `TextBox_TextChanged`.
            get { return this.textBox.Text; }
            set { this.textBox.Text = value; }
        }

        /// <summary>文字フォーマットを取得、設定します。</summary>
        public TextFormatSetting TextFormat
        {
            get { return this.textFormatSettingButton.TextFormat; }
            set { this.textFormatSettingButton.TextFormat = value; }
        }
        /// <summary>
        /// Delegates to the format button; `formatPanel.Background` is updated from it in
        /// `TextFormatSettingButton_TextFormatChanged`.
        /// </summary>
        public bool Background
        {
            get { return this.textFormatSettingButton.Background; }
            set { this.textFormatSettingButton.Background = value; }
        }

        /// <summary>
        /// The setter is driven by the billboard check box, and the getter is read back to keep the
        /// check box in step when the format button changes.
        /// </summary>
        public bool Billboard
        {
            get { return this.textFormatSettingButton.Billboard; }
            set { this.textFormatSettingButton.Billboard = value; }
        }

        /// <summary>基準アライメントを取得、設定します。</summary>
        public Alignment BaseAlignment
        {
            get
            {
                // Buttons are tested in a fixed order and the first checked one wins. The top-left
                // button is never tested: its value is the fallback, so when no button is checked
                // the result is `Alignment.VLeftTop`.
                if (this.buttonAlignVTop.Checked == true)
                    return Alignment.VTop;
                if (this.buttonAlignVRightTop.Checked == true)
                    return Alignment.VRightTop;
                if (this.buttonAlignVLeft.Checked == true)
                    return Alignment.VLeft;
                if (this.buttonAlignVCenter.Checked == true)
                    return Alignment.VCenter;
                if (this.buttonAlignVRight.Checked == true)
                    return Alignment.VRight;
                if (this.buttonAlignVLeftBottom.Checked == true)
                    return Alignment.VLeftBottom;
                if (this.buttonAlignVBottom.Checked == true)
                    return Alignment.VBottom;
                if (this.buttonAlignVRightBottom.Checked == true)
                    return Alignment.VRightBottom;
                return Alignment.VLeftTop;
            }
            set
            {
                // All nine buttons are cleared first, and every switch branch then checks exactly
                // one, so after any assignment only one button is checked.
                this.buttonAlignVLeftTop.Checked = false;
                this.buttonAlignVTop.Checked = false;
                this.buttonAlignVRightTop.Checked = false;
                this.buttonAlignVLeft.Checked = false;
                this.buttonAlignVCenter.Checked = false;
                this.buttonAlignVRight.Checked = false;
                this.buttonAlignVLeftBottom.Checked = false;
                this.buttonAlignVBottom.Checked = false;
                this.buttonAlignVRightBottom.Checked = false;

                switch (value)
                {
                    case Alignment.VLeftBottom:
                        this.buttonAlignVLeftBottom.Checked = true;
                        break;
                    case Alignment.VBottom:
                        this.buttonAlignVBottom.Checked = true;
                        break;
                    case Alignment.VRightBottom:
                        this.buttonAlignVRightBottom.Checked = true;
                        break;
                    case Alignment.VLeft:
                        this.buttonAlignVLeft.Checked = true;
                        break;
                    case Alignment.VCenter:
                        this.buttonAlignVCenter.Checked = true;
                        break;
                    case Alignment.VRight:
                        this.buttonAlignVRight.Checked = true;
                        break;
                    case Alignment.VLeftTop:
                        this.buttonAlignVLeftTop.Checked = true;
                        break;
                    case Alignment.VTop:
                        this.buttonAlignVTop.Checked = true;
                        break;
                    case Alignment.VRightTop:
                        this.buttonAlignVRightTop.Checked = true;
                        break;
                    // Any value not listed selects top-left, the same value the getter falls back
                    // to.
                    default:
                        this.buttonAlignVLeftTop.Checked = true;
                        break;
                }
            }
        }

        #endregion

        #region フィールド

        /// <summary>番線付加文字パネル</summary>
        private SymbolSubScriptAddPanel panel;

        /// <summary>番線付加文字書式設定パネル</summary>
        private SymbolSubScriptAddTextFormatPanel formatPanel;

        /// <summary>イベント処理を行わないかどうか。</summary>
        private bool skipEvent = false;

        #endregion

        #region 生成と破棄

        /// <summary>
        /// このクラスのインスタンスを初期化します。
        /// </summary>
        public SymbolSubScriptAddContextPanel(SymbolSubScriptAddPanel panel, SymbolSubScriptAddTextFormatPanel formatPanel)
        {
            // Stays false if any step below throws, so the `finally` block disposes the half-built
            // control before the exception propagates.
            bool completed = false;

            try
            {
                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);

                this.panel = panel;
                this.formatPanel = formatPanel;

                // While this is true, the text, format and alignment handlers do not forward to
                // `panel` or `formatPanel`, so loading the values cannot echo them back.
                this.skipEvent = true;

                this.SubScriptText = panel.SubScriptText;
                this.TextFormat = formatPanel.TextFormat;
                this.Background = formatPanel.Background;
                this.Billboard = formatPanel.Billboard;
                this.textFormatSettingButton.EnabledBillboard = formatPanel.EnabledBillboard;

                this.BaseAlignment = formatPanel.BaseAlignment;

                // The check box mirrors the button. Its CheckedChanged handler still sets
                // `Billboard` even while `skipEvent` is true, but it does not write to
                // `formatPanel`.
                this.billboardCheckBox.Checked = this.textFormatSettingButton.Billboard;
                this.billboardCheckBox.Enabled = this.textFormatSettingButton.EnabledBillboard;

                this.skipEvent = false;

                completed = true;
            }
            finally
            {
                // Disposes through the base class only on the failure path; on success the caller
                // owns the control.
                if ((completed == false))
                    base.Dispose(true);
            }
        }

        #endregion

        #region イベント ハンドラ

        /// <summary>スポイトボタン押下イベント時の処理。</summary>
        /// <param name="sender">パネルコントロール。</param>
        /// <param name="e">イベント データ。</param>
        private void TextFormatSettingButton_TextFormatSpuitButtonClick(object sender, EventArgs e)
        {
            // イベントを通知します
            this.OnTextFormatSpuitButtonClick(this.formatPanel, null);

            // ウインドウを閉じます
            this.ParentForm.Close();
        }

        /// <summary>テキストが変更されたさいの処理。</summary>
        /// <param name="sender">パネルコントロール。</param>
        /// <param name="e">イベント データ。</param>
        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            // Ignored during construction; afterwards every edit is pushed to `panel` immediately.
            if (this.skipEvent == false)
                this.panel.SubScriptText = this.SubScriptText;
        }

        /// <summary>文字修飾パネルのレイアウト設定が変更された場合の処理。</summary>
        /// <param name="sender">パネルコントロール。</param>
        /// <param name="e">イベント データ。</param>
        private void TextFormatSettingButton_TextFormatChanged(object sender, EventArgs e)
        {
            if (this.skipEvent == false)
            {
                // Setting `billboardCheckBox.Checked` raises CheckedChanged only when the value
                // differs, and that handler forwards the billboard flag to `formatPanel`. A
                // billboard change made in the format button therefore reaches `formatPanel` by
                // that route rather than directly here.
                this.formatPanel.TextFormat = this.TextFormat;
                this.billboardCheckBox.Checked = this.Billboard;
                this.formatPanel.Background = this.Background;
            }
        }

        /// <summary>ビルボードのチェックボックスのチェック状態が変更されたときの処理を行います。</summary>
        /// <param name="sender">パネルコントロール。</param>
        /// <param name="e">エベント データ。</param>
        private void BillboardCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Runs before the `skipEvent` check so the button follows the check box at all times.
            // The write to `formatPanel` below happens only outside construction.
            this.Billboard = this.billboardCheckBox.Checked;
            if (this.skipEvent == false)
                this.formatPanel.Billboard = this.Billboard;
        }

        /// <summary>基準アライメントのボタンがクリックされたときの処理。</summary>
        /// <param name="sender">パネルコントロール。</param>
        /// <param name="e">エベント データ。</param>
        private void ButtonAlign_ButtonClick(object sender, EventArgs e)
        {
            if (this.skipEvent == false)
            {
                FlatButton button = sender as FlatButton;
                if (button != null)
                {
                    // The alignment is taken from the control's `Name` set in
                    // `InitializeComponent`, so renaming a button changes what it selects.
                    string name = button.Name;
                    // Drops the first 12 characters, for example "buttonAlignVCenter" leaves
                    // "Center", which is then parsed as an `Alignment`.
                    name = name.Substring(12);
                    Alignment alignment = name.ToEnum<Alignment>();
                    // Updates the local buttons first so only the clicked one shows as checked,
                    // then passes the same value to `formatPanel`.
                    this.BaseAlignment = alignment;
                    this.formatPanel.BaseAlignment = alignment;
                }
            }
        }

        /// <summary>番線付加文字の履歴ボタンがクリックされた場合の処理。</summary>
        /// <param name="sender">パネルコントロール。</param>
        /// <param name="e">イベント データ。</param>
        private void subscriptDropButton_Click(object sender, EventArgs e)
        {
            // The drop list receives a key string and a new, empty collection.
            StringCollection history = new StringCollection();
            System.Drawing.Rectangle boxRectangle = this.textBox.BoxBounds;
            // `BoxBounds` is in text-box coordinates; converting it to screen coordinates lets the
            // drop list be placed over the input box.
            System.Drawing.Rectangle inputRectangle = this.textBox.RectangleToScreen(boxRectangle);
            DropDownFormPinList dropList = new DropDownFormPinList("Cmd.DesignSymbolSubscript.Text.History", history);
            dropList.SetBounds(inputRectangle);
            // The chosen text comes back asynchronously through `Closed`, not from `Show`.
            dropList.Closed += new DropDownFormPinList.TextHistoryCloseEventHandler(this.subscriptDropDownHistoryClosed);
            dropList.Show(this);
        }

        /// <summary>番線付加文字の履歴表示フォームが閉じられたときの処理。</summary>
        /// <param name="text">変更された文字。</param>
        /// <param name="checkes">チェック状態。</param>
        private void subscriptDropDownHistoryClosed(string text, List<bool> checkes)
        {
            // A null or empty result leaves the current text unchanged, and the check states are
            // not used.
            if (string.IsNullOrEmpty(text) == true)
                return;
            this.SubScriptText = text;
        }
        #endregion
    }
}
