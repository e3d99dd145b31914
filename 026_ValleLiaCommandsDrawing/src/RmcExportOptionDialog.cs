/*
 * A small borderless tool window whose single checkbox holds an export option, read and set
 * through IncludeExtarnal. Showing the form registers it with FormManager as a drop-down, and
 * closing it removes that registration and then raises ExportOption_CheckedChanged. Subscribers
 * therefore learn the checkbox state once, at close, rather than on each toggle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// RMC 엑스포트 옵션 Form
    /// </summary>
    public class RmcExportOptionDialog : System.Windows.Forms.Form
    {
        private CheckBox checkBoxExternal;
        private System.ComponentModel.Container components = null;

        public RmcExportOptionDialog()
        {
            //
            // Windows Form Designer support
            //
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RmcExportOptionDialog));
            this.checkBoxExternal = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // checkBoxExternal
            // 
            resources.ApplyResources(this.checkBoxExternal, "checkBoxExternal");
            this.checkBoxExternal.Name = "checkBoxExternal";
            this.checkBoxExternal.UseVisualStyleBackColor = true;
            // 
            // RmcExportOptionDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.checkBoxExternal);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RmcExportOptionDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Raised only from OnClosed, never from the checkbox itself, so a handler should read
        /// IncludeExtarnal to get the final choice.
        /// </summary>
        public event System.EventHandler ExportOption_CheckedChanged;

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            FormManager.AddDropDown(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            FormManager.Remove(this);
            // Fires after removal on every close path, including Escape, passing the close
            // arguments on.
            ExportOption_CheckedChanged?.Invoke(this, e);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape closes the form, and returning true marks the key as handled.
            if (Keys.Escape == keyData)
            {
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);

        }

        public bool IncludeExtarnal
        {
            // No backing field is used, so the value always matches the checkbox.
            get => checkBoxExternal.Checked;
            set => checkBoxExternal.Checked = value;
        }
        #region 
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
