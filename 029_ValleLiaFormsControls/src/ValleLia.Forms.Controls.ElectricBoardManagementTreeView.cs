/*
 * Builds a TreeView from ElectricBoardManagementInfo. Under the root board's main lines it places
 * each line's child boards, and under each board that board's child main lines, nested as deep as
 * the data goes. When enabled, it also adds a "new main line" placeholder under qualifying boards.
 * Each node is keyed "Board.<id>", "MainLine.<id>" or "Circuit.<id>" and carries its item in Tag.
 * The selection properties and the Find, Update and Expand methods locate nodes with Nodes.Find on
 * those keys and tell node kinds apart by the Tag type. Assigning a non-null BoardManagementInfo
 * creates the image list and rebuilds every node. OnBeforeSelect applies the selection flags, and
 * OnDrawNode draws node text, widening the area so long text fits.
 */
using System;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
using System.Drawing;
using ValleLia.Tools;
using static ValleLia.Application;
using SystemColors = System.Drawing.SystemColors;


namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// 盤の管理TreeViewコントロールクラス
    /// </summary>
    public class ElectricBoardManagementTreeView : TreeView
    {

        // コントロールフィールド =============================================

        // 定数定義 -----------------------------------------------------------
        /// <summary>
        /// 盤アイテムのImageKey
        /// </summary>
        public const string BoardItemImageKey = "ElectricBoardManagementInfoBoardItem";

        /// <summary>
        /// 盤アイテム（管理用図形リンクあり）のImageKey
        /// </summary>
        public const string BoardItemWithEntityLinkImageKey = "ElectricBoardManagementInfoBoardItemWithEntityLink";

        /// <summary>
        /// 幹線アイテム（中継盤）のImageKey
        /// </summary>
        public const string MainLineImageKey = "ElectricBoardManagementInfoMainLineItem";

        /// <summary>
        /// 幹線アイテム（子盤）のImageKey
        /// </summary>
        public const string MainLineNewImageKey = "ElectricBoardManagementInfoMainLineItemNew";

        /// <summary>
        /// 回路アイテムのImageKey
        /// </summary>
        public const string CircuitImageKey = "ElectricBoardManagementInfoCircuit";


        // コントロールメンバ -------------------------------------------------
        private ElectricBoardManagementInfo boardManagementInfo = null;
        /// <summary>
        /// When false, OnBeforeSelect cancels selection of board nodes; the constructor sets it
        /// true.
        /// </summary>
        public bool EnabledBoardSelection;
        /// <summary>
        /// When false, OnBeforeSelect cancels selection of main line nodes; the constructor sets it
        /// true.
        /// </summary>
        public bool EnabledMainLineSelection;
        /// <summary>
        /// Read only while nodes are built, so it must be set before BoardManagementInfo is
        /// assigned to have any effect.
        /// </summary>
        public bool EnabledNewMainLineItem;
        /// <summary>
        /// Suppresses the "new main line" placeholder while nodes are built. During selection it
        /// turns a click on a main line into a selection of that line's first child board.
        /// </summary>
        public bool ViewerMode;


        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ElectricBoardManagementTreeView()
            : base()
        {
            try
            {
                this.EnabledBoardSelection = true;
                this.EnabledMainLineSelection = true;
            }
            catch
            {
                // A failure during construction disposes the control and then rethrows.
                this.Dispose(true);
                throw;
            }
        }
        #endregion

        // プロパティ --------------------------------------------------
        
        // デバック

        protected bool Debug { get { return Application.get_Debug("盤の管理"); } }

        /// <summary>
        ///  盤の管理前処理設定 
        /// </summary>
        public ElectricBoardManagementInfo BoardManagementInfo
        {
            get { return boardManagementInfo; }
            set
            {
                // A null value is ignored, so the previous info and nodes stay. Otherwise the
                // field is stored before InitializeTreeView runs, because that method reads the
                // field.
                if (value == null)
                {
                    return;
                }

                // 描画に使用するイメージを作成　イメージリストが保持するHandleの頒布なので　そのDispose()は呼ぶ必要がない
                this.ImageList = Application.Images.CreateSmallIconList(new String[] { BoardItemImageKey, BoardItemWithEntityLinkImageKey, MainLineImageKey, MainLineNewImageKey, CircuitImageKey });

                // 盤の管理情報登録
                boardManagementInfo = value;

                // 盤の管理初期化 TreeViewに盤の管理情報を登録
                this.InitializeTreeView();
            }
        }

        // 選択

        /// <summary>
        /// 選択盤ID
        /// </summary>
        public uint SelectedBoardID
        {
            get
            {
                ElectricBoardManagementInfoBoardItem boardItem = this.SelectedBoardItem;

                // Returns 0 both when nothing is selected and when the selected node is not a
                // board, so 0 means "no board selected".
                if (boardItem == null)
                {
                    return 0;
                }

                return boardItem.ID;
            }
            set
            {
                // Searches the whole tree, so ID 5 finds the node keyed "Board.5" at any depth and
                // selects the first match. When nothing matches, the current selection is left as
                // it is, not cleared.
                System.Windows.Forms.TreeNode[] findedNodes = this.Nodes.Find(String.Concat("Board.", value.ToString()), true);
                if (findedNodes.Length == 0)
                {
                    return;
                }

                this.SelectedNode = findedNodes[0];
            }
        }

        /// <summary>
        /// 選択盤アイテム
        /// </summary>
        public ElectricBoardManagementInfoBoardItem SelectedBoardItem
        {
            get
            {
                if (this.SelectedNode == null)
                {
                    return null;
                }

                ElectricBoardManagementInfoBoardItem item = this.SelectedNode.Tag as ElectricBoardManagementInfoBoardItem;
                if (item == null)
                {
                    return null;
                }

                return item;
            }
            set
            {
                // A null value is ignored. A non-null item is matched by ID only, so any item
                // object with the same ID selects the same node.
                if (value != null)
                {
                    this.SelectedBoardID = value.ID;
                }
            }
        }

        /// <summary>
        /// 選択幹線ID
        /// </summary>
        public uint SelectedMainLineID
        {
            get
            {
                ElectricBoardManagementInfoMainLineItem mainLineItem = this.SelectedMainLineItem;

                if (mainLineItem == null)
                {
                    // The placeholder node has no Tag, so selecting it also yields 0 here.
                    return 0;
                }

                return mainLineItem.ID;
            }
            set
            {
                // A value of 0 looks up "MainLine.0", which is the key of the "new main line"
                // placeholder. So 0 selects the first placeholder in tree order, if one exists.
                System.Windows.Forms.TreeNode[] findedNodes = this.Nodes.Find(String.Concat("MainLine.", value.ToString()), true);
                if (findedNodes.Length == 0)
                {
                    return;
                }

                this.SelectedNode = findedNodes[0];
            }
        }

        /// <summary>
        /// 選択幹線アイテム
        /// </summary>
        public ElectricBoardManagementInfoMainLineItem SelectedMainLineItem
        {
            get
            {
                if (this.SelectedNode == null)
                {
                    return null;
                }

                ElectricBoardManagementInfoMainLineItem item = this.SelectedNode.Tag as ElectricBoardManagementInfoMainLineItem;

                if (item == null)
                {
                    return null;
                }

                return item;
            }
            set
            {
                if (value != null)
                {
                    this.SelectedMainLineID = value.ID;
                }
            }
        }

        /// <summary>
        /// 選択回路ID
        /// </summary>
        public uint SelectedCircuitID
        {
            get
            {
                ElectricBoardManagementInfoCircuitItem circuitItem = this.SelectedCircuitItem;

                if (circuitItem == null)
                {
                    return 0;
                }

                return circuitItem.ID;
            }
            set
            {
                // Same lookup as the other ID setters, using the "Circuit." key prefix; a missing
                // ID leaves the selection unchanged.
                System.Windows.Forms.TreeNode[] findedNodes = this.Nodes.Find(String.Concat("Circuit.", value.ToString()), true);
                if (findedNodes.Length == 0)
                {
                    return;
                }

                this.SelectedNode = findedNodes[0];
            }
        }

        /// <summary>
        /// 選択回路アイテム
        /// </summary>
        public ElectricBoardManagementInfoCircuitItem SelectedCircuitItem
        {
            get
            {
                if (this.SelectedNode == null)
                {
                    return null;
                }

                ElectricBoardManagementInfoCircuitItem item = this.SelectedNode.Tag as ElectricBoardManagementInfoCircuitItem;
                if (item == null)
                {
                    return null;
                }

                return item;
            }
            set
            {
                if (value != null)
                {
                    this.SelectedCircuitID = value.ID;
                }
            }
        }


        // 内部メソッド ----------------------------------------------
        /// <summary>
        /// 構成情報TreeViewノード取得
        /// </summary>
        /// <param name="boardID"></param>
        /// <returns></returns>
        public System.Windows.Forms.TreeNode FindBoardNode(uint boardID)
        {
            // Returns the first node found anywhere in the tree with the key, or null.
            System.Windows.Forms.TreeNode[] findedNodes = this.Nodes.Find(String.Concat("Board.", boardID.ToString()), true);
            if (findedNodes.Length == 0)
            {
                return null;
            }

            return findedNodes[0];
        }

        /// <summary>
        /// 構成情報幹線TreeViewノード取得
        /// </summary>
        /// <param name="mainLineID"></param>
        /// <returns></returns>
        public System.Windows.Forms.TreeNode FindMainLineNode(uint mainLineID)
        {
            // Several boards can each carry a "MainLine.0" placeholder, so an ID of 0 returns the
            // first one in tree order.
            System.Windows.Forms.TreeNode[] findedNodes = this.Nodes.Find(String.Concat("MainLine.", mainLineID.ToString()), true);
            if (findedNodes.Length == 0)
            {
                return null;
            }

            return findedNodes[0];
        }

        /// <summary>
        /// 構成情報回路TreeViewノード取得
        /// </summary>
        /// <param name="mainLineID"></param>
        /// <returns></returns>
        public System.Windows.Forms.TreeNode FindCircuitNode(uint mainLineID)
        {
            System.Windows.Forms.TreeNode[] findedNodes = this.Nodes.Find(String.Concat("Circuit.", mainLineID.ToString()), true);
            if (findedNodes.Length == 0)
            {
                return null;
            }

            return findedNodes[0];
        }

        /// <summary>
        /// 盤アイテムノード更新
        /// </summary>
        /// <param name="boardID">盤アイテムＩＤ</param>
        public void UpdateBoardNode(uint boardID)
        {
            System.Windows.Forms.TreeNode node = FindBoardNode(boardID);
            if (node != null) 
            {            
                // The text is rebuilt from the info's current name, with " [7]" appended in debug
                // mode for ID 7.
                String text = boardManagementInfo.get_BoardItem(boardID).Name;

                if (Debug)
                {
                    text += String.Concat(" [", boardID, "]");
                }
                
                node.Text = text;

                //  Tag属性が変更になっている場合は工事区分を変更
                ElectricBoardManagementInfoBoardItem boardItem = node.Tag as ElectricBoardManagementInfoBoardItem;
                // The tooltip uses the name of the item held in Tag, while the text above comes
                // from the info lookup. When no classification is found for the item, the old
                // tooltip stays.
                if (boardItem != null)
                {
                    ElectricBoardClassificationItem classificationItem = boardManagementInfo[boardItem.BoardClassificationID];
                    if (classificationItem != null)
                    {
                        string classificationItemName = classificationItem.Name;
                        node.ToolTipText = String.Concat(boardItem.Name, " (", classificationItemName, ")");
                    }
                }
            }
        }

        /// <summary>
        /// 幹線アイテムノード更新
        /// </summary>
        /// <param name="mainLineID">幹線アイテムＩＤ</param>
        public void UpdateMainLineNode(uint mainLineID)
        {
            System.Windows.Forms.TreeNode node = FindMainLineNode(mainLineID);
            if (node != null)
            {
                // Same rebuild as for boards, with no tooltip change.
                String text = boardManagementInfo.get_MainLineItem(mainLineID).Name;

                if (Debug)
                {
                    text += String.Concat(" [", mainLineID, "]");
                }

                node.Text = text;
            }
        }

        /// <summary>
        /// 回路アイテムノード更新
        /// </summary>
        /// <param name="circuitID">回路アイテムＩＤ</param>
        public void UpdateCircuitNode(uint circuitID)
        {
            System.Windows.Forms.TreeNode node = FindCircuitNode(circuitID);
            if (node != null)
            {
                // Same rebuild for circuit nodes, keyed by the "Circuit." prefix.
                String text = boardManagementInfo.get_CircuitItem(circuitID).Name;

                if (Debug)
                {
                    text += String.Concat(" [", circuitID, "]");
                }

                node.Text = text;
            }
        }

        /// <summary>
        /// 盤アイテムノード展開
        /// </summary>
        /// <param name="boardID">盤アイテムＩＤ</param>
        public void ExpandBoardNode(uint boardID)
        {
            // An unknown ID does nothing; expanding does not expand the node's descendants.
            System.Windows.Forms.TreeNode node = FindBoardNode(boardID);
            if (node != null)
            {
                node.Expand();
            }
        }

        /// <summary>
        /// 幹線アイテムノード展開
        /// </summary>
        /// <param name="mainLineID">幹線アイテムＩＤ</param>
        public void ExpandMainLineNode(uint mainLineID)
        {
            System.Windows.Forms.TreeNode node = FindMainLineNode(mainLineID);
            if (node != null)
            {
                node.Expand();
            }
        }

        /// <summary>
        /// 回路アイテムノード展開
        /// </summary>
        /// <param name="circuitID">回路アイテムＩＤ</param>
        public void ExpandCircuitNode(uint circuitID)
        {
            System.Windows.Forms.TreeNode node = FindCircuitNode(circuitID);
            if (node != null)
            {
                node.Expand();
            }
        }
        
        /// <summary>
        /// 盤の管理初期化
        /// </summary>
        private void InitializeTreeView()
        {
            ElectricBoardManagementInfoMainLineItem mainLineItem = null;

            // Clearing first means assigning BoardManagementInfo again replaces the nodes instead
            // of adding duplicates.
            this.Nodes.Clear();

            // ルート盤アイテムから子幹線アイテムを取得して初期化メソッドを呼ぶ
            foreach (uint childMainLineID in boardManagementInfo.RootBoardItem.GetChildMainLineIDs())
            {
                // Reset before each lookup so an earlier item is never reused. IDs that
                // TryGetMainLineItem does not resolve are skipped.
                mainLineItem = null;
                if (boardManagementInfo.TryGetMainLineItem(childMainLineID, ref mainLineItem))
                {
                    InitializeTreeViewAddMainLineItem(this.Nodes, mainLineItem);
                }
            }
        }

        /// <summary>
        /// 盤の管理初期化TreeViewに幹線アイテムを登録
        /// </summary>
        /// <param name="treeNodes"></param>
        /// <param name="mainLineItem"></param>
        private void InitializeTreeViewAddMainLineItem(System.Windows.Forms.TreeNodeCollection treeNodes, ElectricBoardManagementInfoMainLineItem mainLineItem)
        {
            // 幹線アイテムをノードに登録
            String nodeText = mainLineItem.Name;

            if (Debug)
            {
                nodeText += String.Concat(" [", mainLineItem.ID, "]");
            }

            // For ID 12 the key is "MainLine.12", which is the form the Find methods search for.
            // The same image key serves as both normal and selected image.
            String keyValue = String.Concat(@"MainLine.", mainLineItem.ID);
            String displayImage = MainLineImageKey;
            System.Windows.Forms.TreeNode node = treeNodes.Add(keyValue, nodeText, displayImage, displayImage);
            node.Tag = mainLineItem;

            // 子盤アイテムをノードに登録
            ElectricBoardManagementInfoBoardItem childBoardItem = null;

            // Recursion through InitializeTreeViewAddBoardItem alternates main lines and boards as
            // deep as the data nests; boards that fail to resolve are skipped.
            foreach (uint childBoardID in mainLineItem.GetChildBoardIDs())
            {
                childBoardItem = null;
                if (boardManagementInfo.TryGetBoardItem(childBoardID, ref childBoardItem))
                {
                    InitializeTreeViewAddBoardItem(node.Nodes, childBoardItem);
                }
            }
        }
        
        /// <summary>
        /// 盤の管理初期化TreeViewに盤アイテムを登録
        /// </summary>
        /// <param name="treeNodes"></param>
        /// <param name="boardItem"></param>
        private void InitializeTreeViewAddBoardItem(System.Windows.Forms.TreeNodeCollection treeNodes, ElectricBoardManagementInfoBoardItem boardItem)
        {
            // 盤アイテムをノードに登録
            String nodeText = boardItem.Name;

            if (Debug)
            {
                nodeText += String.Concat(" [", boardItem.ID, "]");
            }

            String nodeImage = BoardItemImageKey;
            // Appending the suffix gives the same string as BoardItemWithEntityLinkImageKey, which
            // is one of the keys loaded into the image list.
            if (boardItem.IsLinkEntity())
            {
                nodeImage += "WithEntityLink";
            }

            String keyValue = String.Concat(@"Board.", boardItem.ID);
            System.Windows.Forms.TreeNode node = treeNodes.Add(keyValue, nodeText, nodeImage, nodeImage);
            node.Tag = boardItem;

            // The info's indexer is looked up by classification ID, and the tooltip reads "Name
            // (ClassificationName)". It is left unset when no classification item is returned.
            ElectricBoardClassificationItem classificationItem = boardManagementInfo[boardItem.BoardClassificationID];
            if (classificationItem != null)
            {
                string classificationItemName = classificationItem.Name;
                node.ToolTipText = String.Concat(boardItem.Name, " (", classificationItemName, ")");
            }

            // 子幹線アイテムをノードに登録
            ElectricBoardManagementInfoMainLineItem childMainLineItem = null;

            // Child main lines are added before the placeholder, so the placeholder always comes
            // last among this board's children.
            foreach (uint childMainLineID in boardItem.GetChildMainLineIDs())
            {
                childMainLineItem = null;
                if (boardManagementInfo.TryGetMainLineItem(childMainLineID, ref childMainLineItem))
                {
                    InitializeTreeViewAddMainLineItem(node.Nodes, childMainLineItem);
                }
            }

            // 新しい幹線アイテムノードを登録
            if (this.EnabledNewMainLineItem)
            {
                // 開閉盤タイプで、ビューアモードでない時
                if (boardItem.IsSwitchBoardType && boardItem.BoardClassificationID != 2147483649u
                    && !this.ViewerMode)
                {
                    // Added only when EnabledNewMainLineItem is on, the board is a switchboard
                    // type, its classification ID is not the excluded constant, and the control is
                    // not in viewer mode. The node has no Tag, so the typed selection getters
                    // treat it as nothing selected.
                    String newNodeImage = MainLineNewImageKey;
                    String newNodeText = "新しい幹線";
                    String newKeyValue = "MainLine.0";
                    node.Nodes.Add(newKeyValue, newNodeText, newNodeImage, newNodeImage);
                }
            }
        }

        /// <summary>
        /// 盤の管理初期化TreeViewに回路アイテムを登録
        /// </summary>
        /// <param name="treeNodes"></param>
        /// <param name="circuitItem"></param>
        private void InitializeTreeViewAddCircuitItem(System.Windows.Forms.TreeNodeCollection treeNodes, ElectricBoardManagementInfoCircuitItem circuitItem)
        {
            // 回路アイテムをノードに登録
            String nodeText = circuitItem.Name;

            if (Debug)
            {
                nodeText += String.Concat(" [", circuitItem.ID, "]");
            }

            // Circuit nodes use the "Circuit." prefix, which FindCircuitNode and SelectedCircuitID
            // search for.
            String keyValue = String.Concat(@"Circuit.", circuitItem.ID);
            String displayImage = CircuitImageKey;
            System.Windows.Forms.TreeNode node = treeNodes.Add(keyValue, nodeText, displayImage, displayImage);
            node.Tag = circuitItem;
        }

        /// <summary>
        /// 選択前イベント
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            //e.NodeはNullの場合があるからチェックする
            if (e != null && e.Node != null)
            {
                // The three checks are independent, and any one of them can cancel the selection.
                if (e.Node.Tag is ElectricBoardManagementInfoBoardItem && !EnabledBoardSelection)
                {
                    e.Cancel = true;
                }

                if (e.Node.Tag is ElectricBoardManagementInfoMainLineItem && !EnabledMainLineSelection)
                {
                    e.Cancel = true;
                }

                // Viewer mode moves the selection instead of selecting the line. Setting
                // SelectedBoardID starts a nested selection of the board node, which the board
                // check above still cancels when EnabledBoardSelection is false.
                if (e.Node.Tag is ElectricBoardManagementInfoMainLineItem && this.ViewerMode)
                {
                    e.Cancel = true;
                    var childBoardIDs = ((ElectricBoardManagementInfoMainLineItem)e.Node.Tag).GetChildBoardIDs();
                    // A main line with no child boards ends up with nothing newly selected.
                    if (childBoardIDs.Count > 0)
                    {
                        this.SelectedBoardID = childBoardIDs[0];
                    }
                }
            }

            // イベント通知
            base.OnBeforeSelect(e);
        }

        /// <summary>
        /// TreeViewのテキスト描画
        /// </summary>
        /// <param name="e">描画イベントパラメータ</param>
        protected override void OnDrawNode(System.Windows.Forms.DrawTreeNodeEventArgs e)
        {
            Color foreColor;
            Color backColor;

            // Runs when DrawMode is an owner-draw mode, which the drop-down form sets to
            // OwnerDrawText. The selected node uses the system highlight colours.
            if (e.Node.IsSelected)
            {
                foreColor = SystemColors.HighlightText;
                backColor = SystemColors.Highlight;
            }
            else
            {
                foreColor = SystemColors.WindowText;
                backColor = SystemColors.Window;
            }

            Rectangle bounds = e.Bounds;
            Size preferredSize = ControlPaint.MeasureTextItem(e.Node.Text, this.Font);

            // Bounds only grow and never shrink. For example, measured text 120 wide in bounds 80
            // wide draws 120 wide, so long names are not clipped.
            if (preferredSize.Width > bounds.Width)
            {
                bounds.Width = preferredSize.Width;
            }

            // Drawn here before the base call raises the DrawNode event for any outside handlers.
            ControlPaint.DrawTextItem(e.Graphics, e.Node.Text, this.Font, bounds, foreColor, backColor);

            // イベント処理
            base.OnDrawNode(e);
        }
    }
}
