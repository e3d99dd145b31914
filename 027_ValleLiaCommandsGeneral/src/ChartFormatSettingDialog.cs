/*
 * Edits the formatting of the selected cells of a chart grid: font and text sizing, a number
 * format string, alignment, margins, cell joining, colours and the eight border lines of the
 * selection. SetChartFormat keeps a cloned chart form, scans its selected visible cells to fill
 * the controls and a per-side border state, the user edits on five tab pages, and GetChartFormat
 * writes the control values back into every selected cell of that clone and returns it. Each
 * border side shares three pieces of state between the readers, the button handlers, the preview
 * and the writer: a flag read from the cells, a First marker that stays true until the user
 * touches the side, and a pending tmp line. Format strings live in a list box whose entries are
 * saved to and restored from application settings, and the border preview bitmap is redrawn after
 * every border change.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using static ValleLia.Primitives.Text;
using ValleLia.Tools;
using DecorationType = ValleLia.Primitives.Text.DecorationType;

namespace ValleLia.Commands.General
{
    #region ChartFormatSettingDialog
    public class ChartFormatSettingDialog : Form
    {
        #region Member
        private Button buttonCancel;
        private Button buttonOK;
        private TabControl tabControlMain;
        private TabPage tabPageAlignment;
        private TabPage tabPageFont;
        private GroupBox groupBox1;
        /// <summary>
        /// Font family picker; FamilyName reads and writes it, and the Format property folds it
        /// into a TextFormatSetting.
        /// </summary>
        private Forms.Controls.FontComboBox comboBoxFont;
        /// <summary>
        /// Shows the magnification as a percentage parsed as a double; Magnification divides by 100
        /// on read and multiplies by 100 on write.
        /// </summary>
        private Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineRatio;
        private Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineSize;
        private GroupBox groupBox2;
        private Label label3;
        private Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineHorizontalMargin;
        private Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineLineVacancy;
        private Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineCharVacancy;
        private Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineVerticalMargin;
        private Label label4;
        private Label label1;
        /// <summary>
        /// Drop-down button whose click fills contextMenuStripSizeSet with the application's text
        /// format presets; choosing one replaces all font and spacing controls at once.
        /// </summary>
        private Forms.Controls.FlatButton buttonSizeSet;
        /// <summary>
        /// Rebuilt from scratch on every buttonSizeSet click, so it always lists the presets
        /// current at that moment.
        /// </summary>
        private ContextMenuStrip contextMenuStripSizeSet;
        private GroupBox groupBox3;
        protected Forms.Controls.FlatButton buttonAlignVRightBottom;
        protected Forms.Controls.FlatButton buttonAlignVBottom;
        protected Forms.Controls.FlatButton buttonAlignVLeftBottom;
        protected Forms.Controls.FlatButton buttonAlignVRight;
        protected Forms.Controls.FlatButton buttonAlignVCenter;
        protected Forms.Controls.FlatButton buttonAlignVLeft;
        protected Forms.Controls.FlatButton buttonAlignVRightTop;
        protected Forms.Controls.FlatButton buttonAlignVTop;
        protected Forms.Controls.FlatButton buttonAlignVLeftTop;
        private GroupBox groupBox4;
        private CheckBox checkBoxShrinkToFit;
        private CheckBox checkBoxAutoBreak;
        private CheckBox checkBoxCellJoint;
        private TabPage tabPageFormat;
        private TabPage tabPageBorder;
        private TabPage tabPageBackColor;
        private Label label2;
        /// <summary>
        /// Background colour picker; CellBackColorNo and CellBackLayerColorNo read it, and
        /// GetChartFormat writes its number to each selected cell's style.
        /// </summary>
        private Forms.Controls.ColorComboBox colorComboBox3;
        private GroupBox groupBox5;
        private Label label5;
        private Label label6;
        /// <summary>
        /// Line colour picker of the border page; the border buttons copy its number into each new
        /// pending line, and its layer number is GetLinePen's colour fallback.
        /// </summary>
        private Forms.Controls.ColorComboBox colorComboBox2;
        /// <summary>
        /// Line width picker; its width number goes into new pending lines and its layer width is
        /// GetLinePen's fallback when a line has no positive width number.
        /// </summary>
        private Forms.Controls.WidthComboBox widthComboBox;
        private Label label8;
        /// <summary>
        /// Dash pattern picker; new pending lines take its pattern number and SetPenPattern falls
        /// back to its layer pattern when a line's number is 0 or less.
        /// </summary>
        private Forms.Controls.PatternComboBox patternComboBox;
        private Forms.Controls.FlatButton buttonLeft;
        private Forms.Controls.FlatButton buttonSlash;
        private Forms.Controls.FlatButton buttonBottom;
        private Forms.Controls.FlatButton buttonMiddleH;
        private Forms.Controls.FlatButton buttonTop;
        private Forms.Controls.FlatButton buttonMiddleV;
        private Forms.Controls.FlatButton buttonBackSlash;
        private Forms.Controls.FlatButton buttonRight;
        /// <summary>
        /// Border preview; DispLineImage assigns it a freshly drawn bitmap each time a side
        /// changes.
        /// </summary>
        private PictureBox pictureBox1;
        private GroupBox groupBox6;
        private Label label7;
        /// <summary>
        /// Text colour picker; its Colors table is also the one the Colors property getter returns,
        /// so GetLinePen looks line colours up through it.
        /// </summary>
        private Forms.Controls.ColorComboBox colorComboBox1;
        private Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineDecorationSize;
        private Forms.Controls.ComboBoxWithHeadline comboBoxDecoration;
        /// <summary>
        /// Holds ValueListItem entries whose Name is shown and whose Value is a composite format
        /// string; entry 0 is the fixed entry added by the constructor with a null value.
        /// </summary>
        private ListBox listBoxSettings;
        private Forms.Controls.FlatButton buttonAdd;
        private Forms.Controls.FlatButton buttonEdit;
        private Forms.Controls.FlatButton buttonDelete;
        private GroupBox groupBox7;
        /// <summary>
        /// Shows the first cell's text or a sample number rendered with the selected format string.
        /// </summary>
        private Label labelSample;
        private Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineBold;
        private Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineItalic;
        private Label label11;
        private Label label10;
        private Label label9;
        private Forms.Controls.FlatButton buttonLineOutside;
        private Forms.Controls.FlatButton buttonLineInside;
        private Forms.Controls.FlatButton buttonLineNone;
        private GroupBox groupBox8;
        private RadioButton radioButtonVertical;
        private RadioButton radioButtonHorizontal;
        private GroupBox groupBox9;
        private Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineMarginD;
        private Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineMarginU;
        private Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineMarginR;
        private Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineMarginL;
        private GroupBox groupBox10;
        /// <summary>
        /// The two alignment-type combos share the same three entries, mapped to ChartAlignmentType
        /// by DistributedH and DistributedV.
        /// </summary>
        private Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineAlignmentTypeV;
        private Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineAlignmentTypeH;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Baseline text format: what the first selected cell or the last applied preset held. The
        /// Format getter compares the controls with it to decide whether the result is marked
        /// Custom.
        /// </summary>
        private TextFormatSetting format;
        private MeasureStyleSetting measureStyle;
        /// <summary>
        /// Chart the dialog works on; set by SetChartFormat, read by every border reader and
        /// writer, joined or split by SetChartCellJoint and returned by GetChartFormat.
        /// </summary>
        private ChartForm chartform;
        /// <summary>
        /// Text of the first selected cell, used only for the format sample; when it parses as a
        /// double it replaces the fixed sample number.
        /// </summary>
        private string text;
        private string formatstr;

        private int autoBreak;
        private int shrinkToFit;
        /// <summary>
        /// 1 when the first selected cell belonged to a joint at open time, else 0; GetChartFormat
        /// joins or splits only when the checkbox no longer matches this.
        /// </summary>
        private int cellJoint;
        /// <summary>
        /// Filled by GetCellJointFlag with the joint's main-cell address, or with -1 for both
        /// indexes when the first cell is not joined.
        /// </summary>
        private ChartCellAddress address;

        /// <summary>
        /// Alignment read from the first cell's text setting and exposed through Position;
        /// GetChartFormat writes the alignment taken from the checked button instead.
        /// </summary>
        private Alignment2 position;
        private int fontBold;
        private int fontItalic;
        /// <summary>
        /// Text setting object of the first selected cell, stored as SetChartFormat read it.
        /// </summary>
        private Setting textSetting;
        private int decorationFlg;
        private DecorationType decoration;
        private int decorationsizeFlg;
        private double decorationsize;

        private int vertical;
        private double marginTop;
        private double marginBottom;
        private double marginLeft;
        private double marginRight;
        private ChartAlignmentType distributedH;
        private ChartAlignmentType distributedV;

        /// <summary>
        /// Per-side state read from the selection: 1 means every cell with that edge has the same
        /// line, 0 means no line, -1 means the cells differ. Bottom, right and the two inner sides
        /// start at -2 in the constructor, meaning no cell with that edge has been met; the others
        /// start at the field default 0.
        /// </summary>
        private int bordersTopFlg;
        private int bordersMiddleHFlg;
        private int bordersBottomFlg;
        private int bordersSlashFlg;
        private int bordersLeftFlg;
        private int bordersMiddleVFlg;
        private int bordersRightFlg;
        private int bordersBackSlashFlg;
        /// <summary>
        /// True until the user clicks that side's button or a preset button; while true
        /// GetChartFormat leaves the side untouched and the preview draws a mixed side in light
        /// gray.
        /// </summary>
        private bool TopFirst;
        private bool MiddleHFirst;
        private bool BottomFirst;
        private bool SlashFirst;
        private bool LeftFirst;
        private bool MiddleVFirst;
        private bool RightFirst;
        private bool BackSlashFirst;
        private bool bordersTopEdit;
        private bool bordersBottomEdit;
        private bool bordersLeftEdit;
        private bool bordersRightEdit;
        private bool bordersSlashEdit;
        private bool bordersBackSlashEdit;
        private bool bordersMiddleHEdit;
        private bool bordersMiddleVEdit;
        /// <summary>
        /// Fallback line whose colour, pattern and width numbers the constructor fixes;
        /// SetChartFormat loads the line group from it when the selection has no border at all.
        /// </summary>
        private ChartLineStyle bordersboth;
        /// <summary>
        /// Line read from the cells for each side; for a mixed side it holds the first non-null
        /// line met, so there is still something to preview.
        /// </summary>
        private ChartLineStyle bordersTop;
        private ChartLineStyle bordersMiddleH;
        private ChartLineStyle bordersBottom;
        private ChartLineStyle bordersSlash;
        private ChartLineStyle bordersLeft;
        private ChartLineStyle bordersMiddleV;
        private ChartLineStyle bordersRight;
        private ChartLineStyle bordersBackSlash;
        /// <summary>
        /// Line each side will receive when GetChartFormat runs and that the preview draws; null
        /// means no line. It starts as the read value and the border button handlers replace or
        /// clear it.
        /// </summary>
        private ChartLineStyle bordersToptmp;
        private ChartLineStyle bordersMiddleHtmp;
        private ChartLineStyle bordersBottomtmp;
        private ChartLineStyle bordersSlashtmp;
        private ChartLineStyle bordersLefttmp;
        private ChartLineStyle bordersMiddleVtmp;
        private ChartLineStyle bordersRighttmp;
        private ChartLineStyle bordersBackSlashtmp;

        private short textColorNo;
        private short backgroundColorNo;
        private short lineColorNo;
        private short lineWidthNo;
        private short linePatternNo;

        private const int DrawTextSize = 7;
        /// <summary>
        /// Backing store of DrawingMode; nothing in the dialog reads it besides the property.
        /// </summary>
        private DrawingMode drawingMode;
        #endregion



        #region Constructor

        /// <summary>
        /// Builds the controls, restores the last tab page and the saved format list, fills the
        /// combo boxes from the application's value lists and sets the starting border state. If
        /// any step throws, the form is disposed before the exception is rethrown, so no half-built
        /// dialog keeps its handles.
        /// </summary>
        public ChartFormatSettingDialog()
        {
            try
            {
                //
                // Windows Form デザイナ サポートに必要です。
                //
                InitializeComponent();

                // Runs after InitializeComponent so the controls it adjusts already exist.
                Application.DpiHelper.SetupDefaultFont(this);

                // Blank baseline so the Format getter works before SetChartFormat or a preset
                // supplies real values.
                format = new TextFormatSetting();

                // Reopens the tab page that was active when the dialog last closed, saved by the
                // FormClosed handler; 0 when nothing is stored.
                this.tabControlMain.SelectedIndex = Application.Settings.GetInt32("Cmd.General.ChartFormatSettingDialog.SelectedIndex", 0);

                // Number of list entries to show, counting the fixed first entry; it defaults to 1
                // so only that entry appears. SetFormatData writes this count whenever the list
                // changes.
                int count = Application.Settings.GetInt32("Cmd.General.ChartFormatSettingDialog.FormatCount", 1);
                // The fixed first entry carries a null format value; the sample label then shows
                // the text unformatted, and FormatStr returns null for it.
                string settingname = "標準";
                string settinginfo = null;
                int cn = 0;
                if (0 < count)
                {
                    // Adds the pending pair, then reads the next saved pair by its 1-based key.
                    // With count 3: adds the fixed entry and reads pair 1, adds pair 1 and reads
                    // pair 2, adds pair 2 and reads pair 3, then cn reaches 3 and the loop ends
                    // without adding pair 3, which matches SetFormatData saving count minus one
                    // pairs.
                    while (true)
                    {
                        listBoxSettings.Items.Add(new ValueListItem(settingname, settinginfo));
                        cn = cn + 1;
                        // A missing key yields an empty name and value rather than null.
                        settingname = Application.Settings.GetString("Cmd.General.ChartFormatSettingDialog.FormatName" + cn.ToString(), "");
                        settinginfo = Application.Settings.GetString("Cmd.General.ChartFormatSettingDialog.FormatData" + cn.ToString(), "");

                        // The test comes after the add, so at least one entry, the fixed one, is
                        // always added once count is positive.
                        if (cn >= count)
                        {
                            break;
                        }
                    }
                }

                // Bold and Italic use the same list's display names; the Bold and Italic
                // properties treat index 0 as on and index 1 as off, so the list's order decides
                // the meaning of the items.
                ValueList list = Application.ValueLists["BooleanDoCancel"];
                if (null != list)
                {
                    this.comboBoxWithHeadlineBold.Items.AddRange(list.GetNameArray());
                }

                list = Application.ValueLists["BooleanDoCancel"];
                if (null != list)
                {
                    this.comboBoxWithHeadlineItalic.Items.AddRange(list.GetNameArray());
                }

                // Ratio and size take the lists' values rather than names, because those combos
                // are parsed as doubles (ValueType.Double).
                list = Application.ValueLists["Percent"];
                if (null != list)
                {
                    this.comboBoxWithHeadlineRatio.Items.AddRange(list.GetValueArray());
                }

                list = Application.ValueLists["TextSizePaper"];
                if (null != list)
                {
                    this.comboBoxWithHeadlineSize.Items.AddRange(list.GetValueArray());
                }

                // Decoration names are added in list order so that the Decoration property can map
                // SelectedIndex back through the same list to a value string.
                list = Application.ValueLists["TextDecoration"];
                if (null != list)
                {
                    this.comboBoxDecoration.Items.AddRange(list.GetNameArray());
                }

                // Both alignment-type combos get the same three items in this order; DistributedH
                // and DistributedV map indexes 0, 1 and 2 to Non, Distributed and
                // DistributedIndent.
                string[] flagItems = {"なし","均等割り付け","均等割り付け(インデント)"};
                for (int i = 0; i < flagItems.Length; ++i)
                {
                    string str = flagItems[i];
                    this.comboBoxWithHeadlineAlignmentTypeH.Items.Add(str);
                    this.comboBoxWithHeadlineAlignmentTypeV.Items.Add(str);
                }

                // The eight side buttons take images from the small image set; the three preset
                // buttons below use the large set.
                this.buttonTop.Image = Application.SmallImages["Cmd.General.ChartFormat.LineTop"];
                this.buttonMiddleH.Image = Application.SmallImages["Cmd.General.ChartFormat.LineCenterH"];
                this.buttonBottom.Image = Application.SmallImages["Cmd.General.ChartFormat.LineBottom"];
                this.buttonSlash.Image = Application.SmallImages["Cmd.General.ChartFormat.LineSlash"];
                this.buttonLeft.Image = Application.SmallImages["Cmd.General.ChartFormat.LineLeft"];
                this.buttonMiddleV.Image = Application.SmallImages["Cmd.General.ChartFormat.LineCenterV"];
                this.buttonRight.Image = Application.SmallImages["Cmd.General.ChartFormat.LineRight"];
                this.buttonBackSlash.Image = Application.SmallImages["Cmd.General.ChartFormat.LineBSlash"];

                this.buttonLineOutside.Image = Application.LargeImages["Cmd.General.ChartFormat.LineOutside"];
                this.buttonLineInside.Image = Application.LargeImages["Cmd.General.ChartFormat.LineInside"];
                this.buttonLineNone.Image = Application.LargeImages["Cmd.General.ChartFormat.LineNone"];

                // The format list uses its own family at a fixed 11-point size.
                this.listBoxSettings.Font = new Font(listBoxSettings.Font.FontFamily, 11.0f);

                // Bottom, right and both inner sides start at -2 so SetChartFormat keeps calling
                // their SetFirst readers until a cell with that edge appears; DispLineImage also
                // reads -2 on the inner sides as no inner edge and draws a single preview cell.
                this.bordersMiddleHFlg = -2; 
                this.bordersMiddleVFlg = -2;
                this.bordersBottomFlg = -2;
                this.bordersRightFlg  = -2;
                // No side counts as touched, so GetChartFormat writes no border until the user
                // acts on the border page.
                this.TopFirst = true;
                this.MiddleHFirst = true;
                this.BottomFirst = true;
                this.SlashFirst = true;
                this.LeftFirst = true;
                this.MiddleVFirst = true;
                this.RightFirst = true;
                this.BackSlashFirst = true;
                this.bordersTopEdit = false;
                this.bordersBottomEdit = false;
                this.bordersLeftEdit = false;
                this.bordersRightEdit = false;
                this.bordersSlashEdit = false;
                this.bordersBackSlashEdit = false;
                this.bordersMiddleHEdit = false;
                this.bordersMiddleVEdit = false;
                // Default line for SetChartFormat when no selected cell has any border, so the
                // line colour, width and pattern combos always start from a value.
                bordersboth = new ChartLineStyle();
                bordersboth.PenColorNo = 255;
                bordersboth.PenPatternNo = 1;
                bordersboth.PenWidthNo = 13;


                // Field set here and not read anywhere in this class.
                this.decorationFlg = -1;
            }
            catch
            {
                // Releases what InitializeComponent created before the exception leaves the
                // constructor.
                base.Dispose(true);
                throw;
            }
        }

        #endregion

        /// <summary>
        /// On explicit disposal the designer container is disposed first, and the finally block
        /// makes sure the base form is disposed even if a component throws; on the finalizer path
        /// only the base form releases its resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    // Keeps this instance reachable up to this point; the same call closes most
                    // members of the class.
                    GC.KeepAlive(this);
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }

        #region コンポーネント デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartFormatSettingDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.tabControlMain = new System.Windows.Forms.TabControl();
            this.tabPageFormat = new System.Windows.Forms.TabPage();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.labelSample = new System.Windows.Forms.Label();
            this.buttonDelete = new ValleLia.Forms.Controls.FlatButton();
            this.buttonEdit = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAdd = new ValleLia.Forms.Controls.FlatButton();
            this.listBoxSettings = new System.Windows.Forms.ListBox();
            this.tabPageAlignment = new System.Windows.Forms.TabPage();
            this.groupBox10 = new System.Windows.Forms.GroupBox();
            this.comboBoxWithHeadlineAlignmentTypeV = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlineAlignmentTypeH = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox9 = new System.Windows.Forms.GroupBox();
            this.textBoxWithHeadlineMarginD = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineMarginU = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineMarginR = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineMarginL = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.radioButtonVertical = new System.Windows.Forms.RadioButton();
            this.radioButtonHorizontal = new System.Windows.Forms.RadioButton();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.checkBoxCellJoint = new System.Windows.Forms.CheckBox();
            this.checkBoxShrinkToFit = new System.Windows.Forms.CheckBox();
            this.checkBoxAutoBreak = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.buttonAlignVRightBottom = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVBottom = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVLeftBottom = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVRight = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVCenter = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVLeft = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVRightTop = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVTop = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignVLeftTop = new ValleLia.Forms.Controls.FlatButton();
            this.tabPageFont = new System.Windows.Forms.TabPage();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this.colorComboBox1 = new ValleLia.Forms.Controls.ColorComboBox();
            this.textBoxWithHeadlineDecorationSize = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.comboBoxDecoration = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.textBoxWithHeadlineHorizontalMargin = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.buttonSizeSet = new ValleLia.Forms.Controls.FlatButton();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxWithHeadlineVerticalMargin = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxWithHeadlineBold = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlineItalic = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxFont = new ValleLia.Forms.Controls.FontComboBox();
            this.comboBoxWithHeadlineRatio = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlineSize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxWithHeadlineLineVacancy = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineCharVacancy = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.tabPageBorder = new System.Windows.Forms.TabPage();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.buttonLineOutside = new ValleLia.Forms.Controls.FlatButton();
            this.buttonLineInside = new ValleLia.Forms.Controls.FlatButton();
            this.buttonLineNone = new ValleLia.Forms.Controls.FlatButton();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.buttonBackSlash = new ValleLia.Forms.Controls.FlatButton();
            this.buttonRight = new ValleLia.Forms.Controls.FlatButton();
            this.buttonMiddleV = new ValleLia.Forms.Controls.FlatButton();
            this.buttonLeft = new ValleLia.Forms.Controls.FlatButton();
            this.buttonSlash = new ValleLia.Forms.Controls.FlatButton();
            this.buttonBottom = new ValleLia.Forms.Controls.FlatButton();
            this.buttonMiddleH = new ValleLia.Forms.Controls.FlatButton();
            this.buttonTop = new ValleLia.Forms.Controls.FlatButton();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.colorComboBox2 = new ValleLia.Forms.Controls.ColorComboBox();
            this.widthComboBox = new ValleLia.Forms.Controls.WidthComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.patternComboBox = new ValleLia.Forms.Controls.PatternComboBox();
            this.tabPageBackColor = new System.Windows.Forms.TabPage();
            this.label2 = new System.Windows.Forms.Label();
            this.colorComboBox3 = new ValleLia.Forms.Controls.ColorComboBox();
            this.contextMenuStripSizeSet = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tabControlMain.SuspendLayout();
            this.tabPageFormat.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.tabPageAlignment.SuspendLayout();
            this.groupBox10.SuspendLayout();
            this.groupBox9.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.tabPageFont.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabPageBorder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox5.SuspendLayout();
            this.tabPageBackColor.SuspendLayout();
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
            this.tabControlMain.Controls.Add(this.tabPageFormat);
            this.tabControlMain.Controls.Add(this.tabPageAlignment);
            this.tabControlMain.Controls.Add(this.tabPageFont);
            this.tabControlMain.Controls.Add(this.tabPageBorder);
            this.tabControlMain.Controls.Add(this.tabPageBackColor);
            this.tabControlMain.Name = "tabControlMain";
            this.tabControlMain.SelectedIndex = 0;
            // 
            // tabPageFormat
            // 
            resources.ApplyResources(this.tabPageFormat, "tabPageFormat");
            this.tabPageFormat.Controls.Add(this.groupBox7);
            this.tabPageFormat.Controls.Add(this.buttonDelete);
            this.tabPageFormat.Controls.Add(this.buttonEdit);
            this.tabPageFormat.Controls.Add(this.buttonAdd);
            this.tabPageFormat.Controls.Add(this.listBoxSettings);
            this.tabPageFormat.Name = "tabPageFormat";
            this.tabPageFormat.UseVisualStyleBackColor = true;
            // 
            // groupBox7
            // 
            resources.ApplyResources(this.groupBox7, "groupBox7");
            this.groupBox7.Controls.Add(this.labelSample);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.TabStop = false;
            // 
            // labelSample
            // 
            resources.ApplyResources(this.labelSample, "labelSample");
            this.labelSample.Name = "labelSample";
            // 
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonDelete.FlatStyle = false;
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonDelete.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonEdit
            // 
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonEdit.FlatStyle = false;
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonEdit.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonAdd.FlatStyle = false;
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonAdd.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // listBoxSettings
            // 
            resources.ApplyResources(this.listBoxSettings, "listBoxSettings");
            this.listBoxSettings.Name = "listBoxSettings";
            this.listBoxSettings.SelectedIndexChanged += new System.EventHandler(this.listBoxSettings_SelectedIndexChanged);
            // 
            // tabPageAlignment
            // 
            resources.ApplyResources(this.tabPageAlignment, "tabPageAlignment");
            this.tabPageAlignment.Controls.Add(this.groupBox10);
            this.tabPageAlignment.Controls.Add(this.groupBox9);
            this.tabPageAlignment.Controls.Add(this.groupBox8);
            this.tabPageAlignment.Controls.Add(this.groupBox4);
            this.tabPageAlignment.Controls.Add(this.groupBox3);
            this.tabPageAlignment.Name = "tabPageAlignment";
            this.tabPageAlignment.UseVisualStyleBackColor = true;
            // 
            // groupBox10
            // 
            resources.ApplyResources(this.groupBox10, "groupBox10");
            this.groupBox10.Controls.Add(this.comboBoxWithHeadlineAlignmentTypeV);
            this.groupBox10.Controls.Add(this.comboBoxWithHeadlineAlignmentTypeH);
            this.groupBox10.Name = "groupBox10";
            this.groupBox10.TabStop = false;
            // 
            // comboBoxWithHeadlineAlignmentTypeV
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineAlignmentTypeV, "comboBoxWithHeadlineAlignmentTypeV");
            this.comboBoxWithHeadlineAlignmentTypeV.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlineAlignmentTypeV.Name = "comboBoxWithHeadlineAlignmentTypeV";
            // 
            // comboBoxWithHeadlineAlignmentTypeH
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineAlignmentTypeH, "comboBoxWithHeadlineAlignmentTypeH");
            this.comboBoxWithHeadlineAlignmentTypeH.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlineAlignmentTypeH.Name = "comboBoxWithHeadlineAlignmentTypeH";
            // 
            // groupBox9
            // 
            resources.ApplyResources(this.groupBox9, "groupBox9");
            this.groupBox9.Controls.Add(this.textBoxWithHeadlineMarginD);
            this.groupBox9.Controls.Add(this.textBoxWithHeadlineMarginU);
            this.groupBox9.Controls.Add(this.textBoxWithHeadlineMarginR);
            this.groupBox9.Controls.Add(this.textBoxWithHeadlineMarginL);
            this.groupBox9.Name = "groupBox9";
            this.groupBox9.TabStop = false;
            // 
            // textBoxWithHeadlineMarginD
            // 
            resources.ApplyResources(this.textBoxWithHeadlineMarginD, "textBoxWithHeadlineMarginD");
            this.textBoxWithHeadlineMarginD.Name = "textBoxWithHeadlineMarginD";
            this.textBoxWithHeadlineMarginD.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // textBoxWithHeadlineMarginU
            // 
            resources.ApplyResources(this.textBoxWithHeadlineMarginU, "textBoxWithHeadlineMarginU");
            this.textBoxWithHeadlineMarginU.Name = "textBoxWithHeadlineMarginU";
            this.textBoxWithHeadlineMarginU.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // textBoxWithHeadlineMarginR
            // 
            resources.ApplyResources(this.textBoxWithHeadlineMarginR, "textBoxWithHeadlineMarginR");
            this.textBoxWithHeadlineMarginR.Name = "textBoxWithHeadlineMarginR";
            this.textBoxWithHeadlineMarginR.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // textBoxWithHeadlineMarginL
            // 
            resources.ApplyResources(this.textBoxWithHeadlineMarginL, "textBoxWithHeadlineMarginL");
            this.textBoxWithHeadlineMarginL.Name = "textBoxWithHeadlineMarginL";
            this.textBoxWithHeadlineMarginL.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBox8
            // 
            resources.ApplyResources(this.groupBox8, "groupBox8");
            this.groupBox8.Controls.Add(this.radioButtonVertical);
            this.groupBox8.Controls.Add(this.radioButtonHorizontal);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.TabStop = false;
            // 
            // radioButtonVertical
            // 
            resources.ApplyResources(this.radioButtonVertical, "radioButtonVertical");
            this.radioButtonVertical.Name = "radioButtonVertical";
            this.radioButtonVertical.TabStop = true;
            this.radioButtonVertical.UseVisualStyleBackColor = true;
            // 
            // radioButtonHorizontal
            // 
            resources.ApplyResources(this.radioButtonHorizontal, "radioButtonHorizontal");
            this.radioButtonHorizontal.Name = "radioButtonHorizontal";
            this.radioButtonHorizontal.TabStop = true;
            this.radioButtonHorizontal.UseVisualStyleBackColor = true;
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.checkBoxCellJoint);
            this.groupBox4.Controls.Add(this.checkBoxShrinkToFit);
            this.groupBox4.Controls.Add(this.checkBoxAutoBreak);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // checkBoxCellJoint
            // 
            resources.ApplyResources(this.checkBoxCellJoint, "checkBoxCellJoint");
            this.checkBoxCellJoint.Name = "checkBoxCellJoint";
            this.checkBoxCellJoint.UseVisualStyleBackColor = true;
            // 
            // checkBoxShrinkToFit
            // 
            resources.ApplyResources(this.checkBoxShrinkToFit, "checkBoxShrinkToFit");
            this.checkBoxShrinkToFit.Name = "checkBoxShrinkToFit";
            this.checkBoxShrinkToFit.UseVisualStyleBackColor = true;
            // 
            // checkBoxAutoBreak
            // 
            resources.ApplyResources(this.checkBoxAutoBreak, "checkBoxAutoBreak");
            this.checkBoxAutoBreak.Name = "checkBoxAutoBreak";
            this.checkBoxAutoBreak.UseVisualStyleBackColor = true;
            this.checkBoxAutoBreak.Click += new System.EventHandler(this.checkBoxAutoBreak_Click);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.buttonAlignVRightBottom);
            this.groupBox3.Controls.Add(this.buttonAlignVBottom);
            this.groupBox3.Controls.Add(this.buttonAlignVLeftBottom);
            this.groupBox3.Controls.Add(this.buttonAlignVRight);
            this.groupBox3.Controls.Add(this.buttonAlignVCenter);
            this.groupBox3.Controls.Add(this.buttonAlignVLeft);
            this.groupBox3.Controls.Add(this.buttonAlignVRightTop);
            this.groupBox3.Controls.Add(this.buttonAlignVTop);
            this.groupBox3.Controls.Add(this.buttonAlignVLeftTop);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // buttonAlignVRightBottom
            // 
            resources.ApplyResources(this.buttonAlignVRightBottom, "buttonAlignVRightBottom");
            this.buttonAlignVRightBottom.BackColor = System.Drawing.SystemColors.Window;
            this.buttonAlignVRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
            this.buttonAlignVRightBottom.Name = "buttonAlignVRightBottom";
            this.buttonAlignVRightBottom.ShowImage = true;
            this.buttonAlignVRightBottom.ShowText = false;
            this.buttonAlignVRightBottom.Click += new System.EventHandler(this.buttonAlignVRightBottom_Click);
            // 
            // buttonAlignVBottom
            // 
            resources.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
            this.buttonAlignVBottom.BackColor = System.Drawing.SystemColors.Window;
            this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
            this.buttonAlignVBottom.Name = "buttonAlignVBottom";
            this.buttonAlignVBottom.ShowImage = true;
            this.buttonAlignVBottom.ShowText = false;
            this.buttonAlignVBottom.Click += new System.EventHandler(this.buttonAlignVBottom_Click);
            // 
            // buttonAlignVLeftBottom
            // 
            resources.ApplyResources(this.buttonAlignVLeftBottom, "buttonAlignVLeftBottom");
            this.buttonAlignVLeftBottom.BackColor = System.Drawing.SystemColors.Window;
            this.buttonAlignVLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
            this.buttonAlignVLeftBottom.Name = "buttonAlignVLeftBottom";
            this.buttonAlignVLeftBottom.ShowImage = true;
            this.buttonAlignVLeftBottom.ShowText = false;
            this.buttonAlignVLeftBottom.Click += new System.EventHandler(this.buttonAlignVLeftBottom_Click);
            // 
            // buttonAlignVRight
            // 
            resources.ApplyResources(this.buttonAlignVRight, "buttonAlignVRight");
            this.buttonAlignVRight.BackColor = System.Drawing.SystemColors.Window;
            this.buttonAlignVRight.ButtonImageKey = "SteelAlignVRight";
            this.buttonAlignVRight.Name = "buttonAlignVRight";
            this.buttonAlignVRight.ShowImage = true;
            this.buttonAlignVRight.ShowText = false;
            this.buttonAlignVRight.Click += new System.EventHandler(this.buttonAlignVRight_Click);
            // 
            // buttonAlignVCenter
            // 
            resources.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
            this.buttonAlignVCenter.BackColor = System.Drawing.SystemColors.Window;
            this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
            this.buttonAlignVCenter.Name = "buttonAlignVCenter";
            this.buttonAlignVCenter.ShowImage = true;
            this.buttonAlignVCenter.ShowText = false;
            this.buttonAlignVCenter.Click += new System.EventHandler(this.buttonAlignVCenter_Click);
            // 
            // buttonAlignVLeft
            // 
            resources.ApplyResources(this.buttonAlignVLeft, "buttonAlignVLeft");
            this.buttonAlignVLeft.BackColor = System.Drawing.SystemColors.Window;
            this.buttonAlignVLeft.ButtonImageKey = "SteelAlignVLeft";
            this.buttonAlignVLeft.Name = "buttonAlignVLeft";
            this.buttonAlignVLeft.ShowImage = true;
            this.buttonAlignVLeft.ShowText = false;
            this.buttonAlignVLeft.Click += new System.EventHandler(this.buttonAlignVLeft_Click);
            // 
            // buttonAlignVRightTop
            // 
            resources.ApplyResources(this.buttonAlignVRightTop, "buttonAlignVRightTop");
            this.buttonAlignVRightTop.BackColor = System.Drawing.SystemColors.Window;
            this.buttonAlignVRightTop.ButtonImageKey = "SteelAlignVRightTop";
            this.buttonAlignVRightTop.Name = "buttonAlignVRightTop";
            this.buttonAlignVRightTop.ShowImage = true;
            this.buttonAlignVRightTop.ShowText = false;
            this.buttonAlignVRightTop.Click += new System.EventHandler(this.buttonAlignVRightTop_Click);
            // 
            // buttonAlignVTop
            // 
            resources.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
            this.buttonAlignVTop.BackColor = System.Drawing.SystemColors.Window;
            this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
            this.buttonAlignVTop.Name = "buttonAlignVTop";
            this.buttonAlignVTop.ShowImage = true;
            this.buttonAlignVTop.ShowText = false;
            this.buttonAlignVTop.Click += new System.EventHandler(this.buttonAlignVTop_Click);
            // 
            // buttonAlignVLeftTop
            // 
            resources.ApplyResources(this.buttonAlignVLeftTop, "buttonAlignVLeftTop");
            this.buttonAlignVLeftTop.BackColor = System.Drawing.SystemColors.Window;
            this.buttonAlignVLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
            this.buttonAlignVLeftTop.Name = "buttonAlignVLeftTop";
            this.buttonAlignVLeftTop.ShowImage = true;
            this.buttonAlignVLeftTop.ShowText = false;
            this.buttonAlignVLeftTop.Click += new System.EventHandler(this.buttonAlignVLeftTop_Click);
            // 
            // tabPageFont
            // 
            resources.ApplyResources(this.tabPageFont, "tabPageFont");
            this.tabPageFont.BackColor = System.Drawing.Color.Transparent;
            this.tabPageFont.Controls.Add(this.groupBox6);
            this.tabPageFont.Controls.Add(this.textBoxWithHeadlineHorizontalMargin);
            this.tabPageFont.Controls.Add(this.buttonSizeSet);
            this.tabPageFont.Controls.Add(this.label4);
            this.tabPageFont.Controls.Add(this.textBoxWithHeadlineVerticalMargin);
            this.tabPageFont.Controls.Add(this.groupBox1);
            this.tabPageFont.Controls.Add(this.groupBox2);
            this.tabPageFont.Name = "tabPageFont";
            this.tabPageFont.UseVisualStyleBackColor = true;
            // 
            // groupBox6
            // 
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Controls.Add(this.label7);
            this.groupBox6.Controls.Add(this.colorComboBox1);
            this.groupBox6.Controls.Add(this.textBoxWithHeadlineDecorationSize);
            this.groupBox6.Controls.Add(this.comboBoxDecoration);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // colorComboBox1
            // 
            resources.ApplyResources(this.colorComboBox1, "colorComboBox1");
            this.colorComboBox1.ByPaper = true;
            this.colorComboBox1.Name = "colorComboBox1";
            // 
            // textBoxWithHeadlineDecorationSize
            // 
            resources.ApplyResources(this.textBoxWithHeadlineDecorationSize, "textBoxWithHeadlineDecorationSize");
            this.textBoxWithHeadlineDecorationSize.Name = "textBoxWithHeadlineDecorationSize";
            this.textBoxWithHeadlineDecorationSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxDecoration
            // 
            resources.ApplyResources(this.comboBoxDecoration, "comboBoxDecoration");
            this.comboBoxDecoration.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDecoration.Name = "comboBoxDecoration";
            this.comboBoxDecoration.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxDecoration.SelectedIndexChanged += new System.EventHandler(this.comboBoxDecoration_SelectedIndexChanged);
            // 
            // textBoxWithHeadlineHorizontalMargin
            // 
            resources.ApplyResources(this.textBoxWithHeadlineHorizontalMargin, "textBoxWithHeadlineHorizontalMargin");
            this.textBoxWithHeadlineHorizontalMargin.Name = "textBoxWithHeadlineHorizontalMargin";
            this.textBoxWithHeadlineHorizontalMargin.ValueType = ValleLia.Forms.Controls.ValueType.Double;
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
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // textBoxWithHeadlineVerticalMargin
            // 
            resources.ApplyResources(this.textBoxWithHeadlineVerticalMargin, "textBoxWithHeadlineVerticalMargin");
            this.textBoxWithHeadlineVerticalMargin.Name = "textBoxWithHeadlineVerticalMargin";
            this.textBoxWithHeadlineVerticalMargin.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.comboBoxWithHeadlineBold);
            this.groupBox1.Controls.Add(this.comboBoxWithHeadlineItalic);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.comboBoxFont);
            this.groupBox1.Controls.Add(this.comboBoxWithHeadlineRatio);
            this.groupBox1.Controls.Add(this.comboBoxWithHeadlineSize);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // comboBoxWithHeadlineBold
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineBold, "comboBoxWithHeadlineBold");
            this.comboBoxWithHeadlineBold.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlineBold.Name = "comboBoxWithHeadlineBold";
            // 
            // comboBoxWithHeadlineItalic
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineItalic, "comboBoxWithHeadlineItalic");
            this.comboBoxWithHeadlineItalic.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadlineItalic.Name = "comboBoxWithHeadlineItalic";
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
            this.comboBoxWithHeadlineRatio.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadlineRatio.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineRatio_TextChanged);
            // 
            // comboBoxWithHeadlineSize
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineSize, "comboBoxWithHeadlineSize");
            this.comboBoxWithHeadlineSize.Name = "comboBoxWithHeadlineSize";
            this.comboBoxWithHeadlineSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.comboBoxWithHeadlineSize.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineSize_TextChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineLineVacancy);
            this.groupBox2.Controls.Add(this.textBoxWithHeadlineCharVacancy);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // textBoxWithHeadlineLineVacancy
            // 
            resources.ApplyResources(this.textBoxWithHeadlineLineVacancy, "textBoxWithHeadlineLineVacancy");
            this.textBoxWithHeadlineLineVacancy.Name = "textBoxWithHeadlineLineVacancy";
            this.textBoxWithHeadlineLineVacancy.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // textBoxWithHeadlineCharVacancy
            // 
            resources.ApplyResources(this.textBoxWithHeadlineCharVacancy, "textBoxWithHeadlineCharVacancy");
            this.textBoxWithHeadlineCharVacancy.Name = "textBoxWithHeadlineCharVacancy";
            this.textBoxWithHeadlineCharVacancy.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // tabPageBorder
            // 
            resources.ApplyResources(this.tabPageBorder, "tabPageBorder");
            this.tabPageBorder.Controls.Add(this.label11);
            this.tabPageBorder.Controls.Add(this.label10);
            this.tabPageBorder.Controls.Add(this.label9);
            this.tabPageBorder.Controls.Add(this.buttonLineOutside);
            this.tabPageBorder.Controls.Add(this.buttonLineInside);
            this.tabPageBorder.Controls.Add(this.buttonLineNone);
            this.tabPageBorder.Controls.Add(this.pictureBox1);
            this.tabPageBorder.Controls.Add(this.buttonBackSlash);
            this.tabPageBorder.Controls.Add(this.buttonRight);
            this.tabPageBorder.Controls.Add(this.buttonMiddleV);
            this.tabPageBorder.Controls.Add(this.buttonLeft);
            this.tabPageBorder.Controls.Add(this.buttonSlash);
            this.tabPageBorder.Controls.Add(this.buttonBottom);
            this.tabPageBorder.Controls.Add(this.buttonMiddleH);
            this.tabPageBorder.Controls.Add(this.buttonTop);
            this.tabPageBorder.Controls.Add(this.groupBox5);
            this.tabPageBorder.Name = "tabPageBorder";
            this.tabPageBorder.UseVisualStyleBackColor = true;
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // buttonLineOutside
            // 
            resources.ApplyResources(this.buttonLineOutside, "buttonLineOutside");
            this.buttonLineOutside.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonLineOutside.FlatStyle = false;
            this.buttonLineOutside.Name = "buttonLineOutside";
            this.buttonLineOutside.ShowImage = true;
            this.buttonLineOutside.ShowText = false;
            this.buttonLineOutside.Click += new System.EventHandler(this.buttonLineOutside_Click);
            // 
            // buttonLineInside
            // 
            resources.ApplyResources(this.buttonLineInside, "buttonLineInside");
            this.buttonLineInside.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonLineInside.FlatStyle = false;
            this.buttonLineInside.Name = "buttonLineInside";
            this.buttonLineInside.ShowImage = true;
            this.buttonLineInside.ShowText = false;
            this.buttonLineInside.Click += new System.EventHandler(this.buttonLineInside_Click);
            // 
            // buttonLineNone
            // 
            resources.ApplyResources(this.buttonLineNone, "buttonLineNone");
            this.buttonLineNone.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonLineNone.FlatStyle = false;
            this.buttonLineNone.Name = "buttonLineNone";
            this.buttonLineNone.ShowImage = true;
            this.buttonLineNone.ShowText = false;
            this.buttonLineNone.Click += new System.EventHandler(this.buttonLineNone_Click);
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // buttonBackSlash
            // 
            resources.ApplyResources(this.buttonBackSlash, "buttonBackSlash");
            this.buttonBackSlash.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonBackSlash.FlatStyle = false;
            this.buttonBackSlash.Name = "buttonBackSlash";
            this.buttonBackSlash.ShowImage = true;
            this.buttonBackSlash.ShowText = false;
            this.buttonBackSlash.Click += new System.EventHandler(this.buttonBackSlash_Click);
            // 
            // buttonRight
            // 
            resources.ApplyResources(this.buttonRight, "buttonRight");
            this.buttonRight.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonRight.FlatStyle = false;
            this.buttonRight.Name = "buttonRight";
            this.buttonRight.ShowImage = true;
            this.buttonRight.ShowText = false;
            this.buttonRight.Click += new System.EventHandler(this.buttonRight_Click);
            // 
            // buttonMiddleV
            // 
            resources.ApplyResources(this.buttonMiddleV, "buttonMiddleV");
            this.buttonMiddleV.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonMiddleV.FlatStyle = false;
            this.buttonMiddleV.Name = "buttonMiddleV";
            this.buttonMiddleV.ShowImage = true;
            this.buttonMiddleV.ShowText = false;
            this.buttonMiddleV.Click += new System.EventHandler(this.buttonMiddleV_Click);
            // 
            // buttonLeft
            // 
            resources.ApplyResources(this.buttonLeft, "buttonLeft");
            this.buttonLeft.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonLeft.FlatStyle = false;
            this.buttonLeft.Name = "buttonLeft";
            this.buttonLeft.ShowImage = true;
            this.buttonLeft.ShowText = false;
            this.buttonLeft.Click += new System.EventHandler(this.buttonLeft_Click);
            // 
            // buttonSlash
            // 
            resources.ApplyResources(this.buttonSlash, "buttonSlash");
            this.buttonSlash.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonSlash.FlatStyle = false;
            this.buttonSlash.Name = "buttonSlash";
            this.buttonSlash.ShowImage = true;
            this.buttonSlash.ShowText = false;
            this.buttonSlash.Click += new System.EventHandler(this.buttonSlash_Click);
            // 
            // buttonBottom
            // 
            resources.ApplyResources(this.buttonBottom, "buttonBottom");
            this.buttonBottom.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonBottom.FlatStyle = false;
            this.buttonBottom.Name = "buttonBottom";
            this.buttonBottom.ShowImage = true;
            this.buttonBottom.ShowText = false;
            this.buttonBottom.Click += new System.EventHandler(this.buttonBottom_Click);
            // 
            // buttonMiddleH
            // 
            resources.ApplyResources(this.buttonMiddleH, "buttonMiddleH");
            this.buttonMiddleH.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonMiddleH.FlatStyle = false;
            this.buttonMiddleH.Name = "buttonMiddleH";
            this.buttonMiddleH.ShowImage = true;
            this.buttonMiddleH.ShowText = false;
            this.buttonMiddleH.Click += new System.EventHandler(this.buttonMiddleH_Click);
            // 
            // buttonTop
            // 
            resources.ApplyResources(this.buttonTop, "buttonTop");
            this.buttonTop.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.buttonTop.FlatStyle = false;
            this.buttonTop.Name = "buttonTop";
            this.buttonTop.ShowImage = true;
            this.buttonTop.ShowText = false;
            this.buttonTop.Click += new System.EventHandler(this.buttonTop_Click);
            // 
            // groupBox5
            // 
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Controls.Add(this.label5);
            this.groupBox5.Controls.Add(this.label6);
            this.groupBox5.Controls.Add(this.colorComboBox2);
            this.groupBox5.Controls.Add(this.widthComboBox);
            this.groupBox5.Controls.Add(this.label8);
            this.groupBox5.Controls.Add(this.patternComboBox);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // colorComboBox2
            // 
            resources.ApplyResources(this.colorComboBox2, "colorComboBox2");
            this.colorComboBox2.ByPaper = true;
            this.colorComboBox2.Name = "colorComboBox2";
            // 
            // widthComboBox
            // 
            resources.ApplyResources(this.widthComboBox, "widthComboBox");
            this.widthComboBox.Name = "widthComboBox";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // patternComboBox
            // 
            resources.ApplyResources(this.patternComboBox, "patternComboBox");
            this.patternComboBox.Name = "patternComboBox";
            // 
            // tabPageBackColor
            // 
            resources.ApplyResources(this.tabPageBackColor, "tabPageBackColor");
            this.tabPageBackColor.Controls.Add(this.label2);
            this.tabPageBackColor.Controls.Add(this.colorComboBox3);
            this.tabPageBackColor.Name = "tabPageBackColor";
            this.tabPageBackColor.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // colorComboBox3
            // 
            resources.ApplyResources(this.colorComboBox3, "colorComboBox3");
            this.colorComboBox3.Name = "colorComboBox3";
            // 
            // contextMenuStripSizeSet
            // 
            resources.ApplyResources(this.contextMenuStripSizeSet, "contextMenuStripSizeSet");
            this.contextMenuStripSizeSet.Name = "contextMenuStripSizeSet";
            // 
            // ChartFormatSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.tabControlMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChartFormatSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ChartFormatSettingDialog_FormClosed);
            this.tabControlMain.ResumeLayout(false);
            this.tabPageFormat.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.tabPageAlignment.ResumeLayout(false);
            this.groupBox10.ResumeLayout(false);
            this.groupBox9.ResumeLayout(false);
            this.groupBox8.ResumeLayout(false);
            this.groupBox8.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.tabPageFont.ResumeLayout(false);
            this.tabPageFont.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tabPageBorder.ResumeLayout(false);
            this.tabPageBorder.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.tabPageBackColor.ResumeLayout(false);
            this.tabPageBackColor.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #region Property(s)
        /// <summary>
        /// The getter returns the text colour combo's table; the setter hands one table to all
        /// three colour combos so a colour number means the same for text, lines and background.
        /// </summary>
        public Colors Colors
        {
            get
            {
                Colors colors = this.colorComboBox1.Colors;
                GC.KeepAlive(this);
                return (colors);
            }
            set
            {
                this.colorComboBox1.Colors = value;
                this.colorComboBox2.Colors = value;
                this.colorComboBox3.Colors = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Width table GetLinePen indexes by width number; its Width values go through a
        /// DPI-over-25.4 conversion, so they are treated as millimetres.
        /// </summary>
        public Widths Widths
        {
            get
            {
                Widths widths = this.widthComboBox.Widths;
                GC.KeepAlive(this);
                return (widths);
            }
            set
            {
                this.widthComboBox.Widths = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Dash pattern table SetPenPattern indexes by pattern number.
        /// </summary>
        public PatternsEx Patterns
        {
            get
            {
                PatternsEx patterns = this.patternComboBox.Patterns;
                GC.KeepAlive(this);
                return (patterns);
            }
            set
            {
                this.patternComboBox.Patterns = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Cell text for the format sample; setting it does not refresh the sample label, so
        /// SetChartFormat sets it before FormatStr, whose selection change redraws the sample.
        /// </summary>
        public string TextStr
        {
            get
            {
                return (this.text);
            }
            set
            {
                // Setting the same value again returns without touching the field.
                if (this.text == value)
                {
                    GC.KeepAlive(this);
                    return;
                }
                this.text = value;
            }
        }
        /// <summary>
        /// Getter returns the selected entry's format string; null when nothing is selected, when
        /// the selected item is not a ValueListItem, or when the fixed first entry is selected.
        /// </summary>
        public string FormatStr
        {
            get
            {
                if (this.listBoxSettings.SelectedIndex == -1)
                {
                    GC.KeepAlive(this);
                    return (null);
                }
                ValueListItem item = this.listBoxSettings.SelectedItem as ValueListItem;
                if (null != item)
                {
                    string str = item.Value;
                    GC.KeepAlive(this);
                    return (str);
                }
                GC.KeepAlive(this);
                return (null);
            }
            // Selects the first entry whose value equals the given format. When none matches, a
            // new entry is appended and selected, named with a fixed prefix, a sample rendering
            // and a closing parenthesis; SetFormatData recognises that shape and never saves such
            // entries.
            set
            {
                for (int n = 0; n < this.listBoxSettings.Items.Count; ++n)
                {
                    ValueListItem item = this.listBoxSettings.Items[n] as ValueListItem;
                    if (null != item && item.Value == value)
                    {
                        this.listBoxSettings.SelectedIndex = n;
                        GC.KeepAlive(this);
                        return;
                    }
                }
                string str = "不明な書式(";
                // A null value normally matches the fixed first entry in the loop above, so this
                // branch is reached chiefly by an empty string, which is labelled with the plain
                // sample number.
                if (string.IsNullOrEmpty(value))
                {
                    str = str + "1234.5678)";
                }
                else
                {
                    string sample;
                    double val;
                    // The sample uses the cell text when it parses as a double, else 1234.5678.
                    // With the format "{0:F1}" and text "12.34" the name gets 12.3 in a culture
                    // that uses a period.
                    if ((string.IsNullOrEmpty(this.text) == false) && double.TryParse(this.text, out val))
                    {
                        sample = string.Format(value, val);
                    }
                    else
                    {
                        sample = string.Format(value, 1234.5678);
                    }
                    str = str + sample;
                    str = str + ")";
                }
                // Selecting the appended entry raises SelectedIndexChanged, which refreshes the
                // sample label and enables Edit and Delete.
                this.listBoxSettings.Items.Add(new ValueListItem(str, value));
                int last = this.listBoxSettings.Items.Count - 1;
                this.listBoxSettings.SelectedIndex = last;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Setting Checked in code does not raise the checkbox's Click event, so the shrink box is
        /// not enabled or disabled here; SetChartFormat calls checkBoxAutoBreak_Click itself after
        /// setting this.
        /// </summary>
        public bool AutoBreak
        {
            get
            {
                bool isChecked = this.checkBoxAutoBreak.Checked;
                GC.KeepAlive(this);
                return isChecked;
            }
            set
            {
                this.checkBoxAutoBreak.Checked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Returns the checkbox as is, even while it is disabled; GetChartFormat writes false
        /// instead whenever AutoBreak is on.
        /// </summary>
        public bool ShrinkToFit
        {
            get
            {
                bool isChecked = this.checkBoxShrinkToFit.Checked;
                GC.KeepAlive(this);
                return isChecked;
            }
            set
            {
                this.checkBoxShrinkToFit.Checked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Drives SetChartCellJoint in GetChartFormat: checked asks for a joint over the selected
        /// block, unchecked for splitting the joint at the first cell.
        /// </summary>
        public bool CellJoint
        {
            get
            {
                bool isChecked = this.checkBoxCellJoint.Checked;
                GC.KeepAlive(this);
                return isChecked;
            }
            set
            {
                this.checkBoxCellJoint.Checked = value;
                GC.KeepAlive(this);
            }
        }

        #region Align
        /// <summary>
        /// Builds a new setting from the controls, copying only FormatName and Scaling from the
        /// baseline. When EqualsData finds it equal to the baseline, Custom is false and the name
        /// is kept; otherwise Custom is true and the name is cleared, since the values no longer
        /// match a named preset. The caller receives a Clone of the result.
        /// </summary>
        public TextFormatSetting Format
        {
            get
            {
                TextFormatSetting format = new TextFormatSetting();
                format.FormatName = this.format.FormatName;
                format.Scaling = this.format.Scaling;
                format.Bold = this.Bold;
                format.Italic = this.Italic;
                format.FamilyName = this.FamilyName;
                format.Space = this.Space;
                format.LineSpace = this.LineSpace;
                format.TextSize = this.TextSize;
                format.Magnification = this.Magnification;
                format.LeftRightMargin = this.LeftRightMargin;
                format.TopBottomMargin = this.TopBottomMargin;
                // Example: the baseline holds a named preset and the user changes only the size;
                // EqualsData fails, so Custom becomes true and FormatName becomes empty.
                if (format.EqualsData(this.format))
                {
                    format.Custom = false;
                }
                else
                {
                    format.Custom = true;
                    format.FormatName = "";
                }
                var cloneFormat = format.Clone();
                GC.KeepAlive(this);
                return (cloneFormat);
            }
            // Pushes each value to its control, then copies the values back from the controls into
            // the baseline rather than from value, so a later get compares against what the
            // controls report. value must not be null; its members are read directly.
            set
            {
                this.Bold = value.Bold;
                this.Italic = value.Italic;
                this.FamilyName = value.FamilyName;
                this.Space = value.Space;
                this.LineSpace = value.LineSpace;
                this.TextSize = value.TextSize;
                this.Magnification = value.Magnification;
                this.LeftRightMargin = value.LeftRightMargin;
                this.TopBottomMargin = value.TopBottomMargin;
                // Only the name comes straight from value, because no control holds it.
                this.format.FormatName = value.FormatName;
                this.format.Bold = this.Bold;
                this.format.Italic = this.Italic;
                this.format.FamilyName = this.FamilyName;
                this.format.Space = this.Space;
                this.format.LineSpace = this.LineSpace;
                this.format.TextSize = this.TextSize;
                this.format.Magnification = this.Magnification;
                this.format.LeftRightMargin = this.LeftRightMargin;
                this.format.TopBottomMargin = this.TopBottomMargin;
                // The baseline is always marked Scaling true here, and the getter copies that into
                // every result.
                this.format.Scaling = true;
            }
        }

        public string FamilyName
        {
            get
            {
                string familyName = this.comboBoxFont.FamilyName;
                GC.KeepAlive(this);
                return familyName;
            }
            set
            {
                this.comboBoxFont.FamilyName = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Index 0 means bold on; any other index, including -1 when nothing is selected, reads as
        /// off. The setter picks 0 or 1 only.
        /// </summary>
        public bool Bold
        {
            get
            {
                bool bold = (this.comboBoxWithHeadlineBold.SelectedIndex == 0);
                GC.KeepAlive(this);
                return bold;
            }
            set
            {
                if (value)
                {
                    this.comboBoxWithHeadlineBold.SelectedIndex = 0;
                }
                else
                {
                    this.comboBoxWithHeadlineBold.SelectedIndex = 1;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Same index rule as Bold: 0 is on, anything else is off.
        /// </summary>
        public bool Italic
        {
            get
            {
                bool italic = (this.comboBoxWithHeadlineItalic.SelectedIndex == 0);
                GC.KeepAlive(this);
                return italic;
            }
            set
            {
                if (value)
                {
                    this.comboBoxWithHeadlineItalic.SelectedIndex = 0;
                }
                else
                {
                    this.comboBoxWithHeadlineItalic.SelectedIndex = 1;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Text size as parsed by the size combo; no unit conversion happens here.
        /// </summary>
        public double TextSize
        {
            get
            {
                double val = this.comboBoxWithHeadlineSize.ValueDouble;
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                this.comboBoxWithHeadlineSize.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The combo shows a percentage and the property uses a fraction: 80 in the combo reads as
        /// 0.8, and setting 1.25 shows 125.
        /// </summary>
        public double Magnification
        {
            get
            {
                double val = this.comboBoxWithHeadlineRatio.ValueDouble * 0.01;
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                this.comboBoxWithHeadlineRatio.ValueDouble = value * 100.0;
                GC.KeepAlive(this);
            }
        }

        public double Space
        {
            get
            {
                double val = this.textBoxWithHeadlineCharVacancy.ValueDouble;
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                this.textBoxWithHeadlineCharVacancy.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double LineSpace
        {
            get
            {
                double val = this.textBoxWithHeadlineLineVacancy.ValueDouble;
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                this.textBoxWithHeadlineLineVacancy.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double LeftRightMargin
        {
            get
            {
                double val = this.textBoxWithHeadlineHorizontalMargin.ValueDouble;
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                this.textBoxWithHeadlineHorizontalMargin.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double TopBottomMargin
        {
            get
            {
                double val = this.textBoxWithHeadlineVerticalMargin.ValueDouble;
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                this.textBoxWithHeadlineVerticalMargin.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Plain stored value, not linked to the alignment buttons; BaseAlignment is what reflects
        /// and drives the buttons.
        /// </summary>
        public Alignment2 Position
        {
            get
            {
                return (position);
            }
            set
            {
                position = value;
            }
        }

        /// <summary>
        /// Returns the first checked button in this fixed test order, or Alignment2.Non when none
        /// is checked. The setter leaves at most one button checked, so the order only matters if
        /// buttons are checked by other means.
        /// </summary>
        public Alignment2 BaseAlignment
        {
            get
            {
                if (this.buttonAlignVTop.Checked == true)
                {
                    GC.KeepAlive(this);
                    return Alignment2.Top;
                }
                if (this.buttonAlignVRightTop.Checked == true)
                {
                    GC.KeepAlive(this);
                    return Alignment2.RightTop;
                }
                if (this.buttonAlignVLeft.Checked == true)
                {
                    GC.KeepAlive(this);
                    return Alignment2.Left;
                }
                if (this.buttonAlignVCenter.Checked == true)
                {
                    GC.KeepAlive(this);
                    return Alignment2.Center;
                }
                if (this.buttonAlignVRight.Checked == true)
                {
                    GC.KeepAlive(this);
                    return Alignment2.Right;
                }
                if (this.buttonAlignVLeftBottom.Checked == true)
                {
                    GC.KeepAlive(this);
                    return Alignment2.LeftBottom;
                }
                if (this.buttonAlignVBottom.Checked == true)
                {
                    GC.KeepAlive(this);
                    return Alignment2.Bottom;
                }
                if (this.buttonAlignVRightBottom.Checked == true)
                {
                    GC.KeepAlive(this);
                    return Alignment2.RightBottom;
                }
                if (this.buttonAlignVLeftTop.Checked == true)
                {
                    GC.KeepAlive(this);
                    return Alignment2.LeftTop;
                }
                // Reached when no button is checked; GetAlignment then turns Non into LeftTop for
                // GetChartFormat.
                return Alignment2.Non;
            }
            // Clears all nine buttons first, so the nine buttons behave like one radio group.
            set
            {
                this.buttonAlignVLeftTop.Checked = false;
                this.buttonAlignVTop.Checked = false;
                this.buttonAlignVRightTop.Checked = false;
                this.buttonAlignVLeft.Checked = false;
                this.buttonAlignVCenter.Checked = false;
                this.buttonAlignVRight.Checked = false;
                this.buttonAlignVLeftBottom.Checked = false;
                this.buttonAlignVBottom.Checked = false;
                this.buttonAlignVRightBottom.Checked = false;

                // Non or any value without a case leaves every button unchecked, which the getter
                // reports as Non.
                switch (value)
                {
                    case (Alignment2.LeftBottom):
                        this.buttonAlignVLeftBottom.Checked = true;
                        break;
                    case (Alignment2.Bottom):
                        this.buttonAlignVBottom.Checked = true;
                        break;
                    case (Alignment2.RightBottom):
                        this.buttonAlignVRightBottom.Checked = true;
                        break;
                    case (Alignment2.Left):
                        this.buttonAlignVLeft.Checked = true;
                        break;
                    case (Alignment2.Center):
                        this.buttonAlignVCenter.Checked = true;
                        break;
                    case (Alignment2.Right):
                        this.buttonAlignVRight.Checked = true;
                        break;
                    case (Alignment2.LeftTop):
                        this.buttonAlignVLeftTop.Checked = true;
                        break;
                    case (Alignment2.Top):
                        this.buttonAlignVTop.Checked = true;
                        break;
                    case (Alignment2.RightTop):
                        this.buttonAlignVRightTop.Checked = true;
                        break;
                }
                GC.KeepAlive(this);
            }
        }


        public int DecorationSelectIndex
        {
            get
            {
                int tmpDecoration = this.comboBoxDecoration.SelectedIndex;
                GC.KeepAlive(this);
                return (tmpDecoration);
            }
            set
            {
                this.comboBoxDecoration.SelectedIndex = value;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Maps the selected index to the list's value string at that index and parses it into
        /// DecorationType; with the value list missing it returns the enum's default value.
        /// </summary>
        public DecorationType Decoration
        {
            get
            {
                ValueList list = Application.ValueLists["TextDecoration"];
                if (null != list)
                {
                    // The combo was filled from this same list in the constructor, so index n here
                    // refers to the name added at position n.
                    DecorationType ret = StringConvert.ToEnum<DecorationType>(list.get_ValueOfIndex(this.comboBoxDecoration.SelectedIndex));
                    GC.KeepAlive(this);
                    return (ret);
                }
                GC.KeepAlive(this);
                return default(DecorationType);
            }
            // The setter looks the enum's name up among the list values; the index it selects is
            // whatever get_IndexOfValue returns for that name.
            set
            {
                ValueList list = Application.ValueLists["TextDecoration"];
                if (null != list)
                {
                    this.comboBoxDecoration.SelectedIndex = list.get_IndexOfValue(value.ToString());
                }
                GC.KeepAlive(this);
            }
        }

        public double DecorationSize
        {
            get
            {
                double val = this.textBoxWithHeadlineDecorationSize.ValueDouble;
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                this.textBoxWithHeadlineDecorationSize.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Text colour number from the text colour combo; GetChartFormat writes it to every
        /// selected cell's style.
        /// </summary>
        public short FontColorNo
        {
            get
            {
                short colorNo = this.colorComboBox1.ColorNo;
                GC.KeepAlive(this);
                return colorNo;
            }
            set
            {
                this.colorComboBox1.ColorNo = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Layer colour number of the text colour combo; the dialog only passes it through.
        /// </summary>
        public short FontLayerColorNo
        {
            get
            {
                short layerColorNo = this.colorComboBox1.LayerColorNo;
                GC.KeepAlive(this);
                return layerColorNo;
            }
            set
            {
                this.colorComboBox1.LayerColorNo = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Line colour, width and pattern numbers form the line group: every border handler copies
        /// all three into the new ChartLineStyle it makes for a side.
        /// </summary>
        public short LineColorNo
        {
            get
            {
                short colorNo = this.colorComboBox2.ColorNo;
                GC.KeepAlive(this);
                return colorNo;
            }
            set
            {
                this.colorComboBox2.ColorNo = value;
                GC.KeepAlive(this);
            }
        }

        public short LineLayerColorNo
        {
            get
            {
                short layerColorNo = this.colorComboBox2.LayerColorNo;
                GC.KeepAlive(this);
                return layerColorNo;
            }
            set
            {
                this.colorComboBox2.LayerColorNo = value;
                GC.KeepAlive(this);
            }
        }

        public short CellBackColorNo
        {
            get
            {
                short colorNo = this.colorComboBox3.ColorNo;
                GC.KeepAlive(this);
                return colorNo;
            }
            set
            {
                this.colorComboBox3.ColorNo = value;
                GC.KeepAlive(this);
            }
        }

        public short CellBackLayerColorNo
        {
            get
            {
                short layerColorNo = this.colorComboBox3.LayerColorNo;
                GC.KeepAlive(this);
                return layerColorNo;
            }
            set
            {
                this.colorComboBox3.LayerColorNo = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Width number of the line group; GetLinePen indexes Widths with a line's own width number
        /// when it is positive.
        /// </summary>
        public short LineWidth
        {
            get
            {
                short widthNo = this.widthComboBox.WidthNo;
                GC.KeepAlive(this);
                return widthNo;
            }
            set
            {
                this.widthComboBox.WidthNo = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Layer width number; GetLinePen uses it in place of a line's width number that is 0 or
        /// less.
        /// </summary>
        public short LineLayerWidth
        {
            get
            {
                short layerWidthNo = this.widthComboBox.LayerWidthNo;
                GC.KeepAlive(this);
                return layerWidthNo;
            }
            set
            {
                this.widthComboBox.LayerWidthNo = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Pattern number of the line group; SetPenPattern looks it up in Patterns when it is
        /// positive.
        /// </summary>
        public short LinePattern
        {
            get
            {
                short patternNo = this.patternComboBox.PatternNo;
                GC.KeepAlive(this);
                return patternNo;
            }
            set
            {
                this.patternComboBox.PatternNo = value;
                GC.KeepAlive(this);
            }
        }

        public short LineLayerPattern
        {
            get
            {
                short layerPatternNo = this.patternComboBox.LayerPatternNo;
                GC.KeepAlive(this);
                return layerPatternNo;
            }
            set
            {
                this.patternComboBox.LayerPatternNo = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Direct access to the selected tab page; the FormClosed handler saves it and the
        /// constructor restores it.
        /// </summary>
        public int TabPageIndex
        {
            get
            {
                int selectedIndex = this.tabControlMain.SelectedIndex;
                GC.KeepAlive(this);
                return selectedIndex;
            }
            set
            {
                this.tabControlMain.SelectedIndex = value;
                GC.KeepAlive(this);
            }
        }

        public DrawingMode DrawingMode
        {
            get { return this.drawingMode; }
            set { this.drawingMode = value; }
        }

        /// <summary>
        /// The setter writes both radio buttons explicitly; the getter reads only the vertical one,
        /// so with neither checked it returns false.
        /// </summary>
        public bool Vertical
        {
            get
            {
                bool vert = this.radioButtonVertical.Checked == true;
                GC.KeepAlive(this);
                return vert;
            }
            set
            {
                this.radioButtonVertical.Checked = value;
                this.radioButtonHorizontal.Checked = (value == false);
                GC.KeepAlive(this);
            }
        }

        public double MarginL
        {
            get
            {
                double val = this.textBoxWithHeadlineMarginL.ValueDouble;
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                this.textBoxWithHeadlineMarginL.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double MarginR
        {
            get
            {
                double val = this.textBoxWithHeadlineMarginR.ValueDouble;
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                this.textBoxWithHeadlineMarginR.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double MarginU
        {
            get
            {
                double val = this.textBoxWithHeadlineMarginU.ValueDouble;
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                this.textBoxWithHeadlineMarginU.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        public double MarginD
        {
            get
            {
                double val = this.textBoxWithHeadlineMarginD.ValueDouble;
                GC.KeepAlive(this);
                return val;
            }
            set
            {
                this.textBoxWithHeadlineMarginD.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Index 1 and 2 map to Distributed and DistributedIndent; index 0 or no selection gives
        /// Non.
        /// </summary>
        public ChartAlignmentType DistributedH
        {
            get
            {
                switch (this.comboBoxWithHeadlineAlignmentTypeH.SelectedIndex)
                {
                    case 1:
                        return ChartAlignmentType.Distributed;
                    case 2:
                        return ChartAlignmentType.DistributedIndent;
                    default:
                        return ChartAlignmentType.Non;
                }
            }
            // Any enum value other than the two distributed ones selects index 0.
            set
            {
                switch (value)
                {
                    case ChartAlignmentType.Distributed:
                        {
                            this.comboBoxWithHeadlineAlignmentTypeH.SelectedIndex = 1;
                            break;
                        }
                    case ChartAlignmentType.DistributedIndent:
                        {
                            this.comboBoxWithHeadlineAlignmentTypeH.SelectedIndex = 2;
                            break;
                        }
                    default:
                        {
                            this.comboBoxWithHeadlineAlignmentTypeH.SelectedIndex = 0;
                            break;
                        }
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Same index mapping as DistributedH, applied to the vertical combo.
        /// </summary>
        public ChartAlignmentType DistributedV
        {
            get
            {
                switch (this.comboBoxWithHeadlineAlignmentTypeV.SelectedIndex)
                {
                    case 1:
                        return ChartAlignmentType.Distributed;
                    case 2:
                        return ChartAlignmentType.DistributedIndent;
                    default:
                        return ChartAlignmentType.Non;
                }
            }
            set
            {
                switch (value)
                {
                    case ChartAlignmentType.Distributed:
                        {
                            this.comboBoxWithHeadlineAlignmentTypeV.SelectedIndex = 1;
                            break;
                        }
                    case ChartAlignmentType.DistributedIndent:
                        {
                            this.comboBoxWithHeadlineAlignmentTypeV.SelectedIndex = 2;
                            break;
                        }
                    default:
                        {
                            this.comboBoxWithHeadlineAlignmentTypeV.SelectedIndex = 0;
                            break;
                        }
                }
                GC.KeepAlive(this);
            }
        }

        #endregion

        #region Event handler(s)
        #region Size
        /// <summary>
        /// Rebuilds the drop-down menu on each click from the application's current text format
        /// presets, storing each preset object in its item's Tag, and shows the menu just below the
        /// button. Picking an item runs OnClickMenuStripSizeSet.
        /// </summary>
        private void buttonSizeSet_ButtonClick(object sender, EventArgs e)
        {
            this.contextMenuStripSizeSet.Items.Clear();
            int count = Application.TextFormatSettings.Count;
            for (int i = 0; i < count; i++)
            {
                TextFormatSetting format = Application.TextFormatSettings[i];
                string formatName = format.FormatName;
                // Each item is created with the shared click handler and no image.
                this.contextMenuStripSizeSet.Items.Add(formatName, null, this.OnClickMenuStripSizeSet);
                int n = this.contextMenuStripSizeSet.Items.Count - 1;
                // The Tag set on the item just added is how OnClickMenuStripSizeSet gets the
                // preset back.
                this.contextMenuStripSizeSet.Items[n].Tag = format;
            }
            Forms.Controls.FlatButton hwndButton = this.buttonSizeSet;
            // Offsets by the button height so the menu opens under the button instead of over it.
            this.contextMenuStripSizeSet.Show(hwndButton, 0, this.buttonSizeSet.Height);
            GC.KeepAlive(this);
        }

        private void comboBoxWithHeadlineSize_TextChanged(object sender, EventArgs e)
        {
        }

        private void comboBoxWithHeadlineRatio_TextChanged(object sender, EventArgs e)
        {
        }
        #endregion

        #region ListBox
        /// <summary>
        /// Edit and Delete are disabled while the fixed first entry at index 0 is selected, so it
        /// can neither be changed nor removed; other selections enable them. Then the sample label
        /// is refreshed from the selected entry and the cell text.
        /// </summary>
        private void listBoxSettings_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs on every selection change, including those caused in code by the FormatStr
            // setter and the Delete handler.
            if (this.listBoxSettings.SelectedIndex == 0)
            {
                this.buttonEdit.Enabled = false;
                this.buttonDelete.Enabled = false;
            }
            else
            {
                this.buttonEdit.Enabled = true;
                this.buttonDelete.Enabled = true;
            }
            // Nothing is redrawn when SelectedItem is not a ValueListItem; the label keeps its
            // last text.
            ValueListItem item = this.listBoxSettings.SelectedItem as ValueListItem;
            if (null != item)
            {
                // A null format means the fixed entry: the text is shown unformatted, or the
                // sample number when the text is empty.
                if (item.Value == null)
                {
                    if (string.IsNullOrEmpty(this.text))
                    {
                        this.labelSample.Text = "1234.5678";
                    }
                    else
                    {
                        this.labelSample.Text = this.text;
                    }
                }
                else
                {
                    double val;
                    // Example: with the format "{0:0.0}" and text "abc", parsing fails, so the
                    // label shows 1234.5678 rendered as 1234.6.
                    if ((string.IsNullOrEmpty(this.text) == false) && double.TryParse(this.text, out val))
                    {
                        this.labelSample.Text = string.Format(item.Value, val);
                    }
                    else
                    {
                        this.labelSample.Text = string.Format(item.Value, 1234.5678);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Hands the current entries to the add dialog with no selection (-1), so the dialog can
        /// see the existing names; on OK a non-empty name appends a new entry, and the list is
        /// saved after any OK.
        /// </summary>
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            ChartFormatAddDialog menu = new ChartFormatAddDialog();
            ValueList list = new ValueList();
            // Entries are copied into a new ValueList each time, so the dialog works on the same
            // item objects but not on the list box collection itself.
            foreach (object obj in this.listBoxSettings.Items)
            {
                list.Add(obj as ValueListItem);
            }
            menu.Items = list;
            menu.SelectedIndex = -1;
            if (Application.ModalDialog.Show(menu) == DialogResult.OK)
            {
                // An OK with an empty name adds nothing but still saves the list below.
                if (string.IsNullOrEmpty(menu.FormatName) == false)
                {
                    this.listBoxSettings.Items.Add(new ValueListItem(menu.FormatName, menu.Format));
                }
                this.SetFormatData();
            }
        }

        /// <summary>
        /// Opens the same dialog preloaded with the selected entry's name and format and its index;
        /// on OK with a non-empty name the entry is updated in place. The list is saved whenever an
        /// entry was selected, even after Cancel.
        /// </summary>
        private void buttonEdit_Click(object sender, EventArgs e)
        {
            ChartFormatAddDialog menu = new ChartFormatAddDialog();
            ValueList list = new ValueList();
            foreach (object obj in this.listBoxSettings.Items)
            {
                list.Add(obj as ValueListItem);
            }
            menu.Items = list;
            // Passes the position so the dialog knows which entry is being edited.
            menu.SelectedIndex = this.listBoxSettings.SelectedIndex;
            ValueListItem value = this.listBoxSettings.SelectedItem as ValueListItem;
            if (null != value)
            {
                menu.FormatName = value.Name;
                menu.Format = value.Value;
                // A blank name on OK leaves the entry unchanged.
                if (Application.ModalDialog.Show(menu) == DialogResult.OK && string.IsNullOrEmpty(menu.FormatName) == false)
                {
                    value.Name = menu.FormatName;
                    value.Value = menu.Format;
                    int n = this.listBoxSettings.SelectedIndex;
                    // Removing and reinserting the updated item at the same index, then
                    // reselecting it, refreshes its shown name and reruns SelectedIndexChanged so
                    // the sample follows the new format.
                    this.listBoxSettings.Items.RemoveAt(n);
                    this.listBoxSettings.Items.Insert(n, value);
                    this.listBoxSettings.SelectedIndex = n;
                }
                this.SetFormatData();
            }
        }

        /// <summary>
        /// Removes the selected entry, falls back to the fixed first entry, which disables Edit and
        /// Delete again through SelectedIndexChanged, and saves the shortened list. The button is
        /// enabled only when an entry other than index 0 is selected.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            ListBox listBox = this.listBoxSettings;
            this.listBoxSettings.Items.RemoveAt(listBox.SelectedIndex);
            this.listBoxSettings.SelectedIndex = 0;
            this.SetFormatData();
        }

        #endregion

        #region Font

        /// <summary>
        /// The size box is enabled only for the OverLine decoration; every other decoration leaves
        /// it disabled.
        /// </summary>
        private void comboBoxDecoration_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.textBoxWithHeadlineDecorationSize.Enabled = this.Decoration == DecorationType.OverLine;
            GC.KeepAlive(this);
        }
        #endregion

        #region Line Style

        /// <summary>
        /// Three-way rule for the top side. The first click on a side read as mixed (flag -1) gives
        /// it a new line from the line group. After that, a click makes a new line when none is
        /// pending and removes the pending line otherwise. Any click clears TopFirst, so
        /// GetChartFormat writes this side.
        /// </summary>
        private void buttonTop_Click(object sender, EventArgs e)
        {
            // Example: a mixed side starts with its pending line set to one cell's line and the
            // button unchecked; this branch replaces that line instead of removing it, so the
            // first click turns the side on everywhere.
            if (this.TopFirst && this.bordersTopFlg == -1)
            {
                this.bordersToptmp = new ChartLineStyle();
                this.bordersToptmp.PenColorNo = this.LineColorNo;
                this.bordersToptmp.PenWidthNo = this.LineWidth;
                this.bordersToptmp.PenPatternNo = this.LinePattern;
                this.bordersTopEdit = true;
                this.buttonTop.Checked = true;
            }
            else if (this.bordersToptmp == null)
            {
                // The same three line-group numbers go into every new pending line, so changing
                // the combos afterwards does not alter a line already made.
                this.bordersToptmp = new ChartLineStyle();
                this.bordersToptmp.PenColorNo = this.LineColorNo;
                this.bordersToptmp.PenWidthNo = this.LineWidth;
                this.bordersToptmp.PenPatternNo = this.LinePattern;
                this.buttonTop.Checked = true;
            }
            else
            {
                // Removing the pending line means GetChartFormat writes null to this side.
                this.bordersToptmp = null;
                this.buttonTop.Checked = false;
            }
            // Cleared on every path, so the mixed-side branch above runs at most once.
            this.TopFirst = false;
            // Redraws the preview so the button state and the drawn line stay in step.
            this.DispLineImage();
        }

        /// <summary>
        /// Same three-way rule as buttonTop_Click for the inner horizontal side; the button is
        /// enabled only when SetFirstBordersMiddleH found a selected cell above a visible selected
        /// cell.
        /// </summary>
        private void buttonMiddleH_Click(object sender, EventArgs e)
        {
            if (this.MiddleHFirst && this.bordersMiddleHFlg == -1)
            {
                this.bordersMiddleHtmp = new ChartLineStyle();
                this.bordersMiddleHtmp.PenColorNo = this.LineColorNo;
                this.bordersMiddleHtmp.PenWidthNo = this.LineWidth;
                this.bordersMiddleHtmp.PenPatternNo = this.LinePattern;
                this.bordersMiddleHEdit = true;
                this.buttonMiddleH.Checked = true;
            }
            else if (this.bordersMiddleHtmp == null)
            {
                this.bordersMiddleHtmp = new ChartLineStyle();
                this.bordersMiddleHtmp.PenColorNo = this.LineColorNo;
                this.bordersMiddleHtmp.PenWidthNo = this.LineWidth;
                this.bordersMiddleHtmp.PenPatternNo = this.LinePattern;
                this.buttonMiddleH.Checked = true;
            }
            else
            {
                this.bordersMiddleHtmp = null;
                this.buttonMiddleH.Checked = false;
            }
            this.MiddleHFirst = false;
            this.DispLineImage();
        }

        /// <summary>
        /// Same three-way rule as buttonTop_Click for the bottom side.
        /// </summary>
        private void buttonBottom_Click(object sender, EventArgs e)
        {
            if (this.BottomFirst && this.bordersBottomFlg == -1)
            {
                this.bordersBottomtmp = new ChartLineStyle();
                this.bordersBottomtmp.PenColorNo = this.LineColorNo;
                this.bordersBottomtmp.PenWidthNo = this.LineWidth;
                this.bordersBottomtmp.PenPatternNo = this.LinePattern;
                this.bordersBottomEdit = true;
                this.buttonBottom.Checked = true;
            }
            else if (this.bordersBottomtmp == null)
            {
                this.bordersBottomtmp = new ChartLineStyle();
                this.bordersBottomtmp.PenColorNo = this.LineColorNo;
                this.bordersBottomtmp.PenWidthNo = this.LineWidth;
                this.bordersBottomtmp.PenPatternNo = this.LinePattern;
                this.buttonBottom.Checked = true;
            }
            else
            {
                this.bordersBottomtmp = null;
                this.buttonBottom.Checked = false;
            }
            this.BottomFirst = false;
            this.DispLineImage();
        }

        /// <summary>
        /// Same three-way rule for the slash diagonal, which GetChartFormat writes straight to each
        /// visible selected cell.
        /// </summary>
        private void buttonSlash_Click(object sender, EventArgs e)
        {
            if (this.SlashFirst && this.bordersSlashFlg == -1)
            {
                this.bordersSlashtmp = new ChartLineStyle();
                this.bordersSlashtmp.PenColorNo = this.LineColorNo;
                this.bordersSlashtmp.PenWidthNo = this.LineWidth;
                this.bordersSlashtmp.PenPatternNo = this.LinePattern;
                this.bordersSlashEdit = true;
                this.buttonSlash.Checked = true;
            }
            else if (this.bordersSlashtmp == null)
            {
                this.bordersSlashtmp = new ChartLineStyle();
                this.bordersSlashtmp.PenColorNo = this.LineColorNo;
                this.bordersSlashtmp.PenWidthNo = this.LineWidth;
                this.bordersSlashtmp.PenPatternNo = this.LinePattern;
                this.buttonSlash.Checked = true;
            }
            else
            {
                this.bordersSlashtmp = null;
                this.buttonSlash.Checked = false;
            }
            this.SlashFirst = false;
            this.DispLineImage();
        }

        /// <summary>
        /// Same three-way rule as buttonTop_Click for the left side.
        /// </summary>
        private void buttonLeft_Click(object sender, EventArgs e)
        {
            if (this.LeftFirst && this.bordersLeftFlg == -1)
            {
                this.bordersLefttmp = new ChartLineStyle();
                this.bordersLefttmp.PenColorNo = this.LineColorNo;
                this.bordersLefttmp.PenWidthNo = this.LineWidth;
                this.bordersLefttmp.PenPatternNo = this.LinePattern;
                this.bordersLeftEdit = true;
                this.buttonLeft.Checked = true;
            }
            else if (this.bordersLefttmp == null)
            {
                this.bordersLefttmp = new ChartLineStyle();
                this.bordersLefttmp.PenColorNo = this.LineColorNo;
                this.bordersLefttmp.PenWidthNo = this.LineWidth;
                this.bordersLefttmp.PenPatternNo = this.LinePattern;
                this.buttonLeft.Checked = true;
            }
            else
            {
                this.bordersLefttmp = null;
                this.buttonLeft.Checked = false;
            }
            this.LeftFirst = false;
            this.DispLineImage();
        }

        /// <summary>
        /// Same three-way rule for the inner vertical side; the button is enabled only when
        /// SetFirstBordersMiddleV found a selected cell left of a visible selected cell.
        /// </summary>
        private void buttonMiddleV_Click(object sender, EventArgs e)
        {
            if (this.MiddleVFirst && this.bordersMiddleVFlg == -1)
            {
                this.bordersMiddleVtmp = new ChartLineStyle();
                this.bordersMiddleVtmp.PenColorNo = this.LineColorNo;
                this.bordersMiddleVtmp.PenWidthNo = this.LineWidth;
                this.bordersMiddleVtmp.PenPatternNo = this.LinePattern;
                this.bordersMiddleVEdit = true;
                this.buttonMiddleV.Checked = true;
            }
            else if (this.bordersMiddleVtmp == null)
            {
                this.bordersMiddleVtmp = new ChartLineStyle();
                this.bordersMiddleVtmp.PenColorNo = this.LineColorNo;
                this.bordersMiddleVtmp.PenWidthNo = this.LineWidth;
                this.bordersMiddleVtmp.PenPatternNo = this.LinePattern;
                this.buttonMiddleV.Checked = true;
            }
            else
            {
                this.bordersMiddleVtmp = null;
                this.buttonMiddleV.Checked = false;
            }
            this.MiddleVFirst = false;
            this.DispLineImage();
        }

        /// <summary>
        /// Same three-way rule as buttonTop_Click for the right side.
        /// </summary>
        private void buttonRight_Click(object sender, EventArgs e)
        {
            if (this.RightFirst && this.bordersRightFlg == -1)
            {
                this.bordersRighttmp = new ChartLineStyle();
                this.bordersRighttmp.PenColorNo = this.LineColorNo;
                this.bordersRighttmp.PenWidthNo = this.LineWidth;
                this.bordersRighttmp.PenPatternNo = this.LinePattern;
                this.bordersRightEdit = true;
                this.buttonRight.Checked = true;
            }
            else if (this.bordersRighttmp == null)
            {
                this.bordersRighttmp = new ChartLineStyle();
                this.bordersRighttmp.PenColorNo = this.LineColorNo;
                this.bordersRighttmp.PenWidthNo = this.LineWidth;
                this.bordersRighttmp.PenPatternNo = this.LinePattern;
                this.buttonRight.Checked = true;
            }
            else
            {
                this.bordersRighttmp = null;
                this.buttonRight.Checked = false;
            }
            this.RightFirst = false;
            this.DispLineImage();
        }

        /// <summary>
        /// Same three-way rule for the back-slash diagonal.
        /// </summary>
        private void buttonBackSlash_Click(object sender, EventArgs e)
        {
            if (this.BackSlashFirst && this.bordersBackSlashFlg == -1)
            {
                this.bordersBackSlashtmp = new ChartLineStyle();
                this.bordersBackSlashtmp.PenColorNo = this.LineColorNo;
                this.bordersBackSlashtmp.PenWidthNo = this.LineWidth;
                this.bordersBackSlashtmp.PenPatternNo = this.LinePattern;
                this.bordersBackSlashEdit = true;
                this.buttonBackSlash.Checked = true;
            }
            else if (this.bordersBackSlashtmp == null)
            {
                this.bordersBackSlashtmp = new ChartLineStyle();
                this.bordersBackSlashtmp.PenColorNo = this.LineColorNo;
                this.bordersBackSlashtmp.PenWidthNo = this.LineWidth;
                this.bordersBackSlashtmp.PenPatternNo = this.LinePattern;
                this.buttonBackSlash.Checked = true;
            }
            else
            {
                this.bordersBackSlashtmp = null;
                this.buttonBackSlash.Checked = false;
            }
            this.BackSlashFirst = false;
            this.DispLineImage();
        }

        /// <summary>
        /// Clears every pending line, unchecks all eight buttons and marks every side touched, so
        /// GetChartFormat writes null to all eight sides of the selection.
        /// </summary>
        private void buttonLineNone_Click(object sender, EventArgs e)
        {
            this.bordersToptmp = null;
            this.bordersMiddleHtmp = null;
            this.bordersBottomtmp = null;
            this.bordersSlashtmp = null;
            this.bordersLefttmp = null;
            this.bordersMiddleVtmp = null;
            this.bordersRighttmp = null;
            this.bordersBackSlashtmp = null;
            this.buttonTop.Checked = false;
            this.buttonMiddleH.Checked = false;
            this.buttonBottom.Checked = false;
            this.buttonSlash.Checked = false;
            this.buttonLeft.Checked = false;
            this.buttonMiddleV.Checked = false;
            this.buttonRight.Checked = false;
            this.buttonBackSlash.Checked = false;
            // Marking each side touched also ends its mixed-side first-click branch.
            this.TopFirst = false;
            this.MiddleHFirst = false;
            this.BottomFirst = false;
            this.SlashFirst = false;
            this.LeftFirst = false;
            this.MiddleVFirst = false;
            this.RightFirst = false;
            this.BackSlashFirst = false;
            this.DispLineImage();
        }

        /// <summary>
        /// Gives a new line from the line group to each inner side whose button is enabled; both
        /// inner sides are then marked touched, and the outer sides and diagonals are left as they
        /// are.
        /// </summary>
        private void buttonLineInside_Click(object sender, EventArgs e)
        {
            bool edit = true;
            // The enabled state comes from SetChartFormat, which enables the inner buttons only
            // when the selection has that kind of inner edge.
            if (this.buttonMiddleH.Enabled == edit)
            {
                this.bordersMiddleHtmp = new ChartLineStyle();
                this.bordersMiddleHtmp.PenColorNo = this.LineColorNo;
                this.bordersMiddleHtmp.PenWidthNo = this.LineWidth;
                this.bordersMiddleHtmp.PenPatternNo = this.LinePattern;
                this.bordersMiddleHEdit = true;
                this.buttonMiddleH.Checked = true;
            }
            if (this.buttonMiddleV.Enabled == edit)
            {
                this.bordersMiddleVtmp = new ChartLineStyle();
                this.bordersMiddleVtmp.PenColorNo = this.LineColorNo;
                this.bordersMiddleVtmp.PenWidthNo = this.LineWidth;
                this.bordersMiddleVtmp.PenPatternNo = this.LinePattern;
                this.bordersMiddleVEdit = true;
                this.buttonMiddleV.Checked = true;
            }
            // Both inner sides are marked touched even when a button was disabled and got no new
            // line.
            this.MiddleHFirst = false;
            this.MiddleVFirst = false;
            this.DispLineImage();
        }

        /// <summary>
        /// Puts a new line from the line group on the four outer sides and checks their buttons;
        /// the inner sides and diagonals keep their pending state.
        /// </summary>
        private void buttonLineOutside_Click(object sender, EventArgs e)
        {
            this.bordersToptmp = new ChartLineStyle();
            this.bordersToptmp.PenColorNo = this.LineColorNo;
            this.bordersToptmp.PenWidthNo = this.LineWidth;
            this.bordersToptmp.PenPatternNo = this.LinePattern;
            this.bordersTopEdit = true;
            this.buttonTop.Checked = true;
            this.bordersBottomtmp = new ChartLineStyle();
            this.bordersBottomtmp.PenColorNo = this.LineColorNo;
            this.bordersBottomtmp.PenWidthNo = this.LineWidth;
            this.bordersBottomtmp.PenPatternNo = this.LinePattern;
            this.bordersBottomEdit = true;
            this.buttonBottom.Checked = true;
            this.bordersLefttmp = new ChartLineStyle();
            this.bordersLefttmp.PenColorNo = this.LineColorNo;
            this.bordersLefttmp.PenWidthNo = this.LineWidth;
            this.bordersLefttmp.PenPatternNo = this.LinePattern;
            this.bordersLeftEdit = true;
            this.buttonLeft.Checked = true;
            this.bordersRighttmp = new ChartLineStyle();
            this.bordersRighttmp.PenColorNo = this.LineColorNo;
            this.bordersRighttmp.PenWidthNo = this.LineWidth;
            this.bordersRighttmp.PenPatternNo = this.LinePattern;
            this.bordersRightEdit = true;
            this.buttonRight.Checked = true;
            // Marking the outer sides touched makes GetChartFormat write all four.
            this.TopFirst = false;
            this.BottomFirst = false;
            this.LeftFirst = false;
            this.RightFirst = false;
            this.DispLineImage();
        }

        #endregion

        #region AutoBreak
        /// <summary>
        /// Auto break and shrink-to-fit exclude each other here: while auto break is checked the
        /// shrink box is disabled, and GetChartFormat writes ShrinkToFit as false.
        /// </summary>
        private void checkBoxAutoBreak_Click(object sender, EventArgs e)
        {
            if (this.AutoBreak)
            {
                this.checkBoxShrinkToFit.Enabled = false;
            }
            else
            {
                this.checkBoxShrinkToFit.Enabled = true;
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region event
        #region ContextMenuStrip
        /// <summary>
        /// Applies the preset stored in the clicked item's Tag through the Format setter, which
        /// fills the font and spacing controls and makes the preset the new baseline.
        /// </summary>
        private void OnClickMenuStripSizeSet(object sender, EventArgs e)
        {
            ToolStripItem item = sender as ToolStripItem;
            if (null != item)
            {
                // The Format setter reads members of the value directly, so the Tag must hold a
                // TextFormatSetting; buttonSizeSet_ButtonClick stores one on every item.
                this.Format = item.Tag as TextFormatSetting;
            }
            GC.KeepAlive(this);
        }
        #endregion
        #endregion

        /// <summary>
        /// Saves the active tab page so the constructor can reopen it the next time the dialog is
        /// created.
        /// </summary>
        private void ChartFormatSettingDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            Application.Settings.set_Int32("Cmd.General.ChartFormatSettingDialog.SelectedIndex", tabControlMain.SelectedIndex);
            GC.KeepAlive(this);
        }

        #region BaseAlign event
        /// <summary>
        /// Each of the nine alignment buttons sets BaseAlignment, whose setter unchecks the others,
        /// so the buttons act as one radio group.
        /// </summary>
        protected void buttonAlignVLeftTop_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = Alignment2.LeftTop;
        }

        protected void buttonAlignVTop_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = Alignment2.Top;
        }

        protected void buttonAlignVRightTop_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = Alignment2.RightTop;
        }

        protected void buttonAlignVLeft_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = Alignment2.Left;
        }

        protected void buttonAlignVCenter_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = Alignment2.Center;
        }

        protected void buttonAlignVRight_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = Alignment2.Right;
        }

        protected void buttonAlignVLeftBottom_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = Alignment2.LeftBottom;
        }

        protected void buttonAlignVBottom_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = Alignment2.Bottom;
        }

        protected void buttonAlignVRightBottom_Click(object sender, EventArgs e)
        {
            this.BaseAlignment = Alignment2.RightBottom;
        }
        #endregion

        #endregion

        /// <summary>
        /// Maps each of the nine Alignment values to the Alignment2 member of the same name; any
        /// other value gives Alignment2.Non, which leaves every alignment button unchecked.
        /// </summary>
        public Alignment2 GetAlignment2(Alignment alignment)
        {
            Alignment2 torg = Alignment2.Non;
            switch (alignment)
            {
                case Alignment.LeftBottom:
                    {
                        torg = Alignment2.LeftBottom;
                        break;
                    }
                case Alignment.Bottom:
                    {
                        torg = Alignment2.Bottom;
                        break;
                    }
                case Alignment.RightBottom:
                    {
                        torg = Alignment2.RightBottom;
                        break;
                    }
                case Alignment.Left:
                    {
                        torg = Alignment2.Left;
                        break;
                    }
                case Alignment.Center:
                    {
                        torg = Alignment2.Center;
                        break;
                    }
                case Alignment.Right:
                    {
                        torg = Alignment2.Right;
                        break;
                    }
                case Alignment.LeftTop:
                    {
                        torg = Alignment2.LeftTop;
                        break;
                    }
                case Alignment.Top:
                    {
                        torg = Alignment2.Top;
                        break;
                    }
                case Alignment.RightTop:
                    {
                        torg = Alignment2.RightTop;
                        break;
                    }
            }
            return (torg);
        }
        /// <summary>
        /// Reverse of GetAlignment2. Non or any unlisted value falls back to Alignment.LeftTop, so
        /// GetChartFormat always writes a concrete position even when no alignment button is
        /// checked.
        /// </summary>
        public Alignment GetAlignment(Alignment2 alignment2)
        {
            // Starting value used when no case below matches.
            Alignment alg = Alignment.LeftTop;
            switch (alignment2)
            {
                case (Alignment2.LeftBottom):
                {
                    alg = Alignment.LeftBottom;
                    break;
                }
                case (Alignment2.Bottom):
                {
                    alg = Alignment.Bottom;
                    break;
                }
                case (Alignment2.RightBottom):
                {
                    alg = Alignment.RightBottom;
                    break;
                }
                case (Alignment2.Left):
                {
                    alg = Alignment.Left;
                    break;
                }
                case (Alignment2.Center):
                {
                    alg = Alignment.Center;
                    break;
                }
                case (Alignment2.Right):
                {
                    alg = Alignment.Right;
                    break;
                }
                case (Alignment2.LeftTop):
                {
                    alg = Alignment.LeftTop;
                    break;
                }
                case (Alignment2.Top):
                {
                    alg = Alignment.Top;
                    break;
                }
                case (Alignment2.RightTop):
                {
                    alg = Alignment.RightTop;
                    break;
                }
            }
            return (alg);
        }
        /// <summary>
        /// Returns 1 and the joint's main-cell address when the cell is a joint's main cell or
        /// hidden; otherwise returns 0 and sets both indexes to -1. Address is passed by ref so
        /// SetChartFormat can fill its own field in one call.
        /// </summary>
        public int GetCellJointFlag(int sRow, int sColumn, ref ChartCellAddress Address)
        {
            // A cell that is neither a main cell nor hidden is treated as standing alone.
            if (chartform.get_Cells(sRow, sColumn).IsJointMainCell() == false && chartform.get_Cells(sRow, sColumn).IsHide() == false)
            {
                Address.RowIndex = -1;
                Address.ColumnIndex = -1;
                GC.KeepAlive(this);
                return (0);
            }
            // For a hidden cell this is the address of the joint that covers it, not the cell's
            // own address.
            ChartCellAddress addr = chartform.get_Cells(sRow, sColumn).Joint.Address;
            Address.RowIndex = addr.RowIndex;
            Address.ColumnIndex = addr.ColumnIndex;
            GC.KeepAlive(this);
            return (1);
        }

        /// <summary>
        /// With jointFlag false it splits the joint that contains the cell and returns true, or
        /// returns false when the cell is in no joint. With true, a hidden cell returns false;
        /// otherwise IsCanJoint must find one rectangular selected block through the cell, which is
        /// then joined.
        /// </summary>
        public bool SetChartCellJoint(int sRow, int sColumn, bool jointFlag)
        {
            ChartCell cell = chartform.get_Cells(sRow, sColumn);
            ChartCellJoint joint = null;
            // Splitting goes through cell.Joint, which the code reads for both main and hidden
            // cells.
            if (jointFlag == false)
            {
                if (cell.IsJointMainCell() == false && cell.IsHide() == false)
                {
                    return (false);
                }
                this.chartform.DivideJointCells(cell.Joint, true);
                GC.KeepAlive(this);
                return (true);
            }
            // A hidden cell already lies inside a joint, so joining from it is refused.
            if (cell.IsHide())
            {
                GC.KeepAlive(this);
                return (false);
            }
            joint = null;
            // joint is filled only when IsCanJoint returns true.
            if (this.IsCanJoint(sRow, sColumn, ref joint) == false)
            {
                return (false);
            }
            ChartCellAddress addr = joint.Address;
            this.chartform.JointCells(addr, joint.RowCount, joint.ColumnCount, true);
            GC.KeepAlive(this);
            return (true);
        }

        /// <summary>
        /// Finds the top-left corner of the selected block by walking up the cell's column while
        /// cells are selected, then left along that row. It then scans right and down from the
        /// corner: the first row sets the width, each later row must match it, and any selected
        /// cell just above the first row or just left of the first column means the selection is
        /// not a single rectangle.
        /// </summary>
        public bool IsCanJoint(int sRow, int sColumn, ref ChartCellJoint cellJoint)
        {
            int row = -1;
            // Example: a 2 by 3 block at rows 4 to 5 and columns 1 to 3, starting from (5,2):
            // walking up stops at row 4, walking left stops at column 1, the scan counts 3 cells
            // in row 4 and 3 in row 5, meets no selected cell at (6,1) and returns a joint of 2
            // rows by 3 columns at (4,1).
            if (sRow >= 0)
            {
                int r = sRow;
                // The walk stops at row 0 so the index never goes negative.
                while (this.chartform.get_Cells(r, sColumn).Selecting)
                {
                    row = r;
                    --r;
                    if (r < 0)
                    {
                        break;
                    }
                }
            }
            int column = -1;
            int c = sColumn;
            // Walks left along the corner row found above, not along the starting row.
            if (sColumn >= 0)
            {
                while (this.chartform.get_Cells(row, c).Selecting)
                {
                    column = c;
                    --c;
                    if (c < 0)
                    {
                        break;
                    }
                }
            }
            // Both indexes are set only when the starting cell itself is selected.
            if ((row >= 0) && (column >= 0))
            {
                bool selectedFlag = true;
                int rowCount = 0;
                int columnCount = 0;
                // rowCount counts the rows accepted so far; columnCount is fixed by the first row.
                for (int index = row; index < this.chartform.Rows.Count; ++index)
                {
                    int count = 0;
                    for (int n = column; n < this.chartform.Columns.Count; ++n)
                    {
                        if (this.chartform.get_Cells(index, n).Selecting == false)
                        {
                            break;
                        }
                        // Only the first row counts toward columnCount; later rows count into
                        // count for comparison.
                        if (index == row)
                        {
                            ++columnCount;
                            // A selected cell above any cell of the top row means the selection
                            // reaches further up in another column, so it is not one rectangle.
                            if ((index > 0) && this.chartform.get_Cells(index - 1, n).Selecting)
                            {
                                selectedFlag = false;
                                break;
                            }
                        }
                        else
                        {
                            ++count;
                        }
                        // The left-edge test runs once per row, at the corner column.
                        if ((n == column) && (n > 0) && this.chartform.get_Cells(index, n - 1).Selecting)
                        {
                            selectedFlag = false;
                            break;
                        }
                    }
                    // A later row with no selected cell at the corner column ends the block; a row
                    // of another width rejects it.
                    if (index > row)
                    {
                        if (count == 0)
                        {
                            break;
                        }
                        // Example: an L-shaped selection whose second row has four selected cells
                        // against three in the first gives count 4 against columnCount 3 and
                        // returns false.
                        if (columnCount != count)
                        {
                            selectedFlag = false;
                            break;
                        }
                    }
                    if (selectedFlag == false)
                    {
                        break;
                    }
                    ++rowCount;
                }
                // cellJoint is written only on success; callers must not read it after a false
                // result.
                if (selectedFlag)
                {
                    ChartCellAddress startAddress = new ChartCellAddress();
                    startAddress.RowIndex = row;
                    startAddress.ColumnIndex = column;
                    cellJoint = new ChartCellJoint(startAddress, rowCount, columnCount);
                }
                GC.KeepAlive(this);
                return (selectedFlag);
            }
            GC.KeepAlive(this);
            return (false);
        }
        #region ChartFormat
        /// <summary>
        /// Reads the selected cells of chartForm into the dialog. The dialog works on a copy, so a
        /// cancelled dialog leaves the chart as it was. The text, colours, alignment and margins come
        /// from the first selected cell; each border side is read over all selected cells, a side
        /// whose cells differ being marked mixed (flag -1).
        /// </summary>
        public void SetChartFormat(ChartForm chartForm)
        {
            // All later reads, joins and border edits go through this field, and GetChartFormat
            // returns the same object.
            this.chartform = chartForm.Clone();
            // Inner-side buttons start disabled; SetFirstBordersMiddleH and SetFirstBordersMiddleV
            // enable them when a selected cell has a selected neighbour above or to the left.
            this.buttonMiddleH.Enabled = false;
            this.buttonMiddleV.Enabled = false;
            this.buttonLineInside.Enabled = false;

            ChartCell first = null;
            bool bordersTopNon = false, bordersBottomNon = false, bordersLeftNon = false, bordersRightNon = false;
            bool bordersMiddleHNon = false, bordersMiddleVNon = false;
            foreach (ChartCell cell in this.chartform.GetAllCells())
            {
                // Unselected cells and hidden cells are skipped; for a joint only its main cell is
                // examined.
                if (cell.Selecting == false || cell.IsHide())
                {
                    continue;
                }
                // Diagonals belong to the cell alone, so no neighbour is consulted for them.
                ChartLineStyle slash = cell.Style.get_Borders(ChartBorderType.Slash);
                ChartLineStyle backSlash = cell.Style.get_Borders(ChartBorderType.BackSlash);
                if (first == null)
                {
                    first = cell;
                    this.SetFirstBordersTop(cell, ref bordersTopNon);
                    this.SetFirstBordersLeft(cell, ref bordersLeftNon);
                    this.bordersSlash = slash;
                    // For the first cell a diagonal flag is simply 1 with a line and 0 without.
                    this.bordersSlashFlg = (slash != null) ? 1 : 0;
                    this.bordersBackSlash = backSlash;
                    this.bordersBackSlashFlg = (backSlash != null) ? 1 : 0;
                }
                else
                {
                    this.SetNextBordersTop(cell, ref bordersTopNon);
                    this.SetNextBordersLeft(cell, ref bordersLeftNon);
                    // A later cell whose diagonal differs marks the side mixed (-1) for good, and
                    // the first non-null line met is kept. Example: first cell without a slash
                    // (flag 0), second with one: SameLine fails, the flag becomes -1 and
                    // bordersSlash takes the second cell's line.
                    this.bordersSlashFlg = SameLine(this.bordersSlash, slash) ? this.bordersSlashFlg : -1;
                    this.bordersSlash = this.bordersSlash ?? slash;
                    this.bordersBackSlashFlg = SameLine(this.bordersBackSlash, backSlash) ? this.bordersBackSlashFlg : -1;
                    this.bordersBackSlash = this.bordersBackSlash ?? backSlash;
                }
                // The bottom, right and inner sides start at -2 (not met yet): the first cell that
                // has such an edge reads it, the later ones compare with it.
                if (this.bordersBottomFlg == -2) this.SetFirstBordersBottom(cell, ref bordersBottomNon);
                else this.SetNextBordersBottom(cell, ref bordersBottomNon);
                if (this.bordersRightFlg == -2) this.SetFirstBordersRight(cell, ref bordersRightNon);
                else this.SetNextBordersRight(cell, ref bordersRightNon);
                if (this.bordersMiddleHFlg == -2) this.SetFirstBordersMiddleH(cell, ref bordersMiddleHNon);
                else this.SetNextBordersMiddleH(cell, ref bordersMiddleHNon);
                if (this.bordersMiddleVFlg == -2) this.SetFirstBordersMiddleV(cell, ref bordersMiddleVNon);
                else this.SetNextBordersMiddleV(cell, ref bordersMiddleVNon);
            }
            // With no selected visible cell the controls keep their constructor values and
            // GetChartFormat later returns the chart unchanged.
            if (first == null)
            {
                GC.KeepAlive(this);
                return;
            }

            // Text, colours, alignment and margins come from this single cell, even when other
            // selected cells differ.
            ChartCellStyle style = first.Style;
            Setting setting = style.TextSetting;
            this.textSetting = setting;
            TextFormatSetting textFormat = new TextFormatSetting();
            textFormat.FamilyName = setting.FamilyName;
            textFormat.Bold = setting.Bold;
            textFormat.Italic = setting.Italic;
            textFormat.TextSize = setting.Size;
            textFormat.Magnification = setting.Magnification;
            textFormat.Space = setting.Space;
            textFormat.LineSpace = setting.LineSpace;
            textFormat.LeftRightMargin = setting.LeftRightMargin;
            textFormat.TopBottomMargin = setting.TopBottomMargin;
            // The baseline gets a clone first; the Format setter then fills the controls and
            // overwrites the baseline from them, so the getter later reports Custom false until
            // the user changes something.
            this.format = textFormat.Clone();
            this.Format = textFormat;
            this.Vertical = setting.Vertical;
            // Position keeps the converted alignment, and BaseAlignment checks the matching
            // button.
            this.position = this.GetAlignment2(setting.Position);
            this.BaseAlignment = this.position;

            this.TextStr = first.Text;
            // TextStr is set before this line so that an appended unknown-format entry and the
            // sample label can render the cell's own number.
            this.FormatStr = first.Format;
            this.FontColorNo = style.TextColorNo;
            this.CellBackColorNo = style.BackgroundColorNo;
            this.Decoration = style.Decoration;
            this.DecorationSize = style.DecorationSize;
            this.MarginL = style.MarginLeft;
            this.MarginR = style.MarginRight;
            this.MarginU = style.MarginTop;
            this.MarginD = style.MarginBottom;
            this.DistributedH = style.AlignmentHorizontal;
            this.DistributedV = style.AlignmentVertical;
            this.AutoBreak = style.AutoBreak;
            this.ShrinkToFit = style.ShrinkToFit;
            // Setting Checked does not raise Click, so the handler is called directly to enable or
            // disable the shrink box.
            this.checkBoxAutoBreak_Click(this, EventArgs.Empty);
            this.address = new ChartCellAddress();
            // Records the joint state at open time; GetChartFormat compares the checkbox with it
            // to decide whether to join or split.
            this.cellJoint = this.GetCellJointFlag(first.RowIndex, first.ColumnIndex, ref this.address);
            this.CellJoint = this.cellJoint == 1;

            // Pending lines start as the values read, so the preview shows the current borders and
            // an untouched side keeps them.
            this.bordersToptmp = this.bordersTop;
            this.bordersBottomtmp = this.bordersBottom;
            this.bordersLefttmp = this.bordersLeft;
            this.bordersRighttmp = this.bordersRight;
            this.bordersMiddleHtmp = this.bordersMiddleH;
            this.bordersMiddleVtmp = this.bordersMiddleV;
            this.bordersSlashtmp = this.bordersSlash;
            this.bordersBackSlashtmp = this.bordersBackSlash;
            // A button starts checked only for a uniform side with a line (flag 1); mixed (-1),
            // empty (0) and not-met (-2) sides start unchecked, which is why the click handlers
            // treat the first click on a mixed side specially.
            this.buttonTop.Checked = this.bordersTopFlg == 1;
            this.buttonBottom.Checked = this.bordersBottomFlg == 1;
            this.buttonLeft.Checked = this.bordersLeftFlg == 1;
            this.buttonRight.Checked = this.bordersRightFlg == 1;
            this.buttonMiddleH.Checked = this.bordersMiddleHFlg == 1;
            this.buttonMiddleV.Checked = this.bordersMiddleVFlg == 1;
            this.buttonSlash.Checked = this.bordersSlashFlg == 1;
            this.buttonBackSlash.Checked = this.bordersBackSlashFlg == 1;
            // The line group starts from the first line met on the selection, else the default.
            this.SetLineData(this.bordersTop ?? this.bordersBottom ?? this.bordersLeft ?? this.bordersRight
                ?? this.bordersMiddleH ?? this.bordersMiddleV ?? this.bordersSlash ?? this.bordersBackSlash ?? this.bordersboth);
            // Draws the preview once all pending lines and the line group are in place.
            this.DispLineImage();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes the dialog's settings into the selected cells of the copy SetChartFormat made and
        /// returns it: the cell joint first (it moves borders), then the text, colours, alignment and
        /// margins of every selected cell, then each border side the user touched.
        /// </summary>
        public ChartForm GetChartFormat()
        {
            ChartForm form = this.chartform;
            ChartCell first = null;
            // Finds the first selected visible cell in GetAllCells order, the same order
            // SetChartFormat used to pick its first cell.
            foreach (ChartCell cell in form.GetAllCells())
            {
                if (cell.Selecting && cell.IsHide() == false)
                {
                    first = cell;
                    break;
                }
            }
            if (first == null)
            {
                GC.KeepAlive(this);
                return form;
            }
            // Joins or splits only when the checkbox changed since opening; this runs before the
            // cell loop because joining changes which cells are hidden and so which cells get
            // styles below.
            if (this.CellJoint != (this.cellJoint == 1))
            {
                this.SetChartCellJoint(first.RowIndex, first.ColumnIndex, this.CellJoint);
            }

            // Format, alignment and format string are read once from the controls and reused for
            // every cell.
            TextFormatSetting textFormat = this.Format;
            // Converts the checked button, falling back to LeftTop when none is checked.
            Alignment position = this.GetAlignment(this.BaseAlignment);
            string format = this.FormatStr;
            for (int i = 0; i < form.Rows.Count; ++i)
            {
                for (int j = 0; j < form.Columns.Count; ++j)
                {
                    ChartCell cell = form.get_Cells(i, j);
                    // Unselected cells are skipped; hidden selected cells get no style edits but
                    // still pass through the border edits below.
                    if (cell.Selecting == false)
                    {
                        continue;
                    }
                    // Style, format string and diagonals are written only to visible cells.
                    if (cell.IsHide() == false)
                    {
                        if (cell.IsCurrentStyle() == false)
                        {
                            cell.CreateStyle();
                        }
                        ChartCellStyle style = cell.Style;
                        Setting setting = style.TextSetting;
                        setting.FamilyName = textFormat.FamilyName;
                        setting.Bold = textFormat.Bold;
                        setting.Italic = textFormat.Italic;
                        setting.Size = textFormat.TextSize;
                        setting.Magnification = textFormat.Magnification;
                        setting.Space = textFormat.Space;
                        setting.LineSpace = textFormat.LineSpace;
                        setting.LeftRightMargin = textFormat.LeftRightMargin;
                        setting.TopBottomMargin = textFormat.TopBottomMargin;
                        setting.Vertical = this.Vertical;
                        setting.Position = position;
                        style.TextSetting = setting;
                        style.TextColorNo = this.FontColorNo;
                        style.BackgroundColorNo = this.CellBackColorNo;
                        style.Decoration = this.Decoration;
                        style.DecorationSize = this.DecorationSize;
                        style.MarginLeft = this.MarginL;
                        style.MarginRight = this.MarginR;
                        style.MarginTop = this.MarginU;
                        style.MarginBottom = this.MarginD;
                        style.AlignmentHorizontal = this.DistributedH;
                        style.AlignmentVertical = this.DistributedV;
                        style.AutoBreak = this.AutoBreak;
                        // Shrink-to-fit is forced off whenever auto break is on, matching the
                        // disabled checkbox.
                        style.ShrinkToFit = this.AutoBreak ? false : this.ShrinkToFit;
                        // Every visible selected cell gets the selected format string; the fixed
                        // first entry writes null.
                        cell.Format = format;
                        // Diagonals go straight to the cell, and only for a side the user touched.
                        if (this.SlashFirst == false) cell.SetBorder(ChartBorderType.Slash, this.bordersSlashtmp);
                        if (this.BackSlashFirst == false) cell.SetBorder(ChartBorderType.BackSlash, this.bordersBackSlashtmp);
                    }
                    // Outer sides are written for every selected cell; each Edit method acts only
                    // on the chart edge or where the neighbour across the edge is unselected, so
                    // edges inside the selection are left to the inner-side edits.
                    if (this.TopFirst == false) this.EditBordersTop(i, j);
                    if (this.BottomFirst == false) this.EditBordersBottom(i, j);
                    if (this.LeftFirst == false) this.EditBordersLeft(i, j);
                    if (this.RightFirst == false) this.EditBordersRight(i, j);
                    // Inner sides are written only where the cell above, or to the left, is also
                    // selected, which is the precondition EditBordersMiddleH and
                    // EditBordersMiddleV rely on.
                    if (this.MiddleHFirst == false && i > 0 && form.get_Cells(i - 1, j).Selecting) this.EditBordersMiddleH(i, j);
                    if (this.MiddleVFirst == false && j > 0 && form.get_Cells(i, j - 1).Selecting) this.EditBordersMiddleV(i, j);
                }
            }
            // Called once after every selected cell has its new format string.
            form.UpdateDisplayText();
            GC.KeepAlive(this);
            return form;
        }

        /// <summary>
        /// Equality that accepts nulls: two nulls match, a null and a line do not, and otherwise
        /// ChartLineStyle.Equals decides.
        /// </summary>
        private static bool SameLine(ChartLineStyle a, ChartLineStyle b)
        {
            return (a == null) ? (b == null) : a.Equals(b);
        }
        #endregion
        #region BordersEvent
        /// <summary>
        /// Saves the list entries after the fixed first one under 1-based name and data keys,
        /// skipping entries whose name has the fixed unknown-format prefix and closing parenthesis.
        /// The saved count is Items.Count minus those skipped, so it includes the fixed entry: the
        /// fixed entry, two saved formats and one unknown entry give count 3 and keys 1 and 2.
        /// </summary>
        private void SetFormatData()
        {
            int unknownCount = 0;
            int savedCount = 0;
            for (int i = 0; i < this.listBoxSettings.Items.Count; ++i)
            {
                // The fixed first entry is rebuilt by the constructor and never stored.
                if (i == 0)
                {
                    continue;
                }
                ValueListItem item = this.listBoxSettings.Items[i] as ValueListItem;
                // The name test must match the shape the FormatStr setter gives unknown entries,
                // or they would be saved as ordinary formats.
                if (item.Name.StartsWith("不明な書式(") && item.Name.EndsWith(")"))
                {
                    ++unknownCount;
                    continue;
                }
                ++savedCount;
                string nameKey = "Cmd.General.ChartFormatSettingDialog.FormatName" + savedCount.ToString();
                string dataKey = "Cmd.General.ChartFormatSettingDialog.FormatData" + savedCount.ToString();
                Application.Settings.set_String(nameKey, item.Name);
                Application.Settings.set_String(dataKey, item.Value);
            }
            // The constructor reads this count back; keys numbered above it from earlier saves
            // stay in the settings but are never read.
            int formatCount = this.listBoxSettings.Items.Count - unknownCount;
            Application.Settings.set_Int32("Cmd.General.ChartFormatSettingDialog.FormatCount", formatCount);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Loads the line group combos from a line style, narrowing its numbers to the combos'
        /// short numbers.
        /// </summary>
        private void SetLineData(ChartLineStyle lineStyle)
        {
            this.LineColorNo = (short)lineStyle.PenColorNo;
            this.LineWidth = (short)lineStyle.PenWidthNo;
            this.LinePattern = (short)lineStyle.PenPatternNo;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Draws the border preview into a new bitmap the size of pictureBox1: corner ticks, a
        /// sample string in one, two or four preview cells, then every side that has a pending
        /// line, using the pen from GetLinePen. Any exception is shown in an error message box
        /// rather than passed on.
        /// </summary>
        private void DispLineImage()
        {
            try
            {
                // The screen graphics only lends the bitmap its resolution; GetLinePen and
                // SetPenPattern later read DpiY and DpiX from the bitmap's graphics.
                Graphics dispGraphics = this.pictureBox1.CreateGraphics();
                Bitmap canvas = new Bitmap(this.pictureBox1.Width, this.pictureBox1.Height, dispGraphics);
                Graphics g = Graphics.FromImage(canvas);
                if (g == null)
                {
                    return;
                }
                Pen pen = new Pen(Color.LightGray, 1f);
                Font font = new Font("Arial", 7f);
                SolidBrush brush = new SolidBrush(Color.LightGray);
                Color backColor = Application.SystemColors.Paper;
                g.Clear(backColor);
                g.SmoothingMode = SmoothingMode.AntiAlias;
                float width = this.pictureBox1.Width;
                float height = this.pictureBox1.Height;

                // Layout follows the picture height: corner is height/8 and tick is height/16.
                // Example: a 120-pixel-high picture gives corner 15 and tick 7.5, so the top-left
                // tick marks run from 7.5 to 15 on each axis.
                float corner = height * 0.125f;
                float tick = height * 0.0625f;
                float tickStart = (float)((double)corner - (double)tick);
                g.DrawLine(pen, tickStart, corner, corner, corner);
                g.DrawLine(pen, corner, tickStart, corner, corner);
                double tickDouble = tick * 2.0;
                // The bottom and right ticks sit two tick lengths in from the far edges: for
                // height 120, bottomY is 120 minus 15, which is 105.
                float bottomY = (float)(height - tickDouble);
                g.DrawLine(pen, tickStart, bottomY, corner, bottomY);
                g.DrawLine(pen, corner, bottomY, corner, (float)((double)bottomY + (double)tick));
                // rightX uses the same offset from the width, so the right ticks mirror the left
                // ones.
                float rightX = (float)(width - tickDouble);
                float rightEnd = (float)((double)rightX + (double)tick);
                g.DrawLine(pen, rightX, corner, rightEnd, corner);
                g.DrawLine(pen, rightX, tickStart, rightX, corner);
                g.DrawLine(pen, rightX, bottomY, rightEnd, bottomY);
                g.DrawLine(pen, rightX, bottomY, rightX, (float)((double)bottomY + (double)tick));

                // margin equals corner, so the border lines start exactly where the corner ticks
                // meet.
                float margin = height * 0.125f;
                // Fixed sample text; its measured size is what centres it in each preview cell.
                string s = "文字列";
                SizeF textSize = g.MeasureString(s, font);
                // The inner flags choose the preview grid: -2 on both gives one centred sample, -2
                // only on the horizontal side gives two side by side, -2 only on the vertical side
                // gives two stacked, and neither gives four.
                if (this.bordersMiddleHFlg == -2)
                {
                    if (this.bordersMiddleVFlg == -2)
                    {
                        float textX = (float)((width - textSize.Width) * 0.5);
                        float textY = (float)((height - textSize.Height) * 0.5);
                        g.DrawString(s, font, brush, textX, textY);
                    }
                    else
                    {
                        // Each half cell is width/2 minus margin wide and the text is centred in
                        // it. Example: width 200, margin 15 and a 30-wide text give a cell of 85
                        // and a gap of 27.5, so the first copy starts at 42.5.
                        double cellWidth = width * 0.5 - margin;
                        float spaceX = (float)((cellWidth - textSize.Width) * 0.5);
                        float textX = (float)((double)spaceX + (double)margin);
                        float textY = (float)((height - textSize.Height) * 0.5);
                        g.DrawString(s, font, brush, textX, textY);
                        // The second copy starts one text width and two gaps further on: 42.5 + 30
                        // + 55 = 127.5, which centres it in the right half from 100 to 185.
                        float textX2 = (float)((double)textSize.Width + (double)textX + spaceX * 2.0);
                        g.DrawString(s, font, brush, textX2, textY);
                    }
                }
                else if (this.bordersMiddleVFlg == -2)
                {
                    // Vertical twin of the two-cell layout: each half cell is height/2 minus
                    // margin tall.
                    double cellHeight = height * 0.5 - margin;
                    float spaceY = (float)((cellHeight - textSize.Height) * 0.5);
                    float textX = (float)((width - textSize.Width) * 0.5);
                    float textY = (float)((double)spaceY + (double)margin);
                    g.DrawString(s, font, brush, textX, textY);
                    float textY2 = (float)((double)textSize.Height + (double)textY + spaceY * 2.0);
                    g.DrawString(s, font, brush, textX, textY2);
                }
                else
                {
                    // The four-cell layout combines both halvings, giving two columns and two rows
                    // of samples.
                    double cellWidth = width * 0.5 - margin;
                    float spaceX = (float)((cellWidth - textSize.Width) * 0.5);
                    double cellHeight = height * 0.5 - margin;
                    float spaceY = (float)((cellHeight - textSize.Height) * 0.5);
                    float textX = (float)((double)spaceX + (double)margin);
                    float textY = (float)((double)spaceY + (double)margin);
                    g.DrawString(s, font, brush, textX, textY);
                    float textX2 = (float)((double)textSize.Width + (double)textX + spaceX * 2.0);
                    g.DrawString(s, font, brush, textX2, textY);
                    float textY2 = (float)((double)textSize.Height + (double)textY + spaceY * 2.0);
                    g.DrawString(s, font, brush, textX, textY2);
                    g.DrawString(s, font, brush, textX2, textY2);
                }

                // The centre lines split the preview where the inner sides are drawn.
                float centerX = width * 0.5f;
                float centerY = height * 0.5f;
                float lineRight = (float)((double)width - (double)margin);
                float lineBottom = (float)((double)height - (double)margin);
                // lineLength and lineHeight run from one margin to the other, so lines end at
                // width minus margin and height minus margin.
                float lineLength = (float)(width - margin * 2.0);
                float lineHeight = (float)(height - margin * 2.0);

                // A side is drawn only when it has a pending line; GetLinePen greys a mixed side
                // the user has not touched yet.
                if (this.bordersToptmp != null)
                {
                    Pen linePen = this.GetLinePen(this.TopFirst, this.bordersTopFlg, this.bordersToptmp, g);
                    g.DrawLine(linePen, margin, margin, (float)((double)lineLength + (double)margin), margin);
                }
                if (this.bordersMiddleHtmp != null)
                {
                    Pen linePen = this.GetLinePen(this.MiddleHFirst, this.bordersMiddleHFlg, this.bordersMiddleHtmp, g);
                    g.DrawLine(linePen, margin, centerY, (float)((double)lineLength + (double)margin), centerY);
                }
                if (this.bordersBottomtmp != null)
                {
                    Pen linePen = this.GetLinePen(this.BottomFirst, this.bordersBottomFlg, this.bordersBottomtmp, g);
                    g.DrawLine(linePen, margin, lineBottom, (float)((double)lineLength + (double)margin), lineBottom);
                }
                if (this.bordersSlashtmp != null)
                {
                    Pen linePen = this.GetLinePen(this.SlashFirst, this.bordersSlashFlg, this.bordersSlashtmp, g);
                    // Diagonals follow the preview grid: one line across a single cell, and with
                    // inner edges enough extra segments that each preview cell shows its own
                    // diagonal, for example three segments for four cells.
                    if (this.bordersMiddleHFlg == -2)
                    {
                        if (this.bordersMiddleVFlg == -2)
                        {
                            g.DrawLine(linePen, margin, lineBottom, lineRight, margin);
                        }
                        else
                        {
                            g.DrawLine(linePen, margin, lineBottom, centerX, margin);
                            g.DrawLine(linePen, centerX, lineBottom, lineRight, margin);
                        }
                    }
                    else if (this.bordersMiddleVFlg == -2)
                    {
                        g.DrawLine(linePen, margin, lineBottom, lineRight, centerY);
                        g.DrawLine(linePen, margin, centerY, lineRight, margin);
                    }
                    else
                    {
                        g.DrawLine(linePen, margin, lineBottom, lineRight, margin);
                        g.DrawLine(linePen, margin, centerY, centerX, margin);
                        g.DrawLine(linePen, centerX, lineBottom, lineRight, centerY);
                    }
                }
                if (this.bordersLefttmp != null)
                {
                    Pen linePen = this.GetLinePen(this.LeftFirst, this.bordersLeftFlg, this.bordersLefttmp, g);
                    g.DrawLine(linePen, margin, margin, margin, (float)((double)lineHeight + (double)margin));
                }
                if (this.bordersMiddleVtmp != null)
                {
                    Pen linePen = this.GetLinePen(this.MiddleVFirst, this.bordersMiddleVFlg, this.bordersMiddleVtmp, g);
                    g.DrawLine(linePen, centerX, margin, centerX, (float)((double)lineHeight + (double)margin));
                }
                if (this.bordersRighttmp != null)
                {
                    Pen linePen = this.GetLinePen(this.RightFirst, this.bordersRightFlg, this.bordersRighttmp, g);
                    // Same x as lineRight, since margin is height/8.
                    float x = (float)(width - height * 0.125);
                    g.DrawLine(linePen, x, margin, x, (float)((double)lineHeight + (double)margin));
                }
                if (this.bordersBackSlashtmp != null)
                {
                    Pen linePen = this.GetLinePen(this.BackSlashFirst, this.bordersBackSlashFlg, this.bordersBackSlashtmp, g);
                    // Mirror of the slash case, running from top-left to bottom-right in each
                    // preview cell.
                    if (this.bordersMiddleHFlg == -2)
                    {
                        if (this.bordersMiddleVFlg == -2)
                        {
                            g.DrawLine(linePen, margin, margin, lineRight, lineBottom);
                        }
                        else
                        {
                            g.DrawLine(linePen, margin, margin, centerX, lineBottom);
                            g.DrawLine(linePen, centerX, margin, lineRight, lineBottom);
                        }
                    }
                    else if (this.bordersMiddleVFlg == -2)
                    {
                        g.DrawLine(linePen, margin, centerY, lineRight, lineBottom);
                        g.DrawLine(linePen, margin, margin, lineRight, centerY);
                    }
                    else
                    {
                        g.DrawLine(linePen, margin, margin, lineRight, lineBottom);
                        g.DrawLine(linePen, margin, centerY, centerX, lineBottom);
                        g.DrawLine(linePen, centerX, margin, lineRight, centerY);
                    }
                }
                // The drawing objects are disposed before the bitmap is handed over; the bitmap
                // stays alive as the picture's image.
                pen.Dispose();
                font.Dispose();
                brush.Dispose();
                g.Dispose();
                if (dispGraphics != null)
                {
                    dispGraphics.Dispose();
                }
                // Assigned last, after all drawing, so the picture box never shows a half-drawn
                // bitmap.
                this.pictureBox1.Image = canvas;
            }
            catch (Exception exception)
            {
                // Drawing errors are reported to the user with the exception message, and the old
                // image stays.
                Application.MessageBox.ShowError(("罫線の表示に失敗しました。(" + exception.Message) + ")");
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the pen for one preview side. Colour: light gray for a mixed side not yet
        /// touched; otherwise the colour table entry when PenColorNo is a valid index, the paper
        /// colour for the number 999, else the layer colour. Width and dash pattern are derived
        /// below.
        /// </summary>
        private Pen GetLinePen(bool bordersFirst, int bordersFlg, ChartLineStyle borders, Graphics graphics)
        {
            Pen pen = null;
            Color gray = new Color();
            // Only an untouched mixed side is greyed; once clicked, the side shows its real colour
            // even if its flag is still -1.
            if ((bordersFirst == true) && (bordersFlg == -1))
            {
                gray = Color.LightGray;
            }
            else if (this.Colors.IsEnableIndex(borders.PenColorNo))
            {
                gray = this.Colors[borders.PenColorNo].Color;
            }
            else if (borders.PenColorNo == 999)
            {
                gray = Application.SystemColors.Paper;
            }
            else
            {
                gray = this.Colors[this.LineLayerColorNo].Color;
            }
            double lineWidth = 0.0;
            float width = 0f;
            // Width table values are converted from millimetres to pixels at the vertical DPI plus
            // 0.5. Example: 0.35 at 96 dpi gives 96 × 0.35 / 25.4 + 0.5, about 1.82 pixels.
            if (borders.PenWidthNo > 0)
            {
                lineWidth = this.Widths[borders.PenWidthNo].Width;
                // The sum stays a float, so the 0.5 is added but not rounded away.
                width = (float)(((graphics.DpiY * lineWidth) / 25.399999618530273) + 0.5);
            }
            else
            {
                lineWidth = this.Widths[this.LineLayerWidth].Width;
                width = (float)(((graphics.DpiY * lineWidth) / 25.399999618530273) + 0.5);
            }
            pen = new Pen(gray, width);
            // The pattern is applied after the pen exists because it sets the pen's DashPattern.
            this.SetPenPattern(borders.PenPatternNo, graphics, ref pen);
            GC.KeepAlive(this);
            return (pen);
        }
        /// <summary>
        /// Looks up the dash pattern for a positive pattern number, or the layer pattern for 0 or
        /// less, and converts each entry to whole units at DpiX / 25.4 × 0.7, at least 1. Patterns
        /// whose units sum above 45 are shrunk, and a pattern with fewer than two entries leaves
        /// the pen solid.
        /// </summary>
        private void SetPenPattern(short penPatternNo, Graphics graphics, ref Pen drawPen)
        {
            float[] pattern = null;
            if (penPatternNo > 0)
            {
                // An unknown positive number leaves pattern null, so the line stays solid.
                if (this.Patterns.Contains(penPatternNo))
                {
                    pattern = this.Patterns[penPatternNo].Pattern;
                }
            }
            else if (this.Patterns.Contains(this.LineLayerPattern))
            {
                // The layer pattern is used only when the style's own number is 0 or less.
                pattern = this.Patterns[this.LineLayerPattern].Pattern;
            }
            // GDI+ dash patterns need at least a dash and a gap, hence the two-entry minimum.
            if ((pattern != null) && (pattern.Length >= 2))
            {
                float total = 0f;
                // Example: at 96 dpi scale is about 2.646, so a pattern of 20 and 3 becomes 53 and
                // 8, totalling 61.
                float scale = (float)(graphics.DpiX / 25.399999618530273 * 0.699999988079071);
                float[] dashes = new float[pattern.Length];
                for (int i = 0; i < dashes.Length; i++)
                {
                    int length = (int)((double)pattern[i] * (double)scale + 0.5);
                    // Any entry that would round to zero becomes 1, so every dash and gap stays
                    // visible.
                    dashes[i] = (length > 0) ? length : 1;
                    total = (float)((double)dashes[i] + (double)total);
                }
                // Above 45 the pattern is compressed; the 61 from the example takes this branch.
                if (total > 45f)
                {
                    float first = dashes[0];
                    // A long first dash with at least three entries keeps the rest short and
                    // resets the first dash separately; otherwise everything is scaled evenly.
                    if ((total * 0.5 <= first) && (dashes.Length > 2))
                    {
                        double rest = (double)total - (double)first;
                        // When the rest exceeds 25 it is first scaled down to about 25 in total.
                        if (rest > 25.0)
                        {
                            scale = (float)(25.0 / rest);
                            total = 0f;
                            for (int i = 0; i < dashes.Length; i++)
                            {
                                int length = (int)((double)dashes[i] * (double)scale + 0.5);
                                dashes[i] = (length > 0) ? length : 1;
                                total = (float)((double)dashes[i] + (double)total);
                            }
                        }
                        // The first dash becomes half of what 45 leaves after the rest. Example:
                        // dashes 40, 4, 4, 4 total 52; the rest is 12, so the first dash becomes
                        // (45 − 12) / 2 = 16.5.
                        dashes[0] = (float)((45.0 - ((double)total - (double)dashes[0])) * 0.5);
                    }
                    else
                    {
                        // Even scaling: 53 and 8 from the example times 45/61 become 39 and 6.
                        scale = (float)(45.0 / total);
                        for (int i = 0; i < dashes.Length; i++)
                        {
                            int length = (int)((double)dashes[i] * (double)scale + 0.5);
                            dashes[i] = (length > 0) ? length : 1;
                        }
                    }
                }
                // Dash lengths here are in multiples of the pen width, as GDI+ DashPattern defines
                // them.
                drawPen.DashPattern = dashes;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reads the top side from the first cell when its top is an outer edge. On row 0 it takes
        /// the cell's own top line. Otherwise only an unselected cell above qualifies: a joint's
        /// main cell compares its whole joined top edge, and a plain cell takes its own top or,
        /// when that is null, the bottom of the cell above. Any other cell leaves the flag as it
        /// was.
        /// </summary>
        private void SetFirstBordersTop(ChartCell cell, ref bool bordersTopNon)
        {
            int rowIndex = cell.RowIndex;
            int columnIndex = cell.ColumnIndex;
            // Row 0 has no neighbour, so GetBorder of the cell alone decides.
            if (rowIndex == 0)
            {
                this.bordersTop = cell.GetBorder(ChartBorderType.Top);
                this.bordersTopFlg = (this.bordersTop != null) ? 1 : 0;
            }
            else if ((rowIndex > 0) && (this.chartform.get_Cells(rowIndex - 1, columnIndex).Selecting == false))
            {
                // A joint spans several columns, each of which may have its own line on that edge.
                if (cell.IsJointMainCell())
                {
                    bool isDifferent = false;
                    this.bordersTop = this.GetJoinedCellBorderTop(cell, ref isDifferent);
                    if (isDifferent)
                    {
                        this.bordersTopFlg = -1;
                        // The ref flag records the mix for the caller, and the return skips the
                        // 1-or-0 assignment below.
                        bordersTopNon = true;
                        return;
                    }
                }
                else
                {
                    this.bordersTop = cell.Style.get_Borders(ChartBorderType.Top);
                    if (this.bordersTop == null)
                    {
                        // An edge line may be stored on either cell; the neighbour's bottom is the
                        // fallback.
                        this.bordersTop = this.chartform.get_Cells(rowIndex - 1, columnIndex).GetBorder(ChartBorderType.Bottom);
                    }
                }
                this.bordersTopFlg = (this.bordersTop != null) ? 1 : 0;
            }
        }

        /// <summary>
        /// For a joint's main cell the bottom edge is its last row: RowCount + row − 1, so a main
        /// cell at row 3 joined over 2 rows has lastRow 4. On the last chart row that row's bottom
        /// is read; above an unselected row the joined edge is compared. A plain cell on the last
        /// row or above an unselected row takes its own bottom or the top of the cell below.
        /// </summary>
        private void SetFirstBordersBottom(ChartCell cell, ref bool bordersBottomNon)
        {
            int rowIndex = cell.RowIndex;
            int columnIndex = cell.ColumnIndex;
            // Any cell that does not qualify leaves the flag at -2, so SetChartFormat tries the
            // next cell as the first again.
            if (cell.IsJointMainCell())
            {
                // The bottom is read one row above the next row, which the fallback below reads
                // from.
                int lastRow = (cell.Joint.RowCount + rowIndex) - 1;
                if (lastRow == (this.chartform.Rows.Count - 1))
                {
                    this.bordersBottom = this.chartform.get_Cells(lastRow, columnIndex).GetBorder(ChartBorderType.Bottom);
                    this.bordersBottomFlg = (this.bordersBottom != null) ? 1 : 0;
                }
                else if ((lastRow < (this.chartform.Rows.Count - 1)) && (this.chartform.get_Cells(lastRow + 1, columnIndex).Selecting == false))
                {
                    bool isDifferent = false;
                    this.bordersBottom = this.GetJoinedCellBorderBottom(cell, ref isDifferent);
                    if (isDifferent)
                    {
                        this.bordersBottomFlg = -1;
                        bordersBottomNon = true;
                    }
                    else
                    {
                        this.bordersBottomFlg = (this.bordersBottom != null) ? 1 : 0;
                    }
                }
            }
            else if ((rowIndex == (this.chartform.Rows.Count - 1)) || ((rowIndex < (this.chartform.Rows.Count - 1)) && (this.chartform.get_Cells(rowIndex + 1, columnIndex).Selecting == false)))
            {
                // The last-row case has no neighbour, so only the cell's own style counts there.
                this.bordersBottom = cell.Style.get_Borders(ChartBorderType.Bottom);
                if ((this.bordersBottom == null) && (rowIndex < (this.chartform.Rows.Count - 1)))
                {
                    int index = rowIndex + 1;
                    if (this.chartform.get_Cells(index, columnIndex).Selecting == false)
                    {
                        this.bordersBottom = this.chartform.get_Cells(index, columnIndex).GetBorder(ChartBorderType.Top);
                    }
                }
                this.bordersBottomFlg = (this.bordersBottom != null) ? 1 : 0;
            }
        }

        /// <summary>
        /// Column-wise twin of SetFirstBordersTop: column 0 reads the cell's own left line;
        /// elsewhere only an unselected left neighbour makes it an outer edge, with the neighbour's
        /// right line as fallback and a joined-edge comparison for a joint's main cell.
        /// </summary>
        private void SetFirstBordersLeft(ChartCell cell, ref bool bordersLeftNon)
        {
            int rowIndex = cell.RowIndex;
            int columnIndex = cell.ColumnIndex;
            if (columnIndex == 0)
            {
                this.bordersLeft = cell.GetBorder(ChartBorderType.Left);
                this.bordersLeftFlg = (this.bordersLeft != null) ? 1 : 0;
            }
            else if ((columnIndex > 0) && (this.chartform.get_Cells(rowIndex, columnIndex - 1).Selecting == false))
            {
                if (cell.IsJointMainCell())
                {
                    bool isDifferent = false;
                    this.bordersLeft = this.GetJoinedCellBorderLeft(cell, ref isDifferent);
                    if (isDifferent)
                    {
                        this.bordersLeftFlg = -1;
                        bordersLeftNon = true;
                        return;
                    }
                }
                else
                {
                    this.bordersLeft = cell.Style.get_Borders(ChartBorderType.Left);
                    if (this.bordersLeft == null)
                    {
                        this.bordersLeft = this.chartform.get_Cells(rowIndex, columnIndex - 1).GetBorder(ChartBorderType.Right);
                    }
                }
                this.bordersLeftFlg = (this.bordersLeft != null) ? 1 : 0;
            }
        }

        /// <summary>
        /// Column-wise twin of SetFirstBordersBottom: a joint's main cell uses its last column,
        /// ColumnCount + column − 1; a plain cell in the last column or left of an unselected cell
        /// takes its own right or the left line of the cell beyond. Non-qualifying cells leave the
        /// flag at -2.
        /// </summary>
        private void SetFirstBordersRight(ChartCell cell, ref bool bordersRightNon)
        {
            int rowIndex = cell.RowIndex;
            int columnIndex = cell.ColumnIndex;
            if (cell.IsJointMainCell())
            {
                int lastColumn = (cell.Joint.ColumnCount + columnIndex) - 1;
                if (lastColumn == (this.chartform.Columns.Count - 1))
                {
                    this.bordersRight = this.chartform.get_Cells(rowIndex, lastColumn).GetBorder(ChartBorderType.Right);
                    this.bordersRightFlg = (this.bordersRight != null) ? 1 : 0;
                }
                else if ((lastColumn < (this.chartform.Columns.Count - 1)) && (this.chartform.get_Cells(rowIndex, lastColumn + 1).Selecting == false))
                {
                    bool isDifferent = false;
                    this.bordersRight = this.GetJoinedCellBorderRight(cell, ref isDifferent);
                    if (isDifferent)
                    {
                        this.bordersRightFlg = -1;
                        bordersRightNon = true;
                    }
                    else
                    {
                        this.bordersRightFlg = (this.bordersRight != null) ? 1 : 0;
                    }
                }
            }
            else if ((columnIndex == (this.chartform.Columns.Count - 1)) || ((columnIndex < (this.chartform.Columns.Count - 1)) && (this.chartform.get_Cells(rowIndex, columnIndex + 1).Selecting == false)))
            {
                this.bordersRight = cell.Style.get_Borders(ChartBorderType.Right);
                if ((this.bordersRight == null) && (columnIndex < (this.chartform.Columns.Count - 1)))
                {
                    int index = columnIndex + 1;
                    if (this.chartform.get_Cells(rowIndex, index).Selecting == false)
                    {
                        this.bordersRight = this.chartform.get_Cells(rowIndex, index).GetBorder(ChartBorderType.Left);
                    }
                }
                this.bordersRightFlg = (this.bordersRight != null) ? 1 : 0;
            }
        }

        /// <summary>
        /// Applies only when the cell above is selected and this cell is visible, so the edge lies
        /// inside the selection. The first such cell enables the inner-horizontal and inside-preset
        /// buttons and reads the shared edge: the joined top edge for a joint's main cell, else its
        /// own top or the bottom of the cell above. Until a cell qualifies the flag stays -2.
        /// </summary>
        private void SetFirstBordersMiddleH(ChartCell cell, ref bool bordersMiddleHNon)
        {
            int rowIndex = cell.RowIndex;
            int columnIndex = cell.ColumnIndex;
            // The hidden test re-fetches the same cell from the chart.
            if ((rowIndex > 0) && this.chartform.get_Cells(rowIndex - 1, columnIndex).Selecting && (this.chartform.get_Cells(rowIndex, columnIndex).IsHide() == false))
            {
                this.buttonMiddleH.Enabled = true;
                this.buttonLineInside.Enabled = true;
                if (cell.IsJointMainCell())
                {
                    bool isDifferent = false;
                    this.bordersMiddleH = this.GetJoinedCellBorderTop(cell, ref isDifferent);
                    if (isDifferent)
                    {
                        this.bordersMiddleHFlg = -1;
                        bordersMiddleHNon = true;
                        return;
                    }
                }
                else
                {
                    this.bordersMiddleH = cell.Style.get_Borders(ChartBorderType.Top);
                    if (this.bordersMiddleH == null)
                    {
                        this.bordersMiddleH = this.chartform.get_Cells(rowIndex - 1, columnIndex).GetBorder(ChartBorderType.Bottom);
                    }
                }
                this.bordersMiddleHFlg = (this.bordersMiddleH != null) ? 1 : 0;
            }
        }

        /// <summary>
        /// Column-wise twin of SetFirstBordersMiddleH for the edge against a selected left
        /// neighbour; the first qualifying cell enables the inner-vertical and inside-preset
        /// buttons.
        /// </summary>
        private void SetFirstBordersMiddleV(ChartCell cell, ref bool bordersMiddleVNon)
        {
            int rowIndex = cell.RowIndex;
            int columnIndex = cell.ColumnIndex;
            if ((columnIndex > 0) && this.chartform.get_Cells(rowIndex, columnIndex - 1).Selecting && (this.chartform.get_Cells(rowIndex, columnIndex).IsHide() == false))
            {
                this.buttonMiddleV.Enabled = true;
                this.buttonLineInside.Enabled = true;
                if (cell.IsJointMainCell())
                {
                    bool isDifferent = false;
                    this.bordersMiddleV = this.GetJoinedCellBorderLeft(cell, ref isDifferent);
                    if (isDifferent)
                    {
                        this.bordersMiddleVFlg = -1;
                        bordersMiddleVNon = true;
                        return;
                    }
                }
                else
                {
                    this.bordersMiddleV = cell.Style.get_Borders(ChartBorderType.Left);
                    if (this.bordersMiddleV == null)
                    {
                        this.bordersMiddleV = this.chartform.get_Cells(rowIndex, columnIndex - 1).GetBorder(ChartBorderType.Right);
                    }
                }
                this.bordersMiddleVFlg = (this.bordersMiddleV != null) ? 1 : 0;
            }
        }

        /// <summary>
        /// For a later cell with an outer top edge, reads the edge as SetFirstBordersTop does and
        /// marks the side mixed when it differs from the stored line, null against a line included.
        /// The stored line is filled from the first non-null value. Example: stored null with flag
        /// 0 and this cell has a line: the flag becomes -1 and bordersTop takes this cell's line.
        /// </summary>
        private void SetNextBordersTop(ChartCell cell, ref bool bordersTopNon)
        {
            int rowIndex = cell.RowIndex;
            int columnIndex = cell.ColumnIndex;
            // Cells whose top lies inside the selection are ignored for the outer top side.
            if ((rowIndex == 0) || ((rowIndex > 0) && (this.chartform.get_Cells(rowIndex - 1, columnIndex).Selecting == false)))
            {
                ChartLineStyle style;
                bool isDifferent = false;
                // A joint's main cell on row 0 reads its own top, since GetJoinedCellBorderTop
                // needs a row above.
                if (cell.IsJointMainCell())
                {
                    if (rowIndex == 0)
                    {
                        style = cell.GetBorder(ChartBorderType.Top);
                    }
                    else
                    {
                        style = this.GetJoinedCellBorderTop(cell, ref isDifferent);
                    }
                }
                else
                {
                    style = cell.Style.get_Borders(ChartBorderType.Top);
                    if (((style == null) && (rowIndex > 0)) && (this.chartform.get_Cells(rowIndex - 1, columnIndex).Selecting == false))
                    {
                        style = this.chartform.get_Cells(rowIndex - 1, columnIndex).GetBorder(ChartBorderType.Bottom);
                    }
                }
                // Nothing ever sets the flag back to 1, so one difference keeps the side mixed.
                if ((isDifferent == true) || ((this.bordersTop != null) && (this.bordersTop.Equals(style) == false)) || ((this.bordersTop == null) && (style != null)))
                {
                    this.bordersTopFlg = -1;
                    bordersTopNon = true;
                }
                // Keeps the first non-null line so the preview and the pending line still have
                // something to show for a mixed side.
                if (this.bordersTop == null)
                {
                    this.bordersTop = style;
                }
            }
        }

        /// <summary>
        /// Compares the bottom edge of a later cell with the stored one in the same way; a joint's
        /// main cell uses its last row and a plain cell its own row.
        /// </summary>
        private void SetNextBordersBottom(ChartCell cell, ref bool bordersBottomNon)
        {
            int rowIndex = cell.RowIndex;
            int columnIndex = cell.ColumnIndex;
            // A joint's edge lies on its last row, not on the main cell's row.
            if (cell.IsJointMainCell())
            {
                int index = (cell.Joint.RowCount + rowIndex) - 1;
                bool isDifferent = false;
                ChartLineStyle style;
                if (index == (this.chartform.Rows.Count - 1))
                {
                    style = this.chartform.get_Cells(index, columnIndex).GetBorder(ChartBorderType.Bottom);
                }
                else
                {
                    // A selected row below the joint puts its bottom inside the selection, which
                    // belongs to the inner side.
                    if (((index >= (this.chartform.Rows.Count - 1)) || (this.chartform.get_Cells(index + 1, columnIndex).Selecting != false)))
                    {
                        return;
                    }
                    style = this.GetJoinedCellBorderBottom(cell, ref isDifferent);
                }
                // Example: stored line L and a joint whose bottom columns read L and null:
                // isDifferent is already true, so the flag becomes -1.
                if (isDifferent == true || ((this.bordersBottom != null) && (this.bordersBottom.Equals(style) == false)) || ((this.bordersBottom == null) && (style != null)))
                {
                    this.bordersBottomFlg = -1;
                    bordersBottomNon = true;
                }
                if (this.bordersBottom == null)
                {
                    this.bordersBottom = style;
                }
            }
            else if (((rowIndex == (this.chartform.Rows.Count - 1)) || ((rowIndex < (this.chartform.Rows.Count - 1)) && (this.chartform.get_Cells(rowIndex + 1, columnIndex).Selecting == false))))
            {
                // A plain cell falls back to the top of the unselected cell below when its own
                // bottom is null.
                ChartLineStyle cellStyle = cell.Style.get_Borders(ChartBorderType.Bottom);
                if (((cellStyle == null) && (rowIndex < (this.chartform.Rows.Count - 1))) && (this.chartform.get_Cells(rowIndex + 1, columnIndex).Selecting == false))
                {
                    cellStyle = this.chartform.get_Cells(rowIndex + 1, columnIndex).GetBorder(ChartBorderType.Top);
                }
                if (((this.bordersBottom != null) && (this.bordersBottom.Equals(cellStyle) == false)) || ((this.bordersBottom == null) && (cellStyle != null)))
                {
                    this.bordersBottomFlg = -1;
                    bordersBottomNon = true;
                }
                if (this.bordersBottom == null)
                {
                    this.bordersBottom = cellStyle;
                }
            }
        }

        /// <summary>
        /// Column-wise twin of SetNextBordersTop: compares a later cell's outer left edge, reading
        /// a joint's main cell in column 0 from its own left line.
        /// </summary>
        private void SetNextBordersLeft(ChartCell cell, ref bool bordersLeftNon)
        {
            int rowIndex = cell.RowIndex;
            int columnIndex = cell.ColumnIndex;
            if ((columnIndex == 0) || ((columnIndex > 0) && (this.chartform.get_Cells(rowIndex, columnIndex - 1).Selecting == false)))
            {
                ChartLineStyle style;
                bool isDifferent = false;
                if (cell.IsJointMainCell())
                {
                    if (columnIndex == 0)
                    {
                        style = cell.GetBorder(ChartBorderType.Left);
                    }
                    else
                    {
                        style = this.GetJoinedCellBorderLeft(cell, ref isDifferent);
                    }
                }
                else
                {
                    style = cell.Style.get_Borders(ChartBorderType.Left);
                    if (((style == null) && (columnIndex > 0)) && (this.chartform.get_Cells(rowIndex, columnIndex - 1).Selecting == false))
                    {
                        style = this.chartform.get_Cells(rowIndex, columnIndex - 1).GetBorder(ChartBorderType.Right);
                    }
                }
                if ((isDifferent == true) || ((this.bordersLeft != null) && (this.bordersLeft.Equals(style) == false)) || ((this.bordersLeft == null) && (style != null)))
                {
                    this.bordersLeftFlg = -1;
                    bordersLeftNon = true;
                }
                if (this.bordersLeft == null)
                {
                    this.bordersLeft = style;
                }
            }
        }

        /// <summary>
        /// Column-wise twin of SetNextBordersBottom: a joint's main cell uses its last column, and
        /// a selected column beyond the joint returns early.
        /// </summary>
        private void SetNextBordersRight(ChartCell cell, ref bool bordersRightNon)
        {
            int rowIndex = cell.RowIndex;
            int columnIndex = cell.ColumnIndex;
            if (cell.IsJointMainCell())
            {
                int index = (cell.Joint.ColumnCount + columnIndex) - 1;
                bool isDifferent = false;
                ChartLineStyle style;
                if (index == (this.chartform.Columns.Count - 1))
                {
                    style = this.chartform.get_Cells(rowIndex, index).GetBorder(ChartBorderType.Right);
                }
                else
                {
                    if (((index >= (this.chartform.Columns.Count - 1)) || (this.chartform.get_Cells(rowIndex, index + 1).Selecting != false)))
                    {
                        return;
                    }
                    style = this.GetJoinedCellBorderRight(cell, ref isDifferent);
                }
                if (isDifferent == true || ((this.bordersRight != null) && (this.bordersRight.Equals(style) == false)) || ((this.bordersRight == null) && (style != null)))
                {
                    this.bordersRightFlg = -1;
                    bordersRightNon = true;
                }
                if (this.bordersRight == null)
                {
                    this.bordersRight = style;
                }
            }
            else if (((columnIndex == (this.chartform.Columns.Count - 1)) || ((columnIndex < (this.chartform.Columns.Count - 1)) && (this.chartform.get_Cells(rowIndex, columnIndex + 1).Selecting == false))))
            {
                ChartLineStyle cellStyle = cell.Style.get_Borders(ChartBorderType.Right);
                if (((cellStyle == null) && (columnIndex < (this.chartform.Columns.Count - 1))) && (this.chartform.get_Cells(rowIndex, columnIndex + 1).Selecting == false))
                {
                    cellStyle = this.chartform.get_Cells(rowIndex, columnIndex + 1).GetBorder(ChartBorderType.Left);
                }
                if (((this.bordersRight != null) && (this.bordersRight.Equals(cellStyle) == false)) || ((this.bordersRight == null) && (cellStyle != null)))
                {
                    this.bordersRightFlg = -1;
                    bordersRightNon = true;
                }
                if (this.bordersRight == null)
                {
                    this.bordersRight = cellStyle;
                }
            }
        }

        /// <summary>
        /// Compares this cell's inner top edge with the stored inner line, and only while the side
        /// is not already mixed; the edge is the joined top for a joint's main cell, else its own
        /// top or the bottom of the cell above.
        /// </summary>
        private void SetNextBordersMiddleH(ChartCell cell, ref bool bordersMiddleHNon)
        {
            int rowIndex = cell.RowIndex;
            int columnIndex = cell.ColumnIndex;
            // Same qualifying test as SetFirstBordersMiddleH, plus the early stop once
            // bordersMiddleHNon is set.
            if (((bordersMiddleHNon == false) && (rowIndex > 0)) && (this.chartform.get_Cells(rowIndex - 1, columnIndex).Selecting && (this.chartform.get_Cells(rowIndex, columnIndex).IsHide() == false)))
            {
                ChartLineStyle style;
                bool isDifferent = false;
                if (cell.IsJointMainCell())
                {
                    style = this.GetJoinedCellBorderTop(cell, ref isDifferent);
                }
                else
                {
                    style = cell.Style.get_Borders(ChartBorderType.Top);
                    if (style == null)
                    {
                        style = this.chartform.get_Cells(rowIndex - 1, columnIndex).GetBorder(ChartBorderType.Bottom);
                    }
                }
                if ((((isDifferent == true) || ((this.bordersMiddleH != null) && (this.bordersMiddleH.Equals(style) == false))) || ((this.bordersMiddleH == null) && (style != null))))
                {
                    this.bordersMiddleHFlg = -1;
                    bordersMiddleHNon = true;
                }
                if (this.bordersMiddleH == null)
                {
                    this.bordersMiddleH = style;
                }
            }
        }

        /// <summary>
        /// Column-wise twin of SetNextBordersMiddleH for inner vertical edges, reading the joined
        /// left edge or the cell's left or its left neighbour's right.
        /// </summary>
        private void SetNextBordersMiddleV(ChartCell cell, ref bool bordersMiddleVNon)
        {
            int rowIndex = cell.RowIndex;
            int columnIndex = cell.ColumnIndex;
            if (((bordersMiddleVNon == false) && (columnIndex > 0)) && (this.chartform.get_Cells(rowIndex, columnIndex - 1).Selecting && (this.chartform.get_Cells(rowIndex, columnIndex).IsHide() == false)))
            {
                ChartLineStyle style;
                bool isDifferent = false;
                if (cell.IsJointMainCell())
                {
                     style = this.GetJoinedCellBorderLeft(cell, ref isDifferent);
                }
                else
                {
                    style = cell.Style.get_Borders(ChartBorderType.Left);
                    if (style == null)
                    {
                        style = this.chartform.get_Cells(rowIndex, columnIndex - 1).GetBorder(ChartBorderType.Right);
                    }
                }
                if ((((isDifferent == true) || ((this.bordersMiddleV != null) && (this.bordersMiddleV.Equals(style) == false))) || ((this.bordersMiddleV == null) && (style != null))))
                {
                    this.bordersMiddleVFlg = -1;
                    bordersMiddleVNon = true;
                }
                if (this.bordersMiddleV == null)
                {
                    this.bordersMiddleV = style;
                }
            }
        }

        /// <summary>
        /// Walks the top edge across a joint's columns, taking each cell's top or, if null, the
        /// bottom of the cell above. It returns the first column's line when all agree; at the
        /// first mismatch it sets isDifferent and returns whichever of the two lines is non-null,
        /// preferring the first. The joint must not start on row 0, since the row above is read.
        /// </summary>
        private ChartLineStyle GetJoinedCellBorderTop(ChartCell cell, ref bool isDifferent)
        {
            isDifferent = false;
            ChartLineStyle border = null;
            ChartLineStyle firstBorder = null;
            int rowIndex = cell.RowIndex;
            int columnIndex = cell.ColumnIndex;
            for (int n = 0; n < cell.Joint.ColumnCount; n++)
            {
                // Column n is counted from the main cell's column, so the whole joint width is
                // covered.
                border = this.chartform.get_Cells(rowIndex, n + columnIndex).GetBorder(ChartBorderType.Top);
                if (border == null)
                {
                    // A line may be stored on either side of the edge; the upper cell's bottom is
                    // the fallback.
                    border = this.chartform.get_Cells(rowIndex - 1, n + columnIndex).GetBorder(ChartBorderType.Bottom);
                }
                if (n == 0)
                {
                    firstBorder = border;
                }
                else if (((firstBorder != null) && (firstBorder.Equals(border) == false)) || ((firstBorder == null) && (border != null)))
                {
                    // Example: a joint three columns wide whose tops read L, L and null matches
                    // for two columns, then mismatches at the third, sets isDifferent and returns
                    // L.
                    isDifferent = true;
                    GC.KeepAlive(this);
                    return (firstBorder != null) ? firstBorder : border;
                }
            }
            // Returns null when every column has no line.
            return (firstBorder);
        }

        /// <summary>
        /// Bottom twin of GetJoinedCellBorderTop along the joint's last row; it reads the row below
        /// that, so callers use it only when the joint ends above the last chart row.
        /// </summary>
        private ChartLineStyle GetJoinedCellBorderBottom(ChartCell cell, ref bool isDifferent)
        {
            isDifferent = false;
            ChartLineStyle border = null;
            ChartLineStyle firstBorder = null;
            int rowIndex = cell.RowIndex;
            int columnIndex = cell.ColumnIndex;
            int lastRow = (cell.Joint.RowCount + rowIndex) - 1;
            for (int n = 0; n < cell.Joint.ColumnCount; n++)
            {
                border = this.chartform.get_Cells(lastRow, n + columnIndex).GetBorder(ChartBorderType.Bottom);
                if (border == null)
                {
                    // The lower cell's top is the fallback for an empty bottom line.
                    border = this.chartform.get_Cells(lastRow + 1, n + columnIndex).GetBorder(ChartBorderType.Top);
                }
                if (n == 0)
                {
                    firstBorder = border;
                }
                else if (((firstBorder != null) && (firstBorder.Equals(border) == false)) || ((firstBorder == null) && (border != null)))
                {
                    isDifferent = true;
                    GC.KeepAlive(this);
                    return (firstBorder != null) ? firstBorder : border;
                }
            }
            return (firstBorder);
        }

        /// <summary>
        /// Left twin of GetJoinedCellBorderTop down the joint's rows; the main cell must not be in
        /// column 0, since the column to its left is read.
        /// </summary>
        private ChartLineStyle GetJoinedCellBorderLeft(ChartCell cell, ref bool isDifferent)
        {
            isDifferent = false;
            ChartLineStyle border = null;
            ChartLineStyle firstBorder = null;
            int rowIndex = cell.RowIndex;
            int columnIndex = cell.ColumnIndex;
            for (int n = 0; n < cell.Joint.RowCount; n++)
            {
                border = this.chartform.get_Cells(n + rowIndex, columnIndex).GetBorder(ChartBorderType.Left);
                if (border == null)
                {
                    border = this.chartform.get_Cells(n + rowIndex, columnIndex - 1).GetBorder(ChartBorderType.Right);
                }
                if (n == 0)
                {
                    firstBorder = border;
                }
                else if (((firstBorder != null) && (firstBorder.Equals(border) == false)) || ((firstBorder == null) && (border != null)))
                {
                    isDifferent = true;
                    GC.KeepAlive(this);
                    return (firstBorder != null) ? firstBorder : border;
                }
            }
            return (firstBorder);
        }

        /// <summary>
        /// Right twin down the joint's rows at its last column; callers use it only when the joint
        /// ends before the last chart column, since the column beyond is read.
        /// </summary>
        private ChartLineStyle GetJoinedCellBorderRight(ChartCell cell, ref bool isDifferent)
        {
            isDifferent = false;
            ChartLineStyle border = null;
            ChartLineStyle firstBorder = null;
            int rowIndex = cell.RowIndex;
            int columnIndex = cell.ColumnIndex;
            int lastColumn = (cell.Joint.ColumnCount + columnIndex) - 1;
            for (int n = 0; n < cell.Joint.RowCount; n++)
            {
                border = this.chartform.get_Cells(n + rowIndex, lastColumn).GetBorder(ChartBorderType.Right);
                if (border == null)
                {
                    border = this.chartform.get_Cells(n + rowIndex, lastColumn + 1).GetBorder(ChartBorderType.Left);
                }
                if (n == 0)
                {
                    firstBorder = border;
                }
                else if (((firstBorder != null) && (firstBorder.Equals(border) == false)) || ((firstBorder == null) && (border != null)))
                {
                    isDifferent = true;
                    GC.KeepAlive(this);
                    return (firstBorder != null) ? firstBorder : border;
                }
            }
            return (firstBorder);
        }

        /// <summary>
        /// Writes the pending top line for one selected cell so that only one of the two cells
        /// sharing the edge holds a line. On row 0 the cell's top is set. Otherwise it acts only
        /// when the cell above is unselected; a selected cell above means an inner edge, left to
        /// EditBordersMiddleH.
        /// </summary>
        private void EditBordersTop(int i, int j)
        {
            // The row-0 cell gets its top set whether or not it is hidden.
            if (i == 0)
            {
                ChartLineStyle style = this.bordersToptmp;
                this.chartform.get_Cells(0, j).SetBorder(ChartBorderType.Top, style);
            }
            else
            {
                int index = i - 1;
                // Example: (3,2) selected and plain with (2,2) unselected and plain: (3,2) gets
                // the pending line as its top and (2,2) loses its bottom.
                if (this.chartform.get_Cells(index, j).Selecting == false)
                {
                    // A plain visible cell owns the edge itself, so its neighbour's copy is
                    // cleared.
                    if ((this.chartform.get_Cells(i, j).IsJointMainCell() == false) && (this.chartform.get_Cells(i, j).IsHide() == false))
                    {
                        ChartLineStyle style = this.bordersToptmp;
                        this.chartform.get_Cells(i, j).SetBorder(ChartBorderType.Top, style);
                        if ((this.chartform.get_Cells(index, j).IsJointMainCell() == false) && (this.chartform.get_Cells(index, j).IsHide() == false))
                        {
                            // A plain neighbour loses its own bottom line.
                            this.chartform.get_Cells(index, j).SetBorder(ChartBorderType.Bottom, null);
                        }
                        else
                        {
                            // A joined or hidden neighbour has its bottom cleared on its joint's
                            // main cell instead.
                            ChartCellAddress neighborAddress = this.chartform.get_Cells(index, j).Joint.Address;
                            this.chartform.get_Cells(neighborAddress).SetBorder(ChartBorderType.Bottom, null);
                        }
                    }
                    else if ((this.chartform.get_Cells(index, j).IsJointMainCell() == false) && (this.chartform.get_Cells(index, j).IsHide() == false))
                    {
                        // A joined or hidden cell above a plain neighbour hands the line to the
                        // neighbour's bottom and clears the top on both this cell and its joint's
                        // main cell.
                        ChartCellAddress cellAddress = this.chartform.get_Cells(i, j).Joint.Address;
                        this.chartform.get_Cells(cellAddress).SetBorder(ChartBorderType.Top, null);
                        this.chartform.get_Cells(i, j).SetBorder(ChartBorderType.Top, null);
                        ChartLineStyle style = this.bordersToptmp;
                        this.chartform.get_Cells(index, j).SetBorder(ChartBorderType.Bottom, style);
                    }
                    else
                    {
                        // When both cells are in joints, this joint's main cell takes the top and
                        // the neighbouring joint's main cell loses its bottom.
                        ChartCellAddress cellAddress = this.chartform.get_Cells(i, j).Joint.Address;
                        ChartCellAddress neighborAddress = this.chartform.get_Cells(index, j).Joint.Address;
                        ChartLineStyle style = this.bordersToptmp;
                        this.chartform.get_Cells(cellAddress).SetBorder(ChartBorderType.Top, style);
                        this.chartform.get_Cells(neighborAddress).SetBorder(ChartBorderType.Bottom, null);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Bottom twin of EditBordersTop. On the last chart row a hidden cell also writes the line
        /// to its joint's main cell, and the cell itself gets the line either way; elsewhere it
        /// acts only when the row below is unselected, using the same three cases.
        /// </summary>
        private void EditBordersBottom(int i, int j)
        {
            if (i == (this.chartform.Rows.Count - 1))
            {
                // A joint reaching the last row has its bottom stored on its main cell too.
                if (this.chartform.get_Cells(i, j).IsHide())
                {
                    ChartCellAddress jointAddress = this.chartform.get_Cells(i, j).Joint.Address;
                    ChartLineStyle jointStyle = this.bordersBottomtmp;
                    this.chartform.get_Cells(jointAddress.RowIndex, jointAddress.ColumnIndex).SetBorder(ChartBorderType.Bottom, jointStyle);
                }
                ChartLineStyle style = this.bordersBottomtmp;
                this.chartform.get_Cells(i, j).SetBorder(ChartBorderType.Bottom, style);
            }
            else
            {
                int index = i + 1;
                // A selected row below means an inner edge, handled by EditBordersMiddleH for that
                // row.
                if (this.chartform.get_Cells(index, j).Selecting == false)
                {
                    if ((this.chartform.get_Cells(i, j).IsJointMainCell() == false) && (this.chartform.get_Cells(i, j).IsHide() == false))
                    {
                        ChartLineStyle style = this.bordersBottomtmp;
                        this.chartform.get_Cells(i, j).SetBorder(ChartBorderType.Bottom, style);
                        if ((this.chartform.get_Cells(index, j).IsJointMainCell() == false) && (this.chartform.get_Cells(index, j).IsHide() == false))
                        {
                            this.chartform.get_Cells(index, j).SetBorder(ChartBorderType.Top, null);
                        }
                        else
                        {
                            ChartCellAddress neighborAddress = this.chartform.get_Cells(index, j).Joint.Address;
                            this.chartform.get_Cells(neighborAddress).SetBorder(ChartBorderType.Top, null);
                        }
                    }
                    else if ((this.chartform.get_Cells(index, j).IsJointMainCell() == false) && (this.chartform.get_Cells(index, j).IsHide() == false))
                    {
                        ChartCellAddress cellAddress = this.chartform.get_Cells(i, j).Joint.Address;
                        this.chartform.get_Cells(cellAddress).SetBorder(ChartBorderType.Bottom, null);
                        this.chartform.get_Cells(i, j).SetBorder(ChartBorderType.Bottom, null);
                        ChartLineStyle style = this.bordersBottomtmp;
                        this.chartform.get_Cells(index, j).SetBorder(ChartBorderType.Top, style);
                    }
                    else
                    {
                        ChartCellAddress cellAddress = this.chartform.get_Cells(i, j).Joint.Address;
                        ChartCellAddress neighborAddress = this.chartform.get_Cells(index, j).Joint.Address;
                        ChartLineStyle style = this.bordersBottomtmp;
                        this.chartform.get_Cells(cellAddress).SetBorder(ChartBorderType.Bottom, style);
                        this.chartform.get_Cells(neighborAddress).SetBorder(ChartBorderType.Top, null);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Left twin of EditBordersTop: column 0 sets the cell's left, and elsewhere an unselected
        /// left neighbour triggers the same three plain-or-joined cases with right lines on the
        /// neighbour side.
        /// </summary>
        private void EditBordersLeft(int i, int j)
        {
            if (j == 0)
            {
                ChartLineStyle style = this.bordersLefttmp;
                this.chartform.get_Cells(i, 0).SetBorder(ChartBorderType.Left, style);
            }
            else
            {
                int index = j - 1;
                if (this.chartform.get_Cells(i, index).Selecting == false)
                {
                    if ((this.chartform.get_Cells(i, j).IsJointMainCell() == false) && (this.chartform.get_Cells(i, j).IsHide() == false))
                    {
                        ChartLineStyle style = this.bordersLefttmp;
                        this.chartform.get_Cells(i, j).SetBorder(ChartBorderType.Left, style);
                        if ((this.chartform.get_Cells(i, index).IsJointMainCell() == false) && (this.chartform.get_Cells(i, index).IsHide() == false))
                        {
                            this.chartform.get_Cells(i, index).SetBorder(ChartBorderType.Right, null);
                        }
                        else
                        {
                            ChartCellAddress neighborAddress = this.chartform.get_Cells(i, index).Joint.Address;
                            this.chartform.get_Cells(neighborAddress).SetBorder(ChartBorderType.Right, null);
                        }
                    }
                    else if ((this.chartform.get_Cells(i, index).IsJointMainCell() == false) && (this.chartform.get_Cells(i, index).IsHide() == false))
                    {
                        ChartCellAddress cellAddress = this.chartform.get_Cells(i, j).Joint.Address;
                        this.chartform.get_Cells(cellAddress).SetBorder(ChartBorderType.Left, null);
                        this.chartform.get_Cells(i, j).SetBorder(ChartBorderType.Left, null);
                        ChartLineStyle style = this.bordersLefttmp;
                        this.chartform.get_Cells(i, index).SetBorder(ChartBorderType.Right, style);
                    }
                    else
                    {
                        ChartCellAddress cellAddress = this.chartform.get_Cells(i, j).Joint.Address;
                        ChartCellAddress neighborAddress = this.chartform.get_Cells(i, index).Joint.Address;
                        ChartLineStyle style = this.bordersLefttmp;
                        this.chartform.get_Cells(cellAddress).SetBorder(ChartBorderType.Left, style);
                        this.chartform.get_Cells(neighborAddress).SetBorder(ChartBorderType.Right, null);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Right twin of EditBordersBottom: in the last chart column a hidden cell also writes its
        /// joint's main cell, and elsewhere an unselected right neighbour triggers the same three
        /// cases with left lines on the neighbour side.
        /// </summary>
        private void EditBordersRight(int i, int j)
        {
            if (j == (this.chartform.Columns.Count - 1))
            {
                if (this.chartform.get_Cells(i, j).IsHide())
                {
                    ChartCellAddress jointAddress = this.chartform.get_Cells(i, j).Joint.Address;
                    ChartLineStyle jointStyle = this.bordersRighttmp;
                    this.chartform.get_Cells(jointAddress.RowIndex, jointAddress.ColumnIndex).SetBorder(ChartBorderType.Right, jointStyle);
                }
                ChartLineStyle style = this.bordersRighttmp;
                this.chartform.get_Cells(i, j).SetBorder(ChartBorderType.Right, style);
            }
            else
            {
                int index = j + 1;
                if (this.chartform.get_Cells(i, index).Selecting == false)
                {
                    if ((this.chartform.get_Cells(i, j).IsJointMainCell() == false) && (this.chartform.get_Cells(i, j).IsHide() == false))
                    {
                        ChartLineStyle style = this.bordersRighttmp;
                        this.chartform.get_Cells(i, j).SetBorder(ChartBorderType.Right, style);
                        if ((this.chartform.get_Cells(i, index).IsJointMainCell() == false) && (this.chartform.get_Cells(i, index).IsHide() == false))
                        {
                            this.chartform.get_Cells(i, index).SetBorder(ChartBorderType.Left, null);
                        }
                        else
                        {
                            ChartCellAddress neighborAddress = this.chartform.get_Cells(i, index).Joint.Address;
                            this.chartform.get_Cells(neighborAddress).SetBorder(ChartBorderType.Left, null);
                        }
                    }
                    else if ((this.chartform.get_Cells(i, index).IsJointMainCell() == false) && (this.chartform.get_Cells(i, index).IsHide() == false))
                    {
                        ChartCellAddress cellAddress = this.chartform.get_Cells(i, j).Joint.Address;
                        this.chartform.get_Cells(cellAddress).SetBorder(ChartBorderType.Right, null);
                        this.chartform.get_Cells(i, j).SetBorder(ChartBorderType.Right, null);
                        ChartLineStyle style = this.bordersRighttmp;
                        this.chartform.get_Cells(i, index).SetBorder(ChartBorderType.Left, style);
                    }
                    else
                    {
                        ChartCellAddress cellAddress = this.chartform.get_Cells(i, j).Joint.Address;
                        ChartCellAddress neighborAddress = this.chartform.get_Cells(i, index).Joint.Address;
                        ChartLineStyle style = this.bordersRighttmp;
                        this.chartform.get_Cells(cellAddress).SetBorder(ChartBorderType.Right, style);
                        this.chartform.get_Cells(neighborAddress).SetBorder(ChartBorderType.Left, null);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Writes the pending inner line on the edge between rows i-1 and i, both selected as
        /// GetChartFormat guarantees. A plain visible cell takes it as its top and the cell above
        /// loses its bottom; if that cell is in a joint, the joint's main cell loses its bottom
        /// only when the joint ends at row i-1. Example: a joint starting at row 2 with RowCount 3
        /// ends at row 4, so only i = 5 clears it.
        /// </summary>
        private void EditBordersMiddleH(int i, int j)
        {
            if ((this.chartform.get_Cells(i, j).IsJointMainCell() == false) && (this.chartform.get_Cells(i, j).IsHide() == false))
            {
                ChartLineStyle style = this.bordersMiddleHtmp;
                this.chartform.get_Cells(i, j).SetBorder(ChartBorderType.Top, style);
                int index = i - 1;
                // A plain upper neighbour simply drops its bottom line.
                if ((this.chartform.get_Cells(index, j).IsJointMainCell() == false) && (this.chartform.get_Cells(index, j).IsHide() == false))
                {
                    this.chartform.get_Cells(index, j).SetBorder(ChartBorderType.Bottom, null);
                }
                else
                {
                    ChartCellJoint joint = this.chartform.get_Cells(index, j).Joint;
                    ChartCellAddress jointAddress = joint.Address;
                    // The joint's bottom is cleared only when its last row is directly above this
                    // cell, not when row i-1 lies in its middle.
                    if ((joint.RowCount + jointAddress.RowIndex) == i)
                    {
                        this.chartform.get_Cells(jointAddress).SetBorder(ChartBorderType.Bottom, null);
                    }
                }
            }
            else
            {
                ChartCellAddress cellAddress = this.chartform.get_Cells(i, j).Joint.Address;
                // A joined or hidden cell acts only when its joint starts on row i, so the edge is
                // the joint's top; rows further down lie inside the joint and get no edge.
                if (cellAddress.RowIndex == i)
                {
                    int index = i - 1;
                    if ((this.chartform.get_Cells(index, j).IsJointMainCell() == false) && (this.chartform.get_Cells(index, j).IsHide() == false))
                    {
                        this.chartform.get_Cells(i, j).SetBorder(ChartBorderType.Top, null);
                        ChartLineStyle style = this.bordersMiddleHtmp;
                        this.chartform.get_Cells(index, j).SetBorder(ChartBorderType.Bottom, style);
                    }
                    else
                    {
                        ChartLineStyle style = this.bordersMiddleHtmp;
                        this.chartform.get_Cells(cellAddress).SetBorder(ChartBorderType.Top, style);
                        ChartCellAddress neighborAddress = this.chartform.get_Cells(index, j).Joint.Address;
                        this.chartform.get_Cells(neighborAddress).SetBorder(ChartBorderType.Bottom, null);
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Column twin of EditBordersMiddleH for the edge between columns j-1 and j. When the left
        /// neighbour belongs to a joint that ends at column j-1, both that neighbour cell's right
        /// line and the joint main cell's right line are cleared.
        /// </summary>
        private void EditBordersMiddleV(int i, int j)
        {
            if ((this.chartform.get_Cells(i, j).IsJointMainCell() == false) && (this.chartform.get_Cells(i, j).IsHide() == false))
            {
                ChartLineStyle style = this.bordersMiddleVtmp;
                this.chartform.get_Cells(i, j).SetBorder(ChartBorderType.Left, style);
                if ((this.chartform.get_Cells(i, j - 1).IsJointMainCell() == false) && (this.chartform.get_Cells(i, j - 1).IsHide() == false))
                {
                    this.chartform.get_Cells(i, j - 1).SetBorder(ChartBorderType.Right, null);
                }
                else
                {
                    ChartCellJoint joint = this.chartform.get_Cells(i, j - 1).Joint;
                    ChartCellAddress jointAddress = joint.Address;
                    // The joint ends directly left of this cell only when ColumnCount plus its
                    // start column equals j.
                    if ((joint.ColumnCount + jointAddress.ColumnIndex) == j)
                    {
                        this.chartform.get_Cells(i, j - 1).SetBorder(ChartBorderType.Right, null);
                        this.chartform.get_Cells(jointAddress).SetBorder(ChartBorderType.Right, null);
                    }
                }
            }
            else
            {
                ChartCellAddress cellAddress = this.chartform.get_Cells(i, j).Joint.Address;
                // Only the joint's first column has a left edge; columns further right lie inside
                // the joint.
                if (cellAddress.ColumnIndex == j)
                {
                    int index = j - 1;
                    if ((this.chartform.get_Cells(i, index).IsJointMainCell() == false) && (this.chartform.get_Cells(i, index).IsHide() == false))
                    {
                        this.chartform.get_Cells(i, j).SetBorder(ChartBorderType.Left, null);
                        ChartLineStyle style = this.bordersMiddleVtmp;
                        this.chartform.get_Cells(i, index).SetBorder(ChartBorderType.Right, style);
                    }
                    else
                    {
                        ChartLineStyle style = this.bordersMiddleVtmp;
                        this.chartform.get_Cells(cellAddress).SetBorder(ChartBorderType.Left, style);
                        ChartCellAddress neighborAddress = this.chartform.get_Cells(i, index).Joint.Address;
                        this.chartform.get_Cells(neighborAddress).SetBorder(ChartBorderType.Right, null);
                    }
                }
            }
            GC.KeepAlive(this);
        }
        #endregion
        #endregion
    }
    #endregion
}
