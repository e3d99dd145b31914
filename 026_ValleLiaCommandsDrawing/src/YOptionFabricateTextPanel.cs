/*
 * Loads a text template from local settings into a read-only link box, lets the user change it
 * only through a modal dialog, and writes the box's current template back on export. Edits live
 * only in the box until ExportSettings runs.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Drawing
{
	public partial class YOptionFabricateTextPanel : UserControl, ILocalSettingsPanel
	{
		private string connectNameType;

		private bool buttonClick;

		public void ImportSettings(LocalSettingsData data)
		{
			SettingsProvider localSettings = data.LocalSettings;
			// This key is the same one ExportSettings writes, so a saved template comes back on
			// the next import.
			string @string = localSettings.GetString("StaticSettings.Drawing.FabricateText", "{#Link#}:{#EntityID/#}:Fabricate.SystematicName::系統名{#/Link#}-{#Link#}:{#EntityID/#}:Fabricate.SystematicNumber::系統番号{#/Link#}");
			this.textLinkBox1.StringFormat = @string;
		}

		public void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			data.LocalSettings.set_String("StaticSettings.Drawing.FabricateText", this.textLinkBox1.StringFormat);
		}

		public void UpdatePanel(ILocalSettingsDialog dialog) {}

		public void OnActionMessage(LocalSettingsPanelActionMessageArgs args) {}

		private void button1_Click(object sender, EventArgs e)
		{
			YOptionFabricateTextDialog yoptionFabricateTextDialog = new YOptionFabricateTextDialog();
			// The dialog starts from the box's current template, so the user edits it rather than
			// starting blank.
			yoptionFabricateTextDialog.Format = this.textLinkBox1.StringFormat;
			// Only an OK result replaces the template; any other result leaves the box unchanged.
			if (ModalDialog.Show(yoptionFabricateTextDialog, this) == DialogResult.OK)
			{
				this.textLinkBox1.StringFormat = yoptionFabricateTextDialog.Format;
			}
		}
	}
}
