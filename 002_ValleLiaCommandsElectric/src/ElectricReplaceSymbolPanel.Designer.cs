namespace ValleLia.Commands.Electric
{
    public partial class ElectricReplaceSymbolPanel
    {
        private System.Windows.Forms.Label label2;
        private ValleLia.Forms.Controls.SplitContainer splitContainer1;
        private ValleLia.Forms.Controls.DataGridView symbolDataGridView;
        private ValleLia.Forms.Controls.SplitContainer splitContainer2;
        private System.Windows.Forms.PictureBox previewPictureBox;
        private ValleLia.Forms.Controls.FlatButton rotateR1Button;
        private ValleLia.Forms.Controls.FlatButton rotateRButton;
        private ValleLia.Forms.Controls.FlatButton rotateL1Button;
        private ValleLia.Forms.Controls.FlatButton rotateLButton;
        private System.Windows.Forms.DataGridViewImageColumn checkColumn;
        private System.Windows.Forms.DataGridViewImageColumn symbolColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn heightColumn;
        private System.Windows.Forms.DataGridViewImageColumn basePositionColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn countColumn;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private ValleLia.Forms.Controls.CheckedListBox subscriptCheckedListBox;
        private System.ComponentModel.Container components;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElectricReplaceSymbolPanel));
            this.splitContainer1 = new ValleLia.Forms.Controls.SplitContainer();
            this.symbolDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.checkColumn = new System.Windows.Forms.DataGridViewImageColumn();
            this.symbolColumn = new System.Windows.Forms.DataGridViewImageColumn();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.heightColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.basePositionColumn = new System.Windows.Forms.DataGridViewImageColumn();
            this.countColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.splitContainer2 = new ValleLia.Forms.Controls.SplitContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.previewPictureBox = new System.Windows.Forms.PictureBox();
            this.rotateR1Button = new ValleLia.Forms.Controls.FlatButton();
            this.rotateLButton = new ValleLia.Forms.Controls.FlatButton();
            this.rotateRButton = new ValleLia.Forms.Controls.FlatButton();
            this.rotateL1Button = new ValleLia.Forms.Controls.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.subscriptCheckedListBox = new ValleLia.Forms.Controls.CheckedListBox();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.symbolDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.previewPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            this.splitContainer1.Panel1.Controls.Add(this.symbolDataGridView);
            // 
            // splitContainer1.Panel2
            // 
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            // 
            // symbolDataGridView
            // 
            resources.ApplyResources(this.symbolDataGridView, "symbolDataGridView");
            this.symbolDataGridView.AllowDrop = true;
            this.symbolDataGridView.AllowUserToAddRows = false;
            this.symbolDataGridView.AllowUserToDeleteRows = false;
            this.symbolDataGridView.AllowUserToResizeRows = false;
            this.symbolDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.symbolDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                this.checkColumn,
                this.symbolColumn,
                this.nameColumn,
                this.heightColumn,
                this.basePositionColumn,
                this.countColumn});
            this.symbolDataGridView.Name = "symbolDataGridView";
            this.symbolDataGridView.NotSelectColumns = new int[] { 0 };
            this.symbolDataGridView.RowHeadersVisible = false;
            this.symbolDataGridView.RowHeightTemplate = 30;
            this.symbolDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.symbolDataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.SymbolDataGridView_NotSelectColumnCellClick);
            this.symbolDataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.SymbolDataGridView_CellContentClick);
            this.symbolDataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.SymbolDataGridView_CellEndEdit);
            this.symbolDataGridView.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.SymbolDataGridView_CellEnter);
            this.symbolDataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.SymbolDataGridView_CellPainting);
            this.symbolDataGridView.SelectionChanged += new System.EventHandler(this.SymbolDataGridView_SelectionChanged);
            this.symbolDataGridView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SymbolDataGridView_MouseDown);
            // 
            // checkColumn
            // 
            this.checkColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.checkColumn, "checkColumn");
            this.checkColumn.Name = "checkColumn";
            this.checkColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // symbolColumn
            // 
            this.symbolColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.symbolColumn, "symbolColumn");
            this.symbolColumn.Name = "symbolColumn";
            this.symbolColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // nameColumn
            // 
            this.nameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.nameColumn, "nameColumn");
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // heightColumn
            // 
            resources.ApplyResources(this.heightColumn, "heightColumn");
            this.heightColumn.Name = "heightColumn";
            this.heightColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.heightColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // basePositionColumn
            // 
            resources.ApplyResources(this.basePositionColumn, "basePositionColumn");
            this.basePositionColumn.Name = "basePositionColumn";
            this.basePositionColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // countColumn
            // 
            resources.ApplyResources(this.countColumn, "countColumn");
            this.countColumn.Name = "countColumn";
            this.countColumn.ReadOnly = true;
            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            resources.ApplyResources(this.splitContainer2.Panel1, "splitContainer2.Panel1");
            this.splitContainer2.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer2.Panel1.Controls.Add(this.panel1);
            // 
            // splitContainer2.Panel2
            // 
            resources.ApplyResources(this.splitContainer2.Panel2, "splitContainer2.Panel2");
            this.splitContainer2.Panel2.Controls.Add(this.label1);
            this.splitContainer2.Panel2.Controls.Add(this.subscriptCheckedListBox);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.previewPictureBox);
            this.panel1.Controls.Add(this.rotateR1Button);
            this.panel1.Controls.Add(this.rotateLButton);
            this.panel1.Controls.Add(this.rotateRButton);
            this.panel1.Controls.Add(this.rotateL1Button);
            this.panel1.Name = "panel1";
            // 
            // previewPictureBox
            // 
            resources.ApplyResources(this.previewPictureBox, "previewPictureBox");
            this.previewPictureBox.BackColor = System.Drawing.Color.White;
            this.previewPictureBox.Name = "previewPictureBox";
            this.previewPictureBox.TabStop = false;
            this.previewPictureBox.Layout += new System.Windows.Forms.LayoutEventHandler(this.FramePictureBox_Layout);
            // 
            // rotateR1Button
            // 
            resources.ApplyResources(this.rotateR1Button, "rotateR1Button");
            this.rotateR1Button.BackColor = System.Drawing.SystemColors.Control;
            this.rotateR1Button.FlatStyle = false;
            this.rotateR1Button.Name = "rotateR1Button";
            this.rotateR1Button.ShowImage = true;
            this.rotateR1Button.ShowText = false;
            this.rotateR1Button.ButtonClick += new System.EventHandler(this.RotateRButton_ButtonClick);
            // 
            // rotateLButton
            // 
            resources.ApplyResources(this.rotateLButton, "rotateLButton");
            this.rotateLButton.BackColor = System.Drawing.SystemColors.Control;
            this.rotateLButton.FlatStyle = false;
            this.rotateLButton.Name = "rotateLButton";
            this.rotateLButton.ShowImage = true;
            this.rotateLButton.ShowText = false;
            this.rotateLButton.ButtonClick += new System.EventHandler(this.RotateLButton_ButtonClick);
            // 
            // rotateRButton
            // 
            resources.ApplyResources(this.rotateRButton, "rotateRButton");
            this.rotateRButton.BackColor = System.Drawing.SystemColors.Control;
            this.rotateRButton.FlatStyle = false;
            this.rotateRButton.Name = "rotateRButton";
            this.rotateRButton.ShowImage = true;
            this.rotateRButton.ShowText = false;
            this.rotateRButton.ButtonClick += new System.EventHandler(this.RotateRButton_ButtonClick);
            // 
            // rotateL1Button
            // 
            resources.ApplyResources(this.rotateL1Button, "rotateL1Button");
            this.rotateL1Button.BackColor = System.Drawing.SystemColors.Control;
            this.rotateL1Button.FlatStyle = false;
            this.rotateL1Button.Name = "rotateL1Button";
            this.rotateL1Button.ShowImage = true;
            this.rotateL1Button.ShowText = false;
            this.rotateL1Button.ButtonClick += new System.EventHandler(this.RotateLButton_ButtonClick);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // subscriptCheckedListBox
            // 
            resources.ApplyResources(this.subscriptCheckedListBox, "subscriptCheckedListBox");
            this.subscriptCheckedListBox.MultiSelectMode = false;
            this.subscriptCheckedListBox.Name = "subscriptCheckedListBox";
            this.subscriptCheckedListBox.CheckBoxClick += new System.EventHandler(this.SubscriptCheckedListBox_CheckBoxClick);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // ElectricReplaceSymbolPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.splitContainer1);
            this.Name = "ElectricReplaceSymbolPanel";
            this.Load += new System.EventHandler(this.ElectricReplaceSymbolPanel_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.symbolDataGridView)).EndInit();
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.previewPictureBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
