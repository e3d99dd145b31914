/*
 * A modal dialog that lets the user pick either a set of floors from a FloorHeightSetting or a
 * single viewport from a tree of layouts grouped by tab group. The caller passes a
 * DialogConstructArgs holding the floors, the layouts and the starting choice, and the constructor
 * stores it. On Shown the radio buttons are set from IsSelectFloor, and their CheckedChanged
 * handler fills the grid or the tree from those args. After closing,
 * GetSelectedBaseFloorOrViewport reads the live control state. It gets the chosen data back
 * through the Tag of each grid row (FloorData) and of each viewport tree node (Viewport).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Forms
{
    /// <summary>
    /// 平面図 ベースフロア／ビューポート切り替え
    /// </summary>
    public class BimXdBaseFloorSettingDialog : Form
    {
        private ValleLia.Forms.Controls.DataGridView floorNameDataGridView;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label label1;
        private ValleLia.Forms.Controls.FlatButton checkAllButton;
        private ValleLia.Forms.Controls.FlatButton uncheckAllButton;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColumnCheck;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnFloorName;
        /// <summary>
        /// Read-only column with no values set here; its Fill auto-size mode makes it take up the
        /// width the other two columns leave.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnNone;
        private System.Windows.Forms.RadioButton baseFloorRadioButton;
        private System.Windows.Forms.RadioButton viewportRadioButton;
        private ValleLia.Forms.Controls.TreeView viewportTreeView;
        private System.ComponentModel.Container components;

        /// <summary>
        /// ダイアログ表示用構造体
        /// </summary>
        private DialogConstructArgs args;
        /// <summary>
        /// チェック列インデックス
        /// </summary>
        private const int ColumnCheckIndex = 0;
        /// <summary>
        /// フロア名列インデックス
        /// </summary>
        private const int ColumnFloorNameIndex = 1;

        /// <summary>
        /// ビューポート
        /// </summary>
        public class Viewport
        {
            /// <summary>
            /// ビューポートID
            /// </summary>
            public uint ID;
            /// <summary>
            /// ビューポート名
            /// </summary>
            public string Name;
        }
        /// <summary>
        /// レイアウト
        /// </summary>
        public class Layout
        {
            /// <summary>
            /// レイアウトID
            /// </summary>
            public uint ID;
            /// <summary>
            /// レイアウト名
            /// </summary>
            public string Name;
            /// <summary>
            /// レイアウトタブグループ名
            /// </summary>
            public string TabGroupText;
            /// <summary>
            /// レイアウトタブ枠線色
            /// </summary>
            public uint TabColor;
            /// <summary>
            /// ビューポート
            /// </summary>
            public List<Viewport> Viewports;

            /// <summary>
            /// 初期化
            /// </summary>
            public Layout()
            {
                // Created here so a new Layout always has a list to add viewports to, even when it
                // has none.
                Viewports = new List<Viewport>();
            }
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        /// <param name="disposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(
            bool disposing)
        {
            // When disposing, the finally block makes sure the base form is released even if
            // disposing components throws.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// コンポーネント初期化
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BimXdBaseFloorSettingDialog));
            this.floorNameDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.ColumnCheck = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColumnFloorName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnNone = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.checkAllButton = new ValleLia.Forms.Controls.FlatButton();
            this.uncheckAllButton = new ValleLia.Forms.Controls.FlatButton();
            this.baseFloorRadioButton = new System.Windows.Forms.RadioButton();
            this.viewportRadioButton = new System.Windows.Forms.RadioButton();
            this.viewportTreeView = new ValleLia.Forms.Controls.TreeView();
            ((System.ComponentModel.ISupportInitialize)(this.floorNameDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // floorNameDataGridView
            // 
            this.floorNameDataGridView.AllowUserToAddRows = false;
            this.floorNameDataGridView.AllowUserToDeleteRows = false;
            this.floorNameDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.floorNameDataGridView, "floorNameDataGridView");
            this.floorNameDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.floorNameDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.floorNameDataGridView.ColumnHeadersVisible = false;
            this.floorNameDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnCheck,
            this.ColumnFloorName,
            this.ColumnNone});
            this.floorNameDataGridView.Name = "floorNameDataGridView";
            this.floorNameDataGridView.RowHeadersVisible = false;
            this.floorNameDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.floorNameDataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.FloorNameDataGridView_NotSelectColumnCellClick);
            // 
            // ColumnCheck
            // 
            resources.ApplyResources(this.ColumnCheck, "ColumnCheck");
            this.ColumnCheck.Name = "ColumnCheck";
            this.ColumnCheck.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // ColumnFloorName
            // 
            resources.ApplyResources(this.ColumnFloorName, "ColumnFloorName");
            this.ColumnFloorName.Name = "ColumnFloorName";
            this.ColumnFloorName.ReadOnly = true;
            this.ColumnFloorName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColumnNone
            // 
            this.ColumnNone.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.ColumnNone, "ColumnNone");
            this.ColumnNone.Name = "ColumnNone";
            this.ColumnNone.ReadOnly = true;
            this.ColumnNone.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // checkAllButton
            // 
            resources.ApplyResources(this.checkAllButton, "checkAllButton");
            this.checkAllButton.FlatStyle = false;
            this.checkAllButton.Name = "checkAllButton";
            this.checkAllButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.checkAllButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.checkAllButton.ButtonClick += new System.EventHandler(this.CheckAllButton_ButtonClick);
            // 
            // uncheckAllButton
            // 
            resources.ApplyResources(this.uncheckAllButton, "uncheckAllButton");
            this.uncheckAllButton.FlatStyle = false;
            this.uncheckAllButton.Name = "uncheckAllButton";
            this.uncheckAllButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.uncheckAllButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.uncheckAllButton.ButtonClick += new System.EventHandler(this.UncheckAllButton_ButtonClick);
            // 
            // baseFloorRadioButton
            // 
            resources.ApplyResources(this.baseFloorRadioButton, "baseFloorRadioButton");
            this.baseFloorRadioButton.Name = "baseFloorRadioButton";
            this.baseFloorRadioButton.UseVisualStyleBackColor = true;
            this.baseFloorRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // viewportRadioButton
            // 
            resources.ApplyResources(this.viewportRadioButton, "viewportRadioButton");
            this.viewportRadioButton.Name = "viewportRadioButton";
            this.viewportRadioButton.UseVisualStyleBackColor = true;
            this.viewportRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // viewportTreeView
            // 
            resources.ApplyResources(this.viewportTreeView, "viewportTreeView");
            this.viewportTreeView.FullRowSelect = true;
            this.viewportTreeView.HideSelection = false;
            this.viewportTreeView.Name = "viewportTreeView";
            this.viewportTreeView.RowsDownButton = null;
            this.viewportTreeView.RowsUpButton = null;
            this.viewportTreeView.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.ViewportTreeView_BeforeSelect);
            // 
            // BimXdBaseFloorSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.viewportTreeView);
            this.Controls.Add(this.viewportRadioButton);
            this.Controls.Add(this.baseFloorRadioButton);
            this.Controls.Add(this.checkAllButton);
            this.Controls.Add(this.uncheckAllButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.floorNameDataGridView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BimXdBaseFloorSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.BimXdBaseFloorSettingDialog_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.floorNameDataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// ベースフロア選択有無
        /// </summary>
        public bool BaseFloorRadioButtonChecked => baseFloorRadioButton.Checked;

        /// <summary>
        /// ダイアログ表示用構造体
        /// </summary>
        public class DialogConstructArgs
        {
            /// <summary>
            /// フロア設定
            /// </summary>
            public FloorHeightSetting FloorHeightSetting;
            /// <summary>
            /// レイアウト
            /// </summary>
            public List<Layout> Layouts;
            /// <summary>
            /// フロア選択有無(true:フロア false:ビューポート)
            /// </summary>
            public bool IsSelectFloor;
            /// <summary>
            /// フロア選択時の選択フロア配列
            /// </summary>
            public List<string> SelectedRowsFloorNames;
            /// <summary>
            /// ビューポート選択時の選択ビューポートのID
            /// </summary>
            public uint SelectedViewportID;

            /// <summary>
            /// 初期化
            /// </summary>
            public DialogConstructArgs()
            {
                // Both lists start empty, so a caller that only sets floors or only sets layouts
                // still gives the dialog non-null lists to loop over.
                Layouts = new List<Layout>();
                SelectedRowsFloorNames = new List<string>();
            }
        }
        /// <summary>
        /// ダイアログ
        /// </summary>
        /// <param name="args">ダイアログ表示用構造体</param>
        public BimXdBaseFloorSettingDialog(
            DialogConstructArgs args)
        {
            try
            {
                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);

                // The designer leaves the border at None; switching to Sizable here and then
                // taking the current Size as MinimumSize means the user can enlarge the dialog but
                // not shrink it below its designed size.
                FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
                MinimumSize = Size;
                // Marks the check column for the grid's NotSelectColumns setting; checkbox
                // toggling is done by FloorNameDataGridView_NotSelectColumnCellClick below.
                floorNameDataGridView.NotSelectColumns = new int[] { ColumnCheckIndex };
                this.args = args;
            }
            catch
            {
                // If setup fails, the partly built form and its controls are released before the
                // exception is rethrown, since the caller never gets an instance to dispose.
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// フロア選択時の戻り値
        /// </summary>
        public class BaseFloorOrViewportSetting
        {
            /// <summary>
            /// フロア選択有無(true:フロア false:ビューポート)
            /// </summary>
            public bool IsSelectFloor;
            /// <summary>
            /// 選択フロア名リスト
            /// </summary>
            public List<FloorHeightSetting.FloorData> SelectedFloor;
            /// <summary>
            /// ビューポート選択時の選択ビューポートのID
            /// </summary>
            public uint SelectedViewportID;
            /// <summary>
            /// 初期化
            /// </summary>
            public BaseFloorOrViewportSetting()
            {
                SelectedFloor = new List<FloorHeightSetting.FloorData>();
            }
        }

        /// <summary>
        /// 選択フロアまたは選択ビューポートを取得する
        /// </summary>
        /// <returns>選択フロアリストを返す</returns>
        public BaseFloorOrViewportSetting GetSelectedBaseFloorOrViewport()
        {
            // In floor mode SelectedViewportID stays 0. In viewport mode SelectedFloor stays
            // empty.
            var ret = new BaseFloorOrViewportSetting
            {
                IsSelectFloor = baseFloorRadioButton.Checked,
            };
            if (baseFloorRadioButton.Checked)
            {
                // Rows are visited in grid order, which is the order of args.FloorHeightSetting,
                // so SelectedFloor keeps that order.
                foreach (DataGridViewRow row in floorNameDataGridView.Rows)
                {
                    // The cast to bool relies on SetDataGridView and the click and check-all
                    // handlers always storing a bool in the check cell.
                    if (row.Cells[ColumnCheckIndex] is DataGridViewCheckBoxCell checkBoxCell
                        && (bool)checkBoxCell.Value)
                    {
                        if (row.Tag is FloorHeightSetting.FloorData flData)
                        {
                            // 正常処理
                            ret.SelectedFloor.Add(flData);
                        }
                    }
                }
            }
            else
            {
                // SelectedNode can be null when the tree has no viewports.
                // ViewportTreeView_BeforeSelect cancels selection of any other node, so a selected
                // node is expected to be a viewport.
                var viewportNode = viewportTreeView.SelectedNode;
                if (viewportNode != null)
                {
                    var viewport = viewportNode.Tag as Viewport;
                    if (viewport != null)
                    {
                        ret.SelectedViewportID = viewport.ID;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// DataGridViewの列[CheckBox]にチェック
        /// </summary>
        private void SetDrawingDataGridViewColumnCheck(
            bool @checked)
        {
            foreach (DataGridViewRow row in floorNameDataGridView.Rows)
            {
                if (row.Cells[ColumnCheckIndex] is DataGridViewCheckBoxCell checkBoxCell)
                {
                    checkBoxCell.Value = @checked;
                }

                // Row selection follows the check state, so Check All also selects every row and
                // Uncheck All clears the selection.
                row.Selected = @checked;
            }
            // RefreshEdit makes the grid show the new cell values, including a cell that may be in
            // edit mode.
            floorNameDataGridView.RefreshEdit();
        }
        /// <summary>
        /// フロア名DataGridView設定
        /// </summary>
        private void SetDataGridView()
        {
            // The grid is rebuilt from args on each call, so checks changed before switching to
            // viewport mode and back are replaced by args.SelectedRowsFloorNames.
            floorNameDataGridView.Rows.Clear();
            foreach (FloorHeightSetting.FloorData floorData in args.FloorHeightSetting)
            {
                int rowIndex = floorNameDataGridView.Rows.Add();
                // A row is checked when its name is in SelectedRowsFloorNames; if two floors share
                // a name, both are checked.
                floorNameDataGridView[ColumnCheckIndex, rowIndex].Value
                    = args.SelectedRowsFloorNames.Contains(floorData.Name);
                // Shown as name plus height in brackets, e.g. a floor "2F" with height 3500
                // displays as "2F (3500)".
                floorNameDataGridView[ColumnFloorNameIndex, rowIndex].Value
                    = floorData.Name
                    + " (" + floorData.Height + ")";
                floorNameDataGridView.Rows[rowIndex].Tag = floorData;
            }
            floorNameDataGridView.RefreshEdit();
        }
        /// <summary>
        /// ビューポートTreeView設定
        /// </summary>
        private void SetTreeView()
        {
            viewportTreeView.BeginUpdate();
            viewportTreeView.Nodes.Clear();
            // The image list is recreated on each rebuild, so the layout colour icons added below
            // are built again for each tree.
            viewportTreeView.ImageList = SmallImages.CreateImageList(
                16, 16, "LayoutTabGroup", "Viewport");
            TreeNode tabNode = null;
            foreach (var layout in args.Layouts)
            {
                // レイアウトタブを設定
                if (tabNode == null || tabNode.Text != layout.TabGroupText)
                {
                    tabNode = new TreeNode()
                    {
                        Text = layout.TabGroupText,
                        ImageKey = "LayoutTabGroup",
                        SelectedImageKey = "LayoutTabGroup",
                    };
                    viewportTreeView.Nodes.Add(tabNode);
                }
                // レイアウトを設定
                var imageKey = string.Format("LayoutTab({0})", layout.TabColor);
                if (!viewportTreeView.ImageList.Images.ContainsKey(imageKey))
                {
                    viewportTreeView.ImageList.Images.Add(
                        imageKey, SmallImages.get_LayoutIcon(layout.TabColor));
                }
                var layoutNode = new TreeNode()
                {
                    Text = layout.Name,
                    Tag = layout,
                    ImageKey = imageKey,
                    SelectedImageKey = imageKey,
                };
                tabNode.Nodes.Add(layoutNode);
                // ビューポートを設定
                foreach (var viewport in layout.Viewports)
                {
                    var viewportNode = new TreeNode()
                    {
                        Text = viewport.Name,
                        Tag = viewport,
                        ImageKey = "Viewport",
                        SelectedImageKey = "Viewport",
                    };
                    layoutNode.Nodes.Add(viewportNode);
                    // The first viewport is selected as a default, and any later viewport whose ID
                    // equals SelectedViewportID takes over. E.g. with IDs 3, 7, 9 and a wanted ID
                    // of 7, node 3 is picked first and then replaced by 7. If no ID matches, 3
                    // stays selected.
                    if (viewportTreeView.SelectedNode == null
                        || viewport.ID == args.SelectedViewportID)
                    {
                        viewportTreeView.SelectedNode = viewportNode;
                    }
                }
            }
            viewportTreeView.ExpandAll();
            // The first root node is scrolled into view before the selected node. The selected
            // node's EnsureVisible runs last, so it wins when both can't be shown.
            if (viewportTreeView.Nodes.Count > 0)
            {
                // TreeView上部に表示（見えている場合はスクロールしない）
                viewportTreeView.Nodes[0].EnsureVisible();
            }
            if (viewportTreeView.SelectedNode != null)
            {
                viewportTreeView.SelectedNode.EnsureVisible();
            }
            viewportTreeView.EndUpdate();
            viewportTreeView.Focus();
        }
        /// <summary>
        /// フォーム表示完了イベント
        /// </summary>
        private void BimXdBaseFloorSettingDialog_Shown(object sender, EventArgs e)
        {
            // Setting both radio buttons fires RadioButton_CheckedChanged for each one whose state
            // changes, which builds the matching view. The grid and tree stay empty until then.
            baseFloorRadioButton.Checked = args.IsSelectFloor;
            viewportRadioButton.Checked = !args.IsSelectFloor;
        }
        /// <summary>
        /// ラジオボタンチェックイベント
        /// </summary>
        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Both radio buttons share this handler, so one switch can run it twice, and each run
            // rebuilds the visible view from args.
            if (baseFloorRadioButton.Checked)
            {
                floorNameDataGridView.Visible = true;
                viewportTreeView.Visible = false;
                checkAllButton.Visible = true;
                uncheckAllButton.Visible = true;
                SetDataGridView();
            }
            else
            {
                floorNameDataGridView.Visible = false;
                viewportTreeView.Visible = true;
                checkAllButton.Visible = false;
                uncheckAllButton.Visible = false;
                SetTreeView();
            }
        }
        /// <summary>
        /// フロア名DataGridView選択不可列セルクリックイベント
        /// </summary>
        private void FloorNameDataGridView_NotSelectColumnCellClick(
            object sender, DataGridViewCellMouseEventArgs e)
        {
            // Header clicks (index -1) and non-left buttons are ignored.
            if (e.ColumnIndex >= 0 && e.RowIndex >= 0
                && e.Button == MouseButtons.Left)
            {
                // Clicking a row that is part of the selection sets all selected rows together. If
                // any of them is unchecked, all become checked; otherwise all become unchecked.
                // E.g. three selected rows with two checked all end up checked, and three checked
                // rows all end up unchecked.
                if (this.floorNameDataGridView.Rows[e.RowIndex].Selected)
                {
                    var rows = this.floorNameDataGridView.SelectedRows;
                    bool select = false;
                    foreach (DataGridViewRow row in rows)
                    {
                        if (!select
                            && row.Cells[ColumnCheckIndex] is DataGridViewCheckBoxCell checkBoxCell
                            && (bool)checkBoxCell.Value == false)
                        {
                            select = true;
                            break;
                        }
                    }
                    foreach (DataGridViewRow row in rows)
                    {
                        if (row.Cells[ColumnCheckIndex] is DataGridViewCheckBoxCell checkBoxCell1)
                        {
                            checkBoxCell1.Value = select;
                        }
                    }
                }
                else
                {
                    // Clicking an unselected row only flips that row's own checkbox.
                    if (this.floorNameDataGridView.Rows[e.RowIndex].Cells[
                        ColumnCheckIndex] is DataGridViewCheckBoxCell checkBoxCell)
                    {
                        checkBoxCell.Value = !(bool)checkBoxCell.Value;
                    }
                }
                floorNameDataGridView.RefreshEdit();
            }
        }
        /// <summary>
        /// 全てチェックボタン
        /// </summary>
        private void CheckAllButton_ButtonClick(object sender, EventArgs e)
        {
            SetDrawingDataGridViewColumnCheck(true);
        }
        /// <summary>
        /// 全て非チェックボタン
        /// </summary>
        private void UncheckAllButton_ButtonClick(object sender, EventArgs e)
        {
            SetDrawingDataGridViewColumnCheck(false);
        }
        /// <summary>
        /// ビューポートのみ選択可能
        /// </summary>
        private void ViewportTreeView_BeforeSelect(
            object sender, TreeViewCancelEventArgs e)
        {
            // Cancelling here stops tab group and layout nodes from becoming the selection, so
            // only viewport nodes can be chosen.
            if (e.Node != null
                && !(e.Node.Tag is Viewport))
            {
                e.Cancel = true;
            }
        }
    }
}
