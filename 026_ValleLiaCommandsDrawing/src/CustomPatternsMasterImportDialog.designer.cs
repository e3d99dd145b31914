using System;
using System.Drawing;
using System.Collections.Generic;

namespace ValleLia.Commands.Drawing
{
    public partial class CustomPatternsMasterImportDialog
    {
        private ValleLia.Forms.Controls.SplitContainer splitContainerSharing;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.RadioButton radioButtonDataLocal;
        private System.Windows.Forms.RadioButton radioButtonDataSharing;
        private System.Windows.Forms.CheckBox checkBoxOverWrite;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private ValleLia.Forms.Controls.DataGridView patternGridView;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline imageScale;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.Label label1;
        private ValleLia.Forms.Controls.Label labelSharingPath;

        private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn patternColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn imageColumn;
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;
        private ValleLia.Tools.CustomPatterns customPatterns = null;
        private ValleLia.Tools.CustomPatterns backCustomPatterns = null;

        // 共有図面ファイルを１参照し終わったか
        bool sharingModeNewDocument = false;

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    InnerDispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #region Windows フォーム デザイナで生成されたコード
        private void InnerDispose()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomPatternsMasterImportDialog));
            this.splitContainerSharing = new ValleLia.Forms.Controls.SplitContainer();
            this.labelSharingPath = new ValleLia.Forms.Controls.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.radioButtonDataLocal = new System.Windows.Forms.RadioButton();
            this.radioButtonDataSharing = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.imageScale = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.checkBoxOverWrite = new System.Windows.Forms.CheckBox();
            this.patternGridView = new ValleLia.Forms.Controls.DataGridView();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.patternColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.imageColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerSharing)).BeginInit();
            this.splitContainerSharing.Panel1.SuspendLayout();
            this.splitContainerSharing.Panel2.SuspendLayout();
            this.splitContainerSharing.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.patternGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainerSharing
            // 
            resources.ApplyResources(this.splitContainerSharing, "splitContainerSharing");
            this.splitContainerSharing.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainerSharing.Name = "splitContainerSharing";
            // 
            // splitContainerSharing.Panel1
            // 
            resources.ApplyResources(this.splitContainerSharing.Panel1, "splitContainerSharing.Panel1");
            this.splitContainerSharing.Panel1.Controls.Add(this.labelSharingPath);
            this.splitContainerSharing.Panel1.Controls.Add(this.pictureBox1);
            this.splitContainerSharing.Panel1.Controls.Add(this.radioButtonDataLocal);
            this.splitContainerSharing.Panel1.Controls.Add(this.radioButtonDataSharing);
            // 
            // splitContainerSharing.Panel2
            // 
            resources.ApplyResources(this.splitContainerSharing.Panel2, "splitContainerSharing.Panel2");
            this.splitContainerSharing.Panel2.Controls.Add(this.label1);
            this.splitContainerSharing.Panel2.Controls.Add(this.imageScale);
            this.splitContainerSharing.Panel2.Controls.Add(this.checkBoxOverWrite);
            this.splitContainerSharing.Panel2.Controls.Add(this.patternGridView);
            // 
            // labelSharingPath
            // 
            resources.ApplyResources(this.labelSharingPath, "labelSharingPath");
            this.labelSharingPath.Name = "labelSharingPath";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // radioButtonDataLocal
            // 
            resources.ApplyResources(this.radioButtonDataLocal, "radioButtonDataLocal");
            this.radioButtonDataLocal.Name = "radioButtonDataLocal";
            this.radioButtonDataLocal.TabStop = true;
            this.radioButtonDataLocal.UseVisualStyleBackColor = true;
            this.radioButtonDataLocal.CheckedChanged += new System.EventHandler(this.radioButtonData_CheckedChanged);
            // 
            // radioButtonDataSharing
            // 
            resources.ApplyResources(this.radioButtonDataSharing, "radioButtonDataSharing");
            this.radioButtonDataSharing.Name = "radioButtonDataSharing";
            this.radioButtonDataSharing.TabStop = true;
            this.radioButtonDataSharing.UseVisualStyleBackColor = true;
            this.radioButtonDataSharing.CheckedChanged += new System.EventHandler(this.radioButtonData_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // imageScale
            // 
            resources.ApplyResources(this.imageScale, "imageScale");
            this.imageScale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.imageScale.Name = "imageScale";
            this.imageScale.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            this.imageScale.SelectedIndexChanged += new System.EventHandler(this.ImageScale_SelectedIndexChanged);
            // 
            // checkBoxOverWrite
            // 
            resources.ApplyResources(this.checkBoxOverWrite, "checkBoxOverWrite");
            this.checkBoxOverWrite.Name = "checkBoxOverWrite";
            this.checkBoxOverWrite.UseVisualStyleBackColor = true;
            // 
            // patternGridView
            // 
            resources.ApplyResources(this.patternGridView, "patternGridView");
            this.patternGridView.AllowUserToAddRows = false;
            this.patternGridView.AllowUserToResizeRows = false;
            this.patternGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.patternGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.patternGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.patternGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.nameColumn,
            this.patternColumn,
            this.imageColumn});
            this.patternGridView.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.Disabled;
            this.patternGridView.MultiSelect = false;
            this.patternGridView.Name = "patternGridView";
            this.patternGridView.NotSelectColumns = null;
            this.patternGridView.RowHeadersVisible = false;
            this.patternGridView.RowsDownButton = null;
            this.patternGridView.RowsUpButton = null;
            this.patternGridView.RowTemplate.Height = 21;
            this.patternGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.patternGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.PatternGridView_CellPainting);
            // 
            // nameColumn
            // 
            this.nameColumn.FillWeight = 50.76142F;
            resources.ApplyResources(this.nameColumn, "nameColumn");
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.ReadOnly = true;
            this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // patternColumn
            // 
            this.patternColumn.FillWeight = 149.2386F;
            resources.ApplyResources(this.patternColumn, "patternColumn");
            this.patternColumn.Name = "patternColumn";
            this.patternColumn.ReadOnly = true;
            this.patternColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // imageColumn
            // 
            this.imageColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.imageColumn, "imageColumn");
            this.imageColumn.Name = "imageColumn";
            this.imageColumn.ReadOnly = true;
            this.imageColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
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
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.FillWeight = 50.76142F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.FillWeight = 149.2386F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            this.dataGridViewTextBoxColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // CustomPatternsMasterImportDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.splitContainerSharing);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomPatternsMasterImportDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CustomPatternsMasterImportDialog_FormClosed);
            this.Shown += new System.EventHandler(this.CustomPatternsMasterImportDialog_Shown);
            this.splitContainerSharing.Panel1.ResumeLayout(false);
            this.splitContainerSharing.Panel1.PerformLayout();
            this.splitContainerSharing.Panel2.ResumeLayout(false);
            this.splitContainerSharing.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerSharing)).EndInit();
            this.splitContainerSharing.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.patternGridView)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
