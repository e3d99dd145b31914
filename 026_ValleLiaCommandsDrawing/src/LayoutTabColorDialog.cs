/*
 * A fixed-size modal dialog that wraps an RGB palette control with OK and Cancel buttons to pick a
 * layout tab color as a uint. The constructor builds the controls, applies the default font and
 * sets the palette's recent key to "LayoutTab". CalcBounds places the dialog above a given point,
 * kept inside the working area, and choosing the palette's other-color option closes the dialog
 * with OK.
 */
using System;
using System.ComponentModel;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Math;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Drawing
{
    public class LayoutTabColorDialog : Form
    {
        private System.ComponentModel.Container components;
        private Button cancelButton;
        private Button okButton;
        private RGBColorPalette rgbColorPalette;
        public LayoutTabColorDialog()
        {
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                rgbColorPalette.RecentKey = "LayoutTab";
                GC.KeepAlive(this);
            }
            catch (Exception)
            {
                // If setup throws, the partly built form is disposed before the exception is
                // rethrown.
                base.Dispose(true);
                throw;
            }
        }
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayoutTabColorDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.rgbColorPalette = new ValleLia.Forms.Controls.RGBColorPalette();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // rgbColorPalette
            // 
            resources.ApplyResources(this.rgbColorPalette, "rgbColorPalette");
            this.rgbColorPalette.Name = "rgbColorPalette";
            this.rgbColorPalette.SelectOtherColor += new System.EventHandler(this.RgbColorPalette_SelectOtherColor);
            // 
            // LayoutTabColorDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.rgbColorPalette);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LayoutTabColorDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
        public uint SelectedColor
        {
            get
            {
                var selectedColot = rgbColorPalette.SelectedColor;
                GC.KeepAlive(this);
                return selectedColot;
            }
            set
            {
                rgbColorPalette.SelectedColor = value;
                GC.KeepAlive(this);
            }
        }

        public void CalcBounds(Point leftBottom)
        {
            // For example, a point (100, 500) with Height 300 gives top 200, so the dialog's
            // bottom edge sits at the given point.
            int top = leftBottom.Y - Height;
            Rectangle rc = new Rectangle(leftBottom.X, top, Width, Height);
            rc = ValleLia.Forms.ControlPaint.BoundsInWorkingArea(rc);
            Bounds = rc;
            GC.KeepAlive(this);
        }

        private void RgbColorPalette_SelectOtherColor(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it with OK, as if the OK button were
            // pressed.
            DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    components?.Dispose();
                    GC.KeepAlive(this);
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
