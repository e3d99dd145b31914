/*
 * A context-menu control with two radio buttons that mirrors and sets the IsAll flag of the
 * CellListCreatePanel it is given. The constructor builds the controls and then InitParam copies
 * panel.IsAll into the buttons. Only radioButtonAll has a handler, which writes its Checked state
 * back to the panel; because the two buttons sit in the same container and exclude each other,
 * that one state covers both choices.
 */
using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing;

namespace ValleLia.Commands.Drawing
{
    public class CellListCreateContextPanel : UserControl
    {
        private RadioButton radioButtonSel;
        private RadioButton radioButtonAll;
        private System.ComponentModel.IContainer components = null;
        private CellListCreatePanel panel;
        /// <summary>
        /// Stays false until InitParam finishes, so the CheckedChanged raised while the initial
        /// state is copied in does not write back to the panel.
        /// </summary>
        private bool bStarted;

        public CellListCreateContextPanel(CellListCreatePanel panel)
        {
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                bStarted = false;
                this.panel = panel;

                InitParam();
            }
            catch
            {
                // If construction fails, the partly built control is disposed and the exception is
                // rethrown.
                Dispose();
                throw;
            }
        }
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CellListCreateContextPanel));
            this.radioButtonSel = new System.Windows.Forms.RadioButton();
            this.radioButtonAll = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // radioButtonSel
            // 
            resources.ApplyResources(this.radioButtonSel, "radioButtonSel");
            this.radioButtonSel.Name = "radioButtonSel";
            this.radioButtonSel.UseVisualStyleBackColor = true;
            // 
            // radioButtonAll
            // 
            resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
            this.radioButtonAll.Checked = true;
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.TabStop = true;
            this.radioButtonAll.UseVisualStyleBackColor = true;
            this.radioButtonAll.CheckedChanged += new System.EventHandler(this.radioButtonAll_CheckedChanged);
            // 
            // CellListCreateContextPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButtonSel);
            this.Controls.Add(this.radioButtonAll);
            this.Name = "CellListCreateContextPanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private void InitParam()
        {
            if (this.panel != null)
            {
                this.radioButtonAll.Checked = panel.IsAll;
                this.radioButtonSel.Checked = !panel.IsAll;
            }

            bStarted = true;
        }
        #region イベント
        private void radioButtonAll_CheckedChanged(object sender, EventArgs e)
        {
            if (bStarted)
            {
                if (panel != null)
                {
                    panel.IsAll = this.radioButtonAll.Checked;
                }
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region DIS-POSE
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                        components.Dispose();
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
