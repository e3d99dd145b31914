/*
 * A small tool-window dialog that edits two settings: whether an area is created, and the name of
 * its layer. The layer-name box is enabled only while the checkbox is ticked. That sync runs on
 * every check change and once when the form is shown. Showing the form registers it with
 * FormManager as a drop-down, and closing removes it.
 */
namespace ValleLia.Commands.Parts
{
    using System;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using ValleLia.Forms.Controls;
    using CheckBox = System.Windows.Forms.CheckBox;

    public class SprinklerDesignAreaDialog : Form
    {
        private CheckBox areaCheckBox;
        private TextBoxWithHeadline layerNameTextBox;
        private System.ComponentModel.IContainer components;

        public SprinklerDesignAreaDialog()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SprinklerDesignAreaDialog));
            this.areaCheckBox = new System.Windows.Forms.CheckBox();
            this.layerNameTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.SuspendLayout();
            // 
            // areaCheckBox
            // 
            resources.ApplyResources(this.areaCheckBox, "areaCheckBox");
            this.areaCheckBox.Name = "areaCheckBox";
            this.areaCheckBox.UseVisualStyleBackColor = true;
            this.areaCheckBox.CheckedChanged += new System.EventHandler(this.AreaCheckBox_CheckedChanged);
            // 
            // layerNameTextBox
            // 
            resources.ApplyResources(this.layerNameTextBox, "layerNameTextBox");
            this.layerNameTextBox.Name = "layerNameTextBox";
            // 
            // SprinklerDesignAreaDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.layerNameTextBox);
            this.Controls.Add(this.areaCheckBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SprinklerDesignAreaDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        public bool AreaCreate
        {
            get => this.areaCheckBox.Checked;
            set => this.areaCheckBox.Checked = value;
        }

        public string AreaLayerName
        {
            get => this.layerNameTextBox.Text;
            set => this.layerNameTextBox.Text = value;
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Enter and Escape both close the form and return true, so the key is consumed before
            // the focused control sees it; neither branch tells confirm apart from cancel.
            if (keyData == Keys.Enter)
            {
                this.Close();
                return true;
            }

            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // CheckedChanged fires only on a real change, so this call syncs the text box even
            // when the state never changed.
            this.AreaCheckBox_CheckedChanged(this, null);
            FormManager.AddDropDown(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            FormManager.Remove(this);
        }

        private void AreaCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.layerNameTextBox.Enabled = this.areaCheckBox.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.components?.Dispose();
                }
                finally
                {
                    // The finally block makes the base form dispose even if disposing the
                    // components throws.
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
