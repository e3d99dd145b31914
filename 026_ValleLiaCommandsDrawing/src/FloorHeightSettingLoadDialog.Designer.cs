using System;

namespace ValleLia.Commands.Drawing
{
    partial class FloorHeightSettingLoadDialog
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                        components.Dispose();
                    GC.KeepAlive(this);
                }
                finally
                {
                    
				    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FloorHeightSettingLoadDialog));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.dataGridViewFloor = new ValleLia.Forms.Controls.DataGridView();
            this.Column12 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column11 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column13 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column15 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.comboBoxFloorListForCurrent = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.comboBoxFloorListForFile = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioButtonPriorityBoth = new System.Windows.Forms.RadioButton();
            this.radioButtonPriorityFile = new System.Windows.Forms.RadioButton();
            this.radioButtonPriorityCurrent = new System.Windows.Forms.RadioButton();
            this.checkBoxNoUsedFloorNameDelete = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewFloor)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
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
            // dataGridViewFloor
            // 
            resources.ApplyResources(this.dataGridViewFloor, "dataGridViewFloor");
            this.dataGridViewFloor.AllowUserToAddRows = false;
            this.dataGridViewFloor.AllowUserToDeleteRows = false;
            this.dataGridViewFloor.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.dataGridViewFloor.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridViewFloor.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewFloor.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column12,
            this.Column11,
            this.Column2,
            this.Column3,
            this.Column13,
            this.Column15,
            this.Column1});
            this.dataGridViewFloor.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.None;
            this.dataGridViewFloor.MultiSelect = false;
            this.dataGridViewFloor.Name = "dataGridViewFloor";
            this.dataGridViewFloor.NotSelectColumns = null;
            this.dataGridViewFloor.ReadOnly = true;
            this.dataGridViewFloor.RowHeadersVisible = false;
            this.dataGridViewFloor.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridViewFloor.RowsDownButton = null;
            this.dataGridViewFloor.RowsUpButton = null;
            this.dataGridViewFloor.RowTemplate.Height = 18;
            this.dataGridViewFloor.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            // 
            // Column12
            // 
            this.Column12.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column12, "Column12");
            this.Column12.Name = "Column12";
            this.Column12.ReadOnly = true;
            this.Column12.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column11
            // 
            this.Column11.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column11, "Column11");
            this.Column11.Name = "Column11";
            this.Column11.ReadOnly = true;
            this.Column11.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column2
            // 
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column3
            // 
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column13
            // 
            this.Column13.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column13, "Column13");
            this.Column13.Name = "Column13";
            this.Column13.ReadOnly = true;
            this.Column13.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column15
            // 
            this.Column15.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.Column15, "Column15");
            this.Column15.Name = "Column15";
            this.Column15.ReadOnly = true;
            this.Column15.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column1
            // 
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // comboBoxFloorListForCurrent
            // 
            resources.ApplyResources(this.comboBoxFloorListForCurrent, "comboBoxFloorListForCurrent");
            this.comboBoxFloorListForCurrent.DropDownHeight = 300;
            this.comboBoxFloorListForCurrent.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFloorListForCurrent.Name = "comboBoxFloorListForCurrent";
            this.comboBoxFloorListForCurrent.SelectedIndexChanged += new System.EventHandler(this.ComboBoxFloorList_SelectedIndexChanged);
            // 
            // comboBoxFloorListForFile
            // 
            resources.ApplyResources(this.comboBoxFloorListForFile, "comboBoxFloorListForFile");
            this.comboBoxFloorListForFile.DropDownHeight = 300;
            this.comboBoxFloorListForFile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFloorListForFile.Name = "comboBoxFloorListForFile";
            this.comboBoxFloorListForFile.SelectedIndexChanged += new System.EventHandler(this.ComboBoxFloorList_SelectedIndexChanged);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.radioButtonPriorityBoth);
            this.panel1.Controls.Add(this.radioButtonPriorityFile);
            this.panel1.Controls.Add(this.radioButtonPriorityCurrent);
            this.panel1.Name = "panel1";
            // 
            // radioButtonPriorityBoth
            // 
            resources.ApplyResources(this.radioButtonPriorityBoth, "radioButtonPriorityBoth");
            this.radioButtonPriorityBoth.Name = "radioButtonPriorityBoth";
            this.radioButtonPriorityBoth.UseVisualStyleBackColor = true;
            this.radioButtonPriorityBoth.CheckedChanged += new System.EventHandler(this.RadioButtonPriority_CheckedChanged);
            // 
            // radioButtonPriorityFile
            // 
            resources.ApplyResources(this.radioButtonPriorityFile, "radioButtonPriorityFile");
            this.radioButtonPriorityFile.Checked = true;
            this.radioButtonPriorityFile.Name = "radioButtonPriorityFile";
            this.radioButtonPriorityFile.TabStop = true;
            this.radioButtonPriorityFile.UseVisualStyleBackColor = true;
            this.radioButtonPriorityFile.CheckedChanged += new System.EventHandler(this.RadioButtonPriority_CheckedChanged);
            // 
            // radioButtonPriorityCurrent
            // 
            resources.ApplyResources(this.radioButtonPriorityCurrent, "radioButtonPriorityCurrent");
            this.radioButtonPriorityCurrent.Name = "radioButtonPriorityCurrent";
            this.radioButtonPriorityCurrent.UseVisualStyleBackColor = true;
            this.radioButtonPriorityCurrent.CheckedChanged += new System.EventHandler(this.RadioButtonPriority_CheckedChanged);
            // 
            // checkBoxNoUsedFloorNameDelete
            // 
            resources.ApplyResources(this.checkBoxNoUsedFloorNameDelete, "checkBoxNoUsedFloorNameDelete");
            this.checkBoxNoUsedFloorNameDelete.Name = "checkBoxNoUsedFloorNameDelete";
            this.checkBoxNoUsedFloorNameDelete.UseVisualStyleBackColor = true;
            this.checkBoxNoUsedFloorNameDelete.CheckedChanged += new System.EventHandler(this.CheckBoxNoUsedFloorNameDelete_CheckedChanged);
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
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // FloorHeightSettingLoadDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkBoxNoUsedFloorNameDelete);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.comboBoxFloorListForFile);
            this.Controls.Add(this.comboBoxFloorListForCurrent);
            this.Controls.Add(this.dataGridViewFloor);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FloorHeightSettingLoadDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewFloor)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private Forms.Controls.DataGridView dataGridViewFloor;
        private Forms.Controls.ComboBoxWithUnit comboBoxFloorListForCurrent;
        private Forms.Controls.ComboBoxWithUnit comboBoxFloorListForFile;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton radioButtonPriorityBoth;
        private System.Windows.Forms.RadioButton radioButtonPriorityFile;
        private System.Windows.Forms.RadioButton radioButtonPriorityCurrent;
        private System.Windows.Forms.CheckBox checkBoxNoUsedFloorNameDelete;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column12;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column11;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column13;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column15;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
    }
}
