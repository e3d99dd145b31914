/*
 * Shows one drop-down of busduct maker entries taken from the application's "BusductMakerType"
 * value list, and moves the chosen entry's value into and out of local settings under a fixed key.
 * The constructor fills the list and preselects its first entry. ImportSettings then selects the
 * entry whose value matches the stored string, and ExportSettings writes the selected entry's
 * value back.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// Settings panel for choosing the busduct manufacturer.
	/// </summary>
	public class OptionDrawingElPanel : System.Windows.Forms.UserControl, ILocalSettingsPanel
	{
		private System.Windows.Forms.GroupBox groupBox2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxBusductName;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		public OptionDrawingElPanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// DPI取得対応
			DpiHelper.SetupDefaultFont(this);

			this.Text = "バスダクト";

			ValueList vlbusduct = ValleLia.Application.ValueLists["BusductMakerType"];
			if (vlbusduct != null) comboBoxBusductName.Items.AddRange(vlbusduct.ToArray());
			// If the value list is missing or empty, no entry is selected and SelectedIndex stays
			// -1.
			if (0 < comboBoxBusductName.Items.Count) comboBoxBusductName.SelectedIndex = 0;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionDrawingElPanel));
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.comboBoxBusductName = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.comboBoxBusductName);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// comboBoxBusductName
			// 
			resources.ApplyResources(this.comboBoxBusductName, "comboBoxBusductName");
			this.comboBoxBusductName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxBusductName.Name = "comboBoxBusductName";
			// 
			// OptionDrawingElPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox2);
			this.Name = "OptionDrawingElPanel";
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region ILocalSettingsPanel メンバ

		public virtual void ImportSettings(LocalSettingsData data)
		{
			// If no entry matches the stored or default value, the constructor's selection stays.
			String busductSetting = data.LocalSettings.GetString(@"StaticSettings.Tools.SizeTable.BusductMakerType", "KYTEC");
			for (int n = 0; n < comboBoxBusductName.Items.Count; ++n)
			{
				// The first entry whose Value equals the setting wins; the loop stops there.
				if ((comboBoxBusductName.Items[n] as ValueListItem).Value == busductSetting)
				{
					comboBoxBusductName.SelectedIndex = n;
					break;
				}
			}
		}

		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			// With nothing selected (-1), the stored setting is left unchanged.
			if (0 <= comboBoxBusductName.SelectedIndex)
			{
				ValueListItem selectedBusductItem = comboBoxBusductName.Items[comboBoxBusductName.SelectedIndex] as ValueListItem;
				data.LocalSettings.set_String(@"StaticSettings.Tools.SizeTable.BusductMakerType", selectedBusductItem.Value);
			}
		}

		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}

		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}
		#endregion
	}
}
