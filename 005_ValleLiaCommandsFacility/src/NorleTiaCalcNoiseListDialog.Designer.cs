namespace ValleLia.Commands.Facility
{
    partial class NorleTiaCalcNoiseListDialog
    {
        /// <summary>
        /// 必要なデザイナー変数
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows フォーム デザイナーで生成されたコード

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( NorleTiaCalcNoiseListDialog ) );
            this.soundReceivingPointValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.locationXLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.outdoorUnitsDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.noColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.partsCodeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.modelColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.x1Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.x2Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.x3Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.h1Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.h2Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.h3Column = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.closeButton = new System.Windows.Forms.Button();
            this.locationYLabel = new System.Windows.Forms.Label();
            this.locationZLabel = new System.Windows.Forms.Label();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            ( (System.ComponentModel.ISupportInitialize)( this.outdoorUnitsDataGridView ) ).BeginInit();
            this.SuspendLayout();
            // 
            // soundReceivingPointValueBox
            // 
            resources.ApplyResources( this.soundReceivingPointValueBox, "soundReceivingPointValueBox" );
            this.soundReceivingPointValueBox.Name = "soundReceivingPointValueBox";
            this.soundReceivingPointValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.soundReceivingPointValueBox.SelectedIndexChanged += new System.EventHandler( this.SoundReceivingPointValueBox_SelectedIndexChanged );
            // 
            // locationXLabel
            // 
            resources.ApplyResources( this.locationXLabel, "locationXLabel" );
            this.locationXLabel.Name = "locationXLabel";
            // 
            // label1
            // 
            resources.ApplyResources( this.label1, "label1" );
            this.label1.Name = "label1";
            // 
            // outdoorUnitsDataGridView
            // 
            this.outdoorUnitsDataGridView.AllowUserToAddRows = false;
            this.outdoorUnitsDataGridView.AllowUserToDeleteRows = false;
            this.outdoorUnitsDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources( this.outdoorUnitsDataGridView, "outdoorUnitsDataGridView" );
            this.outdoorUnitsDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.outdoorUnitsDataGridView.Columns.AddRange( new System.Windows.Forms.DataGridViewColumn[] {
            this.noColumn,
            this.partsCodeColumn,
            this.nameColumn,
            this.modelColumn,
            this.x1Column,
            this.x2Column,
            this.x3Column,
            this.h1Column,
            this.h2Column,
            this.h3Column} );
            this.outdoorUnitsDataGridView.MultiSelect = false;
            this.outdoorUnitsDataGridView.Name = "outdoorUnitsDataGridView";
            this.outdoorUnitsDataGridView.ReadOnly = true;
            this.outdoorUnitsDataGridView.RowHeadersVisible = false;
            this.outdoorUnitsDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.outdoorUnitsDataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler( this.OutdoorUnitsDataGridView_CellFormatting );
            // 
            // noColumn
            // 
            this.noColumn.Frozen = true;
            resources.ApplyResources( this.noColumn, "noColumn" );
            this.noColumn.Name = "noColumn";
            this.noColumn.ReadOnly = true;
            this.noColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // partsCodeColumn
            // 
            this.partsCodeColumn.DataPropertyName = "PartsCode";
            this.partsCodeColumn.Frozen = true;
            resources.ApplyResources( this.partsCodeColumn, "partsCodeColumn" );
            this.partsCodeColumn.Name = "partsCodeColumn";
            this.partsCodeColumn.ReadOnly = true;
            this.partsCodeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // nameColumn
            // 
            this.nameColumn.DataPropertyName = "Name";
            this.nameColumn.Frozen = true;
            resources.ApplyResources( this.nameColumn, "nameColumn" );
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.ReadOnly = true;
            this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // modelColumn
            // 
            this.modelColumn.DataPropertyName = "Model";
            this.modelColumn.Frozen = true;
            resources.ApplyResources( this.modelColumn, "modelColumn" );
            this.modelColumn.Name = "modelColumn";
            this.modelColumn.ReadOnly = true;
            this.modelColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // x1Column
            // 
            this.x1Column.DataPropertyName = "X1";
            resources.ApplyResources( this.x1Column, "x1Column" );
            this.x1Column.Name = "x1Column";
            this.x1Column.ReadOnly = true;
            this.x1Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // x2Column
            // 
            this.x2Column.DataPropertyName = "X2";
            resources.ApplyResources( this.x2Column, "x2Column" );
            this.x2Column.Name = "x2Column";
            this.x2Column.ReadOnly = true;
            this.x2Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // x3Column
            // 
            this.x3Column.DataPropertyName = "X3";
            resources.ApplyResources( this.x3Column, "x3Column" );
            this.x3Column.Name = "x3Column";
            this.x3Column.ReadOnly = true;
            this.x3Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // h1Column
            // 
            this.h1Column.DataPropertyName = "H1";
            resources.ApplyResources( this.h1Column, "h1Column" );
            this.h1Column.Name = "h1Column";
            this.h1Column.ReadOnly = true;
            this.h1Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // h2Column
            // 
            this.h2Column.DataPropertyName = "H2";
            resources.ApplyResources( this.h2Column, "h2Column" );
            this.h2Column.Name = "h2Column";
            this.h2Column.ReadOnly = true;
            this.h2Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // h3Column
            // 
            this.h3Column.DataPropertyName = "H3";
            resources.ApplyResources( this.h3Column, "h3Column" );
            this.h3Column.Name = "h3Column";
            this.h3Column.ReadOnly = true;
            this.h3Column.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // closeButton
            // 
            resources.ApplyResources( this.closeButton, "closeButton" );
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Name = "closeButton";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // locationYLabel
            // 
            resources.ApplyResources( this.locationYLabel, "locationYLabel" );
            this.locationYLabel.Name = "locationYLabel";
            // 
            // locationZLabel
            // 
            resources.ApplyResources( this.locationZLabel, "locationZLabel" );
            this.locationZLabel.Name = "locationZLabel";
            // 
            // helpIcon1
            // 
            resources.ApplyResources( this.helpIcon1, "helpIcon1" );
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "NorleTiaCalcNoise";
            // 
            // NorleTiaCalcNoiseListDialog
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.closeButton;
            this.Controls.Add( this.helpIcon1 );
            this.Controls.Add( this.locationZLabel );
            this.Controls.Add( this.locationYLabel );
            this.Controls.Add( this.closeButton );
            this.Controls.Add( this.outdoorUnitsDataGridView );
            this.Controls.Add( this.label1 );
            this.Controls.Add( this.locationXLabel );
            this.Controls.Add( this.soundReceivingPointValueBox );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NorleTiaCalcNoiseListDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ( (System.ComponentModel.ISupportInitialize)( this.outdoorUnitsDataGridView ) ).EndInit();
            this.ResumeLayout( false );
        }

        #endregion

        private ValleLia.Forms.Controls.ValueBox soundReceivingPointValueBox;
        private System.Windows.Forms.Label locationXLabel;
        private System.Windows.Forms.Label label1;
        private ValleLia.Forms.Controls.DataGridView outdoorUnitsDataGridView;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.Label locationYLabel;
        private System.Windows.Forms.Label locationZLabel;
        private System.Windows.Forms.DataGridViewTextBoxColumn noColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn partsCodeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn modelColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn x1Column;
        private System.Windows.Forms.DataGridViewTextBoxColumn x2Column;
        private System.Windows.Forms.DataGridViewTextBoxColumn x3Column;
        private System.Windows.Forms.DataGridViewTextBoxColumn h1Column;
        private System.Windows.Forms.DataGridViewTextBoxColumn h2Column;
        private System.Windows.Forms.DataGridViewTextBoxColumn h3Column;
        private ValleLia.Forms.Controls.HelpIcon helpIcon1;
    }
}
