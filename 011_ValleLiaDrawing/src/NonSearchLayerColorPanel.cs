/*
 * Settings panel for the colour given to non-search layers, with one checkbox and colour pair for
 * ordinary layers and another for external ones. ImportSettings loads the four values from
 * LocalSettings, with a default of true for both flags and 8 for both colour numbers.
 * ExportSettings writes them back and requests a full drawing update when any value changed. The
 * ordinary pair also pushes each change straight into Application.StaticSettings as the user edits
 * it, while the external pair is only read on export.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using static ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Drawing
{
	public class NonSearchLayerColorPanel : UserControl, ILocalSettingsPanel
	{
		private Label label1;

		private CheckBox checkBoxNonSearch;

		private ColorComboBox colorComboBox;

		private ColorComboBox colorComboBoxExternal;

		private CheckBox checkBoxNonSearchExternal;

		private Label label2;

		private Container components;

		private bool initcheck;

		private short initColorNo;

		public NonSearchLayerColorPanel()
		{
			try
			{
				this.InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				this.colorComboBox.Colors = Application.Colors;
				this.colorComboBoxExternal.Colors = Application.Colors;
				this.label1.Text = "コンバート時の非検索レイヤー";
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && this.components != null)
				{
					this.components.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(NonSearchLayerColorPanel));
			this.label1 = new Label();
			this.checkBoxNonSearch = new CheckBox();
			this.colorComboBox = new ColorComboBox();
			this.colorComboBoxExternal = new ColorComboBox();
			this.checkBoxNonSearchExternal = new CheckBox();
			this.label2 = new Label();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			componentResourceManager.ApplyResources(this.checkBoxNonSearch, "checkBoxNonSearch");
			this.checkBoxNonSearch.Name = "checkBoxNonSearch";
			this.checkBoxNonSearch.UseVisualStyleBackColor = true;
			this.checkBoxNonSearch.CheckedChanged += new EventHandler(this.CheckBoxNonSearch_CheckedChanged);
			componentResourceManager.ApplyResources(this.colorComboBox, "colorComboBox");
			this.colorComboBox.ByLayer = false;
			this.colorComboBox.Name = "colorComboBox";
			this.colorComboBox.SelectedColorChanged += new EventHandler(this.ColorComboBox_SelectedColorChanged);
			componentResourceManager.ApplyResources(this.colorComboBoxExternal, "colorComboBoxExternal");
			this.colorComboBoxExternal.ByLayer = false;
			this.colorComboBoxExternal.Name = "colorComboBoxExternal";
			componentResourceManager.ApplyResources(this.checkBoxNonSearchExternal, "checkBoxNonSearchExternal");
			this.checkBoxNonSearchExternal.Name = "checkBoxNonSearchExternal";
			this.checkBoxNonSearchExternal.UseVisualStyleBackColor = true;
			this.checkBoxNonSearchExternal.CheckedChanged += new EventHandler(this.CheckBoxNonSearchExternal_CheckedChanged);
			componentResourceManager.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			componentResourceManager.ApplyResources(this, "$this");
			base.AutoScaleMode = AutoScaleMode.Dpi;
			base.Controls.Add(this.colorComboBoxExternal);
			base.Controls.Add(this.checkBoxNonSearchExternal);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.colorComboBox);
			base.Controls.Add(this.checkBoxNonSearch);
			base.Controls.Add(this.label1);
			base.Name = "NonSearchLayerColorPanel";
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		public virtual void ImportSettings(LocalSettingsData data)
		{
			this.checkBoxNonSearch.Checked = data.LocalSettings.GetBoolean("StaticSettings.IsNonSearchColor", true);
			this.colorComboBox.ColorNo = data.LocalSettings.GetInt16("StaticSettings.NonSearchColor", 8);
			this.checkBoxNonSearchExternal.Checked = data.LocalSettings.GetBoolean("StaticSettings.IsNonSearchColorExternal", true);
			this.colorComboBoxExternal.ColorNo = data.LocalSettings.GetInt16("StaticSettings.NonSearchColorExternal", 8);
			// Only the ordinary pair is snapshotted here. The external pair is compared against
			// the stored data during export.
			this.initcheck = this.checkBoxNonSearch.Checked;
			this.initColorNo = this.colorComboBox.ColorNo;
		}

		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			// These comparisons must run before the set_ calls below, because the external values
			// are compared against data.LocalSettings, which those calls overwrite.
			if (this.checkBoxNonSearch.Checked != this.initcheck || this.colorComboBox.ColorNo != this.initColorNo || this.checkBoxNonSearchExternal.Checked != data.LocalSettings.GetBoolean("StaticSettings.IsNonSearchColorExternal", true) || this.colorComboBoxExternal.ColorNo != data.LocalSettings.GetInt16("StaticSettings.NonSearchColorExternal", 8))
			{
				status.AllDrawingUpdate = true;
			}
			data.LocalSettings.set_Boolean("StaticSettings.IsNonSearchColor", this.checkBoxNonSearch.Checked);
			data.LocalSettings.set_Int16("StaticSettings.NonSearchColor", this.colorComboBox.ColorNo);
			data.LocalSettings.set_Boolean("StaticSettings.IsNonSearchColorExternal", this.checkBoxNonSearchExternal.Checked);
			data.LocalSettings.set_Int16("StaticSettings.NonSearchColorExternal", this.colorComboBoxExternal.ColorNo);
		}

		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}

		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}

		private void CheckBoxNonSearch_CheckedChanged(object sender, EventArgs e)
		{
			// Setting Checked during ImportSettings also runs this handler when the value changes,
			// so importing updates StaticSettings as well.
			this.colorComboBox.Enabled = this.checkBoxNonSearch.Checked;
			bool isUseNonSearchColor = this.checkBoxNonSearch.Checked;
			Application.StaticSettings.IsUseNonSearchColor = isUseNonSearchColor;
		}

		private void CheckBoxNonSearchExternal_CheckedChanged(object sender, EventArgs e)
		{
			// Unlike the ordinary checkbox, this handler only enables or disables its combo box
			// and pushes nothing to StaticSettings.
			this.colorComboBoxExternal.Enabled = this.checkBoxNonSearchExternal.Checked;
		}

		private void ColorComboBox_SelectedColorChanged(object sender, EventArgs e)
		{
			short colorNo = this.colorComboBox.ColorNo;
			// The colour number reaches StaticSettings as soon as it is picked, not on export.
			Application.StaticSettings.NonSearchColor = colorNo;
		}
	}
}
