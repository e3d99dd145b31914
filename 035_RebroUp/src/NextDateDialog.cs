/*
 * A small fixed-size modal form, laid out in code, with three radio buttons and OK and Cancel. The
 * caller shows it, checks the DialogResult, and then reads NextType and NextValue. Both are
 * computed from the checked button each time they are read. VersionNew must be set before
 * NextValue is read with the New option checked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RebroUp
{
    /// <summary>
    /// Asked when the update dialog closes without updating: when to notify the update again.
    /// NextType is "Day", "Week" or "New"; NextValue is the day of the choice for "Day" and "Week",
    /// the offered version for "New" (not notified again until a newer one).
    /// </summary>
    public class NextDateDialog : Form
    {
        private RadioButton radioButtonDay;
        private RadioButton radioButtonWeek;
        private RadioButton radioButtonNew;
        private Button buttonOK;
        private Button buttonCancel;

        /// <summary>
        /// The offered version, 「0.0.0.0」形式
        /// </summary>
        public string VersionNew;

        public NextDateDialog()
        {
            this.radioButtonDay = new RadioButton();
            this.radioButtonWeek = new RadioButton();
            this.radioButtonNew = new RadioButton();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();

            this.radioButtonDay.Text = "Notify again after a day";
            // Day is checked from the start, so pressing OK without a change gives NextType "Day".
            this.radioButtonDay.Checked = true;
            this.radioButtonWeek.Text = "Notify again one week later";
            this.radioButtonNew.Text = "Do not notify until a new update";
            int y = 12;
            // The three buttons share the form as their container, so WinForms keeps only one of
            // them checked. They are stacked 28 pixels apart from y = 12, which leaves y = 96
            // after the loop.
            foreach (RadioButton radio in new RadioButton[] { this.radioButtonDay, this.radioButtonWeek, this.radioButtonNew })
            {
                radio.Location = new Point(16, y);
                radio.Size = new Size(300, 24);
                this.Controls.Add(radio);
                y += 28;
            }
            this.buttonOK.Text = "OK";
            // With DialogResult set on the buttons, a click closes a modal ShowDialog with that
            // result and needs no click handler.
            this.buttonOK.DialogResult = DialogResult.OK;
            // The buttons sit 8 pixels below the last radio button (y = 104), and the client area
            // is y + 44 = 140 pixels high.
            this.buttonOK.Location = new Point(150, y + 8);
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(235, y + 8);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);

            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(330, y + 44);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
        }

        public string NextType {
            get {
                if (this.radioButtonWeek.Checked)
                {
                    return "Week";
                }
                // Week is tested first. When neither Week nor New is checked, the answer is Day.
                return this.radioButtonNew.Checked ? "New" : "Day";
            }
        }

        public string NextValue {
            get {
                if (this.radioButtonNew.Checked)
                {
                    // This is null if the caller never set VersionNew.
                    return this.VersionNew;
                }
                // For Day and Week this is today's date, not the date of the next notice. The '/'
                // in the format is replaced by the current culture's date separator.
                return DateTime.Now.ToString("yyyy/MM/dd");
            }
        }
    }
}
