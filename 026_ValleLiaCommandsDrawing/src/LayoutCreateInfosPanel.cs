/*
 * Edits named sets of layout-creation entries inside a settings dialog panel, shows the selected
 * set in a grid, and reads and writes sets to section files together with the layout and frame
 * data they refer to. The grid is the working copy: group header rows carry no Tag, and each item
 * row's Tag holds a LayoutCreateInfo, so row order alone records which group an item belongs to.
 * UpdateLayoutItems writes the grid back into the selected set and SetGridView reloads the grid
 * from it; switching, adding, copying, renaming and exporting sets each call the write-back before
 * the selection moves. The prgSelectedIndexChange flag mutes the combo-box handler while code
 * itself changes the selection. UpdatePanel must run before the button handlers, because they call
 * into the dialog it stores.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ControlPaint = ValleLia.Forms.ControlPaint;
using DatabaseFile = ValleLia.Databases.DatabaseFile;
using DbEntities = ValleLia.Databases.DbEntities;
using DbEntity = ValleLia.Databases.DbEntity;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Drawing
{
    public partial class LayoutCreateInfosPanel : UserControl, ILocalSettingsPanel, ISharingSettingsPanel
    {
        /// <summary>
        /// Deletes the selected row: an item row alone, or a group header whose item rows then move
        /// under the not-set group.
        /// </summary>
        private System.Windows.Forms.Button delButton;
        /// <summary>
        /// Opens the edit dialog for the selected row. A header row gets a rename dialog and an
        /// item row gets the full entry dialog.
        /// </summary>
        private System.Windows.Forms.Button editButton;
        private System.Windows.Forms.Button addButton;
        /// <summary>
        /// Working view of the selected set. Header rows (Tag null) are followed by their item rows
        /// (Tag is a LayoutCreateInfo). Column 0 holds the group or entry name, and columns 1–3
        /// hold the layout name, paper size and frame name.
        /// </summary>
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        /// <summary>
        /// Moves the selected item one row up, or swaps the selected group block with the block
        /// above it.
        /// </summary>
        private FlatButton upButton;
        /// <summary>
        /// Moves the selected item one row down, or swaps the selected group block with the block
        /// below it.
        /// </summary>
        private FlatButton downButton;
        /// <summary>
        /// Lists the set names in the same order as layoutCreateItems.Items, so a combo index
        /// doubles as a set index.
        /// </summary>
        private ComboBoxWithHeadline comboBoxWithHeadline1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Set-level menu shown under the split button's drop-down arrow: copy, rename, sort,
        /// delete, load and save.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip layoutSetContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem loadSetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveSetToolStripMenuItem;
        /// <summary>
        /// Its main part adds a new empty set; its arrow opens layoutSetContextMenuStrip.
        /// </summary>
        private SplitFlatButton addSetButton;
        private System.Windows.Forms.ToolStripMenuItem copySetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editSetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteSetToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem sortSetToolStripMenuItem;
        private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn layoutColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn sizeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn frameColumn;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Every set known to the panel, plus the selected-set index that SelectedLayoutSetIndex
        /// reads and writes.
        /// </summary>
        private LayoutCreateItems layoutCreateItems;
        /// <summary>
        /// Layout catalog used to resolve entry layout names into display names and sizes.
        /// UpdatePanel replaces it with the dialog's catalog, and importing adds new layouts to it.
        /// </summary>
        private LayoutInfos layoutInfos;
        /// <summary>
        /// Frame catalog used to resolve frame names. Like layoutInfos, it is replaced by
        /// UpdatePanel and extended by importing.
        /// </summary>
        private FrameInfos frameInfos;
        /// <summary>
        /// Set to true while code changes comboBoxWithHeadline1 itself. The SelectedIndexChanged
        /// handler then returns at once instead of saving the grid and reloading it.
        /// </summary>
        private bool prgSelectedIndexChange;
        /// <summary>
        /// Owning settings dialog, stored by UpdatePanel. The handlers ask it for edit permission
        /// and for refreshed shared pages, so UpdatePanel has to have run first.
        /// </summary>
        private ILocalSettingsDialog parentDialog;

        /// <summary>
        /// Creates empty collections so the grid methods have something to work on before
        /// ImportSettings and UpdatePanel supply real data.
        /// </summary>
        public LayoutCreateInfosPanel()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.Text = "レイアウトの設定";
            layoutCreateItems = new LayoutCreateItems();
            layoutInfos = new LayoutInfos();
            frameInfos = new FrameInfos();
            // Keeps header text on one line instead of letting long captions wrap.
            dataGridView.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
        }

        /// <summary>
        /// Frees the designer component container, which owns the context menu, when the control is
        /// disposed explicitly.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the child controls, applies localized resources and wires every event handler
        /// used below. The grid allows drag-and-drop row moves and single full-row selection, and
        /// users cannot add rows themselves.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(LayoutCreateInfosPanel));
            this.delButton = new System.Windows.Forms.Button();
            this.editButton = new System.Windows.Forms.Button();
            this.addButton = new System.Windows.Forms.Button();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.layoutColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sizeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.frameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.downButton = new FlatButton();
            this.upButton = new FlatButton();
            this.comboBoxWithHeadline1 = new ComboBoxWithHeadline();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.addSetButton = new SplitFlatButton();
            this.layoutSetContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copySetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sortSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.loadSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)this.dataGridView).BeginInit();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.layoutSetContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            //
            // delButton
            //
            resources.ApplyResources(this.delButton, "delButton");
            this.delButton.Name = "delButton";
            this.delButton.UseVisualStyleBackColor = true;
            this.delButton.Click += new System.EventHandler(this.DelButton_Click);
            //
            // editButton
            //
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.Name = "editButton";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new System.EventHandler(this.EditButton_Click);
            //
            // addButton
            //
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.AddButton_Click);
            //
            // dataGridView
            //
            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[]
            {
                this.nameColumn,
                this.layoutColumn,
                this.sizeColumn,
                this.frameColumn
            });
            this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = null;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowsDownButton = null;
            this.dataGridView.RowsUpButton = null;
            this.dataGridView.RowTemplate.Height = 21;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.RowsMoveInsert += new DataGridViewRowsMoveInsertEventHandler(this.dataGridView_RowsMoveInsert);
            this.dataGridView.RowsMove += new DataGridViewRowsMoveEventHandler(this.dataGridView_RowsMove);
            this.dataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellDoubleClick);
            this.dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.DataGridView_CellPainting);
            this.dataGridView.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
            //
            // nameColumn
            //
            this.nameColumn.FillWeight = 50.76142F;
            resources.ApplyResources(this.nameColumn, "nameColumn");
            this.nameColumn.Name = "nameColumn";
            this.nameColumn.ReadOnly = true;
            this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // layoutColumn
            //
            resources.ApplyResources(this.layoutColumn, "layoutColumn");
            this.layoutColumn.Name = "layoutColumn";
            this.layoutColumn.ReadOnly = true;
            this.layoutColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // sizeColumn
            //
            resources.ApplyResources(this.sizeColumn, "sizeColumn");
            this.sizeColumn.Name = "sizeColumn";
            this.sizeColumn.ReadOnly = true;
            this.sizeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // frameColumn
            //
            this.frameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.frameColumn, "frameColumn");
            this.frameColumn.Name = "frameColumn";
            this.frameColumn.ReadOnly = true;
            this.frameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            //
            // downButton
            //
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.ButtonImageKey = "ArrowDown";
            this.downButton.FlatStyle = false;
            this.downButton.Name = "downButton";
            this.downButton.ShowImage = true;
            this.downButton.ShowText = false;
            this.downButton.Click += new System.EventHandler(this.DownButton_Click);
            //
            // upButton
            //
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            this.upButton.ShowText = false;
            this.upButton.Click += new System.EventHandler(this.UpButton_Click);
            //
            // comboBoxWithHeadline1
            //
            resources.ApplyResources(this.comboBoxWithHeadline1, "comboBoxWithHeadline1");
            this.comboBoxWithHeadline1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWithHeadline1.Name = "comboBoxWithHeadline1";
            this.comboBoxWithHeadline1.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadline1_SelectedIndexChanged);
            //
            // groupBox1
            //
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.addButton);
            this.groupBox1.Controls.Add(this.dataGridView);
            this.groupBox1.Controls.Add(this.editButton);
            this.groupBox1.Controls.Add(this.downButton);
            this.groupBox1.Controls.Add(this.delButton);
            this.groupBox1.Controls.Add(this.upButton);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            //
            // panel1
            //
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.addSetButton);
            this.panel1.Controls.Add(this.comboBoxWithHeadline1);
            this.panel1.Name = "panel1";
            //
            // addSetButton
            //
            resources.ApplyResources(this.addSetButton, "addSetButton");
            this.addSetButton.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.addSetButton.FlatStyle = false;
            this.addSetButton.HelpTopic = null;
            this.addSetButton.Name = "addSetButton";
            this.addSetButton.TextHorizontalAlignment = SplitFlatButton.TextAlignment.Center;
            this.addSetButton.DropDownButtonClick += new System.EventHandler(this.AddSetButton_DropDownButtonClick);
            this.addSetButton.ButtonClick += new System.EventHandler(this.AddSetButton_ButtonClick);
            //
            // layoutSetContextMenuStrip
            //
            this.layoutSetContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
            {
                this.copySetToolStripMenuItem,
                this.editSetToolStripMenuItem,
                this.sortSetToolStripMenuItem,
                this.deleteSetToolStripMenuItem,
                this.toolStripMenuItem1,
                this.loadSetToolStripMenuItem,
                this.saveSetToolStripMenuItem
            });
            this.layoutSetContextMenuStrip.Name = "contextMenuStripSetting";
            resources.ApplyResources(this.layoutSetContextMenuStrip, "layoutSetContextMenuStrip");
            //
            // copySetToolStripMenuItem
            //
            this.copySetToolStripMenuItem.Name = "copySetToolStripMenuItem";
            resources.ApplyResources(this.copySetToolStripMenuItem, "copySetToolStripMenuItem");
            this.copySetToolStripMenuItem.Click += new System.EventHandler(this.CopySetToolStripMenuItem_Click);
            //
            // editSetToolStripMenuItem
            //
            this.editSetToolStripMenuItem.Name = "editSetToolStripMenuItem";
            resources.ApplyResources(this.editSetToolStripMenuItem, "editSetToolStripMenuItem");
            this.editSetToolStripMenuItem.Click += new System.EventHandler(this.EditSetToolStripMenuItem_Click);
            //
            // sortSetToolStripMenuItem
            //
            this.sortSetToolStripMenuItem.Name = "sortSetToolStripMenuItem";
            resources.ApplyResources(this.sortSetToolStripMenuItem, "sortSetToolStripMenuItem");
            this.sortSetToolStripMenuItem.Click += new System.EventHandler(this.sortSetToolStripMenuItem_Click);
            //
            // deleteSetToolStripMenuItem
            //
            this.deleteSetToolStripMenuItem.Name = "deleteSetToolStripMenuItem";
            resources.ApplyResources(this.deleteSetToolStripMenuItem, "deleteSetToolStripMenuItem");
            this.deleteSetToolStripMenuItem.Click += new System.EventHandler(this.DeleteSetToolStripMenuItem_Click);
            //
            // toolStripMenuItem1
            //
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            //
            // loadSetToolStripMenuItem
            //
            this.loadSetToolStripMenuItem.Name = "loadSetToolStripMenuItem";
            resources.ApplyResources(this.loadSetToolStripMenuItem, "loadSetToolStripMenuItem");
            this.loadSetToolStripMenuItem.Click += new System.EventHandler(this.LoadSetToolStripMenuItem_Click);
            //
            // saveSetToolStripMenuItem
            //
            this.saveSetToolStripMenuItem.Name = "saveSetToolStripMenuItem";
            resources.ApplyResources(this.saveSetToolStripMenuItem, "saveSetToolStripMenuItem");
            this.saveSetToolStripMenuItem.Click += new System.EventHandler(this.SaveSetToolStripMenuItem_Click);
            //
            // LayoutCreateInfosPanel
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.groupBox1);
            this.Name = "LayoutCreateInfosPanel";
            ((System.ComponentModel.ISupportInitialize)this.dataGridView).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.layoutSetContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        //
        // 外部インターフェース
        //
        public int SelectedLayoutSetIndex
        {
            // Delegates to the stored collection, so the chosen set travels with the data when it
            // is copied in or out.
            get => layoutCreateItems.SelectedIndex;
            set => layoutCreateItems.SelectedIndex = value;
        }

        /// <summary>
        /// ローカル設定データを図面にロード時に設定する（ローカル設定データ⇒ローカル設定パネル）
        /// </summary>
        /// <param name="data">ローカル設定データ</param>
        public virtual void ImportSettings(LocalSettingsData data)
        {
            // Raise the flag first: setting the combo index below would otherwise fire the
            // handler, which writes the old grid into the freshly copied set.
            prgSelectedIndexChange = true;

            // Copies the incoming sets into the panel's own collection, so later grid edits change
            // the panel's collection rather than the data object passed in.
            this.layoutCreateItems.Copy(data.LayoutCreateItems);

            comboBoxWithHeadline1.Items.Clear();
            for (var i = 0; i < layoutCreateItems.Items.Count; i++)
            {
                var name = layoutCreateItems.Items[i].Name;
                comboBoxWithHeadline1.Items.Add(name);
            }

            // Relies on the copied SelectedIndex being a valid index into the names just added.
            comboBoxWithHeadline1.SelectedIndex = SelectedLayoutSetIndex;

            SetGridView();

            prgSelectedIndexChange = false;
        }

        /// <summary>
        /// ローカル設定パネルの内容からローカル設定データを図面を保存する直前に設定する（ローカル設定パネル⇒ローカル設定データ）
        /// </summary>
        /// <param name="data">ローカル設定データ</param>
        /// <param name="status">設定にどの変更があったか（どの設定が変更されたか）</param>
        public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
        {
            // Writes the grid into the selected set first, so edits not yet saved are included in
            // the copy handed back.
            UpdateLayoutItems();
            data.LayoutCreateItems.Copy(layoutCreateItems);
            // Tells the caller that the layout-creation sets were exported.
            status.ExportLayoutCreateItems = true;
        }

        /// <summary>
        /// ローカル設定ダイアログを表示した時に、パネルを初期化する
        /// </summary>
        /// <param name="dialog">ローカル設定ダイアログ</param>
        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
            this.parentDialog = dialog;
            // Refreshes both catalogs from the dialog. Layouts or frames changed on other pages
            // then show up in the grid.
            layoutInfos = dialog.GetLayoutInfos();
            frameInfos = parentDialog.GetFrameInfos();

            // Redraws each item row against the new catalogs. Header rows (Tag null) are skipped
            // because they hold only a group name.
            for (var i = 0; i < dataGridView.Rows.Count; i++)
            {
                if (dataGridView.Rows[i].Tag != null)
                {
                    ResetItem(i, dataGridView.Rows[i].Tag as LayoutCreateInfo);
                }
            }
        }

        /// <summary>
        /// パネル間のメッセージを処理する
        /// </summary>
        /// <param name="args"></param>
        public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
        }

        /// <summary>
        /// Inserts a row for the entry at the end of its group, creating the group header if
        /// needed, and returns the new row index. An empty TabGroup is filed under the fixed
        /// not-set group name.
        /// </summary>
        private int AddItem(LayoutCreateInfo info)
        {
            var values = new object[4];

            var name = info.TabGroup;
            if (string.IsNullOrEmpty(name))
            {
                name = "未設定";
            }

            var index = GetItemInsertIndex(name);
            // Placeholder cell values; ResetItem fills in the real text right after the row is
            // inserted.
            values[0] = "";
            values[1] = "";
            values[2] = "";
            values[3] = "";

            dataGridView.Rows.Insert(index, values);
            ResetItem(index, info);
            return index;
        }

        /// <summary>
        /// Sets the row's Tag to the entry and fills its four cells. If the layout name is not in
        /// the catalog, the row shows the fixed empty-layout label with the entry's own Size. A
        /// frame missing from the catalog shows as blank.
        /// </summary>
        private void ResetItem(int index, LayoutCreateInfo info)
        {
            var layoutInfo = layoutInfos.FindByName(info.LayoutName);
            var frameInfo = frameInfos.FindByName(info.FrameName);

            string frameName;
            string name;
            string paperSize;
            var setName = info.Name;
            if (layoutInfo != null)
            {
                name = layoutInfo.Name;
                paperSize = ValleLia.Drawing.Layout.SizeToPaperFullName(layoutInfo.Size);
            }
            else
            {
                name = "空のレイアウト";
                paperSize = ValleLia.Drawing.Layout.SizeToPaperFullName(info.Size);
            }

            //フレーム名（取得）
            if (frameInfo != null)
            {
                frameName = frameInfo.Name;
            }
            else
            {
                frameName = "";
            }

            dataGridView.Rows[index].Tag = info;

            dataGridView.Rows[index].Cells[0].Value = setName;
            dataGridView.Rows[index].Cells[1].Value = name;
            dataGridView.Rows[index].Cells[2].Value = paperSize;
            dataGridView.Rows[index].Cells[3].Value = frameName;
        }

        /// <summary>
        /// Appends a header row at the very end of the grid. The header's Tag is left null, which
        /// is what marks it as a header everywhere else in the panel.
        /// </summary>
        private void AddGroup(string group)
        {
            if (string.IsNullOrEmpty(group))
            {
                group = "未設定";
            }

            var values = new object[4];

            values[0] = group;
            values[1] = "";
            values[2] = "";
            values[3] = "";

            dataGridView.Rows.Add(values);
        }

        /// <summary>
        /// Returns the row index just after the last item of the named group, which is the index of
        /// the next header or the row count. If no header matches, the group is appended first.
        /// Example with rows G1, a, G2, b: "G1" gives 2, "G2" gives 4, and "X" appends a header at
        /// 4 and returns 5.
        /// </summary>
        private int GetItemInsertIndex(string group)
        {
            var groupRowIndex = -1;
            var groupMatch = false;
            for (var n = 0; n < dataGridView.Rows.Count; n++)
            {
                var info = dataGridView.Rows[n].Tag as LayoutCreateInfo;

                if (info == null)
                {
                    // A header found after the matching one ends the group, so new items go
                    // directly above that header.
                    if (groupMatch)
                    {
                        //マッチしたグループの一つ先が見つかったら、その位置に挿入する
                        groupRowIndex = n;
                        break;
                    }

                    // Header rows are compared by their displayed text in column 0.
                    if (dataGridView.Rows[n].Cells[0].Value.ToString() == group)
                    {
                        groupMatch = true;
                    }
                }
            }

            if (!groupMatch)
            {
                AddGroup(group);
            }

            // No later header was found, so the group runs to the end of the grid; the count is
            // read after any AddGroup call so it covers the new header.
            if (groupRowIndex < 0)
            {
                groupRowIndex = dataGridView.Rows.Count;
            }

            return groupRowIndex;
        }

        /// <summary>
        /// With no selection all four buttons are disabled. Otherwise all four are enabled, for
        /// header rows and item rows alike.
        /// </summary>
        private void UpdateButtonState()
        {
            if (dataGridView.SelectedRows.Count <= 0 || dataGridView.SelectedRows[0].Index < 0)
            {
                editButton.Enabled = false;
                delButton.Enabled = false;
                upButton.Enabled = false;
                downButton.Enabled = false;
                return;
            }

            var index = dataGridView.SelectedRows[0].Index;
            if (dataGridView.Rows[index].Tag == null)
            {
                editButton.Enabled = true;
                delButton.Enabled = true;
                upButton.Enabled = true;
                downButton.Enabled = true;
            }
            else
            {
                //ignore: info
                var _ = (LayoutCreateInfo)dataGridView.Rows[index].Tag;
                editButton.Enabled = true;
                delButton.Enabled = true;
                upButton.Enabled = true;
                downButton.Enabled = true;
            }
        }

        /// <summary>
        /// Rebuilds the selected set's entry list from the grid in row order. Each entry is cloned
        /// and given the name of the nearest header above it as its TabGroup. An item row above
        /// every header would get a null group.
        /// </summary>
        private void UpdateLayoutItems()
        {
            layoutCreateItems.Items[SelectedLayoutSetIndex].LayoutCreateInfos.Infos.Clear();

            var group = (string)null;
            for (var i = 0; i < dataGridView.Rows.Count; i++)
            {
                if (dataGridView.Rows[i].Tag == null)
                {
                    group = dataGridView.Rows[i].Cells[0].Value.ToString();
                }
                else
                {
                    var info = (LayoutCreateInfo)dataGridView.Rows[i].Tag;
                    // Cloning keeps the stored set separate from the objects held in row Tags,
                    // which edits on screen keep changing.
                    info = info.Clone();
                    info.TabGroup = group;
                    layoutCreateItems.Items[SelectedLayoutSetIndex].LayoutCreateInfos.Infos.Add(info);
                }
            }
        }

        /// <summary>
        /// Clears the grid and adds a clone of each stored entry. Header rows appear in the order
        /// their groups are first met, and entries of one group end up together even if they are
        /// not next to each other in the list.
        /// </summary>
        private void SetGridView()
        {
            dataGridView.Rows.Clear();
            foreach (var info in layoutCreateItems.Items[SelectedLayoutSetIndex].LayoutCreateInfos.Infos)
            {
                AddItem(info.Clone());
            }
        }

        /// <summary>
        /// Collects every set name, used to reject duplicates when naming a set.
        /// </summary>
        private StringCollection GetExistSettingNames()
        {
            var collection = new StringCollection();
            foreach (var item in layoutCreateItems.Items)
            {
                collection.Add(item.Name);
            }

            return collection;
        }

        /// <summary>
        /// Copies layouts from a loaded set file into the data folder when the imported sets
        /// reference them and the drawing does not have them. Returns how many were added, or -1 if
        /// a write fails. Layouts written before a failure stay on disk and in layoutInfos. Added
        /// names are appended to message, separated by the Japanese comma.
        /// </summary>
        private int ImportLayoutSetFileLayouts(
            LayoutCreateItems importLayoutCreateItems,
            LayoutInfos fileLayoutInfos,
            Dictionary<string, DatabaseFile> fileLayoutDatas,
            ref string message)
        {
            //----- 選択されたファイルと図面でレイアウト名が同名のものを取得する

            //--- ファイルの中のレイアウト設定から、図面に存在しないレイアウト名の情報を取得する

            var newLayoutInfos = new LayoutInfos();

            //ファイルの中のレイアウト設定から使われている
            foreach (var item in importLayoutCreateItems.Items)
            {
                foreach (var info in item.LayoutCreateInfos.Infos)
                {
                    // Entries without a layout name need no layout data.
                    if (string.IsNullOrEmpty(info.LayoutName))
                    {
                        continue;
                    }

                    //図面に存在しないレイアウト名か
                    if (layoutInfos.ContainsName(info.LayoutName) ||
                        newLayoutInfos.ContainsName(info.LayoutName))
                    {
                        continue;
                    }

                    var fileLayoutInfo = fileLayoutInfos.FindByName(info.LayoutName);
                    if (fileLayoutInfo == null)
                    {
                        continue;
                    }

                    // A separator is added only before the second and later names, giving "A、B"
                    // rather than a leading comma.
                    if (newLayoutInfos.Count > 0)
                    {
                        message += "、";
                    }

                    newLayoutInfos.Add(fileLayoutInfo);
                    message += fileLayoutInfo.Name;
                }
            }

            // For each new layout, the file's database entities are split into viewports, layers
            // and everything else, matching the four-part layout file written below.
            foreach (var layoutInfo in newLayoutInfos)
            {
                var viewportEntities = new DbEntities();
                var layerEntities = new DbEntities();
                var otherEntities = new DbEntities();

                // Must run before FileName is overwritten further down, because the dictionary is
                // keyed by the layout's file name in the loaded set file.
                foreach (var entity in fileLayoutDatas[layoutInfo.FileName].Entities.Values)
                {
                    if (entity is ValleLia.Entities.Drawing.Viewport)
                    {
                        viewportEntities.Add(entity);
                    }
                    else if (entity is ValleLia.Entities.Drawing.Layer)
                    {
                        layerEntities.Add(entity);
                    }
                    else
                    {
                        otherEntities.Add(entity);
                    }
                }

                var path = string.Empty;
                var count = 0;
                // Finds the first free numbered file name. For example, if layout1.dat and
                // layout2.dat exist, count stops at 3. The folder is the shared document folder in
                // sharing mode and the local data folder otherwise.
                do
                {
                    count++;
                    if (Application.SharingSettings.SharingModeDocument)
                    {
                        path = Application.SharingSettings.FullPathDocument + "Layouts\\layout" + count + ".dat";
                    }
                    else
                    {
                        path = Directories.LocalDataFiles + "Layouts\\layout" + count + ".dat";
                    }
                } while (File.Exists(path));

                // The info now points at the new file and joins the drawing's catalog, so later
                // entries and the grid resolve it by name.
                layoutInfo.FileName = path;
                layoutInfos.Add(layoutInfo);

                try
                {
                    var formatter = new BinaryFormatter();
                    var stream = new FileStream(
                        layoutInfo.FileName,
                        FileMode.Create,
                        FileAccess.Write);
                    // Writes the info, then the viewports, the layers and the other entities, in
                    // that order.
                    formatter.Serialize(stream, layoutInfo);
                    formatter.Serialize(stream, viewportEntities);
                    formatter.Serialize(stream, layerEntities);
                    formatter.Serialize(stream, otherEntities);
                    stream.Close();
                }
                catch (Exception)
                {
                    return -1;
                }
            }

            return newLayoutInfos.Count;
        }

        /// <summary>
        /// Does for frames what ImportLayoutSetFileLayouts does for layouts. Only entries with
        /// Frame set and a frame name count. Returns the number added, or -1 on a write failure,
        /// and appends the added names to message.
        /// </summary>
        private int ImportLayoutSetFileFrames(
            LayoutCreateItems importLayoutCreateItems,
            FrameInfos fileFrameInfos,
            Dictionary<string, DatabaseFile> fileFrameDatas,
            ref string message)
        {
            //----- 選択されたファイルと図面でフレーム名が同名のものを取得する

            //--- ファイルの中のレイアウト設定から、図面に存在しないフレーム名の情報を取得する

            var infos = new FrameInfos();

            //ファイルの中のレイアウト設定から使われている
            foreach (var item in importLayoutCreateItems.Items)
            {
                foreach (var info in item.LayoutCreateInfos.Infos)
                {
                    if (!info.Frame ||
                        string.IsNullOrEmpty(info.FrameName))
                    {
                        continue;
                    }

                    //図面に存在しないフレーム名か
                    if (frameInfos.ContainsName(info.FrameName) || infos.ContainsName(info.FrameName))
                    {
                        continue;
                    }

                    var fileFrameInfo = fileFrameInfos.FindByName(info.FrameName);
                    if (fileFrameInfo == null)
                    {
                        continue;
                    }

                    if (infos.Count > 0)
                    {
                        message += "、";
                    }

                    infos.Add(fileFrameInfo);
                    message += fileFrameInfo.Name;
                }
            }

            foreach (var frameInfo in infos)
            {
                // Read before FileName is reassigned below, since the dictionary is keyed by the
                // frame's file name in the set file.
                var database = fileFrameDatas[frameInfo.FileName];

                var path = string.Empty;
                var count = 0;
                // Same free-name search as for layouts, using frameN.dat in the Frames folder.
                do
                {
                    count++;
                    if (Application.SharingSettings.SharingModeDocument)
                    {
                        path = Application.SharingSettings.FullPathDocument + "Frames\\frame" + count + ".dat";
                    }
                    else
                    {
                        path = Directories.LocalDataFiles + "Frames\\frame" + count + ".dat";
                    }
                } while (File.Exists(path));

                frameInfo.FileName = path;
                frameInfos.Add(frameInfo);

                try
                {
                    var stream = new FileStream(
                        frameInfo.FileName,
                        FileMode.Create,
                        FileAccess.Write);
                    // The frame info is written first, followed by its database content in the
                    // same stream.
                    frameInfo.Save(stream);
                    database.Write(stream, false, null, false);
                    stream.Close();
                }
                catch (Exception)
                {
                    return -1;
                }
            }

            return infos.Count;
        }

        /// <summary>
        /// Writes the chosen sets together with just the layouts and frames they use, read from the
        /// current sharing or local folder. Write errors are passed on to the caller, and a partial
        /// file can be left.
        /// </summary>
        private void ExportLayoutSetFile(SectionFileWriter writer, LayoutCreateItems exportLayoutCreateItems)
        {
            // Writes the grid into the selected set, so the sets being exported, which can be the
            // same objects, include edits on screen.
            UpdateLayoutItems();

            //----- レイアウトセットファイルの保存

            //--- 図面の中からレイアウト設定で使用されているもの(レイアウト設定で使われてるレイアウトレイフレーム)の情報を得る

            //レイアウト&フレームの情報取得
            string layoutFolder;
            // The catalogs are read again from the folder on disk rather than taken from the
            // in-memory layoutInfos and frameInfos.
            string frameFolder;
            if (Application.SharingSettings.SharingModeDocument)
            {
                layoutFolder = Application.SharingSettings.FullPathDocument + "Layouts";
                frameFolder = Application.SharingSettings.FullPathDocument + "Frames";
            }
            else
            {
                layoutFolder = Directories.LocalDataFiles + "Layouts";
                frameFolder = Directories.LocalDataFiles + "Frames";
            }

            var allLayoutInfos = new LayoutInfos();
            allLayoutInfos.Load(layoutFolder);
            var allFrameInfos = new FrameInfos();
            allFrameInfos.Load(frameFolder);

            //図面の中からレイアウト設定で使用されているもの(レイアウト設定で使われてるレイアウトレイフレーム)の情報を得る
            var usedLayoutInfos = new LayoutInfos();
            var usedFrameInfos = new FrameInfos();
            // Gathers each distinct layout and frame referenced by the exported sets. Names
            // missing from the folder catalogs are left out silently.
            foreach (var item in exportLayoutCreateItems.Items)
            {
                foreach (var info in item.LayoutCreateInfos.Infos)
                {
                    if (!string.IsNullOrEmpty(info.LayoutName) && !usedLayoutInfos.ContainsName(info.LayoutName))
                    {
                        var layoutInfo = allLayoutInfos.FindByName(info.LayoutName);
                        if (layoutInfo != null)
                        {
                            usedLayoutInfos.Add(layoutInfo);
                        }
                    }

                    if (!info.Frame ||
                        string.IsNullOrEmpty(info.FrameName) ||
                        usedFrameInfos.ContainsName(info.FrameName))
                    {
                        continue;
                    }

                    var frameInfo = allFrameInfos.FindByName(info.FrameName);
                    if (frameInfo != null)
                    {
                        usedFrameInfos.Add(frameInfo);
                    }
                }
            }

            //--- 図面の中からレイアウト設定で使用されているもの(レイアウト設定で使われてるレイアウトレイフレーム)の情報を得る

            //ファイル書き込み
            try
            {
                //----- レイアウト設定ファイルを保存する

                writer.BeginSection("LayoutCreateInfos");
                // The sets section comes first, followed by the used layouts and then the used
                // frames.
                exportLayoutCreateItems.Write(writer.Stream);
                writer.EndSection();

                //----- レイアウト設定で使われているレイアウトを保存する
                ExportLayoutSetFileLayouts(writer, usedLayoutInfos);
                //----- レイアウト設定で使われているレイアウトを保存する

                //----- レイアウト設定で使われているフレームを保存する
                ExportLayoutSetFileFrames(writer, usedFrameInfos);
                //----- レイアウト設定で使われているフレームを保存する
            }
            catch (Exception)
            {
                throw;
            }
            //----- レイアウトセットファイルの保存
        }

        #region ウインドウイベント

        /// <summary>
        /// Adds a new entry through LayoutCreateInfoDialog. It passes the existing group, entry,
        /// layout and viewport names so the dialog can check for clashes, and proposes the group of
        /// the selected row.
        /// </summary>
        private void AddButton_Click(object sender, EventArgs e)
        {
            if (!parentDialog.EnterEditMode())
            {
                return;
            }

            var groupNames = new StringCollection();
            var groupName = (string)null;
            var selectedGroup = (string)null;
            var infoNames = new StringCollection();
            var layoutNames = new StringCollection();
            var viewportNames = new StringCollection();
            for (var i = 0; i < dataGridView.Rows.Count; i++)
            {
                var otherInfo = dataGridView.Rows[i].Tag as LayoutCreateInfo;
                if (otherInfo == null)
                {
                    // Headers update groupName before the Selected check below, so selecting a
                    // header proposes that header's own group.
                    groupName = dataGridView.Rows[i].Cells[0].Value.ToString();
                    groupNames.Add(groupName);
                }
                else
                {
                    infoNames.Add(otherInfo.Name);
                    if (!string.IsNullOrEmpty(otherInfo.LayoutName))
                    {
                        layoutNames.Add(otherInfo.LayoutName);
                    }
                    else if (otherInfo.Viewport)
                    {
                        viewportNames.Add(otherInfo.ViewportName);
                    }
                }

                if (dataGridView.Rows[i].Selected)
                {
                    selectedGroup = groupName;
                }
            }

            var dlg = new LayoutCreateInfoDialog();
            dlg.Initialize(
                layoutInfos, frameInfos, groupNames, selectedGroup, infoNames,
                layoutNames, viewportNames, null);
            if (ValleLia.Application.ModalDialog.Show(dlg) == DialogResult.OK)
            {
                var newInfo = new LayoutCreateInfo();
                dlg.GetLayoutCreateInfo(newInfo);

                var index = AddItem(newInfo);
                // Selects the new row; the selection change then updates the button states.
                dataGridView.Rows[index].Selected = true;
            }
        }

        /// <summary>
        /// Edits the selected row. Header rows get a rename dialog and item rows the full entry
        /// dialog, and a double-click also comes here.
        /// </summary>
        private void EditButton_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedRows.Count <= 0)
            {
                return;
            }

            var index = dataGridView.SelectedRows[0].Index;
            if (index < 0)
            {
                return;
            }

            if (!parentDialog.EnterEditMode())
            {
                return;
            }

            if (dataGridView.Rows[index].Tag == null)
            {
                var tabGroup = dataGridView.Rows[index].Cells[0].Value.ToString();

                // Collects every other header name, so the rename dialog can reject a name already
                // in use.
                var names = new List<string>();
                for (var i = 0; i < dataGridView.Rows.Count; i++)
                {
                    if (dataGridView.Rows[i].Tag == null)
                    {
                        var name = dataGridView.Rows[i].Cells[0].Value.ToString();
                        if (tabGroup != name)
                        {
                            names.Add(name);
                        }
                    }
                }

                var dlg = new LayoutTabSettingGroupAddDialog();
                dlg.InitializeControls(false);
                dlg.Text = "グループの編集";
                dlg.UsedNames = names;
                dlg.GroupName = tabGroup;
                // Only the header text changes. Items take their group from the header above them,
                // so UpdateLayoutItems picks up the new name.
                if (ValleLia.Application.ModalDialog.Show(dlg, this) == DialogResult.OK)
                {
                    dataGridView.Rows[index].Cells[0].Value = dlg.GroupName;
                    dataGridView.InvalidateRow(index);
                }
            }
            else
            {
                var info = (LayoutCreateInfo)dataGridView.Rows[index].Tag;

                var groupNames = new StringCollection();
                var groupName = (string)null;
                var infoNames = new StringCollection();
                var layoutNames = new StringCollection();
                var viewportNames = new StringCollection();
                // Collects clash names, leaving out the entry being edited (matched by Name) so it
                // can keep its own names.
                for (var i = 0; i < dataGridView.Rows.Count; i++)
                {
                    var otherInfo = dataGridView.Rows[i].Tag as LayoutCreateInfo;
                    if (otherInfo == null)
                    {
                        groupName = dataGridView.Rows[i].Cells[0].Value.ToString();
                        groupNames.Add(groupName);
                    }
                    else
                    {
                        if (info.Name != otherInfo.Name)
                        {
                            infoNames.Add(otherInfo.Name);
                            if (!string.IsNullOrEmpty(otherInfo.LayoutName))
                            {
                                layoutNames.Add(otherInfo.LayoutName);
                            }
                            else if (otherInfo.Viewport)
                            {
                                viewportNames.Add(otherInfo.ViewportName);
                            }
                        }

                        // Stamps every row's entry with the header above it. This makes
                        // info.TabGroup current before the comparison after the dialog.
                        otherInfo.TabGroup = groupName;
                    }
                }

                var dlg = new LayoutCreateInfoDialog();
                dlg.Initialize(
                    layoutInfos, frameInfos, groupNames, "",
                    infoNames, layoutNames, viewportNames, info);
                if (ValleLia.Application.ModalDialog.Show(dlg) == DialogResult.OK)
                {
                    var createInfo = new LayoutCreateInfo();
                    dlg.GetLayoutCreateInfo(createInfo);
                    // If the group is unchanged, the row is refreshed where it is. Otherwise it is
                    // removed and re-added at the end of its new group, which may create that
                    // group's header.
                    if (createInfo.TabGroup == info.TabGroup)
                    {
                        ResetItem(index, createInfo);
                        dataGridView.InvalidateRow(index);
                    }
                    else
                    {
                        dataGridView.Rows.RemoveAt(index);
                        var newIndex = AddItem(createInfo);
                        dataGridView.Rows[newIndex].Selected = true;
                        dataGridView.InvalidateRow(newIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the selected row. A header with items below it needs confirmation, and those
        /// items are moved under the not-set group. The not-set group itself cannot be deleted
        /// while it has items.
        /// </summary>
        private void DelButton_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedRows.Count <= 0)
            {
                return;
            }

            var index = dataGridView.SelectedRows[0].Index;
            if (index < 0)
            {
                return;
            }

            if (!parentDialog.EnterEditMode())
            {
                return;
            }

            if (dataGridView.Rows[index].Tag == null)
            {
                // Checks only whether the next row is an item, which tells whether the group has
                // any items.
                if (index < dataGridView.Rows.Count - 1 && dataGridView.Rows[index + 1].Tag != null)
                {
                    const string tabGroupNameNotSet = "未設定";
                    if (dataGridView.Rows[index].Cells[0].Value.ToString() == tabGroupNameNotSet)
                    {
                        ValleLia.Application.MessageBox.ShowWarning(
                            "未設定のグループは、レイアウトが存在すると削除できません。レイアウトを別のグループに移動してから削除してください。",
                            "グループの削除");
                        return;
                    }

                    if (ValleLia.Application.MessageBox.Show(
                            "指定されたグループに属しているレイアウトは未設定のグループになります。", "グループの削除",
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) != DialogResult.OK)
                    {
                        return;
                    }
                }

                var list = new List<DataGridViewRow>();
                // After the header is removed, its items slide up to the same index, so the loop
                // keeps taking the row at index until it reaches a header or the end.
                dataGridView.Rows.RemoveAt(index);
                if (index < dataGridView.Rows.Count)
                {
                    while (dataGridView.Rows[index].Tag != null)
                    {
                        list.Add(dataGridView.Rows[index]);
                        dataGridView.Rows.RemoveAt(index);
                        if (index >= dataGridView.Rows.Count)
                        {
                            break;
                        }
                    }
                }

                if (list.Count > 0)
                {
                    // Looks up (or appends) the not-set group after the removals. Example: G1, a,
                    // G2, b with G1 deleted leaves G2, b; a is held aside, a not-set header is
                    // appended and a is inserted at index 3.
                    var itemInsertIndex = GetItemInsertIndex("未設定");

                    for (var i = 0; i < list.Count; i++)
                    {
                        dataGridView.Rows.Insert(i + itemInsertIndex, list[i]);
                        // Visible is set again on each row after it is re-inserted.
                        list[i].Visible = true;
                    }
                }
            }
            else
            {
                dataGridView.Rows.RemoveAt(index);
            }
        }

        /// <summary>
        /// Moves up one step. An item row swaps with the row above it, which may be a header,
        /// moving the item into the previous group. A header swaps its whole block with the block
        /// above it.
        /// </summary>
        private void UpButton_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedRows.Count <= 0)
            {
                return;
            }

            var index = dataGridView.SelectedRows[0].Index;
            // Row 0 is the first header and cannot move further up.
            if (index <= 0)
            {
                return;
            }

            if (!parentDialog.EnterEditMode())
            {
                return;
            }

            if (dataGridView.Rows[index].Tag == null)
            {
                var selectedGroupIndex = -1;
                var prevGroupIndex = -1;
                var nextGroupIndex = -1;
                // Scans headers only, recording the last header above the selected one, the
                // selected one and the next header below. If the selected header is the first
                // header, the scan stops with nothing to move.
                for (var j = 0; j < dataGridView.Rows.Count; j++)
                {
                    if (dataGridView.Rows[j].Tag != null)
                    {
                        continue;
                    }

                    if (dataGridView.Rows[j].Selected)
                    {
                        if (prevGroupIndex < 0)
                        {
                            break;
                        }

                        selectedGroupIndex = j;
                    }
                    else
                    {
                        if (selectedGroupIndex >= 0)
                        {
                            nextGroupIndex = j;
                            break;
                        }

                        prevGroupIndex = j;
                    }
                }

                if (selectedGroupIndex >= 0 && prevGroupIndex >= 0)
                {
                    if (nextGroupIndex < 0)
                    {
                        nextGroupIndex = dataGridView.Rows.Count;
                    }

                    // Moves the block above down one row at a time by rotating its first row to
                    // just above the next header. Example: G1, a, G2, b, c, G3 with G2 selected
                    // gives moveCount 2 and ends as G2, b, c, G1, a, G3.
                    var moveCount = selectedGroupIndex - prevGroupIndex;
                    for (var k = 0; k < moveCount; k++)
                    {
                        var item = dataGridView.Rows[prevGroupIndex];
                        dataGridView.Rows.RemoveAt(prevGroupIndex);
                        dataGridView.Rows.Insert(nextGroupIndex - 1, item);
                    }
                }
            }
            else if (index > 1)
            {
                var prevIndex = index - 1;
                var item2 = dataGridView.Rows[prevIndex];
                dataGridView.Rows.RemoveAt(prevIndex);
                dataGridView.Rows.Insert(index, item2);
            }
        }

        /// <summary>
        /// Moves down one step. An item row swaps with the row below it, which may be a header, so
        /// the item joins the next group. A header swaps its block with the block below it.
        /// </summary>
        private void DownButton_Click(object sender, EventArgs e)
        {
            if (dataGridView.SelectedRows.Count <= 0)
            {
                return;
            }

            var index = dataGridView.SelectedRows[0].Index;
            // The last row has nothing below it.
            if (index < 0 || index >= dataGridView.Rows.Count - 1)
            {
                return;
            }

            if (!parentDialog.EnterEditMode())
            {
                return;
            }

            if (dataGridView.Rows[index].Tag == null)
            {
                var selectedGroupIndex = -1;
                var nextGroupEnd = -1;
                var selectedGroupEnd = dataGridView.Rows.Count - 1;
                // Scans headers from the bottom. nextGroupEnd and selectedGroupEnd end up as the
                // last rows of the block below and of the selected block. If the selected block is
                // the last one, nextGroupEnd stays -1 and nothing moves.
                for (var i = dataGridView.Rows.Count - 1; i >= 0; i--)
                {
                    if (dataGridView.Rows[i].Tag != null)
                    {
                        continue;
                    }

                    if (dataGridView.Rows[i].Selected)
                    {
                        selectedGroupIndex = i;
                        break;
                    }

                    nextGroupEnd = selectedGroupEnd;
                    selectedGroupEnd = i - 1;
                }

                if (selectedGroupIndex >= 0 && nextGroupEnd >= 0 && selectedGroupEnd >= 0)
                {
                    // Moves the next block up by taking its last row and inserting it at the
                    // selected header, once per row. Example: G1, a, G2, b, c, G3, d with G2
                    // selected gives moveCount 2 and ends as G1, a, G3, d, G2, b, c.
                    var moveCount = nextGroupEnd - selectedGroupEnd;
                    for (var j = 0; j < moveCount; j++)
                    {
                        var item = dataGridView.Rows[nextGroupEnd];
                        dataGridView.Rows.RemoveAt(nextGroupEnd);
                        dataGridView.Rows.Insert(selectedGroupIndex, item);
                    }
                }
            }
            else
            {
                // Swaps by moving the lower row above the selected one, so the selected row object
                // itself keeps its place in the collection.
                var nextIndex = index + 1;
                var item2 = dataGridView.Rows[nextIndex];
                dataGridView.Rows.RemoveAt(nextIndex);
                dataGridView.Rows.Insert(index, item2);
            }
        }

        private void DataGridView_SelectionChanged(object sender, EventArgs e)
        {
            UpdateButtonState();
        }

        private void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Double-clicks on the column header row (index -1) are ignored.
            if (e.RowIndex < 0)
            {
                return;
            }

            EditButton_Click(sender, e);
        }

        #endregion

        /// <summary>
        /// Paints group header rows across all columns in AliceBlue, or the selection colour, with
        /// the group name indented 5 pixels in column 0. Column 0 of an item row draws the tab
        /// colour and name; the other item cells use default painting.
        /// </summary>
        private void DataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex < 0 || e.RowIndex < 0)
            {
                return;
            }

            if (e.RowIndex >= dataGridView.Rows.Count)
            {
                return;
            }

            var cellBounds = e.CellBounds;
            var isSelected = (e.State & DataGridViewElementStates.Selected) != 0;

            //背景と前景色を指定して描画する
            if (dataGridView.Rows[e.RowIndex].Tag == null)
            {
                // Setting Handled stops the grid's own painting, so header columns 1–3 show only
                // background and border.
                switch (e.ColumnIndex)
                {
                    //背景のみ描画する
                    case 1:
                    case 2:
                    case 3:
                        if (isSelected)
                        {
                            e.PaintBackground(cellBounds, isSelected);
                        }
                        else
                        {
                            var color = Color.AliceBlue;
                            ControlPaint.FillRectangle(e.Graphics, cellBounds, color);
                            e.Paint(cellBounds, DataGridViewPaintParts.Border);
                        }

                        e.Handled = true;
                        return;
                    //左端にグループ名のテキスト描画
                    case 0:
                        if (isSelected)
                        {
                            e.PaintBackground(cellBounds, isSelected);
                        }
                        else
                        {
                            var color = Color.AliceBlue;
                            ControlPaint.FillRectangle(e.Graphics, cellBounds, color);
                            e.Paint(cellBounds, DataGridViewPaintParts.Border);
                        }

                        cellBounds.X += 5;
                        cellBounds.Width -= 5;
                        if (isSelected)
                        {
                            var foreColor = e.CellStyle.SelectionForeColor;
                            ControlPaint.DrawTextItem(e.Graphics, e.Value.ToString(), e.CellStyle.Font,
                                cellBounds, foreColor);
                        }
                        else
                        {
                            var foreColor = e.CellStyle.ForeColor;
                            ControlPaint.DrawTextItem(e.Graphics, e.Value.ToString(), e.CellStyle.Font,
                                cellBounds, foreColor);
                        }

                        e.Handled = true;
                        return;
                }
            }
            else
            {
                // In both branches DrawLayoutItem receives the foreground colour first and the
                // background second. In the selected branch the local names are crossed, but the
                // values still line up that way.
                var info = (LayoutCreateInfo)dataGridView.Rows[e.RowIndex].Tag;
                if (e.ColumnIndex == 0)
                {
                    e.PaintBackground(cellBounds, isSelected);
                    cellBounds.X += 5;
                    cellBounds.Width -= 5;
                    if (isSelected)
                    {
                        var selectedForeColor = e.CellStyle.SelectionBackColor;
                        var selectedBackColor = e.CellStyle.SelectionForeColor;
                        ControlPaint.DrawLayoutItem(e.Graphics, info.TabColor, info.Name,
                            e.CellStyle.Font, cellBounds, selectedBackColor, selectedForeColor);
                    }
                    else
                    {
                        var color = e.CellStyle.BackColor;
                        var foreColor = e.CellStyle.ForeColor;
                        ControlPaint.DrawLayoutItem(e.Graphics, info.TabColor, info.Name,
                            e.CellStyle.Font, cellBounds, foreColor, color);
                    }

                    var rect = e.CellBounds;
                    e.Paint(rect, DataGridViewPaintParts.Border);
                    e.Handled = true;
                }
            }
        }

        #region 選択レイアウトセット切り替え時の動作

        /// <summary>
        /// When the user picks another set, the grid is first written into the set that was showing
        /// and then reloaded from the new one. Skipped while code sets the index itself.
        /// </summary>
        private void comboBoxWithHeadline1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (prgSelectedIndexChange)
            {
                return;
            }

            UpdateLayoutItems();
            SelectedLayoutSetIndex = comboBoxWithHeadline1.SelectedIndex;
            SetGridView();
        }

        #endregion

        #region メニュー動作イベントハンドラ

        #region レイアウトセット

        /// <summary>
        /// Delete and sort need at least two sets, so they are disabled when only one exists. The
        /// menu opens just below the split button.
        /// </summary>
        private void AddSetButton_DropDownButtonClick(object sender, EventArgs e)
        {
            deleteSetToolStripMenuItem.Enabled = comboBoxWithHeadline1.Items.Count >= 2;
            sortSetToolStripMenuItem.Enabled = comboBoxWithHeadline1.Items.Count >= 2;
            this.layoutSetContextMenuStrip.Show((Control)addSetButton, 0, addSetButton.Height);
        }

        /// <summary>
        /// Asks for a unique set name and appends an empty set, then switches to it. The grid is
        /// written into the old set before the switch, so its edits are kept.
        /// </summary>
        private void AddSetButton_ButtonClick(object sender, EventArgs e)
        {
            var newName = (string)null;
            if (!parentDialog.EnterEditMode())
            {
                return;
            }

            var existSettingNames = GetExistSettingNames();
            if (NameInputDialog.Show(
                    "レイアウトセットの追加", "セット名", "", existSettingNames,
                    ref newName) == DialogResult.OK)
            {
                UpdateLayoutItems();

                // Raised so that setting the combo index below does not fire the handler's
                // save-and-reload in the middle.
                prgSelectedIndexChange = true;

                var item = new LayoutCreateItem();
                item.Name = newName;
                item.LayoutCreateInfos = new LayoutCreateInfos();
                layoutCreateItems.Items.Add(item);

                comboBoxWithHeadline1.Items.Add(newName);
                var lastIndex = comboBoxWithHeadline1.Items.Count - 1;
                comboBoxWithHeadline1.SelectedIndex = lastIndex;
                SelectedLayoutSetIndex = comboBoxWithHeadline1.SelectedIndex;
                SetGridView();

                prgSelectedIndexChange = false;
            }
        }

        /// <summary>
        /// Copies the selected set, grid edits included, under a new unique name and switches to
        /// the copy. The proposed name adds a counter: for "A", "A(2)" is offered, or "A(3)" if
        /// that is also taken.
        /// </summary>
        private void CopySetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!parentDialog.EnterEditMode())
            {
                return;
            }

            var name = layoutCreateItems.Items[SelectedLayoutSetIndex].Name;
            var newName = (string)null;
            var existSettingNames = GetExistSettingNames();
            var number = 2;
            // The current name is already in the list, so the loop runs at least once.
            if (existSettingNames.Contains(name))
            {
                do
                {
                    name = layoutCreateItems.Items[SelectedLayoutSetIndex].Name + "(" + number + ")";
                    number++;
                } while (existSettingNames.Contains(name));
            }

            if (NameInputDialog.Show(
                    "レイアウトセットの複写", "セット名", name, existSettingNames,
                    ref newName) == DialogResult.OK)
            {
                UpdateLayoutItems();

                prgSelectedIndexChange = true;

                var item = new LayoutCreateItem();
                item.Name = newName;
                item.LayoutCreateInfos = new LayoutCreateInfos();
                var layoutCreateInfos = layoutCreateItems.Items[SelectedLayoutSetIndex].LayoutCreateInfos;
                // Copies the set's entries after UpdateLayoutItems, so the copy includes edits
                // still only in the grid.
                item.LayoutCreateInfos.Copy(layoutCreateInfos);
                layoutCreateItems.Items.Add(item);

                comboBoxWithHeadline1.Items.Add(newName);
                var lastIndex = comboBoxWithHeadline1.Items.Count - 1;
                comboBoxWithHeadline1.SelectedIndex = lastIndex;
                SelectedLayoutSetIndex = comboBoxWithHeadline1.SelectedIndex;
                SetGridView();

                prgSelectedIndexChange = false;
            }
        }

        /// <summary>
        /// Renames the selected set. Its own name is removed from the clash list, so keeping the
        /// old name is accepted.
        /// </summary>
        private void EditSetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!parentDialog.EnterEditMode())
            {
                return;
            }

            var name = layoutCreateItems.Items[SelectedLayoutSetIndex].Name;
            var newName = (string)null;
            var existSettingNames = GetExistSettingNames();
            existSettingNames.Remove(name);
            if (NameInputDialog.Show(
                    "レイアウトセット名の変更", "セット名", name, existSettingNames,
                    ref newName) == DialogResult.OK)
            {
                prgSelectedIndexChange = true;

                var selectedIndex = comboBoxWithHeadline1.SelectedIndex;
                // The combo item is replaced in place, so the index stays valid for
                // layoutCreateItems.Items.
                comboBoxWithHeadline1.Items.RemoveAt(comboBoxWithHeadline1.SelectedIndex);
                comboBoxWithHeadline1.Items.Insert(selectedIndex, newName);
                comboBoxWithHeadline1.SelectedIndex = selectedIndex;

                // Only the name changes; the grid is saved into the set first, so reloading it
                // keeps the edits on screen.
                UpdateLayoutItems();
                layoutCreateItems.Items[selectedIndex].Name = newName;
                SelectedLayoutSetIndex = selectedIndex;

                SetGridView();

                prgSelectedIndexChange = false;
            }
        }

        /// <summary>
        /// Removes the selected set after confirmation and selects the first set. At least one set
        /// has to remain.
        /// </summary>
        private void DeleteSetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (layoutCreateItems.Items.Count == 1)
            {
                return;
            }

            if (!parentDialog.EnterEditMode())
            {
                return;
            }

            if (ValleLia.Application.MessageBox.ShowInformationYesNo(
                    "現在のレイアウトセットを削除します。よろしいですか", "レイアウトセットの削除") != DialogResult.Yes)
            {
                return;
            }

            prgSelectedIndexChange = true;

            // The grid is not written back here, since the set being discarded is the one on
            // screen.
            layoutCreateItems.Items.RemoveAt(SelectedLayoutSetIndex);
            comboBoxWithHeadline1.Items.RemoveAt(comboBoxWithHeadline1.SelectedIndex);
            comboBoxWithHeadline1.SelectedIndex = 0;
            SelectedLayoutSetIndex = 0;
            SetGridView();

            prgSelectedIndexChange = false;
        }

        /// <summary>
        /// Loads a set file chosen by the user. In sharing mode the shared document is held for
        /// writing during the import and released afterwards. Errors are ignored, and the last-used
        /// folder is remembered only on success.
        /// </summary>
        private void LoadSetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!parentDialog.EnterEditMode(false))
            {
                return;
            }

            var dialog = new OpenFileDialog();
            dialog.InitialDirectory = Parameters.GetDirectory(nameof(LayoutCreateInfosPanel) + ".SaveFolder");
            dialog.Filter = "レイアウトセットファイル (*.RebroLayoutSet)|*.RebroLayoutSet";
            dialog.RestoreDirectory = true;
            dialog.Multiselect = false;
            dialog.Title = "レイアウトセットの読み込み";
            if (ValleLia.Application.ModalDialog.Show(dialog) != DialogResult.OK)
            {
                return;
            }

            // If the shared document cannot be opened for writing, nothing is read.
            if (Application.SharingSettings.SharingModeDocument)
            {
                if (Application.SharingSettings.WriteStartDocument())
                {
                    //OK
                }
                else
                {
                    return;
                }
            }

            var reader = new SectionFileReader();
            try
            {
                reader.Open(dialog.FileName);
                ImportLayoutSetFile(reader);
                Parameters.set_String(
                    nameof(LayoutCreateInfosPanel) + ".SaveFolder",
                    Path.GetDirectoryName(dialog.FileName));
            }
            catch (Exception)
            {
            }
            finally
            {
                // Stream is checked so that Close runs only when Open got as far as opening the
                // file.
                if (reader.Stream != null)
                {
                    reader.Close();
                }

                if (Application.SharingSettings.SharingModeDocument)
                {
                    Application.SharingSettings.WriteEndDocument();
                }
            }
        }

        /// <summary>
        /// Saves sets chosen in SelectLayoutSetsDialog to a set file, starting with the current set
        /// selected. The default name is a fixed prefix plus the date as yyMMdd, changed to a
        /// unique name in the folder.
        /// </summary>
        private void SaveSetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = Parameters.GetDirectory(nameof(LayoutCreateInfosPanel) + ".SaveFolder");
            saveFileDialog.Filter = "レイアウトセットファイル (*.RebroLayoutSet)|*.RebroLayoutSet";
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.DefaultExt = "RebroLayoutSet";
            saveFileDialog.FileName = "レイアウトセット" + DateTime.Today.ToString("yyMMdd");
            saveFileDialog.FileName = StringConvert.GetUniqueFileName(
                saveFileDialog.InitialDirectory, saveFileDialog.FileName, saveFileDialog.DefaultExt);
            saveFileDialog.Title = "レイアウトセットの保存";

            // Writes the grid into the current set, so the dialog and the export see edits on
            // screen.
            UpdateLayoutItems();

            var selectLayoutSetsDialog = new SelectLayoutSetsDialog(false);
            var exportLayoutCreateItems = new LayoutCreateItems();
            exportLayoutCreateItems.Items.Add(this.layoutCreateItems.Items[SelectedLayoutSetIndex]);

            //ダイアログ表示
            DialogResult dialogResult;
            // The dialog can return Retry to be shown again. Each pass first reloads the shared
            // pages if the shared document changed, so the list shown is current.
            do
            {
                if (Application.SharingSettings.SharingModeDocument &&
                    Application.SharingSettings.IsNeedReadDocument())
                {
                    ValleLia.Application.MessageBox.ShowInformation(
                        "共有している設定(図面の初期値)が変更されています。\n最新の設定に更新します。", "共有の設定");
                    parentDialog.UpdateSharingDocumentPages();
                }

                selectLayoutSetsDialog.LayoutCreateItems = this.layoutCreateItems;
                selectLayoutSetsDialog.SelectedLayoutCreateItems = exportLayoutCreateItems;
                selectLayoutSetsDialog.SaveFileDialog = saveFileDialog;
                dialogResult = ValleLia.Application.ModalDialog.Show(selectLayoutSetsDialog);
                if (dialogResult == DialogResult.Cancel)
                {
                    return;
                }

                // The dialog's selection is kept for the next pass or for the export.
                exportLayoutCreateItems = selectLayoutSetsDialog.SelectedLayoutCreateItems;
            } while (dialogResult == DialogResult.Retry);

            //更新されていたら選択内容を設定しなおす
            if (Application.SharingSettings.SharingModeDocument)
            {
                // The shared document may have changed after the dialog closed. After a reload,
                // each chosen set is matched by name in the refreshed list and its content copied
                // in. Sets no longer present are dropped, which is why m only moves forward on a
                // match.
                if (Application.SharingSettings.SharingModeDocument &&
                    Application.SharingSettings.IsNeedReadDocument())
                {
                    ValleLia.Application.MessageBox.ShowInformation(
                        "共有している設定(図面の初期値)が変更されています。\n最新の設定に更新します。", "共有の設定");
                    parentDialog.UpdateSharingDocumentPages();

                    var m = 0;
                    while (m < exportLayoutCreateItems.Items.Count)
                    {
                        var name = exportLayoutCreateItems.Items[m].Name;
                        var foundIndex = -1;
                        for (var n = 0; n < layoutCreateItems.Items.Count; n++)
                        {
                            if (layoutCreateItems.Items[n].Name == name)
                            {
                                foundIndex = n;
                                break;
                            }
                        }

                        if (foundIndex >= 0)
                        {
                            exportLayoutCreateItems.Items[m].Copy(layoutCreateItems.Items[foundIndex]);
                            m++;
                        }
                        else
                        {
                            exportLayoutCreateItems.Items.RemoveAt(m);
                        }
                    }
                }

                // Holds the shared document for reading while the layouts and frames are read from
                // its folder. Released in the finally block below.
                if (Application.SharingSettings.ReadStartDocument())
                {
                    //OK
                }
                else
                {
                    return;
                }
            }

            var writer = new SectionFileWriter();
            try
            {
                // The string passed here is the header text written into the new file.
                writer.Open(saveFileDialog.FileName, "RebroLayoutSet Ver1.0");
                ExportLayoutSetFile(writer, exportLayoutCreateItems);
                Parameters.set_String(
                    nameof(LayoutCreateInfosPanel) + ".SaveFolder",
                    Path.GetDirectoryName(saveFileDialog.FileName));
            }
            catch (Exception)
            {
                ValleLia.Application.MessageBox.ShowWarning(
                    "レイアウトセットファイルの保存に失敗しました。",
                    "レイアウトセットの保存");
            }
            finally
            {
                if (writer.Stream != null)
                {
                    writer.Close();
                }

                if (Application.SharingSettings.SharingModeDocument)
                {
                    Application.SharingSettings.ReadEndDocument();
                }
            }
        }

        /// <summary>
        /// Lets the user reorder the sets in a dialog, then rebuilds the set list and the combo in
        /// the new order. Selection stays on the set that had the previously selected name.
        /// </summary>
        private void sortSetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.layoutCreateItems.Items.Count == 1)
            {
                return;
            }

            if (!parentDialog.EnterEditMode())
            {
                return;
            }

            var selectedName = "";
            if (comboBoxWithHeadline1.SelectedIndex >= 0 &&
                this.layoutCreateItems.Items.Count > comboBoxWithHeadline1.SelectedIndex)
            {
                selectedName = this.layoutCreateItems.Items[comboBoxWithHeadline1.SelectedIndex].Name;
            }

            var list = new List<object>();
            for (var index = 0; index < this.layoutCreateItems.Items.Count; index++)
            {
                list.Add(this.layoutCreateItems.Items[index]);
            }

            var dialog = new OptionSortSetNameDialog();
            dialog.SetItems(list);
            if (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.OK)
            {
                // The grid is not reloaded, since the same set object stays selected and only its
                // index changes.
                prgSelectedIndexChange = true;

                var newSelectedIndex = 0;
                list = dialog.GetItems();
                this.layoutCreateItems.Items.Clear();
                this.comboBoxWithHeadline1.Items.Clear();
                for (var n = 0; n < list.Count; n++)
                {
                    // Entries that are not LayoutCreateItem are skipped.
                    if (!(list[n] is LayoutCreateItem layoutCreateItem))
                    {
                        continue;
                    }

                    var item = layoutCreateItem.Name;

                    comboBoxWithHeadline1.Items.Add(item);
                    layoutCreateItems.Items.Add(layoutCreateItem);
                    if (layoutCreateItem.Name == selectedName)
                    {
                        newSelectedIndex = n;
                    }
                }

                //選択を戻す
                if (this.comboBoxWithHeadline1.Items.Count > newSelectedIndex)
                {
                    comboBoxWithHeadline1.SelectedIndex = newSelectedIndex;
                    SelectedLayoutSetIndex = newSelectedIndex;
                }

                prgSelectedIndexChange = false;
            }
        }

        #endregion

        #endregion

        #region ページャー内DataGridViewイベント

        /// <summary>
        /// Decides whether a drag-drop move may go ahead. Here toRow is the dragged row and fromRow
        /// is the drop target. A header may be dropped only on another header, and an item may not
        /// be dropped on row 0, above every header.
        /// </summary>
        private void dataGridView_RowsMove(object sender, DataGridViewRowsMoveEventArgs e)
        {
            var rowCount = dataGridView.RowCount;
            // A target past the last row returns without changing e.RowsMove.
            if (e.TargetRowIndex >= rowCount)
            {
                return;
            }

            var index = e.RowIndexes[0];
            var toRow = dataGridView.Rows[index];

            var fromRow = dataGridView.Rows[e.TargetRowIndex];
            if (toRow.Tag == null)
            {
                if (fromRow.Tag != null)
                {
                    e.RowsMove = false;
                }
            }
            else if (fromRow.Index == 0)
            {
                e.RowsMove = false;
            }
        }

        /// <summary>
        /// When a header is dragged, the move grows to the header plus the item rows under it, so
        /// the group moves as a whole. Example: a header at 2 followed by two items becomes indexes
        /// 2, 3, 4.
        /// </summary>
        private void dataGridView_RowsMoveInsert(object sender, DataGridViewRowsMoveInsertEventArgs e)
        {
            var index = e.RowIndexes[0];
            if (dataGridView.Rows[index].Tag == null)
            {
                var itemCount = 0;
                var rowIndex = index + 1;
                while (rowIndex < dataGridView.Rows.Count && dataGridView.Rows[rowIndex].Tag != null)
                {
                    itemCount++;
                    rowIndex++;
                }

                // A header with no items moves on its own.
                if (itemCount > 0)
                {
                    var length = itemCount + 1;
                    var array = new int[length];
                    for (var j = 0; j < length; j++)
                    {
                        array[j] = j + index;
                    }

                    e.RowIndexes = array;
                }
            }
        }

        #endregion
    }
}
