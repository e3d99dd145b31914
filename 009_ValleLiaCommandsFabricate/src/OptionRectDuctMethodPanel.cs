/*
 * Provides a settings tab for managing named sets of rectangular duct fabrication method rules and
 * the ordered rule items in the selected set. ImportSettings loads a FabricateDuctMethodSettings
 * object from the local settings and fills the combo box with set names. Choosing a set stores its
 * name as CurrentSetName, rebuilds the grid from that set's items and refreshes the button states.
 * Each grid row carries its item in Tag, and every item add, edit, delete, move or drag reorder
 * rebuilds the current set's Items from the grid's row order. Set-level commands change the
 * settings List and the combo box items at the same index, and ExportSettings saves the object
 * back, so ImportSettings must run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Entities;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using StringCollection = System.Collections.Specialized.StringCollection;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Commands.Fabricate {
  /// <summary>
  /// 角ダクトの加工方法オプションパネルです。
  /// </summary>
  public class OptionRectDuctMethodPanel : UserControl, ILocalSettingsPanel {
    #region メンバ

    /// <summary>
    /// Shows one row per item of the current set in set order; each row's Tag holds its
    /// FabricateDuctMethodItem, and the item handlers read these Tags back.
    /// </summary>
    private ValleLia.Forms.Controls.DataGridView dataGridView;

    private System.Windows.Forms.GroupBox   groupBox1;
    private FlatButton                  deleteButton;
    private FlatButton                  editButton;
    private FlatButton                  addButton;

    private Panel                           panel1;
    private SplitFlatButton             addSetButton;
    /// <summary>
    /// Lists the set names; the set handlers use a combo index directly as an index into
    /// fabricateDuctMethodSettings.List, so both lists must keep the same order.
    /// </summary>
    private ValueBox                    comboBox;

    /// <summary>
    /// Opened below addSetButton when its drop-down part is clicked, offering copy, edit, delete
    /// and sort for sets.
    /// </summary>
    private ContextMenuStrip                destSetContextMenuStrip;
    private ToolStripMenuItem               copySetToolStripMenuItem;
    private ToolStripMenuItem               editSetToolStripMenuItem;
    private ToolStripMenuItem               sortSetToolStripMenuItem;
    private ToolStripMenuItem           deleteSetToolStripMenuItem;

    private FlatButton                  downButton;
    private FlatButton                  upButton;
    private HelpIcon                    helpIconType;
    private DataGridViewTextBoxColumn   Column1;
    private DataGridViewTextBoxColumn   Column2;
    private DataGridViewTextBoxColumn   Column3;
    private DataGridViewTextBoxColumn   Column4;
    private DataGridViewTextBoxColumn   Column5;
    private DataGridViewTextBoxColumn   Column6;
    private DataGridViewTextBoxColumn   Column7;
    private DataGridViewTextBoxColumn   Column8;
    private DataGridViewTextBoxColumn   Column10;
    private DataGridViewTextBoxColumn   Column11;
    private DataGridViewTextBoxColumn   Column12;
    private DataGridViewTextBoxColumn   Column13;
    private DataGridViewTextBoxColumn   Column14;
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Null until ImportSettings runs, and replaced by a newly loaded object on every import; every
    /// handler reads and changes this one instance.
    /// </summary>
    private ValleLia.Tools.FabricateDuctMethodSettings fabricateDuctMethodSettings;
    #endregion

    #region 構築/消滅

    /// <summary>
    /// コンストラクタです。
    /// </summary>
    public OptionRectDuctMethodPanel() {
      // Becomes true only after all setup steps succeed, so the finally block can tell whether
      // construction failed partway.
      bool disposeBool = false;
      try {
        InitializeComponent();

        // DPI 対応
        ValleLia.Application.DpiHelper.SetupDefaultFont(this);

        // タブのタイトルを設定する
        this.Text = "加工方法";

        disposeBool = true;
      }
      finally {
        // If InitializeComponent or the font setup throws, the half-built control is disposed
        // before the exception leaves the constructor.
        if (disposeBool == false) {
          this.Dispose();
        }
      }
    }

    /// <summary>
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    /// <param name="disposing">マネージ リソースを破棄する場合は true</param>
    protected override void Dispose(bool disposing) {
      // components owns the context menu strip, because it was created with this.components, so
      // disposing the container also releases that menu.
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion

    #region コンポーネント デザイナで生成されたコード
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。
    /// このメソッドの内容をコード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionRectDuctMethodPanel));
      this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
      this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column11 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column12 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column13 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column14 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.downButton = new ValleLia.Forms.Controls.FlatButton();
      this.upButton = new ValleLia.Forms.Controls.FlatButton();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.helpIconType = new HelpIcon();
      this.deleteButton = new FlatButton();
      this.editButton = new FlatButton();
      this.addButton = new FlatButton();
      this.panel1 = new System.Windows.Forms.Panel();
      this.addSetButton = new SplitFlatButton();
      this.comboBox = new ValleLia.Forms.Controls.ValueBox();
      this.destSetContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.copySetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.editSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.deleteSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.sortSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
      this.groupBox1.SuspendLayout();
      this.panel1.SuspendLayout();
      this.destSetContextMenuStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // dataGridView
      // 
      resources.ApplyResources(this.dataGridView, "dataGridView");
      this.dataGridView.AllowDrop = true;
      this.dataGridView.AllowUserToAddRows = false;
      this.dataGridView.AllowUserToDeleteRows = false;
      this.dataGridView.AllowUserToResizeRows = false;
      this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
      this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4,
            this.Column5,
            this.Column6,
            this.Column7,
            this.Column8,
            this.Column10,
            this.Column11,
            this.Column12,
            this.Column13,
            this.Column14});
      this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
      this.dataGridView.MultiSelect = false;
      this.dataGridView.Name = "dataGridView";
      this.dataGridView.ReadOnly = true;
      this.dataGridView.RowHeadersVisible = false;
      this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.dataGridView.RowsMoveInserted += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridView_RowsMoveInserted);
      this.dataGridView.RowsMove += new ValleLia.Forms.Controls.DataGridViewRowsMoveEventHandler(this.DataGridView_RowsMove);
      this.dataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellDoubleClick);
      this.dataGridView.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
      // 
      // Column1
      // 
      resources.ApplyResources(this.Column1, "Column1");
      this.Column1.Name = "Column1";
      this.Column1.ReadOnly = true;
      this.Column1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // Column2
      // 
      resources.ApplyResources(this.Column2, "Column2");
      this.Column2.Name = "Column2";
      this.Column2.ReadOnly = true;
      this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // Column3
      // 
      resources.ApplyResources(this.Column3, "Column3");
      this.Column3.Name = "Column3";
      this.Column3.ReadOnly = true;
      this.Column3.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // Column4
      // 
      resources.ApplyResources(this.Column4, "Column4");
      this.Column4.Name = "Column4";
      this.Column4.ReadOnly = true;
      this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // Column5
      // 
      resources.ApplyResources(this.Column5, "Column5");
      this.Column5.Name = "Column5";
      this.Column5.ReadOnly = true;
      this.Column5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // Column6
      // 
      resources.ApplyResources(this.Column6, "Column6");
      this.Column6.Name = "Column6";
      this.Column6.ReadOnly = true;
      this.Column6.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // Column7
      // 
      resources.ApplyResources(this.Column7, "Column7");
      this.Column7.Name = "Column7";
      this.Column7.ReadOnly = true;
      this.Column7.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // Column8
      // 
      resources.ApplyResources(this.Column8, "Column8");
      this.Column8.Name = "Column8";
      this.Column8.ReadOnly = true;
      this.Column8.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // Column10
      // 
      resources.ApplyResources(this.Column10, "Column10");
      this.Column10.Name = "Column10";
      this.Column10.ReadOnly = true;
      this.Column10.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // Column11
      // 
      resources.ApplyResources(this.Column11, "Column11");
      this.Column11.Name = "Column11";
      this.Column11.ReadOnly = true;
      this.Column11.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // Column12
      // 
      resources.ApplyResources(this.Column12, "Column12");
      this.Column12.Name = "Column12";
      this.Column12.ReadOnly = true;
      this.Column12.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // Column13
      // 
      resources.ApplyResources(this.Column13, "Column13");
      this.Column13.Name = "Column13";
      this.Column13.ReadOnly = true;
      this.Column13.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // Column14
      // 
      resources.ApplyResources(this.Column14, "Column14");
      this.Column14.Name = "Column14";
      this.Column14.ReadOnly = true;
      this.Column14.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // downButton
      // 
      resources.ApplyResources(this.downButton, "downButton");
      this.downButton.BackColor = System.Drawing.SystemColors.Control;
      this.downButton.ButtonImageKey = "ArrowDown";
      this.downButton.FlatStyle = false;
      this.downButton.Name = "downButton";
      this.downButton.ShowImage = true;
      this.downButton.ShowText = false;
      this.downButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.downButton.ButtonClick += new System.EventHandler(this.DownButton_Click);
      // 
      // upButton
      // 
      resources.ApplyResources(this.upButton, "upButton");
      this.upButton.BackColor = System.Drawing.SystemColors.Control;
      this.upButton.ButtonImageKey = "ArrowUp";
      this.upButton.FlatStyle = false;
      this.upButton.Name = "upButton";
      this.upButton.ShowImage = true;
      this.upButton.ShowText = false;
      this.upButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.upButton.ButtonClick += new System.EventHandler(this.UpButton_Click);
      // 
      // groupBox1
      // 
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add(this.helpIconType);
      this.groupBox1.Controls.Add(this.downButton);
      this.groupBox1.Controls.Add(this.upButton);
      this.groupBox1.Controls.Add(this.deleteButton);
      this.groupBox1.Controls.Add(this.editButton);
      this.groupBox1.Controls.Add(this.addButton);
      this.groupBox1.Controls.Add(this.dataGridView);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // helpIconType
      // 
      resources.ApplyResources(this.helpIconType, "helpIconType");
      this.helpIconType.Name = "helpIconType";
      this.helpIconType.PageName = "OptionFabricateDuctMethodPanel";
      // 
      // deleteButton
      // 
      resources.ApplyResources(this.deleteButton, "deleteButton");
      this.deleteButton.BackColor = System.Drawing.SystemColors.Control;
      this.deleteButton.FlatStyle = false;
      this.deleteButton.Name = "deleteButton";
      this.deleteButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.deleteButton.ButtonClick += new System.EventHandler(this.DeleteButton_ButtonClick);
      // 
      // editButton
      // 
      resources.ApplyResources(this.editButton, "editButton");
      this.editButton.BackColor = System.Drawing.SystemColors.Control;
      this.editButton.FlatStyle = false;
      this.editButton.Name = "editButton";
      this.editButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.editButton.ButtonClick += new System.EventHandler(this.EditButton_ButtonClick);
      // 
      // addButton
      // 
      resources.ApplyResources(this.addButton, "addButton");
      this.addButton.BackColor = System.Drawing.SystemColors.Control;
      this.addButton.FlatStyle = false;
      this.addButton.Name = "addButton";
      this.addButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.addButton.ButtonClick += new System.EventHandler(this.AddButton_ButtonClick);
      // 
      // panel1
      // 
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Controls.Add(this.addSetButton);
      this.panel1.Controls.Add(this.comboBox);
      this.panel1.Name = "panel1";
      // 
      // addSetButton
      // 
      resources.ApplyResources(this.addSetButton, "addSetButton");
      this.addSetButton.FlatStyle = false;
      this.addSetButton.HelpTopic = null;
      this.addSetButton.Name = "addSetButton";
      this.addSetButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
      this.addSetButton.DropDownButtonClick += new System.EventHandler(this.AddSetButton_DropDownButtonClick);
      this.addSetButton.ButtonClick += new System.EventHandler(this.AddSetButton_ButtonClick);
      // 
      // comboBox
      // 
      resources.ApplyResources(this.comboBox, "comboBox");
      this.comboBox.Name = "comboBox";
      this.comboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      this.comboBox.TitleAlwaysEnabled = true;
      this.comboBox.SelectedIndexChanged += new System.EventHandler(this.ComboBox_SelectedIndexChanged);
      // 
      // destSetContextMenuStrip
      // 
      resources.ApplyResources(this.destSetContextMenuStrip, "destSetContextMenuStrip");
      this.destSetContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copySetToolStripMenuItem,
            this.editSetToolStripMenuItem,
            this.deleteSetToolStripMenuItem,
            this.sortSetToolStripMenuItem});
      this.destSetContextMenuStrip.Name = "contextMenuStripSetting";
      // 
      // copySetToolStripMenuItem
      // 
      resources.ApplyResources(this.copySetToolStripMenuItem, "copySetToolStripMenuItem");
      this.copySetToolStripMenuItem.Name = "copySetToolStripMenuItem";
      this.copySetToolStripMenuItem.Click += new System.EventHandler(this.CopySetToolStripMenuItem_Click);
      // 
      // editSetToolStripMenuItem
      // 
      resources.ApplyResources(this.editSetToolStripMenuItem, "editSetToolStripMenuItem");
      this.editSetToolStripMenuItem.Name = "editSetToolStripMenuItem";
      this.editSetToolStripMenuItem.Click += new System.EventHandler(this.EditSetToolStripMenuItem_Click);
      // 
      // deleteSetToolStripMenuItem
      // 
      resources.ApplyResources(this.deleteSetToolStripMenuItem, "deleteSetToolStripMenuItem");
      this.deleteSetToolStripMenuItem.Name = "deleteSetToolStripMenuItem";
      this.deleteSetToolStripMenuItem.Click += new System.EventHandler(this.DeleteSetToolStripMenuItem_Click);
      // 
      // sortSetToolStripMenuItem
      // 
      resources.ApplyResources(this.sortSetToolStripMenuItem, "sortSetToolStripMenuItem");
      this.sortSetToolStripMenuItem.Name = "sortSetToolStripMenuItem";
      this.sortSetToolStripMenuItem.Click += new System.EventHandler(this.SortSetToolStripMenuItem_Click);
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.groupBox1);
      this.Name = "OptionRectDuctMethodPanel";
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
      this.groupBox1.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      this.destSetContextMenuStrip.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    #region メソッド

    /// <summary>
    /// 共通：共通設定データを再設定します。
    /// </summary>
    private void SetData() {
      // 加工方法リスト
      comboBox.Items.Clear();
      // Fills the combo box with the set names; the grid itself is filled only through the
      // selection change.
      foreach (string stringName in fabricateDuctMethodSettings.GetUsedNameList()) {
        comboBox.Items.Add(stringName);
      }
      // Selecting the current set's index raises ComboBox_SelectedIndexChanged when the index
      // changes, and that handler loads the grid and button states.
      comboBox.SelectedIndex = comboBox.IndexOf(fabricateDuctMethodSettings.CurrentSetName);
    }

    /// <summary>
    /// 共通：リストビューを設定します。
    /// </summary>
    private void SetDataGridView() {
      // Clears and rebuilds the grid so row i shows Items[i]; UpdateCurrentSet depends on this
      // one-to-one order.
      dataGridView.Rows.Clear();
      foreach (ValleLia.Tools.FabricateDuctMethodItem item in fabricateDuctMethodSettings.GetCurrentSet().Items) {
        int row = dataGridView.Rows.Add();
        SetRow(row, item);
      }
    }

    /// <summary>
    /// 共通：リストビューの項目を設定します。
    /// </summary>
    /// <param name="rowIndex">項目の行インデックス</param>
    /// <param name="item">項目</param>
    private void SetRow(int rowIndex, ValleLia.Tools.FabricateDuctMethodItem item) {
      // Cell indexes 0 to 12 follow the thirteen designer columns in order, so Column10 to
      // Column14 are at indexes 8 to 12.
      dataGridView[0, rowIndex].Value = GetTargetPurposeName(item);
      dataGridView[1, rowIndex].Value = GetTargetMaterialName(item);
      dataGridView[2, rowIndex].Value = GetTargetPressureName(item);
      dataGridView[3, rowIndex].Value = GetTargetMethodName(item);
      dataGridView[4, rowIndex].Value = GetTargetT16Name(item);
      // Size and length are shown as limits, so a TargetSize of 600 is displayed as "600
      // mmを超えるサイズ".
      dataGridView[5, rowIndex].Value = string.Format("{0} mmを超えるサイズ", item.Target.TargetSize.ToString());
      dataGridView[6, rowIndex].Value = string.Format("{0} mmを超えるサイズ", item.Target.TargetLength.ToString());
      // When automatic thickness is on, the cell shows that mode's name from a value list;
      // otherwise it shows the number with "mm", so 0.8 becomes "0.8mm".
      if (item.Output.OutputThicknessAutoMode) {
        dataGridView[7, rowIndex].Value = ValleLia.Application.ValueLists["FabricateDuctMethodOutputThicknessAutoMode"].get_NameOfValue(item.Output.OutputThicknessAutoMode.ToString());
      }
      else {
        dataGridView[7, rowIndex].Value = item.Output.OutputThickness.ToString() + "mm";
      }
      dataGridView[8, rowIndex].Value = GetOutputSeamName(item);
      dataGridView[9, rowIndex].Value = GetOutputReinforcingRibName(item);
      dataGridView[10, rowIndex].Value = GetOutputSealName(item);
      dataGridView[11, rowIndex].Value = GetOutputReinforcingHorizontalName(item);
      dataGridView[12, rowIndex].Value = GetOutputReinforcingVerticalName(item);
      // Storing the item in Tag is what lets UpdateCurrentSet, SetButtonEnable and the move
      // handlers recover the item from the row.
      dataGridView.Rows[rowIndex].Tag = item;
    }

    /// <summary>
    /// 共通：ボタンの使用可否を設定します。
    /// </summary>
    private void SetButtonEnable() {
      // Adding is always allowed; the other buttons depend on the selected row and its neighbours.
      addButton.Enabled = true;
      int index = -1;
      ValleLia.Tools.FabricateDuctMethodItem item = null;
      // MultiSelect is off, so at most one row is selected and only the first selected row is
      // used.
      if (1 <= dataGridView.SelectedRows.Count) {
        index = dataGridView.SelectedRows[0].Index;
        item = dataGridView.Rows[index].Tag as ValleLia.Tools.FabricateDuctMethodItem;
      }
      if (item != null) {
        editButton.Enabled = true;
        // Items that are the default target can be edited but not deleted.
        deleteButton.Enabled = !item.IsDefaultTarget();
        ValleLia.Tools.FabricateDuctMethodItem upItem = null;
        if (index > 0) {
          upItem = dataGridView.Rows[index - 1].Tag as ValleLia.Tools.FabricateDuctMethodItem;
        }
        // Up is enabled only if neither the selected item nor the item above it is a default
        // target; for rows A, B, D with D as default, B can move up but D cannot.
        upButton.Enabled = !item.IsDefaultTarget() && (upItem != null && !upItem.IsDefaultTarget());
        ValleLia.Tools.FabricateDuctMethodItem downItem = null;
        // Only a row that has a row below it gets a downItem, so the last row always has Down
        // disabled.
        if (index >= 0 && index < dataGridView.RowCount - 1) {
          downItem = dataGridView.Rows[index + 1].Tag as ValleLia.Tools.FabricateDuctMethodItem;
        }
        downButton.Enabled = !item.IsDefaultTarget() && (downItem != null && !downItem.IsDefaultTarget());
      }
      else {
        editButton.Enabled = false;
        deleteButton.Enabled = false;
        upButton.Enabled = false;
        downButton.Enabled = false;
      }
    }

    /// <summary>
    /// 共通：設定を更新します。
    /// </summary>
    private void UpdateCurrentSet() {
      // Rebuilds the current set's Items from the grid's row order, so after any grid change the
      // grid order becomes the set order.
      ValleLia.Tools.FabricateDuctMethodSet currentSet = fabricateDuctMethodSettings.GetCurrentSet();
      currentSet.Items.Clear();
      for (int i = 0; i < dataGridView.Rows.Count; i++) {
        ValleLia.Tools.FabricateDuctMethodItem item = dataGridView.Rows[i].Tag as ValleLia.Tools.FabricateDuctMethodItem;
        currentSet.Items.Add(item);
      }
    }


    /// <summary>
    /// "すべて" is returned as is; any other purpose key is looked up in each category in turn, and
    /// the first match supplies the display name.
    /// </summary>
    private static string GetTargetPurposeName(ValleLia.Tools.FabricateDuctMethodItem item) {
      // 「すべて」
      if (item.Target.TargetPurpose == "すべて") {
        return "すべて";
      }
      // 用途カテゴリリストから検索
      foreach (PurposeCategory category in ValleLia.Application.PurposeList) {
        PurposeItem purposeItem = category[item.Target.TargetPurpose];
        if (purposeItem != null) {
          return purposeItem.DisplayName;
        }
      }
      // An unknown purpose key shows as an empty cell.
      return "";
    }


    /// <summary>
    /// Maps the material value's string form to its display name from the named value list, and
    /// returns an empty string if that list is missing; the getters below follow the same pattern.
    /// </summary>
    private static string GetTargetMaterialName(ValleLia.Tools.FabricateDuctMethodItem item) {
      ValleLia.Tools.ValueList list = ValleLia.Application.ValueLists["FabricateDuctMethodTargetMaterials"];
      if (list != null) {
        return list.get_NameOfValue(item.Target.TargetMaterial.ToString());
      }
      return "";
    }

    private static string GetTargetPressureName(ValleLia.Tools.FabricateDuctMethodItem item) {
      ValleLia.Tools.ValueList list = ValleLia.Application.ValueLists["FabricateDuctMethodTargetPressures"];
      if (list != null) {
        return list.get_NameOfValue(item.Target.TargetPressure.ToString());
      }
      return "";
    }

    private static string GetTargetMethodName(ValleLia.Tools.FabricateDuctMethodItem item) {
      ValleLia.Tools.ValueList list = ValleLia.Application.ValueLists["FabricateDuctMethodTargetMethods"];
      if (list != null) {
        return list.get_NameOfValue(item.Target.TargetMethod.ToString());
      }
      return "";
    }

    private static string GetTargetT16Name(ValleLia.Tools.FabricateDuctMethodItem item) {
      ValleLia.Tools.ValueList list = ValleLia.Application.ValueLists["FabricateDuctMethodTargetT16s"];
      if (list != null) {
        return list.get_NameOfValue(item.Target.TargetT16.ToString());
      }
      return "";
    }

    private static string GetOutputThicknessAutoModeName(ValleLia.Tools.FabricateDuctMethodItem item) {
      ValleLia.Tools.ValueList list = ValleLia.Application.ValueLists["FabricateDuctMethodOutputThicknessAutoMode"];
      if (list != null) {
        return list.get_NameOfValue(item.Output.OutputThicknessAutoMode.ToString());
      }
      return "";
    }

    private static string GetOutputSeamName(ValleLia.Tools.FabricateDuctMethodItem item) {
      ValleLia.Tools.ValueList list = ValleLia.Application.ValueLists["FabricateDuctMethodOutputSeams"];
      if (list != null) {
        return list.get_NameOfValue(item.Output.OutputSeam.ToString());
      }
      return "";
    }

    private static string GetOutputReinforcingRibName(ValleLia.Tools.FabricateDuctMethodItem item) {
      ValleLia.Tools.ValueList list = ValleLia.Application.ValueLists["FabricateDuctMethodOutputReinforcingRibs"];
      if (list != null) {
        return list.get_NameOfValue(item.Output.OutputReinforcingRib.ToString());
      }
      return "";
    }

    private static string GetOutputSealName(ValleLia.Tools.FabricateDuctMethodItem item) {
      ValleLia.Tools.ValueList list = ValleLia.Application.ValueLists["FabricateDuctMethodOutputSeals"];
      if (list != null) {
        return list.get_NameOfValue(item.Output.OutputSeal.ToString());
      }
      return "";
    }

    /// <summary>
    /// Horizontal and vertical reinforcing share one value list, so both flags are shown with the
    /// same set of names.
    /// </summary>
    private static string GetOutputReinforcingHorizontalName(ValleLia.Tools.FabricateDuctMethodItem item) {
      ValleLia.Tools.ValueList list = ValleLia.Application.ValueLists["BooleanFewOrNo2"];
      if (list != null) {
        return list.get_NameOfValue(item.Output.OutputReinforcingHorizontal.ToString());
      }
      return "";
    }

    private static string GetOutputReinforcingVerticalName(ValleLia.Tools.FabricateDuctMethodItem item) {
      ValleLia.Tools.ValueList list = ValleLia.Application.ValueLists["BooleanFewOrNo2"];
      if (list != null) {
        return list.get_NameOfValue(item.Output.OutputReinforcingVertical.ToString());
      }
      return "";
    }

    #endregion

    #region ILocalSettingsPanel メンバ

    /// <summary>
    /// 設定データからパネルの表示を更新します。
    /// </summary>
    /// <param name="data">設定データ</param>
    public virtual void ImportSettings(LocalSettingsData data) {
      // 加工方法の設定
      fabricateDuctMethodSettings = new ValleLia.Tools.FabricateDuctMethodSettings();
      // Loads the sets from the supplied local settings; any edits made before a re-import are
      // dropped along with the old object.
      fabricateDuctMethodSettings.Load(data.LocalSettings);
      // Fills the combo box, which in turn loads the grid for the current set.
      SetData();
    }

    /// <summary>
    /// パネルの表示内容を設定データに反映します。
    /// </summary>
    /// <param name="data">設定データ</param>
    public virtual void ExportSettings(LocalSettingsData data, ValleLia.Forms.LocalSettingsStatus status) {
      // 加工方法の設定
      fabricateDuctMethodSettings.Save(data.LocalSettings);
    }

    /// <summary>
    /// パネルをダイアログに表示するとき呼ばれます。
    /// </summary>
    /// <param name="dialog">ダイアログへの参照</param>
    public virtual void UpdatePanel(ILocalSettingsDialog dialog) {}

    /// <summary>
    /// ダイアログでパネルのタブが選ばれたとき呼ばれます。
    /// </summary>
    /// <param name="args">イベント引数</param>
    public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args) {}
    #endregion

    #region ValleLia.Forms.Controls.SplitButton ButtonClick イベントハンドラ

    /// <summary>
    /// 加工方法の設定を追加します。
    /// </summary>
    private void AddSetButton_ButtonClick(object sender, EventArgs e) {
      // 名前
      string destName = null;
      // 使用ずみの名前リスト
      StringCollection usedList = new StringCollection();
      // Existing names are passed to NameInputDialog so it can refuse a duplicate name.
      foreach (string stringName in comboBox.Items) {
        usedList.Add(stringName);
      }

      // 「設定の追加」ダイアログ
      destName = null;
      // On OK a new empty set is added at the end of both List and the combo box, and selecting it
      // shows an empty grid.
      if (NameInputDialog.Show("設定の追加", "名前", "", usedList, ref destName) == DialogResult.OK) {
        ValleLia.Tools.FabricateDuctMethodSet addSet = new ValleLia.Tools.FabricateDuctMethodSet();
        addSet.Name = destName;
        fabricateDuctMethodSettings.List.Add(addSet);
        comboBox.Items.Add(destName);
        comboBox.SelectedIndex = comboBox.Items.IndexOf(destName);
      }
    }

    /// <summary>
    /// ドロップダウンボタンのクリックで、ContextMenuStripを表示します。
    /// </summary>
    private void AddSetButton_DropDownButtonClick(object sender, EventArgs e) {
      // 「設定の複写」
      copySetToolStripMenuItem.Enabled = comboBox.Items.Count > 0;
      // 「設定の編集」
      editSetToolStripMenuItem.Enabled = comboBox.Items.Count > 0;
      // 「設定の並び替え」
      sortSetToolStripMenuItem.Enabled = comboBox.Items.Count > 1;
      // 「設定の削除」
      deleteSetToolStripMenuItem.Enabled = comboBox.Items.Count > 1;

      // Opens the menu at the button's lower-left corner, directly below it.
      destSetContextMenuStrip.Show(addSetButton, 0, addSetButton.Height);
    }

    /// <summary>
    /// 設定を複写します。
    /// </summary>
    private void CopySetToolStripMenuItem_Click(object sender, EventArgs e) {
      // 使用ずみの名前リスト
      StringCollection usedList = new StringCollection();
      foreach (string stringName in comboBox.Items) {
        usedList.Add(stringName);
      }

      // Builds a suggested copy name by adding "(2)", "(3)" and so on to the current name until it
      // is unused; for example, with "A" and "A(2)" taken, the suggestion is "A(3)".
      int count = 2;
      string destName = comboBox.Value;
      // The current name is normally in the list, so the loop usually runs at least once.
      if (usedList.Contains(destName)) {
        while (usedList.Contains(destName)) {
          destName = comboBox.Value + "(" + count + ")";
          count++;
        }
      }

      // 「設定の複写」ダイアログ
      string copyName = "";
      // The copy is a clone of the current set, renamed to the name entered by the user.
      if (NameInputDialog.Show("設定の複写", "名前", destName, usedList, ref copyName) == DialogResult.OK) {
        // 加工方法の設定に適用
        ValleLia.Tools.FabricateDuctMethodSet copySet = fabricateDuctMethodSettings.GetCurrentSet().Clone();
        copySet.Name = copyName;
        // The copy is placed right after the current set, at the same index in List and in the
        // combo box.
        int index = comboBox.Items.IndexOf(comboBox.Value) + 1;
        fabricateDuctMethodSettings.List.Insert(index, copySet);

        // コンボボックスにも設定
        comboBox.Items.Insert(index, copyName);
        // Selecting the copy switches the grid to it.
        comboBox.SelectedIndex = index;
      }
    }

    /// <summary>
    /// 設定を編集します。
    /// </summary>
    private void EditSetToolStripMenuItem_Click(object sender, EventArgs e) {
      // This index is used for both the combo box and List, which relies on their order being the
      // same.
      int currentIndex = comboBox.Items.IndexOf(comboBox.Value);
      string destName = comboBox.Value;

      // 使用ずみの名前リスト
      StringCollection usedList = new StringCollection();
      foreach (string stringName in comboBox.Items) {
        usedList.Add(stringName);
      }
      // Removing the set's own name lets the user confirm the rename without changing the name.
      usedList.Remove(destName);

      // 「設定の名前」ダイアログ
      destName = null;
      if (NameInputDialog.Show("設定の編集", "名前", comboBox.Value, usedList, ref destName) == DialogResult.OK) {
        // 設定の編集に適用
        fabricateDuctMethodSettings.List[currentIndex].Name = destName;

        // コンボボックス内の設定を更新
        comboBox.Items.RemoveAt(currentIndex);
        comboBox.Items.Insert(currentIndex, destName);
        // Checked before assigning: replacing the item at the selected index may leave
        // SelectedIndex unchanged, and then no SelectedIndexChanged event would update
        // CurrentSetName to the new name.
        bool isSameIndex = (comboBox.SelectedIndex == currentIndex);
        comboBox.SelectedIndex = currentIndex;

        // 前回選択時と同じ名前になった場合、再度読み込み
        if (isSameIndex) {
          // Calls the handler by hand so CurrentSetName and the grid follow the renamed set.
          this.ComboBox_SelectedIndexChanged(null, EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// 設定を削除します。
    /// </summary>
    private void DeleteSetToolStripMenuItem_Click(object sender, EventArgs e) {
      // 確認メッセージ
      if (ValleLia.Application.MessageBox.Show(string.Format("「{0}」の設定を削除しますか？", comboBox.Value), "設定の削除", 
        MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1) != DialogResult.Yes) {
        // Anything other than Yes leaves the sets unchanged.
        return;
      }

      int index;
      string currentName = comboBox.Value;
      // The same index removes the set from List and from the combo box, which keeps the two lists
      // in step.
      index = comboBox.Items.IndexOf(currentName);

      // 設定の削除に適用
      fabricateDuctMethodSettings.List.RemoveAt(index);

      // コンボボックスからにも設定
      comboBox.Items.RemoveAt(index);
      // The selection moves to the set that slid into the deleted index, or to the new last set;
      // with A, B, C, deleting C selects B at index 1, and deleting A selects B at index 0.
      if (index >= comboBox.Items.Count) {
        index = comboBox.Items.Count - 1;
      }
      // As with renaming, if the index does not change no event fires, so the handler is called
      // directly to load the newly selected set.
      bool isSameIndex = (comboBox.SelectedIndex == index);
      comboBox.SelectedIndex = index;

      // 前回選択時と同じ名前になった場合、再度読み込み
      if (isSameIndex) {
        this.ComboBox_SelectedIndexChanged(null, EventArgs.Empty);
      }
    }

    /// <summary>
    /// 設定の並び替えをします。
    /// </summary>
    private void SortSetToolStripMenuItem_Click(object sender, EventArgs e) {
      string currentSetName = comboBox.Value;
      ValleLia.Tools.FabricateDuctMethodSet set = null;

      // The sort dialog receives the set names in their current order.
      List<object> items = new List<object>();
      foreach (string name in fabricateDuctMethodSettings.GetUsedNameList()) {
        items.Add(name);
      }

      OptionSortSetNameDialog sortDialog = new OptionSortSetNameDialog();
      sortDialog.SetItems(items);
      if (ValleLia.Application.ModalDialog.Show(sortDialog) == DialogResult.OK) {
        // 並え替えた結果
        List<string> sortResult = new List<string>();
        foreach (object item in sortDialog.GetItems()) {
          sortResult.Add((string)item);
        }

        // The backup is taken before List is cleared, so each set can still be found by name while
        // List is rebuilt in the new order.
        ValleLia.Tools.FabricateDuctMethodSettings backup = fabricateDuctMethodSettings.Clone();
        fabricateDuctMethodSettings.List.Clear();
        comboBox.Items.Clear();

        // 加工方法リストに反映
        for (int i = 0; i < sortResult.Count; i++) {
          set = null;
          // Names that are not found in the backup are skipped, so List and the combo box stay the
          // same length.
          if (backup.TryGetSet(sortResult[i], ref set)) {
            fabricateDuctMethodSettings.List.Add(set);
            comboBox.Items.Add(set.Name);
          }
        }
      }
      // Reselects the previously chosen set by name; this also runs when the dialog is cancelled.
      comboBox.SelectedIndex = comboBox.Items.IndexOf(currentSetName);
    }

    /// <summary>
    /// コンボボックスで加工方法リストの設定が変更されたとき。
    /// </summary>
    private void ComboBox_SelectedIndexChanged(object sender, EventArgs e) {
      // CurrentSetName must be set first, because SetDataGridView reads GetCurrentSet to choose
      // which items to show.
      fabricateDuctMethodSettings.CurrentSetName = comboBox.Value;
      SetDataGridView();
      SetButtonEnable();
    }

    #endregion

    #region メソッド ボタン

    /// <summary>
    /// 項目を追加します。
    /// </summary>
    private void AddButton_ButtonClick(object sender, EventArgs e) {
      // The selected item, or null if there is none, is given to the dialog as its starting
      // values.
      int selectIndex = -1;
      ValleLia.Tools.FabricateDuctMethodItem item = null;
      if (1 <= dataGridView.SelectedRows.Count) {
        selectIndex = dataGridView.SelectedRows[0].Index;
        item = dataGridView.Rows[selectIndex].Tag as ValleLia.Tools.FabricateDuctMethodItem;
      }

      // The dialog receives a clone of the current set, and null as the second argument marks this
      // as an add rather than an edit.
      OptionRectDuctMethodAddDialog dialog = new OptionRectDuctMethodAddDialog(fabricateDuctMethodSettings.GetCurrentSet().Clone(), null);
      dialog.Initialize(item);

      // 項目の追加
      if (ValleLia.Application.ModalDialog.Show(dialog, "OptionRectDuctMethodAddDialog.DialogSize") == DialogResult.OK) {
        ValleLia.Tools.FabricateDuctMethodItem addItem = dialog.GetItem();
        int row;
        // The new row goes just after the selection, but never after the last row; with 4 rows, a
        // selection at index 1 inserts at 2, and a selection at the last row or no selection
        // inserts at 3, so the last row stays last.
        if (selectIndex != -1 && selectIndex != dataGridView.RowCount - 1) {
          row = selectIndex + 1;
        }
        else {
          row = dataGridView.RowCount - 1;
        }
        dataGridView.Rows.Insert(row);
        SetRow(row, addItem);
        dataGridView.Rows[row].Selected = true;
        // Rebuilds the set so it includes the new item in its grid position.
        UpdateCurrentSet();
      }
    }

    /// <summary>
    /// 項目を変更します。
    /// </summary>
    private void EditButton_ButtonClick(object sender, EventArgs e) {
      // Nothing happens without a selected row, which also covers double-clicks that reach here
      // without a selection.
      if (1 > dataGridView.SelectedRows.Count) {
        return;
      }
      int rowIndex = dataGridView.SelectedRows[0].Index;
      if (rowIndex < 0) {
        return;
      }
      ValleLia.Tools.FabricateDuctMethodItem selectItem = dataGridView.Rows[rowIndex].Tag as ValleLia.Tools.FabricateDuctMethodItem;

      // Passing selectItem as the second argument tells the dialog which existing item is being
      // edited.
      OptionRectDuctMethodAddDialog dialog = new OptionRectDuctMethodAddDialog(fabricateDuctMethodSettings.GetCurrentSet().Clone(), selectItem);
      dialog.Initialize(selectItem);

      // 項目の変更
      if (ValleLia.Application.ModalDialog.Show(dialog, "OptionRectDuctMethodAddDialog.DialogSize") == DialogResult.OK) {
        ValleLia.Tools.FabricateDuctMethodItem addItem = dialog.GetItem();
        // The edited item replaces both the cells and the Tag of the same row, so the row keeps
        // its position.
        SetRow(rowIndex, addItem);
        UpdateCurrentSet();
      }
    }

    /// <summary>
    /// 項目を削除します。
    /// </summary>
    private void DeleteButton_ButtonClick(object sender, EventArgs e) {
      if (1 > dataGridView.SelectedRows.Count) {
        return;
      }
      int rowIndex = dataGridView.SelectedRows[0].Index;

      // 選択位置の確認
      if (rowIndex < 0 || rowIndex == dataGridView.RowCount - 1) {
        return;
      }
      ValleLia.Tools.FabricateDuctMethodItem downItem = dataGridView.Rows[rowIndex].Tag as ValleLia.Tools.FabricateDuctMethodItem;
      if (downItem.IsDefaultTarget()) {
        return;
      }

      // 削除
      dataGridView.Rows.RemoveAt(rowIndex);
      // The button states are refreshed for whichever row becomes selected after the removal,
      // before the set is rebuilt.
      SetButtonEnable();
      UpdateCurrentSet();
    }

    /// <summary>
    /// 選択項目を上に移動します。
    /// </summary>
    private void UpButton_Click(object sender, EventArgs e) {

      if (1 > dataGridView.SelectedRows.Count) {
        return;
      }
      int rowIndex = dataGridView.SelectedRows[0].Index;
      // The first row has nothing above it to swap with.
      if (rowIndex <= 0) {
        return;
      }

      DataGridViewRow row = dataGridView.Rows[rowIndex];
      DataGridViewRow swapRow = dataGridView.Rows[rowIndex - 1];
      ValleLia.Tools.FabricateDuctMethodItem item = row.Tag as ValleLia.Tools.FabricateDuctMethodItem;
      ValleLia.Tools.FabricateDuctMethodItem swapItem = swapRow.Tag as ValleLia.Tools.FabricateDuctMethodItem;

      // Neither a default-target item nor its neighbour may be moved, so default rows keep their
      // place.
      if (item.IsDefaultTarget() || swapItem.IsDefaultTarget()) {
        return;
      }

      // 上に移動
      dataGridView.Rows.RemoveAt(rowIndex);
      dataGridView.Rows.Insert(rowIndex - 1, row);
      dataGridView.Rows[rowIndex - 1].Selected = true;
      UpdateCurrentSet();
    }

    /// <summary>
    /// 選択項目を下に移動します。
    /// </summary>
    private void DownButton_Click(object sender, EventArgs e) {
      if (1 > dataGridView.SelectedRows.Count) {
        return;
      }
      int rowIndex = dataGridView.SelectedRows[0].Index;
      // The last row has nothing below it to swap with.
      if (rowIndex >= dataGridView.Rows.Count - 1) {
        return;
      }

      DataGridViewRow row = dataGridView.Rows[rowIndex];
      DataGridViewRow swapRow = dataGridView.Rows[rowIndex + 1];
      ValleLia.Tools.FabricateDuctMethodItem item = row.Tag as ValleLia.Tools.FabricateDuctMethodItem;
      ValleLia.Tools.FabricateDuctMethodItem swapItem = swapRow.Tag as ValleLia.Tools.FabricateDuctMethodItem;

      if (item.IsDefaultTarget() || swapItem.IsDefaultTarget()) {
        return;
      }

      // 下に移動
      dataGridView.Rows.RemoveAt(rowIndex);
      dataGridView.Rows.Insert(rowIndex + 1, row);
      dataGridView.Rows[rowIndex + 1].Selected = true;
      UpdateCurrentSet();
    }

    #endregion

    #region DataGridView イベントハンドラ

    /// <summary>
    /// Keeps the buttons in step with the selected row.
    /// </summary>
    void DataGridView_SelectionChanged(object sender, EventArgs e) {
      SetButtonEnable();
    }

    /// <summary>
    /// A double-click on a data cell behaves like the edit button for the selected row.
    /// </summary>
    void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
      // ヘッダクリックは無視する
      if (e.RowIndex < 0) {
        // A row index below zero means the header was clicked.
        return;
      }
      this.EditButton_ButtonClick(sender, e);
    }

    void DataGridView_RowsMove(object sender, DataGridViewRowsMoveEventArgs e) {
      // 並べ替えの移動
      int source = e.RowIndexes[0];
      int target = e.TargetRowIndex;
      // For a downward drag, the row compared is the one just above the drop index; dragging row 1
      // to index 4 compares rows 1 and 3.
      if (source < target) {
        target -= 1;
      }
      ValleLia.Tools.FabricateDuctMethodItem sourceItem = dataGridView.Rows[source].Tag as ValleLia.Tools.FabricateDuctMethodItem;
      ValleLia.Tools.FabricateDuctMethodItem targetItem = dataGridView.Rows[target].Tag as ValleLia.Tools.FabricateDuctMethodItem;
      if (sourceItem.IsDefaultTarget() || targetItem.IsDefaultTarget()) {
        // Cancels the drag when the moved row or the row it would be placed next to is a default
        // target.
        e.RowsMove = false;
      }
    }

    /// <summary>
    /// Runs after a drag move completes, so the set takes the grid's new order.
    /// </summary>
    void DataGridView_RowsMoveInserted(object sender, DataGridViewRowsMoveInsertEventArgs e) {
      UpdateCurrentSet();
    }
    #endregion

  }
}
