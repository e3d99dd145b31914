/*
 * Small pop-up form holding one checkbox for the include-external option, opened by
 * LinkedChartCreatePanel. IncludeExternal reads and writes the checkbox directly, and each
 * checkbox change is re-raised as IncludeExternalChanged with the form as sender. While shown, the
 * form is registered with FormManager as a drop-down, and it is removed once closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// ドロップダウンフォーム
    /// </summary>
    public class LinkedChartCreatePanelDropDown : Form
    {
        private CheckBox includeExternalCheckBox;
        private System.ComponentModel.Container components = null;

        public LinkedChartCreatePanelDropDown()
        {
            InitializeComponent();

            // ダイアログフォント設定
            DpiHelper.SetupDefaultFont(this);

            // Replaces the None border set in InitializeComponent, so the form ends up with a
            // tool-window frame.
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkedChartCreatePanelDropDown));
            this.includeExternalCheckBox = new CheckBox();
            this.SuspendLayout();
            // 
            // includeExternalCheckBox
            // 
            resources.ApplyResources(this.includeExternalCheckBox, "includeExternalCheckBox");
            this.includeExternalCheckBox.Name = "includeExternalCheckBox";
            this.includeExternalCheckBox.UseVisualStyleBackColor = true;
            this.includeExternalCheckBox.CheckedChanged += new EventHandler(this.IncludeExternalCheckBox_CheckedChanged);
            // 
            // LinkedChartCreatePanelDropDown
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.includeExternalCheckBox);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LinkedChartCreatePanelDropDown";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        public bool IncludeExternal
        {
            get { return includeExternalCheckBox.Checked; }
            set { includeExternalCheckBox.Checked = value; }
        }

        public event EventHandler IncludeExternalChanged;

        protected void raise_IncludeExternalChanged(object sender, EventArgs e)
        {
            if (IncludeExternalChanged != null)
                IncludeExternalChanged(sender, e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Registration happens when the form is shown and is undone in OnFormClosed, so the
            // two overrides must stay paired.
            FormManager.AddDropDown(this);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            FormManager.Remove(this);
        }

        private void IncludeExternalCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Sends the form itself as sender; the panel's handler relies on this to read
            // IncludeExternal back.
            raise_IncludeExternalChanged(this, EventArgs.Empty);
        }
    }
}
