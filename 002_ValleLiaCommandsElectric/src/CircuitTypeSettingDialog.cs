using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Math;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Point = System.Drawing.Point;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

namespace ValleLia.Commands.Electric
{
    #region CircuitTypeSettingDialog
    /// <summary>
    /// CircuitTypeSetting edit dialog
    /// </summary>
    public class CircuitTypeSettingDialog : Form
    {
        private Button cancelButton;
        private Button okButton;
        private global::ValleLia.Forms.Controls.FlatButton importFlatButton;
        private ContextMenuStrip contextMenuStripSetting;
        private ToolStripMenuItem loadMasterToolStripMenuItem;
        private ToolStripMenuItem saveMasterToolStripMenuItem;
        
        private System.ComponentModel.IContainer components;
        private CircuitTypeSettingPanel panel;

        #region Constructor and function of Disposing
        /// <summary>
        /// Constructor
        /// </summary>
        public CircuitTypeSettingDialog()
        {
            try
            {
                InitializeComponent();
	            Application.DpiHelper.SetupDefaultFont(this);						// Setup of font

                // The panel is created here but added to the form only in the Load handler, where
                // its size can be taken from the laid-out buttons.
                panel = new CircuitTypeSettingPanel();

            }
            catch
            {
                // On a failed construction the form is disposed before the exception is rethrown.
                base.Dispose(true);
                throw;
            }
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// The required method to support the designer
        /// The content of this method is edited on the code editor, it is not corrected.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CircuitTypeSettingDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.importFlatButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.contextMenuStripSetting = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.loadMasterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveMasterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripSetting.SuspendLayout();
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
            // importFlatButton
            // 
            resources.ApplyResources(this.importFlatButton, "importFlatButton");
            this.importFlatButton.DropDownButton = true;
            this.importFlatButton.FlatStyle = false;
            this.importFlatButton.Name = "importFlatButton";
            this.importFlatButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
            this.importFlatButton.ButtonClick += new System.EventHandler(this.ImportFlatButton_ButtonClick);
            // 
            // contextMenuStripSetting
            // 
            resources.ApplyResources(this.contextMenuStripSetting, "contextMenuStripSetting");
            this.contextMenuStripSetting.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadMasterToolStripMenuItem,
            this.saveMasterToolStripMenuItem});
            this.contextMenuStripSetting.Name = "contextMenuStripSetting";
            // 
            // loadMasterToolStripMenuItem
            // 
            resources.ApplyResources(this.loadMasterToolStripMenuItem, "loadMasterToolStripMenuItem");
            this.loadMasterToolStripMenuItem.Name = "loadMasterToolStripMenuItem";
            this.loadMasterToolStripMenuItem.Click += new System.EventHandler(this.LoadMasterToolStripMenuItem_Click);
            // 
            // saveMasterToolStripMenuItem
            // 
            resources.ApplyResources(this.saveMasterToolStripMenuItem, "saveMasterToolStripMenuItem");
            this.saveMasterToolStripMenuItem.Name = "saveMasterToolStripMenuItem";
            this.saveMasterToolStripMenuItem.Click += new System.EventHandler(this.SaveMasterToolStripMenuItem_Click);
            // 
            // CircuitTypeSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.importFlatButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CircuitTypeSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.CircuitTypeSettingDialog_Load);
            this.contextMenuStripSetting.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #region Properties
        /// <summary>
        /// The setting of kind of circuit. Used for get/set.
        /// </summary>
        public ElectricCircuitTypeSetting CircuitTypeSetting
        {
            get
            {
                ElectricCircuitTypeSetting  sett = panel.CircuitTypeSetting;
                GC.KeepAlive(this);
                return sett;
            }
            set
            {
                // A copy of the value is handed to the panel, so the caller's object is never
                // changed through this dialog.
                panel.CircuitTypeSetting = value.Clone();
                GC.KeepAlive(this);
            }
        }
        #endregion
        #region Common processing for the form

        private void CircuitTypeSettingDialog_Load(object sender, EventArgs e)
        {
            panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panel.Location = new Point(0, 0);
            // The panel fills the width and stops at the top of the import button, so the buttons
            // below it stay uncovered.
            panel.Size = new Size(ClientSize.Width, importFlatButton.Top);
            panel.TabIndex = 0;
            this.Controls.Add(panel);
            GC.KeepAlive(this);
        }
        private void ImportFlatButton_ButtonClick(object sender, EventArgs e)
        {
            // The menu opens right under the import button, aligned with its left edge.
            contextMenuStripSetting.Show(importFlatButton, 0, importFlatButton.Height);
            GC.KeepAlive(this);
        }
        private void LoadMasterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult ret = Application.MessageBox.ShowInformationYesNo("Read setting of kind of circuit from \"initial value of drawing\".", "Read from \"initial value of drawing\"");

            if (ret == DialogResult.Yes)
            {
                SettingsProvider document = new SettingsProvider();
                string filenameSettings = "DocumentSettings.xml";
                // The default settings are read from "DocumentSettings.xml" in the local data
                // folder; only the circuit-type keys are taken from it.
                document.Load(Application.Directories.LocalDataFiles + filenameSettings);

                ElectricCircuitTypeSetting circuitTypeSetting = new ElectricCircuitTypeSetting();
                circuitTypeSetting.Load(document, "ElectricCircuitTypeSetting.");
                // Goes through the dialog property, so the loaded setting is copied before it is
                // shown in the grid.
                CircuitTypeSetting = circuitTypeSetting;
            }
        }
        private void SaveMasterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult ret = Application.MessageBox.ShowInformationYesNo("Save setting of kind of circuit to \"initial value of drawing\".", "Save in \"initial value of drawing\"");

            if (ret == DialogResult.Yes)
            {
                // A new, empty provider is used, so the saved file holds only the circuit-type
                // keys and any other settings in it are replaced.
                SettingsProvider document = new SettingsProvider();

                CircuitTypeSetting.Save(document, "ElectricCircuitTypeSetting.");

                string filenameSettings = "DocumentSettings.xml";
                document.Save(Application.Directories.LocalDataFiles + filenameSettings);
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region The function of Disposing
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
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
                    GC.KeepAlive(this);
                }
                finally
                {
                   // Kept in finally so the form is released even when disposing its components
                   // throws.
                   base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        #endregion
    }
    #endregion
}
