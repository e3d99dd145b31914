namespace ValleLia.Drawing
{
	public partial class MarkerAddDlg : global::System.Windows.Forms.Form, ValleLia.Forms.IMoveFocusByEnterKey, ValleLia.Tools.IHelpTopic
	{
		// フォームがコンポーネントの一覧をクリーンアップするために dispose をオーバーライドします。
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

		// Windows フォーム デザイナで必要です。
		private global::System.ComponentModel.Container components = null;
		// メモ: 以下のプロシージャは Windows フォーム デザイナで必要です。
		// Windows フォーム デザイナを使用して変更できます。  
		// コード エディタを使用して変更しないでください。
		[global::System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarkerAddDlg));
			this.okButton = new System.Windows.Forms.Button();
			this.titleValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.shapeCloudButton = new ValleLia.Forms.Controls.FlatButton();
			this.shapeTextButton = new ValleLia.Forms.Controls.FlatButton();
			this.shapePinButton = new ValleLia.Forms.Controls.FlatButton();
			this.shapeArrowButton = new ValleLia.Forms.Controls.FlatButton();
			this.titleDropDownButton = new ValleLia.Forms.Controls.FlatButton();
			this.typeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.typeDropDownButton = new ValleLia.Forms.Controls.FlatButton();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.contentPage = new System.Windows.Forms.TabPage();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.conditionPictureBox = new System.Windows.Forms.PictureBox();
			this.label4 = new System.Windows.Forms.Label();
			this.commentEditPpanel = new System.Windows.Forms.Panel();
			this.label3 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.commentTextBox = new System.Windows.Forms.RichTextBox();
			this.okRadioButton = new System.Windows.Forms.RadioButton();
			this.ngRadioButton = new System.Windows.Forms.RadioButton();
			this.dateTimeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.confirmRadioButton = new System.Windows.Forms.RadioButton();
			this.authorValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.notSetRadioButton = new System.Windows.Forms.RadioButton();
			this.commentListDataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.deleteButton = new System.Windows.Forms.Button();
			this.addButton = new System.Windows.Forms.Button();
			this.contentLabel = new System.Windows.Forms.Label();
			this.contentTextBox = new System.Windows.Forms.RichTextBox();
			this.targetPage = new System.Windows.Forms.TabPage();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.markerGUIDLabel = new System.Windows.Forms.Label();
			this.markerIDLabel = new System.Windows.Forms.Label();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.layoutNameListComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.cgSceneListComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.targetEntityDeleteButton = new System.Windows.Forms.Button();
			this.targetEntityAddButton = new System.Windows.Forms.Button();
			this.targetEntityListBox = new System.Windows.Forms.ListBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.pinPositionListBox = new System.Windows.Forms.ListBox();
			this.pinDeleteButton = new System.Windows.Forms.Button();
			this.pinEditButton = new System.Windows.Forms.Button();
			this.pinAddButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.tabControl.SuspendLayout();
			this.contentPage.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.conditionPictureBox)).BeginInit();
			this.commentEditPpanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.commentListDataGridView)).BeginInit();
			this.targetPage.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			//
			//okButton
			//
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.OkButton_Click);
			//
			//titleValueBox
			//
			resources.ApplyResources(this.titleValueBox, "titleValueBox");
			this.titleValueBox.Name = "titleValueBox";
			//
			//shapeCloudButton
			//
			this.shapeCloudButton.ButtonImageKey = "Cmd.General.CloudMarkCreate";
			resources.ApplyResources(this.shapeCloudButton, "shapeCloudButton");
			this.shapeCloudButton.FlatStyle = false;
			this.shapeCloudButton.LargeImage = true;
			this.shapeCloudButton.Name = "shapeCloudButton";
			this.shapeCloudButton.ShowImage = true;
			this.shapeCloudButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.shapeCloudButton.Vertical = true;
			this.shapeCloudButton.ButtonClick += new System.EventHandler(this.ShapeCloudButton_ButtonClick);
			//
			//shapeTextButton
			//
			this.shapeTextButton.ButtonImageKey = "Cmd.General.TextCreate.Text";
			resources.ApplyResources(this.shapeTextButton, "shapeTextButton");
			this.shapeTextButton.FlatStyle = false;
			this.shapeTextButton.LargeImage = true;
			this.shapeTextButton.Name = "shapeTextButton";
			this.shapeTextButton.ShowImage = true;
			this.shapeTextButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.shapeTextButton.Vertical = true;
			this.shapeTextButton.ButtonClick += new System.EventHandler(this.ShapeTextButton_ButtonClick);
			//
			//shapePinButton
			//
			this.shapePinButton.ButtonImageKey = "Cmd.General.PinCreate";
			resources.ApplyResources(this.shapePinButton, "shapePinButton");
			this.shapePinButton.FlatStyle = false;
			this.shapePinButton.LargeImage = true;
			this.shapePinButton.Name = "shapePinButton";
			this.shapePinButton.ShowImage = true;
			this.shapePinButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.shapePinButton.Vertical = true;
			this.shapePinButton.ButtonClick += new System.EventHandler(this.ShapePinButton_ButtonClick);
			//
			//shapeArrowButton
			//
			this.shapeArrowButton.ButtonImageKey = "Cmd.General.LineArrowedCreate";
			resources.ApplyResources(this.shapeArrowButton, "shapeArrowButton");
			this.shapeArrowButton.FlatStyle = false;
			this.shapeArrowButton.LargeImage = true;
			this.shapeArrowButton.Name = "shapeArrowButton";
			this.shapeArrowButton.ShowImage = true;
			this.shapeArrowButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.shapeArrowButton.Vertical = true;
			this.shapeArrowButton.ButtonClick += new System.EventHandler(this.ShapeArrowButton_ButtonClick);
			//
			//titleDropDownButton
			//
			resources.ApplyResources(this.titleDropDownButton, "titleDropDownButton");
			this.titleDropDownButton.DropDownButton = true;
			this.titleDropDownButton.FlatStyle = false;
			this.titleDropDownButton.Name = "titleDropDownButton";
			this.titleDropDownButton.ShowText = false;
			this.titleDropDownButton.ButtonClick += new System.EventHandler(this.TitleDropDownButton_ButtonClick);
			//
			//typeValueBox
			//
			resources.ApplyResources(this.typeValueBox, "typeValueBox");
			this.typeValueBox.Name = "typeValueBox";
			//
			//typeDropDownButton
			//
			resources.ApplyResources(this.typeDropDownButton, "typeDropDownButton");
			this.typeDropDownButton.DropDownButton = true;
			this.typeDropDownButton.FlatStyle = false;
			this.typeDropDownButton.Name = "typeDropDownButton";
			this.typeDropDownButton.ShowText = false;
			this.typeDropDownButton.ButtonClick += new System.EventHandler(this.TypeDropDownButton_ButtonClick);
			//
			//tabControl
			//
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.Controls.Add(this.contentPage);
			this.tabControl.Controls.Add(this.targetPage);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			//
			//contentPage
			//
			this.contentPage.Controls.Add(this.groupBox1);
			this.contentPage.Controls.Add(this.contentLabel);
			this.contentPage.Controls.Add(this.contentTextBox);
			this.contentPage.Controls.Add(this.typeValueBox);
			this.contentPage.Controls.Add(this.titleDropDownButton);
			this.contentPage.Controls.Add(this.typeDropDownButton);
			this.contentPage.Controls.Add(this.titleValueBox);
			resources.ApplyResources(this.contentPage, "contentPage");
			this.contentPage.Name = "contentPage";
			this.contentPage.UseVisualStyleBackColor = true;
			//
			//groupBox1
			//
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.conditionPictureBox);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.commentEditPpanel);
			this.groupBox1.Controls.Add(this.commentListDataGridView);
			this.groupBox1.Controls.Add(this.deleteButton);
			this.groupBox1.Controls.Add(this.addButton);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			//
			//conditionPictureBox
			//
			resources.ApplyResources(this.conditionPictureBox, "conditionPictureBox");
			this.conditionPictureBox.Name = "conditionPictureBox";
			this.conditionPictureBox.TabStop = false;
			//
			//label4
			//
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			//
			//commentEditPpanel
			//
			this.commentEditPpanel.Controls.Add(this.label3);
			this.commentEditPpanel.Controls.Add(this.label5);
			this.commentEditPpanel.Controls.Add(this.commentTextBox);
			this.commentEditPpanel.Controls.Add(this.okRadioButton);
			this.commentEditPpanel.Controls.Add(this.ngRadioButton);
			this.commentEditPpanel.Controls.Add(this.dateTimeValueBox);
			this.commentEditPpanel.Controls.Add(this.confirmRadioButton);
			this.commentEditPpanel.Controls.Add(this.authorValueBox);
			this.commentEditPpanel.Controls.Add(this.notSetRadioButton);
			resources.ApplyResources(this.commentEditPpanel, "commentEditPpanel");
			this.commentEditPpanel.Name = "commentEditPpanel";
			//
			//label3
			//
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			//
			//label5
			//
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			//
			//commentTextBox
			//
			this.commentTextBox.DetectUrls = false;
			resources.ApplyResources(this.commentTextBox, "commentTextBox");
			this.commentTextBox.Name = "commentTextBox";
			//
			//okRadioButton
			//
			resources.ApplyResources(this.okRadioButton, "okRadioButton");
			this.okRadioButton.Name = "okRadioButton";
			this.okRadioButton.UseVisualStyleBackColor = true;
			this.okRadioButton.CheckedChanged += new System.EventHandler(this.ConditionRadioButton_CheckedChanged);
			//
			//ngRadioButton
			//
			resources.ApplyResources(this.ngRadioButton, "ngRadioButton");
			this.ngRadioButton.Name = "ngRadioButton";
			this.ngRadioButton.UseVisualStyleBackColor = true;
			this.ngRadioButton.CheckedChanged += new System.EventHandler(this.ConditionRadioButton_CheckedChanged);
			//
			//dateTimeValueBox
			//
			resources.ApplyResources(this.dateTimeValueBox, "dateTimeValueBox");
			this.dateTimeValueBox.Name = "dateTimeValueBox";
			this.dateTimeValueBox.ReadOnly = true;
			//
			//confirmRadioButton
			//
			resources.ApplyResources(this.confirmRadioButton, "confirmRadioButton");
			this.confirmRadioButton.Name = "confirmRadioButton";
			this.confirmRadioButton.UseVisualStyleBackColor = true;
			this.confirmRadioButton.CheckedChanged += new System.EventHandler(this.ConditionRadioButton_CheckedChanged);
			//
			//authorValueBox
			//
			resources.ApplyResources(this.authorValueBox, "authorValueBox");
			this.authorValueBox.Name = "authorValueBox";
			this.authorValueBox.ReadOnly = true;
			//
			//notSetRadioButton
			//
			this.notSetRadioButton.Checked = true;
			resources.ApplyResources(this.notSetRadioButton, "notSetRadioButton");
			this.notSetRadioButton.Name = "notSetRadioButton";
			this.notSetRadioButton.TabStop = true;
			this.notSetRadioButton.UseVisualStyleBackColor = true;
			this.notSetRadioButton.CheckedChanged += new System.EventHandler(this.ConditionRadioButton_CheckedChanged);
			//
			//commentListDataGridView
			//
			this.commentListDataGridView.AllowUserToAddRows = false;
			this.commentListDataGridView.AllowUserToDeleteRows = false;
			this.commentListDataGridView.AllowUserToResizeColumns = false;
			this.commentListDataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.commentListDataGridView, "commentListDataGridView");
			this.commentListDataGridView.BackgroundColor = System.Drawing.Color.White;
			this.commentListDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.commentListDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			this.commentListDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.commentListDataGridView.ColumnHeadersVisible = false;
			this.commentListDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
				this.Column1,
				this.Column2,
				this.Column3
			});
			this.commentListDataGridView.MultiSelect = false;
			this.commentListDataGridView.Name = "commentListDataGridView";
			this.commentListDataGridView.NotSelectColumns = new int[] { };
			this.commentListDataGridView.ReadOnly = true;
			this.commentListDataGridView.RowHeadersVisible = false;
			this.commentListDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.commentListDataGridView.ShowCellToolTips = false;
			this.commentListDataGridView.CellBeforeSelect += new ValleLia.Forms.Controls.DataGridViewBeforeSelectEventHandler(this.CommentListDataGridView_CellBeforeSelect);
			this.commentListDataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.CommentListDataGridView_CellFormatting);
			this.commentListDataGridView.SelectionChanged += new System.EventHandler(this.CommentListDataGridView_SelectionChanged);
			//
			//deleteButton
			//
			resources.ApplyResources(this.deleteButton, "deleteButton");
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.UseVisualStyleBackColor = true;
			this.deleteButton.Click += new System.EventHandler(this.DeleteButton_Click);
			//
			//addButton
			//
			resources.ApplyResources(this.addButton, "addButton");
			this.addButton.Name = "addButton";
			this.addButton.UseVisualStyleBackColor = true;
			this.addButton.Click += new System.EventHandler(this.AddButton_Click);
			//
			//contentLabel
			//
			resources.ApplyResources(this.contentLabel, "contentLabel");
			this.contentLabel.Name = "contentLabel";
			//
			//contentTextBox
			//
			this.contentTextBox.DetectUrls = false;
			resources.ApplyResources(this.contentTextBox, "contentTextBox");
			this.contentTextBox.Name = "contentTextBox";
			//
			//targetPage
			//
			this.targetPage.Controls.Add(this.groupBox5);
			this.targetPage.Controls.Add(this.groupBox4);
			this.targetPage.Controls.Add(this.groupBox3);
			this.targetPage.Controls.Add(this.groupBox2);
			resources.ApplyResources(this.targetPage, "targetPage");
			this.targetPage.Name = "targetPage";
			this.targetPage.UseVisualStyleBackColor = true;
			//
			//groupBox5
			//
			resources.ApplyResources(this.groupBox5, "groupBox5");
			this.groupBox5.Controls.Add(this.markerGUIDLabel);
			this.groupBox5.Controls.Add(this.markerIDLabel);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.TabStop = false;
			//
			//markerGUIDLabel
			//
			resources.ApplyResources(this.markerGUIDLabel, "markerGUIDLabel");
			this.markerGUIDLabel.Name = "markerGUIDLabel";
			//
			//markerIDLabel
			//
			resources.ApplyResources(this.markerIDLabel, "markerIDLabel");
			this.markerIDLabel.Name = "markerIDLabel";
			//
			//groupBox4
			//
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.layoutNameListComboBox);
			this.groupBox4.Controls.Add(this.cgSceneListComboBox);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			//
			//layoutNameListComboBox
			//
			resources.ApplyResources(this.layoutNameListComboBox, "layoutNameListComboBox");
			this.layoutNameListComboBox.Name = "layoutNameListComboBox";
			this.layoutNameListComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.layoutNameListComboBox.TitleAlwaysEnabled = true;
			this.layoutNameListComboBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			//
			//cgSceneListComboBox
			//
			resources.ApplyResources(this.cgSceneListComboBox, "cgSceneListComboBox");
			this.cgSceneListComboBox.Name = "cgSceneListComboBox";
			this.cgSceneListComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.cgSceneListComboBox.TitleAlwaysEnabled = true;
			this.cgSceneListComboBox.ValueType = ValleLia.Forms.Controls.ValueType.String;
			//
			//groupBox3
			//
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.targetEntityDeleteButton);
			this.groupBox3.Controls.Add(this.targetEntityAddButton);
			this.groupBox3.Controls.Add(this.targetEntityListBox);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			//
			//targetEntityDeleteButton
			//
			resources.ApplyResources(this.targetEntityDeleteButton, "targetEntityDeleteButton");
			this.targetEntityDeleteButton.Name = "targetEntityDeleteButton";
			this.targetEntityDeleteButton.UseVisualStyleBackColor = true;
			this.targetEntityDeleteButton.Click += new System.EventHandler(this.TargetEntityDeleteButton_Click);
			//
			//targetEntityAddButton
			//
			resources.ApplyResources(this.targetEntityAddButton, "targetEntityAddButton");
			this.targetEntityAddButton.Name = "targetEntityAddButton";
			this.targetEntityAddButton.UseVisualStyleBackColor = true;
			this.targetEntityAddButton.Click += new System.EventHandler(this.TargetEntityAddButton_Click);
			//
			//targetEntityListBox
			//
			resources.ApplyResources(this.targetEntityListBox, "targetEntityListBox");
			this.targetEntityListBox.FormattingEnabled = true;
			this.targetEntityListBox.Name = "targetEntityListBox";
			this.targetEntityListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			//
			//groupBox2
			//
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.pinPositionListBox);
			this.groupBox2.Controls.Add(this.pinDeleteButton);
			this.groupBox2.Controls.Add(this.pinEditButton);
			this.groupBox2.Controls.Add(this.pinAddButton);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			//
			//pinPositionListBox
			//
			resources.ApplyResources(this.pinPositionListBox, "pinPositionListBox");
			this.pinPositionListBox.FormattingEnabled = true;
			this.pinPositionListBox.Name = "pinPositionListBox";
			this.pinPositionListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.pinPositionListBox.SelectedIndexChanged += new System.EventHandler(this.PinPositionListBox_SelectedIndexChanged);
			//
			//pinDeleteButton
			//
			resources.ApplyResources(this.pinDeleteButton, "pinDeleteButton");
			this.pinDeleteButton.Name = "pinDeleteButton";
			this.pinDeleteButton.UseVisualStyleBackColor = true;
			this.pinDeleteButton.Click += new System.EventHandler(this.PinDeleteButton_Click);
			//
			//pinEditButton
			//
			resources.ApplyResources(this.pinEditButton, "pinEditButton");
			this.pinEditButton.Name = "pinEditButton";
			this.pinEditButton.UseVisualStyleBackColor = true;
			this.pinEditButton.Click += new System.EventHandler(this.PinEditButton_Click);
			//
			//pinAddButton
			//
			resources.ApplyResources(this.pinAddButton, "pinAddButton");
			this.pinAddButton.Name = "pinAddButton";
			this.pinAddButton.UseVisualStyleBackColor = true;
			this.pinAddButton.Click += new System.EventHandler(this.PinAddButton_Click);
			//
			//label1
			//
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			//
			//Column1
			//
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			//
			//Column2
			//
			this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			//
			//Column3
			//
			global::System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.Column3.DefaultCellStyle = dataGridViewCellStyle1;
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			//
			//MarkerAddDlg
			//
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.okButton;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.shapeArrowButton);
			this.Controls.Add(this.shapePinButton);
			this.Controls.Add(this.shapeTextButton);
			this.Controls.Add(this.shapeCloudButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MarkerAddDlg";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Closed += new System.EventHandler(this.MarkerAddDlg_Closed);
			this.Shown += new System.EventHandler(this.MarkerAddDlg_Shown);
			this.tabControl.ResumeLayout(false);
			this.contentPage.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.conditionPictureBox)).EndInit();
			this.commentEditPpanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.commentListDataGridView)).EndInit();
			this.targetPage.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private global::System.Windows.Forms.Button okButton;
		private global::ValleLia.Forms.Controls.ValueBox titleValueBox;
		private global::ValleLia.Forms.Controls.FlatButton shapeCloudButton;
		private global::ValleLia.Forms.Controls.FlatButton shapeTextButton;
		private global::ValleLia.Forms.Controls.FlatButton shapePinButton;
		private global::ValleLia.Forms.Controls.FlatButton shapeArrowButton;
		private global::ValleLia.Forms.Controls.FlatButton titleDropDownButton;
		private global::ValleLia.Forms.Controls.ValueBox typeValueBox;
		private global::ValleLia.Forms.Controls.FlatButton typeDropDownButton;
		private global::System.Windows.Forms.TabControl tabControl;
		private global::System.Windows.Forms.TabPage contentPage;
		private global::System.Windows.Forms.TabPage targetPage;
		private global::System.Windows.Forms.RichTextBox contentTextBox;
		private global::System.Windows.Forms.Label contentLabel;
		private global::System.Windows.Forms.Label label1;
		private global::System.Windows.Forms.ListBox targetEntityListBox;
		private global::System.Windows.Forms.ListBox pinPositionListBox;
		private global::System.Windows.Forms.Button pinDeleteButton;
		private global::System.Windows.Forms.Button pinEditButton;
		private global::System.Windows.Forms.Button pinAddButton;
		private global::System.Windows.Forms.Button targetEntityDeleteButton;
		private global::System.Windows.Forms.Button targetEntityAddButton;
		private global::System.Windows.Forms.Button deleteButton;
		private global::System.Windows.Forms.Button addButton;
		private global::System.Windows.Forms.Label label4;
		private global::ValleLia.Forms.Controls.DataGridView commentListDataGridView;
		private global::System.Windows.Forms.Label label3;
		private global::System.Windows.Forms.RadioButton notSetRadioButton;
		private global::System.Windows.Forms.RadioButton confirmRadioButton;
		private global::System.Windows.Forms.RadioButton ngRadioButton;
		private global::System.Windows.Forms.RadioButton okRadioButton;
		private global::ValleLia.Forms.Controls.ValueBox dateTimeValueBox;
		private global::ValleLia.Forms.Controls.ValueBox authorValueBox;
		private global::System.Windows.Forms.RichTextBox commentTextBox;
		private global::System.Windows.Forms.Label label5;
		private global::System.Windows.Forms.Panel commentEditPpanel;
		private global::System.Windows.Forms.GroupBox groupBox1;
		private global::System.Windows.Forms.PictureBox conditionPictureBox;
		private global::System.Windows.Forms.GroupBox groupBox4;
		private global::ValleLia.Forms.Controls.ValueBox layoutNameListComboBox;
		private global::ValleLia.Forms.Controls.ValueBox cgSceneListComboBox;
		private global::System.Windows.Forms.GroupBox groupBox3;
		private global::System.Windows.Forms.GroupBox groupBox2;
		private global::System.Windows.Forms.GroupBox groupBox5;
		private global::System.Windows.Forms.Label markerGUIDLabel;
		private global::System.Windows.Forms.Label markerIDLabel;
		private global::System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private global::System.Windows.Forms.DataGridViewTextBoxColumn Column2;
		private global::System.Windows.Forms.DataGridViewTextBoxColumn Column3;
	}
}
