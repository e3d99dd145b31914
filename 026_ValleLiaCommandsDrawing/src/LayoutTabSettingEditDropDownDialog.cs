using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ListBox = System.Windows.Forms.ListBox;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The viewport scale drop-down of the layout edit dialog: fit to the paper, keep the scale,
	/// or one of the scale denominators (value list "ScaleDenominator", shown as 1/N), and whether
	/// every view of the layout changes. A click on a choice raises Selected with its text and
	/// closes the drop-down; leaving it closes it too.
	/// </summary>
	public class LayoutTabSettingEditDropDownDialog : Form
	{
		private const string FitToPaper = "用紙サイズに合わせて拡大/縮小する";
		private const string KeepScale = "縮尺を変更しない";

		private ListBox listBox;
		private CheckBox checkBoxAllView;

		public event SelectedValueEventHandler Selected;

		public LayoutTabSettingEditDropDownDialog()
		{
			this.listBox = new ListBox();
			this.checkBoxAllView = new CheckBox();
			this.SuspendLayout();
			this.listBox.Dock = DockStyle.Fill;
			this.listBox.IntegralHeight = false;
			this.listBox.Items.Add(FitToPaper);
			this.listBox.Items.Add(KeepScale);
			ValleLia.Tools.ValueList list = ValleLia.Application.ValueLists["ScaleDenominator"];
			if (list != null)
			{
				for (int i = 0; i < list.Count; i++)
				{
					this.listBox.Items.Add("1/" + list.get_ValueOfIndex(i));
				}
			}
			this.listBox.MouseClick += new MouseEventHandler(this.ListBox_MouseClick);
			this.checkBoxAllView.Dock = DockStyle.Bottom;
			this.checkBoxAllView.Text = "すべてのビューの縮尺を変更する";
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new Size(240, 200);
			this.Controls.Add(this.listBox);
			this.Controls.Add(this.checkBoxAllView);
			this.FormBorderStyle = FormBorderStyle.None;
			this.KeyPreview = true;
			this.Name = "LayoutTabSettingEditDropDownDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.ResumeLayout(false);
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>すべてのビューの縮尺を変えるか</summary>
		public bool IsChangeAllView
		{
			get { return this.checkBoxAllView.Checked; }
			set { this.checkBoxAllView.Checked = value; }
		}

		/// <summary>ドロップダウンをセルの下 (入らなければ上) に置く</summary>
		public void CalcBounds(Rectangle cellBounds)
		{
			this.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, this.Size);
		}

		/// <summary>表示中の値の項目を選ぶ ("50" と "1/50" は同じ)</summary>
		public void SetSelectViewScale(string value)
		{
			string text = value ?? "";
			if (text.Length > 0 && text != FitToPaper && text != KeepScale && !text.StartsWith("1/"))
			{
				text = "1/" + text;
			}
			this.listBox.SelectedIndex = this.listBox.Items.IndexOf(text);
		}

		private void ListBox_MouseClick(object sender, MouseEventArgs e)
		{
			int index = this.listBox.IndexFromPoint(e.Location);
			if (index >= 0)
			{
				this.Selected?.Invoke(this, new SelectedValueEventArgs((string)this.listBox.Items[index]));
				this.Close();
			}
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Escape)
			{
				this.Close();
				return true;
			}
			if (keyData == Keys.Return && this.listBox.SelectedIndex >= 0)
			{
				this.Selected?.Invoke(this, new SelectedValueEventArgs((string)this.listBox.SelectedItem));
				this.Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			this.Close();
		}
	}
}
