using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using ValleLia.Drawing;
using ValleLia.Tools;

using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace ValleLia.Commands.DWGdirect
{
  /// <summary>
  /// The settings of a 3D export: faces as one poly mesh an entity or as separate faces, colours
  /// from the layers' CG colours or pen colours, the mesh divide level, the file name from the
  /// file name format, and the name each layer is written under (an empty name leaves the layer
  /// out).
  /// </summary>
  public class Export3DSettingsDialog : Form
  {
    private CheckBox checkBoxToPolyMesh;
    private CheckBox checkBoxToCGColor;
    private NumericUpDown numericDivideLevel;
    private CheckBox checkBoxUseFilenameFormat;
    private LayerDataGrid layerDataGrid;
    private Button buttonOK;
    private Button buttonCancel;

    public const int MinDivideLevel = 1;
    public const int MaxDivideLevel = 10;

    public Export3DSettingsDialog()
    {
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.ClientSize = new Size(420, 400);

      this.checkBoxToPolyMesh = new CheckBox();
      this.checkBoxToPolyMesh.Text = "ポリメッシュで書き出す";
      this.checkBoxToPolyMesh.Location = new Point(12, 12);
      this.checkBoxToPolyMesh.AutoSize = true;

      this.checkBoxToCGColor = new CheckBox();
      this.checkBoxToCGColor.Text = "CG色で書き出す";
      this.checkBoxToCGColor.Location = new Point(12, 38);
      this.checkBoxToCGColor.AutoSize = true;

      Label labelDivideLevel = new Label();
      labelDivideLevel.Text = "分割レベル";
      labelDivideLevel.Location = new Point(12, 68);
      labelDivideLevel.AutoSize = true;

      this.numericDivideLevel = new NumericUpDown();
      this.numericDivideLevel.Minimum = MinDivideLevel;
      this.numericDivideLevel.Maximum = MaxDivideLevel;
      this.numericDivideLevel.Location = new Point(120, 64);
      this.numericDivideLevel.Width = 60;

      this.checkBoxUseFilenameFormat = new CheckBox();
      this.checkBoxUseFilenameFormat.Text = "ファイル名の書式を使う";
      this.checkBoxUseFilenameFormat.Location = new Point(12, 96);
      this.checkBoxUseFilenameFormat.AutoSize = true;

      this.layerDataGrid = new LayerDataGrid();
      this.layerDataGrid.Location = new Point(12, 124);
      this.layerDataGrid.Size = new Size(396, 230);
      this.layerDataGrid.AddColumn(ValleLia.LanguageText.Commands.DWGdirect.LayerDataGrid.Text02, new LayerDataGridViewTextValueCell(), 190);
      this.layerDataGrid.AddColumn(ValleLia.LanguageText.Commands.DWGdirect.LayerDataGrid.Text01, new LayerDataGridViewTextValueCell(), 190);

      this.buttonOK = new Button();
      this.buttonOK.Text = "OK";
      this.buttonOK.DialogResult = DialogResult.OK;
      this.buttonOK.Location = new Point(252, 364);

      this.buttonCancel = new Button();
      this.buttonCancel.Text = "キャンセル";
      this.buttonCancel.DialogResult = DialogResult.Cancel;
      this.buttonCancel.Location = new Point(333, 364);

      this.AcceptButton = this.buttonOK;
      this.CancelButton = this.buttonCancel;

      this.Controls.AddRange(new Control[] {
        this.checkBoxToPolyMesh, this.checkBoxToCGColor, labelDivideLevel, this.numericDivideLevel,
        this.checkBoxUseFilenameFormat, this.layerDataGrid, this.buttonOK, this.buttonCancel });
    }

    public bool ToPolyMesh
    {
      get { return this.checkBoxToPolyMesh.Checked; }
      set { this.checkBoxToPolyMesh.Checked = value; }
    }

    public bool ToCGColor
    {
      get { return this.checkBoxToCGColor.Checked; }
      set { this.checkBoxToCGColor.Checked = value; }
    }

    /// <summary>
    /// A stored value out of range is brought into MinDivideLevel..MaxDivideLevel.
    /// </summary>
    public int DivideLevel
    {
      get { return (int)this.numericDivideLevel.Value; }
      set { this.numericDivideLevel.Value = System.Math.Max(MinDivideLevel, System.Math.Min(MaxDivideLevel, value)); }
    }

    public bool UseFilenameFormat
    {
      get { return this.checkBoxUseFilenameFormat.Checked; }
      set { this.checkBoxUseFilenameFormat.Checked = value; }
    }

    public LayerDataGrid LayerDataGrid { get { return this.layerDataGrid; } }

    /// <summary>
    /// One row a layer, in the comparer's order: the layer's name (read only) and the name it is
    /// written under, the layer's own name to start with.
    /// </summary>
    public void SetLayers(Layers layers, LayerComparer comparer)
    {
      List<Layer> list = new List<Layer>(layers.LayerCollection);
      if (comparer != null)
      {
        list.Sort(comparer);
      }

      this.layerDataGrid.Rows.Clear();
      foreach (Layer layer in list)
      {
        int index = this.layerDataGrid.Rows.Add();
        DataGridViewRow row = this.layerDataGrid.Rows[index];

        LayerDataGridViewTextValueCell nameCell = (LayerDataGridViewTextValueCell)row.Cells[0];
        nameCell.ID = layer.ID.ToString();
        nameCell.Value = layer.Name;
        nameCell.ReadOnly = true;

        LayerDataGridViewTextValueCell exportCell = (LayerDataGridViewTextValueCell)row.Cells[1];
        exportCell.ID = layer.ID.ToString();
        exportCell.Value = layer.Name;
      }
    }

    /// <summary>
    /// The name each layer is written under, by layer ID; layers with an empty name are left out.
    /// </summary>
    public Dictionary<uint, string> GetExportLayerNames()
    {
      Dictionary<uint, string> names = new Dictionary<uint, string>();
      foreach (DataGridViewRow row in this.layerDataGrid.Rows)
      {
        LayerDataGridViewValueCell cell = (LayerDataGridViewValueCell)row.Cells[1];
        string name = cell.Value;
        if (string.IsNullOrEmpty(name) == false)
        {
          names[uint.Parse(cell.ID)] = name;
        }
      }
      return names;
    }
  }
}
