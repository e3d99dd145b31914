/*
 * Shows the circuit type settings dialog when the command starts and then ends the command. The
 * settings are loaded from the document settings under the "ElectricCircuitTypeSetting." prefix
 * and handed to a modal dialog. The dialog's window size is read before it opens and saved after
 * it closes. Only an OK result saves the edited settings back under the same prefix and then calls
 * FlushUpdateEntities and EntityTreePanel.UpdatePanel.
 */
using System.Windows.Forms;
using ValleLia.Entities.Drawing;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
	public class CircuitTypeSetting : ElectricCommand
	{
		public CircuitTypeSetting()
		{
		}

		private DialogResult CircuitTypeSettingConfigure(Control parent)
		{
            string key2 = "ExtendedDecoration";
            ElectricCircuitTypeSetting electricCircuitTypeSetting = new ElectricCircuitTypeSetting(Application.ValueLists[key2]);
            string key = "ElectricCircuitTypeSetting.";
            electricCircuitTypeSetting.Load(this.DocumentSettings, key);

		    CircuitTypeSettingDialog circuitTypeSettingDialog = new CircuitTypeSettingDialog();
		    circuitTypeSettingDialog.CircuitTypeSetting = electricCircuitTypeSetting;

		    string windowSizeKey0 = "Cmd.Electric.CircuitTypeSettingDialog.Size";
		    Application.Parameters.GetWindowSize(windowSizeKey0, circuitTypeSettingDialog);


            DialogResult dialogResult = Application.ModalDialog.Show(circuitTypeSettingDialog, parent);
			if (dialogResult == DialogResult.OK)
			{
				// A document without a DocumentSettings entity gets one created here, so the save
				// has a target.
				DocumentSettings documentSettings = (DocumentSettings)FindEntity(typeof(DocumentSettings));
				if (documentSettings == null)
				{
						documentSettings = (DocumentSettings)CreateEntity(typeof(DocumentSettings));
				}
				SettingsProvider settings = documentSettings.Settings;
				circuitTypeSettingDialog.CircuitTypeSetting.Save(settings, "ElectricCircuitTypeSetting.");
				documentSettings.Settings = settings;
				FlushUpdateEntities();
				EntityTreePanel.UpdatePanel();
			}

		    // The window size is stored whatever the dialog result.
		    string windowSizeKey2 = "Cmd.Electric.CircuitTypeSettingDialog.Size";
		    Application.Parameters.SetWindowSize(windowSizeKey2, circuitTypeSettingDialog);

            return dialogResult;
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			return true;
		}

		public override void OnStart()
		{
			this.CircuitTypeSettingConfigure(Application.MainForm);
			base.CommandEnd();
		}

		public override void OnEnd()
		{
		}
	}
}
