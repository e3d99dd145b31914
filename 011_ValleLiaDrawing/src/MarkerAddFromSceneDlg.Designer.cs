namespace ValleLia.Drawing
{
    partial class MarkerAddFromSceneDlg
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarkerAddFromSceneDlg));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxScene = new System.Windows.Forms.GroupBox();
            this.buttonClearAll = new ValleLia.Forms.Controls.FlatButton();
            this.buttonSelectAll = new ValleLia.Forms.Controls.FlatButton();
            this.buttonExpand = new ValleLia.Forms.Controls.FlatButton();
            this.buttonCollapse = new ValleLia.Forms.Controls.FlatButton();
            this.treeView = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            this.groupBoxScene.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.ButtonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // groupBoxScene
            // 
            resources.ApplyResources(this.groupBoxScene, "groupBoxScene");
            this.groupBoxScene.Controls.Add(this.buttonClearAll);
            this.groupBoxScene.Controls.Add(this.buttonSelectAll);
            this.groupBoxScene.Controls.Add(this.buttonExpand);
            this.groupBoxScene.Controls.Add(this.buttonCollapse);
            this.groupBoxScene.Controls.Add(this.treeView);
            this.groupBoxScene.Name = "groupBoxScene";
            this.groupBoxScene.TabStop = false;
            // 
            // buttonClearAll
            // 
            resources.ApplyResources(this.buttonClearAll, "buttonClearAll");
            this.buttonClearAll.FlatStyle = false;
            this.buttonClearAll.Name = "buttonClearAll";
            this.buttonClearAll.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonClearAll.TextSingleLine = true;
            // 
            // buttonSelectAll
            // 
            resources.ApplyResources(this.buttonSelectAll, "buttonSelectAll");
            this.buttonSelectAll.FlatStyle = false;
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonSelectAll.TextSingleLine = true;
            // 
            // buttonExpand
            // 
            resources.ApplyResources(this.buttonExpand, "buttonExpand");
            this.buttonExpand.ButtonImageKey = "FolderPlus";
            this.buttonExpand.FlatStyle = false;
            this.buttonExpand.Name = "buttonExpand";
            this.buttonExpand.ShowImage = true;
            this.buttonExpand.ShowText = false;
            // 
            // buttonCollapse
            // 
            resources.ApplyResources(this.buttonCollapse, "buttonCollapse");
            this.buttonCollapse.ButtonImageKey = "FolderMinus";
            this.buttonCollapse.FlatStyle = false;
            this.buttonCollapse.Name = "buttonCollapse";
            this.buttonCollapse.ShowImage = true;
            this.buttonCollapse.ShowText = false;
            // 
            // treeView
            // 
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.CheckAllButton = this.buttonSelectAll;
            this.treeView.CollapseAllButton = this.buttonCollapse;
            this.treeView.ExpandAllButton = this.buttonExpand;
            this.treeView.Name = "treeView";
            this.treeView.UncheckAllButton = this.buttonClearAll;
            // 
            // MarkerAddFromSceneDlg
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.groupBoxScene);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MarkerAddFromSceneDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBoxScene.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBoxScene;
        private ValleLia.Forms.Controls.FlatButton buttonExpand;
        private ValleLia.Forms.Controls.FlatButton buttonCollapse;
        private ValleLia.Forms.Controls.ThreeStateCheckTreeView treeView;
        private ValleLia.Forms.Controls.FlatButton buttonSelectAll;
        private ValleLia.Forms.Controls.FlatButton buttonClearAll;
    }
}
