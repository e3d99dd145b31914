/*
 * A settings page control that lets the user set, per pipe item, a sleeve pipe (さや管), an accessory
 * and a subtraction length, in separate tables for the cold-water and hot-water systems.
 * ImportSettings loads the stored SayaPipeSettings and name-exchange settings from the document
 * and calls UpdateData, which rebuilds both grids from the Colds and Hots dictionaries. Each row
 * stores its SayaPipeSetting in the row Tag. The add, edit and delete handlers change those
 * dictionaries, which are keyed by the pipe's full parts ID, and then rebuild the grids or remove
 * rows directly. ExportSettings copies the output check box into the settings object and saves it
 * back to the document settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
  public class OptionSayaPipeSettingPanel : System.Windows.Forms.UserControl, ValleLia.Forms.ILocalSettingsPanel
  {
    private System.Windows.Forms.Button buttonDelCold;
    private System.Windows.Forms.Button buttonAddCold;
    private System.Windows.Forms.TabControl tabControl;
    private System.Windows.Forms.TabPage tabPage1;
    private System.Windows.Forms.TabPage tabPage2;
    private ValleLia.Forms.Controls.DataGridView dataGridViewCold;
    private System.Windows.Forms.Button buttonAddHot;
    private System.Windows.Forms.Button buttonDelHot;
    private ValleLia.Forms.Controls.DataGridView dataGridViewHot;
    private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn9;
    private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn10;
    private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn11;
    private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn12;
    private System.Windows.Forms.Button buttonEditHot;
    private System.Windows.Forms.Button buttonEditCold;
    private System.Windows.Forms.CheckBox checkBoxOutput;
    private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
    private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
    private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
    private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
    private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
    private System.Windows.Forms.DataGridViewTextBoxColumn Column7;
    private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
    private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;

    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Parts catalogue used to resolve IDs to PartsItem for display, sorting and the add and edit
    /// dialogs; UpdatePanel replaces it with a fresh instance.
    /// </summary>
    private PartsSheets sheets;
    /// <summary>
    /// Holds the Colds and Hots dictionaries, keyed by PartsID.FullID of the pipe, plus the Output
    /// flag; it is filled by ImportSettings and saved by ExportSettings.
    /// </summary>
    private SayaPipeSettings sayaPipeSettings;
    /// <summary>
    /// Supplies the display names that AddData builds through FacilityEntity.GetExchangedName; it
    /// can be replaced by UpdatePanel with the name-exchange page's current settings.
    /// </summary>
    private ExchangeNameSettings exchangeNameSettings;
    private List<System.Windows.Forms.DataGridViewCell> editCells;

    private bool started;

    private PreviewKeyDownEventHandler previewKeyDownDelegate;
    private string editingCellString;

    public OptionSayaPipeSettingPanel()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
      DpiHelper.SetupDefaultFont(this);

      // ユーザコントロールの表示テキストの設定
      Text = "さや管の計上";

      // メンバの初期化
      sheets = new PartsSheets();
      // These start empty, so the grids show nothing until ImportSettings loads real values.
      sayaPipeSettings = new SayaPipeSettings();
      exchangeNameSettings = new ExchangeNameSettings();
      editCells = new List<System.Windows.Forms.DataGridViewCell>();
      started = false;
    }

    #region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		// HACK: コンポーネントデザイナが不安定になるので、手で変えないことが望ましい
		//*****************************************************************************************
		// ここが生成コード範囲の開始。
		//*****************************************************************************************
		private void InitializeComponent()
    {
      this.buttonDelCold = new System.Windows.Forms.Button();
      this.buttonAddCold = new System.Windows.Forms.Button();
      this.tabControl = new System.Windows.Forms.TabControl();
      this.tabPage1 = new System.Windows.Forms.TabPage();
      this.buttonEditCold = new System.Windows.Forms.Button();
      this.dataGridViewCold = new ValleLia.Forms.Controls.DataGridView();
      this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.tabPage2 = new System.Windows.Forms.TabPage();
      this.buttonEditHot = new System.Windows.Forms.Button();
      this.buttonAddHot = new System.Windows.Forms.Button();
      this.buttonDelHot = new System.Windows.Forms.Button();
      this.dataGridViewHot = new ValleLia.Forms.Controls.DataGridView();
      this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.dataGridViewTextBoxColumn9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.dataGridViewTextBoxColumn10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.dataGridViewTextBoxColumn11 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.dataGridViewTextBoxColumn12 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.checkBoxOutput = new System.Windows.Forms.CheckBox();
      this.tabControl.SuspendLayout();
      this.tabPage1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCold)).BeginInit();
      this.tabPage2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewHot)).BeginInit();
      this.SuspendLayout();
      // 
      // buttonDelCold
      // 
      this.buttonDelCold.Location = new System.Drawing.Point(128, 225);
      this.buttonDelCold.Name = "buttonDelCold";
      this.buttonDelCold.TabIndex = 3;
      this.buttonDelCold.Text = "削除(&D)";
      this.buttonDelCold.UseVisualStyleBackColor = true;
      this.buttonDelCold.Click += new System.EventHandler(this.buttonDelCold_Click);
      // 
      // buttonAddCold
      // 
      this.buttonAddCold.Location = new System.Drawing.Point(16, 225);
      this.buttonAddCold.Name = "buttonAddCold";
      this.buttonAddCold.TabIndex = 1;
      this.buttonAddCold.Text = "追加(&A)";
      this.buttonAddCold.UseVisualStyleBackColor = true;
      this.buttonAddCold.Click += new System.EventHandler(this.buttonAddCold_Click);
      // 
      // tabControl
      // 
      this.tabControl.Controls.Add(this.tabPage1);
      this.tabControl.Controls.Add(this.tabPage2);
      this.tabControl.Location = new System.Drawing.Point(0, 0);
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      this.tabControl.Size = new System.Drawing.Size(648, 304);
      this.tabControl.TabIndex = 9;
      // 
      // tabPage1
      // 
      this.tabPage1.Controls.Add(this.buttonEditCold);
      this.tabPage1.Controls.Add(this.dataGridViewCold);
      this.tabPage1.Controls.Add(this.buttonAddCold);
      this.tabPage1.Controls.Add(this.buttonDelCold);
      this.tabPage1.Location = new System.Drawing.Point(4, 24);
      this.tabPage1.Name = "tabPage1";
      this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
      this.tabPage1.Size = new System.Drawing.Size(640, 276);
      this.tabPage1.TabIndex = 0;
      this.tabPage1.Text = "冷水系";
      this.tabPage1.UseVisualStyleBackColor = true;
      // 
      // buttonEditCold
      // 
      this.buttonEditCold.Location = new System.Drawing.Point(72, 225);
      this.buttonEditCold.Name = "buttonEditCold";
      this.buttonEditCold.TabIndex = 4;
      this.buttonEditCold.Text = "編集(&E)";
      this.buttonEditCold.UseVisualStyleBackColor = true;
      this.buttonEditCold.Click += new System.EventHandler(this.buttonEditCold_Click);
      // 
      // dataGridViewCold
      // 
      this.dataGridViewCold.AllowUserToAddRows = false;
      this.dataGridViewCold.AllowUserToDeleteRows = false;
      this.dataGridViewCold.AllowUserToResizeRows = false;
      this.dataGridViewCold.BackgroundColor = System.Drawing.SystemColors.Window;
      this.dataGridViewCold.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridViewCold.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column5});
      this.dataGridViewCold.Location = new System.Drawing.Point(8, 8);
      this.dataGridViewCold.MultiSelect = false;
      this.dataGridViewCold.Name = "dataGridViewCold";
      this.dataGridViewCold.NotSelectColumns = null;
      this.dataGridViewCold.ReadOnly = true;
      this.dataGridViewCold.RowHeadersVisible = false;
      this.dataGridViewCold.RowsDownButton = null;
      this.dataGridViewCold.RowsUpButton = null;
      this.dataGridViewCold.RowTemplate.Height = 21;
      this.dataGridViewCold.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.dataGridViewCold.Size = new System.Drawing.Size(628, 208);
      this.dataGridViewCold.TabIndex = 0;
      this.dataGridViewCold.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewCold_CellDoubleClick);
      this.dataGridViewCold.SelectionChanged += new System.EventHandler(this.dataGridViewCold_SelectionChanged);
      // 
      // Column1
      // 
      this.Column1.FillWeight = 20F;
      this.Column1.HeaderText = "排水管";
      this.Column1.Name = "Column1";
      this.Column1.ReadOnly = true;
      // 
      // Column2
      // 
      this.Column2.FillWeight = 15F;
      this.Column2.HeaderText = "さや管";
      this.Column2.Name = "Column2";
      this.Column2.ReadOnly = true;
      // 
      // Column3
      // 
      this.Column3.FillWeight = 15F;
      this.Column3.HeaderText = "付属品";
      this.Column3.Name = "Column3";
      this.Column3.ReadOnly = true;
      // 
      // Column5
      // 
      this.Column5.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.Column5.FillWeight = 15F;
      this.Column5.HeaderText = "さや管の差引長さ";
      this.Column5.Name = "Column5";
      this.Column5.ReadOnly = true;
      // 
      // tabPage2
      // 
      this.tabPage2.Controls.Add(this.buttonEditHot);
      this.tabPage2.Controls.Add(this.buttonAddHot);
      this.tabPage2.Controls.Add(this.buttonDelHot);
      this.tabPage2.Controls.Add(this.dataGridViewHot);
      this.tabPage2.Location = new System.Drawing.Point(4, 24);
      this.tabPage2.Name = "tabPage2";
      this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
      this.tabPage2.Size = new System.Drawing.Size(640, 276);
      this.tabPage2.TabIndex = 1;
      this.tabPage2.Text = "給湯系";
      this.tabPage2.UseVisualStyleBackColor = true;
      // 
      // buttonEditHot
      // 
      this.buttonEditHot.Location = new System.Drawing.Point(72, 225);
      this.buttonEditHot.Name = "buttonEditHot";
      this.buttonEditHot.TabIndex = 5;
      this.buttonEditHot.Text = "編集(&E)";
      this.buttonEditHot.UseVisualStyleBackColor = true;
      this.buttonEditHot.Click += new System.EventHandler(this.buttonEditHot_Click);
      // 
      // buttonAddHot
      // 
      this.buttonAddHot.Location = new System.Drawing.Point(16, 225);
      this.buttonAddHot.Name = "buttonAddHot";
      this.buttonAddHot.TabIndex = 2;
      this.buttonAddHot.Text = "追加(&A)";
      this.buttonAddHot.UseVisualStyleBackColor = true;
      this.buttonAddHot.Click += new System.EventHandler(this.buttonAddHot_Click);
      // 
      // buttonDelHot
      // 
      this.buttonDelHot.Location = new System.Drawing.Point(128, 225);
      this.buttonDelHot.Name = "buttonDelHot";
      this.buttonDelHot.TabIndex = 3;
      this.buttonDelHot.Text = "削除(&D)";
      this.buttonDelHot.UseVisualStyleBackColor = true;
      this.buttonDelHot.Click += new System.EventHandler(this.buttonDelHot_Click);
      // 
      // dataGridViewHot
      // 
      this.dataGridViewHot.AllowUserToAddRows = false;
      this.dataGridViewHot.AllowUserToDeleteRows = false;
      this.dataGridViewHot.AllowUserToResizeRows = false;
      this.dataGridViewHot.BackgroundColor = System.Drawing.SystemColors.Window;
      this.dataGridViewHot.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridViewHot.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.Column7,
            this.dataGridViewTextBoxColumn2,
            this.dataGridViewTextBoxColumn3});
      this.dataGridViewHot.Location = new System.Drawing.Point(8, 8);
      this.dataGridViewHot.MultiSelect = false;
      this.dataGridViewHot.Name = "dataGridViewHot";
      this.dataGridViewHot.NotSelectColumns = null;
      this.dataGridViewHot.ReadOnly = true;
      this.dataGridViewHot.RowHeadersVisible = false;
      this.dataGridViewHot.RowsDownButton = null;
      this.dataGridViewHot.RowsUpButton = null;
      this.dataGridViewHot.RowTemplate.Height = 21;
      this.dataGridViewHot.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.dataGridViewHot.Size = new System.Drawing.Size(628, 208);
      this.dataGridViewHot.TabIndex = 4;
      this.dataGridViewHot.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewHot_CellDoubleClick);
      this.dataGridViewHot.SelectionChanged += new System.EventHandler(this.dataGridViewHot_SelectionChanged);
      // 
      // dataGridViewTextBoxColumn1
      // 
      this.dataGridViewTextBoxColumn1.FillWeight = 20F;
      this.dataGridViewTextBoxColumn1.HeaderText = "給湯管";
      this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
      this.dataGridViewTextBoxColumn1.ReadOnly = true;
      // 
      // Column7
      // 
      this.Column7.FillWeight = 15F;
      this.Column7.HeaderText = "さや管";
      this.Column7.Name = "Column7";
      this.Column7.ReadOnly = true;
      // 
      // dataGridViewTextBoxColumn2
      // 
      this.dataGridViewTextBoxColumn2.FillWeight = 20F;
      this.dataGridViewTextBoxColumn2.HeaderText = "付属品";
      this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
      this.dataGridViewTextBoxColumn2.ReadOnly = true;
      // 
      // dataGridViewTextBoxColumn3
      // 
      this.dataGridViewTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.dataGridViewTextBoxColumn3.FillWeight = 15F;
      this.dataGridViewTextBoxColumn3.HeaderText = "さや管の差引長さ";
      this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
      this.dataGridViewTextBoxColumn3.ReadOnly = true;
      // 
      // dataGridViewTextBoxColumn9
      // 
      this.dataGridViewTextBoxColumn9.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.dataGridViewTextBoxColumn9.FillWeight = 20F;
      this.dataGridViewTextBoxColumn9.HeaderText = "排水管";
      this.dataGridViewTextBoxColumn9.Name = "dataGridViewTextBoxColumn9";
      this.dataGridViewTextBoxColumn9.ReadOnly = true;
      // 
      // dataGridViewTextBoxColumn10
      // 
      this.dataGridViewTextBoxColumn10.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.dataGridViewTextBoxColumn10.FillWeight = 20F;
      this.dataGridViewTextBoxColumn10.HeaderText = "さや管";
      this.dataGridViewTextBoxColumn10.Name = "dataGridViewTextBoxColumn10";
      // 
      // dataGridViewTextBoxColumn11
      // 
      this.dataGridViewTextBoxColumn11.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.dataGridViewTextBoxColumn11.FillWeight = 15F;
      this.dataGridViewTextBoxColumn11.HeaderText = "付属品";
      this.dataGridViewTextBoxColumn11.Name = "dataGridViewTextBoxColumn11";
      // 
      // dataGridViewTextBoxColumn12
      // 
      this.dataGridViewTextBoxColumn12.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      this.dataGridViewTextBoxColumn12.FillWeight = 40F;
      this.dataGridViewTextBoxColumn12.HeaderText = "追加長さ";
      this.dataGridViewTextBoxColumn12.Name = "dataGridViewTextBoxColumn12";
      // 
      // checkBoxOutput
      // 
      this.checkBoxOutput.AccessibleDescription = null;
      this.checkBoxOutput.AccessibleName = null;
      this.checkBoxOutput.Location = new System.Drawing.Point(1, 304);
      this.checkBoxOutput.Name = "checkBoxOutput";
      this.checkBoxOutput.TabIndex = 10;
      this.checkBoxOutput.Text = "さや管を計上する(&T)";
      this.checkBoxOutput.UseVisualStyleBackColor = true;
      this.checkBoxOutput.CheckedChanged += new System.EventHandler(this.checkBoxOutput_CheckedChanged);
      // 
      // OptionSayaPipeSettingPanel
      // 
      this.AccessibleDescription = null;
      this.AccessibleName = null;
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.checkBoxOutput);
      this.Controls.Add(this.tabControl);
      this.Name = "OptionSayaPipeSettingPanel";
      this.tabControl.ResumeLayout(false);
      this.tabPage1.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewCold)).EndInit();
      this.tabPage2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewHot)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
		//*****************************************************************************************
		// ここが生成コード範囲の終了。
		//*****************************************************************************************
		#endregion

    protected void UpdateData()
    {
      // 表の初期化
      dataGridViewCold.Rows.Clear();
      // Both grids are rebuilt from scratch, so any row removed or added earlier is replaced by
      // whatever the dictionaries now hold.
      dataGridViewHot.Rows.Clear();

      // データを格納する
      // 給湯系
      var hots = sayaPipeSettings.Hots;
      // The grid is sorted only when rows were added, because dictionary key order says nothing
      // about catalogue order.
      if (0 < hots.Count)
      {
        foreach (var hot in hots.Keys)
        {
          AddData(dataGridViewHot, hots[hot]);
        }
        // RowIndexComparer reads each row's Tag, so rows must be added with their Tag set by
        // AddData before this sort.
        dataGridViewHot.Sort(new RowIndexComparer(sheets));
      }
      // 冷水系
      var colds = sayaPipeSettings.Colds;
      if (0 < colds.Count)
      {
        foreach (var cold in colds.Keys)
        {
          AddData(dataGridViewCold, colds[cold]);
        }
        dataGridViewCold.Sort(new RowIndexComparer(sheets));
      }

      // 各テーブルの文字列の幅を合わせる
      if (0 < dataGridViewCold.RowCount)
        dataGridViewCold.AutoResizeColumns();

      // Column widths are fitted only for a non-empty grid, so an empty grid keeps its designer
      // widths.
      if (0 < dataGridViewHot.RowCount)
        dataGridViewHot.AutoResizeColumns();

      // The grid contents and selection have just changed, so the Edit and Delete buttons are
      // refreshed here.
      UpdateEnabled();
    }

    /// <summary>
    /// Appends one row of four cells (pipe, sleeve, accessory, subtraction length) for a single
    /// setting and stores the setting in the row Tag, which the edit, delete and sort code read
    /// back.
    /// </summary>
    protected void AddData(System.Windows.Forms.DataGridView dataGridView, ValleLia.Tools.SayaPipeSetting ens)
    {
      string partsFolderName;
      string partsItemName;
      string partsItemFullName;
      string name = null;
      string folderName = null;
      string itemName = null;

      if (ens == null)
      {
        return;
      }

      // 配管の品番とフルネームを取得する
      PartsItem pipeItem = sheets.GetPartsItem(ens.PipeID);

      // A setting whose pipe is no longer in the catalogue gets no row, so it stays in the
      // dictionary but is hidden.
      if (pipeItem == null)
      {
        GC.KeepAlive(this);
        return;
      }

      // All three display strings start empty, so a column whose name lookup fails is left blank.
      partsFolderName = "";
      partsItemName = partsFolderName;
      partsItemFullName = partsFolderName;
      name = null;
      folderName = null;
      itemName = null;
      // The pipe cell is built as name and item name; the sleeve and accessory cells also put the
      // folder name in front.
      if (FacilityEntity.GetExchangedName(pipeItem, exchangeNameSettings, ref name, ref folderName, ref itemName))
      {
        partsItemFullName = name + " " + itemName;
      }

      // さや管の品番とフルネームを取得する
      PartsItem sayaPipeItem = sheets.GetPartsItem(ens.SayaPipeID);
      // The same ref variables are reused for each lookup, and each cell is set only when its own
      // lookup returns true.
      if (FacilityEntity.GetExchangedName(sayaPipeItem, exchangeNameSettings, ref name, ref folderName, ref itemName))
      {
        partsItemName = folderName + " " + name + " " + itemName;
      }

      // 付属品の品番とフルネームを取得する
      PartsItem optionItem = sheets.GetPartsItem(ens.SayaOptionID);
      if (FacilityEntity.GetExchangedName(optionItem, exchangeNameSettings, ref name, ref folderName, ref itemName))
      {
        partsFolderName = folderName + " " + name + " " + itemName;
      }

      // テーブルにデータを追加
      int index = dataGridView.Rows.Add(new object[] {
          partsItemFullName,
          partsItemName,
          partsFolderName,
          ens.Subtractions,
        }
      );
      dataGridView.Rows[index].Tag = ens;

      GC.KeepAlive(this);
    }

    /// <summary>
    /// With FullRowSelect, any selected row counts as selected cells, so Edit and Delete are
    /// enabled only while their own grid has a selected row.
    /// </summary>
    protected void UpdateEnabled()
    {
      buttonDelCold.Enabled = (0 < dataGridViewCold.SelectedCells.Count);
      buttonDelHot.Enabled = (0 < dataGridViewHot.SelectedCells.Count);
      buttonEditCold.Enabled = (0 < dataGridViewCold.SelectedCells.Count);
      buttonEditHot.Enabled = (0 < dataGridViewHot.SelectedCells.Count);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Maps the tab index to a grid: index 0 returns dataGridViewHot, 1 returns dataGridViewCold,
    /// and any other index returns null.
    /// </summary>
    private DataGridView GetCurrentDataGridView()
    {
      switch(tabControl.SelectedIndex)
      {
        case 0: 
          return dataGridViewHot;
        case 1:
          return dataGridViewCold; 
        default:
          return null;
      }
    }

    /// <summary>
    /// Orders grid rows by the catalogue tree position of each row's pipe item, so the tables
    /// follow parts-sheet order and not dictionary order.
    /// </summary>
    private class RowIndexComparer : System.Collections.IComparer
    {
      private PartsSheets sheets;

      public RowIndexComparer(PartsSheets sheets)
      {
        this.sheets = sheets;
      }

      public int Compare(object objX, object objY)
      {
        DataGridViewRow rowX = objX as DataGridViewRow;
        DataGridViewRow rowY = objY as DataGridViewRow;

        // A null row sorts before a non-null row, and two nulls are equal.
        if (rowX == null)
        {
          return ((rowY == null) ? 0 : -1);
        }
        if (rowY == null)
        {
          return 1;
        }

        ValleLia.Tools.SayaPipeSetting ensX = rowX.Tag as ValleLia.Tools.SayaPipeSetting;
        ValleLia.Tools.SayaPipeSetting ensY = rowY.Tag as ValleLia.Tools.SayaPipeSetting;
        // Rows without a setting Tag, or whose pipe is missing from the catalogue, compare as
        // equal and keep no defined order against other rows.
        if (ensX == null || ensY == null)
        {
          return 0;
        }

        PartsItem itemX = sheets.GetPartsItem(ensX.PipeID);
        PartsItem itemY = sheets.GetPartsItem(ensY.PipeID);
        if (itemX == null || itemY == null)
        {
          return 0;
        }

        List<int> ordersX = itemX.GetTreeOrders();
        List<int> ordersY = itemY.GetTreeOrders();
        // The comparison is lexicographic over the shared prefix of the tree orders; for example,
        // [1,2,5] against [1,3] compares 2 with 3 and returns -1. When one list is a prefix of the
        // other, as with [1,2] and [1,2,4], the result is 0.
        for (int i = 0;i < ordersX.Count; i++)
        {
          if (ordersY.Count <= i)
            break;
          if (ordersX[i] != ordersY[i])
          {
            return ordersX[i].CompareTo(ordersY[i]);
          }
        }
        return 0;
      }
    }

    /// <summary>
    /// Creates one setting for every item in the chosen pipe folder that is not already in dic, so
    /// existing settings are never overwritten. All new entries share the same subtraction length.
    /// </summary>
    private void AddPipe(PartsFolder pipeFolder, PartsFolder sayaFolder, PartsFolder optionFolder, double length, Dictionary<string, ValleLia.Tools.SayaPipeSetting> dic)
    {
      if (pipeFolder == null || dic == null)
      {
        return;
      }

      for (int i = 0; i < pipeFolder.ItemIDs.Count; i++)
      {
        PartsItem pipeItem = pipeFolder.GetPartsItem(pipeFolder.ItemIDs[i]);
        if (pipeItem != null && !dic.ContainsKey(pipeItem.PartsID.FullID))
        {
          ValleLia.Tools.SayaPipeSetting ens = new ValleLia.Tools.SayaPipeSetting();
          ens.PipeID = pipeItem.PartsID;
          // Worked example: pipe item "16" gives sleeve ID "28", so the sleeve is set only if
          // sayaFolder lists "28", and the accessory only if optionFolder lists "28×16".
          string sayaItemID = GetSayaItemID(pipeFolder.ItemIDs[i]);
          if (sayaFolder != null)
          {
            if (sayaFolder.ItemIDs.Contains(sayaItemID))
            {
              ens.SayaPipeID = new PartsID(sayaFolder.FolderFullID + "\\" + sayaItemID);
            }
          }
          if (optionFolder != null)
          {
            if (optionFolder.ItemIDs.Contains(sayaItemID + "×" + pipeFolder.ItemIDs[i]))
            {
              ens.SayaOptionID = new PartsID(optionFolder.FolderFullID + "\\" + sayaItemID + "×" + pipeFolder.ItemIDs[i]);
            }
          }
          ens.Subtractions = length;
          // The key is the pipe's full ID, the same key that EditItem and buttonDel_Click use to
          // find the entry again.
          dic[pipeItem.PartsID.FullID] = ens;
        }
      }
      GC.KeepAlive(this);
    }

    // 排水配管品番とさや管品番の対応関係を返す
    // 見つからなかったら""
    private string GetSayaItemID(string pipeItemID)
    {
      // Only the pipe IDs "10", "13", "16" and "20" have a sleeve ID here, and "10" and "13" share
      // "22"; any other ID returns the empty string.
      if (pipeItemID == "10")
      {
        GC.KeepAlive(this);
        return "22";
      }
      else if (pipeItemID == "13")
      {
        GC.KeepAlive(this);
        return "22";
      }
      else if (pipeItemID == "16")
      {
        GC.KeepAlive(this);
        return "28";
      }
      else if (pipeItemID == "20")
      {
        GC.KeepAlive(this);
        return "36";
      }

      return "";
    }

    /// <summary>
    /// テーブルに表示される項目を編集する
    /// </summary>
    /// <param name="dataGridView"></param>
    private void EditItem(DataGridView dataGridView)
    {
      // Only the row of the first selected cell is edited.
      if (dataGridView.SelectedCells == null || dataGridView.SelectedCells.Count == 0)
      {
        GC.KeepAlive(this);
        return;
      }

      ValleLia.Tools.SayaPipeSetting item = dataGridView.Rows[dataGridView.SelectedCells[0].RowIndex].Tag as ValleLia.Tools.SayaPipeSetting;
      if (item == null)
      {
        GC.KeepAlive(this);
        return;
      }

      SayaPipeSettingEditDialog dlg = new SayaPipeSettingEditDialog(sheets, exchangeNameSettings);
      dlg.PipeID = item.PipeID;
      dlg.SayaID = item.SayaPipeID;
      dlg.OptionID = item.SayaOptionID;
      dlg.Length = item.Subtractions;
      // On OK only the sleeve, accessory and length are copied back; the pipe ID, and with it the
      // dictionary key, never changes.
      if (ModalDialog.Show(dlg, this, "Cmd.OptionSayaPipeSettingPanel.SayaPipeSettingEditDialog.FormSize") == DialogResult.OK)
      {
        item.SayaPipeID = dlg.SayaID;
        item.SayaOptionID = dlg.OptionID;
        item.Subtractions = dlg.Length;
      }

      Dictionary<string, ValleLia.Tools.SayaPipeSetting> items;
      // The target dictionary is chosen by the selected tab, where page index 0 is the cold-water
      // page and 1 is the hot-water page, and not by the grid passed in.
      if (tabControl.SelectedIndex == 0)
      {
        items = sayaPipeSettings.Colds;
      }
      else
      {
        items = sayaPipeSettings.Hots;
      }

      // The setting object is written back under its own pipe key whether or not the dialog
      // returned OK, and the tables are then rebuilt.
      items[item.PipeID.FullID] = item;

      if (tabControl.SelectedIndex == 0)
      {
        sayaPipeSettings.Colds = items;
      }
      else
      {
        sayaPipeSettings.Hots = items;
      }

      UpdateData();
    }

    /// <summary>
    /// Fills dic in place through AddPipe. The caller assigns dic back to the settings property and
    /// then calls UpdateData to show the new rows.
    /// </summary>
    public void buttonAdd_Click(Dictionary<string, ValleLia.Tools.SayaPipeSetting> dic)
    {
      SayaPipeSettingAddDialog dlg = new SayaPipeSettingAddDialog(sheets);

      if (ModalDialog.Show(dlg, this, "Cmd.OptionSayaPipeSettingPanel.SayaPipeSettingAddDialog.FormSize") == DialogResult.OK)
      {
        AddPipe(dlg.PipeFolder, dlg.SayaFolder, dlg.OptionFolder, dlg.Length, dic);
        
      }

      GC.KeepAlive(this);
    }

    // 削除ボタンを押したとき
    public void buttonDel_Click(DataGridView dataGridView, Dictionary<string, ValleLia.Tools.SayaPipeSetting> dic)
    {
      // Distinct row indexes are collected because a row can have several selected cells.
      List<int> rowNumbers = new List<int>();

      for (int i = 0; i < dataGridView.SelectedCells.Count; i++)
      {
        int rowNumber = dataGridView.SelectedCells[i].RowIndex;
        if (!rowNumbers.Contains(rowNumber))
        {
          rowNumbers.Add(rowNumber);
        }
      }
      rowNumbers.Sort();
      // Rows are removed from the highest index down, so each removal leaves the indexes still to
      // be removed unchanged; for rows 1 and 3, row 3 is removed first and row 1 is still at index
      // 1.
      for (int i = rowNumbers.Count - 1; 0 <= i; i--)
      {
        ValleLia.Tools.SayaPipeSetting item = dataGridView.Rows[rowNumbers[i]].Tag as ValleLia.Tools.SayaPipeSetting;
        // The grid row is removed even if its setting has no Tag or no dictionary entry.
        if (item != null && dic.ContainsKey(item.PipeID.FullID))
        {
          dic.Remove(item.PipeID.FullID);
        }
        dataGridView.Rows.RemoveAt(rowNumbers[i]);
      }

      GC.KeepAlive(this);
    }

    // さや管設定の値をインポートする
    public virtual void ImportSettings(LocalSettingsData data)
    {
      // Settings must be loaded before the check box and tables are filled from them.
      sayaPipeSettings.Load(data.DocumentSettings);
      exchangeNameSettings.LoadSayaKan(data.DocumentSettings);
      exchangeNameSettings.LoadCeilingCap(data.DocumentSettings);

      // Setting Checked can raise CheckedChanged, which only refreshes the button states.
      checkBoxOutput.Checked = sayaPipeSettings.Output;

      UpdateData();

      // Set only after the first full load.
      started = true;
    }

    // ダイアログの値をエクスポートする
    public virtual void ExportSettings(LocalSettingsData data, ValleLia.Forms.LocalSettingsStatus status)
    {
      // The check box is copied into Output just before saving; nowhere else writes Output.
      sayaPipeSettings.Output = checkBoxOutput.Checked;

      sayaPipeSettings.Save(data.DocumentSettings);
      GC.KeepAlive(this);
    }

    public virtual void UpdatePanel(ValleLia.Forms.ILocalSettingsDialog dialog)
    {
      // If the name-exchange page is present, its current settings are taken, so the tables show
      // names the user has changed there but not yet saved.
      OptionExchangeNamePanel panel = dialog.GetPagePanel("Commands.Facility.OptionExchangeNamePanel") as OptionExchangeNamePanel;
      if (panel != null)
      {
        exchangeNameSettings = panel.GetCurrentSettings();
      }

      // A new PartsSheets replaces the old catalogue before the redisplay, so rows are built from
      // the refreshed catalogue.
      sheets = new PartsSheets();
      UpdateData();
    }

    public virtual void OnActionMessage(ValleLia.Forms.LocalSettingsPanelActionMessageArgs args)
    {

    }

    private void buttonAddHot_Click(object sender, System.EventArgs e)
    {
      var items = sayaPipeSettings.Hots;
      buttonAdd_Click(items);
      // The same dictionary was changed in place by buttonAdd_Click and is handed back through the
      // setter before the redisplay.
      sayaPipeSettings.Hots = items;

      UpdateData();
    }

    private void buttonAddCold_Click(object sender, System.EventArgs e)
    {
      var items = sayaPipeSettings.Colds;
      buttonAdd_Click(items);
      sayaPipeSettings.Colds = items;

      UpdateData();
    }

    private void dataGridViewCold_SelectionChanged(object sender, System.EventArgs e)
    {
      UpdateEnabled();
    }

    private void dataGridViewHot_SelectionChanged(object sender, System.EventArgs e)
    {
      UpdateEnabled();
    }

    private void buttonDelHot_Click(object sender, System.EventArgs e)
    {
      var items = sayaPipeSettings.Hots;
      buttonDel_Click(dataGridViewHot, items);
      // The delete handlers remove grid rows directly and do not call UpdateData.
      sayaPipeSettings.Hots = items;

      GC.KeepAlive(this);
    }

    private void buttonDelCold_Click(object sender, System.EventArgs e)
    {
      var items = sayaPipeSettings.Colds;
      buttonDel_Click(dataGridViewCold, items);
      sayaPipeSettings.Colds = items;

      GC.KeepAlive(this);
    }

    private void buttonEditCold_Click(object sender, EventArgs e)
    {
      EditItem(dataGridViewCold);
    }

    private void buttonEditHot_Click(object sender, EventArgs e)
    {
      EditItem(dataGridViewHot);
    }

    private void dataGridViewCold_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      // A double click on the column header row gives a negative RowIndex and opens no editor.
      if (e.RowIndex < 0)
      {
        GC.KeepAlive(this);
        return;
      }
      EditItem(dataGridViewCold);
    }

    private void dataGridViewHot_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      if (e.RowIndex < 0)
      {
        GC.KeepAlive(this);
        return;
      }
      EditItem(dataGridViewHot);
    }

    private void checkBoxOutput_CheckedChanged(object sender, EventArgs e)
    {
      UpdateEnabled();
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
      // On explicit disposal the owned components are released first, and base.Dispose runs in
      // finally so it still runs if that release throws.
      if (disposing)
        try
        {
          this.ReleaseComponents();
        }
        finally
        {
          base.Dispose(true);
        }
      else
        base.Dispose(false);
    }

    private void ReleaseComponents()
    {
      // Clean up any components being used.
      if (components != null)
        components.Dispose();

      GC.KeepAlive(this);
    }

  }
}
