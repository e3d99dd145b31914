/*
 * Adds or changes one context menu entry, which can be a separator, a command or a folder. The
 * constructor picks the kind from the key it is given, and UpdateEnabled enables only the inputs
 * for that kind. The command is picked through CommandSearchDialog. OnFormClosing keeps an OK
 * close from going through while a command or folder entry is still incomplete. The caller reads
 * back the kind, the command ID and name, the folder text and, when adding, the position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Forms
{
	/// <summary>
	/// コンテキストメニューの項目（区切り線、コマンド、フォルダ）を追加・変更するダイアログ
	/// </summary>
	public class ContextMenuSettingDialog : Form
	{
		private RadioButton separatorRadioButton;
		private RadioButton commandRadioButton;
		private RadioButton folderRadioButton;
		private Label commandLabel;
		private Button commandButton;
		private TextBox commandNameTextBox;
		private TextBox folderTextBox;
		private ComboBox positionComboBox;
		private Button buttonOK;
		private Button buttonCancel;
		private string commandID;

		/// <param name="editMode">変更なら true（追加位置は選ばせない）</param>
		/// <param name="key">"Separator"、コマンド ID、またはフォルダ（"Folder"／null）</param>
		/// <param name="commandName">コマンドの表示名（無ければ null）</param>
		public ContextMenuSettingDialog(bool editMode, string key, string commandName)
		{
			try
			{
				InitializeComponent();
				// When editing, the entry keeps its place, so the position list is hidden.
				positionComboBox.Visible = !editMode;
				if (key == "Separator")
				{
					separatorRadioButton.Checked = true;
				}
				else if (!string.IsNullOrEmpty(key) && key != "Folder" && key != "None")
				{
					commandRadioButton.Checked = true;
					SetCommand(key);
					if (!string.IsNullOrEmpty(commandName))
						commandNameTextBox.Text = commandName;
				}
				else
				{
					folderRadioButton.Checked = true;
				}
				// This sets the enabled inputs from the chosen kind even if no CheckedChanged
				// event changed them.
				UpdateEnabled();
			}
			catch
			{
				Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// 追加位置（0: 後ろ、1: 前、2: 子）
		/// </summary>
		public int AddPosition
		{
			// With no position selected, the result is 0, the same as adding after.
			get { return positionComboBox.SelectedIndex < 0 ? 0 : positionComboBox.SelectedIndex; }
		}

		public string CommandID
		{
			get { return commandID; }
		}

		public string CommandName
		{
			get { return commandNameTextBox.Text; }
		}

		public string FolderText
		{
			get { return folderTextBox.Text; }
		}

		public bool IsSeparator()
		{
			return separatorRadioButton.Checked;
		}

		public bool IsCommand()
		{
			return commandRadioButton.Checked;
		}

		/// <summary>
		/// フォルダとして開く
		/// </summary>
		public void SetFolder(string text)
		{
			folderRadioButton.Checked = true;
			folderTextBox.Text = text;
			UpdateEnabled();
		}

		private void SetCommand(string id)
		{
			commandID = id;
			CommandInfo info = Application.CommandInfos[id];
			// A command ID that is not in CommandInfos is shown as the raw ID.
			commandLabel.Text = info != null ? info.Name : id;
		}

		private void UpdateEnabled()
		{
			commandButton.Enabled = commandRadioButton.Checked;
			commandNameTextBox.Enabled = commandRadioButton.Checked;
			folderTextBox.Enabled = folderRadioButton.Checked;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// コマンドが未選択、フォルダ名が空のままでは閉じない
			if (DialogResult == DialogResult.OK
				&& ((IsCommand() && string.IsNullOrEmpty(commandID)) || (folderRadioButton.Checked && string.IsNullOrEmpty(FolderText))))
			{
				// Cancelling the close keeps the dialog open with what was typed. A separator is
				// never checked.
				e.Cancel = true;
			}
			base.OnFormClosing(e);
		}

		private void CommandButton_Click(object sender, EventArgs e)
		{
			CommandInfo info = CommandSearchDialog.Show(Application.CommandInfos, CommandSearchMode.ContextMenu);
			if (info != null)
			{
				SetCommand(info.ID);
				// The display name is cleared so that a name given to the old command does not
				// carry over to the new one.
				commandNameTextBox.Text = string.Empty;
			}
		}

		private void InitializeComponent()
		{
			separatorRadioButton = new RadioButton();
			commandRadioButton = new RadioButton();
			folderRadioButton = new RadioButton();
			commandLabel = new Label();
			commandButton = new Button();
			commandNameTextBox = new TextBox();
			folderTextBox = new TextBox();
			positionComboBox = new ComboBox();
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			separatorRadioButton.Text = "区切り線";
			separatorRadioButton.SetBounds(12, 12, 120, 20);
			commandRadioButton.Text = "コマンド";
			commandRadioButton.SetBounds(12, 38, 120, 20);
			commandLabel.SetBounds(32, 62, 220, 20);
			commandButton.Text = "...";
			commandButton.SetBounds(258, 60, 30, 22);
			commandButton.Click += new EventHandler(CommandButton_Click);
			commandNameTextBox.SetBounds(32, 86, 256, 20);
			folderRadioButton.Text = "フォルダ";
			folderRadioButton.SetBounds(12, 112, 120, 20);
			folderTextBox.SetBounds(32, 136, 256, 20);
			positionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			positionComboBox.Items.AddRange(new object[] { "後ろに追加", "前に追加", "子として追加" });
			positionComboBox.SelectedIndex = 0;
			positionComboBox.SetBounds(12, 166, 150, 20);
			EventHandler checkedChanged = (sender, e) => UpdateEnabled();
			separatorRadioButton.CheckedChanged += checkedChanged;
			commandRadioButton.CheckedChanged += checkedChanged;
			folderRadioButton.CheckedChanged += checkedChanged;
			buttonOK.Text = LanguageText.InfomationDialog.Text02;
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.SetBounds(132, 198, 75, 24);
			buttonCancel.Text = LanguageText.InfomationDialog.Text03;
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.SetBounds(213, 198, 75, 24);
			AutoScaleMode = AutoScaleMode.Dpi;
			ClientSize = new Size(300, 234);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			Controls.AddRange(new Control[] { separatorRadioButton, commandRadioButton, commandLabel, commandButton, commandNameTextBox,
				folderRadioButton, folderTextBox, positionComboBox, buttonOK, buttonCancel });
			ResumeLayout(false);
		}
	}
}
