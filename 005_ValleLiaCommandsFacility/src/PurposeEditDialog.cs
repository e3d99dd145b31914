/*
 * Collects the settings of one purpose in a modal form: category, purpose type, name, pens,
 * material subset, abbreviation and mark, single-line and slope options, packing, insulation
 * thickness tables and design size. It works in add mode or edit mode. The constructor fills the
 * fixed lists. The category combo's handler then rebuilds the purpose types and material subsets,
 * and the purpose combo's handler pushes that purpose item's defaults into the controls.
 * CheckInputValue runs after most changes: it switches controls on or off by kind (pipe, duct or
 * electric) and enables OK only when every required value is set and the name is not already
 * taken. On close the insulation grids are read back into dictionaries, which callers collect
 * through the properties, SetPurposeArg, ReflectPurposes and UpdateLayer.
 */
using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using static ValleLia.Application;
using DataGridView = ValleLia.Forms.Controls.DataGridView;
using Size = ValleLia.Entities.FacilityItems.Size;
using Images = ValleLia.Application.Images;
using StringCollection = System.Collections.Specialized.StringCollection;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Facility
{
  /// <summary>
  /// The insulation page (tabPage4) and the design page (tabPage5) are removed and re-added at run
  /// time depending on the category kind. Many members therefore check whether tabControl1 still
  /// contains them before reading their grids or counting pages.
  /// </summary>
  public class PurposeEditDialog : Form
  {
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineCategory;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlinePurpose;
    private ValleLia.Forms.Controls.ColorComboBox colorComboBox1;
    private System.Windows.Forms.Label label1;
    private ValleLia.Forms.Controls.PatternComboBox patternComboBox1;
    private ValleLia.Forms.Controls.WidthComboBox widthComboBox1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label6;
    private ValleLia.Forms.Controls.WidthComboBox widthComboBoxDouble;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineBeBridge;
    private System.Windows.Forms.Label label7;
    private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineName;
    private System.Windows.Forms.Label label11;
    private ValleLia.Forms.Controls.ImageComboBox imageComboBoxSectionMark;
    private System.Windows.Forms.Label labelSectionMark;
    private System.Windows.Forms.TabControl tabControl1;
    private System.Windows.Forms.TabPage tabPage1;
    private System.Windows.Forms.Label labelSingleline;
    private System.Windows.Forms.TabPage tabPage2;
    private System.Windows.Forms.TabPage tabPage3;
    private System.Windows.Forms.Label label20;
    private System.Windows.Forms.Label label13;
    private System.Windows.Forms.Label label14;
    private System.Windows.Forms.Label label15;
    private System.Windows.Forms.Label label16;
    private ValleLia.Forms.Controls.ObjectTreeComboBox objectTreeComboBox1;
    private System.Windows.Forms.Label label17;
    private System.Windows.Forms.Label label18;
    private System.Windows.Forms.Label label19;
    private ValleLia.Forms.Controls.ObjectTreeComboBox objectTreeComboBox2;
    private System.Windows.Forms.Label label21;
    private System.Windows.Forms.Label label22;
    private ValleLia.Forms.Controls.ObjectTreeComboBox comboBoxWithHeadlineMaterial;
    private System.Windows.Forms.Label labelSymbol;
    private ValleLia.Forms.Controls.JointMarkComboBox imageComboBoxSymbol;
    private System.Windows.Forms.CheckBox checkBoxSingle;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineSingle;
    private System.Windows.Forms.Label labelSingle;
    private System.Windows.Forms.CheckBox checkBoxSlope;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineSlope;
    private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlinePackinLength;
    private System.Windows.Forms.Label labelPacking;
    private ValleLia.Forms.Controls.HelpIcon helpIcon1;
    private System.Windows.Forms.Button buttonPackingAll;
    private System.Windows.Forms.CheckBox checkBoxPacking;
    private System.Windows.Forms.TabPage tabPage4;
    private System.Windows.Forms.TabControl tabControl2;
    private System.Windows.Forms.TabPage tabPage6;
    private System.Windows.Forms.TabPage tabPage7;
    private System.Windows.Forms.TabPage tabPage5;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlinePlanSize1;
    private System.Windows.Forms.Label label8;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlinePlanSize3;
    private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlinePlanSize2;
    private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineHeight;
    private System.Windows.Forms.Label label10;
    private ValleLia.Forms.Controls.FlatRadioButton radioButtonSlopeReverse;
    private ValleLia.Forms.Controls.FlatRadioButton radioButtonSlopeNormal;
    private System.Windows.Forms.Label labelSeparator6;
    private System.Windows.Forms.Label labelSeparator1;
    private System.Windows.Forms.Label labelSeparatorSingleline;
    private System.Windows.Forms.Label labelSeparator13;
    private System.Windows.Forms.Label labelSeparator2;
    private System.Windows.Forms.Label labelSeparator3;
    private System.Windows.Forms.Label labelSeparator7;
    private System.Windows.Forms.Label labelSeparator12;
    private System.Windows.Forms.Label labelSeparatorPacking;
    private System.Windows.Forms.Label labelSeparator4;
    private System.Windows.Forms.Label label12;
    private ValleLia.Forms.Controls.DataGridView dataGridViewPipe;
    private ValleLia.Forms.Controls.FlatButton flatButtonAdd;
    private ValleLia.Forms.Controls.FlatButton flatButtonEdit;
    private ValleLia.Forms.Controls.FlatButton flatButtonDelete;
    private ValleLia.Forms.Controls.DataGridView dataGridViewPipeDuct;
    private ValleLia.Forms.Controls.DataGridView dataGridViewDuct;
    private ValleLia.Forms.Controls.FlatButton flatButtonReflection;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
    private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
    private DataGridViewTextBoxColumn Column1;
    private DataGridViewTextBoxColumn Column2;
    private DataGridViewTextBoxColumn ColumnSize;
    private DataGridViewTextBoxColumn ColumnTremalInsulation;
    private System.Windows.Forms.Label label23;
    private System.Windows.Forms.RadioButton radioButtonThermalInsulation1;
    private System.Windows.Forms.RadioButton radioButtonThermalInsulation2;
    private ValleLia.Forms.Controls.FlatButton flatButtonLayerSetting;
    private System.Windows.Forms.Panel panel1;
    private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitText;
    private System.Windows.Forms.RadioButton radioButtonSystemPurpose;
    private System.Windows.Forms.Label label24;
    private System.Windows.Forms.RadioButton radioButtonText;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.RadioButton radioButtonPurposeCode;
    private System.Windows.Forms.RadioButton radioButtonNone;
    private System.Windows.Forms.Label label9;
    private ValleLia.Forms.Controls.ImageComboBox imageComboBoxPurposeMark;
    private System.Windows.Forms.RadioButton radioButtonMark;
    /// <summary>
    /// Designer component container; Dispose releases it together with the form.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private XmlLoader xmlSize;
    /// <summary>
    /// Material subsets supplied through PartsSubSets; they are the source of the material tree
    /// items and of lookups by ID. While this is null, no material can be listed or selected, so
    /// PartsSubSetID stays 0 and OK stays disabled.
    /// </summary>
    private List<PartsSubSet> partsSubSets = null;
    /// <summary>
    /// Maps a subset ID to the key actually used for it in the material tree. That key may carry a
    /// "(n)" suffix when two subsets share a short key. SetPartsSubSetComboBox rebuilds it, and the
    /// PartsSubSetID setter reads it so the right duplicate node is selected.
    /// </summary>
    private Dictionary<UInt32, String> subsetShortKeys = null;
    /// <summary>
    /// Flow direction text that is only carried through: set from the purpose item or the edited
    /// purpose and copied into the argument by SetPurposeArg, with no control of its own.
    /// </summary>
    private String flowDirection = null;
    /// <summary>
    /// Size category of the last Size assigned; while it is null or empty the Size getter reports
    /// no size.
    /// </summary>
    private String sizeCategory = null;
    /// <summary>
    /// Groups of purpose names already in use. CheckInputValue keeps OK disabled when the current
    /// name appears in any group, and the name generators append "(2)", "(3)" and so on until the
    /// name leaves the group they are testing.
    /// </summary>
    private List<System.Tuple<String, StringCollection>> usednames = null;
    /// <summary>
    /// Purpose being edited; must be assigned before the form loads, because Load and the first
    /// category change read it.
    /// </summary>
    private Purpose editPurpose = null;
    /// <summary>
    /// Makes the category handler load editPurpose into the controls only the first time it runs
    /// with a purpose set.
    /// </summary>
    private Boolean initialized = false;
    private PartsSheets sheets = null;
    /// <summary>
    /// Kind filter for the category list; null in add mode (every category shown), set from the
    /// edited purpose in edit mode so only categories of the same kind are offered.
    /// </summary>
    private String purposeCategoryKind = null;
    private Boolean isAddMode = false;
    /// <summary>
    /// Working pipe insulation table (size to thickness). SetPurpose copies it from the purpose,
    /// and FormClosed overwrites it from the visible grid when the insulation page is present.
    /// </summary>
    private Dictionary<double, double> pipeThermalInsulationThicknessDic = null;
    private Dictionary<double, double> ductThermalInsulationThicknessDic = null;
    /// <summary>
    /// Thickness for sizes above the last table entry, taken from the last grid row on close.
    /// </summary>
    private double overSizePipeThermalInsulationThickness = 0.0;
    private double overSizeDuctThermalInsulationThickness = 0.0;
    /// <summary>
    /// Purpose names picked in the reflection tree dialog; they are handed back to that dialog as
    /// the preselection the next time it opens.
    /// </summary>
    private StringCollection reflectionNames = null;
    /// <summary>
    /// Set by the packing "apply to all" button; together with allPackingUse it tells
    /// ReflectPurposes to copy the packing flag to every pipe purpose.
    /// </summary>
    private Boolean updatePacking = false;
    private Boolean allPackingUse = false;
    /// <summary>
    /// Set once a reflection target list has been confirmed; exposed as IsUpdateInsulation and
    /// checked by ReflectPurposes.
    /// </summary>
    private Boolean updateInsulation = false;
    /// <summary>
    /// Snapshot taken when the reflection dialog is confirmed: the kind of the category, the
    /// add-thickness flag and copies of the grid tables. ReflectPurposes applies this snapshot
    /// rather than the live grids.
    /// </summary>
    private Boolean reflection_IsDuct = false;
    private Boolean reflection_IsAddThermalInsulationThickness = false;
    private Dictionary<double, double> reflection_PipeThermalInsulationThicknessDic = null;
    private Dictionary<double, double> reflection_DuctThermalInsulationThicknessDic = null;
    private double reflection_OverSizePipeThermalInsulationThickness = 0.0;
    private double reflection_OverSizeDuctThermalInsulationThickness = 0.0;

    /// <summary>
    /// Builds the controls, picks the title and mode, loads the image lists for marks and symbols,
    /// and fills the fixed lists. The fillers that depend on the category run here before one is
    /// chosen; the combo handlers run them again once a category and purpose are set.
    /// </summary>
    public PurposeEditDialog(PartsSheets sheets, Boolean editMode)
    {
      this.InitializeComponent();
      DpiHelper.SetupDefaultFont(this);
      // InitializeComponent ends by setting the border style to None; this line replaces that with
      // a fixed dialog border.
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.sheets = sheets;
      // The argument states edit mode, so add mode is its inverse; most insulation and material
      // logic branches on isAddMode.
      this.isAddMode = !editMode;
      this.pipeThermalInsulationThicknessDic = new Dictionary<double, double>();
      this.ductThermalInsulationThicknessDic = new Dictionary<double, double>();
      this.updatePacking = false;
      this.updateInsulation = false;
      this.usednames = new List<Tuple<string, StringCollection>>();
      this.reflectionNames = new StringCollection();
      this.reflection_PipeThermalInsulationThicknessDic = new Dictionary<double, double>();
      this.reflection_DuctThermalInsulationThicknessDic = new Dictionary<double, double>();
      if (this.isAddMode)
      {
        this.Text = "用途の追加";
        // The designer already checks the second insulation radio, so the property setter sees no
        // change and returns; the layer-setting button stays off because a new purpose has no
        // layer yet.
        this.IsAddThermalInsulationThickness = false;
        this.flatButtonLayerSetting.Enabled = false;
      }
      else
      {
        this.Text = "用途の編集";
        this.flatButtonLayerSetting.Enabled = true;
      }
      // Runs the radio handler directly (it ignores its arguments) so the insulation buttons and
      // grids take the enabled state of the current radio before the form is shown.
      this.radioButtonThermalInsulation_CheckedChanged(null, null);
      // Five section-mark images keyed DuctMark0 to DuctMark4, in the same order as the five items
      // SetSectionMarkComboBox adds, so SectionMarkType indexes line up with images.
      this.imageComboBoxSectionMark.ImageList = Images.CreateSmallIconList(new string[] { "DuctMark0", "DuctMark1", "DuctMark2", "DuctMark3", "DuctMark4" });
      List<string> imageValues = new List<string>();
      string ImageMask = "Facility.PurposeMark.*.png";
      // Each file matching the mask contributes its name without extension as an image key. For
      // example, Facility.PurposeMark.X.png becomes the key "Facility.PurposeMark.X", which
      // SetCodePartsPathComboBox later builds as "Facility.PurposeMark." plus the value it finds
      // in its list.
      string[] ImageFiles = Directory.GetFiles(Directories.OtherImages, ImageMask);
      for (int i = 0; i < ImageFiles.Length; i++)
      {
        String image = ImageFiles[i];
        String value = System.IO.Path.GetFileNameWithoutExtension(image);
        imageValues.Add(value);
      }
      // Purpose marks are drawn at 32 by 16 pixels; the symbol list below uses 48 by 16.
      System.Drawing.Size size = new System.Drawing.Size(32, 16);
      this.imageComboBoxPurposeMark.ImageList = Images.CreateOtherList(size, imageValues.ToArray());
      imageValues = new List<string>();
      // Same scan for the single-line symbols, whose keys SetSymbolComboBox forms as
      // "Facility.PurposeSymbol." plus a value list entry.
      ImageMask = "Facility.PurposeSymbol.*.png";
      ImageFiles = Directory.GetFiles(Directories.OtherImages, ImageMask);
      for (int i = 0; i < ImageFiles.Length; i++)
      {
        string image = ImageFiles[i];
        string value = System.IO.Path.GetFileNameWithoutExtension(image);
        imageValues.Add(value);
      }
      System.Drawing.Size size2 = new System.Drawing.Size(48, 16);
      this.imageComboBoxSymbol.ImageList = Images.CreateOtherList(size2, imageValues.ToArray());
      this.radioButtonSlopeNormal.Image = (System.Drawing.Image)Images.GetSmallIcon("SlopeNormal");
      this.radioButtonSlopeReverse.Image = (System.Drawing.Image)Images.GetSmallIcon("SlopeReverse");
      string KeyName = "Slope";
      // Slope presets come from a global value list. When the list is absent the combo has no
      // presets but still accepts typed text, since its style is DropDown.
      ValueList SlopeList = Application.ValueLists[KeyName];
      if (SlopeList != null)
        this.comboBoxWithHeadlineSlope.Items.AddRange(SlopeList.GetValueArray());
      // Clears the size category so the Size getter returns null until a material or purpose
      // supplies one.
      this.sizeCategory = null;
      this.SetCategoryComboBox();
      this.SetBeBridgeComboBox();
      this.SetSymbolComboBox();
      this.SetSectionMarkComboBox();
      this.SetCodePartsPathComboBox();
      // First validation pass; with no category or name filled in yet, it leaves OK disabled.
      this.CheckInputValue();
    }

    /// <summary>
    /// Releases the designer components when disposing, then lets the base form dispose the
    /// controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout: creates every control, applies text and geometry from the form's resources,
    /// and wires the event handlers. All five main tab pages start inside tabControl1, and the pipe
    /// grid and the inner duct tab control both start on the insulation page; the display helpers
    /// later remove what the current kind does not use.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PurposeEditDialog));
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.label6 = new System.Windows.Forms.Label();
      this.label7 = new System.Windows.Forms.Label();
      this.label11 = new System.Windows.Forms.Label();
      this.labelSectionMark = new System.Windows.Forms.Label();
      this.imageComboBoxSectionMark = new ValleLia.Forms.Controls.ImageComboBox();
      this.textBoxWithHeadlineName = new ValleLia.Forms.Controls.TextBoxWithHeadline();
      this.comboBoxWithHeadlineBeBridge = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.widthComboBoxDouble = new ValleLia.Forms.Controls.WidthComboBox();
      this.widthComboBox1 = new ValleLia.Forms.Controls.WidthComboBox();
      this.patternComboBox1 = new ValleLia.Forms.Controls.PatternComboBox();
      this.colorComboBox1 = new ValleLia.Forms.Controls.ColorComboBox();
      this.comboBoxWithHeadlinePurpose = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.comboBoxWithHeadlineCategory = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.tabControl1 = new System.Windows.Forms.TabControl();
      this.tabPage1 = new System.Windows.Forms.TabPage();
      this.panel2 = new System.Windows.Forms.Panel();
      this.radioButtonPurposeCode = new System.Windows.Forms.RadioButton();
      this.radioButtonNone = new System.Windows.Forms.RadioButton();
      this.label9 = new System.Windows.Forms.Label();
      this.imageComboBoxPurposeMark = new ValleLia.Forms.Controls.ImageComboBox();
      this.radioButtonMark = new System.Windows.Forms.RadioButton();
      this.panel1 = new System.Windows.Forms.Panel();
      this.textBoxWithUnitText = new ValleLia.Forms.Controls.TextBoxWithUnit();
      this.radioButtonSystemPurpose = new System.Windows.Forms.RadioButton();
      this.label24 = new System.Windows.Forms.Label();
      this.radioButtonText = new System.Windows.Forms.RadioButton();
      this.labelSeparatorSingleline = new System.Windows.Forms.Label();
      this.labelSeparator6 = new System.Windows.Forms.Label();
      this.labelSeparator1 = new System.Windows.Forms.Label();
      this.labelSymbol = new System.Windows.Forms.Label();
      this.imageComboBoxSymbol = new ValleLia.Forms.Controls.JointMarkComboBox();
      this.labelSingleline = new System.Windows.Forms.Label();
      this.tabPage2 = new System.Windows.Forms.TabPage();
      this.flatButtonLayerSetting = new ValleLia.Forms.Controls.FlatButton();
      this.labelSeparator13 = new System.Windows.Forms.Label();
      this.labelSeparator2 = new System.Windows.Forms.Label();
      this.labelSeparator3 = new System.Windows.Forms.Label();
      this.label21 = new System.Windows.Forms.Label();
      this.label22 = new System.Windows.Forms.Label();
      this.comboBoxWithHeadlineMaterial = new ValleLia.Forms.Controls.ObjectTreeComboBox();
      this.tabPage3 = new System.Windows.Forms.TabPage();
      this.labelSeparator7 = new System.Windows.Forms.Label();
      this.labelSeparator12 = new System.Windows.Forms.Label();
      this.labelSeparatorPacking = new System.Windows.Forms.Label();
      this.radioButtonSlopeReverse = new ValleLia.Forms.Controls.FlatRadioButton();
      this.radioButtonSlopeNormal = new ValleLia.Forms.Controls.FlatRadioButton();
      this.label10 = new System.Windows.Forms.Label();
      this.buttonPackingAll = new System.Windows.Forms.Button();
      this.checkBoxPacking = new System.Windows.Forms.CheckBox();
      this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
      this.comboBoxWithHeadlineSlope = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.textBoxWithHeadlinePackinLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
      this.checkBoxSlope = new System.Windows.Forms.CheckBox();
      this.comboBoxWithHeadlineSingle = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.labelSingle = new System.Windows.Forms.Label();
      this.checkBoxSingle = new System.Windows.Forms.CheckBox();
      this.labelPacking = new System.Windows.Forms.Label();
      this.label20 = new System.Windows.Forms.Label();
      this.label13 = new System.Windows.Forms.Label();
      this.tabPage4 = new System.Windows.Forms.TabPage();
      this.radioButtonThermalInsulation2 = new System.Windows.Forms.RadioButton();
      this.label23 = new System.Windows.Forms.Label();
      this.radioButtonThermalInsulation1 = new System.Windows.Forms.RadioButton();
      this.flatButtonReflection = new ValleLia.Forms.Controls.FlatButton();
      this.tabControl2 = new System.Windows.Forms.TabControl();
      this.tabPage6 = new System.Windows.Forms.TabPage();
      this.dataGridViewPipeDuct = new ValleLia.Forms.Controls.DataGridView();
      this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.tabPage7 = new System.Windows.Forms.TabPage();
      this.dataGridViewDuct = new ValleLia.Forms.Controls.DataGridView();
      this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.flatButtonDelete = new ValleLia.Forms.Controls.FlatButton();
      this.flatButtonEdit = new ValleLia.Forms.Controls.FlatButton();
      this.flatButtonAdd = new ValleLia.Forms.Controls.FlatButton();
      this.dataGridViewPipe = new ValleLia.Forms.Controls.DataGridView();
      this.ColumnSize = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.ColumnTremalInsulation = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.label12 = new System.Windows.Forms.Label();
      this.tabPage5 = new System.Windows.Forms.TabPage();
      this.labelSeparator4 = new System.Windows.Forms.Label();
      this.textBoxWithHeadlineHeight = new ValleLia.Forms.Controls.TextBoxWithHeadline();
      this.comboBoxWithHeadlinePlanSize3 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.comboBoxWithHeadlinePlanSize2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.comboBoxWithHeadlinePlanSize1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.label8 = new System.Windows.Forms.Label();
      this.label14 = new System.Windows.Forms.Label();
      this.label15 = new System.Windows.Forms.Label();
      this.label16 = new System.Windows.Forms.Label();
      this.objectTreeComboBox1 = new ValleLia.Forms.Controls.ObjectTreeComboBox();
      this.label17 = new System.Windows.Forms.Label();
      this.label18 = new System.Windows.Forms.Label();
      this.label19 = new System.Windows.Forms.Label();
      this.objectTreeComboBox2 = new ValleLia.Forms.Controls.ObjectTreeComboBox();
      this.tabControl1.SuspendLayout();
      this.tabPage1.SuspendLayout();
      this.panel2.SuspendLayout();
      this.panel1.SuspendLayout();
      this.tabPage2.SuspendLayout();
      this.tabPage3.SuspendLayout();
      this.tabPage4.SuspendLayout();
      this.tabControl2.SuspendLayout();
      this.tabPage6.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPipeDuct)).BeginInit();
      this.tabPage7.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewDuct)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPipe)).BeginInit();
      this.tabPage5.SuspendLayout();
      this.SuspendLayout();
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      resources.ApplyResources(this.label7, "label7");
      this.label7.Name = "label7";
      resources.ApplyResources(this.label11, "label11");
      this.label11.Name = "label11";
      resources.ApplyResources(this.labelSectionMark, "labelSectionMark");
      this.labelSectionMark.Name = "labelSectionMark";
      resources.ApplyResources(this.imageComboBoxSectionMark, "imageComboBoxSectionMark");
      this.imageComboBoxSectionMark.BoxOnly = true;
      this.imageComboBoxSectionMark.ImageList = null;
      this.imageComboBoxSectionMark.Name = "imageComboBoxSectionMark";
      this.imageComboBoxSectionMark.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      resources.ApplyResources(this.textBoxWithHeadlineName, "textBoxWithHeadlineName");
      this.textBoxWithHeadlineName.MaxLength = 32766;
      this.textBoxWithHeadlineName.Name = "textBoxWithHeadlineName";
      this.textBoxWithHeadlineName.TextChanged += new System.EventHandler(this.textBoxWithHeadlineName_TextChanged);
      resources.ApplyResources(this.comboBoxWithHeadlineBeBridge, "comboBoxWithHeadlineBeBridge");
      this.comboBoxWithHeadlineBeBridge.MaxLength = 32766;
      this.comboBoxWithHeadlineBeBridge.Name = "comboBoxWithHeadlineBeBridge";
      this.comboBoxWithHeadlineBeBridge.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      resources.ApplyResources(this.widthComboBoxDouble, "widthComboBoxDouble");
      this.widthComboBoxDouble.ByLayer = false;
      this.widthComboBoxDouble.Name = "widthComboBoxDouble";
      this.widthComboBoxDouble.SelectedIndexChanged += new System.EventHandler(this.widthComboBoxDouble_SelectedIndexChanged);
      resources.ApplyResources(this.widthComboBox1, "widthComboBox1");
      this.widthComboBox1.ByLayer = false;
      this.widthComboBox1.Name = "widthComboBox1";
      this.widthComboBox1.SelectedIndexChanged += new System.EventHandler(this.widthComboBox1_SelectedIndexChanged);
      resources.ApplyResources(this.patternComboBox1, "patternComboBox1");
      this.patternComboBox1.ByLayer = false;
      this.patternComboBox1.Name = "patternComboBox1";
      this.patternComboBox1.SelectedIndexChanged += new System.EventHandler(this.patternComboBox1_SelectedIndexChanged);
      resources.ApplyResources(this.colorComboBox1, "colorComboBox1");
      this.colorComboBox1.ByLayer = false;
      this.colorComboBox1.Name = "colorComboBox1";
      this.colorComboBox1.SelectedColorChanged += new System.EventHandler(this.colorComboBox1_SelectedColorChanged);
      resources.ApplyResources(this.comboBoxWithHeadlinePurpose, "comboBoxWithHeadlinePurpose");
      this.comboBoxWithHeadlinePurpose.DropDownMaximumHeight = 350;
      this.comboBoxWithHeadlinePurpose.MaxLength = 32766;
      this.comboBoxWithHeadlinePurpose.Name = "comboBoxWithHeadlinePurpose";
      this.comboBoxWithHeadlinePurpose.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      this.comboBoxWithHeadlinePurpose.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlinePurpose_SelectedIndexChanged);
      resources.ApplyResources(this.comboBoxWithHeadlineCategory, "comboBoxWithHeadlineCategory");
      this.comboBoxWithHeadlineCategory.MaxLength = 32766;
      this.comboBoxWithHeadlineCategory.Name = "comboBoxWithHeadlineCategory";
      this.comboBoxWithHeadlineCategory.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      this.comboBoxWithHeadlineCategory.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineCategory_SelectedIndexChanged);
      resources.ApplyResources(this.tabControl1, "tabControl1");
      this.tabControl1.Controls.Add(this.tabPage1);
      this.tabControl1.Controls.Add(this.tabPage2);
      this.tabControl1.Controls.Add(this.tabPage3);
      this.tabControl1.Controls.Add(this.tabPage4);
      this.tabControl1.Controls.Add(this.tabPage5);
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.SelectedIndex = 0;
      this.tabPage1.Controls.Add(this.panel2);
      this.tabPage1.Controls.Add(this.panel1);
      this.tabPage1.Controls.Add(this.labelSeparatorSingleline);
      this.tabPage1.Controls.Add(this.labelSeparator6);
      this.tabPage1.Controls.Add(this.labelSeparator1);
      this.tabPage1.Controls.Add(this.labelSymbol);
      this.tabPage1.Controls.Add(this.imageComboBoxSymbol);
      this.tabPage1.Controls.Add(this.labelSingleline);
      this.tabPage1.Controls.Add(this.labelSectionMark);
      this.tabPage1.Controls.Add(this.imageComboBoxSectionMark);
      this.tabPage1.Controls.Add(this.comboBoxWithHeadlineBeBridge);
      this.tabPage1.Controls.Add(this.label11);
      this.tabPage1.Controls.Add(this.label4);
      resources.ApplyResources(this.tabPage1, "tabPage1");
      this.tabPage1.Name = "tabPage1";
      this.tabPage1.UseVisualStyleBackColor = true;
      this.panel2.Controls.Add(this.radioButtonPurposeCode);
      this.panel2.Controls.Add(this.radioButtonNone);
      this.panel2.Controls.Add(this.label9);
      this.panel2.Controls.Add(this.imageComboBoxPurposeMark);
      this.panel2.Controls.Add(this.radioButtonMark);
      resources.ApplyResources(this.panel2, "panel2");
      this.panel2.Name = "panel2";
      resources.ApplyResources(this.radioButtonPurposeCode, "radioButtonPurposeCode");
      this.radioButtonPurposeCode.Checked = true;
      this.radioButtonPurposeCode.Name = "radioButtonPurposeCode";
      this.radioButtonPurposeCode.TabStop = true;
      this.radioButtonPurposeCode.UseVisualStyleBackColor = true;
      this.radioButtonPurposeCode.CheckedChanged += new System.EventHandler(this.radioButtonPurposeCode_CheckedChanged);
      resources.ApplyResources(this.radioButtonNone, "radioButtonNone");
      this.radioButtonNone.Name = "radioButtonNone";
      this.radioButtonNone.UseVisualStyleBackColor = true;
      this.radioButtonNone.CheckedChanged += new System.EventHandler(this.radioButtonNone_CheckedChanged);
      resources.ApplyResources(this.label9, "label9");
      this.label9.Name = "label9";
      resources.ApplyResources(this.imageComboBoxPurposeMark, "imageComboBoxPurposeMark");
      this.imageComboBoxPurposeMark.BoxOnly = true;
      this.imageComboBoxPurposeMark.ImageList = null;
      this.imageComboBoxPurposeMark.Name = "imageComboBoxPurposeMark";
      this.imageComboBoxPurposeMark.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      resources.ApplyResources(this.radioButtonMark, "radioButtonMark");
      this.radioButtonMark.Name = "radioButtonMark";
      this.radioButtonMark.UseVisualStyleBackColor = true;
      this.radioButtonMark.CheckedChanged += new System.EventHandler(this.radioButtonMark_CheckedChanged);
      this.panel1.Controls.Add(this.radioButtonSystemPurpose);
      this.panel1.Controls.Add(this.radioButtonText);
      this.panel1.Controls.Add(this.textBoxWithUnitText);
      this.panel1.Controls.Add(this.label24);
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Name = "panel1";
      resources.ApplyResources(this.textBoxWithUnitText, "textBoxWithUnitText");
      this.textBoxWithUnitText.BoxOnly = true;
      this.textBoxWithUnitText.MaxLength = 32766;
      this.textBoxWithUnitText.Name = "textBoxWithUnitText";
      resources.ApplyResources(this.radioButtonSystemPurpose, "radioButtonSystemPurpose");
      this.radioButtonSystemPurpose.Checked = true;
      this.radioButtonSystemPurpose.Name = "radioButtonSystemPurpose";
      this.radioButtonSystemPurpose.TabStop = true;
      this.radioButtonSystemPurpose.UseVisualStyleBackColor = true;
      this.radioButtonSystemPurpose.CheckedChanged += new System.EventHandler(this.radioButtonSystemPurpose_CheckedChanged);
      resources.ApplyResources(this.label24, "label24");
      this.label24.Name = "label24";
      resources.ApplyResources(this.radioButtonText, "radioButtonText");
      this.radioButtonText.Name = "radioButtonText";
      this.radioButtonText.UseVisualStyleBackColor = true;
      this.radioButtonText.CheckedChanged += new System.EventHandler(this.radioButtonText_CheckedChanged);
      this.labelSeparatorSingleline.BackColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.labelSeparatorSingleline, "labelSeparatorSingleline");
      this.labelSeparatorSingleline.Name = "labelSeparatorSingleline";
      this.labelSeparator6.BackColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.labelSeparator6, "labelSeparator6");
      this.labelSeparator6.Name = "labelSeparator6";
      this.labelSeparator1.BackColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.labelSeparator1, "labelSeparator1");
      this.labelSeparator1.Name = "labelSeparator1";
      resources.ApplyResources(this.labelSymbol, "labelSymbol");
      this.labelSymbol.Name = "labelSymbol";
      resources.ApplyResources(this.imageComboBoxSymbol, "imageComboBoxSymbol");
      this.imageComboBoxSymbol.Name = "imageComboBoxSymbol";
      this.imageComboBoxSymbol.SelectedIndexChanged += new System.EventHandler(this.imageComboBoxSymbol_SelectedIndexChanged);
      resources.ApplyResources(this.labelSingleline, "labelSingleline");
      this.labelSingleline.Name = "labelSingleline";
      this.tabPage2.Controls.Add(this.flatButtonLayerSetting);
      this.tabPage2.Controls.Add(this.labelSeparator13);
      this.tabPage2.Controls.Add(this.labelSeparator2);
      this.tabPage2.Controls.Add(this.labelSeparator3);
      this.tabPage2.Controls.Add(this.label21);
      this.tabPage2.Controls.Add(this.label22);
      this.tabPage2.Controls.Add(this.comboBoxWithHeadlineMaterial);
      this.tabPage2.Controls.Add(this.label1);
      this.tabPage2.Controls.Add(this.colorComboBox1);
      this.tabPage2.Controls.Add(this.label5);
      this.tabPage2.Controls.Add(this.patternComboBox1);
      this.tabPage2.Controls.Add(this.widthComboBox1);
      this.tabPage2.Controls.Add(this.label2);
      this.tabPage2.Controls.Add(this.label7);
      this.tabPage2.Controls.Add(this.label3);
      this.tabPage2.Controls.Add(this.label6);
      this.tabPage2.Controls.Add(this.widthComboBoxDouble);
      resources.ApplyResources(this.tabPage2, "tabPage2");
      this.tabPage2.Name = "tabPage2";
      this.tabPage2.UseVisualStyleBackColor = true;
      resources.ApplyResources(this.flatButtonLayerSetting, "flatButtonLayerSetting");
      this.flatButtonLayerSetting.FlatStyle = false;
      this.flatButtonLayerSetting.Name = "flatButtonLayerSetting";
      this.flatButtonLayerSetting.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.flatButtonLayerSetting.ButtonClick += new System.EventHandler(this.FlatButtonLayerSetting_ButtonClick);
      this.labelSeparator13.BackColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.labelSeparator13, "labelSeparator13");
      this.labelSeparator13.Name = "labelSeparator13";
      this.labelSeparator2.BackColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.labelSeparator2, "labelSeparator2");
      this.labelSeparator2.Name = "labelSeparator2";
      this.labelSeparator3.BackColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.labelSeparator3, "labelSeparator3");
      this.labelSeparator3.Name = "labelSeparator3";
      resources.ApplyResources(this.label21, "label21");
      this.label21.Name = "label21";
      resources.ApplyResources(this.label22, "label22");
      this.label22.Name = "label22";
      resources.ApplyResources(this.comboBoxWithHeadlineMaterial, "comboBoxWithHeadlineMaterial");
      this.comboBoxWithHeadlineMaterial.Expand = true;
      this.comboBoxWithHeadlineMaterial.Name = "comboBoxWithHeadlineMaterial";
      this.comboBoxWithHeadlineMaterial.SelectedChanged += new System.EventHandler(this.comboBoxWithHeadlineMaterial_SelectedIndexChanged);
      this.tabPage3.Controls.Add(this.labelSeparator7);
      this.tabPage3.Controls.Add(this.labelSeparator12);
      this.tabPage3.Controls.Add(this.labelSeparatorPacking);
      this.tabPage3.Controls.Add(this.radioButtonSlopeReverse);
      this.tabPage3.Controls.Add(this.radioButtonSlopeNormal);
      this.tabPage3.Controls.Add(this.label10);
      this.tabPage3.Controls.Add(this.buttonPackingAll);
      this.tabPage3.Controls.Add(this.checkBoxPacking);
      this.tabPage3.Controls.Add(this.helpIcon1);
      this.tabPage3.Controls.Add(this.comboBoxWithHeadlineSlope);
      this.tabPage3.Controls.Add(this.textBoxWithHeadlinePackinLength);
      this.tabPage3.Controls.Add(this.checkBoxSlope);
      this.tabPage3.Controls.Add(this.comboBoxWithHeadlineSingle);
      this.tabPage3.Controls.Add(this.labelSingle);
      this.tabPage3.Controls.Add(this.checkBoxSingle);
      this.tabPage3.Controls.Add(this.labelPacking);
      this.tabPage3.Controls.Add(this.label20);
      this.tabPage3.Controls.Add(this.label13);
      resources.ApplyResources(this.tabPage3, "tabPage3");
      this.tabPage3.Name = "tabPage3";
      this.tabPage3.UseVisualStyleBackColor = true;
      this.labelSeparator7.BackColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.labelSeparator7, "labelSeparator7");
      this.labelSeparator7.Name = "labelSeparator7";
      this.labelSeparator12.BackColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.labelSeparator12, "labelSeparator12");
      this.labelSeparator12.Name = "labelSeparator12";
      this.labelSeparatorPacking.BackColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.labelSeparatorPacking, "labelSeparatorPacking");
      this.labelSeparatorPacking.Name = "labelSeparatorPacking";
      this.radioButtonSlopeReverse.ButtonImageKey = "SlopeReverse";
      resources.ApplyResources(this.radioButtonSlopeReverse, "radioButtonSlopeReverse");
      this.radioButtonSlopeReverse.Name = "radioButtonSlopeReverse";
      this.radioButtonSlopeReverse.ShowImage = true;
      this.radioButtonSlopeNormal.ButtonImageKey = "SlopeNormal";
      this.radioButtonSlopeNormal.Checked = true;
      resources.ApplyResources(this.radioButtonSlopeNormal, "radioButtonSlopeNormal");
      this.radioButtonSlopeNormal.Name = "radioButtonSlopeNormal";
      this.radioButtonSlopeNormal.ShowImage = true;
      this.radioButtonSlopeNormal.TabStop = true;
      resources.ApplyResources(this.label10, "label10");
      this.label10.Name = "label10";
      resources.ApplyResources(this.buttonPackingAll, "buttonPackingAll");
      this.buttonPackingAll.Name = "buttonPackingAll";
      this.buttonPackingAll.UseVisualStyleBackColor = true;
      this.buttonPackingAll.Click += new System.EventHandler(this.buttonPackingAll_Click);
      resources.ApplyResources(this.checkBoxPacking, "checkBoxPacking");
      this.checkBoxPacking.Name = "checkBoxPacking";
      this.checkBoxPacking.UseVisualStyleBackColor = true;
      this.checkBoxPacking.CheckedChanged += new System.EventHandler(this.checkBoxPacking_CheckedChanged);
      resources.ApplyResources(this.helpIcon1, "helpIcon1");
      this.helpIcon1.Name = "helpIcon1";
      this.helpIcon1.PageName = "PackingWidth";
      resources.ApplyResources(this.comboBoxWithHeadlineSlope, "comboBoxWithHeadlineSlope");
      this.comboBoxWithHeadlineSlope.MaxLength = 32766;
      this.comboBoxWithHeadlineSlope.Name = "comboBoxWithHeadlineSlope";
      this.comboBoxWithHeadlineSlope.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.comboBoxWithHeadlineSlope.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineSlope_TextChanged);
      resources.ApplyResources(this.textBoxWithHeadlinePackinLength, "textBoxWithHeadlinePackinLength");
      this.textBoxWithHeadlinePackinLength.MaxLength = 23;
      this.textBoxWithHeadlinePackinLength.Name = "textBoxWithHeadlinePackinLength";
      this.textBoxWithHeadlinePackinLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      resources.ApplyResources(this.checkBoxSlope, "checkBoxSlope");
      this.checkBoxSlope.Name = "checkBoxSlope";
      this.checkBoxSlope.UseVisualStyleBackColor = true;
      this.checkBoxSlope.CheckedChanged += new System.EventHandler(this.checkBoxSlope_CheckedChanged);
      resources.ApplyResources(this.comboBoxWithHeadlineSingle, "comboBoxWithHeadlineSingle");
      this.comboBoxWithHeadlineSingle.MaxLength = 23;
      this.comboBoxWithHeadlineSingle.Name = "comboBoxWithHeadlineSingle";
      this.comboBoxWithHeadlineSingle.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.comboBoxWithHeadlineSingle.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      resources.ApplyResources(this.labelSingle, "labelSingle");
      this.labelSingle.Name = "labelSingle";
      resources.ApplyResources(this.checkBoxSingle, "checkBoxSingle");
      this.checkBoxSingle.Name = "checkBoxSingle";
      this.checkBoxSingle.UseVisualStyleBackColor = true;
      this.checkBoxSingle.CheckedChanged += new System.EventHandler(this.checkBoxSingle_CheckedChanged);
      resources.ApplyResources(this.labelPacking, "labelPacking");
      this.labelPacking.Name = "labelPacking";
      resources.ApplyResources(this.label20, "label20");
      this.label20.Name = "label20";
      resources.ApplyResources(this.label13, "label13");
      this.label13.Name = "label13";
      this.tabPage4.Controls.Add(this.radioButtonThermalInsulation2);
      this.tabPage4.Controls.Add(this.label23);
      this.tabPage4.Controls.Add(this.radioButtonThermalInsulation1);
      this.tabPage4.Controls.Add(this.flatButtonReflection);
      this.tabPage4.Controls.Add(this.tabControl2);
      this.tabPage4.Controls.Add(this.flatButtonDelete);
      this.tabPage4.Controls.Add(this.flatButtonEdit);
      this.tabPage4.Controls.Add(this.flatButtonAdd);
      this.tabPage4.Controls.Add(this.dataGridViewPipe);
      this.tabPage4.Controls.Add(this.label12);
      resources.ApplyResources(this.tabPage4, "tabPage4");
      this.tabPage4.Name = "tabPage4";
      this.tabPage4.UseVisualStyleBackColor = true;
      this.radioButtonThermalInsulation2.Checked = true;
      resources.ApplyResources(this.radioButtonThermalInsulation2, "radioButtonThermalInsulation2");
      this.radioButtonThermalInsulation2.Name = "radioButtonThermalInsulation2";
      this.radioButtonThermalInsulation2.TabStop = true;
      this.radioButtonThermalInsulation2.UseVisualStyleBackColor = true;
      this.radioButtonThermalInsulation2.CheckedChanged += new System.EventHandler(this.radioButtonThermalInsulation_CheckedChanged);
      resources.ApplyResources(this.label23, "label23");
      this.label23.Name = "label23";
      resources.ApplyResources(this.radioButtonThermalInsulation1, "radioButtonThermalInsulation1");
      this.radioButtonThermalInsulation1.Name = "radioButtonThermalInsulation1";
      this.radioButtonThermalInsulation1.UseVisualStyleBackColor = true;
      this.radioButtonThermalInsulation1.CheckedChanged += new System.EventHandler(this.radioButtonThermalInsulation_CheckedChanged);
      resources.ApplyResources(this.flatButtonReflection, "flatButtonReflection");
      this.flatButtonReflection.FlatStyle = false;
      this.flatButtonReflection.Name = "flatButtonReflection";
      this.flatButtonReflection.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.flatButtonReflection.ButtonClick += new System.EventHandler(this.flatButtonReflection_ButtonClick);
      this.tabControl2.Controls.Add(this.tabPage6);
      this.tabControl2.Controls.Add(this.tabPage7);
      resources.ApplyResources(this.tabControl2, "tabControl2");
      this.tabControl2.Name = "tabControl2";
      this.tabControl2.SelectedIndex = 0;
      this.tabPage6.Controls.Add(this.dataGridViewPipeDuct);
      resources.ApplyResources(this.tabPage6, "tabPage6");
      this.tabPage6.Name = "tabPage6";
      this.tabPage6.UseVisualStyleBackColor = true;
      this.dataGridViewPipeDuct.AllowUserToAddRows = false;
      this.dataGridViewPipeDuct.AllowUserToDeleteRows = false;
      this.dataGridViewPipeDuct.AllowUserToResizeRows = false;
      resources.ApplyResources(this.dataGridViewPipeDuct, "dataGridViewPipeDuct");
      this.dataGridViewPipeDuct.BackgroundColor = System.Drawing.SystemColors.Window;
      this.dataGridViewPipeDuct.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.Column1, this.Column2 });
      this.dataGridViewPipeDuct.DisplayDisabled = false;
      this.dataGridViewPipeDuct.MultiSelect = false;
      this.dataGridViewPipeDuct.Name = "dataGridViewPipeDuct";
      this.dataGridViewPipeDuct.RowHeadersVisible = false;
      this.dataGridViewPipeDuct.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
      this.dataGridViewPipeDuct.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.dataGridViewPipeDuct.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseDoubleClick);
      this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.Column1, "Column1");
      this.Column1.Name = "Column1";
      this.Column1.ReadOnly = true;
      this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.Column2, "Column2");
      this.Column2.Name = "Column2";
      this.Column2.ReadOnly = true;
      this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      this.tabPage7.Controls.Add(this.dataGridViewDuct);
      resources.ApplyResources(this.tabPage7, "tabPage7");
      this.tabPage7.Name = "tabPage7";
      this.tabPage7.UseVisualStyleBackColor = true;
      this.dataGridViewDuct.AllowUserToAddRows = false;
      this.dataGridViewDuct.AllowUserToDeleteRows = false;
      this.dataGridViewDuct.AllowUserToResizeRows = false;
      resources.ApplyResources(this.dataGridViewDuct, "dataGridViewDuct");
      this.dataGridViewDuct.BackgroundColor = System.Drawing.SystemColors.Window;
      this.dataGridViewDuct.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.dataGridViewTextBoxColumn1, this.dataGridViewTextBoxColumn2 });
      this.dataGridViewDuct.DisplayDisabled = false;
      this.dataGridViewDuct.MultiSelect = false;
      this.dataGridViewDuct.Name = "dataGridViewDuct";
      this.dataGridViewDuct.RowHeadersVisible = false;
      this.dataGridViewDuct.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
      this.dataGridViewDuct.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.dataGridViewDuct.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseDoubleClick);
      this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
      this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
      this.dataGridViewTextBoxColumn1.ReadOnly = true;
      this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
      this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
      this.dataGridViewTextBoxColumn2.ReadOnly = true;
      this.dataGridViewTextBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      resources.ApplyResources(this.flatButtonDelete, "flatButtonDelete");
      this.flatButtonDelete.FlatStyle = false;
      this.flatButtonDelete.Name = "flatButtonDelete";
      this.flatButtonDelete.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.flatButtonDelete.ButtonClick += new System.EventHandler(this.flatButtonDelete_ButtonClick);
      resources.ApplyResources(this.flatButtonEdit, "flatButtonEdit");
      this.flatButtonEdit.FlatStyle = false;
      this.flatButtonEdit.Name = "flatButtonEdit";
      this.flatButtonEdit.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.flatButtonEdit.ButtonClick += new System.EventHandler(this.flatButtonEdit_ButtonClick);
      resources.ApplyResources(this.flatButtonAdd, "flatButtonAdd");
      this.flatButtonAdd.FlatStyle = false;
      this.flatButtonAdd.Name = "flatButtonAdd";
      this.flatButtonAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.flatButtonAdd.ButtonClick += new System.EventHandler(this.flatButtonAdd_ButtonClick);
      this.dataGridViewPipe.AllowUserToAddRows = false;
      this.dataGridViewPipe.AllowUserToDeleteRows = false;
      this.dataGridViewPipe.AllowUserToResizeRows = false;
      resources.ApplyResources(this.dataGridViewPipe, "dataGridViewPipe");
      this.dataGridViewPipe.BackgroundColor = System.Drawing.SystemColors.Window;
      this.dataGridViewPipe.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.ColumnSize, this.ColumnTremalInsulation });
      this.dataGridViewPipe.DisplayDisabled = false;
      this.dataGridViewPipe.MultiSelect = false;
      this.dataGridViewPipe.Name = "dataGridViewPipe";
      this.dataGridViewPipe.RowHeadersVisible = false;
      this.dataGridViewPipe.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
      this.dataGridViewPipe.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.dataGridViewPipe.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseDoubleClick);
      this.ColumnSize.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.ColumnSize, "ColumnSize");
      this.ColumnSize.Name = "ColumnSize";
      this.ColumnSize.ReadOnly = true;
      this.ColumnSize.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      this.ColumnTremalInsulation.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(this.ColumnTremalInsulation, "ColumnTremalInsulation");
      this.ColumnTremalInsulation.Name = "ColumnTremalInsulation";
      this.ColumnTremalInsulation.ReadOnly = true;
      this.ColumnTremalInsulation.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      resources.ApplyResources(this.label12, "label12");
      this.label12.Name = "label12";
      this.tabPage5.Controls.Add(this.labelSeparator4);
      this.tabPage5.Controls.Add(this.textBoxWithHeadlineHeight);
      this.tabPage5.Controls.Add(this.comboBoxWithHeadlinePlanSize3);
      this.tabPage5.Controls.Add(this.comboBoxWithHeadlinePlanSize2);
      this.tabPage5.Controls.Add(this.comboBoxWithHeadlinePlanSize1);
      this.tabPage5.Controls.Add(this.label8);
      resources.ApplyResources(this.tabPage5, "tabPage5");
      this.tabPage5.Name = "tabPage5";
      this.tabPage5.UseVisualStyleBackColor = true;
      this.labelSeparator4.BackColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.labelSeparator4, "labelSeparator4");
      this.labelSeparator4.Name = "labelSeparator4";
      resources.ApplyResources(this.textBoxWithHeadlineHeight, "textBoxWithHeadlineHeight");
      this.textBoxWithHeadlineHeight.MaxLength = 23;
      this.textBoxWithHeadlineHeight.Name = "textBoxWithHeadlineHeight";
      this.textBoxWithHeadlineHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      resources.ApplyResources(this.comboBoxWithHeadlinePlanSize3, "comboBoxWithHeadlinePlanSize3");
      this.comboBoxWithHeadlinePlanSize3.MaxLength = 23;
      this.comboBoxWithHeadlinePlanSize3.Name = "comboBoxWithHeadlinePlanSize3";
      this.comboBoxWithHeadlinePlanSize3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.comboBoxWithHeadlinePlanSize3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      resources.ApplyResources(this.comboBoxWithHeadlinePlanSize2, "comboBoxWithHeadlinePlanSize2");
      this.comboBoxWithHeadlinePlanSize2.MaxLength = 23;
      this.comboBoxWithHeadlinePlanSize2.Name = "comboBoxWithHeadlinePlanSize2";
      this.comboBoxWithHeadlinePlanSize2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.comboBoxWithHeadlinePlanSize2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      resources.ApplyResources(this.comboBoxWithHeadlinePlanSize1, "comboBoxWithHeadlinePlanSize1");
      this.comboBoxWithHeadlinePlanSize1.MaxLength = 23;
      this.comboBoxWithHeadlinePlanSize1.Name = "comboBoxWithHeadlinePlanSize1";
      this.comboBoxWithHeadlinePlanSize1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
      this.comboBoxWithHeadlinePlanSize1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      resources.ApplyResources(this.label8, "label8");
      this.label8.Name = "label8";
      resources.ApplyResources(this.label14, "label14");
      this.label14.Name = "label14";
      resources.ApplyResources(this.label15, "label15");
      this.label15.Name = "label15";
      resources.ApplyResources(this.label16, "label16");
      this.label16.Name = "label16";
      resources.ApplyResources(this.objectTreeComboBox1, "objectTreeComboBox1");
      this.objectTreeComboBox1.Name = "objectTreeComboBox1";
      resources.ApplyResources(this.label17, "label17");
      this.label17.Name = "label17";
      resources.ApplyResources(this.label18, "label18");
      this.label18.Name = "label18";
      resources.ApplyResources(this.label19, "label19");
      this.label19.Name = "label19";
      resources.ApplyResources(this.objectTreeComboBox2, "objectTreeComboBox2");
      this.objectTreeComboBox2.Name = "objectTreeComboBox2";
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.tabControl1);
      this.Controls.Add(this.textBoxWithHeadlineName);
      this.Controls.Add(this.comboBoxWithHeadlinePurpose);
      this.Controls.Add(this.comboBoxWithHeadlineCategory);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "PurposeEditDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PurposeEditDialog_FormClosed);
      this.Load += new System.EventHandler(this.PurposeEditDialog_Load);
      this.tabControl1.ResumeLayout(false);
      this.tabPage1.ResumeLayout(false);
      this.tabPage1.PerformLayout();
      this.panel2.ResumeLayout(false);
      this.panel2.PerformLayout();
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.tabPage2.ResumeLayout(false);
      this.tabPage2.PerformLayout();
      this.tabPage3.ResumeLayout(false);
      this.tabPage3.PerformLayout();
      this.tabPage4.ResumeLayout(false);
      this.tabControl2.ResumeLayout(false);
      this.tabPage6.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPipeDuct)).EndInit();
      this.tabPage7.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewDuct)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.dataGridViewPipe)).EndInit();
      this.tabPage5.ResumeLayout(false);
      this.tabPage5.PerformLayout();
      this.ResumeLayout(false);
    }

    /// <summary>
    /// The getter returns the live list. The setter rebuilds the list and keeps only entries with a
    /// non-null group name and a non-empty name collection; the collections themselves are stored
    /// as given, not copied.
    /// </summary>
    public List<Tuple<string, StringCollection>> UsedNames
    {
      get
      {
        return this.usednames;
      }
      set
      {
        this.usednames = new List<Tuple<string, StringCollection>>();
        // A null value leaves an empty list, so the loops over usednames elsewhere never meet
        // null.
        if (value != null)
        {
          foreach (Tuple<string, StringCollection> nameCollection in value)
          {
            if (nameCollection.Item1 != (string)null && nameCollection.Item2 != null)
            {
              string purposeName = nameCollection.Item1;
              StringCollection purposeList = nameCollection.Item2;
              if (purposeName != (string)null && purposeList != null && purposeList.Count != 0)
                this.usednames.Add(new Tuple<string, StringCollection>(purposeName, purposeList));
            }
          }
        }
      }
    }

    /// <summary>
    /// Write-only; the purpose is read back in Load, in the first category change and in
    /// ReflectPurposes, which compares against it by reference.
    /// </summary>
    public Purpose EditPurpose
    {
      set => this.editPurpose = value;
    }

    /// <summary>
    /// Zero when no purpose is being edited.
    /// </summary>
    public UInt32 EditPurposeID
    {
      get
      {
        return this.editPurpose != null ? this.editPurpose.ID : 0U;
      }
    }

    public Colors Colors
    {
      set => this.colorComboBox1.Colors = value;
    }

    /// <summary>
    /// Assigning the width table also resets both width selections to fixed default numbers, so set
    /// Widths before PenWidth or SinglePenWidth; otherwise their values are replaced.
    /// </summary>
    public Widths Widths
    {
      set
      {
        this.widthComboBox1.Widths = value;
        this.widthComboBox1.WidthNo = (short) 11;
        this.widthComboBoxDouble.Widths = value;
        this.widthComboBoxDouble.WidthNo = (short) 9;
      }
    }

    /// <summary>
    /// Like Widths, this resets the single-line pattern selection to a fixed default number, so
    /// assign it before SinglePenPattern.
    /// </summary>
    public PatternsEx Patterns
    {
      set
      {
        this.patternComboBox1.Patterns = value;
        this.patternComboBox1.PatternNo = (short) 1;
      }
    }

    /// <summary>
    /// Several categories may share one display group name. The getter scans PurposeList for
    /// categories whose display name equals the combo text and returns the first one that contains
    /// the current PurposeType. Otherwise it returns the name of the last matching category, or ""
    /// when none matches. Example: categories A and B both display as G and only B holds the chosen
    /// type, so the result is B.
    /// </summary>
    public string Category
    {
      get
      {
        string name = "";
        foreach (PurposeCategory category in (IEnumerable) ValleLia.Application.PurposeList)
        {
          if (category.DisplayGroupName == this.comboBoxWithHeadlineCategory.Text)
          {
            name = category.Name;
            if (category[PurposeType] != null)
              return category.Name;
          }
        }
        return name;
      }
      set
      {
        // The setter takes the internal category name and selects its display group name. If that
        // group is not in the list (for example, filtered out by purposeCategoryKind), IndexOf
        // yields -1. An unknown name clears the combo text instead.
        PurposeCategory category = ValleLia.Application.PurposeList[value];
        if (category != null)
        {
          string groupName = category.DisplayGroupName;
          this.comboBoxWithHeadlineCategory.SelectedIndex = this.comboBoxWithHeadlineCategory.Items.IndexOf((object) groupName);
        }
        else
          this.comboBoxWithHeadlineCategory.Text = "";
      }
    }

    /// <summary>
    /// Reads the combo's Value rather than its Text. The purpose items are ValueListItem pairs of
    /// display name and internal name, built by the category handler.
    /// </summary>
    public string PurposeType
    {
      get => this.comboBoxWithHeadlinePurpose.Value;
      set => this.comboBoxWithHeadlinePurpose.Value = value;
    }

    public string PurposeName
    {
      get => this.textBoxWithHeadlineName.Text;
      set => this.textBoxWithHeadlineName.Text = value;
    }

    /// <summary>
    /// True when the system purpose radio is chosen as the abbreviation; SetPurposeArg then sends
    /// an empty manual code.
    /// </summary>
    public Boolean SystemPurposeAsCode
    {
      get => this.radioButtonSystemPurpose.Checked;
      set => this.radioButtonSystemPurpose.Checked = value;
    }

    /// <summary>
    /// A non-empty value also switches the abbreviation radio to the text option. An empty value
    /// only clears the text box and leaves the radio choice unchanged.
    /// </summary>
    public string ManualCode
    {
      get => this.textBoxWithUnitText.Text;
      set
      {
        if (!string.IsNullOrEmpty(value))
          this.radioButtonText.Checked = true;
        this.textBoxWithUnitText.Text = value;
      }
    }

    public Boolean QuoteCode
    {
      get => this.radioButtonPurposeCode.Checked;
      set => this.radioButtonPurposeCode.Checked = value;
    }

    /// <summary>
    /// The combo shows names, while the stored path is the value paired with that name in the
    /// PurposeSymbol value list. The getter maps name to value, and the setter maps value back to
    /// name. Without the list, the text passes through unchanged.
    /// </summary>
    public string CodePartsPath
    {
      get
      {
        ValueList pts = ValleLia.Application.ValueLists["OptionPurposeEditDialog.PurposeSymbol"];
        return pts != null ? pts.get_ValueOfName(this.imageComboBoxPurposeMark.Text) : this.imageComboBoxPurposeMark.Text;
      }
      set
      {
        // A non-empty path also selects the mark radio, so loading a purpose with a mark path
        // shows the mark option.
        if (!string.IsNullOrEmpty(value))
          this.radioButtonMark.Checked = true;
        this.imageComboBoxPurposeMark.Text = value;
        ValueList pts = ValleLia.Application.ValueLists["OptionPurposeEditDialog.PurposeSymbol"];
        if (pts != null)
          this.imageComboBoxPurposeMark.Text = pts.get_NameOfValue(value);
      }
    }

    /// <summary>
    /// PenColor is the double-line colour; PenWidth maps to widthComboBoxDouble, and the
    /// single-line pen uses patternComboBox1 and widthComboBox1.
    /// </summary>
    public short PenColor
    {
      get => this.colorComboBox1.ColorNo;
      set => this.colorComboBox1.ColorNo = value;
    }

    public short PenWidth
    {
      get => this.widthComboBoxDouble.WidthNo;
      set => this.widthComboBoxDouble.WidthNo = value;
    }

    public short SinglePenPattern
    {
      get => this.patternComboBox1.PatternNo;
      set => this.patternComboBox1.PatternNo = value;
    }

    public short SinglePenWidth
    {
      get => this.widthComboBox1.WidthNo;
      set => this.widthComboBox1.WidthNo = value;
    }

    /// <summary>
    /// Returns 0 when nothing, or a node without a PartsSubSet, is selected. CheckInputValue treats
    /// 0 as missing.
    /// </summary>
    public UInt32 PartsSubSetID
    {
      get
      {
        if (this.comboBoxWithHeadlineMaterial.SelectedObject != null)
        {
          PartsSubSet subset = this.comboBoxWithHeadlineMaterial.SelectedObject as PartsSubSet;
          if (subset != null)
            return subset.ID;
        }
        return 0;
      }
      // Finds the subset with the given ID and selects its tree node by the key stored in
      // subsetShortKeys, which may carry a "(n)" suffix. The subset's plain short key is the
      // fallback. Does nothing when the list is null or no ID matches; otherwise validation runs
      // again.
      set
      {
        if (this.partsSubSets != null)
        {
          foreach (PartsSubSet subset in this.partsSubSets)
          {
            if ((int) subset.ID == (int) value)
            {
              string keyChain;
              if (this.subsetShortKeys != null && this.subsetShortKeys.ContainsKey(subset.ID))
                keyChain = this.subsetShortKeys[subset.ID];
              else
                keyChain = subset.GetSubsetShortKey();
              this.comboBoxWithHeadlineMaterial.SelectedPath = keyChain;
              this.CheckInputValue();
              break;
            }
          }
        }
      }
    }

    public List<PartsSubSet> PartsSubSets
    {
      set => this.partsSubSets = value;
    }

    /// <summary>
    /// Converts between the stored joint-mark subset name and the language name shown in the symbol
    /// combo, through the PurposeList helpers; empty text maps to "" in both directions.
    /// </summary>
    public string JointMarkSubSet
    {
      get => this.OutImageComboBoxSymbolText(this.imageComboBoxSymbol.Text);
      set => this.imageComboBoxSymbol.Text = this.InImageComboBoxSymbolText(value);
    }

    /// <summary>
    /// The getter returns the code of the selected ValueListItem, or "" when nothing is selected.
    /// The setter selects the first item whose code matches and leaves the selection unchanged when
    /// none does.
    /// </summary>
    public string BeBridgeCode
    {
      get
      {
        string code = "";
        if (this.comboBoxWithHeadlineBeBridge.SelectedIndex >= 0)
        {
          ValueListItem valueItem = this.comboBoxWithHeadlineBeBridge.Items[this.comboBoxWithHeadlineBeBridge.SelectedIndex] as ValueListItem;
          if (valueItem != null)
            code = valueItem.Value;
        }
        return code;
      }
      set
      {
        for (int i = 0; i < (int) this.comboBoxWithHeadlineBeBridge.Items.Count; ++i)
        {
          ValueListItem valueItem = this.comboBoxWithHeadlineBeBridge.Items[i] as ValueListItem;
          if (valueItem != null && valueItem.Value == value)
          {
            this.comboBoxWithHeadlineBeBridge.SelectedIndex = i;
            break;
          }
        }
      }
    }

    /// <summary>
    /// Index into the five section marks, in the order SetSectionMarkComboBox adds them; 0 is the
    /// first entry.
    /// </summary>
    public int SectionMarkType
    {
      get => this.imageComboBoxSectionMark.SelectedIndex;
      set => this.imageComboBoxSectionMark.SelectedIndex = value;
    }

    public string FlowDirection
    {
      get => this.flowDirection;
      set => this.flowDirection = value;
    }

    /// <summary>
    /// Reports no size when tabControl1 holds fewer than four pages, which happens once both the
    /// insulation and the design pages are removed (electric category, three pages left), or when
    /// no size category has been set. Otherwise all three plan-size values go into a Size of that
    /// category, whatever its type uses.
    /// </summary>
    public Size Size
    {
      get
      {
        if (this.tabControl1.TabPages.Count < 4)
          return (Size) null;
        string category = this.sizeCategory;
        if (!string.IsNullOrEmpty(category))
        {
          Size size = new Size();
          size.Category = category;
          double[] values = new double[3]
          {
            this.comboBoxWithHeadlinePlanSize1.ValueDouble,
            this.comboBoxWithHeadlinePlanSize2.ValueDouble,
            this.comboBoxWithHeadlinePlanSize3.ValueDouble
          };
          size.Set(values);
          return size;
        }
        return (Size) null;
      }
      // Ignores null values and the same reduced-tab state. The fields filled depend on the size
      // type: width and height for rectangular ducts, gas and liquid sizes for two-pipe
      // refrigerant, three values for three-pipe refrigerant, a diameter for round ducts, and the
      // inside size otherwise. Each combo is zeroed before its new value is set, and SetNearSize
      // then moves unlisted values onto the list.
      set
      {
        if (value == null || this.tabControl1.TabPages.Count < 4)
          return;
        this.sizeCategory = value.Category;
        if (value.IsRectDuctType())
        {
          this.comboBoxWithHeadlinePlanSize1.ValueDouble = 0.0;
          this.comboBoxWithHeadlinePlanSize2.ValueDouble = 0.0;
          this.comboBoxWithHeadlinePlanSize1.ValueDouble = value.W;
          this.comboBoxWithHeadlinePlanSize2.ValueDouble = value.H;
        }
        else if (value.IsRefrigerantPipe2Type())
        {
          this.comboBoxWithHeadlinePlanSize1.ValueDouble = 0.0;
          this.comboBoxWithHeadlinePlanSize2.ValueDouble = 0.0;
          this.comboBoxWithHeadlinePlanSize1.ValueDouble = value.GasInside;
          this.comboBoxWithHeadlinePlanSize2.ValueDouble = value.LiquidInside;
        }
        else if (value.IsRefrigerantPipe3Type())
        {
          this.comboBoxWithHeadlinePlanSize1.ValueDouble = 0.0;
          this.comboBoxWithHeadlinePlanSize2.ValueDouble = 0.0;
          this.comboBoxWithHeadlinePlanSize3.ValueDouble = 0.0;
          this.comboBoxWithHeadlinePlanSize1.ValueDouble = value.GasInside;
          this.comboBoxWithHeadlinePlanSize2.ValueDouble = value.Gas2Inside;
          this.comboBoxWithHeadlinePlanSize3.ValueDouble = value.LiquidInside;
        }
        else if (value.IsCircleDuctType())
        {
          this.comboBoxWithHeadlinePlanSize1.ValueDouble = 0.0;
          this.comboBoxWithHeadlinePlanSize1.ValueDouble = value.Diameter;
        }
        else
        {
          this.comboBoxWithHeadlinePlanSize1.ValueDouble = 0.0;
          this.comboBoxWithHeadlinePlanSize1.ValueDouble = value.Inside;
        }
        this.SetNearSize();
      }
    }

    public double Height
    {
      get => this.textBoxWithHeadlineHeight.ValueDouble;
      set => this.textBoxWithHeadlineHeight.ValueDouble = value;
    }

    /// <summary>
    /// Zero means the single-line minimum is off. The getter returns the combo value only while the
    /// check box is ticked; a setter value of zero or less unticks it and leaves the combo value as
    /// it was.
    /// </summary>
    public double DoubleMinimum
    {
      get => this.checkBoxSingle.Checked ? this.comboBoxWithHeadlineSingle.ValueDouble : 0.0;
      set
      {
        if (value <= 0.0)
        {
          this.checkBoxSingle.Checked = false;
        }
        else
        {
          this.checkBoxSingle.Checked = true;
          this.comboBoxWithHeadlineSingle.ValueDouble = value;
        }
      }
    }

    /// <summary>
    /// An empty string means no slope. The getter returns the slope text only while the slope box
    /// is ticked; the setter ticks or unticks it depending on whether the value is empty.
    /// </summary>
    public string Slope
    {
      get => this.checkBoxSlope.Checked ? this.comboBoxWithHeadlineSlope.Text : "";
      set
      {
        if (string.IsNullOrEmpty(value))
        {
          this.checkBoxSlope.Checked = false;
        }
        else
        {
          this.checkBoxSlope.Checked = true;
          this.comboBoxWithHeadlineSlope.Text = value;
        }
      }
    }

    /// <summary>
    /// Sets both radios explicitly so exactly one is checked whichever value comes in.
    /// </summary>
    public Boolean SlopeReverse
    {
      get => this.radioButtonSlopeReverse.Checked;
      set
      {
        this.radioButtonSlopeNormal.Checked = !value;
        this.radioButtonSlopeReverse.Checked = value;
      }
    }

    /// <summary>
    /// Write-only; installs a tree sorter built from the given order so the material tree lists
    /// subsets in that order.
    /// </summary>
    public PartsSubSetOrder PartsSubSetOrder
    {
      set
      {
        this.comboBoxWithHeadlineMaterial.TreeViewNodeSorter = (IComparer) new PartsSubSet.TreeComboBoxSorter(value);
      }
    }

    public double PackingLength
    {
      get => this.textBoxWithHeadlinePackinLength.ValueDouble;
      set => this.textBoxWithHeadlinePackinLength.ValueDouble = value;
    }

    public Boolean UsePacking
    {
      get => this.checkBoxPacking.Checked;
      set => this.checkBoxPacking.Checked = value;
    }

    /// <summary>
    /// True when the first insulation radio (add thickness) is checked. The setter returns when
    /// nothing would change; otherwise it sets both radios so they stay opposite.
    /// </summary>
    public Boolean IsAddThermalInsulationThickness
    {
      get => this.radioButtonThermalInsulation1.Checked;
      set
      {
        if (this.radioButtonThermalInsulation1.Checked == value)
          return;
        this.radioButtonThermalInsulation1.Checked = value;
        this.radioButtonThermalInsulation2.Checked = !value;
      }
    }

    public Dictionary<double, double> PipeThermalInsulationThicknessDic
    {
      get => this.pipeThermalInsulationThicknessDic;
      // Stores a copy of the entries, so later changes to the caller's dictionary do not affect
      // this dialog; a null value throws while reading its keys.
      set
      {
        Dictionary<double, double> cloneDic = new Dictionary<double, double>();
        foreach (double key in value.Keys)
          cloneDic[key] = value[key];
        this.pipeThermalInsulationThicknessDic = cloneDic;
      }
    }

    public Dictionary<double, double> DuctThermalInsulationThicknessDic
    {
      get => this.ductThermalInsulationThicknessDic;
      // Same copy rule as the pipe table, for the duct table.
      set
      {
        Dictionary<double, double> cloneDic = new Dictionary<double, double>();
        foreach (double key in value.Keys)
          cloneDic[key] = value[key];
        this.ductThermalInsulationThicknessDic = cloneDic;
      }
    }

    public double OverSizePipeThermalInsulationThickness
    {
      get => this.overSizePipeThermalInsulationThickness;
      set => this.overSizePipeThermalInsulationThickness = value;
    }

    public double OverSizeDuctThermalInsulationThickness
    {
      get => this.overSizeDuctThermalInsulationThickness;
      set => this.overSizeDuctThermalInsulationThickness = value;
    }

    /// <summary>
    /// True after the reflection tree dialog has been confirmed at least once.
    /// </summary>
    public Boolean IsUpdateInsulation => this.updateInsulation;

    /// <summary>
    /// Sets the category filter from the edited purpose's kind and rebuilds the category list. A
    /// purpose of none of the three kinds leaves the previous filter in place.
    /// </summary>
    private void SetEditCategoryComboBox(Purpose purpose)
    {
      if (purpose == null)
        return;
      if (purpose.IsDuct())
        this.purposeCategoryKind = "ダクト";
      else if (purpose.IsPipe())
        this.purposeCategoryKind = "配管";
      else if (purpose.IsElectric())
        this.purposeCategoryKind = "電気";
      this.SetCategoryComboBox();
    }

    /// <summary>
    /// Lists each display group name once, keeping the PurposeList order. The condition admits
    /// every category when no kind filter is set and otherwise only categories whose Kind equals
    /// the filter.
    /// </summary>
    private void SetCategoryComboBox()
    {
      this.comboBoxWithHeadlineCategory.Items.Clear();
      foreach (PurposeCategory category in (IEnumerable) ValleLia.Application.PurposeList)
      {
        if (string.IsNullOrEmpty(this.purposeCategoryKind) || !(category.Kind != this.purposeCategoryKind))
        {
          string displayGroupName = category.DisplayGroupName;
          if (!this.comboBoxWithHeadlineCategory.Items.Contains((object) displayGroupName))
          {
            string groupName = category.DisplayGroupName;
            this.comboBoxWithHeadlineCategory.Items.Add((object) groupName);
          }
        }
      }
    }

    /// <summary>
    /// Rebuilds the material tree for the current category kind and tries to keep the previous
    /// selection. Only subsets of the same kind are added; electric ones also need an enabled
    /// language pack, except the subset the edited purpose already uses. When short keys collide,
    /// the later subset gets the first free key from "(1)" to "(99)". Example: two subsets with key
    /// K appear as K and K(1). If all 99 suffixes are taken, the subset is skipped.
    /// </summary>
    private void SetPartsSubSetComboBox()
    {
      PartsSubSet selectedSubset = (PartsSubSet) null;
      if (this.comboBoxWithHeadlineMaterial.SelectedObject != null)
        selectedSubset = this.comboBoxWithHeadlineMaterial.SelectedObject as PartsSubSet;
      if (this.comboBoxWithHeadlineMaterial.Items != null)
        this.comboBoxWithHeadlineMaterial.Items.Clear();
      // Electric trees show the upper name in their entries; pipe and duct trees do not.
      if (this.IsElectric())
        this.comboBoxWithHeadlineMaterial.AddUpperName = true;
      else
        this.comboBoxWithHeadlineMaterial.AddUpperName = false;
      if (this.partsSubSets != null)
      {
        // Rebuilt on every call so the ID-to-key map matches exactly what the tree now holds.
        this.subsetShortKeys = new Dictionary<uint, string>();
        foreach (PartsSubSet subset in this.partsSubSets)
        {
          if (this.IsPipe() && subset.IsPipe() || this.IsDuct() && subset.IsDuct() || this.IsElectric() && subset.IsElectric(true))
          {
            if (this.IsElectric() && !Application.SpotPartsTreeLanguagePack.IsEnableLanguagePack(subset.GetPipeLanguage()))
            {
              if (this.editPurpose == null || (int) this.editPurpose.SubSetID != (int) subset.ID)
                continue;
            }
            string subsetShortKey = subset.GetSubsetShortKey();
            if (!this.comboBoxWithHeadlineMaterial.Items.ContainsKey(subsetShortKey))
            {
              this.comboBoxWithHeadlineMaterial.Items.Add(subsetShortKey, (object) subset);
              this.subsetShortKeys[subset.ID] = subsetShortKey;
            }
            else
            {
              for (int i = 1; i < 100; ++i)
              {
                string newKey = subsetShortKey + "(" + (object) i + ")";
                if (!this.comboBoxWithHeadlineMaterial.Items.ContainsKey(newKey))
                {
                  this.comboBoxWithHeadlineMaterial.Items.Add(subsetShortKey + "(" + (object) i + ")", (object) subset);
                  this.subsetShortKeys[subset.ID] = subsetShortKey + "(" + (object) i + ")";
                  break;
                }
              }
            }
          }
        }
        // The previous selection is looked up by its plain short key; if that key is gone, the
        // first path is selected, and an empty tree keeps no selection.
        if (selectedSubset != null)
        {
          if (this.comboBoxWithHeadlineMaterial.Items.ContainsKey(selectedSubset.GetSubsetShortKey()))
            this.comboBoxWithHeadlineMaterial.SelectedPath = selectedSubset.GetSubsetShortKey();
          else
            this.comboBoxWithHeadlineMaterial.SelectFirstPath();
        }
        else if (this.comboBoxWithHeadlineMaterial.Items.Count > 0)
          this.comboBoxWithHeadlineMaterial.SelectFirstPath();
        // In edit mode the material of an electric purpose cannot be changed; for pipe and duct it
        // stays editable.
        if (!this.isAddMode)
          this.comboBoxWithHeadlineMaterial.Enabled = !this.IsElectric();
      }
    }

    /// <summary>
    /// First resets every kind-dependent control to its default (enabled, visible, packing hidden),
    /// then applies the rules of the current kind. Finally it enables OK only if category, purpose
    /// type, name, the four pen settings and a material are all set and the name is in no used-name
    /// group. Example: if "Water" is in a group and the name box reads "Water", OK stays disabled
    /// until the name is changed.
    /// </summary>
    private void CheckInputValue()
    {
      this.buttonOK.Enabled = false;
      this.label2.Enabled = true;
      this.patternComboBox1.Enabled = true;
      this.label3.Enabled = true;
      this.widthComboBox1.Enabled = true;
      this.EnablePurposeAbbreviation(true);
      this.imageComboBoxSymbol.Visible = true;
      this.labelSymbol.Visible = true;
      this.labelSingleline.Visible = true;
      this.labelSeparatorSingleline.Visible = true;
      this.ShowPurposeSymbol(true);
      this.labelPacking.Visible = false;
      this.labelSeparatorPacking.Visible = false;
      this.textBoxWithHeadlinePackinLength.Visible = false;
      this.helpIcon1.Visible = false;
      this.checkBoxPacking.Visible = false;
      this.label10.Visible = false;
      this.buttonPackingAll.Visible = false;
      // Ducts use the section mark but none of the single-line minimum or slope options.
      if (this.IsDuct())
      {
        this.imageComboBoxSectionMark.Enabled = true;
        this.labelSectionMark.Enabled = true;
        this.checkBoxSingle.Enabled = false;
        this.labelSingle.Enabled = false;
        this.comboBoxWithHeadlineSingle.Enabled = false;
        this.checkBoxSlope.Enabled = false;
        this.comboBoxWithHeadlineSlope.Enabled = false;
        this.radioButtonSlopeNormal.Enabled = false;
        this.radioButtonSlopeReverse.Enabled = false;
      }
      else if (this.IsElectric())
      {
        // For electric, the single-line pattern and width stay enabled only when the selected
        // material is an electric pipe or cable-pipe subset; with no material they are disabled.
        PartsSubSet selectPartsSubset = this.GetSelectPartsSubset();
        if (selectPartsSubset == null || !selectPartsSubset.IsElPipe() && !selectPartsSubset.IsElCablePipe())
        {
          this.label2.Enabled = false;
          this.patternComboBox1.Enabled = false;
          this.label3.Enabled = false;
          this.widthComboBox1.Enabled = false;
        }
        // Electric purposes hide the abbreviation, the single-line symbol and the purpose mark
        // entirely.
        this.EnablePurposeAbbreviation(false);
        this.imageComboBoxSymbol.Visible = false;
        this.labelSymbol.Visible = false;
        this.labelSingleline.Visible = false;
        this.labelSeparatorSingleline.Visible = false;
        this.ShowPurposeSymbol(false);
        this.imageComboBoxSectionMark.Enabled = false;
        this.labelSectionMark.Enabled = false;
        this.checkBoxSingle.Enabled = false;
        this.labelSingle.Enabled = false;
        this.comboBoxWithHeadlineSingle.Enabled = false;
        this.checkBoxSlope.Enabled = false;
        this.comboBoxWithHeadlineSlope.Enabled = false;
        this.radioButtonSlopeNormal.Enabled = false;
        this.radioButtonSlopeReverse.Enabled = false;
      }
      else if (IsPipe())
      {
        this.imageComboBoxSectionMark.Enabled = false;
        this.labelSectionMark.Enabled = false;
        PartsSubSet selectPartsSubset = this.GetSelectPartsSubset();
        // When the selected subset's first pipe is a refrigerant pipe, the single-line minimum is
        // switched off; a subset with no pipes counts as non-refrigerant.
        if (selectPartsSubset != null && selectPartsSubset.Pipes != null && selectPartsSubset.Pipes.Count > 0 && selectPartsSubset.Pipes[0].IsRefrigerantPipe())
          this.checkBoxSingle.Enabled = false;
        else
          this.checkBoxSingle.Enabled = true;
        this.checkBoxSlope.Enabled = true;
        // While the single-line check is usable, each value box follows its own check box. When it
        // is disabled (refrigerant), the slope box is disabled too, even though the slope check
        // box itself stays enabled.
        if (this.checkBoxSingle.Enabled)
        {
          this.labelSingle.Enabled = this.checkBoxSingle.Checked;
          this.comboBoxWithHeadlineSingle.Enabled = this.checkBoxSingle.Checked;
          this.comboBoxWithHeadlineSlope.Enabled = this.checkBoxSlope.Checked;
        }
        else
        {
          this.labelSingle.Enabled = false;
          this.comboBoxWithHeadlineSingle.Enabled = false;
          this.comboBoxWithHeadlineSlope.Enabled = false;
        }
        this.UpdateSlopeRadioButtonEnabled();
        // Packing options are only shown for pipes; every other kind keeps them hidden from the
        // reset above.
        this.labelPacking.Visible = true;
        this.labelSeparatorPacking.Visible = true;
        this.textBoxWithHeadlinePackinLength.Visible = true;
        this.helpIcon1.Visible = true;
        this.checkBoxPacking.Visible = true;
        this.label10.Visible = true;
        this.buttonPackingAll.Visible = true;
      }
      // Applies to every kind, so the packing length follows its check box even while hidden.
      this.textBoxWithHeadlinePackinLength.Enabled = this.checkBoxPacking.Checked;
      this.helpIcon1.Enabled = this.checkBoxPacking.Checked;
      // Any missing required value returns early and leaves OK disabled from the first step; the
      // pen values must be positive and the material ID non-zero.
      if (string.IsNullOrEmpty(this.Category) || string.IsNullOrEmpty(this.PurposeType) || (string.IsNullOrEmpty(this.PurposeName) || this.PenColor <= (short) 0 || (this.PenWidth <= (short) 0 || this.SinglePenPattern <= (short) 0) || (this.SinglePenWidth <= (short) 0 || this.PartsSubSetID <= 0U)))
        return;
      foreach (Tuple<string, StringCollection> tuple in this.usednames)
      {
        if (tuple.Item2 != null && tuple.Item2.Contains(this.PurposeName))
          return;
      }
      this.buttonOK.Enabled = true;
    }

    /// <summary>
    /// Rebuilds the single-line symbol list from the duct list or the general list, depending on
    /// the kind. Each entry shows the value list name and uses the image keyed
    /// "Facility.PurposeSymbol." plus its value; a missing list leaves the combo empty.
    /// </summary>
    private void SetSymbolComboBox()
    {
      this.imageComboBoxSymbol.Items.Clear();
      if (this.IsDuct())
      {
        ValueList symbols = ValleLia.Application.ValueLists["PurposeEditDialog.DuctSymbol"];
        if (symbols != null)
        {
          foreach (ValueListItem name in (List<ValueListItem>) symbols)
            this.imageComboBoxSymbol.AddItem((object) name.Name, "Facility.PurposeSymbol." + name.Value, (object) null);
        }
      }
      else
      {
        ValueList symbols = ValleLia.Application.ValueLists["PurposeEditDialog.Symbol"];
        if (symbols != null)
        {
          foreach (ValueListItem name in (List<ValueListItem>) symbols)
            this.imageComboBoxSymbol.AddItem((object) name.Name, "Facility.PurposeSymbol." + name.Value, (object) null);
        }
      }
    }

    /// <summary>
    /// Appends five fixed section marks without clearing first, so it must run only once; the
    /// constructor is its only caller.
    /// </summary>
    private void SetSectionMarkComboBox()
    {
      this.imageComboBoxSectionMark.AddItem((object) "なし", "DuctMark0", (object) null);
      this.imageComboBoxSectionMark.AddItem((object) "給気", "DuctMark1", (object) null);
      this.imageComboBoxSectionMark.AddItem((object) "還気・排気", "DuctMark2", (object) null);
      this.imageComboBoxSectionMark.AddItem((object) "外気", "DuctMark3", (object) null);
      this.imageComboBoxSectionMark.AddItem((object) "排煙", "DuctMark4", (object) null);
    }

    /// <summary>
    /// Rebuilds the matching-purpose list from CEQPurposeList, keeping entries of the current kind
    /// whose VersionE is at least 5.0. Each item shows "SubKind ― BeBridgeName" (just the name when
    /// there is no sub kind) and carries BeBridgeCode5 as its value. With no kind the list stays
    /// empty, and electric uses a different label.
    /// </summary>
    private void SetBeBridgeComboBox()
    {
      this.comboBoxWithHeadlineBeBridge.Items.Clear();
      string kind = "";
      this.comboBoxWithHeadlineBeBridge.LabelText = "対応する用途";
      if (this.IsPipe())
        kind = "配管";
      else if (this.IsDuct())
        kind = "ダクト";
      else if (this.IsElectric())
      {
        kind = "電気";
        this.comboBoxWithHeadlineBeBridge.LabelText = "対応する工事項目";
      }
      foreach (CEQPurpose purpose in (IEnumerable<CEQPurpose>) ValleLia.Application.CEQPurposeList)
      {
        if (!string.IsNullOrEmpty(kind) && !(kind != purpose.Kind) && 5.0 <= purpose.VersionE)
        {
          string beBridgeName = purpose.SubKind;
          if (!string.IsNullOrEmpty(beBridgeName))
            beBridgeName = beBridgeName + " ― ";
          string str = beBridgeName + purpose.BeBridgeName;
          ValueListItem valueListItem = new ValueListItem(str, purpose.BeBridgeCode5);
          this.comboBoxWithHeadlineBeBridge.Items.Add((object) valueListItem);
        }
      }
    }

    /// <summary>
    /// Fills the purpose mark combo from the PurposeSymbol list, taking each entry's image from the
    /// PurposeMarkImage list by the same name. Nothing is added when sheets is null or either list
    /// is missing.
    /// </summary>
    private void SetCodePartsPathComboBox()
    {
      this.imageComboBoxPurposeMark.Items.Clear();
      if (this.sheets == null)
        return;
      ValueList patePurposes = ValleLia.Application.ValueLists["OptionPurposeEditDialog.PurposeSymbol"];
      ValueList markImages = ValleLia.Application.ValueLists["PurposeMarkImage"];
      if (patePurposes != null && markImages != null)
      {
        for (int i = 0; i < patePurposes.Count; ++i)
        {
          string name = patePurposes[i].Name;
          string image = markImages.get_ValueOfName(name);
          this.imageComboBoxPurposeMark.AddItem((object) name, "Facility.PurposeMark." + image, (object) null);
        }
      }
    }

    /// <summary>
    /// Disabling also disables the text box. Enabling hands the text box back to its radio, so it
    /// is editable only while the text option is chosen.
    /// </summary>
    private void EnablePurposeAbbreviation(Boolean enabled)
    {
      this.label24.Enabled = enabled;
      this.radioButtonSystemPurpose.Enabled = enabled;
      this.radioButtonText.Enabled = enabled;
      if (enabled)
        this.UpdatePurposeAbbreviationByCheckState();
      else
        this.textBoxWithUnitText.Enabled = false;
    }

    /// <summary>
    /// Only toggles visibility; when shown, the mark combo's enabled state is re-derived from the
    /// mark radio.
    /// </summary>
    private void ShowPurposeSymbol(Boolean show)
    {
      this.label9.Visible = show;
      this.radioButtonPurposeCode.Visible = show;
      this.radioButtonMark.Visible = show;
      this.radioButtonNone.Visible = show;
      this.imageComboBoxPurposeMark.Visible = show;
      if (show)
        this.UpdatePurposeSymbolByCheckState();
    }

    /// <summary>
    /// The manual abbreviation box is editable only while its radio is chosen.
    /// </summary>
    private void UpdatePurposeAbbreviationByCheckState()
    {
      this.textBoxWithUnitText.Enabled = this.radioButtonText.Checked;
    }

    /// <summary>
    /// The mark combo is usable only while the mark radio is chosen.
    /// </summary>
    private void UpdatePurposeSymbolByCheckState()
    {
      this.imageComboBoxPurposeMark.Enabled = this.radioButtonMark.Checked;
    }

    /// <summary>
    /// Showing the page inserts it at index 3, after the first three pages and before the design
    /// page if that is present, then swaps in the grid layout for the kind. Hiding it removes the
    /// page; the grids keep their rows.
    /// </summary>
    private void DisplayThermalInsulationTabPage(Boolean isDisplay)
    {
      if (isDisplay)
      {
        if (!this.tabControl1.Contains((Control) this.tabPage4))
        {
          TabPage tabPage = this.tabPage4;
          this.tabControl1.TabPages.Insert(3, tabPage);
        }
        this.DisplayDataGridView();
      }
      else
      {
        if (!this.tabControl1.Contains((Control) this.tabPage4))
          return;
        TabPage tabPage = this.tabPage4;
        this.tabControl1.Controls.Remove((Control) tabPage);
      }
    }

    /// <summary>
    /// The design page is appended at the end when shown and removed when hidden; nothing happens
    /// when it is already in the requested state.
    /// </summary>
    private void DisplayDesignTabPage(Boolean isDisplay)
    {
      if (isDisplay)
      {
        if (!this.tabControl1.Contains((Control) this.tabPage5))
        {
          TabPage tabPage = this.tabPage5;
          this.tabControl1.Controls.Add((Control) tabPage);
        }
      }
      else
      {
        if (!this.tabControl1.Contains((Control) this.tabPage5))
          return;
        TabPage tabPage = this.tabPage5;
        this.tabControl1.Controls.Remove((Control) tabPage);
      }
    }

    /// <summary>
    /// Only in add mode: resets the insulation flag and grids to the defaults of the chosen purpose
    /// item, looked up by its thermal insulation key. Pipes fill the single grid; ducts fill both
    /// duct-side grids from the same defaults. Returns quietly when the category or item cannot be
    /// found.
    /// </summary>
    private void SetAddInsulationTabPage()
    {
      if (!this.isAddMode)
        return;
      PurposeCategory category = ValleLia.Application.PurposeList[this.Category];
      if (category == null)
        return;
      PurposeItem purposeItem = category.GetPurposeItemToDisplayName(this.comboBoxWithHeadlinePurpose.Text);
      if (purposeItem == null)
        return;
      this.IsAddThermalInsulationThickness = PurposeThermalInsulationTable.GetDefalutIsAddInsulation(purposeItem.ThermalInsulationKey);
      if (this.IsPipe())
      {
        this.InitDataGridView(purposeItem, this.dataGridViewPipe);
      }
      else
      {
        if (!this.IsDuct())
          return;
        this.InitDataGridView(purposeItem, this.dataGridViewPipeDuct);
        this.InitDataGridView(purposeItem, this.dataGridViewDuct);
      }
    }

    /// <summary>
    /// Only in edit mode: copies the purpose's insulation flag and tables into the grids, then runs
    /// the radio handler so the enabled state matches the loaded flag.
    /// </summary>
    private void SetEditInsulationTabPage(Purpose purpose)
    {
      if (this.isAddMode || purpose == null)
        return;
      Boolean addInsulationThickness = purpose.IsAddThermalInsulationThickness;
      if (this.IsAddThermalInsulationThickness != addInsulationThickness)
        this.IsAddThermalInsulationThickness = addInsulationThickness;
      if (purpose.IsPipe())
      {
        this.SetEditDataGridViewPipe(purpose, this.dataGridViewPipe);
      }
      else if (purpose.IsDuct())
      {
        this.SetEditDataGridViewPipe(purpose, this.dataGridViewPipeDuct);
        this.SetEditDataGridViewDuct(purpose, this.dataGridViewDuct);
      }
      this.radioButtonThermalInsulation_CheckedChanged((object) null, (EventArgs) null);
    }

    /// <summary>
    /// Pipes show the single grid directly on the page. Ducts show the inner tab control with its
    /// pipe and duct grids and remove the single grid. Other kinds change nothing, and nothing
    /// happens while the insulation page is not in tabControl1.
    /// </summary>
    private void DisplayDataGridView()
    {
      DataGridView dataGridView;
      if (!this.tabControl1.Controls.Contains((Control) this.tabPage4))
        return;
      if (this.IsPipe())
      {
        if (!this.tabPage4.Controls.Contains((Control) this.dataGridViewPipe))
        {
          DataGridView control = this.dataGridViewPipe;
          this.tabPage4.Controls.Add((Control) control);
        }
        if (!this.tabPage4.Controls.Contains((Control) this.tabControl2))
          return;
        TabControl tabControl = this.tabControl2;
        this.tabPage4.Controls.Remove((Control) tabControl);
      }
      else
      {
        if (!this.IsDuct())
          return;
        if (!this.tabPage4.Controls.Contains((Control) this.tabControl2))
        {
          TabControl tabControl = this.tabControl2;
          this.tabPage4.Controls.Add((Control) tabControl);
        }
        if (!this.tabPage4.Controls.Contains((Control) this.dataGridViewPipe))
          return;
        dataGridView = this.dataGridViewPipe;
        this.tabPage4.Controls.Remove((Control) dataGridView);
      }
    }

    /// <summary>
    /// Fills the grid with the default size-to-thickness pairs, then always ends with the over-size
    /// row ("それ以上") that holds the thickness for larger sizes. The closing, reflection, edit and
    /// delete code all rely on that last row being the over-size row.
    /// </summary>
    private void InitDataGridView(PurposeItem item, DataGridView datagridView)
    {
      datagridView.Rows.Clear();
      if (item == null)
        return;
      Dictionary<double, double> defaults = PurposeThermalInsulationTable.GetDefalutSizeInsulationDic(item.ThermalInsulationKey);
      foreach (double key in defaults.Keys)
      {
        int index = datagridView.Rows.Add();
        datagridView[0, index].Value = (object) key;
        datagridView[1, index].Value = (object) defaults[key];
      }
      int lastIndex = datagridView.Rows.Add();
      string size = "それ以上";
      datagridView[0, lastIndex].Value = (object) size;
      int thermalInsulationKey = item.ThermalInsulationKey;
      double defalutOverSizeInsulation = PurposeThermalInsulationTable.GetDefalutOverSizeInsulation(thermalInsulationKey);
      datagridView[1, lastIndex].Value = (object) defalutOverSizeInsulation;
    }

    /// <summary>
    /// Rebuilds the grid from the purpose's pipe table plus the closing over-size row. The duct
    /// variant below does the same with the duct table.
    /// </summary>
    private void SetEditDataGridViewPipe(Purpose purpose, DataGridView datagridView)
    {
      datagridView.Rows.Clear();
      foreach (double key in purpose.PipeThermalInsulationThicknessDic.Keys)
      {
        int index = datagridView.Rows.Add();
        datagridView[0, index].Value = (object) key;
        datagridView[1, index].Value = (object) purpose.PipeThermalInsulationThicknessDic[key];
      }
      int lastIndex = datagridView.Rows.Add();
      string size = "それ以上";
      datagridView[0, lastIndex].Value = (object) size;
      datagridView[1, lastIndex].Value = (object) purpose.OverSizePipeThermalInsulationThickness;
    }

    private void SetEditDataGridViewDuct(Purpose purpose, DataGridView datagridView)
    {
      datagridView.Rows.Clear();
      foreach (double key in purpose.DuctThermalInsulationThicknessDic.Keys)
      {
        int index = datagridView.Rows.Add();
        datagridView[0, index].Value = (object) key;
        datagridView[1, index].Value = (object) purpose.DuctThermalInsulationThicknessDic[key];
      }
      int lastIndex = datagridView.Rows.Add();
      string size = "それ以上";
      datagridView[0, lastIndex].Value = (object) size;
      datagridView[1, lastIndex].Value = (object) purpose.OverSizeDuctThermalInsulationThickness;
    }

    private List<double> GetValuesFromSizeColumn(DataGridView dataGridView)
    {
      List<double> list = new List<double>();
      for (int i = 0; i < dataGridView.RowCount; ++i)
      {
        if (dataGridView[0, i] != null)
          list.Add(StringConvert.ToDouble(dataGridView[0, i].Value.ToString()));
      }
      return list;
    }

    /// <summary>
    /// Sorts the size rows by size, then by thickness, keeps the over-size row last, and rewrites
    /// every value as a string. Example: rows 50/20, 25/15 and the over-size row with 30 become
    /// 25/15, 50/20 and the over-size row with 30. A grid with a single row is left as is.
    /// </summary>
    private void SortDataGridView(DataGridView datagridView)
    {
      if (datagridView == null || datagridView.Rows.Count == 1)
        return;
      List<Tuple<double, double>> list = new List<Tuple<double, double>>();
      double thicknessOverSize = 0.0;
      for (int i = 0; i < datagridView.RowCount; ++i)
      {
        if (datagridView[0, i].Value != null)
        {
          string str = "それ以上";
          if (datagridView[0, i].Value.ToString() == str)
            thicknessOverSize = StringConvert.ToDouble(datagridView[1, i].Value.ToString());
          else
            list.Add(new Tuple<double, double>(StringConvert.ToDouble(datagridView[0, i].Value.ToString()), StringConvert.ToDouble(datagridView[1, i].Value.ToString())));
        }
      }
      list.Sort();
      datagridView.Rows.Clear();
      datagridView.Rows.Add(list.Count);
      for (int index = 0; index < list.Count; ++index)
      {
        double sizeValue = list[index].Item1;
        datagridView[0, index].Value = (object) sizeValue.ToString();
        double thicknessValue = list[index].Item2;
        datagridView[1, index].Value = (object) thicknessValue.ToString();
      }
      object[] overSizeRow = new object[2];
      overSizeRow[0] = (object) "それ以上";
      double overSizeValue = thicknessOverSize;
      overSizeRow[1] = (object) overSizeValue.ToString();
      datagridView.Rows.Add(overSizeRow);
    }

    /// <summary>
    /// Stored subset name to display text: subset name to list name, then symbol key to language
    /// name.
    /// </summary>
    private string InImageComboBoxSymbolText(string text)
    {
      return string.IsNullOrEmpty(text) ? "" : ValleLia.Tools.PurposeList.SymbolKeyNameToLanguageName(ValleLia.Tools.PurposeList.SymbolSubSetNameToListName(text));
    }

    /// <summary>
    /// The inverse of InImageComboBoxSymbolText, from display text back to the stored subset name.
    /// </summary>
    private string OutImageComboBoxSymbolText(string text)
    {
      return string.IsNullOrEmpty(text) ? "" : ValleLia.Tools.PurposeList.ListNameToSymbolSubSetName(ValleLia.Tools.PurposeList.LanguageNameToSymbolKeyName(text));
    }

    /// <summary>
    /// The first category whose display name matches the combo decides the kind; with no match all
    /// three kind tests return false.
    /// </summary>
    private Boolean IsPipe()
    {
      foreach (PurposeCategory category in (IEnumerable) ValleLia.Application.PurposeList)
      {
        if (category.DisplayGroupName == this.comboBoxWithHeadlineCategory.Text)
          return category.Kind == "配管";
      }
      return false;
    }

    private Boolean IsDuct()
    {
      foreach (PurposeCategory category in (IEnumerable) ValleLia.Application.PurposeList)
      {
        if (category.DisplayGroupName == this.comboBoxWithHeadlineCategory.Text)
          return category.Kind == "ダクト";
      }
      return false;
    }

    private Boolean IsElectric()
    {
      foreach (PurposeCategory category in (IEnumerable) ValleLia.Application.PurposeList)
      {
        if (category.DisplayGroupName == this.comboBoxWithHeadlineCategory.Text)
          return category.Kind == "電気";
      }
      return false;
    }

    /// <summary>
    /// Linear search by ID; returns null when the list is null or the ID is absent.
    /// </summary>
    private PartsSubSet GetPartsSubset(UInt32 id)
    {
      if (this.partsSubSets == null)
        return (PartsSubSet) null;
      foreach (PartsSubSet partsSubSet in this.partsSubSets)
      {
        if ((int) partsSubSet.ID == (int) id)
          return partsSubSet;
      }
      return (PartsSubSet) null;
    }

    private PartsSubSet GetSelectPartsSubset()
    {
      return this.comboBoxWithHeadlineMaterial.SelectedObject == null ? (PartsSubSet) null : this.comboBoxWithHeadlineMaterial.SelectedObject as PartsSubSet;
    }

    /// <summary>
    /// Acts only while the "none" mark radio is checked. When the purpose item has no code but has
    /// a purpose symbol, the mark combo is set to that symbol's display name without changing the
    /// radio.
    /// </summary>
    private void GetPurposeDefault()
    {
      if (!this.radioButtonNone.Checked)
        return;
      ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadline = this.comboBoxWithHeadlineCategory;
      PurposeCategory category = ValleLia.Application.PurposeList[comboBoxWithHeadline.Text];
      if (category == null)
        return;
      PurposeItem purposeItem = category[this.comboBoxWithHeadlinePurpose.Text];
      if (purposeItem != null && string.IsNullOrEmpty(purposeItem.Code) && !string.IsNullOrEmpty(purposeItem.PurposeSymbol))
      {
        ValueList vpps = ValleLia.Application.ValueLists["OptionPurposeEditDialog.PurposeSymbol"];
        if (vpps != null)
          this.imageComboBoxPurposeMark.Text = vpps.get_NameOfValue(purposeItem.PurposeSymbol);
        else
          this.imageComboBoxPurposeMark.Text = purposeItem.PurposeSymbol;
      }
    }

    /// <summary>
    /// For each plan-size combo with no list selection whose value is zero or less, or any value
    /// when the size is a pipe type, this takes the first listed value greater than the current
    /// one. If none is greater, it takes the last listed value. Example: list 20, 25, 32 and value
    /// 22 gives 25; value 40 gives 32. The third combo uses the inverted test to return early.
    /// </summary>
    private void SetNearSize()
    {
      Size size = this.Size;
      bool isPipeSize = false;
      if (size != null)
      {
        isPipeSize = size.IsPipeType() || size.IsRefrigerantPipeType();
      }
      double nearValue = 0.0;
      if (this.comboBoxWithHeadlinePlanSize1.SelectedIndex < 0 && (this.comboBoxWithHeadlinePlanSize1.ValueDouble <= 0.0 || isPipeSize) && this.comboBoxWithHeadlinePlanSize1.Items.Count > 0)
      {
        for (int index = 0; index < this.comboBoxWithHeadlinePlanSize1.Items.Count; ++index)
        {
          string s = this.comboBoxWithHeadlinePlanSize1.Items[index] as string;
          if (!string.IsNullOrEmpty(s))
          {
            nearValue = StringConvert.ToDouble(s);
            if (this.comboBoxWithHeadlinePlanSize1.ValueDouble < nearValue)
              break;
          }
        }
        this.comboBoxWithHeadlinePlanSize1.ValueDouble = nearValue;
      }
      if (this.comboBoxWithHeadlinePlanSize2.SelectedIndex < 0 && (this.comboBoxWithHeadlinePlanSize2.ValueDouble <= 0.0 || isPipeSize) && this.comboBoxWithHeadlinePlanSize2.Items.Count > 0)
      {
        for (int index = 0; index < this.comboBoxWithHeadlinePlanSize2.Items.Count; ++index)
        {
          string s = this.comboBoxWithHeadlinePlanSize2.Items[index] as string;
          if (!string.IsNullOrEmpty(s))
          {
            nearValue = StringConvert.ToDouble(s);
            if (this.comboBoxWithHeadlinePlanSize2.ValueDouble < nearValue)
              break;
          }
        }
        this.comboBoxWithHeadlinePlanSize2.ValueDouble = nearValue;
      }
      if (this.comboBoxWithHeadlinePlanSize3.SelectedIndex >= 0 || (this.comboBoxWithHeadlinePlanSize3.ValueDouble > 0.0 && !isPipeSize) || this.comboBoxWithHeadlinePlanSize3.Items.Count <= 0)
        return;
      for (int index = 0; index < this.comboBoxWithHeadlinePlanSize3.Items.Count; ++index)
      {
        string s = this.comboBoxWithHeadlinePlanSize3.Items[index] as string;
        if (!string.IsNullOrEmpty(s))
        {
          nearValue = StringConvert.ToDouble(s);
          if (this.comboBoxWithHeadlinePlanSize3.ValueDouble < nearValue)
            break;
        }
      }
      this.comboBoxWithHeadlinePlanSize3.ValueDouble = nearValue;
    }

    private void UpdateSlopeRadioButtonEnabled()
    {
      if (!this.IsPipe())
        return;
      // Evaluates the slope text as an expression; the reverse and normal radios are usable only
      // when a non-zero slope is active and the single-line option is enabled.
      double slopeValue = StringConvert.Calculate(this.comboBoxWithHeadlineSlope.Text);
      if (this.checkBoxSingle.Enabled && this.checkBoxSlope.Checked && slopeValue != 0.0)
      {
        this.radioButtonSlopeNormal.Enabled = true;
        this.radioButtonSlopeReverse.Enabled = true;
      }
      else
      {
        this.radioButtonSlopeNormal.Enabled = false;
        this.radioButtonSlopeReverse.Enabled = false;
      }
    }

    /// <summary>
    /// Copies every setting into the argument. Electric purposes send no code, mark or quote.
    /// Otherwise the abbreviation and mark radios decide which of manual code, quote flag and mark
    /// path are sent. Sizes are snapped with SetNearSize before Size is read, and both insulation
    /// tables are copied into new dictionaries.
    /// </summary>
    public void SetPurposeArg(PurposeConfigureDialog.PurposeArg e)
    {
      e.JointMarkSubSet = this.JointMarkSubSet;
      e.Category = this.Category;
      e.PurposeType = this.PurposeType;
      if (this.IsElectric())
      {
        e.ManualCode = "";
        e.QuoteCode = false;
        e.CodePartsPath = "";
      }
      else
      {
        if (this.SystemPurposeAsCode)
          e.ManualCode = "";
        else
          e.ManualCode = this.ManualCode;
        if (this.radioButtonMark.Checked)
        {
          e.QuoteCode = false;
          e.CodePartsPath = this.CodePartsPath;
        }
        else if (this.radioButtonPurposeCode.Checked)
        {
          e.QuoteCode = true;
          e.CodePartsPath = "";
        }
        else
        {
          e.QuoteCode = false;
          e.CodePartsPath = "";
        }
      }
      e.PenColor = this.PenColor;
      e.PenWidth = this.PenWidth;
      e.SinglePenPattern = this.SinglePenPattern;
      e.SinglePenWidth = this.SinglePenWidth;
      e.PartsSubSetID = this.PartsSubSetID;
      e.BeBridgeCode = this.BeBridgeCode;
      e.SectionMarkType = this.SectionMarkType;
      e.FlowDirection = this.FlowDirection;
      e.Name = this.PurposeName;
      e.PackingLength = this.PackingLength;
      e.UsePacking = this.UsePacking;
      this.SetNearSize();
      e.Size = this.Size;
      e.Height = this.Height;
      e.IsAddThermalInsulationThickness = this.IsAddThermalInsulationThickness;
      e.PipeThermalInsulationThicknessDic = new Dictionary<double, double>();
      foreach (double key in this.PipeThermalInsulationThicknessDic.Keys)
        e.PipeThermalInsulationThicknessDic[key] = this.PipeThermalInsulationThicknessDic[key];
      e.DuctThermalInsulationThicknessDic = new Dictionary<double, double>();
      foreach (double key in this.DuctThermalInsulationThicknessDic.Keys)
        e.DuctThermalInsulationThicknessDic[key] = this.DuctThermalInsulationThicknessDic[key];
      e.OverSizePipeThermalInsulationThickness = this.OverSizePipeThermalInsulationThickness;
      e.OverSizeDuctThermalInsulationThickness = this.OverSizeDuctThermalInsulationThickness;
      // Options exist only while active: a positive single-line minimum, a non-empty slope or a
      // ticked slope box adds its key, and the inactive case removes any key left in the argument.
      if (this.DoubleMinimum > 0.0)
      {
        string KeyName = "DoubleMinimum";
        e.Options.set_Double(KeyName, this.DoubleMinimum);
      }
      else if (e.Options.ContainsKey("DoubleMinimum"))
        e.Options.Remove("DoubleMinimum");
      if (!string.IsNullOrEmpty(this.Slope))
      {
        string KeyName = "Slope";
        e.Options.set_String(KeyName, this.Slope);
      }
      else if (e.Options.ContainsKey("Slope"))
        e.Options.Remove("Slope");
      if (this.checkBoxSlope.Checked)
      {
        string KeyName = "SlopeReverse";
        e.Options.set_Boolean(KeyName, this.SlopeReverse);
      }
      else
      {
        if (!e.Options.ContainsKey("SlopeReverse"))
          return;
        e.Options.Remove("SlopeReverse");
      }
    }

    /// <summary>
    /// Loads a stored purpose into the controls. Category goes first because purpose types and
    /// materials depend on it. The purpose handler then applies the item defaults, and the stored
    /// values overwrite them. The name gets "(2)", "(3)" and so on while it is in a used-name
    /// group; the counter is not reset between groups.
    /// </summary>
    public void SetPurpose(Purpose purpose)
    {
      this.Category = purpose.Category;
      if (!String.IsNullOrEmpty(purpose.PurposeType))
        this.PurposeType = purpose.PurposeType;
      else
        this.PurposeType = purpose.Name;
      // Run directly so the symbol, bridge and default values exist before the stored values
      // replace them; it also resets the name, which is set again below.
      this.comboBoxWithHeadlinePurpose_SelectedIndexChanged((object) this, (EventArgs) null);
      this.PurposeName = purpose.Name;
      int suffix = 2;
      foreach (Tuple<string, StringCollection> tuple in this.usednames)
      {
        StringCollection purposeNames = tuple.Item2;
        if (purposeNames != null && purposeNames.Contains(this.PurposeName))
        {
          do
          {
            this.PurposeName = purpose.Name + "(" + (object) suffix + ")";
            ++suffix;
          }
          while (purposeNames.Contains(this.PurposeName));
        }
      }
      this.PenColor = purpose.PenColor;
      this.PenWidth = purpose.PenWidth;
      this.SinglePenPattern = purpose.SinglePenPattern;
      this.SinglePenWidth = purpose.SinglePenWidth;
      // The material tree is rebuilt before the subset ID is selected, because the ID setter looks
      // up keys that the rebuild creates.
      this.SetPartsSubSetComboBox();
      this.PartsSubSetID = purpose.SubSetID;
      this.BeBridgeCode = purpose.BeBridgeCode5;
      this.SectionMarkType = purpose.SectionMarkType;
      this.FlowDirection = purpose.GetFlowDirectionText();
      // Starts from "none" for the mark. CodePartsPath then switches to mark when the path is
      // non-empty, and QuoteCode checks the code option when true, so "none" remains only when the
      // purpose has neither.
      this.radioButtonNone.Checked = true;
      this.ManualCode = purpose.ManualCode;
      if (string.IsNullOrEmpty(purpose.ManualCode))
        this.SystemPurposeAsCode = true;
      this.CodePartsPath = purpose.CodePartsPath;
      this.QuoteCode = purpose.QuoteCode;
      this.JointMarkSubSet = purpose.JointMarkSubSet;
      this.PackingLength = purpose.PackingLength;
      this.UsePacking = purpose.UsePacking;
      this.Size = purpose.Size;
      this.Height = purpose.Height;
      this.IsAddThermalInsulationThickness = purpose.IsAddThermalInsulationThickness;
      this.PipeThermalInsulationThicknessDic = purpose.PipeThermalInsulationThicknessDic;
      this.DuctThermalInsulationThicknessDic = purpose.DuctThermalInsulationThicknessDic;
      this.OverSizePipeThermalInsulationThickness = purpose.OverSizePipeThermalInsulationThickness;
      this.OverSizeDuctThermalInsulationThickness = purpose.OverSizeDuctThermalInsulationThickness;
      // Fills the mark from the purpose item only when the "none" radio survived the steps above.
      this.GetPurposeDefault();
      string doubleMinimumKey = "DoubleMinimum";
      // Options apply only when their key is present; an absent key leaves the control as the
      // defaults set it. The 100.0 and "" are the fallbacks passed to the option getters.
      if (purpose.Option.ContainsKey(doubleMinimumKey))
      {
        this.DoubleMinimum = purpose.Option.GetDouble(doubleMinimumKey, 100.0);
      }
      string slopeKey = "Slope";
      if (purpose.Option.ContainsKey(slopeKey))
      {
        string slope = purpose.Option.GetString(slopeKey, "");
        this.Slope = slope;
      }
      string slopeReverseKey = "SlopeReverse";
      if (!purpose.Option.ContainsKey(slopeReverseKey))
        return;
      Boolean slopeReverse = purpose.Option.GetBoolean(slopeReverseKey, false);
      this.SlopeReverse = slopeReverse;
    }

    /// <summary>
    /// Selects the first category so the category handler fills purpose types and materials for a
    /// new entry.
    /// </summary>
    public void NewItem()
    {
      this.comboBoxWithHeadlineCategory.SelectedIndex = 0;
    }

    /// <summary>
    /// Only in edit mode: limits categories to the purpose's kind, then loads its insulation grids.
    /// Rebuilding the category list clears the current selection.
    /// </summary>
    public void InitEditDialog(Purpose purpose)
    {
      if (this.isAddMode || purpose == null)
        return;
      this.SetEditCategoryComboBox(purpose);
      this.SetEditInsulationTabPage(purpose);
    }

    /// <summary>
    /// Applies pending bulk changes to other purposes. In edit mode the edited purpose itself (by
    /// reference) is skipped. Packing goes to every pipe purpose. The insulation snapshot goes to
    /// purposes whose name was picked; duct tables are copied only when the snapshot came from a
    /// duct category and the target is a duct. Nothing happens when neither bulk action was
    /// confirmed.
    /// </summary>
    public void ReflectPurposes(List<Purpose> purposes)
    {
      if (purposes == null || !this.updatePacking && !this.updateInsulation)
        return;
      foreach (Purpose purpose in purposes)
      {
        if (this.isAddMode || this.editPurpose != purpose)
        {
          if (this.updatePacking && purpose.IsPipe())
            purpose.UsePacking = this.allPackingUse;
          if (this.updateInsulation)
          {
            foreach (string reflectionName in (StringCollection) this.reflectionNames)
            {
              if (purpose.Name == reflectionName)
              {
                // The same snapshot dictionaries are assigned to every matched purpose.
                purpose.IsAddThermalInsulationThickness = this.reflection_IsAddThermalInsulationThickness;
                purpose.PipeThermalInsulationThicknessDic = this.reflection_PipeThermalInsulationThicknessDic;
                purpose.OverSizePipeThermalInsulationThickness = this.reflection_OverSizePipeThermalInsulationThickness;
                if (this.reflection_IsDuct && purpose.IsDuct())
                {
                  purpose.DuctThermalInsulationThicknessDic = this.reflection_DuctThermalInsulationThicknessDic;
                  purpose.OverSizeDuctThermalInsulationThickness = this.reflection_OverSizeDuctThermalInsulationThickness;
                  break;
                }
                break;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Copies the pen colours, widths, pattern and selected material to the layer only where they
    /// differ, and returns true if anything changed. With no material selected, the layer's subset
    /// ID is left alone.
    /// </summary>
    public Boolean UpdateLayer(Layer layerEntity)
    {
      Boolean updated = false;
      if ((int) layerEntity.PenColor != (int) this.PenColor)
      {
        layerEntity.PenColor = this.PenColor;
        updated = true;
      }
      if ((int) layerEntity.PenWidth != (int) this.PenWidth)
      {
        layerEntity.PenWidth = this.PenWidth;
        updated = true;
      }
      PartsSubSet selectPartsSubset = this.GetSelectPartsSubset();
      if (selectPartsSubset != null && (int) layerEntity.PartsSubSetID != (int) selectPartsSubset.ID)
      {
        layerEntity.PartsSubSetID = selectPartsSubset.ID;
        updated = true;
      }
      if ((int) layerEntity.SinglePenWidth != (int) this.SinglePenWidth)
      {
        layerEntity.SinglePenWidth = this.SinglePenWidth;
        updated = true;
      }
      if ((int) layerEntity.SinglePenPattern != (int) this.SinglePenPattern)
      {
        layerEntity.SinglePenPattern = this.SinglePenPattern;
        updated = true;
      }
      return updated;
    }

    /// <summary>
    /// Raised by the layer-setting button; the dialog itself does not change layers.
    /// </summary>
    public event EventHandler LayerSettingButtonClick;

    /// <summary>
    /// On load, applies the edited purpose again and validates. It then restores the material
    /// drop-down size (default 340 by 370, skipped when either is not positive) and the collapsed
    /// tree nodes saved by FormClosed; empty and repeated names are dropped.
    /// </summary>
    public void PurposeEditDialog_Load(object sender, EventArgs e)
    {
      Purpose editPurpose = this.editPurpose;
      if (editPurpose != null)
        this.SetPurpose(editPurpose);
      this.CheckInputValue();
      int dropWidth = Application.Parameters.GetDots("CmdPanel.Facility.PurposeEditDialog.SubsetDropW", 340, true);
      int dropHeight = Application.Parameters.GetDots("CmdPanel.Facility.PurposeEditDialog.SubsetDropH", 370, true);
      if (dropWidth > 0 && dropHeight > 0)
      {
        System.Drawing.Size size = new System.Drawing.Size(dropWidth, dropHeight);
        this.comboBoxWithHeadlineMaterial.SetDropSize(size);
      }
      StringCollection collapseNames = new StringCollection();
      int collapseCount = Application.Parameters.GetInt32("CmdPanel.Facility.PurposeEditDialog.SubsetCollapse.Count", 0);
      for (int index = 0; index < collapseCount; ++index)
      {
        string empty = string.Empty;
        string collapseName = Application.Parameters.GetString("CmdPanel.Facility.PurposeEditDialog.SubsetCollapse." + (object) index, empty);
        if (!string.IsNullOrEmpty(collapseName))
        {
          if (!collapseNames.Contains(collapseName))
            collapseNames.Add(collapseName);
        }
      }
      this.comboBoxWithHeadlineMaterial.SetCollapseNames(collapseNames);
    }

    /// <summary>
    /// A category change shows the design page for every kind except electric and rebuilds the
    /// purpose type list. It keeps the purpose whose display name matches the combo text, or falls
    /// back to the first one. Then it rebuilds the materials and, once, loads the edited purpose.
    /// </summary>
    public void comboBoxWithHeadlineCategory_SelectedIndexChanged(object sender, EventArgs e)
    {
      Boolean showDesign = !this.IsElectric();
      this.DisplayDesignTabPage(showDesign);
      this.comboBoxWithHeadlinePurpose.Items.Clear();
      foreach (PurposeCategory category in (IEnumerable) ValleLia.Application.PurposeList)
      {
        if (category.DisplayGroupName == this.comboBoxWithHeadlineCategory.Text)
        {
          string itemText = this.comboBoxWithHeadlinePurpose.Text;
          foreach (PurposeItem purposeItem in category)
          {
            ValueListItem valueItem = new ValueListItem(purposeItem.DisplayName, purposeItem.Name);
            int itemIndex = this.comboBoxWithHeadlinePurpose.Items.Add((object) valueItem);
            if (purposeItem.DisplayName == itemText)
              this.comboBoxWithHeadlinePurpose.SelectedIndex = itemIndex;
          }
          if (this.comboBoxWithHeadlinePurpose.SelectedIndex < 0)
            this.comboBoxWithHeadlinePurpose.SelectedIndex = 0;
        }
      }
      // Materials depend on the kind of the new category, so the tree is rebuilt after the purpose
      // list.
      this.SetPartsSubSetComboBox();
      if (!this.initialized)
      {
        Purpose editPurpose = this.editPurpose;
        if (editPurpose != null)
        {
          this.SetPurpose(editPurpose);
          this.initialized = true;
        }
      }
      this.CheckInputValue();
    }

    /// <summary>
    /// Sets the name from the chosen purpose, adding "(2)", "(3)" and so on while it is in a
    /// used-name group. Rebuilds the symbol and bridge lists for the kind, then copies the purpose
    /// item's defaults: code or mark, symbol, pens, section mark, flow direction, bridge code and
    /// height. Finally it shows or hides the insulation page.
    /// </summary>
    public void comboBoxWithHeadlinePurpose_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.PurposeName = this.comboBoxWithHeadlinePurpose.Text;
      int suffix = 2;
      foreach (Tuple<string, StringCollection> tuple in this.usednames)
      {
        StringCollection purposeNames = tuple.Item2;
        if (purposeNames != null && purposeNames.Contains(this.PurposeName))
        {
          do
          {
            this.PurposeName = this.comboBoxWithHeadlinePurpose.Text + "(" + (object) suffix + ")";
            ++suffix;
          }
          while (purposeNames.Contains(this.PurposeName));
        }
      }
      this.SetSymbolComboBox();
      this.SetBeBridgeComboBox();
      PurposeCategory bpc = ValleLia.Application.PurposeList[this.Category];
      if (bpc == null)
        return;
      PurposeItem purposeItem = bpc.GetPurposeItemToDisplayName(this.comboBoxWithHeadlinePurpose.Text);
      if (purposeItem != null)
      {
        // A purpose code takes priority: it becomes the manual code and the code option is
        // selected. Otherwise a purpose symbol becomes the mark path with the system abbreviation.
        // An item with neither leaves both as they were.
        if (!string.IsNullOrEmpty(purposeItem.Code))
        {
          this.ManualCode = purposeItem.Code;
          this.QuoteCode = true;
        }
        else if (!string.IsNullOrEmpty(purposeItem.PurposeSymbol))
        {
          this.CodePartsPath = purposeItem.PurposeSymbol;
          this.SystemPurposeAsCode = true;
          this.QuoteCode = false;
        }
        // The symbol list treats five entries as its base. A sixth, refrigerant entry is appended
        // and locked for the refrigerant purpose, and removed again (as the last item) for any
        // other purpose.
        if (purposeItem.Name == "冷媒")
        {
          if (this.imageComboBoxSymbol.Items.Count < 6)
            this.imageComboBoxSymbol.AddItem((object) "冷媒", "Facility.PurposeSymbol.Refrigerant", (object) null);
          this.imageComboBoxSymbol.Text = this.InImageComboBoxSymbolText("冷媒");
          this.imageComboBoxSymbol.Enabled = false;
        }
        else
        {
          if (this.imageComboBoxSymbol.Items.Count > 5)
          {
            int index = this.imageComboBoxSymbol.Items.Count - 1;
            this.imageComboBoxSymbol.Items.RemoveAt(index);
          }
          string jointMarkSubSet = purposeItem.JointMarkSubSet;
          // Tests the raw subset name against the list items and falls back to the first symbol
          // when it is not found.
          if (this.imageComboBoxSymbol.Items.Contains((object) jointMarkSubSet))
            this.imageComboBoxSymbol.Text = this.InImageComboBoxSymbolText(purposeItem.JointMarkSubSet);
          else
            this.imageComboBoxSymbol.SelectedIndex = 0;
          this.imageComboBoxSymbol.Enabled = true;
        }
        this.patternComboBox1.PatternNo = purposeItem.SinglePenPattern;
        this.widthComboBox1.WidthNo = purposeItem.SinglePenWidth;
        if (purposeItem.SectionMark != (string) null)
          this.imageComboBoxSectionMark.Text = purposeItem.SectionMark;
        if (purposeItem.FlowDirection != (string) null)
          this.flowDirection = purposeItem.FlowDirection;
        this.colorComboBox1.ColorNo = purposeItem.PenColor;
        this.widthComboBoxDouble.WidthNo = purposeItem.PenWidth;
        this.BeBridgeCode = purposeItem.BeBridgeCode;
        this.Height = purposeItem.DesignHeight;
        // Insulation is shown for every kind except electric; only in add mode are the grids reset
        // to the purpose's defaults, so edit mode keeps the loaded tables.
        Boolean displayInsulation = bpc.Kind != "電気";
        this.DisplayThermalInsulationTabPage(displayInsulation);
        if (displayInsulation && this.isAddMode)
          this.SetAddInsulationTabPage();
      }
      this.CheckInputValue();
    }

    public void buttonOK_Click(object sender, EventArgs e) {}

    public void textBoxWithHeadlineName_TextChanged(object sender, EventArgs e)
    {
      this.CheckInputValue();
    }

    public void colorComboBox1_SelectedColorChanged(object sender, EventArgs e)
    {
      this.CheckInputValue();
    }

    /// <summary>
    /// Rebuilds the single-line size list and the plan-size lists from the selected material. Size
    /// types that are not pipe types replace the list with the size table for the default category.
    /// The second combo is shown unless the type is pipe or round duct, and the third only for
    /// three-pipe refrigerant. A subset without pipes leaves the lists as they were.
    /// </summary>
    public void comboBoxWithHeadlineMaterial_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.comboBoxWithHeadlineSingle.Items.Clear();
      PartsSubSet partsSubset = this.GetPartsSubset(this.PartsSubSetID);
      if (partsSubset != null && partsSubset.Pipes != null && partsSubset.Pipes.Count > 0)
      {
        List<string> sizeAll = partsSubset.GetSizeAll();
        if (sizeAll != null)
        {
          foreach (string str in sizeAll)
            this.comboBoxWithHeadlineSingle.Items.Add((object) str);
        }
        this.comboBoxWithHeadlinePlanSize1.Items.Clear();
        this.comboBoxWithHeadlinePlanSize2.Items.Clear();
        this.comboBoxWithHeadlinePlanSize3.Items.Clear();
        this.comboBoxWithHeadlinePlanSize2.Visible = false;
        this.comboBoxWithHeadlinePlanSize3.Visible = false;
        Size defaultPlanSize = partsSubset.GetDefaultPlanSize();
        if (defaultPlanSize != null && !Size.IsElCategory(defaultPlanSize.Category))
        {
          ValleLia.Entities.FacilityItems.SizeType sizeType = Size.GetSizeType(defaultPlanSize.Category);
          if (!Size.IsPipeType(sizeType) && sizeAll != null && sizeAll.Count > 0)
          {
            sizeAll = new List<string>();
            foreach (double sizeValue in ValleLia.Application.SizeTable.GetSizeArray(defaultPlanSize.Category))
              sizeAll.Add(sizeValue.ToString());
          }
          if (sizeAll != null)
          {
            foreach (string str in sizeAll)
              this.comboBoxWithHeadlinePlanSize1.Items.Add((object) str);
          }
          if (!Size.IsPipeType(sizeType) && !Size.IsCircleDuctType(sizeType))
          {
            this.comboBoxWithHeadlinePlanSize2.Visible = true;
            if (sizeAll != null)
            {
              foreach (string str in sizeAll)
                this.comboBoxWithHeadlinePlanSize2.Items.Add((object) str);
            }
            if (Size.IsRefrigerantPipe3Type(sizeType))
            {
              this.comboBoxWithHeadlinePlanSize3.Visible = true;
              if (sizeAll != null)
              {
                foreach (string str in sizeAll)
                  this.comboBoxWithHeadlinePlanSize3.Items.Add((object) str);
              }
            }
          }
          // Assigning the default size fills the plan combos and snaps them to the new lists
          // through SetNearSize.
          this.Size = defaultPlanSize;
        }
        // Validation here runs only for subsets with pipes.
        this.CheckInputValue();
      }
    }

    public void patternComboBox1_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.CheckInputValue();
    }

    public void widthComboBox1_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.CheckInputValue();
    }

    public void comboBoxWithHeadlinePressure_SelectedIndexChanged(
      object sender,
      EventArgs e)
    {
      this.CheckInputValue();
    }

    public void widthComboBoxDouble_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.CheckInputValue();
    }

    public void radioButtonSystemPurpose_CheckedChanged(object sender, EventArgs e)
    {
      this.UpdatePurposeAbbreviationByCheckState();
    }

    public void radioButtonText_CheckedChanged(object sender, EventArgs e)
    {
      this.UpdatePurposeAbbreviationByCheckState();
    }

    public void radioButtonPurposeCode_CheckedChanged(object sender, EventArgs e)
    {
      this.UpdatePurposeSymbolByCheckState();
    }

    public void radioButtonMark_CheckedChanged(object sender, EventArgs e)
    {
      this.UpdatePurposeSymbolByCheckState();
    }

    /// <summary>
    /// Saves the material drop-down size and collapsed node names for the next Load. While the
    /// insulation page is present, it reads the grids back: every row except the last becomes a
    /// size-to-thickness entry, and the last row's thickness becomes the over-size value. A
    /// repeated size keeps the later row's thickness.
    /// </summary>
    public void PurposeEditDialog_FormClosed(object sender, FormClosedEventArgs e)
    {
      System.Drawing.Size dropSize = this.comboBoxWithHeadlineMaterial.GetDropSize();
      ValleLia.Application.Parameters.SetDots("CmdPanel.Facility.PurposeEditDialog.SubsetDropW", dropSize.Width);
      ValleLia.Application.Parameters.SetDots("CmdPanel.Facility.PurposeEditDialog.SubsetDropH", dropSize.Height);
      StringCollection collapseNames = this.comboBoxWithHeadlineMaterial.GetCollapseNames();
      ValleLia.Application.Parameters.set_Int32("CmdPanel.Facility.PurposeEditDialog.SubsetCollapse.Count", collapseNames.Count);
      for (int index = 0; index < collapseNames.Count; ++index)
        ValleLia.Application.Parameters.set_String("CmdPanel.Facility.PurposeEditDialog.SubsetCollapse." + (object) index, collapseNames[index]);
      // Without the insulation page (electric) the dictionaries keep whatever SetPurpose copied
      // in.
      if (!this.tabControl1.Contains((Control) this.tabPage4))
        return;
      if (this.IsPipe())
      {
        this.pipeThermalInsulationThicknessDic = new Dictionary<double, double>();
        for (int rowIndex = 0; rowIndex < this.dataGridViewPipe.RowCount - 1; ++rowIndex)
          this.pipeThermalInsulationThicknessDic[StringConvert.ToDouble(this.dataGridViewPipe[0, rowIndex].Value.ToString())] = StringConvert.ToDouble(this.dataGridViewPipe[1, rowIndex].Value.ToString());
        int rowCount = this.dataGridViewPipe.RowCount;
        this.overSizePipeThermalInsulationThickness = StringConvert.ToDouble(this.dataGridViewPipe[1, rowCount - 1].Value.ToString());
      }
      else
      {
        if (!this.IsDuct())
          return;
        this.pipeThermalInsulationThicknessDic = new Dictionary<double, double>();
        for (int rowIndex = 0; rowIndex < this.dataGridViewPipeDuct.RowCount - 1; ++rowIndex)
          this.pipeThermalInsulationThicknessDic[StringConvert.ToDouble(this.dataGridViewPipeDuct[0, rowIndex].Value.ToString())] = StringConvert.ToDouble(this.dataGridViewPipeDuct[1, rowIndex].Value.ToString());
        int pipeRowCount = this.dataGridViewPipeDuct.RowCount;
        this.overSizePipeThermalInsulationThickness = StringConvert.ToDouble(this.dataGridViewPipeDuct[1, pipeRowCount - 1].Value.ToString());
        this.ductThermalInsulationThicknessDic = new Dictionary<double, double>();
        for (int rowIndex = 0; rowIndex < this.dataGridViewDuct.RowCount - 1; ++rowIndex)
          this.ductThermalInsulationThicknessDic[StringConvert.ToDouble(this.dataGridViewDuct[0, rowIndex].Value.ToString())] = StringConvert.ToDouble(this.dataGridViewDuct[1, rowIndex].Value.ToString());
        int ductRowCount = this.dataGridViewDuct.RowCount;
        this.overSizeDuctThermalInsulationThickness = StringConvert.ToDouble(this.dataGridViewDuct[1, ductRowCount - 1].Value.ToString());
      }
    }

    public void radioButtonNone_CheckedChanged(object sender, EventArgs e)
    {
      this.UpdatePurposeSymbolByCheckState();
    }

    public void checkBoxSingle_CheckedChanged(object sender, EventArgs e)
    {
      this.CheckInputValue();
    }

    public void checkBoxSlope_CheckedChanged(object sender, EventArgs e)
    {
      this.CheckInputValue();
    }

    public void imageComboBoxSymbol_SelectedIndexChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Only the enabled state changes; OK does not depend on packing, so no validation runs.
    /// </summary>
    public void checkBoxPacking_CheckedChanged(object sender, EventArgs e)
    {
      this.textBoxWithHeadlinePackinLength.Enabled = this.checkBoxPacking.Checked;
      this.helpIcon1.Enabled = this.checkBoxPacking.Checked;
    }

    /// <summary>
    /// Records the current packing flag for ReflectPurposes, which applies it to all pipe purposes.
    /// The message is shown now, although the change is made only when the caller runs
    /// ReflectPurposes.
    /// </summary>
    public void buttonPackingAll_Click(object sender, EventArgs e)
    {
      this.updatePacking = true;
      this.allPackingUse = this.UsePacking;
      ValleLia.Application.MessageBox.Show((IWin32Window) this, "すべての用途に[パッキンを入れる]の設定を反映しました。");
    }

    public void comboBoxWithHeadlineSlope_TextChanged(object sender, EventArgs e)
    {
      this.UpdateSlopeRadioButtonEnabled();
    }

    /// <summary>
    /// Picks the grid from the inner tab when the duct layout is present, otherwise the pipe grid,
    /// and passes the duct-grid flag to the thickness dialog. The new row is inserted at the
    /// current row, but the sort afterwards moves it to its size position and keeps the over-size
    /// row last.
    /// </summary>
    public void flatButtonAdd_ButtonClick(object sender, EventArgs e)
    {
      DataGridView datagridView;
      bool thicknessOverSize = false;
      if (this.tabControl1.Contains((Control) this.tabControl2))
      {
        if (this.tabControl2.SelectedIndex == 0)
        {
          datagridView = this.dataGridViewPipeDuct;
        }
        else
        {
          datagridView = this.dataGridViewDuct;
          thicknessOverSize = true;
        }
      }
      else
        datagridView = this.dataGridViewPipe;
      int rowIndex = datagridView.CurrentCell.RowIndex;
      if (rowIndex < 0)
        return;
      PurposeEditThermalInsulationThicknessDialog insulationThicknessDialog = new PurposeEditThermalInsulationThicknessDialog();
      insulationThicknessDialog.InitDialogAdd(this.GetValuesFromSizeColumn(datagridView), thicknessOverSize);
      if (insulationThicknessDialog.ShowDialog() != DialogResult.OK)
        return;
      datagridView.Rows.Insert(rowIndex, new object[0]);
      datagridView[0, rowIndex].Value = (object) insulationThicknessDialog.SizeText;
      datagridView[1, rowIndex].Value = (object) insulationThicknessDialog.ThicknessText;
      this.SortDataGridView(datagridView);
    }

    /// <summary>
    /// Picks the grid by kind and inner tab, edits the current row's size and thickness in the
    /// thickness dialog and re-sorts. The over-size row can be opened here as well; the dialog
    /// receives the existing sizes to check the input.
    /// </summary>
    public void flatButtonEdit_ButtonClick(object sender, EventArgs e)
    {
      DataGridView dataGridView = (DataGridView) null;
      bool thicknessOverSize = false;
      if (this.IsPipe())
        dataGridView = this.dataGridViewPipe;
      else if (this.IsDuct())
      {
        if (this.tabControl2.SelectedIndex == 0)
        {
          dataGridView = this.dataGridViewPipeDuct;
        }
        else
        {
          dataGridView = this.dataGridViewDuct;
          thicknessOverSize = true;
        }
      }
      if (dataGridView == null)
        return;
      int rowIndex = dataGridView.CurrentCell.RowIndex;
      if (rowIndex < 0)
        return;
      PurposeEditThermalInsulationThicknessDialog insulationThicknessDialog = new PurposeEditThermalInsulationThicknessDialog();
      insulationThicknessDialog.SizeText = dataGridView[0, rowIndex].Value.ToString();
      insulationThicknessDialog.ThicknessText = dataGridView[1, rowIndex].Value.ToString();
      insulationThicknessDialog.InitDialogEdit(this.GetValuesFromSizeColumn(dataGridView), thicknessOverSize);
      if (insulationThicknessDialog.ShowDialog() != DialogResult.OK)
        return;
      dataGridView[0, rowIndex].Value = (object) insulationThicknessDialog.SizeText;
      dataGridView[1, rowIndex].Value = (object) insulationThicknessDialog.ThicknessText;
      this.SortDataGridView(dataGridView);
    }

    /// <summary>
    /// Removes the current row of the grid chosen by kind and tab; the last, over-size row is
    /// protected so the tables always end with it.
    /// </summary>
    public void flatButtonDelete_ButtonClick(object sender, EventArgs e)
    {
      DataGridView dataGridView = (DataGridView) null;
      if (this.IsPipe())
        dataGridView = this.dataGridViewPipe;
      else if (this.IsDuct())
      {
        if (this.tabControl2.SelectedIndex == 0)
          dataGridView = this.dataGridViewPipeDuct;
        else
          dataGridView = this.dataGridViewDuct;
      }
      if (dataGridView == null)
        return;
      int rowIndex = dataGridView.CurrentCell.RowIndex;
      if (rowIndex < 0 || rowIndex == dataGridView.RowCount - 1)
        return;
      dataGridView.Rows.RemoveAt(rowIndex);
    }

    /// <summary>
    /// Enables the insulation buttons and grids only when thickness is added. Grid colours switch
    /// between window and gray so a disabled grid looks disabled. Contains searches nested
    /// controls, so each block runs only while its grid is actually on the visible insulation page.
    /// </summary>
    public void radioButtonThermalInsulation_CheckedChanged(object sender, EventArgs e)
    {
      Boolean addInsulationThickness = this.IsAddThermalInsulationThickness;
      this.label12.Enabled = addInsulationThickness;
      this.flatButtonAdd.Enabled = addInsulationThickness;
      this.flatButtonEdit.Enabled = addInsulationThickness;
      this.flatButtonDelete.Enabled = addInsulationThickness;
      if (this.tabControl1.Contains((Control) this.dataGridViewPipe))
      {
        this.dataGridViewPipe.Enabled = addInsulationThickness;
        if (addInsulationThickness)
        {
          this.dataGridViewPipe.DefaultCellStyle.ForeColor = SystemColors.WindowText;
          this.dataGridViewPipe.DefaultCellStyle.BackColor = SystemColors.Window;
          this.dataGridViewPipe.DefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
          this.dataGridViewPipe.DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
        }
        else
        {
          this.dataGridViewPipe.DefaultCellStyle.ForeColor = SystemColors.GrayText;
          this.dataGridViewPipe.DefaultCellStyle.BackColor = SystemColors.Control;
          this.dataGridViewPipe.DefaultCellStyle.SelectionForeColor = SystemColors.GrayText;
          this.dataGridViewPipe.DefaultCellStyle.SelectionBackColor = SystemColors.Control;
        }
      }
      if (!this.tabControl1.Contains((Control) this.tabControl2))
        return;
      this.dataGridViewPipeDuct.Enabled = addInsulationThickness;
      this.dataGridViewDuct.Enabled = addInsulationThickness;
      this.tabControl2.Enabled = addInsulationThickness;
      if (addInsulationThickness)
      {
        this.dataGridViewPipeDuct.DefaultCellStyle.ForeColor = SystemColors.WindowText;
        this.dataGridViewPipeDuct.DefaultCellStyle.BackColor = SystemColors.Window;
        this.dataGridViewPipeDuct.DefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
        this.dataGridViewPipeDuct.DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
      }
      else
      {
        this.dataGridViewPipeDuct.DefaultCellStyle.ForeColor = SystemColors.GrayText;
        this.dataGridViewPipeDuct.DefaultCellStyle.BackColor = SystemColors.Control;
        this.dataGridViewPipeDuct.DefaultCellStyle.SelectionForeColor = SystemColors.GrayText;
        this.dataGridViewPipeDuct.DefaultCellStyle.SelectionBackColor = SystemColors.Control;
      }
    }

    /// <summary>
    /// A double-click on any insulation grid behaves like the edit button.
    /// </summary>
    public void dataGridView_CellMouseDoubleClick(
      object sender,
      DataGridViewCellMouseEventArgs e)
    {
      this.flatButtonEdit_ButtonClick((object)null, (EventArgs)null);
    }

    /// <summary>
    /// Lets the user pick target purposes and, on OK, snapshots the current insulation flag and
    /// grid tables (all rows but the last, plus the last row's over-size thickness). Grid edits
    /// made after this are not in the snapshot until the button is pressed again. Cancel leaves the
    /// previous choice intact.
    /// </summary>
    public void flatButtonReflection_ButtonClick(object sender, EventArgs e)
    {
      PurposeSelectedTreeDialog selectedTreeDialog = new PurposeSelectedTreeDialog();
      selectedTreeDialog.SetTree(this.usednames, this.reflectionNames);
      if (ValleLia.Application.ModalDialog.Show((Form) selectedTreeDialog) != DialogResult.OK)
        return;
      this.updateInsulation = true;
      this.reflectionNames = selectedTreeDialog.GetSelectedPurposeNames();
      Boolean isDuct = this.IsDuct();
      this.reflection_IsDuct = isDuct;
      this.reflection_IsAddThermalInsulationThickness = this.IsAddThermalInsulationThickness;
      this.reflection_PipeThermalInsulationThicknessDic = new Dictionary<double, double>();
      this.reflection_DuctThermalInsulationThicknessDic = new Dictionary<double, double>();
      if (isDuct)
      {
        for (int rowIndex = 0; rowIndex < this.dataGridViewPipeDuct.RowCount - 1; ++rowIndex)
          this.reflection_PipeThermalInsulationThicknessDic[StringConvert.ToDouble(this.dataGridViewPipeDuct[0, rowIndex].Value.ToString())] = StringConvert.ToDouble(this.dataGridViewPipeDuct[1, rowIndex].Value.ToString());
        int pipeRowCount = this.dataGridViewPipeDuct.RowCount;
        this.reflection_OverSizePipeThermalInsulationThickness = StringConvert.ToDouble(this.dataGridViewPipeDuct[1, pipeRowCount - 1].Value.ToString());
        for (int rowIndex = 0; rowIndex < this.dataGridViewDuct.RowCount - 1; ++rowIndex)
          this.reflection_DuctThermalInsulationThicknessDic[StringConvert.ToDouble(this.dataGridViewDuct[0, rowIndex].Value.ToString())] = StringConvert.ToDouble(this.dataGridViewDuct[1, rowIndex].Value.ToString());
        int ductRowCount = this.dataGridViewDuct.RowCount;
        this.reflection_OverSizeDuctThermalInsulationThickness = StringConvert.ToDouble(this.dataGridViewDuct[1, ductRowCount - 1].Value.ToString());
      }
      else
      {
        for (int rowIndex = 0; rowIndex < this.dataGridViewPipe.RowCount - 1; ++rowIndex)
          this.reflection_PipeThermalInsulationThicknessDic[StringConvert.ToDouble(this.dataGridViewPipe[0, rowIndex].Value.ToString())] = StringConvert.ToDouble(this.dataGridViewPipe[1, rowIndex].Value.ToString());
        int rowCount = this.dataGridViewPipe.RowCount;
        this.reflection_OverSizePipeThermalInsulationThickness = StringConvert.ToDouble(this.dataGridViewPipe[1, rowCount - 1].Value.ToString());
      }
    }

    /// <summary>
    /// Forwards the button click to subscribers; with none attached, nothing happens.
    /// </summary>
    public void FlatButtonLayerSetting_ButtonClick(object sender, EventArgs e)
    {
      this.LayerSettingButtonClick?.Invoke((object) this, EventArgs.Empty);
    }
  }
}
