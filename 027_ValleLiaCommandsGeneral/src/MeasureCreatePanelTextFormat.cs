/*
 * Provides a Windows Forms child panel for the text format of measures, built around a
 * MeasureStyleSettingButton plus billboard and W×H check boxes. Most properties pass straight
 * through to that inner control or to the check boxes. AcquireParameters reads stored values under
 * the prefix "Cmd.TextCreatePanelFormat.Measure.", UpdateParameters writes them back under the
 * same keys, and ReflectParameters reads them again when a given option panel ID is checked. While
 * the command is in model mode the panel shows a standard scale of 0 and keeps the real value in
 * modelStandardScale. Changes in the inner controls are re-raised as this panel's ValueChanged,
 * StyleDialogChanged, StyleDialogBeforeCreate and TextSettingSpuitClicked events.
 */
using System;
using System.Windows.Forms;
using SpreadsheetGear;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Web;
using Command = ValleLia.Commands.Command;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using static ValleLia.Tools.MeasureStyleSetting;
using ValleLia.Drawing;
using ValleLia.Databases;
using CheckBox = System.Windows.Forms.CheckBox;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// Apart from isWHMode and modelStandardScale, the values this panel exposes live in
    /// measureStyleSettingControls or in its two check boxes.
    /// </summary>
    public class MeasureCreatePanelTextFormat : UserControl, ICommandChildPanel, IReflectableChildPanel
    {
        private CheckBox checkBoxBillBoard;
        private CheckBox checkBoxWH;
        /// <summary> 必要なデザイナ変数です。 </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Taken from command.Settings in the constructor and used for most keys; the WHNotation
        /// key alone goes through the static Settings instead.
        /// </summary>
        private SettingsProvider databaseSettings;
        private Command command;
        /// <summary>
        /// Holds the standard scale while model mode shows 0, so it can be restored and saved; it
        /// is -1 when nothing is stored.
        /// </summary>
        private double modelStandardScale;
        /// <summary>
        /// Mirrors checkBoxWH.Checked; it is written by both the WHChecked setter and
        /// CheckBoxWH_CheckedChanged.
        /// </summary>
        private bool isWHMode;
        private HelpIcon helpIconWH;
        private MeasureStyleSettingButton measureStyleSettingControls;
        /// <summary>
        /// For commands with no type panel to follow.
        /// </summary>
        public MeasureCreatePanelTextFormat(Command command) : this(null, command)
        {
        }

        /// <summary>
        /// command must not be null because command.Settings is read at once. userControl is
        /// optional, and the one-argument constructor passes null. Only a
        /// MeasureCreatePanelTypeLine gets its 3D radio event wired, and that event disables the
        /// W×H check box while 3D is checked.
        /// </summary>
        public MeasureCreatePanelTextFormat(UserControl userControl, Command command)
        {
            InitializeComponent();

            //dpiスケール対応
            DpiHelper.SetupDefaultFont(this);

            this.Text = "文字の書式";

            databaseSettings = command.Settings;

            this.command = command;

            // Turns on the billboard and background options in the inner control and hides its
            // horizontal margin input. The VisibleHMargin property can show the margin input again
            // later.
            this.measureStyleSettingControls.EnabledBillboard = true;
            this.measureStyleSettingControls.EnabledBackground = true;
            this.measureStyleSettingControls.VisibleHMargin = false;

            if (userControl != null)
            {
                if (userControl is MeasureCreatePanelTypeLine measureCreatePanelTypeLine)
                {
                    measureCreatePanelTypeLine.RadioButton3DCheckedChanged += OnRadioButton3DCheckedChanged;
                }
            }
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasureCreatePanelTextFormat));
            this.checkBoxBillBoard = new System.Windows.Forms.CheckBox();
            this.checkBoxWH = new System.Windows.Forms.CheckBox();
            this.helpIconWH = new ValleLia.Forms.Controls.HelpIcon();
            this.measureStyleSettingControls = new ValleLia.Forms.Controls.MeasureStyleSettingButton();
            this.SuspendLayout();
            // 
            // checkBoxBillBoard
            // 
            resources.ApplyResources(this.checkBoxBillBoard, "checkBoxBillBoard");
            this.checkBoxBillBoard.Name = "checkBoxBillBoard";
            this.checkBoxBillBoard.UseVisualStyleBackColor = true;
            this.checkBoxBillBoard.CheckedChanged += new System.EventHandler(this.CheckBoxBillBoard_CheckedChanged);
            // 
            // checkBoxWH
            // 
            resources.ApplyResources(this.checkBoxWH, "checkBoxWH");
            this.checkBoxWH.Name = "checkBoxWH";
            this.checkBoxWH.UseVisualStyleBackColor = true;
            this.checkBoxWH.CheckedChanged += new System.EventHandler(this.CheckBoxWH_CheckedChanged);
            // 
            // helpIconWH
            // 
            resources.ApplyResources(this.helpIconWH, "helpIconWH");
            this.helpIconWH.Name = "helpIconWH";
            this.helpIconWH.PageName = "MeasureCreatePanelTextFormat.WHNotation";
            // 
            // measureStyleSettingControls
            // 
            this.measureStyleSettingControls.ArchiBalloonATypeName = null;
            this.measureStyleSettingControls.ArchiBalloonTypeName = "Plane";
            this.measureStyleSettingControls.ArchiBalloonXTypeName = "Plane";
            this.measureStyleSettingControls.ArchiBalloonYTypeName = "Plane";
            this.measureStyleSettingControls.BasePositionWH = Alignment.Left;
            this.measureStyleSettingControls.EnabledSpuitButton = true;
            this.measureStyleSettingControls.EnableMeasureArrow = false;
            this.measureStyleSettingControls.IsWordwrapWH = false;
            this.measureStyleSettingControls.LineVacancyWH = 0D;
            resources.ApplyResources(this.measureStyleSettingControls, "measureStyleSettingControls");
            this.measureStyleSettingControls.Name = "measureStyleSettingControls";
            this.measureStyleSettingControls.TextFormatSpuitButtonChecked = false;
            this.measureStyleSettingControls.WHNotation = false;
            this.measureStyleSettingControls.MeasureStyleChanged += new System.EventHandler(this.MeasureStyleSettingControls_MeasureStyleChanged);
            this.measureStyleSettingControls.StyleDialogBeforeCreate += new System.EventHandler(this.MeasureStyleSettingControls_StyleDialogBeforeCreate);
            this.measureStyleSettingControls.StyleDialogChanged += new System.EventHandler(this.MeasureStyleSettingControls_StyleDialogChanged);
            this.measureStyleSettingControls.TextFormatSpuitButtonClick += new System.EventHandler(this.MeasureStyleSettingControls_TextFormatSpuitButtonClick);
            this.measureStyleSettingControls.TextFormatChanged += new System.EventHandler(this.MeasureStyleSettingControls_TextFormatChanged);
            // 
            // MeasureCreatePanelTextFormat
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.measureStyleSettingControls);
            this.Controls.Add(this.helpIconWH);
            this.Controls.Add(this.checkBoxWH);
            this.Controls.Add(this.checkBoxBillBoard);
            this.Name = "MeasureCreatePanelTextFormat";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// データベース設定取得
        /// </summary>
        public SettingsProvider DatabaseSettings
        {
            get
            {
                return this.databaseSettings;
            }
        }

        /// <summary>
        /// TextFormatSetting取得または設定
        /// </summary>
        public ValleLia.Tools.TextFormatSetting Format
        {
            get
            {
                // Goes through Clone() in both directions. The FamilyName, TextSize and
                // Magnification setters differ: they change the object returned by TextFormat and
                // assign it back.
                ValleLia.Tools.TextFormatSetting format = this.measureStyleSettingControls.TextFormat.Clone();
                return format;
            }
            set
            {
                this.measureStyleSettingControls.TextFormat = value.Clone();
            }
        }

        /// <summary>
        /// フォントファミリ名取得または設定
        /// </summary>
        public string FamilyName
        {
            get
            {
                // Reads the font combo box rather than TextFormat.FamilyName.
                string familyName = this.measureStyleSettingControls.FontComboBox.FamilyName;
                return familyName;
            }
            set
            {
                ValleLia.Tools.TextFormatSetting format = this.measureStyleSettingControls.TextFormat;
                // Acts only when the value differs. Custom is set and FormatName is cleared so the
                // format no longer carries a preset name. The object is then assigned back so the
                // inner control takes the change.
                if (format.FamilyName != value)
                {
                    format.Custom = true;
                    format.FormatName = "";
                    format.FamilyName = value;
                    this.measureStyleSettingControls.TextFormat = format;
                }
            }
        }

        /// <summary>
        /// 文字サイズ取得または設定
        /// </summary>
        public double TextSize
        {
            get
            {
                double textSize = this.measureStyleSettingControls.SizeComboBox.ValueDouble;
                return textSize;
            }
            set
            {
                TextFormatSetting format = this.measureStyleSettingControls.TextFormat;
                // Follows the same pattern as FamilyName: when the size differs, the format is
                // marked custom, its preset name is cleared and it is assigned back.
                if (format.TextSize != value)
                {
                    format.Custom = true;
                    format.FormatName = "";
                    format.TextSize = value;
                    this.measureStyleSettingControls.TextFormat = format;
                }
            }
        }

        /// <summary>
        /// 倍率取得または設定
        /// </summary>
        public double Magnification
        {
            get
            {
                // The ratio combo box holds a percentage, so an entry of 150 yields 1.5.
                double magnification = this.measureStyleSettingControls.RatioComboBox.ValueDouble * 0.01;   //%入力
                return magnification;
            }
            set
            {
                TextFormatSetting format = this.measureStyleSettingControls.TextFormat;
                // Follows the same pattern as FamilyName: only a differing value marks the format
                // custom and clears its preset name.
                if (format.Magnification != value)
                {
                    format.Custom = true;
                    format.FormatName = "";
                    format.Magnification = value;
                    this.measureStyleSettingControls.TextFormat = format;
                }
            }
        }

        /// <summary>
        /// 基準縮尺取得または設定
        /// </summary>
        public double StandardScale
        {
            get
            {
                return this.measureStyleSettingControls.StandardScale;
            }
            set
            {
                measureStyleSettingControls.StandardScale = value;
            }
        }

        /// <summary>
        /// ビルボードの有無取得または設定
        /// </summary>
        public bool Billboard
        {
            get
            {
                return this.measureStyleSettingControls.Billboard;
            }
            set
            {
                // Sets the inner control and the check box. If the check box's Checked value
                // changes, CheckBoxBillBoard_CheckedChanged runs, writes Billboard again and
                // raises ValueChanged.
                this.measureStyleSettingControls.Billboard = value;
                this.checkBoxBillBoard.Checked=value;
            }
        }

        /// <summary>
        /// 背景の有無取得または設定
        /// </summary>
        public bool Background
        {
            get
            {
                return this.measureStyleSettingControls.Background;
            }
            set
            {
                this.measureStyleSettingControls.Background = value;
            }
        }

        /// <summary>
        /// ペーパータイプの有無取得または設定
        /// </summary>
        public bool PaperMode
        {
            get
            {
                return this.measureStyleSettingControls.PaperMode;
            }
            set
            {
                this.measureStyleSettingControls.PaperMode = value;
            }
        }

        /// <summary>
        /// MeasureStyle取得または設定
        /// </summary>
        public MeasureStyleSetting MeasureStyle
        {
            get
            {
                MeasureStyleSetting format = this.measureStyleSettingControls.MeasureStyle;
                return format;
            }
            set
            {
                this.measureStyleSettingControls.MeasureStyle = value;
            }
        }

        /// <summary>
        /// 文字のスポイド有無取得または設定
        /// </summary>
        public bool TextSettingSpuitChecked
        {
            get
            {
                bool spuit = this.measureStyleSettingControls.TextFormatSpuitButtonChecked;
                return spuit;
            }
            set
            {
                this.measureStyleSettingControls.TextFormatSpuitButtonChecked = value;
            }
        }

        /// <summary>
        /// 基点表示の有無
        /// </summary>
        public bool VisibleBasePosition
        {
            get
            {
                return this.measureStyleSettingControls.VisibleBasePosition;
            }
            set
            {
                this.measureStyleSettingControls.VisibleBasePosition = value;
            }
        }

        /// <summary>
        /// 少数部以下のゼロ表示の有無
        /// </summary>
        public bool VisiblenNoZeroInDecimalPart
        {
            get
            {
                return this.measureStyleSettingControls.VisiblenNoZeroInDecimalPart;
            }
            set
            {
                this.measureStyleSettingControls.VisiblenNoZeroInDecimalPart = value;
            }
        }

        /// <summary>
        /// 桁区切りカンマ表示の有無
        /// </summary>
        public bool VisibleCommaSeparated
        {
            get
            {
                return this.measureStyleSettingControls.VisibleCommaSeparated;
            }
            set
            {
                this.measureStyleSettingControls.VisibleCommaSeparated = value;
            }
        }

        /// <summary>
        /// マージン入力の表示の有無
        /// </summary>
        public bool VisibleHMargin
        {
            get
            {
                return this.measureStyleSettingControls.VisibleHMargin;
            }
            set
            {
                this.measureStyleSettingControls.VisibleHMargin = value;
            }
        }

        /// <summary>
        /// W×Hチェックボックスの表示の有無
        /// </summary>
        public bool VisibleWHCheck
        {
            get
            {
                return this.checkBoxWH.Visible;
            }
            set
            {
                // Shows or hides the check box and its help icon together, and also switches
                // WHNotation on the inner control.
                this.checkBoxWH.Visible = value;
                this.helpIconWH.Visible = value;

                this.measureStyleSettingControls.WHNotation = value;
            }
        }

        /// <summary>
        /// W×Hの選択の有無取得または設定
        /// </summary>
        public bool WHChecked
        {
            get
            {
                return this.isWHMode;
            }
            set
            {
                // Changing checkBoxWH.Checked fires CheckBoxWH_CheckedChanged, which sets isWHMode
                // to the same value again and raises ValueChanged.
                this.isWHMode = value;
                this.checkBoxWH.Checked = value;
            }
        }

        /// <summary>
        /// 有効の有無取得または設定
        /// </summary>
        public bool WHEnabled
        {
            get
            {
                return this.checkBoxWH.Enabled;
            }
            set
            {
                this.checkBoxWH.Enabled = value;
            }
        }

        /// <summary>
        /// True only when the box is checked and enabled. For example, if the box is checked but
        /// the line panel's 3D radio is checked, the box is disabled and this returns false.
        /// </summary>
        public bool WHMode
        {
            get
            {
                return this.WHChecked && this.WHEnabled;
            }
        }

        /// <summary>
        /// WH表示の途中改行の有無取得および設定
        /// </summary>
        public bool WordwrapInWH
        {
            get
            {
                return measureStyleSettingControls.IsWordwrapWH;
            }
            set
            {
                measureStyleSettingControls.IsWordwrapWH = value;
            }
        }

        /// <summary>
        /// WH表示の行間隔取得と設定
        /// </summary>
        public double LineVacancyInWH
        {
            get
            {
                return measureStyleSettingControls.LineVacancyWH;
            }
            set
            {
                measureStyleSettingControls.LineVacancyWH = value;
            }
        }

        /// <summary>
        /// WH表示の基点取得と設定
        /// </summary>
        public Alignment BasePositionWH
        {
            get
            {
                return measureStyleSettingControls.BasePositionWH;
            }
            set
            {
                measureStyleSettingControls.BasePositionWH =value;
            }
        }

        public event EventHandler TextSettingSpuitClicked;
        /// <summary>
        /// Copies the delegate to a local before invoking it, so a handler removed between the null
        /// check and the call cannot cause a null call. The other raise_ helpers use the same
        /// pattern.
        /// </summary>
        protected void raise_TextSettingSpuitClicked(object value0, System.EventArgs value1)
        {
            var value=TextSettingSpuitClicked;
            value?.Invoke(value0, value1);
        }

        /// <summary>
        /// Styleダイアログ
        /// </summary>
        public event EventHandler StyleDialogChanged;
        protected void raise_StyleDialogChanged(object value0, System.EventArgs value1)
        {
            var value = StyleDialogChanged;
            value?.Invoke(value0, value1);
        }

        /// <summary>
        /// Styleダイアログ
        /// </summary>
        public event EventHandler StyleDialogBeforeCreate;
        protected void raise_StyleDialogBeforeCreate(object value0, System.EventArgs value1)
        {
            var value = StyleDialogBeforeCreate;
            value?.Invoke(value0, value1);
        }

        /// <summary>
        /// 値の変更
        /// </summary>
        public event EventHandler ValueChanged;
        protected void raise_ValueChanged(object value0, System.EventArgs value1)
        {
            var value = ValueChanged;
            value?.Invoke(value0, value1);
        }

        /// <summary>
        /// When reflectDocSetting is true, the stored W×H choice is skipped and the check box keeps
        /// the user's current state.
        /// </summary>
        private void AcquireParameters(bool reflectDocSetting)
        {
            TextCreatePanelFormat1.TextFormatTypes type = TextCreatePanelFormat1.TextFormatTypes.Measure;

            //寸法 
            string tag, subPath;
            tag = "Cmd.TextCreatePanelFormat." + type.ToString()+".";


            TextFormatSetting f = new TextFormatSetting();

            // If no saved format exists under the command tag, it falls back to a default preset.
            // The preset index is read from Settings, with 0 as the default, and the preset is
            // then loaded from that numbered prefix. For example, an index of 2 loads
            // "Default.TextFormatSettings.2.". The result of this second Load is not checked.
            if (!f.Load(tag, databaseSettings))
            {
                string subPathIndex = "Default.TextFormatSettings.Index." + type.ToString();    //テキスト
                int index = Settings.GetInt32(subPathIndex, 0);
                subPath = "Default.TextFormatSettings." + index + ".";

                //テキストの書式一覧
                // Default.TextFormatSettings.0.
                f.Load(subPath, Settings);
            }

            this.Format = f;

            // ビルボード
            tag = "Cmd.TextCreatePanelFormat." + type.ToString() + ".";
            this.Billboard= databaseSettings.GetBoolean(tag + "Billboard", false);

            this.Background = databaseSettings.GetBoolean(tag + "Background", false);

            // In model mode the stored scale is kept in modelStandardScale and the panel shows 0.
            // Otherwise the stored value, or -1 when none is stored, is shown directly. This reads
            // command.DrawingMode, while OnModeChanged reads command.SelectDrawingMode.
            this.modelStandardScale = databaseSettings.GetDouble(tag + "StandardScale", -1);
            if (this.command.DrawingMode == DrawingMode.Model)
            {
                this.StandardScale = 0;
            }
            else
            {
                this.StandardScale = modelStandardScale;                
            }

            if (!reflectDocSetting)
            {
                this.WHChecked = Settings.GetBoolean(tag + "WHNotation", false);
            }

            // These defaults are word wrap true, line vacancy 0 and base position Center. They
            // replace the designer's initial values of false, 0 and Left.
            this.WordwrapInWH = databaseSettings.GetBoolean(tag + "WordwrapWH", true);
            this.LineVacancyInWH= databaseSettings.GetDouble(tag + "LineVacancyWH", 0);
            this.BasePositionWH = databaseSettings.GetEnum(tag + "BasePositionWH", Alignment.Center);
        }

        /// <summary>
        /// 初期パラメータ取得
        /// </summary>        
        public virtual void AcquireParameters()
        {
            AcquireParameters(false);
        }

        /// <summary>
        /// パラメータデータベース書き込み
        /// </summary>
        public virtual void UpdateParameters()
        {
            TextCreatePanelFormat1.TextFormatTypes type = TextCreatePanelFormat1.TextFormatTypes.Measure;

            //寸法 
            string tag;
            tag = "Cmd.TextCreatePanelFormat." + type.ToString()+".";

            TextFormatSetting f = this.Format;
            // ユーザ設定に書き込み
            if (f.Custom)
                f.FormatName = "";
            f.Save(tag, databaseSettings);

            //ビルボード
            databaseSettings.set_Boolean(tag + "Billboard", this.Billboard);

            databaseSettings.set_Boolean(tag + "Background", this.Background);

            // Only in paper mode is the displayed scale real. In other modes the panel shows 0, so
            // modelStandardScale is saved instead.
            if (command.DrawingMode == DrawingMode.Paper)
            {
                databaseSettings.set_Double(tag + "StandardScale", this.StandardScale);
            }
            else
            {
                databaseSettings.set_Double(tag + "StandardScale", this.modelStandardScale);
            }

            // Written to Settings rather than databaseSettings, which is where AcquireParameters
            // reads it.
            Settings.set_Boolean(tag + "WHNotation", this.WHChecked);

            databaseSettings.set_Boolean(tag + "WordwrapWH", this.WordwrapInWH);
            databaseSettings.set_Double(tag+"LineVacancyWH", this.LineVacancyInWH);
            databaseSettings.SetValue(tag + "BasePositionWH", this.BasePositionWH);
        }

        /// <summary>
        /// OKボタン押下時にドキュメント設定を呼び出し結果に反映する親パネルに要求
        /// </summary>
        public virtual void ReflectParameters(StringCollection checkedIDs)
        {
            // Reloads values only when the default text size option panel is among the checked
            // IDs. It then overwrites the current panel values with the stored ones, except for
            // the W×H check box.
            if (checkedIDs.Contains("Commands.General.OptionDefaultTextSizePanel"))
            {
                AcquireParameters(true);
            }
        }

        private void CheckBoxBillBoard_CheckedChanged(object sender, EventArgs e)
        {
            // Pushes the check box state to the inner control and notifies listeners, with this
            // panel as the sender.
            this.measureStyleSettingControls.Billboard = this.checkBoxBillBoard.Checked;
            raise_ValueChanged(this, EventArgs.Empty);
        }

        private void CheckBoxWH_CheckedChanged(object sender, EventArgs e)
        {
            this.isWHMode = this.checkBoxWH.Checked;
            raise_ValueChanged(this, EventArgs.Empty);
        }

        private void SetCheckBoxWHEnabled(bool enabled)
        {
            this.checkBoxWH.Enabled = enabled;
        }

        /// <summary>
        /// Switching to model saves the shown scale and displays 0, and switching back restores it.
        /// For example, a paper scale of 100 becomes 0 in model mode and returns to 100 in paper
        /// mode. Calls are expected to alternate, because a second Model call in a row stores the
        /// displayed 0.
        /// </summary>
        public void OnModeChanged()
        {
            if (command.SelectDrawingMode == DrawingMode.Model)
            {
                this.modelStandardScale=this.StandardScale;
                this.StandardScale = 0;
            }
            else
            {
                this.StandardScale = this.modelStandardScale;
            }
        }

        /// <summary>
        /// Public entry point that lets outside code raise TextSettingSpuitClicked with its own
        /// sender. The private handler below does the same for the inner button and passes the
        /// inner sender through.
        /// </summary>
        public void OnTextSettingSpuitClicked(object sender, EventArgs e)
        {
            raise_TextSettingSpuitClicked(sender, e);
        }

        private void MeasureStyleSettingControls_TextFormatSpuitButtonClick(object sender, EventArgs e)
        {
            raise_TextSettingSpuitClicked(sender, e);
        }

        private void MeasureStyleSettingControls_StyleDialogChanged(object sender, EventArgs e)
        {
            // Copies the inner Billboard value back to the check box before re-raising. If that
            // changes Checked, CheckBoxBillBoard_CheckedChanged also raises ValueChanged.
            checkBoxBillBoard.Checked = this.measureStyleSettingControls.Billboard;

            raise_StyleDialogChanged(sender, e);
        }

        private void MeasureStyleSettingControls_StyleDialogBeforeCreate(object sender, EventArgs e)
        {
            // Re-raises with this panel as the sender, unlike StyleDialogChanged, which passes the
            // inner sender on.
            raise_StyleDialogBeforeCreate(this, e);
        }

        private void OnRadioButton3DCheckedChanged(object sender, EventArgs e)
        {
            // sender must be a RadioButton. The W×H check box is enabled only while the 3D radio
            // is unchecked.
            RadioButton radioButton3D = (sender as RadioButton);

            SetCheckBoxWHEnabled(!radioButton3D.Checked);
        }

        private void MeasureStyleSettingControls_TextFormatChanged(object sender, EventArgs e)
        {
            // Both the text format change and the measure style change below surface as
            // ValueChanged with this panel as the sender, so listeners can watch a single event.
            raise_ValueChanged(this, EventArgs.Empty);
        }

        private void MeasureStyleSettingControls_MeasureStyleChanged(object sender, EventArgs e)
        {
            raise_ValueChanged(this, EventArgs.Empty);
        }
    }
}
