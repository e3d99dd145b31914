/*
 * Edits a set of named display presets in a dialog. The list on the left picks a preset, and the
 * check boxes and number fields on the right show and change its lighting and edge-line values.
 * InitDialog must run after IndicateSettings is set; it copies each preset into editing, so every
 * change, addition and deletion works on the copies. On a selection change the controls are stored
 * into the preset that was shown and then loaded from the new one, with shownName tracking which
 * preset the controls belong to. OK stores once more and writes editing back into
 * IndicateSettings; Cancel discards the copies.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Shading
{
	/// <summary>
	/// 表示設定の編集ダイアログ: adds, copies, deletes and edits the named material presets
	/// (light, shade, edge lines). A preset in use (InUseNames) cannot be deleted. Changes go into
	/// IndicateSettings only with OK.
	/// </summary>
	public class ViewSettingIndicationEditDialog : Form
	{
		private ListBox listBoxNames;
		private Button buttonAdd;
		private Button buttonDelete;
		private Button buttonOK;
		private Button buttonCancel;
		private CheckBox checkBoxLineLight;
		private CheckBox checkBoxShowEdge;
		private CheckBox checkBoxShowEdgeByBlack;
		private NumericUpDown numericAmbient;
		private NumericUpDown numericDiffuse;
		private NumericUpDown numericSpecular;
		private NumericUpDown numericSpecularSharpness;
		private NumericUpDown numericEdgeLineBrightness;
		private NumericUpDown numericStripedBrightness;

		/// <summary>The presets being edited, by name; written back on OK.</summary>
		private Dictionary<string, ShadingIndicateSetting> editing = new Dictionary<string, ShadingIndicateSetting>();

		/// <summary>The preset whose values the controls show.</summary>
		private string shownName;

		/// <summary>The presets to edit.</summary>
		public ShadingIndicateSettings IndicateSettings;

		/// <summary>The names the view settings use now; these cannot be deleted.</summary>
		public List<string> InUseNames = new List<string>();

		public ViewSettingIndicationEditDialog()
		{
			this.Text = "表示設定の編集";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(420, 290);

			this.listBoxNames = new ListBox { Location = new Point(8, 8), Size = new Size(160, 236) };
			this.listBoxNames.SelectedIndexChanged += new EventHandler(this.ListBoxNames_SelectedIndexChanged);
			this.buttonAdd = new Button { Text = "追加", Location = new Point(8, 252), Width = 76 };
			this.buttonAdd.Click += new EventHandler(this.ButtonAdd_Click);
			this.buttonDelete = new Button { Text = "削除", Location = new Point(92, 252), Width = 76 };
			this.buttonDelete.Click += new EventHandler(this.ButtonDelete_Click);
			this.Controls.AddRange(new Control[] { this.listBoxNames, this.buttonAdd, this.buttonDelete });

			// y grows by 26 pixels in each AddCheckBox and AddNumeric call, stacking the nine rows
			// down the right side from y=8 to y=216.
			int y = 8;
			this.checkBoxLineLight = this.AddCheckBox("線に光源を当てる", ref y);
			this.numericAmbient = this.AddNumeric("環境光", ref y);
			this.numericDiffuse = this.AddNumeric("拡散光", ref y);
			this.numericSpecular = this.AddNumeric("鏡面光", ref y);
			this.numericSpecularSharpness = this.AddNumeric("鏡面光の鋭さ", ref y);
			this.checkBoxShowEdge = this.AddCheckBox("エッジ線を表示", ref y);
			this.checkBoxShowEdgeByBlack = this.AddCheckBox("エッジ線を黒で表示", ref y);
			this.numericEdgeLineBrightness = this.AddNumeric("エッジ線の明るさ", ref y);
			this.numericStripedBrightness = this.AddNumeric("線の明るさ", ref y);

			// Click writes the presets back, and the button's DialogResult closes the dialog with
			// OK.
			this.buttonOK = new Button { Text = "OK", Location = new Point(256, 252), Width = 76, DialogResult = DialogResult.OK };
			this.buttonOK.Click += new EventHandler(this.ButtonOK_Click);
			this.buttonCancel = new Button { Text = "キャンセル", Location = new Point(336, 252), Width = 76, DialogResult = DialogResult.Cancel };
			this.Controls.AddRange(new Control[] { this.buttonOK, this.buttonCancel });
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			Application.DpiHelper.SetupDefaultFont(this);
		}

		private CheckBox AddCheckBox(string text, ref int y)
		{
			CheckBox checkBox = new CheckBox { Text = text, Location = new Point(180, y), AutoSize = true };
			this.Controls.Add(checkBox);
			y += 26;
			return checkBox;
		}

		private NumericUpDown AddNumeric(string text, ref int y)
		{
			this.Controls.Add(new Label { Text = text, Location = new Point(180, y + 3), AutoSize = true });
			// Every numeric row accepts 0 to 100; SetValue clamps stored values outside that range
			// when they are shown.
			NumericUpDown numeric = new NumericUpDown { Location = new Point(330, y), Width = 80, Minimum = 0, Maximum = 100 };
			this.Controls.Add(numeric);
			y += 26;
			return numeric;
		}

		/// <summary>Copies the presets to edit and lists them.</summary>
		public void InitDialog()
		{
			this.editing.Clear();
			this.listBoxNames.Items.Clear();
			if (this.IndicateSettings == null)
			{
				return;
			}
			foreach (string name in this.IndicateSettings.Names)
			{
				// Each preset is copied, so edits stay out of IndicateSettings until OK and Cancel
				// leaves it untouched.
				this.editing[name] = Copy(this.IndicateSettings[name]);
				this.listBoxNames.Items.Add(name);
			}
		}

		/// <summary>The preset chosen in the list.</summary>
		public string CurrentName
		{
			get { return this.listBoxNames.SelectedItem as string; }
			set
			{
				// A null, empty or unknown name selects the first item, or nothing when the list
				// is empty. The selection change then loads that preset into the controls.
				int index = string.IsNullOrEmpty(value) ? -1 : this.listBoxNames.Items.IndexOf(value);
				this.listBoxNames.SelectedIndex = index >= 0 ? index : (this.listBoxNames.Items.Count > 0 ? 0 : -1);
			}
		}

		private static ShadingIndicateSetting Copy(ShadingIndicateSetting source)
		{
			ShadingIndicateSetting setting = new ShadingIndicateSetting();
			setting.LineLight = source.LineLight;
			setting.Ambient = source.Ambient;
			setting.Diffuse = source.Diffuse;
			setting.Specular = source.Specular;
			setting.SpecularSharpness = source.SpecularSharpness;
			setting.EdgeLineBrightness = source.EdgeLineBrightness;
			setting.StripedBrightness = source.StripedBrightness;
			setting.ShowEdge = source.ShowEdge;
			setting.ShowEdgeByBlack = source.ShowEdgeByBlack;
			return setting;
		}

		private static void SetValue(NumericUpDown numeric, short value)
		{
			// NumericUpDown rejects values outside Minimum and Maximum, so the value is clamped
			// first. A stored 150 shows as 100 and StoreShown later saves it back as 100.
			numeric.Value = System.Math.Max(numeric.Minimum, System.Math.Min(numeric.Maximum, value));
		}

		/// <summary>Keeps the values of the controls in the preset shown.</summary>
		private void StoreShown()
		{
			ShadingIndicateSetting setting;
			// There is nothing to store when no preset is shown or the shown one has been removed.
			if (this.shownName == null || !this.editing.TryGetValue(this.shownName, out setting))
			{
				return;
			}
			setting.LineLight = this.checkBoxLineLight.Checked;
			setting.Ambient = (short)this.numericAmbient.Value;
			setting.Diffuse = (short)this.numericDiffuse.Value;
			setting.Specular = (short)this.numericSpecular.Value;
			setting.SpecularSharpness = (short)this.numericSpecularSharpness.Value;
			setting.ShowEdge = this.checkBoxShowEdge.Checked;
			setting.ShowEdgeByBlack = this.checkBoxShowEdgeByBlack.Checked;
			setting.EdgeLineBrightness = (short)this.numericEdgeLineBrightness.Value;
			setting.StripedBrightness = (short)this.numericStripedBrightness.Value;
		}

		private void ListBoxNames_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The order matters: the controls still hold the previous preset's values, so they are
			// stored under the old shownName before it is replaced.
			this.StoreShown();
			this.shownName = this.CurrentName;
			ShadingIndicateSetting setting;
			if (this.shownName == null || !this.editing.TryGetValue(this.shownName, out setting))
			{
				return;
			}
			this.checkBoxLineLight.Checked = setting.LineLight;
			SetValue(this.numericAmbient, setting.Ambient);
			SetValue(this.numericDiffuse, setting.Diffuse);
			SetValue(this.numericSpecular, setting.Specular);
			SetValue(this.numericSpecularSharpness, setting.SpecularSharpness);
			this.checkBoxShowEdge.Checked = setting.ShowEdge;
			this.checkBoxShowEdgeByBlack.Checked = setting.ShowEdgeByBlack;
			SetValue(this.numericEdgeLineBrightness, setting.EdgeLineBrightness);
			SetValue(this.numericStripedBrightness, setting.StripedBrightness);
			// Delete is disabled while the shown preset is named in InUseNames.
			this.buttonDelete.Enabled = !this.InUseNames.Contains(this.shownName);
		}

		/// <summary>Adds a copy of the preset shown (or the default one) under a new name.</summary>
		private void ButtonAdd_Click(object sender, EventArgs e)
		{
			this.StoreShown();
			ShadingIndicateSetting source;
			// The new preset copies the shown one, including edits stored just above; with nothing
			// shown it starts from the default setting.
			ShadingIndicateSetting setting = this.shownName != null && this.editing.TryGetValue(this.shownName, out source)
				? Copy(source) : ShadingIndicateSetting.CreateDefaultSetting();
			string baseName = this.shownName ?? "表示設定";
			string name = baseName;
			// This finds the first free name: if "A" and "A(2)" exist, copying "A" gives "A(3)".
			// With nothing shown, the base is 表示設定.
			for (int i = 2; this.editing.ContainsKey(name); i++)
			{
				name = baseName + "(" + i.ToString() + ")";
			}
			this.editing[name] = setting;
			this.listBoxNames.Items.Add(name);
			// Selecting the new name loads its copy into the controls.
			this.CurrentName = name;
		}

		private void ButtonDelete_Click(object sender, EventArgs e)
		{
			string name = this.CurrentName;
			if (name == null || this.InUseNames.Contains(name))
			{
				return;
			}
			// Clearing shownName keeps the coming selection change from storing the controls into
			// the preset being removed.
			this.shownName = null;
			this.editing.Remove(name);
			this.listBoxNames.Items.Remove(name);
			// After a deletion the first remaining preset is selected, or none if the list is
			// empty.
			this.CurrentName = null;
		}

		/// <summary>Writes the edited presets back.</summary>
		private void ButtonOK_Click(object sender, EventArgs e)
		{
			// The controls are stored into the shown preset first, so the last edits are kept.
			this.StoreShown();
			if (this.IndicateSettings == null)
			{
				return;
			}
			foreach (string name in this.IndicateSettings.Names)
			{
				if (!this.editing.ContainsKey(name))
				{
					// Presets deleted in the dialog are deleted from IndicateSettings.
					this.IndicateSettings.Remove(name);
				}
			}
			foreach (KeyValuePair<string, ShadingIndicateSetting> pair in this.editing)
			{
				// Added and edited presets are written in, replacing the originals with the edited
				// copies.
				this.IndicateSettings[pair.Key] = pair.Value;
			}
		}
	}
}
