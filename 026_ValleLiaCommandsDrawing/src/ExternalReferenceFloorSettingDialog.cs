/*
 * Shows a dialog that maps each floor of documentInfo's floor setting onto a floor name from
 * floorHeightSetting. SetFloorExchangeSetting must run after construction: it fills one row per
 * floor, preloads mapped targets that still exist and locks the base-floor row. Each added row's
 * second cell gets a drop-down of floorHeightSetting names, and a pick is written into the current
 * cell. Closing with OK is blocked while any target is empty, and GetFloorExchangeSetting then
 * rebuilds a FloorExchangeSetting from the rows.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Windows.Forms;


namespace ValleLia.Commands.Drawing
{
public class ExternalReferenceFloorSettingDialog : System.Windows.Forms.Form
{
  private ValleLia.Forms.Controls.DataGridView floorDataGridView;
  private Button cancelButton;
  private Button okButton;
  private System.ComponentModel.Container components = null;
  private ValleLia.Tools.FloorHeightSetting floorHeightSetting;
  private DocumentInformation documentInfo;

  public ExternalReferenceFloorSettingDialog(ValleLia.Tools.FloorHeightSetting floorHeightSetting,DocumentInformation documentInfo)
  {
    try
    {
      InitializeComponent();
      InitializeDataGridView();
      // Overrides the None border style set inside InitializeComponent, so it must come after that
      // call.
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.floorHeightSetting = floorHeightSetting;
      this.documentInfo = documentInfo;
    }
    catch (Exception)
    {
      // Releases the partly built form before the exception is rethrown to the caller.
      base.Dispose(true);
      throw;
    }
  }

  protected override void Dispose(bool disposing)
  {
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
        base.Dispose(true);
      }
      return;
    }
    base.Dispose(false);
  }

  private void InitializeComponent()
	{
            var resource = new System.ComponentModel.ComponentResourceManager(typeof(ExternalReferenceFloorSettingDialog));

            this.floorDataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.floorDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // floorDataGridView
            // 
            resource.ApplyResources(this.floorDataGridView, "floorDataGridView");
            this.floorDataGridView.AllowUserToAddRows = false;
            this.floorDataGridView.AllowUserToDeleteRows = false;
            this.floorDataGridView.AllowUserToResizeColumns = false;
            this.floorDataGridView.AllowUserToResizeRows = false;
            this.floorDataGridView.MultiSelect = false;
            this.floorDataGridView.Name = "floorDataGridView";
            this.floorDataGridView.RowHeadersVisible = false;
            this.floorDataGridView.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.floorDataGridView.RowsAdded += new DataGridViewRowsAddedEventHandler(this.FloorDataGridView_RowsAdded);
            // 
            // cancelButton
            // 
            resource.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resource.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // ExternalReferenceFloorSettingDialog
            // 
            resource.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.floorDataGridView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExternalReferenceFloorSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.floorDataGridView)).EndInit();
            this.ResumeLayout(false);

	}

  public FloorExchangeSetting GetFloorExchangeSetting()
  {
    var setting = new FloorExchangeSetting();
    // Walking rows bottom-up undoes the reversed order used when filling, so floors are added in
    // ascending index order. Rows with either cell empty are skipped.
    for (int rowIndex=floorDataGridView.RowCount-1; rowIndex>=0; --rowIndex)
    {
      var externalFloor = floorDataGridView[0, rowIndex].Value as string;
      var currentFloor = floorDataGridView[1, rowIndex].Value as string;
      if (!string.IsNullOrEmpty(externalFloor) && !string.IsNullOrEmpty(currentFloor))
      {
        setting.Add(externalFloor, currentFloor);
        // The read-only flag is the only marker of the base floor row, set in
        // SetFloorExchangeSetting.
        if (floorDataGridView.Rows[rowIndex].ReadOnly)
        {
          setting.BaseFloor = externalFloor;
        }
      }
    }
    return setting;
  }

  public void SetFloorExchangeSetting(FloorExchangeSetting setting)
  {
    floorDataGridView.Rows.Clear();

    // Runs from the last floor index down to 0, so with FloorCount 3 the grid shows floors 2, 1, 0
    // from top to bottom.
    for (int rowIndex= documentInfo.FloorHeightSetting.FloorCount-1; rowIndex>=0; --rowIndex)
    {
      var floor = documentInfo.FloorHeightSetting.get_FloorName(rowIndex);
      var exchangedFloor = "";
      if (setting.Contains(floor))
      {
        exchangedFloor = setting.Exchange(floor);

        // A stored target no longer present in floorHeightSetting is blanked, which OnFormClosing
        // then makes the user fill.
        if (!floorHeightSetting.Contains(exchangedFloor))
        {
          exchangedFloor = "";
        }
      }

      var rowIndex2 = floorDataGridView.Rows.Add( new object[]{ floor, exchangedFloor } );
      // The base floor row is locked and its drop-down hidden, so its mapping cannot be changed in
      // the grid.
      if (floor==setting.BaseFloor)
      {
        floorDataGridView.Rows[rowIndex2].ReadOnly = true;

        var cell = floorDataGridView[1, rowIndex2] as DataGridViewCustomTextCell;
        if (cell!=null)
        {
          cell.ShowDropDownButton = false;
        }
      }
    }
  }

  private void InitializeDataGridView()
  {
        var externalDocumentFloorColumn = new DataGridViewCustomTextColumn();
    {
      externalDocumentFloorColumn.Name = "ExternalDocumentFloorColumn";
      externalDocumentFloorColumn.HeaderText = "原楼层";
      externalDocumentFloorColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      externalDocumentFloorColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      externalDocumentFloorColumn.ReadOnly = true;
    }
    floorDataGridView.Columns.Add(externalDocumentFloorColumn);

    var currentDocumentFloorColumn = new DataGridViewCustomTextColumn();
    {
      currentDocumentFloorColumn.Name = "CurrentDocumentFloorColumn";
      currentDocumentFloorColumn.HeaderText = "修改后楼层";
      currentDocumentFloorColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
      currentDocumentFloorColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      // The column is read-only, so a target can change only through the drop-down list.
      currentDocumentFloorColumn.ReadOnly = true;
      currentDocumentFloorColumn.ShowDropDownButton = true;
    }
    floorDataGridView.Columns.Add(currentDocumentFloorColumn);
  }

  protected override void OnFormClosing(FormClosingEventArgs e)
  {
    if (this.DialogResult == DialogResult.OK)
    {
      // Stops at the first row without a target, makes that cell current and keeps the dialog
      // open.
      for (int i=0; i<floorDataGridView.RowCount; ++i)
      {
        if (string.IsNullOrEmpty(floorDataGridView[1, i].Value as string))
        {
          floorDataGridView.CurrentCell = floorDataGridView[1, i];
          ValleLia.Application.MessageBox.ShowWarning("未选择修改后的楼层", this.Text);
          e.Cancel = true;
          break;
        }
      }
    }
  }

  private void DropDownFloor(object sender, DataGridViewCellEventArgs e)
  {
    var cell = sender as DataGridViewCustomTextCell;
    if (cell!=null)
    {
      // The cell rectangle is in grid coordinates; offsetting it by the grid's screen position
      // lets the list open over the cell.
      var rect = floorDataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);
      var point = floorDataGridView.Location;
      var point2 = this.PointToScreen(point);
      rect.Offset(point2);

      var listbox = new DropDownFormListBox();
      listbox.SetDropDownItems(floorHeightSetting.GetNamesArray());

      listbox.CalcBounds(rect);
      listbox.Selected += FloorSelected;
      listbox.Show();
    }
  }

  private void FloorSelected(object sender, SelectedIndexEventArgs e)
  {
    if (e.Index>=0)
    {
      var names = floorHeightSetting.GetNamesArray();
      // Names are fetched again, so the index is checked against this array's length before use.
      if (e.Index<names.Length)
      {
        // The value goes to the grid's current cell, not to the cell that opened the list.
        var cell = floorDataGridView.CurrentCell;
        if (cell!=null)
        {
          cell.Value = names[e.Index];
        }
      }
    }
  }

  private void FloorDataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
  {
    // The range is inclusive: RowIndex 2 and RowCount 3 hook rows 2, 3 and 4.
    for (int rowIndex=e.RowIndex, to = e.RowIndex + e.RowCount - 1; rowIndex<=to; ++rowIndex)
    {
      var cell = floorDataGridView.Rows[rowIndex].Cells[1] as DataGridViewCustomTextCell;
      if (cell!=null)
      {
        cell.DropDownButtonClicked += DropDownFloor;
      }
    }
  }
}

} // Namespace
