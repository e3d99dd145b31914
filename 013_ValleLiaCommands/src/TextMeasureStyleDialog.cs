/*
 * Modal dialog that edits a text format (font, bold, italic, size, width ratio, spacing, margins,
 * scale mode, billboard and background flags) and, for the Measure type, a measure style (gap,
 * offset, arrow ends and sizes, digit choice, zero and comma display). The DialogType passed to
 * the constructor decides which of the three tab pages stay and which controls are hidden or
 * moved. Callers load values through the Format and MeasureStyle setters, show the dialog, then
 * read the getters. The getters rebuild settings from the controls and mark them Custom when they
 * differ from what was loaded. Preset buttons fill one shared context menu from the application's
 * saved settings, and choosing an item goes back through the same setters. A change of text size
 * can raise a prompt offering a 1/1 scale, which a stored parameter can suppress.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using Label = System.Windows.Forms.Label;
using CheckBox = System.Windows.Forms.CheckBox;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using RadioButton = System.Windows.Forms.RadioButton;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;

namespace ValleLia.Commands {
    /// <summary>
    /// Implements IMoveFocusByEnterKey so the host can take the numeric boxes listed in
    /// MoveFocusByEnterKey, with their group numbers.
    /// </summary>
    public class TextMeasureStyleDialog : Form, IMoveFocusByEnterKey {
        /// <summary>
        /// Alias members share the value of the member they name, so MeasureFull, MeasureFormat and
        /// MeasureText all equal Measure and take the Measure path in Initialize. TextFormat, Paper
        /// and TextCreate equal Text and get the reduced two-page layout. Property and SaveAsOrSet
        /// equal RouteInfomation and hide the billboard option.
        /// </summary>
        public enum DialogType {Text, RouteInfomation, StandPipeMark, MachineNumber, Measure, CellNumber, Chart, ArticleMarkList, ArchitectureBaseLineBalloon, CircuitNumber, MachineNumberLinked, StandPipeAutoMark, BlinkPartition ,
            // Names the chart option panels use: the text format with background and scale (Text),
            // the measure with all its pages (Measure).
            TextFormat = Text, MeasureFull = Measure, MeasureFormat = Measure, MeasureText = Measure, Paper = Text,
            // Names part 005's route text panels use: the text create format (Text), the route
            // information text's format, saved or set (RouteInfomation).
            TextCreate = Text, Property = RouteInfomation, SaveAsOrSet = RouteInfomation,
        };
        private Button buttonCancel;
        private Button buttonOK;
        private TabControl tabControlMain;
        private TabPage tabPageText;
        private TabPage tabPageMeasure;
        private TabPage tabPageEtc;
        private GroupBox groupBox1;
        private FontComboBox comboBoxFont;
        private ComboBoxWithHeadline comboBoxWithHeadlineRatio;
        private FlatButton toolStripButtonItalic;
        private ComboBoxWithHeadline comboBoxWithHeadlineSize;
        private FlatButton toolStripButtonBold;
        private GroupBox groupBox2;
        private Label label3;
        private TextBoxWithHeadline textBoxWithHeadlineHorizontalMargin;
        private TextBoxWithHeadline textBoxWithHeadlineLineVacancy;
        private TextBoxWithHeadline textBoxWithHeadlineCharVacancy;
        private TextBoxWithHeadline textBoxWithHeadlineVerticalMargin;
        private Label label4;
        private GroupBox groupBox3;
        private CheckBox checkBoxDisplayComma;
        private ComboBoxWithHeadline comboBoxDigitNumber;
        private GroupBox groupBox4;
        private TextBoxWithHeadline textBoxArrowDiameter;
        private EdgeMarkComboBox comboBoxArrow2;
        private EdgeMarkComboBox comboBoxArrow1;
        private TextBoxWithHeadline textBoxArrowWidth;
        private TextBoxWithHeadline textBoxArrowLength;
        private GroupBox groupBox5;
        private HelpIcon helpIcon1;
        private HelpIcon helpIcon2;
        private TextBoxWithHeadline textBoxOffset;
        private TextBoxWithHeadline textBoxGap;
        private GroupBox groupBox6;
        private CheckBox checkBoxBackground;
        private CheckBox checkBoxBillboard;
        private Label labelManualScale;
        private RadioButton radioButtonManualScale;
        private RadioButton radioButtonPaperScale;
        private ComboBoxWithHeadline comboBoxStandardScale;
        private Label label1;
        private Label label2;
        private FlatButton buttonStyleSet;
        private FlatButton buttonSizeSet;
        private ContextMenuStrip contextMenuStripSizeSet;
        private CheckBox checkBoxNoZero;
        private Label label6;
        private Label labelPaperScale;
        private HelpIcon helpIconBackground;
        private HelpIcon helpIconBillboard;
        private IContainer components;

        /// <summary>
        /// Copy of the text format last loaded through the Format setter. The Format getter takes
        /// FormatName and Scaling from it and compares the control values against it to decide
        /// Custom.
        /// </summary>
        private TextFormatSetting format;

        /// <summary>
        /// Holds the style and format names last loaded through the MeasureStyle setter, which the
        /// getter copies out and compares against.
        /// </summary>
        private MeasureStyleSetting measureStyle;
        /// <summary>
        /// Text size seen before the latest change. The size box's TextChanged handler compares
        /// against it, so the large-size prompt appears only when the value actually changes.
        /// </summary>
        private double prevTextSize;
        /// <summary>
        /// Layout variant fixed at construction. Besides Initialize, it filters the size preset
        /// menu and the large-size prompt for MachineNumber.
        /// </summary>
        private DialogType dialogType;
        /// <summary>
        /// Backing value for DrawingMode; only the setter's effect on the scale group depends on
        /// the mode.
        /// </summary>
        private ValleLia.Drawing.DrawingMode drawingMode;

        /// <summary>
        /// Both constructors run Initialize inside try/finally. If it throws, the flag stays false
        /// and base.Dispose(true) releases the partly built form before the exception leaves the
        /// constructor.
        /// </summary>
        public TextMeasureStyleDialog(DialogType type, bool visibleHorizontalMargin) {
            bool succeeded = false;
            try {
                this.Initialize(type, visibleHorizontalMargin);
                succeeded = true;
            }
            finally {
                if (!succeeded) {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Same as the other constructor, with the horizontal margin box left visible.
        /// </summary>
        public TextMeasureStyleDialog(DialogType type) {
            bool succeeded = false;
            try {
                this.Initialize(type, true);
                succeeded = true;
            }
            finally {
                if (!succeeded) {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Builds the controls, then adapts the layout to the type. Measure keeps all three tabs
        /// [Text, Measure, Etc]. Any other type shrinks the form, removes the Measure page and
        /// relabels the first tab. ArticleMarkList, ArchitectureBaseLineBalloon and Chart remove
        /// index 1 a second time, which by then is the Etc page, so they end with a single tab.
        /// Value lists missing from Application.ValueLists are skipped, and their combo boxes stay
        /// without those items.
        /// </summary>
        private void Initialize(DialogType type, bool visibleHorizontalMargin)
        {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);

            // Icons are bound by position to the three pages before any page is removed, and each
            // page keeps its ImageIndex after the removals below.
            ImageList imagelist = Application.Images.CreateSmallIconList(new string[] {"TextFormatDetail","MeasureStyleDetail","EtceteraStyleDetail"});
            tabControlMain.ImageList = imagelist;
            for (int i = 0; i < tabControlMain.TabPages.Count; i++) {
                tabControlMain.TabPages[i].ImageIndex = i;
            }
            
            format = new TextFormatSetting();
            measureStyle = new MeasureStyleSetting();
            this.dialogType = type;
            ValueList valueList;

            // Only the Measure type fills the digit list from the DigitNumber value list. The
            // horizontal margin box follows the constructor flag only here; for other types it
            // stays visible unless Chart hides it.
            if (type == DialogType.Measure) {
                string key4 = "DigitNumber";
                valueList = Application.ValueLists[key4];
                if (valueList != null) {
                    comboBoxDigitNumber.Items.AddRange(valueList.GetNameArray());
                }

                this.textBoxWithHeadlineHorizontalMargin.Visible = visibleHorizontalMargin;
            }
            else {
                Size clientSize = base.ClientSize;
                // The height shrinks by 95 units converted to device pixels by ToDevice, and then
                // the Measure page is removed.
                clientSize.Height -= Application.DpiHelper.ToDevice(95);
                base.ClientSize = clientSize;
                this.tabControlMain.TabPages.RemoveAt(1);
                this.tabControlMain.TabPages[0].Text = "サイズ";

                switch (this.dialogType) {
                    case DialogType.RouteInfomation:
                    case DialogType.CellNumber:
                    case DialogType.CircuitNumber:
                    case DialogType.StandPipeAutoMark:
                    // These types hide the billboard option and move the background checkbox and
                    // its help icon up into the billboard's place. CellNumber, CircuitNumber and
                    // BlinkPartition also hide the whole spacing and margin group.
                    case DialogType.BlinkPartition: {
                            this.checkBoxBillboard.Visible = false;
                            this.helpIconBillboard.Visible = false;
                            this.checkBoxBackground.Top = this.checkBoxBillboard.Top;
                            this.helpIconBackground.Top = this.helpIconBillboard.Top;

                            switch (this.dialogType) {
                                case DialogType.CellNumber:
                                case DialogType.CircuitNumber:
                                case DialogType.BlinkPartition:
                                    this.groupBox2.Visible = false;
                                    break;
                            }

                            break;
                        }

                    // MachineNumber hides the scale group, the billboard option, and the
                    // line-space and vertical-margin boxes. The background controls move up to the
                    // scale group's top, and the character-space and horizontal-margin boxes shift
                    // left into the freed slots.
                    case DialogType.MachineNumber: {
                            this.groupBox6.Visible = false;
                            this.checkBoxBillboard.Visible = false;
                            this.helpIconBillboard.Visible = false;
                            this.textBoxWithHeadlineLineVacancy.Visible = false;
                            this.textBoxWithHeadlineVerticalMargin.Visible = false;

                            this.checkBoxBackground.Top = this.groupBox6.Top;
                            this.helpIconBackground.Top = this.groupBox6.Top;
                            this.textBoxWithHeadlineCharVacancy.Left = this.textBoxWithHeadlineLineVacancy.Left;
                            this.textBoxWithHeadlineHorizontalMargin.Left = this.textBoxWithHeadlineVerticalMargin.Left;
                            break;
                        }

                    // Same as MachineNumber except that the scale group stays, so the background
                    // controls take the billboard's position instead.
                    case DialogType.MachineNumberLinked: {
                            this.checkBoxBillboard.Visible = false;
                            this.helpIconBillboard.Visible = false;
                            this.textBoxWithHeadlineLineVacancy.Visible = false;
                            this.textBoxWithHeadlineVerticalMargin.Visible = false;

                            this.checkBoxBackground.Top = this.checkBoxBillboard.Top;
                            this.helpIconBackground.Top = this.helpIconBillboard.Top;
                            this.textBoxWithHeadlineCharVacancy.Left = this.textBoxWithHeadlineLineVacancy.Left;
                            this.textBoxWithHeadlineHorizontalMargin.Left = this.textBoxWithHeadlineVerticalMargin.Left;
                            break;
                        }

                    // Index 1 is now the Etc page because the Measure page was removed above, so
                    // these types keep only the first page.
                    case DialogType.ArticleMarkList:
                    case DialogType.ArchitectureBaseLineBalloon:
                        this.tabControlMain.TabPages.RemoveAt(1);
                        break;


                    // Chart also drops the Etc page and hides label4 and both margin boxes,
                    // leaving the font and spacing controls.
                    case DialogType.Chart: {
                            this.tabControlMain.TabPages.RemoveAt(1);

                            this.label4.Visible = false;
                            this.textBoxWithHeadlineVerticalMargin.Visible = false;
                            this.textBoxWithHeadlineHorizontalMargin.Visible = false;
                            break;
                        }
                }
            }

            // Ratio values are percentages; Magnification divides the chosen number by 100.
            string key3 = "Percent";
            valueList = Application.ValueLists[key3];
            if (valueList != null) {
                this.comboBoxWithHeadlineRatio.Items.AddRange(valueList.GetValueArray());
            }

            string key2 = "TextSizePaper";
            valueList = Application.ValueLists[key2];
            if (valueList != null) {
                this.comboBoxWithHeadlineSize.Items.AddRange(valueList.GetValueArray());
            }

            // The fixed view entry is added first to the scale list, ahead of the ScaleDenominator
            // values. StandardScale maps this entry to -1.
            string str = "今から作図するビュー";
            this.comboBoxStandardScale.Items.Add(str);

            string key1 = "ScaleDenominator";
            valueList = Application.ValueLists[key1];
            if (valueList != null) {
                this.comboBoxStandardScale.Items.AddRange(valueList.GetValueArray());
            }

            // Cleared so that no scale shows until StandardScale is set.
            this.comboBoxStandardScale.Text = "";
            // GC.KeepAlive(this), used throughout the members, keeps the dialog reachable up to
            // that point of each member.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Disposes the designer container, which also owns contextMenuStripSizeSet because the
        /// menu was created with it; called from Dispose when disposing is true.
        /// </summary>
        private void ReleaseComponents() {
            IContainer components = this.components;
            if (components != null) {
                components.Dispose();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Designer layout: creates every control, applies localized texts and positions from the
        /// resource file, wires the event handlers below and nests controls into pages and groups.
        /// Initialize edits this layout afterwards, so the positions it reads come from these
        /// resources.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextMeasureStyleDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.tabControlMain = new System.Windows.Forms.TabControl();
            this.tabPageText = new System.Windows.Forms.TabPage();
            this.buttonSizeSet = new ValleLia.Forms.Controls.FlatButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxFont = new ValleLia.Forms.Controls.FontComboBox();
            this.comboBoxWithHeadlineRatio = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.toolStripButtonItalic = new ValleLia.Forms.Controls.FlatButton();
            this.comboBoxWithHeadlineSize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.toolStripButtonBold = new ValleLia.Forms.Controls.FlatButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxWithHeadlineHorizontalMargin = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineLineVacancy = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineCharVacancy = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineVerticalMargin = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.label4 = new System.Windows.Forms.Label();
            this.tabPageMeasure = new System.Windows.Forms.TabPage();
            this.buttonStyleSet = new ValleLia.Forms.Controls.FlatButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkBoxNoZero = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayComma = new System.Windows.Forms.CheckBox();
            this.comboBoxDigitNumber = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxArrowDiameter = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.comboBoxArrow2 = new ValleLia.Forms.Controls.EdgeMarkComboBox();
            this.comboBoxArrow1 = new ValleLia.Forms.Controls.EdgeMarkComboBox();
            this.textBoxArrowWidth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxArrowLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            this.helpIcon2 = new ValleLia.Forms.Controls.HelpIcon();
            this.textBoxOffset = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxGap = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.tabPageEtc = new System.Windows.Forms.TabPage();
            this.helpIconBackground = new ValleLia.Forms.Controls.HelpIcon();
            this.helpIconBillboard = new ValleLia.Forms.Controls.HelpIcon();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.labelPaperScale = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBoxStandardScale = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.labelManualScale = new System.Windows.Forms.Label();
            this.radioButtonManualScale = new System.Windows.Forms.RadioButton();
            this.radioButtonPaperScale = new System.Windows.Forms.RadioButton();
            this.checkBoxBackground = new System.Windows.Forms.CheckBox();
            this.checkBoxBillboard = new System.Windows.Forms.CheckBox();
            this.contextMenuStripSizeSet = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tabControlMain.SuspendLayout();
            this.tabPageText.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabPageMeasure.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.tabPageEtc.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // tabControlMain
            // 
            resources.ApplyResources(this.tabControlMain, "tabControlMain");
            this.tabControlMain.Controls.Add(this.tabPageText);
            this.tabControlMain.Controls.Add(this.tabPageMeasure);
            this.tabControlMain.Controls.Add(this.tabPageEtc);
            this.tabControlMain.Name = "tabControlMain";
            this.tabControlMain.SelectedIndex = 0;
            // 
            // tabPageText
            // 
            resources.ApplyResources(this.tabPageText, "tabPageText");
            this.tabPageText.BackColor = System.Drawing.Color.Transparent;
            this.tabPageText.Controls.Add(this.buttonSizeSet);
            this.tabPageText.Controls.Add(this.groupBox1);
            this.tabPageText.Controls.Add(this.groupBox2);
            this.tabPageText.Name = "tabPageText";
            this.tabPageText.UseVisualStyleBackColor = true;
            // 
            // buttonSizeSet
            // 
            resources.ApplyResources(this.buttonSizeSet, "buttonSizeSet");
            this.buttonSizeSet.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonSizeSet.DropDownButton = true;
            this.buttonSizeSet.FlatStyle = false;
            this.buttonSizeSet.Name = "buttonSizeSet";
            this.buttonSizeSet.ButtonClick += new System.EventHandler(this.buttonSizeSet_ButtonClick);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.comboBoxFont);
            this.groupBox1.Controls.Add(this.comboBoxWithHeadlineRatio);
            this.groupBox1.Controls.Add(this.toolStripButtonItalic);
            this.groupBox1.Controls.Add(this.comboBoxWithHeadlineSize);
            this.groupBox1.Controls.Add(this.toolStripButtonBold);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxFont
            // 
            resources.ApplyResources(this.comboBoxFont, "comboBoxFont");
            this.comboBoxFont.Name = "comboBoxFont";
            // 
            // comboBoxWithHeadlineRatio
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineRatio, "comboBoxWithHeadlineRatio");
            this.comboBoxWithHeadlineRatio.Name = "comboBoxWithHeadlineRatio";
            this.comboBoxWithHeadlineRatio.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            // 
            // toolStripButtonItalic
            // 
            resources.ApplyResources(this.toolStripButtonItalic, "toolStripButtonItalic");
            this.toolStripButtonItalic.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.toolStripButtonItalic.ButtonImageKey = "TextItalic";
            this.toolStripButtonItalic.FlatStyle = false;
            this.toolStripButtonItalic.Name = "toolStripButtonItalic";
            this.toolStripButtonItalic.ShowImage = true;
            this.toolStripButtonItalic.ShowText = false;
            this.toolStripButtonItalic.Click += new System.EventHandler(this.toolStripButtonItalic_Click);
            // 
            // comboBoxWithHeadlineSize
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineSize, "comboBoxWithHeadlineSize");
            this.comboBoxWithHeadlineSize.Name = "comboBoxWithHeadlineSize";
            this.comboBoxWithHeadlineSize.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineSize_TextChanged);
            // 
            // toolStripButtonBold
            // 
            resources.ApplyResources(this.toolStripButtonBold, "toolStripButtonBold");
            this.toolStripButtonBold.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.toolStripButtonBold.ButtonImageKey = "TextBold";
            this.toolStripButtonBold.FlatStyle = false;
            this.toolStripButtonBold.Name = "toolStripButtonBold";
            this.toolStripButtonBold.ShowImage = true;
            this.toolStripButtonBold.ShowText = false;
            this.toolStripButtonBold.Click += new System.EventHandler(this.toolStripButtonBold_Click);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineHorizontalMargin);
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineLineVacancy);
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineCharVacancy);
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineVerticalMargin);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // textBoxWithHeadlineHorizontalMargin
            // 
            resources.ApplyResources(this.textBoxWithHeadlineHorizontalMargin, "textBoxWithHeadlineHorizontalMargin");
            this.textBoxWithHeadlineHorizontalMargin.Name = "textBoxWithHeadlineHorizontalMargin";
            this.textBoxWithHeadlineHorizontalMargin.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            // 
            // textBoxWithHeadlineLineVacancy
            // 
            resources.ApplyResources(this.textBoxWithHeadlineLineVacancy, "textBoxWithHeadlineLineVacancy");
            this.textBoxWithHeadlineLineVacancy.Name = "textBoxWithHeadlineLineVacancy";
            this.textBoxWithHeadlineLineVacancy.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            // 
            // textBoxWithHeadlineCharVacancy
            // 
            resources.ApplyResources(this.textBoxWithHeadlineCharVacancy, "textBoxWithHeadlineCharVacancy");
            this.textBoxWithHeadlineCharVacancy.Name = "textBoxWithHeadlineCharVacancy";
            this.textBoxWithHeadlineCharVacancy.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            // 
            // textBoxWithHeadlineVerticalMargin
            // 
            resources.ApplyResources(this.textBoxWithHeadlineVerticalMargin, "textBoxWithHeadlineVerticalMargin");
            this.textBoxWithHeadlineVerticalMargin.Name = "textBoxWithHeadlineVerticalMargin";
            this.textBoxWithHeadlineVerticalMargin.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // tabPageMeasure
            // 
            resources.ApplyResources(this.tabPageMeasure, "tabPageMeasure");
            this.tabPageMeasure.Controls.Add(this.buttonStyleSet);
            this.tabPageMeasure.Controls.Add(this.groupBox3);
            this.tabPageMeasure.Controls.Add(this.groupBox4);
            this.tabPageMeasure.Controls.Add(this.groupBox5);
            this.tabPageMeasure.Name = "tabPageMeasure";
            this.tabPageMeasure.UseVisualStyleBackColor = true;
            // 
            // buttonStyleSet
            // 
            resources.ApplyResources(this.buttonStyleSet, "buttonStyleSet");
            this.buttonStyleSet.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonStyleSet.DropDownButton = true;
            this.buttonStyleSet.FlatStyle = false;
            this.buttonStyleSet.Name = "buttonStyleSet";
            this.buttonStyleSet.ButtonClick += new System.EventHandler(this.buttonStyleSet_ButtonClick);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.checkBoxNoZero);
            this.groupBox3.Controls.Add(this.checkBoxDisplayComma);
            this.groupBox3.Controls.Add(this.comboBoxDigitNumber);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // checkBoxNoZero
            // 
            resources.ApplyResources(this.checkBoxNoZero, "checkBoxNoZero");
            this.checkBoxNoZero.Name = "checkBoxNoZero";
            this.checkBoxNoZero.UseVisualStyleBackColor = true;
            // 
            // checkBoxDisplayComma
            // 
            resources.ApplyResources(this.checkBoxDisplayComma, "checkBoxDisplayComma");
            this.checkBoxDisplayComma.Name = "checkBoxDisplayComma";
            this.checkBoxDisplayComma.UseVisualStyleBackColor = true;
            // 
            // comboBoxDigitNumber
            // 
            resources.ApplyResources(this.comboBoxDigitNumber, "comboBoxDigitNumber");
            this.comboBoxDigitNumber.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDigitNumber.Name = "comboBoxDigitNumber";
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.label2);
            this.groupBox4.Controls.Add(this.textBoxArrowDiameter);
            this.groupBox4.Controls.Add(this.comboBoxArrow2);
            this.groupBox4.Controls.Add(this.comboBoxArrow1);
            this.groupBox4.Controls.Add(this.textBoxArrowWidth);
            this.groupBox4.Controls.Add(this.textBoxArrowLength);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // textBoxArrowDiameter
            // 
            resources.ApplyResources(this.textBoxArrowDiameter, "textBoxArrowDiameter");
            this.textBoxArrowDiameter.Name = "textBoxArrowDiameter";
            this.textBoxArrowDiameter.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            // 
            // comboBoxArrow2
            // 
            resources.ApplyResources(this.comboBoxArrow2, "comboBoxArrow2");
            this.comboBoxArrow2.Name = "comboBoxArrow2";
            this.comboBoxArrow2.Reverse = true;
            this.comboBoxArrow2.SelectedEdgeMarkName = "";
            // 
            // comboBoxArrow1
            // 
            resources.ApplyResources(this.comboBoxArrow1, "comboBoxArrow1");
            this.comboBoxArrow1.Name = "comboBoxArrow1";
            this.comboBoxArrow1.Reverse = false;
            this.comboBoxArrow1.SelectedEdgeMarkName = "";
            this.comboBoxArrow1.SelectedIndexChanged += new System.EventHandler(this.comboBoxArrow1_SelectedIndexChanged);
            // 
            // textBoxArrowWidth
            // 
            resources.ApplyResources(this.textBoxArrowWidth, "textBoxArrowWidth");
            this.textBoxArrowWidth.Name = "textBoxArrowWidth";
            this.textBoxArrowWidth.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            // 
            // textBoxArrowLength
            // 
            resources.ApplyResources(this.textBoxArrowLength, "textBoxArrowLength");
            this.textBoxArrowLength.Name = "textBoxArrowLength";
            this.textBoxArrowLength.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            // 
            // groupBox5
            // 
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Controls.Add(this.helpIcon1);
            this.groupBox5.Controls.Add(this.helpIcon2);
            this.groupBox5.Controls.Add(this.textBoxOffset);
            this.groupBox5.Controls.Add(this.textBoxGap);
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
            // textBoxOffset
            // 
            resources.ApplyResources(this.textBoxOffset, "textBoxOffset");
            this.textBoxOffset.Name = "textBoxOffset";
            this.textBoxOffset.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            // 
            // textBoxGap
            // 
            resources.ApplyResources(this.textBoxGap, "textBoxGap");
            this.textBoxGap.Name = "textBoxGap";
            this.textBoxGap.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            // 
            // tabPageEtc
            // 
            resources.ApplyResources(this.tabPageEtc, "tabPageEtc");
            this.tabPageEtc.Controls.Add(this.helpIconBackground);
            this.tabPageEtc.Controls.Add(this.helpIconBillboard);
            this.tabPageEtc.Controls.Add(this.groupBox6);
            this.tabPageEtc.Controls.Add(this.checkBoxBackground);
            this.tabPageEtc.Controls.Add(this.checkBoxBillboard);
            this.tabPageEtc.Name = "tabPageEtc";
            this.tabPageEtc.UseVisualStyleBackColor = true;
            // 
            // helpIconBackground
            // 
            resources.ApplyResources(this.helpIconBackground, "helpIconBackground");
            this.helpIconBackground.Name = "helpIconBackground";
            this.helpIconBackground.PageName = "TextCreatePanel3_3";
            // 
            // helpIconBillboard
            // 
            resources.ApplyResources(this.helpIconBillboard, "helpIconBillboard");
            this.helpIconBillboard.Name = "helpIconBillboard";
            this.helpIconBillboard.PageName = "TextCreatePanel3_1";
            // 
            // groupBox6
            // 
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Controls.Add(this.labelPaperScale);
            this.groupBox6.Controls.Add(this.label6);
            this.groupBox6.Controls.Add(this.comboBoxStandardScale);
            this.groupBox6.Controls.Add(this.labelManualScale);
            this.groupBox6.Controls.Add(this.radioButtonManualScale);
            this.groupBox6.Controls.Add(this.radioButtonPaperScale);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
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
            // comboBoxStandardScale
            // 
            resources.ApplyResources(this.comboBoxStandardScale, "comboBoxStandardScale");
            this.comboBoxStandardScale.Name = "comboBoxStandardScale";
            this.comboBoxStandardScale.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            this.comboBoxStandardScale.Leave += new System.EventHandler(this.comboBoxStandardScale_Leave);
            this.comboBoxStandardScale.Enter += new System.EventHandler(this.comboBoxStandardScale_Enter);
            // 
            // labelManualScale
            // 
            resources.ApplyResources(this.labelManualScale, "labelManualScale");
            this.labelManualScale.Name = "labelManualScale";
            // 
            // radioButtonManualScale
            // 
            resources.ApplyResources(this.radioButtonManualScale, "radioButtonManualScale");
            this.radioButtonManualScale.Name = "radioButtonManualScale";
            this.radioButtonManualScale.TabStop = true;
            this.radioButtonManualScale.UseVisualStyleBackColor = true;
            this.radioButtonManualScale.CheckedChanged += new System.EventHandler(this.radioButtonScale_CheckedChanged);
            // 
            // radioButtonPaperScale
            // 
            resources.ApplyResources(this.radioButtonPaperScale, "radioButtonPaperScale");
            this.radioButtonPaperScale.Name = "radioButtonPaperScale";
            this.radioButtonPaperScale.TabStop = true;
            this.radioButtonPaperScale.UseVisualStyleBackColor = true;
            this.radioButtonPaperScale.CheckedChanged += new System.EventHandler(this.radioButtonScale_CheckedChanged);
            // 
            // checkBoxBackground
            // 
            resources.ApplyResources(this.checkBoxBackground, "checkBoxBackground");
            this.checkBoxBackground.Name = "checkBoxBackground";
            this.checkBoxBackground.UseVisualStyleBackColor = true;
            // 
            // checkBoxBillboard
            // 
            resources.ApplyResources(this.checkBoxBillboard, "checkBoxBillboard");
            this.checkBoxBillboard.Name = "checkBoxBillboard";
            this.checkBoxBillboard.UseVisualStyleBackColor = true;
            // 
            // contextMenuStripSizeSet
            // 
            resources.ApplyResources(this.contextMenuStripSizeSet, "contextMenuStripSizeSet");
            this.contextMenuStripSizeSet.Name = "contextMenuStripSizeSet";
            // 
            // TextMeasureStyleDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.tabControlMain);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TextMeasureStyleDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.tabControlMain.ResumeLayout(false);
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
            this.tabPageEtc.ResumeLayout(false);
            this.tabPageEtc.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The getter rebuilds a TextFormatSetting from the controls, taking only FormatName and
        /// Scaling from the stored copy. If EqualsData finds it equal to that copy, the preset name
        /// is kept and Custom is false. Any difference, such as a size changed from 3.5 to 4, sets
        /// Custom and blanks the name. Callers receive a clone of the built object.
        /// </summary>
        public TextFormatSetting Format {
            get {
                TextFormatSetting textFormatSetting = new TextFormatSetting();

                textFormatSetting.FormatName = this.format.FormatName;
                textFormatSetting.Scaling = this.format.Scaling;
                textFormatSetting.Bold = this.Bold;
                textFormatSetting.Italic = this.Italic;
                textFormatSetting.FamilyName = this.FamilyName;
                textFormatSetting.Space = this.Space;
                textFormatSetting.LineSpace = this.LineSpace;
                textFormatSetting.TextSize = this.TextSize;
                textFormatSetting.Magnification = this.Magnification;
                textFormatSetting.LeftRightMargin = this.LeftRightMargin;
                textFormatSetting.TopBottomMargin = this.TopBottomMargin;

                if (textFormatSetting.EqualsData(this.format)) {
                    textFormatSetting.Custom = false;
                }
                else {
                    textFormatSetting.Custom = true;
                    textFormatSetting.FormatName = "";
                }

                TextFormatSetting result = textFormatSetting.Clone();
                GC.KeepAlive(this);

                return result;
            }

            // prevTextSize is set before TextSize, so if assigning the size raises the size box's
            // TextChanged, the handler sees no change and skips the large-size prompt.
            set {
                this.prevTextSize = value.TextSize;
                this.Bold = value.Bold;
                this.Italic = value.Italic;
                this.FamilyName = value.FamilyName;
                this.Space = value.Space;
                this.LineSpace = value.LineSpace;
                this.TextSize = value.TextSize;
                this.Magnification = value.Magnification;
                this.LeftRightMargin = value.LeftRightMargin;
                this.TopBottomMargin = value.TopBottomMargin;

                // A copy of the loaded format is kept for the later EqualsData comparison.
                this.format = value.Clone();
                // The stored copy is marked as scaling, so after a load through this setter the
                // getter reports Scaling true.
                this.format.Scaling = true;
            }
        }

        /// <summary>
        /// Font family as held by the font combo box.
        /// </summary>
        public string FamilyName {
            get {
                String familyName = this.comboBoxFont.FamilyName;
                GC.KeepAlive(this);
                return familyName;
            }

            set {
                this.comboBoxFont.FamilyName = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Bold and Italic read the checked state of the flat buttons, which the click handlers
        /// below flip.
        /// </summary>
        public bool Bold {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                bool result = this.toolStripButtonBold.Checked;
                GC.KeepAlive(this);
                return result;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set {
                this.toolStripButtonBold.Checked = value;
                GC.KeepAlive(this);
            }
        }

        public bool Italic {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                bool result = this.toolStripButtonItalic.Checked;
                GC.KeepAlive(this);
                return result;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set {
                this.toolStripButtonItalic.Checked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Setting the size also rewrites both scale labels with the new value. For example, 3.5
        /// appears in each as 3.5mm, the same text the size box's TextChanged handler writes.
        /// </summary>
        public double TextSize {
            get {
                double valueDouble = this.comboBoxWithHeadlineSize.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }

            set {
                this.comboBoxWithHeadlineSize.ValueDouble = value;

                string str1 = string.Format("( どの縮尺でも {0}mmの大きさで表示 )", value);
                this.labelPaperScale.Text = str1;

                string str2 = string.Format("で {0}mmの大きさで表示 )", value);
                this.labelManualScale.Text = str2;

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The ratio box holds a percentage: 80 reads as 0.8, and setting 1.2 shows 120.
        /// </summary>
        public double Magnification {
            get {
                double retVal = (double)(comboBoxWithHeadlineRatio.ValueDouble * 0.01);
                GC.KeepAlive(this);
                return retVal;
            }

            set {
                this.comboBoxWithHeadlineRatio.ValueDouble = value * 100.0;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Character spacing comes from the char-vacancy box. LineSpace, LeftRightMargin and
        /// TopBottomMargin below map to their boxes the same way and are read even when Initialize
        /// has hidden those boxes.
        /// </summary>
        public double Space {
            get {
                double valueDouble = this.textBoxWithHeadlineCharVacancy.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }

            set {
                this.textBoxWithHeadlineCharVacancy.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double LineSpace {
            get {
                double valueDouble = this.textBoxWithHeadlineLineVacancy.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }

            set {
                this.textBoxWithHeadlineLineVacancy.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double LeftRightMargin {
            get {
                double valueDouble = this.textBoxWithHeadlineHorizontalMargin.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }

            set {
                this.textBoxWithHeadlineHorizontalMargin.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double TopBottomMargin {
            get {
                double valueDouble = this.textBoxWithHeadlineVerticalMargin.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }

            set {
                this.textBoxWithHeadlineVerticalMargin.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Encodes the scale mode as one number. 0 means paper scale and -1 means the fixed view
        /// entry under manual scale; any other result is the typed denominator, e.g. 100 for 1/100.
        /// A manual value of zero or below reads as 0, the same as paper scale.
        /// </summary>
        public double StandardScale {
            get {
                // 用紙スケール
                if (this.radioButtonPaperScale.Checked)
                {
                    GC.KeepAlive(this);
                    return 0;
                }
                else 
                    {
                    string str = "今から作図するビュー";
                    if (this.comboBoxStandardScale.Text == str) {
                        GC.KeepAlive(this);
                        return -1;
                    }

                    if (this.comboBoxStandardScale.ValueDouble <= 0) 
                    {
                        GC.KeepAlive(this);
                        return 0;
                    }

                    double valueDouble = this.comboBoxStandardScale.ValueDouble;
                    GC.KeepAlive(this);
                    return valueDouble;
                }
            }

            // Reverses the getter. 0 selects paper scale and puts the view entry in the box. A
            // negative value selects manual scale with the view entry, and a positive value
            // selects manual scale with that denominator. Each path sets both radio buttons, whose
            // CheckedChanged handler enables the box only for manual scale.
            set {
                if (value == 0)
                {
                    this.radioButtonPaperScale.Checked = true;
                    this.radioButtonManualScale.Checked = false;
                    // The combo text is reset even under paper scale, so a later switch to manual
                    // shows the view entry.
                    this.comboBoxStandardScale.Text = "今から作図するビュー";
                }
                else
                    if (value < 0)
                    {
                        this.radioButtonPaperScale.Checked = false;
                        this.radioButtonManualScale.Checked = true;
                        this.comboBoxStandardScale.Text = "今から作図するビュー";
                    }
                        else
                        {
                            this.radioButtonPaperScale.Checked = false;
                            this.radioButtonManualScale.Checked = true;
                            this.comboBoxStandardScale.ValueDouble = value;
                        }
                        GC.KeepAlive(this);
            }
        }

        public bool Billboard {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                bool result = this.checkBoxBillboard.Checked;
                GC.KeepAlive(this);
                return result;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set {
                this.checkBoxBillboard.Checked = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Inverted: a checked background box means Background is false, and setting true clears
        /// the box.
        /// </summary>
        public bool Background {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                bool result = !this.checkBoxBackground.Checked;
                GC.KeepAlive(this);
                return result;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set {
                this.checkBoxBackground.Checked = !value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The getter builds a MeasureStyleSetting from the controls and takes the style and format
        /// names from the stored copy. It marks the result Custom with a blank StyleName when
        /// EqualsData finds a difference from that copy. Callers receive a clone.
        /// </summary>
        public MeasureStyleSetting MeasureStyle {
            get {
                MeasureStyleSetting measureStyleSetting = new MeasureStyleSetting();

                measureStyleSetting.StyleName = this.measureStyle.StyleName;
                measureStyleSetting.FormatName = this.measureStyle.FormatName;
                measureStyleSetting.Gap = this.Gap;
                measureStyleSetting.Offset = this.Offset;
                measureStyleSetting.ArrowType1 = this.ArrowType1;
                measureStyleSetting.ArrowType2 = this.ArrowType2;
                measureStyleSetting.ArrowWidth = this.ArrowWidth;
                measureStyleSetting.ArrowLength = this.ArrowLength;
                measureStyleSetting.ArrowDiameter = this.ArrowDiameter;
                measureStyleSetting.DigitNumber = this.DigitNumber;
                measureStyleSetting.ShowZero = this.ShowZero;
                measureStyleSetting.ShowComma = this.ShowComma;

                if (measureStyleSetting.EqualsData(this.measureStyle)) {
                    measureStyleSetting.Custom = false;
                }
                else {
                    measureStyleSetting.Custom = true;
                    measureStyleSetting.StyleName = "";
                }

                MeasureStyleSetting result = measureStyleSetting.Clone();
                GC.KeepAlive(this);

                return result;
            }

            // Pushes each field into its control. The stored copy receives only the two names,
            // which the getter later copies back out.
            set {
                this.Gap = value.Gap;
                this.Offset = value.Offset;
                this.ArrowType1 = value.ArrowType1;
                this.ArrowType2 = value.ArrowType2;
                this.ArrowWidth = value.ArrowWidth;
                this.ArrowLength = value.ArrowLength;
                this.ArrowDiameter = value.ArrowDiameter;
                this.DigitNumber = value.DigitNumber;
                this.ShowZero = value.ShowZero;
                this.ShowComma = value.ShowComma;

                this.measureStyle.StyleName = value.StyleName;
                this.measureStyle.FormatName = value.FormatName;
            }
        }

        public double Gap {
            get {
                double valueDouble = this.textBoxGap.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }

            set {
                this.textBoxGap.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double Offset {
            get {
                double valueDouble = this.textBoxOffset.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }

            set {
                this.textBoxOffset.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Arrow types are read and written as the edge mark combo boxes' text.
        /// </summary>
        public string ArrowType1 {
            get {
                string text = this.comboBoxArrow1.Text;
                GC.KeepAlive(this);
                return text;
            }

            set {
                this.comboBoxArrow1.Text = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Written independently of ArrowType1, although choosing a first arrow in the UI copies
        /// its index here.
        /// </summary>
        public string ArrowType2 {
            get {
                string text = this.comboBoxArrow2.Text;
                GC.KeepAlive(this);
                return text;
            }

            set {
                this.comboBoxArrow2.Text = value;
                GC.KeepAlive(this);
            }
        }
        public double ArrowWidth {
            get {
                double valueDouble = this.textBoxArrowWidth.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }

            set {
                this.textBoxArrowWidth.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double ArrowLength {
            get {
                double valueDouble = this.textBoxArrowLength.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }

            set {
                this.textBoxArrowLength.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }
        public double ArrowDiameter {
            get {
                double valueDouble = this.textBoxArrowDiameter.ValueDouble;
                GC.KeepAlive(this);
                return valueDouble;
            }

            set {
                this.textBoxArrowDiameter.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// The value is the selected index in the list filled from the DigitNumber value list, and
        /// -1 when nothing is selected.
        /// </summary>
        public int DigitNumber {
            get {
                int selectedIndex = this.comboBoxDigitNumber.SelectedIndex;
                GC.KeepAlive(this);
                return selectedIndex;
            }

            set {
                this.comboBoxDigitNumber.SelectedIndex = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Inverted against checkBoxNoZero: a checked box means ShowZero is false.
        /// </summary>
        public bool ShowZero {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                bool result = !this.checkBoxNoZero.Checked;
                GC.KeepAlive(this);
                return result;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set {
                this.checkBoxNoZero.Checked = !value;
                GC.KeepAlive(this);
            }
        }
        public bool ShowComma {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                bool result = this.checkBoxDisplayComma.Checked;
                GC.KeepAlive(this);
                return result;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set {
                this.checkBoxDisplayComma.Checked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// An index among the pages left after Initialize. Index 1 is the Measure page only for the
        /// Measure type and the Etc page for Text-style types.
        /// </summary>
        public int TabPageIndex {
            get {
                int selectedIndex = this.tabControlMain.SelectedIndex;
                GC.KeepAlive(this);
                return selectedIndex;
            }

            set {
                this.tabControlMain.SelectedIndex = value;
                GC.KeepAlive(this);
            }
        }
 
        /// <summary>
        /// Setting None disables the scale group and forces paper scale through StandardScale = 0.
        /// Any other mode re-enables the group and leaves the scale unchanged.
        /// </summary>
        public DrawingMode DrawingMode {
            get {
                return this.drawingMode;
            }

            set {
                if (value == DrawingMode.None) {
                    this.groupBox6.Enabled = false;
                    this.StandardScale = 0.0;
                }
                else {
                    this.groupBox6.Enabled = true;
                }

                this.drawingMode = value;
            }
        }
        /// <summary>
        /// Registers the numeric boxes in three groups: the text page's spacing and margin boxes as
        /// 0, gap and offset as 1, and the arrow sizes as 2. Boxes hidden by Initialize are added
        /// too.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
            list.Add(this.textBoxWithHeadlineLineVacancy, 0);
            list.Add(this.textBoxWithHeadlineCharVacancy, 0);
            list.Add(this.textBoxWithHeadlineVerticalMargin, 0);
            list.Add(this.textBoxWithHeadlineHorizontalMargin, 0);
            list.Add(this.textBoxGap, 1);
            list.Add(this.textBoxOffset, 1);
            list.Add(this.textBoxArrowWidth, 2);
            list.Add(this.textBoxArrowLength, 2);
            list.Add(this.textBoxArrowDiameter, 2);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Shared by both scale radio buttons, so the scale box is editable only under manual
        /// scale.
        /// </summary>
        private void radioButtonScale_CheckedChanged(object sender, EventArgs e)
        {
            this.comboBoxStandardScale.Enabled = this.radioButtonManualScale.Checked;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Each click flips Checked, the state the Bold property reads.
        /// </summary>
        private void toolStripButtonBold_Click(object sender, EventArgs e) {
            this.toolStripButtonBold.Checked = !this.toolStripButtonBold.Checked;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Each click flips Checked, the state the Italic property reads.
        /// </summary>
        private void toolStripButtonItalic_Click(object sender, EventArgs e) {
            this.toolStripButtonItalic.Checked = !this.toolStripButtonItalic.Checked;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Choosing the first arrow end copies the same index to the second box, which the designer
        /// sets to Reverse. The second box can still be changed on its own afterwards.
        /// </summary>
        private void comboBoxArrow1_SelectedIndexChanged(object sender, EventArgs e) {
            this.comboBoxArrow2.SelectedIndex = this.comboBoxArrow1.SelectedIndex;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Rebuilds the shared context menu on each click from Application.TextFormatSettings. For
        /// MachineNumber only presets with Scaling set are listed, and other types list every
        /// preset. Each item's Tag holds its setting for OnClickMenuStripSizeSet, and the menu
        /// opens just below the button.
        /// </summary>
        private void buttonSizeSet_ButtonClick(object sender, EventArgs e) {
            this.contextMenuStripSizeSet.Items.Clear();

            int count = Application.TextFormatSettings.Count;
            for (int i = 0; i < count; i++) {
                TextFormatSetting textFormatSettings = Application.TextFormatSettings[i];

                if (textFormatSettings.Scaling || this.dialogType != DialogType.MachineNumber) {
                    string strName = textFormatSettings.FormatName;
                    this.contextMenuStripSizeSet.Items.Add(strName, null, new EventHandler(this.OnClickMenuStripSizeSet));

                    int index = this.contextMenuStripSizeSet.Items.Count - 1;
                    this.contextMenuStripSizeSet.Items[index].Tag = textFormatSettings;
                }
            }

            this.contextMenuStripSizeSet.Show(this.buttonSizeSet, 0, this.buttonSizeSet.Height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Clears and reuses the same context menu as the size presets, listing every measure style
        /// with its setting in Tag for OnClickMenuStripStyleSet.
        /// </summary>
        private void buttonStyleSet_ButtonClick(object sender, EventArgs e) {
            this.contextMenuStripSizeSet.Items.Clear();

            int count = Application.MeasureStyleSettings.Count;
            for (int i = 0; i < count; i++){
                MeasureStyleSetting measureStyleSetting = Application.MeasureStyleSettings[i];

                string strName = measureStyleSetting.StyleName;
                this.contextMenuStripSizeSet.Items.Add(strName, null, new EventHandler(this.OnClickMenuStripStyleSet));

                int num2 = this.contextMenuStripSizeSet.Items.Count - 1;
                this.contextMenuStripSizeSet.Items[num2].Tag = measureStyleSetting;
            }

            this.contextMenuStripSizeSet.Show(this.buttonStyleSet, 0, this.buttonStyleSet.Height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Refreshes both scale labels, then may prompt about large sizes. The prompt needs a size
        /// different from prevTextSize and at least 50, a StandardScale other than 1, a type other
        /// than MachineNumber, and the parameter still false. For example, changing 5 to 60 under
        /// paper scale (StandardScale 0) shows it, and answering Yes switches to manual 1/1.
        /// </summary>
        private void comboBoxWithHeadlineSize_TextChanged(object sender, EventArgs e) {
            string format1 = "( どの縮尺でも {0}mmの大きさで表示 )";
            this.labelPaperScale.Text = string.Format(format1, this.TextSize);

            string format2 = "で {0}mmの大きさで表示 )";
            this.labelManualScale.Text = string.Format(format2, this.TextSize);

            double prevTextSize = this.prevTextSize;
            if (prevTextSize != this.TextSize && this.TextSize >= 50 && this.StandardScale != 1 && this.dialogType != DialogType.MachineNumber) {
                string key = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
                // GetBoolean defaults to false, so the prompt can appear until the parameter has
                // been stored as true.
                if (!Application.Parameters.GetBoolean(key, false)) {
                    TextCreatePanelInformationDialog textCreatePanelInformationDialog = new TextCreatePanelInformationDialog();
                    if (Application.ModalDialog.Show(textCreatePanelInformationDialog) == DialogResult.Yes) {
                        this.StandardScale = 1;
                    }

                    // The dialog's IsNext is stored whatever the answer. Once it is true, later
                    // checks against this parameter skip the prompt.
                    Application.Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", textCreatePanelInformationDialog.IsNext);
                }
            }
            // Updated last, so the next change compares against this size, also after a No answer.
            this.prevTextSize = this.TextSize;
        }

        /// <summary>
        /// Applies a size preset through the Format setter. prevTextSize is set first so the
        /// TextChanged path, if raised, sees no change. The check here has no change test, so any
        /// preset of 50 or more can raise the prompt under the same other conditions.
        /// </summary>
        private void OnClickMenuStripSizeSet(object sender, EventArgs e) {
            ToolStripItem toolStripItem = sender as ToolStripItem;
            if (toolStripItem != null) {
                TextFormatSetting textFormatSetting = toolStripItem.Tag as TextFormatSetting;

                this.prevTextSize = textFormatSetting.TextSize;
                this.Format = textFormatSetting;

                if (this.TextSize >= 50 && this.StandardScale != 1 && this.dialogType != DialogType.MachineNumber) {
                    string key = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
                    if (!Application.Parameters.GetBoolean(key, false)) {
                        TextCreatePanelInformationDialog textCreatePanelInformationDialog = new TextCreatePanelInformationDialog();
                        if (Application.ModalDialog.Show(textCreatePanelInformationDialog) == DialogResult.Yes) {
                            this.StandardScale = 1;
                        }

                        Application.Parameters.set_Boolean("CmdPanel.TextCreatePanelFormat.IgnoreScalingReal", textCreatePanelInformationDialog.IsNext);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies a measure style preset through the MeasureStyle setter, which also records its
        /// names.
        /// </summary>
        private void OnClickMenuStripStyleSet(object sender, EventArgs e) {
            ToolStripItem toolStripItem = sender as ToolStripItem;
            if (toolStripItem != null) {
                MeasureStyleSetting tag = toolStripItem.Tag as MeasureStyleSetting;
                this.MeasureStyle = tag;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// While the scale box has focus it uses the 1/{0} format string.
        /// </summary>
        private void comboBoxStandardScale_Enter(object sender, EventArgs e) {
            this.comboBoxStandardScale.FormatString = "1/{0}";
            GC.KeepAlive(this);
        }

        /// <summary>
        /// On leaving, the view entry gets an empty format string, and any other text gets 1/{0}. A
        /// value of zero or below is replaced with 50. StandardScale = 0 then selects paper scale
        /// and puts the view entry back in the box.
        /// </summary>
        private void comboBoxStandardScale_Leave(object sender, EventArgs e)
        {
            string str = "今から作図するビュー";
            if (comboBoxStandardScale.Text == str)
            {
                comboBoxStandardScale.FormatString = "";
            }
            else
            {
                comboBoxStandardScale.FormatString = "1/{0}";
                if (comboBoxStandardScale.ValueDouble <= 0) {
                    comboBoxStandardScale.ValueDouble = 50;
                    this.StandardScale = 0;
                }
            }
        }
            /// <summary>
            /// HandleProcessCorruptedStateExceptions lets this method's handlers see
            /// corrupted-state exceptions on .NET Framework. The finally makes base.Dispose run
            /// even if releasing the container throws.
            /// </summary>
            [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            try {
                if (disposing) {
                    this.ReleaseComponents();
                }
            } finally {
                base.Dispose(disposing);
            }
        }
    }
}
