/*
 * Modal form with a name box, a comment box and a purpose drop-down filled from a named
 * application value list. The caller seeds the fields, may disable the purpose choice, shows the
 * form, and reads FileName, Comment, PurposeName and IsRefrigerantPurpose afterwards. All checking
 * happens in OnFormClosing. It keeps the form open on an empty or already used name and otherwise
 * stores the trimmed name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 名前とコメント (the automatic connection presets' new / edit / copy): the preset's name, its
	/// comment and its purpose (refrigerant or drain, the value list
	/// "AutomaticConnectionSettingDlg.Purpos", values "True"/"False"). OK needs a name that none of
	/// the given names already has.
	/// </summary>
	public class NameAndCommentDlg : Form
	{
		private const string PurposeValueListName = "AutomaticConnectionSettingDlg.Purpos";

		private readonly List<string> usedNames;
		private readonly TextBox nameTextBox;
		private readonly TextBox commentTextBox;
		private readonly ComboBox purposeComboBox;

		public NameAndCommentDlg(List<string> usedNames)
		{
			// A null list is replaced by an empty one, so the duplicate check in OnFormClosing
			// never meets null.
			this.usedNames = usedNames ?? new List<string>();

			this.Text = "名前とコメント";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(360, 150);

			this.Controls.Add(new Label { Text = "名前", Location = new Point(12, 15), AutoSize = true });
			this.Controls.Add(new Label { Text = "コメント", Location = new Point(12, 47), AutoSize = true });
			this.Controls.Add(new Label { Text = "用途", Location = new Point(12, 79), AutoSize = true });
			this.nameTextBox = new TextBox { Location = new Point(90, 12), Size = new Size(258, 22) };
			this.commentTextBox = new TextBox { Location = new Point(90, 44), Size = new Size(258, 22) };
			this.purposeComboBox = new ComboBox { Location = new Point(90, 76), Size = new Size(160, 22), DropDownStyle = ComboBoxStyle.DropDownList };
			// The ValueListItem objects themselves are added as items, so the getters can read
			// Name and Value back from the selection. If the list is missing, the drop-down stays
			// empty.
			ValueList purposes = ValleLia.Application.ValueLists[PurposeValueListName];
			if (purposes != null) {
				foreach (ValueListItem item in purposes) {
					this.purposeComboBox.Items.Add(item);
				}
			}
			// Defaults to the first purpose. With no items nothing is selected, PurposeName gives
			// an empty string and IsRefrigerantPurpose gives false.
			if (this.purposeComboBox.Items.Count > 0) {
				this.purposeComboBox.SelectedIndex = 0;
			}
			this.Controls.Add(this.nameTextBox);
			this.Controls.Add(this.commentTextBox);
			this.Controls.Add(this.purposeComboBox);

			Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, 114), Size = new Size(75, 24) };
			Button cancelButton = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, Location = new Point(273, 114), Size = new Size(75, 24) };
			this.Controls.Add(okButton);
			this.Controls.Add(cancelButton);
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
		}

		public string FileName
		{
			get { return this.nameTextBox.Text; }
			set { this.nameTextBox.Text = value; }
		}

		public string Comment
		{
			get { return this.commentTextBox.Text; }
			set { this.commentTextBox.Text = value; }
		}

		/// <summary>The shown name of the chosen purpose; setting a name chooses it.</summary>
		public string PurposeName
		{
			get
			{
				ValueListItem item = this.purposeComboBox.SelectedItem as ValueListItem;
				return item != null ? item.Name : "";
			}
			set
			{
				// Linear search on the shown name. A name that is not found leaves the current
				// choice unchanged.
				for (int i = 0; i < this.purposeComboBox.Items.Count; i++) {
					ValueListItem item = this.purposeComboBox.Items[i] as ValueListItem;
					if (item != null && item.Name == value) {
						this.purposeComboBox.SelectedIndex = i;
						return;
					}
				}
			}
		}

		public bool PurposeEnabled
		{
			get { return this.purposeComboBox.Enabled; }
			set { this.purposeComboBox.Enabled = value; }
		}

		/// <summary>True when the refrigerant purpose (value "True") is chosen.</summary>
		public bool IsRefrigerantPurpose
		{
			get
			{
				ValueListItem item = this.purposeComboBox.SelectedItem as ValueListItem;
				// Compares Value with the exact text "True", so any other value or no selection
				// gives false.
				return item != null && item.Value == "True";
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Validation runs only when the result is OK. Cancel, or any other way of closing,
			// skips it.
			if (this.DialogResult == DialogResult.OK) {
				string name = this.FileName.Trim();
				if (name.Length == 0) {
					ValleLia.Application.MessageBox.ShowError("名前を入力してください。", this.Text);
					e.Cancel = true;
				}
				else if (this.usedNames.Contains(name)) {
					ValleLia.Application.MessageBox.ShowError("入力された名前は既に存在します。", this.Text);
					e.Cancel = true;
				}
				else {
					// The trimmed name is written back, so callers read it without surrounding
					// spaces.
					this.FileName = name;
				}
			}
			base.OnFormClosing(e);
		}
	}
}
