/*
 * Fixed-size modal form with two millimetre value boxes, one for a floor depth and one for a
 * horizontal drawing height. The caller sets both properties before showing the form and reads
 * them back after OK. The properties read and write the boxes directly, so there is no separate
 * stored value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 作図高さの編集 (竪系統の設定): a floor's horizontal drawing height; on the first (top)
	/// floor also the depth of that floor, which only the first row holds.
	/// </summary>
	public class AutomaticShaftRouteCreateHorizonDrawHeightEditDialog : Form
	{
		private readonly ValueBox floorDepthValueBox;
		private readonly ValueBox horizonDrawHeightValueBox;

		public AutomaticShaftRouteCreateHorizonDrawHeightEditDialog(bool isFirst)
		{
			this.Text = "作図高さの編集";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(280, 120);

			this.floorDepthValueBox = CreateValueBox(12);
			// When isFirst is false the depth box is disabled. It still shows whatever FloorDepth
			// was given, but the user cannot change it.
			this.floorDepthValueBox.Enabled = isFirst;
			this.horizonDrawHeightValueBox = CreateValueBox(44);
			// The labels are placed 3 pixels lower than their value boxes (15 against 12, 47
			// against 44).
			this.Controls.Add(new Label { Text = "最上階の階高", Location = new Point(12, 15), AutoSize = true });
			this.Controls.Add(new Label { Text = "作図高さ", Location = new Point(12, 47), AutoSize = true });
			this.Controls.Add(this.floorDepthValueBox);
			this.Controls.Add(this.horizonDrawHeightValueBox);

			Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(112, 84), Size = new Size(75, 24) };
			Button cancelButton = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, Location = new Point(193, 84), Size = new Size(75, 24) };
			this.Controls.Add(okButton);
			this.Controls.Add(cancelButton);
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
		}

		private static ValueBox CreateValueBox(int y)
		{
			// Both boxes share column x 120, accept double values with the unit mm, and differ
			// only in y.
			return new ValueBox { ValueType = ValleLia.Forms.Controls.ValueType.Double, Unit = "mm", Location = new Point(120, y), Size = new Size(148, 22) };
		}

		public double FloorDepth
		{
			// Returns the box's current contents, which after OK are the values the user left in
			// it.
			get { return this.floorDepthValueBox.ValueDouble; }
			set { this.floorDepthValueBox.ValueDouble = value; }
		}

		public double HorizonDrawHeight
		{
			get { return this.horizonDrawHeightValueBox.ValueDouble; }
			set { this.horizonDrawHeightValueBox.ValueDouble = value; }
		}
	}
}
