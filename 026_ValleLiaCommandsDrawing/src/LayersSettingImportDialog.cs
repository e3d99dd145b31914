/*
 * Builds its controls in code: a list of the file's layer sets beside a column of check boxes. The
 * seven detail boxes apply only when overwrite is on. UpdateEnabled greys them out otherwise, and
 * each Checked* property returns false unless OverWrite is true, whatever the box shows. SetLayers
 * fills the list and picks the first selection; from then on, OK is enabled only while a set is
 * selected. The caller reads SelectedLayerSetIndex and the flags after the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Import of a layer set: which set of the file, whether layers the drawing already has are
	/// overwritten and in which settings, and whether layers no entity uses are dropped.
	/// </summary>
	public class LayersSettingImportDialog : Form
	{
		protected ListBox setListBox = new ListBox();
		protected CheckBox overWriteCheckBox = new CheckBox();
		protected CheckBox colorCheckBox = new CheckBox();
		protected CheckBox widthCheckBox = new CheckBox();
		protected CheckBox patternCheckBox = new CheckBox();
		protected CheckBox cgColorCheckBox = new CheckBox();
		protected CheckBox purposeCheckBox = new CheckBox();
		protected CheckBox subSetCheckBox = new CheckBox();
		protected CheckBox groupCheckBox = new CheckBox();
		protected CheckBox deleteNoEntityCheckBox = new CheckBox();
		protected Button okButton = new Button();
		protected Button cancelButton = new Button();

		public LayersSettingImportDialog()
		{
			Text = "レイヤーの読み込み";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(420, 300);
			setListBox.SetBounds(12, 12, 200, 240);
			Controls.Add(setListBox);
			int y = 12;
			// The nine boxes are placed 24 pixels apart starting at y 12. The detail labels begin
			// with a full-width space so they appear indented under the overwrite box.
			foreach (var item in new[] {
				Tuple.Create(overWriteCheckBox, "同名のレイヤーを上書き"), Tuple.Create(colorCheckBox, "　色"), Tuple.Create(widthCheckBox, "　線幅"),
				Tuple.Create(patternCheckBox, "　線種"), Tuple.Create(cgColorCheckBox, "　CG色"), Tuple.Create(purposeCheckBox, "　系統"),
				Tuple.Create(subSetCheckBox, "　部材セット"), Tuple.Create(groupCheckBox, "　グループ"), Tuple.Create(deleteNoEntityCheckBox, "要素の無いレイヤーを削除") }) {
				item.Item1.Text = item.Item2;
				item.Item1.SetBounds(222, y, 190, 20);
				// Every box starts checked except the one for deleting layers without entities.
				item.Item1.Checked = item.Item1 != deleteNoEntityCheckBox;
				Controls.Add(item.Item1);
				y += 24;
			}
			// Overwrite starts unchecked. This is set before the handler is attached, so the
			// handler does not run here, and UpdateEnabled is called explicitly at the end of the
			// constructor.
			overWriteCheckBox.Checked = false;
			overWriteCheckBox.CheckedChanged += (s, e) => UpdateEnabled();
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			okButton.SetBounds(226, 264, 90, 26);
			cancelButton.Text = "キャンセル";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.SetBounds(322, 264, 90, 26);
			Controls.Add(okButton);
			Controls.Add(cancelButton);
			AcceptButton = okButton;
			CancelButton = cancelButton;
			// Without a selected set there is nothing to import, so OK is disabled.
			setListBox.SelectedIndexChanged += (s, e) => okButton.Enabled = setListBox.SelectedIndex >= 0;
			UpdateEnabled();
		}

		private void UpdateEnabled()
		{
			foreach (var checkBox in new[] { colorCheckBox, widthCheckBox, patternCheckBox, cgColorCheckBox, purposeCheckBox, subSetCheckBox, groupCheckBox }) {
				checkBox.Enabled = overWriteCheckBox.Checked;
			}
		}

		/// <summary>The sets to choose from, the first chosen.</summary>
		public void SetLayers(LayerCreateItems items)
		{
			setListBox.Items.Clear();
			foreach (LayerCreateItem item in items.Items) {
				setListBox.Items.Add(string.IsNullOrEmpty(item.Name) ? "(名前なし)" : item.Name);
			}
			// An out-of-range stored index falls back to the first set; for example, SelectedIndex
			// 5 with 3 sets selects 0.
			int selected = items.SelectedIndex >= 0 && items.SelectedIndex < items.Items.Count ? items.SelectedIndex : 0;
			// With no sets the list has no selection and OK stays disabled.
			setListBox.SelectedIndex = setListBox.Items.Count > 0 ? selected : -1;
			okButton.Enabled = setListBox.SelectedIndex >= 0;
		}

		public int SelectedLayerSetIndex { get { return setListBox.SelectedIndex; } }
		public bool OverWrite { get { return overWriteCheckBox.Checked; } }
		/// <summary>
		/// Gated on OverWrite, so a detail box left checked while overwrite is off still reads as
		/// false.
		/// </summary>
		public bool CheckedColor { get { return OverWrite && colorCheckBox.Checked; } }
		public bool CheckedWidth { get { return OverWrite && widthCheckBox.Checked; } }
		public bool CheckedPattern { get { return OverWrite && patternCheckBox.Checked; } }
		public bool CheckedCGColor { get { return OverWrite && cgColorCheckBox.Checked; } }
		public bool CheckedPurpose { get { return OverWrite && purposeCheckBox.Checked; } }
		public bool CheckedSubSet { get { return OverWrite && subSetCheckBox.Checked; } }
		public bool CheckedGroup { get { return OverWrite && groupCheckBox.Checked; } }
		/// <summary>
		/// Not gated on OverWrite; it applies on its own.
		/// </summary>
		public bool DeleteNoEnityLayer { get { return deleteNoEntityCheckBox.Checked; } }
	}
}
