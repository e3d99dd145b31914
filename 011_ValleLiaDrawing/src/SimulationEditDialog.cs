/*
 * Shows the named sets of a static pressure or lifting height calculation as rows of a one-column
 * grid, lets the user add, rename, delete and reorder them, and afterwards rebuilds a calculation
 * from the grid. Each constructor stores the source set object in its row's Tag, and rows added
 * later have no Tag. The caller shows the dialog and then calls the GetNew method that matches the
 * constructor it used; that method walks the rows in their current order. The selected row is read
 * and set through SelectedIndex, and noEvent keeps selection events from updating the buttons
 * while rows are being deleted.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Drawing {
  public class SimulationEditDialog : Form {
    private System.Windows.Forms.Button delButton;
    private System.Windows.Forms.Button editButton;
    private System.Windows.Forms.Button addButton;
    private ValleLia.Forms.Controls.DataGridView nameGridView;
    private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
    private ValleLia.Forms.Controls.FlatButton downButton;
    private ValleLia.Forms.Controls.FlatButton upButton;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Set true only while DelButton_Click removes rows, so SelectionChanged skips EnabledControl
    /// until the final selection is set.
    /// </summary>
    private bool noEvent;
    /// <summary>
    /// Records which set type the row Tags hold.
    /// </summary>
    private bool staticPressureMode;

    public SimulationEditDialog(StaticPressureCalculation calc)
    {
      this.InitializeComponent();
      DpiHelper.SetupDefaultFont(this);

      this.staticPressureMode = true;
      this.noEvent = false;
      // One row per set, in set order; the Tag keeps the set object so
      // GetNewStaticPressureCalculation can reuse it instead of building a set from the name.
      for (int i = 0; i < calc.SetCount; i++) {
        int rowIndex = this.nameGridView.Rows.Add(new object[] { calc.get_Set(i).Name });
        if (rowIndex >= 0) {
          this.nameGridView.Rows[rowIndex].Tag = calc.get_Set(i);
        }
      }
      // The setter clamps the stored index, e.g. a CurrentIndex of 5 with 3 sets selects row 2;
      // since noEvent is already false, the resulting SelectionChanged also sets the edit and
      // delete buttons.
      this.SelectedIndex = calc.CurrentIndex;
    }

    /// <summary>
    /// Fills the grid the same way as the static pressure constructor, but the Tags hold lifting
    /// height sets, which GetNewLiftingHeightCalculation reads back.
    /// </summary>
    public SimulationEditDialog(LiftingHeightCalculation calc)
    {
      this.InitializeComponent();
      DpiHelper.SetupDefaultFont(this);

      this.staticPressureMode = false;
      this.noEvent = false;
      for (int i = 0; i < calc.SetCount; i++) {
        int rowIndex = this.nameGridView.Rows.Add(new object[] { calc.get_Set(i).Name });
        if (rowIndex >= 0) {
          this.nameGridView.Rows[rowIndex].Tag = calc.get_Set(i);
        }
      }
      this.SelectedIndex = calc.CurrentIndex;
    }

    #region 削除

    /// <summary>
    /// リソースの後始末をする。
    /// </summary>
    protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
    {
      // Base disposal runs in finally, so it still happens if disposing the component container
      // throws.
      try {
        if (disposing) {
          if (this.components != null) {
            this.components.Dispose();
          }
        }
      } finally {
        base.Dispose(disposing);
      }
    }

    #endregion

    #region Windows フォーム デザイナで生成されたコード

    /// <summary>
    /// デザイナ サポートに必要なメソッドです。
    /// このメソッドの内容を 
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      System.Windows.Forms.DataGridViewColumn[] columnBuffer;
      ComponentResourceManager resources = new ComponentResourceManager(typeof(SimulationEditDialog));
      this.delButton = new System.Windows.Forms.Button();
      this.editButton = new System.Windows.Forms.Button();
      this.addButton = new System.Windows.Forms.Button();
      this.nameGridView = new ValleLia.Forms.Controls.DataGridView();
      this.nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.downButton = new ValleLia.Forms.Controls.FlatButton();
      this.upButton = new ValleLia.Forms.Controls.FlatButton();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.nameGridView)).BeginInit();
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
      // nameGridView
      // 
      resources.ApplyResources(this.nameGridView, "nameGridView");
      this.nameGridView.AllowDrop = true;
      this.nameGridView.AllowUserToAddRows = false;
      this.nameGridView.AllowUserToDeleteRows = false;
      this.nameGridView.AllowUserToResizeRows = false;
      this.nameGridView.BackgroundColor = System.Drawing.SystemColors.Window;
      this.nameGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
      this.nameGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.nameGridView.ColumnHeadersVisible = false;
      columnBuffer = new System.Windows.Forms.DataGridViewColumn[] {
        this.nameColumn};
      this.nameGridView.Columns.AddRange(columnBuffer);
      this.nameGridView.EnabledRowsMoveInsertByDragDrop = true;
      this.nameGridView.MultiSelect = false;
      this.nameGridView.Name = "nameGridView";
      this.nameGridView.ReadOnly = true;
      this.nameGridView.RowHeadersVisible = false;
      this.nameGridView.RowsDownButton = this.downButton;
      this.nameGridView.RowsUpButton = this.upButton;
      this.nameGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.nameGridView.SelectionChanged += new System.EventHandler(this.nameGridView_SelectionChanged);
      // 
      // nameColumn
      // 
      this.nameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.nameColumn, "nameColumn");
      this.nameColumn.Name = "nameColumn";
      this.nameColumn.ReadOnly = true;
      this.nameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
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
      // buttonOK
      // 
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      // 
      // SimulationEditDialog
      // 
      this.AcceptButton = this.buttonOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.nameGridView);
      this.Controls.Add(this.addButton);
      this.Controls.Add(this.upButton);
      this.Controls.Add(this.editButton);
      this.Controls.Add(this.downButton);
      this.Controls.Add(this.delButton);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SimulationEditDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      ((System.ComponentModel.ISupportInitialize)(this.nameGridView)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion

    #region プロパティ

    /// <summary>
    /// Index of the first selected row, or -1 when none is selected; MultiSelect is off, so at most
    /// one row is selected.
    /// </summary>
    private int SelectedIndex
    {
      get {
        if (this.nameGridView.SelectedRows != null && this.nameGridView.SelectedRows.Count>0) {
          int ret = this.nameGridView.SelectedRows[0].Index;
          return ret;
        }
        return -1;
      }
      set {
        // Clearing first leaves only the target row selected. Out-of-range values are clamped: a
        // negative value picks the first row, a value that is too large picks the last row, and an
        // empty grid stays unselected; CurrentCell is moved only for an in-range value.
        this.nameGridView.ClearSelection();
        if (value >= 0 && value < this.nameGridView.Rows.Count) {
          this.nameGridView.CurrentCell = this.nameGridView[0, value];
          this.nameGridView.Rows[value].Selected = true;
        }
        else {
          if (this.nameGridView.Rows.Count > 0) {
            if (value < 0) {
              this.nameGridView.Rows[0].Selected = true;
            }
            else {
              int row = this.nameGridView.Rows.Count - 1;
              this.nameGridView.Rows[row].Selected = true;
            }
          }
        }
      }
    }
    #endregion

    #region パブリック メソッド

    /// <summary>
    /// Builds a new calculation from the rows top to bottom, so moves made with the up and down
    /// buttons or by drag and drop change the set order. A row whose Tag is a lifting height set
    /// gets the grid name written into that same set object, which is then added; any other row is
    /// added by its name through the string overload of Add. CurrentIndex becomes the selected row,
    /// or -1 when nothing is selected.
    /// </summary>
    public LiftingHeightCalculation GetNewLiftingHeightCalculation()
    {
      LiftingHeightCalculation ret = new LiftingHeightCalculation();

      for (int i = 0; i < this.nameGridView.Rows.Count; i++) {
        LiftingHeightSet set = this.nameGridView.Rows[i].Tag as LiftingHeightSet;
        if (set == null) {
          ret.Add(this.nameGridView.Rows[i].Cells[0].Value.ToString());
        }
        else {
          set.Name = this.nameGridView.Rows[i].Cells[0].Value.ToString();
          ret.Add(set);
        }
      }
      ret.CurrentIndex = this.SelectedIndex;

      return ret;
    }

    /// <summary>
    /// Mirrors GetNewLiftingHeightCalculation for static pressure sets; only rows whose Tag is a
    /// StaticPressureSet keep their set object.
    /// </summary>
    public StaticPressureCalculation GetNewStaticPressureCalculation()
    {
      StaticPressureCalculation ret = new StaticPressureCalculation();

      for (int i = 0; i < this.nameGridView.Rows.Count; i++) {
        StaticPressureSet set = this.nameGridView.Rows[i].Tag as StaticPressureSet;
        if (set == null) {
          ret.Add(this.nameGridView.Rows[i].Cells[0].Value.ToString());
        }
        else {
          set.Name = this.nameGridView.Rows[i].Cells[0].Value.ToString();
          ret.Add(set);
        }
      }
      ret.CurrentIndex = this.SelectedIndex;

      return ret;
    }
    #endregion

    #region プライベート メソッド

    private void EnabledControl()
    {
      // Edit and delete need a selected row; the add button is not touched here.
      bool bo = (this.SelectedIndex >= 0);
      this.editButton.Enabled = bo;
      this.delButton.Enabled = bo;
    }

    #endregion

    #region イベントハンドラ

    private void AddButton_Click(object sender, EventArgs e)
    {
      int i;
      string name = null;
      // Read before the name dialog opens, so the insert position is based on the row selected at
      // the time of the click.
      int index = this.SelectedIndex;

      { //追加
        // The names of all rows are passed to the name dialog, which starts from an empty name.
        System.Collections.Specialized.StringCollection names = new System.Collections.Specialized.StringCollection();
        for (i = 0; i < this.nameGridView.Rows.Count; i++) {
          names.Add(this.nameGridView.Rows[i].Cells[0].Value.ToString());
        }

        string tempName = "";
        name = tempName;
        if (ValleLia.Forms.NameInputDialog.Show("Addition", "System name", tempName, names, ref name) == DialogResult.OK) {
          // Inserts below the selected row unless nothing or the last row is selected. For
          // example, with 4 rows and row 1 selected, the new row goes to index 2; with row 3 or
          // nothing selected, it is appended at index 4. The new row has no Tag, so the GetNew
          // methods add it by name.
          if (index >= 0 && index < this.nameGridView.Rows.Count - 1) {
            object[] addValue2 = new object[] { name };
            int row2 = index + 1;
            this.nameGridView.Rows.Insert(row2, addValue2);
            this.SelectedIndex = row2;
          }
          else {
            object[] addValue1 = new object[] { name };
            this.nameGridView.Rows.Add(addValue1);
            this.SelectedIndex = (this.nameGridView.Rows.Count - 1);
          }
        }
      }
    }

    //編集
    private void EditButton_Click(object sender, EventArgs e)
    {
      int i;
      int index = this.SelectedIndex;
      string name = null;
      if (index >= 0) {
        System.Collections.Specialized.StringCollection names = new System.Collections.Specialized.StringCollection();
        for (i = 0; i < this.nameGridView.Rows.Count; i++) {
          // The edited row's own name is left out of the list given to the name dialog, which
          // receives that current name as its third argument.
          if (i != index) {
            names.Add(this.nameGridView.Rows[i].Cells[0].Value.ToString());
          }
        }

        name = "";
        if (ValleLia.Forms.NameInputDialog.Show("Editing", "System name", this.nameGridView.Rows[index].Cells[0].Value.ToString(), names, ref name) == DialogResult.OK) {
          // The grid text is updated for every row, since its name becomes the set name when
          // the caller builds the new calculation.
          this.nameGridView.Rows[index].Cells[0].Value = name;
        }
      }
    }

    //削除
    private void DelButton_Click(object sender, EventArgs e)
    {
      if (this.SelectedIndex != -1) {
        // Stops button updates while rows are removed and the selection shifts.
        this.noEvent = true;

        int i;
        int Index = -1;
        if (Application.MessageBox.ShowInformationYesNo(
              "Delete chosen system. Is it ok?", "Deletion") == DialogResult.Yes) {
          // Walks the selection backwards because each Remove shrinks SelectedRows; Index ends as
          // the position of the row removed last.
          for (i = this.nameGridView.SelectedRows.Count - 1; i >= 0; i--) {
            Index = this.nameGridView.SelectedRows[i].Index;
            this.nameGridView.Rows.Remove(this.nameGridView.SelectedRows[i]);
          }
        }

        this.noEvent = false;
        // Selects the row now at the deleted position, clamped to the last row: deleting row 2 of
        // 3 leaves 2 rows and selects row 1. If the user answers No, Index stays -1 and the first
        // row is selected.
        this.SelectedIndex = Index;

        // Refreshes the buttons even if the setter raised no SelectionChanged, as when the grid is
        // now empty.
        this.EnabledControl();
      }
    }

    private void nameGridView_SelectionChanged(object sender, EventArgs e)
    {
      // Skipped while a deletion is in progress; DelButton_Click updates the buttons itself
      // afterwards.
      if (!noEvent) {
        this.EnabledControl();
      }
    }
    #endregion
  }
}
