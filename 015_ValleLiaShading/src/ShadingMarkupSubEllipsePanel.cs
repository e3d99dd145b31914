/*
 * Drives a hidden, fill-docked panel whose controls hold a markup's pen colour, back colour, pen
 * width and fill flag. StartDrawingMode loads these four values from Application.Parameters under
 * ShadingMarkup keys, and EndDrawingMode stores them back. StartEditMode copies one markup's
 * parameters into the controls and only then sets editMode. From then on, each control's change
 * handler raises ParameterChanged with the parameter name and its value as text, until EndEditMode
 * stops it. Each Start method shows the panel and each End method hides it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using ValleLia.Forms.Controls;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Math;
using Application = ValleLia.Application;

namespace ValleLia.Shading
{
    public class ShadingMarkupSubEllipsePanel : UserControl, IMarkupSubPanel
    {
        private ValleLia.Forms.Controls.ComboBoxWithHeadline penWidthComboBox;
        private RGBColorButton penBackColorButton;
        private RGBColorButton penColorButton;
        private System.Windows.Forms.CheckBox fillCheckBox;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// While true, the change handlers report edits through ParameterChanged. Drawing mode
        /// never changes this flag.
        /// </summary>
        private bool editMode;

        public ShadingMarkupSubEllipsePanel()
        {
            InitializeComponent();

            Application.DpiHelper.SetupDefaultFont(this);

            ValueList valueList;
            // Entries are added only when a value list with this key exists; otherwise none are
            // added here.
            if ((valueList = Application.ValueLists["PenWidthShadingMarkup"]) != null)
                penWidthComboBox.Items.AddRange(valueList.GetValueArray());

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShadingMarkupSubEllipsePanel));
            this.penWidthComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.penBackColorButton = new RGBColorButton();
            this.penColorButton = new RGBColorButton();
            this.fillCheckBox = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // penWidthComboBox
            // 
            resources.ApplyResources(this.penWidthComboBox, "penWidthComboBox");
            this.penWidthComboBox.Name = "penWidthComboBox";
            this.toolTip1.SetToolTip(this.penWidthComboBox, resources.GetString("penWidthComboBox.ToolTip"));
            this.penWidthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Float;
            this.penWidthComboBox.TextChanged += new System.EventHandler(this.PenWidthComboBox_TextChanged);
            // 
            // penBackColorButton
            // 
            resources.ApplyResources(this.penBackColorButton, "penBackColorButton");
            this.penBackColorButton.Name = "penBackColorButton";
            this.penBackColorButton.RecentKey = "ShadingMarkup";
            this.penBackColorButton.SelectedColor = ((uint)(0u));
            this.toolTip1.SetToolTip(this.penBackColorButton, resources.GetString("penBackColorButton.ToolTip"));
            this.penBackColorButton.SelectedColorChanged += new System.EventHandler(this.PenBackColorButton_SelectedColorChanged);
            // 
            // penColorButton
            // 
            resources.ApplyResources(this.penColorButton, "penColorButton");
            this.penColorButton.EnabledZeroColor = false;
            this.penColorButton.Name = "penColorButton";
            this.penColorButton.RecentKey = "ShadingMarkup";
            this.penColorButton.SelectedColor = ((uint)(0u));
            this.toolTip1.SetToolTip(this.penColorButton, resources.GetString("penColorButton.ToolTip"));
            this.penColorButton.SelectedColorChanged += new System.EventHandler(this.PenColorButton_SelectedColorChanged);
            // 
            // fillCheckBox
            // 
            resources.ApplyResources(this.fillCheckBox, "fillCheckBox");
            this.fillCheckBox.Name = "fillCheckBox";
            this.toolTip1.SetToolTip(this.fillCheckBox, resources.GetString("fillCheckBox.ToolTip"));
            this.fillCheckBox.UseVisualStyleBackColor = true;
            this.fillCheckBox.CheckedChanged += new System.EventHandler(this.FillCheckBox_CheckedChanged);
            // 
            // ShadingMarkupSubEllipsePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.penWidthComboBox);
            this.Controls.Add(this.penBackColorButton);
            this.Controls.Add(this.penColorButton);
            this.Controls.Add(this.fillCheckBox);
            this.Name = "ShadingMarkupSubEllipsePanel";
            this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public event MarkupItemParameterChangedEventHandler ParameterChanged;
        public bool EditMode
        {
            set => editMode = value;
            get => editMode;
        }

        public uint PenColor
        {
            set => penColorButton.SelectedColor = value;
            get => penColorButton.SelectedColor;
        }

        public uint PenBackColor
        {
            set => penBackColorButton.SelectedColor = value;
            get => penBackColorButton.SelectedColor;
        }

        /// <summary>
        /// The setter never writes the indeterminate state. The getter reads CheckBox.Checked,
        /// which is also true for the indeterminate state that StartEditMode sets when Fill is
        /// missing.
        /// </summary>
        public bool FillMode
        {
            set => fillCheckBox.CheckState = value ? CheckState.Checked : CheckState.Unchecked;
            get => fillCheckBox.Checked;
        }

        public float PenWidth
        {
            set => penWidthComboBox.ValueSingle = value;
            get => penWidthComboBox.ValueSingle;
        }

        /// <summary>
        /// Reads each setting with its own default, such as width 1.5, and then shows the panel.
        /// Because editMode is left as it is, changes made here are not reported unless edit mode
        /// is still on.
        /// </summary>
        public virtual void StartDrawingMode()
        {
            this.PenColor = Application.Parameters.GetUInt32("ShadingMarkup.PenColor", 0xFFFF0000);
            this.PenBackColor = Application.Parameters.GetUInt32("ShadingMarkup.PenBackColor", 0xFFFFFFFF);
            this.FillMode = Application.Parameters.GetBoolean("ShadingMarkup.FillMode", false);
            this.PenWidth = Application.Parameters.GetSingle("ShadingMarkup.PenWidth", (float)1.5);
            Visible = true;
        }

        /// <summary>
        /// Writes back under the same keys StartDrawingMode reads, so the next drawing session
        /// starts from these values.
        /// </summary>
        public virtual void EndDrawingMode()
        {
            Application.Parameters.set_UInt32("ShadingMarkup.PenColor", this.PenColor);
            Application.Parameters.set_UInt32("ShadingMarkup.PenBackColor", this.PenBackColor);
            Application.Parameters.set_Boolean("ShadingMarkup.FillMode", this.FillMode);
            Application.Parameters.set_Single("ShadingMarkup.PenWidth", this.PenWidth);
            Visible = false;
        }

        /// <summary>
        /// A missing parameter (null) leaves its control empty or indeterminate instead of falling
        /// back to a default.
        /// </summary>
        public virtual void StartEditMode(MarkupItems markupItems)
        {
            var text = markupItems.GetParameter("Color");
            if (text == null)
                penColorButton.SelectedEmpty = true;
            else
                penColorButton.SelectedColor = StringConvert.ToUInt32(text);

            text = markupItems.GetParameter("BackColor");
            if (text == null)
                penBackColorButton.SelectedEmpty = true;
            else
                penBackColorButton.SelectedColor = StringConvert.ToUInt32(text);

            text = markupItems.GetParameter("PenWidth");
            if (text == null)
                penWidthComboBox.Text = string.Empty;
            else
                penWidthComboBox.ValueSingle = StringConvert.ToSingle(text);

            text = markupItems.GetParameter("Fill");
            if (text == null)
                fillCheckBox.CheckState = CheckState.Indeterminate;
            else
                fillCheckBox.CheckState = StringConvert.ToBoolean(text) ? CheckState.Checked : CheckState.Unchecked;

            // This is set after the controls are filled, so changes made while filling are not
            // reported, provided edit mode was off before the call.
            editMode = true;
            Visible = true;
        }

        public virtual void EndEditMode()
        {
            editMode = false;
            Visible = false;
        }

        private void PenColorButton_SelectedColorChanged(object sender, EventArgs e)
        {
            if (editMode)
                ParameterChanged?.Invoke("Color", penColorButton.SelectedColor.ToString());
        }

        private void PenBackColorButton_SelectedColorChanged(object sender, EventArgs e)
        {
            // Fill is disabled only when a back colour is chosen and equals zero. For example,
            // SelectedEmpty gives enabled, colour 0 gives disabled, and any other colour gives
            // enabled. This runs in every mode.
            fillCheckBox.Enabled = !(!penBackColorButton.SelectedEmpty && penBackColorButton.SelectedColor == 0U);

            if (editMode)
                ParameterChanged?.Invoke("BackColor", penBackColorButton.SelectedColor.ToString());
        }

        private void FillCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (editMode)
                ParameterChanged?.Invoke("Fill", fillCheckBox.Checked.ToString());
        }

        private void PenWidthComboBox_TextChanged(object sender, EventArgs e)
        {
            // Fires on every text change, partial typing included, and sends ValueSingle under the
            // name StartEditMode reads.
            if (editMode)
                ParameterChanged?.Invoke("PenWidth", penWidthComboBox.ValueSingle.ToString());
        }
    }
}
