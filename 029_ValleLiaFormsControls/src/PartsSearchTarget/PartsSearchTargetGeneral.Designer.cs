namespace ValleLia.Forms.Controls.PartsSearchTarget
{
    partial class PartsSearchTargetGeneral
    {
        private FlatButton checkallButtonFloor;
        private FlatButton uncheckallButtonFloor;
        private FlatButton minusButtonFloor;
        private FlatButton plusButtonFloor;
        private ThreeStateCheckTreeView treeView;

        /// <summary>
        /// 必要なデザイナ変数
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップする
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッド
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsSearchTargetGeneral));
            this.checkallButtonFloor = new FlatButton();
            this.uncheckallButtonFloor = new FlatButton();
            this.minusButtonFloor = new FlatButton();
            this.plusButtonFloor = new FlatButton();
            this.treeView = new ThreeStateCheckTreeView();
            this.SuspendLayout();
            // 
            // checkallButtonFloor
            // 
            resources.ApplyResources(this.checkallButtonFloor, "checkallButtonFloor");
            this.checkallButtonFloor.FlatStyle = false;
            this.checkallButtonFloor.Name = "checkallButtonFloor";
            this.checkallButtonFloor.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.checkallButtonFloor.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            // 
            // uncheckallButtonFloor
            // 
            resources.ApplyResources(this.uncheckallButtonFloor, "uncheckallButtonFloor");
            this.uncheckallButtonFloor.FlatStyle = false;
            this.uncheckallButtonFloor.Name = "uncheckallButtonFloor";
            this.uncheckallButtonFloor.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.uncheckallButtonFloor.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            // 
            // minusButtonFloor
            // 
            resources.ApplyResources(this.minusButtonFloor, "minusButtonFloor");
            this.minusButtonFloor.ButtonImageKey = "FolderMinus";
            this.minusButtonFloor.FlatStyle = false;
            this.minusButtonFloor.Name = "minusButtonFloor";
            this.minusButtonFloor.ShowImage = true;
            this.minusButtonFloor.ShowText = false;
            this.minusButtonFloor.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.minusButtonFloor.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            // 
            // plusButtonFloor
            // 
            resources.ApplyResources(this.plusButtonFloor, "plusButtonFloor");
            this.plusButtonFloor.ButtonImageKey = "FolderPlus";
            this.plusButtonFloor.FlatStyle = false;
            this.plusButtonFloor.Name = "plusButtonFloor";
            this.plusButtonFloor.ShowImage = true;
            this.plusButtonFloor.ShowText = false;
            this.plusButtonFloor.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.plusButtonFloor.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            // 
            // treeView
            // 
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.CheckAllButton = this.checkallButtonFloor;
            this.treeView.CollapseAllButton = this.minusButtonFloor;
            this.treeView.ExpandAllButton = this.plusButtonFloor;
            this.treeView.KeepSelectAfterCollapseAll = false;
            this.treeView.Name = "treeView";
            this.treeView.UncheckAllButton = this.uncheckallButtonFloor;
            // 
            // PartsSearchTargetGeneral
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkallButtonFloor);
            this.Controls.Add(this.uncheckallButtonFloor);
            this.Controls.Add(this.minusButtonFloor);
            this.Controls.Add(this.plusButtonFloor);
            this.Controls.Add(this.treeView);
            this.Name = "PartsSearchTargetGeneral";
            this.ResumeLayout(false);
        }
    }
}
