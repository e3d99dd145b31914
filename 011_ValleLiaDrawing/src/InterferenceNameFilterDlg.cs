/*
 * Asks the user for a name, taken from the panel's layer list or name list depending on isLayer,
 * and for a choice in comboBoxNameIn. The caller reads SortName and IncludeName after the dialog
 * closes. The panel field must be set before the form loads, because Load fills the name list from
 * it. The comboBoxNameIn choice is restored when the dialog is shown and saved when it closes,
 * under a separate parameter key for each mode. As a result, layer filtering and name filtering
 * each remember their own choice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Drawing
{
    public class InterferenceNameFilterDlg : Form
    {
        private ComboBox comboBoxName;
        private Label label5;
        private ComboBox comboBoxNameIn;
        private Button buttonOK;
        private Button buttonCancel;
        private System.ComponentModel.Container components;

        /// <summary>
        /// isLayer is stored before InitializeComponent. If setup throws, the form is disposed and
        /// the exception is rethrown.
        /// </summary>
        public InterferenceNameFilterDlg(bool isLayer)
        {
            try
            {
                this.isLayer = isLayer;

                this.InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Read in Load, so it must be assigned before Show or ShowDialog; a null panel makes Load
        /// throw.
        /// </summary>
        public InterferencePanel panel;
        public bool isLayer;

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InterferenceNameFilterDlg));

            this.comboBoxName = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBoxNameIn = new System.Windows.Forms.ComboBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // comboBoxName
            // 
            resources.ApplyResources(this.comboBoxName, "comboBoxName");
            this.comboBoxName.FormattingEnabled = true;
            this.comboBoxName.Name = "comboBoxName";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // comboBoxNameIn
            // 
            resources.ApplyResources(this.comboBoxNameIn, "comboBoxNameIn");
            this.comboBoxNameIn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxNameIn.FormattingEnabled = true;
            this.comboBoxNameIn.Items.AddRange(new object[] {
                resources.GetString("comboBoxNameIn.Items"),
                resources.GetString("comboBoxNameIn.Items1")});
            this.comboBoxNameIn.Name = "comboBoxNameIn";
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
            // InterferenceNameFilterDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.comboBoxName);
            this.Controls.Add(this.comboBoxNameIn);
            this.Controls.Add(this.label5);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InterferenceNameFilterDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.InterferenceNameFilterDlg_Load);
            this.ResumeLayout(false);
        }

        public string SortName
        {
            get { return this.comboBoxName.Text; }
        }

        public bool IncludeName
        {
            // True only when the first entry is selected; index 1, or no selection, gives false.
            get { return this.comboBoxNameIn.SelectedIndex == 0; }
        }

        /// <summary>
        /// Shown runs after Load, so the title and the restored index are applied once the list is
        /// filled. Index 0 is used when no value has been saved yet.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            if (this.isLayer)
            {
                this.Text = "レイヤーでのフィルタ";
                this.comboBoxNameIn.SelectedIndex = Application.Parameters.GetInt32("Drawing.InterferenceNameFilterDlg.Layer.comboBoxNameIn", 0);
            }
            else
            {
                this.Text = "名前でのフィルタ";
                this.comboBoxNameIn.SelectedIndex = Application.Parameters.GetInt32("Drawing.InterferenceNameFilterDlg.Name.comboBoxNameIn", 0);
            }
        }

        /// <summary>
        /// Saves the choice on every close, whether the user pressed OK or Cancel.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (this.isLayer)
            {
                Application.Parameters.set_Int32("Drawing.InterferenceNameFilterDlg.Layer.comboBoxNameIn", this.comboBoxNameIn.SelectedIndex);
            }
            else
            {
                Application.Parameters.set_Int32("Drawing.InterferenceNameFilterDlg.Name.comboBoxNameIn", this.comboBoxNameIn.SelectedIndex);
            }
        }

        private void InterferenceNameFilterDlg_Load(object sender, EventArgs e)
        {
            if (this.isLayer)
            {
                this.comboBoxName.Items.AddRange(this.panel.GetLayerList());
            }
            else
            {
                this.comboBoxName.Items.AddRange(this.panel.GetNameList());
            }

            // Setting SelectedIndex to 0 on an empty list would throw, so the first entry is
            // preselected only when the panel returned names.
            if (0 < this.comboBoxName.Items.Count)
            {
                this.comboBoxName.SelectedIndex = 0;
            }
        }
    }
}
