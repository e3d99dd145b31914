/*
 * The constructor builds two parallel lists, display texts in the combo box and export parameters
 * in parameters, so index i of one always names entry i of the other. It then restores the saved
 * choice. OK validates the choice before anything is written.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// How the illuminance test numbers its rows (照度試験の番号): a serial per zone (0), a serial
	/// over all rows (1), or the value of a luminaire's custom or external property (2). The choice
	/// goes to "Cmd.DordeNoExportNumberDialog.OutputTestNo" of the program's parameters, the property
	/// to "...ParamaterName" (an external property's parameter) or "...CustomPropertyKey" (a custom
	/// property's key, read with the "CustomProperty_" prefix) of the drawing's settings, where the
	/// export reads them. Written from those readers.
	/// </summary>
	public class DordeNoExportNumberDialog : Form
	{
		private const string OutputTestNoKey = "Cmd.DordeNoExportNumberDialog.OutputTestNo";
		private const string ParamaterNameKey = "Cmd.DordeNoExportNumberDialog.ParamaterName";
		private const string CustomPropertyKeyKey = "Cmd.DordeNoExportNumberDialog.CustomPropertyKey";
		private const string CustomPropertyPrefix = "CustomProperty_";

		private readonly SettingsProvider settings;
		/// <summary>
		/// The export parameter for each combo item, in the same order and without duplicates.
		/// AddProperty is the only code that adds to it.
		/// </summary>
		private readonly List<string> parameters = new List<string>();

		private RadioButton radioButtonZone;
		private RadioButton radioButtonSerial;
		private RadioButton radioButtonProperty;
		private ComboBox comboBoxProperty;
		private Button okButton;
		private Button cancelButton;

		public DordeNoExportNumberDialog(Dictionary<string, List<string>> customProperties, LoadedExternalPropertyNames externalPropertyNames, SettingsProvider settings)
		{
			this.settings = settings;
			this.InitializeComponent();

			// Each entry keeps the parameter the export reads: custom properties first, then the
			// loaded external properties.
			foreach (KeyValuePair<string, List<string>> pair in customProperties)
			{
				foreach (string name in pair.Value)
					this.AddProperty(pair.Key + "." + name, CustomPropertySetting.ToParameter(pair.Key, name));
			}
			// The external names may be null, in which case only custom properties are listed.
			if (externalPropertyNames != null)
			{
				foreach (var pair in externalPropertyNames)
				{
					foreach (string name in pair.Value)
						this.AddProperty(pair.Key + "." + name, ExternalProperties.ToParameter(pair.Key, name));
				}
			}

			int type = Application.Parameters.GetInt32(OutputTestNoKey, 0);
			this.radioButtonSerial.Checked = type == 1;
			this.radioButtonProperty.Checked = type == 2;
			// Any stored type other than 1 or 2, including a missing value read as 0, selects the
			// per-zone serial.
			this.radioButtonZone.Checked = type != 1 && type != 2;

			string parameter = this.settings.GetString(ParamaterNameKey, "");
			// A custom property is stored as its bare key, so the prefix is put back before the
			// lookup. A parameter that is not in the list gives IndexOf -1 and leaves nothing
			// selected.
			if (string.IsNullOrEmpty(parameter))
			{
				string key = this.settings.GetString(CustomPropertyKeyKey, "");
				if (!string.IsNullOrEmpty(key))
					parameter = CustomPropertyPrefix + key;
			}
			this.comboBoxProperty.SelectedIndex = this.parameters.IndexOf(parameter);
			this.UpdateEnable();
		}

		private void InitializeComponent()
		{
			this.radioButtonZone = new RadioButton { Text = "ゾーンごとの連番", AutoSize = true, Location = new Point(12, 12) };
			this.radioButtonSerial = new RadioButton { Text = "全体の連番", AutoSize = true, Location = new Point(12, 38) };
			this.radioButtonProperty = new RadioButton { Text = "プロパティの値", AutoSize = true, Location = new Point(12, 64) };
			this.comboBoxProperty = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(32, 90), Size = new Size(260, 20) };
			this.okButton = new Button { Text = "OK", Location = new Point(136, 126), Size = new Size(75, 25) };
			this.cancelButton = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, Location = new Point(217, 126), Size = new Size(75, 25) };

			this.radioButtonProperty.CheckedChanged += (sender, e) => this.UpdateEnable();
			this.okButton.Click += new EventHandler(this.OkButton_Click);

			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(304, 163);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "番号の設定";
			this.Controls.AddRange(new Control[] { this.radioButtonZone, this.radioButtonSerial, this.radioButtonProperty, this.comboBoxProperty, this.okButton, this.cancelButton });
		}

		private void AddProperty(string text, string parameter)
		{
			// When two sources yield the same parameter, only the first text is kept, which keeps
			// the two lists aligned.
			if (this.parameters.Contains(parameter))
				return;
			this.parameters.Add(parameter);
			this.comboBoxProperty.Items.Add(text);
		}

		private void UpdateEnable()
		{
			this.comboBoxProperty.Enabled = this.radioButtonProperty.Checked;
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			// Type 2 with no selected property shows an error and keeps the dialog open without
			// storing anything.
			int type = this.radioButtonSerial.Checked ? 1 : (this.radioButtonProperty.Checked ? 2 : 0);
			if (type == 2 && this.comboBoxProperty.SelectedIndex < 0)
			{
				Application.MessageBox.ShowError("プロパティを選択してください。", this.Text);
				return;
			}
			Application.Parameters.set_Int32(OutputTestNoKey, type);
			// For types 0 and 1 the property keys are left as they were, so switching back to type
			// 2 later restores the earlier choice.
			if (type == 2)
			{
				string parameter = this.parameters[this.comboBoxProperty.SelectedIndex];
				// Exactly one of the two drawing keys is set and the other is emptied, which is
				// the form the constructor reads back.
				if (parameter.StartsWith(CustomPropertyPrefix))
				{
					this.settings.set_String(ParamaterNameKey, "");
					this.settings.set_String(CustomPropertyKeyKey, parameter.Substring(CustomPropertyPrefix.Length));
				}
				else
				{
					this.settings.set_String(ParamaterNameKey, parameter);
					this.settings.set_String(CustomPropertyKeyKey, "");
				}
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
