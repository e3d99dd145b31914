/*
 * Gathers the move command's options: input mode, vector type, a three-part vector, alignment and
 * sleeve expansion, plus a route-divide button and a hidden symbol-mode box. As in the other
 * panels, a context copy set up by InitContextPanel forwards each change into its ribbon panel
 * through OnChanged, and the ribbon panel raises the command events. Only VectorType and
 * IsSleeveExpand are kept in the parameters.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// Panel of the move command: the move vector (picked or typed, on the drawing plane or in
    /// space), alignment of several entities, sleeve expansion and the route divide button.
    /// </summary>
    public class MovePanel : UserControl, ICommandChildPanel
    {
        public event EventHandler InputModeChanged;
        public event EventHandler VectorTypeChanged;
        public event EventHandler VectorChanged;
        public event EventHandler AlignmentChanged;
        public event EventHandler ExpandChanged;
        public event EventHandler RouteDivide;

        private CheckBox inputModeCheckBox;
        private ComboBox vectorTypeComboBox;
        private NumericUpDown[] vectorBoxes;
        private CheckBox alignmentCheckBox;
        private CheckBox sleeveExpandCheckBox;
        private CheckBox designSymbolModeCheckBox;
        private Button routeDivideButton;
        private MovePanel contextRibbon = null;     // コンテクストパネルの元のパネル

        public MovePanel()
        {
            InitializeComponent();
            this.Text = "移動";
        }

        /// <summary>
        /// Each control forwards its changes through OnChanged with a lambda that copies its value
        /// into the ribbon panel. Every vector box raises VectorChanged and copies the whole
        /// Vector, so typing one component still sends all three. The symbol-mode box has no
        /// handler and starts hidden. The route-divide button starts disabled and raises
        /// RouteDivide directly, without forwarding to a ribbon panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.inputModeCheckBox = new CheckBox();
            this.inputModeCheckBox.Text = "数値入力";
            this.inputModeCheckBox.SetBounds(4, 4, 90, 21);
            this.inputModeCheckBox.CheckedChanged += (s, e) => OnChanged(InputModeChanged, c => c.InputMode = InputMode, e);
            this.vectorTypeComboBox = new ComboBox();
            this.vectorTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.vectorTypeComboBox.Items.AddRange(new object[] { "平面", "矢印" });
            this.vectorTypeComboBox.SelectedIndex = 0;
            this.vectorTypeComboBox.SetBounds(100, 4, 70, 21);
            this.vectorTypeComboBox.SelectedIndexChanged += (s, e) => OnChanged(VectorTypeChanged, c => c.VectorType = VectorType, e);
            this.vectorBoxes = new NumericUpDown[3];
            for (int i = 0; i < 3; i++)
            {
                var vectorBox = new NumericUpDown();
                vectorBox.DecimalPlaces = 1;
                vectorBox.Minimum = -1000000000;
                vectorBox.Maximum = 1000000000;
                vectorBox.SetBounds(4 + i * 84, 30, 80, 21);
                vectorBox.ValueChanged += (s, e) => OnChanged(VectorChanged, c => c.Vector = Vector, e);
                this.vectorBoxes[i] = vectorBox;
            }
            this.alignmentCheckBox = new CheckBox();
            this.alignmentCheckBox.Text = "揃える";
            this.alignmentCheckBox.SetBounds(4, 56, 80, 21);
            this.alignmentCheckBox.CheckedChanged += (s, e) => OnChanged(AlignmentChanged, c => c.Alignment = Alignment, e);
            this.sleeveExpandCheckBox = new CheckBox();
            this.sleeveExpandCheckBox.Text = "スリーブも移動";
            this.sleeveExpandCheckBox.SetBounds(88, 56, 120, 21);
            this.sleeveExpandCheckBox.CheckedChanged += (s, e) => OnChanged(ExpandChanged, c => c.IsSleeveExpand = IsSleeveExpand, e);
            this.designSymbolModeCheckBox = new CheckBox();
            this.designSymbolModeCheckBox.Text = "記号モード";
            this.designSymbolModeCheckBox.SetBounds(212, 56, 100, 21);
            this.designSymbolModeCheckBox.Visible = false;
            this.routeDivideButton = new Button();
            this.routeDivideButton.Text = "ルート分割";
            this.routeDivideButton.SetBounds(256, 4, 90, 23);
            this.routeDivideButton.Enabled = false;
            this.routeDivideButton.Click += (s, e) => RouteDivide?.Invoke(this, e);
            this.Controls.Add(this.inputModeCheckBox);
            this.Controls.Add(this.vectorTypeComboBox);
            this.Controls.AddRange(this.vectorBoxes);
            this.Controls.Add(this.alignmentCheckBox);
            this.Controls.Add(this.sleeveExpandCheckBox);
            this.Controls.Add(this.designSymbolModeCheckBox);
            this.Controls.Add(this.routeDivideButton);
            this.Name = "MovePanel";
            this.Size = new System.Drawing.Size(360, 82);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// A context copy hands the change on to its ribbon panel, whose own handler notifies the
        /// command.
        /// </summary>
        private void OnChanged(EventHandler handler, Action<MovePanel> copy, EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                copy(this.contextRibbon);
                return;
            }
            handler?.Invoke(this, e);
        }

        /// <summary>True when the vector is typed instead of picked.</summary>
        public bool InputMode
        {
            get { return this.inputModeCheckBox.Checked; }
            set { this.inputModeCheckBox.Checked = value; }
        }

        /// <summary>0: X/Y on the drawing plane; 1: a vector given by an arrow (X/Y/Z).</summary>
        public int VectorType
        {
            // The combo starts at index 0; the value is -1 only if nothing is selected.
            get { return this.vectorTypeComboBox.SelectedIndex; }
            set { this.vectorTypeComboBox.SelectedIndex = value; }
        }

        public Point Vector
        {
            get
            {
                // All three boxes are read whatever VectorType is.
                return new Point((double)this.vectorBoxes[0].Value, (double)this.vectorBoxes[1].Value, (double)this.vectorBoxes[2].Value);
            }
            set
            {
                // Each component is clamped on its own, and setting them one at a time can raise
                // VectorChanged up to three times.
                SetBoxValue(this.vectorBoxes[0], value.X);
                SetBoxValue(this.vectorBoxes[1], value.Y);
                SetBoxValue(this.vectorBoxes[2], value.Z);
            }
        }

        public bool Alignment
        {
            get { return this.alignmentCheckBox.Checked; }
            set { this.alignmentCheckBox.Checked = value; }
        }

        public bool IsSleeveExpand
        {
            get { return this.sleeveExpandCheckBox.Checked; }
            set { this.sleeveExpandCheckBox.Checked = value; }
        }

        /// <summary>
        /// Only the visibility is exposed; the box's checked state is read nowhere in this panel.
        /// </summary>
        public bool DesignSymbolModeVisible
        {
            get { return this.designSymbolModeCheckBox.Visible; }
            set { this.designSymbolModeCheckBox.Visible = value; }
        }

        public bool EnableFlatButtonRouteDivide
        {
            get { return this.routeDivideButton.Enabled; }
            set { this.routeDivideButton.Enabled = value; }
        }

        private static void SetBoxValue(NumericUpDown box, double value)
        {
            // Clamped to plus or minus 1,000,000,000; for example, 1.5e9 becomes 1e9.
            decimal d = (decimal)value;
            box.Value = System.Math.Max(box.Minimum, System.Math.Min(box.Maximum, d));
        }

        /// <summary>
        /// Copies the ribbon panel's values into this context panel; later edits here go to it.
        /// </summary>
        public void InitContextPanel(MovePanel control)
        {
            // The values are copied before contextRibbon is set, so they raise this copy's own
            // events and do not write back; the route-divide button's state is not copied.
            InputMode = control.InputMode;
            VectorType = control.VectorType;
            Vector = control.Vector;
            Alignment = control.Alignment;
            IsSleeveExpand = control.IsSleeveExpand;
            DesignSymbolModeVisible = control.DesignSymbolModeVisible;
            this.contextRibbon = control;
        }

        public virtual void AcquireParameters()
        {
            string name = "CmdPanel.Common.MovePanel.";
            // Defaults to 0 (drawing plane) and false when nothing is stored; the handlers stay
            // attached, so loaded values that differ raise VectorTypeChanged or ExpandChanged.
            VectorType = Parameters.GetInt32(name + "VectorType", 0);
            IsSleeveExpand = Parameters.GetBoolean(name + "IsSleeveExpand", false);
        }

        public virtual void UpdateParameters()
        {
            string name = "CmdPanel.Common.MovePanel.";
            Parameters.set_Int32(name + "VectorType", VectorType);
            Parameters.set_Boolean(name + "IsSleeveExpand", IsSleeveExpand);
        }
    }
}
