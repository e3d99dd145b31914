/*
 * Lets the user pick a command for a ribbon menu item and edit its caption. The constructor
 * chooses one of two command tables and lists the categories of commands whose ShortcutKey flag is
 * set. Choosing a category refills the grid with that category's commands, and choosing a row
 * previews its large icon and explanation and copies its name into the caption box. The search
 * button jumps to a command returned by CommandSearchDialog. SetValue selects a stored command by
 * ID, and GetValue writes the selected command's ID and the caption back.
 */
namespace ValleLia.Forms
{
	using System;
	using Forms.Controls;
	using System.Collections.Generic;
	using ValleLia.Tools;

	/// <summary>
	/// リボンメニュー項目のプロパティダイアログです。
	/// </summary>
	public class CustomRibbonMenuItemDialog : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.GroupBox buttonGroupBox;
        private ValueBox textValueBox;
        private System.Windows.Forms.GroupBox commandGroupBox;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;
        private ValueBox commandCategoryValueBox;
        private ValleLia.Forms.Controls.DataGridView commandDataGridView;
        private System.Windows.Forms.DataGridViewImageColumn columnIcon;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnCommand;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnCommandInfo;
        private System.Windows.Forms.PictureBox commandPictureBox;
        private System.Windows.Forms.Label commandLabel;
        private FlatButton searchButton;
        /// <summary>
        /// 利用するコマンド
        /// </summary>
        public CommandInfos commandInfos;
        /// <summary>
        /// ダイアログを初期化します。
        /// </summary>
        /// <param name="electricMode">スマート機能を利用</param>
        public CustomRibbonMenuItemDialog(bool electricMode)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            //
            // Adjust window size
            //
            MinimumSize = Size;
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            // Must be assigned before SetCategory, which reads it.
            commandInfos = (electricMode) ? ValleLia.Application.ElectricCommandInfos : ValleLia.Application.NormalCommandInfos;
            //
            columnIcon.DefaultCellStyle.NullValue = null;
            SetCategory();
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) 
            {
                try {
                    if (components != null) 
                    {
                        components.Dispose();
                    }
                    GC.KeepAlive(this);
                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }
		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomRibbonMenuItemDialog));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonGroupBox = new System.Windows.Forms.GroupBox();
            this.textValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.commandGroupBox = new System.Windows.Forms.GroupBox();
            this.searchButton = new ValleLia.Forms.Controls.FlatButton();
            this.commandCategoryValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.commandDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.columnIcon = new System.Windows.Forms.DataGridViewImageColumn();
            this.columnCommand = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnCommandInfo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.commandPictureBox = new System.Windows.Forms.PictureBox();
            this.commandLabel = new System.Windows.Forms.Label();
            this.buttonGroupBox.SuspendLayout();
            this.commandGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.commandDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.commandPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonGroupBox
            // 
            resources.ApplyResources(this.buttonGroupBox, "buttonGroupBox");
            this.buttonGroupBox.Controls.Add(this.textValueBox);
            this.buttonGroupBox.Name = "buttonGroupBox";
            this.buttonGroupBox.TabStop = false;
            // 
            // textValueBox
            // 
            resources.ApplyResources(this.textValueBox, "textValueBox");
            this.textValueBox.Name = "textValueBox";
            // 
            // commandGroupBox
            // 
            resources.ApplyResources(this.commandGroupBox, "commandGroupBox");
            this.commandGroupBox.Controls.Add(this.searchButton);
            this.commandGroupBox.Controls.Add(this.commandCategoryValueBox);
            this.commandGroupBox.Controls.Add(this.commandDataGridView);
            this.commandGroupBox.Controls.Add(this.commandPictureBox);
            this.commandGroupBox.Controls.Add(this.commandLabel);
            this.commandGroupBox.Name = "commandGroupBox";
            this.commandGroupBox.TabStop = false;
            // 
            // searchButton
            // 
            resources.ApplyResources(this.searchButton, "searchButton");
            this.searchButton.FlatStyle = false;
            this.searchButton.Name = "searchButton";
            this.searchButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.searchButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.searchButton.ButtonClick += new System.EventHandler(this.SearchButton_ButtonClick);
            // 
            // commandCategoryValueBox
            // 
            resources.ApplyResources(this.commandCategoryValueBox, "commandCategoryValueBox");
            this.commandCategoryValueBox.Name = "commandCategoryValueBox";
            this.commandCategoryValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.commandCategoryValueBox.SelectedIndexChanged += new System.EventHandler(this.CommandCategoryValueBox_SelectedIndexChanged);
            // 
            // commandDataGridView
            // 
            resources.ApplyResources(this.commandDataGridView, "commandDataGridView");
            this.commandDataGridView.AllowUserToAddRows = false;
            this.commandDataGridView.AllowUserToDeleteRows = false;
            this.commandDataGridView.AllowUserToResizeRows = false;
            this.commandDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.commandDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.commandDataGridView.ColumnHeadersVisible = false;
            this.commandDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnIcon,
            this.columnCommand,
            this.columnCommandInfo});
            this.commandDataGridView.DisplayDisabled = false;
            this.commandDataGridView.MultiSelect = false;
            this.commandDataGridView.Name = "commandDataGridView";
            this.commandDataGridView.RowHeadersVisible = false;
            this.commandDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.commandDataGridView.ShowCellErrors = false;
            this.commandDataGridView.ShowRowErrors = false;
            this.commandDataGridView.SelectionChanged += new System.EventHandler(this.CommandDataGridView_SelectionChanged);
            // 
            // columnIcon
            // 
            resources.ApplyResources(this.columnIcon, "columnIcon");
            this.columnIcon.Name = "columnIcon";
            this.columnIcon.ReadOnly = true;
            // 
            // columnCommand
            // 
            this.columnCommand.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.columnCommand, "columnCommand");
            this.columnCommand.Name = "columnCommand";
            this.columnCommand.ReadOnly = true;
            // 
            // columnCommandInfo
            // 
            resources.ApplyResources(this.columnCommandInfo, "columnCommandInfo");
            this.columnCommandInfo.Name = "columnCommandInfo";
            this.columnCommandInfo.ReadOnly = true;
            // 
            // commandPictureBox
            // 
            resources.ApplyResources(this.commandPictureBox, "commandPictureBox");
            this.commandPictureBox.Name = "commandPictureBox";
            this.commandPictureBox.TabStop = false;
            // 
            // commandLabel
            // 
            resources.ApplyResources(this.commandLabel, "commandLabel");
            this.commandLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.commandLabel.Name = "commandLabel";
            // 
            // CustomRibbonMenuItemDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonGroupBox);
            this.Controls.Add(this.commandGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomRibbonMenuItemDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.buttonGroupBox.ResumeLayout(false);
            this.commandGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.commandDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.commandPictureBox)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
        /// <summary>
        /// GetValue で取得した値を入力されている状態にします。
        /// </summary>
        public void SetValue(RibbonInfo.MenuItem menuItem)
        {
            // The caption is written after SetCommand because selecting a row copies the command
            // name into the text box; when the command is not found, the caption is left
            // unchanged.
            if (SetCommand(menuItem.ID)) 
            {
                textValueBox.Value = menuItem.Text;
            }
        }
        /// <summary>
        /// ダイアログで入力された値を MenuItem に反映します。
        /// </summary>
        public void GetValue(RibbonInfo.MenuItem menuItem)
        {
            //
            // Get ID
            //
            menuItem.ID = "";
            // Column 2 holds the CommandInfo object itself; with no selected row, or no
            // CommandInfo in that cell, the ID stays empty.
            if (commandDataGridView.SelectedRows.Count > 0) 
            {
                CommandInfo commandInfo = commandDataGridView.SelectedRows[0].Cells[2].Value as CommandInfo;
                if (commandInfo != null) 
                {
                    menuItem.ID = commandInfo.ID;
                }
            }
            menuItem.Text = textValueBox.Value;
        }
        /// <summary>
        /// Adds each distinct category of ShortcutKey commands in the table's key order, then
        /// selects the first one.
        /// </summary>
        private void SetCategory()
        {
            CommandInfo commandInfo;
            string command;
            string category;

            foreach (string ID in commandInfos.Keys)
            {
                commandInfo = commandInfos[ID];
                if (commandInfo.ShortcutKey)
                {
                    category = commandInfo.Category;
                    if (! commandCategoryValueBox.Items.Contains(category))
                    {
                        command = commandInfo.Category;
                        commandCategoryValueBox.Items.Add(command);
                    }
                }
            }
            if (commandCategoryValueBox.Items.Count > 0)
            {
                commandCategoryValueBox.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Returns true only when the command's row is present in the grid after its category is
        /// selected; that row is then selected, made current and scrolled into view. A null lookup
        /// result returns false.
        /// </summary>
        private bool SetCommand(string commandID)
        {
            int n;
            CommandInfo info;
            //
            info = commandInfos[commandID];
            if (info != null)
            {
                n = commandCategoryValueBox.IndexOf(info.Category);
                // Every category that has a ShortcutKey command is listed, so a command whose
                // category is missing lacks that flag; the fallback to the first category then
                // finds no matching row and the method returns false.
                if (n < 0)
                {
                    n = 0;
                }
                commandCategoryValueBox.SelectedIndex = n;
                //
                for (n = 0; n < commandDataGridView.RowCount; n++)
                {
                    if ((CommandInfo)commandDataGridView[2, n].Value == info)
                    {
                        commandDataGridView.ClearSelection();
                        commandDataGridView.Rows[n].Selected = true;
                        commandDataGridView.CurrentCell = commandDataGridView.Rows[n].Cells[0];
                        commandDataGridView.FirstDisplayedScrollingRowIndex = n;
                        return true;
                    }
                }
            }
            return false;
        }        
	    private void CommandCategoryValueBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Rebuilds the grid on each category change, in key order, with rows of small icon,
            // name and CommandInfo; GetValue, SetCommand and the search all read the CommandInfo
            // from the third column.
            commandDataGridView.Rows.Clear();
            string ID;
            CommandInfo commandInfo;
            foreach (string key in commandInfos.Keys)
            {
                ID = key;
                commandInfo = commandInfos[ID];
                if (commandInfo.ShortcutKey)
                {
                    if (commandInfo.Category == commandCategoryValueBox.Value)
                    {
                        System.Drawing.Image icon = ValleLia.Application.Images.GetSmallIcon(commandInfo.ID);
                        object[] row = new object[3] { icon, commandInfo.Name, commandInfo };
                        commandDataGridView.Rows.Add(row);
                    }
                }
            }
            if (commandDataGridView.Rows.Count > 0)
            {
                // An empty category leaves no row selected, so GetValue would then write an empty
                // ID.
                commandDataGridView.Rows[0].Selected = true;
            }
        }
        private void CommandDataGridView_SelectionChanged(object sender, System.EventArgs e)
        {
            // With no selected row, the preview and caption keep their previous contents.
            if (commandDataGridView.SelectedRows.Count < 1)
                return;
            //
            CommandInfo commandInfo = commandDataGridView.SelectedRows[0].Cells[2].Value as CommandInfo;
            if (commandInfo != null)
            {
                commandPictureBox.Image = ValleLia.Application.Images.GetLargeIcon(commandInfo.ID);
                commandLabel.Text = commandInfo.Explanation;
                // Any caption the user typed is replaced by the newly selected command's name.
                textValueBox.Value = commandInfo.Name;
            }
        }

        private void SearchButton_ButtonClick(object sender, System.EventArgs e)
        {
            // A null result changes nothing, and a result whose category is not in the list is
            // also ignored.
            CommandInfo commandInfo = CommandSearchDialog.Show(commandInfos, CommandSearchMode.ByKey);
            if (commandInfo != null)
            {
                string categoty = commandInfo.Category;
                int n = commandCategoryValueBox.Items.IndexOf(categoty);
                if (n >= 0)
                {
                    commandCategoryValueBox.SelectedIndex = n;
                    foreach (System.Windows.Forms.DataGridViewRow row in commandDataGridView.Rows)
                    {
                        string columnName = "columnCommandInfo";
                        // Rows are matched by object reference; unlike SetCommand, the current
                        // cell is not moved.
                        if (row.Cells[columnName].Value == (object)commandInfo)
                        {
                            commandDataGridView.ClearSelection();
                            row.Selected = true;
                            commandDataGridView.FirstDisplayedScrollingRowIndex = row.Index;
                            break;
                        }
                    }
                }
            }
        }
    }
}
