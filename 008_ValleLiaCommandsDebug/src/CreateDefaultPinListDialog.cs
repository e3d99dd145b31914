/*
 * Lets the user copy pinned items from chosen pin lists into a parameter file. On load, every pin
 * list found in the application parameters is listed and checked, and Parameters.xml in the
 * default local data folder is proposed as the target. Only when the dialog closes with OK,
 * OnFormClosing loads that file if it exists, runs CopyPinnedItems for each checked list and saves
 * it. An empty path or a failed save shows an error and keeps the dialog open. FindPinListKeys and
 * CopyPinnedItems are static and work on any SettingsProvider.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Debug
{
	/// <summary>
	/// 既定のピンリストを作成するダイアログ。
	/// 現在のパラメータにあるピンリスト（履歴）のうち、選んだもののピン留めされた項目だけを
	/// 既定のパラメータファイル（スクリプト実行などが読み込む Parameters.xml）へ書き込みます。
	/// </summary>
	public class CreateDefaultPinListDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelPinLists;
		private System.Windows.Forms.CheckedListBox checkedListBoxPinLists;
		private System.Windows.Forms.Label labelFileName;
		private System.Windows.Forms.TextBox textBoxFileName;
		private System.Windows.Forms.Button buttonSelect;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.ComponentModel.Container components = null;

		public CreateDefaultPinListDialog()
		{
			InitializeComponent();

			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			// InitializeComponent の枠なしを上書きする
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.labelPinLists = new System.Windows.Forms.Label();
			this.checkedListBoxPinLists = new System.Windows.Forms.CheckedListBox();
			this.labelFileName = new System.Windows.Forms.Label();
			this.textBoxFileName = new System.Windows.Forms.TextBox();
			this.buttonSelect = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelPinLists
			// 
			this.labelPinLists.AutoSize = true;
			this.labelPinLists.Location = new System.Drawing.Point(12, 12);
			this.labelPinLists.Name = "labelPinLists";
			this.labelPinLists.TabIndex = 0;
			this.labelPinLists.Text = "ピンリスト";
			// 
			// checkedListBoxPinLists
			// 
			this.checkedListBoxPinLists.CheckOnClick = true;
			this.checkedListBoxPinLists.Location = new System.Drawing.Point(12, 32);
			this.checkedListBoxPinLists.Name = "checkedListBoxPinLists";
			this.checkedListBoxPinLists.Size = new System.Drawing.Size(440, 220);
			this.checkedListBoxPinLists.TabIndex = 1;
			// 
			// labelFileName
			// 
			this.labelFileName.AutoSize = true;
			this.labelFileName.Location = new System.Drawing.Point(12, 264);
			this.labelFileName.Name = "labelFileName";
			this.labelFileName.TabIndex = 2;
			this.labelFileName.Text = "出力先";
			// 
			// textBoxFileName
			// 
			this.textBoxFileName.Location = new System.Drawing.Point(12, 284);
			this.textBoxFileName.Name = "textBoxFileName";
			this.textBoxFileName.Size = new System.Drawing.Size(400, 23);
			this.textBoxFileName.TabIndex = 3;
			// 
			// buttonSelect
			// 
			this.buttonSelect.Location = new System.Drawing.Point(418, 283);
			this.buttonSelect.Name = "buttonSelect";
			this.buttonSelect.Size = new System.Drawing.Size(34, 25);
			this.buttonSelect.TabIndex = 4;
			this.buttonSelect.Text = "...";
			this.buttonSelect.UseVisualStyleBackColor = true;
			this.buttonSelect.Click += new System.EventHandler(this.ButtonSelect_Click);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(296, 320);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 25);
			this.okButton.TabIndex = 5;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(377, 320);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 25);
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = "キャンセル";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// CreateDefaultPinListDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(464, 357);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.buttonSelect);
			this.Controls.Add(this.textBoxFileName);
			this.Controls.Add(this.labelFileName);
			this.Controls.Add(this.checkedListBoxPinLists);
			this.Controls.Add(this.labelPinLists);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CreateDefaultPinListDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "既定のピンリストの作成";
			this.Load += new System.EventHandler(this.CreateDefaultPinListDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// パラメータにあるピンリストのキー（DropDownFormPinList の prmKey：prmKey.Count と
		/// prmKey.0.Name を持つもの）を名前順で返します。
		/// </summary>
		public static List<string> FindPinListKeys(SettingsProvider parameters)
		{
			// A key counts as a pin list only if removing ".Count" leaves a prefix that also has
			// ".0.Name". For example, "Foo.Count" together with "Foo.0.Name" yields "Foo", while a
			// list with a Count but no item 0 is skipped.
			const string countKey = ".Count";
			var keys = new List<string>();
			foreach (string key in parameters.Keys)
			{
				if (key.EndsWith(countKey))
				{
					string prmKey = key.Substring(0, key.Length - countKey.Length);
					if (parameters.ContainsKey(prmKey + ".0.Name"))
					{
						keys.Add(prmKey);
					}
				}
			}
			// An ordinal sort orders by character code, so the result does not depend on the
			// culture.
			keys.Sort(StringComparer.Ordinal);
			return keys;
		}

		/// <summary>
		/// source のピンリスト prmKey のうちピン留め（Fixed）された項目だけを、その順で target の
		/// 同じピンリストに書き込みます。target にあった同じピンリストの項目は置き換わります。
		/// </summary>
		/// <returns>書き込んだ項目の数</returns>
		public static int CopyPinnedItems(SettingsProvider source, SettingsProvider target, string prmKey)
		{
			// Removing every key under the prefix first drops old items past the new count;
			// without it, entries with higher indexes would stay in target.
			target.RemoveStartsWith(prmKey + ".");
			int count = 0;
			// Kept items are renumbered with no gaps: if only source items 0 and 2 are Fixed, they
			// become target items 0 and 1, with Count 2. A missing Count reads as 0, which writes
			// an empty list.
			for (int i = 0, n = source.GetInt32(prmKey + ".Count", 0); i < n; ++i)
			{
				if (source.GetBoolean(prmKey + "." + i + ".Fixed", false))
				{
					target.set_String(prmKey + "." + count + ".Name", source.GetString(prmKey + "." + i + ".Name", ""));
					target.set_Boolean(prmKey + "." + count + ".Fixed", true);
					++count;
				}
			}
			target.set_Int32(prmKey + ".Count", count);
			return count;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);

			// 書き込みは OK のときだけ
			if (this.DialogResult != DialogResult.OK)
			{
				return;
			}
			string fileName = this.textBoxFileName.Text;
			if (string.IsNullOrEmpty(fileName))
			{
				ValleLia.Application.MessageBox.ShowError("出力先を入力してください。", this.Text);
				e.Cancel = true;
				this.textBoxFileName.Focus();
				return;
			}

			// 既存のファイルの他の設定は残す
			var target = new SettingsProvider();
			if (File.Exists(fileName))
			{
				target.Load(fileName);
			}
			// The checked items are the key strings added in Load, so each one is a pin list key.
			foreach (string prmKey in this.checkedListBoxPinLists.CheckedItems)
			{
				CopyPinnedItems(ValleLia.Application.Parameters, target, prmKey);
			}
			// Setting e.Cancel keeps the dialog open so the user can choose another path.
			if (!target.Save(fileName))
			{
				ValleLia.Application.MessageBox.ShowError(string.Format("{0} に書き込めませんでした。", fileName), this.Text);
				e.Cancel = true;
			}
		}

		private void CreateDefaultPinListDialog_Load(object sender, EventArgs e)
		{
			foreach (string prmKey in FindPinListKeys(ValleLia.Application.Parameters))
			{
				this.checkedListBoxPinLists.Items.Add(prmKey, true);
			}
			// The folder string and the file name are joined by plain concatenation, with no
			// separator added.
			this.textBoxFileName.Text = ValleLia.Application.Directories.DefaultLocalDataFiles + "Parameters.xml";
		}

		private void ButtonSelect_Click(object sender, EventArgs e)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Filter = "XMLファイル (*.xml)|*.xml";
			dialog.FileName = this.textBoxFileName.Text;
			// The overwrite prompt is off because an existing file is loaded and merged into, not
			// replaced.
			dialog.OverwritePrompt = false;
			if (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.OK)
			{
				this.textBoxFileName.Text = dialog.FileName;
			}
		}
	}
}
