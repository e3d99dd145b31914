/*
 * Edits how sleeve center lines are drawn: whether they are shown, their length, and pen color,
 * width and pattern. ImportSettings loads a SleeveSettings object from the local settings, copies
 * its values into the controls, and then syncs which controls are enabled. ExportSettings loads
 * the stored values again, compares each one with its control, and raises status.AllDrawingUpdate
 * if any of them differ. It then writes the control values back and saves them. The combo boxes
 * receive their application-wide candidate lists in the constructor, after InitializeComponent has
 * created them.
 */
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;
using CheckBox = System.Windows.Forms.CheckBox;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Entities.Architecture
{
	public class SleeveSettingPanel2 : UserControl, ILocalSettingsPanel
	{
		private GroupBox groupBox3;
		private CheckBox checkBoxCenterLine;
		private WidthComboBox widthComboBox1;
		private ColorComboBox colorComboBox1;
		private Label label3;
		private PatternComboBox patternComboBox1;
		private Label label2;
		private Label label4;
		private TextBoxWithHeadline textBoxLength;
		private Container components;
		public SleeveSettingPanel2()
		{
			bool succeeded = false;
			try
			{
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				base.Text = "图纸表示";
				this.colorComboBox1.Colors = ValleLia.Application.Colors;
				this.widthComboBox1.Widths = ValleLia.Application.Widths;
				this.patternComboBox1.Patterns = new PatternsEx(ValleLia.Application.Patterns);
				succeeded = true;
			}
			finally
			{
				// A false flag here means construction failed partway, so the control is disposed
				// before the exception leaves the constructor.
				if (!succeeded)
				{
					base.Dispose(true);
				}
			}
		}

		private void _Dispose()
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResources = new ComponentResourceManager(typeof(SleeveSettingPanel2));
			this.groupBox3 = new GroupBox();
			this.textBoxLength = new TextBoxWithHeadline();
			this.checkBoxCenterLine = new CheckBox();
			this.widthComboBox1 = new WidthComboBox();
			this.colorComboBox1 = new ColorComboBox();
			this.label3 = new Label();
			this.patternComboBox1 = new PatternComboBox();
			this.label2 = new Label();
			this.label4 = new Label();
			this.groupBox3.SuspendLayout();
			base.SuspendLayout();
			componentResources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.textBoxLength);
			this.groupBox3.Controls.Add(this.checkBoxCenterLine);
			this.groupBox3.Controls.Add(this.widthComboBox1);
			this.groupBox3.Controls.Add(this.colorComboBox1);
			this.groupBox3.Controls.Add(this.label3);
			this.groupBox3.Controls.Add(this.patternComboBox1);
			this.groupBox3.Controls.Add(this.label2);
			this.groupBox3.Controls.Add(this.label4);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			componentResources.ApplyResources(this.textBoxLength, "textBoxLength");
			this.textBoxLength.Name = "textBoxLength";
			this.textBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Float;
			componentResources.ApplyResources(this.checkBoxCenterLine, "checkBoxCenterLine");
			this.checkBoxCenterLine.Name = "checkBoxCenterLine";
			this.checkBoxCenterLine.UseVisualStyleBackColor = true;
			this.checkBoxCenterLine.CheckedChanged += this.checkBoxCenterLine_CheckedChanged;
			componentResources.ApplyResources(this.widthComboBox1, "widthComboBox1");
			this.widthComboBox1.Name = "widthComboBox1";
			componentResources.ApplyResources(this.colorComboBox1, "colorComboBox1");
			this.colorComboBox1.Name = "colorComboBox1";
			componentResources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			componentResources.ApplyResources(this.patternComboBox1, "patternComboBox1");
			this.patternComboBox1.Name = "patternComboBox1";
			componentResources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			componentResources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			componentResources.ApplyResources(this, "$this");
			base.AutoScaleMode = AutoScaleMode.Dpi;
			base.Controls.Add(this.groupBox3);
			base.Name = "SleeveSettingPanel2";
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			base.ResumeLayout(false);
		}

		public virtual void ImportSettings(LocalSettingsData data)
		{
			SleeveSettings settings = new SleeveSettings();
			settings.Load(data.LocalSettings);
			this.checkBoxCenterLine.Checked = settings.CenterLineEnabled;
			this.textBoxLength.ValueDouble = settings.CenterLineLength;
			this.colorComboBox1.ColorNo = settings.CenterLinePenColor;
			this.widthComboBox1.WidthNo = settings.CenterLinePenWidth;
			this.patternComboBox1.PatternNo = settings.CenterLinePenPattern;
			// Setting Checked raises CheckedChanged only when the value actually changes, so the
			// handler is called directly to make sure the enabled states match. The handler
			// ignores its arguments, so passing nulls is harmless.
			this.checkBoxCenterLine_CheckedChanged(null, null);
		}

		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			SleeveSettings settings = new SleeveSettings();
			// The stored values are reloaded so that each control is compared with what is
			// currently saved, not with what the panel first showed.
			settings.Load(data.LocalSettings);
			if (settings.CenterLineEnabled != this.checkBoxCenterLine.Checked)
			{
				// This code only ever sets the flag to true and never clears it. For example, if
				// only the color changes from 1 to 3, this single check raises the flag.
				status.AllDrawingUpdate = true;
			}
			settings.CenterLineEnabled = this.checkBoxCenterLine.Checked;
			if (settings.CenterLineLength != this.textBoxLength.ValueDouble)
			{
				// The comparison is an exact double comparison, so any difference in length,
				// however small, triggers a redraw.
				status.AllDrawingUpdate = true;
			}
			settings.CenterLineLength = this.textBoxLength.ValueDouble;
			if (settings.CenterLinePenColor != this.colorComboBox1.ColorNo)
			{
				status.AllDrawingUpdate = true;
			}
			settings.CenterLinePenColor = this.colorComboBox1.ColorNo;
			if (settings.CenterLinePenWidth != this.widthComboBox1.WidthNo)
			{
				status.AllDrawingUpdate = true;
			}
			settings.CenterLinePenWidth = this.widthComboBox1.WidthNo;
			if (settings.CenterLinePenPattern != this.patternComboBox1.PatternNo)
			{
				status.AllDrawingUpdate = true;
			}
			settings.CenterLinePenPattern = this.patternComboBox1.PatternNo;
			settings.Save(data.LocalSettings);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this._Dispose();
					return;
				}
				finally
				{
					// Base cleanup runs even if releasing components throws, and the return keeps
					// Dispose(false) from running as well.
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}

		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}

		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}

		public void checkBoxCenterLine_CheckedChanged(object sender, EventArgs e)
		{
			// The four center-line inputs follow the check box. Their values are kept while they
			// are disabled and are still exported.
			bool enabled = this.checkBoxCenterLine.Checked;
			this.textBoxLength.Enabled = enabled;
			this.colorComboBox1.Enabled = enabled;
			this.widthComboBox1.Enabled = enabled;
			this.patternComboBox1.Enabled = enabled;
		}
	}
}
