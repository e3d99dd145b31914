/*
 * Lets the user pick a command from a category-filtered grid and type a shortcut key for it. The
 * key is checked as it is typed, and on OK the user is asked whether to overwrite a key that
 * already belongs to another command. SetCategory fills the category combo box from
 * Application.CommandInfos, and selecting a category rebuilds the grid through the
 * SelectedIndexChanged handler. Selecting a row shows that command's icon and explanation.
 * editMode, initCommandID, initShortcutKey and the optional Keys map decide which existing
 * assignments count as conflicts. The caller reads IsOverWrite after the dialog closes.
 */
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Drawing;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms
{
	/// <summary>
	/// ショートカットキーの設定を行うダイアログ用クラス
	/// </summary>
	public class ShortcutKeySettingDialog : Form
	{
        private Button buttonOK;
        private Button buttonCancel;
        private ComboBoxWithHeadline comboBoxWithHeadlineCategory;
        private ValleLia.Forms.Controls.DataGridView dataGridViewCommand;
        private Label labelComment;
        private PictureBox pictureBoxIcon;
        private ShortcutKeyTextBox shortcutKeyTextBox1;
        private Label label2;
        private Label labelError;
        private Label label1;
        private DataGridViewImageColumn ColumnIcon;
        private DataGridViewTextBoxColumn ColumnCommand;
        private DataGridViewTextBoxColumn ColumnData;
        private FlatButton searchButton;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// When false, the typed key is reported as a conflict whenever another command already
        /// owns it.
        /// </summary>
        bool editMode = default;


        /// <summary>
        /// Command selected when the form is shown. It is also compared with the command that owns
        /// the typed key, and equality means the key is not a conflict.
        /// </summary>
        string initCommandID;

        /// <summary>
        /// Optional key-to-command map. When non-null it replaces Application.ShortcutKeys for the
        /// owner lookup in both CheckShortcutKey and buttonOK_Click.
        /// </summary>
        ShortcutKeys keys;

        string initShortcutKey;


        /// <summary>
        /// Set to true only when the user answers Yes to the overwrite prompt; nothing in this
        /// class resets it.
        /// </summary>
        public bool IsOverWrite = default;

		/// <summary>
		/// ShortcutKeySettingDialogクラスの新しいインスタンスを初期化します
		/// </summary>
		public ShortcutKeySettingDialog(bool editMode, string initCommandID, string initShortcutKey)
		{
            // If any step below throws, initialized stays false and the finally block disposes the
            // partly built form before the exception propagates.
            bool initialized = false;
            try
            {
                InitializeComponent();
                dataGridViewCommand.RowTemplate.Height = Application.DpiHelper.ToDevice(21);
                // InitializeComponent sets the border style to None; this line overrides it
                // afterwards.
                FormBorderStyle = FormBorderStyle.Sizable;
                Application.DpiHelper.SetupDefaultFont(this);
                this.editMode = editMode;
                this.initCommandID = initCommandID;
                this.initShortcutKey = initShortcutKey;
                ColumnIcon.DefaultCellStyle.NullValue = null;
                // SetCategory selects index 0, which raises SelectedIndexChanged and fills the
                // grid with the first category's commands.
                SetCategory();
                ShortcutKey = "";
                if (!editMode)
                {
                    buttonOK.Enabled = false;
                }
                // Called explicitly so the empty-key message shows and OK is disabled, even if
                // assigning "" above did not change the text and so raised no TextChanged.
                CheckShortcutKey();
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします
		/// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components are disposed first, and the finally block makes sure the base form is
            // disposed even if that throws.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
				finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShortcutKeySettingDialog));
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.dataGridViewCommand = new ValleLia.Forms.Controls.DataGridView();
            this.ColumnIcon = new DataGridViewImageColumn();
            this.ColumnCommand = new DataGridViewTextBoxColumn();
            this.ColumnData = new DataGridViewTextBoxColumn();
            this.labelComment = new Label();
            this.pictureBoxIcon = new PictureBox();
            this.comboBoxWithHeadlineCategory = new ComboBoxWithHeadline();
            this.shortcutKeyTextBox1 = new ShortcutKeyTextBox();
            this.label2 = new Label();
            this.labelError = new Label();
            this.label1 = new Label();
            this.searchButton = new FlatButton();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCommand)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // dataGridViewCommand
            // 
            resources.ApplyResources(this.dataGridViewCommand, "dataGridViewCommand");
            this.dataGridViewCommand.AllowUserToAddRows = false;
            this.dataGridViewCommand.AllowUserToDeleteRows = false;
            this.dataGridViewCommand.AllowUserToResizeRows = false;
            this.dataGridViewCommand.BackgroundColor = SystemColors.Window;
            this.dataGridViewCommand.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewCommand.ColumnHeadersVisible = false;
            this.dataGridViewCommand.Columns.AddRange(new DataGridViewColumn[] {
            this.ColumnIcon,
            this.ColumnCommand,
            this.ColumnData});
            this.dataGridViewCommand.DisplayDisabled = false;
            this.dataGridViewCommand.MultiSelect = false;
            this.dataGridViewCommand.Name = "dataGridViewCommand";
            this.dataGridViewCommand.RowHeadersVisible = false;
            this.dataGridViewCommand.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewCommand.ShowCellErrors = false;
            this.dataGridViewCommand.ShowRowErrors = false;
            this.dataGridViewCommand.RowStateChanged += new DataGridViewRowStateChangedEventHandler(this.dataGridViewCommand_RowStateChanged);
            // 
            // ColumnIcon
            // 
            resources.ApplyResources(this.ColumnIcon, "ColumnIcon");
            this.ColumnIcon.Name = "ColumnIcon";
            this.ColumnIcon.ReadOnly = true;
            // 
            // ColumnCommand
            // 
            this.ColumnCommand.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.ColumnCommand, "ColumnCommand");
            this.ColumnCommand.Name = "ColumnCommand";
            this.ColumnCommand.ReadOnly = true;
            // 
            // ColumnData
            // 
            resources.ApplyResources(this.ColumnData, "ColumnData");
            this.ColumnData.Name = "ColumnData";
            this.ColumnData.ReadOnly = true;
            // 
            // labelComment
            // 
            resources.ApplyResources(this.labelComment, "labelComment");
            this.labelComment.BorderStyle = BorderStyle.FixedSingle;
            this.labelComment.Name = "labelComment";
            // 
            // pictureBoxIcon
            // 
            resources.ApplyResources(this.pictureBoxIcon, "pictureBoxIcon");
            this.pictureBoxIcon.Name = "pictureBoxIcon";
            this.pictureBoxIcon.TabStop = false;
            // 
            // comboBoxWithHeadlineCategory
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineCategory, "comboBoxWithHeadlineCategory");
            this.comboBoxWithHeadlineCategory.MaxLength = 32766;
            this.comboBoxWithHeadlineCategory.Name = "comboBoxWithHeadlineCategory";
            this.comboBoxWithHeadlineCategory.Style = ValueBoxStyle.DropDownList;
            this.comboBoxWithHeadlineCategory.SelectedIndexChanged += new EventHandler(this.comboBoxWithHeadlineCategory_SelectedIndexChanged);
            // 
            // shortcutKeyTextBox1
            // 
            resources.ApplyResources(this.shortcutKeyTextBox1, "shortcutKeyTextBox1");
            this.shortcutKeyTextBox1.Name = "shortcutKeyTextBox1";
            this.shortcutKeyTextBox1.TextChanged += new EventHandler(this.shortcutKeyTextBox1_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // labelError
            // 
            resources.ApplyResources(this.labelError, "labelError");
            this.labelError.Name = "labelError";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // searchButton
            // 
            resources.ApplyResources(this.searchButton, "searchButton");
            this.searchButton.FlatStyle = false;
            this.searchButton.Name = "searchButton";
            this.searchButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.searchButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            this.searchButton.ButtonClick += new EventHandler(this.SearchButton_ButtonClick);
            // 
            // ShortcutKeySettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.searchButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelError);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.shortcutKeyTextBox1);
            this.Controls.Add(this.pictureBoxIcon);
            this.Controls.Add(this.labelComment);
            this.Controls.Add(this.dataGridViewCommand);
            this.Controls.Add(this.comboBoxWithHeadlineCategory);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShortcutKeySettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new EventHandler(this.ShortcutKeySettingDialog_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCommand)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

		/// <summary>
		/// ショートカットキーを取得、設定します
		/// </summary>
		public string ShortcutKey
		{
            // Writing this property raises the text box's TextChanged, which revalidates the key
            // through CheckShortcutKey.
            get { return shortcutKeyTextBox1.Text; }
            set { shortcutKeyTextBox1.Text = value; }
        }

		/// <summary>
		/// コマンドを取得、設定します
		/// </summary>
        public string CommandID
		{
            get
            {
                // Reads the CommandInfo stored in ColumnData of the selected row. MultiSelect is
                // off, so at most one row is selected; with none selected the result is null.
                if (dataGridViewCommand.SelectedRows.Count > 0)
                {
                    return ((CommandInfo)dataGridViewCommand.SelectedRows[0].Cells["ColumnData"].Value).ID;
                }
                return null;
            }
            set
            {
                // An ID with no CommandInfo leaves the selection unchanged. Otherwise, setting
                // SelectedIndex rebuilds the grid for that category before the loop searches its
                // rows by reference. An unknown category falls back to index 0.
                CommandInfo info = Application.CommandInfos[value];
                if (info != null)
                {
					//カテゴリを選択して、コマンドリストにイベントを追加させる
					int categoryIndex = comboBoxWithHeadlineCategory.IndexOf(info.Category);
                    comboBoxWithHeadlineCategory.SelectedIndex = categoryIndex >= 0 ? categoryIndex : 0;

					//コマンドの選択
					for (int i = 0; i < dataGridViewCommand.RowCount; i++)
                    {
                        if ((CommandInfo)dataGridViewCommand["ColumnData", i].Value == info)
                        {
                            dataGridViewCommand.ClearSelection();
                            dataGridViewCommand.Rows[i].Selected = true;
                            // Moving CurrentCell as well keeps the keyboard position on the
                            // selected row, and the scroll index brings that row into view.
                            dataGridViewCommand.CurrentCell = dataGridViewCommand.Rows[i].Cells[0];
                            dataGridViewCommand.FirstDisplayedScrollingRowIndex = i;
                            break;
                        }
                    }
                }
            }
        }

		/// <summary>
		/// ショートカットキーを取得、設定します
		/// </summary>
		public ShortcutKeys Keys
		{
            get { return keys; }
            set { keys = value; }
        }

		/// <summary>
		/// カテゴリを取得、設定します
		/// </summary>
        public string Category
		{
            get { return comboBoxWithHeadlineCategory.Text; }
            set
            {
                // Values that are not in the item list are ignored. Otherwise the index is found
                // by comparing each item's ToString with the value.
                if (!comboBoxWithHeadlineCategory.Items.Contains(value))
                {
                    return;
                }
                int categoryIndex = -1;
                for (int i = 0; i < comboBoxWithHeadlineCategory.Items.Count; i++)
                {
                    if (comboBoxWithHeadlineCategory.Items[i].ToString() == value)
                    {
                        categoryIndex = i;
                        break;
                    }
                }
                comboBoxWithHeadlineCategory.SelectedIndex = categoryIndex;
            }
        }

		/// <summary>
		/// 初期表示で指定されたコマンドID
		/// </summary>
        public string InitCommandID
		{
            get { return initCommandID; }
        }


		/// <summary>
		/// 指定した行のコマンド情報を表示します
		/// </summary>
		/// <param name="rowIndex">行インデックス</param>
		void DisplayCommandInfo(int rowIndex)
		{
            // Out-of-range indexes and rows without a CommandInfo change nothing, so the previous
            // icon and text stay shown.
            if (rowIndex >= 0 && rowIndex < dataGridViewCommand.RowCount)
            {
                CommandInfo info = dataGridViewCommand["ColumnData", rowIndex].Value as CommandInfo;
                if (info != null)
                {
                    //コマンドに関連したアイコンを検索して設定する
                    Image image;
                    string stockName = info.ID;
                    // The large icon is looked up by command ID. The picture box is hidden when
                    // there is none, so a stale icon from the previous row does not remain.
                    image = Application.LargeImages[stockName];
                    if (image != null)
                    {
                        pictureBoxIcon.Visible = true;
                        pictureBoxIcon.Image = image;
                    }
                    else
                    {
                        pictureBoxIcon.Visible = false;
                    }
                    labelComment.Text = info.Explanation;
                }
            }
        }

		/// <summary>
		/// カテゴリ数に応じて、カテゴリ文字列を追加する
		/// </summary>
		void SetCategory()
		{
            // Only commands whose ShortcutKey flag is true contribute a category. Duplicates are
            // skipped and enumeration order is kept; for commands in categories A, B, A the items
            // become A, B.
            foreach (string cname in Application.CommandInfos.Keys)
            {
                CommandInfo info = Application.CommandInfos[cname];
                if (info.ShortcutKey)
                {
                    string category = info.Category;
                    //カテゴリは複数登録しない
                    if (!comboBoxWithHeadlineCategory.Items.Contains(category))
                    {
                        string userCategory = Application.CommandInfos[cname].Category;
                        comboBoxWithHeadlineCategory.Items.Add(userCategory);
                    }
                }
            }
            // Selecting index 0 fills the grid through the change handler. With no eligible
            // commands the combo box and grid both stay empty.
            if (comboBoxWithHeadlineCategory.Items.Count > 0)
            {
				//一番最初のカテゴリを 0 に持ってくる
                comboBoxWithHeadlineCategory.SelectedIndex = 0;
            }
        }

		/// <summary>
		/// ショートカットキーが未入力の場合、ショートカットキーの入力を促すメッセージを表示する
		/// </summary>
		void CheckShortcutKey()
        {
            // Checks run in order and the first failure sets the message. A text ending in '+',
            // such as "Ctrl+", is treated the same as an empty one.
            if (string.IsNullOrEmpty(ShortcutKey))
            {
                buttonOK.Enabled = false;
                labelError.Text = "ショートカットキーを入力してください。";
                labelError.Visible = true;
            }
            else
            {
                int index = ShortcutKey.Length - 1;
                if (ShortcutKey[index] == '+')
                {
                    buttonOK.Enabled = false;
                    labelError.Text = "ショートカットキーを入力してください。";
                    labelError.Visible=true;
                }
                else if (Application.ShortcutKeys.IsSystemShortcutKey(ShortcutKey))
                {
                    buttonOK.Enabled = false;
                    labelError.Text = "このキーはシステムで使用されているため、設定できません";
                    labelError.Visible=true;
                }
                else
                {
					//コマンドリソースに登録されているショートカットキーを設定
					buttonOK.Enabled = true;
                    string cid = Application.ShortcutKeys[ShortcutKey];
					//サブクラスで割り当てが変わった場合は、そのコマンドを設定
					if (Keys != null)
                    {
                        cid = Keys[ShortcutKey];
                    }
                    if (string.IsNullOrEmpty(cid))
                    {
                        labelError.Visible = false;
                    }
                    //新規登録の場合、又は、既存の値を変更する場合
                    else if ((!editMode || !string.IsNullOrEmpty(initCommandID)) && (initCommandID != cid || initShortcutKey != ShortcutKey))
                    {
                        // Used when the owning ID has no CommandInfo.
                        string cname = "不明なコマンド";
                        if (Application.CommandInfos[cid] != null)
                        {
                            cname = Application.CommandInfos[cid].Name;
                        }
                        labelError.Text = string.Format("このショートカットキーは既に {0} で使用されています", cname);
                        labelError.Visible = true;
                    }
                    else
                    {
                        labelError.Visible = false;
                    }
                }
            }
        }

		/// <summary>
		/// カテゴリが変更された
		/// </summary>
		/// <param name="sender">イベント発信者</param>
		/// <param name="e">引数</param>
		void comboBoxWithHeadlineCategory_SelectedIndexChanged(object sender, EventArgs e)
		{
            // Rows are rebuilt from scratch, one per eligible command in the chosen category. Each
            // row holds the small image, the name and the CommandInfo object itself, which
            // CommandID and the search handler read back.
            dataGridViewCommand.Rows.Clear();
            foreach (string cname in Application.CommandInfos.Keys)
            {
                CommandInfo info = Application.CommandInfos[cname];
				//表示を無効にしているものは表示しない
				if (info.ShortcutKey)
                {
                    if (info.Category == comboBoxWithHeadlineCategory.Text)
                    {
                        string cid = info.ID;
                        Image image = Application.SmallImages[cid];
                        object[] args = { image, info.Name, info};
                        dataGridViewCommand.Rows.Add(args);
                    }
                }
            }
            if (dataGridViewCommand.Rows.Count > 0)
            {
                // Selecting the first row raises RowStateChanged, which shows that command's
                // details.
                dataGridViewCommand.Rows[0].Selected = true;
            }
        }

		/// <summary>
		/// 「OK」ボタンが押された
		/// </summary>
		/// <param name="sender">イベント発信者</param>
		/// <param name="e">引数</param>
		void buttonOK_Click(object sender, EventArgs e)
		{
            // 存在チェック
            string cid = Application.ShortcutKeys[ShortcutKey];
            //サブクラスで割り当てが変わった場合は、そのコマンドで設定
            if (Keys != null)
            {
                cid = Keys[ShortcutKey];
            }
            // buttonOK has DialogResult OK, so the form closes as OK unless this handler changes
            // DialogResult. None keeps the form open and Cancel closes it as cancelled. An
            // unassigned key closes as OK with no prompt.
            if (!string.IsNullOrEmpty(cid))
            {
                // The key belongs to a different command than the initial one. Yes keeps OK and
                // sets IsOverWrite; No closes as Cancel; Cancel keeps the dialog open.
                if (initCommandID != cid)
                {
                    string text = "既にこのキーにはコマンドが割り当てられています。上書きしますか？";
                    DialogResult result = Application.MessageBox.Show(this, text, Text, MessageBoxButtons.YesNoCancel);
                    if (result == DialogResult.No)
                    {
                        // 上書きしない場合は、入力キャンセル扱い
                        DialogResult = DialogResult.Cancel;
                    }
                    else if (result == DialogResult.Cancel)
                    {
                        DialogResult = DialogResult.None;
                    }
                    else if (result == DialogResult.Yes)
                    {
                        // 上書きのフラグを立てておく
                        IsOverWrite = true;
                    }
                }
                //割り当てが変わっていない場合は、変更なしとして登録しない
                else if (initShortcutKey != ShortcutKey)
                {
                    // The initial command already owns the typed key under another binding. For
                    // example, X has Ctrl+A and Ctrl+B and the Ctrl+A entry is being edited to
                    // Ctrl+B; this is rejected and the dialog stays open.
                    Application.MessageBox.ShowError("登録済みのキーと同じコマンドを割り当てることはできません。", Text);
                    DialogResult = DialogResult.None;
                }
            }
        }

		/// <summary>
		/// ショートカットキーが変更された
		/// </summary>
		/// <param name="sender">イベント発信者</param>
		/// <param name="e">引数</param>
		void shortcutKeyTextBox1_TextChanged(object sender, EventArgs e)
		{
            CheckShortcutKey();
        }

		/// <summary>
		/// キーから引くボタンがクリックされた
		/// </summary>
		/// <param name="sender">イベント発信者</param>
		/// <param name="e">引数</param>
		void SearchButton_ButtonClick(object sender, EventArgs e)
		{
            // When a command is chosen, its category is selected, which rebuilds the grid, and the
            // matching row is then found by reference. Commands whose category is not in the list
            // select nothing.
            CommandInfo info = CommandSearchDialog.Show(Application.CommandInfos, CommandSearchMode.Command);
            if (info != null)
            {
                string category = info.Category;
                int index = comboBoxWithHeadlineCategory.Items.IndexOf(category);
				//分類が見つかった場合、コマンドも選択する
				if (index >= 0)
                {
                    comboBoxWithHeadlineCategory.SelectedIndex = index;
                    foreach (DataGridViewRow row in dataGridViewCommand.Rows)
                    {
                        if (row.Cells["ColumnData"].Value == info)
                        {
                            dataGridViewCommand.ClearSelection();
                            row.Selected = true;
                            dataGridViewCommand.FirstDisplayedScrollingRowIndex = row.Index;
                            break;
                        }
                    }
                }
            }
        }


        void dataGridViewCommand_RowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            // RowStateChanged also fires for deselection and other state changes, so only a row
            // becoming selected updates the icon and explanation.
            if (e.Row != null && e.Row.Selected)
            {
                DisplayCommandInfo(e.Row.Index);
            }
        }


        void ShortcutKeySettingDialog_Shown(object sender, EventArgs e)
        {
            // Runs once the form is shown and replaces the first-row selection made during
            // construction.
            if (!string.IsNullOrEmpty(initCommandID))
            {
                CommandID = initCommandID;
            }
        }
    }
}
