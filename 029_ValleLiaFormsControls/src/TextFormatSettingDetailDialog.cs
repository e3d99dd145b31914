/*
 * Presents a modal settings dialog whose tab pages edit text format, measure style, WH notation,
 * decoration, standard scale with billboard and background, and balloon types. A caller chooses
 * the visible pages through one of the two constructors and may call the InitilizeTabPage methods
 * to hide controls and close up the layout. It then pushes values in through the property setters,
 * shows the dialog and reads the properties back. Getters build fresh setting objects from control
 * state and set Custom when the edits differ from the loaded preset. The shared skipEvent flag
 * stops change handlers from cascading while setters load values, and OnShown trims the window
 * height to fit the tallest attached page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using ValleLia.Tools;
using ValleLia.Math;
using static ValleLia.Application;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 「寸法文字スタイル詳細設定」ダイアログ
	/// </summary>
    public class TextFormatSettingDetailDialog : Form, IMoveFocusByEnterKey
    {
        // ロード時にSizedComboBoxの初期化を行わないようにするフラグ
        // - ロード時の値設定のイベントで計算を行わないようにする。
        bool skipEvent = false;

        // プロパティ保存用フィールド
        TextFormatSettings textFormats;
        /// <summary>
        /// Loaded text preset. The TextFormat setter copies only FormatName into it and forces
        /// Scaling to true; the TextFormat getter compares the control state against this object to
        /// decide Custom.
        /// </summary>
        TextFormatSetting textFormat;

        /// <summary>
        /// Preset list behind the measure style drop-down menu. StyleSetButton_ButtonClick reads
        /// its Count, so it must be assigned before that button is clicked.
        /// </summary>
        MeasureStyleSettings measureStyles;
        /// <summary>
        /// Loaded measure preset. The MeasureStyle setter copies only StyleName and FormatName into
        /// it; the getter compares control state against it to decide Custom.
        /// </summary>
        MeasureStyleSetting measureStyle;

        /// <summary>
        /// When true, the size preset menu omits formats whose Scaling is false, and the menu click
        /// skips the real-size confirmation.
        /// </summary>
        bool paperSizeOnly;
        /// <summary>
        /// Backing flag for EnabledStandardScale. InitilizeTabPageEtc writes it directly without
        /// touching the group box's Enabled state, while the property setter updates both.
        /// </summary>
        bool enabledStandardScale;

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ - パレットの設定で呼び出す
        /// </summary>
        /// <param name="measureStyle"></param>
        /// <param name="paperSizeOnly"></param>
        /// <param name="visibleStandardScale"></param>
        /// <param name="visibleBillboard"></param>
        /// <param name="visibleBackground"></param>
        /// <param name="visibleArchiXType"></param>
        /// <param name="visibleArchiYType"></param>
        /// <param name="visibleArchiType"></param>
        public TextFormatSettingDetailDialog(bool measureStyle, bool paperSizeOnly, bool visibleStandardScale,
            bool visibleBillboard, bool visibleBackground, bool visibleArchiXType, bool visibleArchiYType, bool visibleArchiType, bool ArchiXYTextType)
        {
            // If any step throws, the partly built form is disposed and the exception rethrown, so
            // the caller never receives a half-initialised window holding handles.
            try
            {
                // Must run first, because every later step touches the designer-created controls.
                InitializeComponent();
                // Applied after the controls exist so the default font reaches all of them.
                Application.DpiHelper.SetupDefaultFont(this);
                // Fresh holders let the TextFormat and MeasureStyle setters write names into them
                // before any preset is loaded.
                this.textFormat = new TextFormatSetting();
                this.measureStyle = new MeasureStyleSetting();
                this.paperSizeOnly = paperSizeOnly;

                // Runs while all six designer pages are still attached, so each page gets its
                // ImageIndex by designer position. The index stays on the TabPage after the Clear
                // below removes pages.
                InitilizeControls();

                // タブの初期化
                mainTabControl.TabPages.Clear();
                // The text page is always the first page in this constructor.
                TabPage tpSize = tabPageText;

                mainTabControl.TabPages.Add(tpSize);
                // This parameter is a bool that shadows the measureStyle field; it only decides
                // whether the measure page is shown.
                if (measureStyle)
                {
                    TabPage tpMeasure = tabPageMeasure;
                    mainTabControl.TabPages.Add(tpMeasure);
                }
                // The Etc page is attached when any of its three parts is wanted.
                // InitilizeTabPageEtc then hides the unwanted parts and moves the remaining ones
                // up.
                if (visibleStandardScale || visibleBillboard || visibleBackground)
                {
                    TabPage tpEtc = tabPageEtc;
                    mainTabControl.TabPages.Add(tpEtc);
                    InitilizeTabPageEtc(visibleStandardScale, visibleBillboard, visibleBackground);
                }
                // The balloon page is attached when any balloon type is wanted.
                // InitilizeTabPageArchi hides rows, closes gaps and relabels X/Y when
                // ArchiXYTextType is true.
                if (visibleArchiType || visibleArchiXType || visibleArchiYType)
                {
                    TabPage tpEtc = tabPageArchi;
                    mainTabControl.TabPages.Add(tpEtc);
                    InitilizeTabPageArchi(visibleArchiXType, visibleArchiYType, visibleArchiType, ArchiXYTextType);
                }
            }
            catch
            {
                // Only base disposal runs here, which also disposes the controls created so far.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Builds the page set from a list of page kinds, in array order. Kinds that map to an
        /// already added page are skipped; for example, [Size, Text, Measure] yields two pages
        /// because Text also maps to the text page. The Etc and balloon pages are attached
        /// unchanged, so the caller calls their InitilizeTabPage methods separately.
        /// enabledStandardScale stays false unless set later.
        /// </summary>
        public TextFormatSettingDetailDialog(TabPageType[] args)
        {
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                this.textFormat = new TextFormatSetting();
                this.measureStyle = new MeasureStyleSetting();
                // InitilizeTabPageText can change this afterwards.
                this.paperSizeOnly = false;

                InitilizeControls();

                mainTabControl.TabPages.Clear();
                for (int i = 0; i < args.Length; i++)
                {
                    TabPage tp = GetTabPage(args[i]);
                    // Contains check keeps duplicates out; adding a TabPage that is already
                    // attached is avoided this way.
                    if (!mainTabControl.TabPages.Contains(tp))
                    {
                        mainTabControl.TabPages.Add(tp);
                    }
                }
                // GC.KeepAlive keeps this instance reachable until this call, so it cannot be
                // collected while the constructor's control work is still in progress.
                GC.KeepAlive(this);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        #endregion

        #region 終了

        /// <summary>
        /// Under .NET Framework this attribute lets catch and finally blocks in this method see
        /// corrupted-state exceptions.
        /// </summary>
        [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Finalizer path: managed components are not touched, only the base class is notified.
            if (!disposing)
            {
                base.Dispose(false);
            }
            else
            {
                // try/finally makes base disposal run even if releasing the component container
                // throws.
                try
                {
                    this.ReleaseComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Disposes the designer component container, which owns loadContextMenuStrip because it
        /// was created with this.components. Controls on the form are disposed by the base Form.
        /// </summary>
        private void ReleaseComponents()
        {
            IContainer containers = this.components;
            if (containers != null)
            {
                containers.Dispose();
            }
            GC.KeepAlive(this);
        }
        #endregion


        #region Designer Code

        /// <summary>
        /// The designer attaches pages in the order Text, Measure, MeasureWH, Decoration, Etc,
        /// Archi. That order fixes the image indexes assigned in InitilizeControls.
        /// </summary>
        private System.Windows.Forms.TabControl mainTabControl;
        private System.Windows.Forms.TabPage tabPageText;
        private FlatButton sizeSetButton;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private FontComboBox fontComboBox;
        /// <summary>
        /// Holds the magnification as a percentage; the TextFormat property converts it to and from
        /// a ratio.
        /// </summary>
        private ComboBoxWithHeadline ratioComboBox;
        private FlatButton italicButton;
        private ComboBoxWithHeadline sizeComboBox;
        private FlatButton boldButton;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label3;
        private TextBoxWithHeadline horizontalMarginTextBox;
        private TextBoxWithHeadline lineVacancyTextBox;
        private TextBoxWithHeadline charVacancyTextBox;
        private TextBoxWithHeadline verticalMarginTextBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TabPage tabPageMeasure;
        private FlatButton styleSetButton;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox noZeroCheckBox;
        private System.Windows.Forms.CheckBox displayCommaCheckBox;
        private ComboBoxWithHeadline digitNumberComboBox;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label label2;
        private TextBoxWithHeadline edgeDiameterTextBox;
        private EdgeMarkComboBox edgeMark2ComboBox;
        private EdgeMarkComboBox edgeMark1ComboBox;
        private TextBoxWithHeadline edgeWidthTextBox;
        private TextBoxWithHeadline edgeLengthTextBox;
        private System.Windows.Forms.GroupBox groupBox5;
        private HelpIcon helpIcon1;
        private HelpIcon helpIcon2;
        private TextBoxWithHeadline offsetTextBox;
        private TextBoxWithHeadline gapTextBox;
        private System.Windows.Forms.TabPage tabPageEtc;
        private System.Windows.Forms.GroupBox standardScaleGroupBox;
        private System.Windows.Forms.Label labelPaperScale;
        private System.Windows.Forms.Label label6;
        private ComboBoxWithHeadline standardScaleComboBox;
        private System.Windows.Forms.Label labelManualScale;
        private System.Windows.Forms.RadioButton manualScaleRadioButton;
        private System.Windows.Forms.RadioButton paperScaleRadioButton;
        private System.Windows.Forms.CheckBox backgroundCheckBox;
        private System.Windows.Forms.CheckBox billboardCheckBox;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        /// <summary>
        /// A single menu shared by the size and style preset buttons; each button clears it before
        /// refilling.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip loadContextMenuStrip;
        private System.Windows.Forms.TabPage tabPageArchi;
        private FlatComboBox balloonTypeComboBox;
        private FlatComboBox balloonXTypeComboBox;
        private System.Windows.Forms.Label balloonYTypeLabel;
        private FlatComboBox balloonYTypeComboBox;
        private System.Windows.Forms.Label balloonXTypeLabel;
        private System.Windows.Forms.GroupBox groupBox6;
        private HelpIcon backgroundHelpIcon;
        private HelpIcon billboardHelpIcon;
        private System.Windows.Forms.Label balloonATypeLabel;
        private System.Windows.Forms.TabPage tabPageDecoration;
        private System.Windows.Forms.CheckBox checkBoxFixPos;
        private System.Windows.Forms.CheckBox checkBoxTentative;
        private ComboBoxWithHeadline comboBoxDecoration;
        private TextBoxWithHeadline textBoxWithHeadlineDecorationSize;
        private PatternComboBox comboBoxPattern;
        private WidthComboBox comboBoxWidth;
        private ColorComboBox comboBoxColor;
        private System.Windows.Forms.Label labelPattern;
        private System.Windows.Forms.Label labelWidth;
        private System.Windows.Forms.Label labelColor;
        private ComboBoxWithHeadline comboBoxViewType;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.TabPage tabPageMeasureWH;
        private TextBoxWithHeadline textBoxLineVacancyWH;
        private HelpIcon helpIconWordwrapWH;
        private System.Windows.Forms.CheckBox checkBoxWordwrapWH;
        protected FlatButton bottomButtonWH;
        protected FlatButton centerButtonWH;
        protected FlatButton topButtonWH;
        protected FlatButton bottomButton;
        protected FlatButton centerButton;
        protected FlatButton topButton;
        private System.Windows.Forms.Label labelBasePosition;
        private System.Windows.Forms.Label labelBasePositionWH;
        private IContainer components;

        /// <summary>
        /// Designer-generated construction. Localised text, size and position come from the form's
        /// resources via ApplyResources, and layout is suspended until every control is configured.
        /// Event wiring here means handlers can fire as soon as property setters change control
        /// values, which is why the setters raise skipEvent. The three balloon combos list three
        /// images whose order matches the Plane, Lean, VerticalLean name arrays in the balloon
        /// properties.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new global::System.ComponentModel.Container();
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(TextFormatSettingDetailDialog));
            this.mainTabControl = new global::System.Windows.Forms.TabControl();
            this.tabPageText = new global::System.Windows.Forms.TabPage();
            this.sizeSetButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.groupBox1 = new global::System.Windows.Forms.GroupBox();
            this.label1 = new global::System.Windows.Forms.Label();
            this.fontComboBox = new global::ValleLia.Forms.Controls.FontComboBox();
            this.ratioComboBox = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.italicButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.sizeComboBox = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.boldButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.groupBox2 = new global::System.Windows.Forms.GroupBox();
            this.label3 = new global::System.Windows.Forms.Label();
            this.horizontalMarginTextBox = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.lineVacancyTextBox = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.charVacancyTextBox = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.verticalMarginTextBox = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.label4 = new global::System.Windows.Forms.Label();
            this.tabPageMeasure = new global::System.Windows.Forms.TabPage();
            this.styleSetButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.groupBox3 = new global::System.Windows.Forms.GroupBox();
            this.labelBasePosition = new global::System.Windows.Forms.Label();
            this.bottomButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.centerButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.topButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.noZeroCheckBox = new global::System.Windows.Forms.CheckBox();
            this.displayCommaCheckBox = new global::System.Windows.Forms.CheckBox();
            this.digitNumberComboBox = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox4 = new global::System.Windows.Forms.GroupBox();
            this.label2 = new global::System.Windows.Forms.Label();
            this.edgeDiameterTextBox = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.edgeMark2ComboBox = new global::ValleLia.Forms.Controls.EdgeMarkComboBox();
            this.edgeMark1ComboBox = new global::ValleLia.Forms.Controls.EdgeMarkComboBox();
            this.edgeWidthTextBox = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.edgeLengthTextBox = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox5 = new global::System.Windows.Forms.GroupBox();
            this.helpIcon1 = new global::ValleLia.Forms.Controls.HelpIcon();
            this.helpIcon2 = new global::ValleLia.Forms.Controls.HelpIcon();
            this.offsetTextBox = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.gapTextBox = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.tabPageMeasureWH = new global::System.Windows.Forms.TabPage();
            this.labelBasePositionWH = new global::System.Windows.Forms.Label();
            this.checkBoxWordwrapWH = new global::System.Windows.Forms.CheckBox();
            this.bottomButtonWH = new global::ValleLia.Forms.Controls.FlatButton();
            this.centerButtonWH = new global::ValleLia.Forms.Controls.FlatButton();
            this.topButtonWH = new global::ValleLia.Forms.Controls.FlatButton();
            this.textBoxLineVacancyWH = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.helpIconWordwrapWH = new global::ValleLia.Forms.Controls.HelpIcon();
            this.tabPageDecoration = new global::System.Windows.Forms.TabPage();
            this.pictureBox3 = new global::System.Windows.Forms.PictureBox();
            this.labelPattern = new global::System.Windows.Forms.Label();
            this.labelWidth = new global::System.Windows.Forms.Label();
            this.labelColor = new global::System.Windows.Forms.Label();
            this.checkBoxFixPos = new global::System.Windows.Forms.CheckBox();
            this.checkBoxTentative = new global::System.Windows.Forms.CheckBox();
            this.comboBoxViewType = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxPattern = new global::ValleLia.Forms.Controls.PatternComboBox();
            this.comboBoxWidth = new global::ValleLia.Forms.Controls.WidthComboBox();
            this.comboBoxColor = new global::ValleLia.Forms.Controls.ColorComboBox();
            this.comboBoxDecoration = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.textBoxWithHeadlineDecorationSize = new global::ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.tabPageEtc = new global::System.Windows.Forms.TabPage();
            this.backgroundHelpIcon = new global::ValleLia.Forms.Controls.HelpIcon();
            this.billboardHelpIcon = new global::ValleLia.Forms.Controls.HelpIcon();
            this.standardScaleGroupBox = new global::System.Windows.Forms.GroupBox();
            this.labelPaperScale = new global::System.Windows.Forms.Label();
            this.label6 = new global::System.Windows.Forms.Label();
            this.standardScaleComboBox = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.labelManualScale = new global::System.Windows.Forms.Label();
            this.manualScaleRadioButton = new global::System.Windows.Forms.RadioButton();
            this.paperScaleRadioButton = new global::System.Windows.Forms.RadioButton();
            this.backgroundCheckBox = new global::System.Windows.Forms.CheckBox();
            this.billboardCheckBox = new global::System.Windows.Forms.CheckBox();
            this.tabPageArchi = new global::System.Windows.Forms.TabPage();
            this.groupBox6 = new global::System.Windows.Forms.GroupBox();
            this.balloonATypeLabel = new global::System.Windows.Forms.Label();
            this.balloonXTypeComboBox = new global::ValleLia.Forms.Controls.FlatComboBox();
            this.balloonTypeComboBox = new global::ValleLia.Forms.Controls.FlatComboBox();
            this.balloonXTypeLabel = new global::System.Windows.Forms.Label();
            this.balloonYTypeComboBox = new global::ValleLia.Forms.Controls.FlatComboBox();
            this.balloonYTypeLabel = new global::System.Windows.Forms.Label();
            this.buttonCancel = new global::System.Windows.Forms.Button();
            this.buttonOK = new global::System.Windows.Forms.Button();
            this.loadContextMenuStrip = new global::System.Windows.Forms.ContextMenuStrip(this.components);
            this.mainTabControl.SuspendLayout();
            this.tabPageText.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabPageMeasure.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.tabPageMeasureWH.SuspendLayout();
            this.tabPageDecoration.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.tabPageEtc.SuspendLayout();
            this.standardScaleGroupBox.SuspendLayout();
            this.tabPageArchi.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainTabControl
            // 
            resources.ApplyResources(this.mainTabControl, "mainTabControl");
            this.mainTabControl.Controls.Add(this.tabPageText);
            this.mainTabControl.Controls.Add(this.tabPageMeasure);
            this.mainTabControl.Controls.Add(this.tabPageMeasureWH);
            this.mainTabControl.Controls.Add(this.tabPageDecoration);
            this.mainTabControl.Controls.Add(this.tabPageEtc);
            this.mainTabControl.Controls.Add(this.tabPageArchi);
            this.mainTabControl.Name = "mainTabControl";
            this.mainTabControl.SelectedIndex = 0;
            // 
            // tabPageText
            // 
            resources.ApplyResources(this.tabPageText, "tabPageText");
            this.tabPageText.BackColor = global::System.Drawing.Color.Transparent;
            this.tabPageText.Controls.Add(this.sizeSetButton);
            this.tabPageText.Controls.Add(this.groupBox1);
            this.tabPageText.Controls.Add(this.groupBox2);
            this.tabPageText.Name = "tabPageText";
            this.tabPageText.UseVisualStyleBackColor = true;
            // 
            // sizeSetButton
            // 
            resources.ApplyResources(this.sizeSetButton, "sizeSetButton");
            this.sizeSetButton.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
            this.sizeSetButton.DropDownButton = true;
            this.sizeSetButton.FlatStyle = false;
            this.sizeSetButton.Name = "sizeSetButton";
            this.sizeSetButton.ButtonClick += new System.EventHandler(this.SizeSetButton_ButtonClick);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.fontComboBox);
            this.groupBox1.Controls.Add(this.ratioComboBox);
            this.groupBox1.Controls.Add(this.italicButton);
            this.groupBox1.Controls.Add(this.sizeComboBox);
            this.groupBox1.Controls.Add(this.boldButton);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // fontComboBox
            // 
            resources.ApplyResources(this.fontComboBox, "fontComboBox");
            this.fontComboBox.BoxOnly = true;
            this.fontComboBox.Name = "fontComboBox";
            // 
            // ratioComboBox
            // 
            resources.ApplyResources(this.ratioComboBox, "ratioComboBox");
            this.ratioComboBox.MaxLength = 23;
            this.ratioComboBox.Name = "ratioComboBox";
            this.ratioComboBox.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
            this.ratioComboBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // italicButton
            // 
            resources.ApplyResources(this.italicButton, "italicButton");
            this.italicButton.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
            this.italicButton.ButtonImageKey = "TextItalic";
            this.italicButton.CheckOnClick = true;
            this.italicButton.FlatStyle = false;
            this.italicButton.Name = "italicButton";
            this.italicButton.ShowImage = true;
            this.italicButton.ShowText = false;
            // 
            // sizeComboBox
            // 
            resources.ApplyResources(this.sizeComboBox, "sizeComboBox");
            this.sizeComboBox.MaxLength = 32766;
            this.sizeComboBox.Name = "sizeComboBox";
            this.sizeComboBox.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
            this.sizeComboBox.TextChanged += new System.EventHandler(this.SizeComboBox_TextChanged);
            // 
            // boldButton
            // 
            resources.ApplyResources(this.boldButton, "boldButton");
            this.boldButton.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
            this.boldButton.ButtonImageKey = "TextBold";
            this.boldButton.CheckOnClick = true;
            this.boldButton.FlatStyle = false;
            this.boldButton.Name = "boldButton";
            this.boldButton.ShowImage = true;
            this.boldButton.ShowText = false;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.horizontalMarginTextBox);
            this.groupBox2.Controls.Add(this.lineVacancyTextBox);
            this.groupBox2.Controls.Add(this.charVacancyTextBox);
            this.groupBox2.Controls.Add(this.verticalMarginTextBox);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // horizontalMarginTextBox
            // 
            resources.ApplyResources(this.horizontalMarginTextBox, "horizontalMarginTextBox");
            this.horizontalMarginTextBox.MaxLength = 23;
            this.horizontalMarginTextBox.Name = "horizontalMarginTextBox";
            this.horizontalMarginTextBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // lineVacancyTextBox
            // 
            resources.ApplyResources(this.lineVacancyTextBox, "lineVacancyTextBox");
            this.lineVacancyTextBox.MaxLength = 23;
            this.lineVacancyTextBox.Name = "lineVacancyTextBox";
            this.lineVacancyTextBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // charVacancyTextBox
            // 
            resources.ApplyResources(this.charVacancyTextBox, "charVacancyTextBox");
            this.charVacancyTextBox.MaxLength = 23;
            this.charVacancyTextBox.Name = "charVacancyTextBox";
            this.charVacancyTextBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // verticalMarginTextBox
            // 
            resources.ApplyResources(this.verticalMarginTextBox, "verticalMarginTextBox");
            this.verticalMarginTextBox.MaxLength = 23;
            this.verticalMarginTextBox.Name = "verticalMarginTextBox";
            this.verticalMarginTextBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // tabPageMeasure
            // 
            resources.ApplyResources(this.tabPageMeasure, "tabPageMeasure");
            this.tabPageMeasure.Controls.Add(this.styleSetButton);
            this.tabPageMeasure.Controls.Add(this.groupBox3);
            this.tabPageMeasure.Controls.Add(this.groupBox4);
            this.tabPageMeasure.Controls.Add(this.groupBox5);
            this.tabPageMeasure.Name = "tabPageMeasure";
            this.tabPageMeasure.UseVisualStyleBackColor = true;
            // 
            // styleSetButton
            // 
            resources.ApplyResources(this.styleSetButton, "styleSetButton");
            this.styleSetButton.BackColor = global::System.Drawing.SystemColors.ControlLightLight;
            this.styleSetButton.DropDownButton = true;
            this.styleSetButton.FlatStyle = false;
            this.styleSetButton.Name = "styleSetButton";
            this.styleSetButton.ButtonClick += new System.EventHandler(this.StyleSetButton_ButtonClick);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.labelBasePosition);
            this.groupBox3.Controls.Add(this.bottomButton);
            this.groupBox3.Controls.Add(this.centerButton);
            this.groupBox3.Controls.Add(this.topButton);
            this.groupBox3.Controls.Add(this.noZeroCheckBox);
            this.groupBox3.Controls.Add(this.displayCommaCheckBox);
            this.groupBox3.Controls.Add(this.digitNumberComboBox);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // labelBasePosition
            // 
            resources.ApplyResources(this.labelBasePosition, "labelBasePosition");
            this.labelBasePosition.Name = "labelBasePosition";
            // 
            // bottomButton
            // 
            resources.ApplyResources(this.bottomButton, "bottomButton");
            this.bottomButton.ButtonImageKey = "SteelAlignVBottom";
            this.bottomButton.Name = "bottomButton";
            this.bottomButton.ShowImage = true;
            this.bottomButton.ShowText = false;
            this.bottomButton.ButtonClick += new System.EventHandler(this.BottomButton_Click);
            // 
            // centerButton
            // 
            resources.ApplyResources(this.centerButton, "centerButton");
            this.centerButton.ButtonImageKey = "SteelAlignVCenter";
            this.centerButton.Name = "centerButton";
            this.centerButton.ShowImage = true;
            this.centerButton.ShowText = false;
            this.centerButton.ButtonClick += new System.EventHandler(this.CenterButton_Click);
            // 
            // topButton
            // 
            resources.ApplyResources(this.topButton, "topButton");
            this.topButton.ButtonImageKey = "SteelAlignVTop";
            this.topButton.Name = "topButton";
            this.topButton.ShowImage = true;
            this.topButton.ShowText = false;
            this.topButton.ButtonClick += new System.EventHandler(this.TopButton_Click);
            // 
            // noZeroCheckBox
            // 
            resources.ApplyResources(this.noZeroCheckBox, "noZeroCheckBox");
            this.noZeroCheckBox.Name = "noZeroCheckBox";
            this.noZeroCheckBox.UseVisualStyleBackColor = true;
            // 
            // displayCommaCheckBox
            // 
            resources.ApplyResources(this.displayCommaCheckBox, "displayCommaCheckBox");
            this.displayCommaCheckBox.Name = "displayCommaCheckBox";
            this.displayCommaCheckBox.UseVisualStyleBackColor = true;
            // 
            // digitNumberComboBox
            // 
            resources.ApplyResources(this.digitNumberComboBox, "digitNumberComboBox");
            this.digitNumberComboBox.MaxLength = 32766;
            this.digitNumberComboBox.Name = "digitNumberComboBox";
            this.digitNumberComboBox.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.ListComboBox;
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.label2);
            this.groupBox4.Controls.Add(this.edgeDiameterTextBox);
            this.groupBox4.Controls.Add(this.edgeMark2ComboBox);
            this.groupBox4.Controls.Add(this.edgeMark1ComboBox);
            this.groupBox4.Controls.Add(this.edgeWidthTextBox);
            this.groupBox4.Controls.Add(this.edgeLengthTextBox);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // edgeDiameterTextBox
            // 
            resources.ApplyResources(this.edgeDiameterTextBox, "edgeDiameterTextBox");
            this.edgeDiameterTextBox.MaxLength = 23;
            this.edgeDiameterTextBox.Name = "edgeDiameterTextBox";
            this.edgeDiameterTextBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // edgeMark2ComboBox
            // 
            resources.ApplyResources(this.edgeMark2ComboBox, "edgeMark2ComboBox");
            this.edgeMark2ComboBox.BoxOnly = true;
            this.edgeMark2ComboBox.Name = "edgeMark2ComboBox";
            this.edgeMark2ComboBox.Reverse = true;
            // 
            // edgeMark1ComboBox
            // 
            resources.ApplyResources(this.edgeMark1ComboBox, "edgeMark1ComboBox");
            this.edgeMark1ComboBox.BoxOnly = true;
            this.edgeMark1ComboBox.Name = "edgeMark1ComboBox";
            this.edgeMark1ComboBox.SelectedIndexChanged += new System.EventHandler(this.EdgeMark1ComboBox_SelectedIndexChanged);
            // 
            // edgeWidthTextBox
            // 
            resources.ApplyResources(this.edgeWidthTextBox, "edgeWidthTextBox");
            this.edgeWidthTextBox.MaxLength = 23;
            this.edgeWidthTextBox.Name = "edgeWidthTextBox";
            this.edgeWidthTextBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // edgeLengthTextBox
            // 
            resources.ApplyResources(this.edgeLengthTextBox, "edgeLengthTextBox");
            this.edgeLengthTextBox.MaxLength = 23;
            this.edgeLengthTextBox.Name = "edgeLengthTextBox";
            this.edgeLengthTextBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBox5
            // 
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Controls.Add(this.helpIcon1);
            this.groupBox5.Controls.Add(this.helpIcon2);
            this.groupBox5.Controls.Add(this.offsetTextBox);
            this.groupBox5.Controls.Add(this.gapTextBox);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // helpIcon1
            // 
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "MeasureCreatePanel1_1";
            // 
            // helpIcon2
            // 
            resources.ApplyResources(this.helpIcon2, "helpIcon2");
            this.helpIcon2.Name = "helpIcon2";
            this.helpIcon2.PageName = "MeasureCreatePanel1_2";
            // 
            // offsetTextBox
            // 
            resources.ApplyResources(this.offsetTextBox, "offsetTextBox");
            this.offsetTextBox.MaxLength = 23;
            this.offsetTextBox.Name = "offsetTextBox";
            this.offsetTextBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // gapTextBox
            // 
            resources.ApplyResources(this.gapTextBox, "gapTextBox");
            this.gapTextBox.MaxLength = 23;
            this.gapTextBox.Name = "gapTextBox";
            this.gapTextBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // tabPageMeasureWH
            // 
            resources.ApplyResources(this.tabPageMeasureWH, "tabPageMeasureWH");
            this.tabPageMeasureWH.Controls.Add(this.labelBasePositionWH);
            this.tabPageMeasureWH.Controls.Add(this.checkBoxWordwrapWH);
            this.tabPageMeasureWH.Controls.Add(this.bottomButtonWH);
            this.tabPageMeasureWH.Controls.Add(this.centerButtonWH);
            this.tabPageMeasureWH.Controls.Add(this.topButtonWH);
            this.tabPageMeasureWH.Controls.Add(this.textBoxLineVacancyWH);
            this.tabPageMeasureWH.Controls.Add(this.helpIconWordwrapWH);
            this.tabPageMeasureWH.Name = "tabPageMeasureWH";
            this.tabPageMeasureWH.UseVisualStyleBackColor = true;
            // 
            // labelBasePositionWH
            // 
            resources.ApplyResources(this.labelBasePositionWH, "labelBasePositionWH");
            this.labelBasePositionWH.Name = "labelBasePositionWH";
            // 
            // checkBoxWordwrapWH
            // 
            resources.ApplyResources(this.checkBoxWordwrapWH, "checkBoxWordwrapWH");
            this.checkBoxWordwrapWH.Name = "checkBoxWordwrapWH";
            this.checkBoxWordwrapWH.UseVisualStyleBackColor = true;
            this.checkBoxWordwrapWH.CheckedChanged += new System.EventHandler(this.CheckBoxWordwrapWH_CheckedChanged);
            // 
            // bottomButtonWH
            // 
            resources.ApplyResources(this.bottomButtonWH, "bottomButtonWH");
            this.bottomButtonWH.ButtonImageKey = "SteelAlignVBottom";
            this.bottomButtonWH.Name = "bottomButtonWH";
            this.bottomButtonWH.ShowImage = true;
            this.bottomButtonWH.ShowText = false;
            this.bottomButtonWH.ButtonClick += new System.EventHandler(this.BottomButtonWH_Click);
            // 
            // centerButtonWH
            // 
            resources.ApplyResources(this.centerButtonWH, "centerButtonWH");
            this.centerButtonWH.ButtonImageKey = "SteelAlignVCenter";
            this.centerButtonWH.Name = "centerButtonWH";
            this.centerButtonWH.ShowImage = true;
            this.centerButtonWH.ShowText = false;
            this.centerButtonWH.ButtonClick += new System.EventHandler(this.CenterButtonWH_Click);
            // 
            // topButtonWH
            // 
            resources.ApplyResources(this.topButtonWH, "topButtonWH");
            this.topButtonWH.ButtonImageKey = "SteelAlignVTop";
            this.topButtonWH.Name = "topButtonWH";
            this.topButtonWH.ShowImage = true;
            this.topButtonWH.ShowText = false;
            this.topButtonWH.ButtonClick += new System.EventHandler(this.TopButtonWH_Click);
            // 
            // textBoxLineVacancyWH
            // 
            resources.ApplyResources(this.textBoxLineVacancyWH, "textBoxLineVacancyWH");
            this.textBoxLineVacancyWH.MaxLength = 32766;
            this.textBoxLineVacancyWH.Name = "textBoxLineVacancyWH";
            // 
            // helpIconWordwrapWH
            // 
            resources.ApplyResources(this.helpIconWordwrapWH, "helpIconWordwrapWH");
            this.helpIconWordwrapWH.Name = "helpIconWordwrapWH";
            this.helpIconWordwrapWH.PageName = "TextFormatSettingDetailDlg.WordwrapWH";
            // 
            // tabPageDecoration
            // 
            resources.ApplyResources(this.tabPageDecoration, "tabPageDecoration");
            this.tabPageDecoration.Controls.Add(this.pictureBox3);
            this.tabPageDecoration.Controls.Add(this.labelPattern);
            this.tabPageDecoration.Controls.Add(this.labelWidth);
            this.tabPageDecoration.Controls.Add(this.labelColor);
            this.tabPageDecoration.Controls.Add(this.checkBoxFixPos);
            this.tabPageDecoration.Controls.Add(this.checkBoxTentative);
            this.tabPageDecoration.Controls.Add(this.comboBoxViewType);
            this.tabPageDecoration.Controls.Add(this.comboBoxPattern);
            this.tabPageDecoration.Controls.Add(this.comboBoxWidth);
            this.tabPageDecoration.Controls.Add(this.comboBoxColor);
            this.tabPageDecoration.Controls.Add(this.comboBoxDecoration);
            this.tabPageDecoration.Controls.Add(this.textBoxWithHeadlineDecorationSize);
            this.tabPageDecoration.Name = "tabPageDecoration";
            this.tabPageDecoration.UseVisualStyleBackColor = true;
            // 
            // pictureBox3
            // 
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // labelPattern
            // 
            resources.ApplyResources(this.labelPattern, "labelPattern");
            this.labelPattern.Name = "labelPattern";
            // 
            // labelWidth
            // 
            resources.ApplyResources(this.labelWidth, "labelWidth");
            this.labelWidth.Name = "labelWidth";
            // 
            // labelColor
            // 
            resources.ApplyResources(this.labelColor, "labelColor");
            this.labelColor.Name = "labelColor";
            // 
            // checkBoxFixPos
            // 
            resources.ApplyResources(this.checkBoxFixPos, "checkBoxFixPos");
            this.checkBoxFixPos.Name = "checkBoxFixPos";
            this.checkBoxFixPos.UseVisualStyleBackColor = true;
            // 
            // checkBoxTentative
            // 
            resources.ApplyResources(this.checkBoxTentative, "checkBoxTentative");
            this.checkBoxTentative.Name = "checkBoxTentative";
            this.checkBoxTentative.UseVisualStyleBackColor = true;
            // 
            // comboBoxViewType
            // 
            resources.ApplyResources(this.comboBoxViewType, "comboBoxViewType");
            this.comboBoxViewType.MaxLength = 32766;
            this.comboBoxViewType.Name = "comboBoxViewType";
            this.comboBoxViewType.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.ListComboBox;
            // 
            // comboBoxPattern
            // 
            resources.ApplyResources(this.comboBoxPattern, "comboBoxPattern");
            this.comboBoxPattern.Name = "comboBoxPattern";
            // 
            // comboBoxWidth
            // 
            resources.ApplyResources(this.comboBoxWidth, "comboBoxWidth");
            this.comboBoxWidth.Name = "comboBoxWidth";
            // 
            // comboBoxColor
            // 
            resources.ApplyResources(this.comboBoxColor, "comboBoxColor");
            this.comboBoxColor.ByPaper = true;
            this.comboBoxColor.Name = "comboBoxColor";
            // 
            // comboBoxDecoration
            // 
            resources.ApplyResources(this.comboBoxDecoration, "comboBoxDecoration");
            this.comboBoxDecoration.MaxLength = 23;
            this.comboBoxDecoration.Name = "comboBoxDecoration";
            this.comboBoxDecoration.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.ListComboBox;
            this.comboBoxDecoration.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxDecoration.SelectedIndexChanged += new System.EventHandler(this.ComboBoxDecoration_SelectedIndexChanged);
            // 
            // textBoxWithHeadlineDecorationSize
            // 
            resources.ApplyResources(this.textBoxWithHeadlineDecorationSize, "textBoxWithHeadlineDecorationSize");
            this.textBoxWithHeadlineDecorationSize.MaxLength = 23;
            this.textBoxWithHeadlineDecorationSize.Name = "textBoxWithHeadlineDecorationSize";
            this.textBoxWithHeadlineDecorationSize.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            // 
            // tabPageEtc
            // 
            resources.ApplyResources(this.tabPageEtc, "tabPageEtc");
            this.tabPageEtc.Controls.Add(this.backgroundHelpIcon);
            this.tabPageEtc.Controls.Add(this.billboardHelpIcon);
            this.tabPageEtc.Controls.Add(this.standardScaleGroupBox);
            this.tabPageEtc.Controls.Add(this.backgroundCheckBox);
            this.tabPageEtc.Controls.Add(this.billboardCheckBox);
            this.tabPageEtc.Name = "tabPageEtc";
            this.tabPageEtc.UseVisualStyleBackColor = true;
            // 
            // backgroundHelpIcon
            // 
            resources.ApplyResources(this.backgroundHelpIcon, "backgroundHelpIcon");
            this.backgroundHelpIcon.Name = "backgroundHelpIcon";
            this.backgroundHelpIcon.PageName = "TextCreatePanel3_3";
            // 
            // billboardHelpIcon
            // 
            resources.ApplyResources(this.billboardHelpIcon, "billboardHelpIcon");
            this.billboardHelpIcon.Name = "billboardHelpIcon";
            this.billboardHelpIcon.PageName = "TextCreatePanel3_1";
            // 
            // standardScaleGroupBox
            // 
            resources.ApplyResources(this.standardScaleGroupBox, "standardScaleGroupBox");
            this.standardScaleGroupBox.Controls.Add(this.labelPaperScale);
            this.standardScaleGroupBox.Controls.Add(this.label6);
            this.standardScaleGroupBox.Controls.Add(this.standardScaleComboBox);
            this.standardScaleGroupBox.Controls.Add(this.labelManualScale);
            this.standardScaleGroupBox.Controls.Add(this.manualScaleRadioButton);
            this.standardScaleGroupBox.Controls.Add(this.paperScaleRadioButton);
            this.standardScaleGroupBox.Name = "standardScaleGroupBox";
            this.standardScaleGroupBox.TabStop = false;
            // 
            // labelPaperScale
            // 
            resources.ApplyResources(this.labelPaperScale, "labelPaperScale");
            this.labelPaperScale.Name = "labelPaperScale";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // standardScaleComboBox
            // 
            resources.ApplyResources(this.standardScaleComboBox, "standardScaleComboBox");
            this.standardScaleComboBox.MaxLength = 23;
            this.standardScaleComboBox.Name = "standardScaleComboBox";
            this.standardScaleComboBox.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
            this.standardScaleComboBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Double;
            this.standardScaleComboBox.Enter += new System.EventHandler(this.StandardScaleComboBox_Enter);
            this.standardScaleComboBox.Leave += new System.EventHandler(this.StandardScaleComboBox_Leave);
            // 
            // labelManualScale
            // 
            resources.ApplyResources(this.labelManualScale, "labelManualScale");
            this.labelManualScale.Name = "labelManualScale";
            // 
            // manualScaleRadioButton
            // 
            resources.ApplyResources(this.manualScaleRadioButton, "manualScaleRadioButton");
            this.manualScaleRadioButton.Name = "manualScaleRadioButton";
            this.manualScaleRadioButton.TabStop = true;
            this.manualScaleRadioButton.UseVisualStyleBackColor = true;
            this.manualScaleRadioButton.CheckedChanged += new System.EventHandler(this.ScaleRadioButton_CheckedChanged);
            // 
            // paperScaleRadioButton
            // 
            resources.ApplyResources(this.paperScaleRadioButton, "paperScaleRadioButton");
            this.paperScaleRadioButton.Name = "paperScaleRadioButton";
            this.paperScaleRadioButton.TabStop = true;
            this.paperScaleRadioButton.UseVisualStyleBackColor = true;
            this.paperScaleRadioButton.CheckedChanged += new System.EventHandler(this.ScaleRadioButton_CheckedChanged);
            // 
            // backgroundCheckBox
            // 
            resources.ApplyResources(this.backgroundCheckBox, "backgroundCheckBox");
            this.backgroundCheckBox.Name = "backgroundCheckBox";
            this.backgroundCheckBox.UseVisualStyleBackColor = true;
            // 
            // billboardCheckBox
            // 
            resources.ApplyResources(this.billboardCheckBox, "billboardCheckBox");
            this.billboardCheckBox.Name = "billboardCheckBox";
            this.billboardCheckBox.UseVisualStyleBackColor = true;
            // 
            // tabPageArchi
            // 
            resources.ApplyResources(this.tabPageArchi, "tabPageArchi");
            this.tabPageArchi.Controls.Add(this.groupBox6);
            this.tabPageArchi.Name = "tabPageArchi";
            this.tabPageArchi.UseVisualStyleBackColor = true;
            // 
            // groupBox6
            // 
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Controls.Add(this.balloonATypeLabel);
            this.groupBox6.Controls.Add(this.balloonXTypeComboBox);
            this.groupBox6.Controls.Add(this.balloonTypeComboBox);
            this.groupBox6.Controls.Add(this.balloonXTypeLabel);
            this.groupBox6.Controls.Add(this.balloonYTypeComboBox);
            this.groupBox6.Controls.Add(this.balloonYTypeLabel);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
            // 
            // balloonATypeLabel
            // 
            resources.ApplyResources(this.balloonATypeLabel, "balloonATypeLabel");
            this.balloonATypeLabel.Name = "balloonATypeLabel";
            // 
            // balloonXTypeComboBox
            // 
            resources.ApplyResources(this.balloonXTypeComboBox, "balloonXTypeComboBox");
            this.balloonXTypeComboBox.DropDownStyle = global::ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.Menu;
            this.balloonXTypeComboBox.FlatStyle = false;
            this.balloonXTypeComboBox.ItemImageKeyArray = new string[] {
        "ArchiXBalloonPlane",
        "ArchiXBalloonLean",
        "ArchiXBalloonVerticalLean"};
            this.balloonXTypeComboBox.ItemWidth = 60;
            this.balloonXTypeComboBox.Name = "balloonXTypeComboBox";
            this.balloonXTypeComboBox.Selected = 0;
            this.balloonXTypeComboBox.ShowImage = true;
            // 
            // balloonTypeComboBox
            // 
            resources.ApplyResources(this.balloonTypeComboBox, "balloonTypeComboBox");
            this.balloonTypeComboBox.DropDownStyle = global::ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.Menu;
            this.balloonTypeComboBox.FlatStyle = false;
            this.balloonTypeComboBox.ItemImageKeyArray = new string[] {
        "ArchiBalloonPlane",
        "ArchiBalloonLean",
        "ArchiBalloonVerticalLean"};
            this.balloonTypeComboBox.ItemWidth = 60;
            this.balloonTypeComboBox.Name = "balloonTypeComboBox";
            this.balloonTypeComboBox.Selected = 0;
            this.balloonTypeComboBox.ShowImage = true;
            // 
            // balloonXTypeLabel
            // 
            resources.ApplyResources(this.balloonXTypeLabel, "balloonXTypeLabel");
            this.balloonXTypeLabel.Name = "balloonXTypeLabel";
            // 
            // balloonYTypeComboBox
            // 
            resources.ApplyResources(this.balloonYTypeComboBox, "balloonYTypeComboBox");
            this.balloonYTypeComboBox.DropDownStyle = global::ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.Menu;
            this.balloonYTypeComboBox.FlatStyle = false;
            this.balloonYTypeComboBox.ItemImageKeyArray = new string[] {
        "ArchiYBalloonPlane",
        "ArchiYBalloonLean",
        "ArchiYBalloonVerticalLean"};
            this.balloonYTypeComboBox.ItemWidth = 60;
            this.balloonYTypeComboBox.Name = "balloonYTypeComboBox";
            this.balloonYTypeComboBox.Selected = 0;
            this.balloonYTypeComboBox.ShowImage = true;
            // 
            // balloonYTypeLabel
            // 
            resources.ApplyResources(this.balloonYTypeLabel, "balloonYTypeLabel");
            this.balloonYTypeLabel.Name = "balloonYTypeLabel";
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = global::System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // loadContextMenuStrip
            // 
            resources.ApplyResources(this.loadContextMenuStrip, "loadContextMenuStrip");
            this.loadContextMenuStrip.Name = "loadContextMenuStrip";
            // 
            // TextFormatSettingDetailDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.mainTabControl);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TextFormatSettingDetailDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.mainTabControl.ResumeLayout(false);
            this.tabPageText.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tabPageMeasure.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.tabPageMeasureWH.ResumeLayout(false);
            this.tabPageMeasureWH.PerformLayout();
            this.tabPageDecoration.ResumeLayout(false);
            this.tabPageDecoration.PerformLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.tabPageEtc.ResumeLayout(false);
            this.tabPageEtc.PerformLayout();
            this.standardScaleGroupBox.ResumeLayout(false);
            this.standardScaleGroupBox.PerformLayout();
            this.tabPageArchi.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.ResumeLayout(false);

        }


        #endregion
        #region プロパティ

        /// <summary>
        /// Index among the currently attached pages, not a TabPageType value. With pages [Size,
        /// Etc], index 1 selects the Etc page.
        /// </summary>
        public int TabPageIndex
        {
            get
            {
                int sel = this.mainTabControl.SelectedIndex;
                GC.KeepAlive(this);
                return sel;
            }
            set
            {
                mainTabControl.SelectedIndex = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// コントロールとの受け渡し用プロパティ
        /// </summary>
        public TextFormatSettings TextFormats
        {
            // Stored by reference. SizeSetButton_ButtonClick builds its menu from this list, so it
            // must be set before that button is used.
            get
            {
                return this.textFormats;
            }
            set
            {
                this.textFormats = value;
            }
        }

        /// <summary>
        /// コントロールとの受け渡し用プロパティ
        /// </summary>
        public TextFormatSetting TextFormat
        {
            // Each call builds a new setting from the controls. FormatName and Scaling come from
            // the stored preset; every other field comes from the controls.
            get
            {
                TextFormatSetting retWord = new TextFormatSetting();
                retWord.FormatName = textFormat.FormatName;
                retWord.Scaling = textFormat.Scaling;
                retWord.Bold = boldButton.Checked;
                retWord.Italic = italicButton.Checked;
                retWord.FamilyName = fontComboBox.FamilyName;
                retWord.Space = charVacancyTextBox.ValueDouble;
                retWord.LineSpace = lineVacancyTextBox.ValueDouble;
                retWord.TextSize = sizeComboBox.ValueDouble;
                // The ratio box shows a percentage, so 80 becomes a Magnification of 0.8.
                retWord.Magnification = ratioComboBox.ValueDouble * 0.01;
                retWord.LeftRightMargin = horizontalMarginTextBox.ValueDouble;
                retWord.TopBottomMargin = verticalMarginTextBox.ValueDouble;

                // 設定とユーザーの変更が一致していれば"Custom"を更新しない
                if (retWord.EqualsData(textFormat))
                {
                    retWord.Custom = false;
                }
                else
                {
                    // Any difference from the preset marks the result custom and blanks the name,
                    // so it no longer carries a preset name that does not match its data.
                    retWord.Custom = true;
                    retWord.FormatName = "";
                }
                GC.KeepAlive(this);
                return retWord;
            }
            set
            {
                // Setting sizeComboBox raises TextChanged. With the flag set, that handler still
                // refreshes the scale labels but skips the real-size confirmation dialog.
                skipEvent = true;
                textFormat.FormatName = value.FormatName;
                // Scaling is stored as true whatever value.Scaling holds, so the getter always
                // returns Scaling true.
                textFormat.Scaling = true; //デフォルトでは拡大縮小有効
                fontComboBox.FamilyName = value.FamilyName;
                boldButton.Checked = value.Bold;
                italicButton.Checked = value.Italic;
                charVacancyTextBox.ValueDouble = value.Space;
                lineVacancyTextBox.ValueDouble = value.LineSpace;
                sizeComboBox.ValueDouble = value.TextSize;
                // A Magnification of 0.8 is displayed as 80.
                ratioComboBox.ValueDouble = value.Magnification * 100;	// パーセント表記
                horizontalMarginTextBox.ValueDouble = value.LeftRightMargin;
                verticalMarginTextBox.ValueDouble = value.TopBottomMargin;
                skipEvent = false;
            }
        }

        /// <summary>
        /// 「文字サイズ」が未定（空欄）であるかどうかを示します
        /// ※上記状態であればtrueを返却
        /// </summary>
        public bool UndecidedTextSize
        {
            get
            {
                // Only an empty or null text counts as undecided; text that is not a number is not
                // undecided.
                bool retWord = string.IsNullOrEmpty(this.sizeComboBox.Text);
                GC.KeepAlive(this);
                return retWord;
            }
            set
            {
                // Only true has an effect: it clears the size text. Passing false leaves the
                // current text alone.
                if (value)
                {
                    // Clearing the text raises TextChanged; the flag keeps the confirmation dialog
                    // from appearing.
                    skipEvent = true;
                    this.sizeComboBox.Text = "";
                    skipEvent = false;
                }
            }
        }



        /// <summary>
        /// コントロールとの受け渡し用プロパティ
        /// </summary>
        public MeasureStyleSettings MeasureStyles
        {
            get
            {
                // Stored by reference as the source of the style preset menu.
                return this.measureStyles;
            }
            set
            {
                this.measureStyles = value;
            }
        }

        /// <summary>
        /// コントロールとの受け渡し用プロパティ
        /// </summary>
        public MeasureStyleSetting MeasureStyle
        {
            get
            {
                // Builds a new setting from the controls each call, keeping the preset's style and
                // format names for the comparison below.
                MeasureStyleSetting retWord = new MeasureStyleSetting();
                retWord.StyleName = measureStyle.StyleName;
                retWord.FormatName = measureStyle.FormatName;
                retWord.Gap = gapTextBox.ValueDouble;
                retWord.Offset = offsetTextBox.ValueDouble;
                retWord.ArrowType1 = edgeMark1ComboBox.SelectedEdgeMarkName;
                retWord.ArrowType2 = edgeMark2ComboBox.SelectedEdgeMarkName;
                retWord.ArrowWidth = edgeWidthTextBox.ValueDouble;
                retWord.ArrowLength = edgeLengthTextBox.ValueDouble;
                retWord.ArrowDiameter = edgeDiameterTextBox.ValueDouble;
                // The digit count is the list position in the DigitNumber names loaded by
                // InitilizeControls, so that list's order defines the stored values.
                retWord.DigitNumber = digitNumberComboBox.SelectedIndex;
                // The box is a "hide zero" option, so it is inverted: checked gives ShowZero
                // false.
                retWord.ShowZero = (noZeroCheckBox.Checked == false);
                retWord.ShowComma = displayCommaCheckBox.Checked;
                retWord.BasePosition = MeasureBasePosition;

                // 設定とユーザーの変更が一致していれば"Custom"を更新しない
                if (retWord.EqualsData(measureStyle))
                {
                    retWord.Custom = false;
                }
                else
                {
                    retWord.Custom = true;
                    // A changed style is flagged custom and loses its preset name.
                    retWord.StyleName = "";
                }
                GC.KeepAlive(this);
                return retWord;
            }
            set
            {
                // While the flag is set, assigning edgeMark1 does not copy its mark onto edgeMark2
                // through EdgeMark1ComboBox_SelectedIndexChanged, so both marks load
                // independently.
                skipEvent = true;
                measureStyle.StyleName = value.StyleName;
                measureStyle.FormatName = value.FormatName;
                gapTextBox.ValueDouble = value.Gap;
                offsetTextBox.ValueDouble = value.Offset;
                edgeMark1ComboBox.SelectedEdgeMarkName = value.ArrowType1;
                edgeMark2ComboBox.SelectedEdgeMarkName = value.ArrowType2;
                edgeWidthTextBox.ValueDouble = value.ArrowWidth;
                edgeLengthTextBox.ValueDouble = value.ArrowLength;
                edgeDiameterTextBox.ValueDouble = value.ArrowDiameter;
                // Indexes the digit-count list by position; this is the inverse of the getter's
                // SelectedIndex read.
                digitNumberComboBox.SelectedIndex = value.DigitNumber;
                // Inverted on load: ShowZero false checks the "no zero" box.
                noZeroCheckBox.Checked = (value.ShowZero == false);
                displayCommaCheckBox.Checked = value.ShowComma;
                MeasureBasePosition = value.BasePosition;
                skipEvent = false;
            }
        }

        /// <summary>
        /// 寸法線基準位置
        /// </summary>
        public MeasureStyleSetting.Alignment MeasureBasePosition
        {
            // Checks Top, then Center; Bottom is the fallback, so it is also returned when no
            // button is checked.
            get
            {
                if (topButton.Checked)
                {
                    GC.KeepAlive(this);
                    return MeasureStyleSetting.Alignment.Top;
                }
                else if (centerButton.Checked)
                {
                    GC.KeepAlive(this);
                    return MeasureStyleSetting.Alignment.Center;
                }
                // bottomButton.Checked
                GC.KeepAlive(this);
                return MeasureStyleSetting.Alignment.Bottom;
            }
            set
            {
                // Leaves exactly one button checked. Any value other than Top or Center selects
                // Bottom.
                if (value == MeasureStyleSetting.Alignment.Top)
                {
                    this.topButton.Checked = true;
                    this.centerButton.Checked = false;
                    this.bottomButton.Checked = false;
                }
                else if (value == MeasureStyleSetting.Alignment.Center)
                {
                    this.topButton.Checked = false;
                    this.centerButton.Checked = true;
                    this.bottomButton.Checked = false;
                }
                else
                {
                    this.topButton.Checked = false;
                    this.centerButton.Checked = false;
                    this.bottomButton.Checked = true;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// WH表記を折り返して表記する
        /// </summary>
        public bool MeasureWHWordwrap
        {
            get
            {
                // Read straight from the check box, so it reflects the user's last choice.
                bool retWord = checkBoxWordwrapWH.Checked;
                GC.KeepAlive(this);
                return retWord;
            }
            set
            {
                // Checked raises CheckedChanged only when the value actually changes. If the value
                // matches the current state, the dependent WH controls keep their previous enabled
                // state.
                checkBoxWordwrapWH.Checked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// WH表記の折り返し行間
        /// </summary>
        public double MeasureWHLineVacancy
        {
            get
            {
                // Read directly as a double from the WH line-spacing box.
                double retWord = textBoxLineVacancyWH.ValueDouble;
                GC.KeepAlive(this);
                return retWord;
            }
            set
            {
                textBoxLineVacancyWH.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// WH表記の文字基準位置
        /// </summary>
        public MeasureStyleSetting.Alignment MeasureWHBasePosition
        {
            get
            {
                // Priority is Top, then Bottom; Center is the fallback, unlike
                // MeasureBasePosition, which falls back to Bottom.
                if (topButtonWH.Checked)
                {
                    GC.KeepAlive(this);
                    return MeasureStyleSetting.Alignment.Top;
                }
                else if (bottomButtonWH.Checked)
                {
                    GC.KeepAlive(this);
                    return MeasureStyleSetting.Alignment.Bottom;
                }
                GC.KeepAlive(this);
                return MeasureStyleSetting.Alignment.Center;
            }
            set
            {
                // Leaves exactly one WH button checked. Any value other than Bottom or Top selects
                // Center.
                if (value == MeasureStyleSetting.Alignment.Bottom)
                {
                    this.topButtonWH.Checked = false;
                    this.centerButtonWH.Checked = false;
                    this.bottomButtonWH.Checked = true;
                }
                else if (value == MeasureStyleSetting.Alignment.Top)
                {
                    this.topButtonWH.Checked = true;
                    this.centerButtonWH.Checked = false;
                    this.bottomButtonWH.Checked = false;
                }
                else
                {
                    this.topButtonWH.Checked = false;
                    this.centerButtonWH.Checked = true;
                    this.bottomButtonWH.Checked = false;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 制約パラメータ
        /// </summary>
        public TextDecorationSetting TextDecoration
        {
            get
            {
                // Builds a new decoration setting from the decoration page controls on each read.
                TextDecorationSetting decoration = new TextDecorationSetting();
                decoration.DecorationType = comboBoxDecoration.Value;
                decoration.DecorationSize = textBoxWithHeadlineDecorationSize.ValueDouble;
                decoration.IsTentative = checkBoxTentative.Checked;
                decoration.IsFixPos = checkBoxFixPos.Checked;
                decoration.Color = comboBoxColor.ColorNo;
                decoration.Width = comboBoxWidth.WidthNo;
                decoration.PenPattern = comboBoxPattern.PatternNo;
                decoration.ViewType = comboBoxViewType.Value;

                GC.KeepAlive(this);
                return decoration;
            }
            set
            {
                // The TextDecoration value list turns the type name into a list index. If the list
                // is absent, the type selection is left as it was.
                ValueList decorationTypeList = Application.ValueLists["TextDecoration"];
                if (decorationTypeList != null)
                {
                    // Changing the selection raises ComboBoxDecoration_SelectedIndexChanged, which
                    // enables the size box only for the sized-circle type.
                    comboBoxDecoration.SelectedIndex = decorationTypeList[value.DecorationType];
                }
                textBoxWithHeadlineDecorationSize.ValueDouble = value.DecorationSize;
                checkBoxTentative.Checked = value.IsTentative;
                checkBoxFixPos.Checked = value.IsFixPos;
                comboBoxColor.ColorNo = value.Color;
                comboBoxWidth.WidthNo = value.Width;
                comboBoxPattern.PatternNo = value.PenPattern;
                // The view type is set by value rather than by index.
                comboBoxViewType.Value = value.ViewType;

                GC.KeepAlive(this);
            }
        }

        public bool EnabledStandardScale
        {
            get
            {
                return enabledStandardScale;
            }
            // Disabling forces StandardScale to 0, which checks the paper-scale radio, so a
            // disabled group never reports a manual scale.
            set
            {
                enabledStandardScale = value;
                standardScaleGroupBox.Enabled = value;
                if (value == false)
                {
                    StandardScale = 0.0;
                }
            }
        }

        /// <summary>
        /// Encodes the scale choice in one double: 0 means paper scale, -1 means the sentinel view
        /// item, and a positive value is the manual denominator.
        /// </summary>
        public double StandardScale
        {
            get
            {
                // The paper radio wins whatever the combo shows. The manual radio is not checked
                // here, so with neither radio selected the combo text decides the result.
                if (paperScaleRadioButton.Checked) { GC.KeepAlive(this); return 0.0; }	// 図面縮尺
                string strScale = "今から作図するビュー";
                // The sentinel item text selected in the combo reports -1.
                if (standardScaleComboBox.Text == strScale) { GC.KeepAlive(this); return -1; }	// 「今から作図するビュー」
                // Zero, negative or non-numeric text falls back to paper scale. For example, "abc"
                // or "0" returns 0 while "50" returns 50.
                if (standardScaleComboBox.ValueDouble <= 0) { GC.KeepAlive(this); return 0.0; } // "1/0.##" or not number etc...

                double retWord = standardScaleComboBox.ValueDouble;		// 縮尺
                GC.KeepAlive(this);
                return retWord;
            }
            set
            {
                // Changing either radio raises ScaleRadioButton_CheckedChanged, which enables the
                // combo only for the manual choice.
                if (value == 0.0)
                {	// 図面縮尺
                    this.paperScaleRadioButton.Checked = true;
                    this.manualScaleRadioButton.Checked = false;
                    // Paper scale still leaves the sentinel text in the combo, so switching to
                    // manual shows it instead of a blank.
                    this.standardScaleComboBox.Text = "今から作図するビュー";
                }
                else if (value < 0.0)
                {	// 「今から作図するビュー」
                    // Any negative value, not just -1, selects manual with the sentinel text.
                    this.paperScaleRadioButton.Checked = false;
                    this.manualScaleRadioButton.Checked = true;
                    this.standardScaleComboBox.Text = "今から作図するビュー";
                }
                else
                {
                    this.paperScaleRadioButton.Checked = false;
                    this.manualScaleRadioButton.Checked = true;
                    // A positive value selects manual and writes the denominator, for example 100.
                    this.standardScaleComboBox.ValueDouble = value;
                }
                GC.KeepAlive(this);
            }
        }
        public bool Billboard
        {
            get
            {
                // Read directly from the billboard check box.
                bool retWord = billboardCheckBox.Checked;
                GC.KeepAlive(this);
                return retWord;
            }
            set
            {
                billboardCheckBox.Checked = value;
                GC.KeepAlive(this);
            }
        }
        public bool Background
        {
            get
            {
                // Inverted: a checked box means Background is false. Setting Background true
                // unchecks the box.
                bool retWord = (!backgroundCheckBox.Checked);
                GC.KeepAlive(this);
                return retWord;
            }
            set
            {
                backgroundCheckBox.Checked = (!value);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 縮尺が未定かどうかを示す
        /// ※図面縮尺・縮尺指定のいずれかを選択している場合はfalse
        /// </summary>
        public bool UndecidedStandardScale
        {
            get
            {
                // Undecided only when neither radio is checked; the combo text plays no part.
                if (!this.paperScaleRadioButton.Checked && !this.manualScaleRadioButton.Checked)
                {
                    GC.KeepAlive(this);
                    return true;
                }
                return false;
            }
            set
            {
                // Only true acts: both radios are cleared and the combo selection is removed.
                // Passing false changes nothing.
                if (value)
                {
                    this.paperScaleRadioButton.Checked = false;
                    this.manualScaleRadioButton.Checked = false;
                    this.standardScaleComboBox.SelectedIndex = -1;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 風船X種別名
        /// </summary>
        public string ArchiBalloonXTypeName
        {
            // Maps the combo position to a name in the same order as the designer's image keys. A
            // position outside 0..2 returns an empty string.
            get
            {
                String[] words = new string[]{
                    "Plane",
                    "Lean",
                    "VerticalLean"
                };
                if (balloonXTypeComboBox.Selected >= 0)
                {
                    if (balloonXTypeComboBox.Selected < words.Length)
                    {
                        string retWord = words[balloonXTypeComboBox.Selected];
                        GC.KeepAlive(this);
                        return retWord;
                    }
                }
                GC.KeepAlive(this);
                return "";
            }
            // Exact, case-sensitive match. An unknown name leaves the current selection unchanged.
            set
            {
                String[] words = new string[]{
                    "Plane",
                    "Lean",
                    "VerticalLean"
                };
                for (int i = 0; i < words.Length; i++)
                {
                    if (value == words[i])
                    {
                        balloonXTypeComboBox.Selected = i;
                        break;
                    }
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 風船Y種別名
        /// </summary>
        public string ArchiBalloonYTypeName
        {
            // Same position-to-name mapping as the X balloon type, using the Y combo.
            get
            {
                String[] words = new string[]{
                    "Plane",
                    "Lean",
                    "VerticalLean"
                };
                if (balloonYTypeComboBox.Selected >= 0)
                {
                    if (balloonYTypeComboBox.Selected < words.Length)
                    {
                        string retWord = words[balloonYTypeComboBox.Selected];
                        GC.KeepAlive(this);
                        return retWord;
                    }
                }
                GC.KeepAlive(this);
                return "";
            }
            // An unknown name leaves the Y selection unchanged.
            set
            {
                String[] words = new string[]{
                    "Plane",
                    "Lean",
                    "VerticalLean"
                };
                for (int i = 0; i < words.Length; i++)
                {
                    if (value == words[i])
                    {
                        balloonYTypeComboBox.Selected = i;
                        break;
                    }
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// 風船種別名
        /// </summary>
        public string ArchiBalloonTypeName
        {
            // Same mapping for the combined balloon type combo.
            get
            {
                String[] words = new string[]{
                    "Plane",
                    "Lean",
                    "VerticalLean"
                };
                if (balloonTypeComboBox.Selected >= 0)
                {
                    if (balloonTypeComboBox.Selected < words.Length)
                    {
                        string retWord = words[balloonTypeComboBox.Selected];
                        GC.KeepAlive(this);
                        return retWord;
                    }
                }
                GC.KeepAlive(this);
                return "";
            }
            // An unknown name leaves the combined selection unchanged.
            set
            {
                String[] words = new string[]{
                    "Plane",
                    "Lean",
                    "VerticalLean"
                };
                for (int i = 0; i < words.Length; i++)
                {
                    if (value == words[i])
                    {
                        balloonTypeComboBox.Selected = i;
                        break;
                    }
                }
                GC.KeepAlive(this);
            }
        }
        #endregion

        #region コントロールの初期化
        /// <summary>
        /// Called from both constructors while all designer pages are attached. It builds the tab
        /// image list and fills each combo from the application's value lists. A missing list
        /// leaves its combo empty and is not an error.
        /// </summary>
        private void InitilizeControls()
        {
            // タブページの初期化
            ImageList images = new ImageList();
            images.ImageSize = new Size(16, 16);
            images.ColorDepth = ColorDepth.Depth32Bit;
            // Images are added in designer page order, so position n is the icon for the n-th
            // designer page.
            images.Images.Add(Application.SmallImages["TextFormatDetail"]);
            images.Images.Add(Application.SmallImages["MeasureStyleDetail"]);
            images.Images.Add(Application.SmallImages["MeasureStyleWxH"]);
            images.Images.Add(Application.SmallImages["DecorationDetail"]);
            images.Images.Add(Application.SmallImages["EtceteraStyleDetail"]);
            images.Images.Add(Application.SmallImages["ArchiBalloonPlane"]);
            this.mainTabControl.ImageList = images;
            int pageNo;
            // With the designer order, the balloon page at position 5 gets the ArchiBalloonPlane
            // icon.
            for (pageNo = 0; pageNo < this.mainTabControl.TabPages.Count; pageNo++)
            {
                this.mainTabControl.TabPages[pageNo].ImageIndex = pageNo;
            }

            // 寸法文字スタイル詳細設定
            ValueList values;
            if (Application.ValueLists["Percent"] != null)
            {
                // 比(%)
                values = Application.ValueLists["Percent"];
                // Percent values feed the ratio box, whose value TextFormat multiplies by 0.01.
                this.ratioComboBox.Items.AddRange(values.GetValueArray());
            }
            if (Application.ValueLists["TextSizePaper"] != null)
            {
                // 文字高さ
                values = Application.ValueLists["TextSizePaper"];
                this.sizeComboBox.Items.AddRange(values.GetValueArray());
            }
            if (Application.ValueLists["DigitNumber"] != null)
            {
                // 寸法値表示の桁数
                values = Application.ValueLists["DigitNumber"];
                // Names rather than values are listed; MeasureStyle stores the selected position
                // as DigitNumber.
                this.digitNumberComboBox.Items.AddRange(values.GetNameArray());
            }

            if (Application.ValueLists["TextDecoration"] != null)
            {
                // 制約の線種
                ValueList decorationTypeList = Application.ValueLists["TextDecoration"];
                this.comboBoxDecoration.Items.AddRange(decorationTypeList.ToArray());
            }
            if (Application.ValueLists["RouteInfomationTextViewType"] != null)
            {
                // 経路情報文字ビュー表示
                ValueList viewTypes = Application.ValueLists["RouteInfomationTextViewType"];
                this.comboBoxViewType.Items.AddRange(viewTypes.ToArray());
            }
            // 「今から作図するビュー」
            this.standardScaleComboBox.Items.Add("今から作図するビュー");
            // The sentinel item is added before the denominators, so it is item 0 in the scale
            // combo.
            if (Application.ValueLists["ScaleDenominator"] != null)
            {
                // 比率
                values = Application.ValueLists["ScaleDenominator"];
                this.standardScaleComboBox.Items.AddRange(values.GetValueArray());
            }
            // The text is cleared so no scale shows until StandardScale or a radio handler fills
            // it.
            this.standardScaleComboBox.Text = "";

            GC.KeepAlive(this);
        }
        #endregion

        #region タブページの可視性を設定

        /// <summary>
        /// Hides unwanted text-page fields and moves the remaining ones into the freed slots.
        /// Positions are taken from the current layout, so call it once, before the dialog is
        /// shown. It also sets paperSizeOnly, which filters the size preset menu.
        /// </summary>
        public void InitilizeTabPageText(bool paperSizeOnly, bool visibleVMargin, bool visibleHMargin, bool visibleLnVacancy)
        {
            this.paperSizeOnly = paperSizeOnly;
            if (visibleHMargin == false)
            {
                // 左右余白
                this.horizontalMarginTextBox.Visible = false;
            }
            if (visibleVMargin == false)
            {
                // 上下余白
                this.verticalMarginTextBox.Visible = false;
                // When only the horizontal margin remains, it takes over the vertical margin's
                // position so no gap is left.
                if (visibleHMargin)
                {
                    // 上下余白に左右余白を表示する
                    this.horizontalMarginTextBox.Location = this.verticalMarginTextBox.Location;
                }
            }
            // The margin heading is hidden only when both margin boxes are hidden.
            if (visibleHMargin == false && visibleVMargin == false)
            {
                // 余白
                this.label4.Visible = false;
            }
            if (visibleLnVacancy == false)
            {
                // 行間
                this.lineVacancyTextBox.Visible = false;
                // The character spacing box moves into the line spacing slot.
                this.charVacancyTextBox.Location = this.lineVacancyTextBox.Location;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Hides unwanted rows in groupBox3, moves the controls below each hidden row up, then
        /// shrinks the group and moves the page's controls below the group up by the total.
        /// Example, if the rows sit at tops 20, 44 and 68: hiding the zero box moves up by 24, so
        /// the comma box lands at 20 and the buttons at 44. Hiding the comma box then adds
        /// 44−20=24, for a total movePix of 48.
        /// </summary>
        public void InitilizeTabPageMeasure(bool visibleBasePoint, bool visiblenNoZeroInDecimalPart,
            bool visibleCommaSeparated)
        {
            int movePix = 0;
            if (visiblenNoZeroInDecimalPart == false)
            {
                // 小数点以下に0を表示しない
                this.noZeroCheckBox.Visible = false;

                // Row pitch measured between the zero and comma boxes before anything moves.
                int offset = this.displayCommaCheckBox.Top - this.noZeroCheckBox.Top;
                MoveUpSiblingControls(this.noZeroCheckBox, offset, this.groupBox3);
                movePix = offset;
            }
            if (visibleCommaSeparated == false)
            {
                // カンマ区切りで表示
                this.displayCommaCheckBox.Visible = false;

                // Measured after any earlier move, so the gap between the comma row and the button
                // row is still the current one.
                int offset = this.topButton.Top - this.displayCommaCheckBox.Top;
                MoveUpSiblingControls(this.displayCommaCheckBox, offset, this.groupBox3);

                movePix += offset;
            }
            if (visibleBasePoint == false)
            {
                // 寸法値基準位置
                this.labelBasePosition.Visible = false;
                this.bottomButton.Visible = false;
                this.centerButton.Visible = false;
                this.topButton.Visible = false;
                // Hidden buttons are not moved; only their height is added to the shrink.
                movePix += this.topButton.Size.Height;
            }
            // Nothing is resized when all rows stay visible.
            if (movePix > 0)
            {
                Size sz = this.groupBox3.Size;
                sz.Height -= movePix;
                this.groupBox3.Size = sz;
                // Moves the controls below groupBox3 on the measure page up so they follow the
                // shorter group.
                MoveUpSiblingControls(this.groupBox3, movePix, this.tabPageMeasure);
            }
        }

        /// <summary>
        /// Loads the WH page through its properties, so the wordwrap change also updates which
        /// dependent controls are enabled.
        /// </summary>
        public void InitilizeTabPageMeasureWH(bool isWordwrap, double lineVacancy, MeasureStyleSetting.Alignment basePosition)
        {
            this.MeasureWHWordwrap = isWordwrap;
            this.MeasureWHLineVacancy = lineVacancy;
            this.MeasureWHBasePosition = basePosition;
        }


        /// <summary>
        /// Hands the color, width and pattern tables and the layer-based numbers to the three
        /// decoration combos, which TextDecoration then reads and writes by number.
        /// </summary>
        public void InitilizeTabPageDecoration(Colors colors, Int16 layerColor, Widths widths, Int16 layerWidth, PatternsEx patterns, Int16 layerPattern)
        {
            this.comboBoxColor.Colors = colors;
            this.comboBoxColor.LayerColorNo = layerColor;
            this.comboBoxWidth.Widths = widths;
            this.comboBoxWidth.LayerWidthNo = layerWidth;
            this.comboBoxPattern.Patterns = patterns;
            this.comboBoxPattern.LayerPatternNo = layerPattern;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Records the standard-scale flag without disabling the group, hides unwanted parts and
        /// moves the check boxes up. Example with the group Top at 10 and billboard Top at 130:
        /// billboardBottom becomes 130−10=120, so the billboard moves to 10. Its help icon and the
        /// background row move up by the same 120.
        /// </summary>
        public void InitilizeTabPageEtc(bool visibleStandardScale, bool visibleBillboard, bool visibleBackground)
        {
            this.enabledStandardScale = visibleStandardScale;
            this.standardScaleGroupBox.Visible = visibleStandardScale;
            if (visibleStandardScale == false)
            {
                // Height minus Bottom equals minus Top, so offset is the negative of the group's
                // top edge.
                int offset = this.standardScaleGroupBox.Height - this.standardScaleGroupBox.Bottom;
                int billboardBottom = this.billboardCheckBox.Top + offset;
                int billoordMove = this.billboardCheckBox.Top - billboardBottom;
                this.billboardCheckBox.Top = billoordMove;
                this.billboardHelpIcon.Top = this.billboardHelpIcon.Top - billboardBottom;
                int backgroundMove = this.backgroundCheckBox.Top - billboardBottom;
                this.backgroundCheckBox.Top = backgroundMove;
                this.backgroundHelpIcon.Top = this.backgroundHelpIcon.Top - billboardBottom;
            }
            // The billboard help icon is shown or hidden together with its check box.
            this.billboardCheckBox.Visible = visibleBillboard;
            this.billboardHelpIcon.Visible = visibleBillboard;
            if (visibleBillboard == false)
            {
                // The same move is applied when the billboard row is hidden: the background row
                // moves up to the billboard's current top. For example, billboard at 10 and
                // background at 40 puts the background at 10.
                int offset = this.billboardCheckBox.Height - this.billboardCheckBox.Bottom;
                int backgroundBottom = this.backgroundCheckBox.Top + offset;
                int backigoundMove = this.backgroundCheckBox.Top - backgroundBottom;
                this.backgroundCheckBox.Top = backigoundMove;
                this.backgroundHelpIcon.Top = this.backgroundHelpIcon.Top - backgroundBottom;
            }
            this.backgroundCheckBox.Visible = visibleBackground;
            this.backgroundHelpIcon.Visible = visibleBackground;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Hides unwanted balloon rows, moves the later rows up into the freed space and shrinks
        /// groupBox6 by each hidden row's height. When only the combined type remains, the group is
        /// also narrowed and that combo shifted left by the X label width.
        /// </summary>
        public void InitilizeTabPageArchi(bool visibleArchiXType, bool visibleArchiYType, bool visibleArchiType, bool ArchiXYText)
        {
            // 引出線種別(X)
            this.balloonXTypeComboBox.Visible = visibleArchiXType;
            this.balloonXTypeLabel.Visible = visibleArchiXType;
            if (visibleArchiXType == false)
            {
                // As on the Etc page, offset is the negative of the X combo's top. The Y row, its
                // label and the combined combo therefore move up by the distance between the X and
                // Y tops.
                int offset = this.balloonXTypeComboBox.Height - this.balloonXTypeComboBox.Bottom;
                int balloonYTypeBottom = this.balloonYTypeComboBox.Top + offset;
                int balloonYTypeMove = this.balloonYTypeComboBox.Top - balloonYTypeBottom;
                this.balloonYTypeComboBox.Top = balloonYTypeMove;
                this.balloonYTypeLabel.Top = balloonYTypeLabel.Top - balloonYTypeBottom;
                int balloonTypeMove = this.balloonTypeComboBox.Top - balloonYTypeBottom;
                this.balloonTypeComboBox.Top = balloonTypeMove;
                this.groupBox6.Height -= this.balloonXTypeComboBox.Height;
            }
            this.balloonYTypeComboBox.Visible = visibleArchiYType;
            this.balloonYTypeLabel.Visible = visibleArchiYType;
            if (visibleArchiYType == false)
            {
                // The combined combo then moves to the current top of the Y combo.
                int offset = this.balloonYTypeComboBox.Height - this.balloonYTypeComboBox.Bottom;
                int balloonTypeBottom = this.balloonTypeComboBox.Top + offset;
                int balloonTypeMove = this.balloonTypeComboBox.Top - balloonTypeBottom;
                this.balloonTypeComboBox.Top = balloonTypeMove;

                this.groupBox6.Height -= this.balloonYTypeComboBox.Height;
            }
            this.balloonTypeComboBox.Visible = visibleArchiType;
            if (visibleArchiType == false)
            {
                this.groupBox6.Height -= this.balloonTypeComboBox.Height;
            }
            else
            {
                // Neither labelled row is visible, so the label column is dropped and the combo
                // takes its place.
                if (visibleArchiXType == false && visibleArchiYType == false)
                {
                    this.groupBox6.Width -= this.balloonXTypeLabel.Width;
                    this.balloonTypeComboBox.Left -= this.balloonXTypeLabel.Width;
                }
            }

            // [引出標準値]に(X),(Y)設定が可能な場合はテキストを再定義
            if (ArchiXYText == true)
            {
                // The X/Y labels are replaced only when X/Y wording is requested.
                this.balloonXTypeLabel.Text = "Ｘ方向";
                this.balloonYTypeLabel.Text = "Ｙ方向";
            }

            // 全ての風船を表示する場合のみ、ラベルを表示
            byte dispAtype = (visibleArchiType == true) && (visibleArchiXType == true) && (visibleArchiYType == true) ? (byte)1 : (byte)0;
            // Visible only when all three balloon types are shown.
            this.balloonATypeLabel.Visible = (dispAtype == 1);

            GC.KeepAlive(this);
        }

        #endregion

        #region コントロールの状態設定

        /// <summary>
        /// Locks the scale group and forces paper scale. enabledStandardScale is left unchanged, so
        /// EnabledStandardScale still reports its earlier value.
        /// </summary>
        public void SetPaperMode()
        {
            this.standardScaleGroupBox.Enabled = false;
            StandardScale = 0.0;
        }

        /// <summary>
        /// Shows or hides the whole margin and spacing group on the text page.
        /// </summary>
        public void VisibleParagraph(bool enabledParagraph)
        {
            this.groupBox2.Visible = enabledParagraph;
            GC.KeepAlive(this);
        }
        #endregion

        #region Tab用メソッド

        /// <summary>
        /// Only Size through Symbol map to distinct pages in GetTabPage. Layout, Line, Text and WH
        /// fall through to the text page, so Size and Text both mean the text page.
        /// </summary>
        public enum TabPageType
        {
            Size = 0,
            Measure = 1,
            MeasureWH = 2,
            Decoration = 3,
            Etc = 4,
            Symbol = 5,
            Layout = 6,
            Line = 7,
            Text = 8,
            WH = 9,
        }

        /// <summary>
        /// Any kind without its own page, including values outside the enum, returns the text page.
        /// </summary>
        private TabPage GetTabPage(TabPageType type)
        {
            switch (type)
            {
                case TabPageType.Size:
                    return tabPageText;

                case TabPageType.Measure:
                    return tabPageMeasure;

                case TabPageType.MeasureWH:
                    return tabPageMeasureWH;

                case TabPageType.Decoration:
                    return tabPageDecoration;

                case TabPageType.Etc:
                    return tabPageEtc;

                case TabPageType.Symbol:
                    return tabPageArchi;

                default:
                    return tabPageText;
            }
        }
        #endregion

        #region ウィンドウサイズ調整
        /// <summary>
        /// ウィンドウが表示されたタイミングで呼ばれる
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected override void OnShown(EventArgs e)
        {
            // Sizing runs after base.OnShown, when layout and DPI scaling are final.
            base.OnShown(e);
            AdjustmentWindowSize();
        }

        /// <summary>
        /// ウィンドウサイズの調整
        /// </summary>
        private void AdjustmentWindowSize()
        {
            // 寸法タブ以外は、タブマージンを考慮して少し小さいウィンドウサイズとする
            if ((this.mainTabControl.TabPages.Contains(this.tabPageMeasure)) == false)
            {
                // Without the measure page the client height loses 115 logical pixels, converted
                // for the current DPI.
                Size size = this.ClientSize;
                size.Height -= Application.DpiHelper.ToDevice(115);
                this.ClientSize = size;
            }
            //一番背の高いタブを探す
            int iTall = int.MaxValue;
            // Finds the smallest spare height below the lowest control across the attached pages.
            // Example: pages 300 tall with content bottoms 250 and 280 and a 3-pixel margin give
            // spare heights 47 and 17, so iTall is 17. If content overflows a page, iTall is
            // negative.
            foreach (Control tabCtrl in this.mainTabControl.Controls)
            {
                if (tabCtrl is TabPage == false) { continue; }
                int iBottomCtrl = 0;
                foreach (Control areaCtrl in tabCtrl.Controls)
                {
                    // Bottom is relative to the page, so it compares directly with the page's
                    // client height.
                    iBottomCtrl = System.Math.Max(iBottomCtrl, areaCtrl.Bottom);
                }
                int ipixel = Application.DpiHelper.ToDevice(3);
                int iheight = tabCtrl.ClientSize.Height - iBottomCtrl - ipixel;
                iTall = System.Math.Min(iTall, iheight);
            }
            //一番背の高いタブの余白分だけ、ウィンドウを低くする
            if ((this.Height - iTall) > 0)
            {
                this.Height -= iTall;
            }

        }
        #endregion

        #region コントロールの配置調整

        /// <summary>
        /// 親コントロールに含まれるコントロールを上に移動させる
        /// </summary>
        /// <param name="control">基準となるコントロール</param>
        /// <param name="offset">移動量</param>
        /// <param name="parentControl">親コントロール</param>
        private void MoveUpSiblingControls(Control control, int offset, Control parentControl)
        {
            // Only a direct child of parentControl is used as the reference; otherwise nothing
            // moves.
            if (parentControl.Controls.Contains(control) == false)
            {
                GC.KeepAlive(this); return;
            }

            foreach (Control siblingControl in parentControl.Controls)
            {
                // Controls at the reference's top or above, including the reference itself, stay
                // put; only those strictly lower move up by offset.
                if (siblingControl.Top <= control.Top)
                {
                    continue;
                }
                siblingControl.Top -= offset;
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region サイズ設定メニューの設定

        /// <summary>
        /// Rebuilds the shared menu from the text preset list on every click and opens it just
        /// below the button. Each item carries its setting in Tag for ClickMenuStripSizeSet_Click.
        /// An empty list opens an empty menu.
        /// </summary>
        private void SizeSetButton_ButtonClick(object sender, EventArgs e)
        {
            // メニュー初期化
            this.loadContextMenuStrip.Items.Clear();
            // メニュー設定
            TextFormatSettings textFormatList = this.textFormats;
            int count = textFormatList.Count;
            for (int i = 0; i < count; i++)
            {
                TextFormatSetting textSetting = textFormatList[i];
                // In paper-size-only mode, presets without scaling are left out.
                if ((textSetting.Scaling == false) && paperSizeOnly == true)
                {
                    continue;
                }
                ToolStripMenuItem menuItem = new ToolStripMenuItem();
                menuItem.Text = textSetting.FormatName;
                menuItem.Tag = textSetting;
                menuItem.Click += new EventHandler(ClickMenuStripSizeSet_Click);
                this.loadContextMenuStrip.Items.Add(menuItem);
            }
            this.loadContextMenuStrip.Show(this.sizeSetButton, 0, this.sizeSetButton.Height);
            GC.KeepAlive(this); return;
        }

        private void ClickMenuStripSizeSet_Click(object sender, EventArgs e)
        {
            ToolStripItem tsItem = sender as ToolStripItem;
            if (tsItem != null)
            {
                TextFormatSetting textformat = tsItem.Tag as TextFormatSetting;
                if (textformat != null)
                {
                    // A confirmation is offered only outside paper-only mode, with the scale group
                    // visible and enabled, a size of 50 or more, and a scale other than 1.
                    // Example: a 60-size preset while paper scale (0) is selected triggers the
                    // dialog.
                    if (paperSizeOnly == false
                        && standardScaleGroupBox.Visible == true && EnabledStandardScale == true  // 実寸モードかどうか
                        && textformat.TextSize >= 50
                        && this.StandardScale != 1.0)
                    {
                        string key = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
                        // A stored true parameter suppresses the dialog permanently.
                        if (Application.Parameters.GetBoolean(key, false) == false)
                        {
                            TextFormatSettingInformationDialog dlg = new TextFormatSettingInformationDialog();
                            if (Application.ModalDialog.Show(dlg) == DialogResult.Yes)
                            {

                                // Answering Yes switches to a manual scale of 1.
                                StandardScale = 1.0;
                            }
                            //次回確認メッセージを表示しない
                            Application.Parameters.set_Boolean(key, dlg.IsNext);
                        }
                    }
                    // Applied after the dialog. The setter raises skipEvent, so
                    // SizeComboBox_TextChanged does not ask the same question again.
                    TextFormat = textformat;
                }
            }
        }
        #endregion

        #region 端末記号選択コンボボックスのイベント

        /// <summary>
        /// Mirrors the first end mark onto the second when the user picks it; skipped while
        /// MeasureStyle loads both marks.
        /// </summary>
        private void EdgeMark1ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (skipEvent == false)
            {
                edgeMark2ComboBox.SelectedEdgeMarkName =
                    edgeMark1ComboBox.SelectedEdgeMarkName;
                GC.KeepAlive(this);
            }
        }

        #endregion

        #region 寸法スタイル選択メニューの設定

        /// <summary>
        /// Same pattern as the size menu but unfiltered: every measure preset becomes an item
        /// tagged with its setting.
        /// </summary>
        private void StyleSetButton_ButtonClick(object sender, EventArgs e)
        {
            this.loadContextMenuStrip.Items.Clear();            // メニュー初期化
            MeasureStyleSettings measureStyleList = this.measureStyles;       // メニュー設定
            int count = measureStyleList.Count;
            for (int i = 0; i < count; i++)
            {
                MeasureStyleSetting measStepSetting = measureStyleList[i];
                ToolStripMenuItem menuItem = new ToolStripMenuItem();	// 作成
                menuItem.Text = measStepSetting.StyleName;
                menuItem.Tag = measStepSetting;
                menuItem.Click += new EventHandler(ClickMenuStripStyleSet_Click);
                this.loadContextMenuStrip.Items.Add(menuItem);
            }
            this.loadContextMenuStrip.Show(this.styleSetButton, 0, this.styleSetButton.Height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Loads the clicked preset through MeasureStyle, which raises skipEvent so the two end
        /// marks load independently.
        /// </summary>
        private void ClickMenuStripStyleSet_Click(object sender, EventArgs e)
        {
            ToolStripItem tsItem = sender as ToolStripItem;
            if (tsItem != null)
            {
                MeasureStyleSetting measurestyle = tsItem.Tag as MeasureStyleSetting;
                if (measurestyle != null)
                {
                    MeasureStyle = measurestyle;
                }
            }
        }
        #endregion

        #region 標準縮尺コントロールのイベント

        /// <summary>
        /// Fires for both radios on each switch, once for the one unchecked and once for the one
        /// checked. The combo is usable only for the manual choice, and an empty combo gets the
        /// sentinel text so something is shown.
        /// </summary>
        private void ScaleRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.standardScaleComboBox.Enabled = manualScaleRadioButton.Checked;
            if (string.IsNullOrEmpty(this.standardScaleComboBox.Text))
            {
                this.standardScaleComboBox.Text = "今から作図するビュー";
            }
            GC.KeepAlive(this);
        }

        private void StandardScaleComboBox_Enter(object sender, EventArgs e)
        {
            // While editing, the value is displayed as "1/value".
            this.standardScaleComboBox.FormatString = "1/{0}";
            GC.KeepAlive(this);
        }

        private void StandardScaleComboBox_Leave(object sender, EventArgs e)
        {
            // Leaving with the sentinel text removes the 1/ format so the text shows unchanged.
            string strScale = "今から作図するビュー";
            if (this.standardScaleComboBox.Text == strScale)
            {
                this.standardScaleComboBox.FormatString = "";
            }
            else
            {
                this.standardScaleComboBox.FormatString = "1/{0}";
                // An invalid entry such as "0" or text is replaced with 50. StandardScale 0 then
                // checks the paper radio and rewrites the combo text to the sentinel.
                if (this.standardScaleComboBox.ValueDouble <= 0) // "1/0.##" or not number etc...
                {
                    this.standardScaleComboBox.ValueDouble = 50d;
                    StandardScale = 0.0;
                }
            }
        }

        #endregion

        #region 文字サイズコンボボックスのイベント

        /// <summary>
        /// Refreshes both scale caption labels on every text change, even while loading. Example:
        /// size 3.5 yields captions containing 3.5mm, and an empty size leaves a blank in their
        /// place. Outside loading it runs the real-size confirmation, with fewer conditions than
        /// the menu path: no paper-only or visibility check.
        /// </summary>
        private void SizeComboBox_TextChanged(object sender, EventArgs e)
        {
            string sizeText = " ";
            if (this.UndecidedTextSize == false)
            {
                // The TextFormat getter builds a full setting just to read the size.
                sizeText = this.TextFormat.TextSize.ToString();
            }
            this.labelPaperScale.Text = "( どの縮尺でも " + sizeText + "mmの大きさで表示 )";
            this.labelManualScale.Text = "で " + sizeText + "mmの大きさで表示 )";
            if (skipEvent == false)
            {
                if (this.EnabledStandardScale == true && this.TextFormat.TextSize >= 50
                    && this.StandardScale != 1.0)
                {
                    string key = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
                    // The same parameter key as the menu path, so one opt-out silences both
                    // prompts.
                    if (Application.Parameters.GetBoolean(key, false) == false)
                    {
                        TextFormatSettingInformationDialog dlg = new TextFormatSettingInformationDialog();
                        if (Application.ModalDialog.Show(dlg) == DialogResult.Yes)
                        {

                            StandardScale = 1.0;
                        }
                        //次回確認メッセージを表示しない
                        Application.Parameters.set_Boolean(key, dlg.IsNext);
                    }
                }
                GC.KeepAlive(this);
            }
        }

        #endregion

        #region 注記制約の制御
        /// <summary>
        /// 制約の線種選択インデックスが変更を監視
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxDecoration_SelectedIndexChanged(object sender, EventArgs e)
        {
            // 「●」の選択時は、「制約の大きさ」の項目に入力が必須となる
            this.textBoxWithHeadlineDecorationSize.Enabled =
                (this.comboBoxDecoration.Value == "SizedCircle");
            GC.KeepAlive(this);
        }
        #endregion

        #region WH表記注記

        private void CheckBoxWordwrapWH_CheckedChanged(object sender, EventArgs e)
        {
            // Reads the check box through the property so that the line spacing and alignment
            // controls follow its state.
            bool isWordrap = this.MeasureWHWordwrap;
            this.textBoxLineVacancyWH.Enabled = isWordrap;
            this.labelBasePositionWH.Enabled = isWordrap;
            this.topButtonWH.Enabled = isWordrap;
            this.centerButtonWH.Enabled = isWordrap;
            this.bottomButtonWH.Enabled = isWordrap;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Clicking any WH alignment button goes through the property, which leaves exactly one
        /// button checked.
        /// </summary>
        private void TopButtonWH_Click(object sender, EventArgs e)
        {
            this.MeasureWHBasePosition = MeasureStyleSetting.Alignment.Top;
        }
        private void CenterButtonWH_Click(object sender, EventArgs e)
        {
            this.MeasureWHBasePosition = MeasureStyleSetting.Alignment.Center;
        }
        private void BottomButtonWH_Click(object sender, EventArgs e)
        {
            this.MeasureWHBasePosition = MeasureStyleSetting.Alignment.Bottom;
        }

        #endregion

        #region

        /// <summary>
        /// Clicking a measure alignment button sets the exclusive state through
        /// MeasureBasePosition.
        /// </summary>
        private void TopButton_Click(object sender, EventArgs e)
        {
            this.MeasureBasePosition = MeasureStyleSetting.Alignment.Top;
        }
        private void CenterButton_Click(object sender, EventArgs e)
        {
            this.MeasureBasePosition = MeasureStyleSetting.Alignment.Center;
        }
        private void BottomButton_Click(object sender, EventArgs e)
        {
            this.MeasureBasePosition = MeasureStyleSetting.Alignment.Bottom;
        }
        #endregion

        #region 移動関連

        /// <summary>
        /// Registers the numeric boxes with the focus list in call order with group numbers: 0 for
        /// the text page fields, 1 for gap and offset, 2 for the arrow sizes.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.lineVacancyTextBox, 0);
            list.Add(this.charVacancyTextBox, 0);
            // 上下余白
            list.Add(this.verticalMarginTextBox, 0);
            // 左右余白
            list.Add(this.horizontalMarginTextBox, 0);
            // ギャップ
            list.Add(this.gapTextBox, 1);
            // オフセット
            list.Add(this.offsetTextBox, 1);
            // 矢印幅
            list.Add(this.edgeWidthTextBox, 2);
            // 矢印長
            list.Add(this.edgeLengthTextBox, 2);
            // 矢印●径
            list.Add(this.edgeDiameterTextBox, 2);

            GC.KeepAlive(this); return;
        }

        #endregion
    }
}
