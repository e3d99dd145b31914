/*
 * Shows a dialog where the user picks layouts from a tree and sets cut-out options, and keeps
 * those options in Parameters between uses. The caller fills the tree with SetLayoutGroups and
 * AddLayout, may pre-check one layout with SetSelect, shows the dialog, then reads
 * GetSelectLayouts and SaveToCloud. Load restores each option from Parameters, and FormClosed
 * writes them back whichever way the dialog closed. OnFormClosing refuses an OK close while no
 * layout is checked. The node remembered by SetSelect is shared with the tree's click handler,
 * which keeps that node checked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Drawing;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 図面切り出しの設定ダイアログです。
    /// </summary>
    public partial class CutOutDocumentSettingDialog : Form
    {
        /// <summary>
        /// 現在のエンティティ検索設定を保持します。
        /// </summary>
        private uint currentLayoutID = 0;

        /// <summary>
        /// 現在の図形検索設定を保持します。
        /// </summary>
        private TreeNode currentLayouNnode = null;

        /// <summary>
        /// クラウド出力ボタンを押したかどうかのフラグを管理します。
        /// </summary>
        private bool saveToCloud = false;

        /// <summary>
        /// SaveToCloudプロパティでクラウド出力ボタンを押したかどうかを取得します。
        /// </summary>
        public bool SaveToCloud
        {
            // True only when the cloud button was the last of the two closing buttons pressed.
            // okButton_Click resets it, so a cloud press refused by OnFormClosing followed by OK
            // yields false.
            get { return this.saveToCloud; }
        }

        /// <summary>
        /// フォームの新しいインスタンスを初期化します
        /// </summary>
        public CutOutDocumentSettingDialog()
        {
            // Stays false if any step below throws, so the finally block releases the base form
            // before the exception leaves the constructor.
            bool initialized = false;

            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                // The designer builds the form borderless, and this switches it to a resizable
                // border. The next line then takes the current size as the minimum, so the form
                // cannot be shrunk below the size it has after font setup.
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
                this.MinimumSize = this.Size;
                // The image list starts with only the icon under the key used for group nodes.
                // AddLayout appends one icon per tab color as needed.
                this.treeViewEntitySearch.ImageList = ValleLia.Application.Images.CreateSmallIconList(new string[] { "LayoutTabGroup" });
                // With the academic option on, the cloud button is hidden, so SaveToCloud can only
                // stay false.
                if (Info.AcademicOption)
                {
                    this.saveToCloudButton.Visible = false;
                }
                // Keeps the form reachable up to this point; the same call ends most methods
                // below.
                GC.KeepAlive(this);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    // Calls the base Form disposal directly, and the exception then continues out
                    // of the constructor.
                    base.Dispose(true);
                }
            }
        }

        #region オーバーライドメソッド

        private void DisposeComponents()
        {
            // components is null until InitializeComponent runs, hence the null-conditional call.
            // Dispose calls this only when disposing is true.
            this.components?.Dispose();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// [Dialog] 終了時のイベントハンドラです。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Both the OK button and the cloud button produce an OK result. A cancel closes with a
            // different result and skips this check, so it can close with nothing selected.
            if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                List<uint> IDs = GetSelectLayouts();
                if (IDs == null || IDs.Count == 0)
                {
                    ValleLia.Application.MessageBox.ShowInformation("レイアウトが選択されていません。", this.Text);
                    // Setting Cancel keeps the dialog open, so FormClosed does not run and no
                    // settings are saved yet.
                    e.Cancel = true;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// [Dialog] 図面ノード
        /// </summary>
        /// <param name="groupNames"></param>
        public void SetLayoutGroups(string[] groupNames)
        {
            // A null array adds nothing. Each name becomes a top-level node keyed by that name, so
            // AddLayout can find it by key. Repeated names create separate nodes, and a lookup by
            // key returns the first of them.
            if (groupNames != null)
            {
                for (int index = 0; index < groupNames.Length; index++)
                {
                    string tabGroupName = groupNames[index];
                    TreeNode groupNode = this.treeViewEntitySearch.Nodes.Add(tabGroupName, tabGroupName, "LayoutTabGroup", "LayoutTabGroup");
                    this.treeViewEntitySearch.SetCheckBox(groupNode, false);
                    groupNode.Expand();
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// [Dialog] ツリーにレイアウトを追加します。
        /// </summary>
        /// <param name="layout"></param>
        public void AddLayout(Layout layout)
        {
            // Null layouts and layouts with TabHide set are skipped, so they never appear in the
            // tree or in GetSelectLayouts.
            if (layout != null && !layout.TabHide)
            {
                string tabGroupName = layout.TabGroup;
                // A layout without a group goes under a fixed default group name, which is created
                // like any other group if it is missing.
                if (string.IsNullOrEmpty(tabGroupName))
                {
                    tabGroupName = "レイアウトグループ1";
                }
                // Groups not added by SetLayoutGroups are created here on demand, unchecked, and
                // the group node is expanded further below.
                TreeNode tabGroupNode = treeViewEntitySearch.Nodes[tabGroupName];
                if (tabGroupNode == null)
                {
                    tabGroupNode = this.treeViewEntitySearch.Nodes.Add(tabGroupName, tabGroupName, "LayoutTabGroup", "LayoutTabGroup");
                    this.treeViewEntitySearch.SetCheckBox(tabGroupNode, false);
                }

                // Icons are keyed by the string form of the tab color, so each color's icon is
                // built and added only once. Later layouts with the same color reuse it.
                string imageKey = layout.TabColor.ToString();
                if (!this.treeViewEntitySearch.ImageList.Images.ContainsKey(imageKey))
                {
                    this.treeViewEntitySearch.ImageList.Images.Add(imageKey, Images.GetLayoutIcon(layout.TabColor));
                }

                string name = layout.Name;
                var node = tabGroupNode.Nodes.Add(name, name, imageKey, imageKey);
                // The Layout stored in Tag is what GetSelectLayouts and SetSelect read; both
                // ignore nodes without a Layout tag.
                node.Tag = layout;
                this.treeViewEntitySearch.SetCheckBox(node, false);
                tabGroupNode.Expand();

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// [Dialog] 選択した図面ノードのオブジェクトを取得します。
        /// </summary>
        public List<uint> GetSelectLayouts()
        {
            // Scans only the two levels AddLayout builds: group nodes and their layout children.
            // For example, checked layouts with IDs 5, 0 and 5 give [5], because ID 0 is dropped
            // and repeats are skipped. Never returns null; an empty list means nothing is checked.
            List<uint> layoutIDs = new List<uint>();
            foreach (TreeNode tabGroupNode in this.treeViewEntitySearch.Nodes)
            {
                foreach (TreeNode node in tabGroupNode.Nodes)
                {
                    if (this.treeViewEntitySearch.IsCheckBoxChecked(node))
                    {
                        Layout layout = node.Tag as Layout;
                        if (layout != null)
                        {
                            uint id = layout.ID;
                            if (id != 0 && !layoutIDs.Contains(id))
                            {
                                layoutIDs.Add(layout.ID);
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return layoutIDs;
        }

        /// <summary>
        /// [Dialog] 指定IDの図面にチェックを付けます。
        /// </summary>
        public void SetSelect(uint id)
        {
            // break leaves only the inner loop, so every group is still searched. If several
            // groups hold a layout with this ID, each one is checked and the last becomes the
            // remembered node. If none matches, the remembered node is left unchanged.
            foreach (TreeNode tabGroupNode in this.treeViewEntitySearch.Nodes)
            {
                foreach (TreeNode node in tabGroupNode.Nodes)
                {
                    Layout layout = node.Tag as Layout;
                    if (layout != null && layout.ID == id)
                    {
                        this.currentLayouNnode = node;
                        this.treeViewEntitySearch.SetCheckBox(node, true);
                        // Refreshes the group's three-state checkbox so it reflects its children
                        // after this child is checked.
                        this.treeViewEntitySearch.UpdateCheckBoxOfParentNode(node);
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
        }

        #endregion

        #region イベント

        #region ダイアログ関連

        /// <summary>
        /// Each setting has a default that is used when no value has been stored yet.
        /// </summary>
        private void CutOutDocumentSettingDialog_Load(object sender, EventArgs e)
        {
            // 図面切り出し設定
            // “切り出した図面を外部図面として格納する”
            this.checkBoxCutOutExternal.Checked = Parameters.GetBoolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsCutOutDocumentExternal", true);
            // “図面名にフルパスを使用する”
            bool isFullPath = Parameters.GetBoolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsCutOutDocumentFullPath", false);
            // Both radios are set explicitly, so exactly one of the pair starts checked.
            this.radioButtonCutOutFullPath.Checked = isFullPath;
            this.radioButtonCutOutRelativePath.Checked = !isFullPath;
            // “切り出した図面ファイルを表示”
            this.checkBoxCutOutVisible.Checked = Parameters.GetBoolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsCutOutDocumentVisible", true);
            // “取出図面を配置した図面を外部図面として格納する”
            this.checkBoxThisExternal.Checked = Parameters.GetBoolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsThisDocumentExternal", true);
            // “図面名にフルパスを使用する”
            bool isThisFullPath = Parameters.GetBoolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsThisDocumentFullPath", false);
            this.radioButtonThisFullPath.Checked = isThisFullPath;
            this.radioButtonThisRelativePath.Checked = !isThisFullPath;
            // “切り出した図面ファイルを表示”
            this.checkBoxThisVisible.Checked = Parameters.GetBoolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsThisDocumentVisible", true);
            // “取出図面に配置するエンティティ”
            int cutOutEntityMode = Parameters.GetInt32("Cmd.Drawing.CutOutDocumentSettingDialog.CutOutEntityMode", 1);
            // Mode 0 means no online entity. Setting the online box to false raises no
            // CheckedChanged because the box starts unchecked, so the radios are disabled by hand
            // here. Modes 1 to 3 check the box, and its handler then enables the radios. Any other
            // stored value leaves the box unchecked with no radio checked, and closing then saves
            // mode 0.
            if (cutOutEntityMode == 0)
            {
                this.checkBoxOnlineEntity.Checked = false;
                this.radioButtonDivide.Checked = true;
                this.radioButtonDivide.Enabled = false;
                this.radioButtonEntity.Enabled = false;
                this.radioButtonDuplication.Enabled = false;
            }
            else if (cutOutEntityMode == 1)
            {
                this.checkBoxOnlineEntity.Checked = true;
                this.radioButtonDivide.Checked = true;
            }
            else if (cutOutEntityMode == 2)
            {
                this.checkBoxOnlineEntity.Checked = true;
                this.radioButtonEntity.Checked = true;
            }
            else if (cutOutEntityMode == 3)
            {
                this.checkBoxOnlineEntity.Checked = true;
                this.radioButtonDuplication.Checked = true;
            }
            // “部材詳細図（平面図）を対象にする”
            this.checkBoxViewOnly.Checked = Parameters.GetBoolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsViewOnly", true);
            // "対象図面を平面のみに絞込む"
            this.checkBoxPlaneViewOnly.Checked = Parameters.GetBoolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsPlaneViewOnly", true);
            // "材料番号、重心座標出力"
            this.checkBoxOutputCG.Checked = Parameters.GetBoolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsOutputCG", true);
            // "値集計結果を出力する"
            this.checkBoxOutputEntityTree.Checked = Parameters.GetBoolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsOutputEntityTree", true);
            // "構造計算結果を出力する"
            this.checkBoxOutputCalculation.Checked = Parameters.GetBoolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsOutputCalculation", true);

            // Checked raises CheckedChanged only when the value changes, and both boxes start
            // unchecked. A stored false would therefore leave the dependent controls enabled, so
            // the handlers are called directly to sync them in every case. They ignore their
            // arguments, so null is passed.
            this.checkBoxCutOutExternal_CheckedChanged(null, null);
            this.checkBoxThisExternal_CheckedChanged(null, null);
        }

        /// <summary>
        /// Runs on every close, including Cancel, so options changed before cancelling are still
        /// stored.
        /// </summary>
        private void CutOutDocumentSettingDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // 図面切り出し設定
            // “切り出した図面を外部図面として格納する”
            Parameters.set_Boolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsCutOutDocumentExternal", this.checkBoxCutOutExternal.Checked);
            // “図面名にフルパスを使用する”
            Parameters.set_Boolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsCutOutDocumentFullPath", this.radioButtonCutOutFullPath.Checked);
            // “切り出した図面ファイルを表示”
            Parameters.set_Boolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsCutOutDocumentVisible", this.checkBoxCutOutVisible.Checked);
            // “取出図面を配置した図面を外部図面として格納する”
            Parameters.set_Boolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsThisDocumentExternal", this.checkBoxThisExternal.Checked);
            // “図面名にフルパスを使用する”
            Parameters.set_Boolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsThisDocumentFullPath", this.radioButtonThisFullPath.Checked);
            // “切り出した図面ファイルを表示”
            Parameters.set_Boolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsThisDocumentVisible", this.checkBoxThisVisible.Checked);
            // “取出図面に配置するエンティティ”
            if (this.checkBoxOnlineEntity.Checked == false)
            {
                // スタティックエンティティ
                Parameters.set_Int32("Cmd.Drawing.CutOutDocumentSettingDialog.CutOutEntityMode", 0);
            }
            else
            {
                // The radios are tested in this order. If none is checked, no mode is written and
                // the previously stored mode stays.
                if (this.radioButtonDivide.Checked)
                {
                    // オンラインエンティティ（分割）
                    Parameters.set_Int32("Cmd.Drawing.CutOutDocumentSettingDialog.CutOutEntityMode", 1);
                }
                else if (this.radioButtonEntity.Checked)
                {
                    // オンラインエンティティ（エンティティ単位）
                    Parameters.set_Int32("Cmd.Drawing.CutOutDocumentSettingDialog.CutOutEntityMode", 2);
                }
                else if (this.radioButtonDuplication.Checked)
                {
                    // オンラインエンティティ（重複取出図）
                    Parameters.set_Int32("Cmd.Drawing.CutOutDocumentSettingDialog.CutOutEntityMode", 3);
                }
            }
            // “部材詳細図（平面図）を対象にする”
            Parameters.set_Boolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsViewOnly", this.checkBoxViewOnly.Checked);
            // "対象図面を平面のみに絞込む"
            Parameters.set_Boolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsPlaneViewOnly", this.checkBoxPlaneViewOnly.Checked);
            // "材料番号、重心座標出力"
            Parameters.set_Boolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsOutputCG", this.checkBoxOutputCG.Checked);
            // "値集計結果を出力する"
            Parameters.set_Boolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsOutputEntityTree", this.checkBoxOutputEntityTree.Checked);
            // "構造計算結果を出力する"
            Parameters.set_Boolean("Cmd.Drawing.CutOutDocumentSettingDialog.IsOutputCalculation", this.checkBoxOutputCalculation.Checked);
            GC.KeepAlive(this);
        }
        #endregion

        #region コントロールイベント

        /// <summary>
        /// The three placement radios are usable only while the online entity box is checked. The
        /// checked radio keeps its state while disabled, and FormClosed ignores it then.
        /// </summary>
        private void checkBoxOnlineEntity_CheckedChanged(object sender, EventArgs e)
        {
            this.radioButtonEntity.Enabled = this.checkBoxOnlineEntity.Checked;
            this.radioButtonDivide.Enabled = this.checkBoxOnlineEntity.Checked;
            this.radioButtonDuplication.Enabled = this.checkBoxOnlineEntity.Checked;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The path-style radios and the visibility box for the cut-out drawing are usable only
        /// while its external box is checked.
        /// </summary>
        private void checkBoxCutOutExternal_CheckedChanged(object sender, EventArgs e)
        {
            this.radioButtonCutOutFullPath.Enabled = this.checkBoxCutOutExternal.Checked;
            this.radioButtonCutOutRelativePath.Enabled = this.checkBoxCutOutExternal.Checked;
            this.checkBoxCutOutVisible.Enabled = this.checkBoxCutOutExternal.Checked;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Applies the same rule to the second set of path and visibility controls, tied to
        /// checkBoxThisExternal.
        /// </summary>
        private void checkBoxThisExternal_CheckedChanged(object sender, EventArgs e)
        {
            this.radioButtonThisFullPath.Enabled = this.checkBoxThisExternal.Checked;
            this.radioButtonThisRelativePath.Enabled = this.checkBoxThisExternal.Checked;
            this.checkBoxThisVisible.Enabled = this.checkBoxThisExternal.Checked;
            GC.KeepAlive(this);
        }

        #endregion

        #region TreeView

        private void treeViewEntitySearch_CheckBoxClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // After any checkbox click in the tree, the node remembered by SetSelect is checked
            // again unless the tree reports it indeterminate, so that layout stays selected. Its
            // group's state is then refreshed.
            if (this.treeViewEntitySearch.GetCheckBoxState(this.currentLayouNnode) != ValleLia.Forms.Controls.ThreeStateCheckTreeView.CheckBoxState.Indeterminate)
            {
                this.treeViewEntitySearch.SetCheckBox(this.currentLayouNnode, true);
                this.treeViewEntitySearch.UpdateCheckBoxOfParentNode(this.currentLayouNnode);
            }
            GC.KeepAlive(this);
        }
        #endregion

        /// <summary>
        /// [Button] OKボタン
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            // The button's own DialogResult is also OK. Clearing the flag makes OK win over an
            // earlier cloud press whose close was refused.
            this.DialogResult = DialogResult.OK;
            this.saveToCloud = false;
            return;
        }

        /// <summary>
        /// [Button] クラウドに保存ボタン
        /// </summary>
        private void saveToCloudButton_Click(object sender, EventArgs e)
        {
            // This flat button has no DialogResult of its own, so setting the form's result here
            // is what closes the modal dialog. OnFormClosing still checks the selection first.
            this.DialogResult = DialogResult.OK;
            this.saveToCloud = true;
            return;
        }
        #endregion
    }
}
