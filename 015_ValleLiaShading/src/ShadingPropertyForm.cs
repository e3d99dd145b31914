/*
 * A tool window that hosts one replaceable property panel. It restores its bounds when built and
 * saves them when closed, both under one fixed key. Enter and Escape close it. It registers with
 * the form manager when shown and removes itself once closed.
 */
using System;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Shading
{
    public class ShadingPropertyForm : Form, IHelpTopic
    {
        private System.ComponentModel.Container components;

        private System.Windows.Forms.Control propertyPanel;

        /// <summary>
        /// If any setup step throws, the partly built form is disposed before the exception is
        /// rethrown.
        /// </summary>
        public ShadingPropertyForm()
        {
            try
            {
                this.InitializeComponent();

                Application.DpiHelper.SetupDefaultFont(this);

                this.Initialize();
            }
            catch
            {
                this.Dispose();

                throw;
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShadingPropertyForm));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Name = "ShadingPropertyForm";
            this.ShowInTaskbar = false;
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
        /// The setter first detaches the old panel. A non-null new panel is added and moved to
        /// child index 0, the front of the z-order. Setting null only detaches the current panel.
        /// </summary>
        public Control PropertyPanel
        {
            get
            {
                return this.propertyPanel;
            }
            set
            {
                Control control = this.propertyPanel;
                if (control != null)
                {
                    base.Controls.Remove(control);
                }
                this.propertyPanel = value;
                if (value != null)
                {
                    base.Controls.Add(value);

                    control = this.propertyPanel;
                    base.Controls.SetChildIndex(control, 0);
                }
                GC.KeepAlive(this);
            }
        }

        public virtual string GetHelpTopic()
        {
            return "Main.ShadingForm#object_around";
        }

        private void Initialize()
        {
            // Manual placement keeps the default start position from overriding the bounds loaded
            // just below.
            this.StartPosition = FormStartPosition.Manual;

            // OnClosed uses the same key, so the bounds saved on close are the ones restored here.
            // Changing only one of the two keys loses the saved position.
            string controlName = "ShadingPropertyForm2";
            Application.Parameters.GetWindowBounds(controlName, this);

            Bounds = ValleLia.Forms.ControlPaint.BoundsInWorkingArea(Bounds);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Both keys close the form without setting a DialogResult. Returning true marks the key as
        /// handled. Any other key goes to the base handling.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Enter)
            {
                Close();

                return true;
            }
            if (keyData == Keys.Escape)
            {
                Close();

                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            Application.FormManager.AddDropDown(this);

            // The window is moved one pixel and back, so its net position does not change. This is
            // done only in the Normal state, not when minimized or maximized.
            if (this.WindowState == FormWindowState.Normal)
            {
                this.Left += 1;
                this.Left -= 1;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Detaching the panel before the form is disposed keeps it from being disposed along
            // with the form's child controls.
            this.PropertyPanel = null;

            string controlName = "ShadingPropertyForm2";
            Application.Parameters.SetWindowBounds(controlName, this);

            base.OnClosed(e);

            // This runs after base.OnClosed, so Closed handlers run while the form is still
            // registered.
            Application.FormManager.Remove(this);
        }
    }
}
