/*
 * Builds the Windows Forms dialogs for the rectangular duct export settings: a modal editor for
 * one output filter, and small drop-down panels for output order and material names. The filter
 * dialog keeps one check box per filter flag in a dictionary keyed by the flag's property name.
 * SetOutputFilterSettingsItemToDialog loads an Item into those boxes, and
 * SetDialogToOutputFilterSettingsItem writes them back. The list of shape types is held aside and
 * edited through a second dialog. Callers fill the dialog first, with SetAllCheckOn for a new
 * filter or the Item loader for an existing one, and write back only after OK. The drop-down
 * panels instead write every change straight into the settings object they were given, and close
 * when they lose focus.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using Item = ValleLia.Tools.FabricateDuctExportSettings.OutputFilterSettings.Item;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// 出力フィルタ(名前、ダクトとパーツの出力条件、出力する形状の種類)を編集するダイアログです。
	/// 名前が空、または、他のフィルタと同じ名前の時は OK で閉じません。
	/// </summary>
	public class RectDuctExportFilterSettingDialog : Form
	{
		/// <summary>
		/// Passed to every target-entity dialog this one creates, so the offered shape types always
		/// match the export method.
		/// </summary>
		private readonly FabricateDuctExportSettings.ExportModes exportMode;
		/// <summary>
		/// Names of the filters already in use, checked only when OK closes the dialog.
		/// </summary>
		private readonly List<string> usedNames;
		private readonly TextBox nameTextBox = new TextBox { Left = 110, Top = 12, Width = 250 };
		/// <summary>
		/// Filled by AddGroup with the flag's property name as key; the load and save methods look
		/// boxes up by the same strings, so a key that differs between them throws
		/// KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<string, CheckBox> checkBoxes = new Dictionary<string, CheckBox>();
		/// <summary>
		/// Shape types chosen for this filter; replaced as a whole whenever the target dialog
		/// returns OK or an Item is loaded.
		/// </summary>
		private StringCollection targetEntities = new StringCollection();
		/// <summary>
		/// Name the filter had when loaded, so keeping it unchanged is not taken as a duplicate;
		/// stays empty for a new filter.
		/// </summary>
		private string originalName = "";

		/// <param name="exportMode">エクスポート方法(出力できる形状の種類が決まります)</param>
		/// <param name="usedNames">使われているフィルタ名</param>
		public RectDuctExportFilterSettingDialog(FabricateDuctExportSettings.ExportModes exportMode, List<string> usedNames)
		{
			this.exportMode = exportMode;
			this.usedNames = usedNames;
			this.Text = "出力フィルタ";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Controls.Add(new Label { Text = "フィルタ名", Left = 12, Top = 15, Width = 95 });
			this.Controls.Add(this.nameTextBox);

			// Layout runs top-down, and each AddGroup returns the y of the next control. The 6
			// duct rows make a group 24 + 6 × 24 = 168 high at y 44, so the parts group starts at
			// 220. Its 3 rows make it 96 high, so the buttons sit at 324 and the client area is
			// 362 high.
			int top = 44;
			top = this.AddGroup("ダクト", top, new[] {
				("OutputDuctMaxLengthNotHaveOpening", "定尺・開口なしを出力する"),
				("OutputDuctMaxLengthHaveOpening", "定尺・開口ありを出力する"),
				("OutputDuctNotMaxLengthNotHaveOpening", "定尺以外・開口なしを出力する"),
				("OutputDuctNotMaxLengthHaveOpening", "定尺以外・開口ありを出力する"),
				("OutputDuctThicknessNormal", "標準の板厚を出力する"),
				("OutputDuctT16", "t1.6を出力する") });
			top = this.AddGroup("パーツ", top, new[] {
				("OutputShortPipe", "短管も出力する"),
				("OutputPartsThicknessNormal", "板厚に[厚物]を付ける"),
				("OutputPartsT16", "t1.6はそのまま出力する") });

			Button targetButton = new Button { Text = "出力する種類...", Left = 12, Top = top, Size = new Size(120, 26) };
			targetButton.Click += this.TargetButton_Click;
			this.Controls.Add(targetButton);
			Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(194, top), Size = new Size(80, 26) };
			Button cancelButton = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, Location = new Point(280, top), Size = new Size(80, 26) };
			this.Controls.Add(okButton);
			this.Controls.Add(cancelButton);
			// Enter presses OK and Esc presses Cancel; both set DialogResult, which the
			// FormClosing check reads.
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
			this.ClientSize = new Size(372, top + 38);
			this.FormClosing += this.FilterDialog_FormClosing;
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		/// Adds a captioned group holding one check box per (Key, Text) pair, stacked 24 apart, and
		/// registers each box under its key. Returns the group's bottom plus an 8-pixel gap. A key
		/// used twice makes Dictionary.Add throw.
		/// </summary>
		private int AddGroup(string caption, int top, (string Key, string Text)[] items)
		{
			GroupBox groupBox = new GroupBox { Text = caption, Left = 12, Top = top, Width = 348, Height = 24 + items.Length * 24 };
			for (int i = 0; i < items.Length; i++)
			{
				CheckBox checkBox = new CheckBox { Text = items[i].Text, Left = 12, Top = 20 + i * 24, Width = 320 };
				groupBox.Controls.Add(checkBox);
				this.checkBoxes.Add(items[i].Key, checkBox);
			}
			this.Controls.Add(groupBox);
			return groupBox.Bottom + 8;
		}

		/// <summary>
		/// 新しいフィルタ用に、すべての条件と形状の種類を選びます。
		/// </summary>
		public void SetAllCheckOn()
		{
			foreach (CheckBox checkBox in this.checkBoxes.Values)
			{
				checkBox.Checked = true;
			}
			// The target dialog is only created to obtain its full list of shape types for this
			// export mode; it is never shown and is disposed at once.
			using (var dialog = new RectDuctExportTargetEntityDialog(this.exportMode))
			{
				dialog.SetAllCheckOn();
				this.targetEntities = dialog.GetChecked();
			}
		}

		/// <summary>
		/// フィルタの内容をダイアログに表示します。
		/// </summary>
		public void SetOutputFilterSettingsItemToDialog(Item item)
		{
			this.originalName = item.Name;
			this.nameTextBox.Text = item.Name;
			this.checkBoxes["OutputDuctMaxLengthNotHaveOpening"].Checked = item.OutputDuctMaxLengthNotHaveOpening;
			this.checkBoxes["OutputDuctMaxLengthHaveOpening"].Checked = item.OutputDuctMaxLengthHaveOpening;
			this.checkBoxes["OutputDuctNotMaxLengthNotHaveOpening"].Checked = item.OutputDuctNotMaxLengthNotHaveOpening;
			this.checkBoxes["OutputDuctNotMaxLengthHaveOpening"].Checked = item.OutputDuctNotMaxLengthHaveOpening;
			this.checkBoxes["OutputDuctThicknessNormal"].Checked = item.OutputDuctThicknessNormal;
			this.checkBoxes["OutputDuctT16"].Checked = item.OutputDuctT16;
			this.checkBoxes["OutputShortPipe"].Checked = item.OutputShortPipe;
			this.checkBoxes["OutputPartsThicknessNormal"].Checked = item.OutputPartsThicknessNormal;
			this.checkBoxes["OutputPartsT16"].Checked = item.OutputPartsT16;
			// A fresh collection is filled, so the dialog never holds the Item's own list.
			this.targetEntities = new StringCollection();
			foreach (string name in item.OutputPartsTargetEntities)
			{
				this.targetEntities.Add(name);
			}
		}

		/// <summary>
		/// ダイアログの内容をフィルタに書き込みます。
		/// </summary>
		public void SetDialogToOutputFilterSettingsItem(Item item)
		{
			item.Name = this.nameTextBox.Text.Trim();
			item.OutputDuctMaxLengthNotHaveOpening = this.checkBoxes["OutputDuctMaxLengthNotHaveOpening"].Checked;
			item.OutputDuctMaxLengthHaveOpening = this.checkBoxes["OutputDuctMaxLengthHaveOpening"].Checked;
			item.OutputDuctNotMaxLengthNotHaveOpening = this.checkBoxes["OutputDuctNotMaxLengthNotHaveOpening"].Checked;
			item.OutputDuctNotMaxLengthHaveOpening = this.checkBoxes["OutputDuctNotMaxLengthHaveOpening"].Checked;
			item.OutputDuctThicknessNormal = this.checkBoxes["OutputDuctThicknessNormal"].Checked;
			item.OutputDuctT16 = this.checkBoxes["OutputDuctT16"].Checked;
			item.OutputShortPipe = this.checkBoxes["OutputShortPipe"].Checked;
			item.OutputPartsThicknessNormal = this.checkBoxes["OutputPartsThicknessNormal"].Checked;
			item.OutputPartsT16 = this.checkBoxes["OutputPartsT16"].Checked;
			// The Item gets a new collection of its own, so later edits in this dialog cannot
			// reach it.
			item.OutputPartsTargetEntities = new StringCollection();
			foreach (string name in this.targetEntities)
			{
				item.OutputPartsTargetEntities.Add(name);
			}
		}

		private void TargetButton_Click(object sender, EventArgs e)
		{
			using (var dialog = new RectDuctExportTargetEntityDialog(this.exportMode))
			{
				// The target dialog opens with the current choice ticked; only OK replaces that
				// choice, so Cancel keeps the previous list.
				dialog.SetChecked(this.targetEntities);
				if (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.OK)
				{
					this.targetEntities = dialog.GetChecked();
				}
			}
		}

		/// <summary>
		/// On OK, refuses to close when the trimmed name is empty or is used by another filter.
		/// Example: while editing filter A, with A in usedNames, pressing OK with A passes because
		/// it equals originalName. Renaming it to a used name B shows an error and keeps the dialog
		/// open.
		/// </summary>
		private void FilterDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.DialogResult != DialogResult.OK)
			{
				return;
			}
			string name = this.nameTextBox.Text.Trim();
			if (name.Length == 0)
			{
				ValleLia.Application.MessageBox.ShowError("フィルタ名を入力してください。", this.Text);
				e.Cancel = true;
			}
			else if (name != this.originalName && this.usedNames.Contains(name))
			{
				ValleLia.Application.MessageBox.ShowError("同じ名前のフィルタがあります。", this.Text);
				e.Cancel = true;
			}
		}
	}

	/// <summary>
	/// ドロップダウンで開く設定ダイアログの共通部分です。値は開いている間に設定へ直接書き込み、フォーカスを失うと閉じます。
	/// </summary>
	public abstract class RectDuctExportDropDownDialog : Form
	{
		protected RectDuctExportDropDownDialog()
		{
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.ShowInTaskbar = false;
			// With a manual start position the form opens at its Location, not centred.
			this.StartPosition = FormStartPosition.Manual;
			// Clicking elsewhere closes the panel. There is no OK or Cancel, so every change made
			// before that stays in the settings.
			this.Deactivate += (sender, e) => this.Close();
		}
	}

	/// <summary>
	/// 出力順の設定です。
	/// </summary>
	public class RectDuctExportOutputOrderSettingDialog : RectDuctExportDropDownDialog
	{
		public RectDuctExportOutputOrderSettingDialog(FabricateDuctExportSettings.ExportModes exportMode, FabricateDuctExportSettings.OutputOrderSettings settings)
		{
			this.Text = "出力順";
			CheckBox systemOrderCheckBox = new CheckBox { Text = "系統順に出力する", Left = 12, Top = 12, Width = 260, Checked = settings.OutputSystemOrder };
			CheckBox notMaxLengthLaterCheckBox = new CheckBox { Text = "定尺以外を後に出力する", Left = 12, Top = 38, Width = 260, Checked = settings.OutputNotMaxLengthLater };
			// Each toggle is written to settings at once, which is why closing on Deactivate loses
			// nothing.
			systemOrderCheckBox.CheckedChanged += (sender, e) => settings.OutputSystemOrder = systemOrderCheckBox.Checked;
			notMaxLengthLaterCheckBox.CheckedChanged += (sender, e) => settings.OutputNotMaxLengthLater = notMaxLengthLaterCheckBox.Checked;
			this.Controls.Add(systemOrderCheckBox);
			this.Controls.Add(notMaxLengthLaterCheckBox);
			this.ClientSize = new Size(284, 70);
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}
	}

	/// <summary>
	/// 継手の材質ごとに出力する材質名の設定です。
	/// </summary>
	public class RectDuctExportSteelMaterialSettingDialog : RectDuctExportDropDownDialog
	{
		public RectDuctExportSteelMaterialSettingDialog(FabricateDuctExportSettings.OutputSteelMaterialSettings settings)
		{
			this.Text = "材質";
			this.AddRow(0, "鉄", settings.SteelMaterial_GalvanizedIron, value => settings.SteelMaterial_GalvanizedIron = value);
			this.AddRow(1, "ステンレス", settings.SteelMaterial_StainlessSteel, value => settings.SteelMaterial_StainlessSteel = value);
			this.AddRow(2, "ガルバリウム", settings.SteelMaterial_GalvalumeSteel, value => settings.SteelMaterial_GalvalumeSteel = value);
			this.AddRow(3, "塩ビライニング", settings.SteelMaterial_PVCLiningSteel, value => settings.SteelMaterial_PVCLiningSteel = value);
			this.ClientSize = new Size(284, 12 + 4 * 28);
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		/// Adds a label and a text box on row index, 28 pixels per row; the label sits 3 pixels
		/// lower so it lines up with the box text. Every keystroke passes the box text to set, so
		/// an emptied box stores an empty string.
		/// </summary>
		private void AddRow(int index, string headline, string value, Action<string> set)
		{
			this.Controls.Add(new Label { Text = headline, Left = 12, Top = 15 + index * 28, Width = 100 });
			TextBox textBox = new TextBox { Text = value, Left = 116, Top = 12 + index * 28, Width = 156 };
			textBox.TextChanged += (sender, e) => set(textBox.Text);
			this.Controls.Add(textBox);
		}
	}
}
