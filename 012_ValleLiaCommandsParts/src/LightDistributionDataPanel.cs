/*
 * Hosts a WinForms panel for viewing and editing one light-distribution record, shown as a
 * two-column grid of titled rows plus an attachment-angle box and emergency-lighting controls.
 * Setting UniqueKey clears the panel, looks the record up from the standard directory and the data
 * path chosen by LpPath, and pushes each field through its property setter. Each setter writes a
 * grid cell and raises its own change event. ProtectData decides whether the value column and
 * emergency-lighting controls can be edited. The select dialog, the external batch tool and the
 * edit menu each load or unlock a record and set ProtectUpdated.
 */
using System;
using System.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System.Windows.Forms;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Parts
{
  /// <summary>
  /// Field values live in column 1 of the grid, one row per field, in a fixed order: rows 0 to 10
  /// hold H_Name through Maker, and a row 11 edit raises UtilFactorChanged. Each row only exists if
  /// the title list loaded in the constructor supplies it.
  /// </summary>
  public class LightDistributionDataPanel : UserControl
  {
    private ValleLia.Forms.Controls.DataGridView dataGridView;
    private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
    private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
    private ValleLia.Forms.Controls.FlatButton flatButtonUtil;
    private ValleLia.Forms.Controls.FlatButton flatButtonStandard;
    private ValleLia.Forms.Controls.SplitFlatButton splitFlatButtonLorvolin;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
    private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItemEdit;
    private System.ComponentModel.IContainer components;
    private ValleLia.Forms.Controls.HelpIcon helpIconAttachmentAngle;
    private ValleLia.Forms.Controls.HelpIcon helpIcon1;
    private System.Windows.Forms.Panel panelButtons;
    private System.Windows.Forms.Panel panelAttachmentAngle;
    private System.Windows.Forms.Panel panelEmergencyLighting;
    private System.Windows.Forms.Button buttonSettingOfEmergencyLighting;
    private System.Windows.Forms.CheckBox checkBoxEmergencyLighting;
    private System.Windows.Forms.Button buttonEmergencyLighting;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxAttachmentAngle;

    public event EventHandler UniqueKeyChanged;
    public event EventHandler H_NameChanged;
    public event EventHandler Name1Changed;
    public event EventHandler Flux1Changed;
    public event EventHandler N1Changed;
    public event EventHandler MaintChanged;
    public event EventHandler LampColorChanged;
    public event EventHandler WatChanged;
    public event EventHandler SunpoDChanged;
    public event EventHandler SunpoWChanged;
    public event EventHandler SunpoHChanged;
    public event EventHandler MakerChanged;
    public event EventHandler ProtectDataChanged;
    public event EventHandler UtilFactorChanged;
    public event EventHandler AttachmentAngleChanged;
    public event EventHandler EmergencyLightingChanged;
    public event EventHandler FlatButtonLorvolin_ButtonClick;
    
    /// <summary>
    /// Key of the loaded record; empty after Clear and while no record has loaded.
    /// </summary>
    private string dataKey;
    private LightDistributionDatas lightDatas;
    /// <summary>
    /// Utilization-factor table of the loaded record; null disables the utilization button through
    /// UpdateControlEnabled.
    /// </summary>
    private UtilizationFactor uFactor;
    private bool protectData;
    /// <summary>
    /// When set, ProtectData reads true and ProtectDataString reads null whatever protectData
    /// holds; the ProtectData setter and Clear reset it to false.
    /// </summary>
    private bool grayProtectData;
    /// <summary>
    /// Remembered from ReadOnly so the utilization dialog opens in reference mode.
    /// </summary>
    private bool isReadOnly;
    /// <summary>
    /// Local emergency-lighting edits; IsEqual overlays them onto the list read from the record
    /// file.
    /// </summary>
    private EmergencyLightingItemList emergencyLightingData;
    private bool isUseEmergencyLightingButton;
    /// <summary>
    /// Set when the loaded record's emergency data lacks single data; keeps the settings button
    /// disabled, or the emergency button disabled in button mode.
    /// </summary>
    private bool isEmergencyLightingButtonDisabled;
    /// <summary>
    /// When set, the settings dialog opens without the original and updated tables.
    /// </summary>
    private bool isEmptyEmergencyLightingDialog;
    private SpotPartsTreeLanguage language;
    /// <summary>
    /// Chooses between the common and the shared data path in LpPath.
    /// </summary>
    private bool sharing;

    /// <summary>
    /// The grid rows must exist before Clear runs, because SetDataGridValue ignores rows past
    /// RowCount and the cleared values would otherwise go nowhere.
    /// </summary>
    public LightDistributionDataPanel(LightDistributionDatas lightDatas,SpotPartsTreeLanguage language , bool sharing) 
    {
      InitializeComponent();
      Application.DpiHelper.SetupDefaultFont(this);

      this.language = language;
      this.sharing = sharing;
      this.lightDatas = lightDatas;

      // Each name from this value list becomes a title row with an empty value cell, so the list's
      // order sets the row index of every field property below.
      string decision = "LPDecisionTitle";
      ValueList datas = Application.ValueLists[decision];
      if (datas != null)
      {
        string[] titles = datas.GetNameArray();
        for (int i = 0; i < titles.Length; i++)
        {
          string title = titles[i];
          object[] rowData = { title, "" };
          dataGridView.Rows.Add(rowData);
        }
      }

      string angle = "Angle";
      ValueList angles = Application.ValueLists[angle];
      if (angles != null)
      {
        comboBoxAttachmentAngle.Items.AddRange(angles.GetValueArray());
        // The box starts at 0 ° only when the angle list exists; otherwise it keeps its designer
        // text.
        comboBoxAttachmentAngle.Text = "0 °";
      }

      // ルミナスプランナーアドインをインストールしていない環境では[ルミナスプランナー]ボタンを表示しない
      if (!Application.Info.LuminousPlannerAddin)
      {
        this.splitFlatButtonLorvolin.Visible = false;
        // btnLocation and flatBtnLocation are the same point, so space is minus the standard
        // button's width. The new X is the split button's X plus its width minus the standard
        // button's width, which lines the standard button's right edge up with the hidden split
        // button's right edge.
        Point position = this.flatButtonStandard.Location;
        Point btnLocation = this.flatButtonStandard.Location;
        Point splitBtnLocation = this.splitFlatButtonLorvolin.Location;
        Point flatBtnLocation = this.flatButtonStandard.Location;
        int btnWith = this.flatButtonStandard.Width;
        int space = btnLocation.X - btnWith - flatBtnLocation.X;
        int width = this.splitFlatButtonLorvolin.Width + space;
        int x = splitBtnLocation.X + width;
        Point newLocation = new Point(x, position.Y);
        this.flatButtonStandard.Location = newLocation;
      }

      // Clear fills every row with empty or zero values and sets ProtectData, which locks the
      // value column while no key is loaded.
      Clear();
      // Resetting after Clear leaves the flag false for a freshly built panel, so only later user
      // actions set it.
      ProtectUpdated = false;
    }

    /// <summary>
    /// Creates the child controls, applies localized layout from the resource file and wires every
    /// event handler below. The BeginInit and SuspendLayout calls are paired with EndInit and
    /// ResumeLayout at the end so layout runs once, after all properties are set.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LightDistributionDataPanel));
      this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
      this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.flatButtonUtil = new ValleLia.Forms.Controls.FlatButton();
      this.flatButtonStandard = new ValleLia.Forms.Controls.FlatButton();
      this.splitFlatButtonLorvolin = new ValleLia.Forms.Controls.SplitFlatButton();
      this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.ToolStripMenuItemEdit = new System.Windows.Forms.ToolStripMenuItem();
      this.comboBoxAttachmentAngle = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.helpIconAttachmentAngle = new ValleLia.Forms.Controls.HelpIcon();
      this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
      this.panelButtons = new System.Windows.Forms.Panel();
      this.panelAttachmentAngle = new System.Windows.Forms.Panel();
      this.panelEmergencyLighting = new System.Windows.Forms.Panel();
      this.buttonSettingOfEmergencyLighting = new System.Windows.Forms.Button();
      this.checkBoxEmergencyLighting = new System.Windows.Forms.CheckBox();
      this.buttonEmergencyLighting = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
      this.contextMenuStrip1.SuspendLayout();
      this.panelButtons.SuspendLayout();
      this.panelAttachmentAngle.SuspendLayout();
      this.panelEmergencyLighting.SuspendLayout();
      this.SuspendLayout();
      // 
      // dataGridView
      // 
      this.dataGridView.AllowUserToAddRows = false;
      this.dataGridView.AllowUserToDeleteRows = false;
      this.dataGridView.AllowUserToResizeRows = false;
      resources.ApplyResources(this.dataGridView, "dataGridView");
      this.dataGridView.BackgroundColor = global::System.Drawing.SystemColors.Window;
      this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView.ColumnHeadersVisible = false;
      this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
      this.dataGridView.DisplayDisabled = false;
      this.dataGridView.MultiSelect = false;
      this.dataGridView.Name = "dataGridView";
      this.dataGridView.RowHeadersVisible = false;
      this.dataGridView.RowHeightTemplate = 21;
      this.dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellEndEdit);
      // 
      // Column1
      // 
      resources.ApplyResources(this.Column1, "Column1");
      this.Column1.Name = "Column1";
      this.Column1.ReadOnly = true;
      // 
      // Column2
      // 
      this.Column2.AutoSizeMode = ((System.Windows.Forms.DataGridViewAutoSizeColumnMode)(System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill));
      resources.ApplyResources(this.Column2, "Column2");
      this.Column2.Name = "Column2";
      // 
      // flatButtonUtil
      // 
      resources.ApplyResources(this.flatButtonUtil, "flatButtonUtil");
      this.flatButtonUtil.FlatStyle = false;
      this.flatButtonUtil.Name = "flatButtonUtil";
      this.flatButtonUtil.TextHorizontalAlignment = ((ValleLia.Forms.Controls.FlatButton.TextAlignment)(ValleLia.Forms.Controls.FlatButton.TextAlignment.Center));
      this.flatButtonUtil.ButtonClick += new System.EventHandler(this.flatButtonUtil_ButtonClick);
      // 
      // flatButtonStandard
      // 
      resources.ApplyResources(this.flatButtonStandard, "flatButtonStandard");
      this.flatButtonStandard.FlatStyle = false;
      this.flatButtonStandard.Name = "flatButtonStandard";
      this.flatButtonStandard.TextHorizontalAlignment = ((ValleLia.Forms.Controls.FlatButton.TextAlignment)(ValleLia.Forms.Controls.FlatButton.TextAlignment.Center));
      this.flatButtonStandard.ButtonClick += new System.EventHandler(this.flatButtonStandard_ButtonClick);
      // 
      // splitFlatButtonLorvolin
      // 
      resources.ApplyResources(this.splitFlatButtonLorvolin, "splitFlatButtonLorvolin");
      this.splitFlatButtonLorvolin.FlatStyle = false;
      this.splitFlatButtonLorvolin.HelpTopic = null;
      this.splitFlatButtonLorvolin.Name = "splitFlatButtonLorvolin";
      this.splitFlatButtonLorvolin.TextHorizontalAlignment = ((ValleLia.Forms.Controls.SplitFlatButton.TextAlignment)(ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center));
      this.splitFlatButtonLorvolin.DropDownButtonClick += new System.EventHandler(this.splitFlatButtonLorvolin_DropDownButtonClick);
      this.splitFlatButtonLorvolin.ButtonClick += new System.EventHandler(this.splitFlatButtonLorvolin_ButtonClick);
      // 
      // contextMenuStrip1
      // 
      this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemEdit});
      this.contextMenuStrip1.Name = "contextMenuStrip1";
      resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
      this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
      // 
      // ToolStripMenuItemEdit
      // 
      this.ToolStripMenuItemEdit.Name = "ToolStripMenuItemEdit";
      resources.ApplyResources(this.ToolStripMenuItemEdit, "ToolStripMenuItemEdit");
      this.ToolStripMenuItemEdit.Click += new System.EventHandler(this.ToolStripMenuItemEdit_Click);
      // 
      // comboBoxAttachmentAngle
      // 
      resources.ApplyResources(this.comboBoxAttachmentAngle, "comboBoxAttachmentAngle");
      this.comboBoxAttachmentAngle.MaxLength = 23;
      this.comboBoxAttachmentAngle.Name = "comboBoxAttachmentAngle";
      this.comboBoxAttachmentAngle.Style = ValleLia.Forms.Controls.ValueBoxStyle.EditableForDirectionAngle;
      this.comboBoxAttachmentAngle.ValueType = ValleLia.Forms.Controls.ValueType.Real;
      this.comboBoxAttachmentAngle.TextChanged += new System.EventHandler(this.ComboBoxAttachmentAngle_TextChanged);
      this.comboBoxAttachmentAngle.Leave += new System.EventHandler(this.ComboBoxAttachmentAngle_Leave);
      // 
      // helpIconAttachmentAngle
      // 
      resources.ApplyResources(this.helpIconAttachmentAngle, "helpIconAttachmentAngle");
      this.helpIconAttachmentAngle.Name = "helpIconAttachmentAngle";
      this.helpIconAttachmentAngle.PageName = "LuminaireAttachmentAngle";
      // 
      // helpIcon1
      // 
      resources.ApplyResources(this.helpIcon1, "helpIcon1");
      this.helpIcon1.Name = "helpIcon1";
      this.helpIcon1.PageName = "LuminaireSelect";
      // 
      // panelButtons
      // 
      resources.ApplyResources(this.panelButtons, "panelButtons");
      this.panelButtons.Controls.Add(this.splitFlatButtonLorvolin);
      this.panelButtons.Controls.Add(this.helpIcon1);
      this.panelButtons.Controls.Add(this.flatButtonStandard);
      this.panelButtons.Name = "panelButtons";
      // 
      // panelAttachmentAngle
      // 
      resources.ApplyResources(this.panelAttachmentAngle, "panelAttachmentAngle");
      this.panelAttachmentAngle.Controls.Add(this.comboBoxAttachmentAngle);
      this.panelAttachmentAngle.Controls.Add(this.helpIconAttachmentAngle);
      this.panelAttachmentAngle.Name = "panelAttachmentAngle";
      // 
      // panelEmergencyLighting
      // 
      resources.ApplyResources(this.panelEmergencyLighting, "panelEmergencyLighting");
      this.panelEmergencyLighting.Controls.Add(this.buttonSettingOfEmergencyLighting);
      this.panelEmergencyLighting.Controls.Add(this.checkBoxEmergencyLighting);
      this.panelEmergencyLighting.Name = "panelEmergencyLighting";
      // 
      // buttonSettingOfEmergencyLighting
      // 
      resources.ApplyResources(this.buttonSettingOfEmergencyLighting, "buttonSettingOfEmergencyLighting");
      this.buttonSettingOfEmergencyLighting.Name = "buttonSettingOfEmergencyLighting";
      this.buttonSettingOfEmergencyLighting.UseVisualStyleBackColor = true;
      this.buttonSettingOfEmergencyLighting.Click += new System.EventHandler(this.ButtonSettingOfEmergencyLighting_Click);
      // 
      // checkBoxEmergencyLighting
      // 
      resources.ApplyResources(this.checkBoxEmergencyLighting, "checkBoxEmergencyLighting");
      this.checkBoxEmergencyLighting.Name = "checkBoxEmergencyLighting";
      this.checkBoxEmergencyLighting.UseVisualStyleBackColor = true;
      this.checkBoxEmergencyLighting.CheckedChanged += new System.EventHandler(this.CheckBoxEmergencyLighting_CheckedChanged);
      //
      // buttonEmergencyLighting
      //
      resources.ApplyResources(this.buttonEmergencyLighting, "buttonEmergencyLighting");
      this.buttonEmergencyLighting.Name = "buttonEmergencyLighting";
      this.buttonEmergencyLighting.UseVisualStyleBackColor = true;
      this.buttonEmergencyLighting.Click += new System.EventHandler(this.ButtonEmergencyLighting_Click);
      //
      // LightDistributionDataPanel
      //
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.panelEmergencyLighting);
      this.Controls.Add(this.flatButtonUtil);
      this.Controls.Add(this.panelAttachmentAngle);
      this.Controls.Add(this.panelButtons);
      this.Controls.Add(this.dataGridView);
      this.Controls.Add(this.buttonEmergencyLighting);
      this.Name = "LightDistributionDataPanel";
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
      this.contextMenuStrip1.ResumeLayout(false);
      this.panelButtons.ResumeLayout(false);
      this.panelAttachmentAngle.ResumeLayout(false);
      this.panelEmergencyLighting.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Every raise_ method copies the delegate to a local before the null check, so an unsubscribe
    /// between the check and the call cannot leave a null delegate to invoke. Callers in this class
    /// pass null as the EventArgs.
    /// </summary>
    protected void raise_UniqueKeyChanged(object value0, System.EventArgs value1)
    {
      System.EventHandler eh = UniqueKeyChanged;
      if (eh != null) eh(value0, value1);
    }

    protected void raise_H_NameChanged(object value0, System.EventArgs value1)
    {
      System.EventHandler eh = H_NameChanged;
      if (eh != null) eh(value0, value1);
    }
    protected void raise_Name1Changed(object value0, System.EventArgs value1)
    {
      System.EventHandler eh = Name1Changed;
      if (eh != null) eh(value0, value1);
    }
    protected void raise_Flux1Changed(object value0, System.EventArgs value1)
    {
      System.EventHandler eh = Flux1Changed;
      if (eh != null) eh(value0, value1);
    }
    protected void raise_N1Changed(object value0, System.EventArgs value1)
    {
      System.EventHandler eh = N1Changed;
      if (eh != null) eh(value0, value1);
    }

    protected void raise_MaintChanged(object value0, System.EventArgs value1)
    {
      System.EventHandler eh = MaintChanged;
      if (eh != null) eh(value0, value1);
    }

    protected void raise_LampColorChanged(object value0, System.EventArgs value1)
    {
      System.EventHandler eh = LampColorChanged;
      if (eh != null) eh(value0, value1);
    }

    protected void raise_WatChanged(object value0, System.EventArgs value1)
    {
      System.EventHandler eh = WatChanged;
      if (eh != null) eh(value0, value1);
    }

    protected void raise_SunpoDChanged(object value0, System.EventArgs value1)
    {
      System.EventHandler eh = SunpoDChanged;
      if (eh != null) eh(value0, value1);
    }

    protected void raise_SunpoWChanged(object value0, System.EventArgs value1)
    {
      System.EventHandler eh = SunpoWChanged;
      if (eh != null) eh(value0, value1);
    }

    protected void raise_SunpoHChanged(object value0, System.EventArgs value1)
    {
      System.EventHandler eh = SunpoHChanged;
      if (eh != null) eh(value0, value1);
    }

    protected void raise_MakerChanged(object value0, System.EventArgs value1)
    {
      System.EventHandler eh = MakerChanged;
      if (eh != null) eh(value0, value1);
    }

    protected void raise_ProtectDataChanged(object value0, System.EventArgs value1)
    {
      System.EventHandler eh = ProtectDataChanged;
      if (eh != null) eh(value0, value1);
    }

    protected void raise_UtilFactorChanged(object value0, System.EventArgs value1)
    {
      System.EventHandler eh = UtilFactorChanged;
      if (eh != null) eh(value0, value1);
    }

    protected void raise_AttachmentAngleChanged(object value0, System.EventArgs value1)
    {
      System.EventHandler eh = AttachmentAngleChanged;
      if (eh != null) eh(value0, value1);
    }

    protected void raise_EmergencyLightingChanged(object value0, System.EventArgs value1)
    {
      System.EventHandler eh = EmergencyLightingChanged;
      if (eh != null) eh(value0, value1);
    }
    protected void raise_FlatButtonLorvolin_ButtonClick(object value0, System.EventArgs value1)
    {
      System.EventHandler eh = FlatButtonLorvolin_ButtonClick;
      if (eh != null) eh(value0, value1);
    }

    /// <summary>
    /// Row 0; reading a missing row returns null and writing one does nothing.
    /// </summary>
    public string H_Name
    {
      get { return GetDataGridValue(0); }
      set
      {
        SetDataGridValue(0, value);
        raise_H_NameChanged(this, null);
      }
    }

    public string Name1
    {
      get { return GetDataGridValue(1); }
      set
      {
        SetDataGridValue(1, value);
        raise_Name1Changed(this, null);
      }
    }

    public double Flux1
    {
      get
      {
        double d = StringConvert.ToDouble(GetDataGridValue(2));
        return d;
      }
      set
      {
        double d = value;
        SetDataGridValue(2, d.ToString());
        raise_Flux1Changed(this, null);
      }
    }

    /// <summary>
    /// Gives raw access to the same row as Flux1, so text that does not parse can still be stored
    /// or read; both raise Flux1Changed. The other String twins below follow the same pattern for
    /// their rows.
    /// </summary>
    public string Flux1String
    {
      get { return GetDataGridValue(2); }
      set
      {
        SetDataGridValue(2, value);
        raise_Flux1Changed(this, null);
      }
    }

    /// <summary>
    /// Row 3 as an integer through StringConvert.ToInt32.
    /// </summary>
    public int N1
    {
      get
      {
        int n = StringConvert.ToInt32(GetDataGridValue(3));
        return n;
      }
      set
      {
        int n = value;
        SetDataGridValue(3, n.ToString());
        raise_N1Changed(this, null);
      }
    }

    public string N1String
    {
      get { return GetDataGridValue(3); }
      set
      {
        SetDataGridValue(3, value);
        raise_N1Changed(this, null);
      }
    }

    public double Maint
    {
      get
      {
        double d = StringConvert.ToDouble(GetDataGridValue(4));
        return d;
      }
      set
      {
        double d = value;
        SetDataGridValue(4, d.ToString());
        raise_MaintChanged(this, null);
      }
    }

    public string MaintString
    {
      get { return GetDataGridValue(4); }
      set
      {
        SetDataGridValue(4, value);
        raise_MaintChanged(this, null);
      }
    }

    public double LampColor
    {
      get
      {
        double d = StringConvert.ToDouble(GetDataGridValue(5));
        return d;
      }
      set
      {
        double d = value;
        SetDataGridValue(5, d.ToString());
        raise_LampColorChanged(this, null);
      }
    }

    public string LampColorString
    {
      get { return GetDataGridValue(5); }
      set
      {
        SetDataGridValue(5, value);
        raise_LampColorChanged(this, null);
      }
    }

    public double Wat
    {
      get
      {
        double d = StringConvert.ToDouble(GetDataGridValue(6));
        return d;
      }
      set
      {
        double d = value;
        SetDataGridValue(6, d.ToString());
        raise_WatChanged(this, null);
      }
    }

    public string WatString
    {
      get { return GetDataGridValue(6); }
      set
      {
        SetDataGridValue(6, value);
        raise_WatChanged(this, null);
      }
    }

    public double SunpoD
    {
      get
      {
        double d = StringConvert.ToDouble(GetDataGridValue(7));
        return d;
      }
      set
      {
        double d = value;
        SetDataGridValue(7, d.ToString());
        raise_SunpoDChanged(this, null);
      }
    }

    public string SunpoDString
    {
      get { return GetDataGridValue(7); }
      set
      {
        SetDataGridValue(7, value);
        raise_SunpoDChanged(this, null);
      }
    }

    public double SunpoW
    {
      get
      {
        double d = StringConvert.ToDouble(GetDataGridValue(8));
        return d;
      }
      set
      {
        double d = value;
        SetDataGridValue(8, d.ToString());
        raise_SunpoWChanged(this, null);
      }
    }

    public string SunpoWString
    {
      get { return GetDataGridValue(8); }
      set
      {
        SetDataGridValue(8, value);
        raise_SunpoWChanged(this, null);
      }
    }

    public double SunpoH
    {
      get
      {
        double d = StringConvert.ToDouble(GetDataGridValue(9));
        return d;
      }
      set
      {
        double d = value;
        SetDataGridValue(9, d.ToString());
        raise_SunpoHChanged(this, null);
      }
    }

    public string SunpoHString
    {
      get { return GetDataGridValue(9); }
      set
      {
        SetDataGridValue(9, value);
        raise_SunpoHChanged(this, null);
      }
    }

    public string Maker
    {
      get { return GetDataGridValue(10); }
      set
      {
        SetDataGridValue(10, value);
        raise_MakerChanged(this, null);
      }
    }

    /// <summary>
    /// Assigning also refreshes the utilization button's enabled state before listeners hear of the
    /// change.
    /// </summary>
    public UtilizationFactor UtilFactor
    {
      get { return uFactor; }
      set
      {
        uFactor = value;
        UpdateControlEnabled();
        raise_UtilFactorChanged(this, null);
      }
    }

    /// <summary>
    /// An empty key is ignored and leaves the panel as it was. Otherwise the panel is cleared
    /// first, so a key with no matching record leaves it empty with dataKey still empty. Every
    /// field setter below raises its own event before UniqueKeyChanged.
    /// </summary>
    public string UniqueKey
    {
      get { return dataKey; }
      set
      {
        if (string.IsNullOrEmpty(value))
        {
          return;
        }
        Clear();

        LightDistributionData square = lightDatas.GetLightDistributionDataFromFile(Application.Directories.Parts.GetProgramLuminousPlannerStandard(language), LpPath, value, language);
        if (square == null)
        {
          return;
        }
        dataKey = value;

        H_Name = square.H_Name;
        Name1 = square.Name1;
        Flux1 = square.All_Lmp_Flux1;
        N1 = square.All_Lmp_N1;
        Maint = square.All_Maint;
        LampColor = square.Lamp_Color;
        Wat = square.All_Wat;
        SunpoD = square.SizeX;
        SunpoW = square.SizeY;
        SunpoH = square.SizeZ;

        // Standard records unlock editing. Other records get the fixed maker string and keep the
        // protection Clear set, which is what lets the edit menu item enable later.
        if (square.StandardData)
        {
          Maker = "";
          ProtectData = false;
        }
        else
        {
          Maker = "パナソニック株式会社";
        }

        UtilFactor = square.GetUtilizationFactor();
        EmergencyLightingItemList ael = new EmergencyLightingItemList();
        // isData is the lookup's result. isStandard becomes true only when data exists but
        // ExistsSingleData is false, and that case disables the settings button.
        bool isData = square.GetEmergencyLightingData(ael);
        bool isStandard = false;
        if (isData)
        {
          if (!ael.ExistsSingleData)
          {
            isStandard = true;
          }
        }
        isEmergencyLightingButtonDisabled = isStandard;
        bool isCheck = !ProtectData;
        // The first argument sets the check state, or the button's visibility in button mode. The
        // second sets whether the checkbox can be used, so unlocked records get an enabled box.
        SetCheckEmergencyLightingControls(isData, isCheck);

        raise_UniqueKeyChanged(this, null);
      }
    }

    public bool ProtectData
    {
      get
      {
        if (grayProtectData)
        {
          return true;
        }
        return protectData;
      }
      set
      {
        // Any explicit assignment drops the gray override.
        grayProtectData = false;
        protectData = value;
        // Without a loaded key the value column stays read-only even when protection is being
        // turned off.
        if (string.IsNullOrEmpty(UniqueKey))
        {
          Column2.ReadOnly = true;
        }
        else
        {
          Column2.ReadOnly = value;
        }
        bool isCheck = !value;
        // The current availability is passed back unchanged, so only the checkbox's enabled state
        // follows the new protection value.
        SetCheckEmergencyLightingControls(AvailableEmergencyLighting, isCheck);
        raise_ProtectDataChanged(this, null);
      }
    }

    public string ProtectDataString
    {
      get
      {
        if (grayProtectData)
        {
          return null;
        }
        // bool.ToString gives "True" or "False", which the setter parses back through
        // StringConvert.ToBoolean.
        bool blok = protectData;
        return blok.ToString();
      }
      set
      {
        // Null or empty input means unprotected.
        if (string.IsNullOrEmpty(value))
        {
          ProtectData = false;
          return;
        }
        ProtectData = StringConvert.ToBoolean(value);
      }
    }


    public double AttachmentAngle
    {
      get
      {
        double angle = 0.0;
        // Angle.Revise then Calc.Round normalize the typed value; an empty box reads as 0.
        string text = comboBoxAttachmentAngle.Value;
        if (!string.IsNullOrEmpty(text))
        {
          angle = Angle.Revise(StringConvert.ToDouble(text));
          angle = Calc.Round(angle);
        }

        return angle;
      }
      set
      {
        // The rounded value is written as text, which also fires the box's TextChanged handler.
        double angle = ValleLia.Math.Calc.Round(value);
        this.comboBoxAttachmentAngle.Text = angle.ToString();
        raise_AttachmentAngleChanged(this, null);
      }
    }

    public EmergencyLightingItemList EmergencyLightingData
    {
      get
      {
        // While emergency lighting is available, a list is created on first read so callers get an
        // empty list rather than null. When it is unavailable the result is null.
        if (AvailableEmergencyLighting)
        {
          if (emergencyLightingData == null)
          {
            emergencyLightingData = new EmergencyLightingItemList();
          }
          return emergencyLightingData;
        }
        return null;
      }
      set
      {
        // The record is looked up only to decide the control state. A key with no record leaves
        // the controls unchecked and disabled.
        LightDistributionData square = lightDatas.GetLightDistributionDataFromFile(Application.Directories.Parts.ProgramLuminousPlannerStandard, LpPath, UniqueKey ,language);

        if (value == null)
        {
          emergencyLightingData = null;

          bool isCheck;
          if (square != null)
          {
            isCheck = !ProtectData;
          }
          else
          {
            isCheck = false;
          }
          SetCheckEmergencyLightingControls(false, isCheck);
        }
        else
        {
          bool isStandard;
          bool isCheck;
          // Stored as a clone, so later changes to the caller's list do not reach the panel.
          emergencyLightingData = value.Clone();
          if (square != null)
          {
            isStandard = true;
            isCheck = !ProtectData;
          }
          else
          {
            isStandard = false;
            isCheck = false;
          }
          SetCheckEmergencyLightingControls(isStandard, isCheck);
        }
      }
    }

    public DataGridViewAutoSizeColumnMode AutoSizeModeAtTitleColumn
    {
      set
      {
        Column1.AutoSizeMode = value;
      }
    }

    /// <summary>
    /// Each call shifts layout by the buttons panel's height, so it assumes it toggles from the
    /// opposite state. When hiding, the angle panel moves up to the buttons panel's Y, and the
    /// control shrinks by the gap: buttons at Y 100 and angle at Y 130 shrink it by 30.
    /// </summary>
    public bool VisibleProductSelectButtons
    {
      set
      {
        this.SuspendLayout();
        if (value)
        {
          Size buttonsSize = panelButtons.Size;
          Size newSize = this.Size;
          newSize.Height += buttonsSize.Height;
          this.Size = newSize;
          Point location = panelAttachmentAngle.Location;
          location.Y += buttonsSize.Height;
          panelAttachmentAngle.Location = location;

          panelButtons.Visible = true;
        }
        else
        {
          panelButtons.Visible = false;
          Point pt = panelButtons.Location;
          Point location = panelAttachmentAngle.Location;
          int height = location.Y - pt.Y;
          location.Y = pt.Y;
          panelAttachmentAngle.Location = location;
          Size newSize = this.Size;
          newSize.Height -= height;
          this.Size = newSize;
        }
        this.ResumeLayout(false);
      }
    }

    public bool VisibleAttachmentAngleCombobox
    {
      set
      {
        panelAttachmentAngle.Visible = value;
      }
    }


    /// <summary>
    /// Also sets ProtectData, which locks the value column and emergency checkbox, and remembers
    /// the flag for the utilization dialog.
    /// </summary>
    public bool ReadOnly
    {
      set
      {
        dataGridView.ReadOnly = value;
        comboBoxAttachmentAngle.ReadOnly = value;
        ProtectData = value;
        isReadOnly = value;
      }
    }

    /// <summary>
    /// True means checkbox mode, with the checkbox and its settings button. False means the single
    /// emergency button is used instead.
    /// </summary>
    public bool EmergencyLightingPanelType
    {
      get
      {
        return !this.isUseEmergencyLightingButton;
      }
      set
      {
        bool isUseButton = !value;
        this.isUseEmergencyLightingButton = isUseButton;
      }
    }

    /// <summary>
    /// In checkbox mode this is the check state; in button mode it is the button's visibility,
    /// which SetCheckEmergencyLightingControls drives.
    /// </summary>
    public bool AvailableEmergencyLighting
    {
      get
      {
        if (EmergencyLightingPanelType)
        {
          return checkBoxEmergencyLighting.Checked;
        }
        else
        {
          return buttonEmergencyLighting.Visible;
        }
      }
    }

    public bool IndeterminateEmergencyLighting
    {
      get
      {
        return checkBoxEmergencyLighting.CheckState == CheckState.Indeterminate;
      }
      // Setting true shows a mixed state and disables both checkbox and settings button. Setting
      // false only turns off three-state mode and leaves the current state and enabled flags
      // alone.
      set
      {
        checkBoxEmergencyLighting.ThreeState = value;
        if (value)
        {
          checkBoxEmergencyLighting.CheckState = CheckState.Indeterminate;
          buttonSettingOfEmergencyLighting.Enabled = false;
          checkBoxEmergencyLighting.Enabled = false;
        }
      }
    }

    public SpotPartsTreeLanguage Language
    {
      set { language = value; }
    }

    /// <summary>
    /// データ共有の設定が有効かどうかを設定する
    /// </summary>
    public bool Sharing
    {
      set { sharing = value; }
    }

    public string LpPath
    {
      get
      {
        // The shared path replaces the common one whenever sharing is on.
        string path = Application.Directories.Parts.CommonLuminousPlanner;
        if (sharing)
        {
          path = Application.SharingSettings.FullPathLuminousPlanner;
        }

        return path;
      }
    }
    public LightDistributionDatas LightDatas
    {
      get { return lightDatas; }
    }

    /// <summary>
    /// Field setters run here, so each raises its change event. Setting ProtectData to true with
    /// dataKey already empty locks the value column, and the emergency controls end unchecked and
    /// disabled.
    /// </summary>
    public void Clear()
    {
      dataKey = "";
      uFactor = null;
      H_Name = "";
      Name1 = "";
      Flux1 = 0;
      N1 = 0;
      Maint = 0;

      LampColor = 0;
      Wat = 0;
      SunpoD = 0;
      SunpoW = 0;
      SunpoH = 0;
      Maker = "";
      ProtectData = true;
      grayProtectData = false;

      isEmergencyLightingButtonDisabled = false;

      SetCheckEmergencyLightingControls(false, false);
      emergencyLightingData = null;

      UpdateControlEnabled();
      raise_UniqueKeyChanged(this, null);
      raise_UtilFactorChanged(this, null);
    }

    /// <summary>
    /// Without emergency lighting, or without a record for the key, this matches only a null
    /// argument. Otherwise it rebuilds the effective list: the record's list with each local edit
    /// overwritten onto it, then compared with data.
    /// </summary>
    public bool IsEqual(EmergencyLightingItemList data)
    {
      if (!AvailableEmergencyLighting)
      {
        return data == null;
      }

      LightDistributionData ld = lightDatas.GetLightDistributionDataFromFile(Application.Directories.Parts.ProgramLuminousPlannerStandard, LpPath, UniqueKey);
      if (ld == null)
      {
        return data == null;
      }
      EmergencyLightingItemList ael = new EmergencyLightingItemList();
      ld.GetEmergencyLightingData(ael);

      if (emergencyLightingData != null)
      {
        foreach (EmergencyLightingItem item in emergencyLightingData)
        {
          ael.Overwrite(item);
        }
      }
      return ael.IsEqual(data);
    }

    /// <summary>
    /// Returns null for a row past the grid and an empty string for an empty cell, so callers can
    /// tell a missing row from a blank value.
    /// </summary>
    private string GetDataGridValue(int rowIndex)
    {
      if (rowIndex >= dataGridView.RowCount)
      {
        return null;
      }
      if (dataGridView.Rows[rowIndex].Cells[1].Value == null)
      {
        return "";
      }
      return dataGridView.Rows[rowIndex].Cells[1].Value.ToString();
    }

    private void SetDataGridValue(int rowIndex, string value)
    {
      if (rowIndex >= dataGridView.RowCount)
      {
        return;
      }
      dataGridView.Rows[rowIndex].Cells[1].Value = value;
    }

    private void UpdateControlEnabled()
    {
      bool isButtonEnable = uFactor != null;
      flatButtonUtil.Enabled = isButtonEnable;
    }

    /// <summary>
    /// The parameter names do not match their effect. The first argument sets Checked, or the
    /// button's Visible in button mode. The second sets the checkbox's Enabled. In checkbox mode
    /// the disabled flag only ever turns the settings button off here; the CheckedChanged handler
    /// manages it otherwise.
    /// </summary>
    private void SetCheckEmergencyLightingControls(bool isCheck, bool isStandard)
    {
      if (EmergencyLightingPanelType)
      {
        if (isEmergencyLightingButtonDisabled)
        {
          buttonSettingOfEmergencyLighting.Enabled = false;
        }
        checkBoxEmergencyLighting.Checked = isCheck;
        checkBoxEmergencyLighting.Enabled = isStandard;
      }
      else
      {
        buttonEmergencyLighting.Visible = isCheck;
        bool enabled = !isEmergencyLightingButtonDisabled;
        buttonEmergencyLighting.Enabled = enabled;
      }
    }

    /// <summary>
    /// Returns false without showing anything when emergency lighting is unavailable or the key has
    /// no record. Otherwise it returns true after the dialog closes, whether or not the user
    /// confirmed.
    /// </summary>
    private bool ShowEmergencyLightingSettingDialog()
    {
      if (!AvailableEmergencyLighting)
      {
        return false;
      }
      LightDistributionData ld = lightDatas.GetLightDistributionDataFromFile(Application.Directories.Parts.ProgramLuminousPlannerStandard, LpPath, UniqueKey);
      if (ld == null)
      {
        return false;
      }
      if (emergencyLightingData == null)
      {
        emergencyLightingData = new EmergencyLightingItemList();
      }
      EmergencyLightingItemList orgdata = new EmergencyLightingItemList();
      ld.GetEmergencyLightingData(orgdata);
      // Unprotected data marks the original table as standard for the dialog.
      if (!ProtectData)
      {
        orgdata.StandardData = true;
      }

      EmergencyLightingSettingDialog settingDialog = new EmergencyLightingSettingDialog();
      if (!isEmptyEmergencyLightingDialog)
      {
        settingDialog.OriginalTable = orgdata;
        settingDialog.UpdatedData = emergencyLightingData;
      }

      // Protected data and button mode both open the dialog for viewing only.
      settingDialog.CloseOnlyMode = ProtectData || !EmergencyLightingPanelType;
      if (Application.ModalDialog.Show(settingDialog, "EmergencyLightingSettingDialog.") == DialogResult.OK)
      {
        // Only OK replaces the local edits and notifies listeners.
        emergencyLightingData = settingDialog.UpdatedData;
        raise_EmergencyLightingChanged(this, null);
      }

      return true;
    }

    /// <summary>
    /// Opens the utilization dialog on the current table. On OK the field is replaced directly, so
    /// UpdateControlEnabled is not rerun; the button stays enabled because it only runs while a
    /// table exists.
    /// </summary>
    private void flatButtonUtil_ButtonClick(object sender, EventArgs e)
    {
      if (uFactor == null)
      {
        return;
      }

      LightDistributionDataUtilDialog dialog = new LightDistributionDataUtilDialog();
      dialog.UtilFactor = uFactor;
      dialog.ProtectData = ProtectData;
      if (isReadOnly)
      {
        dialog.SetRefMode();
      }
      if (Application.ModalDialog.Show(dialog, "LightDistributionDataUtilDialog.Size") == DialogResult.OK)
      {
        uFactor = dialog.UtilFactor;
        raise_UtilFactorChanged(this, null);
      }
    }

    private void flatButtonStandard_ButtonClick(object sender, EventArgs e)
    {

      LightDistributionDataSelectDialog dialog = new LightDistributionDataSelectDialog(language);
      dialog.Value = UniqueKey;
      // On OK the chosen key is loaded, and an empty choice leaves the current record in place.
      // Editing is then unlocked and the change is flagged for the owner.
      if (Application.ModalDialog.Show(dialog, "LightDistributionDataSelectDialog.Size") == DialogResult.OK)
      {
        UniqueKey = dialog.Value;
        ProtectData = false;
        ProtectUpdated = true;
      }
    }

    /// <summary>
    /// Edits in the title column are ignored; each value row maps to the event its property setter
    /// raises.
    /// </summary>
    private void dataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
      if (e.ColumnIndex != 1)
      {
        return;
      }
      switch (e.RowIndex)
      {
        case 0:
          raise_H_NameChanged(this, null);
          break;
        case 1:
          raise_Name1Changed(this, null);
          break;
        case 2:
          raise_Flux1Changed(this, null);
          break;
        case 3:
          raise_N1Changed(this, null);
          break;
        case 4:
          raise_MaintChanged(this, null);
          break;
        case 5:
          raise_LampColorChanged(this, null);
          break;
        case 6:
          raise_WatChanged(this, null);
          break;
        case 7:
          raise_SunpoDChanged(this, null);
          break;
        case 8:
          raise_SunpoWChanged(this, null);
          break;
        case 9:
          raise_SunpoHChanged(this, null);
          break;
        case 10:
          raise_MakerChanged(this, null);
          break;
        case 11:
          raise_UtilFactorChanged(this, null);
          break;
        default:
          break;
      }

    }

    /// <summary>
    /// Set whenever the user picks, imports or unlocks a record through this panel; the constructor
    /// resets it.
    /// </summary>
    public bool ProtectUpdated;

    /// <summary>
    /// Listeners are notified first. The external tool is started only when LorvolinSetMode is
    /// false.
    /// </summary>
    private void splitFlatButtonLorvolin_ButtonClick(object sender, EventArgs e)
    {
      raise_FlatButtonLorvolin_ButtonClick(sender, e);
      if (!LorvolinSetMode)
      {
        // ルミナスプランナー起動
        string xmlPath = Application.Directories.LuminousPlanner.LPBatch;

        // Any old result file is deleted first, so a file found after the tool exits can only come
        // from this run.
        string pathXml = Application.Directories.Temporary + "lpdata.xml";
        if (System.IO.File.Exists(pathXml))
        {
          System.IO.File.Delete(pathXml);
        }

        if (!System.IO.File.Exists(xmlPath + "LPBatch.exe"))
        {
          Application.MessageBox.ShowError(string.Format("ルミナスプランナーが見つかりません。( {0} )", xmlPath + "LPBatch.exe"));
          return;
        }

        string quote = "\"";
        string args = "/Search /XML " + quote + pathXml + quote;
        System.Diagnostics.Process p = new System.Diagnostics.Process();
        // Runs the external batch program directly, not through the shell, so its standard output
        // can be captured.
        System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(xmlPath + "LPBatch", args);
        info.UseShellExecute = false;
        info.RedirectStandardOutput = true;
        p.StartInfo = info;
        p.Start();
        // Reading all output before WaitForExit keeps the child from blocking on a full output
        // pipe. Any text it printed is shown as a warning.
        string message = p.StandardOutput.ReadToEnd();
        p.WaitForExit();

        if (!string.IsNullOrEmpty(message))
        {
          Application.MessageBox.ShowWarning(message);
        }

        // With no result file the method returns without a message.
        if (!System.IO.File.Exists(pathXml))
        {
          return;
        }
        LightDistributionData light = new LightDistributionData();
        if (!light.LoadXml(pathXml))
        {
          Application.MessageBox.ShowError("ルミナスプランナーで指定した器具の情報が読み込めませんでした。");
          return;
        }
        // The imported record is saved to the data path first, and UniqueKey then reloads it from
        // there. Protection stays on because this is not standard data.
        if (lightDatas.SetLightDistributionDataToFile(LpPath, light))
        {
          UniqueKey = light.UniqueKey;
          ProtectData = true;
          ProtectUpdated = true;
        }
        else
        {
          Application.MessageBox.ShowError("ルミナスプランナーで指定した器具の情報を保存できませんでした。");
        }
      }
    }

    private void splitFlatButtonLorvolin_DropDownButtonClick(object sender, EventArgs e)
    {
      Control c = this.splitFlatButtonLorvolin;
      // Drops the menu down just below the split button's bottom edge.
      this.contextMenuStrip1.Show(c, 0, this.splitFlatButtonLorvolin.Height);
    }

    /// <summary>
    /// While true, clicking the split button only notifies listeners and the external tool is not
    /// started.
    /// </summary>
    public bool LorvolinSetMode;

    /// <summary>
    /// Blanking the maker also makes the edit item disabled the next time the menu opens, since
    /// that item needs the fixed maker string.
    /// </summary>
    private void ToolStripMenuItemEdit_Click(object sender, EventArgs e)
    {
      Maker = "";
      ProtectData = false;
      ProtectUpdated = true;
    }

    private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
    {
      string lorvolin = "パナソニック株式会社";
      // Enabled only when Maker equals the fixed string UniqueKey writes for non-standard records.
      ToolStripMenuItemEdit.Enabled = (Maker == lorvolin);
    }

    private void ComboBoxAttachmentAngle_Leave(object sender, EventArgs e)
    {
      raise_AttachmentAngleChanged(this, null);
    }

    /// <summary>
    /// Listeners hear of the change first. Leaving the mixed state ends three-state mode, so the
    /// user cannot cycle back to it, and the settings button follows the check unless the disabled
    /// flag is set.
    /// </summary>
    private void CheckBoxEmergencyLighting_CheckedChanged(object sender, EventArgs e)
    {
      raise_EmergencyLightingChanged(this, null);

      if (!IndeterminateEmergencyLighting)
      {
        checkBoxEmergencyLighting.ThreeState = false;
      }

      if (isEmergencyLightingButtonDisabled)
      {
        buttonSettingOfEmergencyLighting.Enabled = false;
      }
      else
      {
        buttonSettingOfEmergencyLighting.Enabled = checkBoxEmergencyLighting.Checked;
      }
    }

    private void ButtonEmergencyLighting_Click(object sender, EventArgs e)
    {
      ShowEmergencyLightingSettingDialog();
    }

    private void ButtonSettingOfEmergencyLighting_Click(object sender, EventArgs e)
    {
      ShowEmergencyLightingSettingDialog();
    }

    /// <summary>
    /// Fires on every keystroke as well as on programmatic text changes; Leave raises the same
    /// event again when focus moves away.
    /// </summary>
    private void ComboBoxAttachmentAngle_TextChanged(object sender, EventArgs e)
    {
      raise_AttachmentAngleChanged(this, null);
    }

    protected override void Dispose(bool disposing)
    {
      // Only managed components are released, and only during an explicit dispose.
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
  }

}
