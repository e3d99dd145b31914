/*
 * Shows scenes as a two-level checkable tree and returns the ones the user checks. SetTree is
 * called once from the constructor. It makes one root per distinct third tuple item and one child
 * per tuple, and stores the tuple in the child's Tag. GetCheckedScenes reads those Tags back, so
 * it relies on that layout. SetTabChecked and SetCheckAll change the check marks from outside.
 */
using ValleLia.Forms.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
    /// <summary>
    /// カレントドキュメントのすべてのシーンをツリーリストにて指定するダイアログ
    /// </summary>
    public partial class MarkerAddFromSceneDlg : Form
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="scenes">フォルダ,ファイル,シーン名の配列</param>
        public MarkerAddFromSceneDlg(List<Tuple<string, string, string>> scenes)
        {
            InitializeComponent();

            // The designer sets the border to None. Making it Sizable and then copying Size into
            // MinimumSize lets the user enlarge the dialog but not shrink it below its initial
            // size.
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimumSize = Size;

            Application.DpiHelper.SetupDefaultFont(this);
            treeView.ImageList = Application.SmallImages.CreateImageList(16, 16, new string[] { "Folder", "Tab", "File" });
 
            SetTree(scenes);
        }

        /// <summary>
        /// 指定されているシーンのフォルダ,ファイル,シーン名の配列を返す
        /// </summary>
        /// <returns>指定されているシーンのフォルダ,ファイル,シーン名の配列</returns>
        public List<Tuple<string, string, string>> GetCheckedScenes()
        {
            var sceneList = new List<Tuple<string, string, string>>();

            // Only roots and their direct children are visited, and a checked child whose Tag is
            // not a scene tuple is skipped.
            foreach (TreeNode tabNode in treeView.Nodes)
            {
                foreach (TreeNode node in tabNode.Nodes)
                {
                    if (treeView.IsCheckBoxChecked(node))
                    {
                        if (node.Tag is Tuple<string, string, string> scene)
                        {
                            sceneList.Add(scene);
                        }
                    }
                }
            }

            return sceneList;
        }

        /// <summary>
        /// 指定のタブを指定チェック状態にする
        /// </summary>
        /// <param name="tabName">タブ名</param>
        public void SetTabChecked(string tabName)
        {
            // Roots are keyed by the third tuple item, so a name that matches no root changes
            // nothing.
            if (!treeView.Nodes.ContainsKey(tabName)) { return; }
            var tab = treeView.Nodes[tabName];
            if (tab == null) { return; }

            // Checking the root alone is not enough. The child update checks its scenes, the
            // parent update refreshes the marks above it, and setting TopNode scrolls the tab into
            // view.
            treeView.SetCheckBox(tab, true);
            treeView.UpdateCheckBoxOfChildNode(tab);
            treeView.UpdateCheckBoxOfParentNode(tab);
            treeView.TopNode = tab;
        }

        /// <summary>
        /// 全てのチェック状態を指定する
        /// </summary>
        /// <param name="checked">指定したいチェックボックスの状態</param>
        public void SetCheckAll(bool @checked)
        {
            treeView.SetCheckBoxOfAll(@checked);
        }

        /// <summary>
        /// フォルダ,ファイル,シーン名の配列に従ってツリーを構成する
        /// </summary>
        /// <param name="scenes">フォルダ,ファイル,シーン名の配列</param>
        private void SetTree(List<Tuple<string, string, string>> scenes)
        {
            // A null list leaves the existing tree as it is.
            if (scenes != null)
            {
                treeView.Nodes.Clear();

                foreach (var sceneItem in scenes)
                {
                    TreeNode tab;

                    // Tuples that share a third item share one root, which is created unchecked
                    // the first time that item appears.
                    if (!treeView.Nodes.ContainsKey(sceneItem.Item3))
                    {// タブのノードがなかった場合
                        string tabIconKey = "Tab";  // タブのアイコン
                        tab = treeView.Nodes.Add(sceneItem.Item3, sceneItem.Item3, tabIconKey, tabIconKey);
                        treeView.SetCheckBox(tab, false);
                    }
                    else
                    {// タブのノードがあった場合
                        tab = treeView.Nodes[sceneItem.Item3];
                    }

                    if (tab == null) { continue; }

                    // タブの下に同じファイル名のノードがある場合、パス名に番号を付与して重複しないキーにする
                    string fullpathname = sceneItem.Item2;
                    bool isUnique = false;
                    // Tries the bare second item first, then "name (2)" through "name (998)"; the
                    // text built when i is 999 is never tested. For example, a third "a.dwg" under
                    // one tab finds "a.dwg" and "a.dwg (2)" taken and gets the key "a.dwg (3)".
                    for (int i = 2; i < 1000; i++)
                    {// 無限ループでないかの確認

                        if (!tab.Nodes.ContainsKey(fullpathname))
                        {// 同じキーのノードがなければ終わり
                            isUnique = true;
                            break;
                        }

                        // 同じキーのノードがあれば番号を付与したノードキーを生成する
                        fullpathname = string.Format("{0} ({1})", sceneItem.Item2, i);
                    }

                    // If every candidate key is taken, the tuple is left out of the tree.
                    if (!isUnique) { continue; }

                    string fileIconKey = "File";    // ファイルのアイコン
                    // Only the key carries the number suffix. The shown text is always the bare
                    // second item, so duplicates look alike in the tree.
                    var node = tab.Nodes.Add(fullpathname, sceneItem.Item2, fileIconKey, fileIconKey);
                    if (node != null)
                    {
                        node.Tag = sceneItem;
                        treeView.SetCheckBox(node, false);
                    }
                }

                treeView.ExpandAll();
            }
        }

        /// <summary>
        /// OK ボタンが押下された時のイベントハンドラ
        /// </summary>
        /// <param name="sender">OKボタン</param>
        /// <param name="e">OKボタンの状態</param>
        private void ButtonOK_Click(object sender, EventArgs e)
        {
            var scenes = GetCheckedScenes();
        }
    }
}
