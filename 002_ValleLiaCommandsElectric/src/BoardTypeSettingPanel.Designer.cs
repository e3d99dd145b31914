namespace ValleLia.Commands.Electric
{
	partial class BoardTypeSettingPanel
	{
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.DisposeComponents();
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

		#region コンポーネント デザイナで生成されたコード

		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BoardTypeSettingPanel));
            this.splitContainer = new ValleLia.Forms.Controls.SplitContainer();
            this.primaryItemUpButton = new ValleLia.Forms.Controls.FlatButton();
            this.primaryItemAddButton = new ValleLia.Forms.Controls.FlatButton();
            this.primaryItemDeleteButton = new ValleLia.Forms.Controls.FlatButton();
            this.primaryItemDownButton = new ValleLia.Forms.Controls.FlatButton();
            this.label3 = new System.Windows.Forms.Label();
            this.primaryDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.secondaryDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.secondaryItemDownButton = new ValleLia.Forms.Controls.FlatButton();
            this.secondaryItemUpButton = new ValleLia.Forms.Controls.FlatButton();
            this.secondaryItemAddButton = new ValleLia.Forms.Controls.FlatButton();
            this.secondaryItemDeleteButton = new ValleLia.Forms.Controls.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.typeNameComboBox = new ValleLia.Forms.Controls.ValueBox();
            this.addSettingButton = new ValleLia.Forms.Controls.SplitFlatButton();
            this.settingContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.settingChangeNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingCopyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingSortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingDeleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.primaryDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.secondaryDataGridView)).BeginInit();
            this.settingContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            resources.ApplyResources(this.splitContainer, "splitContainer");
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            resources.ApplyResources(this.splitContainer.Panel1, "splitContainer.Panel1");
            this.splitContainer.Panel1.Controls.Add(this.primaryItemUpButton);
            this.splitContainer.Panel1.Controls.Add(this.primaryItemAddButton);
            this.splitContainer.Panel1.Controls.Add(this.primaryItemDeleteButton);
            this.splitContainer.Panel1.Controls.Add(this.primaryItemDownButton);
            this.splitContainer.Panel1.Controls.Add(this.label3);
            this.splitContainer.Panel1.Controls.Add(this.primaryDataGridView);
            // 
            // splitContainer.Panel2
            // 
            resources.ApplyResources(this.splitContainer.Panel2, "splitContainer.Panel2");
            this.splitContainer.Panel2.Controls.Add(this.secondaryDataGridView);
            this.splitContainer.Panel2.Controls.Add(this.secondaryItemUpButton);
            this.splitContainer.Panel2.Controls.Add(this.secondaryItemAddButton);
            this.splitContainer.Panel2.Controls.Add(this.secondaryItemDeleteButton);
            this.splitContainer.Panel2.Controls.Add(this.label1);
            this.splitContainer.Panel2.Controls.Add(this.secondaryItemDownButton);
            // 
            // primaryItemUpButton
            // 
            resources.ApplyResources(this.primaryItemUpButton, "primaryItemUpButton");
            this.primaryItemUpButton.ButtonImageKey = "ArrowUp";
            this.primaryItemUpButton.FlatStyle = false;
            this.primaryItemUpButton.Name = "primaryItemUpButton";
            this.primaryItemUpButton.ShowImage = true;
            this.primaryItemUpButton.ShowText = false;
            // 
            // primaryItemAddButton
            // 
            resources.ApplyResources(this.primaryItemAddButton, "primaryItemAddButton");
            this.primaryItemAddButton.FlatStyle = false;
            this.primaryItemAddButton.Name = "primaryItemAddButton";
            this.primaryItemAddButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.primaryItemAddButton.ButtonClick += new System.EventHandler(this.PrimaryItemAddButton_ButtonClick);
            // 
            // primaryItemDeleteButton
            // 
            resources.ApplyResources(this.primaryItemDeleteButton, "primaryItemDeleteButton");
            this.primaryItemDeleteButton.FlatStyle = false;
            this.primaryItemDeleteButton.Name = "primaryItemDeleteButton";
            this.primaryItemDeleteButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.primaryItemDeleteButton.ButtonClick += new System.EventHandler(this.PrimaryItemDeleteButton_ButtonClick);
            // 
            // primaryItemDownButton
            // 
            resources.ApplyResources(this.primaryItemDownButton, "primaryItemDownButton");
            this.primaryItemDownButton.ButtonImageKey = "ArrowDown";
            this.primaryItemDownButton.FlatStyle = false;
            this.primaryItemDownButton.Name = "primaryItemDownButton";
            this.primaryItemDownButton.ShowImage = true;
            this.primaryItemDownButton.ShowText = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // primaryDataGridView
            // 
            this.primaryDataGridView.AllowDrop = true;
            this.primaryDataGridView.AllowUserToAddRows = false;
            this.primaryDataGridView.AllowUserToResizeRows = false;
            this.primaryDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.primaryDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.primaryDataGridView.EnabledRowsMoveInsertByDragDrop = true;
            resources.ApplyResources(this.primaryDataGridView, "primaryDataGridView");
            this.primaryDataGridView.MultiSelect = false;
            this.primaryDataGridView.Name = "primaryDataGridView";
            this.primaryDataGridView.NotSelectColumns = new int[0];
            this.primaryDataGridView.RowHeadersVisible = false;
            this.primaryDataGridView.RowsDownButton = this.primaryItemDownButton;
            this.primaryDataGridView.RowsUpButton = this.primaryItemUpButton;
            this.primaryDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.primaryDataGridView.RowsMoveInserted += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.PrimaryDataGridView_RowsMoveInserted);
            this.primaryDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.PrimaryItemTitleCell_CellValueChanged);
            this.primaryDataGridView.CurrentCellChanged += new System.EventHandler(this.PrimaryDataGridView_CurrentCellChanged);
            // 
            // secondaryDataGridView
            // 
            this.secondaryDataGridView.AllowDrop = true;
            this.secondaryDataGridView.AllowUserToAddRows = false;
            this.secondaryDataGridView.AllowUserToResizeRows = false;
            this.secondaryDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.secondaryDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.secondaryDataGridView.EnabledRowsMoveInsertByDragDrop = true;
            resources.ApplyResources(this.secondaryDataGridView, "secondaryDataGridView");
            this.secondaryDataGridView.MultiSelect = false;
            this.secondaryDataGridView.Name = "secondaryDataGridView";
            this.secondaryDataGridView.NotSelectColumns = new int[0];
            this.secondaryDataGridView.RowHeadersVisible = false;
            this.secondaryDataGridView.RowsDownButton = this.secondaryItemDownButton;
            this.secondaryDataGridView.RowsUpButton = this.secondaryItemUpButton;
            this.secondaryDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.secondaryDataGridView.RowsMoveInserted += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.SecondaryDataGridView_RowsMoveInserted);
            this.secondaryDataGridView.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.SecondaryDataGridView_CellBeginEdit);
            this.secondaryDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.SecondaryItemTitleCell_CellValueChanged);
            this.secondaryDataGridView.CurrentCellChanged += new System.EventHandler(this.SecondaryDataGridView_CurrentCellChanged);
            // 
            // secondaryItemDownButton
            // 
            resources.ApplyResources(this.secondaryItemDownButton, "secondaryItemDownButton");
            this.secondaryItemDownButton.ButtonImageKey = "ArrowDown";
            this.secondaryItemDownButton.FlatStyle = false;
            this.secondaryItemDownButton.Name = "secondaryItemDownButton";
            this.secondaryItemDownButton.ShowImage = true;
            this.secondaryItemDownButton.ShowText = false;
            // 
            // secondaryItemUpButton
            // 
            resources.ApplyResources(this.secondaryItemUpButton, "secondaryItemUpButton");
            this.secondaryItemUpButton.ButtonImageKey = "ArrowUp";
            this.secondaryItemUpButton.FlatStyle = false;
            this.secondaryItemUpButton.Name = "secondaryItemUpButton";
            this.secondaryItemUpButton.ShowImage = true;
            this.secondaryItemUpButton.ShowText = false;
            // 
            // secondaryItemAddButton
            // 
            resources.ApplyResources(this.secondaryItemAddButton, "secondaryItemAddButton");
            this.secondaryItemAddButton.FlatStyle = false;
            this.secondaryItemAddButton.Name = "secondaryItemAddButton";
            this.secondaryItemAddButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.secondaryItemAddButton.ButtonClick += new System.EventHandler(this.SecondaryItemAddButton_ButtonClick);
            // 
            // secondaryItemDeleteButton
            // 
            resources.ApplyResources(this.secondaryItemDeleteButton, "secondaryItemDeleteButton");
            this.secondaryItemDeleteButton.FlatStyle = false;
            this.secondaryItemDeleteButton.Name = "secondaryItemDeleteButton";
            this.secondaryItemDeleteButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.secondaryItemDeleteButton.ButtonClick += new System.EventHandler(this.SecondaryItemDeleteButton_ButtonClick);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // typeNameComboBox
            // 
            resources.ApplyResources(this.typeNameComboBox, "typeNameComboBox");
            this.typeNameComboBox.Name = "typeNameComboBox";
            this.typeNameComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.typeNameComboBox.SelectedIndexChanged += new System.EventHandler(this.TypeNameComboBox_SelectedIndexChanged);
            // 
            // addSettingButton
            // 
            resources.ApplyResources(this.addSettingButton, "addSettingButton");
            this.addSettingButton.FlatStyle = false;
            this.addSettingButton.HelpTopic = null;
            this.addSettingButton.Name = "addSettingButton";
            this.addSettingButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
            this.addSettingButton.DropDownButtonClick += new System.EventHandler(this.AddSettingButton_DropDownButtonClick);
            this.addSettingButton.ButtonClick += new System.EventHandler(this.AddSettingButton_ButtonClick);
            // 
            // settingContextMenuStrip
            // 
            resources.ApplyResources(this.settingContextMenuStrip, "settingContextMenuStrip");
            this.settingContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingChangeNameToolStripMenuItem,
            this.settingCopyToolStripMenuItem,
            this.settingSortToolStripMenuItem,
            this.settingDeleteToolStripMenuItem});
            this.settingContextMenuStrip.Name = "settingContextMenuStrip";
            // 
            // settingChangeNameToolStripMenuItem
            // 
            resources.ApplyResources(this.settingChangeNameToolStripMenuItem, "settingChangeNameToolStripMenuItem");
            this.settingChangeNameToolStripMenuItem.Name = "settingChangeNameToolStripMenuItem";
            this.settingChangeNameToolStripMenuItem.Click += new System.EventHandler(this.SettingChangeNameToolStripMenuItem_Click);
            // 
            // settingCopyToolStripMenuItem
            // 
            resources.ApplyResources(this.settingCopyToolStripMenuItem, "settingCopyToolStripMenuItem");
            this.settingCopyToolStripMenuItem.Name = "settingCopyToolStripMenuItem";
            this.settingCopyToolStripMenuItem.Click += new System.EventHandler(this.SettingCopyToolStripMenuItem_Click);
            // 
            // settingSortToolStripMenuItem
            // 
            resources.ApplyResources(this.settingSortToolStripMenuItem, "settingSortToolStripMenuItem");
            this.settingSortToolStripMenuItem.Name = "settingSortToolStripMenuItem";
            this.settingSortToolStripMenuItem.Click += new System.EventHandler(this.SettingSortToolStripMenuItem_Click);
            // 
            // settingDeleteToolStripMenuItem
            // 
            resources.ApplyResources(this.settingDeleteToolStripMenuItem, "settingDeleteToolStripMenuItem");
            this.settingDeleteToolStripMenuItem.Name = "settingDeleteToolStripMenuItem";
            this.settingDeleteToolStripMenuItem.Click += new System.EventHandler(this.SettingDeleteToolStripMenuItem_Click);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.addSettingButton);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.typeNameComboBox);
            this.Name = "BoardTypeSettingPanel";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.primaryDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.secondaryDataGridView)).EndInit();
            this.settingContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion

		private ValleLia.Forms.Controls.SplitContainer splitContainer;
		private ValleLia.Forms.Controls.FlatButton primaryItemUpButton;
		private ValleLia.Forms.Controls.FlatButton primaryItemAddButton;
		private ValleLia.Forms.Controls.FlatButton primaryItemDeleteButton;
		private ValleLia.Forms.Controls.FlatButton primaryItemDownButton;
		private System.Windows.Forms.Label label3;
		private ValleLia.Forms.Controls.DataGridView primaryDataGridView;
		private ValleLia.Forms.Controls.DataGridView secondaryDataGridView;
		private ValleLia.Forms.Controls.FlatButton secondaryItemUpButton;
		private ValleLia.Forms.Controls.FlatButton secondaryItemAddButton;
		private ValleLia.Forms.Controls.FlatButton secondaryItemDeleteButton;
		private ValleLia.Forms.Controls.FlatButton secondaryItemDownButton;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private ValleLia.Forms.Controls.ValueBox typeNameComboBox;
		private ValleLia.Forms.Controls.SplitFlatButton addSettingButton;
		private System.Windows.Forms.ContextMenuStrip settingContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem settingChangeNameToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem settingCopyToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem settingSortToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem settingDeleteToolStripMenuItem;
	}
}
