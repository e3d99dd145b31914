/*
 * A borderless, resizable drop-down form lists sub-key entries as category, name and ID rows and
 * lets the user add, edit, delete and reorder them. The owner fills it with SetDataGridView,
 * places it under a cell with CalcBounds, and reads the rows back with GetDataGridView after
 * DropDownClosed fires. Add and edit go through a modal DataLinkSubKeyAddDialog that receives the
 * used-name lists. The dropper button sets IsSpuit and raises SubKeySpuitClosed before the close
 * handling runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia;
using static ValleLia.Application;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using CustomPropertySettings = ValleLia.Tools.CustomPropertySettings;
using Rectangle = System.Drawing.Rectangle;
using ZoneSetting = ValleLia.Tools.ZoneSetting;

namespace ValleLia.Commands.Drawing
{
  public class DropDownSubKeySettingDialog : Form
  {
    private ValleLia.Forms.Controls.DataGridView dataGridViewPropatery;
    private DataGridViewTextBoxColumn CategoryColumn;
    private DataGridViewTextBoxColumn PropertyNameColumn;
    private DataGridViewTextBoxColumn PropertyIDColumn;
    private FlatButton downButton;
    private FlatButton upButton;
    private Button buttonPropertyEdit;
    private FlatButton spuitButton;
    private Button buttonPropertyAdd;
    private Button buttonPropertyDel;
    private System.ComponentModel.Container components;

    public event EventHandler DropDownClosed;

    public event EventHandler SubKeySpuitClosed;

    private CustomPropertySettings customSettings;
    private ZoneSetting zoneSetting;
    /// <summary>
    /// These lists run parallel to the input of SetDataGridView. Index 0 is the entry the grid does
    /// not show, so grid row i matches index i + 1.
    /// </summary>
    private List<string> usedCategoryNames;
    private List<string> usedPropertyNames;
    private List<string> usedPropertyIDs;
    private Command ownercmd;

    public bool IsSpuit = false;

    public DropDownSubKeySettingDialog(CustomPropertySettings customPropertySettings, ZoneSetting zoneSettings,
      Command ownerCmd)
    {
      // This flag becomes true only after every setup step succeeds. If any step throws, the
      // finally block disposes the half-built form before the exception propagates.
      bool isDisposeNow = false;
      try
      {
        this.InitializeComponent();

        // InitializeComponent sets the border to None, so this line is what makes the drop-down
        // resizable with its size grip.
        this.FormBorderStyle = FormBorderStyle.Sizable;

        ValleLia.Application.DpiHelper.SetupDefaultFont(this);
        // The minimum size is taken after the DPI font setup, so the user cannot shrink the form
        // below its scaled initial size.
        this.MinimumSize = this.Size;

        this.customSettings = customPropertySettings;
        this.zoneSetting = zoneSettings;
        this.usedCategoryNames = new List<string>();
        this.usedPropertyNames = new List<string>();
        this.usedPropertyIDs = new List<string>();
        this.ownercmd = ownerCmd;
        isDisposeNow = true;
      }
      finally
      {
        if (!isDisposeNow)
          base.Dispose(true);
      }
    }

    protected void raise_DropDownClosed(object sender, EventArgs e)
    {
      EventHandler handler = this.DropDownClosed;
      if (handler != null)
        handler(sender, e);
    }

    protected void raise_SubKeySpuitClosed(object sender, EventArgs e)
    {
      EventHandler handler = this.SubKeySpuitClosed;
      if (handler != null)
        handler(sender, e);
    }

    #region フォーム関連
    protected override void Dispose(Boolean disposing)
    {
      if (disposing)
        try
        {
          if (this.components != null)
            components.Dispose();
        }
        finally
        {
          base.Dispose(true);
        }
      else
        base.Dispose(false);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DropDownSubKeySettingDialog));
      this.dataGridViewPropatery = new ValleLia.Forms.Controls.DataGridView();
      this.CategoryColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.PropertyNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.PropertyIDColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.downButton = new ValleLia.Forms.Controls.FlatButton();
      this.upButton = new ValleLia.Forms.Controls.FlatButton();
      this.buttonPropertyEdit = new System.Windows.Forms.Button();
      this.spuitButton = new ValleLia.Forms.Controls.FlatButton();
      this.buttonPropertyAdd = new System.Windows.Forms.Button();
      this.buttonPropertyDel = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPropatery)).BeginInit();
      this.SuspendLayout();
      // 
      // dataGridViewPropatery
      // 
      this.dataGridViewPropatery.AllowDrop = true;
      this.dataGridViewPropatery.AllowUserToAddRows = false;
      this.dataGridViewPropatery.AllowUserToDeleteRows = false;
      this.dataGridViewPropatery.AllowUserToResizeRows = false;
      resources.ApplyResources(this.dataGridViewPropatery, "dataGridViewPropatery");
      this.dataGridViewPropatery.BackgroundColor = System.Drawing.SystemColors.Window;
      this.dataGridViewPropatery.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.dataGridViewPropatery.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.CategoryColumn,
            this.PropertyNameColumn,
            this.PropertyIDColumn});
      this.dataGridViewPropatery.EnabledRowsMoveInsertByDragDrop = true;
      this.dataGridViewPropatery.MultiSelect = false;
      this.dataGridViewPropatery.Name = "dataGridViewPropatery";
      this.dataGridViewPropatery.NotSelectColumns = new int[0];
      this.dataGridViewPropatery.ReadOnly = true;
      this.dataGridViewPropatery.RowHeadersVisible = false;
      this.dataGridViewPropatery.RowsDownButton = this.downButton;
      this.dataGridViewPropatery.RowsUpButton = this.upButton;
      this.dataGridViewPropatery.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      // 
      // CategoryColumn
      // 
      resources.ApplyResources(this.CategoryColumn, "CategoryColumn");
      this.CategoryColumn.Name = "CategoryColumn";
      this.CategoryColumn.ReadOnly = true;
      this.CategoryColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // PropertyNameColumn
      // 
      this.PropertyNameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.PropertyNameColumn, "PropertyNameColumn");
      this.PropertyNameColumn.Name = "PropertyNameColumn";
      this.PropertyNameColumn.ReadOnly = true;
      this.PropertyNameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // PropertyIDColumn
      // 
      resources.ApplyResources(this.PropertyIDColumn, "PropertyIDColumn");
      this.PropertyIDColumn.Name = "PropertyIDColumn";
      this.PropertyIDColumn.ReadOnly = true;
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
      // buttonPropertyEdit
      // 
      resources.ApplyResources(this.buttonPropertyEdit, "buttonPropertyEdit");
      this.buttonPropertyEdit.Name = "buttonPropertyEdit";
      this.buttonPropertyEdit.UseVisualStyleBackColor = true;
      this.buttonPropertyEdit.Click += new System.EventHandler(this.ButtonPropertyEdit_Click);
      // 
      // spuitButton
      // 
      resources.ApplyResources(this.spuitButton, "spuitButton");
      this.spuitButton.ButtonImageKey = "Dropper";
      this.spuitButton.FlatStyle = false;
      this.spuitButton.Name = "spuitButton";
      this.spuitButton.ShowImage = true;
      this.spuitButton.ShowText = false;
      this.spuitButton.ButtonClick += new System.EventHandler(this.SpuitButton_ButtonClick);
      // 
      // buttonPropertyAdd
      // 
      resources.ApplyResources(this.buttonPropertyAdd, "buttonPropertyAdd");
      this.buttonPropertyAdd.Name = "buttonPropertyAdd";
      this.buttonPropertyAdd.UseVisualStyleBackColor = true;
      this.buttonPropertyAdd.Click += new System.EventHandler(this.ButtonPropertyAdd_Click);
      // 
      // buttonPropertyDel
      // 
      resources.ApplyResources(this.buttonPropertyDel, "buttonPropertyDel");
      this.buttonPropertyDel.Name = "buttonPropertyDel";
      this.buttonPropertyDel.UseVisualStyleBackColor = true;
      this.buttonPropertyDel.Click += new System.EventHandler(this.ButtonPropertyDel_Click);
      // 
      // DropDownSubKeySettingDialog
      // 
      this.AllowDrop = true;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.ControlBox = false;
      this.Controls.Add(this.buttonPropertyEdit);
      this.Controls.Add(this.spuitButton);
      this.Controls.Add(this.buttonPropertyAdd);
      this.Controls.Add(this.buttonPropertyDel);
      this.Controls.Add(this.downButton);
      this.Controls.Add(this.upButton);
      this.Controls.Add(this.dataGridViewPropatery);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "DropDownSubKeySettingDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPropatery)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion

    #region フォーム設定メソッド
    /// <summary>
    /// The three lists must be at least as long as propertyIDs. Entry 0 is skipped in the grid, but
    /// every entry is appended to the used lists, which are not cleared first. For IDs a, b, c the
    /// grid shows b and c while the used lists hold a, b, c.
    /// </summary>
    public void SetDataGridView(List<string> propertyCategory, List<string> propertyName, List<string> propertyIDs)
    {
      dataGridViewPropatery.Rows.Clear();
      for (int index = 0; index < propertyIDs.Count; index++)
      {
        if (index != 0) dataGridViewPropatery.Rows.Add(propertyCategory[index], propertyName[index], propertyIDs[index]);
      }

      this.usedCategoryNames.AddRange(propertyCategory);
      this.usedPropertyNames.AddRange(propertyName);
      this.usedPropertyIDs.AddRange(propertyIDs);
    }
    /// <summary>
    /// Every grid row is appended to the caller's lists in its displayed order, after any
    /// reordering. The first input entry is not added back. Each cell must hold a value, because
    /// ToString is called on it.
    /// </summary>
    public void GetDataGridView(List<string> propertyCategory, List<string> propertyName, List<string> propertyIDs)
    {
      for (int index = 0; index < dataGridViewPropatery.RowCount; index++)
      {
        propertyCategory.Add(dataGridViewPropatery.Rows[index].Cells[0].Value.ToString());
        propertyName.Add(dataGridViewPropatery.Rows[index].Cells[1].Value.ToString());
        propertyIDs.Add(dataGridViewPropatery.Rows[index].Cells[2].Value.ToString());
      }
    }

    /// <summary>
    /// The position comes from the cell's bounds and the form's current size, so call SetFormSize
    /// first if the size is to change.
    /// </summary>
    public void CalcBounds(Rectangle cellBounds)
    {
      Rectangle newClientBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, this.Size);
      this.Bounds = newClientBounds;
    }

    public void SetFormSize(int width, int height)
    {
      System.Drawing.Size newSize = this.Size;
      newSize.Width = width;
      newSize.Height = height;
      this.Size = newSize;
    }

    public void GetFormSize(ref int width, ref int height)
    {
      System.Drawing.Size size = this.Size;
      width = size.Width;
      size = this.Size;
      height = size.Height;
    }

    #endregion

    #region フォームオーバーライド
    protected override bool ProcessDialogKey(Keys keyData)
    {
      switch (keyData)
      {
        // Return and Escape both close the form. Returning true marks the key as handled, so the
        // base class does not process it further.
        case Keys.Return:
        case Keys.Escape:
          this.Close();
          return true;
        default:
          return base.ProcessDialogKey(keyData);
      }
    }
    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);

      // The open drop-down is registered with FormManager here. OnClosed removes it and then
      // raises DropDownClosed.
      FormManager.AddDropDown(this);
    }

    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);
      FormManager.Remove(this);
      this.raise_DropDownClosed(this, null);
    }
    #endregion

    #region イベント処理
    private void SpuitButton_ButtonClick(object sender, EventArgs e)
    {
      this.IsSpuit = true;
      this.raise_SubKeySpuitClosed(sender, e);
      // This calls OnClosed directly rather than Close, so SubKeySpuitClosed is raised first and
      // FormManager.Remove and DropDownClosed follow.
      this.OnClosed(e);
    }

    private void ButtonPropertyAdd_Click(object sender, EventArgs e)
    {
      DataLinkSubKeyAddDialog dialog = new DataLinkSubKeyAddDialog(this.customSettings, this.zoneSetting,
        this.usedCategoryNames, this.usedPropertyNames, this.usedPropertyIDs, true, this.ownercmd);
      if (ModalDialog.Show(dialog) == DialogResult.OK)
      {
        int row = dataGridViewPropatery.Rows.Add(dialog.PropertyCategoryName, dialog.PropertyKey, dialog.PropertyID);
        dataGridViewPropatery.Rows[row].Selected = true;
      }
    }

    private void ButtonPropertyEdit_Click(object sender, EventArgs e)
    {
      // MultiSelect is off, so SelectedRows[0] is the only selected row. Nothing happens when no
      // row is selected.
      if (dataGridViewPropatery.SelectedRows != null && dataGridViewPropatery.SelectedRows.Count != 0)
      {
        DataLinkSubKeyAddDialog dialog = new DataLinkSubKeyAddDialog(this.customSettings, this.zoneSetting,
          this.usedCategoryNames, this.usedPropertyNames, this.usedPropertyIDs, false, this.ownercmd);

        dialog.PropertyCategoryName = dataGridViewPropatery.SelectedRows[0].Cells[0].Value.ToString();
        dialog.PropertyKey = dataGridViewPropatery.SelectedRows[0].Cells[1].Value.ToString();
        dialog.PropertyID = dataGridViewPropatery.SelectedRows[0].Cells[2].Value.ToString();
        if (ModalDialog.Show(dialog) == DialogResult.OK)
        {
          dataGridViewPropatery.SelectedRows[0].Cells[0].Value = dialog.PropertyCategoryName;
          dataGridViewPropatery.SelectedRows[0].Cells[1].Value = dialog.PropertyKey;
          dataGridViewPropatery.SelectedRows[0].Cells[2].Value = dialog.PropertyID;
        }
      }
    }
    private void ButtonPropertyDel_Click(object sender, EventArgs e)
    {
      if (dataGridViewPropatery.SelectedRows != null && dataGridViewPropatery.SelectedRows.Count != 0)
      {
        int selIndex = dataGridViewPropatery.SelectedRows[0].Index;
        if (selIndex != -1)
        {
          dataGridViewPropatery.Rows.RemoveAt(selIndex);
          // Grid row i maps to used-list index i + 1 because SetDataGridView skips entry 0, so
          // deleting grid row 0 removes used entry 1. Each removal is guarded, so a list without a
          // matching entry loses nothing.
          int removeIndex = selIndex + 1;
          if (removeIndex < this.usedCategoryNames.Count) this.usedCategoryNames.RemoveAt(removeIndex);
          if (removeIndex < this.usedPropertyNames.Count) this.usedPropertyNames.RemoveAt(removeIndex);
          if (removeIndex < this.usedPropertyIDs.Count) this.usedPropertyIDs.RemoveAt(removeIndex);
          // The selection moves to the row now at the deleted position, or else to the new last
          // row. An emptied grid ends with no selection.
          if (selIndex < dataGridViewPropatery.RowCount)
            dataGridViewPropatery.Rows[selIndex].Selected = true;
          else if (selIndex > 0)
            dataGridViewPropatery.Rows[selIndex - 1].Selected = true;
        }
      }
    }
    #endregion
  }
}
