/*
 * Draws a pipe friction-loss chart: loss per metre on a logarithmic X axis, flow on a logarithmic
 * Y axis, one curve per velocity from a fixed list and one per listed inner pipe size, plus red
 * marker lines for the entered loss and flow. When a flow is entered, it also suggests the
 * smallest listed size whose loss stays within the entered loss. In flowMeasureMode, set by the
 * parameterized constructor, the caller supplies roughness, coefficient and size tables. The
 * parameterless constructor instead lets the user pick one of four built-in pipe types, and index
 * switches supply those values. Every input change runs UpdateControl (labels and size
 * suggestion), then UpdatePicture, which renders CreatePicture into a bitmap; printing calls
 * CreatePicture on the page graphics. Settings are read from Application.Parameters on Load and
 * written back by the OK button.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
namespace ValleLia.Commands.Facility
{
    public partial class OptionCalculationPipeDialog : System.Windows.Forms.Form
    {
        #region フィールド

        /// <summary>
        /// True only after the parameterized constructor. In that mode, RoughnessDegree,
        /// Coefficient and both size arrays return the fields below instead of values chosen by the
        /// pipe-type index, and UpdateParameters does not save that index.
        /// </summary>
        private bool flowMeasureMode;
        /// <summary>
        /// Caller-supplied roughness, returned by RoughnessDegree only in flowMeasureMode;
        /// UpdateControl shows it with an mm suffix.
        /// </summary>
        private double roughnessDegree;
        /// <summary>
        /// Caller-supplied coefficient for the GetPressureLossUnitPipeHW path, returned by
        /// Coefficient in flowMeasureMode and shown in labelC.
        /// </summary>
        private double coefficient;
        /// <summary>
        /// Caller-supplied inner diameters in mm; UpdateControl and CreatePicture multiply them by
        /// 0.001. Entries must pair index for index with outSizies, which supplies the shown label
        /// and suggestion for each one.
        /// </summary>
        private double[] innerSizies;
        /// <summary>
        /// Caller-supplied nominal sizes, read by the same index as innerSizies.
        /// </summary>
        private double[] outSizies;
        private const int MemoryTextSize = 7;
        private const int MemoryTitleTextSize = 7;
        /// <summary>
        /// Serves as the length of three of the built-in size tables (15 entries) and as a 15-pixel
        /// layout value: offsetY and the right margin in UpdatePicture, and the extra right margin
        /// in OnPrintPage.
        /// </summary>
        private const int MemorySizeY = 15;
        /// <summary>
        /// Pixels reserved left of the plot frame for the flow labels and the rotated flow title;
        /// passed as offsetX.
        /// </summary>
        private const int MemorySizeX = 60;
        /// <summary>
        /// Velocity at which each size curve gets its label: CreatePicture places the label where
        /// that size carries this velocity.
        /// </summary>
        private const double MemoryVelocity = 1.25;
        /// <summary>
        /// Diameter, in the same unit as the converted inner sizes, at which each velocity curve
        /// gets its label.
        /// </summary>
        private const double MemoryDiameter = 0.115;
        /// <summary>
        /// Lower bound applied to all four print margins, in PrintDocument margin units (hundredths
        /// of an inch).
        /// </summary>
        private const int MinimumMargin = 39;

        #endregion

        /// <summary>
        /// Builds the fixed-pipe dialog. Roughness, coefficient and size tables come from the
        /// arguments, the pipe box holds only pipeName and is disabled, and useDW preselects the
        /// method box, which is also disabled.
        /// </summary>
        public OptionCalculationPipeDialog(string pipeName, double roughnessDegree, bool useDW, double c, double[] innerSizies, double[] outSizies)
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            // labelC takes labelRoughnessDegree's position; UpdateControl shows exactly one of the
            // two, depending on UseDW.
            this.labelC.Location = this.labelRoughnessDegree.Location;
            this.flowMeasureMode = true;
            // These fields must be set before anything reads RoughnessDegree, Coefficient or the
            // size arrays, because in flowMeasureMode those members return the fields directly.
            this.roughnessDegree = roughnessDegree;
            this.innerSizies = innerSizies;
            this.outSizies = outSizies;
            this.coefficient = c;
            // Selects index 0 for true and 1 for false. AcquireParameters does not restore UseDW
            // in this mode, so this choice holds for the dialog's lifetime.
            this.UseDW = useDW;
            //計算法選択ボックスは変更不可にします
            this.comboBoxWithUnit1.Enabled = false;
            this.Text = "配管の摩擦損失線図";
            // With pipeName as the only item, SelectedIndex is 0, so the suggestion in
            // UpdateControl always takes the A suffix in this mode.
            this.comboBoxWithHeadlineRoughnessDegree.Items.Add(pipeName);
            this.comboBoxWithHeadlineRoughnessDegree.SelectedIndex = 0;
            this.comboBoxWithHeadlineRoughnessDegree.Enabled = false;
            // Preset flows match the fixed Y gridline values in CreatePicture (3 to 10000); the
            // box also accepts typed integers.
            this.comboBoxWithUnitVolume.Items.AddRange(new object[]{
            3,
            4,
            5,
            6,
            7,
            8,
            9,
            10,
            20,
            30,
            40,
            50,
            60,
            70,
            80,
            90,
            100,
            200,
            300,
            400,
            500,
            600,
            700,
            800,
            900,
            1000,
            2000,
            3000,
            4000,
            5000,
            6000,
            7000,
            8000,
            9000,
            10000});

            string valueListName = "WaterTemperature";
            // Preset temperatures come from the shared value list; if the list is absent, the box
            // starts without presets and only typed values are used.
            ValleLia.Tools.ValueList experienceValueList = Application.ValueLists[valueListName];
            if (experienceValueList != null)
            {
                this.comboBoxWithHeadlineWater.Items.AddRange(experienceValueList.GetValueArray());
            }
            // Keeps the form reachable up to this point; the same call ends most members below and
            // does not change any result.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Builds the selectable dialog. flowMeasureMode stays false, so the index of the pipe
        /// types added here (0 to 3) decides RoughnessDegree, Coefficient, GetSizeArray and
        /// GetInnerSizeArray. Nothing is selected here; AcquireParameters restores the index,
        /// defaulting to 0.
        /// </summary>
        public OptionCalculationPipeDialog()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.labelC.Location = this.labelRoughnessDegree.Location;
            this.Text = "配管の摩擦損失線図";
            // Item order matters: each of the four index switches assumes these types in exactly
            // this order, so reordering or inserting items means changing all four switches.
            string s1 = "配管用炭素鋼鋼管";
            this.comboBoxWithHeadlineRoughnessDegree.Items.Add(s1);
            string s2 = "一般配管用ステンレス鋼鋼管";
            this.comboBoxWithHeadlineRoughnessDegree.Items.Add(s2);
            string s3 = "硬質塩化ビニルライニング鋼管";
            this.comboBoxWithHeadlineRoughnessDegree.Items.Add(s3);
            string s4 = "圧力配管用炭素鋼鋼管(Sch 40)";
            this.comboBoxWithHeadlineRoughnessDegree.Items.Add(s4);
            // Same preset flow list as in the other constructor, matching the Y gridlines.
            this.comboBoxWithUnitVolume.Items.AddRange(new object[]{
            3,
            4,
            5,
            6,
            7,
            8,
            9,
            10,
            20,
            30,
            40,
            50,
            60,
            70,
            80,
            90,
            100,
            200,
            300,
            400,
            500,
            600,
            700,
            800,
            900,
            1000,
            2000,
            3000,
            4000,
            5000,
            6000,
            7000,
            8000,
            9000,
            10000});
            string valueListName = "WaterTemperature";
            ValleLia.Tools.ValueList experienceValueList = Application.ValueLists[valueListName];
            if (experienceValueList != null)
            {
                comboBoxWithHeadlineWater.Items.AddRange(experienceValueList.GetValueArray());
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Disposes the designer container and the components it holds; Dispose calls this inside
        /// try so that base.Dispose still runs if it throws.
        /// </summary>
        private void ReleaseComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Roughness used for the chart and the size search. In flowMeasureMode it is the
        /// constructor value. Otherwise it is looked up by pipe-type index, and no selection (-1)
        /// or an index outside 0..3 yields 0.
        /// </summary>
        public double RoughnessDegree
        {
            get
            {
                if (this.flowMeasureMode)
                {
                    return this.roughnessDegree;
                }
                else
                {
                    // SelectedIndex is -1 until AcquireParameters restores a selection in the
                    // selectable dialog.
                    int index = this.comboBoxWithHeadlineRoughnessDegree.SelectedIndex;
                    switch (index)
                    {
                        case 0:
                            return 0.15;
                        case 1:
                            return 0.005;
                        case 2:
                            return 0.005;
                        case 3:
                            return 0.1;
                        default:
                            return 0d;
                    }
                }
            }
        }

        /// <summary>
        /// Coefficient passed to GetPressureLossUnitPipeHW when UseDW is false. By pipe type it is
        /// 100 for indices 0 and 3 and 130 for 1 and 2; no selection also gives 130.
        /// </summary>
        public double Coefficient
        {
            get
            {
                if (this.flowMeasureMode)
                {
                    return this.coefficient;
                }
                else
                {
                    int index = this.comboBoxWithHeadlineRoughnessDegree.SelectedIndex;
                    switch (index)
                    {
                        case 0:
                            return 100;
                        case 1:
                            return 130;
                        case 2:
                            return 130;
                        case 3:
                            return 100;
                        default:
                            return 130;
                    }
                }
            }
        }

        /// <summary>
        /// Flow held by the volume box; the chart marker and the size search use it only while
        /// checkBoxVolume is checked.
        /// </summary>
        public double Volume
        {
            get
            {
                double value = this.comboBoxWithUnitVolume.ValueDouble;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                this.comboBoxWithUnitVolume.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Write-only; a change of Checked raises CheckedChanged, which refreshes labels and chart.
        /// </summary>
        public bool VolumeChecked
        {
            set
            {
                this.checkBoxVolume.Checked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Target loss per metre, never negative: both getter and setter turn a negative value into
        /// 0.
        /// </summary>
        public double Loss
        {
            get
            {
                // Writes the 0 back into the box so the box shows the value actually used; for
                // example, -5 typed becomes 0 in the box and as the result.
                if (this.textBoxWithHeadlinePressureLossPipe.ValueDouble < 0)
                {
                    this.textBoxWithHeadlinePressureLossPipe.ValueDouble = 0;
                }
                double value = this.textBoxWithHeadlinePressureLossPipe.ValueDouble;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                this.textBoxWithHeadlinePressureLossPipe.ValueDouble = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Water temperature clamped to 0..100. The getter writes the clamped value back into the
        /// box and then rereads it, so 120 typed becomes 100 in the box and in the result.
        /// </summary>
        public double Temperature
        {
            get
            {
                double value = this.comboBoxWithHeadlineWater.ValueDouble;
                if (value < 0)
                {
                    this.comboBoxWithHeadlineWater.ValueDouble = 0;
                }
                else
                {
                    if (value > 100)
                    {
                        this.comboBoxWithHeadlineWater.ValueDouble = 100;
                    }
                }
                value = this.comboBoxWithHeadlineWater.ValueDouble;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                // Out-of-range values are stored as the nearest bound: -3 stores 0 and 150 stores
                // 100.
                if (value < 0)
                {
                    this.comboBoxWithHeadlineWater.ValueDouble = 0;
                }
                else if (value > 100)
                {
                    this.comboBoxWithHeadlineWater.ValueDouble = 100;
                }
                else
                {
                    this.comboBoxWithHeadlineWater.ValueDouble = value;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// True when the first entry of comboBoxWithUnit1 is selected. That selects the
        /// GetPressureLossUnitPipe2 path using roughness and temperature; otherwise
        /// GetPressureLossUnitPipeHW with Coefficient is used. No selection (-1) reads as false.
        /// </summary>
        public bool UseDW
        {
            get
            {
                bool value = this.comboBoxWithUnit1.SelectedIndex == 0;
                GC.KeepAlive(this);
                return value;
            }
            set
            {
                int index = value ? 0 : 1;
                this.comboBoxWithUnit1.SelectedIndex = index;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Restores saved state from Application.Parameters under the OptionCalculationPipeDialog.
        /// prefix. It runs from Load, after the controls exist, and stored bounds default to the
        /// current ones.
        /// </summary>
        public void AcquireParameters()
        {
            string prefix = "OptionCalculationPipeDialog.";
            // Restored in both modes, but UpdateParameters writes this key only outside
            // flowMeasureMode.
            this.comboBoxWithHeadlineRoughnessDegree.SelectedIndex = Application.Parameters.GetInt32(prefix + "RoughnessDegreeIndex", 0);
            Rectangle r = new Rectangle(Application.Parameters.GetInt32(prefix + "X", this.Location.X),
                                        Application.Parameters.GetInt32(prefix + "Y", this.Location.Y),
                                        Application.Parameters.GetInt32(prefix + "Width", this.Size.Width),
                                        Application.Parameters.GetInt32(prefix + "Height", this.Size.Height));
            // The stored rectangle goes through BoundsIntersectWorkingArea, and its result, not
            // the raw stored numbers, sets the location and size.
            r = ValleLia.Forms.ControlPaint.BoundsIntersectWorkingArea(r);
            this.Location = new Point(r.X, r.Y);
            this.Size = new Size(r.Width, r.Height);
            //計算モード（流量）時の初期化
            if (this.flowMeasureMode)
            {
                // In flowMeasureMode the inputs keep their current values, including useDW from
                // the constructor; only the derived labels and chart are refreshed.
                this.UpdateControl();
                this.UpdatePicture();
            }
            //計算モード（実績）時の初期化
            else
            {
                // Defaults when nothing is stored: flow 1000, unchecked, loss 1000, temperature
                // 20, UseDW true. Loss and Temperature pass through their clamping setters.
                this.comboBoxWithUnitVolume.ValueDouble = Application.Parameters.GetDouble(prefix + "Volume", 1000d);
                this.checkBoxVolume.Checked = Application.Parameters.GetBoolean(prefix + "VolumeChecked", false);
                this.Loss = Application.Parameters.GetDouble(prefix + "Loss", 1000d);
                this.Temperature = Application.Parameters.GetDouble(prefix + "Temperature", 20);
                this.UseDW = Application.Parameters.GetBoolean(prefix + "UseDW", true);
                // The refresh comes last because both methods read every input restored above.
                this.UpdateControl();
                this.UpdatePicture();
            }
        }

        /// <summary>
        /// Saves bounds and inputs under the same keys AcquireParameters reads; called by the OK
        /// button.
        /// </summary>
        public void UpdateParameters()
        {
            string prefix = "OptionCalculationPipeDialog.";
            Application.Parameters.set_Int32(prefix + "X", this.Location.X);
            Application.Parameters.set_Int32(prefix + "Y", this.Location.Y);
            Application.Parameters.set_Int32(prefix + "Width", this.Size.Width);
            Application.Parameters.set_Int32(prefix + "Height", this.Size.Height);
            Application.Parameters.set_Double(prefix + "Volume", this.comboBoxWithUnitVolume.ValueDouble);
            Application.Parameters.set_Boolean(prefix + "VolumeChecked", this.checkBoxVolume.Checked);
            // Loss and Temperature are read through their getters, so the stored values are
            // already clamped.
            Application.Parameters.set_Double(prefix + "Loss", this.Loss);
            Application.Parameters.set_Double(prefix + "Temperature", this.Temperature);
            Application.Parameters.set_Boolean(prefix + "UseDW", this.UseDW);
            // Skipped in flowMeasureMode, where the box holds only the caller's pipe name, so the
            // index saved for the selectable dialog stays untouched.
            if (!this.flowMeasureMode)
            {
                Application.Parameters.set_Int32(prefix + "RoughnessDegreeIndex", this.comboBoxWithHeadlineRoughnessDegree.SelectedIndex);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Renders the chart into a new bitmap the size of the picture box and shows it. It runs on
        /// resize, after every input change and at the end of AcquireParameters.
        /// </summary>
        private void UpdatePicture()
        {
            Graphics g = this.pictureBox.CreateGraphics();
            // The bitmap is created with the picture box's screen graphics as reference.
            Bitmap bitmap = new Bitmap(this.pictureBox.Width, this.pictureBox.Height, g);
            GraphicsUnit graphicsUnit = GraphicsUnit.Pixel;
            bitmap.GetBounds(ref graphicsUnit);
            Graphics graphics = Graphics.FromImage(bitmap);
            if (graphics == null)
            {
                GC.KeepAlive(this);
                return;
            }
            // When the 計算 debug switch is on, CalculationTables collects debug entries while
            // drawing. Afterwards each entry is shown as an information message, the stack is
            // cleared and debug mode is turned off, so entries never carry into the next redraw.
            if (Application.get_Debug("計算"))
            {
                Application.CalculationTables.DebugMode = true;
            }
            // Screen layout: offsetX 60 for flow labels, offsetY 15 for loss labels, marginTop 10,
            // marginRight 15, other margins 0. A 700×500 box gives a 624×464 frame starting at
            // (60, 10).
            this.CreatePicture(graphics, this.pictureBox.Width, this.pictureBox.Height, MemorySizeX, MemorySizeY, 0, 10, MemorySizeY, 0, this.RoughnessDegree);
            if (Application.get_Debug("計算"))
            {
                foreach (string item in Application.CalculationTables.DebugStack)
                {
                    Application.Message.Information(item);
                }
                Application.CalculationTables.DebugStack.Clear();
                Application.CalculationTables.DebugMode = false;
            }
            // Drawing surfaces are disposed before the bitmap is handed to the picture box, which
            // keeps displaying the bitmap.
            graphics.Dispose();
            g.Dispose();
            this.pictureBox.Image = bitmap;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Refreshes everything but the chart. It enables the flow box only while its checkbox is
        /// on, rewrites the roughness and water labels, recomputes the suggested size, and shows
        /// either the roughness and water controls or the coefficient label, depending on UseDW.
        /// </summary>
        private void UpdateControl()
        {
            this.comboBoxWithUnitVolume.Enabled = this.checkBoxVolume.Checked;
            // For example, roughness 0.15 is shown as 0.150 followed by mm.
            this.labelRoughnessDegree.Text = string.Format("絶対粗度 {0:0.000}mm", this.RoughnessDegree);
            // Both water properties are looked up for the current Temperature, whose getter may
            // clamp the box first.
            double nu = Application.CalculationTables.Water.GetKineticViscosity(this.Temperature);
            double rho = Application.CalculationTables.Water.GetDensity(this.Temperature);
            this.labelWater.Text = string.Format("密度 {0}kg/m³  動粘度 {1:f10}m²/s", rho, nu);
            // Cleared first so that an unchecked flow, or no fitting size, leaves no stale
            // suggestion.
            this.labelOutput.Text = "";
            if (this.checkBoxVolume.Checked)
            {
                // Both arrays are read by the same index: inner sizes drive the calculation, and
                // nominal sizes are what is shown.
                double[] sizies = this.GetSizeArray();
                double[] innerSizies = this.GetInnerSizeArray();
                int count = 0;
                if (0 < innerSizies.Length)
                {
                    do
                    {
                        // Inner sizes are in mm; multiplying by 0.001 gives the unit the velocity
                        // and loss functions take, so 52.9 becomes 0.0529.
                        double d = innerSizies[count] * 0.001;
                        ValleLia.Tools.CalculationTables calculationTables = Application.CalculationTables;
                        // Velocity follows from flow and diameter; only the
                        // GetPressureLossUnitPipe2 path uses it, while the HW path takes the flow
                        // directly.
                        double velocity = ValleLia.Tools.CalculationTables.GetPipeVelocity(this.Volume, d);
                        double loss;
                        if (UseDW)
                        {
                            loss = Application.CalculationTables.GetPressureLossUnitPipe2(d, velocity, this.RoughnessDegree, Temperature);
                        }
                        else
                        {
                            loss = Application.CalculationTables.GetPressureLossUnitPipeHW(this.Coefficient, d, this.Volume);
                        }
                        // Stops at the first size whose computed loss is below the target, or that
                        // Calc.IsNearValue judges near it with 0.01. The tables run from small to
                        // large, so this is the smallest listed size meeting the target.
                        if (Calc.IsNearValue(this.Loss, loss, 0.01) || this.Loss > loss)
                        {
                            break;
                        }
                        count = count + 1;
                    }
                    while (count < innerSizies.Length);
                    // count equals the array length when no size met the target; the output label
                    // then stays empty.
                    if (count < innerSizies.Length)
                    {
                        // Index 1 gets the Su suffix and every other index gets A; for example,
                        // nominal size 50 shows as → 50A.
                        if (this.comboBoxWithHeadlineRoughnessDegree.SelectedIndex != 1)
                        {
                            this.labelOutput.Text = string.Format("→ {0:#,##0}A", sizies[count]);
                        }
                        else
                        {
                            this.labelOutput.Text = string.Format("→ {0:#,##0}Su", sizies[count]);
                        }
                    }
                }
            }
            // Temperature and roughness only feed GetPressureLossUnitPipe2, so they are shown only
            // for UseDW. Otherwise labelC, at the same position, shows the coefficient.
            if (UseDW)
            {
                this.comboBoxWithHeadlineWater.Visible = true;
                this.labelWater.Visible = true;
                this.labelRoughnessDegree.Visible = true;
                this.labelC.Visible = false;
            }
            else
            {
                this.comboBoxWithHeadlineWater.Visible = false;
                this.labelWater.Visible = false;
                this.labelRoughnessDegree.Visible = false;
                this.labelC.Text = "流速係数     " + this.Coefficient.ToString();
                this.labelC.Visible = true;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="baseGraphics"></param>
        /// <param name="pictureWidth"></param>
        /// <param name="pictureHeight"></param>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        /// <param name="marginLeft"></param>
        /// <param name="marginTop"></param>
        /// <param name="marginRight"></param>
        /// <param name="marginBottom"></param>
        /// <param name="roughnessDegree"></param>
        /// <returns></returns>
        private bool CreatePicture(Graphics baseGraphics, int pictureWidth, int pictureHeight, int offsetX, int offsetY,
            int marginLeft, int marginTop, int marginRight, int marginBottom, double roughnessDegree)
        {
            // Draws the whole chart on any Graphics, screen bitmap or printer page. Loss maps to X
            // over 10..10000 and flow to Y over 3..10000, both as base-2 logarithms. The chart has
            // labelled gridlines, marker lines, constant-velocity curves and per-size curves with
            // rotated labels. offsetX and offsetY reserve label bands left and below, and it
            // always returns true.
            double loss = this.Loss;
            // Flow 0 means no flow marker; it stays 0 unless checkBoxVolume is checked.
            double volume = 0d;
            if (this.checkBoxVolume.Checked)
            {
                volume = this.Volume;
            }
            // pen1 draws gray gridlines, pen2 the orange-red marker lines, and pen3 the curves and
            // the frame.
            Pen pen1 = new Pen(Color.LightGray, 1);
            Pen pen2 = new Pen(Color.OrangeRed, 1);
            Pen pen3 = new Pen(Color.Black, 1);
            Pen pen4 = new Pen(Color.Black, 2);
            Pen pen5 = new Pen(Color.Black, 3);
            Font font1 = new Font("Arial", 7);
            Font font2 = new Font("Arial", 7);
            SolidBrush brush1 = new SolidBrush(Color.Black);
            SolidBrush brush2 = new SolidBrush(Color.White);
            baseGraphics.Clear(Color.White);//グラフの下のグラフィックエリアを白に変えます。
            baseGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // Plot size in pixels after the label bands and margins; height subtracts marginTop
            // twice, leaving room below the frame for the loss labels and axis title.
            float width = pictureWidth - offsetX - marginLeft - marginRight - 1;
            float height = pictureHeight - marginTop * 2 - offsetY - marginBottom - 1;
            // Pixels per doubling on X: the 10..10000 range, a log2 span of about 9.966, fills
            // width+1 pixels. With width 599, lg_size is about 60.2, so one decade takes about 200
            // px.
            double lg_size = (width + 1) / (System.Math.Log(10000, 2) - System.Math.Log(10, 2));
            // Shifts log2(10) to zero, so lineX = (log2(x) − log2(10))·lg_size + left edge. x=10
            // lands on the frame's left edge and x=100 about one third across.
            float gradient = (float)(System.Math.Log(10, 2) * lg_size * -1);
            // Fixed X gridline values, 28 of them from 10 to 10000.
            double[] axisHight = { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 200, 300, 400, 500, 600, 700, 800, 900, 1000, 2000, 3000, 4000, 5000, 6000, 7000, 8000, 9000, 10000 };
            // One level per gridline, plus a trailing -1 for the appended loss. Levels 0, 1 and 2
            // rank labels, and the labelling pass keeps those whose absolute level reaches the
            // chosen threshold. -999 at 10000 draws no gridline, but its label always stays; -1
            // draws the red marker and records no label.
            int[] release_level = { 2, 1, 1, 0, 1, 0, 1, 0, 0, 2, 1, 1, 0, 1, 0, 1, 0, 0, 2, 1, 1, 0, 1, 0, 1, 0, 0, -999, -1 };
            int release_count = 0;
            int loop_count = 0;
            int label_level = 2;
            float labelHeght = 0;

            // The label arrays hold only the 28 fixed gridlines; the appended loss at index 28
            // never writes to them because its level is -1.
            int iDivision = axisHight.Length;
            float[] XValues = new float[iDivision];
            float[] XWiddth = new float[iDivision];
            string[] markTextXPipe = new string[iDivision];
            // A positive loss is appended as a 29th X value, so the same loop draws its marker,
            // paired with the final -1 level.
            if (loss > 0)
            {
                Array.Resize(ref axisHight, iDivision + 1);
                axisHight[axisHight.Length - 1] = loss;
            }
            foreach (double Xitem in axisHight)
            {
                float lineX = (float)(System.Math.Log(Xitem, 2) * lg_size + gradient + marginLeft + offsetX);
                SizeF sizeFPipe;
                string txtSMeTemp;
                if (Xitem < 10)
                {
                    txtSMeTemp = string.Format("{0:#,##0.0#}", Xitem);
                }
                else
                {
                    txtSMeTemp = Xitem.ToString();
                }
                // -1 draws an orange-red vertical line for the entered loss, levels 0 and up draw
                // a gray gridline, and -999 draws nothing.
                if (release_level[release_count] == -1)
                {
                    baseGraphics.DrawLine(pen2, lineX, marginTop, lineX, marginTop + height);
                }
                else if (release_level[release_count] >= 0)
                {
                    baseGraphics.DrawLine(pen1, lineX, marginTop, lineX, marginTop + height);
                }
                // Every entry except the marker gets its label text, position and width stored;
                // the first label's height is kept for placing the axis title.
                if (release_level[release_count] != -1)
                {
                    sizeFPipe = baseGraphics.MeasureString(txtSMeTemp, font1);
                    markTextXPipe[release_count] = txtSMeTemp;
                    XValues[release_count] = lineX;
                    XWiddth[release_count] = sizeFPipe.Width;
                    if (release_count == 0)
                    {
                        labelHeght = sizeFPipe.Height;
                    }
                }

                release_count = release_count + 1;
            }
            // Picks the lowest level at which kept neighbours do not collide. Level 0 keeps all
            // labels and level 1 drops the level-0 ones. If both collide, label_level stays 2 and
            // only the labels for 10, 100, 1000 and 10000 remain.
            for (int level = 0; level < 2; level++)
            {
                float temp_lineX = XValues[0];
                float temp_labelLength = XWiddth[0];
                bool overlapped = false;
                for (int item_count = 1; item_count < XValues.Length; item_count++)
                {
                    if (System.Math.Abs(release_level[item_count]) >= level)
                    {
                        float labellenghs = XWiddth[item_count];
                        float lineX = XValues[item_count];
                        // Two labels collide when their gridlines are closer than 40% of their
                        // summed widths; for example, widths 12 and 18 need at least 12 px between
                        // the lines.
                        if (((labellenghs + temp_labelLength) * 0.4) + temp_lineX > lineX)
                        {
                            overlapped = true;
                            break;
                        }
                        temp_lineX = lineX;
                        temp_labelLength = labellenghs;
                    }
                }
                if (!overlapped)
                {
                    label_level = level;
                    break;
                }
            }
            loop_count = 0;
            if (0 < XValues.Length)
            {
                do
                {
                    // Each kept label is centred on its gridline, one pixel below the frame.
                    if (System.Math.Abs(release_level[loop_count]) >= label_level)
                    {
                        baseGraphics.DrawString(markTextXPipe[loop_count], font1, brush1, XValues[loop_count] - XWiddth[loop_count] * 0.5f, marginTop + height + 1);
                    }
                    loop_count = loop_count + 1;
                }
                while (loop_count < XValues.Length);
            }
            string markTitleTextX = "摩擦損失[Ｐａ/ｍ]";
            SizeF sizeF3 = baseGraphics.MeasureString(markTitleTextX, font2);
            // The X title is centred under the plot, one label height below the tick labels.
            baseGraphics.DrawString(markTitleTextX, font2, brush1, width * 0.5f + (offsetX + marginLeft) - sizeF3.Width * 0.5f, marginTop + height + labelHeght + 2);

            // Y scale: the 3..10000 flow range fills height+1 pixels. gradient3 is truncated to
            // int, which can shift lines by less than one pixel.
            double lg_size3 = (height + 1) / (System.Math.Log(10000, 2) - System.Math.Log(3, 2));
            int gradient3 = (int)(System.Math.Log(3, 2) * lg_size3 * -1);

            // Fixed Y gridline flows, 35 values from 3 to 10000, equal to the preset list in the
            // volume box; the curves below are evaluated at these flows.
            double[] xValues = new double[] { 3, 4, 5, 6, 7, 8, 9, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 200, 300,
                                              400, 500, 600, 700, 800, 900, 1000, 2000, 3000, 4000, 5000, 6000, 7000, 8000, 9000, 10000};
            // Same scheme as on X: index 34 (10000) is -999 and index 35 is -1 for the appended
            // flow.
            int[] release_level3 = { 2, 0, 1, 0, 1, 0, 0, 2, 1, 1, 0, 1, 0, 1, 0, 0, 2, 1, 1, 0, 1, 0, 1, 0, 0, 2, 1, 1, 0, 1, 0, 1, 0, 0, -999, -1 };
            int iDivision3 = xValues.Length;
            float[] YValues = new float[iDivision3];
            float[] YWiddth = new float[iDivision3];
            // A positive flow becomes a 36th value, drawn as an orange-red horizontal marker.
            if (volume > 0)
            {
                Array.Resize(ref xValues, iDivision3 + 1);
                xValues[xValues.Length - 1] = volume;
            }

            release_count = 0;
            foreach (double Xitem in xValues)
            {
                // Screen Y grows downward, so the mapped value is subtracted from height: flow 3
                // lands near the bottom edge and 10000 near the top.
                float lineY = (float)(height - (float)(System.Math.Log(Xitem, 2) * lg_size3 + gradient3) + marginTop);
                int w_release_count = release_level3[release_count];
                if (w_release_count >= 0)
                {
                    baseGraphics.DrawLine(pen1, marginLeft + offsetX, lineY, marginLeft + offsetX + width, lineY);
                }
                else if (w_release_count == -1)
                {
                    baseGraphics.DrawLine(pen2, marginLeft + offsetX, lineY, marginLeft + offsetX + width, lineY);
                }
                if (release_level3[release_count] != -1)
                {
                    string txtSMeTemp = string.Format("{0:#,##0}", Xitem);
                    SizeF sizeFline = baseGraphics.MeasureString(txtSMeTemp, font1);
                    YValues[release_count] = lineY;
                    YWiddth[release_count] = sizeFline.Width;
                    if (release_count == 0)
                    {
                        // labelHeght now holds the flow label height, used for the Y collision
                        // test and for vertical centring.
                        labelHeght = sizeFline.Height;
                    }
                }
                release_count = release_count + 1;
            }

            // Same level choice for Y labels; two kept labels collide when they are less than 0.8
            // of a label height apart vertically.
            int label_level3 = 2;
            for (int level = 0; level < 2; level++)
            {
                float temp_lineY = YValues[0];
                bool overlapped = false;
                for (int item_count = 1; item_count < YValues.Length; item_count++)
                {
                    if (System.Math.Abs(release_level3[item_count]) >= level)
                    {
                        float lineY = YValues[item_count];
                        if (temp_lineY - labelHeght * 0.8 < lineY)
                        {
                            overlapped = true;
                            break;
                        }
                        temp_lineY = lineY;
                    }
                }
                if (!overlapped)
                {
                    label_level3 = level;
                    break;
                }
            }
            loop_count = 0;
            if (0 < YValues.Length)
            {
                do
                {
                    if (System.Math.Abs(release_level3[loop_count]) >= label_level3)
                    {
                        float xPoint1 = (float)(YValues[loop_count] - labelHeght * 0.5);
                        // Labels are right-aligned against the frame's left edge and centred
                        // vertically on their lines.
                        float xPoint_ = offsetX - YWiddth[loop_count] + marginLeft;
                        string textY = string.Format("{0:#,##0}", xValues[loop_count]);
                        baseGraphics.DrawString(textY, font1, brush1, xPoint_, xPoint1);
                    }
                    loop_count = loop_count + 1;
                }
                while (loop_count < YValues.Length);
            }
            string textYs = "流量[ｌ/ｍｉｎ]";
            SizeF sizeF2 = baseGraphics.MeasureString(textYs, font2);
            float xPoint = marginLeft;
            float yPoint = (float)(height * 0.5 + marginTop);
            // Rotates about the middle of the left band so the flow title reads bottom to top.
            // Rotation and translation are undone in reverse order so later drawing uses the
            // original coordinates.
            baseGraphics.TranslateTransform(xPoint, yPoint);
            baseGraphics.RotateTransform(-90);
            baseGraphics.DrawString(textYs, font2, brush1, -(sizeF2.Width * 0.5f), 0);
            baseGraphics.RotateTransform(90);
            baseGraphics.TranslateTransform(-xPoint, -yPoint);

            //データ領域の描画
            RectangleF rect = new RectangleF(offsetX + marginLeft, marginTop, width, height);
            // Clips all curves and curve labels to the plot frame, so any part of a curve that
            // runs beyond the axis ranges is not drawn.
            Region region = new Region(rect);
            baseGraphics.Clip = region;

            // Velocities of the constant-velocity curves, passed as the velocity argument of the
            // loss functions.
            double[] axisHightV = new double[10];
            axisHightV[0] = 0.3;
            axisHightV[1] = 0.5;
            axisHightV[2] = 0.7;
            axisHightV[3] = 1;
            axisHightV[4] = 1.5;
            axisHightV[5] = 2;
            axisHightV[6] = 3;
            axisHightV[7] = 4;
            axisHightV[8] = 5;
            axisHightV[9] = 7;
            // Screen coordinates of the first and last drawn point of the current curve, used for
            // its label angle.
            double YL1x = 0, YL1y = 0, YL2x = 0, YL2y = 0;
            int iDivision2 = axisHightV.Length;
            if (0 < iDivision2)
            {
                int release_count2 = 0;
                do
                {
                    double lineV = axisHightV[release_count2];
                    int loop_count2 = 0;
                    if (0 < xValues.Length - 1)
                    {
                        do
                        {
                            // Walks consecutive pairs of gridline flows; a pair ending at the -1
                            // entry is skipped, so the entered flow never becomes a curve point.
                            if (release_level3[loop_count2 + 1] != -1)
                            {
                                double itemX1 = xValues[loop_count2];
                                float Y1 = (float)(height - (float)(System.Math.Log(itemX1, 2) * lg_size3 + gradient3) + marginTop);
                                // For each flow, GetPipeSize gives the diameter that carries it at
                                // velocity lineV; the loss at that diameter gives the X position.
                                double diameter = Application.CalculationTables.GetPipeSize(itemX1, lineV);
                                double loss1;
                                if (UseDW)
                                {
                                    loss1 = Application.CalculationTables.GetPressureLossUnitPipe2(diameter, lineV, roughnessDegree, this.Temperature);
                                }
                                else
                                {
                                    loss1 = Application.CalculationTables.GetPressureLossUnitPipeHW(Coefficient, diameter, itemX1);
                                }
                                // Loss maps to X with the same scale as the gridlines.
                                float X1 = (float)(System.Math.Log(loss1, 2) * lg_size + gradient + offsetX + marginLeft);

                                double itemX2 = xValues[loop_count2 + 1];
                                float Y2 = (float)(height - (float)(System.Math.Log(itemX2, 2) * lg_size3 + gradient3) + marginTop);
                                diameter = Application.CalculationTables.GetPipeSize(itemX2, lineV);
                                double loss2;
                                if (UseDW)
                                {
                                    loss2 = Application.CalculationTables.GetPressureLossUnitPipe2(diameter, lineV, roughnessDegree, this.Temperature);
                                }
                                else
                                {
                                    loss2 = Application.CalculationTables.GetPressureLossUnitPipeHW(Coefficient, diameter, itemX2);
                                }
                                float X2 = (float)(System.Math.Log(loss2, 2) * lg_size + gradient + offsetX + marginLeft);
                                baseGraphics.DrawLine(pen3, X1, Y1, X2, Y2);
                                if (loop_count2 == 0)
                                {
                                    YL1x = X1;
                                    YL1y = Y1;
                                }
                                YL2x = X2;
                                YL2y = Y2;
                            }
                            loop_count2 = loop_count2 + 1;
                        }
                        while (loop_count2 < (xValues.Length - 1));
                    }
                    // Chord angle from the first to the last point, in degrees, negated because
                    // screen Y grows downward. When both ends share an X but not a Y, the division
                    // gives ±infinity and Atan yields ±90.
                    double tan_yl = ValleLia.Math.Angle.ToDegree(System.Math.Atan(-(YL2y - YL1y) / (YL2x - YL1x)));

                    // Each velocity label sits where its curve meets diameter MemoryDiameter:
                    // GetFlowVolume gives the flow there, the active formula gives the loss, and
                    // the label is placed 1 px above that point.
                    double D = MemoryDiameter;
                    double mean = Application.CalculationTables.GetFlowVolume(D, lineV);
                    double loss3;
                    if (UseDW)
                    {
                        loss3 = Application.CalculationTables.GetPressureLossUnitPipe2(D, lineV, roughnessDegree, this.Temperature);
                    }
                    else
                    {
                        loss3 = Application.CalculationTables.GetPressureLossUnitPipeHW(Coefficient, D, mean);
                    }
                    float Xx = (float)(System.Math.Log(loss3, 2) * lg_size + gradient + offsetX + marginLeft);
                    double item = lineV;
                    float Yy = (float)(height - (float)(System.Math.Log(mean, 2) * lg_size3 + gradient3) + marginTop - 1);
                    // Moves the origin to the label point and turns the text along the curve. A
                    // white box behind the text hides lines under it, and both transforms are
                    // undone afterwards.
                    baseGraphics.TranslateTransform(Xx, Yy);
                    baseGraphics.RotateTransform((float)(-tan_yl));
                    string textYV = item.ToString();
                    sizeF2 = baseGraphics.MeasureString(textYV, font1);
                    float yMoji = -sizeF2.Height;
                    float xMoji = -(sizeF2.Width * 0.5f);
                    baseGraphics.FillRectangle(brush2, xMoji, yMoji, sizeF2.Width, sizeF2.Height);
                    var point_x = -sizeF2.Height;
                    baseGraphics.DrawString(textYV, font1, brush1, -(sizeF2.Width * 0.5f), point_x);
                    baseGraphics.RotateTransform((float)tan_yl);
                    baseGraphics.TranslateTransform(-Xx, -Yy);

                    release_count2 = release_count2 + 1;
                }
                while (release_count2 < iDivision2);
            }
            // Nominal sizes label the curves and inner sizes in mm compute them; moji is read by
            // the same counter, so the two must match in length and order.
            double[] moji = GetSizeArray();
            double[] axisHightP = GetInnerSizeArray();

            // A null inner table, from no pipe-type selection or a null caller array, skips the
            // size curves.
            if (axisHightP != null)
            {
                //口径線の作図
                double YR1x = 0, YR1y = 0, YR2x = 0, YR2y = 0;
                int release_count2 = 0;
                if (0 < axisHightP.Length)
                {
                    do
                    {
                        double lineP = axisHightP[release_count2];
                        int loop_count2 = 0;
                        if (0 < xValues.Length - 1)
                        {
                            do
                            {
                                if (release_level3[loop_count2 + 1] != -1)
                                {
                                    double itemX1 = xValues[loop_count2];
                                    float Y1 = (float)(height - (float)(System.Math.Log(itemX1, 2) * lg_size3 + gradient3) + marginTop);
                                    // mm to the diameter unit of GetPipeVelocity, so 80.7 becomes
                                    // 0.0807.
                                    var lineP2 = lineP * 0.001;
                                    ValleLia.Tools.CalculationTables calculationTables = Application.CalculationTables;
                                    // Along a size curve the diameter is fixed and velocity
                                    // follows from each gridline flow.
                                    double velocity = ValleLia.Tools.CalculationTables.GetPipeVelocity(itemX1, lineP2);
                                    double pipeLoss;
                                    if (this.UseDW)
                                    {
                                        pipeLoss = Application.CalculationTables.GetPressureLossUnitPipe2(lineP2, velocity, roughnessDegree, this.Temperature);
                                    }
                                    else
                                    {
                                        pipeLoss = Application.CalculationTables.GetPressureLossUnitPipeHW(this.Coefficient, lineP2, itemX1);
                                    }
                                    float X1 = (float)(System.Math.Log(pipeLoss, 2) * lg_size + gradient + offsetX + marginLeft);
                                    double itemX2 = xValues[loop_count2 + 1];
                                    float Y2 = (float)(height - (float)(System.Math.Log(itemX2, 2) * lg_size3 + gradient3) + marginTop);
                                    velocity = ValleLia.Tools.CalculationTables.GetPipeVelocity(itemX2, lineP2);
                                    if (this.UseDW)
                                    {
                                        pipeLoss = Application.CalculationTables.GetPressureLossUnitPipe2(lineP2, velocity, roughnessDegree, this.Temperature);
                                    }
                                    else
                                    {
                                        pipeLoss = Application.CalculationTables.GetPressureLossUnitPipeHW(this.Coefficient, lineP2, itemX2);
                                    }
                                    float X2 = (float)(System.Math.Log(pipeLoss, 2) * lg_size + gradient + offsetX + marginLeft);
                                    baseGraphics.DrawLine(pen3, X1, Y1, X2, Y2);
                                    if (loop_count2 == 0)
                                    {
                                        YR1x = X1;
                                        YR1y = Y1;
                                    }
                                    YR2x = X2;
                                    YR2y = Y2;
                                }
                                loop_count2 = loop_count2 + 1;
                            }
                            while (loop_count2 < xValues.Length - 1);
                            //線の作図終了
                        }
                        // Label angle from this curve's first and last drawn points, as for the
                        // velocity curves.
                        double tan_yr = ValleLia.Math.Angle.ToDegree(System.Math.Atan(-(YR2y - YR1y) / (YR2x - YR1x)));

                        var lineP3 = lineP * 0.001;
                        // Each size label sits where that size carries MemoryVelocity; for
                        // example, the 52.9 mm curve is labelled at its flow for 1.25 and shows
                        // the nominal size at the same index.
                        double mean = Application.CalculationTables.GetFlowVolume(lineP3, MemoryVelocity);
                        double loss3;
                        if (this.UseDW)
                        {
                            loss3 = Application.CalculationTables.GetPressureLossUnitPipe2(lineP3, MemoryVelocity, roughnessDegree, this.Temperature);
                        }
                        else
                        {
                            loss3 = Application.CalculationTables.GetPressureLossUnitPipeHW(this.Coefficient, lineP3, mean);
                        }
                        float Xx = (float)(System.Math.Log(loss3, 2) * lg_size + gradient + offsetX + marginLeft);
                        float Yy = (float)(height - (float)(System.Math.Log(mean, 2) * lg_size3 + gradient3) + marginTop - 1);
                        baseGraphics.TranslateTransform(Xx, Yy);
                        baseGraphics.RotateTransform((float)(-tan_yr));
                        double item = moji[release_count2];
                        string textM = item.ToString();
                        sizeF2 = baseGraphics.MeasureString(textM, font1);
                        float yMoji = -sizeF2.Height;
                        float xMoji = -(sizeF2.Width * 0.5f);
                        baseGraphics.FillRectangle(brush2, xMoji, yMoji, sizeF2.Width, sizeF2.Height);
                        float point_y = -sizeF2.Height;
                        baseGraphics.DrawString(textM, font1, brush1, -(sizeF2.Width * 0.5f), point_y);
                        baseGraphics.RotateTransform((float)tan_yr);
                        baseGraphics.TranslateTransform(-Xx, -Yy);

                        release_count2 = release_count2 + 1;
                    }
                    while (release_count2 < axisHightP.Length);
                }
            }

            // Clipping ends here, so the frame is drawn unclipped over the plot area's edge.
            baseGraphics.ResetClip();
            baseGraphics.DrawRectangle(pen3, offsetX + marginLeft, marginTop, width, height);
            pen1.Dispose();
            pen2.Dispose();
            pen3.Dispose();
            pen4.Dispose();
            pen5.Dispose();
            font1.Dispose();
            font2.Dispose();
            brush2.Dispose();
            brush1.Dispose();
            GC.KeepAlive(this);
            // Always true; neither caller reads the result.
            return true;
        }

        /// <summary>
        /// Nominal sizes shown on the curves and in the suggestion. In flowMeasureMode these are
        /// the caller's outSizies; otherwise a new table is built for the selected pipe type.
        /// </summary>
        private double[] GetSizeArray()
        {
            if (this.flowMeasureMode)
            {
                return this.outSizies;
            }
            else
            {
                int index = this.comboBoxWithHeadlineRoughnessDegree.SelectedIndex;
                switch (index)
                {
                    case 0:
                        {
                            // Entry order must match the inner-size table of the same case in
                            // GetInnerSizeArray, index for index.
                            double[] sizies = new double[MemorySizeY];
                            sizies[0] = 15;
                            sizies[1] = 20;
                            sizies[2] = 25;
                            sizies[3] = 32;
                            sizies[4] = 40;
                            sizies[5] = 50;
                            sizies[6] = 65;
                            sizies[7] = 80;
                            sizies[8] = 90;
                            sizies[9] = 100;
                            sizies[10] = 125;
                            sizies[11] = 150;
                            sizies[12] = 200;
                            sizies[13] = 250;
                            sizies[14] = 300;
                            return sizies;
                        }
                    case 1:
                        {
                            double[] sizies = new double[MemorySizeY];
                            sizies[0] = 13;
                            sizies[1] = 20;
                            sizies[2] = 25;
                            sizies[3] = 30;
                            sizies[4] = 40;
                            sizies[5] = 50;
                            sizies[6] = 60;
                            sizies[7] = 75;
                            sizies[8] = 80;
                            sizies[9] = 100;
                            sizies[10] = 125;
                            sizies[11] = 150;
                            sizies[12] = 200;
                            sizies[13] = 250;
                            sizies[14] = 300;
                            return sizies;
                        }
                    case 2:
                        {
                            // This case has 13 entries starting at 20; its inner table in
                            // GetInnerSizeArray also has 13.
                            double[] sizies = new double[13];
                            sizies[0] = 20;
                            sizies[1] = 25;
                            sizies[2] = 32;
                            sizies[3] = 40;
                            sizies[4] = 50;
                            sizies[5] = 65;
                            sizies[6] = 80;
                            sizies[7] = 100;
                            sizies[8] = 125;
                            sizies[9] = 150;
                            sizies[10] = 200;
                            sizies[11] = 250;
                            sizies[12] = 300;
                            return sizies;
                        }
                    case 3:
                        {
                            double[] sizies = new double[MemorySizeY];
                            sizies[0] = 15;
                            sizies[1] = 20;
                            sizies[2] = 25;
                            sizies[3] = 32;
                            sizies[4] = 40;
                            sizies[5] = 50;
                            sizies[6] = 65;
                            sizies[7] = 80;
                            sizies[8] = 90;
                            sizies[9] = 100;
                            sizies[10] = 125;
                            sizies[11] = 150;
                            sizies[12] = 200;
                            sizies[13] = 250;
                            sizies[14] = 300;
                            return sizies;
                        }
                }
            }
            // Reached with no selection or an index outside 0..3; callers then receive null.
            return null;
        }

        /// <summary>
        /// Inner diameters in mm used for the calculations, with the same length and order as
        /// GetSizeArray's table for each case.
        /// </summary>
        private double[] GetInnerSizeArray()
        {
            if (this.flowMeasureMode)
            {
                return this.innerSizies;
            }
            else
            {
                int index = this.comboBoxWithHeadlineRoughnessDegree.SelectedIndex;
                switch (index)
                {
                    case 0:
                        {
                            double[] sizies = new double[MemorySizeY];
                            sizies[0] = 16.1;
                            sizies[1] = 21.6;
                            sizies[2] = 27.6;
                            sizies[3] = 35.7;
                            sizies[4] = 41.6;
                            sizies[5] = 52.9;
                            sizies[6] = 67.9;
                            sizies[7] = 80.7;
                            sizies[8] = 93.2;
                            sizies[9] = 105.3;
                            sizies[10] = 130.8;
                            sizies[11] = 155.2;
                            sizies[12] = 204.7;
                            sizies[13] = 254.2;
                            sizies[14] = 304.7;
                            return sizies;
                        }
                    case 1:
                        {
                            double[] sizies = new double[MemorySizeY];
                            sizies[0] = 14.3;
                            sizies[1] = 20.2;
                            sizies[2] = 26.6;
                            sizies[3] = 31.6;
                            sizies[4] = 40.3;
                            sizies[5] = 46.2;
                            sizies[6] = 57.5;
                            sizies[7] = 73.3;
                            sizies[8] = 85.1;
                            sizies[9] = 110.3;
                            sizies[10] = 135.8;
                            sizies[11] = 159.2;
                            sizies[12] = 210.3;
                            sizies[13] = 261.4;
                            sizies[14] = 312.5;
                            return sizies;
                        }
                    case 2:
                        {
                            // Thirteen entries, matching the nominal table of case 2.
                            double[] sizies = new double[13];
                            sizies[0] = 18.6;
                            sizies[1] = 24.6;
                            sizies[2] = 32.7;
                            sizies[3] = 38.6;
                            sizies[4] = 49.9;
                            sizies[5] = 64.9;
                            sizies[6] = 76.7;
                            sizies[7] = 101.3;
                            sizies[8] = 126.8;
                            sizies[9] = 150.2;
                            sizies[10] = 199.7;
                            sizies[11] = 248.2;
                            sizies[12] = 298.7;
                            return sizies;
                        }
                    case 3:
                        {
                            double[] sizies = new double[MemorySizeY];
                            sizies[0] = 16.1;
                            sizies[1] = 21.4;
                            sizies[2] = 27.2;
                            sizies[3] = 35.5;
                            sizies[4] = 41.2;
                            sizies[5] = 52.7;
                            sizies[6] = 65.9;
                            sizies[7] = 78.1;
                            sizies[8] = 90.2;
                            sizies[9] = 102.3;
                            sizies[10] = 126.6;
                            sizies[11] = 151.0;
                            sizies[12] = 199.9;
                            sizies[13] = 248.8;
                            sizies[14] = 297.9;
                            return sizies;
                        }
                }
            }
            // No selection or an unknown index gives null, which makes CreatePicture skip the size
            // curves.
            return null;
        }

        /// <summary>
        /// Saves settings. This button is also the form's CancelButton and returns DialogResult.OK,
        /// so Esc runs this too.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            this.UpdateParameters();
        }

        /// <summary>
        /// Settings are restored on Load, once the controls and layout exist.
        /// </summary>
        private void OptionCalculationPipeDialog_Load(object sender, System.EventArgs e)
        {
            this.AcquireParameters();
        }

        /// <summary>
        /// Redraws so the bitmap always matches the picture box's new size.
        /// </summary>
        private void pictureBox_SizeChanged(object sender, System.EventArgs e)
        {
            this.UpdatePicture();
        }

        /// <summary>
        /// Shows a print dialog preset to the last printer, sets the margins and prints through
        /// OnPrintPage; any exception ends in an error message.
        /// </summary>
        private void buttonPrint_Click(object sender, System.EventArgs e)
        {
            string prefix = "OptionCalculationPipeDialog.";
            try
            {
                System.Drawing.Printing.PrintDocument printDocument = new System.Drawing.Printing.PrintDocument();
                System.Windows.Forms.PrintDialog printDialog = new PrintDialog();
                printDocument.DocumentName = "配管の摩擦損失線図";
                printDialog.AllowCurrentPage = false;
                printDialog.AllowPrintToFile = false;
                printDialog.AllowSelection = false;
                printDialog.AllowSomePages = false;
                printDialog.Document = printDocument;
                printDialog.UseEXDialog = true;
                if (printDialog.PrinterSettings != null)
                {
                    // An empty or missing stored name leaves the dialog's default printer in
                    // place.
                    string s = Application.Parameters.GetString(prefix + "PrinterName", "");
                    if (!string.IsNullOrEmpty(s))
                    {
                        printDialog.PrinterSettings.PrinterName = s;
                    }
                }
                if (printDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Each margin starts at the printer's hard margin and is raised to at least
                    // MinimumMargin; a hard margin of 25 becomes 39, while one of 50 stays 50.
                    int hmainx = (int)printDocument.DefaultPageSettings.HardMarginX;
                    printDocument.DefaultPageSettings.Margins.Left = hmainx;
                    int hmarginx = (int)printDocument.DefaultPageSettings.HardMarginX;
                    printDocument.DefaultPageSettings.Margins.Right = hmarginx;
                    int hmaginY = (int)printDocument.DefaultPageSettings.HardMarginY;
                    printDocument.DefaultPageSettings.Margins.Top = hmaginY;
                    int hmaginy = (int)printDocument.DefaultPageSettings.HardMarginY;
                    printDocument.DefaultPageSettings.Margins.Bottom = hmaginy;
                    if (printDocument.DefaultPageSettings.Margins.Left < MinimumMargin)
                    {
                        printDocument.DefaultPageSettings.Margins.Left = MinimumMargin;
                    }
                    if (printDocument.DefaultPageSettings.Margins.Right < MinimumMargin)
                    {
                        printDocument.DefaultPageSettings.Margins.Right = MinimumMargin;
                    }
                    if (printDocument.DefaultPageSettings.Margins.Top < MinimumMargin)
                    {
                        printDocument.DefaultPageSettings.Margins.Top = MinimumMargin;
                    }
                    if (printDocument.DefaultPageSettings.Margins.Bottom < MinimumMargin)
                    {
                        printDocument.DefaultPageSettings.Margins.Bottom = MinimumMargin;
                    }
                    // OnPrintPage draws the chart using the margin bounds that follow from these
                    // settings.
                    printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.OnPrintPage);
                    // The chosen printer name is stored for next time before validity is checked.
                    if (printDialog.PrinterSettings != null && !string.IsNullOrEmpty(printDialog.PrinterSettings.PrinterName))
                    {
                        Application.Parameters.set_String(prefix + "PrinterName", printDialog.PrinterSettings.PrinterName);
                    }
                    // Printing happens only with valid printer settings; otherwise an error asks
                    // the user to check the printer setup.
                    if (printDialog.PrinterSettings != null && printDialog.PrinterSettings.IsValid)
                    {
                        printDocument.Print();
                    }
                    else
                    {
                        Application.MessageBox.ShowError("印刷することができません。プリンタの設定を確認してください。");
                    }
                }
            }
            catch (System.Exception ex)
            {
                Application.MessageBox.ShowError("印刷することができません。(" + ex.Message + ")");
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws the chart on the page with the screen label bands (60 and 15) and margins derived
        /// from MarginBounds. HasMorePages is never set, so the output is a single page.
        /// </summary>
        private void OnPrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs ev)
        {
            try
            {
                // marginRight becomes PageWidth + 15 − MarginBounds.Right. With page width 827 and
                // margins of 39, marginRight is 54 and the plot width is 827−60−39−54−1 = 673,
                // running from x 99 to 772.
                int labelLength = MemorySizeY - ev.MarginBounds.Right;
                int offsetX = ev.PageBounds.Width + labelLength;
                // Page bottom margin; CreatePicture also reserves marginTop again below the frame
                // for the loss labels and title.
                int labelLength2 = ev.PageBounds.Height - ev.MarginBounds.Bottom;
                this.CreatePicture(ev.Graphics, ev.PageBounds.Width, ev.PageBounds.Height, MemorySizeX, MemorySizeY,
                    ev.MarginBounds.Left, ev.MarginBounds.Top, offsetX, labelLength2, this.RoughnessDegree);
            }
            catch (System.Exception ex)
            {
                // A drawing failure shows an error instead of leaving the print handler.
                Application.MessageBox.ShowError("摩擦損失線図の作成に失敗しました。(" + ex.Message + ")");
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Every input handler runs the same pair: labels and size suggestion first, then the
        /// chart.
        /// </summary>
        private void comboBoxWithHeadlineRoughnessDegree_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateControl();
            this.UpdatePicture();
        }

        private void comboBoxWithHeadlineRoughnessDegree_TextChanged(object sender, EventArgs e)
        {
            this.UpdateControl();
            this.UpdatePicture();
        }

        /// <summary>
        /// Checking enables the flow box and adds the flow marker and suggestion; unchecking
        /// removes them.
        /// </summary>
        private void checkBoxVolume_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateControl();
            this.UpdatePicture();
        }

        private void comboBoxWithUnitVolume_TextChanged(object sender, EventArgs e)
        {
            this.UpdateControl();
            this.UpdatePicture();
        }

        private void textBoxWithHeadlinePressureLossPipe_TextChanged(object sender, EventArgs e)
        {
            this.UpdateControl();
            this.UpdatePicture();
        }

        private void comboBoxWithHeadlineWater_TextChanged(object sender, EventArgs e)
        {
            this.UpdateControl();
            this.UpdatePicture();
        }

        /// <summary>
        /// Switching the method changes which loss function every curve uses and which labels are
        /// visible.
        /// </summary>
        private void comboBoxWithUnit1_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateControl();
            this.UpdatePicture();
        }

        /// <summary>
        /// With disposing true, ReleaseComponents runs and finally guarantees base.Dispose(true);
        /// otherwise only base.Dispose(false) runs.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.ReleaseComponents();
                }
                finally
                {
                    base.Dispose(true);
                }

            }
            else
                base.Dispose(false);
        }
    }
}
