/*
 * Handles closing of the local settings dialog and navigation in its settings trees. On OK,
 * OnClosing checks every page across all trees and cancels at the first invalid one. It then
 * exports each page into the shared settings data, works out whether local or sharing settings
 * were edited, and brackets the sharing write with WriteStartDocument/WriteEndDocument before
 * storing and saving. If the close goes ahead, it persists window layout, selection and expansion
 * state, then detaches and disposes the page controls. The tree handlers push selection down from
 * category nodes to a leaf page, create pages lazily and swap the visible panel. ConvertOldIDs
 * adds newer panel IDs for older ones found in the data.
 */
#region namespace

using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using StringCollection = System.Collections.Specialized.StringCollection;
using TreeView = System.Windows.Forms.TreeView;

#endregion

namespace ValleLia.Forms
{
    /// <summary>
    /// ローカル設定ダイアログ
    /// </summary>
    public partial class LocalSettingsDialog : Form, ILocalSettingsDialog, IHelpTopic
    {
        #region メソッドの実装(privateを除く)

        ///<summary>
        /// 古い設定に対応したままになっている部分を内部で新しい設定を元に処理するためのメソッド
        /// 古い設定が存在する場合は、
        /// 古いIDを処理予定の新しいIDに変更し、IDを返す。(古い設定の存在が記憶されていく)
        /// 古い設定が存在しない場合は、        
        /// IDが存在しないIDを返す。</summary>
        private StringCollection ConvertOldIDs(ValleLia.Application.LocalSettingsData data)
        {
            // Holds only the new IDs added for the express panels. The two general-panel IDs are
            // added to data.IDs but not to this result, so IsConvertOldSettings returns false for
            // them. data.IDs itself is changed in place.
            StringCollection result = new StringCollection();

            //カラー設定
            string colorSettingPanelId = "Forms.ColorSettingPanel";
            // For example, if data.IDs holds "Forms.ColorSettingPanel", the general panel ID is
            // appended to data.IDs and nothing is added to result.
            if (data.IDs.Contains(colorSettingPanelId))
            {
                string colorSettingGeneralPanelId = "Forms.ColorSettingGeneralPanel";
                data.IDs.Add(colorSettingGeneralPanelId);
            }
            //図面
            string autoHiddenLinePanelId = "Commands.Drawing.OptionAutoHiddenLinePanel";
            if (data.IDs.Contains(autoHiddenLinePanelId))
            {
                string colorSettingGeneralPanelId = "Commands.Drawing.OptionAutoHiddenLineGeneralPanel";
                data.IDs.Add(colorSettingGeneralPanelId);
            }
            string optionHiddenLinePanelId = "Commands.Drawing.OptionHiddenLinePanel";
            if (data.IDs.Contains(optionHiddenLinePanelId))
            {
                string optionHiddenLinePanelExpressId = "Commands.Drawing.OptionHiddenLineExpressPanel";
                data.IDs.Add(optionHiddenLinePanelExpressId);
                // StringCollection.Add does not check for an existing entry. If the express ID is
                // already present in data.IDs, it ends up there twice.
                result.Add(optionHiddenLinePanelExpressId);
            }
            string printSettingPanelId = "Drawing.PrintSettingPanel";
            if (data.IDs.Contains(printSettingPanelId))
            {
                string printSettingExpressPanelId = "Drawing.PrintSettingExpressPanel";
                // For example, a data set that lists "Drawing.PrintSettingPanel" gains
                // "Drawing.PrintSettingExpressPanel" in both data.IDs and the returned collection.
                data.IDs.Add(printSettingExpressPanelId);
                result.Add(printSettingExpressPanelId);
            }
            //通芯
            string centerLinePanelId = "Entities.Facility.OptionCenterLinePanel";
            if (data.IDs.Contains(centerLinePanelId))
            {
                string centerLineExpressPanelId = "Entities.Facility.OptionCenterLineExpressPanel";
                data.IDs.Add(centerLineExpressPanelId);
                result.Add(centerLineExpressPanelId);
            }
            string questionDisplayPanelId = "Entities.Facility.OptionQuestionDisplayPanel";
            if (data.IDs.Contains(questionDisplayPanelId))
            {
                string questionDisplayExpressPanelId = "Entities.Facility.OptionQuestionDisplayExpressPanel";
                data.IDs.Add(questionDisplayExpressPanelId);
                result.Add(questionDisplayExpressPanelId);
            }
            //基準高さ
            string planHeightPanelId = "Commands.Facility.OptionPlanHeightPanel";
            if (data.IDs.Contains(planHeightPanelId))
            {
                string planHeightExpressPanelId = "Commands.Facility.OptionPlanHeightExpressPanel";
                data.IDs.Add(planHeightExpressPanelId);
                result.Add(planHeightExpressPanelId);
            }
            //配管
            string drawingPipe2PanelId = "Commands.Facility.OptionDrawingPipe2Panel";
            if (data.IDs.Contains(drawingPipe2PanelId))
            {
                string drawingPipeExpressPanelId = "Commands.Facility.OptionDrawingPipeExpressPanel";
                data.IDs.Add(drawingPipeExpressPanelId);
                result.Add(drawingPipeExpressPanelId);
            }
            //ダクト
            string drawingDuctPanelId = "Commands.Facility.OptionDrawingDuctPanel";
            if (data.IDs.Contains(drawingDuctPanelId))
            {
                string drawingDuctExpressPanelId = "Commands.Facility.OptionDrawingDuctExpressPanel";
                data.IDs.Add(drawingDuctExpressPanelId);
                result.Add(drawingDuctExpressPanelId);
            }
            //ディフューザー
            string optionDiffuserPanelId = "Entities.Facility.OptionDiffuserPanel";
            if (data.IDs.Contains(optionDiffuserPanelId))
            {
                string optionDiffuserExpressPanelId = "Entities.Facility.OptionDiffuserExpressPanel";
                data.IDs.Add(optionDiffuserExpressPanelId);
                result.Add(optionDiffuserExpressPanelId);
            }
            //電気配線
            string drawingElectricPanelId = "Commands.Facility.OptionDrawingElectricPanel";
            if (data.IDs.Contains(drawingElectricPanelId))
            {
                string drawingElectricExpressPanelId = "Commands.Facility.OptionDrawingElectricExpressPanel";
                data.IDs.Add(drawingElectricExpressPanelId);
                result.Add(drawingElectricExpressPanelId);
            }
            //スリーブ
            string sleeveSettingPanelId = "Entities.Architecture.SleeveSettingPanel2";
            if (data.IDs.Contains(sleeveSettingPanelId))
            {
                string sleeveSettingPanelExpressId = "Entities.Architecture.SleeveSettingPanelExpress";
                data.IDs.Add(sleeveSettingPanelExpressId);
                result.Add(sleeveSettingPanelExpressId);
            }

            // An empty collection means that none of the listed old IDs were present.
            return result;
        }

        /// <summary>
        /// 古い設定の可能性の時に古い設定か調べるメソッド
        /// </summary>
        private bool IsConvertOldSettings(StringCollection convertPanels, TreeNode node)
        {
            // Matches the node's Name, not its displayed Text. StringCollection.Contains compares
            // case-sensitively.
            if (convertPanels.Contains(node.Name))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        ///　抽象クラス Form から継承されたデータ処理を処理します。
        /// 終了時のイベント。
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // Runs after OnClosing has finished without cancelling, so the sharing document
            // handling is finalized only once the dialog is actually gone.
            ValleLia.Application.SharingSettings.FinallyDocument();
        }

        /// <summary>
        ///　抽象クラス Form から継承されたデータ処理を処理します。
        /// Closing イベントを発生させます。
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Raises the Closing event to subscribers before any validation or export happens
            // here.
            base.OnClosing(e);

            //OKボタンが押されたとき
            if (this.DialogResult == DialogResult.OK)
            {
                //エラー情報を渡す。
                for (int i = 0; i < this.localSettingPageTree.Count; i++)
                {
                    // Trees are category, then subcategory, then an optional page level. When a
                    // subcategory has children, those children carry the pages in Tag. Otherwise
                    // the subcategory node is the page itself. Checking runs in order of tree
                    // index, category, subcategory and page, and stops at the first invalid page.
                    foreach (TreeNode nodeCategory in this.localSettingPageTree[i].Nodes)
                    {
                        foreach (TreeNode nodeSubCategory in nodeCategory.Nodes)
                        {
                            if (nodeSubCategory.FirstNode != null)
                            {
                                foreach (TreeNode nodePage in nodeSubCategory.Nodes)
                                {
                                    ILocalSettingsPanelInvalidSetting controlInvalidSetting = nodePage.Tag as ILocalSettingsPanelInvalidSetting;
                                    if (controlInvalidSetting != null)
                                    {
                                        if (controlInvalidSetting.IsInvalidSettings())
                                        {
                                            // The tab must be switched before selecting the node,
                                            // because TreeView_AfterSelect ignores a selection
                                            // whose tree is not on the current tab. Without this,
                                            // the invalid page would not be shown.
                                            this.tabControlMain.SelectedIndex = i;
                                            this.localSettingPageTree[i].SelectedNode = nodePage;
                                            controlInvalidSetting.ExecuteErrorHandling();
                                            // Cancelling keeps the dialog open. The early return
                                            // also skips the export, the layout saving and the
                                            // page disposal below, so the user can correct the
                                            // page.
                                            e.Cancel = true;
                                            return;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                ILocalSettingsPanelInvalidSetting controlInvalidSetting = nodeSubCategory.Tag as ILocalSettingsPanelInvalidSetting;
                                if (controlInvalidSetting != null)
                                {
                                    if (controlInvalidSetting.IsInvalidSettings())
                                    {
                                        this.tabControlMain.SelectedIndex = i;
                                        this.localSettingPageTree[i].SelectedNode = nodeSubCategory;
                                        controlInvalidSetting.ExecuteErrorHandling();
                                        e.Cancel = true;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }

                //データ更新
                for (int i = 0; i < this.localSettingPageTree.Count; i++)
                {
                    // Export starts only after every page has passed validation, so invalid input
                    // never leaves part of the pages written into data. Pages not yet created have
                    // no panel in Tag and export nothing.
                    foreach (TreeNode nodeCategory in this.localSettingPageTree[i].Nodes)
                    {
                        foreach (TreeNode nodeSubCategory in nodeCategory.Nodes) //2階層目に
                        {
                            if (nodeSubCategory.FirstNode != null) //3階層目があるとき
                            {
                                foreach (TreeNode nodePage in nodeSubCategory.Nodes)
                                {
                                    ILocalSettingsPanel panel = nodePage.Tag as ILocalSettingsPanel;
                                    if (panel != null)
                                    {
                                        panel.ExportSettings(data, status);
                                    }
                                }
                            }
                            else //3階層目がないとき
                            {
                                //入力パネルインターフェイスを持っていたらパネルごとの処理を行う                            
                                ILocalSettingsPanel panel = nodeSubCategory.Tag as ILocalSettingsPanel;
                                if (panel != null)
                                {
                                    panel.ExportSettings(data, status);
                                }
                            }
                        }
                    }
                }


                //一般タブページで、ローカル或いは、共有設定を編集したか調べる
                bool isEditing = false;
                // An edit counts when it was made to the document that is not the active mode.
                // Example: sharing mode checked and the local document edited gives true. Sharing
                // mode unchecked and the sharing document edited also gives true.
                if (this.SharingModeChecked && isEditingLocalDocument) { isEditing = true; }
                else if (!this.SharingModeChecked && (isEditingSharingDocument || isEditing)) { isEditing = true; }

                //Writeイベント処理クラスで判定する内容
                bool isSelectLocalSetting = true;
                // isSelectLocalSetting becomes false only when sharing mode is checked and the
                // sharing document was not edited.
                if (this.SharingModeChecked)
                {
                    if (isEditingSharingDocument)
                    {
                        // A false return from WriteStartDocument cancels the close before anything
                        // is stored, leaving the dialog open.
                        if (!ValleLia.Application.SharingSettings.WriteStartDocument())
                        {
                            e.Cancel = true;
                            return; //Writeイベント処理クラスの戻り値がfalseの場合は何もしない             
                        }
                    }
                    else
                    {
                        isSelectLocalSetting = false;
                    }
                }
                else
                {
                    // With sharing mode off, a write is started only when isEditing is true, which
                    // in this mode means the sharing document was edited.
                    if (isEditing)
                    {
                        if (!ValleLia.Application.SharingSettings.WriteStartDocument())
                        {
                            e.Cancel = true;
                            return; //Writeイベント処理クラスの戻り値がfalseの場合は何もしない             
                        }
                    }
                }

                //ダイアログで設定した内容をローカル設定データに反映する。
                ValleLia.Application.LocalSettingsData.SetData(data, this.SharingModeChecked, isSelectLocalSetting);

                //共有設定データに設定する
                // 共有データの編集は、共有設定データダイアログを閉じる前に行うものとする。
                if (isEditing)
                {
                    byte showSharingDocument = (byte)(!this.SharingModeChecked ? 1 : 0);
                    // The byte is 1 when sharing mode is unchecked, so the flag passed is simply
                    // !SharingModeChecked. Example: mode checked with the local document edited
                    // passes backSharingData with false.
                    ValleLia.Application.LocalSettingsData.SetSharingDocumentData(this.backSharingData, showSharingDocument != 0);
                }

                //Writeイベント
                // 共有データの編集は、共有設定データダイアログを閉じる前に行うものとする。
                if ((this.SharingModeChecked && isEditingSharingDocument) || (!this.SharingModeChecked && isEditing))
                    ValleLia.Application.SharingSettings.WriteEndDocument();

                // In other run modes the in-memory settings are updated but Save is not called.
                if (ValleLia.Application.Info.RunModeIsNormal)
                    ValleLia.Application.LocalSettingsData.Save();
            }
            else
            {
                //Writeイベント処理クラスが終了したかどうか
                if (!ValleLia.Application.SharingSettings.EnabledSharingDocument)
                    this.sharingModeNewDocumentBf = false; //現在の状態で図を開いていない場合は新規で開かない                

                //図を開いていない状態で「新規で図面を開く」は機能しない。
                bool mode = sharingModeNewDocumentBf;
                ValleLia.Application.SharingSettings.SharingModeDocument = mode;
            }

            // Reached on both OK and non-OK closes unless an earlier return cancelled the close.
            // The unlock is tied only to the sharing document having been edited.
            if (isEditingSharingDocument)
            {
                ValleLia.Application.SharingSettings.UnlockDocument();
            }

            // Window size and both splitter positions are saved under fixed keys on every close
            // that is not cancelled.
            ValleLia.Application.Parameters.SetWindowSize(
                "LocalSettingsDialog",
                this);
            ValleLia.Application.Parameters.SetDots(
                "LocalSettingsDialog.SplitContainerGeneralWidth",
                this.splitContainerGeneralMain.SplitterDistance);
            ValleLia.Application.Parameters.SetDots(
                "LocalSettingsDialog.SplitContainerInitDrawingWidth",
                this.splitContainerInitDrawingMain.SplitterDistance);

            // The selected tab goes to TemporaryParameters, while node names and expansion states
            // go to Parameters. All of this is keyed per tree index i, for example
            // "LocalSettingsDialog.0.Page".
            if (this.savePage)
            {
                ValleLia.Application.TemporaryParameters.set_Int32(
                    "LocalSettingsDialog.SelectedTab",
                    this.tabControlMain.SelectedIndex);
                for (int i = 0; i < this.localSettingPageTree.Count; i++)
                {
                    TreeNode node = this.localSettingPageTree[i].SelectedNode;
                    if (node != null)
                    {
                        // For a third-level page, nodeLocation is its subcategory and Category is
                        // taken from the grandparent. For a second-level page, nodeLocation is the
                        // category and SubCategory is stored as an empty string.
                        TreeNode nodeLocation;
                        if (node.Parent != null)
                            nodeLocation = node.Parent; //念のため入るようにしている。
                        else
                            nodeLocation = node;

                        // Example: a page "P" under subcategory "S" in category "C" stores C, S,
                        // P. A page "P" directly under "C" stores C, "", P. A root node "C" itself
                        // stores C, "", C.
                        if (nodeLocation.Parent != null)
                        {
                            ValleLia.Application.Parameters.set_String(
                           "LocalSettingsDialog." + i + ".Category",
                           nodeLocation.Parent.Text);
                            ValleLia.Application.Parameters.set_String(
                                "LocalSettingsDialog." + i + ".SubCategory",
                                nodeLocation.Text);
                            ValleLia.Application.Parameters.set_String(
                                "LocalSettingsDialog." + i + ".Page",
                                node.Text);
                        }
                        else
                        {
                            ValleLia.Application.Parameters.set_String(
                           "LocalSettingsDialog." + i + ".Category",
                           nodeLocation.Text);
                            ValleLia.Application.Parameters.set_String(
                                "LocalSettingsDialog." + i + ".SubCategory",
                                "");
                            ValleLia.Application.Parameters.set_String(
                                "LocalSettingsDialog." + i + ".Page",
                                node.Text);
                        }
                    }
                    // Expansion is recorded for the first two levels only, keyed by node Name.
                    // Subcategories use the "DrawingExpressionDialog.Expand." prefix as written.
                    foreach (TreeNode nodeCategory in this.localSettingPageTree[i].Nodes)
                    {
                        ValleLia.Application.Parameters.set_Boolean(
                            "LocalSettingsDialog.Expand." + nodeCategory.Name,
                            nodeCategory.IsExpanded);
                        foreach (TreeNode nodeSubCategory in nodeCategory.Nodes)
                        {
                            ValleLia.Application.Parameters.set_Boolean(
                                "DrawingExpressionDialog.Expand." + nodeSubCategory.Name,
                                nodeSubCategory.IsExpanded);
                        }
                    }
                }
            }

            // Pages are detached from the panel that belongs to their tree and then disposed.
            // Nodes whose page was never created have a null Tag and are skipped. The Tag still
            // refers to the disposed control afterwards.
            for (int i = 0; i < this.localSettingPageTree.Count; i++)
            {
                foreach (TreeNode nodeCategory in this.localSettingPageTree[i].Nodes)
                {
                    foreach (TreeNode nodeSubCategory in nodeCategory.Nodes)
                    {
                        if (nodeSubCategory.FirstNode != null)
                        {
                            foreach (TreeNode nodePage in nodeSubCategory.Nodes)
                            {
                                UserControl page = nodePage.Tag as UserControl;
                                if (page != null)
                                {
                                    // The tree's Name decides the host panel: "treeViewInitDraw"
                                    // pages live in pagePanelInitDrawing, and every other page
                                    // lives in pagePanelGeneral.
                                    if (nodePage.TreeView.Name == "treeViewInitDraw")
                                        this.pagePanelInitDrawing.Controls.Remove(page);
                                    else
                                        this.pagePanelGeneral.Controls.Remove(page);
                                    page.Dispose();
                                }
                            }
                        }
                        else
                        {
                            UserControl page = nodeSubCategory.Tag as UserControl;
                            if (page != null)
                            {
                                if (nodeSubCategory.TreeView.Name == "treeViewInitDraw")
                                    this.pagePanelInitDrawing.Controls.Remove(page);
                                else
                                    this.pagePanelGeneral.Controls.Remove(page);
                                page.Dispose();
                            }
                        }
                    }
                }
            }
        }

        #region イベント処理

        /// キーボードで親ノードに戻ったとき、前の親ノードの最後の子ノードを選択する。
        private void TreeView_BeforeSelect(TreeView treeView, TreeViewCancelEventArgs e)
        {
            // Acts only on keyboard moves to a root node that is the parent of the current
            // selection, as when pressing up from a category's first child. Example: with
            // categories A (a1, a2) and B (b1) and b1 selected, up targets B and is redirected to
            // a2.
            if (e.Action == TreeViewAction.ByKeyboard && e.Node.Parent == null)
            {
                if (treeView.SelectedNode.Parent == e.Node)
                {
                    // With no previous category, the move to the root is allowed and
                    // TreeView_AfterSelect then pushes the selection down to its first child.
                    if (e.Node.PrevNode != null)
                    {
                        int index = e.Node.PrevNode.Nodes.Count - 1;
                        treeView.SelectedNode = e.Node.PrevNode.Nodes[index];
                        // Cancelling stops the move to the category node. The assignment above has
                        // already raised its own select events for the new node.
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Shared by both trees. Setting SelectedNode inside this method raises AfterSelect again,
        /// so selection cascades down until a leaf is reached.
        /// </summary>
        private void TreeView_AfterSelect(TreeView treeView)
        {
            TreeNode node = treeView.SelectedNode;
            if (node != null)
            {
                //カテゴリ表示切替：のときは次に移動する。
                // 選択ノードが増えたとき
                if (node.Parent == null)
                {
                    // A category with no children stays selected and shows no panel.
                    if (node.Nodes.Count > 0)
                        treeView.SelectedNode = node.Nodes[0];
                    return;
                }

                if (node.FirstNode != null)
                {
                    // Example: selecting subcategory S whose first child has children selects that
                    // child's first child. Otherwise S's first child is selected.
                    if (node.Nodes[0].FirstNode != null)
                        treeView.SelectedNode = node.Nodes[0].FirstNode;
                    else
                        treeView.SelectedNode = node.FirstNode;
                    return;
                }

                // The initial drawing tree acts only while tab 1 is shown and the general tree
                // only while tab 0 is shown. This keeps a hidden tree from swapping panels.
                if (treeView.Name == "treeViewInitDraw")
                {
                    if (tabControlMain.SelectedIndex != 1)
                        return;
                }
                else
                {
                    if (tabControlMain.SelectedIndex != 0)
                        return;
                }

                //最下層ノードを取得し、Contorolを移動して、表示パネルを更新する
                Control panel = node.Tag as Control;
                if (panel == null)
                {
                    // Pages are built on first display. The result may still be null, in which
                    // case the old panel is hidden and nothing is shown.
                    panel = DelayCreatePanel(node);
                }

                Control oldPanel = this.visiblePanel;
                // Reselecting the node already on display changes nothing, so UpdatePanel is not
                // called again for it.
                if (panel != oldPanel)
                {
                    if (oldPanel != null)
                    {
                        oldPanel.Visible = false;
                    }
                    if (panel != null)
                    {
                        panel.Visible = true;
                        ILocalSettingsPanel p = panel as ILocalSettingsPanel;
                        if (p != null)
                        {
                            // Called each time a page becomes visible, passing the dialog so the
                            // page can refresh from its current state.
                            p.UpdatePanel(this);
                        }
                    }
                    this.visiblePanel = panel;

                    // Reached only for nodes below a root, so the parent is never null here. The
                    // title becomes "parent - node".
                    TreeNode parentNode = node.Parent;
                    if (treeView.Name == "treeViewInitDraw")
                        this.titleLabelInitDrawing.Text = parentNode.Text + " - " + node.Text;
                    else
                        this.titleLabelGeneral.Text = parentNode.Text + " - " + node.Text;

                    // The sharing area of the initial drawing page is expanded only for pages
                    // implementing ISharingSettingsPanel while a sharing document is selected.
                    // This happens whichever tree made the selection.
                    if (panel is ISharingSettingsPanel && ValleLia.Application.SharingSettings.SelectedSharingDocument)
                        this.splitContainerInitDrawingPage.Panel1Collapsed = false;
                    else
                        this.splitContainerInitDrawingPage.Panel1Collapsed = true;
                }
            }
        }

        #region イベントハンドラ

        private void TreeViewGeneral_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // Each handler passes its own tree, so the shared logic does not depend on sender.
            TreeView_BeforeSelect(this.treeViewGeneral, e);
        }

        private void TreeViewGeneral_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeView_AfterSelect(this.treeViewGeneral);
        }

        private void TreeViewInitDraw_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            TreeView_BeforeSelect(this.treeViewInitDraw, e);
        }

        private void TreeViewInitDraw_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeView_AfterSelect(this.treeViewInitDraw);
        }

        private void MenuButton_Click(object sender, EventArgs e)
        {
            // The menu button performs the same reset as the reset menu item.
            ResetToolStripMenuItem_Click(sender, e);
        }

        #endregion

#endregion

#endregion
    }
}
