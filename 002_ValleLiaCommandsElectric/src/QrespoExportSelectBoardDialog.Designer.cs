using System.Drawing;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 出力する盤を選択するダイアログ
    /// </summary>
    partial class QrespoExportSelectBoardDialog
    {
        /// <summary>
        /// リソースのクリーンアップ
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// Designer のサポートに必要なメソッド
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.treeViewBoards = new ValleLia.Forms.Controls.ThreeStateCheckTreeView();
            this.buttonSelectAll = new ValleLia.Forms.Controls.FlatButton();
            this.buttonCollapse = new ValleLia.Forms.Controls.FlatButton();
            this.buttonExpand = new ValleLia.Forms.Controls.FlatButton();
            this.buttonSelectClear = new ValleLia.Forms.Controls.FlatButton();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(144, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "出力する盤を選択してください";
            // 
            // treeViewBoards
            // 
            this.treeViewBoards.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewBoards.CheckAllButton = this.buttonSelectAll;
            this.treeViewBoards.CollapseAllButton = this.buttonCollapse;
            this.treeViewBoards.ExpandAllButton = this.buttonExpand;
            this.treeViewBoards.Indent = 19;
            this.treeViewBoards.Location = new System.Drawing.Point(12, 24);
            this.treeViewBoards.Name = "treeViewBoards";
            this.treeViewBoards.Size = new System.Drawing.Size(260, 174);
            this.treeViewBoards.TabIndex = 1;
            this.treeViewBoards.UncheckAllButton = this.buttonSelectClear;
            this.treeViewBoards.UnCheckAllButtonClick += new System.EventHandler(this.TreeViewBoards_UnCheckAllButtonClick);
            this.treeViewBoards.CheckAllButtonClick += new System.EventHandler(this.TreeViewBoards_CheckAllButtonClick);
            this.treeViewBoards.CheckBoxClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeViewBoards_CheckBoxClick);
            // 
            // buttonSelectAll
            // 
            this.buttonSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSelectAll.ButtonText = "すべて選択";
            this.buttonSelectAll.Enabled = false;
            this.buttonSelectAll.FlatStyle = false;
            this.buttonSelectAll.Location = new System.Drawing.Point(111, 201);
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.Size = new System.Drawing.Size(80, 22);
            this.buttonSelectAll.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonSelectAll.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // buttonCollapse
            // 
            this.buttonCollapse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCollapse.ButtonImageKey = "FolderMinus";
            this.buttonCollapse.Enabled = false;
            this.buttonCollapse.FlatStyle = false;
            this.buttonCollapse.Location = new System.Drawing.Point(34, 201);
            this.buttonCollapse.Name = "buttonCollapse";
            this.buttonCollapse.ShowImage = true;
            this.buttonCollapse.ShowText = false;
            this.buttonCollapse.Size = new System.Drawing.Size(22, 22);
            this.buttonCollapse.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonCollapse.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // buttonExpand
            // 
            this.buttonExpand.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonExpand.ButtonImageKey = "FolderPlus";
            this.buttonExpand.Enabled = false;
            this.buttonExpand.FlatStyle = false;
            this.buttonExpand.Location = new System.Drawing.Point(12, 201);
            this.buttonExpand.Name = "buttonExpand";
            this.buttonExpand.ShowImage = true;
            this.buttonExpand.ShowText = false;
            this.buttonExpand.Size = new System.Drawing.Size(22, 22);
            this.buttonExpand.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonExpand.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // buttonSelectClear
            // 
            this.buttonSelectClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSelectClear.ButtonText = "すべて解除";
            this.buttonSelectClear.Enabled = false;
            this.buttonSelectClear.FlatStyle = false;
            this.buttonSelectClear.Location = new System.Drawing.Point(192, 201);
            this.buttonSelectClear.Name = "buttonSelectClear";
            this.buttonSelectClear.Size = new System.Drawing.Size(80, 22);
            this.buttonSelectClear.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonSelectClear.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new System.Drawing.Point(116, 226);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 5;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(197, 226);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "キャンセル";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // QrespoExportSelectBoardDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.buttonCollapse);
            this.Controls.Add(this.buttonExpand);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonSelectClear);
            this.Controls.Add(this.buttonSelectAll);
            this.Controls.Add(this.treeViewBoards);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QrespoExportSelectBoardDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "出力する盤";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
