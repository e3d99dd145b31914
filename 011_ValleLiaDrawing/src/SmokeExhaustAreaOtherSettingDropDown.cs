/*
 * A drop-down form holding a single checkbox, whose checked state is read and written through
 * IsCheckFit. When shown, it registers itself with the application's form manager and replaces its
 * bounds with the result of BoundsInWorkingArea. When closed, it unregisters and raises
 * DropDownClosed. Return and Escape both just close it, with no separate cancel path.
 */
namespace ValleLia.Drawing
{
  using global::System;
  using global::System.Collections.Generic;
  using global::System.ComponentModel;
  using global::System.Drawing;
  using global::System.Data;
  using global::System.Windows.Forms;

  using ValleLia.Forms;
  using ValleLia.Math;
  using Rectangle = System.Drawing.Rectangle;
  
  public class SmokeExhaustAreaOtherSettingDropDown : Form
  {
        private CheckBox fitCheckBox;
        private Container components;

        public event EventHandler DropDownClosed;

        public SmokeExhaustAreaOtherSettingDropDown()
        {
            try
            {
                InitializeComponent();

                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                // This assignment overrides the None border style set in InitializeComponent, so
                // the form ends up with a fixed tool-window frame.
                FormBorderStyle = FormBorderStyle.FixedToolWindow;
            }
            catch
            {
                // If setup fails, the partly built form is disposed before the exception is
                // rethrown.
                base.Dispose(true);
                throw;
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SmokeExhaustAreaOtherSettingDropDown));
            fitCheckBox = new CheckBox();
            SuspendLayout();

            resources.ApplyResources(fitCheckBox, "fitCheckBox");
            fitCheckBox.Name = "fitCheckBox";
            fitCheckBox.UseVisualStyleBackColor = true;

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            ControlBox = false;
            Controls.Add(fitCheckBox);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SmokeExhaustAreaOtherSettingDropDown";
            ShowIcon = false;
            ShowInTaskbar = false;
            ResumeLayout(false);
        }

        public bool IsCheckFit
        {
            get
            {
                return fitCheckBox.Checked;
            }
            set
            {
                fitCheckBox.Checked = value;
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return)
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

            ValleLia.Application.FormManager.AddDropDown(this);
            Rectangle bounds = ValleLia.Forms.ControlPaint.BoundsInWorkingArea(Bounds);
            Bounds = bounds;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            ValleLia.Application.FormManager.Remove(this);
            // The null check lets the form close without error when nothing has subscribed.
            if (DropDownClosed != null)
                DropDownClosed(this, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                try
                {
                    if (components != null)
                        components.Dispose();
                }
                finally
                {
                    // Being in finally, base disposal still runs even if disposing components
                    // throws.
                    base.Dispose(true);
                }
            else
                base.Dispose(false);
        }
  }
}
