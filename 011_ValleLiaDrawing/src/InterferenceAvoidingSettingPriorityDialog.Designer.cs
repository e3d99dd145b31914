namespace ValleLia.Drawing
{
    partial class InterferenceAvoidingSettingPriorityDialog
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true、破棄しない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InterferenceAvoidingSettingPriorityDialog));
            this.routeMaterialSplitContainer = new ValleLia.Forms.Controls.SplitContainer();
            this.label2 = new ValleLia.Forms.Controls.Label();
            this.label3 = new ValleLia.Forms.Controls.Label();
            this.purposeExpandAllButton = new ValleLia.Forms.Controls.FlatButton();
            this.purposeTreeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            this.purposeCheckAllButton = new ValleLia.Forms.Controls.FlatButton();
            this.purposeCollapseAllButton = new ValleLia.Forms.Controls.FlatButton();
            this.purposeUncheckAllButton = new ValleLia.Forms.Controls.FlatButton();
            this.label4 = new ValleLia.Forms.Controls.Label();
            this.priorityRouteListBox = new ValleLia.Forms.Controls.ListBox();
            this.priorityRouteDownButton = new ValleLia.Forms.Controls.FlatButton();
            this.priorityRouteUpButton = new ValleLia.Forms.Controls.FlatButton();
            this.label1 = new ValleLia.Forms.Controls.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.routeMaterialSplitContainer)).BeginInit();
            this.routeMaterialSplitContainer.Panel1.SuspendLayout();
            this.routeMaterialSplitContainer.Panel2.SuspendLayout();
            this.routeMaterialSplitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // routeMaterialSplitContainer
            // 
            resources.ApplyResources(this.routeMaterialSplitContainer, "routeMaterialSplitContainer");
            this.routeMaterialSplitContainer.Name = "routeMaterialSplitContainer";
            // 
            // routeMaterialSplitContainer.Panel1
            // 
            resources.ApplyResources(this.routeMaterialSplitContainer.Panel1, "routeMaterialSplitContainer.Panel1");
            this.routeMaterialSplitContainer.Panel1.Controls.Add(this.label2);
            this.routeMaterialSplitContainer.Panel1.Controls.Add(this.label3);
            this.routeMaterialSplitContainer.Panel1.Controls.Add(this.purposeExpandAllButton);
            this.routeMaterialSplitContainer.Panel1.Controls.Add(this.purposeTreeView);
            this.routeMaterialSplitContainer.Panel1.Controls.Add(this.purposeCollapseAllButton);
            this.routeMaterialSplitContainer.Panel1.Controls.Add(this.purposeUncheckAllButton);
            this.routeMaterialSplitContainer.Panel1.Controls.Add(this.purposeCheckAllButton);
            // 
            // routeMaterialSplitContainer.Panel2
            // 
            resources.ApplyResources(this.routeMaterialSplitContainer.Panel2, "routeMaterialSplitContainer.Panel2");
            this.routeMaterialSplitContainer.Panel2.Controls.Add(this.label4);
            this.routeMaterialSplitContainer.Panel2.Controls.Add(this.priorityRouteListBox);
            this.routeMaterialSplitContainer.Panel2.Controls.Add(this.label1);
            this.routeMaterialSplitContainer.Panel2.Controls.Add(this.priorityRouteUpButton);
            this.routeMaterialSplitContainer.Panel2.Controls.Add(this.priorityRouteDownButton);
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
            // purposeExpandAllButton
            // 
            resources.ApplyResources(this.purposeExpandAllButton, "purposeExpandAllButton");
            this.purposeExpandAllButton.ButtonImageKey = "FolderPlus";
            this.purposeExpandAllButton.FlatStyle = false;
            this.purposeExpandAllButton.Name = "purposeExpandAllButton";
            this.purposeExpandAllButton.ShowImage = true;
            this.purposeExpandAllButton.Vertical = true;
            // 
            // purposeTreeView
            // 
            resources.ApplyResources(this.purposeTreeView, "purposeTreeView");
            this.purposeTreeView.CheckAllButton = this.purposeCheckAllButton;
            this.purposeTreeView.CollapseAllButton = this.purposeCollapseAllButton;
            this.purposeTreeView.ExpandAllButton = this.purposeExpandAllButton;
            this.purposeTreeView.Name = "purposeTreeView";
            this.purposeTreeView.PathSeparator = ".";
            this.purposeTreeView.UncheckAllButton = this.purposeUncheckAllButton;
            // 
            // purposeCheckAllButton
            // 
            resources.ApplyResources(this.purposeCheckAllButton, "purposeCheckAllButton");
            this.purposeCheckAllButton.FlatStyle = false;
            this.purposeCheckAllButton.Name = "purposeCheckAllButton";
            this.purposeCheckAllButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
            // 
            // purposeCollapseAllButton
            // 
            resources.ApplyResources(this.purposeCollapseAllButton, "purposeCollapseAllButton");
            this.purposeCollapseAllButton.ButtonImageKey = "FolderMinus";
            this.purposeCollapseAllButton.FlatStyle = false;
            this.purposeCollapseAllButton.Name = "purposeCollapseAllButton";
            this.purposeCollapseAllButton.ShowImage = true;
            this.purposeCollapseAllButton.Vertical = true;
            // 
            // purposeUncheckAllButton
            // 
            resources.ApplyResources(this.purposeUncheckAllButton, "purposeUncheckAllButton");
            this.purposeUncheckAllButton.FlatStyle = false;
            this.purposeUncheckAllButton.Name = "purposeUncheckAllButton";
            this.purposeUncheckAllButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // priorityRouteListBox
            // 
            resources.ApplyResources(this.priorityRouteListBox, "priorityRouteListBox");
            this.priorityRouteListBox.EnabledRowsMoveInsertByDragDrop = true;
            this.priorityRouteListBox.Name = "priorityRouteListBox";
            this.priorityRouteListBox.RowsDownButton = this.priorityRouteDownButton;
            this.priorityRouteListBox.RowsUpButton = this.priorityRouteUpButton;
            // 
            // priorityRouteDownButton
            // 
            resources.ApplyResources(this.priorityRouteDownButton, "priorityRouteDownButton");
            this.priorityRouteDownButton.ButtonImageKey = "ArrowDown";
            this.priorityRouteDownButton.FlatStyle = false;
            this.priorityRouteDownButton.Name = "priorityRouteDownButton";
            this.priorityRouteDownButton.ShowImage = true;
            this.priorityRouteDownButton.Vertical = true;
            // 
            // priorityRouteUpButton
            // 
            resources.ApplyResources(this.priorityRouteUpButton, "priorityRouteUpButton");
            this.priorityRouteUpButton.ButtonImageKey = "ArrowUp";
            this.priorityRouteUpButton.FlatStyle = false;
            this.priorityRouteUpButton.Name = "priorityRouteUpButton";
            this.priorityRouteUpButton.ShowImage = true;
            this.priorityRouteUpButton.Vertical = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            // 
            // InterferenceAvoidingSettingPriorityDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.routeMaterialSplitContainer);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InterferenceAvoidingSettingPriorityDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.routeMaterialSplitContainer.Panel1.ResumeLayout(false);
            this.routeMaterialSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.routeMaterialSplitContainer)).EndInit();
            this.routeMaterialSplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private ValleLia.Forms.Controls.Label label1;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private ValleLia.Forms.Controls.FlatButton priorityRouteDownButton;
        private ValleLia.Forms.Controls.FlatButton priorityRouteUpButton;
        #region -----------------------------------------------------------------> 현장 전개 추가분
        private ValleLia.Forms.Controls.ListBox priorityRouteListBox;
        #endregion --------------------------------------------------------------> 현장 전개 추가분
        private ValleLia.Forms.Controls.ThreeStateCheckTreeView purposeTreeView;
        private ValleLia.Forms.Controls.Label label3;
        private ValleLia.Forms.Controls.SplitContainer routeMaterialSplitContainer;
        private ValleLia.Forms.Controls.FlatButton purposeCollapseAllButton;
        private ValleLia.Forms.Controls.FlatButton purposeExpandAllButton;
        private ValleLia.Forms.Controls.FlatButton purposeUncheckAllButton;
        private ValleLia.Forms.Controls.FlatButton purposeCheckAllButton;
        #region -----------------------------------------------------------------> 현장 전개 추가분
        private ValleLia.Forms.Controls.Label label2;
        private ValleLia.Forms.Controls.Label label4;
        #endregion --------------------------------------------------------------> 현장 전개 추가분
    }
}
