/*
 * Settings panel with two independent yes/no choices shown as radio-button pairs: one pair for
 * rebro files and one for other files. Each pair sits in its own panel, so checking a button in
 * one pair never unchecks the other pair. ImportSettings loads both flags from the local settings
 * into the buttons through RebroFile and OtherFile. ExportSettings writes the current button
 * states back under the same keys.
 */
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Tools;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Forms {
	public class SaveFolderSettingPanel : UserControl, ILocalSettingsPanel {
		private Label label1;
		private Label label2;
		private RadioButton rebroRadioButton1;
		private RadioButton rebroRadioButton2;
		private RadioButton otherRadioButton1;
		private RadioButton otherRadioButton2;
		private Label label3;
		private Panel panel1;
		private Panel panel2;
		private System.ComponentModel.IContainer components;

		public SaveFolderSettingPanel() {
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveFolderSettingPanel));
			this.label1 = new Label();
			this.label2 = new Label();
			this.rebroRadioButton1 = new RadioButton();
			this.rebroRadioButton2 = new RadioButton();
			this.otherRadioButton1 = new RadioButton();
			this.otherRadioButton2 = new RadioButton();
			this.label3 = new Label();
			this.panel1 = new Panel();
			this.panel2 = new Panel();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// rebroRadioButton1
			// 
			resources.ApplyResources(this.rebroRadioButton1, "rebroRadioButton1");
			this.rebroRadioButton1.Name = "rebroRadioButton1";
			this.rebroRadioButton1.TabStop = true;
			this.rebroRadioButton1.UseVisualStyleBackColor = true;
			// 
			// rebroRadioButton2
			// 
			resources.ApplyResources(this.rebroRadioButton2, "rebroRadioButton2");
			this.rebroRadioButton2.Name = "rebroRadioButton2";
			this.rebroRadioButton2.TabStop = true;
			this.rebroRadioButton2.UseVisualStyleBackColor = true;
			// 
			// otherRadioButton1
			// 
			resources.ApplyResources(this.otherRadioButton1, "otherRadioButton1");
			this.otherRadioButton1.Name = "otherRadioButton1";
			this.otherRadioButton1.TabStop = true;
			this.otherRadioButton1.UseVisualStyleBackColor = true;
			// 
			// otherRadioButton2
			// 
			resources.ApplyResources(this.otherRadioButton2, "otherRadioButton2");
			this.otherRadioButton2.Name = "otherRadioButton2";
			this.otherRadioButton2.TabStop = true;
			this.otherRadioButton2.UseVisualStyleBackColor = true;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.rebroRadioButton1);
			this.panel1.Controls.Add(this.rebroRadioButton2);
			this.panel1.Name = "panel1";
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Controls.Add(this.otherRadioButton1);
			this.panel2.Controls.Add(this.otherRadioButton2);
			this.panel2.Name = "panel2";
			// 
			// SaveFolderSettingPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "SaveFolderSettingPanel";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
#region ---- Property data ----

		/// <summary>
		/// Returns true only when the first button of the pair is checked. The setter sets both
		/// buttons explicitly, so false selects the second button.
		/// </summary>
		public bool RebroFile {
			get { return rebroRadioButton1.Checked; }
			set {
				rebroRadioButton1.Checked = value;
				rebroRadioButton2.Checked = !value;
			}
		}

		public bool OtherFile {
			get { return otherRadioButton1.Checked; }
			set {
				otherRadioButton1.Checked = value;
				otherRadioButton2.Checked = !value;
			}
		}
#endregion
#region ---- Overrideable ----
		public virtual void ImportSettings(LocalSettingsData data) {
			// Both keys are read with true as the second argument, which becomes the default, so
			// missing entries leave the first button of each pair selected.
			RebroFile = data.LocalSettings.GetBoolean("SaveFolderSetting.UsePreviousSaveFolderOfRebroFile", true);
			OtherFile = data.LocalSettings.GetBoolean("SaveFolderSetting.UsePreviousSaveFolderOfOtherFile", true);
		}

		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status) {
			data.LocalSettings.set_Boolean("SaveFolderSetting.UsePreviousSaveFolderOfRebroFile", RebroFile);
			data.LocalSettings.set_Boolean("SaveFolderSetting.UsePreviousSaveFolderOfOtherFile", OtherFile);
		}

		public virtual void UpdatePanel(ILocalSettingsDialog dialog) {
		}

		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) {
		}
#endregion
	}
}
