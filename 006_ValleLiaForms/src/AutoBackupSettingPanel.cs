/*
 * A settings page for automatic backup that reads six LocalSettings values into its controls in
 * ImportSettings and writes the same keys back in ExportSettings. Each checkbox turns its number
 * box on or off through its CheckedChanged handler. The backup folder is not part of import or
 * export: the constructor reads it from Directories, and the browse button writes a new choice
 * straight back to Directories as soon as it is picked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;
using CheckBox = System.Windows.Forms.CheckBox;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Forms
{
	public class AutoBackupSettingPanel : UserControl, ILocalSettingsPanel
	{

		private CheckBox autoBackupCheckBox;
        private ValueBox autoBackupTextBox;
		private Label autoBackupLabel;
		private ValueBox folderTextBox;
		private CheckBox deleteCheckBox;
		private ValueBox deleteTextBox;
		private Label deleteLabel;
		private Label label2;
		private FlatButton buttonBrowse;
		private Label label3;
		private Label label1;
		private Label label4;
        private Label label5;
        private Label label6;
		private GroupBox groupBox1;
		private CheckBox overwriteCheckBox;
		private CheckBox overwriteLVCheckBox;
		private IContainer components = null;

		public AutoBackupSettingPanel() {
			// If setup fails, the partly built controls are disposed and the exception is
			// rethrown, so the caller never receives a half-built panel.
			try {
				InitializeComponent();

				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				Text = "自動保存の設定";
				// The folder box is read-only, so the browse button is the only way the user can
				// change this value.
				folderTextBox.Text = ValleLia.Application.Directories.AutoBackupDirectory;
			}
			catch {
				Dispose(true);
				throw;
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(AutoBackupSettingPanel));
			autoBackupCheckBox = new CheckBox();
			autoBackupLabel = new Label();
			deleteCheckBox = new CheckBox();
			deleteLabel = new Label();
			label2 = new Label();
			buttonBrowse = new FlatButton();
			label3 = new Label();
			label1 = new Label();
			label4 = new Label();
			deleteTextBox = new ValueBox();
			folderTextBox = new ValueBox();
			autoBackupTextBox = new ValueBox();
			label5 = new Label();
			label6 = new Label();
			groupBox1 = new GroupBox();
			overwriteCheckBox = new CheckBox();
			overwriteLVCheckBox = new CheckBox();
			groupBox1.SuspendLayout();
			SuspendLayout();
			// 
			// autoBackupCheckBox
			// 
			resources.ApplyResources(autoBackupCheckBox, "autoBackupCheckBox");
			autoBackupCheckBox.Checked = true;
			autoBackupCheckBox.CheckState = CheckState.Checked;
			autoBackupCheckBox.Name = "autoBackupCheckBox";
			autoBackupCheckBox.UseVisualStyleBackColor = true;
			autoBackupCheckBox.CheckedChanged += new EventHandler(AutoBackupCheckBox_CheckedChanged);
			// 
			// autoBackupLabel
			// 
			resources.ApplyResources(autoBackupLabel, "autoBackupLabel");
			autoBackupLabel.Name = "autoBackupLabel";
			// 
			// deleteCheckBox
			// 
			resources.ApplyResources(deleteCheckBox, "deleteCheckBox");
			deleteCheckBox.Checked = true;
			deleteCheckBox.CheckState = CheckState.Checked;
			deleteCheckBox.Name = "deleteCheckBox";
			deleteCheckBox.UseVisualStyleBackColor = true;
			deleteCheckBox.CheckedChanged += new EventHandler(DeleteCheckBox_CheckedChanged);
			// 
			// deleteLabel
			// 
			resources.ApplyResources(deleteLabel, "deleteLabel");
			deleteLabel.Name = "deleteLabel";
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// buttonBrowse
			// 
			resources.ApplyResources(buttonBrowse, "buttonBrowse");
			buttonBrowse.FlatStyle = false;
			buttonBrowse.Name = "buttonBrowse";
			buttonBrowse.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			buttonBrowse.ButtonClick += new EventHandler(buttonBrowse_Click);
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// label4
			// 
			resources.ApplyResources(label4, "label4");
			label4.Name = "label4";
			// 
			// deleteTextBox
			// 
			resources.ApplyResources(deleteTextBox, "deleteTextBox");
			deleteTextBox.BoxOnly = true;
			deleteTextBox.Name = "deleteTextBox";
			// 
			// folderTextBox
			// 
			resources.ApplyResources(folderTextBox, "folderTextBox");
			folderTextBox.Name = "folderTextBox";
			folderTextBox.ReadOnly = true;
			// 
			// autoBackupTextBox
			// 
			resources.ApplyResources(autoBackupTextBox, "autoBackupTextBox");
			autoBackupTextBox.Name = "autoBackupTextBox";
			autoBackupTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			// 
			// label5
			// 
			resources.ApplyResources(label5, "label5");
			label5.Name = "label5";
			// 
			// label6
			// 
			resources.ApplyResources(label6, "label6");
			label6.Name = "label6";
			// 
			// groupBox1
			// 
			resources.ApplyResources(groupBox1, "groupBox1");
			groupBox1.Controls.Add(folderTextBox);
			groupBox1.Controls.Add(label5);
			groupBox1.Controls.Add(label2);
			groupBox1.Controls.Add(label6);
			groupBox1.Controls.Add(buttonBrowse);
			groupBox1.Controls.Add(label4);
			groupBox1.Controls.Add(label3);
			groupBox1.Controls.Add(label1);
			groupBox1.Name = "groupBox1";
			groupBox1.TabStop = false;
			// 
			// overwriteCheckBox
			// 
			resources.ApplyResources(overwriteCheckBox, "overwriteCheckBox");
			overwriteCheckBox.Checked = true;
			overwriteCheckBox.CheckState = CheckState.Checked;
			overwriteCheckBox.Name = "overwriteCheckBox";
			overwriteCheckBox.UseVisualStyleBackColor = true;
			// 
			// overwriteLVCheckBox
			// 
			resources.ApplyResources(overwriteLVCheckBox, "overwriteLVCheckBox");
			overwriteLVCheckBox.Checked = true;
			overwriteLVCheckBox.CheckState = CheckState.Checked;
			overwriteLVCheckBox.Name = "overwriteLVCheckBox";
			overwriteLVCheckBox.UseVisualStyleBackColor = true;
			// 
			// AutoBackupSettingPanel
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			Controls.Add(overwriteLVCheckBox);
			Controls.Add(overwriteCheckBox);
			Controls.Add(groupBox1);
			Controls.Add(deleteLabel);
			Controls.Add(deleteTextBox);
			Controls.Add(deleteCheckBox);
			Controls.Add(autoBackupLabel);
			Controls.Add(autoBackupTextBox);
			Controls.Add(autoBackupCheckBox);
			Name = "AutoBackupSettingPanel";
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			ResumeLayout(false);
		}

		public virtual void ImportSettings(LocalSettingsData data) {
            // Missing keys fall back to defaults (enabled, span 60, both overwrite options on,
            // deletion on with span 30). The designer starts every checkbox checked, so stored
            // false is a change that fires CheckedChanged and disables the matching box, while
            // stored true leaves it enabled.
            autoBackupCheckBox.Checked = data.LocalSettings.GetBoolean("StaticSettings.EnabledAutoBackup2", true);
            autoBackupTextBox.ValueInteger = data.LocalSettings.GetInt32("StaticSettings.AutoBackupSpan", 60);
            overwriteCheckBox.Checked = data.LocalSettings.GetBoolean("StaticSettings.EnabledAutoBackupOfOverwrite", true);
            overwriteLVCheckBox.Checked = data.LocalSettings.GetBoolean("StaticSettings.EnabledAutoBackupOfOverwriteLowerVersion", true);
			deleteCheckBox.Checked = data.LocalSettings.GetBoolean("StaticSettings.EnabledDeleteBackup", true);
			deleteTextBox.ValueInteger = data.LocalSettings.GetInt32("StaticSettings.DeleteBackupSpan", 30);
        }

		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status) {
            // These are the same six keys ImportSettings reads. The status argument is left
            // untouched, so this page never asks for a restart or a redraw.
            data.LocalSettings.set_Boolean("StaticSettings.EnabledAutoBackup2", autoBackupCheckBox.Checked);
            data.LocalSettings.set_Int32("StaticSettings.AutoBackupSpan", autoBackupTextBox.ValueInteger);
            data.LocalSettings.set_Boolean("StaticSettings.EnabledAutoBackupOfOverwrite", overwriteCheckBox.Checked);
            data.LocalSettings.set_Boolean("StaticSettings.EnabledAutoBackupOfOverwriteLowerVersion", overwriteLVCheckBox.Checked);
            data.LocalSettings.set_Boolean("StaticSettings.EnabledDeleteBackup", deleteCheckBox.Checked);
			data.LocalSettings.set_Int32("StaticSettings.DeleteBackupSpan", deleteTextBox.ValueInteger);
        }

		public virtual void UpdatePanel(ILocalSettingsDialog dialog) {
        }

		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) {
        }

		private void AutoBackupCheckBox_CheckedChanged(object sender, EventArgs e) {
			autoBackupTextBox.Enabled = autoBackupCheckBox.Checked;
		}

		private void DeleteCheckBox_CheckedChanged(object sender, EventArgs e) {
			deleteTextBox.Enabled = deleteCheckBox.Checked;
		}

		/// <summary>
		/// The dialog opens on the current folder. Cancel leaves both the text box and Directories
		/// unchanged.
		/// </summary>
		private void buttonBrowse_Click(object sender, EventArgs e) {
			var dlg = new SelectFolderDialog
			{
				SelectedPath = folderTextBox.Text,
				Title = "自動保存のフォルダを選択してください"
			};
			if (dlg.ShowDialog(this) == DialogResult.OK) {
				folderTextBox.Text = dlg.SelectedPath;
				// The folder is stored at once, so it stays changed even if the rest of the
				// settings dialog is later cancelled.
				ValleLia.Application.Directories.SetAutoBackupDirectory(folderTextBox.Text);
			}
		}
	}
}
