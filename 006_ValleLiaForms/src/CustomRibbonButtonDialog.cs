/*
 * Builds the dialog's controls and wires them to the handlers in the other part of this class.
 * Resources supply text and layout, while the code sets the starting choices: small size,
 * next-line position and icon plus text. The grid's three columns hold the icon, the name and the
 * CommandInfo object itself. Disposal releases the component container.
 */
namespace ValleLia.Forms
{
	partial class CustomRibbonButtonDialog
	{
		//! <summary>
		//! Required designer variable.
		//! </summary>
		private global::System.ComponentModel.Container components = null;
		
		//! <summary>
		//! Clean up any resources being used.
		//! </summary>
		protected override void Dispose( bool disposing )
		{
			// Only explicit disposal touches the container, and the finally makes base disposal
			// run even if releasing the container throws.
			if ( disposing )
			{
				try { Dispose_Context(); }
				finally { base.Dispose(true); }
			}
			else base.Dispose(false);
		}
		private void Dispose_Context()
		{
			global::System.ComponentModel.Container container = this.components;
			if (container != null) container.Dispose();
			// Keeps the form reachable until the container has been disposed.
			global::System.GC.KeepAlive(this);
		}

		//! <summary>
		//! This method is required for Windows Forms designer support.
		//! Do not change the method contents inside the source code editor. The Forms designer might
		//! not be able to load this method if it was changed manually.
		//! </summary>
		private void InitializeComponent() {
			global::System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomRibbonButtonDialog));
			this.sizeLabel = new System.Windows.Forms.Label();
			this.smallRadioButton = new System.Windows.Forms.RadioButton();
			this.mediumRadioButton = new System.Windows.Forms.RadioButton();
			this.largeRadioButton = new System.Windows.Forms.RadioButton();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.commandDataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.columnIcon = new System.Windows.Forms.DataGridViewImageColumn();
			this.columnCommand = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.columnCommandInfo = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.commandCategoryValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.commandPictureBox = new System.Windows.Forms.PictureBox();
			this.commandLabel = new System.Windows.Forms.Label();
			this.textValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.buttonGroupBox = new System.Windows.Forms.GroupBox();
			this.positionPanel = new System.Windows.Forms.Panel();
			this.samelineRadioButton = new System.Windows.Forms.RadioButton();
			this.firstlineRadioButton = new System.Windows.Forms.RadioButton();
			this.nextlineRadioButton = new System.Windows.Forms.RadioButton();
			this.sizePanel = new System.Windows.Forms.Panel();
			this.iconPanel = new System.Windows.Forms.Panel();
			this.iconRadioButton = new System.Windows.Forms.RadioButton();
			this.textRadioButton = new System.Windows.Forms.RadioButton();
			this.bothRadioButton = new System.Windows.Forms.RadioButton();
			this.iconLabel = new System.Windows.Forms.Label();
			this.positionLabel = new System.Windows.Forms.Label();
			this.commandGroupBox = new System.Windows.Forms.GroupBox();
			this.searchButton = new global::ValleLia.Forms.Controls.FlatButton();
			((global::System.ComponentModel.ISupportInitialize)(this.commandDataGridView)).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)(this.commandPictureBox)).BeginInit();
			this.buttonGroupBox.SuspendLayout();
			this.positionPanel.SuspendLayout();
			this.sizePanel.SuspendLayout();
			this.iconPanel.SuspendLayout();
			this.commandGroupBox.SuspendLayout();
			this.SuspendLayout();
			// sizeLabel
			resources.ApplyResources(this.sizeLabel, "sizeLabel");
			this.sizeLabel.Name = "sizeLabel";
			// smallRadioButton
			this.smallRadioButton.Checked = true;
			resources.ApplyResources(this.smallRadioButton, "smallRadioButton");
			this.smallRadioButton.Name = "smallRadioButton";
			this.smallRadioButton.TabStop = true;
			this.smallRadioButton.UseVisualStyleBackColor = true;
			// mediumRadioButton
			resources.ApplyResources(this.mediumRadioButton, "mediumRadioButton");
			this.mediumRadioButton.Name = "mediumRadioButton";
			this.mediumRadioButton.UseVisualStyleBackColor = true;
			// largeRadioButton
			resources.ApplyResources(this.largeRadioButton, "largeRadioButton");
			this.largeRadioButton.Name = "largeRadioButton";
			this.largeRadioButton.UseVisualStyleBackColor = true;
			// buttonCancel
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// buttonOK
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// commandDataGridView
			this.commandDataGridView.AllowUserToAddRows = false;
			this.commandDataGridView.AllowUserToDeleteRows = false;
			this.commandDataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.commandDataGridView, "commandDataGridView");
			this.commandDataGridView.BackgroundColor = global::System.Drawing.SystemColors.Window;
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
			this.commandDataGridView.SelectionChanged += new global::System.EventHandler(this.CommandDataGridView_SelectionChanged);
			// columnIcon
			resources.ApplyResources(this.columnIcon, "columnIcon");
			this.columnIcon.Name = "columnIcon";
			this.columnIcon.ReadOnly = true;
			// columnCommand
			this.columnCommand.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.columnCommand, "columnCommand");
			this.columnCommand.Name = "columnCommand";
			this.columnCommand.ReadOnly = true;
			// columnCommandInfo
			resources.ApplyResources(this.columnCommandInfo, "columnCommandInfo");
			this.columnCommandInfo.Name = "columnCommandInfo";
			this.columnCommandInfo.ReadOnly = true;
			// commandCategoryValueBox
			resources.ApplyResources(this.commandCategoryValueBox, "commandCategoryValueBox");
			this.commandCategoryValueBox.Name = "commandCategoryValueBox";
			this.commandCategoryValueBox.Style = global::ValleLia.Forms.Controls.ValueBoxStyle.ReadOnly;
			this.commandCategoryValueBox.SelectedIndexChanged += new System.EventHandler(this.CommandCategoryValueBox_SelectedIndexChanged);
			// commandPictureBox
			resources.ApplyResources(this.commandPictureBox, "commandPictureBox");
			this.commandPictureBox.Name = "commandPictureBox";
			this.commandPictureBox.TabStop = false;
			// commandLabel
			resources.ApplyResources(this.commandLabel, "commandLabel");
			this.commandLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.commandLabel.Name = "commandLabel";
			// textValueBox
			resources.ApplyResources(this.textValueBox, "textValueBox");
			this.textValueBox.Name = "textValueBox";
			// buttonGroupBox
			resources.ApplyResources(this.buttonGroupBox, "buttonGroupBox");
			this.buttonGroupBox.Controls.Add(this.positionPanel);
			this.buttonGroupBox.Controls.Add(this.sizePanel);
			this.buttonGroupBox.Controls.Add(this.iconPanel);
			this.buttonGroupBox.Controls.Add(this.iconLabel);
			this.buttonGroupBox.Controls.Add(this.positionLabel);
			this.buttonGroupBox.Controls.Add(this.sizeLabel);
			this.buttonGroupBox.Controls.Add(this.textValueBox);
			this.buttonGroupBox.Name = "buttonGroupBox";
			this.buttonGroupBox.TabStop = false;
			// positionPanel
			this.positionPanel.Controls.Add(this.samelineRadioButton);
			this.positionPanel.Controls.Add(this.firstlineRadioButton);
			this.positionPanel.Controls.Add(this.nextlineRadioButton);
			resources.ApplyResources(this.positionPanel, "positionPanel");
			this.positionPanel.Name = "positionPanel";
			// samelineRadioButton
			resources.ApplyResources(this.samelineRadioButton, "samelineRadioButton");
			this.samelineRadioButton.Name = "samelineRadioButton";
			this.samelineRadioButton.UseVisualStyleBackColor = true;
			// firstlineRadioButton
			resources.ApplyResources(this.firstlineRadioButton, "firstlineRadioButton");
			this.firstlineRadioButton.Name = "firstlineRadioButton";
			this.firstlineRadioButton.UseVisualStyleBackColor = true;
			// nextlineRadioButton
			this.nextlineRadioButton.Checked = true;
			resources.ApplyResources(this.nextlineRadioButton, "nextlineRadioButton");
			this.nextlineRadioButton.Name = "nextlineRadioButton";
			this.nextlineRadioButton.TabStop = true;
			this.nextlineRadioButton.UseVisualStyleBackColor = true;
			// sizePanel
			this.sizePanel.Controls.Add(this.smallRadioButton);
			this.sizePanel.Controls.Add(this.largeRadioButton);
			this.sizePanel.Controls.Add(this.mediumRadioButton);
			resources.ApplyResources(this.sizePanel, "sizePanel");
			this.sizePanel.Name = "sizePanel";
			// iconPanel
			this.iconPanel.Controls.Add(this.iconRadioButton);
			this.iconPanel.Controls.Add(this.textRadioButton);
			this.iconPanel.Controls.Add(this.bothRadioButton);
			resources.ApplyResources(this.iconPanel, "iconPanel");
			this.iconPanel.Name = "iconPanel";
			// iconRadioButton
			resources.ApplyResources(this.iconRadioButton, "iconRadioButton");
			this.iconRadioButton.Name = "iconRadioButton";
			this.iconRadioButton.UseVisualStyleBackColor = true;
			this.iconRadioButton.CheckedChanged += new global::System.EventHandler(this.RadioButton_CheckedChanged);
			// textRadioButton
			resources.ApplyResources(this.textRadioButton, "textRadioButton");
			this.textRadioButton.Name = "textRadioButton";
			this.textRadioButton.UseVisualStyleBackColor = true;
			this.textRadioButton.CheckedChanged += new global::System.EventHandler(this.RadioButton_CheckedChanged);
			// bothRadioButton
			this.bothRadioButton.Checked = true;
			resources.ApplyResources(this.bothRadioButton, "bothRadioButton");
			this.bothRadioButton.Name = "bothRadioButton";
			this.bothRadioButton.TabStop = true;
			this.bothRadioButton.UseVisualStyleBackColor = true;
			this.bothRadioButton.CheckedChanged += new global::System.EventHandler(this.RadioButton_CheckedChanged);
			// iconLabel
			resources.ApplyResources(this.iconLabel, "iconLabel");
			this.iconLabel.Name = "iconLabel";
			// positionLabel
			resources.ApplyResources(this.positionLabel, "positionLabel");
			this.positionLabel.Name = "positionLabel";
			// commandGroupBox
			resources.ApplyResources(this.commandGroupBox, "commandGroupBox");
			this.commandGroupBox.Controls.Add(this.searchButton);
			this.commandGroupBox.Controls.Add(this.commandCategoryValueBox);
			this.commandGroupBox.Controls.Add(this.commandDataGridView);
			this.commandGroupBox.Controls.Add(this.commandPictureBox);
			this.commandGroupBox.Controls.Add(this.commandLabel);
			this.commandGroupBox.Name = "commandGroupBox";
			this.commandGroupBox.TabStop = false;
			// searchButton
			resources.ApplyResources(this.searchButton, "searchButton");
			this.searchButton.FlatStyle = false;
			this.searchButton.Name = "searchButton";
			this.searchButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.searchButton.TextVerticalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.searchButton.ButtonClick += new global::System.EventHandler(this.SearchButton_ButtonClick);
			// this
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonGroupBox);
			this.Controls.Add(this.commandGroupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomRibbonButtonDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((global::System.ComponentModel.ISupportInitialize)(this.commandDataGridView)).EndInit();
			((global::System.ComponentModel.ISupportInitialize)(this.commandPictureBox)).EndInit();
			this.buttonGroupBox.ResumeLayout(false);
			this.positionPanel.ResumeLayout(false);
			this.sizePanel.ResumeLayout(false);
			this.iconPanel.ResumeLayout(false);
			this.commandGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		// UI elements
		private global::System.Windows.Forms.Label sizeLabel;
		/// <summary>
		/// Checked at start, and GetValue maps any size other than Large or Medium to Small.
		/// </summary>
		private global::System.Windows.Forms.RadioButton smallRadioButton;
		private global::System.Windows.Forms.RadioButton mediumRadioButton;
		private global::System.Windows.Forms.RadioButton largeRadioButton;
		private global::System.Windows.Forms.Button buttonCancel;
		private global::System.Windows.Forms.Button buttonOK;
		private global::ValleLia.Forms.Controls.DataGridView commandDataGridView;
		private global::System.Windows.Forms.DataGridViewImageColumn columnIcon;
		private global::System.Windows.Forms.DataGridViewTextBoxColumn columnCommand;
		/// <summary>
		/// Holds the CommandInfo object, which other code reads both as cell index 2 and by the
		/// name columnCommandInfo, so the column's order and name must stay as they are.
		/// </summary>
		private global::System.Windows.Forms.DataGridViewTextBoxColumn columnCommandInfo;
		private global::ValleLia.Forms.Controls.ValueBox commandCategoryValueBox;
		private global::System.Windows.Forms.PictureBox commandPictureBox;
		private global::System.Windows.Forms.Label commandLabel;
		private global::ValleLia.Forms.Controls.ValueBox textValueBox;
		private global::System.Windows.Forms.GroupBox buttonGroupBox;
		private global::System.Windows.Forms.Label iconLabel;
		private global::System.Windows.Forms.RadioButton bothRadioButton;
		private global::System.Windows.Forms.RadioButton textRadioButton;
		private global::System.Windows.Forms.RadioButton iconRadioButton;
		private global::System.Windows.Forms.GroupBox commandGroupBox;
		private global::System.Windows.Forms.Label positionLabel;
		private global::System.Windows.Forms.Panel positionPanel;
		private global::System.Windows.Forms.RadioButton samelineRadioButton;
		private global::System.Windows.Forms.RadioButton firstlineRadioButton;
		/// <summary>
		/// Checked at start, and GetValue maps any position other than SameLine or FirstLine to
		/// NextLine.
		/// </summary>
		private global::System.Windows.Forms.RadioButton nextlineRadioButton;
		private global::System.Windows.Forms.Panel sizePanel;
		private global::System.Windows.Forms.Panel iconPanel;
		private global::ValleLia.Forms.Controls.FlatButton searchButton;
	}
}
