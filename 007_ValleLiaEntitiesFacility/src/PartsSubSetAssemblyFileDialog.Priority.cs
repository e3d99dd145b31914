/*
 * Adds the second pane of the material selection dialog: a language drop-down, plus four mutually
 * exclusive joining-priority options with a weld-size box. InitializePriorityControls must run
 * before the other members here, since they all use the controls it creates. Picking a different
 * language stores it and rebuilds the tree through SetRootNodes, using the last recorded base
 * path, depth and hidden folders. UpdatePriority loads a pipe's current priority into the options,
 * and the IsPriority methods and GetWeldSize read the user's choice back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 材料の選択ダイアログの、ツリーの言語と接合方法の優先（2番目のパネル）。
	/// </summary>
	public partial class PartsSubSetAssemblyFileDialog
	{
		private System.Windows.Forms.ComboBox languageComboBox;
		private RadioButton radioButtonDefault;
		private RadioButton radioButtonNeji;
		private RadioButton radioButtonWeld;
		private RadioButton radioButtonSize;
		private TextBox textBoxWeldSize;

		/// <summary>ツリーを引く言語</summary>
		private SpotPartsTreeLanguage treeLanguage = Application.SpotPartsTreeLanguage;
		// 言語を替えたときにツリーを作り直すための、最後の SetRootNodes の指定
		private string rootBasePath;
		private int rootDepth;
		/// <summary>
		/// Empty rather than null, so a rebuild before any recorded call still passes an array.
		/// </summary>
		private string[] rootHiddenFolders = new string[0];

		/// <summary>
		/// 言語の選択と、接合方法の優先（標準／ねじ込み優先／溶接優先／サイズで切り替え）を作る。
		/// </summary>
		private void InitializePriorityControls()
		{
			var panel = new FlowLayoutPanel();
			panel.Dock = DockStyle.Fill;
			panel.FlowDirection = FlowDirection.TopDown;
			panel.WrapContents = false;
			panel.AutoScroll = true;

			var languageLabel = new System.Windows.Forms.Label();
			languageLabel.AutoSize = true;
			languageLabel.Text = "言語";
			panel.Controls.Add(languageLabel);

			this.languageComboBox = new System.Windows.Forms.ComboBox();
			this.languageComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			// Only enabled languages are listed at first; DisplayLanguageComboBox(language) adds
			// any other language it is given.
			foreach (SpotPartsTreeLanguage language in Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack())
			{
				this.languageComboBox.Items.Add(language);
			}
			this.languageComboBox.SelectedIndexChanged += new EventHandler(this.languageComboBox_SelectedIndexChanged);
			panel.Controls.Add(this.languageComboBox);

			var priorityLabel = new System.Windows.Forms.Label();
			priorityLabel.AutoSize = true;
			priorityLabel.Text = "接合方法の優先";
			panel.Controls.Add(priorityLabel);

			this.radioButtonDefault = new RadioButton();
			this.radioButtonDefault.AutoSize = true;
			this.radioButtonDefault.Text = "標準";
			// Standard starts checked, and because all four buttons sit in the same panel,
			// checking one unchecks the others.
			this.radioButtonDefault.Checked = true;
			panel.Controls.Add(this.radioButtonDefault);

			this.radioButtonNeji = new RadioButton();
			this.radioButtonNeji.AutoSize = true;
			this.radioButtonNeji.Text = "ねじ込み優先";
			panel.Controls.Add(this.radioButtonNeji);

			this.radioButtonWeld = new RadioButton();
			this.radioButtonWeld.AutoSize = true;
			this.radioButtonWeld.Text = "溶接優先";
			panel.Controls.Add(this.radioButtonWeld);

			this.radioButtonSize = new RadioButton();
			this.radioButtonSize.AutoSize = true;
			this.radioButtonSize.Text = "サイズで切り替え（このサイズ以上を溶接）";
			this.radioButtonSize.CheckedChanged += new EventHandler(this.radioButtonSize_CheckedChanged);
			panel.Controls.Add(this.radioButtonSize);

			this.textBoxWeldSize = new TextBox();
			// Starts disabled because the size option starts unchecked;
			// radioButtonSize_CheckedChanged keeps the two in step from then on.
			this.textBoxWeldSize.Enabled = false;
			panel.Controls.Add(this.textBoxWeldSize);

			// The panel fills the second pane of splitContainer1 and scrolls when its controls
			// overflow.
			this.splitContainer1.Panel2.Controls.Add(panel);
		}

		private void radioButtonSize_CheckedChanged(object sender, EventArgs e)
		{
			this.textBoxWeldSize.Enabled = this.radioButtonSize.Checked;
		}

		private void languageComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The type test skips a null selection, and the inequality skips the rebuild when the
			// language is unchanged, as when DisplayLanguageComboBox sets SelectedItem.
			if (this.languageComboBox.SelectedItem is SpotPartsTreeLanguage language && language != this.treeLanguage)
			{
				this.treeLanguage = language;
				// ツリーを選んだ言語で作り直す
				this.SetRootNodes(this.rootBasePath, this.rootDepth, this.rootHiddenFolders);
			}
		}

		/// <summary>
		/// ツリーの言語を選ぶ（言語の選択を表示する）。
		/// </summary>
		/// <param name="language">言語</param>
		public void DisplayLanguageComboBox(SpotPartsTreeLanguage language)
		{
			// Stored before SelectedItem is set, so the SelectedIndexChanged event raised below
			// sees no change and does not rebuild the tree.
			this.treeLanguage = language;
			if (!this.languageComboBox.Items.Contains(language))
			{
				this.languageComboBox.Items.Add(language);
			}
			this.languageComboBox.SelectedItem = language;
			this.languageComboBox.Visible = true;
		}

		/// <summary>
		/// 言語の選択を表示するか。表示しないときは、選んである言語のまま変えられない。
		/// </summary>
		/// <param name="visible">表示するなら true</param>
		public void DisplayLanguageComboBox(bool visible)
		{
			this.languageComboBox.Visible = visible;
		}

		/// <summary>
		/// 表示しないフォルダを言語ごとのリストで指定する表示初期化（リストの名前はすべて表示しない）。
		/// </summary>
		/// <param name="basePath">ルートとなるツリーのパス</param>
		/// <param name="depth">表示する深さ</param>
		/// <param name="args">表示しないフォルダのリスト</param>
		public void SetRootNodes(string basePath, int depth, List<string>[] args)
		{
			// Merges every list into one array, skipping null lists and keeping duplicates; for
			// example, {["A"], null, ["B","A"]} gives A, B, A.
			var folders = new List<string>();
			foreach (List<string> list in args)
			{
				if (list != null)
				{
					folders.AddRange(list);
				}
			}
			this.SetRootNodes(basePath, depth, folders.ToArray());
		}

		/// <summary>
		/// 指定のパスのノードを表示状態にする。select が false なら開くだけで選択は残さない。
		/// </summary>
		/// <param name="path">表示させたいパス</param>
		/// <param name="select">見つけたノードを選んだままにするなら true</param>
		public void Expand(string path, bool select)
		{
			this.Expand(path);
			if (!select)
			{
				this.treeView.SelectedNode = null;
			}
		}

		/// <summary>
		/// 管材の今の接合方法から、優先の選択を合わせる。
		/// </summary>
		/// <param name="pipe">管材</param>
		public void UpdatePriority(PartsSubSetPipe pipe)
		{
			// weldSize is filled by reference and is shown only when IsPriorityBySize returns
			// true. The checks run in the order size, weld, ねじ込み, so a pipe that matches several
			// shows only the first match.
			double weldSize = 0;
			if (pipe.IsPriorityBySize(ref weldSize))
			{
				this.radioButtonSize.Checked = true;
				// Formats with the current culture, the same culture double.TryParse uses in
				// GetWeldSize, so the value parses back unchanged.
				this.textBoxWeldSize.Text = weldSize.ToString();
			}
			else if (pipe.IsPriorityWeld())
			{
				this.radioButtonWeld.Checked = true;
			}
			else if (pipe.IsPriorityNeji())
			{
				this.radioButtonNeji.Checked = true;
			}
			else
			{
				this.radioButtonDefault.Checked = true;
			}
		}

		/// <summary>ねじ込み優先が選ばれているか</summary>
		public bool IsPriorityNeji()
		{
			return this.radioButtonNeji.Checked;
		}

		/// <summary>溶接優先が選ばれているか</summary>
		public bool IsPriorityWeld()
		{
			return this.radioButtonWeld.Checked;
		}

		/// <summary>サイズで切り替えが選ばれているか</summary>
		public bool IsPrioritySize()
		{
			return this.radioButtonSize.Checked;
		}

		/// <summary>溶接にするサイズ（これ以上を溶接、未満をねじ込み）。数値でなければ 0。</summary>
		public double GetWeldSize()
		{
			double size;
			// Empty or non-numeric text gives 0. The text is read whichever option is checked, and
			// it keeps the last value typed even after switching away from the size option.
			if (double.TryParse(this.textBoxWeldSize.Text, out size))
			{
				return size;
			}
			return 0;
		}
	}
}
