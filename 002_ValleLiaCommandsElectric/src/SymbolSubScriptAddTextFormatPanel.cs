/*
 * Provides the text-format panel for the symbol subscript command. It combines a text format
 * button, a billboard check box and a base-alignment drop-down button, and exposes their values as
 * properties. AcquireParameters loads the format, background and billboard from the drawing
 * settings and the base alignment from application Settings; UpdateParameters writes them back
 * under the same keys. The shared skipEvent flag stops ParamChanged from firing while values are
 * being loaded. The billboard state lives both in the check box and in the text format button, and
 * the change handlers copy it between them in both directions.
 */
using System;
using System.Runtime.ExceptionServices;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 記号下付文字書き込みの文字書式パネル
    /// </summary>
    public class SymbolSubScriptAddTextFormatPanel : UserControl, ICommandChildPanel, IReflectableChildPanel
    {
        #region コンストラクタ
        /// <summary>
        /// When isPlaneView is false, billboard is locked on. The box is checked before it is
        /// disabled, so its CheckedChanged handler also sets the button's Billboard to true.
        /// AcquireParameters later skips loading the billboard because the box is disabled.
        /// </summary>
        public SymbolSubScriptAddTextFormatPanel(SettingsProvider databaseSettings, bool isPlaneView)
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.Text = "Format of text";
            this.databaseSettings = databaseSettings;
            // 平立面詳細図以外
            if (!isPlaneView) {
                billboardCheckBox.Checked = true;
                billboardCheckBox.Enabled = false;
                textFormatSettingButton.EnabledBillboard = false;
            }
        }
        #endregion

        #region ComponentDesigner による InitializeComponent メソッド
        private ValleLia.Forms.Controls.TextFormatSettingButton textFormatSettingButton;

        private System.Windows.Forms.CheckBox billboardCheckBox;
        private ValleLia.Forms.Controls.FlatButton alignmentButton;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(SymbolSubScriptAddTextFormatPanel));
            this.textFormatSettingButton = new ValleLia.Forms.Controls.TextFormatSettingButton();
            this.billboardCheckBox = new System.Windows.Forms.CheckBox();
            this.alignmentButton = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            //
            // textFormatSettingButton
            //
            resources.ApplyResources(this.textFormatSettingButton, "textFormatSettingButton");
            this.textFormatSettingButton.ArchiBalloonATypeName = null;
            this.textFormatSettingButton.ArchiBalloonTypeName = "Plane";
            this.textFormatSettingButton.ArchiBalloonXTypeName = "Plane";
            this.textFormatSettingButton.ArchiBalloonYTypeName = "Plane";
            this.textFormatSettingButton.EnabledBillboard = true;
            this.textFormatSettingButton.EnabledSpuitButton = true;
            this.textFormatSettingButton.EnabledStandardScale = false;
            this.textFormatSettingButton.Name = "textFormatSettingButton";
            this.textFormatSettingButton.UndecidedStandardScale = false;
            this.textFormatSettingButton.UndecidedTextSize = false;
            this.textFormatSettingButton.TextFormatSpuitButtonClick += this.TextFormatSettingButton_TextFormatSpuitButtonClick;
            this.textFormatSettingButton.TextFormatChanged += this.TextFormatSettingButton_TextFormatChanged;
            //
            // billboardCheckBox
            //
            resources.ApplyResources(this.billboardCheckBox, "billboardCheckBox");
            this.billboardCheckBox.Name = "billboardCheckBox";
            this.billboardCheckBox.UseVisualStyleBackColor = true;
            this.billboardCheckBox.CheckedChanged += this.BillboardCheckBox_CheckedChanged;
            //
            // alignmentButton
            //
            resources.ApplyResources(this.alignmentButton, "alignmentButton");
            this.alignmentButton.DropDownButton = true;
            this.alignmentButton.Name = "alignmentButton";
            this.alignmentButton.ShowImage = true;
            this.alignmentButton.ButtonClick += this.AlignmentButton_ButtonClick;
            //
            // SymbolSubScriptAddTextFormatPanel
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.alignmentButton);
            this.Controls.Add(this.billboardCheckBox);
            this.Controls.Add(this.textFormatSettingButton);
            this.Name = "SymbolSubScriptAddTextFormatPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region 文字書式
        public TextFormatSetting TextFormat
        {
            get => textFormatSettingButton.TextFormat;
            set => textFormatSettingButton.TextFormat = value;
        }
        #endregion

        #region 背景
        public bool Background
        {
            get => textFormatSettingButton.Background;
            set => textFormatSettingButton.Background = value;
        }
        #endregion

        #region ビルボード
        /// <summary>
        /// The getter reads the button, but the setter writes the check box. The CheckedChanged
        /// handler then copies the value into the button. Setting the value the box already holds
        /// raises no CheckedChanged, so the button is not touched in that case.
        /// </summary>
        public bool Billboard
        {
            get => textFormatSettingButton.Billboard;
            set => billboardCheckBox.Checked = value;
        }
        #endregion

        #region ビルボード 利用可能
        /// <summary>
        /// This is false only for a panel created with isPlaneView false, where the billboard is
        /// fixed on.
        /// </summary>
        public bool EnabledBillboard
        {
            get => billboardCheckBox.Enabled;
        }
        #endregion

        #region 文字書式 スポイトボタン チェック
        public bool TextFormatSpuitButtonChecked
        {
            get => textFormatSettingButton.TextFormatSpuitButtonChecked;
            set => textFormatSettingButton.TextFormatSpuitButtonChecked = value;
        }
        #endregion

        #region 文字書式 スポイトボタン クリック
        /// <summary>
        /// 文字書式 スポイトボタン クリック イベントを定義
        /// </summary>
        public event EventHandler TextFormatSpuitButtonClick;

        /// <summary>
        /// 文字書式 スポイトボタン クリック イベントを生成
        /// </summary>
        protected void OnTextFormatSpuitButtonClick(object sender, EventArgs e)
        {
            TextFormatSpuitButtonClick?.Invoke(sender, e);
        }
        #endregion

        #region 設定変更時
        /// <summary>
        /// 設定変更イベント
        /// </summary>
        public event EventHandler ParamChanged;

        /// <summary>
        /// 設定変更イベントを生成
        /// </summary>
        protected void OnParamChanged(object sender, EventArgs e)
        {
            ParamChanged?.Invoke(sender, e);
        }
        #endregion

        #region フィールド
        /// <summary>
        /// データベース設定
        /// </summary>
        private SettingsProvider databaseSettings;
        /// <summary>
        /// ベース位置ドロップダウンルトメニュー
        /// </summary>
        private TextCreatePanelAlignmentDropDown dlgAlignment;
        /// <summary>
        /// 設定変更時を無視するか
        /// </summary>
        private bool skipEvent;
        /// <summary>
        /// ベース位置
        /// </summary>
        private ValleLia.Drawing.Text.Alignment baseAlignment;
        #endregion
        #region 設定値読込
        /// <summary>
        /// 設定値読込
        /// </summary>
        /// <param name="reflectDocSetting">反映対象が図面設定時</param>
        private void AcquireParameters(bool reflectDocSetting)
        {
            //本コントロールの初期化において、AcquireParameters/UpdateParameters が何度も呼ばれているようだ。
            //その度に、TextFormatChanged 等で更新処理が動くように思えるので、
            //いったんフラグをオフにして一度更新してから、再度呼ばれた時にフラグをオンにして更新処理動かすようにする。
            skipEvent = true;
            string key = "SymbolSubScript";
            // Keys take the form "Cmd.TextCreatePanelFormat.SymbolSubScript.Background".
            // UpdateParameters builds the same prefix, so the two must stay equal.
            string prefix = $"Cmd.TextCreatePanelFormat.{key}.";
            //
            // 書式
            //
            var textFormat = new TextFormatSetting();
            // If the drawing settings hold no saved format, a default-set index is read from
            // application Settings, falling back to "0". That set is loaded instead; for example,
            // index 0 gives the prefix "Default.TextFormatSettings.0.". The result of this second
            // Load is not checked.
            if (!textFormat.Load(prefix, databaseSettings)) {
                // 読込に失敗したとき、Defaultの設定値を使用する
                textFormat.Load($"Default.TextFormatSettings.{Settings.GetString($"Default.TextFormatSettings.StringKey.{key}", "0")}.", Settings);
            }
            // Assigning the format can raise TextFormatChanged, which copies the format's
            // billboard into the check box. Because skipEvent is set, no ParamChanged is raised
            // for it.
            TextFormat = textFormat;
            //
            // 背景
            //
            Background = databaseSettings.GetBoolean($"{prefix}Background", true);
            //
            // ビルボード
            //
            if (billboardCheckBox.Enabled) {
                // The setter goes through the check box, and the next line re-syncs the box from
                // the button so both end up holding the same state.
                Billboard = databaseSettings.GetBoolean($"{prefix}Billboard", true);
                billboardCheckBox.Checked = textFormatSettingButton.Billboard;
            }
            //
            // ベース位置
            //
            if (!reflectDocSetting) {
                // Base alignment is stored in application-wide Settings rather than the drawing
                // settings. Reflecting drawing settings (reflectDocSetting true) therefore keeps
                // the current alignment. The default is Center.
                var key1 = $"Cmd.Electric.SymbolSubScriptAddTextFormatPanel.BaseAlignment";
                BaseAlignment = Settings.GetEnum<ValleLia.Drawing.Text.Alignment>(key1, ValleLia.Drawing.Text.Alignment.Center);
            }
            // The flag is cleared before the image refresh. On the reflect path the BaseAlignment
            // setter was not called, so this call is what keeps the button image current.
            skipEvent = false;
            UpdateBaseAlignmentImage();
        }
        #endregion
        #region インターフェース ICommandChildPanel
        /// <summary>
        /// 設定値読込（直接設定値読込のときのみ使用）
        /// </summary>
        public virtual void AcquireParameters()
        {
            // This overload always reads every value, including the base alignment.
            AcquireParameters(false);
        }
        #endregion
        #region 設定値書込
        /// <summary>
        /// 設定値書込
        /// </summary>
        public virtual void UpdateParameters()
        {
            string key = "SymbolSubScript";
            // This must match the prefix built in AcquireParameters, or saved values will not be
            // found on the next load.
            string prefix = $"Cmd.TextCreatePanelFormat.{key}.";
            //
            // 書式
            //
            textFormatSettingButton.TextFormat.Save(prefix, databaseSettings);
            //
            // 背影
            //
            databaseSettings.set_Boolean($"{prefix}Background", Background);
            //
            // ビルボード
            //
            databaseSettings.set_Boolean($"{prefix}Billboard", Billboard);
            //
            // ベース位置
            //
            Settings.SetValue($"Cmd.Electric.SymbolSubScriptAddTextFormatPanel.BaseAlignment", BaseAlignment);
        }
        #endregion
        #region 図面設定反映
        /// <summary>
        /// 図面設定反映
        /// </summary>
        /// <param name="checkedIDs">反映チェックが入っているIDのコレクション</param>
        public virtual void ReflectParameters(StringCollection checkedIDs)
        {
            // Only the default-text-size option triggers a reload; any other checked IDs are
            // ignored. The reload passes true, so the base alignment is kept.
            if (checkedIDs.Contains("Commands.General.OptionDefaultTextSizePanel")) {
                AcquireParameters(true);
            }
        }
        #endregion

        #region ベース位置
        /// <summary>
        /// ベース位置
        /// </summary>
        public ValleLia.Drawing.Text.Alignment BaseAlignment
        {
            get => baseAlignment;
            set
            {
                baseAlignment = value;
                UpdateBaseAlignmentImage();
                // ParamChanged is raised on every assignment, even when the value is unchanged,
                // unless a load is in progress.
                if (!skipEvent) {
                    OnParamChanged(this, null);
                }
            }
        }
        /// <summary>
        /// ベース位置イメージを更新
        /// </summary>
        private void UpdateBaseAlignmentImage()
        {
            // ※DefaultImageKeyを使わずにここでセットする
            switch (baseAlignment)
            {
                case ValleLia.Drawing.Text.Alignment.LeftBottom:
                    alignmentButton.ButtonImageKey = "SteelAlignVLeftBottom";
                    break;
                case ValleLia.Drawing.Text.Alignment.Bottom:
                    alignmentButton.ButtonImageKey = "SteelAlignVBottom";
                    break;
                // Any value not listed here falls through to the right-bottom image, the same as
                // RightBottom.
                default:
                case ValleLia.Drawing.Text.Alignment.RightBottom:
                    alignmentButton.ButtonImageKey = "SteelAlignVRightBottom";
                    break;
                case ValleLia.Drawing.Text.Alignment.Left:
                    alignmentButton.ButtonImageKey = "SteelAlignVLeft";
                    break;
                case ValleLia.Drawing.Text.Alignment.Center:
                    alignmentButton.ButtonImageKey = "SteelAlignVCenter";
                    break;
                case ValleLia.Drawing.Text.Alignment.Right:
                    alignmentButton.ButtonImageKey = "SteelAlignVRight";
                    break;
                case ValleLia.Drawing.Text.Alignment.LeftTop:
                    alignmentButton.ButtonImageKey = "SteelAlignVLeftTop";
                    break;
                case ValleLia.Drawing.Text.Alignment.Top:
                    alignmentButton.ButtonImageKey = "SteelAlignVTop";
                    break;
                case ValleLia.Drawing.Text.Alignment.RightTop:
                    alignmentButton.ButtonImageKey = "SteelAlignVRightTop";
                    break;
            }
        }

        /// <summary>
        /// ベース位置ドロップダウンボタンのクリック
        /// </summary>
        private void AlignmentButton_ButtonClick(object sender, EventArgs e)
        {
            // ベース位置ドロップダウンメニューをポップアップ
            dlgAlignment = new TextCreatePanelAlignmentDropDown(false);
            // A new drop-down is created on every click. Its close handler reads the chosen
            // alignment back into this panel.
            dlgAlignment.DropDownClosed += OnAlignmentDropDownClosed;
            // ドロップダウン矩形
            var sz = dlgAlignment.Size;
            var alignmentButtonRect = alignmentButton.Bounds;
            // The button's bounds are in this panel's client coordinates, so they are converted to
            // screen coordinates before GetDropDownBounds places a rectangle of the drop-down's
            // size against them.
            var rect = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(alignmentButtonRect), sz);
            // ダイアログの表示位置は指定矩形の垂直下に接して表示する
            dlgAlignment.Bounds = rect;
            // ベース位置
            dlgAlignment.BaseAlignment = BaseAlignment;
            // オーナ指定で表示
            dlgAlignment.Show(this);
        }

        /// <summary>
        /// ベース位置ドロップダウンを閉じた
        /// </summary>
        private void OnAlignmentDropDownClosed(object sender, EventArgs e)
        {
            // The field is copied to a local and cleared afterwards, so a close with no open
            // drop-down changes nothing. Assigning BaseAlignment refreshes the image and raises
            // ParamChanged.
            var dlg = dlgAlignment;
            if (dlg != null) {
                BaseAlignment = dlg.BaseAlignment;
            }
            dlgAlignment = null;
        }
        #endregion

        #region 文字書式 文字書式 スポイトボタン クリック
        /// <summary>
        /// 文字書式 文字書式 スポイトボタン クリック
        /// </summary>
        private void TextFormatSettingButton_TextFormatSpuitButtonClick(object sender, EventArgs e)
        {
            // The event is re-raised with the panel, not the inner button, as sender.
            OnTextFormatSpuitButtonClick(this, null);
        }
        #endregion
        #region 文字書式 文字書式が変更された
        /// <summary>
        /// 文字書式 文字書式が変更された
        /// </summary>
        private void TextFormatSettingButton_TextFormatChanged(object sender, EventArgs e)
        {
            // ビルボード
            this.billboardCheckBox.Checked = textFormatSettingButton.Billboard;
            // If the box's checked state changed above, its CheckedChanged handler has already
            // raised ParamChanged, so one format change can notify twice.
            if (!skipEvent) {
                OnParamChanged(this, null);
            }
        }
        #endregion
        #region 文字書式 文字書式 ビルボードが変更された
        /// <summary>
        /// 文字書式 文字書式 ビルボードが変更された
        /// </summary>
        private void BillboardCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // ビルボードの設定
            this.textFormatSettingButton.Billboard = this.billboardCheckBox.Checked;
            // The copy into the button keeps the Billboard getter, which reads the button, in step
            // with the box.
            if (!skipEvent) {
                OnParamChanged(this, null);
            }
        }
        #endregion
        #region Dispose
        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // base.Dispose(true) runs in finally, so the control's own resources are released even
            // if disposing components throws.
            if (disposing) {
                try {
                    // ユーザー コードをクリーン アップするために、Dispose(bool disposing) をオーバーライドします。
                    if (components != null) {
                        components.Dispose();
                    }
                }
                finally {
                    // スーパー クラスのDispose(bool disposing)を呼生成します。
                    base.Dispose(true);
                }
            }
            else {
                //スーパー クラスのDispose(bool disposing)を呼び生成します。
                base.Dispose(false);
            }
        }
        #endregion
    }
}
