/*
 * Shows a modal dialog for an externally referenced IFC file, where the user sets an optional
 * rotation angle and edits the IFC import settings. The constructor clones the given settings,
 * fills the angle list, builds import settings and opens the file. The settings button is enabled
 * only when opening succeeds. That button runs a nested import-settings dialog, and on OK its
 * result replaces the held settings, which callers read through IfcSetting. Closing the form
 * closes the file object.
 */
namespace ValleLia.Commands.Drawing
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using ValleLia.Commands.IFCdirect;
    using ValleLia.Entities;
    using ValleLia.Forms.Controls;
    using ValleLia.Math;
    using ValleLia.Tools;

    public class ExternalReferenceIfcSettingDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.GroupBox editGroupBox;
        private ValueBox rotateComboBox;
        private System.Windows.Forms.CheckBox rotateCheckBox;
        private FlatButton buttonIfcImportSetting;
        private IContainer components = null;

        private Command command;
        private SettingsProvider ifcSetting;
        private IfcFileImport ifcFile;
        /// <summary>
        /// Starts false and becomes true after the first settings dialog is shown, so only the
        /// first LoadSettings call receives false.
        /// </summary>
        private bool skipAddSortItem;

        public ExternalReferenceIfcSettingDialog(Command command, string file, SettingsProvider setting)
        {
            ValueList list;
            string ifcFileName = null;

            bool success = false;
            try
            {
                InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                FormBorderStyle = FormBorderStyle.FixedDialog;
                this.command = command;
                this.ifcSetting = setting.Clone();
                skipAddSortItem = false;

                string key = "Angle90Pitch";
                // A missing "Angle90Pitch" list leaves the combo empty instead of failing.
                list = ValleLia.Application.ValueLists[key];
                if (list != null)
                {
                    rotateComboBox.Items.AddRange(list.GetValueArray());
                }

                ImportSettings importSettings = new ImportSettings();
                // Application parameters are loaded first and the external-reference settings are
                // applied after them, so the external settings take effect last.
                Import.LoadImportSettings(false, ValleLia.Application.Parameters, ref importSettings);
                Import.LoadImportSettingsExternal(ifcSetting, ref importSettings);

                ifcFile = new IfcFileImport(importSettings);

                ifcFileName = null;
                // Open can replace ifcFile and returns a temporary folder name, which is deleted
                // once the settings are applied.
                if (IfcFileImport.Open(file, ref ifcFile, ref ifcFileName))
                {
                    IfcFileImport.SetImportSettings(ifcFile);
                    ValleLia.Application.Temporary.DeleteFolder(ifcFileName);
                    buttonIfcImportSetting.Enabled = true;
                }
                else
                {
                    buttonIfcImportSetting.Enabled = false;
                }

                GC.KeepAlive(this);
                success = true;
            }
            finally
            {
                // If any step above throws, the form is disposed before the exception leaves the
                // constructor.
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ExternalReferenceIfcSettingDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.editGroupBox = new System.Windows.Forms.GroupBox();
            this.rotateComboBox = new ValueBox();
            this.rotateCheckBox = new System.Windows.Forms.CheckBox();
            this.buttonIfcImportSetting = new FlatButton();
            this.editGroupBox.SuspendLayout();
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
            // editGroupBox
            // 
            resources.ApplyResources(this.editGroupBox, "editGroupBox");
            this.editGroupBox.Controls.Add(this.rotateComboBox);
            this.editGroupBox.Controls.Add(this.rotateCheckBox);
            this.editGroupBox.Name = "editGroupBox";
            this.editGroupBox.TabStop = false;
            // 
            // rotateComboBox
            // 
            resources.ApplyResources(this.rotateComboBox, "rotateComboBox");
            this.rotateComboBox.BoxOnly = true;
            this.rotateComboBox.Name = "rotateComboBox";
            this.rotateComboBox.Style = ValueBoxStyle.ComboBox;
            this.rotateComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Numeric;
            // 
            // rotateCheckBox
            // 
            resources.ApplyResources(this.rotateCheckBox, "rotateCheckBox");
            this.rotateCheckBox.Name = "rotateCheckBox";
            this.rotateCheckBox.UseVisualStyleBackColor = true;
            this.rotateCheckBox.CheckedChanged += new System.EventHandler(this.RotateCheckBox_CheckedChanged);
            // 
            // buttonIfcImportSetting
            // 
            resources.ApplyResources(this.buttonIfcImportSetting, "buttonIfcImportSetting");
            this.buttonIfcImportSetting.FlatStyle = false;
            this.buttonIfcImportSetting.Name = "buttonIfcImportSetting";
            this.buttonIfcImportSetting.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.buttonIfcImportSetting.ButtonClick += new System.EventHandler(this.ButtonIfcImportSetting_ButtonClick);
            // 
            // ExternalReferenceIfcSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.buttonIfcImportSetting);
            this.Controls.Add(this.editGroupBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExternalReferenceIfcSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.editGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ExternalReferenceIfcSettingDialog_FormClosed);
        }

        public string Rotate
        {
            get
            {
                // When the box is unchecked, the result is "0" whatever the combo holds, e.g.
                // unchecked with 90 entered gives "0".
                if (!rotateCheckBox.Checked)
                {
                    GC.KeepAlive(this);
                    return "0";
                }
                double angle = rotateComboBox.ValueDouble;
                // Formatted with the current culture.
                string result = angle.ToString();
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                double angle = StringConvert.ToDouble(value);

                // For "90" the box is checked and the combo shows 90, and for "0" it is unchecked.
                // The combo value is written in both branches, and changing Checked fires
                // RotateCheckBox_CheckedChanged.
                if (angle == 0)
                {
                    rotateCheckBox.Checked = false;
                    rotateComboBox.ValueDouble = angle;
                }
                else
                {
                    rotateCheckBox.Checked = true;
                    rotateComboBox.ValueDouble = angle;
                }

                GC.KeepAlive(this);
            }
        }

        public SettingsProvider IfcSetting
        {
            get { return ifcSetting; }
        }

        private void RotateCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the angle editable only while rotation is enabled.
            rotateComboBox.Enabled = rotateCheckBox.Checked;
            GC.KeepAlive(this);
        }

        private void ButtonIfcImportSetting_ButtonClick(object sender, EventArgs e)
        {
            ImportSettingsDialog dialog = new ImportSettingsDialog(command);

            ImportSettings ifcSettings = ifcFile.IfcImportSettings;
            Import.LoadImportSettingsExternal(ifcSetting, ref ifcSettings);

            bool addSortItem = skipAddSortItem;
            dialog.LoadSettings(ifcFile.IfcImportSettings, addSortItem);
            // Set after loading, so every later click passes true.
            skipAddSortItem = true;

            if (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.OK)
            {
                // On OK the held provider is replaced, and on Cancel the previous settings remain.
                dialog.SaveSettings();
                ifcSetting = dialog.GetExternalSettings();
            }
            GC.KeepAlive(this);
        }

        private void ExternalReferenceIfcSettingDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Runs on every close, including when Open failed and the button stayed disabled.
            ifcFile.Close();
            GC.KeepAlive(this);
        }
    }
}
