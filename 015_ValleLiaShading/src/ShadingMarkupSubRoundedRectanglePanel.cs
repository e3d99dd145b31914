/*
 * Hidden, fill-docked options panel for rounded-rectangle markups: it holds pen color, background
 * color, fill, pen width and corner radius. StartDrawingMode loads these settings from
 * Application.Parameters with defaults and shows the panel. EndDrawingMode stores the current
 * values and hides it. StartEditMode copies the MarkupItems parameters into the controls and then
 * turns on editMode. While editMode is on, each control change is passed to ParameterChanged
 * subscribers as a name and a string value until EndEditMode clears the flag and hides the panel.
 */
namespace ValleLia.Shading {
    using Forms.Controls;
    using Math;
    using System;
    using System.Windows.Forms;
    using Application = ValleLia.Application;
    public partial class ShadingMarkupSubRoundedRectanglePanel : UserControl, IMarkupSubPanel {
        /// <summary>
        /// Only while this is true do the change handlers raise ParameterChanged; StartDrawingMode
        /// leaves it untouched.
        /// </summary>
        private bool editMode = false;
        public ShadingMarkupSubRoundedRectanglePanel() {
            InitializeComponent();
            // Called after InitializeComponent so it acts on controls that already exist.
            Application.DpiHelper.SetupDefaultFont(this);
            // Preset pen widths; the selected text is read back through ValueSingle as a float.
            penWidthComboBox.Items.AddRange(new object[] {
            "0.1",
            "0.3",
            "0.5",
            "0.7",
            "1",
            "1.5",
            "2",
            "2.5",
            "3",
            "3.5",
            "4",
            "4.5",
            "5",
            "5.5"});
            // Radius presets; the drawing-mode default of 10 matches the last entry.
            roundedRadiusComboBox.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "7",
            "10"});
            // Hidden until one of the Start methods runs.
            this.Visible = false;
            this.Dock = DockStyle.Fill;
        }
        public event MarkupItemParameterChangedEventHandler ParameterChanged;
        /// <summary>
        /// Reads the event into a local first, so the null check and the call see the same delegate
        /// even if subscribers change between them.
        /// </summary>
        protected void raise_ParameterChanged(string value0, string value1) {
            MarkupItemParameterChangedEventHandler handler = ParameterChanged;
            if (handler != null) {
                handler(value0, value1);
            }
        }
        /// <summary>
        /// Sets the flag directly, without reloading controls or changing visibility.
        /// </summary>
        public bool EditMode {
            get { return editMode; }
            set { editMode = value; }
        }
        public uint PenColor {
            get { return penColorButton.SelectedColor; }
            set { penColorButton.SelectedColor = value; }
        }
        public uint PenBackColor {
            get { return penBackColorButton.SelectedColor; }
            set { penBackColorButton.SelectedColor = value; }
        }
        /// <summary>
        /// The getter returns Checked, which is true for Indeterminate as well as Checked.
        /// </summary>
        public bool FillMode {
            get { return fillCheckBox.Checked; }
            set { fillCheckBox.CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
        }
        public float PenWidth {
            get { return penWidthComboBox.ValueSingle; }
            set { penWidthComboBox.ValueSingle = value; }
        }
        public float RoundedRadius {
            get { return roundedRadiusComboBox.ValueSingle; }
            set { roundedRadiusComboBox.ValueSingle = value; }
        }
        public virtual void StartDrawingMode() {
            const string keyPenColor = "ShadingMarkup.PenColor";
            // These ShadingMarkup keys are the same ones the cloud panel uses, so both panels
            // share one stored set of pen settings. Missing keys fall back to the defaults shown.
            PenColor = Application.Parameters.GetUInt32(keyPenColor, 0xFFFF0000);
            const string keyPenBackColor = "ShadingMarkup.PenBackColor";
            PenBackColor = Application.Parameters.GetUInt32(keyPenBackColor, 0xFFFFFFFF);
            const string keyFillMode = "ShadingMarkup.FillMode";
            FillMode = Application.Parameters.GetBoolean(keyFillMode, false);
            const string keyPenWidth = "ShadingMarkup.PenWidth";
            PenWidth = Application.Parameters.GetSingle(keyPenWidth, 1.5f);
            const string keyRadius = "ShadingMarkup.RoundedRadius";
            // Only the radius has its own key; a missing value gives 10.
            RoundedRadius = Application.Parameters.GetSingle(keyRadius, 10.0f);
            {
                this.Visible = true;
            }
        }
        /// <summary>
        /// Writes the current control values back, so the next drawing session on either panel
        /// starts with them.
        /// </summary>
        public virtual void EndDrawingMode() {
            const string keyPenColor = "ShadingMarkup.PenColor";
            Application.Parameters.set_UInt32(keyPenColor, PenColor);
            const string keyPenBackColor = "ShadingMarkup.PenBackColor";
            Application.Parameters.set_UInt32(keyPenBackColor, PenBackColor);
            const string keyFillMode = "ShadingMarkup.FillMode";
            Application.Parameters.set_Boolean(keyFillMode, FillMode);
            const string keyPenWidth = "ShadingMarkup.PenWidth";
            Application.Parameters.set_Single(keyPenWidth, PenWidth);
            const string keyRadius = "ShadingMarkup.RoundedRadius";
            Application.Parameters.set_Single(keyRadius, RoundedRadius);
            {
                this.Visible = false;
            }
        }
        /// <summary>
        /// For each parameter that is null in markupItems, the matching control is left blank: an
        /// empty color, empty text, or an indeterminate checkbox.
        /// </summary>
        public virtual void StartEditMode(MarkupItems markupItems) {
            string colorValue = markupItems.GetParameter("Color");
            if (colorValue == null) {
                penColorButton.SelectedEmpty = true;
            } else {
                penColorButton.SelectedColor = StringConvert.ToUInt32(colorValue);
            }
            string backColorValue = markupItems.GetParameter("BackColor");
            if (backColorValue == null) {
                penBackColorButton.SelectedEmpty = true;
            } else {
                penBackColorButton.SelectedColor = StringConvert.ToUInt32(backColorValue);
            }
            string penWidthValue = markupItems.GetParameter("PenWidth");
            if (penWidthValue == null) {
                penWidthComboBox.Text = string.Empty;
            } else {
                penWidthComboBox.ValueSingle = StringConvert.ToSingle(penWidthValue);
            }
            string fillValue = markupItems.GetParameter("Fill");
            if (fillValue == null) {
                fillCheckBox.CheckState = System.Windows.Forms.CheckState.Indeterminate;
            } else {
                fillCheckBox.CheckState = StringConvert.ToBoolean(fillValue) ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked;
            }
            string radiusValue = markupItems.GetParameter("Radius");
            if (radiusValue == null) {
                roundedRadiusComboBox.Text = string.Empty;
            } else {
                roundedRadiusComboBox.ValueSingle = StringConvert.ToSingle(radiusValue);
            }
            // Turned on last, so change events fired while the controls were loaded do not echo
            // those values back as edits, provided the flag was off on entry.
            editMode = true;
            this.Visible = true;
        }
        /// <summary>
        /// Only clears the flag and hides the panel; nothing is saved to Application.Parameters.
        /// </summary>
        public virtual void EndEditMode() {
            editMode = false;
            this.Visible = false;
        }
        private void PenColorButton_SelectedColorChanged(object sender, EventArgs e) {
            if (editMode) {
                string value = penColorButton.SelectedColor.ToString();
                raise_ParameterChanged("Color", value);
            }
        }
        private void PenBackColorButton_SelectedColorChanged(object sender, EventArgs e) {
            // Applies in both modes. Fill is disabled only when a real background color of 0 is
            // chosen; an empty selection keeps it enabled.
            fillCheckBox.Enabled = !(!penBackColorButton.SelectedEmpty && (penBackColorButton.SelectedColor == 0));
            if (editMode) {
                string value = penBackColorButton.SelectedColor.ToString();
                raise_ParameterChanged("BackColor", value);
            }
        }
        private void FillCheckBox_CheckedChanged(object sender, EventArgs e) {
            if (editMode) {
                // Sends "True" or "False"; an indeterminate box counts as "True".
                string value = fillCheckBox.Checked.ToString();
                raise_ParameterChanged("Fill", value);
            }
        }
        private void PenWidthComboBox_TextChanged(object sender, EventArgs e) {
            if (editMode) {
                // Raised on each text change with the parsed float as text.
                string value = penWidthComboBox.ValueSingle.ToString();
                raise_ParameterChanged("PenWidth", value);
            }
        }
        private void RoundedRadiusComboBox_TextChanged(object sender, EventArgs e) {
            if (editMode) {
                // Uses the parameter name Radius, the same one StartEditMode reads, which differs
                // from the RoundedRadius settings key.
                string value = roundedRadiusComboBox.ValueSingle.ToString();
                raise_ParameterChanged("Radius", value);
            }
        }
    }
}
