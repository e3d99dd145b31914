/*
 * Lets the user pick which columns of the layer grid are shown and up to three sort keys. The
 * caller fills ColumnDisplay, SetDisableColumns and Keyword1 to Keyword3 before showing the
 * dialog, and reads them back after OK. A disabled column is kept unchecked in two places: when
 * SetDisableColumns runs, and in the ItemCheck handler for every later check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Chooses the shown columns of the layer create items grid (in the grid's column order) and
	/// the three sort keys. Columns the tab hides cannot be turned on.
	/// </summary>
	public class OptionLayersSettingDisplaySettingDialog : Form
	{
		// The grid's columns, by the keys its columns carry in their Tag.
		private static readonly string[] ColumnNames = { "レイヤー名", "グループ", "用途", "材料", "色", "太さ", "線種", "分類", "区分", "ＣＧ色" };

		private CheckedListBox checkedListBoxColumns;
		private ComboBox[] comboBoxKeywords;
		private Button okButton;
		private Button cancelButton;
		/// <summary>
		/// Names from ColumnNames that the ItemCheck handler turns back to unchecked.
		/// SetDisableColumns replaces this list with its own copy.
		/// </summary>
		private List<string> disableColumns = new List<string>();

		public OptionLayersSettingDisplaySettingDialog()
		{
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
		}

		private void InitializeComponent()
		{
			this.checkedListBoxColumns = new CheckedListBox();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			this.checkedListBoxColumns.Location = new Point(12, 12);
			this.checkedListBoxColumns.Size = new Size(160, 200);
			this.checkedListBoxColumns.CheckOnClick = true;
			this.checkedListBoxColumns.Items.AddRange(ColumnNames);
			this.checkedListBoxColumns.ItemCheck += (s, e) => {
				if (disableColumns.Contains(ColumnNames[e.Index])) e.NewValue = CheckState.Unchecked;
			};
			this.Controls.Add(this.checkedListBoxColumns);
			this.comboBoxKeywords = new ComboBox[3];
			for (int i = 0; i < 3; i++)
			{
				Label label = new Label();
				label.Location = new Point(184, 12 + i * 52);
				label.Size = new Size(164, 20);
				label.Text = "並び替え " + (i + 1);
				ComboBox comboBox = new ComboBox();
				comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
				comboBox.Location = new Point(184, 32 + i * 52);
				comboBox.Size = new Size(164, 22);
				comboBox.Items.Add("");
				comboBox.Items.AddRange(ColumnNames);
				comboBox.SelectedIndex = 0;
				this.comboBoxKeywords[i] = comboBox;
				this.Controls.Add(label);
				this.Controls.Add(comboBox);
			}
			this.okButton.Location = new Point(192, 224);
			this.okButton.Size = new Size(75, 24);
			this.okButton.Text = "OK";
			this.okButton.DialogResult = DialogResult.OK;
			this.cancelButton.Location = new Point(273, 224);
			this.cancelButton.Size = new Size(75, 24);
			this.cancelButton.Text = "キャンセル";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(360, 260);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "OptionLayersSettingDisplaySettingDialog";
			this.Text = "表示設定";
			this.ResumeLayout(false);
		}

		// Shown flag of each column, in the grid's column order.
		public List<bool> ColumnDisplay
		{
			get
			{
				List<bool> display = new List<bool>();
				for (int i = 0; i < checkedListBoxColumns.Items.Count; i++)
				{
					display.Add(checkedListBoxColumns.GetItemChecked(i));
				}
				return display;
			}
			set
			{
				for (int i = 0; i < checkedListBoxColumns.Items.Count; i++)
				{
					// SetItemChecked raises ItemCheck, so a true value for a disabled column still
					// ends unchecked. A null or short list leaves the rest unchecked; for example,
					// three trues check only the first three columns.
					checkedListBoxColumns.SetItemChecked(i, value != null && i < value.Count && value[i]);
				}
			}
		}

		public void SetDisableColumns(List<string> columns)
		{
			// The list is copied, so later changes to the caller's list do not change which
			// columns are blocked.
			disableColumns = columns != null ? new List<string>(columns) : new List<string>();
			for (int i = 0; i < ColumnNames.Length; i++)
			{
				if (disableColumns.Contains(ColumnNames[i]))
				{
					checkedListBoxColumns.SetItemChecked(i, false);
				}
			}
		}

		public string Keyword1
		{
			get { return GetKeyword(0); }
			set { SetKeyword(0, value); }
		}

		public string Keyword2
		{
			get { return GetKeyword(1); }
			set { SetKeyword(1, value); }
		}

		public string Keyword3
		{
			get { return GetKeyword(2); }
			set { SetKeyword(2, value); }
		}

		private string GetKeyword(int index)
		{
			// The blank first item gives "", which means no key for that slot.
			return comboBoxKeywords[index].SelectedItem as string ?? "";
		}

		// A key that is no column (such as a kind key of its own) is added to the list, so that
		// it is kept as it was.
		private void SetKeyword(int index, string value)
		{
			ComboBox comboBox = comboBoxKeywords[index];
			string key = value ?? "";
			// "" is always item 0, so a null or empty value selects the blank entry and adds
			// nothing.
			if (!comboBox.Items.Contains(key))
			{
				comboBox.Items.Add(key);
			}
			comboBox.SelectedItem = key;
		}
	}
}
