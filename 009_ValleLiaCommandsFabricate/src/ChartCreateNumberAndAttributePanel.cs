/*
 * Lets the user pick numbering keys and enter attribute values, each time a template chart is
 * created. Numbering keys appear in a tree with three-state checkboxes, grouped under one root per
 * key name, next to a grid of attribute keywords and values. Callers supply the dictionary through
 * SetNumberingDictionary and the template through SetTemplateDocumentInfo. The tree is rebuilt
 * only by SetNumberingDictionary, so a foreign template's keys are filtered out only if the
 * template is set first. Attribute values, splitter distance and column width are saved to and
 * restored from Application.Parameters, under a prefix that includes the command type. Ctrl or
 * Shift selection collects nodes in manualSelectedNodes, which are drawn highlighted and all
 * receive the state of a clicked checkbox.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;

using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Fabricate {
    public partial class ChartCreateNumberAndAttributePanel : UserControl {
#region メンバー変数

        /// <summary>
        /// Set by AcquireParameters; SetTemplateDocumentInfo checks it so that the first call does
        /// not save a grid that has not been restored yet.
        /// </summary>
        bool isCalledAcquireParameters;

        /// <summary>
        /// Chooses the title text and pane layout in the constructor, and is part of the parameter
        /// key prefix, so each command type keeps its own stored values.
        /// </summary>
        FabricateTemplateCommandType commandType;  // コマンドタイプ

        /// <summary>
        /// 番号指示名辞書
        /// </summary>
        NumberingDictionary numberingDictionary;

        /// <summary>
        /// テンプレート図面情報
        /// </summary>
        TemplateDocumentInfo templateDocumentInfo;

        /// <summary>
        /// 手動で選択したTreeViewのノード
        /// </summary>
        HashSet<TreeNode> manualSelectedNodes;

        /// <summary>
        ///制御キーを押していない場合の、前回選択されているノードを保持する
        /// </summary>
        TreeNode prevSelectedNode;

        /// <summary>
        /// 手動でTreeView上のノードを選択した場合、制御キーを押した時の選択ノードにすぐにも戻ってしまう場合がある。
        /// その場合、次回に選択ノードを戻さないようにするフラグ
        /// </summary>
        bool skipUpdateSelectTreeNode;
#endregion


#region 公開関数

#region 公開イベント
        /// <summary>
        /// Raised by NumberRadioButton_CheckedChanged with this panel as sender and null event
        /// args.
        /// </summary>
        public event EventHandler NumberRadioButtonCheckedChanged;
#endregion

#region 公開プロパティ

        /// <summary>
        /// チェックされた番号指示記号を返す
        /// </summary>
        public HashSet<NumberingKey> SelectedNumberingKeys {
            // Builds a new set on every read by walking each root. Only nodes whose Tag is a
            // NumberingKey and whose state is fully Checked are added, so the untagged root group
            // nodes never appear.
            get {
                var selectedNumberingKeys = new HashSet<NumberingKey>();
                foreach ( TreeNode node in numberTreeView.Nodes) {
                    GetAllCheck( node, selectedNumberingKeys);
                }
                return selectedNumberingKeys;
            }
        }

        /// <summary>
        /// 属性値を返す
        /// </summary>
        public Dictionary<string, string> Attributes {
            // Keys are the raw keyword text in column 0, with any leading asterisks, because
            // CellFormatting changes only what is displayed. A null value becomes an empty string,
            // and a repeated keyword keeps the value of its last row.
            get {
                var attributes = new Dictionary<string, string>();
                foreach ( DataGridViewRow row in attributeDataGridView.Rows) {
                    // Relies on every row having a name, which SetTemplateDocumentInfo sets for
                    // each row it adds.
                    string att = row.Cells[0].Value.ToString();
                    string val = "";
                    if ( row.Cells[1].Value != null) {
                        val = row.Cells[1].Value.ToString();
                    }
                    attributes[att] = val;
                }
                return attributes;
            }
        }
#endregion

#region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ChartCreateNumberAndAttributePanel( FabricateTemplateCommandType commandType) {
            // Must run first, because the lines below use the designer-created controls.
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont( this);

            this.commandType = commandType;

            // Starts with an empty dictionary so that UpdateNumberingDictionary has keys to read
            // before SetNumberingDictionary is called.
            numberingDictionary = new NumberingDictionary();

            manualSelectedNodes = new HashSet<TreeNode>();

            // コマンドタイプによる、表示の切り替え
            if ( commandType == FabricateTemplateCommandType.ChartCreateUnit) {
                titleLabel.Text = "ユニット番号";
            }
            else if ( commandType == FabricateTemplateCommandType.ChartCreatePrefab) {
                titleLabel.Text = "プレハブ番号";
            }
            else if ( commandType == FabricateTemplateCommandType.ChartCreateSleeperSupport) {
                mainSplitContainer.Panel2Collapsed = true;
            }
        }
#endregion
#endregion


#region 公開関数

#region ダイヤログ構築
        /// <summary>
        /// 番号指示記号辞書を設定する
        /// </summary>
        public void SetNumberingDictionary( NumberingDictionary numberingDictionary) {
            // Replacing the dictionary rebuilds the tree, keeping the check and expand states of
            // nodes whose names still exist.
            this.numberingDictionary = numberingDictionary;
            UpdateNumberingDictionary();
        }
#endregion


#region テンプレート図面情報の設定
        /// <summary>
        /// テンプレート図面情報を設定する
        /// </summary>
        /// <param name="templateDocumentInfo"></param>
        public void SetTemplateDocumentInfo( TemplateDocumentInfo templateDocumentInfo) {
            // Saves the values of the current rows before they are cleared, so switching templates
            // keeps what was typed for the previous keywords.
            if ( isCalledAcquireParameters) {
                UpdateParameters();
            }
            this.templateDocumentInfo = templateDocumentInfo;
            // Rows are rebuilt from the new template's keywords; a null template leaves the grid
            // empty, but AcquireParameters still restores the layout.
            attributeDataGridView.Rows.Clear();
            if ( templateDocumentInfo != null) {
                foreach ( var keyword in this.templateDocumentInfo.AttributeKeywords) {
                    int rowId = attributeDataGridView.Rows.Add();
                    attributeDataGridView.Rows[rowId].Cells[0].Value = keyword;
                }
            }

            // Fills the value column of the new rows, so a keyword shared between templates gets
            // back its last saved value.
            AcquireParameters();
        }
#endregion

        /// <summary>
        /// 番号指示記号ツリーを全て開く
        /// </summary>
        public void ExpandAllNumbers() {
            numberTreeView.ExpandAll();
        }

        /// <summary>
        /// 番号指示記号ツリーをすべて閉じる
        /// </summary>
        public void CollapseAllNumbers() {
            numberTreeView.CollapseAll();
        }


#region パラメータ復元と記録
        /// <summary>
        /// パラメータを復元する
        /// </summary>
        public void AcquireParameters() {
            // For example, ChartCreateUnit with keyword K reads the key
            // "Cmd.Fabricate.ChartCreateNumberAndAttributePanel.ChartCreateUnit.AttributeValue.K".
            string prefix = "Cmd.Fabricate.ChartCreateNumberAndAttributePanel." + commandType.ToString() + ".";

            foreach ( DataGridViewRow row in attributeDataGridView.Rows) {
                // A keyword with no stored value gets the empty-string default.
                row.Cells[1].Value = Application.Parameters.GetString( prefix + "AttributeValue." + row.Cells[0].Value.ToString(), "");
            }

            // The current size is passed as the default, so the designer layout stays when nothing
            // has been stored.
            mainSplitContainer.SplitterDistance = Application.Parameters.GetDots( prefix + "SplitterDistance", mainSplitContainer.SplitterDistance, false);
            attributeDataGridView.Columns[0].Width = Application.Parameters.GetDots( prefix + "AttributeNameWidth", attributeDataGridView.Columns[0].Width, false);
            // From here on, SetTemplateDocumentInfo saves values before it replaces the rows.
            isCalledAcquireParameters = true;
        }

        /// <summary>
        /// パラメータを記録する
        /// </summary>
        public void UpdateParameters() {
            string prefix = "Cmd.Fabricate.ChartCreateNumberAndAttributePanel." + commandType.ToString() + ".";

            foreach ( DataGridViewRow row in attributeDataGridView.Rows) {
                var val = "";
                // Null and empty cells are both stored as an empty string, which matches the
                // default AcquireParameters reads back.
                if ( row.Cells[1].Value != null && !string.IsNullOrEmpty( row.Cells[1].Value.ToString())) {
                    val = row.Cells[1].Value.ToString();
                }
                Application.Parameters.set_String( prefix + "AttributeValue." + row.Cells[0].Value.ToString(), val);
            }

            Application.Parameters.SetDots( prefix + "SplitterDistance", mainSplitContainer.SplitterDistance);
            Application.Parameters.SetDots( prefix + "AttributeNameWidth", attributeDataGridView.Columns[0].Width);
        }
#endregion

#endregion


#region 非公開関数
        /// <summary>
        /// 番号指示記号ツリーのチェックマークを再設定する
        /// </summary>
        void UpdateNumberingDictionary() {
            // Backs up the state of each leaf by its name, which is the key's NameAndNumber, and
            // each root's expansion by key name, then clears the tree and rebuilds it. For
            // example, if A-1 was unchecked and the new dictionary holds A-1 and A-2, then A-1
            // stays unchecked and A-2 starts checked.
            TreeNode parentNode = null;
            Dictionary<string, bool> backupCheckDictionary = new Dictionary<string, bool>();
            Dictionary<string, bool> backupExpandDictionary = new Dictionary<string, bool>();

            foreach ( TreeNode node in numberTreeView.Nodes) {
                CreateBackupCheckDictionary( node, backupCheckDictionary);
                backupExpandDictionary[node.Name] = node.IsExpanded;
            }

            numberTreeView.Nodes.Clear();
            Dictionary<string, TreeNode> rootNodes = new Dictionary<string, TreeNode>();
            foreach ( NumberingKey key in numberingDictionary.SortedKeys) {
                // Keys that a foreign template already contains are left out of the tree, so they
                // cannot be selected.
                if ( templateDocumentInfo is TemplateForeignDocumentInfo && ((TemplateForeignDocumentInfo) templateDocumentInfo).ContainsNumberingKey( key)) {
                    continue;
                }

                parentNode = null;
                // Keys are grouped by Name, and one root is created for the first key of each
                // name.
                if ( !rootNodes.TryGetValue( key.Name, out parentNode)) {
                    parentNode = numberTreeView.Nodes.Add( key.Name, key.Name);
                    rootNodes[key.Name] = parentNode;
                }
                var node = parentNode.Nodes.Add( key.NameAndNumber, key.NameAndNumber);
                node.Tag = key;
                bool val = false;
                // A key with no backed-up state is new, so it starts checked.
                if ( !backupCheckDictionary.TryGetValue( key.NameAndNumber, out val)) {
                    val = true;
                }
                numberTreeView.SetCheckBox( node, val);
            }

            // Runs after all leaves exist, so each root's state is derived from its complete set
            // of children.
            foreach ( TreeNode node in numberTreeView.Nodes) {
                numberTreeView.SetCheckBoxByChild( node);
                bool isExpanded;
                if ( backupExpandDictionary.TryGetValue( node.Name, out isExpanded)) {
                    if ( isExpanded) {
                        node.Expand();
                    }
                    else {
                        node.Collapse();
                    }
                }
                else {
                    // Roots that did not exist before start expanded.
                    node.Expand();
                }
            }
        }

        /// <summary>
        /// ノードのチェックステータスのバックアップを作る
        /// </summary>
        /// <param name="node">バックアップを作りたいノード</param>
        /// <param name="backupCheckDictionary">作成するバックアップ</param>
        void CreateBackupCheckDictionary( TreeNode node, Dictionary<string, bool> backupCheckDictionary) {
            // Only leaves are recorded, because parent states are recomputed from children after
            // the rebuild. Any state other than Checked is stored as false.
            if ( node.Nodes.Count == 0) {
                if ( numberTreeView.GetCheckBoxState( node) == ThreeStateCheckTreeView.CheckBoxState.Checked) {
                    backupCheckDictionary[node.Name] = true;
                }
                else {
                    backupCheckDictionary[node.Name] = false;
                }
            }
            else {
                foreach ( TreeNode n in node.Nodes) {
                    CreateBackupCheckDictionary( n, backupCheckDictionary);
                }
            }
        }


        /// <summary>
        /// 番号記号ツリーのチェック状態から、HashSetを再構築する
        /// </summary>
        /// <param name="node">走査対象のルートノード</param>
        /// <param name="selectedNumberingKeys">作成するHashset</param>
        public void GetAllCheck( TreeNode node, HashSet<NumberingKey> selectedNumberingKeys) {
            // Walks the whole subtree depth-first, collecting tagged nodes whose state is fully
            // Checked.
            var numberingKey = node.Tag as NumberingKey;
            if (
                numberingKey != null &&
                numberTreeView.GetCheckBoxState( node) == ThreeStateCheckTreeView.CheckBoxState.Checked) {
                selectedNumberingKeys.Add( numberingKey);
            }
            foreach ( TreeNode n in node.Nodes) {
                GetAllCheck( n, selectedNumberingKeys);
            }
        }
#endregion


#region イベント
        /// <summary>
        /// 番号指記号ツリーを自前描画する
        /// </summary>
        private void NumberTreeView_DrawNode( object sender, DrawTreeNodeEventArgs e) {
            // A node is highlighted if it is truly selected or in manualSelectedNodes, which is
            // why every change to that set is followed by Invalidate.
            Color backColor = SystemColors.Window;
            Color foreColor = SystemColors.WindowText;
            if ( e.Node.IsSelected || manualSelectedNodes.Contains( e.Node)) {  // 選択状態の場合
                backColor = SystemColors.Highlight;
                foreColor = SystemColors.HighlightText;
            }

            Rectangle rect = e.Bounds;

            // Draws only the text area, which the OwnerDrawText draw mode set in the designer
            // hands to this handler.
            ValleLia.Forms.ControlPaint.DrawTextItem( e.Graphics, e.Node.Text, e.Node.NodeFont, rect, foreColor, backColor);
        }

        
        /// <summary>
        /// 属性テキストを描画する
        /// </summary>
        private void AttributeDataGridView_CellFormatting( object sender, DataGridViewCellFormattingEventArgs e) {
            // Only the name column is formatted. With the "Fabricate" debug flag on, the raw text
            // with its asterisks is shown.
            if ( e.ColumnIndex == 0 && e.Value != null) {
                if ( Application.get_Debug( "Fabricate")) {
                    return;
                }
                string val = e.Value.ToString();
                // "***" is tested first because such a value also starts with "**". So "***Name"
                // and "**Name" both show as "Name", and "*Name" is left as it is.
                if ( val.StartsWith( "***")) {
                    val = val.Substring( 3);
                }
                else if ( val.StartsWith( "**")) {
                    val = val.Substring( 2);
                }
                e.Value = val;
                e.FormattingApplied = true;
            }
        }
        
        /// <summary>
        /// チェックのあるラジオボタンを変更する
        /// </summary>
        void NumberRadioButton_CheckedChanged( object sender, EventArgs e) {
            NumberRadioButtonCheckedChanged?.Invoke( this, null);
        }
        
        
        /// <summary>
        /// ツリービュー上でマウスダウンした時の動作設定
        /// </summary>
        private void NumberTreeView_MouseDown( object sender, MouseEventArgs e) {
            // Leaves at once when the click hits no node or uses no left button.
            var info = numberTreeView.HitTest( e.Location);
            if ( info == null) {
                return;
            }
            if ( info.Node == null) {
                return;
            }
            if ( ( e.Button & MouseButtons.Left) == 0) {
                return;
            }

            // A checkbox click on a node that is part of the multi-selection adds the previous
            // node to the set, so it stays highlighted. If the click would move the selection, the
            // next AfterSelect is told to skip, so the set is not cleared.
            if ( info.Location == TreeViewHitTestLocations.StateImage) { // チェックボックスの上にマウスダウンした場合
                if ( manualSelectedNodes.Contains( info.Node) || prevSelectedNode == info.Node) {
                    if ( !manualSelectedNodes.Contains( prevSelectedNode)) {  // 前回の値が、手動でない場合、手動に格上げする
                        manualSelectedNodes.Add( prevSelectedNode);
                        numberTreeView.Invalidate();
                    }
                    if ( numberTreeView.SelectedNode != info.Node) {  // チェックボックスをクリックした場合、次回のノード選択処理はスルー
                        skipUpdateSelectTreeNode = true;
                    }
                }
            }
            else {
                // A plain click on the previously selected node drops the multi-selection back to
                // that single node.
                if ( prevSelectedNode == info.Node) {
                    manualSelectedNodes.Clear();
                    numberTreeView.Invalidate();
                }
            }
        }


        /// <summary>
        /// ツリービューのノードが選択された場合
        /// </summary>
        private void NumberTreeView_AfterSelect( object sender, TreeViewEventArgs e) {
            // The flag is used once; prevSelectedNode is also left unchanged, so the anchor stays
            // on the earlier node.
            if ( skipUpdateSelectTreeNode) {
                skipUpdateSelectTreeNode = false;
                return;
            }


            bool isInvalidate = false;

            // Ctrlキーを押しながら、ノードを選択した場合
            if ( Control.ModifierKeys.HasFlag( Keys.Control) && prevSelectedNode != null && prevSelectedNode.Level == numberTreeView.SelectedNode.Level) {
                if ( !manualSelectedNodes.Contains( prevSelectedNode)) {
                    manualSelectedNodes.Add( prevSelectedNode);
                }
            }
            else if ( Control.ModifierKeys.HasFlag( Keys.Shift) && prevSelectedNode != null && prevSelectedNode.Level == numberTreeView.SelectedNode.Level && prevSelectedNode.Parent == e.Node.Parent && prevSelectedNode != e.Node) {
                if ( prevSelectedNode.Index < e.Node.Index) {
                    for ( var node = prevSelectedNode; node != null && node != e.Node; node = node.NextNode) {
                        if ( !( node.Tag is SimulationSystemGroup)) {
                            if ( !manualSelectedNodes.Contains( node)) {
                                manualSelectedNodes.Add( node);
                            }
                        }
                    }
                }
                else {
                    for ( var node = prevSelectedNode; node != null && node != e.Node; node = node.PrevNode) {
                        if ( !( node.Tag is SimulationSystemGroup)) {
                            if ( !manualSelectedNodes.Contains( node)) {
                                manualSelectedNodes.Add( node);
                            }
                        }
                    }
                }
                isInvalidate = true;
            }
            else {
                // A selection without a modifier key ends the multi-selection.
                if ( manualSelectedNodes.Count != 0) {
                    manualSelectedNodes.Clear();
                    isInvalidate = true;
                }
            }
            // Becomes the anchor for the next Ctrl or Shift selection.
            prevSelectedNode = e.Node;

            if ( isInvalidate) {
                numberTreeView.Invalidate();
            }
        }

        /// <summary>
        /// 番号指示記号ツリービューのチェックボックスクリック処理
        /// </summary>
        private void NumberTreeView_CheckBoxClick( object sender, TreeNodeMouseClickEventArgs e) {
            // Copies the clicked node's current state to every node in the set and to their direct
            // children, one level only. Then each parent state is recomputed from its children.
            var state = numberTreeView.GetCheckBoxState( e.Node);
            foreach ( TreeNode node in manualSelectedNodes) {
                numberTreeView.SetCheckBoxState( node, state);
                foreach ( TreeNode child in node.Nodes) {
                    numberTreeView.SetCheckBoxState( child, state);
                }
            }

            numberTreeView.UpdateCheckBoxByChildNode();
        }
#endregion
    }
}
