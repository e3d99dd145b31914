/*
 * Provides a settings panel that shows and edits drawing-display values for diffusers and
 * duct-related hatching: pen patterns, a pen color, pen widths, a center-line protrusion, and
 * hatch pitch and width for six kinds of item. The constructor fills the combo boxes from
 * application-wide color, width, pattern and value lists. ImportSettings then copies stored values
 * from LocalSettingsData into the controls, and ExportSettings writes them back under the same
 * keys. Before writing, ExportSettings compares each stored value with its control, and any
 * difference flags the status so all drawings are updated. Import and export must keep identical
 * keys and defaults, or a value read back will not match what was saved.
 */
namespace ValleLia.Entities.Facility
{
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using ValleLia.Tools;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Label = System.Windows.Forms.Label;
    using LocalSettingsData = ValleLia.Application.LocalSettingsData;

    /// <summary>
    /// Implements ILocalSettingsPanel for moving values to and from settings, and
    /// IMoveFocusByEnterKey to register which controls take part in Enter-key focus movement.
    /// </summary>
    public class OptionDiffuserPanel : UserControl, ILocalSettingsPanel, IMoveFocusByEnterKey
    {
        private ColorComboBox colorComboBox1;
        private WidthComboBox widthComboBox1;
        private PatternComboBox patternComboBox2;
        private Label label1;
        private Label label2;
        private Label label3;
        private GroupBox groupBox1;
        /// <summary>
        /// Holds the diffuser center-line protrusion in steps of 50: a position of 3 stands for
        /// 150.0 in the settings.
        /// </summary>
        private TrackBar trackBar1;
        private Label label6;
        private Label label5;
        private Label label4;
        private Label label7;
        private PatternComboBox patternComboBox3;
        private Label label8;
        private Label label9;
        private PatternComboBox patternComboBox1;
        private GroupBox groupBox2;
        private WidthComboBox widthComboBox2;
        private Label label10;
        private GroupBox groupBox3;
        private TabControl tabControl1;
        private TabPage tabPage1;
        /// <summary>
        /// The six hatch pitch boxes carry double values; their drop-down items come from the
        /// HatchingPitch value list when that list exists.
        /// </summary>
        private ComboBoxWithHeadline canvasPitchHatchComboBox;
        private ComboBoxWithHeadline t16HatchPitchComboBox;
        private ComboBoxWithHeadline silentElbowHatchPitchComboBox;
        private ComboBoxWithHeadline chamberHatchPitchComboBox;
        private ComboBoxWithHeadline connectDuctHatchPitchComboBox;
        private ComboBoxWithHeadline boxHatchPitchComboBox;
        private TabPage tabPage2;
        private Label label14;
        /// <summary>
        /// Each hatch width box sits next to its label and is filled from the application's width
        /// list.
        /// </summary>
        private WidthComboBox canvasHatchWidthComboBox;
        private Label label15;
        private WidthComboBox t16HatchWidthComboBox;
        private Label label16;
        private WidthComboBox silentElbowHatchWidthComboBox;
        private Label label13;
        private WidthComboBox chamberHatchWidthComboBox;
        private Label label12;
        private WidthComboBox connectDuctHatchWidthComboBox;
        private Label label11;
        private WidthComboBox boxHatchWidthComboBox;
        /// <summary>
        /// Checked for null in DisposeComponents before it is disposed.
        /// </summary>
        private System.ComponentModel.IContainer components;

        public OptionDiffuserPanel()
        {
            // If any setup step throws, the partly built control is disposed before the exception
            // is passed on, so its window resources are not left waiting for finalization.
            try
            {
                this.InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.Text = "图纸表示";
                this.colorComboBox1.Colors = ValleLia.Application.Colors;
                this.widthComboBox1.Widths = ValleLia.Application.Widths;
                // Each pattern box gets its own PatternsEx wrapper around the shared application
                // patterns.
                this.patternComboBox1.Patterns = new PatternsEx(ValleLia.Application.Patterns);
                this.patternComboBox2.Patterns = new PatternsEx(ValleLia.Application.Patterns);
                this.patternComboBox3.Patterns = new PatternsEx(ValleLia.Application.Patterns);
                this.widthComboBox2.Widths = ValleLia.Application.Widths;
                // When no HatchingPitch list is registered, the six pitch boxes are left with no
                // drop-down items.
                ValueList list = ValleLia.Application.ValueLists["HatchingPitch"];
                if (list != null)
                {
                    this.boxHatchPitchComboBox.Items.AddRange(list.GetValueArray());
                    this.connectDuctHatchPitchComboBox.Items.AddRange(list.GetValueArray());
                    this.chamberHatchPitchComboBox.Items.AddRange(list.GetValueArray());
                    this.silentElbowHatchPitchComboBox.Items.AddRange(list.GetValueArray());
                    this.t16HatchPitchComboBox.Items.AddRange(list.GetValueArray());
                    this.canvasPitchHatchComboBox.Items.AddRange(list.GetValueArray());
                }
                this.boxHatchWidthComboBox.Widths = ValleLia.Application.Widths;
                this.connectDuctHatchWidthComboBox.Widths = ValleLia.Application.Widths;
                this.chamberHatchWidthComboBox.Widths = ValleLia.Application.Widths;
                this.silentElbowHatchWidthComboBox.Widths = ValleLia.Application.Widths;
                this.t16HatchWidthComboBox.Widths = ValleLia.Application.Widths;
                this.canvasHatchWidthComboBox.Widths = ValleLia.Application.Widths;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// When disposing is true, the component container is released first, and base disposal
        /// runs in the finally block so it still happens if that release throws. On the finalizer
        /// path, where disposing is false, only the base is called.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(disposing);
            }
            else
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        /// <summary>
        /// Does nothing when no container was created.
        /// </summary>
        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        /// <summary>
        /// Compares first and writes second; if the writes came first, every comparison would match
        /// and AllDrawingUpdate would never be set. Each read uses the same default as
        /// ImportSettings, so a key that was never stored counts as unchanged while the control
        /// still shows that default. Doubles are compared with exact equality, so a pitch of 1.0
        /// against 1.0000001 counts as a change. This method only ever sets the status flag to true
        /// and never clears it.
        /// </summary>
        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            if (data.LocalSettings.GetInt16("StaticSettings.Facility.DuctSectionMarkPenPattern", 2) != this.patternComboBox1.PatternNo
                || data.LocalSettings.GetInt16("StaticSettings.Facility.DiffuserCenterLinePenColor", 8) != this.colorComboBox1.ColorNo
                || data.LocalSettings.GetInt16("StaticSettings.Facility.DiffuserCenterLinePenWidth", 1) != this.widthComboBox1.WidthNo
                || data.LocalSettings.GetInt16("StaticSettings.Facility.DiffuserCenterLinePenPattern", 5) != this.patternComboBox2.PatternNo
                || data.LocalSettings.GetDouble("StaticSettings.Facility.DiffuserCenterLineProtrusion", 150.0) != (this.trackBar1.Value * 50.0)
                || data.LocalSettings.GetInt16("StaticSettings.Facility.DiffuserHiddenPenPattern", 2) != this.patternComboBox3.PatternNo
                || data.LocalSettings.GetInt16("StaticSettings.Facility.DuctSectionMarkPenWidth", 1) != this.widthComboBox2.WidthNo
                || data.LocalSettings.GetDouble("StaticSettings.Facility.BoxHatchPitch", 1.0) != this.boxHatchPitchComboBox.ValueDouble
                || data.LocalSettings.GetDouble("StaticSettings.Facility.ConnectingDuctHatchPitch", 1.0) != this.connectDuctHatchPitchComboBox.ValueDouble
                || data.LocalSettings.GetDouble("StaticSettings.Facility.ChamberHatchPitch", 1.0) != this.chamberHatchPitchComboBox.ValueDouble
                || data.LocalSettings.GetDouble("StaticSettings.Facility.SilentElbowHatchPitch", 1.0) != this.silentElbowHatchPitchComboBox.ValueDouble
                || data.LocalSettings.GetDouble("StaticSettings.Facility.t16HatchPitch", 1.0) != this.t16HatchPitchComboBox.ValueDouble
                || data.LocalSettings.GetDouble("StaticSettings.Facility.CanvasHatchPitch", 1.0) != this.canvasPitchHatchComboBox.ValueDouble
                || data.LocalSettings.GetInt16("StaticSettings.Facility.BoxHatchWidth", 1) != this.boxHatchWidthComboBox.WidthNo
                || data.LocalSettings.GetInt16("StaticSettings.Facility.ConnectingDuctHatchWidth", 1) != this.connectDuctHatchWidthComboBox.WidthNo
                || data.LocalSettings.GetInt16("StaticSettings.Facility.ChamberHatchWidth", 1) != this.chamberHatchWidthComboBox.WidthNo
                || data.LocalSettings.GetInt16("StaticSettings.Facility.SilentElbowHatchWidth", 1) != this.silentElbowHatchWidthComboBox.WidthNo
                || data.LocalSettings.GetInt16("StaticSettings.Facility.t16HatchhWidth", 1) != this.t16HatchWidthComboBox.WidthNo
                || data.LocalSettings.GetInt16("StaticSettings.Facility.CanvasHatchWidth", 1) != this.canvasHatchWidthComboBox.WidthNo)
            {
                // One differing value is enough, and the flag does not record which setting
                // changed.
                status.AllDrawingUpdate = true;
            }
            data.LocalSettings.set_Int16("StaticSettings.Facility.DuctSectionMarkPenPattern", this.patternComboBox1.PatternNo);
            data.LocalSettings.set_Int16("StaticSettings.Facility.DiffuserCenterLinePenColor", this.colorComboBox1.ColorNo);
            data.LocalSettings.set_Int16("StaticSettings.Facility.DiffuserCenterLinePenWidth", this.widthComboBox1.WidthNo);
            data.LocalSettings.set_Int16("StaticSettings.Facility.DiffuserCenterLinePenPattern", this.patternComboBox2.PatternNo);
            // Stores the track bar position times 50, so position 4 is saved as 200.0 and compared
            // the same way above.
            data.LocalSettings.set_Double("StaticSettings.Facility.DiffuserCenterLineProtrusion", this.trackBar1.Value * 50.0);
            data.LocalSettings.set_Int16("StaticSettings.Facility.DiffuserHiddenPenPattern", this.patternComboBox3.PatternNo);
            data.LocalSettings.set_Int16("StaticSettings.Facility.DuctSectionMarkPenWidth", this.widthComboBox2.WidthNo);
            data.LocalSettings.set_Double("StaticSettings.Facility.BoxHatchPitch", this.boxHatchPitchComboBox.ValueDouble);
            data.LocalSettings.set_Double("StaticSettings.Facility.ConnectingDuctHatchPitch", this.connectDuctHatchPitchComboBox.ValueDouble);
            data.LocalSettings.set_Double("StaticSettings.Facility.ChamberHatchPitch", this.chamberHatchPitchComboBox.ValueDouble);
            data.LocalSettings.set_Double("StaticSettings.Facility.SilentElbowHatchPitch", this.silentElbowHatchPitchComboBox.ValueDouble);
            data.LocalSettings.set_Double("StaticSettings.Facility.t16HatchPitch", this.t16HatchPitchComboBox.ValueDouble);
            data.LocalSettings.set_Double("StaticSettings.Facility.CanvasHatchPitch", this.canvasPitchHatchComboBox.ValueDouble);
            data.LocalSettings.set_Int16("StaticSettings.Facility.BoxHatchWidth", this.boxHatchWidthComboBox.WidthNo);
            data.LocalSettings.set_Int16("StaticSettings.Facility.ConnectingDuctHatchWidth", this.connectDuctHatchWidthComboBox.WidthNo);
            data.LocalSettings.set_Int16("StaticSettings.Facility.ChamberHatchWidth", this.chamberHatchWidthComboBox.WidthNo);
            data.LocalSettings.set_Int16("StaticSettings.Facility.SilentElbowHatchWidth", this.silentElbowHatchWidthComboBox.WidthNo);
            // The key is spelled "t16HatchhWidth" here and in ImportSettings, and both must change
            // together or the saved width will not be read back.
            data.LocalSettings.set_Int16("StaticSettings.Facility.t16HatchhWidth", this.t16HatchWidthComboBox.WidthNo);
            data.LocalSettings.set_Int16("StaticSettings.Facility.CanvasHatchWidth", this.canvasHatchWidthComboBox.WidthNo);
        }

        /// <summary>
        /// Copies each stored value into its control, falling back to the same defaults that
        /// ExportSettings uses when a key is missing. Nothing is compared or flagged here.
        /// </summary>
        public virtual void ImportSettings(LocalSettingsData data)
        {
            this.patternComboBox1.PatternNo = data.LocalSettings.GetInt16("StaticSettings.Facility.DuctSectionMarkPenPattern", 2);
            this.colorComboBox1.ColorNo = data.LocalSettings.GetInt16("StaticSettings.Facility.DiffuserCenterLinePenColor", 8);
            this.widthComboBox1.WidthNo = data.LocalSettings.GetInt16("StaticSettings.Facility.DiffuserCenterLinePenWidth", 1);
            this.patternComboBox2.PatternNo = data.LocalSettings.GetInt16("StaticSettings.Facility.DiffuserCenterLinePenPattern", 5);
            // Divides by 50 and truncates toward zero. For example, 150.0 gives position 3, and
            // 175.0 also gives 3, so a later export saves 150.0. A result outside the track bar's
            // Minimum to Maximum range makes the Value setter throw ArgumentOutOfRangeException.
            this.trackBar1.Value = (int) (data.LocalSettings.GetDouble("StaticSettings.Facility.DiffuserCenterLineProtrusion", 150.0) / 50.0);
            this.patternComboBox3.PatternNo = data.LocalSettings.GetInt16("StaticSettings.Facility.DiffuserHiddenPenPattern", 2);
            this.widthComboBox2.WidthNo = data.LocalSettings.GetInt16("StaticSettings.Facility.DuctSectionMarkPenWidth", 1);
            this.boxHatchPitchComboBox.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.BoxHatchPitch", 1.0);
            this.connectDuctHatchPitchComboBox.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.ConnectingDuctHatchPitch", 1.0);
            this.chamberHatchPitchComboBox.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.ChamberHatchPitch", 1.0);
            this.silentElbowHatchPitchComboBox.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.SilentElbowHatchPitch", 1.0);
            this.t16HatchPitchComboBox.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.t16HatchPitch", 1.0);
            this.canvasPitchHatchComboBox.ValueDouble = data.LocalSettings.GetDouble("StaticSettings.Facility.CanvasHatchPitch", 1.0);
            this.boxHatchWidthComboBox.WidthNo = data.LocalSettings.GetInt16("StaticSettings.Facility.BoxHatchWidth", 1);
            this.connectDuctHatchWidthComboBox.WidthNo = data.LocalSettings.GetInt16("StaticSettings.Facility.ConnectingDuctHatchWidth", 1);
            this.chamberHatchWidthComboBox.WidthNo = data.LocalSettings.GetInt16("StaticSettings.Facility.ChamberHatchWidth", 1);
            this.silentElbowHatchWidthComboBox.WidthNo = data.LocalSettings.GetInt16("StaticSettings.Facility.SilentElbowHatchWidth", 1);
            this.t16HatchWidthComboBox.WidthNo = data.LocalSettings.GetInt16("StaticSettings.Facility.t16HatchhWidth", 1);
            this.canvasHatchWidthComboBox.WidthNo = data.LocalSettings.GetInt16("StaticSettings.Facility.CanvasHatchWidth", 1);
        }

        /// <summary>
        /// Builds three groups of diffuser and duct-mark settings, plus a tab control whose first
        /// page holds the six hatch pitch boxes and whose second page holds the six hatch width
        /// boxes with their labels. Layout is suspended while positions and text are applied from
        /// the resources, then resumed at the end. The track bar's LargeChange of 1 makes a page
        /// step move one unit, which is 50 in the stored protrusion. Pitch boxes are set to
        /// DropDown style with Double values, which ExportSettings reads through ValueDouble. Hatch
        /// width boxes have ByLayer turned off.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionDiffuserPanel));
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.groupBox1 = new GroupBox();
            this.label6 = new Label();
            this.label5 = new Label();
            this.label4 = new Label();
            this.trackBar1 = new TrackBar();
            this.widthComboBox1 = new WidthComboBox();
            this.colorComboBox1 = new ColorComboBox();
            this.patternComboBox2 = new PatternComboBox();
            this.label7 = new Label();
            this.label8 = new Label();
            this.label9 = new Label();
            this.groupBox2 = new GroupBox();
            this.widthComboBox2 = new WidthComboBox();
            this.label10 = new Label();
            this.patternComboBox1 = new PatternComboBox();
            this.groupBox3 = new GroupBox();
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.canvasPitchHatchComboBox = new ComboBoxWithHeadline();
            this.t16HatchPitchComboBox = new ComboBoxWithHeadline();
            this.silentElbowHatchPitchComboBox = new ComboBoxWithHeadline();
            this.chamberHatchPitchComboBox = new ComboBoxWithHeadline();
            this.connectDuctHatchPitchComboBox = new ComboBoxWithHeadline();
            this.boxHatchPitchComboBox = new ComboBoxWithHeadline();
            this.tabPage2 = new TabPage();
            this.label14 = new Label();
            this.canvasHatchWidthComboBox = new WidthComboBox();
            this.label15 = new Label();
            this.t16HatchWidthComboBox = new WidthComboBox();
            this.label16 = new Label();
            this.silentElbowHatchWidthComboBox = new WidthComboBox();
            this.label13 = new Label();
            this.chamberHatchWidthComboBox = new WidthComboBox();
            this.label12 = new Label();
            this.connectDuctHatchWidthComboBox = new WidthComboBox();
            this.label11 = new Label();
            this.boxHatchWidthComboBox = new WidthComboBox();
            this.patternComboBox3 = new PatternComboBox();
            this.groupBox1.SuspendLayout();
            this.trackBar1.BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            base.SuspendLayout();
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.trackBar1);
            this.groupBox1.Controls.Add(this.widthComboBox1);
            this.groupBox1.Controls.Add(this.colorComboBox1);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.patternComboBox2);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            resources.ApplyResources(this.trackBar1, "trackBar1");
            this.trackBar1.LargeChange = 1;
            this.trackBar1.Name = "trackBar1";
            resources.ApplyResources(this.widthComboBox1, "widthComboBox1");
            this.widthComboBox1.Name = "widthComboBox1";
            resources.ApplyResources(this.colorComboBox1, "colorComboBox1");
            this.colorComboBox1.Name = "colorComboBox1";
            resources.ApplyResources(this.patternComboBox2, "patternComboBox2");
            this.patternComboBox2.Name = "patternComboBox2";
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.widthComboBox2);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.patternComboBox1);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            resources.ApplyResources(this.widthComboBox2, "widthComboBox2");
            this.widthComboBox2.Name = "widthComboBox2";
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            resources.ApplyResources(this.patternComboBox1, "patternComboBox1");
            this.patternComboBox1.Name = "patternComboBox1";
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.tabControl1);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Controls.Add(this.canvasPitchHatchComboBox);
            this.tabPage1.Controls.Add(this.t16HatchPitchComboBox);
            this.tabPage1.Controls.Add(this.silentElbowHatchPitchComboBox);
            this.tabPage1.Controls.Add(this.chamberHatchPitchComboBox);
            this.tabPage1.Controls.Add(this.connectDuctHatchPitchComboBox);
            this.tabPage1.Controls.Add(this.boxHatchPitchComboBox);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.canvasPitchHatchComboBox, "canvasPitchHatchComboBox");
            this.canvasPitchHatchComboBox.Name = "canvasPitchHatchComboBox";
            this.canvasPitchHatchComboBox.Style = ValueBoxStyle.DropDown;
            this.canvasPitchHatchComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            resources.ApplyResources(this.t16HatchPitchComboBox, "t16HatchPitchComboBox");
            this.t16HatchPitchComboBox.Name = "t16HatchPitchComboBox";
            this.t16HatchPitchComboBox.Style = ValueBoxStyle.DropDown;
            this.t16HatchPitchComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            resources.ApplyResources(this.silentElbowHatchPitchComboBox, "silentElbowHatchPitchComboBox");
            this.silentElbowHatchPitchComboBox.Name = "silentElbowHatchPitchComboBox";
            this.silentElbowHatchPitchComboBox.Style = ValueBoxStyle.DropDown;
            this.silentElbowHatchPitchComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            resources.ApplyResources(this.chamberHatchPitchComboBox, "chamberHatchPitchComboBox");
            this.chamberHatchPitchComboBox.Name = "chamberHatchPitchComboBox";
            this.chamberHatchPitchComboBox.Style = ValueBoxStyle.DropDown;
            this.chamberHatchPitchComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            resources.ApplyResources(this.connectDuctHatchPitchComboBox, "connectDuctHatchPitchComboBox");
            this.connectDuctHatchPitchComboBox.Name = "connectDuctHatchPitchComboBox";
            this.connectDuctHatchPitchComboBox.Style = ValueBoxStyle.DropDown;
            this.connectDuctHatchPitchComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            resources.ApplyResources(this.boxHatchPitchComboBox, "boxHatchPitchComboBox");
            this.boxHatchPitchComboBox.Name = "boxHatchPitchComboBox";
            this.boxHatchPitchComboBox.Style = ValueBoxStyle.DropDown;
            this.boxHatchPitchComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Controls.Add(this.label14);
            this.tabPage2.Controls.Add(this.canvasHatchWidthComboBox);
            this.tabPage2.Controls.Add(this.label15);
            this.tabPage2.Controls.Add(this.t16HatchWidthComboBox);
            this.tabPage2.Controls.Add(this.label16);
            this.tabPage2.Controls.Add(this.silentElbowHatchWidthComboBox);
            this.tabPage2.Controls.Add(this.label13);
            this.tabPage2.Controls.Add(this.chamberHatchWidthComboBox);
            this.tabPage2.Controls.Add(this.label12);
            this.tabPage2.Controls.Add(this.connectDuctHatchWidthComboBox);
            this.tabPage2.Controls.Add(this.label11);
            this.tabPage2.Controls.Add(this.boxHatchWidthComboBox);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            resources.ApplyResources(this.canvasHatchWidthComboBox, "canvasHatchWidthComboBox");
            this.canvasHatchWidthComboBox.ByLayer = false;
            this.canvasHatchWidthComboBox.Name = "canvasHatchWidthComboBox";
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            resources.ApplyResources(this.t16HatchWidthComboBox, "t16HatchWidthComboBox");
            this.t16HatchWidthComboBox.ByLayer = false;
            this.t16HatchWidthComboBox.Name = "t16HatchWidthComboBox";
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            resources.ApplyResources(this.silentElbowHatchWidthComboBox, "silentElbowHatchWidthComboBox");
            this.silentElbowHatchWidthComboBox.ByLayer = false;
            this.silentElbowHatchWidthComboBox.Name = "silentElbowHatchWidthComboBox";
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            resources.ApplyResources(this.chamberHatchWidthComboBox, "chamberHatchWidthComboBox");
            this.chamberHatchWidthComboBox.ByLayer = false;
            this.chamberHatchWidthComboBox.Name = "chamberHatchWidthComboBox";
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            resources.ApplyResources(this.connectDuctHatchWidthComboBox, "connectDuctHatchWidthComboBox");
            this.connectDuctHatchWidthComboBox.ByLayer = false;
            this.connectDuctHatchWidthComboBox.Name = "connectDuctHatchWidthComboBox";
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            resources.ApplyResources(this.boxHatchWidthComboBox, "boxHatchWidthComboBox");
            this.boxHatchWidthComboBox.ByLayer = false;
            this.boxHatchWidthComboBox.Name = "boxHatchWidthComboBox";
            resources.ApplyResources(this.patternComboBox3, "patternComboBox3");
            this.patternComboBox3.Name = "patternComboBox3";
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.Controls.Add(this.groupBox3);
            base.Controls.Add(this.groupBox2);
            base.Controls.Add(this.label7);
            base.Controls.Add(this.patternComboBox3);
            base.Controls.Add(this.groupBox1);
            base.Name = "OptionDiffuserPanel";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.trackBar1.EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Registers only the six hatch pitch boxes, all in group 0, in the order box, silent
        /// elbow, connecting duct, t16, chamber, canvas. This differs from the order in which they
        /// were added to their tab page. The other controls are not registered.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.boxHatchPitchComboBox, 0);
            list.Add(this.silentElbowHatchPitchComboBox, 0);
            list.Add(this.connectDuctHatchPitchComboBox, 0);
            list.Add(this.t16HatchPitchComboBox, 0);
            list.Add(this.chamberHatchPitchComboBox, 0);
            list.Add(this.canvasPitchHatchComboBox, 0);
        }

        /// <summary>
        /// Takes no action for any message.
        /// </summary>
        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }

        /// <summary>
        /// Leaves the panel unchanged; refreshing the controls is left to ImportSettings.
        /// </summary>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
        }
    }
}
