/*
 * A WinForms user control that edits the fabrication chart options: three text formats (text,
 * number, measure), one measure style with its end mark, and the digits and rounding for spiral
 * duct length. ImportSettings reads LocalSettingsData into private working fields, then the
 * ListInit methods push those values into the controls. The control event handlers write edits
 * back into the same fields, and any edit that differs from the stored value marks the object
 * Custom and clears its preset name. ExportSettings first flushes typed values that raised no
 * event, then writes the fields back. UpdatePanel refreshes the named preset lists that the four
 * drop-down menus offer, and a single context menu is cleared and refilled each time one of them
 * opens.
 */
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Label = System.Windows.Forms.Label;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// 加工図用オプションパネルクラス
    /// </summary>
    public class OptionRectDuctChartPanel : UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Buttons are paired by suffix: etcButton and dropDownButton serve the text format, the
        /// "2" pair the number format, and the "3" pair the measure format; splitButtonEtc4 serves
        /// the measure style.
        /// </summary>
        private FlatButton etcButton3;
        private FlatButton dropDownButton3;
        private FlatButton etcButton2;
        private FlatButton dropDownButton2;
        private FlatButton etcButton;
        private FlatButton dropDownButton;
        private CommandSplitButton splitButtonEtc4;
        private EdgeMarkComboBox comboBoxEdgeMark;
        private FontComboBox comboBoxFamilyName3;
        private ComboBoxWithHeadline comboBoxTextSize3;
        private Label label3;
        private FontComboBox comboBoxFamilyName2;
        private ComboBoxWithHeadline comboBoxRatio2;
        /// <summary>
        /// A single menu shared by all four drop-downs; each opening clears it and refills it with
        /// items whose Tag holds the preset to apply.
        /// </summary>
        private ContextMenuStrip contextMenuStripSizeSet;
        private Label labelSizeName;
        private Label label6;
        private ComboBoxWithHeadline comboBoxRatio3;
        private ComboBoxWithHeadline comboBoxTextSize2;
        private Label label2;
        private FontComboBox comboBoxFamilyName;
        private ComboBoxWithHeadline comboBoxTextSize;
        private ComboBoxWithHeadline comboBoxRatio;
        private PictureBox pictureBox2;
        private Label label5;
        private PictureBox pictureBox1;
        private Label label1;
        private PictureBox pictureBox3;
        private Label label4;
        private ComboBoxWithHeadline comboBoxWithHeadlineDigits;
        private ComboBoxWithHeadline comboBoxWithHeadlineRoundType;
        private Label label7;
        private PictureBox pictureBox4;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Holds the detail dialog only while it is shown modally; each button handler sets it back
        /// to null afterwards.
        /// </summary>
        private TextMeasureStyleDialog dlgStyle;
       
        /// <summary>
        /// Named preset lists shown in the drop-down menus; ImportSettings loads them and
        /// UpdatePanel overwrites them with the parent dialog's copies.
        /// </summary>
        private TextFormatSettings textFormatSettings;
        private MeasureStyleSettings measureStyleSettings;

        /// <summary>
        /// Working state for the text group; transparence is the inverse of the dialog's Background
        /// flag, and the standard scale is -1 when absent from settings until a dialog or the
        /// large-size prompt changes it.
        /// </summary>
        private TextFormatSetting formatText;
        private bool transparenceText;
        private double standardScaleText;

        /// <summary>
        /// Working state for the number group, kept the same way as the text group.
        /// </summary>
        private TextFormatSetting formatNumber;
        private bool transparenceNumber;
        private double standardScaleNumber;

        /// <summary>
        /// Working state for the measure group; it is the only group with a measure style and a
        /// billboard flag, and billboard defaults to true.
        /// </summary>
        private TextFormatSetting formatMeasure;
        private MeasureStyleSetting styleMeasure;
        private bool transparenceMeasure;
        private bool billboardMeasure;
        private double standardScaleMeasure;

        /// <summary>
        /// One-shot flag read and always cleared by comboBoxEdgeMark_SelectedIndexChanged, so it
        /// suppresses custom marking for at most one selection event.
        /// </summary>
        private bool edgeMarkInvalidateMode;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OptionRectDuctChartPanel()
        {
            // If any setup step throws, the partly built control is disposed before the exception
            // is rethrown, so its child controls and container are released.
            try
            {
                // Windowsフォーム デザイナ サポートに必要 
                InitializeComponent();

                // 表示フォントの登録
                Application.DpiHelper.SetupDefaultFont(this);

                // Display title of this settings page.
                this.Text = "加工図";

                // The working objects are created here so that ImportSettings and every handler
                // can dereference them without null checks.
                this.formatText = new TextFormatSetting();
                this.formatNumber = new TextFormatSetting();
                this.formatMeasure = new TextFormatSetting();
                this.styleMeasure = new MeasureStyleSetting();

                this.textFormatSettings = new TextFormatSettings();
                this.measureStyleSettings = new MeasureStyleSettings();

                // リストに値を登録
                string str = "Percent";
                // Preset lists are looked up by name; when a list is missing, the matching boxes
                // get no preset items.
                ValueList percentValueList = Application.ValueLists[str];
                if (percentValueList != null)
                {
                    this.comboBoxRatio.Items.AddRange(percentValueList.GetValueArray());
                    this.comboBoxRatio2.Items.AddRange(percentValueList.GetValueArray());
                    this.comboBoxRatio3.Items.AddRange(percentValueList.GetValueArray());
                }
                string titleTextSize = "TextSizePaper";
                ValueList textSizeValueList = Application.ValueLists[titleTextSize];
                if (textSizeValueList != null)
                {
                    this.comboBoxTextSize.Items.AddRange(textSizeValueList.GetValueArray());
                    this.comboBoxTextSize2.Items.AddRange(textSizeValueList.GetValueArray());
                    this.comboBoxTextSize3.Items.AddRange(textSizeValueList.GetValueArray());
                }

                // The order of these items is significant: Digits and RoundType are saved as
                // indexes into these lists, so Digits 0 is 整数 and 1 is 小数第一位, and RoundType 0, 1
                // and 2 are 四捨五入, 切り上げ and 切り捨て.
                string str19 = "整数";
                this.comboBoxWithHeadlineDigits.Items.Add(str19);

                string str18 = "小数第一位";
                this.comboBoxWithHeadlineDigits.Items.Add(str18);

                string str16 = "四捨五入";
                this.comboBoxWithHeadlineRoundType.Items.Add(str16);

                string str8 = "切り上げ";
                this.comboBoxWithHeadlineRoundType.Items.Add(str8);

                string str2 = "切り捨て";
                this.comboBoxWithHeadlineRoundType.Items.Add(str2);
                // Keeps this instance reachable until this point; the same call closes most
                // methods in this class.
                GC.KeepAlive(this);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Customアンマネージリソースの破棄
        /// </summary>
        /// <param name="disposing">マネージリソースまたアンマネージリソースの破棄の場合true。アンマネージリソースの破棄の場合false</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // On a managed dispose the owned components go first, and the base dispose sits in
            // finally so it still runs if that step throws.
            if (disposing)
            {
                try
                {
                    dsDispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// リソースデータの破棄
        /// </summary>
        private void dsDispose()
        {
            // The container owns contextMenuStripSizeSet, because the menu was created with
            // this.components, so disposing the container also disposes the menu.
            IContainer components1 = this.components;
            if (components1 != null)
            {
                components1.Dispose();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Method required for Designer support-do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(OptionRectDuctChartPanel));
            this.etcButton3 = new FlatButton();
            this.dropDownButton3 = new FlatButton();
            this.etcButton2 = new FlatButton();
            this.dropDownButton2 = new FlatButton();
            this.etcButton = new FlatButton();
            this.dropDownButton = new FlatButton();
            this.splitButtonEtc4 = new CommandSplitButton();
            this.comboBoxEdgeMark = new EdgeMarkComboBox();
            this.comboBoxFamilyName3 = new FontComboBox();
            this.comboBoxTextSize3 = new ComboBoxWithHeadline();
            this.label3 = new Label();
            this.comboBoxFamilyName2 = new FontComboBox();
            this.comboBoxRatio2 = new ComboBoxWithHeadline();
            this.contextMenuStripSizeSet = new ContextMenuStrip(this.components);
            this.labelSizeName = new Label();
            this.label6 = new Label();
            this.comboBoxRatio3 = new ComboBoxWithHeadline();
            this.comboBoxTextSize2 = new ComboBoxWithHeadline();
            this.label2 = new Label();
            this.comboBoxFamilyName = new FontComboBox();
            this.comboBoxTextSize = new ComboBoxWithHeadline();
            this.comboBoxRatio = new ComboBoxWithHeadline();
            this.pictureBox2 = new PictureBox();
            this.label5 = new Label();
            this.pictureBox1 = new PictureBox();
            this.label1 = new Label();
            this.pictureBox3 = new PictureBox();
            this.label4 = new Label();
            this.comboBoxWithHeadlineDigits = new ComboBoxWithHeadline();
            this.comboBoxWithHeadlineRoundType = new ComboBoxWithHeadline();
            this.label7 = new Label();
            this.pictureBox4 = new PictureBox();
            this.groupBox1 = new GroupBox();
            this.groupBox2 = new GroupBox();
            ((ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((ISupportInitialize)(this.pictureBox4)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // etcButton3
            // 
            componentResourceManager.ApplyResources(this.etcButton3, "etcButton3");
            this.etcButton3.ButtonImageKey = "TextFormatDetail";
            this.etcButton3.FlatStyle = false;
            this.etcButton3.Name = "etcButton3";
            this.etcButton3.ShowImage = true;
            this.etcButton3.ShowText = false;
            this.etcButton3.ButtonClick += new EventHandler(this.splitButtonEtc3_ButtonClick);
            // 
            // dropDownButton3
            // 
            componentResourceManager.ApplyResources(this.dropDownButton3, "dropDownButton3");
            this.dropDownButton3.DropDownButton = true;
            this.dropDownButton3.FlatStyle = false;
            this.dropDownButton3.Name = "dropDownButton3";
            this.dropDownButton3.ShowText = false;
            this.dropDownButton3.ButtonClick += new EventHandler(this.splitButtonEtc3_DropDownButtonClick);
            // 
            // etcButton2
            // 
            componentResourceManager.ApplyResources(this.etcButton2, "etcButton2");
            this.etcButton2.ButtonImageKey = "TextFormatDetail";
            this.etcButton2.FlatStyle = false;
            this.etcButton2.Name = "etcButton2";
            this.etcButton2.ShowImage = true;
            this.etcButton2.ShowText = false;
            this.etcButton2.ButtonClick += new EventHandler(this.splitButtonEtc2_ButtonClick);
            // 
            // dropDownButton2
            // 
            componentResourceManager.ApplyResources(this.dropDownButton2, "dropDownButton2");
            this.dropDownButton2.DropDownButton = true;
            this.dropDownButton2.FlatStyle = false;
            this.dropDownButton2.Name = "dropDownButton2";
            this.dropDownButton2.ShowText = false;
            this.dropDownButton2.ButtonClick += new EventHandler(this.splitButtonEtc2_DropDownButtonClick);
            // 
            // etcButton
            // 
            componentResourceManager.ApplyResources(this.etcButton, "etcButton");
            this.etcButton.ButtonImageKey = "TextFormatDetail";
            this.etcButton.FlatStyle = false;
            this.etcButton.Name = "etcButton";
            this.etcButton.ShowImage = true;
            this.etcButton.ShowText = false;
            this.etcButton.ButtonClick += new EventHandler(this.splitButtonEtc_ButtonClick);
            // 
            // dropDownButton
            // 
            componentResourceManager.ApplyResources(this.dropDownButton, "dropDownButton");
            this.dropDownButton.DropDownButton = true;
            this.dropDownButton.FlatStyle = false;
            this.dropDownButton.Name = "dropDownButton";
            this.dropDownButton.ShowText = false;
            this.dropDownButton.ButtonClick += new EventHandler(this.splitButtonEtc_DropDownButtonClick);
            // 
            // splitButtonEtc4
            // 
            componentResourceManager.ApplyResources(this.splitButtonEtc4, "splitButtonEtc4");
            this.splitButtonEtc4.ButtonImageKey = "MeasureStyleDetail";
            this.splitButtonEtc4.DropDownStyle = CommandSplitButton.DropDownStyleFlags.SeparateText;
            this.splitButtonEtc4.FlatStyle = false;
            this.splitButtonEtc4.HelpTopic = null;
            this.splitButtonEtc4.Name = "splitButtonEtc4";
            this.splitButtonEtc4.ShowImage = true;
            this.splitButtonEtc4.ShowText = false;
            this.splitButtonEtc4.TextHorizontalAlignment = SplitFlatButton.TextAlignment.Center;
            this.splitButtonEtc4.VerticalSplitSize = 22;
            this.splitButtonEtc4.DropDownButtonClick += new EventHandler(this.splitButtonEtc4_DropDownButtonClick);
            this.splitButtonEtc4.ButtonClick += new EventHandler(this.splitButtonEtc4_ButtonClick);
            // 
            // comboBoxEdgeMark
            // 
            componentResourceManager.ApplyResources(this.comboBoxEdgeMark, "comboBoxEdgeMark");
            this.comboBoxEdgeMark.BoxOnly = true;
            this.comboBoxEdgeMark.Name = "comboBoxEdgeMark";
            this.comboBoxEdgeMark.SelectedIndexChanged += new EventHandler(this.comboBoxEdgeMark_SelectedIndexChanged);
            // 
            // comboBoxFamilyName3
            // 
            componentResourceManager.ApplyResources(this.comboBoxFamilyName3, "comboBoxFamilyName3");
            this.comboBoxFamilyName3.BoxOnly = true;
            this.comboBoxFamilyName3.Name = "comboBoxFamilyName3";
            this.comboBoxFamilyName3.SelectedIndexChanged += new EventHandler(this.comboBoxFamilyName3_SelectedIndexChanged);
            // 
            // comboBoxTextSize3
            // 
            componentResourceManager.ApplyResources(this.comboBoxTextSize3, "comboBoxTextSize3");
            this.comboBoxTextSize3.Name = "comboBoxTextSize3";
            this.comboBoxTextSize3.Style = ValueBoxStyle.SingleLine;
            this.comboBoxTextSize3.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxTextSize3.SelectedIndexChanged += new EventHandler(this.comboBoxTextSize3_TextChanged);
            // 
            // label3
            // 
            componentResourceManager.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // comboBoxFamilyName2
            // 
            componentResourceManager.ApplyResources(this.comboBoxFamilyName2, "comboBoxFamilyName2");
            this.comboBoxFamilyName2.BoxOnly = true;
            this.comboBoxFamilyName2.Name = "comboBoxFamilyName2";
            this.comboBoxFamilyName2.SelectedIndexChanged += new EventHandler(this.comboBoxFamilyName2_SelectedIndexChanged);
            // 
            // comboBoxRatio2
            // 
            componentResourceManager.ApplyResources(this.comboBoxRatio2, "comboBoxRatio2");
            this.comboBoxRatio2.Name = "comboBoxRatio2";
            this.comboBoxRatio2.Style = ValueBoxStyle.SingleLine;
            this.comboBoxRatio2.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxRatio2.SelectedIndexChanged += new EventHandler(this.comboBoxRatio2_TextChanged);
            // 
            // contextMenuStripSizeSet
            // 
            componentResourceManager.ApplyResources(this.contextMenuStripSizeSet, "contextMenuStripSizeSet");
            this.contextMenuStripSizeSet.Name = "contextMenuStripSizeSet";
            // 
            // labelSizeName
            // 
            componentResourceManager.ApplyResources(this.labelSizeName, "labelSizeName");
            this.labelSizeName.Name = "labelSizeName";
            // 
            // label6
            // 
            componentResourceManager.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // comboBoxRatio3
            // 
            componentResourceManager.ApplyResources(this.comboBoxRatio3, "comboBoxRatio3");
            this.comboBoxRatio3.Name = "comboBoxRatio3";
            this.comboBoxRatio3.Style = ValueBoxStyle.SingleLine;
            this.comboBoxRatio3.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxRatio3.SelectedIndexChanged += new EventHandler(this.comboBoxRatio3_TextChanged);
            // 
            // comboBoxTextSize2
            // 
            componentResourceManager.ApplyResources(this.comboBoxTextSize2, "comboBoxTextSize2");
            this.comboBoxTextSize2.Name = "comboBoxTextSize2";
            this.comboBoxTextSize2.Style = ValueBoxStyle.SingleLine;
            this.comboBoxTextSize2.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxTextSize2.SelectedIndexChanged += new EventHandler(this.comboBoxTextSize2_TextChanged);
            // 
            // label2
            // 
            componentResourceManager.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBoxFamilyName
            // 
            componentResourceManager.ApplyResources(this.comboBoxFamilyName, "comboBoxFamilyName");
            this.comboBoxFamilyName.BoxOnly = true;
            this.comboBoxFamilyName.Name = "comboBoxFamilyName";
            this.comboBoxFamilyName.SelectedIndexChanged += new EventHandler(this.comboBoxFamilyName_SelectedIndexChanged);
            // 
            // comboBoxTextSize
            // 
            componentResourceManager.ApplyResources(this.comboBoxTextSize, "comboBoxTextSize");
            this.comboBoxTextSize.Name = "comboBoxTextSize";
            this.comboBoxTextSize.Style = ValueBoxStyle.SingleLine;
            this.comboBoxTextSize.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxTextSize.SelectedIndexChanged += new EventHandler(this.comboBoxTextSize_TextChanged);
            // 
            // comboBoxRatio
            // 
            componentResourceManager.ApplyResources(this.comboBoxRatio, "comboBoxRatio");
            this.comboBoxRatio.Name = "comboBoxRatio";
            this.comboBoxRatio.Style = ValueBoxStyle.SingleLine;
            this.comboBoxRatio.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
            this.comboBoxRatio.SelectedIndexChanged += new EventHandler(this.comboBoxRatio_TextChanged);
            // 
            // pictureBox2
            // 
            componentResourceManager.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.BorderStyle = BorderStyle.FixedSingle;
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // label5
            // 
            componentResourceManager.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // pictureBox1
            // 
            componentResourceManager.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BorderStyle = BorderStyle.FixedSingle;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            componentResourceManager.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // pictureBox3
            // 
            componentResourceManager.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.BorderStyle = BorderStyle.FixedSingle;
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // label4
            // 
            componentResourceManager.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // comboBoxWithHeadlineDigits
            // 
            componentResourceManager.ApplyResources(this.comboBoxWithHeadlineDigits, "comboBoxWithHeadlineDigits");
            this.comboBoxWithHeadlineDigits.Name = "comboBoxWithHeadlineDigits";
            this.comboBoxWithHeadlineDigits.Style = ValueBoxStyle.DropDownList;
            // 
            // comboBoxWithHeadlineRoundType
            // 
            componentResourceManager.ApplyResources(this.comboBoxWithHeadlineRoundType, "comboBoxWithHeadlineRoundType");
            this.comboBoxWithHeadlineRoundType.DropDownHeight = 310;
            this.comboBoxWithHeadlineRoundType.Name = "comboBoxWithHeadlineRoundType";
            this.comboBoxWithHeadlineRoundType.Style = ValueBoxStyle.DropDownList;
            // 
            // label7
            // 
            componentResourceManager.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // pictureBox4
            // 
            componentResourceManager.ApplyResources(this.pictureBox4, "pictureBox4");
            this.pictureBox4.BorderStyle = BorderStyle.FixedSingle;
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.TabStop = false;
            // 
            // groupBox1
            // 
            componentResourceManager.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(label4);
            this.groupBox1.Controls.Add(label6);
            this.groupBox1.Controls.Add(splitButtonEtc4);
            this.groupBox1.Controls.Add(comboBoxRatio3);
            this.groupBox1.Controls.Add(comboBoxRatio2);
            this.groupBox1.Controls.Add(comboBoxEdgeMark);
            this.groupBox1.Controls.Add(comboBoxTextSize2);
            this.groupBox1.Controls.Add(comboBoxFamilyName2);
            this.groupBox1.Controls.Add(labelSizeName);
            this.groupBox1.Controls.Add(label2);
            this.groupBox1.Controls.Add(label3);
            this.groupBox1.Controls.Add(etcButton3);
            this.groupBox1.Controls.Add(comboBoxFamilyName);
            this.groupBox1.Controls.Add(pictureBox3);
            this.groupBox1.Controls.Add(comboBoxTextSize3);
            this.groupBox1.Controls.Add(dropDownButton3);
            this.groupBox1.Controls.Add(comboBoxTextSize);
            this.groupBox1.Controls.Add(label1);
            this.groupBox1.Controls.Add(comboBoxFamilyName3);
            this.groupBox1.Controls.Add(etcButton2);
            this.groupBox1.Controls.Add(comboBoxRatio);
            this.groupBox1.Controls.Add(pictureBox1);
            this.groupBox1.Controls.Add(dropDownButton);
            this.groupBox1.Controls.Add(dropDownButton2);
            this.groupBox1.Controls.Add(pictureBox2);
            this.groupBox1.Controls.Add(label5);
            this.groupBox1.Controls.Add(etcButton);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            componentResourceManager.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(label7);
            this.groupBox2.Controls.Add(pictureBox4);
            this.groupBox2.Controls.Add(comboBoxWithHeadlineRoundType);
            this.groupBox2.Controls.Add(comboBoxWithHeadlineDigits);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // OptionRectDuctChartPanel
            // 
            componentResourceManager.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "OptionRectDuctChartPanel";
            ((ISupportInitialize)(this.pictureBox2)).EndInit();
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            ((ISupportInitialize)(this.pictureBox3)).EndInit();
            ((ISupportInitialize)(this.pictureBox4)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }

        #region プロパティ

        /// <summary>
        /// 集計の単位
        /// </summary>
        public int Digits
        {
            get
            {
                // Returns -1 when nothing is selected.
                int nI1 = this.comboBoxWithHeadlineDigits.SelectedIndex;
                GC.KeepAlive(this);
                return nI1;
            }
            set
            {
                // Values outside the list fall back to the first item; with the two items added in
                // the constructor, a stored 5 or -1 becomes 0.
                if (value >= 0 && value < this.comboBoxWithHeadlineDigits.Items.Count)
                {
                    this.comboBoxWithHeadlineDigits.SelectedIndex = value;
                }
                else
                {
                    this.comboBoxWithHeadlineDigits.SelectedIndex = 0;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 丸め種別
        /// </summary>
        public int RoundType
        {
            get
            {
                // Returns -1 when nothing is selected.
                int nI1 = this.comboBoxWithHeadlineRoundType.SelectedIndex;
                GC.KeepAlive(this);
                return nI1;
            }
            set
            {
                // The list has three items, so for example a stored 3 falls back to 0.
                if (value >= 0 && value < this.comboBoxWithHeadlineRoundType.Items.Count)
                {
                    this.comboBoxWithHeadlineRoundType.SelectedIndex = value;
                }
                else
                {
                    this.comboBoxWithHeadlineRoundType.SelectedIndex = 0;
                }
                GC.KeepAlive(this);
            }
        }

        #endregion プロパティ

        #region パブリックメソッド

        /// <summary>
        /// ローカル設定パネルへの読み込み処理
        /// </summary>
        /// <param name="data">設定クラス</param>
        public virtual void ImportSettings(LocalSettingsData data)
        {
            // The named lists are loaded first because the measure fallback below searches the
            // text formats by name.
            this.textFormatSettings.Load(data.LocalSettings);
            this.measureStyleSettings.Load(data.LocalSettings);

            // When a key is absent, transparence defaults to false, the standard scales to -1 and
            // billboard to true.
            this.transparenceText = data.LocalSettings.GetBoolean("StaticSettings.Drawing.FabricateDuctChart.TextTransparence", false);
            this.transparenceNumber = data.LocalSettings.GetBoolean("StaticSettings.Drawing.FabricateDuctChart.NumberTransparence", false);
            this.transparenceMeasure = data.LocalSettings.GetBoolean("StaticSettings.Drawing.FabricateDuctChart.MeasureTransparence", false);
            this.standardScaleText = data.LocalSettings.GetDouble("StaticSettings.Drawing.FabricateDuctChart.TextStandardScale", -1);
            this.standardScaleNumber = data.LocalSettings.GetDouble("StaticSettings.Drawing.FabricateDuctChart.NumberStandardScale", -1);
            this.standardScaleMeasure = data.LocalSettings.GetDouble("StaticSettings.Drawing.FabricateDuctChart.MeasureStandardScale", -1);
            this.billboardMeasure = data.LocalSettings.GetBoolean("StaticSettings.Drawing.FabricateDuctChart.MeasureBillboard", true);

            // The values pass through the property setters, which clamp an out-of-range index to
            // 0.
            this.Digits = data.LocalSettings.GetInt32("Fabricate.SpiralDuct.Length.Digits", 0);
            this.RoundType = data.LocalSettings.GetInt32("Fabricate.SpiralDuct.Length.RoundType", 0);

            // The saved command format is tried first. If Load reports false, the default format
            // whose index is stored under the RouteInfomation key is used; for example, index 2
            // gives the prefix "Default.TextFormatSettings.2.".
            string t1 = "Cmd.FabricateDuctChart.Text.";
            if (!this.formatText.Load(t1, data.LocalSettings))
            {
                int nI1 = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.RouteInfomation", 0);
                this.formatText.Load("Default.TextFormatSettings." + nI1 + ".", data.LocalSettings);
            }

            // The number format falls back to the same default index as the text format.
            string t2 = "Cmd.FabricateDuctChart.Number.";
            if (!this.formatNumber.Load(t2, data.LocalSettings))
            {
                int nI2 = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.RouteInfomation", 0);
                this.formatNumber.Load("Default.TextFormatSettings." + nI2 + ".", data.LocalSettings);
            }

            // The style is tried under the prefix that ExportSettings writes, then under the plain
            // "Measure." prefix. If both fail, the default style and the default measure format
            // are taken by their stored indexes.
            string t3 = "Cmd.FabricateDuctChart.Measure.Style.";
            if (!this.styleMeasure.Load(t3, data.LocalSettings))
            {
                string t4 = "Cmd.FabricateDuctChart.Measure.";
                if (!this.styleMeasure.Load(t4, data.LocalSettings))
                {
                    int nI3 = data.LocalSettings.GetInt32("Default.MeasureStyleSettings.Index.Measure", 0);
                    this.styleMeasure.Load("Default.MeasureStyleSettings." + nI3 + ".", data.LocalSettings);
                    int nI4 = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.Measure", 0);
                    this.formatMeasure.Load("Default.TextFormatSettings." + nI4 + ".", data.LocalSettings);
                }
                else
                {
                    // The style came from the plain prefix, so its text format is found by
                    // matching the style's FormatName against the named formats, and the first
                    // match is copied. For example, with formats named A, B and C and a style
                    // naming B, index 1 is copied and the loop stops. A count of zero skips the
                    // loop.
                    int nF3 = this.textFormatSettings.Count;
                    TextFormatSettings textFormatSettings = new TextFormatSettings();
                    textFormatSettings.Load(data.LocalSettings);
                    bool found = false;
                    int index = 0;
                    if (index < nF3)
                    {
                        do
                        {
                            TextFormatSetting setting = textFormatSettings[index];
                            if (setting.FormatName == this.styleMeasure.FormatName)
                            {
                                this.formatMeasure.Copy(setting);
                                found = true;
                                break;
                            }
                            else
                            {
                                index += 1;
                            }
                        }
                        while (index < nF3);
                    }
                    // If no name matched, the default measure format is used.
                    if (!found)
                    {
                        int nI6 = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.Measure", 0);
                        this.formatMeasure.Load("Default.TextFormatSettings." + nI6 + ".", data.LocalSettings);
                    }
                }
            }
            else
            {
                // The style came from the Style prefix, so its format is read from the companion
                // Format prefix that ExportSettings writes alongside it.
                string t5 = "Cmd.FabricateDuctChart.Measure.Format.";
                if (!this.formatMeasure.Load(t5, data.LocalSettings))
                {
                    int nI7 = data.LocalSettings.GetInt32("Default.TextFormatSettings.Index.Measure", 0);
                    this.formatMeasure.Load("Default.TextFormatSettings." + nI7 + ".", data.LocalSettings);
                }
            }
            // Setting the edge-mark combo from code raises SelectedIndexChanged. This flag makes
            // that one event skip the custom marking, so a freshly loaded style keeps its
            // StyleName. It is raised only when the loaded arrow changes the selection, since an
            // unchanged selection raises no event and the flag would swallow the user's next edit.
            this.edgeMarkInvalidateMode = this.comboBoxEdgeMark.SelectedEdgeMarkName != this.styleMeasure.ArrowType1;
            // Each call passes the field itself, so the copy has no effect and the call only
            // refreshes the controls from the loaded values.
            ListInitText(this.formatText);
            ListInitNumber(this.formatNumber);
            ListInitMeasureFormat(this.formatMeasure);
            ListInitMeasureStyle(this.styleMeasure);
        }

        /// <summary>
        /// ローカル設定パネルからの書き込み処理
        /// </summary>
        /// <param name="data">設定クラス</param>
        /// <param name="status">設定の状態</param>
        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            // The size and ratio boxes are wired to SelectedIndexChanged only, so a value typed without
            // choosing a list item reaches the formats here. This comes before the standard scales are
            // saved, because a size handler may reset one; it opens its dialog only for a changed size.
            // A ratio box is compared by the expression that filled it, so an untouched box leaves a
            // named format as it is.
            comboBoxTextSize_TextChanged(this.comboBoxTextSize, EventArgs.Empty);
            // These calls run only when the size differs from the format, so an untouched box
            // neither marks the format custom nor prompts.
            comboBoxTextSize2_TextChanged(this.comboBoxTextSize2, EventArgs.Empty);
            comboBoxTextSize3_TextChanged(this.comboBoxTextSize3, EventArgs.Empty);
            // The handler compares ValueDouble * 0.01 with the stored factor, which need not
            // reproduce the stored double exactly. Comparing against Magnification * 100 instead
            // matches the expression used to fill the box; for example, 0.8 was shown as 0.8 *
            // 100.
            if (this.comboBoxRatio.ValueDouble != this.formatText.Magnification * 100)
            {
                comboBoxRatio_TextChanged(this.comboBoxRatio, EventArgs.Empty);
            }
            if (this.comboBoxRatio2.ValueDouble != this.formatNumber.Magnification * 100)
            {
                comboBoxRatio2_TextChanged(this.comboBoxRatio2, EventArgs.Empty);
            }
            if (this.comboBoxRatio3.ValueDouble != this.formatMeasure.Magnification * 100)
            {
                comboBoxRatio3_TextChanged(this.comboBoxRatio3, EventArgs.Empty);
            }
            // The scales are written only after the handlers above, because a Yes in the
            // large-size prompt changes them to 1.0.
            data.LocalSettings.set_Boolean("StaticSettings.Drawing.FabricateDuctChart.TextTransparence", this.transparenceText);
            data.LocalSettings.set_Boolean("StaticSettings.Drawing.FabricateDuctChart.NumberTransparence", this.transparenceNumber);
            data.LocalSettings.set_Boolean("StaticSettings.Drawing.FabricateDuctChart.MeasureTransparence", this.transparenceMeasure);
            data.LocalSettings.set_Double("StaticSettings.Drawing.FabricateDuctChart.TextStandardScale", this.standardScaleText);
            data.LocalSettings.set_Double("StaticSettings.Drawing.FabricateDuctChart.NumberStandardScale", this.standardScaleNumber);
            data.LocalSettings.set_Double("StaticSettings.Drawing.FabricateDuctChart.MeasureStandardScale", this.standardScaleMeasure);
            data.LocalSettings.set_Boolean("StaticSettings.Drawing.FabricateDuctChart.MeasureBillboard", this.billboardMeasure);
            // Digits and RoundType are stored as list indexes, the same indexes ImportSettings
            // restores.
            string t1 = "Fabricate.SpiralDuct.Length.Digits";
            data.LocalSettings.set_Int32(t1, this.Digits);
            string t2 = "Fabricate.SpiralDuct.Length.RoundType";
            data.LocalSettings.set_Int32(t2, this.RoundType);
            // These prefixes are the first ones ImportSettings tries, so a saved panel reloads
            // through the direct branches rather than the defaults.
            this.formatText?.Save("Cmd.FabricateDuctChart.Text.", data.LocalSettings);
            this.formatNumber?.Save("Cmd.FabricateDuctChart.Number.", data.LocalSettings);
            this.formatMeasure?.Save("Cmd.FabricateDuctChart.Measure.Format.", data.LocalSettings);
            this.styleMeasure?.Save("Cmd.FabricateDuctChart.Measure.Style.", data.LocalSettings);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ローカル設定ダイアログのページ担当パネルの更新を行なう
        /// </summary>
        /// <param name="dialog">親ダイアログ</param>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
            // A null from the dialog leaves the current list unchanged. Copy fills the existing
            // objects, so the fields keep their references.
            TextFormatSettings textFormatSettings = dialog.GetTextFormatSettings();
            if (textFormatSettings != null)
            {
                this.textFormatSettings.Copy(textFormatSettings);
            }
            MeasureStyleSettings measureStyleSettings = dialog.GetMeasureStyleSettings();
            if (measureStyleSettings != null)
            {
                this.measureStyleSettings.Copy(measureStyleSettings);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 親ダイアログの所持しているボタン押下を通知する
        /// </summary>
        /// <param name="args">操作情報</param>
        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }

        /// <summary>
        /// EnterKeyによる入力フォーカス移動要求コールバック
        /// </summary>
        /// <param name="list">フォーカス移動可能グループリスト</param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Sizes form Enter-key group 0 and ratios form group 1.
            list.Add(this.comboBoxTextSize, 0);
            list.Add(this.comboBoxTextSize2, 0);
            list.Add(this.comboBoxTextSize3, 0);
            list.Add(this.comboBoxRatio, 1);
            list.Add(this.comboBoxRatio2, 1);
            list.Add(this.comboBoxRatio3, 1);
            GC.KeepAlive(this);
        }

        #endregion パブリックメソッド

        #region プライベートメソッド

        /// <summary>
        /// Copies the chosen preset into the working text format; a null argument, such as a menu
        /// Tag that is not a TextFormatSetting, only refreshes the controls. The ratio box shows
        /// percent, so a Magnification of 0.75 appears as 75.
        /// </summary>
        protected void ListInitText(TextFormatSetting settingSel)
        {

            if (settingSel != null)
            {
                this.formatText.Copy(settingSel);
            }
            this.comboBoxFamilyName.FamilyName = this.formatText.FamilyName;
            this.comboBoxTextSize.ValueDouble = this.formatText.TextSize;
            this.comboBoxRatio.ValueDouble = this.formatText.Magnification * 100;
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Same as ListInitText, applied to the number format and its three controls.
        /// </summary>
        protected void ListInitNumber(TextFormatSetting settingSel)
        {

            if (settingSel != null)
            {
                this.formatNumber.Copy(settingSel);
            }
            this.comboBoxFamilyName2.FamilyName = this.formatNumber.FamilyName;
            this.comboBoxTextSize2.ValueDouble = this.formatNumber.TextSize;
            this.comboBoxRatio2.ValueDouble = this.formatNumber.Magnification * 100;
            GC.KeepAlive(this);
        }


        /// <summary>
        /// Same as ListInitText, applied to the measure format and its three controls.
        /// </summary>
        protected void ListInitMeasureFormat(TextFormatSetting settingSel)
        {

            if (settingSel != null)
            {
                this.formatMeasure.Copy(settingSel);
            }
            this.comboBoxFamilyName3.FamilyName = this.formatMeasure.FamilyName;
            this.comboBoxTextSize3.ValueDouble = this.formatMeasure.TextSize;
            this.comboBoxRatio3.ValueDouble = this.formatMeasure.Magnification * 100;
            GC.KeepAlive(this);
        }


        /// <summary>
        /// The flag is set before Copy because the check needs the old arrow type. When the arrow
        /// changes, or the box has no mark yet, setting SelectedEdgeMarkName below raises one
        /// selection event, and the flag stops that event from clearing the copied StyleName.
        /// </summary>
        protected void ListInitMeasureStyle(MeasureStyleSetting settingSel)
        {

            if (settingSel != null)
            {
                if (string.IsNullOrEmpty(this.comboBoxEdgeMark.SelectedEdgeMarkName)
                    || settingSel.ArrowType1 != this.styleMeasure.ArrowType1)
                {
                    this.edgeMarkInvalidateMode = true;
                }
                this.styleMeasure.Copy(settingSel);
            }
            this.comboBoxEdgeMark.SelectedEdgeMarkName = this.styleMeasure.ArrowType1;
            GC.KeepAlive(this);
        }

        #region イベント

        /// <summary>
        /// Applies the text preset stored in the clicked item's Tag. A size of 50 or more with a
        /// standard scale other than 1 prompts, unless the shared IgnoreScalingReal parameter is
        /// set; for example, a preset with size 60 while the scale is still -1 prompts. A Yes sets
        /// the scale to 1.0. The dialog's IsNext is saved to that parameter, which also silences
        /// the prompt in the other groups and in the size boxes.
        /// </summary>
        private void OnClickMenuStripSizeSetText(object sender, EventArgs e)
        {
            if (sender is ToolStripItem toolStripItem)
            {
                ListInitText(toolStripItem.Tag as TextFormatSetting);

                // ダイアログの取得
                if ((this.formatText.TextSize >= 50) && this.standardScaleText != 1)
                {
                    string t1 = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
                    if (!Application.Parameters.GetBoolean(t1, false))
                    {
                        TextCreatePanelInformationDialog textCreatePanelInformationDialog = new TextCreatePanelInformationDialog();
                        if (Application.ModalDialog.Show(textCreatePanelInformationDialog) == DialogResult.Yes)
                        {
                            standardScaleText = 1.0;
                        }
                        string t2 = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
                        Application.Parameters.set_Boolean(t2, textCreatePanelInformationDialog.IsNext);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same flow as the text menu, applied to the number format and its standard scale.
        /// </summary>
        private void OnClickMenuStripSizeSetNumber(object sender, EventArgs e)
        {
            if (sender is ToolStripItem toolStripItem)
            {
                ListInitNumber(toolStripItem.Tag as TextFormatSetting);

                // ダイアログの取得
                if ((this.formatNumber.TextSize >= 50) && this.standardScaleNumber != 1)
                {
                    string t1 = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
                    if (!Application.Parameters.GetBoolean(t1, false))
                    {
                        TextCreatePanelInformationDialog textCreatePanelInformationDialog = new TextCreatePanelInformationDialog();
                        if (Application.ModalDialog.Show(textCreatePanelInformationDialog) == System.Windows.Forms.DialogResult.Yes)
                        {
                            standardScaleNumber = 1.0;
                        }
                        string t2 = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
                        Application.Parameters.set_Boolean(t2, textCreatePanelInformationDialog.IsNext);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same flow as the text menu, applied to the measure format and its standard scale.
        /// </summary>
        private void OnClickMenuStripSizeSetMeasure(object sender, EventArgs e)
        {
            if (sender is ToolStripItem toolStripItem)
            {
                ListInitMeasureFormat(toolStripItem.Tag as TextFormatSetting);

                // ダイアログの取得
                if ((this.formatMeasure.TextSize >= 50) && this.standardScaleMeasure != 1)
                {
                    string t1 = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
                    if (!Application.Parameters.GetBoolean(t1, false))
                    {
                        TextCreatePanelInformationDialog textCreatePanelInformationDialog = new TextCreatePanelInformationDialog();
                        if (Application.ModalDialog.Show(textCreatePanelInformationDialog) == System.Windows.Forms.DialogResult.Yes)
                        {
                            this.standardScaleMeasure = 1.0;
                        }
                        string t2 = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
                        Application.Parameters.set_Boolean(t2, textCreatePanelInformationDialog.IsNext);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies the measure style stored in the clicked item's Tag, which also updates the
        /// edge-mark box.
        /// </summary>
        private void OnClickMenuStripStyleSetMeasure(object sender, EventArgs e)
        {
            if (sender is ToolStripItem toolStripItem)
            {
                ListInitMeasureStyle(toolStripItem.Tag as MeasureStyleSetting);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// A family that differs from the stored one turns the format into an unnamed custom format
        /// before the new family is stored; a family equal to the stored one leaves the preset name
        /// as it is.
        /// </summary>
        private void comboBoxFamilyName_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.formatText.FamilyName != this.comboBoxFamilyName.FamilyName)
            {
                this.formatText.Custom = true;
                this.formatText.FormatName = "";
            }
            this.formatText.FamilyName = this.comboBoxFamilyName.FamilyName;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The old size is read before assignment so that only a real change marks the format
        /// custom and may prompt. For example, 2.5 to 60 with the scale at -1 prompts, while 60 to
        /// 60 does not, which is why ExportSettings can call this handler without side effects.
        /// </summary>
        private void comboBoxTextSize_TextChanged(object sender, EventArgs e)
        {
            double nF1 = this.formatText.TextSize;
            if (nF1 != this.comboBoxTextSize.ValueDouble)
            {
                this.formatText.Custom = true;
                this.formatText.FormatName = "";

                // ダイアログの取得
                if ((this.comboBoxTextSize.ValueDouble >= 50) && (this.standardScaleText != 1))
                {
                    string t1 = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
                    if (!Application.Parameters.GetBoolean(t1, false))
                    {
                        TextCreatePanelInformationDialog textCreatePanelInformationDialog = new TextCreatePanelInformationDialog();
                        if (Application.ModalDialog.Show(textCreatePanelInformationDialog) == System.Windows.Forms.DialogResult.Yes)
                        {
                            this.standardScaleText = 1.0;
                        }
                        string t2 = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
                        Application.Parameters.set_Boolean(t2, textCreatePanelInformationDialog.IsNext);
                    }
                }
            }
            this.formatText.TextSize = this.comboBoxTextSize.ValueDouble;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Converts percent to a factor, for example 120 to 1.2, and marks the format custom when
        /// the factor differs.
        /// </summary>
        private void comboBoxRatio_TextChanged(object sender, EventArgs e)
        {
            TextFormatSetting textFormatSetting = this.formatText;
            double magnification = this.comboBoxRatio.ValueDouble * 0.01;
            if (textFormatSetting.Magnification != magnification)
            {
                this.formatText.Custom = true;
                this.formatText.FormatName = "";
            }
            double ratio = this.comboBoxRatio.ValueDouble * 0.01;
            this.formatText.Magnification = ratio;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Opens the text format dialog positioned like a drop-down under etcButton, seeded with
        /// the working format, background and scale. On OK the results are copied back; any other
        /// result leaves the working state unchanged.
        /// </summary>
        private void splitButtonEtc_ButtonClick(object sender, EventArgs e)
        {
            this.dlgStyle = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.TextFormat);
            Size size = this.dlgStyle.Size;
            Rectangle bounds = this.etcButton.Bounds;
            Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(bounds), size);
            this.dlgStyle.Bounds = dropDownBounds;
            this.dlgStyle.TabPageIndex = 0;
            this.dlgStyle.Format = this.formatText;
            this.dlgStyle.Background = (!this.transparenceText);
            this.dlgStyle.StandardScale = this.standardScaleText;
            if (Application.ModalDialog.Show(this.dlgStyle) == DialogResult.OK)
            {
                ListInitText(this.dlgStyle.Format);
                this.transparenceText = (!this.dlgStyle.Background);
                this.standardScaleText = this.dlgStyle.StandardScale;
            }
            this.dlgStyle = null;
        }

        /// <summary>
        /// Rebuilds the shared menu with one item per named text format, tags each item with its
        /// format, and shows the menu just below the drop-down button. An empty list shows an empty
        /// menu.
        /// </summary>
        private void splitButtonEtc_DropDownButtonClick(object sender, System.EventArgs e)
        {
            this.contextMenuStripSizeSet.Items.Clear();
            int nF1 = this.textFormatSettings.Count;
            int index = 0;
            if (0 < nF1)
            {
                do
                {
                    int nI2 = 0;
                    TextFormatSetting textFormatSetting = this.textFormatSettings[index];
                    string formatName = textFormatSetting.FormatName;
                    this.contextMenuStripSizeSet.Items.Add(formatName, null, new EventHandler(OnClickMenuStripSizeSetText));
                    nI2 = this.contextMenuStripSizeSet.Items.Count - 1;
                    this.contextMenuStripSizeSet.Items[nI2].Tag = textFormatSetting;
                    index += 1;
                }
                while (index < nF1);
            }
            Control ctrl = this.dropDownButton;
            this.contextMenuStripSizeSet.Show(ctrl, 0, this.dropDownButton.Height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Number-group counterpart of comboBoxFamilyName_SelectedIndexChanged.
        /// </summary>
        private void comboBoxFamilyName2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.formatNumber.FamilyName != this.comboBoxFamilyName2.FamilyName)
            {
                this.formatNumber.Custom = true;
                this.formatNumber.FormatName = "";
            }
            this.formatNumber.FamilyName = this.comboBoxFamilyName2.FamilyName;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Number-group counterpart of comboBoxTextSize_TextChanged; it uses and may reset
        /// standardScaleNumber.
        /// </summary>
        private void comboBoxTextSize2_TextChanged(object sender, EventArgs e)
        {
            double textSize = this.formatNumber.TextSize;
            if (textSize != this.comboBoxTextSize2.ValueDouble)
            {
                this.formatNumber.Custom = true;
                this.formatNumber.FormatName = "";

                // ダイアログの取得
                if ((this.comboBoxTextSize2.ValueDouble >= 50) && (this.standardScaleNumber != 1))
                {
                    string t1 = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
                    if (!Application.Parameters.GetBoolean(t1, false))
                    {
                        TextCreatePanelInformationDialog textCreatePanelInformationDialog = new TextCreatePanelInformationDialog();
                        if (Application.ModalDialog.Show(textCreatePanelInformationDialog) == System.Windows.Forms.DialogResult.Yes)
                        {
                            this.standardScaleNumber = 1.0;
                        }
                        string t2 = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
                        Application.Parameters.set_Boolean(t2, textCreatePanelInformationDialog.IsNext);
                    }
                }
            }
            this.formatNumber.TextSize = this.comboBoxTextSize2.ValueDouble;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Percent-to-factor conversion for the number format; for example, 80 gives 0.8.
        /// </summary>
        private void comboBoxRatio2_TextChanged(object sender, EventArgs e)
        {
            TextFormatSetting textFormatSetting = this.formatNumber;
            double magnification = this.comboBoxRatio2.ValueDouble * 0.01;
            if (textFormatSetting.Magnification != magnification)
            {
                this.formatNumber.Custom = true;
                this.formatNumber.FormatName = "";
            }
            double newMagnification = this.comboBoxRatio2.ValueDouble * 0.01;
            this.formatNumber.Magnification = newMagnification;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Number-group counterpart of splitButtonEtc_ButtonClick, anchored under etcButton2.
        /// </summary>
        private void splitButtonEtc2_ButtonClick(object sender, EventArgs e)
        {
            this.dlgStyle = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.TextFormat);
            Size size = this.dlgStyle.Size;
            Rectangle bounds = this.etcButton2.Bounds;
            Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(bounds), size);
            this.dlgStyle.Bounds = dropDownBounds;
            this.dlgStyle.TabPageIndex = 0;
            this.dlgStyle.Format = this.formatNumber;
            this.dlgStyle.Background = (!this.transparenceNumber);
            this.dlgStyle.StandardScale = this.standardScaleNumber;
            if (Application.ModalDialog.Show(this.dlgStyle) == DialogResult.OK)
            {
                ListInitNumber(this.dlgStyle.Format);
                this.transparenceNumber = (!this.dlgStyle.Background);
                this.standardScaleNumber = this.dlgStyle.StandardScale;
            }
            this.dlgStyle = null;
        }

        /// <summary>
        /// Number-group counterpart of splitButtonEtc_DropDownButtonClick; it lists the same named
        /// text formats but applies them through OnClickMenuStripSizeSetNumber.
        /// </summary>
        private void splitButtonEtc2_DropDownButtonClick(object sender, System.EventArgs e)
        {
            this.contextMenuStripSizeSet.Items.Clear();
            int nF1 = this.textFormatSettings.Count;
            int index = 0;
            if (0 < nF1)
            {
                do
                {
                    int nI2 = 0;
                    TextFormatSetting textFormatSetting = this.textFormatSettings[index];
                    string formatName = textFormatSetting.FormatName;
                    this.contextMenuStripSizeSet.Items.Add(formatName, null, new EventHandler(OnClickMenuStripSizeSetNumber));
                    nI2 = this.contextMenuStripSizeSet.Items.Count - 1;
                    this.contextMenuStripSizeSet.Items[nI2].Tag = textFormatSetting;
                    index += 1;
                }
                while (index < nF1);
            }
            Control ctrl = this.dropDownButton2;
            this.contextMenuStripSizeSet.Show(ctrl, 0, this.dropDownButton2.Height);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Measure-group counterpart of comboBoxFamilyName_SelectedIndexChanged.
        /// </summary>
        private void comboBoxFamilyName3_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.formatMeasure.FamilyName != this.comboBoxFamilyName3.FamilyName)
            {
                this.formatMeasure.Custom = true;
                this.formatMeasure.FormatName = "";
            }
            this.formatMeasure.FamilyName = this.comboBoxFamilyName3.FamilyName;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Measure-group counterpart of comboBoxTextSize_TextChanged; it uses and may reset
        /// standardScaleMeasure.
        /// </summary>
        private void comboBoxTextSize3_TextChanged(object sender, EventArgs e)
        {
            double textSize = this.formatMeasure.TextSize;
            if (textSize != this.comboBoxTextSize3.ValueDouble)
            {
                this.formatMeasure.Custom = true;
                this.formatMeasure.FormatName = "";

                // ダイアログの取得
                if ((this.comboBoxTextSize3.ValueDouble >= 50) && (this.standardScaleMeasure != 1))
                {
                    string t1 = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
                    if (!Application.Parameters.GetBoolean(t1, false))
                    {
                        TextCreatePanelInformationDialog textCreatePanelInformationDialog = new TextCreatePanelInformationDialog();
                        if (Application.ModalDialog.Show(textCreatePanelInformationDialog) == System.Windows.Forms.DialogResult.Yes)
                        {
                            this.standardScaleMeasure = 1.0;
                        }
                        string t2 = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
                        Application.Parameters.set_Boolean(t2, textCreatePanelInformationDialog.IsNext);
                    }
                }
            }
            this.formatMeasure.TextSize = this.comboBoxTextSize3.ValueDouble;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Percent-to-factor conversion for the measure format.
        /// </summary>
        private void comboBoxRatio3_TextChanged(object sender, EventArgs e)
        {
            TextFormatSetting textFormatSetting = this.formatMeasure;
            double ratio = this.comboBoxRatio3.ValueDouble * 0.01;
            if (textFormatSetting.Magnification != ratio)
            {
                this.formatMeasure.Custom = true;
                this.formatMeasure.FormatName = "";
            }
            double sel1 = this.comboBoxRatio3.ValueDouble * 0.01;
            this.formatMeasure.Magnification = sel1;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Opens the full measure dialog on its first tab with both the measure format and the
        /// style. On OK both are applied, and the style goes through ListInitMeasureStyle so the
        /// edge-mark box follows it.
        /// </summary>
        private void splitButtonEtc3_ButtonClick(object sender, EventArgs e)
        {
            this.dlgStyle = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.MeasureFull);

            Size size = this.dlgStyle.Size;
            Rectangle bounds = this.etcButton3.Bounds;
            Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(bounds), size);
            this.dlgStyle.Bounds = dropDownBounds;
            this.dlgStyle.TabPageIndex = 0;
            this.dlgStyle.Format = this.formatMeasure;
            this.dlgStyle.MeasureStyle = this.styleMeasure;
            this.dlgStyle.StandardScale = this.standardScaleMeasure;
            this.dlgStyle.Billboard = this.billboardMeasure;
            this.dlgStyle.Background = !this.transparenceMeasure;
            if (Application.ModalDialog.Show(this.dlgStyle) == DialogResult.OK)
            {
                ListInitMeasureFormat(this.dlgStyle.Format);
                ListInitMeasureStyle(this.dlgStyle.MeasureStyle);
                this.billboardMeasure = this.dlgStyle.Billboard;
                this.transparenceMeasure = (!this.dlgStyle.Background);
                this.standardScaleMeasure = this.dlgStyle.StandardScale;
            }
            this.dlgStyle = null;
        }

        /// <summary>
        /// Measure-group drop-down; it lists the named text formats and applies them through
        /// OnClickMenuStripSizeSetMeasure.
        /// </summary>
        private void splitButtonEtc3_DropDownButtonClick(object sender, System.EventArgs e)
        {
            this.contextMenuStripSizeSet.Items.Clear();
            int nF1 = this.textFormatSettings.Count;
            int index = 0;
            if (0 < nF1)
            {
                do
                {
                    int nI2 = 0;
                    TextFormatSetting textFormatSetting = this.textFormatSettings[index];
                    string formatName = textFormatSetting.FormatName;
                    this.contextMenuStripSizeSet.Items.Add(formatName, null, new EventHandler(OnClickMenuStripSizeSetMeasure));
                    nI2 = this.contextMenuStripSizeSet.Items.Count - 1;
                    this.contextMenuStripSizeSet.Items[nI2].Tag = textFormatSetting;
                    index += 1;
                }
                while (index < nF1);
            }
            Control ctrl = this.dropDownButton3;
            this.contextMenuStripSizeSet.Show(ctrl, 0, this.dropDownButton3.Height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same dialog as splitButtonEtc3_ButtonClick, but it opens on tab index 1 and is anchored
        /// under splitButtonEtc4.
        /// </summary>
        private void splitButtonEtc4_ButtonClick(object sender, EventArgs e)
        {
            this.dlgStyle = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.MeasureFull);
            Size size = this.dlgStyle.Size;
            Rectangle bounds = this.splitButtonEtc4.Bounds;
            Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(bounds), size);
            this.dlgStyle.Bounds = dropDownBounds;
            this.dlgStyle.TabPageIndex = 1;
            this.dlgStyle.Format = this.formatMeasure;
            this.dlgStyle.MeasureStyle = this.styleMeasure;
            this.dlgStyle.StandardScale = this.standardScaleMeasure;
            this.dlgStyle.Billboard = this.billboardMeasure;
            this.dlgStyle.Background = !this.transparenceMeasure;
            if (Application.ModalDialog.Show(this.dlgStyle) == DialogResult.OK)
            {
                ListInitMeasureFormat(this.dlgStyle.Format);
                ListInitMeasureStyle(this.dlgStyle.MeasureStyle);
                this.billboardMeasure = this.dlgStyle.Billboard;
                this.transparenceMeasure = (!this.dlgStyle.Background);
                this.standardScaleMeasure = this.dlgStyle.StandardScale;
            }
            this.dlgStyle = null;
        }

        /// <summary>
        /// Lists the named measure styles by StyleName rather than the text formats, and applies
        /// them through OnClickMenuStripStyleSetMeasure.
        /// </summary>
        private void splitButtonEtc4_DropDownButtonClick(object sender, System.EventArgs e)
        {
            this.contextMenuStripSizeSet.Items.Clear();
            int nF1 = this.measureStyleSettings.Count;
            int index = 0;
            if (0 < nF1)
            {
                do
                {
                    int nI2 = 0;
                    MeasureStyleSetting measureStyleSetting = this.measureStyleSettings[index];
                    string styleName = measureStyleSetting.StyleName;
                    this.contextMenuStripSizeSet.Items.Add(styleName, null, new EventHandler(OnClickMenuStripStyleSetMeasure));
                    nI2 = this.contextMenuStripSizeSet.Items.Count - 1;
                    this.contextMenuStripSizeSet.Items[nI2].Tag = measureStyleSetting;
                    index += 1;
                }
                while (index < nF1);
            }
            Control ctrl = this.splitButtonEtc4;
            this.contextMenuStripSizeSet.Show(ctrl, 0, this.splitButtonEtc4.Height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The single box sets both arrow ends to one mark, so the style is marked custom if either
        /// end differs. Unless the flag is up, the change is applied to the style. The flag is
        /// cleared on every call, so only the one event raised by loading a style is skipped.
        /// </summary>
        private void comboBoxEdgeMark_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!this.edgeMarkInvalidateMode)
            {
                if (this.styleMeasure.ArrowType1 != this.comboBoxEdgeMark.SelectedEdgeMarkName ||
                    this.styleMeasure.ArrowType2 != this.comboBoxEdgeMark.SelectedEdgeMarkName)
                {
                    this.styleMeasure.Custom = true;
                    this.styleMeasure.StyleName = "";
                }
                this.styleMeasure.ArrowType1 = this.comboBoxEdgeMark.SelectedEdgeMarkName;
                this.styleMeasure.ArrowType2 = this.comboBoxEdgeMark.SelectedEdgeMarkName;
            }
            this.edgeMarkInvalidateMode = false;
        }

        #endregion イベント

        #endregion プライベートメソッド
    }
}
