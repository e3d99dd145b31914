/*
 * Shows a drop-down settings window whose three check boxes are bound to the application-wide
 * PartsSearchSettings values OnViewport, OnCG and OnMove. Values are loaded when it is shown and
 * saved when it is closed, so edits only take effect at close. Closing with Escape saves as well.
 * A debug button, hidden unless Application.Debug is set, opens a further dialog placed beside it.
 */
using System;
using System.Drawing;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using System.Windows.Forms;
using Message = System.Windows.Forms.Message;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Drawing
{
    public partial class PartsSearchSettingsDlg : Form
    {
        public PartsSearchSettingsDlg()
        {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);

            // Outside debug mode the button stays in the layout but is hidden, so its click
            // handler cannot be reached.
            if (!ValleLia.Application.Debug)
            {
                buttonSettingsDebug.Visible = false;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Application.FormManager.AddDropDown(this);

            checkBoxOnViewport.Checked = ValleLia.Application.PartsSearchSettings.OnViewport;
            checkBoxOnCG.Checked = ValleLia.Application.PartsSearchSettings.OnCG;
            // The box named checkBoxMoveCenter is the one that maps to OnMove.
            checkBoxMoveCenter.Checked = ValleLia.Application.PartsSearchSettings.OnMove;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Application.FormManager.Remove(this);

            // Settings are saved after base.OnClosed, so Closed handlers still see the old values.
            ValleLia.Application.PartsSearchSettings.OnViewport = checkBoxOnViewport.Checked;
            ValleLia.Application.PartsSearchSettings.OnCG = checkBoxOnCG.Checked;
            ValleLia.Application.PartsSearchSettings.OnMove = checkBoxMoveCenter.Checked;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void buttonSettingsDebug_Click(object sender, EventArgs e)
        {
            PartsSearchSettingsDebugDlg dlg = new PartsSearchSettingsDebugDlg();

            Size dlgSize = dlg.Size;

            Rectangle bounds = buttonSettingsDebug.Bounds;
            // The button's rectangle is converted to screen coordinates and, together with the
            // debug dialog's own size, passed to GetDropDownBounds to get the dialog's placement.
            Rectangle screenBounds = RectangleToScreen(bounds);
            Rectangle dlgBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(screenBounds, dlgSize);

            dlg.Bounds = dlgBounds;
            // Shown modeless, with this form as its owner.
            dlg.Show(this);
        }
    }
}
