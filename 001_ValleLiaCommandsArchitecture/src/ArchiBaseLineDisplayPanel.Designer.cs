using System;
using System.Windows.Forms;
using System.ComponentModel;

using static ValleLia.Application;

namespace ValleLia.Commands.Architecture
{
    /// <summary>
    /// Command child panel holding the include-external option.
    /// </summary>
    public partial class ArchiBaseLineDisplayPanel : UserControl, ICommandChildPanel
    {
        private CheckBox includeExternalCheckBox;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArchiBaseLineDisplayPanel));
            this.includeExternalCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // includeExternalCheckBox
            // 
            resources.ApplyResources(this.includeExternalCheckBox, "includeExternalCheckBox");
            this.includeExternalCheckBox.Checked = true;
            this.includeExternalCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.includeExternalCheckBox.Name = "includeExternalCheckBox";
            this.includeExternalCheckBox.UseVisualStyleBackColor = true;
            this.includeExternalCheckBox.CheckedChanged += new System.EventHandler(this.IncludeExternalCheckBox_CheckedChanged);
            // 
            // ArchiBaseLineDisplayPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.includeExternalCheckBox);
            this.Name = "ArchiBaseLineDisplayPanel";
            this.ResumeLayout(false);

        }
        #region Constructor and Dispose
        /// <summary>
        /// Creates and returns a new instance of ArchiBaseLineDisplayPanel.
        /// </summary>
        public ArchiBaseLineDisplayPanel()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);

            Text = "Target";

            // From a form that does not need saving parameters (like
            // Settings), this could be set to false.
            this.SaveParameters = true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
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
        #endregion
    }
}
