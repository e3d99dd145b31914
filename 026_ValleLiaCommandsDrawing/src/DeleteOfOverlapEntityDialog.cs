/*
 * Lets the user rank drawings so that, inside each group of overlapping entities, entities are
 * kept or listed for deletion by rank. Entities are grouped either by drawing file name or by
 * layer group, and the first entity of the best-ranked drawing present is kept while the others
 * become deletion rows. OnShown restores saved rank orders from Application.Parameters and calls
 * InitLeaveLayer, which fills the rank grid and then calls SetDataGridViewDeleteEntity to build
 * the deletion rows. Reordering ranks or switching the radio buttons goes through the ReNew
 * methods, which rebuild rows or restore them from per-mode caches of the name order and the rows.
 * SetOverLapEntities must be called before showing; GetDeleteEntities and GetLeaveNames read the
 * result, and OnClosing saves the order on OK.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
  /// <summary>
  /// Form whose OK and Cancel buttons close it with the matching DialogResult; the nested
  /// OverlapEntityList, CreateOverlapEntityRow and LayerInfo types hold row data, order the
  /// deletion rows and order the rank names.
  /// </summary>
  public class DeleteOfOverlapEntityDialog : Form
  {
    #region メンバー
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.RadioButton radioButtonLayerGroup;
    private System.Windows.Forms.RadioButton radioButtonFileName;
    private System.Windows.Forms.Label label2;
    private ValleLia.Forms.Controls.FlatButton upButton;
    private ValleLia.Forms.Controls.FlatButton downButton;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label labelDeleteEntityCount;
    private System.Windows.Forms.Panel panel2;
    /// <summary>
    /// Deletion grid, whose cells the code reads by index: 0 entity type name, 1 kept display name
    /// (Tag: kept OverlapEntityList), 2 kept layer name, 3 deleted display name (Tag: deleted
    /// OverlapEntityList), 4 layer name on the deleting side, 5 overlap count (Tag: last
    /// contributing group index), 6 rank of the keeping drawing, 7 whether the deleted entity is
    /// external.
    /// </summary>
    private ValleLia.Forms.Controls.DataGridView dataGridViewDeleteOverLapEntity;
    /// <summary>
    /// Rank grid with one text column; row order is the priority, row 0 ranking highest, and each
    /// cell text must equal a name SetDataGridViewDeleteEntity computes so IndexOf can map entities
    /// to ranks.
    /// </summary>
    private ValleLia.Forms.Controls.DataGridView dataGridViewLeaveLayer;
    private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
    private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
    private System.Windows.Forms.DataGridViewTextBoxColumn ColumnLeaveLayer;
    private System.Windows.Forms.DataGridViewTextBoxColumn ColumnLeaveLayerNonFileName;
    private System.Windows.Forms.DataGridViewTextBoxColumn ColumnDeleteLayer;
    private System.Windows.Forms.DataGridViewTextBoxColumn ColumnDeleteLayerNonFileName;
    private System.Windows.Forms.DataGridViewTextBoxColumn ColumnNum;
    private System.Windows.Forms.DataGridViewTextBoxColumn ColumnPriorty;
    private System.Windows.Forms.DataGridViewTextBoxColumn ColumnIsExternal;
    private System.ComponentModel.Container components;

    /// <summary>
    /// Command whose Database and ExternalReferenceDatabases resolve each entity's layer: entities
    /// with ExternalID 0 are looked up in Database, others in the external database with that ID.
    /// </summary>
    private Command ownerCmd;
    /// <summary>
    /// Overlap groups from SetOverLapEntities; each inner list is one overlap, and the outer index
    /// is the group number stored in cell 5's Tag.
    /// </summary>
    private List<List<Entity>> overlapEntityLists;
    /// <summary>
    /// Rank orders saved by an earlier OK and read in OnShown, one list for file-name mode and the
    /// next field for group mode.
    /// </summary>
    private List<string> prevFileNames;
    private List<string> prevGroupNames;
    /// <summary>
    /// True only while OnShown runs; it mutes the radio and reorder handlers, picks the start-up
    /// progress spans, and lets a progress cancel set DialogResult to Cancel.
    /// </summary>
    private bool isInit;
    /// <summary>
    /// True while ReNewDataGridViewForLeaveLayer runs, so SetDataGridViewDeleteEntity uses the (0,
    /// 60) and (60, 100) progress spans.
    /// </summary>
    private bool isReNew;
    /// <summary>
    /// Per-mode cache of the deletion rows last shown; switching modes re-adds these row objects
    /// instead of rebuilding, and null means that mode has not been built yet.
    /// </summary>
    private List<CreateOverlapEntityRow> createRowsForFileName;
    private List<CreateOverlapEntityRow> createRowsForLayerGroup;
    /// <summary>
    /// Per-mode cache of the rank order used to build the rows;
    /// ReNewDataGridViewForDeleteEntity(List) compares the grid against it to find a move, then
    /// overwrites it.
    /// </summary>
    private List<string> leaveLayerPlanNameForFileName;
    private List<string> leaveLayerPlanNameForLayerGroup;
    /// <summary>
    /// Upper limit on the group index processed; OnShown sets -1, meaning no limit, and with any
    /// other value groups with a larger index are skipped.
    /// </summary>
    private int prevStopIndex;
    #endregion

    #region コンストラクタ
    /// <summary>
    /// No data is loaded here; both grids stay empty until SetOverLapEntities has been called and
    /// OnShown runs.
    /// </summary>
    public DeleteOfOverlapEntityDialog(Command cmd)
    {
      InitializeComponent();

      // Runs after InitializeComponent so the font setup reaches the controls just created.
      Application.DpiHelper.SetupDefaultFont(this);

      ownerCmd = cmd;
      // Starts as an empty list, so a dialog shown without SetOverLapEntities builds empty grids
      // instead of failing on null.
      overlapEntityLists = new List<List<Entity>>();
    }
    #endregion

    #region デザイナ
    /// <summary>
    /// Designer layout: the up and down FlatButtons are bound to dataGridViewLeaveLayer as
    /// RowsUpButton and RowsDownButton and drag-drop row moves are on, both raising
    /// RowsMoveInserted; radioButtonFileName starts checked and both radio buttons share
    /// RadioButton_CheckedChanged; a double click on the deletion grid goes to the debug logger.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeleteOfOverlapEntityDialog));
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
      this.label1 = new System.Windows.Forms.Label();
      this.cancelButton = new System.Windows.Forms.Button();
      this.okButton = new System.Windows.Forms.Button();
      this.downButton = new ValleLia.Forms.Controls.FlatButton();
      this.upButton = new ValleLia.Forms.Controls.FlatButton();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.dataGridViewLeaveLayer = new ValleLia.Forms.Controls.DataGridView();
      this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.panel1 = new System.Windows.Forms.Panel();
      this.label2 = new System.Windows.Forms.Label();
      this.radioButtonLayerGroup = new System.Windows.Forms.RadioButton();
      this.radioButtonFileName = new System.Windows.Forms.RadioButton();
      this.label3 = new System.Windows.Forms.Label();
      this.labelDeleteEntityCount = new System.Windows.Forms.Label();
      this.panel2 = new System.Windows.Forms.Panel();
      this.dataGridViewDeleteOverLapEntity = new ValleLia.Forms.Controls.DataGridView();
      this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.ColumnLeaveLayer = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.ColumnLeaveLayerNonFileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.ColumnDeleteLayer = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.ColumnDeleteLayerNonFileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.ColumnNum = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.ColumnPriorty = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.ColumnIsExternal = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.groupBox1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewLeaveLayer)).BeginInit();
      this.panel1.SuspendLayout();
      this.panel2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewDeleteOverLapEntity)).BeginInit();
      this.SuspendLayout();
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // cancelButton
      // 
      resources.ApplyResources(this.cancelButton, "cancelButton");
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.UseVisualStyleBackColor = true;
      // 
      // okButton
      // 
      resources.ApplyResources(this.okButton, "okButton");
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.Name = "okButton";
      this.okButton.UseVisualStyleBackColor = true;
      // 
      // downButton
      // 
      resources.ApplyResources(this.downButton, "downButton");
      this.downButton.ButtonImageKey = "ArrowDown";
      this.downButton.FlatStyle = false;
      this.downButton.Name = "downButton";
      this.downButton.ShowImage = true;
      this.downButton.ShowText = false;
      // 
      // upButton
      // 
      resources.ApplyResources(this.upButton, "upButton");
      this.upButton.ButtonImageKey = "ArrowUp";
      this.upButton.FlatStyle = false;
      this.upButton.Name = "upButton";
      this.upButton.ShowImage = true;
      this.upButton.ShowText = false;
      // 
      // groupBox1
      // 
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add(this.dataGridViewLeaveLayer);
      this.groupBox1.Controls.Add(this.panel1);
      this.groupBox1.Controls.Add(this.upButton);
      this.groupBox1.Controls.Add(this.downButton);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // dataGridViewLeaveLayer
      // 
      this.dataGridViewLeaveLayer.AllowDrop = true;
      this.dataGridViewLeaveLayer.AllowUserToAddRows = false;
      this.dataGridViewLeaveLayer.AllowUserToDeleteRows = false;
      this.dataGridViewLeaveLayer.AllowUserToResizeRows = false;
      resources.ApplyResources(this.dataGridViewLeaveLayer, "dataGridViewLeaveLayer");
      this.dataGridViewLeaveLayer.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
      this.dataGridViewLeaveLayer.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
      this.dataGridViewLeaveLayer.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridViewLeaveLayer.ColumnHeadersVisible = false;
      this.dataGridViewLeaveLayer.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1});
      this.dataGridViewLeaveLayer.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.None;
      this.dataGridViewLeaveLayer.EnabledRowsMoveInsertByDragDrop = true;
      this.dataGridViewLeaveLayer.MultiSelect = false;
      this.dataGridViewLeaveLayer.Name = "dataGridViewLeaveLayer";
      this.dataGridViewLeaveLayer.NotSelectColumns = new int[0];
      this.dataGridViewLeaveLayer.ReadOnly = true;
      this.dataGridViewLeaveLayer.RowHeadersVisible = false;
      this.dataGridViewLeaveLayer.RowsDownButton = this.downButton;
      this.dataGridViewLeaveLayer.RowsUpButton = this.upButton;
      this.dataGridViewLeaveLayer.RowTemplate.Height = 21;
      this.dataGridViewLeaveLayer.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.dataGridViewLeaveLayer.RowsMoveInserted += new ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventHandler(this.DataGridViewLeaveLayer_RowsMoveInserted);
      // 
      // dataGridViewTextBoxColumn1
      // 
      this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
      this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
      this.dataGridViewTextBoxColumn1.ReadOnly = true;
      this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // panel1
      // 
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Controls.Add(this.label2);
      this.panel1.Controls.Add(this.radioButtonLayerGroup);
      this.panel1.Controls.Add(this.radioButtonFileName);
      this.panel1.Name = "panel1";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // radioButtonLayerGroup
      // 
      resources.ApplyResources(this.radioButtonLayerGroup, "radioButtonLayerGroup");
      this.radioButtonLayerGroup.Name = "radioButtonLayerGroup";
      this.radioButtonLayerGroup.UseVisualStyleBackColor = true;
      this.radioButtonLayerGroup.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
      // 
      // radioButtonFileName
      // 
      resources.ApplyResources(this.radioButtonFileName, "radioButtonFileName");
      this.radioButtonFileName.Checked = true;
      this.radioButtonFileName.Name = "radioButtonFileName";
      this.radioButtonFileName.TabStop = true;
      this.radioButtonFileName.UseVisualStyleBackColor = true;
      this.radioButtonFileName.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // labelDeleteEntityCount
      // 
      resources.ApplyResources(this.labelDeleteEntityCount, "labelDeleteEntityCount");
      this.labelDeleteEntityCount.Name = "labelDeleteEntityCount";
      // 
      // panel2
      // 
      resources.ApplyResources(this.panel2, "panel2");
      this.panel2.Controls.Add(this.label3);
      this.panel2.Controls.Add(this.labelDeleteEntityCount);
      this.panel2.Name = "panel2";
      // 
      // dataGridViewDeleteOverLapEntity
      // 
      this.dataGridViewDeleteOverLapEntity.AllowUserToAddRows = false;
      this.dataGridViewDeleteOverLapEntity.AllowUserToDeleteRows = false;
      this.dataGridViewDeleteOverLapEntity.AllowUserToResizeRows = false;
      resources.ApplyResources(this.dataGridViewDeleteOverLapEntity, "dataGridViewDeleteOverLapEntity");
      this.dataGridViewDeleteOverLapEntity.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
      this.dataGridViewDeleteOverLapEntity.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
      this.dataGridViewDeleteOverLapEntity.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridViewDeleteOverLapEntity.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.ColumnLeaveLayer,
            this.ColumnLeaveLayerNonFileName,
            this.ColumnDeleteLayer,
            this.ColumnDeleteLayerNonFileName,
            this.ColumnNum,
            this.ColumnPriorty,
            this.ColumnIsExternal});
      this.dataGridViewDeleteOverLapEntity.EnabledDragAutoFillMode = ValleLia.Forms.Controls.DataGridViewDragAutoFillMode.None;
      this.dataGridViewDeleteOverLapEntity.MultiSelect = false;
      this.dataGridViewDeleteOverLapEntity.Name = "dataGridViewDeleteOverLapEntity";
      this.dataGridViewDeleteOverLapEntity.NotSelectColumns = new int[0];
      this.dataGridViewDeleteOverLapEntity.RowHeadersVisible = false;
      this.dataGridViewDeleteOverLapEntity.RowsDownButton = null;
      this.dataGridViewDeleteOverLapEntity.RowsUpButton = null;
      this.dataGridViewDeleteOverLapEntity.RowTemplate.Height = 21;
      this.dataGridViewDeleteOverLapEntity.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.dataGridViewDeleteOverLapEntity.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridViewDeleteOverLapEntity_CellDoubleClick);
      // 
      // Column1
      // 
      this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
      resources.ApplyResources(this.Column1, "Column1");
      this.Column1.Name = "Column1";
      this.Column1.ReadOnly = true;
      this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // ColumnLeaveLayer
      // 
      this.ColumnLeaveLayer.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.ColumnLeaveLayer, "ColumnLeaveLayer");
      this.ColumnLeaveLayer.Name = "ColumnLeaveLayer";
      this.ColumnLeaveLayer.ReadOnly = true;
      this.ColumnLeaveLayer.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // ColumnLeaveLayerNonFileName
      // 
      resources.ApplyResources(this.ColumnLeaveLayerNonFileName, "ColumnLeaveLayerNonFileName");
      this.ColumnLeaveLayerNonFileName.Name = "ColumnLeaveLayerNonFileName";
      this.ColumnLeaveLayerNonFileName.ReadOnly = true;
      // 
      // ColumnDeleteLayer
      // 
      this.ColumnDeleteLayer.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.ColumnDeleteLayer, "ColumnDeleteLayer");
      this.ColumnDeleteLayer.Name = "ColumnDeleteLayer";
      this.ColumnDeleteLayer.ReadOnly = true;
      this.ColumnDeleteLayer.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // ColumnDeleteLayerNonFileName
      // 
      resources.ApplyResources(this.ColumnDeleteLayerNonFileName, "ColumnDeleteLayerNonFileName");
      this.ColumnDeleteLayerNonFileName.Name = "ColumnDeleteLayerNonFileName";
      this.ColumnDeleteLayerNonFileName.ReadOnly = true;
      // 
      // ColumnNum
      // 
      this.ColumnNum.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
      this.ColumnNum.DefaultCellStyle = dataGridViewCellStyle1;
      this.ColumnNum.FillWeight = 50F;
      resources.ApplyResources(this.ColumnNum, "ColumnNum");
      this.ColumnNum.Name = "ColumnNum";
      this.ColumnNum.ReadOnly = true;
      this.ColumnNum.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // ColumnPriorty
      // 
      resources.ApplyResources(this.ColumnPriorty, "ColumnPriorty");
      this.ColumnPriorty.Name = "ColumnPriorty";
      this.ColumnPriorty.ReadOnly = true;
      // 
      // ColumnIsExternal
      // 
      resources.ApplyResources(this.ColumnIsExternal, "ColumnIsExternal");
      this.ColumnIsExternal.Name = "ColumnIsExternal";
      this.ColumnIsExternal.ReadOnly = true;
      // 
      // DeleteOfOverlapEntityDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.cancelButton;
      this.Controls.Add(this.label1);
      this.Controls.Add(this.dataGridViewDeleteOverLapEntity);
      this.Controls.Add(this.panel2);
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.okButton);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "DeleteOfOverlapEntityDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.groupBox1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewLeaveLayer)).EndInit();
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.panel2.ResumeLayout(false);
      this.panel2.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewDeleteOverLapEntity)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// On explicit disposal, releases the designer component container when one exists, before the
    /// base form disposes its controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion

    #region ダイアログの表示結果で図面名ごとに削除するか図面グループごとに削除するかをする
    /// <summary>
    /// ダイアログの表示結果で図面名ごとに削除するか図面グループごとに削除するかをする
    /// </summary>
    public bool IsLayerFileName
    {
      // Checking one radio button unchecks the other in the same panel and raises
      // RadioButton_CheckedChanged, which rebuilds the grids unless isInit is set.
      set
      {
        if (value)
        {
          radioButtonFileName.Checked = true;
        }
        else
        {
          radioButtonLayerGroup.Checked = true;
        }
      }

      get
      {
        // Only the file-name button is read; whenever it is unchecked the dialog counts as being
        // in group mode.
        return radioButtonFileName.Checked;
      }
    }
    #endregion

    #region 表示する属性情報
    /// <summary>
    /// 表示する属性情報
    /// </summary>
    /// <param name="entityLists">表示する属性情報</param>
    public void SetOverLapEntities(List<List<Entity>> entityLists)
    {
      // The list is kept by reference, not copied, and must be set before the dialog is shown
      // because OnShown builds both grids from it.
      overlapEntityLists = entityLists;
    }
    #endregion

    #region 残す要素のリスト
    /// <summary>
    /// 残す要素のリスト
    /// </summary>
    /// <returns>残す要素のリスト</returns>
    public List<string> GetLeaveNames()
    {
      // Returns the rank grid's texts top to bottom, so a name's index in the result is its rank,
      // 0 being highest; an empty grid gives an empty list.
      int i;
      List<string> names = new List<string>();
      for (i = 0; i < dataGridViewLeaveLayer.RowCount; i++)
      {
        string name = dataGridViewLeaveLayer.Rows[i].Cells[0].Value.ToString();
        names.Add(name);
      }
      return names;
    }
    #endregion

    #region 削除する要素
    /// <summary>
    /// 削除する要素
    /// </summary>
    /// <returns>削除する要素</returns>
    public DbEntities GetDeleteEntities()
    {
      // Gathers, across all rows, the entities in each row's cell 3 Tag, leaving out those whose
      // IsExternal is true, which matches the total shown in labelDeleteEntityCount.
      int i, j;
      DbEntities entities = new DbEntities();
      for (j = 0; j < dataGridViewDeleteOverLapEntity.RowCount; j++)
      {
        if (dataGridViewDeleteOverLapEntity.Rows[j].Cells[3].Tag is OverlapEntityList deleteEntityList)
        {
          for (i = 0; i < deleteEntityList.Count(); i++)
          {
            if (!deleteEntityList.get_Item(i).IsExternal)
            {
              entities.Add(deleteEntityList.get_Item(i));
            }
          }
        }
      }
      return entities;
    }
    #endregion

    #region 更新

    #region 表示情報を更新する
    /// <summary>
    /// 表示情報を更新する
    /// </summary>
    /// <param name="changedPriortyOfPlan">順位が変わった図面の順位(-1の場合は全て更新する)</param>
    private void SetDataGridViewDeleteEntity(int changedPriortyOfPlan)
    {
      // The count panel is hidden during the rebuild and shown again with the new total at the
      // end.
      panel2.Visible = false;
      // j stays -2 on a full rebuild, where it is not used; on a partial rebuild it holds the grid
      // index where the removed rows of the two swapped ranks began, and new rows are inserted
      // there.
      int j = -2;
      if (changedPriortyOfPlan == -1)
      {// 全て更新する場合
        dataGridViewDeleteOverLapEntity.Rows.Clear();
      }
      else
      {// 前後1つ順位が変更する場合
        j = RemovePriortyDataGridView(changedPriortyOfPlan);//削除する要素
        // No row of either rank was in the grid, so nothing is replaced and the method ends before
        // the progress bar or cursor is touched.
        if (j == -1)
        {
          return;
        }
      }
      // Span pairs by case: start-up uses (65, 90) then (90, 100), following InitLeaveLayer's (50,
      // 55) and (55, 65); a restore uses (0, 60) then (60, 100); any other call uses (40, 80) then
      // (80, 100).
      if (isInit)
      {
        Application.ProgressBar.Start(true, "準備中", 65, 90, 0, overlapEntityLists.Count, 1, 1000, "重複要素の削除", this);
      }
      else if (isReNew)
      {
        Application.ProgressBar.Start(false, "準備中", 0, 60, 0, overlapEntityLists.Count, 1, 1000, "重複要素の削除", this);
      }
      else
      {
        Application.ProgressBar.Start(false, "準備中", 40, 80, 0, overlapEntityLists.Count, 1, 1000, "重複要素の削除", this);
      }

      var prevCursor = this.Cursor;
      this.Cursor = Application.Cursors["WaitCursor"];
      List<string> names;
      // The rank order is read from the grid only the first time a mode is built; later calls use
      // the cached list, so the ReNew methods must keep grid and cache in step.
      if (IsLayerFileName)
      {
        if (leaveLayerPlanNameForFileName == null)
        {
          leaveLayerPlanNameForFileName = new List<string>();
          leaveLayerPlanNameForFileName.AddRange(GetLeaveNames());//残す要素のリスト
        }
        names = leaveLayerPlanNameForFileName;
      }
      else
      {
        if (leaveLayerPlanNameForLayerGroup == null)
        {
          leaveLayerPlanNameForLayerGroup = new List<string>();
          leaveLayerPlanNameForLayerGroup.AddRange(GetLeaveNames());//残す要素のリスト
        }
        names = leaveLayerPlanNameForLayerGroup;
      }
      List<DataGridViewRow> rows = new List<DataGridViewRow>();
      for (int i = 0; i < overlapEntityLists.Count; i++)
      {
        if (prevStopIndex != -1 && i > prevStopIndex)
        {
          break;
        }
        // dic buckets this group's entities by rank, the rank being the index of the entity's
        // drawing name in names; IndexOf returns -1 for a name missing from the list, and the rank
        // loops below start at 0, so such entities produce no rows.
        Dictionary<int, OverlapEntityList> dic = new Dictionary<int, OverlapEntityList>();
        List<Entity> entities = overlapEntityLists[i];
        for (int k = 0; k < entities.Count; k++)
        {
          Entity list = entities[k];
          string layerName;
          // External entities are named after their external reference in file mode or their layer
          // group in group mode, wrapped in the same 外部参照図面「」 form as LayerInfo.DisplayName, so
          // the text matches the rank grid.
          if (list.ExternalID != 0)
          {
            var db = ownerCmd.ExternalReferenceDatabases.Find(list.ExternalID).Database;
            // An entity whose layer is not found in its database goes into no bucket and gets no
            // row.
            if (db.Layers.Contains(list.LayerID))
            {
              Layer excurrentLayer = db.Layers.FindLayer(list.LayerID);
              if (IsLayerFileName)
              {
                layerName = "外部参照図面「" + db.ExternalReferenceName + "」";
              }
              else
              {
                layerName = "外部参照図面「" + excurrentLayer.GroupName + "」";
              }
              string displayName = excurrentLayer.Name + "(" + layerName + ")";
              int index;
              index = names.IndexOf(layerName);
              if (dic.ContainsKey(index))
              {
                dic[index].Add(list, excurrentLayer, displayName);
              }
              else
              {
                OverlapEntityList overlapEntityList = new OverlapEntityList();
                overlapEntityList.Add(list, excurrentLayer, displayName);
                dic[index] = overlapEntityList;
              }
            }
          }
          else
          {
            var db = ownerCmd.Database;
            if (db.Layers.Contains(list.LayerID))
            {
              Layer currentLayer = db.Layers.FindLayer(list.LayerID);

              // In file mode, layers without a file name belong to the current drawing and are
              // ranked under the 現在の図面 label that InitLeaveLayer adds to the rank grid.
              if (IsLayerFileName)
              {
                layerName = currentLayer.Filename;
                if (string.IsNullOrEmpty(layerName))
                {
                  layerName = "現在の図面";
                }
              }
              else
              {
                layerName = currentLayer.GroupName;
              }
              // The grid shows a different text from the ranking name: file mode uses the layer's
              // LayerNameWithFileName, group mode appends the group in brackets.
              string displayName;
              if (IsLayerFileName)
              {
                displayName = currentLayer.LayerNameWithFileName;
              }
              else
              {
                displayName = currentLayer.Name + "(" + layerName + ")";
              }
              int index;
              index = names.IndexOf(layerName);
              // Entities of the same rank share one OverlapEntityList in the group's order, and
              // its first entity is the one kept for that rank.
              if (dic.ContainsKey(index))
              {
                dic[index].Add(list, currentLayer, displayName);
              }
              else
              {
                OverlapEntityList overlapEntityList = new OverlapEntityList();
                overlapEntityList.Add(list, currentLayer, displayName);
                dic[index] = overlapEntityList;
              }
            }
          }
        }

        // dic2 records, per ExternalID, the IDs already given a deletion row in this group, so an
        // entity reachable from several ranks is listed once, under the best rank that reaches it.
        // With ranks 0, 1 and 2 present, rank-2 entities are claimed while key1 is 0, and the key1
        // = 1 pass skips them.
        UInt32CollectionDictionary dic2 = new UInt32CollectionDictionary();
        for (int key1 = 0; key1 < names.Count; key1++)
        {
          if (dic.ContainsKey(key1))
          {
            // For a swap of adjacent ranks the ranks up to changedPriortyOfPlan+1 are walked so
            // dic2 sees every higher-ranked claim; rows for other ranks stay in the grid
            // untouched.
            if (changedPriortyOfPlan == -1 || key1 <= changedPriortyOfPlan + 1)
            {
              // key2 starts at key1, so a rank never deletes entities of a better rank.
              for (int key2 = key1; key2 < names.Count; key2++)
              {
                if (dic.ContainsKey(key2))
                {
                  OverlapEntityList otherGroup = dic[key2];
                  for (int i3 = 0; i3 < otherGroup.Count(); i3++)
                  {
                    // Skipping index 0 only when key1 equals key2 leaves out the kept entity
                    // itself, while its other copies from the same rank still get rows.
                    if (key1 != key2 || i3 != 0)
                    {
                      DataGridViewRow dataGridViewRow = new DataGridViewRow();
                      //残す要素
                      DataGridViewTextBoxCell cell = new DataGridViewTextBoxCell();
                      OverlapEntityList overlapEntityList = dic[key1];
                      // Rows are labelled with the type of the kept entity; when
                      // Application.EntityInfos has no entry for it, no row is built and the
                      // deleted entity is not marked in dic2.
                      EntityInfo entityInfo1 = Application.EntityInfos[overlapEntityList.get_Item(0).TargetEntityType];
                      if (!(entityInfo1 is null))
                      {
                        cell.Value = entityInfo1.Name;
                        dataGridViewRow.Cells.Add(cell);

                        cell = new DataGridViewTextBoxCell();
                        // The indexer returns the stored display name, not the entity; the Tag
                        // gets a new list holding every entity of rank key1, so merging rows adds
                        // to that copy and leaves dic untouched.
                        cell.Value = overlapEntityList[0];
                        OverlapEntityList keptList = new OverlapEntityList();
                        keptList.Add(overlapEntityList);
                        cell.Tag = keptList;//属性情報
                        dataGridViewRow.Cells.Add(cell);

                        cell = new DataGridViewTextBoxCell();
                        cell.Value = overlapEntityList.get_EntityLayers(0).Name;
                        cell.Tag = overlapEntityList.get_EntityLayers(0);//属性情報
                        dataGridViewRow.Cells.Add(cell);

                        //削除する要素
                        cell = new DataGridViewTextBoxCell();
                        // Each new row starts with exactly one deleted entity in its Tag; merging
                        // through GetSameInfoRow adds more.
                        cell.Value = otherGroup[i3];
                        OverlapEntityList deletedList = new OverlapEntityList();
                        deletedList.Add(otherGroup.get_Item(i3), otherGroup.get_EntityLayers(i3), otherGroup[i3]);
                        cell.Tag = deletedList;//属性情報
                        dataGridViewRow.Cells.Add(cell);

                        cell = new DataGridViewTextBoxCell();
                        // Column 4 shows the layer of rank key2's first entity, which need not be
                        // the layer of the deleted entity at i3.
                        cell.Value = otherGroup.get_EntityLayers(0).Name;
                        cell.Tag = otherGroup.get_EntityLayers(0);//属性情報
                        dataGridViewRow.Cells.Add(cell);

                        // Cells 5 to 7 are added only for an entity not yet claimed; for a claimed
                        // entity the five-cell row is dropped, as it is never added to rows.
                        if (!dic2.ContainsKey(otherGroup.get_Item(i3).ExternalID) || !dic2[otherGroup.get_Item(i3).ExternalID].Contains(otherGroup.get_Item(i3).ID))
                        {
                          cell = new DataGridViewTextBoxCell();
                          // The count starts at 1 for the kept entity, and the deleted one is
                          // added below; the Tag holds group index i so later merges can tell when
                          // a new group contributes.
                          cell.Value = 1;
                          cell.Tag = i.ToString();//順番
                          dataGridViewRow.Cells.Add(cell);

                          cell = new DataGridViewTextBoxCell();
                          cell.Value = key1;//順位
                          dataGridViewRow.Cells.Add(cell);

                          cell = new DataGridViewTextBoxCell();
                          cell.Value = otherGroup.get_Item(i3).IsExternal;
                          dataGridViewRow.Cells.Add(cell);

                          // External deleted entities are greyed out; they stay listed, but
                          // GetDeleteEntities and the total leave them out.
                          if (otherGroup.get_Item(i3).IsExternal)
                          {
                            System.Drawing.Color byColor;
                            byColor = System.Drawing.Color.Gray;
                            dataGridViewRow.DefaultCellStyle.ForeColor = byColor;
                          }
                          // Rows that match in every cell except the count are merged, so repeated
                          // overlaps of the same kind between the same drawings appear once with a
                          // larger count.
                          DataGridViewRow sameRow = GetSameInfoRow(rows, dataGridViewRow);
                          if (sameRow != null)
                          {
                            OverlapEntityList overlapEntityList1 = sameRow.Cells[1].Tag as OverlapEntityList;
                            // Searches the merged row's kept list for an entity whose base point
                            // is near this group's kept entity; on the first match this group's
                            // kept entities are appended there and the search stops.
                            for (int j4 = 0; j4 < overlapEntityList1.Count(); j4++)
                            {
                              Math.Point p, samePoint;
                              Entity entity1 = overlapEntityList.get_Item(0);
                              Entity entity2 = overlapEntityList1.get_Item(j4);

                              if (entity1 != null && entity2 != null)
                              {
                                samePoint = entity2.BasePoint;
                                p = entity1.BasePoint;
                                if (!p.IsNear(samePoint))
                                {
                                  continue;
                                }
                              }
                              else
                              {
                                CommonEntity entity = overlapEntityList.get_Item(0) as CommonEntity;
                                Math.Point prev = (overlapEntityList1.get_Item(j4) as CommonEntity).BasePoint;
                                p = entity.BasePoint;
                                if (!p.IsNear(prev))
                                {
                                  continue;
                                }
                              }

                              overlapEntityList1.Add(overlapEntityList);
                              break;
                            }

                            ((OverlapEntityList)sameRow.Cells[1].Tag).Add(overlapEntityList);
                            ((OverlapEntityList)sameRow.Cells[3].Tag).Add(otherGroup.get_Item(i3), otherGroup.get_EntityLayers(i3), otherGroup[i3]);
                            // Worked count: a new row from group 0 holds 2; another deleted entity
                            // from group 0 adds 1, giving 3; one from group 1 adds 1 and, because
                            // the Tag 0 differs from 1, 1 more for the new kept entity, giving 5
                            // with Tag set to 1.
                            int wcount = StringConvert.ToInt32(sameRow.Cells[5].Value.ToString()) + 1;
                            if (StringConvert.ToInt32(sameRow.Cells[5].Tag.ToString()) != i)
                            {//同じ図面からの要素でない場合
                              wcount++;
                              sameRow.Cells[5].Tag = i;
                            }
                            sameRow.Cells[5].Value = wcount;
                          }
                          else
                          {
                            // A new row's count becomes 2, covering the kept entity and the first
                            // deleted one; it is stored as text and read back through ToString, so
                            // string and int values both parse.
                            int count = StringConvert.ToInt32(dataGridViewRow.Cells[5].Value.ToString()) + 1;
                            dataGridViewRow.Cells[5].Value = count.ToString();//重複件数
                            rows.Add(dataGridViewRow);
                          }
                          // Marks the entity as claimed for this group, creating the ID collection
                          // for its ExternalID on first use.
                          if (dic2.ContainsKey(otherGroup.get_Item(i3).ExternalID))
                          {
                            UInt32Collection ids = dic2[otherGroup.get_Item(i3).ExternalID];
                            if (!ids.Contains(otherGroup.get_Item(i3).ID))
                            {
                              ids.Add(otherGroup.get_Item(i3).ID);
                            }
                          }
                          else
                          {
                            UInt32Collection ids = new UInt32Collection();
                            ids.Add(otherGroup.get_Item(i3).ID);
                            dic2[otherGroup.get_Item(i3).ExternalID] = ids;
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
        // During start-up, a true result from either progress call sets DialogResult to Cancel and
        // stops building; at other times the loop always runs to the end.
        if ((Application.ProgressBar.PerformStep() || Application.ProgressBar.IsCancel()) && isInit)
        {
          DialogResult = DialogResult.Cancel;
          break;
        }
      }
      Application.ProgressBar.End();
      if (isInit)
      {
        Application.ProgressBar.Start(true, "準備中", 90, 100, 0, rows.Count, 1, 1000, "重複要素の削除", this);
      }
      else if (isReNew)
      {
        Application.ProgressBar.Start(false, "準備中", 60, 100, 0, rows.Count, 1, 1000, "重複要素の削除", this);
      }
      else
      {
        Application.ProgressBar.Start(false, "準備中", 80, 100, 0, rows.Count, 1, 1000, "重複要素の削除", this);
      }

      // Rows are wrapped so List.Sort can use CreateOverlapEntityRow.CompareTo: by rank, then type
      // name, then kept and deleted names descending.
      List<CreateOverlapEntityRow> createRows = new List<CreateOverlapEntityRow>();
      for (int i = 0; i < rows.Count; i++)
      {
        CreateOverlapEntityRow createRow = new CreateOverlapEntityRow();
        createRow.Row = rows[i];
        createRows.Add(createRow);
        Application.ProgressBar.PerformStep();
      }
      createRows.Sort();

      // The current mode's row cache is replaced with an empty list; a full rebuild fills it
      // below, while after a partial rebuild ReNewDataGridViewForDeleteEntity(List) refills it
      // from the grid.
      if (IsLayerFileName)
      {
        createRowsForFileName = new List<CreateOverlapEntityRow>();
      }
      else
      {
        createRowsForLayerGroup = new List<CreateOverlapEntityRow>();
      }
      int count1 = 0;
      for (int i = 0; i < createRows.Count; i++)
      {
        // On a partial rebuild only rows of the two swapped ranks are inserted, each at index j
        // where RemovePriortyDataGridView took out the old ones; rows of other ranks stay in
        // place.
        if (changedPriortyOfPlan != -1)
        {
          int prioryOfPlan = StringConvert.ToInt32(createRows[i].Row.Cells[6].Value.ToString());
          if (prioryOfPlan == changedPriortyOfPlan || prioryOfPlan == changedPriortyOfPlan + 1)
          {
            dataGridViewDeleteOverLapEntity.Rows.Insert(j, createRows[i].Row);
          }
        }
        else
        {
          dataGridViewDeleteOverLapEntity.Rows.Add(createRows[i].Row);
          if (IsLayerFileName)
          {
            createRowsForFileName.Add(createRows[i]);
          }
          else
          {
            createRowsForLayerGroup.Add(createRows[i]);
          }
          // The grid was cleared at the start, so Rows[i] is the row just added; only rows whose
          // column 7 reads False add their deleted entities to the total.
          if (dataGridViewDeleteOverLapEntity.Rows[i].Cells[3].Tag is OverlapEntityList overlap)
          {
            if (!StringConvert.ToBoolean(dataGridViewDeleteOverLapEntity.Rows[i].Cells[7].Value.ToString()))
            {
              count1 += overlap.Count();
            }
          }
          else
          {
            continue;
          }
        }
        if ((Application.ProgressBar.PerformStep() || Application.ProgressBar.IsCancel()) && isInit)
        {
          DialogResult = DialogResult.Cancel;
          break;
        }
      }
      panel2.Visible = true;
      // The total equals the number of entities GetDeleteEntities would return, followed by the 点
      // unit.
      labelDeleteEntityCount.Text = count1 + "点";
      Application.ProgressBar.End();
      this.Cursor = prevCursor;
    }

    /// <summary>
    /// 表示情報を更新する
    /// </summary>
    private void SetDataGridViewDeleteEntity()
    {
      // Full rebuild: -1 clears the deletion grid and builds rows for all ranks.
      SetDataGridViewDeleteEntity(-1);
    }
    #endregion

    #region 残す要素の表示をする
    /// <summary>
    /// 残す要素の表示をする
    /// </summary>
    private void InitLeaveLayer()
    {
      // Builds the rank grid in three parts: saved names that still occur, in saved order; then
      // new names of the own drawing, with 現在の図面 first and the rest sorted; then new external
      // names, sorted. It ends by rebuilding the deletion grid.
      var prevCursor = this.Cursor;
      this.Cursor = Application.Cursors["WaitCursor"];
      dataGridViewLeaveLayer.Rows.Clear();
      // layers holds every name already placed, so a name is added at most once across all three
      // parts.
      StringCollection layers = new StringCollection();
      List<string> prev;
      if (IsLayerFileName)
      {
        prev = prevFileNames;
      }
      else
      {
        prev = prevGroupNames;
      }
      // A saved name is added only if some entity still maps to it; the inner break stops at the
      // first matching entity and the Contains check below then leaves the group loop. Example:
      // saved [B, X, A] with only A and B present gives rows B, A.
      if (prev.Count > 0)
      {
        if (isInit)
        {
          Application.ProgressBar.Start(true, "準備中", 50, 55, 0, prev.Count, 1, 1000, "重複要素の削除", this);
        }
        else
        {
          Application.ProgressBar.Start(false, "準備中", 0, 20, 0, prev.Count, 1, 1000, "重複要素の削除", this);
        }

        for (int index = 0; index < prev.Count; index++)
        {
          string prevName = prev[index];
          for (int j = 0; j < overlapEntityLists.Count; j++)
          {
            List<Entity> entities = overlapEntityLists[j];
            for (int i = 0; i < entities.Count; i++)
            {
              string layerName;
              if (entities[i].IsExternal)
              {
                var db = ownerCmd.ExternalReferenceDatabases.Find(entities[i].ExternalID);
                if (db.Database.Layers.Contains(entities[i].LayerID))
                {
                  Layer layer = db.Database.Layers.FindLayer(entities[i].LayerID);
                  if (IsLayerFileName)
                  {
                    layerName = "外部参照図面「" + db.Database.ExternalReferenceName + "」";
                  }
                  else
                  {
                    layerName = layer.GroupName;
                  }
                  if (layerName == prevName)
                  {
                    DataGridViewRow row = new DataGridViewRow();
                    DataGridViewTextBoxCell cell = new DataGridViewTextBoxCell();
                    cell.Value = layerName;
                    row.Cells.Add(cell);

                    dataGridViewLeaveLayer.Rows.Add(row);
                    layers.Add(layerName);
                    break;
                  }
                }
              }
              else
              {
                var db = ownerCmd.Database;
                if (db.Layers.Contains(entities[i].LayerID))
                {
                  Layer currentLayer = db.Layers.FindLayer(entities[i].LayerID);
                  if (IsLayerFileName)
                  {
                    layerName = currentLayer.Filename;
                    if (string.IsNullOrEmpty(layerName))
                    {
                      layerName = "現在の図面";
                    }
                  }
                  else
                  {
                    layerName = currentLayer.GroupName;
                  }
                  if (layerName == prevName)
                  {
                    DataGridViewRow row = new DataGridViewRow();
                    DataGridViewTextBoxCell cell = new DataGridViewTextBoxCell();
                    cell.Value = layerName;
                    row.Cells.Add(cell);

                    dataGridViewLeaveLayer.Rows.Add(row);
                    layers.Add(layerName);
                    break;
                  }
                }
              }
            }
            if (layers.Contains(prevName))
            {
              break;
            }
          }
          // As in SetDataGridViewDeleteEntity, a progress cancel during start-up sets DialogResult
          // to Cancel and stops the loop.
          if ((Application.ProgressBar.PerformStep() || Application.ProgressBar.IsCancel()) && isInit)
          {
            DialogResult = DialogResult.Cancel;
            break;
          }
        }
      }
      Application.ProgressBar.End();
      if (isInit)
      {
        Application.ProgressBar.Start(true, "準備中", 55, 65, 0, overlapEntityLists.Count, 1, 1000, "重複要素の削除", this);
      }
      else
      {
        Application.ProgressBar.Start(false, "準備中", 20, 50, 0, overlapEntityLists.Count, 1, 1000, "重複要素の削除", this);
      }

      // Set when, in file mode, an own-drawing layer has no file name; that label is kept out of
      // layerList so it can be placed ahead of the sorted file names.
      bool isExistsCurrentLayer = false;
      List<LayerInfo> layerList;
      layerList = new List<LayerInfo>();
      List<LayerInfo> externalLayerList;
      externalLayerList = new List<LayerInfo>();
      for (int i = 0; i < overlapEntityLists.Count; i++)
      {
        List<Entity> entities = overlapEntityLists[i];
        for (int j = 0; j < entities.Count; j++)
        {
          if (entities[j].ExternalID != 0)
          {
            var db = ownerCmd.ExternalReferenceDatabases.Find(entities[j].ExternalID);
            if (db.Database.Layers.Contains(entities[j].LayerID))
            {
              Layer layer = db.Database.Layers.FindLayer(entities[j].LayerID);
              if (IsLayerFileName)
              {
                var data = new LayerInfo();
                data.IsLayerFileName = true;
                data.IsExternal = true;
                data.Name = db.Database.ExternalReferenceName;
                // External entries are checked and stored under their wrapped display name, the
                // same text the grid and SetDataGridViewDeleteEntity use.
                if (!layers.Contains(data.DisplayName))
                {
                  layers.Add(data.DisplayName);
                  externalLayerList.Add(data);
                }
              }
              else
              {
                var data = new LayerInfo();
                data.IsLayerFileName = false;
                data.IsExternal = true;
                data.Name = layer.GroupName;
                if (!layers.Contains(data.DisplayName))
                {
                  layers.Add(data.DisplayName);
                  externalLayerList.Add(data);
                }
              }
            }
          }
          else
          {
            var db = ownerCmd.Database;
            if (db.Layers.Contains(entities[j].LayerID))
            {
              Layer currentLayer = db.Layers.FindLayer(entities[j].LayerID);
              if (IsLayerFileName)
              {
                if (string.IsNullOrEmpty(currentLayer.Filename))
                {
                  isExistsCurrentLayer = true;
                }
                else if (!layers.Contains(currentLayer.Filename))
                {
                  layers.Add(currentLayer.Filename);
                  LayerInfo info = new LayerInfo();
                  info.IsLayerFileName = true;
                  info.IsExternal = false;
                  info.Name = currentLayer.Filename;
                  layerList.Add(info);
                }
              }
              else
              {
                if (!layers.Contains(currentLayer.GroupName))
                {
                  layers.Add(currentLayer.GroupName);
                  LayerInfo info = new LayerInfo();
                  info.IsLayerFileName = false;
                  info.IsExternal = false;
                  info.Name = currentLayer.GroupName;
                  layerList.Add(info);
                }
              }
            }
          }
        }
        if ((Application.ProgressBar.PerformStep() || Application.ProgressBar.IsCancel()) && isInit)
        {
          DialogResult = DialogResult.Cancel;
          break;
        }
      }

      // 現在の図面 is added only in file mode and only if the saved-order pass did not already place
      // it.
      if (layerList.Count > 0 || isExistsCurrentLayer)
      {
        // LayerInfo.CompareTo orders first by the name without spaces, extension or trailing
        // bracket part, then by extension, then by the name with the bracket part kept.
        layerList.Sort();
        if (IsLayerFileName)
        {
          if (isExistsCurrentLayer && !layers.Contains("現在の図面"))
          {
            DataGridViewRow row = new DataGridViewRow();
            DataGridViewTextBoxCell cell = new DataGridViewTextBoxCell();
            cell.Value = "現在の図面";
            row.Cells.Add(cell);

            dataGridViewLeaveLayer.Rows.Add(row);
          }
        }
        for (int i = 0; i < layerList.Count; i++)
        {
          DataGridViewRow row = new DataGridViewRow();
          DataGridViewTextBoxCell cell = new DataGridViewTextBoxCell();
          cell.Value = layerList[i].DisplayName;
          row.Cells.Add(cell);

          dataGridViewLeaveLayer.Rows.Add(row);
        }
      }
      // External names always come after own-drawing names and are sorted among themselves.
      if (externalLayerList.Count > 0)
      {
        externalLayerList.Sort();
        for (int i = 0; i < externalLayerList.Count; i++)
        {
          DataGridViewRow row = new DataGridViewRow();
          DataGridViewTextBoxCell cell = new DataGridViewTextBoxCell();
          cell.Value = externalLayerList[i].DisplayName;
          row.Cells.Add(cell);
          dataGridViewLeaveLayer.Rows.Add(row);
        }
      }
      this.Cursor = prevCursor;
      Application.ProgressBar.End();

      // The deletion rows depend on the rank order just filled in, so they are built last.
      SetDataGridViewDeleteEntity();
    }

    #endregion

    #region 指定した要素から重複要素を取得
    /// <summary>
    /// 指定した要素から重複要素を取得
    /// </summary>
    /// <param name="rowList">取得する対象の要素</param>
    /// <param name="row">指定した要素</param>
    /// <returns>重複要素</returns>
    private DataGridViewRow GetSameInfoRow(List<DataGridViewRow> rowList, DataGridViewRow row)
    {
      // Linear search over the rows built so far, comparing cell text of columns 0 to 4, 6 and 7;
      // column 5, the count, is the only one ignored. Returns null when no row matches.
      int i;
      for (i = 0; i < rowList.Count; i++)
      {
        if (rowList[i].Cells[0].Value.ToString() == row.Cells[0].Value.ToString()
            && rowList[i].Cells[1].Value.ToString() == row.Cells[1].Value.ToString()
            && rowList[i].Cells[2].Value.ToString() == row.Cells[2].Value.ToString()
            && rowList[i].Cells[3].Value.ToString() == row.Cells[3].Value.ToString()
            && rowList[i].Cells[4].Value.ToString() == row.Cells[4].Value.ToString()
            && rowList[i].Cells[6].Value.ToString() == row.Cells[6].Value.ToString()
            && rowList[i].Cells[7].Value.ToString() == row.Cells[7].Value.ToString())//属性が同じ場合
        {
          return rowList[i];
        }
      }
      return null;
    }
    #endregion

    #region 残す要素で残す要素のリストだけを更新
    /// <summary>
    /// 残す要素で残す要素のリストだけを更新
    /// </summary>
    private void ReNewDataGridViewForLeaveLayer()
    {
      // Restores a mode from its caches: refills the rank grid from the cached order, then re-adds
      // the cached deletion rows, with isReNew set for the duration.
      isReNew = true;
      dataGridViewLeaveLayer.Rows.Clear();
      if (IsLayerFileName)
      {
        for (int i = 0; i < leaveLayerPlanNameForFileName.Count; i++)
        {
          // Rows.Add with a single value creates a one-cell row holding the name.
          dataGridViewLeaveLayer.Rows.Add(leaveLayerPlanNameForFileName[i]);
        }
      }
      else
      {
        for (int i = 0; i < leaveLayerPlanNameForLayerGroup.Count; i++)
        {
          dataGridViewLeaveLayer.Rows.Add(leaveLayerPlanNameForLayerGroup[i]);
        }
      }
      ReNewDataGridViewForDeleteEntity(IsLayerFileName);
      isReNew = false;
    }
    #endregion

    #region 削除する要素の図面名が同じ図面で順番が変わった場合の削除する要素の表示をする
    #region 削除する要素の図面名が同じ図面で順番が変わった場合の削除する要素の表示をする
    /// <summary>
    /// 削除する要素の図面名が同じ図面で順番が変わった場合の削除する要素の表示をする
    /// </summary>
    /// <param name="prevLeavePlanNames">変更前の残す要素のリスト</param>
    private void ReNewDataGridViewForDeleteEntity(List<string> prevLeavePlanNames)
    {
      // Finds the first rank position whose name differs from the cached order; cached [A, B, C]
      // and grid [B, A, C] give changedIndex 0 and changedName B. The loop indexes
      // prevLeavePlanNames by grid position, so both lists must be the same length.
      var names = GetLeaveNames();//残す要素のリスト
      int changedIndex;
      string changedName = "";
      changedIndex = -1;
      for (int i = 0; i < names.Count; i++)
      {
        if (names[i] != prevLeavePlanNames[i])
        {
          changedName = names[i];
          changedIndex = i;
          break;
        }
      }
      // No differing position means the order is unchanged, and nothing is rebuilt.
      if (string.IsNullOrEmpty(changedName))
      {
        return;
      }
      // The cache is overwritten in place with the new order before either rebuild, since
      // SetDataGridViewDeleteEntity reads ranks from it.
      if (IsLayerFileName)
      {
        leaveLayerPlanNameForFileName.Clear();
        leaveLayerPlanNameForFileName.AddRange(names);
      }
      else
      {
        leaveLayerPlanNameForLayerGroup.Clear();
        leaveLayerPlanNameForLayerGroup.AddRange(names);
      }

      {
        // The partial path is taken only when changedName's index in prevLeavePlanNames is exactly
        // one away from changedIndex; any other index rebuilds all rows.
        int index = prevLeavePlanNames.IndexOf(changedName);
        if (index != changedIndex + 1 && index != changedIndex - 1)
        {//前後2つ以上順位が変更した場合
          SetDataGridViewDeleteEntity();
        }
        else
        {
          // Scroll position and selected row index are captured before the partial rebuild and
          // reapplied after it; with no selection, row 0 is selected.
          int firstIndex = dataGridViewDeleteOverLapEntity.FirstDisplayedScrollingRowIndex;
          int selIndex = 0;
          if (dataGridViewDeleteOverLapEntity.SelectedRows != null
            && dataGridViewDeleteOverLapEntity.SelectedRows.Count > 0)
          {
            selIndex = dataGridViewDeleteOverLapEntity.SelectedRows[0].Index;
          }
          SetDataGridViewDeleteEntity(changedIndex);//前後1つ順位が変更した場合

          if (selIndex < dataGridViewDeleteOverLapEntity.RowCount)
          {
            dataGridViewDeleteOverLapEntity.Rows[selIndex].Selected = true;
          }
          dataGridViewDeleteOverLapEntity.FirstDisplayedScrollingRowIndex = firstIndex;
          // The partial rebuild left the row cache empty, so it is refilled from the grid's
          // current rows while the total is recounted.
          if (IsLayerFileName)
          {
            createRowsForFileName = new List<CreateOverlapEntityRow>();
          }
          else
          {
            createRowsForLayerGroup = new List<CreateOverlapEntityRow>();
          }
          int count1 = 0;
          for (int i = 0; i < dataGridViewDeleteOverLapEntity.RowCount; i++)
          {
            if (dataGridViewDeleteOverLapEntity.Rows[i].Cells[3].Tag is OverlapEntityList overlap)
            {
              if (!StringConvert.ToBoolean(dataGridViewDeleteOverLapEntity.Rows[i].Cells[7].Value.ToString()))
              {
                count1 += overlap.Count();
              }
              CreateOverlapEntityRow createRow = new CreateOverlapEntityRow();
              createRow.Row = dataGridViewDeleteOverLapEntity.Rows[i];
              if (IsLayerFileName)
              {
                createRowsForFileName.Add(createRow);
              }
              else
              {
                createRowsForLayerGroup.Add(createRow);
              }
            }
          }
          panel2.Visible = true;
          labelDeleteEntityCount.Text = count1 + "点";
        }
      }
    }
    #endregion

    #region 削除する要素で現在の図面でのレイヤ名か図面グループごとかの変更での表示変更
    /// <summary>
    /// 削除する要素で現在の図面でのレイヤ名か図面グループごとかの変更での表示変更
    /// </summary>
    /// <param name="isLayerFileName">現在のレイヤ名での表示かどうか</param>
    private void ReNewDataGridViewForDeleteEntity(bool isLayerFileName)
    {
      // Shows the cached rows of the requested mode, keeping the previous scroll position and
      // selected index when any cache exists; Rows.Clear removes the other mode's row objects from
      // the grid so each cached set can be added again later.
      int firstIndex = 0;
      int selIndex = 0;
      if (createRowsForFileName != null || createRowsForLayerGroup != null)
      {
        firstIndex = dataGridViewDeleteOverLapEntity.FirstDisplayedScrollingRowIndex;
        if (dataGridViewDeleteOverLapEntity.SelectedRows != null
          && dataGridViewDeleteOverLapEntity.SelectedRows.Count > 0)
        {
          selIndex = dataGridViewDeleteOverLapEntity.SelectedRows[0].Index;
        }
      }
      dataGridViewDeleteOverLapEntity.Rows.Clear();
      if (isLayerFileName)
      {
        // With no cache for this mode, rows come from the rank-comparison path instead.
        if (createRowsForFileName is null)
        {
          ReNewDataGridViewForDeleteEntity(leaveLayerPlanNameForFileName);
        }
        else
        {
          for (int i = 0; i < createRowsForFileName.Count; i++)
          {
            dataGridViewDeleteOverLapEntity.Rows.Add(createRowsForFileName[i].Row);
          }
        }
      }
      else
      {
        if (createRowsForLayerGroup != null)
        {
          for (int i = 0; i < createRowsForLayerGroup.Count; i++)
          {
            dataGridViewDeleteOverLapEntity.Rows.Add(createRowsForLayerGroup[i].Row);
          }
        }
        else
        {
          ReNewDataGridViewForDeleteEntity(leaveLayerPlanNameForLayerGroup);
        }
      }

      if (createRowsForFileName != null || createRowsForLayerGroup != null)
      {
        if (selIndex < dataGridViewDeleteOverLapEntity.RowCount)
        {
          dataGridViewDeleteOverLapEntity.Rows[selIndex].Selected = true;
        }
        // The restored mode can have fewer rows than the one just shown, so both indexes are
        // range-checked.
        if (firstIndex >= 0 && firstIndex < dataGridViewDeleteOverLapEntity.RowCount)
        {
          dataGridViewDeleteOverLapEntity.FirstDisplayedScrollingRowIndex = firstIndex;
        }
        // The cache is rebuilt from the rows now in the grid, and the total is recounted at the
        // same time.
        if (IsLayerFileName)
        {
          createRowsForFileName = new List<CreateOverlapEntityRow>();
        }
        else
        {
          createRowsForLayerGroup = new List<CreateOverlapEntityRow>();
        }
        int count = 0;
        for (int i = 0; i < dataGridViewDeleteOverLapEntity.RowCount; i++)
        {
          if (dataGridViewDeleteOverLapEntity.Rows[i].Cells[3].Tag is OverlapEntityList overlap)
          {
            if (!StringConvert.ToBoolean(dataGridViewDeleteOverLapEntity.Rows[i].Cells[7].Value.ToString()))
            {
              count += overlap.Count();
            }
            CreateOverlapEntityRow createRow = new CreateOverlapEntityRow();
            createRow.Row = dataGridViewDeleteOverLapEntity.Rows[i];
            if (IsLayerFileName)
            {
              createRowsForFileName.Add(createRow);
            }
            else
            {
              createRowsForLayerGroup.Add(createRow);
            }
          }
        }
        panel2.Visible = true;
        labelDeleteEntityCount.Text = count + "点";
      }
    }
    #endregion

    #region 削除する要素の図面順位を削除する
    /// <summary>
    /// 指定した図面順位とその次の順位の行を削除する
    /// </summary>
    /// <param name="removePriorty">図面順位</param>
    /// <returns>削除してindexの小さいもの</returns>
    private int RemovePriortyDataGridView(int removePriorty)
    {
      // Walks from the last row upward so RemoveAt does not shift rows not yet visited, and
      // returns the smallest removed index, or -1 when nothing matched. Example: ranks [0, 1, 1,
      // 2] with removePriorty 1 remove rows 3, 2 and 1 and return 1.
      int i;
      int minIndex = -1;
      i = dataGridViewDeleteOverLapEntity.RowCount - 1;
      if (i >= 0)
      {
        int prioryyOfPlan;
        int next = removePriorty + 1;
        do
        {
          prioryyOfPlan = StringConvert.ToInt32(dataGridViewDeleteOverLapEntity.Rows[i].Cells[6].Value.ToString());
          if (prioryyOfPlan == removePriorty)
          {
            dataGridViewDeleteOverLapEntity.Rows.RemoveAt(i);
            if (minIndex == -1 || minIndex >= i)
            {
              minIndex = i;
            }
          }
          // next always differs from removePriorty, so a row removed by the first test cannot
          // match here and no row is removed twice.
          if (prioryyOfPlan == next)
          {
            dataGridViewDeleteOverLapEntity.Rows.RemoveAt(i);
            if (minIndex == -1 || minIndex >= i)
            {
              minIndex = i;
            }
          }
          --i;
        }
        while (i >= 0);
      }
      return minIndex;
    }
    #endregion
    #endregion

    #endregion

    #region 表示
    /// <summary>
    /// isInit is set before base.OnShown and cleared only after InitLeaveLayer, so setting
    /// IsLayerFileName here does not start the radio handler's rebuild; without saved parameters
    /// the dialog opens in file-name mode with no saved order.
    /// </summary>
    protected override void OnShown(EventArgs e)
    {
      isInit = true;
      base.OnShown(e);
      prevStopIndex = -1;
      string name = "DeleteOfOverlapEntityDialog.IsLayerFileName";
      IsLayerFileName = Application.Parameters.GetBoolean(name, true);

      prevFileNames = new List<string>();
      string key = "DeleteOfOverlapEntityDialog.FileNameCount";
      var count = Application.Parameters.GetInt32(key, 0);
      // Saved names sit under indexed keys from FileName.0 to FileName.(count-1); a missing key
      // reads as an empty string.
      for (int i = 0; i < count; ++i)
      {
        var value = "";
        var append = "DeleteOfOverlapEntityDialog.FileName.";
        prevFileNames.Add(Application.Parameters.GetString(append + i, value));
      }

      prevGroupNames = new List<string>();
      key = "DeleteOfOverlapEntityDialog.GroupNameCount";
      count = Application.Parameters.GetInt32(key, 0);
      for (int i = 0; i < count; ++i)
      {
        var value = "";
        var append = "DeleteOfOverlapEntityDialog.GroupName.";
        prevGroupNames.Add(Application.Parameters.GetString(append + i, value));
      }

      InitLeaveLayer();
      isInit = false;
    }
    #endregion

    #region 終了
    /// <summary>
    /// On OK only, saves the rank order of the selected mode as a count key plus one key per index;
    /// the other mode's saved list is left as it was. Indexed keys beyond the new count stay in
    /// place, but loading stops at the count.
    /// </summary>
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      base.OnClosing(e);
      if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
      {
        var names = GetLeaveNames();
        if (IsLayerFileName)
        {
          string key = "DeleteOfOverlapEntityDialog.FileNameCount";
          Application.Parameters.set_Int32(key, names.Count);
          int i;
          for (i = 0; i < names.Count; ++i)
          {
            var append = "DeleteOfOverlapEntityDialog.FileName.";
            Application.Parameters.set_String(append + i, names[i]);
          }
        }
        else
        {
          string key = "DeleteOfOverlapEntityDialog.GroupNameCount";
          Application.Parameters.set_Int32(key, names.Count);
          int i;
          for (i = 0; i < names.Count; ++i)
          {
            var append = "DeleteOfOverlapEntityDialog.GroupName.";
            Application.Parameters.set_String(append + i, names[i]);
          }
        }
      }
    }
    #endregion

    #region イベント情報
    #region ダイアログの表示結果で図面名ごとに削除するか図面グループごとに削除するかのラジオボタンが変更した場合
    /// <summary>
    /// ダイアログの表示結果で図面名ごとに削除するか図面グループごとに削除するかのラジオボタンが変更した場合
    /// </summary>
    /// <param name="sender">イベントを引き起こしたオブジェクト</param>
    /// <param name="e">イベント データ</param>
    private void RadioButton_CheckedChanged(object sender, EventArgs e)
    {
      // Both radio buttons share this handler and each call checks the current state: a mode with
      // both a cached order and cached rows is restored, otherwise its rank grid and rows are
      // built from scratch.
      if (!isInit)
      {
        if (radioButtonFileName.Checked)
        {
          if (leaveLayerPlanNameForFileName != null && createRowsForFileName != null)
          {
            ReNewDataGridViewForLeaveLayer();
          }
          else
          {
            InitLeaveLayer();
          }
        }
        else if (radioButtonLayerGroup.Checked)
        {
          if (leaveLayerPlanNameForLayerGroup != null && createRowsForLayerGroup != null)
          {
            ReNewDataGridViewForLeaveLayer();
          }
          else
          {
            InitLeaveLayer();
          }
        }
      }
    }
    #endregion

    #region 残す要素の図面名と図面順位の一覧が変更した場合
    /// <summary>
    /// Raised after a rank row is moved by button or drag; the current mode's cached order is
    /// passed as the previous order so the moved name can be found.
    /// </summary>
    private void DataGridViewLeaveLayer_RowsMoveInserted(object sender, ValleLia.Forms.Controls.DataGridViewRowsMoveInsertEventArgs e)
    {
      if (!isInit)
      {
        if (IsLayerFileName)
        {
          ReNewDataGridViewForDeleteEntity(leaveLayerPlanNameForFileName);
        }
        else
        {
          ReNewDataGridViewForDeleteEntity(leaveLayerPlanNameForLayerGroup);
        }
      }
    }
    #endregion

    #region ダブルクリックの情報
    /// <summary>
    /// Runs only when Application.Debug is set and the selected row has both lists in its Tags; it
    /// writes the first N kept entries and all N deleted entries, N being the deleted count, as
    /// ExternalID_ID between separator lines.
    /// </summary>
    private void DataGridViewDeleteOverLapEntity_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      if (!Application.Debug)
      {
        return;
      }
      if (dataGridViewDeleteOverLapEntity.SelectedRows == null || dataGridViewDeleteOverLapEntity.SelectedRows.Count == 0)
      {
        return;
      }
      if (!(dataGridViewDeleteOverLapEntity.SelectedRows[0].Cells[1].Tag is OverlapEntityList overlapEntityList))
      {
        return;
      }
      if (!(dataGridViewDeleteOverLapEntity.SelectedRows[0].Cells[3].Tag is OverlapEntityList deleteOverlapEntityList))
      {
        return;
      }
      Application.Message.Debug("---------------------------------------------------------------------");
      for (int i = 0; i < deleteOverlapEntityList.Count(); i++)
      {
        uint id = overlapEntityList.get_Item(i).ID;
        Application.Message.Debug("残す要素ID=" + overlapEntityList.get_Item(i).ExternalID + "_" + id);
      }

      uint deleteEntityId, externalID;
      for (int i = 0; i < deleteOverlapEntityList.Count(); i++)
      {
        deleteEntityId = deleteOverlapEntityList.get_Item(i).ID;
        externalID = deleteOverlapEntityList.get_Item(i).ExternalID;
        Application.Message.Debug("削除する要素ID=" + externalID + "_" + deleteEntityId);
      }
      Application.Message.Debug("---------------------------------------------------------------------");
    }
    #endregion
    #endregion

    #region クラス
    /// <summary>
    /// 属性情報
    /// </summary>
    public class OverlapEntityList
    {
      /// <summary>
      /// Three parallel lists holding an entity, its layer and its display name at the same index;
      /// Count follows entityList, and get_EntityLayers and the indexer line up only for entries
      /// added through the three-argument Add, since Add(Entity) and RemoveAt change entityList
      /// alone.
      /// </summary>
      private List<Entity> entityList;//属性情報ID
      private List<Layer> entityLayers;//レイヤ
      private List<string> layerFileNames;//残す要素の図面名リスト
      /// <summary>
      /// メンバーを初期化する
      /// </summary>
      public OverlapEntityList()
      {
        this.entityList = new List<Entity>();
        this.entityLayers = new List<Layer>();
        this.layerFileNames = new List<string>();
      }

      #region 属性数を取得する
      /// <summary>
      /// 属性数を取得する
      /// </summary>
      /// <returns>属性数</returns>
      public int Count()
      {
        return entityList.Count;
      }
      #endregion

      #region 属性情報に属性情報リストを追加する
      /// <summary>
      /// 属性情報に属性情報リストを追加する
      /// </summary>
      /// <param name="overlapEntityList">属性情報リスト</param>
      public void Add(OverlapEntityList overlapEntityList)
      {
        // Appends each entry of the other list, rebuilding its display name from the layer's
        // LayerNameWithFileName instead of copying the stored one.
        for (int i = 0; i < overlapEntityList.Count(); i++)
        {
          var layer = overlapEntityList.entityLayers[i];
          var list = overlapEntityList.entityList[i];
          Add(list, layer, layer.LayerNameWithFileName);
        }
      }

      /// <summary>
      /// 属性情報に属性情報リストを追加する
      /// </summary>
      /// <param name="entList">属性情報リスト</param>
      /// <param name="layerList">レイヤリスト</param>
      public void Add(List<Entity> entList, List<Layer> layerList)
      {
        // Lists of different lengths add nothing.
        if (entList.Count != layerList.Count)
          return;
        for (int i = 0; i < entList.Count; i++)
        {
          Add(entList[i], layerList[i], layerList[i].LayerNameWithFileName);
        }
      }

      /// <summary>
      /// 属性情報に属性情報リストを追加する
      /// </summary>
      /// <param name="entity">属性情報</param>
      /// <param name="layer">レイヤ</param>
      /// <param name="layerName">残す要素の図面名</param>
      public void Add(Entity entity, Layer layer, string layerName)
      {
        entityList.Add(entity);
        entityLayers.Add(layer);
        layerFileNames.Add(layerName);
      }

      /// <summary>
      /// 属性情報に属性情報リストを追加する
      /// </summary>
      /// <param name="entity">属性情報</param>
      public void Add(Entity entity)
      {
        entityList.Add(entity);
      }
      #endregion

      #region 属性情報を削除する
      /// <summary>
      /// 指定番目の属性情報を削除する
      /// </summary>
      /// <param name="index">削除する属性情報のindex</param>
      public void RemoveAt(int index)
      {
        entityList.RemoveAt(index);
      }
      #endregion

      #region 属性情報リストの指定番目を取得する
      /// <summary>
      /// 属性情報リストの指定番目を取得する
      /// </summary>
      /// <param name="value">取得する属性情報のindex</param>
      /// <returns>属性情報</returns>
      public Entity get_Item(int value) { return entityList[value]; }
      #endregion

      #region 属性情報リストの指定番目のレイヤを取得する
      /// <summary>
      /// 属性情報リストの指定番目のレイヤを取得する
      /// </summary>
      /// <param name="value">取得するレイヤのindex</param>
      /// <returns>レイヤ</returns>
      public Layer get_EntityLayers(int value) { return entityLayers[value]; }
      #endregion

      #region 属性情報リストの指定番目の図面名を取得する
      /// <summary>
      /// 属性情報リストの指定番目の図面名を取得する
      /// </summary>
      /// <param name="value">取得する図面名のindex</param>
      /// <returns>図面名</returns>
      [System.Runtime.CompilerServices.IndexerName("LayerFileNames")]
      public string this[int value] { get { return layerFileNames[value]; } }
      #endregion
    }
    #endregion

    #region 行
    /// <summary>
    /// 行
    /// </summary>
    public class CreateOverlapEntityRow : IComparable<CreateOverlapEntityRow>
    {
      private DataGridViewRow row;//要素

      /// <summary>
      /// メンバーを初期化する
      /// </summary>
      public CreateOverlapEntityRow()
      {
        row = new DataGridViewRow();
      }

      #region 要素
      /// <summary>
      /// 要素
      /// </summary>
      public DataGridViewRow Row
      {
        set { row = value; }
        get { return row; }
      }
      #endregion

      #region 要素を比較する
      /// <summary>
      /// 要素を比較する
      /// </summary>
      /// <param name="obj">比較する要素</param>
      /// <returns>比較結果</returns>
      public virtual int CompareTo(CreateOverlapEntityRow obj)
      {
        // A null argument returns -1, so this row orders before null.
        if (obj is null)
        {
          return -1;
        }

        // Column 6 then column 0 ascending, then columns 1 and 3 descending through negation; with
        // equal rank and type, kept name B sorts before A. Cell 6 holds an int, read back through
        // ToString and StringConvert.ToInt32.
        int x = StringConvert.ToInt32(row.Cells[6].Value.ToString());
        int y = StringConvert.ToInt32(obj.row.Cells[6].Value.ToString());
        int ans = x.CompareTo(y);
        if (ans == 0)
        {
          string src, dest;
          src = row.Cells[0].Value.ToString();
          dest = obj.row.Cells[0].Value.ToString();
          ans = src.CompareTo(dest);
          if (ans == 0)
          {
            src = row.Cells[1].Value.ToString();
            dest = obj.row.Cells[1].Value.ToString();
            ans = -src.CompareTo(dest);
            if (ans == 0)
            {
              src = row.Cells[3].Value.ToString();
              dest = obj.row.Cells[3].Value.ToString();
              ans = -src.CompareTo(dest);
            }
          }
        }

        return ans;
      }
      #endregion

      #region 要素を比較する
      /// <summary>
      /// 要素を比較する
      /// </summary>
      /// <param name="obj">比較する要素</param>
      /// <returns>比較結果</returns>
      public virtual int CompareTo(object obj)
      {
        // An argument of another type becomes null and compares as -1.
        CreateOverlapEntityRow ceim = obj as CreateOverlapEntityRow;
        return CompareTo(ceim);
      }
      #endregion
    }
    #endregion

    #region レイヤの情報
    /// <summary>
    /// レイヤの情報
    /// </summary>
    public class LayerInfo : IComparable<LayerInfo>
    {
      /// <summary>
      /// 内容で図面名を追加する場合は、true
      /// </summary>
      public bool IsLayerFileName;
      /// <summary>
      /// 追加される図面が外部参照する図面の場合は、true
      /// </summary>
      public bool IsExternal;
      /// <summary>
      /// 図面レイヤグループ
      /// </summary>
      public string Name;

      /// <summary>
      /// メンバーを初期化する
      /// </summary>
      public LayerInfo()
      {
      }

      #region 表示するレイヤ名を取得する
      /// <summary>
      /// 表示するレイヤ名を取得する
      /// </summary>
      public string DisplayName
      {
        get
        {
          // The wrapped form matches the names built for external entities in InitLeaveLayer and
          // SetDataGridViewDeleteEntity.
          if (IsExternal)
          {
            return "外部参照図面「" + Name + "」";
          }
          return Name;
        }
      }
      #endregion

      #region レイヤ名の拡張子を取得する
      /// <summary>
      /// レイヤ名の拡張子を取得する
      /// </summary>
      public string FileExt
      {
        get
        {
          // Only file-mode names yield an extension: "a.xyz" gives "xyz", while a group name or a
          // name without extension gives "".
          if (IsLayerFileName)
          {
            if (!string.IsNullOrEmpty(Name))
            {
              string ext = System.IO.Path.GetExtension(Name);
              if (!string.IsNullOrEmpty(ext))
              {
                return ext.TrimStart(new char[] { '.' });
              }
            }
          }
          return "";
        }
      }
      #endregion

      #region 図面レイヤを比較する
      /// <summary>
      /// 図面レイヤを比較する
      /// </summary>
      /// <param name="other">比較する対象</param>
      /// <returns>比較結果</returns>
      public virtual int CompareTo(LayerInfo other)
      {
        if (other is null)
        {
          return -1;
        }

        int result;
        // レイヤ名を比較
        string src, dest;
        src = GetComparedText(true);
        dest = other.GetComparedText(true);
        // First key is the name without spaces or trailing bracket part: "Plan 2(old).abc" and
        // "Plan2.def" both give "Plan2", so the extensions "abc" and "def" decide.
        result = src.CompareTo(dest);
        if (result == 0)
        {
          if (IsLayerFileName && other.IsLayerFileName)
          {
            // 拡張子を比較
            result = FileExt.CompareTo(other.FileExt);
            if (result != 0)
            {
              return result;
            }
          }
          // レイヤ名を比較
          src = GetComparedText(false);
          dest = other.GetComparedText(false);
          result = src.CompareTo(dest);
        }

        return result;
      }
      #endregion

      #region 比較するテキストを取得する
      /// <summary>
      /// 比較するテキストを取得する
      /// </summary>
      /// <param name="withoutBrackets">
      /// 末尾の括弧書きを除く場合は、true
      /// </param>
      /// <returns>比較するテキスト</returns>
      private string GetComparedText(bool withoutBrackets)
      {
        // In file mode the directory part and the extension are dropped first; then spaces of both
        // widths are removed, and with withoutBrackets the text from the last "(" onward is cut.
        // "Plan 2(old).abc" gives "Plan2(old)", or "Plan2" with brackets removed.
        string comparedText;
        comparedText = Name;
        if (string.IsNullOrEmpty(comparedText))
        {
          return "";
        }
        if (IsLayerFileName)
        {
          comparedText = System.IO.Path.GetFileNameWithoutExtension(comparedText);
        }

        // 半角全角空白は削除する
        string t1 = "";
        string t2 = "　";
        comparedText = comparedText.Replace(" ", t1).Replace(t2, t1);
        if (withoutBrackets)
        {
          // 開き括弧文字を探す
          var index = comparedText.LastIndexOf("(");
          if (index != -1)
          {
            // 開き括弧文字よりも前の文字列を返す
            comparedText = comparedText.Substring(0, index);
          }
        }

        return comparedText;
      }
      #endregion
    }
    #endregion
  }
}
