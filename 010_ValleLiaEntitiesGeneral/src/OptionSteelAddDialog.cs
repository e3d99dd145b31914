using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using ValleLia.Tools;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Entities.General
{
	/// <summary>
	/// 鋼材サイズの追加／編集ダイアログ: the size of one steel section (H, B, T1, T2 and the weight
	/// per metre) for the steel settings panels. Only the dimensions that the steel kind
	/// (typeFlag, as OptionSteelPanel numbers them) has are editable; the others stay 0.
	/// </summary>
	public class OptionSteelAddDialog : Form
	{
		private readonly int typeFlag;
		private readonly TextBox[] boxes = new TextBox[5];	// H, B, T1, T2, Kg
		private readonly Label[] labels = new Label[5];
		private bool isEdit;
		private List<SteelSizeTable.Item> items;
		private SteelSizeTable.Item original;
		private bool jis;

		public OptionSteelAddDialog(int typeFlag)
		{
			this.typeFlag = typeFlag;
			this.Text = "サイズの追加";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(260, 200);
			string[] names = { "H", "B", "T1", "T2", "kg/m" };
			for (int i = 0; i < boxes.Length; i++)
			{
				labels[i] = new Label { Text = names[i], Location = new System.Drawing.Point(12, 15 + i * 28), Size = new Size(60, 20) };
				boxes[i] = new TextBox { Text = "0", Location = new System.Drawing.Point(80, 12 + i * 28), Size = new Size(160, 20) };
				this.Controls.Add(labels[i]);
				this.Controls.Add(boxes[i]);
			}
			Button ok = new Button { Text = "OK", Location = new System.Drawing.Point(80, 160), Size = new Size(75, 25) };
			Button cancel = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(165, 160), Size = new Size(75, 25) };
			ok.Click += OnOk;
			this.Controls.Add(ok);
			this.Controls.Add(cancel);
			this.AcceptButton = ok;
			this.CancelButton = cancel;
		}

		/// <summary>
		/// The size shown: setting it fills the boxes (null leaves them as they are); reading it
		/// builds a new item from the boxes, a user-defined one (not IsDefault).
		/// </summary>
		public SteelSizeTable.Item Item
		{
			get
			{
				SteelSizeTable.Item item = new SteelSizeTable.Item();
				item.H = Value(0);
				item.B = Value(1);
				item.T1 = Value(2);
				item.T2 = Value(3);
				item.Kg = Value(4);
				item.JIS = jis;
				return item;
			}
			set
			{
				original = value;
				if (value == null)
				{
					return;
				}
				jis = value.JIS;
				double[] v = { value.H, value.B, value.T1, value.T2, value.Kg };
				for (int i = 0; i < v.Length; i++)
				{
					boxes[i].Text = v[i].ToString(CultureInfo.InvariantCulture);
				}
			}
		}

		/// <summary>単位重量 (kg/m)</summary>
		public double Weight
		{
			set { boxes[4].Text = value.ToString(CultureInfo.InvariantCulture); }
		}

		/// <summary>
		/// The sizes of the list being edited: OK refuses a size that another entry already has
		/// (in edit mode the entry being edited does not count).
		/// </summary>
		public void SetItems(bool isEdit, List<SteelSizeTable.Item> items)
		{
			this.isEdit = isEdit;
			this.items = items;
		}

		/// <summary>
		/// Enables the dimensions the steel kind has: H 形鋼, 溝形鋼, リップ溝形, T 形鋼 and I 形鋼 all four,
		/// 山形鋼 and 角パイプ H, B and T1, かく and 平鋼 H and B, 丸鋼 and つなぎ径 the diameter H only.
		/// </summary>
		public void SetPanelType()
		{
			int used;
			switch (typeFlag)
			{
				case 2:
				case 7:
					used = 3;
					break;
				case 8:
				case 10:
					used = 2;
					break;
				case 9:
				case 11:
					used = 1;
					break;
				default:
					used = 4;
					break;
			}
			for (int i = 0; i < 4; i++)
			{
				boxes[i].Enabled = i < used;
				labels[i].Enabled = i < used;
				if (i >= used)
				{
					boxes[i].Text = "0";
				}
			}
		}

		private double Value(int index)
		{
			double value;
			return double.TryParse(boxes[index].Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : double.NaN;
		}

		private void OnOk(object sender, EventArgs e)
		{
			for (int i = 0; i < boxes.Length; i++)
			{
				double v = Value(i);
				if (double.IsNaN(v) || v < 0 || (i == 0 && v == 0))
				{
					MessageBox.ShowError(labels[i].Text + " の値が正しくありません。", this.Text);
					boxes[i].Focus();
					return;
				}
			}
			if (items != null)
			{
				List<SteelSizeTable.Item> others = new List<SteelSizeTable.Item>(items);
				if (isEdit && original != null)
				{
					others.Remove(original);
				}
				if (SteelSizeTable.GetIndexOfItem(this.Item, others) == -2)
				{
					MessageBox.ShowError("すでに同じサイズが定義されています。", this.Text);
					return;
				}
			}
			this.DialogResult = DialogResult.OK;
		}
	}
}
