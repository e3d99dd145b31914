/*
 * Edits support interval tables for three kinds of parts: pipe, duct, and electric and
 * communication. Each kind has its own tab with a tree of part groups, a grid of rows keyed by
 * size, and a box of exclusion conditions. ImportSettings loads the incoming settings into the
 * private supportIntervalSettings object and rebuilds the trees. From then on, every finished cell
 * edit, row deletion, checkbox change or value change writes straight into that object, and each
 * handler finds its group through GetSupportIntervalItems from its own tree's current selection.
 * ExportSettings copies the object back into the caller's data. Selecting a node or switching tabs
 * refreshes the grid, then the add and delete buttons, then the exclusion box, in that order; duct
 * and electric folders load their children only when first expanded, through a dummy child node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// Implements ILocalSettingsPanel through ImportSettings, ExportSettings, UpdatePanel and
    /// OnActionMessage. The public bool and double properties below pass straight through to the
    /// exclusion-condition checkboxes and value boxes. The event handlers attached to those
    /// controls are what carry a change into the working settings.
    /// </summary>
    public class OptionSupportIntervalPanel : UserControl, ILocalSettingsPanel
    {
        /// <summary>
        /// 管除外条件【吊長さ】の入力有効チェックボックスを取得または設定する
        /// </summary>
        public bool IsHangerLengthPipeEnabled
        {
            get
            {
                // Reads the checkbox itself, so the result reflects the screen even when the
                // selected group has no hanger length condition and the box is disabled.
                return this.checkBoxHangerLengthPipe.Checked;
            }
            set
            {
                // Setting Checked to a different value raises CheckedChanged, so
                // CheckBoxHangerLengthPipe_CheckedChanged copies the new state into the selected
                // group and enables or disables the value box. Setting the value it already has
                // raises nothing.
                this.checkBoxHangerLengthPipe.Checked = value;
            }
        }

        /// <summary>
        /// 管除外条件【吊長さ】の入力値を取得または設定する
        /// </summary>
        public double HangerLengthPipe
        {
            get
            {
                return this.valueBoxHangerLengthPipe.ValueDouble;
            }
            set
            {
                // SetExcludeConditionControlsPipe uses this setter to show the selected group's
                // HangerLength.Value whenever the pipe selection changes.
                this.valueBoxHangerLengthPipe.ValueDouble = value;
            }
        }

        /// <summary>
        /// ダクト除外条件【周長】の入力有効チェックボックスを取得または設定する
        /// </summary>
        public bool IsPerimeterDuctEnabled
        {
            get
            {
                return this.checkBoxPerimeterDuct.Checked;
            }
            set
            {
                // Raises CheckBoxPerimeterDuct_CheckedChanged only when the checked state actually
                // changes, and that handler then writes the state into the selected duct group's
                // Perimeter.
                this.checkBoxPerimeterDuct.Checked = value;
            }
        }

        /// <summary>
        /// ダクト除外条件【周長】の入力値を取得または設定する
        /// </summary>
        public double PerimeterDuct
        {
            get
            {
                return this.valueBoxPerimeterDuct.ValueDouble;
            }
            set
            {
                // Used by SetExcludeConditionControlsDuct to load si.Perimeter.Value for the duct
                // group of the current selection.
                this.valueBoxPerimeterDuct.ValueDouble = value;
            }
        }

        /// <summary>
        /// ダクト除外条件【吊長さ】の入力有効チェックボックスを取得または設定する
        /// </summary>
        public bool IsHangerLengthDuctEnabled
        {
            get
            {
                return this.checkBoxHangerLengthDuct.Checked;
            }
            set
            {
                // The duct box is only enabled when the group has both a Perimeter and a
                // HangerLength condition, so this state is only loaded in that case.
                this.checkBoxHangerLengthDuct.Checked = value;
            }
        }

        /// <summary>
        /// ダクト除外条件【吊長さ】の入力値を取得または設定する
        /// </summary>
        public double HangerLengthDuct
        {
            get
            {
                return this.valueBoxHangerLengthDuct.ValueDouble;
            }
            set
            {
                // Filled from si.HangerLength.Value of the selected duct group; a disabled box
                // keeps the number of the previous selection.
                this.valueBoxHangerLengthDuct.ValueDouble = value;
            }
        }

        /// <summary>
        /// 電気・通信除外条件【外径】の入力有効チェックボックスを取得または設定する
        /// </summary>
        public bool IsOuterDiameterElectricEnabled
        {
            get
            {
                return this.checkBoxOuterDiameterElectric.Checked;
            }
            set
            {
                // Only shown when the selected electric group has an OuterDiameter condition;
                // while hidden the checkbox keeps its last state.
                this.checkBoxOuterDiameterElectric.Checked = value;
            }
        }

        /// <summary>
        /// 電気・通信除外条件【外径】の入力値を取得または設定する
        /// </summary>
        public double OuterDiameterElectric
        {
            get
            {
                return this.valueBoxOuterDiameterElectric.ValueDouble;
            }
            set
            {
                // Loaded from si.OuterDiameter.Value by SetExcludeConditionControlsElectric after
                // the row has been placed in slot 0.
                this.valueBoxOuterDiameterElectric.ValueDouble = value;
            }
        }

        /// <summary>
        /// 電気・通信除外条件【周長】の入力有効チェックボックスを取得または設定する
        /// </summary>
        public bool IsPerimeterElectricEnabled
        {
            get
            {
                return this.checkBoxPerimeterElectric.Checked;
            }
            set
            {
                // The same checkbox serves as the long-side condition for the cable rack node;
                // only its caption is switched, and the state still belongs to si.Perimeter.
                this.checkBoxPerimeterElectric.Checked = value;
            }
        }

        /// <summary>
        /// 電気・通信除外条件【周長】の入力値を取得または設定する
        /// </summary>
        public double PerimeterElectric
        {
            get
            {
                return this.valueBoxPerimeterElectric.ValueDouble;
            }
            set
            {
                // Loaded from si.Perimeter.Value when the electric group has a Perimeter condition
                // and no OuterDiameter condition.
                this.valueBoxPerimeterElectric.ValueDouble = value;
            }
        }

        /// <summary>
        /// 電気・通信除外条件【支持幅】の入力有効チェックボックスを取得または設定する
        /// </summary>
        public bool IsSupportWidthElectricEnabled
        {
            get
            {
                return this.checkBoxSupportWidthElectric.Checked;
            }
            set
            {
                // This row is shown for groups with an OuterDiameter condition and for groups with
                // neither OuterDiameter nor Perimeter.
                this.checkBoxSupportWidthElectric.Checked = value;
            }
        }

        /// <summary>
        /// 電気・通信除外条件【支持幅】の入力値を取得または設定する
        /// </summary>
        public double SupportWidthElectric
        {
            get
            {
                return this.valueBoxSupportWidthElectric.ValueDouble;
            }
            set
            {
                // Loaded only when the group's SupportWidth is non-null, even though the row can
                // be visible without it.
                this.valueBoxSupportWidthElectric.ValueDouble = value;
            }
        }


        /// <summary>
        /// 電気・通信除外条件【吊長さ】の入力有効チェックボックスを取得または設定する
        /// </summary>
        public bool IsHangerLengthElectricEnabled
        {
            get
            {
                return this.checkBoxHangerLengthElectric.Checked;
            }
            set
            {
                // The hanger length row is the one electric condition that
                // SetExcludeConditionControlsElectric makes visible for every group it finds.
                this.checkBoxHangerLengthElectric.Checked = value;
            }
        }

        /// <summary>
        /// 電気・通信除外条件【吊長さ】の入力値を取得または設定する
        /// </summary>
        public double HangerLengthElectric
        {
            get
            {
                return this.valueBoxHangerLengthElectric.ValueDouble;
            }
            set
            {
                // When the group has no HangerLength the row stays visible and shows whatever
                // value it held before.
                this.valueBoxHangerLengthElectric.ValueDouble = value;
            }
        }

        /// <summary>
        /// サポート間隔表示パネルのコンストラクタ
        /// </summary>
        public OptionSupportIntervalPanel()
        {
            // Set to true only after every step below has run; if any step throws, the finally
            // block disposes the half-built control and the exception still reaches the caller.
            bool isSucceeded = false;
            try
            {
                // 処理結果がfalseだったらDisposeする
                this.InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);

                // データグリッドビューの設定
                this.dataGridViewPipe.NotClearLastSelectByEnter = true;
                this.dataGridViewDuct.NotClearLastSelectByEnter = true;
                this.dataGridViewElectric.NotClearLastSelectByEnter = true;

                // データグリッドビューのヘッダ文字列設定
                this.dataGridViewPipe.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.True;
                this.dataGridViewDuct.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.True;
                this.dataGridViewElectric.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.True;
                // Runs after WrapMode is set on the header styles of all three grids, so the real
                // line breaks it inserts make the headers wrap onto several lines.
                this.GridViewHeaderTextReplaceNewLine();

                // The names in the InsertSize value list become the choices of the hanger bolt
                // combo column, column index 10, on all three grids.
                string nameValueList = "InsertSize";
                var valueList = Application.ValueLists[nameValueList];

                // 先頭の1文字を消す
                string[] valueArray = valueList.GetNameArray();
                int length = valueArray.Length;
                object[] valueObject = new object[length];
                for (int i = 0; i < valueArray.Length; ++i)
                {
                    // Drops the first character of each name, so a name "ABC" is offered as "BC".
                    // An empty name makes Substring(1) throw, and the finally block then disposes
                    // the panel.
                    valueObject[i] = valueArray[i].Substring(1);
                }
                // The same array goes to all three columns, so the three combos offer the same
                // choices; SetDataGridView later fills this column with
                // item.HangerBolt.ToString().
                this.pipeColumn11.Items.AddRange(valueObject);
                this.ductColumn11.Items.AddRange(valueObject);
                this.electricColumn11.Items.AddRange(valueObject);

                // 除外条件コントロールのY座標リスト生成
                this.excludeConditionContorolsYPointList = new List<int>();
                // These three Y values are captured before any call to
                // SetExcludeConditionControlsElectric moves the checkboxes. They become the fixed
                // slots 0, 1 and 2, from top to bottom, into which the visible electric condition
                // rows are stacked.
                this.excludeConditionContorolsYPointList.Add(this.checkBoxOuterDiameterElectric.Location.Y);
                this.excludeConditionContorolsYPointList.Add(this.checkBoxPerimeterElectric.Location.Y);
                this.excludeConditionContorolsYPointList.Add(this.checkBoxHangerLengthElectric.Location.Y);

                // The electric group box takes the height and location of the pipe group box,
                // replacing what the resources gave it.
                this.groupBoxElectric.Height = this.groupBoxPipe.Height;
                this.groupBoxElectric.Location = this.groupBoxPipe.Location;

                // Starts empty; the trees and grids have nothing to show until ImportSettings
                // loads real settings into it.
                this.supportIntervalSettings = new SupportIntervalSettings();

                // 画像リスト（支持材一式を表示しているツリー）の設定
                if (Application.SmallImages != null)
                {
                    // Each tree gets its own 16 by 16 image list holding the keys Folder and File,
                    // which the node builders assign as ImageKey. When Application.SmallImages is
                    // null, the trees get no image list at all.
                    this.treeViewPipe.ImageList = Application.SmallImages.CreateImageList(16, 16, new string[]
                    {
                        "Folder",
                        "File",
                    });
                    this.treeViewDuct.ImageList = Application.SmallImages.CreateImageList(16, 16, new string[]
                    {
                        "Folder",
                        "File",
                    });
                    this.treeViewElectric.ImageList = Application.SmallImages.CreateImageList(16, 16, new string[]
                    {
                        "Folder",
                        "File",
                    });
                }

                // Reached only when no earlier step threw, which keeps the finally block from
                // disposing a working panel.
                isSucceeded = true;
            }
            finally
            {
                if (!isSucceeded)
                {
                    // base.Dispose(true) calls the UserControl implementation directly, so the
                    // Dispose override of this class and its DisposeComponents step do not run on
                    // this path.
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// サポート間隔本編設定をインポートする
        /// </summary>
        /// <param name="data">サポート間隔本編設定</param>
        public virtual void ImportSettings(LocalSettingsData data)
        {
            // Loads the incoming settings into the panel's own SupportIntervalSettings object.
            // Every edit handler writes to that object, and ExportSettings copies it back into the
            // caller's data.
            this.supportIntervalSettings.Copy(data.SupportIntervalSettings);
            // Clears and refills all three trees; pipe from a value list, duct and electric from
            // the spot parts tree system.
            this.SetPartsTree();
            // Sets the add and delete buttons of whichever tab is active, reading the selection of
            // the pipe grid.
            this.DataGridView_SelectionChanged(this.dataGridViewPipe, null);
            // Refreshes all three exclusion boxes from each tree's current selection. A tree
            // without a selected node makes GetSupportIntervalItems return null, which disables
            // the pipe or duct box or hides the electric box's controls.
            this.SetAllExcludeConditionControls();

            // 先頭のノードを選択状態にする
            if (this.treeViewPipe.Nodes.Count > 0)
            {
                // Selecting the first pipe node raises AfterSelect, which fills the pipe grid,
                // buttons and condition box. The duct and electric trees get no initial selection
                // and wait for a click or a tab switch.
                this.treeViewPipe.SelectedNode = this.treeViewPipe.Nodes[0];
            }
        }

        /// <summary>
        /// サポート間隔本編設定をエクスポートする
        /// </summary>
        /// <param name="data">サポート間隔本編設定</param>
        /// <param name="status">ステータス</param>
        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            // Writes the working settings, including every row and condition edited since
            // ImportSettings, into the caller's settings object.
            data.SupportIntervalSettings.Copy(this.supportIntervalSettings);
            // Marks in status that support interval settings were written by this panel.
            status.ExportSupportIntervalSettings = true;
        }

        /// <summary>
        /// パネルを更新する
        /// </summary>
        /// <param name="dialog">ダイアログ</param>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {

        }

        /// <summary>
        /// アクションメッセージを受け取ったときの処理
        /// </summary>
        /// <param name="args">アクションメッセージ</param>
        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {

        }

        #region 初期調整用メソッド

        /// <summary>
        /// サポート間隔パネルのデータグリッドの列ヘッダテキストを改行する
        /// </summary>
        private void GridViewHeaderTextReplaceNewLine()
        {
            // Header texts from the resources carry a literal backslash followed by n wherever a
            // break is wanted. Each such pair is replaced with a newline character, so a header
            // stored as "A", backslash, "n", "B" displays as two lines, A and B.
            int i;

            for (i = 0; i < dataGridViewPipe.ColumnCount; ++i)
            {
                this.dataGridViewPipe.Columns[i].HeaderText = this.dataGridViewPipe.Columns[i].HeaderText.Replace("\\n", "\n");
            }
            for (i = 0; i < dataGridViewDuct.ColumnCount; ++i)
            {
                this.dataGridViewDuct.Columns[i].HeaderText = this.dataGridViewDuct.Columns[i].HeaderText.Replace("\\n", "\n");
            }
            for (i = 0; i < dataGridViewElectric.ColumnCount; ++i)
            {
                this.dataGridViewElectric.Columns[i].HeaderText = this.dataGridViewElectric.Columns[i].HeaderText.Replace("\\n", "\n");
            }
        }

        #endregion

        #region 初期化用メソッド

        /// <summary>
        /// パーツ一式のツリーの先頭ノードを作成する
        /// </summary>
        private void SetPartsTree()
        {
            // パイプ一式のツリーに要素を生成する。先頭の配管のみツリーの直下に直に配置する。残りの要素はn階層２で定義する。
            ValleLia.Tools.ValueList valueList1 = Application.ValueLists["PartsSubSetMaterialCategory"];
            // Looks up the display names stored for the DuctMaterial and ElectricMaterial values;
            // each name becomes the last segment of a spot parts tree path below.
            string ductMaterial = valueList1.get_NameOfValue("DuctMaterial");
            string electricMaterial = valueList1.get_NameOfValue("ElectricMaterial");

            // 最初に配管の先頭を入れる
            this.treeViewPipe.Nodes.Clear();
            // The pipe tree is a flat list taken from the SupportIntervalPanel.Pipe value list,
            // with no folders and no lazy loading.
            this.SetTreeNodesByValueList("SupportIntervalPanel.Pipe", this.treeViewPipe.Nodes);

            // 後ろ２つは定義から作る
            this.treeViewDuct.Nodes.Clear();
            // Builds the path 材料, a backslash, then the duct material name, so a name D gives
            // 材料\D. Its children are loaded as first-level folders with dummy children, and level
            // limit 2 keeps the tree at two levels.
            this.SetTreeNodesBySpotPartsTree(string.Format("{0}{1}{2}", "材料", "\\", ductMaterial), 1, 2, this.treeViewDuct.Nodes);

            this.treeViewElectric.Nodes.Clear();
            // The electric tree is built the same way from the electric material name, with the
            // same level limit of 2.
            this.SetTreeNodesBySpotPartsTree(string.Format("{0}{1}{2}", "材料", "\\", electricMaterial), 1, 2, this.treeViewElectric.Nodes);
        }

        /// <summary>
        /// システムの定義をもとに、ツリーに配管の先頭を作る
        /// </summary>
        /// <param name="valueListKey"></param>
        /// <param name="nodeParent"></param>
        private void SetTreeNodesByValueList(string valueListKey, TreeNodeCollection nodeParent)
        {
            // A missing key or collection, or a value list that cannot be found, leaves the
            // collection unchanged and returns quietly.
            if (string.IsNullOrEmpty(valueListKey) || nodeParent == null)
            {
                return;
            }

            TreeNode node;
            ValueList valueList = Application.ValueLists[valueListKey];
            if (valueList == null)
            {
                return;
            }

            foreach (var item in valueList)
            {
                node = new TreeNode();
                // An empty Name is what marks these nodes as pipe top nodes.
                // GetSupportIntervalGroupID turns the display text back into a group ID through
                // the same value list only when Name is empty.
                node.Name = "";
                node.Text = item.Name;
                node.ImageKey = "File";        // ファイル
                node.SelectedImageKey = "File";

                // No child nodes are added, so these nodes never expand and SetDataGridView treats
                // each of them as a leaf.
                nodeParent.Add(node);
            }
        }

        /// <summary>
        /// 部材取扱設定基本画面のツリーにノードを作成する
        /// </summary>
        /// <param name="spotPartsTreePath">部材取扱設定基本画面のツリーのフルパス</param>
        /// <param name="nowLevel">開始レベル</param>
        /// <param name="levelLimit">終了レベル</param>
        /// <param name="nodes">リストにノードを追加する</param>
        private void SetTreeNodesBySpotPartsTree(string spotPartsTreePath, int nowLevel, int levelLimit, TreeNodeCollection nodes)
        {
            #region 引数チェック
            // Returns without adding nodes when the path or collection is missing, when
            // FindTreeByFullName finds nothing, or when the RemovePartsSubSetFromSpotPartsTree
            // value list cannot be found.
            if (string.IsNullOrEmpty(spotPartsTreePath) || nodes == null)
            {
                return;
            }
            #endregion

            SpotPartsTree spotPartsTree = Application.SpotPartsTreeSystem.FindTreeByFullName(spotPartsTreePath);
            if (spotPartsTree == null)
            {
                return;
            }

            TreeNode node;
            ValueList valueList = Application.ValueLists["RemovePartsSubSetFromSpotPartsTree"];
            if (valueList == null)
            {
                return;
            }

            // Each direct child of the found spot parts tree is a candidate node; deeper children
            // are not walked here, only when a folder is expanded.
            foreach (SpotPartsTree item in spotPartsTree)
            {
                // 部品部位項目「配管」「配線」「機器類・その他」の下を除外する。
                if (nowLevel == 1)
                {
                    // At the first level only, children whose name equals the names stored for
                    // Neck, Wire or Equipment are skipped, so those branches never appear; deeper
                    // levels are not filtered.
                    if (item.Name == valueList.get_NameOfValue("Neck") ||            // 配管
                        item.Name == valueList.get_NameOfValue("Wire") ||      // 配線
                        item.Name == valueList.get_NameOfValue("Equipment"))  // 機器類・その他
                    {
                        continue;
                    }
                }

                // With levelLimit 2, level 1 gives a folder node, level 2 gives a file node, and
                // any level above 2 adds no node at all.
                bool isNode = (nowLevel <= levelLimit) ? true : false;
                bool isFolder = (nowLevel != levelLimit) ? true : false;

                if (isNode)
                {
                    node = new TreeNode();
                    string nameItem = item.Name;
                    // Name holds the item's full path, the parent path plus a backslash plus the
                    // item name, so a later expansion can hand it back to FindTreeByFullName.
                    node.Name = string.Format("{0}{1}{2}", spotPartsTreePath, "\\", nameItem);
                    node.Text = item.Name;
                    if (isFolder)
                    {
                        node.ImageKey = "Folder";
                        node.SelectedImageKey = "Folder";
                    }
                    else
                    {
                        node.ImageKey = "File";        // ファイル
                        node.SelectedImageKey = "File";
                    }

                    nodes.Add(node);

                    if (isFolder)
                    {
                        // ダミーのノードを追加する
                        TreeNode nodeDummy = new TreeNode();
                        // The single dummy child makes the folder show an expand button without
                        // loading its children. SetChildNodes recognises an unloaded folder by
                        // exactly this one child named dummy_node.
                        nodeDummy.Name = "dummy_node";
                        node.Nodes.Add(nodeDummy);
                    }
                }
            }
        }

        /// <summary>
        /// clickしたフォルダに紐づくノードを構築する
        /// </summary>
        /// <param name="node"></param>
        private void SetChildNodes(TreeNode node)
        {
            // Called from BeforeExpand for all three trees, including expansions of folders that
            // are already loaded.
            if (node == null)
            {
                return;
            }

            // Only a folder whose sole child is the dummy gets loaded, so each folder's children
            // are read once. A loaded folder has either real children or, if its path had none,
            // zero children, and is skipped from then on.
            if (node.Nodes.Count == 1)
            {
                string strDummyNode = "dummy_node";
                if (node.Nodes[0].Name == strDummyNode)
                {
                    // Pipe top nodes have an empty Name and no dummy, so they never get this far;
                    // the check also keeps an empty path from being passed on.
                    if (!string.IsNullOrEmpty(node.Name))
                    {
                        // For a first-level folder Level is 0, so nowLevel becomes 1 and the call
                        // below passes 2. That makes its children file nodes with no dummies.
                        int nowLevel = node.Level + 1;

                        //  ダミーのノードを削除する
                        node.Nodes.Clear();

                        // 構築する
                        this.SetTreeNodesBySpotPartsTree(node.Name, nowLevel + 1, 2, node.Nodes);
                    }
                }
            }
        }

        #endregion

        #region パーツ管理表示用メソッド

        /// <summary>
        /// データグリットを更新する
        /// </summary>
        private void SetAllDataGridView()
        {
            // Refills the pipe, duct and electric grids in tab order from each tree's current
            // selection.
            this.SetDataGridViewPipe();
            this.SetDataGridViewDuct();
            this.SetDataGridViewElectric();
        }

        /// <summary>
        /// ツリー選択状態からDataGridViewの値を設定する
        /// </summary>
        private void SetDataGridViewPipe()
        {
            // The pipe grid keeps the header texts set up at construction; only the duct and
            // electric grids change column 0's header per selection.
            ValleLia.Forms.Controls.DataGridView dataGrid = this.dataGridViewPipe;
            // DataGridの値を更新する
            this.SetDataGridView(this.treeViewPipe.SelectedNode, dataGrid);
        }

        /// <summary>
        /// ツリー選択状態からDataGridViewの値を設定する
        /// </summary>
        private void SetDataGridViewDuct()
        {
            // No group for the selection returns before the header and bolt column are touched,
            // and the grid is emptied.
            SupportIntervalItems si = this.GetSupportIntervalItems(this.treeViewDuct.SelectedNode);
            if (si == null)
            {
                this.dataGridViewDuct.Rows.Clear();
                return;
            }

            // ダクトはケーブルラックと同居しているため、ヘッダが異なる
            if (si.IsRectangle)
            {
                // A rectangular duct group is keyed by its long side in millimetres; both header
                // variants span three lines.
                this.dataGridViewDuct.Columns[0].HeaderText = "長辺\n[mm]\n";
            }
            else
            {
                this.dataGridViewDuct.Columns[0].HeaderText = "サイズ\n\n";
            }

            // 吊りボルトの列を一旦非表示にする
            this.dataGridViewDuct.Columns[10].Visible = false;

            // DataGridの値を更新する
            this.SetDataGridView(this.treeViewDuct.SelectedNode, dataGridViewDuct);

            // 角ダクト以外の場合のみ表示させておく
            this.dataGridViewDuct.Columns[10].Visible = !si.IsRectangle;
        }

        /// <summary>
        /// ツリー選択状態からDataGridViewの値を設定する
        /// </summary>
        private void SetDataGridViewElectric()
        {
            // ケーブルラックは矩形
            SupportIntervalItems si = this.GetSupportIntervalItems(this.treeViewElectric.SelectedNode);
            // With no group, the rows are cleared and the header from the last selection stays.
            if (si == null)
            {
                this.dataGridViewElectric.Rows.Clear();
                return;
            }

            // ケーブルラック
            if (si.IsRectangle)
            {
                // Rectangular groups are keyed by the long side, others by outer diameter in
                // millimetres; unlike the duct grid, column 10 stays visible in both cases.
                this.dataGridViewElectric.Columns[0].HeaderText = "長辺\n[mm]\n";
            }
            else
            {
                // 配線電線管
                this.dataGridViewElectric.Columns[0].HeaderText = "外径\n[mm]\n";

            }

            // DataGridの値を更新する
            this.SetDataGridView(this.treeViewElectric.SelectedNode, dataGridViewElectric);
        }

        /// <summary>
        /// 選択ノードから、選択レベルのテーブル一式を作成する
        /// </summary>
        /// <param name="selectedNode"></param>
        /// <param name="dataGrid"></param>
        private void SetDataGridView(TreeNode selectedNode, ValleLia.Forms.Controls.DataGridView dataGrid)
        {
            // Cleared first, so every early return below leaves an empty grid rather than the rows
            // of the previous selection.
            dataGrid.Rows.Clear();

            // DataGridViewへの値の格納
            if (selectedNode == null || dataGrid == null)
            {
                return;
            }

            // A node with children is a folder. An unexpanded folder still holds its dummy child,
            // so it counts as a folder too and shows no rows.
            if (selectedNode.Nodes.Count != 0)
            {
                // 子要素のあるノードであれば、クリアして終わり
                return;
            }

            // 選択ノードからサポート間隔情報を取得する
            SupportIntervalItems si = this.GetSupportIntervalItems(selectedNode);
            if (si != null)
            {
                // Rows come out in ascending key order, so after a refill the grid is sorted by
                // size, whatever order rows were added or edited in.
                foreach (double key in si.GetKeysOrderByAsc())
                {
                    SupportIntervalItem item = si[key];
                    if (item == null)
                    {
                        // 管理情報が取れない場合、次の要素に移行する
                        continue;
                    }

                    // The array order matches the grid's column order: size, four standard
                    // intervals, five antiseismic intervals, then the hanger bolt as a string for
                    // the combo column. SetSupportIntervalItem maps columns back in the same
                    // order, offset by one.
                    object[] rowItems = new object[] 
                    {
                        key,
                        item.StandardHorizontal,
                        item.StandardEdge,
                        item.StandardBranch,
                        item.StandardVertical,
                        item.AntiseismicHorizontal,
                        item.AntiseismicEdge,
                        item.AntiseismicBranch,
                        item.AntiseismicVerticalEmpty,
                        item.AntiseismicVerticalFull,
                        item.HangerBolt.ToString(),
                    };
                    bool isReadOnly = false;
                    // Keys print with the default double formatting of the current culture, so
                    // 20.0 shows as 20.
                    string key2 = key.ToString();
                    // A key within IsNearZero of zero is the base row: it shows as 0～ and its size
                    // cell is read-only. RemoveRows and DataGridView_SelectionChanged look for
                    // that same text to refuse its deletion.
                    if (ValleLia.Math.Calc.IsNearZero(key))
                    {
                        key2 = "0～";
                        isReadOnly = true;
                    }
                    rowItems[0] = key2;

                    // Rows.Add returns the new row's index, which is used to lock only that row's
                    // size cell.
                    int rowIndex = dataGrid.Rows.Add(rowItems);
                    //  キーは0だけ変更不可にする
                    dataGrid[0, rowIndex].ReadOnly = isReadOnly;
                }
            }
        }
        #endregion

        #region 除外条件設定用メソッド

        /// <summary>
        /// その他の設定の除外条件画面を初期化・更新する
        /// </summary>
        private void SetAllExcludeConditionControls()
        {
            // Called from ImportSettings to refresh the three condition boxes in tab order, each
            // from its own tree's selection.
            this.SetExcludeConditionControlsPipe();
            this.SetExcludeConditionControlsDuct();
            this.SetExcludeConditionControlsElectric();
        }

        /// <summary>
        /// 管の除外条件の表示を調整する
        /// </summary>
        private void SetExcludeConditionControlsPipe()
        {
            // The pipe box is enabled only when the selected group exists and has a HangerLength
            // condition; every control in the group box, the help icon included, shares that one
            // Enabled value.
            SupportIntervalItems si = this.GetSupportIntervalItems(this.treeViewPipe.SelectedNode);
            bool isEnabled = (si != null && si.HangerLength != null) ? true : false;
            foreach (Control control in this.groupBoxPipe.Controls)
            {
                control.Enabled = isEnabled;
            }
            // When the box is disabled nothing is written to it, so it keeps showing the values of
            // the previous selection.
            if (isEnabled)
            {
                // 設定値をコントロールに反映する
                this.IsHangerLengthPipeEnabled = si.HangerLength.Enabled;
                this.HangerLengthPipe = si.HangerLength.Value;
            }
        }

        /// <summary>
        /// ダクトの除外条件の表示を調整する
        /// </summary>
        private void SetExcludeConditionControlsDuct()
        {
            // The duct box needs both a Perimeter and a HangerLength condition; a group with only
            // one of them disables the whole box.
            SupportIntervalItems si = this.GetSupportIntervalItems(this.treeViewDuct.SelectedNode);
            bool isEnabled = (si != null && si.Perimeter != null && si.HangerLength != null) ? true : false;
            foreach (Control control in this.groupBoxDuct.Controls)
            {
                control.Enabled = isEnabled;
            }
            if (isEnabled)
            {
                // 設定値をコントロールに反映する
                this.IsPerimeterDuctEnabled = si.Perimeter.Enabled;
                this.PerimeterDuct = si.Perimeter.Value;
                this.IsHangerLengthDuctEnabled = si.HangerLength.Enabled;
                this.HangerLengthDuct = si.HangerLength.Value;
            }
        }

        /// <summary>
        /// 電気・通信の除外条件の表示を調整する
        /// </summary>
        private void SetExcludeConditionControlsElectric()
        {
            // With no group for the selection, every control in the electric box is hidden,
            // including the help icon inside it.
            SupportIntervalItems si = this.GetSupportIntervalItems(this.treeViewElectric.SelectedNode);
            if (si == null)
            {
                // 配下のコントロールをすべて非表示にして終わる
                foreach (Control con in this.groupBoxElectric.Controls)
                {
                    con.Visible = false;
                }
                return;
            }

            // Made visible again here because an earlier call with no group may have hidden
            // helpIconElectric2 along with the rest of the box.
            this.helpIconElectric1.Visible = true;     // ヘルプアイコン制御
            this.helpIconElectric2.Visible = true;     // ヘルプアイコン制御

            // Each branch below sets this to the slot directly under the last condition row, which
            // is where the hanger length row goes.
            int locationY;

            bool isOuterDiameterElectricEnabled = false;
            bool isPerimeterElectricEnabled = false;
            bool isSupportWidthElectricEnabled = false;
            int locationOuterDiameter = 0;
            int locationPerimeter = 0;
            int locationSupportWidth = 0;

            // Outer diameter groups show outer diameter in slot 0, support width in slot 1 and
            // hanger length in slot 2, for three rows in all.
            if (si.OuterDiameter != null)
            {
                isOuterDiameterElectricEnabled = true;
                isSupportWidthElectricEnabled = true;
                locationOuterDiameter = this.excludeConditionContorolsYPointList[0];
                locationSupportWidth = this.excludeConditionContorolsYPointList[1];
                locationY = this.excludeConditionContorolsYPointList[2];
            }
            else if (si.Perimeter != null)
            {
                isPerimeterElectricEnabled = true;
                locationPerimeter = this.excludeConditionContorolsYPointList[0];
                locationY = this.excludeConditionContorolsYPointList[1];

                // ケーブルラックは周長ではない
                if (this.treeViewElectric.SelectedNode.Text == "ケーブルラック")
                {
                    this.checkBoxPerimeterElectric.Text = "長辺";
                }
                else
                {
                    this.checkBoxPerimeterElectric.Text = "周長";

                }
            }
            else
            {
                isSupportWidthElectricEnabled = true;
                locationSupportWidth = this.excludeConditionContorolsYPointList[0];
                locationY = this.excludeConditionContorolsYPointList[1];
            }

            // 表示を調整する
            this.SetControlVisibleAndLocation(this.checkBoxOuterDiameterElectric, this.valueBoxOuterDiameterElectric, this.labelOuterDiameterElectric, isOuterDiameterElectricEnabled, locationOuterDiameter);
            // A hidden row is also moved, to Y 0, because its location variable keeps its default;
            // only the visible rows land on the captured slots.
            this.SetControlVisibleAndLocation(this.checkBoxPerimeterElectric, this.valueBoxPerimeterElectric, this.labelPerimeterElectric, isPerimeterElectricEnabled, locationPerimeter);
            this.SetControlVisibleAndLocation(this.checkBoxSupportWidthElectric, this.valueBoxSupportWidthElectric, this.labelSupportWidthElectric, isSupportWidthElectricEnabled, locationSupportWidth);

            // 吊長さは固定表示
            this.SetControlVisibleAndLocation(this.checkBoxHangerLengthElectric, this.valueBoxHangerLengthElectric, this.labelHangerLengthElectric, true, locationY);

            // Values are pushed only for conditions the group has. A visible row with no matching
            // condition keeps whatever it last displayed.
            if (si.OuterDiameter != null)
            {
                // These setters can raise the checkbox and value box handlers, which write the
                // same values back into the conditions of si.
                this.IsOuterDiameterElectricEnabled = si.OuterDiameter.Enabled;
                this.OuterDiameterElectric = si.OuterDiameter.Value;
            }
            if (si.Perimeter != null)
            {
                this.IsPerimeterElectricEnabled = si.Perimeter.Enabled;
                this.PerimeterElectric = si.Perimeter.Value;
            }
            if (si.SupportWidth != null)
            {
                this.IsSupportWidthElectricEnabled = si.SupportWidth.Enabled;
                this.SupportWidthElectric = si.SupportWidth.Value;
            }
            if (si.HangerLength != null)
            {
                this.IsHangerLengthElectricEnabled = si.HangerLength.Enabled;
                this.HangerLengthElectric = si.HangerLength.Value;
            }
        }

        #endregion

        #region パーツユーティリティ

        /// <summary>
        /// 表示を選択したものに調整する
        /// </summary>
        /// <param name="checkBox"></param>
        /// <param name="valueBox"></param>
        /// <param name="label"></param>
        /// <param name="isVisible"></param>
        /// <param name="locationY"></param>
        private void SetControlVisibleAndLocation(Control checkBox, Control valueBox, Control label, bool isVisible, int locationY)
        {
            // The checkbox, value box and label of one condition row always share visibility and Y
            // position; their X positions stay as laid out.
            checkBox.Visible = isVisible;
            valueBox.Visible = isVisible;
            label.Visible = isVisible;

            // チェックボックスのY軸の位置を調整する
            checkBox.Location = new Point(checkBox.Location.X, locationY);
            valueBox.Location = new Point(valueBox.Location.X, locationY);
            label.Location = new Point(label.Location.X, locationY);

        }

        /// <summary>
        /// 選択ノードから配管のグループIDを取得する
        /// </summary>
        /// <param name="selectedNode"></param>
        /// <returns></returns>
        private string GetSupportIntervalGroupID(TreeNode selectedNode)
        {
            // No selection gives no group ID, and every caller treats that as no group at all.
            if (selectedNode == null)
            {
                return null;
            }

            // Only pipe top nodes have an empty Name. Their text is a display name that the
            // SupportIntervalPanel.Pipe value list maps back to a group ID.
            if (string.IsNullOrEmpty(selectedNode.Name))
            {
                // 先頭の配管名からグループIDに変換する
                ValueList valueList1 = Application.ValueLists["SupportIntervalPanel.Pipe"];
                if (valueList1 == null)
                {
                    return null;
                }

                // Whatever get_ValueOfName yields becomes the group ID; a null result makes
                // GetSupportIntervalItems return null.
                return valueList1.get_ValueOfName(selectedNode.Text);
            }
            else
            {
                // ノードの表示名をそのままグループIDとする
                return selectedNode.Text;
            }
        }

        /// <summary>
        /// 選択ノードから配管の支持材の一式を取り出す
        /// </summary>
        /// <param name="selectedNode"></param>
        /// <returns></returns>
        private SupportIntervalItems GetSupportIntervalItems(TreeNode selectedNode)
        {
            // Every handler goes through this lookup, so the group edited is the one for the
            // tree's current selection, found by group ID in the working settings.
            string groupID = this.GetSupportIntervalGroupID(selectedNode);
            if (groupID == null)
            {
                return null;
            }

            return this.supportIntervalSettings.GetSupportIntervalItems(groupID);
        }

        #endregion

        #region DataGridView 共通

        /// <summary>
        /// The delegate is cached so the same instance is removed and re-added each time. An
        /// editing control reused across edits then holds one subscription rather than one per
        /// edit.
        /// </summary>
        private PreviewKeyDownEventHandler previewKeyDownDelegate;

        private void DataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (e.Control == null)
            {
                return;
            }

            // Created on first use and kept for the life of the panel.
            if (this.previewKeyDownDelegate == null)
            {
                this.previewKeyDownDelegate = this.DataGridViewEditing_PreviewKeyDown;
            }

            PreviewKeyDownEventHandler delFormattedValue = this.previewKeyDownDelegate;
            // Removing a handler that was never attached has no effect, and removing it before
            // adding it prevents a second attachment.
            e.Control.PreviewKeyDown -= delFormattedValue;
            e.Control.PreviewKeyDown += delFormattedValue;
        }

        /// <summary>
        /// 編集中のC#側テキストボックスが、C++側テキストボックスにないキー操作を入れたときの調整
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridViewEditing_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Only Home and End on a text box editing control are handled; other keys, and the
            // combo box editing control, pass through unchanged.
            if ((e.KeyCode == Keys.Home) || (e.KeyCode == Keys.End))
            {
                DataGridViewTextBoxEditingControl textBoxEditing = sender as DataGridViewTextBoxEditingControl;
                if (textBoxEditing != null)
                {
                    // 全選択状態であれば選択を解除する
                    if (textBoxEditing.SelectionLength == textBoxEditing.TextLength)
                    {
                        // When the whole text is selected, the selection is cleared before the key
                        // is processed; empty text also counts, since both lengths are zero.
                        textBoxEditing.DeselectAll();
                    }
                }
            }
        }

        /// <summary>
        /// 選択状態に応じて行追加・行削除ボタンの有効状態を切り替える
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // A sender that is not this DataGridView type, null included, changes no buttons.
            ValleLia.Forms.Controls.DataGridView dataGridView = sender as ValleLia.Forms.Controls.DataGridView;
            if (dataGridView != null)
            {
                FlatButton addButton = null;
                FlatButton deleteButton = null;
                // The button pair comes from the active tab, not from the sender. ImportSettings
                // passes the pipe grid whatever tab is active, so the active tab's buttons then
                // follow the pipe grid's selection.
                switch (this.tabControl.SelectedIndex)
                {
                    case 0:
                        addButton = this.buttonRowAddPipe;
                        deleteButton = this.buttonRowDeletePipe;
                        break;
                    case 1:
                        addButton = this.buttonRowAddDuct;
                        deleteButton = this.buttonRowDeleteDuct;
                        break;
                    case 2:
                        addButton = this.buttonRowAddElectric;
                        deleteButton = this.buttonRowDeleteElectric;
                        break;
                    default:
                        return;
                }

                // 一時的に「無効」にしておく
                addButton.Enabled = false;
                deleteButton.Enabled = false;

                // データグリッドが選択中であればそれに従う
                if (dataGridView.SelectedCells == null || dataGridView.SelectedCells.Count == 0)
                {
                    return;
                }

                // MultiSelect is off on all three grids, so the first selected cell gives the one
                // selected row.
                int index = dataGridView.SelectedCells[0].RowIndex;
                if (index < 0 || index >= dataGridView.Rows.Count)
                {
                    return;
                }

                // 「0～」の行は削除できない
                object obj = dataGridView[0, index].Value;
                // The base row can have a row inserted above it but cannot be deleted, matching
                // the guard in RemoveRows.
                if (obj != null && obj.ToString() == "0～")
                {
                    // 行追加だけ有効
                    addButton.Enabled = true;
                    return;
                }

                // Any other selected row enables both adding and deleting.
                addButton.Enabled = true;
                deleteButton.Enabled = true;
            }
        }

        #endregion

        #region 配管一式 ValueBox

        /// <summary>
        /// 配管のサポート間隔パネルで、数値を入れた場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridViewPipe_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e.ColumnIndex != 0)
            {
                return;
            }

            TreeView treeView = this.treeViewPipe;
            if (!this.CheckCellValue(sender as ValleLia.Forms.Controls.DataGridView, e.FormattedValue.ToString(), treeView.SelectedNode))
            {
                // Cancelling keeps the cell in edit mode with the rejected text, so CellEndEdit
                // does not run and the model is not rebuilt.
                e.Cancel = true;    // セルの入力中止
            }
        }

        /// <summary>
        /// ダクトのサポート間隔パネルで、数値を入れた場合の更新処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridViewDuct_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e.ColumnIndex != 0)
            {
                return;
            }

            TreeView treeView = this.treeViewDuct;
            // Same rule as on the pipe grid, checked against the duct group of the current duct
            // selection.
            if (!this.CheckCellValue(sender as ValleLia.Forms.Controls.DataGridView, e.FormattedValue.ToString(), treeView.SelectedNode))
            {
                e.Cancel = true;    // セルの入力中止
            }
        }

        /// <summary>
        /// 電線管のサポート間隔パネルで、数値を入れた場合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridViewElectric_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e.ColumnIndex != 0)
            {
                return;
            }

            TreeView treeView = this.treeViewElectric;
            // Same rule again, checked against the electric group of the current electric
            // selection.
            if (!this.CheckCellValue(sender as ValleLia.Forms.Controls.DataGridView, e.FormattedValue.ToString(), treeView.SelectedNode))
            {
                e.Cancel = true;    // セルの入力中止
            }
        }

        /// <summary>
        /// DataGridViewの値のチェックを行う
        /// </summary>
        /// <param name="dataGrid"></param>
        /// <param name="formattedValue"></param>
        /// <param name="selectedNode"></param>
        /// <returns></returns>
        private bool CheckCellValue(ValleLia.Forms.Controls.DataGridView dataGrid, string formattedValue, TreeNode selectedNode)
        {
            // A missing grid or node, or empty text, counts as valid and skips every check below.
            if (dataGrid != null && !string.IsNullOrEmpty(formattedValue) && selectedNode != null)
            {
                // An unchanged cell is accepted without checks; otherwise leaving an existing size
                // cell would compare it with its own key and refuse it as a duplicate.
                if (!dataGrid.IsCurrentCellDirty)
                {
                    return true;
                }

                SupportIntervalItems si = this.GetSupportIntervalItems(selectedNode);
                if (si == null)
                {
                    // With no group behind the selection there are no keys to compare against, so
                    // the value is accepted.
                    return true;
                }

                // The text is parsed the same way UpdateSupportIntervalItemAllRows parses it, so
                // the checks below see the key that would be stored.
                double newKey = StringConvert.ToDouble(formattedValue);
                // Zero and negative sizes are refused, so entering 0 or -10 shows the message and
                // keeps the editor open.
                if (newKey <= 0)
                {
                    // キー追加サイズがゼロ以下ならキャンセル
                    Application.MessageBox.Show(this, "0より大きな値を入力してください。");
                    return false;
                }
                // Checked against the keys in the working settings, which still hold the rows as
                // they were before this edit. With keys 0, 20 and 50, typing 50 into another row
                // is refused.
                if (si.GetKeysOrderByAsc().Contains(newKey))
                {
                    // 重複キーを発見したらキャンセル
                    Application.MessageBox.Show(this, "そのサイズはすでに定義されています。");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// DataGridViewの値をインスタンスに反映する
        /// </summary>
        /// <param name="dataGrid"></param>
        /// <param name="selectedNode"></param>
        private void UpdateSupportIntervalItemAllRows(ValleLia.Forms.Controls.DataGridView dataGrid, TreeNode selectedNode)
        {
            // The grid is treated as the source after an edit: the selected group is emptied and
            // rebuilt from every row, so removed rows and changed sizes carry straight into the
            // model.
            if (dataGrid != null && selectedNode != null)
            {
                SupportIntervalItems si = this.GetSupportIntervalItems(selectedNode);
                if (si != null)
                {
                    // 登録済みの項目をクリアする
                    si.Clear();

                    // 全行をインスタンスへ格納する
                    for (int rowIndex = 0; rowIndex < dataGrid.Rows.Count; ++rowIndex)
                    {
                        // 0列目のサイズを取得する
                        object value = dataGrid[0, rowIndex].Value;
                        // A row whose size cell is null, such as a row just inserted by AddRow, is
                        // not stored until a size is entered.
                        if (value != null)
                        {

                            // The displayed text is parsed back to a number, so a size cell
                            // reading 20 becomes key 20.0.
                            double key = StringConvert.ToDouble(value.ToString());
                            // The indexer supplies the item for this key; a null result skips the
                            // whole row.
                            SupportIntervalItem item = si[key];
                            if (item != null)
                            {
                                // 全列ループする
                                for (int columnIndex = 1; columnIndex < dataGrid.ColumnCount; ++columnIndex)
                                {
                                    // セル位置にて
                                    object obj = dataGrid[columnIndex, rowIndex].Value;
                                    if (obj != null)
                                    {
                                        // 列に対応する項目へ代入する
                                        this.SetSupportIntervalItem(item, columnIndex, obj.ToString());
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// サポート間隔情報に入力値を格納する
        /// </summary>
        /// <param name="item"></param>
        /// <param name="column"></param>
        /// <param name="value"></param>
        private void SetSupportIntervalItem(SupportIntervalItem item, int column, string value)
        {
            if (item != null)
            {
                // The offset by one makes column 1 case 0. For example, column 3 sets
                // StandardBranch and column 10, the hanger bolt combo, sets HangerBolt; columns
                // past 10 match no case and are ignored.
                switch (column - 1)
                {
                    case 0:
                        item.StandardHorizontal = StringConvert.ToDouble(value);
                        break;
                    case 1:
                        item.StandardEdge = StringConvert.ToDouble(value);
                        break;
                    case 2:
                        item.StandardBranch = StringConvert.ToDouble(value);
                        break;
                    case 3:
                        item.StandardVertical = StringConvert.ToDouble(value);
                        break;
                    case 4:
                        item.AntiseismicHorizontal = StringConvert.ToDouble(value);
                        break;
                    case 5:
                        item.AntiseismicEdge = StringConvert.ToDouble(value);
                        break;
                    case 6:
                        item.AntiseismicBranch = StringConvert.ToDouble(value);
                        break;
                    case 7:
                        item.AntiseismicVerticalEmpty = StringConvert.ToDouble(value);
                        break;
                    case 8:
                        item.AntiseismicVerticalFull = StringConvert.ToDouble(value);
                        break;
                    case 9:
                        item.HangerBolt = StringConvert.ToDouble(value);
                        break;
                }
            }
        }

        #endregion

        #region ツリー表示処理

        /// <summary>
        /// ツリービューに表示した内容をクリックしたときに対象となる表示を調整する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Runs before the node's children are displayed, so a folder still holding its dummy
            // is filled in time; for loaded folders and pipe top nodes it changes nothing.
            this.SetChildNodes(e.Node);
        }

        /// <summary>
        /// 管の選択ツリービューからツリーを選択したときのデータグリッドの値を制御
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewPipe_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The grid is filled first so the button check sees its new rows, and the condition
            // box follows. Tab switches call this with null arguments, which none of these steps
            // read.
            this.SetDataGridViewPipe();
            this.DataGridView_SelectionChanged(this.dataGridViewPipe, null);
            this.SetExcludeConditionControlsPipe();

            // フォーカスを戻す
            this.treeViewPipe.Focus();
        }

        /// <summary>
        /// ダクトの選択ツリービューからツリーを選択したときのデータグリッドの値を制御
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewDuct_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Same sequence as the pipe tab; SetDataGridViewDuct also switches the size header and
            // the hanger bolt column for the new group.
            this.SetDataGridViewDuct();
            this.DataGridView_SelectionChanged(this.dataGridViewDuct, null);
            this.SetExcludeConditionControlsDuct();

            // フォーカスを戻す
            this.treeViewDuct.Focus();
        }

        /// <summary>
        /// 電気・通信の選択ツリービューからツリーを選択したときのデータグリッドの値を制御
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewElectric_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Same sequence again; the electric condition box also rearranges its rows for the new
            // group.
            this.SetDataGridViewElectric();
            this.DataGridView_SelectionChanged(this.dataGridViewElectric, null);
            this.SetExcludeConditionControlsElectric();

            // フォーカスを戻す
            this.treeViewElectric.Focus();
        }

        #endregion

        #region データグリッド編集

        #region イベント

        /// <summary>
        /// タブ切り替え時に対象によって挙動を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The indexes follow the order in which tabPage1, tabPage2 and tabPage3 were added to
            // tabControl: pipe, duct, electric. Replaying AfterSelect refreshes the newly shown
            // tab from its tree's current selection, which for duct and electric may still be
            // none.
            switch (this.tabControl.SelectedIndex)
            {
                case 0:
                    // 現在選択中のツリーにフォーカスして挙動
                    this.TreeViewPipe_AfterSelect(null, null);
                    break;
                case 1:
                    // 現在選択中のツリーにフォーカスして挙動
                    this.TreeViewDuct_AfterSelect(null, null);
                    break;
                case 2:
                    // 現在選択中のツリーにフォーカスして挙動
                    this.TreeViewElectric_AfterSelect(null, null);
                    break;
            }
        }

        /// <summary>
        /// 管の行を追加する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonRowAddPipe_ButtonClick(object sender, EventArgs e)
        {
            // 選択した行に対して挿入する
            this.AddRow(this.dataGridViewPipe);
        }

        /// <summary>
        /// 管の行を削除する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonRowDeletePipe_ButtonClick(object sender, EventArgs e)
        {
            // The grid row is removed first, then the whole group is rebuilt from the remaining
            // rows. A refused base-row deletion leaves the grid unchanged, and the rebuild then
            // matches it.
            this.RemoveRows(this.dataGridViewPipe);
            this.UpdateSupportIntervalItemAllRows(this.dataGridViewPipe, this.treeViewPipe.SelectedNode);
        }

        /// <summary>
        /// ダクトの行を追加する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonRowAddDuct_ButtonClick(object sender, EventArgs e)
        {
            // Adding a row does not touch the model. The new row has no size yet and enters the
            // model only once a cell edit ends and the grid is read back.
            this.AddRow(this.dataGridViewDuct);
        }

        /// <summary>
        /// ダクトの行を削除する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonRowDeleteDuct_ButtonClick(object sender, EventArgs e)
        {
            this.RemoveRows(this.dataGridViewDuct);
            // Same remove-then-rebuild sequence as on the pipe tab, against the duct tree's
            // selection.
            this.UpdateSupportIntervalItemAllRows(this.dataGridViewDuct, this.treeViewDuct.SelectedNode);
        }

        /// <summary>
        /// 電線管の行を追加する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonRowAddElectric_ButtonClick(object sender, EventArgs e)
        {
            this.AddRow(this.dataGridViewElectric);
        }

        /// <summary>
        /// 電線管の行を削除する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonRowDeleteElectric_ButtonClick(object sender, EventArgs e)
        {
            this.RemoveRows(this.dataGridViewElectric);
            // Same remove-then-rebuild sequence, against the electric tree's selection.
            this.UpdateSupportIntervalItemAllRows(this.dataGridViewElectric, this.treeViewElectric.SelectedNode);
        }

        /// <summary>
        /// パラメータの変更が終わった際に、支持材間隔パネルを更新する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridViewPipe_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Every finished cell edit rebuilds the whole group from the grid, not just the edited
            // cell, so a changed size is stored under its new key and the old key disappears.
            this.UpdateSupportIntervalItemAllRows(sender as ValleLia.Forms.Controls.DataGridView, this.treeViewPipe.SelectedNode);
        }

        /// <summary>
        /// パラメータの変更が終わった際に、支持材間隔パネルを更新する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridViewDuct_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            this.UpdateSupportIntervalItemAllRows(sender as ValleLia.Forms.Controls.DataGridView, this.treeViewDuct.SelectedNode);
        }

        /// <summary>
        /// パラメータの変更が終わった際に、支持材間隔パネルを更新する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridViewElectric_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            this.UpdateSupportIntervalItemAllRows(sender as ValleLia.Forms.Controls.DataGridView, this.treeViewElectric.SelectedNode);
        }
        #endregion

        #region DataGrid編集ロジック

        /// <summary>
        /// 選択行にデータを挿入する
        /// </summary>
        /// <param name="dataGridView">DataGridView</param>
        private void AddRow(ValleLia.Forms.Controls.DataGridView dataGridView)
        {
            // とりあえず選択している先頭の配列に対して処理する
            if (dataGridView != null && dataGridView.SelectedCells.Count > 0)
            {
                // 選択行は1行しかないものとして扱う
                int rowIndex = dataGridView.SelectedCells[0].RowIndex;
                // The first selected cell's row is the anchor; with no selection or an
                // out-of-range index nothing is inserted. With row 2 selected, a blank row goes in
                // at index 2, the old row moves to 3, and columns 1 onward are copied up from row
                // 3, leaving the size cell empty for the user to fill.
                if (rowIndex >= 0 && rowIndex < dataGridView.Rows.Count)
                {
                    // 空の行を渡す
                    object[] items = new object[0];

                    // 1行挿入し、次回に選択が1個ずれる
                    dataGridView.Rows.Insert(rowIndex, items);

                    // 選択されていた行の値を新しい行にコピーする
                    for (int columnIndex = 1; columnIndex < dataGridView.ColumnCount; ++columnIndex)
                    {
                        // サポート間隔が表示されていなかったら上書きしない
                        if (columnIndex == 10 && dataGridView.Columns[10].Visible == false)
                        {
                            // A hidden hanger bolt column leaves the new row's cell empty instead
                            // of copying the value from the row below.
                            continue;
                        }

                        // 下のセル（元の選択行）の値で埋める
                        dataGridView[columnIndex, rowIndex].Value = dataGridView[columnIndex, rowIndex + 1].Value;
                    }
                }
            }
        }

        /// <summary>
        /// 選択している行を削除する
        /// </summary>
        /// <param name="dataGridView"></param>
        private void RemoveRows(ValleLia.Forms.Controls.DataGridView dataGridView)
        {
            // とりあえず選択している先頭の配列に対して処理する
            if (dataGridView != null && dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
            {
                // Only the row of the first selected cell is removed.
                int rowIndex = dataGridView.SelectedCells[0].RowIndex;
                if (rowIndex < dataGridView.Rows.Count)
                {
                    // 「0～」の行は削除できない
                    object obj = dataGridView[0, rowIndex].Value;
                    // The base row is recognised by its displayed text 0～, the same text
                    // SetDataGridView writes for a zero key.
                    if (obj != null && obj.ToString() == "0～")
                    {
                        return;
                    }

                    dataGridView.Rows.RemoveAt(rowIndex);
                    dataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
        }
        #endregion



        #endregion

        #region 管除外条件コード

        /// <summary>
        /// 管除外条件【吊長さ】のチェック状態を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxHangerLengthPipe_CheckedChanged(object sender, EventArgs e)
        {
            // The model is updated only when the selected group has this condition; for other
            // selections a click changes just the checkbox.
            SupportIntervalItems si = this.GetSupportIntervalItems(this.treeViewPipe.SelectedNode);
            if (si != null && si.HangerLength != null)
            {
                si.HangerLength.Enabled = this.checkBoxHangerLengthPipe.Checked ? true : false;
                // The value box follows the checkbox, so unchecking keeps the stored value but
                // stops it from being edited.
                this.valueBoxHangerLengthPipe.Enabled = this.checkBoxHangerLengthPipe.Checked;
            }
        }

        /// <summary>
        /// 管除外条件【吊長さ】の値を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ValueBoxHangerLengthPipe_ValueChanged(object sender, EventArgs e)
        {
            SupportIntervalItems si = this.GetSupportIntervalItems(this.treeViewPipe.SelectedNode);
            if (si != null && si.HangerLength != null)
            {
                // Parses the box's Text rather than ValueDouble, and every ValueChanged raised by
                // the box writes straight into the working settings.
                si.HangerLength.Value = StringConvert.ToDouble(this.valueBoxHangerLengthPipe.Text);
            }
        }

        #endregion

        #region ダクト除外条件コード

        /// <summary>
        /// ダクト除外条件【周長】のチェック状態を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxPerimeterDuct_CheckedChanged(object sender, EventArgs e)
        {
            SupportIntervalItems si = this.GetSupportIntervalItems(this.treeViewDuct.SelectedNode);
            if (si != null && si.Perimeter != null)
            {
                // Writes to the Perimeter of the group selected in the duct tree; the duct tree's
                // selection decides the group, not the active tab.
                si.Perimeter.Enabled = this.checkBoxPerimeterDuct.Checked ? true : false;
                this.valueBoxPerimeterDuct.Enabled = this.checkBoxPerimeterDuct.Checked;
            }
        }

        /// <summary>
        /// ダクト除外条件【周長】の値を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ValueBoxPerimeterDuct_ValueChanged(object sender, EventArgs e)
        {
            SupportIntervalItems si = this.GetSupportIntervalItems(this.treeViewDuct.SelectedNode);
            if (si != null && si.Perimeter != null)
            {
                // The perimeter value goes to the same group whose Enabled flag the checkbox above
                // controls.
                si.Perimeter.Value = StringConvert.ToDouble(this.valueBoxPerimeterDuct.Text);
            }
        }

        /// <summary>
        /// ダクト除外条件【吊長さ】のチェック状態を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxHangerLengthDuct_CheckedChanged(object sender, EventArgs e)
        {
            SupportIntervalItems si = this.GetSupportIntervalItems(this.treeViewDuct.SelectedNode);
            if (si != null && si.HangerLength != null)
            {
                // Stores the duct hanger length state, and the value box is enabled or disabled to
                // match.
                si.HangerLength.Enabled = this.checkBoxHangerLengthDuct.Checked ? true : false;
                this.valueBoxHangerLengthDuct.Enabled = this.checkBoxHangerLengthDuct.Checked;
            }
        }

        /// <summary>
        /// ダクト除外条件【吊長さ】の値を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ValueBoxHangerLengthDuct_ValueChanged(object sender, EventArgs e)
        {
            SupportIntervalItems si = this.GetSupportIntervalItems(this.treeViewDuct.SelectedNode);
            if (si != null && si.HangerLength != null)
            {
                // The parsed text replaces the duct group's hanger length value on every
                // ValueChanged.
                si.HangerLength.Value = StringConvert.ToDouble(this.valueBoxHangerLengthDuct.Text);
            }
        }

        #endregion

        #region 電気・通信除外条件コード

        /// <summary>
        /// 電気・通信除外条件【外径】のチェック状態を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxOuterDiameterElectric_CheckedChanged(object sender, EventArgs e)
        {
            SupportIntervalItems si = this.GetSupportIntervalItems(this.treeViewElectric.SelectedNode);
            if (si != null && si.OuterDiameter != null)
            {
                // Writes to the OuterDiameter of the selected electric group; groups without that
                // condition leave the model untouched.
                si.OuterDiameter.Enabled = this.checkBoxOuterDiameterElectric.Checked ? true : false;
                this.valueBoxOuterDiameterElectric.Enabled = this.checkBoxOuterDiameterElectric.Checked;
            }
        }

        /// <summary>
        /// 電気・通信除外条件【外径】の値を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ValueBoxOuterDiameterElectric_ValueChanged(object sender, EventArgs e)
        {
            SupportIntervalItems si = this.GetSupportIntervalItems(this.treeViewElectric.SelectedNode);
            if (si != null && si.OuterDiameter != null)
            {
                // Same Text-based parsing as the other value boxes, applied to the outer diameter
                // condition.
                si.OuterDiameter.Value = StringConvert.ToDouble(this.valueBoxOuterDiameterElectric.Text);
            }
        }


        /// <summary>
        /// 電気・通信除外条件【周長】のチェック状態を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxPerimeterElectric_CheckedChanged(object sender, EventArgs e)
        {
            SupportIntervalItems si = this.GetSupportIntervalItems(this.treeViewElectric.SelectedNode);
            if (si != null && si.Perimeter != null)
            {
                // For the cable rack node this checkbox is captioned as the long side, but its
                // state still goes to si.Perimeter.
                si.Perimeter.Enabled = this.checkBoxPerimeterElectric.Checked ? true : false;
                this.valueBoxPerimeterElectric.Enabled = this.checkBoxPerimeterElectric.Checked;
            }
        }

        /// <summary>
        /// 電気・通信除外条件【周長】の値を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ValueBoxPerimeterElectric_ValueChanged(object sender, EventArgs e)
        {
            SupportIntervalItems si = this.GetSupportIntervalItems(this.treeViewElectric.SelectedNode);
            if (si != null && si.Perimeter != null)
            {
                // The long side or perimeter value, depending on the caption, is stored in
                // si.Perimeter.Value.
                si.Perimeter.Value = StringConvert.ToDouble(this.valueBoxPerimeterElectric.Text);
            }
        }


        /// <summary>
        /// 電気・通信除外条件【支持幅】のチェック状態を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxSupportWidthElectric_CheckedChanged(object sender, EventArgs e)
        {
            SupportIntervalItems si = this.GetSupportIntervalItems(this.treeViewElectric.SelectedNode);
            if (si != null && si.SupportWidth != null)
            {
                // Writes to SupportWidth only when the selected electric group has that condition.
                si.SupportWidth.Enabled = this.checkBoxSupportWidthElectric.Checked ? true : false;
                this.valueBoxSupportWidthElectric.Enabled = this.checkBoxSupportWidthElectric.Checked;
            }
        }

        /// <summary>
        /// 電気・通信除外条件【支持幅】の値を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ValueBoxSupportWidthElectric_ValueChanged(object sender, EventArgs e)
        {
            SupportIntervalItems si = this.GetSupportIntervalItems(this.treeViewElectric.SelectedNode);
            if (si != null && si.SupportWidth != null)
            {
                // The support width value is stored from the box's Text for the electric group of
                // the current selection.
                si.SupportWidth.Value = StringConvert.ToDouble(this.valueBoxSupportWidthElectric.Text);
            }
        }


        /// <summary>
        /// 電気・通信除外条件【吊長さ】のチェック状態を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxHangerLengthElectric_CheckedChanged(object sender, EventArgs e)
        {
            SupportIntervalItems si = this.GetSupportIntervalItems(this.treeViewElectric.SelectedNode);
            if (si != null && si.HangerLength != null)
            {
                // Writes the hanger length state for the electric group; the row itself is visible
                // for every group found.
                si.HangerLength.Enabled = this.checkBoxHangerLengthElectric.Checked ? true : false;
                this.valueBoxHangerLengthElectric.Enabled = this.checkBoxHangerLengthElectric.Checked;
            }
        }

        /// <summary>
        /// 電気・通信除外条件【吊長さ】の値を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ValueBoxHangerLengthElectric_ValueChanged(object sender, EventArgs e)
        {
            SupportIntervalItems si = this.GetSupportIntervalItems(this.treeViewElectric.SelectedNode);
            if (si != null && si.HangerLength != null)
            {
                // Without a HangerLength condition in the group, the typed value stays only in the
                // box.
                si.HangerLength.Value = StringConvert.ToDouble(this.valueBoxHangerLengthElectric.Text);
            }
        }
        #endregion

        #region Design

        /// <summary>
        /// リソースのクリーンアップを行う
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit dispose (disposing true), and
            // base.Dispose runs even if that throws.
            if (disposing)
            {
                try
                {
                    // Disposes the components container, if there is one, before the base class
                    // releases the controls; the finally block runs the base dispose even if this
                    // throws.
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }


        }

        /// <summary>
        /// コンポーネントを破棄する
        /// </summary>
        private void DisposeComponents()
        {
            // components starts as null and is disposed only when something has assigned it.
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        /// <summary>
        /// デザイナで初期化を行うメソッド
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionSupportIntervalPanel));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle20 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle18 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle16 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle14 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle12 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle21 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle19 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle17 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle15 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle13 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle11 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle22 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle23 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle24 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle25 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle26 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle27 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle28 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle29 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle30 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle31 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle32 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle33 = new System.Windows.Forms.DataGridViewCellStyle();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.treeViewPipe = new System.Windows.Forms.TreeView();
            this.panelPipe = new System.Windows.Forms.Panel();
            this.helpIconPipe1 = new ValleLia.Forms.Controls.HelpIcon();
            this.groupBoxPipe = new System.Windows.Forms.GroupBox();
            this.helpIconPipe2 = new ValleLia.Forms.Controls.HelpIcon();
            this.checkBoxHangerLengthPipe = new System.Windows.Forms.CheckBox();
            this.valueBoxHangerLengthPipe = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.labelHangerLengthPipe = new System.Windows.Forms.Label();
            this.dataGridViewPipe = new ValleLia.Forms.Controls.DataGridView();
            this.pipeColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pipeColumn7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pipeColumn8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pipeColumn9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pipeColumn10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pipeColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pipeColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pipeColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pipeColumn5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pipeColumn6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pipeColumn11 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.buttonRowAddPipe = new ValleLia.Forms.Controls.FlatButton();
            this.buttonRowDeletePipe = new ValleLia.Forms.Controls.FlatButton();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.treeViewDuct = new System.Windows.Forms.TreeView();
            this.panelDuct = new System.Windows.Forms.Panel();
            this.helpIconDuct1 = new ValleLia.Forms.Controls.HelpIcon();
            this.groupBoxDuct = new System.Windows.Forms.GroupBox();
            this.helpIconDuct2 = new ValleLia.Forms.Controls.HelpIcon();
            this.labelPerimeterDuct = new System.Windows.Forms.Label();
            this.valueBoxHangerLengthDuct = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.checkBoxHangerLengthDuct = new System.Windows.Forms.CheckBox();
            this.valueBoxPerimeterDuct = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.labelHangerLengthDuct = new System.Windows.Forms.Label();
            this.checkBoxPerimeterDuct = new System.Windows.Forms.CheckBox();
            this.dataGridViewDuct = new ValleLia.Forms.Controls.DataGridView();
            this.ductColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ductColumn7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ductColumn8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ductColumn9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ductColumn10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ductColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ductColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ductColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ductColumn5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ductColumn6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ductColumn11 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.buttonRowAddDuct = new ValleLia.Forms.Controls.FlatButton();
            this.buttonRowDeleteDuct = new ValleLia.Forms.Controls.FlatButton();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.treeViewElectric = new System.Windows.Forms.TreeView();
            this.panelElectric = new System.Windows.Forms.Panel();
            this.helpIconElectric1 = new ValleLia.Forms.Controls.HelpIcon();
            this.groupBoxElectric = new System.Windows.Forms.GroupBox();
            this.valueBoxOuterDiameterElectric = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.helpIconElectric2 = new ValleLia.Forms.Controls.HelpIcon();
            this.labelSupportWidthElectric = new System.Windows.Forms.Label();
            this.valueBoxSupportWidthElectric = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.checkBoxSupportWidthElectric = new System.Windows.Forms.CheckBox();
            this.checkBoxOuterDiameterElectric = new System.Windows.Forms.CheckBox();
            this.labelHangerLengthElectric = new System.Windows.Forms.Label();
            this.labelOuterDiameterElectric = new System.Windows.Forms.Label();
            this.checkBoxPerimeterElectric = new System.Windows.Forms.CheckBox();
            this.valueBoxHangerLengthElectric = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.valueBoxPerimeterElectric = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.checkBoxHangerLengthElectric = new System.Windows.Forms.CheckBox();
            this.labelPerimeterElectric = new System.Windows.Forms.Label();
            this.dataGridViewElectric = new ValleLia.Forms.Controls.DataGridView();
            this.electricColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.electricColumn7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.electricColumn8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.electricColumn9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.electricColumn10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.electricColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.electricColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.electricColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.electricColumn5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.electricColumn6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.electricColumn11 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.buttonRowAddElectric = new ValleLia.Forms.Controls.FlatButton();
            this.buttonRowDeleteElectric = new ValleLia.Forms.Controls.FlatButton();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panelPipe.SuspendLayout();
            this.groupBoxPipe.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPipe)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.panelDuct.SuspendLayout();
            this.groupBoxDuct.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewDuct)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.panelElectric.SuspendLayout();
            this.groupBoxElectric.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewElectric)).BeginInit();
            this.tabControl.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            this.splitContainer1.Panel1.Controls.Add(this.treeViewPipe);
            // 
            // splitContainer1.Panel2
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            this.splitContainer1.Panel2.Controls.Add(this.panelPipe);
            // 
            // treeViewPipe
            resources.ApplyResources(this.treeViewPipe, "treeViewPipe");
            this.treeViewPipe.Name = "treeViewPipe";
            this.treeViewPipe.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeView_BeforeExpand);
            this.treeViewPipe.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewPipe_AfterSelect);
            // 
            // panelPipe
            resources.ApplyResources(this.panelPipe, "panelPipe");
            this.panelPipe.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelPipe.Controls.Add(this.helpIconPipe1);
            this.panelPipe.Controls.Add(this.groupBoxPipe);
            this.panelPipe.Controls.Add(this.dataGridViewPipe);
            this.panelPipe.Controls.Add(this.buttonRowAddPipe);
            this.panelPipe.Controls.Add(this.buttonRowDeletePipe);
            this.panelPipe.Name = "panelPipe";
            // 
            // helpIconPipe1
            resources.ApplyResources(this.helpIconPipe1, "helpIconPipe1");
            this.helpIconPipe1.Name = "helpIconPipe1";
            this.helpIconPipe1.PageName = "OptionSupportIntervalPanel_1";
            // 
            // groupBoxPipe
            resources.ApplyResources(this.groupBoxPipe, "groupBoxPipe");
            this.groupBoxPipe.Controls.Add(this.helpIconPipe2);
            this.groupBoxPipe.Controls.Add(this.checkBoxHangerLengthPipe);
            this.groupBoxPipe.Controls.Add(this.valueBoxHangerLengthPipe);
            this.groupBoxPipe.Controls.Add(this.labelHangerLengthPipe);
            this.groupBoxPipe.Name = "groupBoxPipe";
            this.groupBoxPipe.TabStop = false;
            // 
            // helpIconPipe2
            resources.ApplyResources(this.helpIconPipe2, "helpIconPipe2");
            this.helpIconPipe2.Name = "helpIconPipe2";
            this.helpIconPipe2.PageName = "OptionSupportIntervalPanel_2";
            // 
            // checkBoxHangerLengthPipe
            resources.ApplyResources(this.checkBoxHangerLengthPipe, "checkBoxHangerLengthPipe");
            this.checkBoxHangerLengthPipe.Checked = true;
            this.checkBoxHangerLengthPipe.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxHangerLengthPipe.Name = "checkBoxHangerLengthPipe";
            this.checkBoxHangerLengthPipe.UseVisualStyleBackColor = true;
            this.checkBoxHangerLengthPipe.CheckedChanged += new System.EventHandler(this.CheckBoxHangerLengthPipe_CheckedChanged);
            // 
            // valueBoxHangerLengthPipe
            resources.ApplyResources(this.valueBoxHangerLengthPipe, "valueBoxHangerLengthPipe");
            this.valueBoxHangerLengthPipe.BoxOnly = true;
            this.valueBoxHangerLengthPipe.Name = "valueBoxHangerLengthPipe";
            this.valueBoxHangerLengthPipe.ValueType = ValleLia.Forms.Controls.ValueType.General;
            this.valueBoxHangerLengthPipe.ValueChanged += new System.EventHandler(this.ValueBoxHangerLengthPipe_ValueChanged);
            // 
            // labelHangerLengthPipe
            resources.ApplyResources(this.labelHangerLengthPipe, "labelHangerLengthPipe");
            this.labelHangerLengthPipe.Name = "labelHangerLengthPipe";
            // 
            // dataGridViewPipe
            resources.ApplyResources(this.dataGridViewPipe, "dataGridViewPipe");
            this.dataGridViewPipe.AllowUserToAddRows = false;
            this.dataGridViewPipe.AllowUserToDeleteRows = false;
            this.dataGridViewPipe.AllowUserToResizeRows = false;
            this.dataGridViewPipe.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewPipe.ColumnHeadersWrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewPipe.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.pipeColumn1,
            this.pipeColumn7,
            this.pipeColumn8,
            this.pipeColumn9,
            this.pipeColumn10,
            this.pipeColumn2,
            this.pipeColumn3,
            this.pipeColumn4,
            this.pipeColumn5,
            this.pipeColumn6,
            this.pipeColumn11});
            this.dataGridViewPipe.MultiSelect = false;
            this.dataGridViewPipe.Name = "dataGridViewPipe";
            this.dataGridViewPipe.RowHeadersVisible = false;
            this.dataGridViewPipe.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewPipe_CellEndEdit);
            this.dataGridViewPipe.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.DataGridViewPipe_CellValidating);
            this.dataGridViewPipe.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.DataGridView_EditingControlShowing);
            this.dataGridViewPipe.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
            // 
            // pipeColumn1
            this.pipeColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.pipeColumn1.DefaultCellStyle = dataGridViewCellStyle2;
            resources.ApplyResources(this.pipeColumn1, "pipeColumn1");
            this.pipeColumn1.Name = "pipeColumn1";
            this.pipeColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // pipeColumn7
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.pipeColumn7.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.pipeColumn7, "pipeColumn7");
            this.pipeColumn7.Name = "pipeColumn7";
            this.pipeColumn7.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // pipeColumn8
            dataGridViewCellStyle20.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.pipeColumn8.DefaultCellStyle = dataGridViewCellStyle20;
            resources.ApplyResources(this.pipeColumn8, "pipeColumn8");
            this.pipeColumn8.Name = "pipeColumn8";
            this.pipeColumn8.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // pipeColumn9
            dataGridViewCellStyle18.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.pipeColumn9.DefaultCellStyle = dataGridViewCellStyle18;
            resources.ApplyResources(this.pipeColumn9, "pipeColumn9");
            this.pipeColumn9.Name = "pipeColumn9";
            this.pipeColumn9.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // pipeColumn10
            dataGridViewCellStyle16.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.pipeColumn10.DefaultCellStyle = dataGridViewCellStyle16;
            resources.ApplyResources(this.pipeColumn10, "pipeColumn10");
            this.pipeColumn10.Name = "pipeColumn10";
            this.pipeColumn10.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // pipeColumn2
            dataGridViewCellStyle14.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.pipeColumn2.DefaultCellStyle = dataGridViewCellStyle14;
            resources.ApplyResources(this.pipeColumn2, "pipeColumn2");
            this.pipeColumn2.Name = "pipeColumn2";
            this.pipeColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // pipeColumn3
            dataGridViewCellStyle12.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.pipeColumn3.DefaultCellStyle = dataGridViewCellStyle12;
            resources.ApplyResources(this.pipeColumn3, "pipeColumn3");
            this.pipeColumn3.Name = "pipeColumn3";
            this.pipeColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // pipeColumn4
            dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.pipeColumn4.DefaultCellStyle = dataGridViewCellStyle10;
            resources.ApplyResources(this.pipeColumn4, "pipeColumn4");
            this.pipeColumn4.Name = "pipeColumn4";
            this.pipeColumn4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // pipeColumn5
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.pipeColumn5.DefaultCellStyle = dataGridViewCellStyle7;
            resources.ApplyResources(this.pipeColumn5, "pipeColumn5");
            this.pipeColumn5.Name = "pipeColumn5";
            this.pipeColumn5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // pipeColumn6
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.pipeColumn6.DefaultCellStyle = dataGridViewCellStyle4;
            resources.ApplyResources(this.pipeColumn6, "pipeColumn6");
            this.pipeColumn6.Name = "pipeColumn6";
            this.pipeColumn6.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // pipeColumn11
            this.pipeColumn11.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle21.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.pipeColumn11.DefaultCellStyle = dataGridViewCellStyle21;
            this.pipeColumn11.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
            this.pipeColumn11.DisplayStyleForCurrentCellOnly = true;
            this.pipeColumn11.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.pipeColumn11, "pipeColumn11");
            this.pipeColumn11.Name = "pipeColumn11";
            // 
            // buttonRowAddPipe
            resources.ApplyResources(this.buttonRowAddPipe, "buttonRowAddPipe");
            this.buttonRowAddPipe.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRowAddPipe.FlatStyle = false;
            this.buttonRowAddPipe.Name = "buttonRowAddPipe";
            this.buttonRowAddPipe.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
            this.buttonRowAddPipe.ButtonClick += new System.EventHandler(this.ButtonRowAddPipe_ButtonClick);
            // 
            // buttonRowDeletePipe
            resources.ApplyResources(this.buttonRowDeletePipe, "buttonRowDeletePipe");
            this.buttonRowDeletePipe.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRowDeletePipe.FlatStyle = false;
            this.buttonRowDeletePipe.Name = "buttonRowDeletePipe";
            this.buttonRowDeletePipe.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
            this.buttonRowDeletePipe.ButtonClick += new System.EventHandler(this.ButtonRowDeletePipe_ButtonClick);
            // 
            // splitContainer2
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            resources.ApplyResources(this.splitContainer2.Panel1, "splitContainer2.Panel1");
            this.splitContainer2.Panel1.Controls.Add(this.treeViewDuct);
            // 
            // splitContainer2.Panel2
            resources.ApplyResources(this.splitContainer2.Panel2, "splitContainer2.Panel2");
            this.splitContainer2.Panel2.Controls.Add(this.panelDuct);
            // 
            // treeViewDuct
            resources.ApplyResources(this.treeViewDuct, "treeViewDuct");
            this.treeViewDuct.Name = "treeViewDuct";
            this.treeViewDuct.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeView_BeforeExpand);
            this.treeViewDuct.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewDuct_AfterSelect);
            // 
            // panelDuct
            resources.ApplyResources(this.panelDuct, "panelDuct");
            this.panelDuct.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelDuct.Controls.Add(this.helpIconDuct1);
            this.panelDuct.Controls.Add(this.groupBoxDuct);
            this.panelDuct.Controls.Add(this.dataGridViewDuct);
            this.panelDuct.Controls.Add(this.buttonRowAddDuct);
            this.panelDuct.Controls.Add(this.buttonRowDeleteDuct);
            this.panelDuct.Name = "panelDuct";
            // 
            // helpIconDuct1
            resources.ApplyResources(this.helpIconDuct1, "helpIconDuct1");
            this.helpIconDuct1.Name = "helpIconDuct1";
            this.helpIconDuct1.PageName = "OptionSupportIntervalPanel_1";
            // 
            // groupBoxDuct
            resources.ApplyResources(this.groupBoxDuct, "groupBoxDuct");
            this.groupBoxDuct.Controls.Add(this.helpIconDuct2);
            this.groupBoxDuct.Controls.Add(this.labelPerimeterDuct);
            this.groupBoxDuct.Controls.Add(this.valueBoxHangerLengthDuct);
            this.groupBoxDuct.Controls.Add(this.checkBoxHangerLengthDuct);
            this.groupBoxDuct.Controls.Add(this.valueBoxPerimeterDuct);
            this.groupBoxDuct.Controls.Add(this.labelHangerLengthDuct);
            this.groupBoxDuct.Controls.Add(this.checkBoxPerimeterDuct);
            this.groupBoxDuct.Name = "groupBoxDuct";
            this.groupBoxDuct.TabStop = false;
            // 
            // helpIconDuct2
            resources.ApplyResources(this.helpIconDuct2, "helpIconDuct2");
            this.helpIconDuct2.Name = "helpIconDuct2";
            this.helpIconDuct2.PageName = "OptionSupportIntervalPanel_2";
            // 
            // labelPerimeterDuct
            resources.ApplyResources(this.labelPerimeterDuct, "labelPerimeterDuct");
            this.labelPerimeterDuct.Name = "labelPerimeterDuct";
            // 
            // valueBoxHangerLengthDuct
            resources.ApplyResources(this.valueBoxHangerLengthDuct, "valueBoxHangerLengthDuct");
            this.valueBoxHangerLengthDuct.BoxOnly = true;
            this.valueBoxHangerLengthDuct.Name = "valueBoxHangerLengthDuct";
            this.valueBoxHangerLengthDuct.ValueType = ValleLia.Forms.Controls.ValueType.General;
            this.valueBoxHangerLengthDuct.ValueChanged += new System.EventHandler(this.ValueBoxHangerLengthDuct_ValueChanged);
            // 
            // checkBoxHangerLengthDuct
            resources.ApplyResources(this.checkBoxHangerLengthDuct, "checkBoxHangerLengthDuct");
            this.checkBoxHangerLengthDuct.Checked = true;
            this.checkBoxHangerLengthDuct.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxHangerLengthDuct.Name = "checkBoxHangerLengthDuct";
            this.checkBoxHangerLengthDuct.UseVisualStyleBackColor = true;
            this.checkBoxHangerLengthDuct.CheckedChanged += new System.EventHandler(this.CheckBoxHangerLengthDuct_CheckedChanged);
            // 
            // valueBoxPerimeterDuct
            resources.ApplyResources(this.valueBoxPerimeterDuct, "valueBoxPerimeterDuct");
            this.valueBoxPerimeterDuct.BoxOnly = true;
            this.valueBoxPerimeterDuct.Name = "valueBoxPerimeterDuct";
            this.valueBoxPerimeterDuct.ValueType = ValleLia.Forms.Controls.ValueType.General;
            this.valueBoxPerimeterDuct.ValueChanged += new System.EventHandler(this.ValueBoxPerimeterDuct_ValueChanged);
            // 
            // labelHangerLengthDuct
            resources.ApplyResources(this.labelHangerLengthDuct, "labelHangerLengthDuct");
            this.labelHangerLengthDuct.Name = "labelHangerLengthDuct";
            // 
            // checkBoxPerimeterDuct
            resources.ApplyResources(this.checkBoxPerimeterDuct, "checkBoxPerimeterDuct");
            this.checkBoxPerimeterDuct.Checked = true;
            this.checkBoxPerimeterDuct.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxPerimeterDuct.Name = "checkBoxPerimeterDuct";
            this.checkBoxPerimeterDuct.UseVisualStyleBackColor = true;
            this.checkBoxPerimeterDuct.CheckedChanged += new System.EventHandler(this.CheckBoxPerimeterDuct_CheckedChanged);
            // 
            // dataGridViewDuct
            resources.ApplyResources(this.dataGridViewDuct, "dataGridViewDuct");
            this.dataGridViewDuct.AllowUserToAddRows = false;
            this.dataGridViewDuct.AllowUserToDeleteRows = false;
            this.dataGridViewDuct.AllowUserToResizeRows = false;
            this.dataGridViewDuct.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewDuct.ColumnHeadersWrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewDuct.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ductColumn1,
            this.ductColumn7,
            this.ductColumn8,
            this.ductColumn9,
            this.ductColumn10,
            this.ductColumn2,
            this.ductColumn3,
            this.ductColumn4,
            this.ductColumn5,
            this.ductColumn6,
            this.ductColumn11});
            this.dataGridViewDuct.MultiSelect = false;
            this.dataGridViewDuct.Name = "dataGridViewDuct";
            this.dataGridViewDuct.RowHeadersVisible = false;
            this.dataGridViewDuct.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewDuct_CellEndEdit);
            this.dataGridViewDuct.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.DataGridViewDuct_CellValidating);
            this.dataGridViewDuct.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.DataGridView_EditingControlShowing);
            this.dataGridViewDuct.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
            // 
            // ductColumn1
            this.ductColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.ductColumn1.DefaultCellStyle = dataGridViewCellStyle3;
            resources.ApplyResources(this.ductColumn1, "ductColumn1");
            this.ductColumn1.Name = "ductColumn1";
            this.ductColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ductColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ductColumn7
            dataGridViewCellStyle22.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.ductColumn7.DefaultCellStyle = dataGridViewCellStyle22;
            resources.ApplyResources(this.ductColumn7, "ductColumn7");
            this.ductColumn7.Name = "ductColumn7";
            this.ductColumn7.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ductColumn8
            dataGridViewCellStyle23.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.ductColumn8.DefaultCellStyle = dataGridViewCellStyle23;
            resources.ApplyResources(this.ductColumn8, "ductColumn8");
            this.ductColumn8.Name = "ductColumn8";
            this.ductColumn8.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ductColumn9
            dataGridViewCellStyle19.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.ductColumn9.DefaultCellStyle = dataGridViewCellStyle19;
            resources.ApplyResources(this.ductColumn9, "ductColumn9");
            this.ductColumn9.Name = "ductColumn9";
            this.ductColumn9.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ductColumn10
            dataGridViewCellStyle17.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.ductColumn10.DefaultCellStyle = dataGridViewCellStyle17;
            resources.ApplyResources(this.ductColumn10, "ductColumn10");
            this.ductColumn10.Name = "ductColumn10";
            this.ductColumn10.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ductColumn2
            dataGridViewCellStyle15.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.ductColumn2.DefaultCellStyle = dataGridViewCellStyle15;
            resources.ApplyResources(this.ductColumn2, "ductColumn2");
            this.ductColumn2.Name = "ductColumn2";
            this.ductColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ductColumn3
            dataGridViewCellStyle13.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.ductColumn3.DefaultCellStyle = dataGridViewCellStyle13;
            resources.ApplyResources(this.ductColumn3, "ductColumn3");
            this.ductColumn3.Name = "ductColumn3";
            this.ductColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ductColumn4
            dataGridViewCellStyle11.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.ductColumn4.DefaultCellStyle = dataGridViewCellStyle11;
            resources.ApplyResources(this.ductColumn4, "ductColumn4");
            this.ductColumn4.Name = "ductColumn4";
            this.ductColumn4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ductColumn5
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.ductColumn5.DefaultCellStyle = dataGridViewCellStyle9;
            resources.ApplyResources(this.ductColumn5, "ductColumn5");
            this.ductColumn5.Name = "ductColumn5";
            this.ductColumn5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ductColumn6
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.ductColumn6.DefaultCellStyle = dataGridViewCellStyle8;
            resources.ApplyResources(this.ductColumn6, "ductColumn6");
            this.ductColumn6.Name = "ductColumn6";
            this.ductColumn6.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ductColumn11
            this.ductColumn11.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle24.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.ductColumn11.DefaultCellStyle = dataGridViewCellStyle24;
            this.ductColumn11.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
            this.ductColumn11.DisplayStyleForCurrentCellOnly = true;
            this.ductColumn11.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.ductColumn11, "ductColumn11");
            this.ductColumn11.Name = "ductColumn11";
            this.ductColumn11.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // buttonRowAddDuct
            resources.ApplyResources(this.buttonRowAddDuct, "buttonRowAddDuct");
            this.buttonRowAddDuct.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRowAddDuct.FlatStyle = false;
            this.buttonRowAddDuct.Name = "buttonRowAddDuct";
            this.buttonRowAddDuct.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
            this.buttonRowAddDuct.ButtonClick += new System.EventHandler(this.ButtonRowAddDuct_ButtonClick);
            // 
            // buttonRowDeleteDuct
            resources.ApplyResources(this.buttonRowDeleteDuct, "buttonRowDeleteDuct");
            this.buttonRowDeleteDuct.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRowDeleteDuct.FlatStyle = false;
            this.buttonRowDeleteDuct.Name = "buttonRowDeleteDuct";
            this.buttonRowDeleteDuct.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
            this.buttonRowDeleteDuct.ButtonClick += new System.EventHandler(this.ButtonRowDeleteDuct_ButtonClick);
            // 
            // splitContainer3
            resources.ApplyResources(this.splitContainer3, "splitContainer3");
            this.splitContainer3.Name = "splitContainer3";
            // 
            // splitContainer3.Panel1
            resources.ApplyResources(this.splitContainer3.Panel1, "splitContainer3.Panel1");
            this.splitContainer3.Panel1.Controls.Add(this.treeViewElectric);
            // 
            // splitContainer3.Panel2
            resources.ApplyResources(this.splitContainer3.Panel2, "splitContainer3.Panel2");
            this.splitContainer3.Panel2.Controls.Add(this.panelElectric);
            // 
            // treeViewElectric
            resources.ApplyResources(this.treeViewElectric, "treeViewElectric");
            this.treeViewElectric.Name = "treeViewElectric";
            this.treeViewElectric.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeView_BeforeExpand);
            this.treeViewElectric.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewElectric_AfterSelect);
            // 
            // panelElectric
            resources.ApplyResources(this.panelElectric, "panelElectric");
            this.panelElectric.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelElectric.Controls.Add(this.helpIconElectric1);
            this.panelElectric.Controls.Add(this.groupBoxElectric);
            this.panelElectric.Controls.Add(this.dataGridViewElectric);
            this.panelElectric.Controls.Add(this.buttonRowAddElectric);
            this.panelElectric.Controls.Add(this.buttonRowDeleteElectric);
            this.panelElectric.Name = "panelElectric";
            // 
            // helpIconElectric1
            resources.ApplyResources(this.helpIconElectric1, "helpIconElectric1");
            this.helpIconElectric1.Name = "helpIconElectric1";
            this.helpIconElectric1.PageName = "OptionSupportIntervalPanel_1";
            // 
            // groupBoxElectric
            resources.ApplyResources(this.groupBoxElectric, "groupBoxElectric");
            this.groupBoxElectric.Controls.Add(this.valueBoxOuterDiameterElectric);
            this.groupBoxElectric.Controls.Add(this.helpIconElectric2);
            this.groupBoxElectric.Controls.Add(this.labelSupportWidthElectric);
            this.groupBoxElectric.Controls.Add(this.valueBoxSupportWidthElectric);
            this.groupBoxElectric.Controls.Add(this.checkBoxSupportWidthElectric);
            this.groupBoxElectric.Controls.Add(this.checkBoxOuterDiameterElectric);
            this.groupBoxElectric.Controls.Add(this.labelHangerLengthElectric);
            this.groupBoxElectric.Controls.Add(this.labelOuterDiameterElectric);
            this.groupBoxElectric.Controls.Add(this.checkBoxPerimeterElectric);
            this.groupBoxElectric.Controls.Add(this.valueBoxHangerLengthElectric);
            this.groupBoxElectric.Controls.Add(this.valueBoxPerimeterElectric);
            this.groupBoxElectric.Controls.Add(this.checkBoxHangerLengthElectric);
            this.groupBoxElectric.Controls.Add(this.labelPerimeterElectric);
            this.groupBoxElectric.Name = "groupBoxElectric";
            this.groupBoxElectric.TabStop = false;
            // 
            // valueBoxOuterDiameterElectric
            resources.ApplyResources(this.valueBoxOuterDiameterElectric, "valueBoxOuterDiameterElectric");
            this.valueBoxOuterDiameterElectric.BoxOnly = true;
            this.valueBoxOuterDiameterElectric.Name = "valueBoxOuterDiameterElectric";
            this.valueBoxOuterDiameterElectric.ValueType = ValleLia.Forms.Controls.ValueType.General;
            this.valueBoxOuterDiameterElectric.ValueChanged += new System.EventHandler(this.ValueBoxOuterDiameterElectric_ValueChanged);
            // 
            // helpIconElectric2
            resources.ApplyResources(this.helpIconElectric2, "helpIconElectric2");
            this.helpIconElectric2.Name = "helpIconElectric2";
            this.helpIconElectric2.PageName = "OptionSupportIntervalPanel_2";
            // 
            // labelSupportWidthElectric
            resources.ApplyResources(this.labelSupportWidthElectric, "labelSupportWidthElectric");
            this.labelSupportWidthElectric.Name = "labelSupportWidthElectric";
            // 
            // valueBoxSupportWidthElectric
            resources.ApplyResources(this.valueBoxSupportWidthElectric, "valueBoxSupportWidthElectric");
            this.valueBoxSupportWidthElectric.BoxOnly = true;
            this.valueBoxSupportWidthElectric.Name = "valueBoxSupportWidthElectric";
            this.valueBoxSupportWidthElectric.ValueType = ValleLia.Forms.Controls.ValueType.General;
            this.valueBoxSupportWidthElectric.ValueChanged += new System.EventHandler(this.ValueBoxSupportWidthElectric_ValueChanged);
            // 
            // checkBoxSupportWidthElectric
            resources.ApplyResources(this.checkBoxSupportWidthElectric, "checkBoxSupportWidthElectric");
            this.checkBoxSupportWidthElectric.Checked = true;
            this.checkBoxSupportWidthElectric.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxSupportWidthElectric.Name = "checkBoxSupportWidthElectric";
            this.checkBoxSupportWidthElectric.UseVisualStyleBackColor = true;
            this.checkBoxSupportWidthElectric.CheckedChanged += new System.EventHandler(this.CheckBoxSupportWidthElectric_CheckedChanged);
            // 
            // checkBoxOuterDiameterElectric
            resources.ApplyResources(this.checkBoxOuterDiameterElectric, "checkBoxOuterDiameterElectric");
            this.checkBoxOuterDiameterElectric.Checked = true;
            this.checkBoxOuterDiameterElectric.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxOuterDiameterElectric.Name = "checkBoxOuterDiameterElectric";
            this.checkBoxOuterDiameterElectric.UseVisualStyleBackColor = true;
            this.checkBoxOuterDiameterElectric.CheckedChanged += new System.EventHandler(this.CheckBoxOuterDiameterElectric_CheckedChanged);
            // 
            // labelHangerLengthElectric
            resources.ApplyResources(this.labelHangerLengthElectric, "labelHangerLengthElectric");
            this.labelHangerLengthElectric.Name = "labelHangerLengthElectric";
            // 
            // labelOuterDiameterElectric
            resources.ApplyResources(this.labelOuterDiameterElectric, "labelOuterDiameterElectric");
            this.labelOuterDiameterElectric.Name = "labelOuterDiameterElectric";
            // 
            // checkBoxPerimeterElectric
            resources.ApplyResources(this.checkBoxPerimeterElectric, "checkBoxPerimeterElectric");
            this.checkBoxPerimeterElectric.Checked = true;
            this.checkBoxPerimeterElectric.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxPerimeterElectric.Name = "checkBoxPerimeterElectric";
            this.checkBoxPerimeterElectric.UseVisualStyleBackColor = true;
            this.checkBoxPerimeterElectric.CheckedChanged += new System.EventHandler(this.CheckBoxPerimeterElectric_CheckedChanged);
            // 
            // valueBoxHangerLengthElectric
            resources.ApplyResources(this.valueBoxHangerLengthElectric, "valueBoxHangerLengthElectric");
            this.valueBoxHangerLengthElectric.BoxOnly = true;
            this.valueBoxHangerLengthElectric.Name = "valueBoxHangerLengthElectric";
            this.valueBoxHangerLengthElectric.ValueType = ValleLia.Forms.Controls.ValueType.General;
            this.valueBoxHangerLengthElectric.ValueChanged += new System.EventHandler(this.ValueBoxHangerLengthElectric_ValueChanged);
            // 
            // valueBoxPerimeterElectric
            resources.ApplyResources(this.valueBoxPerimeterElectric, "valueBoxPerimeterElectric");
            this.valueBoxPerimeterElectric.BoxOnly = true;
            this.valueBoxPerimeterElectric.Name = "valueBoxPerimeterElectric";
            this.valueBoxPerimeterElectric.ValueType = ValleLia.Forms.Controls.ValueType.General;
            this.valueBoxPerimeterElectric.ValueChanged += new System.EventHandler(this.ValueBoxPerimeterElectric_ValueChanged);
            // 
            // checkBoxHangerLengthElectric
            resources.ApplyResources(this.checkBoxHangerLengthElectric, "checkBoxHangerLengthElectric");
            this.checkBoxHangerLengthElectric.Checked = true;
            this.checkBoxHangerLengthElectric.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxHangerLengthElectric.Name = "checkBoxHangerLengthElectric";
            this.checkBoxHangerLengthElectric.UseVisualStyleBackColor = true;
            this.checkBoxHangerLengthElectric.CheckedChanged += new System.EventHandler(this.CheckBoxHangerLengthElectric_CheckedChanged);
            // 
            // labelPerimeterElectric
            resources.ApplyResources(this.labelPerimeterElectric, "labelPerimeterElectric");
            this.labelPerimeterElectric.Name = "labelPerimeterElectric";
            // 
            // dataGridViewElectric
            resources.ApplyResources(this.dataGridViewElectric, "dataGridViewElectric");
            this.dataGridViewElectric.AllowUserToAddRows = false;
            this.dataGridViewElectric.AllowUserToDeleteRows = false;
            this.dataGridViewElectric.AllowUserToResizeRows = false;
            this.dataGridViewElectric.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewElectric.ColumnHeadersWrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewElectric.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.electricColumn1,
            this.electricColumn7,
            this.electricColumn8,
            this.electricColumn9,
            this.electricColumn10,
            this.electricColumn2,
            this.electricColumn3,
            this.electricColumn4,
            this.electricColumn5,
            this.electricColumn6,
            this.electricColumn11});
            this.dataGridViewElectric.MultiSelect = false;
            this.dataGridViewElectric.Name = "dataGridViewElectric";
            this.dataGridViewElectric.RowHeadersVisible = false;
            this.dataGridViewElectric.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewElectric_CellEndEdit);
            this.dataGridViewElectric.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.DataGridViewElectric_CellValidating);
            this.dataGridViewElectric.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.DataGridView_EditingControlShowing);
            this.dataGridViewElectric.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
            // 
            // electricColumn1
            this.electricColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.electricColumn1.DefaultCellStyle = dataGridViewCellStyle6;
            resources.ApplyResources(this.electricColumn1, "electricColumn1");
            this.electricColumn1.Name = "electricColumn1";
            this.electricColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // electricColumn7
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.electricColumn7.DefaultCellStyle = dataGridViewCellStyle5;
            resources.ApplyResources(this.electricColumn7, "electricColumn7");
            this.electricColumn7.Name = "electricColumn7";
            this.electricColumn7.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // electricColumn8
            dataGridViewCellStyle25.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.electricColumn8.DefaultCellStyle = dataGridViewCellStyle25;
            resources.ApplyResources(this.electricColumn8, "electricColumn8");
            this.electricColumn8.Name = "electricColumn8";
            this.electricColumn8.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // electricColumn9
            dataGridViewCellStyle26.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.electricColumn9.DefaultCellStyle = dataGridViewCellStyle26;
            resources.ApplyResources(this.electricColumn9, "electricColumn9");
            this.electricColumn9.Name = "electricColumn9";
            this.electricColumn9.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // electricColumn10
            dataGridViewCellStyle27.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.electricColumn10.DefaultCellStyle = dataGridViewCellStyle27;
            resources.ApplyResources(this.electricColumn10, "electricColumn10");
            this.electricColumn10.Name = "electricColumn10";
            this.electricColumn10.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // electricColumn2
            dataGridViewCellStyle28.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.electricColumn2.DefaultCellStyle = dataGridViewCellStyle28;
            resources.ApplyResources(this.electricColumn2, "electricColumn2");
            this.electricColumn2.Name = "electricColumn2";
            this.electricColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // electricColumn3
            dataGridViewCellStyle29.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.electricColumn3.DefaultCellStyle = dataGridViewCellStyle29;
            resources.ApplyResources(this.electricColumn3, "electricColumn3");
            this.electricColumn3.Name = "electricColumn3";
            this.electricColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // electricColumn4
            dataGridViewCellStyle30.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.electricColumn4.DefaultCellStyle = dataGridViewCellStyle30;
            resources.ApplyResources(this.electricColumn4, "electricColumn4");
            this.electricColumn4.Name = "electricColumn4";
            this.electricColumn4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // electricColumn5
            dataGridViewCellStyle31.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.electricColumn5.DefaultCellStyle = dataGridViewCellStyle31;
            resources.ApplyResources(this.electricColumn5, "electricColumn5");
            this.electricColumn5.Name = "electricColumn5";
            this.electricColumn5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // electricColumn6
            dataGridViewCellStyle32.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.electricColumn6.DefaultCellStyle = dataGridViewCellStyle32;
            resources.ApplyResources(this.electricColumn6, "electricColumn6");
            this.electricColumn6.Name = "electricColumn6";
            this.electricColumn6.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // electricColumn11
            this.electricColumn11.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle33.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopLeft;
            this.electricColumn11.DefaultCellStyle = dataGridViewCellStyle33;
            this.electricColumn11.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
            this.electricColumn11.DisplayStyleForCurrentCellOnly = true;
            this.electricColumn11.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.electricColumn11, "electricColumn11");
            this.electricColumn11.Name = "electricColumn11";
            this.electricColumn11.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // buttonRowAddElectric
            resources.ApplyResources(this.buttonRowAddElectric, "buttonRowAddElectric");
            this.buttonRowAddElectric.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRowAddElectric.FlatStyle = false;
            this.buttonRowAddElectric.Name = "buttonRowAddElectric";
            this.buttonRowAddElectric.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
            this.buttonRowAddElectric.ButtonClick += new System.EventHandler(this.ButtonRowAddElectric_ButtonClick);
            // 
            // buttonRowDeleteElectric
            resources.ApplyResources(this.buttonRowDeleteElectric, "buttonRowDeleteElectric");
            this.buttonRowDeleteElectric.BackColor = System.Drawing.SystemColors.Control;
            this.buttonRowDeleteElectric.FlatStyle = false;
            this.buttonRowDeleteElectric.Name = "buttonRowDeleteElectric";
            this.buttonRowDeleteElectric.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
            this.buttonRowDeleteElectric.ButtonClick += new System.EventHandler(this.ButtonRowDeleteElectric_ButtonClick);
            // 
            // tabControl
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.tabPage1);
            this.tabControl.Controls.Add(this.tabPage2);
            this.tabControl.Controls.Add(this.tabPage3);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.TabControl_SelectedIndexChanged);
            // 
            // tabPage1
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Controls.Add(this.splitContainer1);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Controls.Add(this.splitContainer2);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // tabPage3
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Controls.Add(this.splitContainer3);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // $this
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tabControl);
            this.Name = "OptionSupportIntervalPanel";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panelPipe.ResumeLayout(false);
            this.groupBoxPipe.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPipe)).EndInit();
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.panelDuct.ResumeLayout(false);
            this.groupBoxDuct.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewDuct)).EndInit();
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            this.panelElectric.ResumeLayout(false);
            this.groupBoxElectric.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewElectric)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Each split container holds one tab's tree in Panel1, and that tab's grid, buttons and
        /// condition box in Panel2.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.SplitContainer splitContainer3;
        /// <summary>
        /// TabControl_SelectedIndexChanged and DataGridView_SelectionChanged switch on its index in
        /// the order pipe, duct, electric.
        /// </summary>
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPage1;
        /// <summary>
        /// Eleven columns: index 0 is the size, 1 to 4 are the standard intervals, 5 to 9 the
        /// antiseismic intervals and 10 the hanger bolt combo. The duct and electric grids use the
        /// same layout.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridViewPipe;
        private System.Windows.Forms.TabPage tabPage2;
        private ValleLia.Forms.Controls.DataGridView dataGridViewDuct;
        private System.Windows.Forms.TabPage tabPage3;
        private ValleLia.Forms.Controls.DataGridView dataGridViewElectric;
        /// <summary>
        /// The Enabled state of each add and delete pair is set by DataGridView_SelectionChanged
        /// for the active tab.
        /// </summary>
        private ValleLia.Forms.Controls.FlatButton buttonRowAddPipe;
        private ValleLia.Forms.Controls.FlatButton buttonRowDeletePipe;
        private ValleLia.Forms.Controls.FlatButton buttonRowDeleteDuct;
        private ValleLia.Forms.Controls.FlatButton buttonRowAddDuct;
        private ValleLia.Forms.Controls.FlatButton buttonRowAddElectric;
        private ValleLia.Forms.Controls.FlatButton buttonRowDeleteElectric;
        private System.Windows.Forms.TreeView treeViewDuct;
        private System.Windows.Forms.TreeView treeViewElectric;
        /// <summary>
        /// The pipe tree is flat; the duct and electric trees are two levels deep and load their
        /// second level on expansion.
        /// </summary>
        private System.Windows.Forms.TreeView treeViewPipe;
        private System.Windows.Forms.CheckBox checkBoxHangerLengthDuct;
        private ValleLia.Forms.Controls.TextBoxWithUnit valueBoxHangerLengthDuct;
        private System.Windows.Forms.Label labelHangerLengthDuct;
        private System.Windows.Forms.Label labelPerimeterDuct;
        private ValleLia.Forms.Controls.TextBoxWithUnit valueBoxPerimeterDuct;
        private System.Windows.Forms.CheckBox checkBoxPerimeterDuct;
        private System.Windows.Forms.Label labelHangerLengthPipe;
        private ValleLia.Forms.Controls.TextBoxWithUnit valueBoxHangerLengthPipe;
        /// <summary>
        /// Starts checked, like every condition checkbox, until a group's Enabled state is loaded
        /// into it.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxHangerLengthPipe;
        private System.Windows.Forms.Label labelPerimeterElectric;
        private ValleLia.Forms.Controls.TextBoxWithUnit valueBoxPerimeterElectric;
        private System.Windows.Forms.CheckBox checkBoxPerimeterElectric;
        private System.Windows.Forms.Label labelHangerLengthElectric;
        private ValleLia.Forms.Controls.TextBoxWithUnit valueBoxHangerLengthElectric;
        private System.Windows.Forms.CheckBox checkBoxHangerLengthElectric;
        private System.Windows.Forms.CheckBox checkBoxOuterDiameterElectric;
        private System.Windows.Forms.Label labelOuterDiameterElectric;
        private ValleLia.Forms.Controls.TextBoxWithUnit valueBoxOuterDiameterElectric;
        private System.Windows.Forms.Panel panelPipe;
        private System.Windows.Forms.GroupBox groupBoxPipe;
        private System.Windows.Forms.Panel panelElectric;
        /// <summary>
        /// Placed on the pipe group box's location and given its height in the constructor.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBoxElectric;
        private System.Windows.Forms.Panel panelDuct;
        private System.Windows.Forms.GroupBox groupBoxDuct;
        private System.Windows.Forms.Label labelSupportWidthElectric;
        private ValleLia.Forms.Controls.TextBoxWithUnit valueBoxSupportWidthElectric;
        private System.Windows.Forms.CheckBox checkBoxSupportWidthElectric;
        private ValleLia.Forms.Controls.HelpIcon helpIconPipe1;
        private ValleLia.Forms.Controls.HelpIcon helpIconDuct1;
        private ValleLia.Forms.Controls.HelpIcon helpIconElectric1;
        private ValleLia.Forms.Controls.HelpIcon helpIconPipe2;
        private ValleLia.Forms.Controls.HelpIcon helpIconDuct2;
        private ValleLia.Forms.Controls.HelpIcon helpIconElectric2;
        private System.Windows.Forms.DataGridViewTextBoxColumn pipeColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn pipeColumn7;
        private System.Windows.Forms.DataGridViewTextBoxColumn pipeColumn8;
        private System.Windows.Forms.DataGridViewTextBoxColumn pipeColumn9;
        private System.Windows.Forms.DataGridViewTextBoxColumn pipeColumn10;
        private System.Windows.Forms.DataGridViewTextBoxColumn pipeColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn pipeColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn pipeColumn4;
        private System.Windows.Forms.DataGridViewTextBoxColumn pipeColumn5;
        private System.Windows.Forms.DataGridViewTextBoxColumn pipeColumn6;
        /// <summary>
        /// Combo column whose items are the InsertSize names without their first character, added
        /// in the constructor.
        /// </summary>
        private System.Windows.Forms.DataGridViewComboBoxColumn pipeColumn11;
        private System.Windows.Forms.DataGridViewTextBoxColumn ductColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn ductColumn7;
        private System.Windows.Forms.DataGridViewTextBoxColumn ductColumn8;
        private System.Windows.Forms.DataGridViewTextBoxColumn ductColumn9;
        private System.Windows.Forms.DataGridViewTextBoxColumn ductColumn10;
        private System.Windows.Forms.DataGridViewTextBoxColumn ductColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn ductColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn ductColumn4;
        private System.Windows.Forms.DataGridViewTextBoxColumn ductColumn5;
        private System.Windows.Forms.DataGridViewTextBoxColumn ductColumn6;
        private System.Windows.Forms.DataGridViewComboBoxColumn ductColumn11;
        private System.Windows.Forms.DataGridViewTextBoxColumn electricColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn electricColumn7;
        private System.Windows.Forms.DataGridViewTextBoxColumn electricColumn8;
        private System.Windows.Forms.DataGridViewTextBoxColumn electricColumn9;
        private System.Windows.Forms.DataGridViewTextBoxColumn electricColumn10;
        private System.Windows.Forms.DataGridViewTextBoxColumn electricColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn electricColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn electricColumn4;
        private System.Windows.Forms.DataGridViewTextBoxColumn electricColumn5;
        private System.Windows.Forms.DataGridViewTextBoxColumn electricColumn6;
        private System.Windows.Forms.DataGridViewComboBoxColumn electricColumn11;
        /// <summary>
        /// Stays null unless something assigns it; DisposeComponents skips a null container.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion

        #region フィールド

        /// <summary>
        /// 除外条件コントロールのY座標の一覧
        /// </summary>
        private List<int> excludeConditionContorolsYPointList;

        /// <summary>
        /// 本編と分離した編集用のサポート間隔設定
        /// </summary>
        private SupportIntervalSettings supportIntervalSettings;

        #endregion
    }
}
