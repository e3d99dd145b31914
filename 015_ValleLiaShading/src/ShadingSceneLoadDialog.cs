/*
 * Asks where a loaded shading scene should go: a new tab under a typed name, or an existing tab
 * picked from a list. The constructor fills the list and a private copy of the names, and restores
 * the last radio choice from a stored parameter. When the dialog closes with OK in new-tab mode,
 * the closing handler rejects an empty or already used name; the caller then reads TabName.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ComboBox = System.Windows.Forms.ComboBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Shading
{
    public class ShadingSceneLoadDialog : Form
    {
        private RadioButton radioButtonNewTab;
        private RadioButton radioButtonAddToTab;
        private TextBox textBoxNewTabName;
        private ComboBox comboBoxTabNames;
        private Button buttonOK;
        private Button buttonCancel;
        private Container components = null;
        /// <summary>
        /// Copy of the existing names, used only to reject a new tab name that is already taken.
        /// </summary>
        private StringCollection tabNames;

        public ShadingSceneLoadDialog(string[] tabNames, int selectIndex, string defaultTabName)
        {
            // If any step throws, the finally block disposes the half-built form, since the caller
            // never receives it.
            bool initCompleted = false;
            try
            {
                this.InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);

                this.textBoxNewTabName.Text = defaultTabName;
                this.tabNames = new StringCollection();
                if (tabNames.Length > 0)
                {
                    this.comboBoxTabNames.Items.AddRange(tabNames);
                    // selectIndex must be a valid index into tabNames; otherwise the setter throws
                    // and the form is disposed.
                    this.comboBoxTabNames.SelectedIndex = selectIndex;
                    this.tabNames.AddRange(tabNames);
                    string valueName = "Shading.ShadingSceneLoadDialog.NewTab";
                    this.radioButtonNewTab.Checked = Application.Parameters.GetBoolean(valueName, true);
                    this.radioButtonAddToTab.Checked = !this.radioButtonNewTab.Checked;
                }
                else
                {
                    this.radioButtonNewTab.Checked = true;
                    this.radioButtonAddToTab.Checked = false;
                    // With no tabs to add to, only the new-tab choice is possible.
                    this.radioButtonAddToTab.Enabled = false;
                }
                initCompleted = true;
            }
            finally
            {
                if (!initCompleted)
                    this.Dispose(true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ShadingSceneLoadDialog));
            this.radioButtonNewTab = new RadioButton();
            this.radioButtonAddToTab = new RadioButton();
            this.textBoxNewTabName = new TextBox();
            this.comboBoxTabNames = new ComboBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // radioButtonNewTab
            // 
            resources.ApplyResources(this.radioButtonNewTab, "radioButtonNewTab");
            this.radioButtonNewTab.Checked = true;
            this.radioButtonNewTab.Name = "radioButtonNewTab";
            this.radioButtonNewTab.TabStop = true;
            this.radioButtonNewTab.UseVisualStyleBackColor = true;
            this.radioButtonNewTab.CheckedChanged += new EventHandler(this.RadioButtonNewTab_CheckedChanged);
            // 
            // radioButtonAddToTab
            // 
            resources.ApplyResources(this.radioButtonAddToTab, "radioButtonAddToTab");
            this.radioButtonAddToTab.Name = "radioButtonAddToTab";
            this.radioButtonAddToTab.UseVisualStyleBackColor = true;
            // 
            // textBoxNewTabName
            // 
            resources.ApplyResources(this.textBoxNewTabName, "textBoxNewTabName");
            this.textBoxNewTabName.Name = "textBoxNewTabName";
            // 
            // comboBoxTabNames
            // 
            resources.ApplyResources(this.comboBoxTabNames, "comboBoxTabNames");
            this.comboBoxTabNames.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxTabNames.FormattingEnabled = true;
            this.comboBoxTabNames.Name = "comboBoxTabNames";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // ShadingSceneLoadDialog
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.comboBoxTabNames);
            this.Controls.Add(this.textBoxNewTabName);
            this.Controls.Add(this.radioButtonAddToTab);
            this.Controls.Add(this.radioButtonNewTab);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShadingSceneLoadDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler(this.ShadingSceneLoadDialog_FormClosing);
            this.Load += new EventHandler(this.ShadingSceneLoadDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public string TabName
        {
            get
            {
                if (this.radioButtonNewTab.Checked)
                    return this.textBoxNewTabName.Text.Trim();
                return this.comboBoxTabNames.SelectedItem as string;
            }
        }

        private void ShadingSceneLoadDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK && this.radioButtonNewTab.Checked)
            {
                string message = null;
                if (string.IsNullOrEmpty(this.TabName))
                    message = "タブ名を入力してください。";
                else if (this.tabNames.Contains(this.TabName))
                    message = "すでに同じ名前が存在します。";
                if (!string.IsNullOrEmpty(message))
                {
                    Application.MessageBox.Show(message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Keeps the dialog open so the user can correct the name; the choice is not
                    // saved on this attempt.
                    e.Cancel = true;
                    return;
                }
            }
            // Reached for every close that validation lets through, including Cancel, so the next
            // dialog opens with this choice.
            Application.Parameters.set_Boolean("Shading.ShadingSceneLoadDialog.NewTab", this.radioButtonNewTab.Checked);
        }

        private void RadioButtonNewTab_CheckedChanged(object sender, EventArgs e)
        {
            // Only wired to the new-tab button; the paired button's changes still reach it because
            // checking one radio button unchecks the other.
            this.textBoxNewTabName.Enabled = this.radioButtonNewTab.Checked;
            this.comboBoxTabNames.Enabled = !this.radioButtonNewTab.Checked;
        }

        private void ShadingSceneLoadDialog_Load(object sender, EventArgs e)
        {
        }
    }
}
