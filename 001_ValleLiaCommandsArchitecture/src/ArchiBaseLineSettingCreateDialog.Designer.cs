using System;
namespace ValleLia.Commands.Architecture
{
    /// <summary>
    /// 通り芯の割り付け設定のダイアログ
    /// </summary>
    partial class ArchiBaseLineSettingCreateDialog : global::System.Windows.Forms.Form
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private global::System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
#pragma warning disable 612
                    base.Dispose(true);
#pragma warning restore 612
                }
            }
            else
            {
#pragma warning disable 612
                base.Dispose(false);
#pragma warning restore 612
            }
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです - このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(ArchiBaseLineSettingCreateDialog));
            this.pitchSplitContainer = new global::ValleLia.Forms.Controls.SplitContainer();
            this.xReverseButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.xAddButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.xDeleteButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.xDownButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.xUpButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.xDataGridView = new global::ValleLia.Forms.Controls.DataGridView();
            this.xName = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.xPitch = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label1 = new global::System.Windows.Forms.Label();
            this.yReverseButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.pictureBox2 = new global::System.Windows.Forms.PictureBox();
            this.yAddButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.yDeleteButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.yDownButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.yUpButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.yDataGridView = new global::ValleLia.Forms.Controls.DataGridView();
            this.yName = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.yPitch = new global::System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label2 = new global::System.Windows.Forms.Label();
            this.okButton = new global::System.Windows.Forms.Button();
            this.cancelButton = new global::System.Windows.Forms.Button();
            this.basePointPanel = new global::System.Windows.Forms.Panel();
            this.settingButton = new global::ValleLia.Forms.Controls.FlatButton();
            this.archiBaseLineBalloonButton = new global::ValleLia.Forms.Controls.ArchiBaseLineBalloonButton();
            this.balloonDispModeCheckBox = new global::System.Windows.Forms.CheckBox();
            this.offsetComboBox = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.balloonOffsetComboBox = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.balloonDiameterComboBox = new global::ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.balloonTextFormatSettingButton = new global::ValleLia.Forms.Controls.TextFormatSettingButton();
            this.pictureBox3 = new global::System.Windows.Forms.PictureBox();
            ((global::System.ComponentModel.ISupportInitialize)(this.pitchSplitContainer)).BeginInit();
            this.pitchSplitContainer.Panel1.SuspendLayout();
            this.pitchSplitContainer.Panel2.SuspendLayout();
            this.pitchSplitContainer.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.xDataGridView)).BeginInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.yDataGridView)).BeginInit();
            this.basePointPanel.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.SuspendLayout();
            // 
            // pitchSplitContainer
            // 
            resources.ApplyResources(this.pitchSplitContainer, "pitchSplitContainer");
            this.pitchSplitContainer.Name = "pitchSplitContainer";
            // 
            // pitchSplitContainer.Panel1
            // 
            resources.ApplyResources(this.pitchSplitContainer.Panel1, "pitchSplitContainer.Panel1");
            this.pitchSplitContainer.Panel1.Controls.Add(this.xReverseButton);
            this.pitchSplitContainer.Panel1.Controls.Add(this.xAddButton);
            this.pitchSplitContainer.Panel1.Controls.Add(this.xDeleteButton);
            this.pitchSplitContainer.Panel1.Controls.Add(this.xDownButton);
            this.pitchSplitContainer.Panel1.Controls.Add(this.xUpButton);
            this.pitchSplitContainer.Panel1.Controls.Add(this.xDataGridView);
            this.pitchSplitContainer.Panel1.Controls.Add(this.label1);
            // 
            // pitchSplitContainer.Panel2
            // 
            resources.ApplyResources(this.pitchSplitContainer.Panel2, "pitchSplitContainer.Panel2");
            this.pitchSplitContainer.Panel2.Controls.Add(this.yReverseButton);
            this.pitchSplitContainer.Panel2.Controls.Add(this.pictureBox2);
            this.pitchSplitContainer.Panel2.Controls.Add(this.yAddButton);
            this.pitchSplitContainer.Panel2.Controls.Add(this.yDeleteButton);
            this.pitchSplitContainer.Panel2.Controls.Add(this.yDownButton);
            this.pitchSplitContainer.Panel2.Controls.Add(this.yUpButton);
            this.pitchSplitContainer.Panel2.Controls.Add(this.yDataGridView);
            this.pitchSplitContainer.Panel2.Controls.Add(this.label2);
            // 
            // xReverseButton
            // 
            resources.ApplyResources(this.xReverseButton, "xReverseButton");
            this.xReverseButton.ButtonImageKey = "ArrowUpDown";
            this.xReverseButton.FlatStyle = false;
            this.xReverseButton.Name = "xReverseButton";
            this.xReverseButton.ShowImage = true;
            this.xReverseButton.Vertical = true;
            this.xReverseButton.ButtonClick += new global::System.EventHandler(this.ReverseButton_ButtonClick);
            // 
            // xAddButton
            // 
            resources.ApplyResources(this.xAddButton, "xAddButton");
            this.xAddButton.FlatStyle = false;
            this.xAddButton.Name = "xAddButton";
            this.xAddButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.xAddButton.ButtonClick += new global::System.EventHandler(this.AddButton_ButtonClick);
            // 
            // xDeleteButton
            // 
            resources.ApplyResources(this.xDeleteButton, "xDeleteButton");
            this.xDeleteButton.FlatStyle = false;
            this.xDeleteButton.Name = "xDeleteButton";
            this.xDeleteButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.xDeleteButton.ButtonClick += new global::System.EventHandler(this.DeleteButton_ButtonClick);
            // 
            // xDownButton
            // 
            resources.ApplyResources(this.xDownButton, "xDownButton");
            this.xDownButton.ButtonImageKey = "ArrowDown";
            this.xDownButton.FlatStyle = false;
            this.xDownButton.Name = "xDownButton";
            this.xDownButton.ShowImage = true;
            this.xDownButton.Vertical = true;
            // 
            // xUpButton
            // 
            resources.ApplyResources(this.xUpButton, "xUpButton");
            this.xUpButton.ButtonImageKey = "ArrowUp";
            this.xUpButton.FlatStyle = false;
            this.xUpButton.Name = "xUpButton";
            this.xUpButton.ShowImage = true;
            this.xUpButton.Vertical = true;
            // 
            // xDataGridView
            // 
            resources.ApplyResources(this.xDataGridView, "xDataGridView");
            this.xDataGridView.AllowDrop = true;
            this.xDataGridView.AllowUserToAddRows = false;
            this.xDataGridView.AllowUserToDeleteRows = false;
            this.xDataGridView.AllowUserToResizeRows = false;
            this.xDataGridView.BackgroundColor = global::System.Drawing.SystemColors.Window;
            this.xDataGridView.ColumnHeadersHeightSizeMode = global::System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.xDataGridView.Columns.AddRange(new global::System.Windows.Forms.DataGridViewColumn[] {
            this.xName,
            this.xPitch});
            this.xDataGridView.EnabledDragAutoFillMode = global::ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.Disabled;
            this.xDataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.xDataGridView.MultiSelect = false;
            this.xDataGridView.Name = "xDataGridView";
            this.xDataGridView.NotSelectColumns = null;
            this.xDataGridView.RowHeadersVisible = false;
            this.xDataGridView.RowsDownButton = this.xDownButton;
            this.xDataGridView.RowsUpButton = this.xUpButton;
            this.xDataGridView.RowTemplate.Height = 21;
            this.xDataGridView.RowsMoveInserted += new global::ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridView_RowsMoveInserted);
            this.xDataGridView.CellEndEdit += new global::System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellEndEdit);
            this.xDataGridView.CellFormatting += new global::System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.DataGridView_CellFormatting);
            this.xDataGridView.CellMouseClick += new global::System.Windows.Forms.DataGridViewCellMouseEventHandler(this.xDataGridView_CellMouseClick);
            this.xDataGridView.RowsAdded += new global::System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.DataGridView_RowsAdded);
            this.xDataGridView.RowsRemoved += new global::System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.DataGridView_RowsRemoved);
            this.xDataGridView.SelectionChanged += new global::System.EventHandler(this.DataGridView_SelectionChanged);
            this.xDataGridView.Enter += new global::System.EventHandler(this.DataGridView_Enter);
            this.xDataGridView.KeyDown += new global::System.Windows.Forms.KeyEventHandler(this.DataGridView_KeyDown);
            this.xDataGridView.Leave += new global::System.EventHandler(this.DataGridView_Leave);
            // 
            // xName
            // 
            this.xName.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.xName, "xName");
            this.xName.Name = "xName";
            this.xName.SortMode = global::System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // xPitch
            // 
            this.xPitch.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.xPitch, "xPitch");
            this.xPitch.Name = "xPitch";
            this.xPitch.SortMode = global::System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // yReverseButton
            // 
            resources.ApplyResources(this.yReverseButton, "yReverseButton");
            this.yReverseButton.ButtonImageKey = "ArrowUpDown";
            this.yReverseButton.FlatStyle = false;
            this.yReverseButton.Name = "yReverseButton";
            this.yReverseButton.ShowImage = true;
            this.yReverseButton.Vertical = true;
            this.yReverseButton.ButtonClick += new global::System.EventHandler(this.ReverseButton_ButtonClick);
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // yAddButton
            // 
            resources.ApplyResources(this.yAddButton, "yAddButton");
            this.yAddButton.FlatStyle = false;
            this.yAddButton.Name = "yAddButton";
            this.yAddButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.yAddButton.ButtonClick += new global::System.EventHandler(this.AddButton_ButtonClick);
            // 
            // yDeleteButton
            // 
            resources.ApplyResources(this.yDeleteButton, "yDeleteButton");
            this.yDeleteButton.FlatStyle = false;
            this.yDeleteButton.Name = "yDeleteButton";
            this.yDeleteButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.yDeleteButton.ButtonClick += new global::System.EventHandler(this.DeleteButton_ButtonClick);
            // 
            // yDownButton
            // 
            resources.ApplyResources(this.yDownButton, "yDownButton");
            this.yDownButton.ButtonImageKey = "ArrowDown";
            this.yDownButton.FlatStyle = false;
            this.yDownButton.Name = "yDownButton";
            this.yDownButton.ShowImage = true;
            this.yDownButton.Vertical = true;
            // 
            // yUpButton
            // 
            resources.ApplyResources(this.yUpButton, "yUpButton");
            this.yUpButton.ButtonImageKey = "ArrowUp";
            this.yUpButton.FlatStyle = false;
            this.yUpButton.Name = "yUpButton";
            this.yUpButton.ShowImage = true;
            this.yUpButton.Vertical = true;
            // 
            // yDataGridView
            // 
            resources.ApplyResources(this.yDataGridView, "yDataGridView");
            this.yDataGridView.AllowDrop = true;
            this.yDataGridView.AllowUserToAddRows = false;
            this.yDataGridView.AllowUserToDeleteRows = false;
            this.yDataGridView.AllowUserToResizeRows = false;
            this.yDataGridView.BackgroundColor = global::System.Drawing.SystemColors.Window;
            this.yDataGridView.ColumnHeadersHeightSizeMode = global::System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.yDataGridView.Columns.AddRange(new global::System.Windows.Forms.DataGridViewColumn[] {
            this.yName,
            this.yPitch});
            this.yDataGridView.EnabledDragAutoFillMode = global::ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.Disabled;
            this.yDataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.yDataGridView.MultiSelect = false;
            this.yDataGridView.Name = "yDataGridView";
            this.yDataGridView.NotSelectColumns = null;
            this.yDataGridView.RowHeadersVisible = false;
            this.yDataGridView.RowsDownButton = this.yDownButton;
            this.yDataGridView.RowsUpButton = this.yUpButton;
            this.yDataGridView.RowTemplate.Height = 21;
            this.yDataGridView.RowsMoveInserted += new global::ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridView_RowsMoveInserted);
            this.yDataGridView.CellEndEdit += new global::System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellEndEdit);
            this.yDataGridView.CellFormatting += new global::System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.DataGridView_CellFormatting);
            this.yDataGridView.CellMouseClick += new global::System.Windows.Forms.DataGridViewCellMouseEventHandler(this.yDataGridView_CellMouseClick);
            this.yDataGridView.RowsAdded += new global::System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.DataGridView_RowsAdded);
            this.yDataGridView.RowsRemoved += new global::System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.DataGridView_RowsRemoved);
            this.yDataGridView.SelectionChanged += new global::System.EventHandler(this.DataGridView_SelectionChanged);
            this.yDataGridView.Enter += new global::System.EventHandler(this.DataGridView_Enter);
            this.yDataGridView.KeyDown += new global::System.Windows.Forms.KeyEventHandler(this.DataGridView_KeyDown);
            this.yDataGridView.Leave += new global::System.EventHandler(this.DataGridView_Leave);
            // 
            // yName
            // 
            this.yName.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.yName, "yName");
            this.yName.Name = "yName";
            this.yName.SortMode = global::System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // yPitch
            // 
            this.yPitch.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.yPitch, "yPitch");
            this.yPitch.Name = "yPitch";
            this.yPitch.Resizable = global::System.Windows.Forms.DataGridViewTriState.True;
            this.yPitch.SortMode = global::System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = global::System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // basePointPanel
            // 
            resources.ApplyResources(this.basePointPanel, "basePointPanel");
            this.basePointPanel.Controls.Add(this.settingButton);
            this.basePointPanel.Controls.Add(this.archiBaseLineBalloonButton);
            this.basePointPanel.Controls.Add(this.balloonDispModeCheckBox);
            this.basePointPanel.Controls.Add(this.offsetComboBox);
            this.basePointPanel.Controls.Add(this.balloonOffsetComboBox);
            this.basePointPanel.Controls.Add(this.balloonDiameterComboBox);
            this.basePointPanel.Controls.Add(this.balloonTextFormatSettingButton);
            this.basePointPanel.Controls.Add(this.pictureBox3);
            this.basePointPanel.Name = "basePointPanel";
            // 
            // settingButton
            // 
            resources.ApplyResources(this.settingButton, "settingButton");
            this.settingButton.ButtonImageKey = "Main.LocalSettings";
            this.settingButton.FlatStyle = false;
            this.settingButton.Name = "settingButton";
            this.settingButton.ShowImage = true;
            this.settingButton.ShowText = false;
            this.settingButton.Click += new global::System.EventHandler(this.SettingButton_ButtonClick);
            // 
            // archiBaseLineBalloonButton
            // 
            resources.ApplyResources(this.archiBaseLineBalloonButton, "archiBaseLineBalloonButton");
            this.archiBaseLineBalloonButton.Name = "archiBaseLineBalloonButton";
            // 
            // balloonDispModeCheckBox
            // 
            resources.ApplyResources(this.balloonDispModeCheckBox, "balloonDispModeCheckBox");
            this.balloonDispModeCheckBox.Name = "balloonDispModeCheckBox";
            this.balloonDispModeCheckBox.UseVisualStyleBackColor = true;
            // 
            // offsetComboBox
            // 
            resources.ApplyResources(this.offsetComboBox, "offsetComboBox");
            this.offsetComboBox.Name = "offsetComboBox";
            this.offsetComboBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Real;
            // 
            // balloonOffsetComboBox
            // 
            resources.ApplyResources(this.balloonOffsetComboBox, "balloonOffsetComboBox");
            this.balloonOffsetComboBox.Name = "balloonOffsetComboBox";
            this.balloonOffsetComboBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Real;
            this.balloonOffsetComboBox.TextChanged += new global::System.EventHandler(this.BalloonOffsetComboBox_TextChanged);
            // 
            // balloonDiameterComboBox
            // 
            resources.ApplyResources(this.balloonDiameterComboBox, "balloonDiameterComboBox");
            this.balloonDiameterComboBox.Name = "balloonDiameterComboBox";
            this.balloonDiameterComboBox.ValueType = global::ValleLia.Forms.Controls.ValueType.Real;
            this.balloonDiameterComboBox.TextChanged += new global::System.EventHandler(this.BalloonDiameterComboBox_TextChanged);
            // 
            // balloonTextFormatSettingButton
            // 
            resources.ApplyResources(this.balloonTextFormatSettingButton, "balloonTextFormatSettingButton");
            this.balloonTextFormatSettingButton.ArchiBalloonATypeName = null;
            this.balloonTextFormatSettingButton.ArchiBalloonTypeName = "Plane";
            this.balloonTextFormatSettingButton.ArchiBalloonXTypeName = "Plane";
            this.balloonTextFormatSettingButton.ArchiBalloonYTypeName = "Plane";
            this.balloonTextFormatSettingButton.ArchiXYText = true;
            this.balloonTextFormatSettingButton.EnabledArchiXType = true;
            this.balloonTextFormatSettingButton.EnabledArchiYType = true;
            this.balloonTextFormatSettingButton.EnabledBackground = false;
            this.balloonTextFormatSettingButton.EnabledSpuitButton = true;
            this.balloonTextFormatSettingButton.EnabledStandardScale = false;
            this.balloonTextFormatSettingButton.Name = "balloonTextFormatSettingButton";
            this.balloonTextFormatSettingButton.TextFormatSpuitButtonClick += new global::System.EventHandler(this.BalloonTextFormatSettingButton_TextFormatSpuitButtonClick);
            // 
            // pictureBox3
            // 
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.pitchSplitContainer);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.basePointPanel);
            this.Controls.Add(this.okButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ArchiBaseLineSettingCreateDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new global::System.EventHandler(this.ArchiBaseLineSettingCreateDialog_Load);
            this.pitchSplitContainer.Panel1.ResumeLayout(false);
            this.pitchSplitContainer.Panel1.PerformLayout();
            this.pitchSplitContainer.Panel2.ResumeLayout(false);
            this.pitchSplitContainer.Panel2.PerformLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.pitchSplitContainer)).EndInit();
            this.pitchSplitContainer.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.xDataGridView)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.yDataGridView)).EndInit();
            this.basePointPanel.ResumeLayout(false);
            this.basePointPanel.PerformLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private void DisposeComponents() {
            global::System.ComponentModel.IContainer container = this.components;
            if(container != null) { container.Dispose(); }
            global::System.GC.KeepAlive(this);
        }

        private global::System.Windows.Forms.Label label1;
        private global::System.Windows.Forms.Label label2;
        private global::ValleLia.Forms.Controls.SplitContainer pitchSplitContainer;
        private global::System.Windows.Forms.Button okButton;
        private global::System.Windows.Forms.Button cancelButton;
        private global::ValleLia.Forms.Controls.DataGridView xDataGridView;
        private global::ValleLia.Forms.Controls.DataGridView yDataGridView;
        private global::ValleLia.Forms.Controls.FlatButton xUpButton;
        private global::ValleLia.Forms.Controls.FlatButton xDownButton;
        private global::ValleLia.Forms.Controls.FlatButton yUpButton;
        private global::ValleLia.Forms.Controls.FlatButton yDownButton;
        private global::ValleLia.Forms.Controls.FlatButton xReverseButton;
        private global::ValleLia.Forms.Controls.FlatButton yReverseButton;
        private global::ValleLia.Forms.Controls.FlatButton xDeleteButton;
        private global::ValleLia.Forms.Controls.FlatButton yDeleteButton;
        private global::ValleLia.Forms.Controls.FlatButton xAddButton;
        private global::ValleLia.Forms.Controls.FlatButton yAddButton;
        private global::System.Windows.Forms.PictureBox pictureBox2;
        private global::System.Windows.Forms.Panel basePointPanel;
        private global::System.Windows.Forms.PictureBox pictureBox3;
        private global::ValleLia.Forms.Controls.ComboBoxWithHeadline balloonOffsetComboBox;
        private global::ValleLia.Forms.Controls.ComboBoxWithHeadline balloonDiameterComboBox;
        private global::ValleLia.Forms.Controls.TextFormatSettingButton balloonTextFormatSettingButton;
        private global::ValleLia.Forms.Controls.ComboBoxWithHeadline offsetComboBox;
        private global::System.Windows.Forms.CheckBox balloonDispModeCheckBox;
        private global::ValleLia.Forms.Controls.ArchiBaseLineBalloonButton archiBaseLineBalloonButton;
        private global::ValleLia.Forms.Controls.FlatButton settingButton;
        private global::System.Windows.Forms.DataGridViewTextBoxColumn xName;
        private global::System.Windows.Forms.DataGridViewTextBoxColumn xPitch;
        private global::System.Windows.Forms.DataGridViewTextBoxColumn yName;
        private global::System.Windows.Forms.DataGridViewTextBoxColumn yPitch;
        private bool doingCellEndEdit = false;
    }
}
