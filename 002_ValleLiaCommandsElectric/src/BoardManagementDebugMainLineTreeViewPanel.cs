/*
 * Shows a debug tree that checks main line management data against board management data, and can
 * repair the former to match. SetMainLineManagementInfo rebuilds the tree as board nodes, with
 * main line nodes under them and branch nodes mapped onto consecutive secondary table rows. A
 * lookup that fails, or a table row claimed by more than one branch, is drawn red with the error
 * icon. Branch node keys of the form "boardID:rowIndex" link the tree to table rows, so selection
 * syncs both ways with the board tree panel and the secondary table panel, and skipEvent stops
 * programmatic selection from echoing back. The repair button drops entries with no table row and
 * resizes branch lists to the table's row spans.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Electric
{
    public class BoardManagementDebugMainLineTreeViewPanel : UserControl
    {
        /// <summary>
        /// Keys into the image list built in the constructor; any node image key must be one of
        /// these four. ErrorImageKey replaces the normal icon on a node whose lookup failed or
        /// whose row key is duplicated.
        /// </summary>
        private const string SwitchBoardImageKey = @"ElectricBoardManagementInfoBoardItem";
        private const string MainLineImageKey = @"ElectricBoardManagementInfoMainLineItem";
        private const string GeneralRowImageKey = @"Main.NewDocument";
        private const string ErrorImageKey = @"Delete";

        private IContainer components = null;
        private ThreeStateCheckTreeViewEx treeView;
        private Label titleLabel;
        private FlatButton repairButton;

        /// <summary>
        /// Sibling panels used to sync selection, plus the two data sets, which
        /// SetMainLineManagementInfo replaces on each rebuild.
        /// </summary>
        private BoardManagementPanel boardManagementPanel;
        private BoardManagementSecondaryTablePanel boardManagementSecondaryTablePanel;
        private ValleLia.Tools.ElectricBoardManagementInfo boardManagementInfo;
        private ValleLia.Tools.ElectricMainLineManagementInfo mainLineManagementInfo;

        /// <summary>
        /// True while this class sets SelectedNode itself, so TreeView_AfterSelect ignores those
        /// changes and does not push them back to the other panels.
        /// </summary>
        private bool skipEvent;


        public BoardManagementDebugMainLineTreeViewPanel(
            BoardManagementPanel boardManagementPanel,
            BoardManagementSecondaryTablePanel boardManagementSecondaryTablePanel,
            bool viewerMode,
            ValleLia.Tools.ElectricBoardManagementInfo boardManagementInfo,
            ValleLia.Tools.ElectricMainLineManagementInfo mainLineManagementInfo)
        {
            // If construction fails part way, the components created so far are disposed before
            // the exception is rethrown.
            try
            {
                InitializeComponent();

                this.boardManagementPanel = boardManagementPanel;
                this.boardManagementSecondaryTablePanel = boardManagementSecondaryTablePanel;
                this.boardManagementInfo = boardManagementInfo;
                this.mainLineManagementInfo = mainLineManagementInfo;

                var imageList = Images.CreateSmallIconList(new[] { SwitchBoardImageKey, MainLineImageKey, GeneralRowImageKey, ErrorImageKey });
                treeView.ImageList = imageList;
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// 後始末
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on explicit disposal; base.Dispose sits in finally so
            // it still runs if that release throws.
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }

        private void DisposeComponents()
        {
            if (!(null == components))
                components.Dispose();
        }

        private void InitializeComponent()
        {
            this.components = (new Container());
            this.treeView = (new ThreeStateCheckTreeViewEx());
            this.titleLabel = (new Label());
            this.repairButton = (new FlatButton());
            this.SuspendLayout();
            // 
            // treeView
            // 
            this.treeView.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right));
            this.treeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
            this.treeView.EnabledMultiSelect = false;
            this.treeView.Indent = 19;
            this.treeView.KeepSelectAfterCollapseAll = false;
            this.treeView.Location = new Point(0, 22);
            this.treeView.Name = "treeView";
            this.treeView.RowsDownButton = null;
            this.treeView.RowsUpButton = null;
            this.treeView.Size = new Size(191, 259);
            this.treeView.TabIndex = 28;
            this.treeView.DrawNode += new DrawTreeNodeEventHandler(this.TreeView_DrawNode);
            this.treeView.AfterSelect += new TreeViewEventHandler(this.TreeView_AfterSelect);
            // 
            // titleLabel
            // 
            this.titleLabel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.titleLabel.ImeMode = ImeMode.NoControl;
            this.titleLabel.Location = new Point(0, 1);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = (new Size(128, 20));
            this.titleLabel.TabIndex = 31;
            this.titleLabel.Text = ("幹線管理 (デバッグ)");
            this.titleLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // repairButton
            // 
            this.repairButton.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.repairButton.ButtonImageKey = ("Cmd.Drawing.CustomPropertyCreate.Add");
            this.repairButton.ButtonText = ("修復");
            this.repairButton.FlatStyle = (false);
            this.repairButton.ImeMode = ImeMode.NoControl;
            this.repairButton.Location = new Point(131, 0);
            this.repairButton.Name = "repairButton";
            this.repairButton.ShowImage = (true);
            this.repairButton.Size = (new Size(60, 22));
            this.repairButton.ButtonClick += new System.EventHandler(this.RepairButton_ButtonClick);
            // 
            // BoardManagementDebugMainLineTreeViewPanel
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.repairButton);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.treeView);
            this.Name = ("BoardManagementDebugMainLineTreeViewPanel");
            this.Size = new Size(191, 281);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Rebuilds the whole tree from scratch. If either argument is null it is still stored, but
        /// the tree is left empty and the selection sync below is skipped.
        /// </summary>
        public void SetMainLineManagementInfo(ValleLia.Tools.ElectricBoardManagementInfo boardManagementInfo, ValleLia.Tools.ElectricMainLineManagementInfo mainLineManagementInfo)
        {
            this.boardManagementInfo = boardManagementInfo;
            this.mainLineManagementInfo = mainLineManagementInfo;

            treeView.Nodes.Clear();

            if (boardManagementInfo == null)
                return;
            if (mainLineManagementInfo == null)
                return;

            string text;
            string imageKey;

            // Several entries can name the same board; they share one top-level board node, found
            // by a non-recursive Find on the board ID key.
            foreach (ValleLia.Tools.ElectricMainLineManagementInfoMainLineItem mainLineItem in mainLineManagementInfo)
            {
                ValleLia.Tools.ElectricBoardManagementInfoBoardItem board = boardManagementInfo.get_BoardItem(mainLineItem.BoardID);

                string boardNodeKey = mainLineItem.BoardID.ToString();
                TreeNode[] boardNodes = treeView.Nodes.Find(boardNodeKey, false);
                TreeNode boardNode = null;
                if (0 != boardNodes.Length)
                {
                    boardNode = boardNodes[0];
                }
                else
                {
                    text = "";
                    imageKey = SwitchBoardImageKey;
                    if (board != null)
                    {
                        text += board.Name;
                    }
                    else
                    {
                        text += "(存在しない盤)";
                        imageKey = ErrorImageKey;
                    }
                    // The ID is appended in brackets even for a missing board, so the bad ID stays
                    // visible.
                    text += " [" + mainLineItem.BoardID + "]";
                    boardNode = treeView.Nodes.Add(mainLineItem.BoardID.ToString(), text, imageKey, imageKey);
                    boardNode.Tag = board;
                    if (board == null)
                    {
                        boardNode.ForeColor = Color.FromKnownColor(KnownColor.Red);
                    }
                }

                ValleLia.Tools.ElectricBoardManagementInfoMainLineItem mainLine = boardManagementInfo.get_MainLineItem(mainLineItem.MainLineID);

                text = "";
                imageKey = MainLineImageKey;
                if (mainLine != null)
                {
                    text += mainLine.Name;
                }
                else
                {
                    text += "(存在しない幹線)";
                    imageKey = ErrorImageKey;
                }
                text += " [" + mainLineItem.MainLineID + "]";
                // A main line whose parent board differs from this entry's board keeps its name in
                // the text but gets a null Tag and red colour, so AfterSelect never forwards it.
                if (mainLine != null && mainLine.ParentBoardID != mainLineItem.BoardID)
                {
                    mainLine = null;
                    imageKey = ErrorImageKey;
                }
                TreeNode mainLineNode = boardNode.Nodes.Add(mainLineItem.MainLineID.ToString(), text, imageKey, imageKey);
                mainLineNode.Tag = mainLine;
                if (mainLine == null)
                {
                    mainLineNode.ForeColor = Color.FromKnownColor(KnownColor.Red);
                }

                // Start row of this main line in the board's secondary table; -1 when the board is
                // missing or has no row for it, which turns every branch below into an error node.
                int rowIndex = -1;
                if (board != null)
                {
                    rowIndex = board.BoardManagementSecondaryTable.IndexOfMainLineRow(mainLineItem.MainLineID);
                }
                // Branches map in order onto consecutive rows from the start row. rowIndex
                // advances after each one, even past the end of the table, where row stays null.
                foreach (ValleLia.Tools.ElectricMainLineManagementInfoBranchItem branchItem in mainLineItem.Branches)
                {
                    ValleLia.Tools.ElectricBoardManagementInfoBoardItem childBoard = null;
                    ValleLia.Tools.ElectricBoardManagementSecondaryTableRow row = null;

                    if (0 <= rowIndex)
                    {
                        if (rowIndex < board.BoardManagementSecondaryTable.Rows.Count)
                        {
                            row = board.BoardManagementSecondaryTable.Rows[rowIndex];
                            uint childBoardID = 0;
                            if (row.TryGetBoardID(ref childBoardID))
                            {
                                childBoard = boardManagementInfo.get_BoardItem(childBoardID);
                            }
                        }
                        rowIndex++;
                    }

                    text = "";
                    // After the increment, rowIndex is one past the row used, so labels are
                    // one-based: with start row 3, the first branch reads "0004：".
                    if (row == null)
                        text += "Error：";
                    else
                        text += rowIndex.ToString("0000") + "：";
                    text += branchItem.Number;
                    imageKey = GeneralRowImageKey;
                    if (row == null)
                        imageKey = ErrorImageKey;
                    if (childBoard != null)
                    {
                        text += (" (" + childBoard.Name + " [" + childBoard.ID + "] )");
                    }

                    // The key uses the zero-based row (rowIndex - 1), matching the RowIndex that
                    // the selection code looks up; in the example above, board 12 gives "12:3".
                    // Branches with no start row get "boardID:Error".
                    string branchNodeKey = mainLineItem.BoardID + ":";
                    if (0 <= rowIndex)
                        branchNodeKey += (rowIndex - 1).ToString();
                    else
                        branchNodeKey += "Error";

                    TreeNode branchNode = mainLineNode.Nodes.Add(branchNodeKey, text, imageKey, imageKey);
                    branchNode.Tag = row;
                    if (row == null)
                    {
                        branchNode.ForeColor = Color.FromKnownColor(KnownColor.Red);
                    }

                    // Searches the whole tree, so two or more hits mean separate branches claim
                    // the same row, and all of them are flagged. Branches of one board that have
                    // no start row share the "Error" key and are flagged together the same way.
                    TreeNode[] findNodes = treeView.Nodes.Find(branchNodeKey, true);
                    if (2 <= findNodes.Length)
                    {
                        foreach (TreeNode findNode in findNodes)
                        {
                            findNode.ForeColor = Color.FromKnownColor(KnownColor.Red);
                            findNode.ImageKey = ErrorImageKey;
                            findNode.SelectedImageKey = ErrorImageKey;
                        }
                    }
                }
            }

            treeView.ExpandAll();

            // Raised before the selection is set below, so the AfterSelect it triggers does not
            // write back to the other panels.
            skipEvent = true;

            // Mirrors the rows selected in the table panel for the board selected in the board
            // tree. Each found row reselects, so the last match stays selected.
            ValleLia.Tools.ElectricBoardManagementInfoBoardItem selectedBoard = boardManagementPanel.TreeViewPanel.SelectedBoardItem;
            if (selectedBoard != null)
            {
                ValleLia.Tools.ElectricBoardManagementSecondaryTableRow[] selectedRows = boardManagementSecondaryTablePanel.SelectedTableRows;
                for (int i = 0; i < selectedRows.Length; i++)
                {
                    int rowIndex = selectedRows[i].RowIndex;

                    string nodeKey = selectedBoard.ID + ":" + rowIndex.ToString();
                    TreeNode[] findNodes = treeView.Nodes.Find(nodeKey, true);
                    if (0 < findNodes.Length)
                    {
                        TreeNode selectedBranch = findNodes[0];
                        treeView.SelectedNode = selectedBranch;

                        // Scrolls so the node just above the selected branch, or its main line
                        // node for a first child, is at the top, leaving one line above it.
                        TreeNode topNode = null;
                        if (1 <= selectedBranch.Index)
                        {
                            topNode = selectedBranch.PrevVisibleNode;
                        }
                        else
                        {
                            topNode = selectedBranch.Parent;
                        }
                        treeView.TopNode = topNode;
                    }
                }
            }

            // With nothing selected, scrolls to the first board node; the loop with break takes
            // the first root and does nothing on an empty tree.
            if (null == treeView.SelectedNode)
            {
                foreach (TreeNode topNode in treeView.Nodes)
                {
                    treeView.TopNode = topNode;
                    break;
                }
            }

            skipEvent = false;
        }

        /// <summary>
        /// Mirrors rows chosen elsewhere. The selection is cleared first, so if no row matches,
        /// nothing stays selected. Unlike the rebuild, this scrolls only when the chosen node would
        /// sit at the very top.
        /// </summary>
        public void SetSelectedRows(ValleLia.Tools.ElectricBoardManagementSecondaryTableRow[] rows)
        {
            skipEvent = true;
            treeView.SelectedNode = null;

            TreeNode selectedBranch;
            for (int i = 0; i < rows.Length; i++)
            {
                ValleLia.Tools.ElectricBoardManagementSecondaryTableRow row = rows[i];

                // The board ID comes from the row's own table, so rows from any board can match,
                // not just the selected one.
                string nodeKey = row.ParentTable.BoardID + ":" + row.RowIndex;
                TreeNode[] findNodes = treeView.Nodes.Find(nodeKey, true);
                if (0 < findNodes.Length)
                {
                    selectedBranch = findNodes[0];
                    treeView.SelectedNode = selectedBranch;

                    if (treeView.TopNode == selectedBranch)
                    {
                        TreeNode topNode = null;
                        if (1 <= selectedBranch.Index)
                        {
                            topNode = selectedBranch.PrevVisibleNode;
                        }
                        else
                        {
                            topNode = selectedBranch.Parent;
                        }
                        treeView.TopNode = topNode;
                    }
                }
            }

            skipEvent = false;
        }

        /// <summary>
        /// Owner-drawn text, so the red ForeColor of error nodes shows except when selected, where
        /// highlight colours take over.
        /// </summary>
        private void TreeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            Color backColor;
            Color foreColor;
            if (e.Node.IsSelected)
            {
                foreColor = SystemColors.HighlightText;
                backColor = SystemColors.Highlight;
            }
            else
            {
                foreColor = e.Node.ForeColor;
                backColor = SystemColors.Window;
            }
            Rectangle r = e.Bounds;
            ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, e.Node.Text, e.Node.NodeFont, r, foreColor, backColor);
        }

        /// <summary>
        /// Forwards a user selection to the board tree panel (main line) and the secondary table
        /// panel (row).
        /// </summary>
        private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (skipEvent)
                return;

            var selectedNode = treeView.SelectedNode;
            if (null == selectedNode)
                return;

            // A board or main line node is replaced by the first branch found by following first
            // children; if that chain ends before level 2, nothing is forwarded. Clicking a board
            // node acts on its first main line's first branch.
            if (selectedNode.Level < 2)
            {
                do
                {
                    selectedNode = selectedNode.FirstNode;
                    if (null == selectedNode)
                        return;
                } while (selectedNode.Level < 2);
            }

            // Main line nodes for missing or mismatched main lines carry a null Tag, so their
            // branches forward nothing.
            ValleLia.Tools.ElectricBoardManagementInfoMainLineItem parent = selectedNode.Parent.Tag as ValleLia.Tools.ElectricBoardManagementInfoMainLineItem;
            if (null == parent)
                return;

            uint mainLineID = parent.ID;
            boardManagementPanel.TreeViewPanel.SetSelectedMainLineID(mainLineID, true);

            // Error branches have a null Tag, so for them only the main line selection above is
            // sent.
            var selectedRow = selectedNode.Tag as ValleLia.Tools.ElectricBoardManagementSecondaryTableRow;
            if (null == selectedRow)
                return;

            boardManagementSecondaryTablePanel.SetSelectedRowIndex(new int[] { selectedRow.RowIndex });
        }

        /// <summary>
        /// Repairs the main line data in two passes, then backs up the board data and reports
        /// whether anything changed.
        /// </summary>
        private void RepairButton_ButtonClick(object sender, EventArgs e)
        {
            ValleLia.Tools.ElectricBoardManagementInfoBoardItem board = null;
            // Pairs are collected first and removed after the loop, so the collection is not
            // changed while being enumerated.
            var eraseInfoList = new List<Tuple<uint, uint>>();
            foreach (ValleLia.Tools.ElectricMainLineManagementInfoMainLineItem mainLineManagementItem in mainLineManagementInfo)
            {
                bool good = false;
                // Reset before each TryGetBoardItem so a board from an earlier entry is not
                // carried over.
                board = null;
                // An entry is kept only when its board exists and that board's secondary table has
                // a start row for the main line.
                if (boardManagementInfo.TryGetBoardItem(mainLineManagementItem.BoardID, ref board))
                {
                    if (0 <= board.BoardManagementSecondaryTable.IndexOfMainLineRow(mainLineManagementItem.MainLineID))
                    {
                        good = true;
                    }
                }
                if (!good)
                {
                    eraseInfoList.Add(new Tuple<uint, uint>(mainLineManagementItem.BoardID, mainLineManagementItem.MainLineID));
                }
            }
            bool modified = false;
            if (eraseInfoList.Count != 0)
            {
                modified = true;
                foreach (Tuple<uint, uint> eraseInfo in eraseInfoList)
                {
                    mainLineManagementInfo.RemoveMainLine(eraseInfo.Item1, eraseInfo.Item2);
                }
            }
            // Second pass: gives each child main line of every switch board a management entry
            // whose branch count equals its span of table rows.
            foreach (ValleLia.Tools.ElectricBoardManagementInfoBoardItem switchBoard in boardManagementInfo.BoardItems)
            {
                if (!switchBoard.IsSwitchBoardType)
                    continue;
                // The board with ID 0x80000000 is excluded from this pass.
                if (switchBoard.ID == 0x80000000u)
                    continue;

                // Child main lines with no start row in the table are skipped below and get no
                // entry.
                var mainLineIDs = switchBoard.GetChildMainLineIDs();
                for (int i = 0; i < mainLineIDs.Count; i++)
                {
                    var boardItem = switchBoard;
                    var mainLineId = mainLineIDs[i];

                    int thisSecondaryRow = boardItem.BoardManagementSecondaryTable.IndexOfMainLineRow(mainLineId);
                    if (0 > thisSecondaryRow)
                        continue;
                    int nextSecondaryRow = -1;
                    // The end is the table's row count for the last child; otherwise it is the
                    // start of the first later child that has a start row, falling back to the row
                    // count. With A at row 2, B without a row and C at row 9, A spans rows 2 to 8.
                    if (i == mainLineIDs.Count - 1)
                    {
                        nextSecondaryRow = boardItem.BoardManagementSecondaryTable.Rows.Count;
                    }
                    else
                    {
                        for (int k = i + 1; k < mainLineIDs.Count && 0 > nextSecondaryRow; k++)
                            nextSecondaryRow = boardItem.BoardManagementSecondaryTable.IndexOfMainLineRow(mainLineIDs[k]);
                        if (0 > nextSecondaryRow)
                            nextSecondaryRow = boardItem.BoardManagementSecondaryTable.Rows.Count;
                    }
                    // Row count for this main line runs up to the next main line's start row, or
                    // to the end of the table for the last one. For example, starts at 3 and 7
                    // give 4 rows. Main lines with no start row are skipped.
                    var secondaryRowNum = nextSecondaryRow - thisSecondaryRow;

                    // Creates an entry when none exists, so the branch count below can be adjusted
                    // for it.
                    var mainLineItem = mainLineManagementInfo.GetMainLine(boardItem.ID, mainLineId);
                    if (null == mainLineItem)
                    {
                        mainLineItem = mainLineManagementInfo.AddMainLine(boardItem.ID, mainLineId);
                    }

                    // d is rows minus branches: 4 rows and 1 branch gives 3, so three branches are
                    // appended; 4 rows and 6 branches gives -2, so the last two are removed.
                    int d = secondaryRowNum - mainLineItem.Branches.Count;
                    if (0 < d)
                    {
                        for (int j = 0; j < d; j++)
                        {
                            mainLineItem.AddBranch();
                        }
                        modified = true;
                    }
                    else if (0 > d)
                    {
                        for (int j = 0; j < -d; j++)
                        {
                            mainLineItem.RemoveBranch(mainLineItem.Branches.Count - 1);
                        }
                        modified = true;
                    }
                }
            }

            // Backs up the board data whether or not anything changed, before the message is
            // shown.
            boardManagementPanel.BackupBoardManagementInfo();

            if (modified)
            {
                ValleLia.Application.MessageBox.ShowInformation("幹線管理データを修復しました。");
            }
            else
            {
                ValleLia.Application.MessageBox.ShowInformation("幹線管理データを修復する必要はありませんでした。");
            }

            return;
        }
    }
}
