/*
 * A charset dialog for saving data link CSV: its OK and Cancel buttons close it with those
 * results, and its combo box picks the encoding that the Encoding property returns. The chosen
 * index is restored from application parameters when the dialog is shown and stored back when it
 * closes, so the next save offers the same charset.
 */
using static ValleLia.Application;
using System;
using System.Text;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
    public class DataLinkCSVSaveDialog : Form
    {
        private Button buttonOK;
        private Button buttonCancel;
        private Forms.Controls.ComboBoxWithHeadline comboBoxCharset;
        private System.ComponentModel.Container components;

        public DataLinkCSVSaveDialog()
        {
            // If construction throws, the partly built form is disposed in the finally block
            // before the exception leaves the constructor.
            bool success = false;
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                // Set after InitializeComponent, so it replaces the borderless style set there.
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                success = true;
            }
            finally
            {
                if (!success)
                {
                    Dispose(true);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataLinkCSVSaveDialog));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.comboBoxCharset = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // comboBoxCharset
            // 
            resources.ApplyResources(this.comboBoxCharset, "comboBoxCharset");
            this.comboBoxCharset.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCharset.Items.AddRange(new object[] {
            resources.GetString("comboBoxCharset.Items"),
            resources.GetString("comboBoxCharset.Items1")});
            this.comboBoxCharset.Name = "comboBoxCharset";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.comboBoxCharset);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DataLinkCSVSaveDialog";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Index 1 gives UTF-8; any other index, including -1 with nothing selected, gives
        /// Shift_JIS.
        /// </summary>
        public Encoding Encoding
        {
            get
            {
                if (comboBoxCharset.SelectedIndex == 1)
                {
                    Encoding encoding = Encoding.UTF8;
                    GC.KeepAlive(this);
                    return encoding;
                }
                else
                {
                    Encoding encoding = Encoding.GetEncoding("Shift_JIS");
                    GC.KeepAlive(this);
                    return encoding;
                }
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            string key = "CmdPanel.Drawing.DataLinkCSVSaveDialog.CharsetIndex";
            // Falls back to index 0 when no parameter is stored yet.
            comboBoxCharset.SelectedIndex = Application.Parameters.GetInt32(key, 0);

            GC.KeepAlive(this);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            string key;
            key = "CmdPanel.Drawing.DataLinkCSVSaveDialog.CharsetIndex";
            // Stored after the form has closed, whatever button closed it, including Cancel.
            Application.Parameters.set_Int32(key, comboBoxCharset.SelectedIndex);

            GC.KeepAlive(this);
        }
    }
}
