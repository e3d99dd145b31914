/*
 * Shows a dialog where the user picks which purposes to include, using a two-level check tree
 * built from Application.PurposeList. The top level holds groups and the second level holds
 * purposes. Everything starts checked and expanded. A caller passes the excluded purpose names to
 * SetExcludePurposes, shows the dialog, and then reads the unchecked purpose names back with
 * GetExcludePurposes. Only second-level nodes are read or written, and they are matched by node
 * Name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 接続検査目的設定ダイアログ
    /// </summary>
    public class ConnectInspectPurposeSettingDialog : Form
    {
        private FlatButton uncheckAllButton;
        private FlatButton checkAllButton;
        private FlatButton minusButton;
        private FlatButton plusButton;
        private ThreeStateCheckTreeView purposeTreeView;
        private Button okButton;
        private Button cancelButton;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ConnectInspectPurposeSettingDialog()
        {
            // If construction fails, the partly built form is disposed before the exception is
            // rethrown.
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                // The size after designer layout and font setup becomes the minimum, so the user
                // can only enlarge the dialog. This must run after the designer code, which had
                // set the border to None.
                Size size = this.Size;
                this.MinimumSize = size;
                this.FormBorderStyle = FormBorderStyle.Sizable;

                // ツリービューの初期化
                InitializeTreeView();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// 使用中のリソースを解放する
        /// </summary>
        /// <param name="disposing">マネージリソースを解放する場合は true</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectInspectPurposeSettingDialog));
            this.uncheckAllButton = new FlatButton();
            this.checkAllButton = new FlatButton();
            this.minusButton = new FlatButton();
            this.plusButton = new FlatButton();
            this.purposeTreeView = new ThreeStateCheckTreeView();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // uncheckAllButton
            // 
            resources.ApplyResources(this.uncheckAllButton, "uncheckAllButton");
            this.uncheckAllButton.FlatStyle = false;
            this.uncheckAllButton.Name = "uncheckAllButton";
            this.uncheckAllButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.uncheckAllButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            // 
            // checkAllButton
            // 
            resources.ApplyResources(this.checkAllButton, "checkAllButton");
            this.checkAllButton.FlatStyle = false;
            this.checkAllButton.Name = "checkAllButton";
            this.checkAllButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.checkAllButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            // 
            // minusButton
            // 
            resources.ApplyResources(this.minusButton, "minusButton");
            this.minusButton.ButtonImageKey = "FolderMinus";
            this.minusButton.FlatStyle = false;
            this.minusButton.Name = "minusButton";
            this.minusButton.ShowImage = true;
            this.minusButton.ShowText = false;
            this.minusButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.minusButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            // 
            // plusButton
            // 
            resources.ApplyResources(this.plusButton, "plusButton");
            this.plusButton.ButtonImageKey = "FolderPlus";
            this.plusButton.FlatStyle = false;
            this.plusButton.Name = "plusButton";
            this.plusButton.ShowImage = true;
            this.plusButton.ShowText = false;
            this.plusButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.plusButton.TextVerticalAlignment = FlatButton.TextAlignment.Center;
            // 
            // purposeTreeView
            // 
            resources.ApplyResources(this.purposeTreeView, "purposeTreeView");
            this.purposeTreeView.CheckAllButton = this.checkAllButton;
            this.purposeTreeView.CollapseAllButton = this.minusButton;
            this.purposeTreeView.ExpandAllButton = this.plusButton;
            this.purposeTreeView.Name = "purposeTreeView";
            this.purposeTreeView.PathSeparator = ".";
            this.purposeTreeView.UncheckAllButton = this.uncheckAllButton;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // ConnectInspectPurposeSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.uncheckAllButton);
            this.Controls.Add(this.checkAllButton);
            this.Controls.Add(this.minusButton);
            this.Controls.Add(this.plusButton);
            this.Controls.Add(this.purposeTreeView);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectInspectPurposeSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 差分登録用目的一覧を取得
        /// </summary>
        /// <returns>差分登録用対象外目的一覧</returns>
        public HashSet<string> GetExcludePurposes()
        {
            // Group nodes are never added, and duplicate child names collapse into one entry.
            HashSet<string> retPurpose = new HashSet<string>();
            foreach (TreeNode parentNode in purposeTreeView.Nodes)
            {
                foreach (TreeNode childNode in parentNode.Nodes)
                {
                    if (!purposeTreeView.IsCheckBoxChecked(childNode))
                    {
                        retPurpose.Add(childNode.Name);
                    }
                }
            }

            return retPurpose;
        }

        /// <summary>
        /// 差分登録用目的一覧を設定
        /// </summary>
        /// <param name="purposes">差分登録対象外の目的一覧</param>
        public void SetExcludePurposes(HashSet<string> purposes)
        {
            foreach (TreeNode parentNode in purposeTreeView.Nodes)
            {
                foreach (TreeNode childNode in parentNode.Nodes)
                {
                    // A purpose is checked when its name is absent from the set, so purposes must
                    // not be null. For example, {"A"} unchecks child A and checks every other
                    // child.
                    purposeTreeView.SetCheckBox(childNode, !purposes.Contains(childNode.Name));
                }
                // The group's three-state box is derived from its children, so it must be set
                // after the inner loop.
                purposeTreeView.SetCheckBoxByChild(parentNode);
            }
        }

        /// <summary>
        /// ツリービューの初期化を行う
        /// </summary>
        private void InitializeTreeView()
        {
            TreeNode commonNode;
            foreach (PurposeCategory purCate in Application.PurposeList)
            {
                // グループノードの存在確認
                string groupName = purCate.GroupName;
                // Categories sharing a GroupName merge under one node, because the lookup is by
                // key and returns null when no node has that key.
                commonNode = purposeTreeView.Nodes[groupName];
                if (commonNode == null)
                {
                    // グループノード追加
                    commonNode = new TreeNode();
                    commonNode.Name = purCate.GroupName;
                    commonNode.Text = purCate.DisplayGroupName;
                    purposeTreeView.Nodes.Add(commonNode);
                }

                // 子ノードの作成
                foreach (PurposeItem item in purCate)
                {
                    // 子ノード情報作成
                    TreeNode newChildNode = new TreeNode();
                    newChildNode.Name = item.Name;
                    newChildNode.Text = item.DisplayName;

                    commonNode.Nodes.Add(newChildNode);
                }
            }

            // 全選択する
            purposeTreeView.SetCheckBoxOfAll(true);

            // TreeView 全てを展開
            purposeTreeView.ExpandAll();
        }
    }
}
