/*
 * Shows two checkboxes tied to two boolean room settings. It reads and writes them either through
 * LocalSettingsData.DatabaseSettings or directly through a SettingsProvider. A missing key reads
 * as true, which matches the designer's checked defaults. The second checkbox is enabled only
 * while the first is checked.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Forms
{
	public class RoomSettingPanel : UserControl, ILocalSettingsPanel, IDrawingExpressionPanel
	{
		private CheckBox seachRoomCheckBox;

		private CheckBox addCeilingSpaceCheckBox;
        private IContainer components;

		public RoomSettingPanel()
		{
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				base.Text = "部屋";
			}
			catch
			{
                Dispose(true);
				throw;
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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(RoomSettingPanel));
			seachRoomCheckBox = new CheckBox();
			addCeilingSpaceCheckBox = new CheckBox();
			SuspendLayout();
			resources.ApplyResources(seachRoomCheckBox, "seachRoomCheckBox");
			seachRoomCheckBox.Checked = true;
			seachRoomCheckBox.CheckState = CheckState.Checked;
			seachRoomCheckBox.Name = "seachRoomCheckBox";
			seachRoomCheckBox.UseVisualStyleBackColor = true;
			seachRoomCheckBox.CheckedChanged += new System.EventHandler(SeachRoomCheckBox_CheckedChanged);
			resources.ApplyResources(addCeilingSpaceCheckBox, "addCeilingSpaceCheckBox");
			addCeilingSpaceCheckBox.Checked = true;
			addCeilingSpaceCheckBox.CheckState = CheckState.Checked;
			addCeilingSpaceCheckBox.Name = "addCeilingSpaceCheckBox";
			addCeilingSpaceCheckBox.UseVisualStyleBackColor = true;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			Controls.Add(addCeilingSpaceCheckBox);
			Controls.Add(seachRoomCheckBox);
			Name = "RoomSettingPanel";
			ResumeLayout(false);
		}

		public virtual void ImportSettings(LocalSettingsData data)
		{
			// The default true matches the checked state set in InitializeComponent.
			seachRoomCheckBox.Checked = data.DatabaseSettings.GetBoolean("RoomSetting.SeachCeilingSpaceOfRoom", true);
			addCeilingSpaceCheckBox.Checked = data.DatabaseSettings.GetBoolean("RoomSetting.AddCeilingSpaceToRoomName", true);
		}

		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
            data.DatabaseSettings.set_Boolean("RoomSetting.SeachCeilingSpaceOfRoom", seachRoomCheckBox.Checked);
            data.DatabaseSettings.set_Boolean("RoomSetting.AddCeilingSpaceToRoomName", addCeilingSpaceCheckBox.Checked);
		}

		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}

		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}

		public virtual void ImportDatabaseSettings(SettingsProvider data)
		{
			seachRoomCheckBox.Checked = data.GetBoolean("RoomSetting.SeachCeilingSpaceOfRoom", true);
			addCeilingSpaceCheckBox.Checked = data.GetBoolean("RoomSetting.AddCeilingSpaceToRoomName", true);
		}

		/// <summary>
		/// Writes a key only when its stored value differs from the checkbox. In that case
		/// drawingUpdateFlag is set to true; it is never cleared here, so the caller's value is
		/// kept when nothing changed. Example: stored true and box unchecked writes false and sets
		/// the flag.
		/// </summary>
		public virtual void ExportDatabaseSettings(SettingsProvider data, ref bool drawingUpdateFlag)
		{
			if (data.GetBoolean("RoomSetting.SeachCeilingSpaceOfRoom", true) != seachRoomCheckBox.Checked)
			{
				data.set_Boolean("RoomSetting.SeachCeilingSpaceOfRoom", seachRoomCheckBox.Checked);
				drawingUpdateFlag = true;
			}
			if (data.GetBoolean("RoomSetting.AddCeilingSpaceToRoomName", true) != addCeilingSpaceCheckBox.Checked)
			{
				data.set_Boolean("RoomSetting.AddCeilingSpaceToRoomName", addCeilingSpaceCheckBox.Checked);
				drawingUpdateFlag = true;
			}
		}

		/// <summary>
		/// Disabling the second box keeps its Checked value, which both export methods still write.
		/// </summary>
		private void SeachRoomCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			addCeilingSpaceCheckBox.Enabled = seachRoomCheckBox.Checked;
		}
	}
}
