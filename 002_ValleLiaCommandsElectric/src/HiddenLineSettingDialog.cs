/*
 * Modal dialog that edits a hidden line setting for wires. Assigning WiringHiddenLineSetting or
 * ConstructDivisionSetting fills every control through SetControls. The OK handler writes every
 * control back into the held setting and closes with DialogResult.OK, while Cancel closes without
 * writing anything. The order of the installation method list carries the levels both ways:
 * SetControls sorts by level on the way in, and OkButton_Click turns list positions into levels on
 * the way out.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 配線隠れ線の設定ダイアログ。どちらの配線を上にするか（施工区分の順位、向き、曲がり）、自動隠れ線、
	/// 照明器具の下の隠れ線を設定する。施工区分は上にする順に並べ、先頭ほど高い順位になる。
	/// 受け取った設定の複製を編集するので、キャンセルでは元の設定は変わらない。
	/// </summary>
	public class HiddenLineSettingDialog : Form
	{
		private CheckBox autoCheckBox;
		private CheckBox luminaireCheckBox;
		private CheckBox constructDivisionCheckBox;
		private ListBox constructDivisionListBox;
		private Button upButton;
		private Button downButton;
		private CheckBox directionCheckBox;
		private CheckBox verticalCheckBox;
		private CheckBox lower45CheckBox;
		private CheckBox directionCurveCheckBox;
		private CheckBox curveCheckBox;
		private Button okButton;
		private Button cancelButton;

		/// <summary>
		/// Both start as new objects, so the OK handler has something to write into even if the
		/// caller assigns neither property.
		/// </summary>
		private WiringHiddenLineSetting setting = new WiringHiddenLineSetting();
		private ValleLia.Tools.ConstructDivisionSetting constructDivisionSetting = new ValleLia.Tools.ConstructDivisionSetting();

		public HiddenLineSettingDialog()
		{
			// If building a control throws, the catch disposes the controls already created and
			// rethrows.
			try
			{
				SuspendLayout();
				autoCheckBox = AddCheckBox("Automatic hidden lines", 12, 12);
				luminaireCheckBox = AddCheckBox("Hidden lines under luminaires", 12, 36);
				constructDivisionCheckBox = AddCheckBox("Upper wire by installation method (upper first)", 12, 66);
				constructDivisionListBox = new ListBox();
				constructDivisionListBox.SetBounds(30, 90, 230, 120);
				constructDivisionListBox.DisplayMember = "Name";
				constructDivisionListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				Controls.Add(constructDivisionListBox);
				upButton = AddButton("Up", 268, 90, new EventHandler(UpButton_Click));
				downButton = AddButton("Down", 268, 118, new EventHandler(DownButton_Click));
				upButton.Anchor = downButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
				directionCheckBox = AddCheckBox("Upper wire by direction", 12, 220);
				verticalCheckBox = AddCheckBox("Vertical wires upper", 30, 244);
				lower45CheckBox = AddCheckBox("Wires under 45 degrees upper", 30, 268);
				directionCurveCheckBox = AddCheckBox("Upper wire by curve", 12, 298);
				curveCheckBox = AddCheckBox("Curved wires upper", 30, 322);
				// Every check box is first anchored to the bottom, then the top three are set back
				// to the top. When the dialog grows, the stretching list box then pushes the lower
				// group down with the bottom edge.
				foreach (CheckBox box in new CheckBox[] { autoCheckBox, luminaireCheckBox, constructDivisionCheckBox, directionCheckBox, verticalCheckBox, lower45CheckBox, directionCurveCheckBox, curveCheckBox })
				{
					box.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
				}
				autoCheckBox.Anchor = luminaireCheckBox.Anchor = constructDivisionCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Left;
				okButton = AddButton("OK", 176, 356, new EventHandler(OkButton_Click));
				// Cancel has no click handler; its DialogResult alone closes the dialog, so the
				// controls are never written back to the setting.
				cancelButton = AddButton("Cancel", 268, 356, null);
				okButton.Anchor = cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
				cancelButton.DialogResult = DialogResult.Cancel;
				AcceptButton = okButton;
				CancelButton = cancelButton;
				// Only the three group check boxes change the enabled state, and their dependent
				// controls follow them.
				constructDivisionCheckBox.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
				directionCheckBox.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
				directionCurveCheckBox.CheckedChanged += new EventHandler(CheckBox_CheckedChanged);
				AutoScaleMode = AutoScaleMode.Dpi;
				ClientSize = new Size(355, 392);
				MinimumSize = new Size(371, 431);
				MaximizeBox = false;
				MinimizeBox = false;
				ShowInTaskbar = false;
				StartPosition = FormStartPosition.CenterParent;
				Text = "Hidden line setting of wires";
				ResumeLayout(false);
			}
			catch
			{
				Dispose(true);
				throw;
			}
		}

		/// <summary>施工区分の設定（一覧に並べる区分）</summary>
		public ValleLia.Tools.ConstructDivisionSetting ConstructDivisionSetting
		{
			get { return constructDivisionSetting; }
			set
			{
				// A null value is replaced by a new empty setting object rather than kept as a
				// null reference.
				constructDivisionSetting = value ?? new ValleLia.Tools.ConstructDivisionSetting();
				SetControls();
			}
		}

		/// <summary>配線隠れ線の設定（設定すると複製を編集し、OK で確定した値を返す）</summary>
		public WiringHiddenLineSetting WiringHiddenLineSetting
		{
			get { return setting; }
			set
			{
				// Holding a clone leaves the caller's object unchanged, and the edited copy is
				// read back through this property.
				setting = (value != null) ? value.Clone() : new WiringHiddenLineSetting();
				SetControls();
			}
		}

		/// <summary>
		/// Every check box is 320 by 22 pixels at the given position and is added to the form in
		/// creation order.
		/// </summary>
		private CheckBox AddCheckBox(string text, int x, int y)
		{
			var box = new CheckBox();
			box.Text = text;
			box.SetBounds(x, y, 320, 22);
			Controls.Add(box);
			return box;
		}

		private Button AddButton(string text, int x, int y, EventHandler click)
		{
			var button = new Button();
			button.Text = text;
			button.SetBounds(x, y, 75, 24);
			if (click != null)
			{
				button.Click += click;
			}
			Controls.Add(button);
			return button;
		}

		/// <summary>
		/// Lists the installation methods, those with a higher level first; methods with no level
		/// keep their setting order after them.
		/// </summary>
		private void SetControls()
		{
			autoCheckBox.Checked = setting.AutoHiddenLine;
			luminaireCheckBox.Checked = setting.UseLuminaire;
			constructDivisionCheckBox.Checked = setting.UseConstructDivision;
			directionCheckBox.Checked = setting.UseDirection;
			verticalCheckBox.Checked = setting.IsDirectionVertical;
			lower45CheckBox.Checked = setting.IsDirectionLower45;
			directionCurveCheckBox.Checked = setting.UseDirectionCurve;
			curveCheckBox.Checked = setting.IsDirectionCurve;

			List<ConstructDivisionInfo> infos = constructDivisionSetting.GetInfoList();
			var order = new List<ConstructDivisionInfo>(infos);
			// List.Sort is not stable, so ties on level are broken by position in the setting's
			// list. Levels are compared b to a to sort in descending order. With levels A=1, B=3
			// and C=1, the list becomes B, A, C.
			order.Sort((a, b) =>
			{
				int c = setting.GetConstructDivisionLevel(b.ID).CompareTo(setting.GetConstructDivisionLevel(a.ID));
				return (c != 0) ? c : infos.IndexOf(a).CompareTo(infos.IndexOf(b));
			});
			constructDivisionListBox.Items.Clear();
			foreach (ConstructDivisionInfo info in order)
			{
				constructDivisionListBox.Items.Add(info);
			}
			// This runs last so the enabled states match the check boxes just loaded.
			UpdateEnabled();
		}

		private void UpdateEnabled()
		{
			// Disabled dependent controls keep their checked state, and OK still writes that
			// state.
			constructDivisionListBox.Enabled = upButton.Enabled = downButton.Enabled = constructDivisionCheckBox.Checked;
			verticalCheckBox.Enabled = lower45CheckBox.Enabled = directionCheckBox.Checked;
			curveCheckBox.Enabled = directionCurveCheckBox.Checked;
		}

		private void CheckBox_CheckedChanged(object sender, EventArgs e)
		{
			UpdateEnabled();
		}

		private void MoveSelected(int step)
		{
			int index = constructDivisionListBox.SelectedIndex;
			int next = index + step;
			// Nothing moves without a selection or past the ends. With 4 items and item 3
			// selected, Down gives next = 4, which is out of range.
			if (index < 0 || next < 0 || next >= constructDivisionListBox.Items.Count)
			{
				return;
			}
			object item = constructDivisionListBox.Items[index];
			constructDivisionListBox.Items.RemoveAt(index);
			constructDivisionListBox.Items.Insert(next, item);
			// Reselecting the moved item lets repeated clicks keep moving it.
			constructDivisionListBox.SelectedIndex = next;
		}

		private void UpButton_Click(object sender, EventArgs e)
		{
			MoveSelected(-1);
		}

		private void DownButton_Click(object sender, EventArgs e)
		{
			MoveSelected(1);
		}

		/// <summary>
		/// Writes the controls back; the first listed method gets the highest level (the count),
		/// the last level 1.
		/// </summary>
		private void OkButton_Click(object sender, EventArgs e)
		{
			setting.AutoHiddenLine = autoCheckBox.Checked;
			setting.UseLuminaire = luminaireCheckBox.Checked;
			setting.UseConstructDivision = constructDivisionCheckBox.Checked;
			setting.UseDirection = directionCheckBox.Checked;
			setting.IsDirectionVertical = verticalCheckBox.Checked;
			setting.IsDirectionLower45 = lower45CheckBox.Checked;
			setting.UseDirectionCurve = directionCurveCheckBox.Checked;
			setting.IsDirectionCurve = curveCheckBox.Checked;
			// All levels are cleared first, so no earlier level survives for any method.
			setting.ClearConstructDivisionLevels();
			int count = constructDivisionListBox.Items.Count;
			for (int i = 0; i < count; i++)
			{
				// With 3 methods listed, the levels are 3, 2 and 1, so reopening the dialog
				// restores this order through the descending sort in SetControls.
				setting.AddConstructDivisionLevel((ConstructDivisionInfo)constructDivisionListBox.Items[i], count - i);
			}
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
