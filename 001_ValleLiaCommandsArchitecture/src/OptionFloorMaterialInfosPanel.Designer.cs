namespace ValleLia.Commands.Architecture
{
    partial class OptionFloorMaterialInfosPanel
    {
        /// <summary> 
        /// 必要なデザイナー変数です。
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
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary> 
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionFloorMaterialInfosPanel));
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.floorMaterialNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fireProtectStructureColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.editButton = new System.Windows.Forms.Button();
            this.upButton = new ValleLia.Forms.Controls.FlatButton();
            this.addButton = new System.Windows.Forms.Button();
            this.downButton = new ValleLia.Forms.Controls.FlatButton();
            this.delButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.floorMaterialNameColumn,
            this.fireProtectStructureColumn});
            this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowsDownButton = this.downButton;
            this.dataGridView.RowsUpButton = this.upButton;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellDoubleClick);
            this.dataGridView.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
            // 
            // floorMaterialNameColumn
            // 
            this.floorMaterialNameColumn.AutoSizeMode =System.Windows.Forms. DataGridViewAutoSizeColumnMode.Fill;
            this.floorMaterialNameColumn.FillWeight = 50.76142F;
            resources.ApplyResources(this.floorMaterialNameColumn, "floorMaterialNameColumn");
            this.floorMaterialNameColumn.Name = "floorMaterialNameColumn";
            this.floorMaterialNameColumn.ReadOnly = true;
            this.floorMaterialNameColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.floorMaterialNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // fireProtectStructureColumn
            // 
            this.fireProtectStructureColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.fireProtectStructureColumn, "fireProtectStructureColumn");
            this.fireProtectStructureColumn.Name = "fireProtectStructureColumn";
            this.fireProtectStructureColumn.ReadOnly = true;
            this.fireProtectStructureColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // editButton
            // 
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.Name = "editButton";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new System.EventHandler(this.EditButton_Click);
            // 
            // upButton
            // 
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            this.upButton.ShowText = false;
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // downButton
            // 
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.ButtonImageKey = "ArrowDown";
            this.downButton.FlatStyle = false;
            this.downButton.Name = "downButton";
            this.downButton.ShowImage = true;
            this.downButton.ShowText = false;
            // 
            // delButton
            // 
            resources.ApplyResources(this.delButton, "delButton");
            this.delButton.Name = "delButton";
            this.delButton.UseVisualStyleBackColor = true;
            this.delButton.Click += new System.EventHandler(this.DelButton_Click);
            // 
            // OptionFloorMaterialInfosPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.delButton);
            this.Name = "OptionFloorMaterialInfosPanel";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private System.Windows.Forms.Button editButton;
        private ValleLia.Forms.Controls.FlatButton upButton;
        private System.Windows.Forms.Button addButton;
        private ValleLia.Forms.Controls.FlatButton downButton;
        private System.Windows.Forms.Button delButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn floorMaterialNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn fireProtectStructureColumn;
    }
}
