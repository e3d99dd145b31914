/*
 * Shows a small tool-window drop-down with three check boxes that edit the three subscript flags
 * held by a PartsSearchDlg. When it is shown, the owner's flags are copied into the boxes. When it
 * closes, the boxes are written back, so the owner's flags only change at close. In between, each
 * toggle raises CheckChanged so listeners can react before the write-back. Escape closes the
 * window, which also writes the values back.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms;

namespace ValleLia.Drawing
{
    public partial class PartsSearchCompareSubscriptDlg : Form
    {
        /// <summary>
        /// Owner whose SubscriptChecked1 to 3 are read in OnShown and written in OnClosed. It must
        /// be non-null by then.
        /// </summary>
        private PartsSearchDlg searchDlg;

        public PartsSearchCompareSubscriptDlg(PartsSearchDlg dlg)
        {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            searchDlg = dlg;
        }

        /// <summary>
        /// Raised with null EventArgs whenever a box's state actually changes. This includes
        /// changes made by OnShown loading the owner's values and changes made through the
        /// SubscriptChecked setters.
        /// </summary>
        public event EventHandler CheckChanged;

        public bool SubscriptChecked1
        {
            get { return checkBoxSubscript1.Checked; }
            set { checkBoxSubscript1.Checked = value; }
        }

        public bool SubscriptChecked2
        {
            get { return checkBoxSubscript2.Checked; }
            set { checkBoxSubscript2.Checked = value; }
        }

        public bool SubscriptChecked3
        {
            get { return checkBoxSubscript3.Checked; }
            set { checkBoxSubscript3.Checked = value; }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Application.FormManager.AddDropDown(this);
            // Any box whose loaded value differs from its current state fires CheckChanged here,
            // during showing.
            checkBoxSubscript1.Checked = searchDlg.SubscriptChecked1;
            checkBoxSubscript2.Checked = searchDlg.SubscriptChecked2;
            checkBoxSubscript3.Checked = searchDlg.SubscriptChecked3;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Application.FormManager.Remove(this);
            // The write-back runs after base.OnClosed, so Closed handlers still see the owner's
            // previous flags.
            searchDlg.SubscriptChecked1 = checkBoxSubscript1.Checked;
            searchDlg.SubscriptChecked2 = checkBoxSubscript2.Checked;
            searchDlg.SubscriptChecked3 = checkBoxSubscript3.Checked;
        }

        /// <summary>
        /// Escape closes the drop-down and is consumed; other keys go to the base ProcessCmdKey.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// All three handlers are identical and do not pass on which box changed, so a listener has
        /// to read SubscriptChecked1 to 3 to find out.
        /// </summary>
        private void CheckBoxSubscript1_CheckedChanged(object sender, EventArgs e)
        {
            if (CheckChanged != null)
                CheckChanged(this, null);
        }

        private void CheckBoxSubscript2_CheckedChanged(object sender, EventArgs e)
        {
            if (CheckChanged != null)
                CheckChanged(this, null);
        }

        private void CheckBoxSubscript3_CheckedChanged(object sender, EventArgs e)
        {
            if (CheckChanged != null)
                CheckChanged(this, null);
        }
    }
}
