/*
 * Shows a resizable list of strings with OK and Cancel buttons. The caller fills it with SetItem,
 * may preselect an entry with SelectedItem, shows it modally, and reads SelectedItem after OK.
 * Double-clicking an entry also closes the dialog with OK.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms
{
	/// <summary>
	/// 文字列の一覧から一つを選ぶダイアログ（ダブルクリックでも決定）
	/// </summary>
	public class ListBoxDialog : Form
	{
		private ListBox listBox;
		private Button okButton;
		private Button cancelButton;

		public ListBoxDialog()
		{
			try
			{
				listBox = new ListBox();
				okButton = new Button();
				cancelButton = new Button();
				SuspendLayout();
				// Turning off IntegralHeight lets the list follow the anchored size exactly,
				// instead of snapping to a whole number of rows.
				listBox.IntegralHeight = false;
				listBox.SetBounds(12, 12, 260, 200);
				// The list stretches with the window, while the buttons stay pinned to the
				// bottom-right corner.
				listBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				listBox.DoubleClick += ListBox_DoubleClick;
				okButton.Text = "OK";
				okButton.DialogResult = DialogResult.OK;
				okButton.SetBounds(116, 220, 75, 24);
				okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
				cancelButton.Text = "キャンセル";
				cancelButton.DialogResult = DialogResult.Cancel;
				cancelButton.SetBounds(197, 220, 75, 24);
				cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
				AutoScaleMode = AutoScaleMode.Dpi;
				ClientSize = new Size(284, 256);
				MaximizeBox = false;
				MinimizeBox = false;
				ShowInTaskbar = false;
				StartPosition = FormStartPosition.CenterParent;
				AcceptButton = okButton;
				CancelButton = cancelButton;
				Controls.Add(listBox);
				Controls.Add(okButton);
				Controls.Add(cancelButton);
				ResumeLayout(false);
			}
			catch
			{
				Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// 一覧の項目を設定する
		/// </summary>
		public void SetItem(StringCollection items)
		{
			listBox.Items.Clear();
			foreach (string item in items)
			{
				listBox.Items.Add(item);
			}
		}

		/// <summary>
		/// 選ばれている項目。設定すると一覧の同じ項目を選ぶ（無い時は選択なし）
		/// </summary>
		public string SelectedItem
		{
			get { return listBox.SelectedItem as string; }
			// A string that is not in the list gives index -1. Setting such a string, like setting
			// null, leaves no entry selected.
			set { listBox.SelectedIndex = value == null ? -1 : listBox.Items.IndexOf(value); }
		}

		private void ListBox_DoubleClick(object sender, EventArgs e)
		{
			// Setting DialogResult closes the modal dialog, but only when an entry is selected. A
			// double-click with no selection does nothing.
			if (listBox.SelectedIndex >= 0)
			{
				DialogResult = DialogResult.OK;
			}
		}
	}
}
