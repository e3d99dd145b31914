namespace ValleLia.Drawing
{
    partial class SmokeExhaustAreaGroupOrderDialog
    {
        private System.ComponentModel.Container components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmokeExhaustAreaGroupOrderDialog));
            this.groupDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.itemDownButton = new ValleLia.Forms.Controls.FlatButton();
            this.itemUpButton = new ValleLia.Forms.Controls.FlatButton();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.groupNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fanCodeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.groupDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // groupDataGridView
            // 
            this.groupDataGridView.AllowDrop = true;
            this.groupDataGridView.AllowUserToAddRows = false;
            this.groupDataGridView.AllowUserToDeleteRows = false;
            this.groupDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.groupDataGridView, "groupDataGridView");
            this.groupDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.groupDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.groupNameColumn,
            this.fanCodeColumn});
            this.groupDataGridView.DisplayDisabled = false;
            this.groupDataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.groupDataGridView.Name = "groupDataGridView";
            this.groupDataGridView.NotSelectColumns = new int[0];
            this.groupDataGridView.RowHeadersVisible = false;
            this.groupDataGridView.RowsDownButton = this.itemDownButton;
            this.groupDataGridView.RowsUpButton = this.itemUpButton;
            this.groupDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            // 
            // itemDownButton
            // 
            resources.ApplyResources(this.itemDownButton, "itemDownButton");
            this.itemDownButton.ButtonImageKey = "ArrowDown";
            this.itemDownButton.FlatStyle = false;
            this.itemDownButton.Name = "itemDownButton";
            this.itemDownButton.ShowImage = true;
            this.itemDownButton.ShowText = false;
            // 
            // itemUpButton
            // 
            resources.ApplyResources(this.itemUpButton, "itemUpButton");
            this.itemUpButton.ButtonImageKey = "ArrowUp";
            this.itemUpButton.FlatStyle = false;
            this.itemUpButton.Name = "itemUpButton";
            this.itemUpButton.ShowImage = true;
            this.itemUpButton.ShowText = false;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // groupNameColumn
            // 
            this.groupNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.groupNameColumn, "groupNameColumn");
            this.groupNameColumn.Name = "groupNameColumn";
            // 
            // fanCodeColumn
            // 
            resources.ApplyResources(this.fanCodeColumn, "fanCodeColumn");
            this.fanCodeColumn.Name = "fanCodeColumn";
            // 
            // SmokeExhaustAreaGroupOrderDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.itemUpButton);
            this.Controls.Add(this.itemDownButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.groupDataGridView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SmokeExhaustAreaGroupOrderDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.groupDataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        private ValleLia.Forms.Controls.DataGridView groupDataGridView;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private ValleLia.Forms.Controls.FlatButton itemUpButton;
        private ValleLia.Forms.Controls.FlatButton itemDownButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn groupNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn fanCodeColumn;
    }
}
