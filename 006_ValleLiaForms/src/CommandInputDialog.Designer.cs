namespace ValleLia.Forms {
    using System;
    
    
    /// <summary>
    ///A class that represents a dialog box for specifying and executing commands.
    /// </summary>
    public partial class CommandInputDialog : System.Windows.Forms.Form, IMoveFocusByEnterKey {
        
        private ValleLia.Forms.Controls.ComboBoxWithHeadline projectComboBox;
        
        private ValleLia.Forms.Controls.ComboBoxWithHeadline nameComboBox;
        
        private ValleLia.Forms.Controls.ComboBoxWithHeadline modeComboBox;
        
        private System.Windows.Forms.Button cancelButton;
        
        private System.Windows.Forms.Button okButton;
        
        private ValleLia.Forms.Controls.TextBoxWithHeadline argvTextBox;
        
        private ValleLia.Forms.Controls.ComboBoxWithHeadline mainComboBox;
        
        private ValleLia.Forms.Controls.DataGridView commandGridView;
        
        private ValleLia.Forms.Controls.FlatButton addButton;
        
        private ValleLia.Forms.Controls.FlatButton deleteButton;
        
        private ValleLia.Forms.Controls.FlatButton editButton;
        
        private ValleLia.Forms.Controls.TextBoxWithHeadline nameTextBox;
        
        private System.Windows.Forms.DataGridViewTextBoxColumn imageColumn;
        
        private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;

        /// <summary>
        ///A class member variable indicating the container control for the control.
        /// </summary>
        private System.ComponentModel.Container components = null;
        
        public CommandInputDialog() {
            try {
                this.InitializeComponent();
                return;
            }
            catch {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        ///A member function that performs processing to release all resources used by this instance.
        /// </summary>
        private void DisposeComponents() {
            System.ComponentModel.IContainer tmp0 = this.components;
            if ((tmp0 != null)) {
                tmp0.Dispose();
            }
            System.GC.KeepAlive(this);
        }

        /// <summary>
        ///A member function that releases the resources used by this instance.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                try {
                    this.DisposeComponents();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else {
                base.Dispose(false);
            }
        }
        
        /// <summary>
        ///A member function that performs processing to initialize an instance of the <see cref="CommandInputDialog"/> class.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Forms.CommandInputDialog));
            this.projectComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.nameComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.modeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.argvTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.mainComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.commandGridView = new ValleLia.Forms.Controls.DataGridView();
            this.imageColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.addButton = new ValleLia.Forms.Controls.FlatButton();
            this.deleteButton = new ValleLia.Forms.Controls.FlatButton();
            this.editButton = new ValleLia.Forms.Controls.FlatButton();
            this.nameTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            ((System.ComponentModel.ISupportInitialize)(this.commandGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // projectComboBox
            // 
            resources.ApplyResources(this.projectComboBox, "projectComboBox");
            this.projectComboBox.Name = "projectComboBox";
            this.projectComboBox.LostFocus += new System.EventHandler(this.ProjectComboBox_LostFocus);
            // 
            // nameComboBox
            // 
            resources.ApplyResources(this.nameComboBox, "nameComboBox");
            this.nameComboBox.Name = "nameComboBox";
            this.nameComboBox.LostFocus += new System.EventHandler(this.NameComboBox_LostFocus);
            // 
            // modeComboBox
            // 
            resources.ApplyResources(this.modeComboBox, "modeComboBox");
            this.modeComboBox.Name = "modeComboBox";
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
            // argvTextBox
            // 
            resources.ApplyResources(this.argvTextBox, "argvTextBox");
            this.argvTextBox.Name = "argvTextBox";
            // 
            // mainComboBox
            // 
            resources.ApplyResources(this.mainComboBox, "mainComboBox");
            this.mainComboBox.Name = "mainComboBox";
            this.mainComboBox.LostFocus += new System.EventHandler(this.MainComboBox_LostFocus);
            // 
            // commandGridView
            // 
            resources.ApplyResources(this.commandGridView, "commandGridView");
            this.commandGridView.AllowDrop = true;
            this.commandGridView.AllowUserToAddRows = false;
            this.commandGridView.AllowUserToResizeRows = false;
            this.commandGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.commandGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.commandGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.commandGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.imageColumn,
            this.nameColumn});
            this.commandGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.commandGridView.Name = "commandGridView";
            this.commandGridView.NotSelectColumns = null;
            this.commandGridView.RowHeadersVisible = false;
            this.commandGridView.RowsDownButton = null;
            this.commandGridView.RowsUpButton = null;
            this.commandGridView.RowTemplate.Height = 20;
            this.commandGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.commandGridView.SelectionChanged += new System.EventHandler(this.CommandGridView_SelectionChanged);
            // 
            // imageColumn
            // 
            this.imageColumn.FillWeight = 50.76142F;
            resources.ApplyResources(this.imageColumn, "imageColumn");
            this.imageColumn.Name = "imageColumn";
            this.imageColumn.ReadOnly = true;
            this.imageColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // nameColumn
            // 
            this.nameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.nameColumn, "nameColumn");
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.ReadOnly = true;
            this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.ButtonImageKey = "HeightDn";
            this.addButton.FlatStyle = false;
            this.addButton.Name = "addButton";
            this.addButton.ShowImage = true;
            this.addButton.ButtonClick += new System.EventHandler(this.AddButton_ButtonClick);
            // 
            // deleteButton
            // 
            resources.ApplyResources(this.deleteButton, "deleteButton");
            this.deleteButton.ButtonImageKey = "Cmd.Common.Delete";
            this.deleteButton.FlatStyle = false;
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.ShowImage = true;
            this.deleteButton.ButtonClick += new System.EventHandler(this.DeleteButton_ButtonClick);
            // 
            // editButton
            // 
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.ButtonImageKey = "Cmd.Common.Rotate";
            this.editButton.FlatStyle = false;
            this.editButton.Name = "editButton";
            this.editButton.ShowImage = true;
            this.editButton.ButtonClick += new System.EventHandler(this.EditButton_ButtonClick);
            // 
            // nameTextBox
            // 
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.Name = "nameTextBox";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            System.Windows.Forms.Control tmp0 = this.nameTextBox;
            this.Controls.Add(tmp0);
            System.Windows.Forms.Control tmp1 = this.editButton;
            this.Controls.Add(tmp1);
            System.Windows.Forms.Control tmp2 = this.deleteButton;
            this.Controls.Add(tmp2);
            System.Windows.Forms.Control tmp3 = this.addButton;
            this.Controls.Add(tmp3);
            System.Windows.Forms.Control tmp4 = this.commandGridView;
            this.Controls.Add(tmp4);
            System.Windows.Forms.Control tmp5 = this.mainComboBox;
            this.Controls.Add(tmp5);
            System.Windows.Forms.Control tmp6 = this.argvTextBox;
            this.Controls.Add(tmp6);
            System.Windows.Forms.Control tmp7 = this.cancelButton;
            this.Controls.Add(tmp7);
            System.Windows.Forms.Control tmp8 = this.okButton;
            this.Controls.Add(tmp8);
            System.Windows.Forms.Control tmp9 = this.modeComboBox;
            this.Controls.Add(tmp9);
            System.Windows.Forms.Control tmp10 = this.nameComboBox;
            this.Controls.Add(tmp10);
            System.Windows.Forms.Control tmp11 = this.projectComboBox;
            this.Controls.Add(tmp11);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommandInputDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.commandGridView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
