using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Drawing;
using ValleLia.Tools;

using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace ValleLia.Commands.DWGdirect
{
  /// <summary>
  /// The settings of a DWG/DXF import: which view to read (the surface view, the plane view, all
  /// views or a named view), colours by layer, solid paint, line type scale, measures apart,
  /// polylines and their simplification, composition, the default pen width, the font scales and
  /// the drawing layer each file layer goes to (ImportLayers: file layer name to drawing layer
  /// name). In IFC mode (WithIfcMode) it sets the DWG overlay of an IFC import.
  /// </summary>
  public class ImportSettingsDialog : Form
  {
    /// <summary>The view name that stands for no particular viewport.</summary>
    public const string CommonTopPlaneViewName = "#####_CommonTopPlane_$$$$$";

    private const string FontScaleKey = "Cmd.DWGdirect.ImportSettingsDialog.FontScale.";

    private Label labelFile;
    private RadioButton radioSurfaceView;
    private RadioButton radioPlaneView;
    private RadioButton radioAllView;
    private ComboBox comboViewName;
    private CheckBox checkColorByLayer;
    private CheckBox checkPaintSolid;
    private CheckBox checkLTScale;
    private CheckBox checkSepMeasure;
    private CheckBox checkMeasure;
    private CheckBox checkUsePolyline;
    private CheckBox checkSimplifyPolyline;
    private CheckBox checkComposition;
    private NumericUpDown numericDefaultWidth;
    private DataGridView gridLayers;
    private Button buttonOK;
    private Button buttonCancel;

    private Dictionary<string, string> importLayers = new Dictionary<string, string>();

    public bool WithIfcMode;
    public string FileLastName = "DWG";
    public string FileVersion = "";
    public string FileName = "";
    public string FileSize = "";
    public Layers Layers;
    public Colors Colors;
    public LayerComparer Comparer;
    public FontScaleSettings FontScaleSettings = new FontScaleSettings();
    /// <summary>Pen width numbers for the file's line weights, thinnest first; null keeps the default width.</summary>
    public short[] WidthNos;

    public ImportSettingsDialog()
    {
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.ClientSize = new Size(460, 470);

      this.labelFile = new Label { Location = new Point(12, 10), AutoSize = true };
      this.radioSurfaceView = new RadioButton { Text = "標準ビュー", Location = new Point(12, 36), AutoSize = true, Checked = true };
      this.radioPlaneView = new RadioButton { Text = "平面ビュー", Location = new Point(120, 36), AutoSize = true };
      this.radioAllView = new RadioButton { Text = "全てのビュー", Location = new Point(228, 36), AutoSize = true };
      this.comboViewName = new ComboBox { Location = new Point(12, 62), Width = 300, DropDownStyle = ComboBoxStyle.DropDownList };
      this.radioSurfaceView.CheckedChanged += (s, e) => this.SetViewNameBox(this.radioSurfaceView.Checked);

      this.checkColorByLayer = new CheckBox { Text = "レイヤの色を使う", Location = new Point(12, 94), AutoSize = true };
      this.checkPaintSolid = new CheckBox { Text = "塗りつぶす", Location = new Point(228, 94), AutoSize = true };
      this.checkLTScale = new CheckBox { Text = "線種スケールを読む", Location = new Point(12, 118), AutoSize = true };
      this.checkSepMeasure = new CheckBox { Text = "寸法を分解する", Location = new Point(228, 118), AutoSize = true };
      this.checkMeasure = new CheckBox { Text = "寸法を読む", Location = new Point(12, 142), AutoSize = true };
      this.checkUsePolyline = new CheckBox { Text = "ポリラインを使う", Location = new Point(228, 142), AutoSize = true };
      this.checkSimplifyPolyline = new CheckBox { Text = "ポリラインを簡略化する", Location = new Point(12, 166), AutoSize = true };
      this.checkComposition = new CheckBox { Text = "合成する", Location = new Point(228, 166), AutoSize = true };

      Label labelWidth = new Label { Text = "既定の線幅", Location = new Point(12, 196), AutoSize = true };
      this.numericDefaultWidth = new NumericUpDown { Location = new Point(120, 192), Width = 60, Minimum = 0, Maximum = 255 };

      this.gridLayers = new DataGridView
      {
        Location = new Point(12, 224),
        Size = new Size(436, 200),
        AllowUserToAddRows = false,
        AllowUserToDeleteRows = false,
        RowHeadersVisible = false,
        AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
      };
      this.gridLayers.Columns.Add("FileLayer", "ファイルのレイヤ");
      this.gridLayers.Columns.Add("Layer", "取込先レイヤ");
      this.gridLayers.Columns[0].ReadOnly = true;

      this.buttonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(280, 436) };
      this.buttonCancel = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, Location = new Point(368, 436) };
      this.buttonOK.Click += (s, e) => this.ReadLayerGrid();
      this.AcceptButton = this.buttonOK;
      this.CancelButton = this.buttonCancel;

      this.Controls.AddRange(new Control[] { this.labelFile, this.radioSurfaceView, this.radioPlaneView, this.radioAllView,
        this.comboViewName, this.checkColorByLayer, this.checkPaintSolid, this.checkLTScale, this.checkSepMeasure,
        this.checkMeasure, this.checkUsePolyline, this.checkSimplifyPolyline, this.checkComposition, labelWidth,
        this.numericDefaultWidth, this.gridLayers, this.buttonOK, this.buttonCancel });
    }

    protected override void OnShown(EventArgs e)
    {
      this.Text = this.FileLastName + (this.WithIfcMode ? " (IFC)" : "");
      this.labelFile.Text = this.FileName + "  " + this.FileVersion + "  " + this.FileSize;
      base.OnShown(e);
    }

    public bool SurfaceView { get { return this.radioSurfaceView.Checked; } set { this.radioSurfaceView.Checked = value; } }
    public bool PlaneView { get { return this.radioPlaneView.Checked; } set { this.radioPlaneView.Checked = value; } }
    public bool AllView { get { return this.radioAllView.Checked; } set { this.radioAllView.Checked = value; } }
    public bool ColorByLayer { get { return this.checkColorByLayer.Checked; } set { this.checkColorByLayer.Checked = value; } }
    public bool IsPaintSolid { get { return this.checkPaintSolid.Checked; } set { this.checkPaintSolid.Checked = value; } }
    public bool LTScale { get { return this.checkLTScale.Checked; } set { this.checkLTScale.Checked = value; } }
    public bool SepMeasure { get { return this.checkSepMeasure.Checked; } set { this.checkSepMeasure.Checked = value; } }
    public bool Measure { get { return this.checkMeasure.Checked; } set { this.checkMeasure.Checked = value; } }
    public bool UsePolyline { get { return this.checkUsePolyline.Checked; } set { this.checkUsePolyline.Checked = value; } }
    public bool SimplifyPolyline { get { return this.checkSimplifyPolyline.Checked; } set { this.checkSimplifyPolyline.Checked = value; } }
    public bool Composition { get { return this.checkComposition.Checked; } set { this.checkComposition.Checked = value; } }
    public short DefaultWidth { get { return (short)this.numericDefaultWidth.Value; } set { this.numericDefaultWidth.Value = value; } }

    /// <summary>The named view picked in the box; null when no name is listed or picked.</summary>
    public string ViewName
    {
      get { return this.comboViewName.SelectedItem as string; }
      set { this.comboViewName.SelectedItem = value; }
    }

    /// <summary>File layer name to drawing layer name; setting it refills the layer list.</summary>
    public Dictionary<string, string> ImportLayers
    {
      get { return this.importLayers; }
      set
      {
        this.importLayers = value ?? new Dictionary<string, string>();
        this.gridLayers.Rows.Clear();
        foreach (KeyValuePair<string, string> pair in this.importLayers)
        {
          this.gridLayers.Rows.Add(pair.Key, pair.Value);
        }
      }
    }

    private void ReadLayerGrid()
    {
      foreach (DataGridViewRow row in this.gridLayers.Rows)
      {
        string key = row.Cells[0].Value as string;
        if (key != null)
        {
          this.importLayers[key] = (row.Cells[1].Value as string) ?? "";
        }
      }
    }

    /// <summary>Lists the drawing's view names and picks defaultName (or the first).</summary>
    public void SetViewNames(List<string> names, string defaultName)
    {
      this.comboViewName.Items.Clear();
      if (names != null)
      {
        foreach (string name in names)
        {
          this.comboViewName.Items.Add(name);
        }
      }
      if (defaultName != null && this.comboViewName.Items.Contains(defaultName))
      {
        this.comboViewName.SelectedItem = defaultName;
      }
      else if (this.comboViewName.Items.Count > 0)
      {
        this.comboViewName.SelectedIndex = 0;
      }
    }

    /// <summary>The view box is for the surface view only.</summary>
    public void SetViewNameBox(bool enabled)
    {
      this.comboViewName.Enabled = enabled;
    }

    /// <summary>
    /// The viewport to import into: the picked name for the surface view, otherwise the name that
    /// stands for no particular viewport.
    /// </summary>
    public string GetViewportName()
    {
      if (this.SurfaceView && !string.IsNullOrEmpty(this.ViewName))
      {
        return this.ViewName;
      }
      return CommonTopPlaneViewName;
    }

    /// <summary>
    /// For the DWG overlay of an IFC import: the view choice and the measure setting have no use
    /// there, and the default width only while isDefaultPenWidth.
    /// </summary>
    public void HideControlsWithIFCExport(bool isDefaultPenWidth)
    {
      this.radioAllView.Visible = false;
      this.checkMeasure.Visible = false;
      this.numericDefaultWidth.Enabled = isDefaultPenWidth;
    }

    public void LoadFontScaleSettings()
    {
      this.FontScaleSettings = new FontScaleSettings();
      if (ValleLia.Application.Settings != null)
      {
        this.FontScaleSettings.Load(ValleLia.Application.Settings, FontScaleKey);
      }
    }

    public void SaveFontScaleSettings()
    {
      if (ValleLia.Application.Settings != null)
      {
        this.FontScaleSettings.Save(ValleLia.Application.Settings, FontScaleKey);
      }
    }
  }
}
