/*
 * A fixed-size window with no maximize or minimize box, shown outside the taskbar and placed
 * manually by its caller. The constructor only lays out the form and sets its font. The caller
 * must call Initialize to set the icon and title.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms;

namespace ValleLia.Shading
{
    public class ShadingSeparatePanelForm : Form
    {
        private System.ComponentModel.Container components;

        public ShadingSeparatePanelForm()
        {
            try
            {
                this.InitializeComponent();

                Application.DpiHelper.SetupDefaultFont(this);
            }
            catch
            {
                this.Dispose();

                throw;
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(284, 261);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShadingSeparatePanelForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The title is the application description followed by a fixed suffix.
        /// </summary>
        public void Initialize()
        {
            this.Icon = Application.Icon.Shading;

            this.Text = Application.Info.Description + " - " + "ＣＧ";

            GC.KeepAlive(this);
        }

        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);

            // The move of one pixel and back leaves the position unchanged. It happens only when
            // the window is in the Normal state.
            if (this.WindowState == FormWindowState.Normal)
            {
                this.Left += 1;
                this.Left -= 1;
            }
        }
    }
}
