/*
 * Adds three-state check boxes to the WinForms TreeView through each node's StateImageIndex: 0 is
 * unchecked, 1 checked and 2 indeterminate, while -1 (or any value outside 0 to 2) means the node
 * shows no box. A left click on a box toggles it, copies the new state down to the boxed
 * descendants, then recomputes each ancestor from its direct children, so a parent reads checked,
 * unchecked or indeterminate. SetNodes builds nodes from delimited path strings and GetNode finds
 * them again; AddNode reads the icon keys stored by InitImageList, so InitImageList must run
 * first. Optional external buttons run expand, collapse, check-all and uncheck-all actions, and
 * each raises its own event afterwards. Item height is kept as a fractional value, so repeated DPI
 * scaling compounds without rounding loss.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// Check state lives only in StateImageIndex and the StateImageList set in the constructor, so
    /// indexes 0, 1 and 2 must line up with the unchecked, checked and indeterminate images of that
    /// list.
    /// </summary>
    public class ThreeStateCheckTreeView : TreeView
    {
        /// <summary>
        /// Values callers use to read or set a node's box; None maps to state image -1, and the
        /// next three map to indexes 0, 1 and 2 in GetCheckBoxState and SetCheckBoxState.
        /// </summary>
        public enum CheckBoxState
        {
            None,
            Unchecked,
            Checked,
            Indeterminate,
            // the name that callers write for Indeterminate (some children checked)
            Parent = Indeterminate,
            /// <summary>
            /// No method here returns MixedChecked, and SetCheckBoxState sends it to its default
            /// branch, giving -1, so passing it removes the node's box.
            /// </summary>
            MixedChecked = 4,
        }

        /// <summary>拡張スタイルを設定するメッセージ</summary>
        private const int TVM_SETEXTENDEDSTYLE = 0x112C;

        /// <summary>ダブルバッファリングの拡張スタイル</summary>
        private const int TVS_EX_DOUBLEBUFFER = 0x0004;

        /// <summary>
        /// Win32 import used by OnHandleCreated to send the extended-style message to the tree's
        /// own handle.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        #region フィールド
        /// <summary>親アイテムの画像</summary>
        private string parentImageName;

        /// <summary>子アイテムの画像</summary>
        private string childImageName;

        /// <summary>プロパティ名を区切る文字</summary>
        private char levelNameSplitKey;

        /// <summary>展開ボタン</summary>
        private FlatButton expandAllButton;

        /// <summary>折りたたむボタン</summary>
        private FlatButton collapseAllButton;

        /// <summary>すべて選択するボタン</summary>
        private FlatButton checkAllButton;

        /// <summary>すべて解除するボタン</summary>
        private FlatButton uncheckAllButton;

        /// <summary>高さ</summary>
        private double itemHeight;

        /// <summary>ツリーがすべて折りたたまれた時に、選択状態を維持するか</summary>
        private bool keepSelectAfterCollapseAll;
        #endregion

        #region イベント
        #region CheckBoxClick
        /// <summary>
        /// チェックボックスがクリックされた時の処理を受け渡すデリゲートです。
        /// </summary>
        [Category("ThreeStateCheckTreeView"), Description("チェックボックスがクリックされた時に呼ばれます。")]
        public event TreeNodeMouseClickEventHandler CheckBoxClick;
        #endregion
        #region すべて選択ボタンが押された時の処理を受け渡すデリゲートです。
        /// <summary>
        /// すべて選択ボタンが押された時の処理を受け渡すデリゲートです。
        /// </summary>
        [Category("ThreeStateCheckTreeView"), Description("すべて選択ボタンがクリックされた時に呼ばれます。")]
        public event EventHandler CheckAllButtonClick;
        #endregion
        #region すべて解除されたボタンが押された時の処理を受け渡すデリゲートです。
        /// <summary>
        /// すべて解除されたボタンが押された時の処理を受け渡すデリゲートです。
        /// </summary>
        [Category("ThreeStateCheckTreeView"), Description("すべて解除ボタンがクリックされた時に呼ばれます。")]
        public event EventHandler UnCheckAllButtonClick;
        #endregion
        #region AfterExpandAll
        /// <summary>
        /// 全展開ボタンが押された時の処理を受け渡すデリゲートです。
        /// </summary>
        [Category("ThreeStateCheckTreeView"), Description("＋ボタンをクリックしてツリーを全展開したあとに呼ばれます。既に展開していても呼ばれます。")]
        public event EventHandler AfterExpandAll;
        #endregion
        #region AfterCollapseAll
        /// <summary>
        /// すべて折りだたむが押された時の処理を受け渡すデリゲートです。
        /// </summary>
        [Category("ThreeStateCheckTreeView"), Description("－ボタンをクリックしてツリーを全て折りたたんだあとに呼ばれます。既に折りたたまれていても呼ばれます。")]
        public event EventHandler AfterCollapseAll;
        #endregion
        #endregion
        #region プロパティ
        #region ExpandAllButton
        /// <summary>
        /// ＋ボタン Gets or sets
        /// </summary>
        [DefaultValue(null), Category("ThreeStateCheckTreeView"), Description("＋ボタンを指定します。"), Browsable(true)]
        public FlatButton ExpandAllButton
        {
            get
            {
                return expandAllButton;
            }
            set
            {
                expandAllButton = value;
                if (value != null)
                {
                    // Assigning a button subscribes ExpandAllButton_Click to its ButtonClick;
                    // assigning null only clears the field.
                    expandAllButton.ButtonClick += new EventHandler(ExpandAllButton_Click);
                }
            }
        }
        #endregion
        #region CollapseAllButton
        /// <summary>
        /// －ボタン Gets or sets
        /// </summary>
        [DefaultValue(null), Category("ThreeStateCheckTreeView"), Description("－ボタンを指定します。"), Browsable(true)]
        public FlatButton CollapseAllButton
        {
            get
            {
                return collapseAllButton;
            }
            set
            {
                collapseAllButton = value;
                if (value != null)
                {
                    // Same wiring for the collapse handler; null just clears the field.
                    collapseAllButton.ButtonClick += new EventHandler(CollapseAllButton_Click);
                }
            }
        }
        #endregion
        #region CheckAllButton
        /// <summary>
        /// すべて選択ボタン Gets or Sets
        /// </summary>
        [DefaultValue(null), Category("ThreeStateCheckTreeView"), Description("すべて選択ボタンを指定します。"), Browsable(true)]
        public FlatButton CheckAllButton
        {
            get 
            { 
                return checkAllButton; 
            }
            set
            {
                checkAllButton = value;
                if (value != null)
                {
                    // Same wiring for the check-all handler.
                    checkAllButton.ButtonClick += new EventHandler(CheckAllButton_Click);
                }
            }
        }
        #endregion
        #region UnCheckAllButton
        /// <summary>
        /// すべて解除ボタン Gets or Sets
        /// </summary>
        [DefaultValue(null), Category("ThreeStateCheckTreeView"), Description("すべて解除ボタンを指定します。"), Browsable(true)]
        public FlatButton UncheckAllButton
        {
            get
            {
                return uncheckAllButton;
            }
            set
            {
                uncheckAllButton = value;
                if (value != null)
                {
                    // Same wiring for the uncheck-all handler.
                    uncheckAllButton.ButtonClick += new EventHandler(UncheckAllButton_Click);
                }
            }
        }
        #endregion
        /// <summary>
        /// アイテムの高さ Gets or set
        /// </summary>
        [DefaultValue(16), Category("ItemHeight"), Description("アイテムの高さ。"), Browsable(true)]
        public int ItemHeight
        {
            get
            {
                // Rounded on read, so a height scaled to 17.6 reports 18, while the unrounded 17.6
                // stays stored for the next scale step.
                return (int)System.Math.Round(itemHeight);
            }
            set
            {
                itemHeight = value;
                // Reads back through the getter, so the base control receives the rounded integer;
                // the whole number set here replaces any fraction left by earlier scaling.
                base.ItemHeight = ItemHeight;
            }
        }
        #region KeepSelectAfterCollapseAll
        /// <summary>
        /// ツリーをすべて折りたたんだあとでも選択状態を維持します。 Gets or sets
        /// </summary>
        [DefaultValue(16), Category("ItemHeight"), Description("ツリーをすべて折りたたんだあとでも選択状態を維持します。"), Browsable(true)]
        public bool KeepSelectAfterCollapseAll
        {
            get 
            { 
                return keepSelectAfterCollapseAll; 
            }
            set 
            {
                // Read only by CollapseAllButton_Click when deciding whether to restore the
                // selection.
                keepSelectAfterCollapseAll = value; 
            }
        }
        #endregion
        #endregion

        #region コンストラクタ
        /// <summary>
        /// ThreeStateCheckTreeViewクラスのコンストラクタ
        /// </summary>
        public ThreeStateCheckTreeView()
        {
            try
            {
                // The state image list supplies the box images that StateImageIndex 0, 1 and 2
                // refer to.
                StateImageList = Application.Images.CreateCheckBoxIconList();
                // Goes through the ItemHeight setter, so both the fractional field and the base
                // control start at 16.
                ItemHeight = 16;
            }
            catch
            {
                // If setup fails after the base control was built, the control is released before
                // the exception reaches the caller.
                Dispose(true);
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Maps a WinForms CheckState onto state image indexes; the default branch only catches
        /// out-of-range values cast to CheckState, and it removes the box.
        /// </summary>
        public void SetCheckBoxState(TreeNode node, CheckState state)
        {
            switch (state)
            {
                case CheckState.Unchecked:
                    node.StateImageIndex = 0;
                    break;
                case CheckState.Checked:
                    node.StateImageIndex = 1;
                    break;
                case CheckState.Indeterminate:
                    node.StateImageIndex = 2;
                    break;
                default:
                    node.StateImageIndex = -1;
                    break;
            }
        }

        /// <summary>
        /// Same mapping for CheckBoxState; None, MixedChecked and any undefined value set -1, which
        /// removes the box.
        /// </summary>
        public void SetCheckBoxState(TreeNode node, CheckBoxState state)
        {
            switch (state)
            {
                case CheckBoxState.Unchecked:
                    node.StateImageIndex = 0;
                    break;
                case CheckBoxState.Checked:
                    node.StateImageIndex = 1;
                    break;
                case CheckBoxState.Indeterminate:
                    node.StateImageIndex = 2;
                    break;
                default:
                    node.StateImageIndex = -1;
                    break;
            }
        }

        /// <summary>
        /// Always leaves the node with a box, even one that had none, because it writes 0 or 1
        /// without any check.
        /// </summary>
        public void SetCheckBox(TreeNode node, bool @checked)
        {
            node.StateImageIndex = @checked ? 1 : 0;
        }

        public void SetCheckBoxIndeterminate(TreeNode node)
        {
            node.StateImageIndex = 2;
        }

        /// <summary>
        /// Derives the node's state from its direct children only, without recursing. Children
        /// without a box are ignored; any indeterminate child, or a mix of checked and unchecked
        /// children, gives indeterminate, and children that all match give their shared state.
        /// Example: checked, none, checked gives checked; checked then unchecked gives
        /// indeterminate at the second child. If no child has a box, the state stays None and the
        /// node's own box is removed.
        /// </summary>
        public void SetCheckBoxByChild(TreeNode node)
        {
            CheckBoxState state = CheckBoxState.None;

            foreach (TreeNode child in node.Nodes)
            {
                if (IsCheckBoxNone(child)) continue;
                if (IsCheckBoxIndeterminate(child))
                {
                    state = CheckBoxState.Indeterminate;
                    break;
                }
                else if (IsCheckBoxChecked(child))
                {
                    if (state == CheckBoxState.None)
                    {
                        state = CheckBoxState.Checked;
                    }
                    else if (state == CheckBoxState.Checked)
                    {
                        continue;
                    }
                    else
                    {
                        state = CheckBoxState.Indeterminate;
                        break;
                    }
                }
                else if (IsCheckBoxUnchecked(child))
                {
                    if (state == CheckBoxState.None)
                    {
                        state = CheckBoxState.Unchecked;
                    }
                    else if (state != CheckBoxState.Unchecked)
                    {
                        state = CheckBoxState.Indeterminate;
                        break;
                    }
                }
            }

            SetCheckBoxState(node, state);
        }

        /// <summary>
        /// Inverse of SetCheckBoxState; -1 and any index outside 0 to 2 read as None.
        /// </summary>
        public CheckBoxState GetCheckBoxState(TreeNode node)
        {
            CheckBoxState retValue;
            switch (node.StateImageIndex)
            {
                case 0:
                    retValue = CheckBoxState.Unchecked;
                    break;
                case 1:
                    retValue = CheckBoxState.Checked;
                    break;
                case 2:
                    retValue = CheckBoxState.Indeterminate;
                    break;
                default:
                    retValue = CheckBoxState.None;
                    break;
            }

            return retValue;
        }

        public bool IsCheckBoxUnchecked(TreeNode node)
        {
            return node.StateImageIndex == 0;
        }

        public bool IsCheckBoxChecked(TreeNode node)
        {
            return node.StateImageIndex == 1;
        }

        public bool IsCheckBoxIndeterminate(TreeNode node)
        {
            return node.StateImageIndex == 2;
        }

        public bool IsCheckBoxCheckedOrIndeterminate(TreeNode node)
        {
            return node.StateImageIndex == 1
                || node.StateImageIndex == 2;
        }

        /// <summary>
        /// Treats every index outside 0 to 2 as no box, matching the default branch of
        /// GetCheckBoxState.
        /// </summary>
        public bool IsCheckBoxNone(TreeNode node)
        {
            return !(node.StateImageIndex >= 0 && node.StateImageIndex <= 2);
        }

        /// <summary>
        /// Walks the whole subtree depth-first and sets every node to checked or unchecked. When
        /// isEffectivenessChecked is true, nodes without a box keep none, but their descendants are
        /// still visited and set. No parent is recomputed afterwards, because every boxed node
        /// receives the same value.
        /// </summary>
        public void UpdateCheckBoxOfAll(TreeNodeCollection nodes, bool @checked, bool isEffectivenessChecked)
        {
            foreach (TreeNode node in nodes)
            {
                if (!(IsCheckBoxNone(node) && isEffectivenessChecked))
                {
                    SetCheckBox(node, @checked);
                }
                UpdateCheckBoxOfAll(node.Nodes, @checked, isEffectivenessChecked);
            }
        }

        /// <summary>
        /// Used by the check-all and uncheck-all buttons: only nodes that already show a box
        /// change.
        /// </summary>
        public void UpdateCheckBoxOfAll(bool @checked)
        {
            UpdateCheckBoxOfAll(this.Nodes, @checked, true);
        }

        /// <summary>
        /// Unlike UpdateCheckBoxOfAll(bool), this gives every node in the tree a box, including
        /// nodes that had none.
        /// </summary>
        public void SetCheckBoxOfAll(bool @checked)
        {
            UpdateCheckBoxOfAll(this.Nodes, @checked, false);
        }

        /// <summary>
        /// Depth-first search that stops at the first checked node; indeterminate nodes do not
        /// count, though their descendants are still searched.
        /// </summary>
        public bool ContainsChecked(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (IsCheckBoxChecked(node)) return true;
                if (ContainsChecked(node.Nodes)) return true;
            }

            return false;
        }

        public bool ContainsChecked()
        {
            return ContainsChecked(this.Nodes);
        }

        /// <summary>
        /// Converts for WinForms APIs; None and any unlisted value become Unchecked, so a node
        /// without a box reads as unchecked.
        /// </summary>
        public static CheckState ChangeWindowsFormState(CheckBoxState state)
        {
            switch (state)
            {
                case CheckBoxState.None:
                    return CheckState.Unchecked;
                case CheckBoxState.Unchecked:
                    return CheckState.Unchecked;
                case CheckBoxState.Checked:
                    return CheckState.Checked;
                case CheckBoxState.Indeterminate:
                    return CheckState.Indeterminate;
                default:
                    return CheckState.Unchecked;
            }
        }

        /// <summary>
        /// Copies the state recursively by child position, so at every level specifiedNode must
        /// have at least as many children as sourceNode, or the indexer throws; any extra target
        /// children keep their own state.
        /// </summary>
        private void CopySourceNodeState(TreeNode sourceNode, TreeNode specifiedNode)
        {
            SetCheckBoxState(specifiedNode, GetCheckBoxState(sourceNode));

            if (sourceNode.Nodes.Count > 0)
            {
                for (int i = 0; i < sourceNode.Nodes.Count; ++i)
                {
                    // Recursion goes through CopyCheckBoxState, so every copied child also
                    // recomputes its ancestors in the target tree.
                    CopyCheckBoxState(sourceNode.Nodes[i], specifiedNode.Nodes[i]);
                }
            }
        }

        /// <summary>
        /// Pre-order traversal that appends to the caller's list and returns that same list.
        /// </summary>
        private List<TreeNode> GetAllNodeList(List<TreeNode> treeNodeList, TreeNodeCollection nodes)
        {
            //再帰で取得
            foreach (TreeNode node in nodes)
            {
                treeNodeList.Add(node);
                if (node.Nodes.Count > 0)
                {
                    GetAllNodeList(treeNodeList, node.Nodes);
                }
            }
            return treeNodeList;
        }

        /// <summary>
        /// Pushes the node's state down to every descendant reached through boxed children; a child
        /// without a box is skipped along with its whole subtree. A node without a box passes None,
        /// which removes the boxes of its boxed descendants.
        /// </summary>
        public void UpdateCheckBoxOfChildNode(TreeNode node)
        {
            foreach (TreeNode child in node.Nodes)
            {
                if (IsCheckBoxNone(child)) continue;

                SetCheckBoxState(child, GetCheckBoxState(node));

                UpdateCheckBoxOfChildNode(child);
            }
        }

        /// <summary>
        /// Recomputes ancestors one level at a time from each parent's direct children, using the
        /// same rules as SetCheckBoxByChild. It stops at the root, at a parent without a box, or
        /// when no sibling has a box; in that last case the parent is left unchanged.
        /// </summary>
        public void UpdateCheckBoxOfParentNode(TreeNode node)
        {
            if (node.Parent == null) return;

            if (IsCheckBoxNone(node.Parent)) return;

            CheckBoxState state = CheckBoxState.None;

            // The node itself is among these siblings, so its own state must already be set before
            // this runs.
            foreach (TreeNode child in node.Parent.Nodes)
            {
                if (IsCheckBoxNone(child)) continue;
                if (IsCheckBoxIndeterminate(child))
                {
                    state = CheckBoxState.Indeterminate;
                    break;
                }
                else if (IsCheckBoxChecked(child))
                {
                    if (state == CheckBoxState.None)
                    {
                        state = CheckBoxState.Checked;
                    }
                    else if (state == CheckBoxState.Checked)
                    {
                        continue;
                    }
                    else
                    {
                        state = CheckBoxState.Indeterminate;
                        break;
                    }
                }
                else if (IsCheckBoxUnchecked(child))
                {
                    if (state == CheckBoxState.None)
                    {
                        state = CheckBoxState.Unchecked;
                    }
                    else if (state != CheckBoxState.Unchecked)
                    {
                        state = CheckBoxState.Indeterminate;
                        break;
                    }
                }
            }
            
            if (state != CheckBoxState.None)
            {
                SetCheckBoxState(node.Parent, state);
                // Climbs only after the parent has changed, so each higher ancestor sees its
                // updated child.
                UpdateCheckBoxOfParentNode(node.Parent);
            }
        }

        /// <summary>
        /// Bottom-up refresh of each top-level subtree; the top-level nodes themselves are
        /// recomputed too.
        /// </summary>
        public void UpdateCheckBoxByChildNode()
        {
            foreach (TreeNode child in this.Nodes)
            {
                UpdateCheckBoxByChildNode(child);
            }
        }

        /// <summary>
        /// Recomputes the node from its children, but first recomputes each boxed child that has
        /// children, so the leaves decide the result. Children without a box, and their subtrees,
        /// are neither recursed into nor counted. Example: a checked leaf and an unchecked leaf
        /// under B make B indeterminate, and any parent of B then becomes indeterminate too.
        /// </summary>
        public void UpdateCheckBoxByChildNode(TreeNode node)
        {
            CheckBoxState state = CheckBoxState.None;

            foreach (TreeNode child in node.Nodes)
            {
                if (IsCheckBoxNone(child)) continue;

                if (child.Nodes.Count > 0)
                {
                    UpdateCheckBoxByChildNode(child);
                }

                // Once the state is indeterminate, comparing stops, but the loop goes on so that
                // later children's subtrees still get refreshed.
                if (state != CheckBoxState.Indeterminate)
                {
                    CheckBoxState childState = GetCheckBoxState(child);
                    if (state == CheckBoxState.None)
                    {
                        state = childState;
                    }
                    else
                    {
                        state = state == childState ? state : CheckBoxState.Indeterminate;
                    }
                }
            }

            // With no boxed child the node keeps its current state, unlike SetCheckBoxByChild,
            // which removes the box in that case.
            if (state == CheckBoxState.None) return;

            SetCheckBoxState(node, state);
        }

        /// <summary>
        /// Copies the whole subtree's state, then corrects the target's ancestors; a target without
        /// a parent needs no upward pass.
        /// </summary>
        public void CopyCheckBoxState(TreeNode sourceNode, TreeNode specifiedNode)
        {
            CopySourceNodeState(sourceNode, specifiedNode);
            if (specifiedNode.Parent != null)
            {
                UpdateCheckBoxOfParentNode(specifiedNode);
            }
        }

        public List<TreeNode> GetAllNodes(TreeNodeCollection nodes)
        {
            List<TreeNode> treeNodeList = new List<TreeNode>();

            return GetAllNodeList(treeNodeList, nodes);
        }

        /// <summary>
        /// Climbs Parent links recursively and returns the root-level node, or the node itself when
        /// it is already at the top.
        /// </summary>
        public TreeNode GetTopNode(TreeNode node)
        {
            TreeNode upperNode = node.Parent;

            if (upperNode == null) upperNode = node;
            else upperNode = GetTopNode(upperNode);

            return upperNode;
        }

        /// <summary>
        /// Expands every indeterminate node that has children, and searches beneath every node with
        /// children whatever its state; leaves are never expanded. A null collection does nothing.
        /// </summary>
        public void ExpandIndeterminateNode(TreeNodeCollection nodes)
        {
            if (nodes != null)
            {
                foreach (TreeNode node in nodes)
                {
                    if (node.Nodes.Count > 0)
                    {
                        if (IsCheckBoxIndeterminate(node))
                        {
                            node.Expand();
                        }

                        ExpandIndeterminateNode(node.Nodes);
                    }
                }
            }
        }

        public void ExpandIndeterminateNode()
        {
            this.ExpandIndeterminateNode(this.Nodes);
        }

        /// <summary>
        /// Splits LParam into its high and low 16-bit words and passes the low word to HitTest as x
        /// and the high word as y. Returns true only when the point lies on a node's state image.
        /// </summary>
        public bool HitTestCheckBox(Message m)
        {
            int x = (int)m.LParam >> 16;
            int y = (int)m.LParam & 65535;
            TreeViewHitTestInfo hit = this.HitTest(y, x);

            if (hit.Node == null) return false;

            bool result = hit.Location == TreeViewHitTestLocations.StateImage;
            return result;
        }

        /// <summary>
        /// Creates the path given by name, split on splitKey, reusing existing nodes matched by
        /// Name at each level, so repeated or overlapping paths merge. Intermediate segments become
        /// parent nodes with the parent image key, and the last segment becomes a leaf with the
        /// child image key. Example with '/': "A/B/C" ensures A and B exist, then adds C under B
        /// unless B already has a child named C; "A/B/" creates only A and B.
        /// </summary>
        private void AddNode(string name, char splitKey)
        {
            TreeNode node;
            string[] names = name.Split(splitKey);

            TreeNodeCollection nodes = this.Nodes;

            for (int i = 0; i < names.Length - 1; ++i)
            {
                node = null;

                foreach (TreeNode item in nodes)
                {
                    string itemName = names[i];
                    if (item.Name == itemName)
                    {
                        node = item;
                        break;
                    }
                }

                if (node == null)
                {
                    node = new TreeNode();
                    node.Text = names[i];
                    node.Name = names[i];
                    node.ImageKey = this.parentImageName;
                    node.SelectedImageKey = this.parentImageName;
                    nodes.Add(node);
                }

                nodes = node.Nodes;
                node = null;
            }

            // An empty last segment, from a trailing separator or an empty name, adds no leaf.
            if (nodes != null && !String.IsNullOrEmpty(names[names.Length - 1]))
            {
                bool isAdd = true;
                foreach (TreeNode item in nodes)
                {
                    string itemName = names[names.Length - 1];
                    if (item.Name == itemName)
                    {
                        isAdd = false;
                        break;
                    }
                }

                if (isAdd)
                {
                    TreeNode childNode = new TreeNode();
                    childNode.Text = names[names.Length - 1];
                    childNode.Name = names[names.Length - 1];
                    childNode.ImageKey = this.childImageName;
                    childNode.SelectedImageKey = this.childImageName;
                    nodes.Add(childNode);
                }
            }
        }

        /// <summary>
        /// Returns a new collection, empty when nothing matches, holding the Name of each unchecked
        /// leaf in tree order.
        /// </summary>
        public StringCollection GetUnCheckedChildNames()
        {
            StringCollection retValue = null;
            retValue = new StringCollection();

            GetUnCheckedChildNames(this.Nodes, ref retValue);

            return retValue;
        }

        /// <summary>
        /// Only nodes without children are tested. Parent nodes are descended into whatever their
        /// own state, and checked, indeterminate or boxless leaves are skipped.
        /// </summary>
        private void GetUnCheckedChildNames(TreeNodeCollection nodes, ref StringCollection names)
        {
            if (nodes == null || nodes.Count == 0) return;

            foreach (TreeNode node in nodes)
            {
                if (node.Nodes != null && node.Nodes.Count != 0)
                {
                    GetUnCheckedChildNames(node.Nodes, ref names);
                }
                else
                {
                    if (this.IsCheckBoxUnchecked(node))
                    {
                        names.Add(node.Name);
                    }
                }
            }
        }

        /// <summary>
        /// True when any checked leaf has a Name contained in names; checked parent nodes are not
        /// considered.
        /// </summary>
        public bool IsCheckedForTargetChildNames(StringCollection names)
        {
            return IsCheckedForTargetChildNames(this.Nodes, names);
        }

        private bool IsCheckedForTargetChildNames(TreeNodeCollection nodes, StringCollection names)
        {
            // An empty level yields false, and the search returns at the first match.
            if (nodes == null || nodes.Count == 0) return false;

            foreach (TreeNode node in nodes)
            {
                if (node.Nodes != null && node.Nodes.Count != 0)
                {
                    if (IsCheckedForTargetChildNames(node.Nodes, names)) return true;
                    continue;
                }
                else
                {
                    if (this.IsCheckBoxChecked(node))
                    {
                        if (names.Contains(node.Name)) return true;
                    }
                }
            }

            return false;
        }

        #region ExpandAllButton_Click
        /// <summary>
        /// ExpandAllButtonがクリックされた時に呼ばれます。
        /// </summary>
        /// <param name="sender">イベントを発行したオブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void ExpandAllButton_Click(object sender, EventArgs e)
        {
            // Reached only through the ButtonClick subscription made in the ExpandAllButton
            // setter; the event is raised after ExpandAll returns.
            ExpandAll();
            OnAfterExpandAll(this, EventArgs.Empty);
        }
        #endregion
        #region CollapseAllButton_Click
        /// <summary>
        /// CollapseAllButton_Clickがクリックされた時に呼ばれます。
        /// </summary>
        /// <param name="sender">イベントを発行したオブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void CollapseAllButton_Click(object sender, EventArgs e)
        {
            // The selection is captured before CollapseAll because collapsing can leave
            // SelectedNode null. It is restored only when that happened and
            // KeepSelectAfterCollapseAll is set, so a selection the collapse kept is left alone.
            TreeNode currentNode = this.SelectedNode;
            CollapseAll();
            if ((currentNode != null) && (this.SelectedNode == null) && (keepSelectAfterCollapseAll == true))
            {
                this.SelectedNode = currentNode;
            }
            OnAfterCollapseAll(this, EventArgs.Empty);
        }
        #endregion
        #region CheckAllButton_Click
        /// <summary>
        /// CheckAllButtonがクリックされた時に呼ばれます。
        /// </summary>
        /// <param name="sender">イベントを発行したオブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void CheckAllButton_Click(object sender, EventArgs e)
        {
            // Only boxed nodes change, and no parent is recomputed because all nodes become equal;
            // the event is raised after the update and passes on the button's own event args.
            UpdateCheckBoxOfAll(true);
            this.CheckAllButtonClick?.Invoke(this, e);
        }
        #endregion
        #region UncheckAllButton_Click
        /// <summary>
        /// UncheckAllButtonがクリックされた時に呼ばれます。
        /// </summary>
        /// <param name="sender">イベントを発行したオブジェクト</param>
        /// <param name="e">イベントパラメータ</param>
        private void UncheckAllButton_Click(object sender, EventArgs e)
        {
            // Mirror of the check-all handler, clearing every boxed node instead.
            UpdateCheckBoxOfAll(false);
            this.UnCheckAllButtonClick?.Invoke(this, e);
        }
        #endregion

        #region InitImageList
        /// <summary>
        /// Stores the keys that AddNode copies into each new node's ImageKey, so this must run
        /// before SetNodes for nodes to get icons; nodes made earlier keep their old keys. The
        /// image list is rebuilt only when Application.SmallImages is not null, but the keys are
        /// stored either way.
        /// </summary>
        public void InitImageList(string parentImageKey, string childImageKey)
        {
            parentImageName = parentImageKey;
            childImageName = childImageKey;

            if (Application.SmallImages != null)
            {
                string[] imageNames = new string[] { parentImageName, childImageName };
                this.ImageList = Application.SmallImages.CreateImageList(16, 16, imageNames);
            }
        }
        #endregion

        /// <summary>
        /// A null collection adds nothing. Each path goes through AddNode, so calling again with
        /// overlapping names merges them into the existing tree instead of adding nodes with a Name
        /// that is already present.
        /// </summary>
        public void SetNodes(StringCollection names, char splitKey)
        {
            if (names != null)
            {
                foreach (string name in names)
                {
                    AddNode(name, splitKey);
                }
            }
        }

        /// <summary>
        /// Follows the same path rules as AddNode but never creates nodes, returning null as soon
        /// as a segment is missing. A trailing separator returns the last intermediate node, so
        /// "A/B/" gives B. A single segment such as "A" searches only the top level, and an empty
        /// tree or an empty name gives null.
        /// </summary>
        public TreeNode GetNode(string name, char splitKey)
        {
            if (Nodes.Count <= 0) return null;
            if (String.IsNullOrEmpty(name)) return null;

            TreeNode node;
            string[] names = name.Split(splitKey);

            TreeNode parentNode = null;
            TreeNodeCollection nodes = this.Nodes;
            for (int i = 0; i < names.Length - 1; ++i)
            {
                node = null;

                foreach (TreeNode item in nodes)
                {
                    string itemName = names[i];
                    if (item.Name == itemName)
                    {
                        node = item;
                        break;
                    }
                }

                if (node == null)
                {
                    return null;
                }

                parentNode = node;
                nodes = node.Nodes;
                node = null;
            }

            if (!String.IsNullOrEmpty(names[names.Length - 1]))
            {
                foreach (TreeNode item in nodes)
                {
                    string itemName = names[names.Length - 1];
                    if (item.Name == itemName)
                    {
                        return item;
                    }
                }
            }
            else
            {
                return parentNode;
            }

            return null;
        }

        /// <summary>
        /// Called from OnNodeMouseClick only after the clicked node, its descendants and its
        /// ancestors have been updated.
        /// </summary>
        protected virtual void OnCheckBoxClick(TreeNodeMouseClickEventArgs e)
        {
            this.CheckBoxClick?.Invoke(this, e);
        }

        protected virtual void OnAfterExpandAll(object sender, EventArgs e)
        {
            this.AfterExpandAll?.Invoke(sender, e);
        }

        protected virtual void OnAfterCollapseAll(object sender, EventArgs e)
        {
            this.AfterCollapseAll?.Invoke(sender, e);
        }

        /// <summary>
        /// Acts only on a left click whose hit test lands on the state image of the same node the
        /// event names, and only when that node has a box. An unchecked or indeterminate box
        /// becomes checked and a checked one becomes unchecked; the state then goes down to the
        /// descendants before the ancestors are recomputed.
        /// </summary>
        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);

            if (e.Button == MouseButtons.Left)
            {
                TreeViewHitTestInfo hitTestInfo = this.HitTest(e.Location);

                if (hitTestInfo.Node == e.Node)
                {
                    if (hitTestInfo.Location == TreeViewHitTestLocations.StateImage)
                    {
                        if (!this.IsCheckBoxNone(e.Node))
                        {
                            bool isChk = this.IsCheckBoxChecked(e.Node) ? false : true;
                            this.SetCheckBox(e.Node, isChk);
                            UpdateCheckBoxOfChildNode(e.Node);
                            // Ancestors read the clicked node's new state, so this must come after
                            // SetCheckBox.
                            UpdateCheckBoxOfParentNode(e.Node);
                            this.OnCheckBoxClick(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For message 515 landing on a state image, the base control never sees the message and a
        /// zero result is returned; at any other point, or for any other message, processing passes
        /// to the base TreeView.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 515)
            {
                if (HitTestCheckBox(m))
                {
                    m.Result = System.IntPtr.Zero;
                }
                else
                {
                    base.WndProc(ref m);
                }
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            IntPtr handle = this.Handle;
            // Turns on native double buffering once the handle exists, which reduces flicker while
            // items repaint. The style is sent before the base handler raises HandleCreated, on
            // Windows only (user32 is missing under Mono).
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                SendMessage(handle, TVM_SETEXTENDEDSTYLE, (IntPtr)TVS_EX_DOUBLEBUFFER, (IntPtr)TVS_EX_DOUBLEBUFFER);
            base.OnHandleCreated(e);
        }

        /// <summary>
        /// Scales the fractional height, not the rounded value, so successive steps compound
        /// exactly. At factor 1.1, 16 becomes 17.6 and shows as 18; a second 1.1 step gives 19.36,
        /// shown as 19, where scaling the rounded 18 would give 19.8 and show 20. Indent is scaled
        /// by the height factor too and rounded, so an indent of 20 at 1.25 becomes 25. Only
        /// full-bounds scaling changes either value.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            if (specified == BoundsSpecified.All)
            {
                float heightFactor = factor.Height;
                itemHeight *= heightFactor;
                // Pushes the rounded height to the base control so the native row height follows
                // the stored fraction.
                base.ItemHeight = ItemHeight;
                float indent = Indent;
                Indent = (int)System.Math.Round(factor.Height * indent);
            }
        }
    }
}
