/*
 * Lets the user edit IFC import settings: an ordered list of property-set and item name pairs
 * shown in a grid, plus four lists of architectural information, each edited in its own modal
 * dialog. SetSettings fills the grid from a property-set list and keeps a clone of the
 * architectural settings. The buttons then edit grid rows or replace lists on that clone.
 * GetSettings rebuilds the property-set list from the grid rows in their current order and returns
 * the clone. The grid is the only store for the property sets, so any reordering done in the grid
 * carries into the result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.IFCdirect
{
    public class OptionIFCFileImportSettingPanel : UserControl
    {
      #region ClassMembers
      private System.Windows.Forms.GroupBox groupBox13;
      private FlatButton buttonPsetUp;
      private FlatButton buttonPsetDown;
      private System.Windows.Forms.Button buttonPsetDelete;
      private System.Windows.Forms.Button buttonPsetEdit;
      private System.Windows.Forms.Button buttonPsetAdd;
      private ValleLia.Forms.Controls.DataGridView dataGridViewPset;
      private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
      private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn9;
      private System.Windows.Forms.Button fireProofStructureButton;
      private System.Windows.Forms.Button fireCompartmentButton;
      private System.Windows.Forms.Button wallInfoButton;
      private System.Windows.Forms.Button floorMaterialInfoButton;

      /// <summary>
      /// 必要なデザイナ変数です。
      /// </summary>
      private System.ComponentModel.Container components = null;
      /// <summary>
      /// Reference lists passed unchanged to the fire compartment, wall and floor material dialogs;
      /// this class does not read them itself.
      /// </summary>
      private FireCompartmentTypes fireCompartmentTypes;
      private WallInfos wallInfos;
      private FloorMaterialInfos floorMaterialInfos;

      //インポート設定情報
      private ImportSettings_ArchiInfo importSettings_ArchiInfo;
      #endregion ClassMembers

      #region CreateMethod
      public OptionIFCFileImportSettingPanel(FireCompartmentTypes fireCompartmentTypes, WallInfos wallInfos, FloorMaterialInfos floorMaterialInfos)
      {
        try
        {
          //Dispose 必要
          InitializeComponent();

          DpiHelper.SetupDefaultFont(this);

          this.fireCompartmentTypes = fireCompartmentTypes;
          this.wallInfos = wallInfos;
          this.floorMaterialInfos = floorMaterialInfos;
        }
        catch
        {
          // Releases whatever InitializeComponent had already created before the exception is
          // rethrown.
          this.Dispose(true);
          throw;
        }
      }
      #endregion CreateMethod

      #region Dispose
      /// <summary>
      /// 使用されているリソースに後処理を実行します。
      /// </summary>
      protected override void Dispose(bool disposing)
      {
        if (disposing)
        {
          if (components != null)
          {
            components.Dispose();
          }
        }

        base.Dispose(disposing);
      }
      #endregion Dispose

      #region ComponentDesigner
      /// <summary>
      /// デザイナ サポートに必要なメソッドです。
      /// このメソッドの内容をエディタで変更しないでください。
      /// </summary>
      private void InitializeComponent()
      {
          System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionIFCFileImportSettingPanel));
          this.groupBox13 = new System.Windows.Forms.GroupBox();
          this.buttonPsetUp = new ValleLia.Forms.Controls.FlatButton();
          this.buttonPsetDown = new ValleLia.Forms.Controls.FlatButton();
          this.buttonPsetDelete = new System.Windows.Forms.Button();
          this.buttonPsetEdit = new System.Windows.Forms.Button();
          this.buttonPsetAdd = new System.Windows.Forms.Button();
          this.dataGridViewPset = new ValleLia.Forms.Controls.DataGridView();
          this.dataGridViewTextBoxColumn6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
          this.dataGridViewTextBoxColumn9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
          this.fireProofStructureButton = new System.Windows.Forms.Button();
          this.fireCompartmentButton = new System.Windows.Forms.Button();
          this.wallInfoButton = new System.Windows.Forms.Button();
          this.floorMaterialInfoButton = new System.Windows.Forms.Button();
          this.groupBox13.SuspendLayout();
          ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPset)).BeginInit();
          this.SuspendLayout();
          // 
          // groupBox13
          // 
          resources.ApplyResources(this.groupBox13, "groupBox13");
          this.groupBox13.Controls.Add(this.buttonPsetUp);
          this.groupBox13.Controls.Add(this.buttonPsetDown);
          this.groupBox13.Controls.Add(this.buttonPsetDelete);
          this.groupBox13.Controls.Add(this.buttonPsetEdit);
          this.groupBox13.Controls.Add(this.buttonPsetAdd);
          this.groupBox13.Controls.Add(this.dataGridViewPset);
          this.groupBox13.Name = "groupBox13";
          this.groupBox13.TabStop = false;
          // 
          // buttonPsetUp
          // 
          resources.ApplyResources(this.buttonPsetUp, "buttonPsetUp");
          this.buttonPsetUp.ButtonImageKey = "ArrowUp";
          this.buttonPsetUp.FlatStyle = false;
          this.buttonPsetUp.Name = "buttonPsetUp";
          this.buttonPsetUp.ShowImage = true;
          this.buttonPsetUp.ShowText = false;
          // 
          // buttonPsetDown
          // 
          resources.ApplyResources(this.buttonPsetDown, "buttonPsetDown");
          this.buttonPsetDown.ButtonImageKey = "ArrowDown";
          this.buttonPsetDown.FlatStyle = false;
          this.buttonPsetDown.Name = "buttonPsetDown";
          this.buttonPsetDown.ShowImage = true;
          this.buttonPsetDown.ShowText = false;
          // 
          // buttonPsetDelete
          // 
          resources.ApplyResources(this.buttonPsetDelete, "buttonPsetDelete");
          this.buttonPsetDelete.Name = "buttonPsetDelete";
          this.buttonPsetDelete.UseVisualStyleBackColor = true;
          this.buttonPsetDelete.Click += new System.EventHandler(this.buttonPsetDelete_Click);
          // 
          // buttonPsetEdit
          // 
          resources.ApplyResources(this.buttonPsetEdit, "buttonPsetEdit");
          this.buttonPsetEdit.Name = "buttonPsetEdit";
          this.buttonPsetEdit.UseVisualStyleBackColor = true;
          this.buttonPsetEdit.Click += new System.EventHandler(this.buttonPsetEdit_Click);
          // 
          // buttonPsetAdd
          // 
          resources.ApplyResources(this.buttonPsetAdd, "buttonPsetAdd");
          this.buttonPsetAdd.Name = "buttonPsetAdd";
          this.buttonPsetAdd.UseVisualStyleBackColor = true;
          this.buttonPsetAdd.Click += new System.EventHandler(this.buttonPsetAdd_Click);
          // 
          // dataGridViewPset
          // 
          this.dataGridViewPset.AllowDrop = true;
          this.dataGridViewPset.AllowUserToAddRows = false;
          this.dataGridViewPset.AllowUserToDeleteRows = false;
          this.dataGridViewPset.AllowUserToResizeRows = false;
          resources.ApplyResources(this.dataGridViewPset, "dataGridViewPset");
          this.dataGridViewPset.BackgroundColor = System.Drawing.SystemColors.Window;
          this.dataGridViewPset.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn6,
            this.dataGridViewTextBoxColumn9});
          this.dataGridViewPset.DisplayDisabled = false;
          this.dataGridViewPset.EnabledRowsMoveInsertByDragDrop = true;
          this.dataGridViewPset.MultiSelect = false;
          this.dataGridViewPset.Name = "dataGridViewPset";
          this.dataGridViewPset.ReadOnly = true;
          this.dataGridViewPset.RowHeadersVisible = false;
          this.dataGridViewPset.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
          this.dataGridViewPset.RowsDownButton = this.buttonPsetDown;
          this.dataGridViewPset.RowsUpButton = this.buttonPsetUp;
          this.dataGridViewPset.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
          this.dataGridViewPset.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewPset_CellDoubleClick);
          // 
          // dataGridViewTextBoxColumn6
          // 
          this.dataGridViewTextBoxColumn6.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
          resources.ApplyResources(this.dataGridViewTextBoxColumn6, "dataGridViewTextBoxColumn6");
          this.dataGridViewTextBoxColumn6.Name = "dataGridViewTextBoxColumn6";
          this.dataGridViewTextBoxColumn6.ReadOnly = true;
          this.dataGridViewTextBoxColumn6.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
          // 
          // dataGridViewTextBoxColumn9
          // 
          this.dataGridViewTextBoxColumn9.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
          resources.ApplyResources(this.dataGridViewTextBoxColumn9, "dataGridViewTextBoxColumn9");
          this.dataGridViewTextBoxColumn9.Name = "dataGridViewTextBoxColumn9";
          this.dataGridViewTextBoxColumn9.ReadOnly = true;
          this.dataGridViewTextBoxColumn9.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
          // 
          // fireProofStructureButton
          // 
          resources.ApplyResources(this.fireProofStructureButton, "fireProofStructureButton");
          this.fireProofStructureButton.Name = "fireProofStructureButton";
          this.fireProofStructureButton.UseVisualStyleBackColor = true;
          this.fireProofStructureButton.Click += new System.EventHandler(this.FireProofStructureButton_Click);
          // 
          // fireCompartmentButton
          // 
          resources.ApplyResources(this.fireCompartmentButton, "fireCompartmentButton");
          this.fireCompartmentButton.Name = "fireCompartmentButton";
          this.fireCompartmentButton.UseVisualStyleBackColor = true;
          this.fireCompartmentButton.Click += new System.EventHandler(this.FireComartmentButton_Click);
          // 
          // wallInfoButton
          // 
          resources.ApplyResources(this.wallInfoButton, "wallInfoButton");
          this.wallInfoButton.Name = "wallInfoButton";
          this.wallInfoButton.UseVisualStyleBackColor = true;
          this.wallInfoButton.Click += new System.EventHandler(this.WallInfoButton_Click);
          // 
          // floorMaterialInfoButton
          // 
          resources.ApplyResources(this.floorMaterialInfoButton, "floorMaterialInfoButton");
          this.floorMaterialInfoButton.Name = "floorMaterialInfoButton";
          this.floorMaterialInfoButton.UseVisualStyleBackColor = true;
          this.floorMaterialInfoButton.Click += new System.EventHandler(this.FloorMaterialInfoButton_Click);
          // 
          // OptionIFCFileImportSettingPanel
          // 
          resources.ApplyResources(this, "$this");
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
          this.Controls.Add(this.floorMaterialInfoButton);
          this.Controls.Add(this.wallInfoButton);
          this.Controls.Add(this.fireCompartmentButton);
          this.Controls.Add(this.fireProofStructureButton);
          this.Controls.Add(this.groupBox13);
          this.Name = "OptionIFCFileImportSettingPanel";
          this.groupBox13.ResumeLayout(false);
          ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPset)).EndInit();
          this.ResumeLayout(false);

      }
      #endregion ComponentDesigner

      #region Getter/Setter
      /// <summary>
      /// 設定を行います
      /// </summary>
      /// <param name="importPsetList">インポート対象のプロパティセットリスト</param>
      /// <param name="archiInfo">建築情報のインポート設定</param>
      public void SetSettings(IfcPropertySetList importPsetList, ImportSettings_ArchiInfo archiInfo)
      {
        // Appends one row per entry to the rows the grid already holds; the hosting dialog calls
        // this from its Load handler, on a freshly built grid.
        this.SetImportPropertySetList(importPsetList);

        // The button handlers replace lists on this clone, and GetSettings returns this same
        // object, so the object the caller passed in is not the one modified.
        importSettings_ArchiInfo = archiInfo.Clone();
      }

      /// <summary>
      /// 設定を取得します
      /// </summary>
      /// <param name="importPsetList">インポート対象のプロパティセットリスト</param>
      /// <param name="archiInfo">建築情報のインポート設定</param>
      public void GetSettings(ref IfcPropertySetList importPsetList, ref ImportSettings_ArchiInfo archiInfo)
      {
        importPsetList = this.GetImportPropertySetList();
        archiInfo = importSettings_ArchiInfo;
      }

      /// <summary>
      /// プロパティセットリストを取得します
      /// </summary>
      /// <returns>プロパティセットリスト</returns>
      private IfcPropertySetList GetImportPropertySetList()
      {
        // Builds a new list on each call from the grid rows, top to bottom. The third value passed
        // to Add is always empty, so only the two names survive a round trip through the grid.
        IfcPropertySetList pset = new IfcPropertySetList();
        for (int i = 0; i < dataGridViewPset.Rows.Count; i++)
        {
          // Read with as, so a cell that holds no string gives null instead of throwing.
          string psetName = dataGridViewPset[0, i].Value as string;
          string itemName = dataGridViewPset[1, i].Value as string;
          pset.Add(psetName, itemName, "");
        }
        return pset;
      }

      /// <summary>
      /// プロパティセットリストを設定します
      /// </summary>
      /// <param name="psetList">プロパティセットリスト</param>
      private void SetImportPropertySetList(IfcPropertySetList psetList)
      {
        for (int i = 0; i < psetList.Count; i++)
        {
          int index = dataGridViewPset.Rows.Add();
          dataGridViewPset[0, index].Value = psetList[i].PsetName;
          dataGridViewPset[1, index].Value = psetList[i].ItemName;
        }
      }
      #endregion Getter/Setter

      #region EventHandlers

      /// <summary>
      /// Psetの追加ボタンクリック時
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void buttonPsetAdd_Click(object sender, EventArgs e)
      {
        // -1 stands for no selection, so after the increment below, the new row goes to index 0.
        int i = -1;
        if (dataGridViewPset.SelectedRows.Count > 0)
        {
          i = dataGridViewPset.SelectedRows[0].Index;
        }

        ImportSettingsPsetDialog dlg = new ImportSettingsPsetDialog();
        // The dialog receives the full current list, taken from the grid before any change.
        dlg.SetPropertySetList(this.GetImportPropertySetList());

        if (ModalDialog.Show(dlg, this) == DialogResult.OK)
        {
          // Targets the position just below the selection. Example with 5 rows: if row 2 is
          // selected, i becomes 3, which is inside the grid, so a row is inserted there. If row 4
          // is selected, i becomes 5, which is not less than 5, so the row is appended. With no
          // selection in an empty grid, 0 is not less than 0, so the row is also appended.
          i++;
          if (i < dataGridViewPset.Rows.Count)
          {
            dataGridViewPset.Rows.Insert(i, 1);
          }
          else
          {
            i = dataGridViewPset.Rows.Add();
          }
          dataGridViewPset[0, i].Value = dlg.PsetName;
          dataGridViewPset[1, i].Value = dlg.ItemName;
          // Selecting the new row means a following Add inserts directly beneath it.
          dataGridViewPset.Rows[i].Selected = true;
        }
      }

      /// <summary>
      /// Psetの編集ボタンクリック時
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void buttonPsetEdit_Click(object sender, EventArgs e)
      {
        // MultiSelect is off, so at most one row is selected and index 0 is the only one read.
        if (dataGridViewPset.SelectedRows.Count > 0)
        {
          int i = dataGridViewPset.SelectedRows[0].Index;
          if (i >= 0)
          {
            ImportSettingsPsetDialog dlg = new ImportSettingsPsetDialog();
            dlg.SetPropertySetList(this.GetImportPropertySetList());

            dlg.PsetName = (string)dataGridViewPset[0, i].Value;
            dlg.ItemName = (string)dataGridViewPset[1, i].Value;
            dlg.BfPsetName = dlg.PsetName;
            dlg.BfItemName = dlg.ItemName;

            if (ModalDialog.Show(dlg, this) == DialogResult.OK)
            {
              // The row is changed in place only on OK; Cancel leaves the grid untouched.
              dataGridViewPset[0, i].Value = dlg.PsetName;
              dataGridViewPset[1, i].Value = dlg.ItemName;
            }
          }
        }
      }

      /// <summary>
      /// Psetの削除ボタンクリック時
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void buttonPsetDelete_Click(object sender, EventArgs e)
      {
        if (dataGridViewPset.SelectedRows.Count > 0)
        {
          int i = dataGridViewPset.SelectedRows[0].Index;
          if (i >= 0)
          {
            // The rows below shift up by one; no confirmation is asked.
            dataGridViewPset.Rows.RemoveAt(i);
          }
        }
      }

      /// <summary>
      /// Psetのセルがダブルクリックされた時
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void dataGridViewPset_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
      {
        // Passes null sender and arguments, which the edit handler never reads; it acts on the
        // current selection, not on the clicked cell's index in e.
        this.buttonPsetEdit_Click(null, null);
      }

      /// <summary>
      /// 耐火構造情報の追加ボタンが押された時
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void FireProofStructureButton_Click(object sender, EventArgs e)
      {
        // The same dialog class serves fire-proof structures here (first argument false) and fire
        // compartments below (true, with the compartment types); both use one saved window-size
        // key.
        IfcImportSettingsFireProofStructureDialog dlg = new IfcImportSettingsFireProofStructureDialog(false, null, null);

        // Restores the size saved under this key before showing. The matching SetWindowSize after
        // the dialog closes stores the size whatever the result.
        Parameters.GetWindowSize("IfcImportSettingsFireProofStructureDialog.Size", dlg);

        dlg.SetFireProofStructureList(this.importSettings_ArchiInfo.FireProofStructureList);

        if (ModalDialog.Show(dlg, this) == DialogResult.OK)
        {
          // The list on the cloned settings is replaced only on OK.
          this.importSettings_ArchiInfo.FireProofStructureList = dlg.GetFireProofStructureList();
        }

        Parameters.SetWindowSize("IfcImportSettingsFireProofStructureDialog.Size", dlg);
      }

      /// <summary>
      /// 防火区画情報の追加ボタンが押された時
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void FireComartmentButton_Click(object sender, EventArgs e)
      {
        // Only this variant receives the reference compartment types held since construction.
        IfcImportSettingsFireProofStructureDialog dlg = new IfcImportSettingsFireProofStructureDialog(true, null, fireCompartmentTypes);

        Parameters.GetWindowSize("IfcImportSettingsFireProofStructureDialog.Size", dlg);

        dlg.SetFireCompartmentList(this.importSettings_ArchiInfo.FireCompartmentList);

        if (ModalDialog.Show(dlg, this) == DialogResult.OK)
        {
          this.importSettings_ArchiInfo.FireCompartmentList = dlg.GetFireCompartmentList();
        }

        Parameters.SetWindowSize("IfcImportSettingsFireProofStructureDialog.Size", dlg);
      }


      /// <summary>
      /// 壁情報の追加ボタンが押された時
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void WallInfoButton_Click(object sender, EventArgs e)
      {
        // Receives the reference wall infos held since construction, and then the current wall
        // list from the cloned settings.
        IfcImportSettingsWallInfoDialog dlg = new IfcImportSettingsWallInfoDialog(null, wallInfos);

        Parameters.GetWindowSize("IfcImportSettingsWallInfoDialog.Size", dlg);

        dlg.SetWallInfos(this.importSettings_ArchiInfo.WallInfoList);

        if (ModalDialog.Show(dlg, this) == DialogResult.OK)
        {
          this.importSettings_ArchiInfo.WallInfoList = dlg.GetWallInfos();
        }

        Parameters.SetWindowSize("IfcImportSettingsWallInfoDialog.Size", dlg);
      }


      /// <summary>
      /// 床仕上情報の追加ボタンが押された時
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void FloorMaterialInfoButton_Click(object sender, EventArgs e)
      {
        // Follows the same pattern as the wall dialog, with the floor material references and its
        // own window-size key.
        IfcImportSettingsFloorMaterialInfoDialog dlg = new IfcImportSettingsFloorMaterialInfoDialog(null, floorMaterialInfos);

        Parameters.GetWindowSize("IfcImportSettingsFloorMaterialInfoDialog.Size", dlg);

        dlg.SetFloorMaterialInfos(this.importSettings_ArchiInfo.FloorMaterialInfoList);

        if (ModalDialog.Show(dlg, this) == DialogResult.OK)
        {
          this.importSettings_ArchiInfo.FloorMaterialInfoList = dlg.GetFloorMaterialInfos();
        }

        Parameters.SetWindowSize("IfcImportSettingsFloorMaterialInfoDialog.Size", dlg);
      }

      #endregion EventHandlers
  }
}
