/*
 * Provides the same pen and fill settings panel as the ellipse panel, sharing its ShadingMarkup
 * parameter keys, so a value saved by either panel's EndDrawingMode is what both StartDrawingMode
 * methods read next. Values flow from Application.Parameters into the controls in drawing mode, or
 * from a MarkupItems object in edit mode. Outward they flow only as ParameterChanged events,
 * raised by the control handlers while editMode is true. EndEditMode clears the flag and hides the
 * panel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using ValleLia.Forms.Controls;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Math;
using Application = ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;
using ToolTip = System.Windows.Forms.ToolTip;

namespace ValleLia.Shading
{
    public class ShadingMarkupSubRectanglePanel : UserControl, IMarkupSubPanel
    {
        private ValleLia.Forms.Controls.ComboBoxWithHeadline penWidthComboBox;
        private RGBColorButton penBackColorButton;
        private RGBColorButton penColorButton;
        private CheckBox fillCheckBox;
        private ToolTip toolTip1;
        private IContainer components;

        /// <summary>
        /// Gates every ParameterChanged call below; only StartEditMode, EndEditMode and the
        /// EditMode setter change it.
        /// </summary>
        private bool editMode;

        public ShadingMarkupSubRectanglePanel()
        {
            InitializeComponent();

            Application.DpiHelper.SetupDefaultFont(this);

            ValueList valueList;
            if ((valueList = Application.ValueLists["PenWidthShadingMarkup"]) != null)
                penWidthComboBox.Items.AddRange(valueList.GetValueArray());

            // Hidden until StartDrawingMode or StartEditMode runs; it fills its parent once shown.
            Visible = false;
            Dock = DockStyle.Fill;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(ShadingMarkupSubRectanglePanel));
            this.penWidthComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.penBackColorButton = new ValleLia.Forms.Controls.RGBColorButton();
            this.penColorButton = new ValleLia.Forms.Controls.RGBColorButton();
            this.fillCheckBox = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            componentResourceManager.ApplyResources(this.penWidthComboBox, "penWidthComboBox");
            this.penWidthComboBox.Name = "penWidthComboBox";
            this.toolTip1.SetToolTip(this.penWidthComboBox, componentResourceManager.GetString("penWidthComboBox.ToolTip"));
            this.penWidthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Float;
            this.penWidthComboBox.TextChanged += new System.EventHandler(this.PenWidthComboBox_TextChanged);
            componentResourceManager.ApplyResources(this.penBackColorButton, "penBackColorButton");
            this.penBackColorButton.Name = "penBackColorButton";
            this.penBackColorButton.RecentKey = "ShadingMarkup";
            this.penBackColorButton.SelectedColor = 0U;
            this.toolTip1.SetToolTip(this.penBackColorButton, componentResourceManager.GetString("penBackColorButton.ToolTip"));
            this.penBackColorButton.SelectedColorChanged += new System.EventHandler(this.PenBackColorButton_SelectedColorChanged);
            componentResourceManager.ApplyResources(this.penColorButton, "penColorButton");
            this.penColorButton.EnabledZeroColor = false;
            this.penColorButton.Name = "penColorButton";
            this.penColorButton.RecentKey = "ShadingMarkup";
            this.penColorButton.SelectedColor = 0U;
            this.toolTip1.SetToolTip(this.penColorButton, componentResourceManager.GetString("penColorButton.ToolTip"));
            this.penColorButton.SelectedColorChanged += new System.EventHandler(this.PenColorButton_SelectedColorChanged);
            componentResourceManager.ApplyResources(this.fillCheckBox, "fillCheckBox");
            this.fillCheckBox.Name = "fillCheckBox";
            this.toolTip1.SetToolTip(this.fillCheckBox, componentResourceManager.GetString("fillCheckBox.ToolTip"));
            this.fillCheckBox.UseVisualStyleBackColor = true;
            this.fillCheckBox.CheckedChanged += new System.EventHandler(this.FillCheckBox_CheckedChanged);
            componentResourceManager.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.penWidthComboBox);
            this.Controls.Add(this.penBackColorButton);
            this.Controls.Add(this.penColorButton);
            this.Controls.Add(this.fillCheckBox);
            this.Name = "ShadingMarkupSubRectanglePanel";
            this.toolTip1.SetToolTip(this, componentResourceManager.GetString("$this.ToolTip"));
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public event MarkupItemParameterChangedEventHandler ParameterChanged;

        public bool EditMode
        {
            set => this.editMode = value;
            get => this.editMode;
        }

        public uint PenColor
        {
            set => this.penColorButton.SelectedColor = value;
            get => this.penColorButton.SelectedColor;
        }

        public uint PenBackColor
        {
            set => this.penBackColorButton.SelectedColor = value;
            get => this.penBackColorButton.SelectedColor;
        }

        public bool FillMode
        {
            set => this.fillCheckBox.CheckState = value ? CheckState.Checked : CheckState.Unchecked;
            // Returns true for both Checked and Indeterminate, since CheckBox.Checked is false
            // only when unchecked.
            get => this.fillCheckBox.Checked;
        }

        public float PenWidth
        {
            set => this.penWidthComboBox.ValueSingle = value;
            get => this.penWidthComboBox.ValueSingle;
        }

        /// <summary>
        /// Loads the stored settings, each with its own fallback such as width 1.5f and fill off,
        /// then shows the panel without touching editMode.
        /// </summary>
        public virtual void StartDrawingMode()
        {
            this.PenColor = Application.Parameters.GetUInt32("ShadingMarkup.PenColor", 4294901760U);
            this.PenBackColor = Application.Parameters.GetUInt32("ShadingMarkup.PenBackColor", uint.MaxValue);
            this.FillMode = Application.Parameters.GetBoolean("ShadingMarkup.FillMode", false);
            this.PenWidth = Application.Parameters.GetSingle("ShadingMarkup.PenWidth", 1.5f);
            this.Visible = true;
        }

        /// <summary>
        /// The current control values become the stored values for the next StartDrawingMode of
        /// either panel.
        /// </summary>
        public virtual void EndDrawingMode()
        {
            Application.Parameters.set_UInt32("ShadingMarkup.PenColor", this.PenColor);
            Application.Parameters.set_UInt32("ShadingMarkup.PenBackColor", this.PenBackColor);
            Application.Parameters.set_Boolean("ShadingMarkup.FillMode", this.FillMode);
            Application.Parameters.set_Single("ShadingMarkup.PenWidth", this.PenWidth);
            this.Visible = false;
        }

        /// <summary>
        /// Each of Color, BackColor, PenWidth and Fill is read separately. A null result clears
        /// that control (SelectedEmpty, empty text, indeterminate) rather than keeping its previous
        /// value.
        /// </summary>
        public virtual void StartEditMode(MarkupItems markupItems)
        {
            string parameter = markupItems.GetParameter("Color");
            if (parameter == null)
                this.penColorButton.SelectedEmpty = true;
            else
                this.penColorButton.SelectedColor = StringConvert.ToUInt32(parameter);
            parameter = markupItems.GetParameter("BackColor");
            if (parameter == null)
                this.penBackColorButton.SelectedEmpty = true;
            else
                this.penBackColorButton.SelectedColor = StringConvert.ToUInt32(parameter);
            parameter = markupItems.GetParameter("PenWidth");
            if (parameter == null)
                this.penWidthComboBox.Text = string.Empty;
            else
                this.penWidthComboBox.ValueSingle = StringConvert.ToSingle(parameter);
            parameter = markupItems.GetParameter("Fill");
            // A missing Fill gives Indeterminate; otherwise StringConvert.ToBoolean returning
            // false gives Unchecked and returning true gives Checked.
            this.fillCheckBox.CheckState = parameter == null ? CheckState.Indeterminate : !StringConvert.ToBoolean(parameter) ? CheckState.Unchecked : CheckState.Checked;
            // Enabled only after all four controls are set, so events raised while filling them do
            // not reach ParameterChanged when edit mode was off beforehand.
            this.editMode = true;
            this.Visible = true;
        }

        public virtual void EndEditMode()
        {
            this.editMode = false;
            this.Visible = false;
        }

        /// <summary>
        /// Sends the colour as the decimal text of the uint under the Color name that StartEditMode
        /// reads.
        /// </summary>
        private void PenColorButton_SelectedColorChanged(object sender, EventArgs e)
        {
            if (this.editMode)
                this.ParameterChanged?.Invoke("Color", this.penColorButton.SelectedColor.ToString());
        }

        private void PenBackColorButton_SelectedColorChanged(object sender, EventArgs e)
        {
            // Fill stays usable unless a back colour of exactly zero is selected. An empty
            // selection or colour 5 leaves it enabled, while colour 0 disables it. This runs
            // before, and regardless of, the editMode check.
            this.fillCheckBox.Enabled = (this.penBackColorButton.SelectedEmpty || this.penBackColorButton.SelectedColor != 0U);
            if (this.editMode)
                this.ParameterChanged?.Invoke("BackColor", this.penBackColorButton.SelectedColor.ToString());
        }

        private void FillCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.editMode)
                this.ParameterChanged?.Invoke("Fill", this.fillCheckBox.Checked.ToString());
        }

        private void PenWidthComboBox_TextChanged(object sender, EventArgs e)
        {
            // Raised on each text change, so typing a width reports every intermediate
            // ValueSingle, not only the final one.
            if (this.editMode)
                this.ParameterChanged?.Invoke("PenWidth", this.penWidthComboBox.ValueSingle.ToString());
        }
    }
}
