/*
 * Holds the multiple reproduce settings in combo boxes, check boxes and numeric boxes, and exposes
 * them as typed properties. Every control change goes through OnChanged. On the ribbon panel,
 * OnChanged raises the matching event for the command. On a context copy bound by
 * InitContextPanel, it writes the new values into the ribbon panel instead, and the ribbon panel's
 * own controls then raise the event. AcquireParameters loads the stored settings and
 * UpdateParameters saves them under the same keys; InputMode and Vector are in neither.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Panel of the multiple reproduce command: where the copies go (at points, along a line, over a
    /// range), the counts along X, Y and Z, and the offset typed in input mode.
    /// </summary>
    public class MultiReproducePanel : UserControl, ICommandChildPanel
    {
        /// <summary>
        /// The values match the order of the type combo box items, because ReproduceType casts the
        /// selected index directly; reordering either one breaks the other.
        /// </summary>
        public enum ReproduceTypes
        {
            OnPoint = 0,
            OnLine = 1,
            OnRange = 2,
        }

        public event EventHandler TypeChanged;
        public event EventHandler InputModeChanged;
        public event EventHandler VectorTypeChanged;
        public event EventHandler VectorChanged;
        public event EventHandler NumChanged;

        private ComboBox typeComboBox;
        private CheckBox inputModeCheckBox;
        private ComboBox vectorTypeComboBox;
        private NumericUpDown[] vectorBoxes;
        private NumericUpDown[] numBoxes;
        private CheckBox onLineOverCheckBox;
        /// <summary>
        /// This is null on the ribbon panel. InitContextPanel sets it once, and from then on
        /// OnChanged forwards edits to it instead of raising this panel's events.
        /// </summary>
        private MultiReproducePanel contextRibbon = null;   // コンテクストパネルの元のパネル

        public MultiReproducePanel()
        {
            InitializeComponent();
            this.Text = "複数複製";
        }

        /// <summary>
        /// Each handler passes OnChanged the event to raise and a copier for the one property it
        /// touched. The number boxes and the interval check box both report through NumChanged. The
        /// combo boxes get SelectedIndex 0 before their handlers are attached, so building the
        /// panel raises no event. Vector boxes take ±1e9 with one decimal; number boxes take whole
        /// numbers from 0 to 9999.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.typeComboBox = new ComboBox();
            this.typeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.typeComboBox.Items.AddRange(new object[] { "点に複製", "線上に複製", "範囲に複製" });
            this.typeComboBox.SelectedIndex = 0;
            this.typeComboBox.SetBounds(4, 4, 120, 21);
            this.typeComboBox.SelectedIndexChanged += (s, e) => OnChanged(TypeChanged, c => c.ReproduceType = ReproduceType, e);
            this.inputModeCheckBox = new CheckBox();
            this.inputModeCheckBox.Text = "数値入力";
            this.inputModeCheckBox.SetBounds(130, 4, 90, 21);
            this.inputModeCheckBox.CheckedChanged += (s, e) => OnChanged(InputModeChanged, c => c.InputMode = InputMode, e);
            this.vectorTypeComboBox = new ComboBox();
            this.vectorTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.vectorTypeComboBox.Items.AddRange(new object[] { "平面", "空間" });
            this.vectorTypeComboBox.SelectedIndex = 0;
            this.vectorTypeComboBox.SetBounds(226, 4, 70, 21);
            this.vectorTypeComboBox.SelectedIndexChanged += (s, e) => OnChanged(VectorTypeChanged, c => c.VectorType = VectorType, e);
            this.vectorBoxes = new NumericUpDown[3];
            this.numBoxes = new NumericUpDown[3];
            for (int i = 0; i < 3; i++)
            {
                var vectorBox = new NumericUpDown();
                vectorBox.DecimalPlaces = 1;
                vectorBox.Minimum = -1000000000;
                vectorBox.Maximum = 1000000000;
                vectorBox.SetBounds(4 + i * 84, 30, 80, 21);
                vectorBox.ValueChanged += (s, e) => OnChanged(VectorChanged, c => c.Vector = Vector, e);
                this.vectorBoxes[i] = vectorBox;
                var numBox = new NumericUpDown();
                numBox.Minimum = 0;
                numBox.Maximum = 9999;
                numBox.SetBounds(4 + i * 84, 56, 80, 21);
                numBox.ValueChanged += (s, e) => OnChanged(NumChanged, c => { c.NumX = NumX; c.NumY = NumY; c.NumZ = NumZ; }, e);
                this.numBoxes[i] = numBox;
            }
            this.onLineOverCheckBox = new CheckBox();
            this.onLineOverCheckBox.Text = "間隔で指定";
            this.onLineOverCheckBox.SetBounds(256, 56, 100, 21);
            this.onLineOverCheckBox.CheckedChanged += (s, e) => OnChanged(NumChanged, c => c.IsOnLineOver = IsOnLineOver, e);
            this.Controls.Add(this.typeComboBox);
            this.Controls.Add(this.inputModeCheckBox);
            this.Controls.Add(this.vectorTypeComboBox);
            this.Controls.AddRange(this.vectorBoxes);
            this.Controls.AddRange(this.numBoxes);
            this.Controls.Add(this.onLineOverCheckBox);
            this.Name = "MultiReproducePanel";
            this.Size = new System.Drawing.Size(360, 82);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// A context copy hands the change on to its ribbon panel, whose own handler notifies the
        /// command; the ribbon panel raises the event itself.
        /// </summary>
        private void OnChanged(EventHandler handler, Action<MultiReproducePanel> copy, EventArgs e)
        {
            // Setting the ribbon panel's property changes its control, and that control's handler
            // raises the event on the ribbon panel with the ribbon as sender. A value that is
            // already equal changes nothing, so no event follows.
            if (this.contextRibbon != null)
            {
                copy(this.contextRibbon);
                return;
            }
            handler?.Invoke(this, e);
        }

        public ReproduceTypes ReproduceType
        {
            // The cast assumes SelectedIndex is 0 to 2, which the drop-down list keeps once index
            // 0 has been set.
            get { return (ReproduceTypes)this.typeComboBox.SelectedIndex; }
            set { this.typeComboBox.SelectedIndex = (int)value; }
        }

        /// <summary>True when the offset is typed instead of picked.</summary>
        public bool InputMode
        {
            get { return this.inputModeCheckBox.Checked; }
            set { this.inputModeCheckBox.Checked = value; }
        }

        /// <summary>0: X/Y on the drawing plane; 1: X/Y/Z in space.</summary>
        public int VectorType
        {
            get { return this.vectorTypeComboBox.SelectedIndex; }
            set { this.vectorTypeComboBox.SelectedIndex = value; }
        }

        public Point Vector
        {
            get
            {
                // All three boxes are read whatever VectorType is, so in plane mode Z still
                // carries whatever the Z box holds.
                return new Point((double)this.vectorBoxes[0].Value, (double)this.vectorBoxes[1].Value, (double)this.vectorBoxes[2].Value);
            }
            set
            {
                // Each component is clamped by SetBoxValue; for example, X = 2e9 is stored as 1e9.
                SetBoxValue(this.vectorBoxes[0], value.X);
                SetBoxValue(this.vectorBoxes[1], value.Y);
                SetBoxValue(this.vectorBoxes[2], value.Z);
            }
        }

        public int NumX
        {
            get { return (int)this.numBoxes[0].Value; }
            // Values are clamped to 0..9999, so -3 is stored as 0 and 12000 as 9999.
            set { SetBoxValue(this.numBoxes[0], value); }
        }

        public int NumY
        {
            get { return (int)this.numBoxes[1].Value; }
            set { SetBoxValue(this.numBoxes[1], value); }
        }

        public int NumZ
        {
            get { return (int)this.numBoxes[2].Value; }
            set { SetBoxValue(this.numBoxes[2], value); }
        }

        /// <summary>True when the picked length along the line is the pitch, not the whole span.</summary>
        public bool IsOnLineOver
        {
            get { return this.onLineOverCheckBox.Checked; }
            set { this.onLineOverCheckBox.Checked = value; }
        }

        private static void SetBoxValue(NumericUpDown box, double value)
        {
            // The double-to-decimal cast throws OverflowException for NaN, infinities or values
            // beyond decimal's range, before any clamping happens.
            decimal d = (decimal)value;
            box.Value = System.Math.Max(box.Minimum, System.Math.Min(box.Maximum, d));
        }

        /// <summary>
        /// Copies the ribbon panel's values into this context panel; later edits here go to it.
        /// </summary>
        public void InitContextPanel(MultiReproducePanel control)
        {
            // contextRibbon is assigned last, so while these values are copied OnChanged still
            // sees null and does not write them back into the ribbon panel.
            ReproduceType = control.ReproduceType;
            InputMode = control.InputMode;
            VectorType = control.VectorType;
            Vector = control.Vector;
            NumX = control.NumX;
            NumY = control.NumY;
            NumZ = control.NumZ;
            IsOnLineOver = control.IsOnLineOver;
            this.contextRibbon = control;
        }

        public virtual void AcquireParameters()
        {
            string name = "CmdPanel.Common.MultiReproducePanel.";
            // With no stored values, the panel starts as point type, one copy along X and none
            // along Y and Z.
            ReproduceType = (ReproduceTypes)Parameters.GetInt32(name + "ReproduceType", 0);
            VectorType = Parameters.GetInt32(name + "VectorType", 0);
            NumX = Parameters.GetInt32(name + "NumX", 1);
            NumY = Parameters.GetInt32(name + "NumY", 0);
            NumZ = Parameters.GetInt32(name + "NumZ", 0);
            IsOnLineOver = Parameters.GetBoolean(name + "IsOnLineOver", false);
        }

        public virtual void UpdateParameters()
        {
            string name = "CmdPanel.Common.MultiReproducePanel.";
            // The keys must stay identical to those in AcquireParameters, or stored values will
            // not load back.
            Parameters.set_Int32(name + "ReproduceType", (int)ReproduceType);
            Parameters.set_Int32(name + "VectorType", VectorType);
            Parameters.set_Int32(name + "NumX", NumX);
            Parameters.set_Int32(name + "NumY", NumY);
            Parameters.set_Int32(name + "NumZ", NumZ);
            Parameters.set_Boolean(name + "IsOnLineOver", IsOnLineOver);
        }
    }
}
