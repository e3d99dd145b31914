/*
 * Provides the settings panel for drawing lines with marks at their ends: a mark type for the
 * start and the end, three size fields, a swap button and a button that opens the standard scale
 * dialog. Values are loaded from and saved to Parameters under fixed keys through
 * AcquireParameters and UpdateParameters. A second panel can be linked with InitContextPanel,
 * which copies that panel's values. Later edits here are pushed back to it, and every edit raises
 * PanelChanged. In ModelTransform mode the visible standard scale is held at 0 while the real
 * value is kept aside for saving.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using System;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using static System.Windows.Forms.AnchorStyles;
using static System.Windows.Forms.DialogResult;
using DialogResult = System.Windows.Forms.DialogResult;
using Label = System.Windows.Forms.Label;
namespace ValleLia.Commands.General
{
    public class LineArrowedCreatePanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
    {
        private Label label1;
        private EdgeMarkComboBox edgeMarkComboBox1;
        private Label label2;
        private EdgeMarkComboBox edgeMarkComboBox2;
        private Label label3;
        private TextBoxWithHeadline textBoxArrowDiameter;
        private TextBoxWithHeadline textBoxArrowLength;
        private TextBoxWithHeadline textBoxArrowWidth;
        private PictureBox pictureBox1;
        private Panel panelArrowSize;
        private FlatButton flatButton1;
        private Button buttonEtc;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Holds the id given to the constructor; it is protected, so derived panels can read it.
        /// </summary>
        protected string cmdID;

        /// <summary>
        /// Raised after every change to a mark selection or a size text, once the linked panel (if
        /// any) has been updated.
        /// </summary>
        public event System.EventHandler PanelChanged;

        /// <summary>
        /// The panel this one mirrors its edits into; it is set by InitContextPanel and stays null
        /// otherwise, in which case edits only raise PanelChanged.
        /// </summary>
        private LineArrowedCreatePanel contextRibbon;

        /// <summary>
        /// Forced to 0 in ModelTransform mode; it is -1 when no value has been stored under its
        /// parameter key.
        /// </summary>
        private double standardScale;

        private Command command;

        /// <summary>
        /// Keeps the real scale while StandardScale is forced to 0, and is the value
        /// UpdateParameters saves outside Specification mode.
        /// </summary>
        private double modelStandardScale;

        public LineArrowedCreatePanel(string id, Command command)
        {
            // If anything before the last line throws, the finally block disposes the half-built
            // control and the exception still reaches the caller.
            bool initialized = false;
            try
            {
                InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                cmdID = id;
                Text = @"作図方法";
                this.command = command;
                initialized = true;
            }
            finally
            {
                if (initialized == false)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Positions and texts come from the resource file; the end combo has Reverse set and the
        /// start combo does not, and each input control is wired to a handler below.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LineArrowedCreatePanel));
            this.label1 = new System.Windows.Forms.Label();
            this.edgeMarkComboBox1 = new ValleLia.Forms.Controls.EdgeMarkComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.edgeMarkComboBox2 = new ValleLia.Forms.Controls.EdgeMarkComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxArrowDiameter = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxArrowLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxArrowWidth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panelArrowSize = new System.Windows.Forms.Panel();
            this.flatButton1 = new ValleLia.Forms.Controls.FlatButton();
            this.buttonEtc = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panelArrowSize.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // edgeMarkComboBox1
            // 
            resources.ApplyResources(this.edgeMarkComboBox1, "edgeMarkComboBox1");
            this.edgeMarkComboBox1.Name = "edgeMarkComboBox1";
            this.edgeMarkComboBox1.Reverse = false;
            this.edgeMarkComboBox1.SelectedEdgeMarkName = "";
            this.edgeMarkComboBox1.SelectedIndexChanged += new System.EventHandler(this.edgeMarkComboBox1_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // edgeMarkComboBox2
            // 
            resources.ApplyResources(this.edgeMarkComboBox2, "edgeMarkComboBox2");
            this.edgeMarkComboBox2.Name = "edgeMarkComboBox2";
            this.edgeMarkComboBox2.Reverse = true;
            this.edgeMarkComboBox2.SelectedEdgeMarkName = "";
            this.edgeMarkComboBox2.SelectedIndexChanged += new System.EventHandler(this.edgeMarkComboBox2_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // textBoxArrowDiameter
            // 
            resources.ApplyResources(this.textBoxArrowDiameter, "textBoxArrowDiameter");
            this.textBoxArrowDiameter.Name = "textBoxArrowDiameter";
            this.textBoxArrowDiameter.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxArrowDiameter.TextChanged += new System.EventHandler(this.textBoxArrowDiameter_TextChanged);
            // 
            // textBoxArrowLength
            // 
            resources.ApplyResources(this.textBoxArrowLength, "textBoxArrowLength");
            this.textBoxArrowLength.Name = "textBoxArrowLength";
            this.textBoxArrowLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxArrowLength.TextChanged += new System.EventHandler(this.textBoxArrowLength_TextChanged);
            // 
            // textBoxArrowWidth
            // 
            resources.ApplyResources(this.textBoxArrowWidth, "textBoxArrowWidth");
            this.textBoxArrowWidth.Name = "textBoxArrowWidth";
            this.textBoxArrowWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.textBoxArrowWidth.TextChanged += new System.EventHandler(this.textBoxArrowWidth_TextChanged);
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // panelArrowSize
            // 
            resources.ApplyResources(this.panelArrowSize, "panelArrowSize");
            this.panelArrowSize.Controls.Add(this.textBoxArrowWidth);
            this.panelArrowSize.Controls.Add(this.textBoxArrowLength);
            this.panelArrowSize.Controls.Add(this.textBoxArrowDiameter);
            this.panelArrowSize.Name = "panelArrowSize";
            // 
            // flatButton1
            // 
            resources.ApplyResources(this.flatButton1, "flatButton1");
            this.flatButton1.ButtonImageKey = "WHChange";
            this.flatButton1.Name = "flatButton1";
            this.flatButton1.ShowImage = true;
            this.flatButton1.ShowText = false;
            this.flatButton1.Click += new System.EventHandler(this.flatButton1_Click);
            // 
            // buttonEtc
            // 
            resources.ApplyResources(this.buttonEtc, "buttonEtc");
            this.buttonEtc.Name = "buttonEtc";
            this.buttonEtc.UseVisualStyleBackColor = true;
            this.buttonEtc.Click += new System.EventHandler(this.buttonEtc_Click);
            // 
            // LineArrowedCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.buttonEtc);
            this.Controls.Add(this.flatButton1);
            this.Controls.Add(this.panelArrowSize);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.edgeMarkComboBox2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.edgeMarkComboBox1);
            this.Name = "LineArrowedCreatePanel";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panelArrowSize.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Converts the start combo's selected mark name to the enum with StringConvert.ToEnum; the
        /// setter selects by enum name, so combo names must match enum member names.
        /// </summary>
        public ValleLia.Drawing.EdgeMark.Type ArrowTypeS
        {
            get
            {
                return StringConvert.ToEnum<ValleLia.Drawing.EdgeMark.Type>(edgeMarkComboBox1.SelectedEdgeMarkName);
            }
            set
            {
                edgeMarkComboBox1.SelectedEdgeMarkName = value.ToString();
            }
        }

        /// <summary>
        /// Same mapping as ArrowTypeS, for the end combo.
        /// </summary>
        public ValleLia.Drawing.EdgeMark.Type ArrowTypeE
        {
            get
            {
                return StringConvert.ToEnum<ValleLia.Drawing.EdgeMark.Type>(edgeMarkComboBox2.SelectedEdgeMarkName);
            }
            set
            {
                edgeMarkComboBox2.SelectedEdgeMarkName = value.ToString();
            }
        }

        /// <summary>
        /// Sizes are held as float in the text boxes; they are saved with set_Double and read back
        /// through GetDouble cast to float.
        /// </summary>
        public float ArrowD
        {
            get
            {
                return textBoxArrowDiameter.ValueSingle;
            }
            set
            {
                textBoxArrowDiameter.ValueSingle = value;
            }
        }

        public float ArrowL
        {
            get
            {
                return textBoxArrowLength.ValueSingle;
            }
            set
            {
                textBoxArrowLength.ValueSingle = value;
            }
        }

        public float ArrowW
        {
            get
            {
                return textBoxArrowWidth.ValueSingle;
            }
            set
            {
                textBoxArrowWidth.ValueSingle = value;
            }
        }

        public double StandardScale
        {
            get { return standardScale; }
            set { standardScale = value; }
        }

        /// <summary>
        /// Defaults when nothing is stored: start Arrow, end None, width 2.0, length 3.0, diameter
        /// 1.5, scale -1.
        /// </summary>
        public virtual void AcquireParameters()
        {
            string name;
            name = "CmdPanel.General.LineArrowedCreatePanel.ArrowTypeS";
            ArrowTypeS = Parameters.GetEnum<ValleLia.Drawing.EdgeMark.Type>(name, EdgeMark.Type.Arrow);
            name = "CmdPanel.General.LineArrowedCreatePanel.ArrowTypeE";
            ArrowTypeE = Parameters.GetEnum<ValleLia.Drawing.EdgeMark.Type>(name, EdgeMark.Type.None);
            name = "CmdPanel.General.LineArrowedCreatePanel.ArrowWidth";
            ArrowW = (float)Parameters.GetDouble(name, 2.0);
            name = "CmdPanel.General.LineArrowedCreatePanel.ArrowLength";
            ArrowL = (float)Parameters.GetDouble(name, 3.0);
            name = "CmdPanel.General.LineArrowedCreatePanel.ArrowDiameter";
            ArrowD = (float)Parameters.GetDouble(name, 1.5);
            name = "CmdPanel.General.LineArrowedCreatePanel.StandardScale";
            StandardScale = Parameters.GetDouble(name, -1);
            // The loaded scale is copied aside before ModelTransform mode can overwrite it with 0,
            // so it survives for saving.
            modelStandardScale = StandardScale;
            if (command.DrawingMode == DrawingMode.ModelTransform)
            {
                StandardScale = 0;  // モデルのオブジェクト生成を許可しないため
            }
        }

        public virtual void UpdateParameters()
        {
            string name;
            name = "CmdPanel.General.LineArrowedCreatePanel.ArrowTypeS";
            Parameters.SetValue<ValleLia.Drawing.EdgeMark.Type>(name, ArrowTypeS);
            name = "CmdPanel.General.LineArrowedCreatePanel.ArrowTypeE";
            Parameters.SetValue<ValleLia.Drawing.EdgeMark.Type>(name, ArrowTypeE);
            name = "CmdPanel.General.LineArrowedCreatePanel.ArrowWidth";
            Parameters.set_Double(name, ArrowW);
            name = "CmdPanel.General.LineArrowedCreatePanel.ArrowLength";
            Parameters.set_Double(name, ArrowL);
            name = "CmdPanel.General.LineArrowedCreatePanel.ArrowDiameter";
            Parameters.set_Double(name, ArrowD);
            // In Specification mode the visible scale is saved; in any other mode the stored-aside
            // value is saved, so in ModelTransform the forced 0 is not written.
            if (command.DrawingMode == DrawingMode.Specification)
            {
                name = "CmdPanel.General.LineArrowedCreatePanel.StandardScale";
                Parameters.set_Double(name, StandardScale);
            }
            else
            {
                double value = modelStandardScale;
                name = "CmdPanel.General.LineArrowedCreatePanel.StandardScale";
                Parameters.set_Double(name, value);
            }
        }

        /// <summary>
        /// Enter moves focus through width, length and diameter in that order, all in group 0.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(textBoxArrowWidth, 0);
            list.Add(textBoxArrowLength, 0);
            list.Add(textBoxArrowDiameter, 0);
        }

        /// <summary>
        /// The values are copied before contextRibbon is assigned, so any change events raised by
        /// these setters cannot write back into the source panel.
        /// </summary>
        public void InitContextPanel(LineArrowedCreatePanel control)
        {
            ArrowTypeS = control.ArrowTypeS;
            ArrowTypeE = control.ArrowTypeE;
            ArrowD = control.ArrowD;
            ArrowL = control.ArrowL;
            ArrowW = control.ArrowW;

            contextRibbon = control;

            SuspendLayout();

            // Compact layout: logical coordinates, starting with a 166x140 size, are converted to
            // device pixels for the current DPI.
            Size = ValleLia.Application.DpiHelper.ToDevice(new System.Drawing.Size(166, 140));

            label1.Location = ValleLia.Application.DpiHelper.ToDevice(new System.Drawing.Point(3, 5));
            label2.Location = ValleLia.Application.DpiHelper.ToDevice(new System.Drawing.Point(3, 27));
            edgeMarkComboBox1.Location = ValleLia.Application.DpiHelper.ToDevice(new System.Drawing.Point(46, 23));
            label3.Location = ValleLia.Application.DpiHelper.ToDevice(new System.Drawing.Point(3, 49));
            edgeMarkComboBox2.Location = ValleLia.Application.DpiHelper.ToDevice(new System.Drawing.Point(46, 45));
            flatButton1.Location = ValleLia.Application.DpiHelper.ToDevice(new System.Drawing.Point(136, 33));
            pictureBox1.Location = ValleLia.Application.DpiHelper.ToDevice(new System.Drawing.Point(0, 68));
            // Makes pictureBox1 a horizontal rule across the full width, one logical pixel tall;
            // Width is already in device units, so it is not converted again.
            pictureBox1.Size = new System.Drawing.Size(Width, ValleLia.Application.DpiHelper.ToDevice(1));
            pictureBox1.ForeColor = System.Drawing.Color.Black;
            panelArrowSize.Location = ValleLia.Application.DpiHelper.ToDevice(new System.Drawing.Point(0, 70));

            ResumeLayout(false);
        }

        /// <summary>
        /// Reads command.SelectDrawingMode, while AcquireParameters and UpdateParameters read
        /// command.DrawingMode.
        /// </summary>
        public void OnModeChanged()
        {
            if (command.SelectDrawingMode == DrawingMode.ModelTransform)
            {
                modelStandardScale = StandardScale;
                StandardScale = 0;  // モデルのオブジェクト生成を許可しないため
            }
            else
            {
                StandardScale = modelStandardScale;
            }
        }


        /// <summary>
        /// Enables only the sizes that some selected mark uses. For example, Arrow and Circle
        /// enable all three; FillCircle and None enable only the diameter; None and None disable
        /// all three.
        /// </summary>
        private void SetEnableSizeControl()
        {
            bool EnableFlagWidth = false;
            bool EnableFlagLength = false;
            bool EnableFlagDiameter = false;

            foreach (ValleLia.Drawing.EdgeMark.Type arrowType in new ValleLia.Drawing.EdgeMark.Type[] { ArrowTypeS, ArrowTypeE })
            {
                switch (arrowType)
                {
                    case ValleLia.Drawing.EdgeMark.Type.None:
                        break;
                    case ValleLia.Drawing.EdgeMark.Type.FillCircle:
                    case ValleLia.Drawing.EdgeMark.Type.Circle:
                        EnableFlagDiameter = true;
                        break;
                    default:
                        EnableFlagWidth = true;
                        EnableFlagLength = true;
                        break;
                }
            }
            textBoxArrowWidth.Enabled = EnableFlagWidth;
            textBoxArrowLength.Enabled = EnableFlagLength;
            textBoxArrowDiameter.Enabled = EnableFlagDiameter;
        }

        private void edgeMarkComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetEnableSizeControl();
            if (contextRibbon != null)
            {
                contextRibbon.ArrowTypeS = this.ArrowTypeS;
            }
            PanelChanged?.Invoke(this, e);
        }

        private void edgeMarkComboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetEnableSizeControl();
            if (contextRibbon != null)
            {
                contextRibbon.ArrowTypeE = this.ArrowTypeE;
            }
            PanelChanged?.Invoke(this, e);
        }

        private void textBoxArrowWidth_TextChanged(object sender, EventArgs e)
        {
            if (contextRibbon != null)
            {
                contextRibbon.ArrowW = this.ArrowW;
            }
            PanelChanged?.Invoke(this, e);
        }

        private void textBoxArrowLength_TextChanged(object sender, EventArgs e)
        {
            if (contextRibbon != null)
            {
                contextRibbon.ArrowL = this.ArrowL;
            }
            PanelChanged?.Invoke(this, e);
        }

        private void textBoxArrowDiameter_TextChanged(object sender, EventArgs e)
        {
            if (contextRibbon != null)
            {
                contextRibbon.ArrowD = this.ArrowD;
            }
            PanelChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Swaps only the start and end mark types; the sizes stay as they are. PanelChanged is
        /// raised only through whatever events the combo setters trigger.
        /// </summary>
        private void flatButton1_Click(object sender, EventArgs e)
        {
            ValleLia.Drawing.EdgeMark.Type type = ArrowTypeS;
            ArrowTypeS = ArrowTypeE;
            ArrowTypeE = type;
        }

        private void buttonEtc_Click(object sender, EventArgs e)
        {
            StandardScaleDialog dialog = new StandardScaleDialog();
            // Places the dialog as a drop-down under buttonEtc, using screen coordinates.
            dialog.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(RectangleToScreen(buttonEtc.Bounds), dialog.Size);
            dialog.StandardScale = StandardScale;
            // Joins the sizes with a full-width comma; with the defaults and '.' as the decimal
            // separator it reads 2，3，1.5.
            dialog.SymbolSize = ArrowW + "，" + ArrowL + "，" + ArrowD;
            dialog.DrawingMode = command.DrawingMode;           
            dialog.StandardScale = StandardScale;

            // Only OK copies the scale back; closing the dialog any other way leaves StandardScale
            // unchanged.
            if (ModalDialog.Show(dialog) == DialogResult.OK)
            {
                StandardScale = dialog.StandardScale;
            }
        }

        // Overrides
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Disposing the container is wrapped so that base.Dispose(true) still runs if it
            // throws; the finalizer path only calls base.Dispose(false).
            if (disposing)
            {
                try
                {
                    var container = components;
                    if (container != null)
                    {
                        container.Dispose();
                    }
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
    }
}
