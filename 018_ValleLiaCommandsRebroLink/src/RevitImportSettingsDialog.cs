/*
 * Holds the choices made before a Revit file is imported. Most public properties read or write a
 * control directly, while the equipment-mapping flags and the fire-proof, compartment, wall and
 * floor lists live in fields. The constructor indexes route-element parameters and fixes the
 * category numbering, and the Load handler then fills the category tree and counts elements per
 * category, system and family for the mapping dialog. AcquireParameters restores saved values and
 * builds the MEP mappings the mapping button needs, so it belongs before the dialog is shown;
 * UpdateParameters writes the values back afterwards. Sub-dialogs replace this form's state only
 * when they return OK, except the debug drop-down, which copies back whenever it closes.
 */
namespace ValleLia.Commands.RebroLink {
  using System;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.Data;
  using System.Text;
  using System.Diagnostics;
  using System.Drawing;
  using System.Drawing.Design;
  using System.IO;
  using System.Windows.Forms;

  using System.Diagnostics.CodeAnalysis;

  using ValleLia;
  using ValleLia.Databases;
  using ValleLia.Primitives;
  using Application = ValleLia.Application;
  using ValleLia.Tools;
  using ValleLia.Math;
  using ValleLia.Entities;
  using ValleLia.Commands;
  using ValleLia.Forms;
  using ValleLia.Forms.Controls;

  using RebroLinkForRevit.Documents;
  using RebroLinkForRevit.Elements;
  using RebroLinkForRevit.Geometries;
  using StringCollection = System.Collections.Specialized.StringCollection;

  public partial class RevitImportSettingsDialog : Form {

    #region プロパティ

    /// <summary>
    /// Like the other flag properties here, reads and writes the check box itself, so a value set
    /// before showing becomes the initial state and the box's state after closing is the answer.
    /// </summary>
    public bool LoadDirection {
      get {
        return this.loadDirectionCheckBox.Checked;
      }
      set {
        this.loadDirectionCheckBox.Checked = value;
      }
    }
    public bool LoadProjectLocation {
      get {
        return this.loadProjectLocationCheckBox.Checked;
      }
      set {
        this.loadProjectLocationCheckBox.Checked = value;
      }
    }
    /// <summary>
    /// The getter needs both the application-wide debug switch and the split button's checked
    /// state. The setter only checks the button, so DebugEnabled can read false right after being
    /// set to true when Application.Debug is off.
    /// </summary>
    public bool DebugEnabled {
      get {
        return (Application.Debug && this.debugButton.Checked);
      }
      set {
        this.debugButton.Checked = value;
      }
    }
    /// <summary>
    /// Setting this fires CheckBoxFloorNewLayout_CheckedChanged when the state actually changes,
    /// which enables or disables the layout-group check box.
    /// </summary>
    public bool CreateNewLayout {
      get {
        return this.checkBoxFloorNewLayout.Checked;
      }
      set {
        this.checkBoxFloorNewLayout.Checked = value;
      }
    }

    /// <summary>
    /// Setting this fires CheckBoxFloorLayout_CheckedChanged on a change, which also enables or
    /// disables the room-note box.
    /// </summary>
    public bool CreateFloorLayout {
      get {
        return this.checkBoxFloorLayout.Checked;
      }
      set {
        this.checkBoxFloorLayout.Checked = value;
      }
    }

    /// <summary>
    /// Raw check state only; CreateRoomNote additionally requires the floor-layout box to be
    /// checked.
    /// </summary>
    public bool LoadRoomNote {
      get {
        return this.checkBoxRoomNote.Checked;
      }
      set {
        this.checkBoxRoomNote.Checked = value;
      }
    }

    /// <summary>
    /// Changing this fires CheckBoxBaseLine_CheckedChanged, which enables checkBoxBaseLineShow only
    /// while the base line is loaded.
    /// </summary>
    public bool LoadBaseLine {
      get {
        return this.checkBoxBaseLine.Checked;
      }
      set {
        this.checkBoxBaseLine.Checked = value;
      }
    }

    /// <summary>
    /// Can stay checked while its box is disabled, so callers that care should also look at
    /// LoadBaseLine.
    /// </summary>
    public bool LoadBaseLineRubber {
      get {
        return this.checkBoxBaseLineShow.Checked;
      }
      set {
        this.checkBoxBaseLineShow.Checked = value;
      }
    }

    /// <summary>
    /// Raw check state, even when the box is disabled because neither layout option is checked;
    /// UsedLoadLayoutGroup applies the stricter test.
    /// </summary>
    public bool IsLoadToLayoutGroup {
      get {
        return this.checkBoxLayoutGroupName.Checked;
      }
      set {
        this.checkBoxLayoutGroupName.Checked = value;
      }
    }

    /// <summary>
    /// True only when the box is checked, is enabled (at least one floor-layout option is on) and
    /// the group name is non-empty.
    /// </summary>
    public bool UsedLoadLayoutGroup {
      get {
        return (this.checkBoxLayoutGroupName.Checked
          && this.checkBoxLayoutGroupName.Enabled
          && !String.IsNullOrEmpty(this.groupNameValueBox.Value));
      }
    }

    /// <summary>
    /// If the group option is not in effect but a name was typed, returns the first candidate added
    /// by SetCandidateLayoutGroupNames instead of the typed value. Example: candidates {"1F","2F"},
    /// value "B1", box unchecked → "1F"; box checked and enabled → "B1". An empty value is returned
    /// as is.
    /// </summary>
    public string LayoutGroupName {
      get {
        if (!this.UsedLoadLayoutGroup) {
          if (!String.IsNullOrEmpty(this.groupNameValueBox.Value)) {
            return this.groupNameValueBox.Items[0].ToString();
          }
        }
        return this.groupNameValueBox.Value;
      }
      set {
        this.groupNameValueBox.Value = value;
      }
    }

    /// <summary>
    /// Builds a new point from the three value boxes on every read, so changing the returned point
    /// does not touch the boxes; assign the property to update them.
    /// </summary>
    public ValleLia.Math.Point BasePoint {
      get {
        ValleLia.Math.Point basePoint = new ValleLia.Math.Point();
        basePoint.X = this.xOriginValueBox.ValueDouble;
        basePoint.Y = this.yOriginValueBox.ValueDouble;
        basePoint.Z = this.zOriginValueBox.ValueDouble;
        return basePoint;
      }
      set {
        this.xOriginValueBox.ValueDouble = value.X;
        this.yOriginValueBox.ValueDouble = value.Y;
        this.zOriginValueBox.ValueDouble = value.Z;
      }
    }

    /// <summary>
    /// Also fills the name and size labels. FileInfo.Length needs an existing file, so the path
    /// must point to one when assigned.
    /// </summary>
    public string FilePath {
      get { return this.filePath; }
      set {
        this.filePath = value;
        FileInfo file = new FileInfo(value);
        labelFileName.Text = Path.GetFileName(this.filePath);
        // Picks the largest unit below which the length falls; under 1024 bytes the exact count is
        // shown.
        if (file.Length < 1024) {
          labelSize.Text = file.Length.ToString() + " バイト";
        } else if (file.Length < (1024 * 1024)) {
          // Whole kilobytes plus the remainder as a fraction. Example: 1536 bytes → k = 1,
          // remainder 512 → 0.5, passed through Calc.Round with 2 and added to 1, giving "1.5 KB".
          int k = (int)(file.Length / 1024);
          double b = file.Length % 1024 * (1.0 / 1024);
          double kb = Calc.Round(b, 2) + k;
          labelSize.Text = kb.ToString() + " KB";
        } else if (file.Length < (1024 * 1024 * 1024)) {
          // Same split for megabytes: 3,670,016 bytes → m = 3, remainder 524,288 / 1,048,576 =
          // 0.5, shown as "3.5 MB".
          int m = (int)(file.Length / (1024 * 1024));
          double kb = file.Length % (1024 * 1024) * (1.0 / (1024 * 1024));
          double mb = Calc.Round(kb, 2) + m;
          labelSize.Text = mb.ToString() + " MB";
        } else {
          // Lengths of 1024^3 bytes and above are shown in gigabytes with the same
          // whole-plus-fraction split.
          int g = (int)(file.Length / (1024 * 1024 * 1024));
          double mb = file.Length % (1024 * 1024 * 1024) * (1.0 / (1024 * 1024 * 1024));
          double gb = Calc.Round(mb, 2) + g;
          labelSize.Text = gb.ToString() + " GB";
        }
      }
    }

    /// <summary>
    /// Overrides only the name label; FilePath also writes that label, so whichever is assigned
    /// last decides what is shown.
    /// </summary>
    public string LabelFileName {
      set {
        labelFileName.Text = value;
      }
    }

    public uint FileVersion {
      get { return this.fileVersion; }
      set { this.fileVersion = value; }
    }

    /// <summary>
    /// The setter writes both radio buttons explicitly so exactly one is checked even if the group
    /// was in an odd state; either change fires LoadCEQShapeRadioButton_CheckedChanged.
    /// </summary>
    public bool LoadCEQShape {
      get {
        return loadCEQShapeRadioButton.Checked;
      }
      set {
        this.loadCEQShapeRadioButton.Checked = value;
        this.loadCEQShapeNotRadioButton.Checked = !value;
      }
    }

    public bool ReviseCEQParts {
      get {
        return this.reviseCEQPartsCheckBox.Checked;
      }
      set {
        this.reviseCEQPartsCheckBox.Checked = value;
      }
    }

    /// <summary>
    /// Model and Paper are tested first; if neither radio is checked the answer falls back to
    /// Revit.
    /// </summary>
    public SymbolScaleType SymbolScale {
      get {
        if (symbolModelRadioButton.Checked) {
          return SymbolScaleType.Model;
        } else if (symbolPaperRadioButton.Checked) {
          return SymbolScaleType.Paper;
        } else {
          return SymbolScaleType.Revit;
        }
      }
      // All three are cleared before one is checked, so the group never ends with two selected;
      // any value other than Model or Paper selects Revit.
      set {
        this.symbolRevitRadioButton.Checked = false;
        this.symbolModelRadioButton.Checked = false;
        this.symbolPaperRadioButton.Checked = false;
        switch (value) {
          case SymbolScaleType.Model:
          this.symbolModelRadioButton.Checked = true;
          break;
          case SymbolScaleType.Paper:
          this.symbolPaperRadioButton.Checked = true;
          break;
          default:
          this.symbolRevitRadioButton.Checked = true;
          break;
        }
      }
    }

    /// <summary>
    /// Looks up the same literal key the Load handler uses for the room node; if no room node
    /// exists, the entry is absent and the result is false.
    /// </summary>
    public bool IsLoadRooms {
      get {
        const string key = "部屋";
        bool result = false;
        if (GetImportClasses().TryGetValue(key, out result)) {
          return result;
        }
        return false;
      }
    }

    /// <summary>
    /// When debugging is off, every key reads false except "ReplaceColor", which is still taken
    /// from the debug settings.
    /// </summary>
    public bool get_DebugFlag(string key) {
      if (!DebugEnabled && key != "ReplaceColor") return false;
      return this.debugSettings.GetBoolean(key, false);
    }

    /// <summary>
    /// Named DebugString for other .NET languages; returns an empty string for every key while
    /// debugging is off.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("DebugString")]
    public string this[string key] {
      get {
        if (DebugEnabled) {
          return this.debugSettings.GetString(key, "");
        }
        return "";
      }
    }
    /// <summary>
    /// These three flags have no control on this form; they change only through the equipment
    /// mapping dialog and are saved in the FormClosed handler.
    /// </summary>
    public bool UseRGFMapping {
      get { return this.useRgfMapping; }
    }
    public bool OverwriteFamilyName {
      get { return this.overwriteFamilyName; }
    }

    public bool ImportCoarseGeometriesOnlyFamily {
      get {
        return this.importCoarseGeometriesOnlyFamily;
      }
    }

    public bool IsRealistic {
      get {
        return realisticCheckBox.Checked;
      }
      set {
        realisticCheckBox.Checked = value;
      }
    }

    /// <summary>
    /// Requires both boxes, matching the UI rule that room notes are only offered while the floor
    /// layout is created.
    /// </summary>
    public bool CreateRoomNote {
      get {
        return (this.checkBoxRoomNote.Checked &&
            this.checkBoxFloorLayout.Checked);
      }
    }

    /// <summary>
    /// The setting buttons replace these list objects on OK, so a reference fetched earlier can go
    /// stale.
    /// </summary>
    public IfcItemList<FireProofStructure> FireProofStructureList {
      get { return this.fireProofStructureList; }
    }
    public IfcItemList<FireCompartmentType> FireCompartmentList {
      get { return this.fireCompartmentList; }
    }
    public IfcItemList<string> WallInfoList {
      get { return this.wallInfoList; }
    }
    public IfcItemList<string> FloorMaterialInfoList {
      get { return this.floorMaterialInfoList; }
    }
    #endregion

    #region メソッド

    private RevitFile revitFile;
    /// <summary>
    /// Each map gives a BuiltInCategory its display order within a tree group; the number becomes
    /// the zero-padded prefix used when the tree is sorted.
    /// </summary>
    private Dictionary<string, int> architectureCategoryGroups;
    private Dictionary<string, int> facilityCategoryGroups;
    private Dictionary<string, int> spatialCategoryGroups;
    /// <summary>
    /// Debug options held in memory; they are loaded from and saved to Application.Parameters
    /// through a throwaway RevitImportSettingsDebugDialog and edited by the drop-down.
    /// </summary>
    private SettingsProvider debugSettings;
    private bool debugMode = false;
    private string filePath = null;
    private uint fileVersion = 0;
    private Command command;
    private Database database;
    private LoadPartsCache partsCache;
    /// <summary>
    /// Created in the Load handler and filled by CreatePartsFolders, keyed by folder full ID; null
    /// until the form has loaded.
    /// </summary>
    private Dictionary<string, MappingPartsPanel.PartsFolderInfo> partsFolderInfos;
    /// <summary>
    /// Built in AcquireParameters from the mapping XML file; the mapping button edits it and saves
    /// it back.
    /// </summary>
    private RevitMEPMappings mepMappings;
    private RevitMEPRGFMappings mepRgfMappings;
    /// <summary>
    /// These four tallies are filled while the Load handler walks the elements and are handed to
    /// the mapping dialog as they are.
    /// </summary>
    private Dictionary<string, int> elementCountOfSystems;
    private Dictionary<string, Dictionary<string, int>> elementCountOfFamilies;
    private Dictionary<string, Dictionary<string, StringCollection>> valuesOfProperties;
    private Dictionary<uint, int> detailGeometryCountOfFamilies;
    /// <summary>
    /// Per route element type, each parameter name with the distinct non-empty values seen on types
    /// and instances; built by GetParametersByRouteElement.
    /// </summary>
    private Dictionary<ElementTypes, Dictionary<string, List<string>>> mepRouteElementParametersDic;
    private bool useRgfMapping = false;
    private bool overwriteFamilyName = false;
    private bool importCoarseGeometriesOnlyFamily = false;
    private IfcItemList<FireProofStructure> fireProofStructureList;
    /// <summary>
    /// These three sources supply the choices shown in the compartment, wall and floor sub-dialogs;
    /// they are loaded once from application settings.
    /// </summary>
    private FireCompartmentTypes fireCompartmentTypes;
    private IfcItemList<FireCompartmentType> fireCompartmentList;
    private WallInfos wallInfos;
    private IfcItemList<string> wallInfoList;
    private FloorMaterialInfos floorMaterialInfos;
    private IfcItemList<string> floorMaterialInfoList;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public RevitImportSettingsDialog(Command command, Database database, LoadPartsCache partsCache, RevitMEPRGFMappings mepRgfMappings,
      RevitFile revitFile, bool isNewDocument) {

      // Must run first: every field and property below uses the controls it creates.
      InitializeComponent();

      // The designer leaves the form borderless; at run time it is shown as a fixed dialog.
      FormBorderStyle = FormBorderStyle.FixedDialog;
      Application.DpiHelper.SetupDefaultFont(this);

      this.elementCountOfSystems = new Dictionary<string, int>();
      this.elementCountOfFamilies = new Dictionary<string, Dictionary<string, int>>();
      this.valuesOfProperties = new Dictionary<string, Dictionary<string, StringCollection>>();
      this.detailGeometryCountOfFamilies = new Dictionary<uint, int>();
      this.mepRouteElementParametersDic = new Dictionary<ElementTypes, Dictionary<string, List<string>>>();
      // Lists start empty so their properties are never null before AcquireParameters replaces
      // them with saved entries.
      this.fireProofStructureList = new IfcItemList<FireProofStructure>();
      this.fireCompartmentList = new IfcItemList<FireCompartmentType>();
      this.wallInfoList = new IfcItemList<string>();
      this.floorMaterialInfoList = new IfcItemList<string>();
      this.wallInfos = new WallInfos();
      this.wallInfos.Load(Application.Settings);
      this.floorMaterialInfos = new FloorMaterialInfos();
      this.floorMaterialInfos.Load(Application.Settings);
      this.fireCompartmentTypes = new FireCompartmentTypes();
      string valueListKey = "FireCompartmentDivisionType";
      this.fireCompartmentTypes.Load(Application.ValueLists[valueListKey], Application.Settings);
      string imageKey = "Import";
      this.pictureBoxImport.Image = Application.OtherImages[imageKey];

      this.command = command;
      this.database = database;
      this.partsCache = partsCache;
      this.revitFile = revitFile;
      this.debugSettings = new SettingsProvider();
      this.mepRgfMappings = mepRgfMappings;
      // The debug split button only appears when the application runs in debug mode.
      this.debugButton.Visible = Application.Debug;
      // buttonOrigin closes the dialog with DialogResult.Retry, set in the designer, so for a new
      // document that way out is hidden.
      this.buttonOrigin.Visible = !isNewDocument;
      imageKey = "Import";
      this.pictureBoxImport.Image = Application.OtherImages[imageKey];

      // Route, fitting, fixture and device categories treated as equipment; their list order
      // becomes their number in the facility group.
      List<string> builtInCategories = new List<string>();
      builtInCategories.Add("OST_PipeCurves");
      builtInCategories.Add("OST_FlexPipeCurves");
      builtInCategories.Add("OST_PipeFitting");
      builtInCategories.Add("OST_PipeAccessory");
      builtInCategories.Add("OST_DuctCurves");
      builtInCategories.Add("OST_FlexDuctCurves");
      builtInCategories.Add("OST_DuctFitting");
      builtInCategories.Add("OST_DuctAccessory");
      builtInCategories.Add("OST_DuctTerminal");
      builtInCategories.Add("OST_PlumbingFixtures");
      builtInCategories.Add("OST_Sprinklers");
      builtInCategories.Add("OST_MechanicalEquipment");
      builtInCategories.Add("OST_CableTray");
      builtInCategories.Add("OST_CableTrayFitting");
      builtInCategories.Add("OST_Conduit");
      builtInCategories.Add("OST_ConduitFitting");
      builtInCategories.Add("OST_ElectricalEquipment");
      builtInCategories.Add("OST_ElectricalFixtures");
      builtInCategories.Add("OST_DataDevices");
      builtInCategories.Add("OST_CommunicationDevices");
      builtInCategories.Add("OST_FireAlarmDevices");
      builtInCategories.Add("OST_LightingDevices");
      builtInCategories.Add("OST_NurseCallDevices");
      builtInCategories.Add("OST_SecurityDevices");
      builtInCategories.Add("OST_TelephoneDevices");
      builtInCategories.Add("OST_LightingFixtures");
      builtInCategories.Add("OST_PipingSystem");
      builtInCategories.Add("OST_DuctSystem");
      Dictionary<string, string> categoryNames = new Dictionary<string, string>();
      foreach (string cat in builtInCategories) {
        foreach (RevitContents file in revitFile.Values) {
          int id = revitFile.GetCategoryID(cat);
          if (id != 0) {
            RevitCategory category = null;
            if (file.Categories.TryGetValue(id, out category)) {
              categoryNames[cat] = category.Name;
              break;
            }
          }
        }
      }
      // Numbers start at 1, so OST_PipeCurves gets 1 and the 28th entry, OST_DuctSystem, gets 28;
      // OST_DuctTerminal, ninth, shows as "09_".
      this.facilityCategoryGroups = new Dictionary<string, int>();
      int no = 0;
      for (int i = 0; i < builtInCategories.Count; i++) {
        this.facilityCategoryGroups[builtInCategories[i]] = ++no;
      }
      // Numbered directly; a category present in none of the three maps falls into the "2_Other"
      // group without a number.
      this.architectureCategoryGroups = new Dictionary<string, int>();
      this.architectureCategoryGroups.Add("OST_StructuralFraming", 1);
      this.architectureCategoryGroups.Add("OST_Columns", 2);
      this.architectureCategoryGroups.Add("OST_StructuralColumns", 3);
      this.architectureCategoryGroups.Add("OST_Walls", 4);
      this.architectureCategoryGroups.Add("OST_Floors", 5);
      this.architectureCategoryGroups.Add("OST_Ceilings", 6);
      this.architectureCategoryGroups.Add("OST_Roofs", 7);
      this.architectureCategoryGroups.Add("OST_Doors", 8);
      this.architectureCategoryGroups.Add("OST_Windows", 9);
      this.architectureCategoryGroups.Add("OST_StructuralFoundation", 10);
      this.architectureCategoryGroups.Add("OST_Grids", 11);

      // Spatial categories are checked first by GetCategoryGroup, so a category listed here wins
      // over the other maps.
      this.spatialCategoryGroups = new Dictionary<string, int>();
      this.spatialCategoryGroups.Add("OST_Rooms", 1);
      this.spatialCategoryGroups.Add("OST_MEPSpaces", 2);
      this.spatialCategoryGroups.Add("OST_HVAC_Zones", 3);
      this.spatialCategoryGroups.Add("OST_Areas", 4);

      // Needs revitFile already assigned, since it walks every element of every contents entry.
      GetParametersByRouteElement();
    }

    /// <summary>
    /// Parameterを獲得します
    /// </summary>
    public void AcquireParameters() {
      // Sets the defaults for the layout, base-line and CEQ options; each is then overwritten by
      // the saved value, whose own default is also true.
      CreateNewLayout = true;
      CreateFloorLayout = true;
      LoadRoomNote = true;
      LoadBaseLine = true;
      LoadBaseLineRubber = true;
      LoadCEQShape = true;
      ReviseCEQParts = true;

      // Prefix shared by every key this dialog reads and writes; simple flags go to
      // Application.Parameters, list entries to Application.Settings.
      string key = @"CmdPanel.RebroLink.RevitImportSettingsDialog.";
      string postfix = "LoadDirection";
      LoadDirection = Application.Parameters.GetBoolean(key + postfix, true);
      postfix = "LoadProjectLocation";
      LoadProjectLocation = Application.Parameters.GetBoolean(key + postfix, true);

      postfix = "CreateNewLayout";
      CreateNewLayout = Application.Parameters.GetBoolean(key + postfix, true);
      postfix = "CreateFloorLayout";
      CreateFloorLayout = Application.Parameters.GetBoolean(key + postfix, true);
      postfix = "IsLoadToLayoutGroup";
      IsLoadToLayoutGroup = Application.Parameters.GetBoolean(key + postfix, true);
      postfix = "LoadRoom";
      LoadRoomNote = Application.Parameters.GetBoolean(key + postfix, true);
      postfix = "LoadBaseLine";
      LoadBaseLine = Application.Parameters.GetBoolean(key + postfix, true);
      postfix = "LoadBaseLineRubber";
      LoadBaseLineRubber = Application.Parameters.GetBoolean(key + postfix, true);

      postfix = "LoadCEQShape";
      LoadCEQShape = Application.Parameters.GetBoolean(key + postfix, true);
      postfix = "ReviseCEQParts";
      ReviseCEQParts = Application.Parameters.GetBoolean(key + postfix, true);
      postfix = "SymbolScale";
      // SymbolScale is stored as an enum and falls back to Revit when no value is saved.
      SymbolScale = Application.Parameters.GetEnum<SymbolScaleType>(key + postfix,
       SymbolScaleType.Revit);
      postfix = "UseRGFMapping";
      // These three flags go to fields rather than controls; only the mapping dialog changes them
      // later.
      this.useRgfMapping = Application.Parameters.GetBoolean(key + postfix, true);
      postfix = "OverwriteFamilyName";
      this.overwriteFamilyName = Application.Parameters.GetBoolean(key + postfix, true);
      postfix = "ImportCoarseGeometriesOnlyFamily";
      this.importCoarseGeometriesOnlyFamily = Application.Parameters.GetBoolean(key + postfix, false);
      postfix = "IsRealistic";
      this.IsRealistic = Application.Parameters.GetBoolean(key + postfix, false);

      // Each list is rebuilt from a count key plus per-index keys, for example
      // "...FireProofStructure.Group.0", and with a count of zero stays empty.
      this.fireProofStructureList = new IfcItemList<FireProofStructure>();
      postfix = "FireProofStructure.Count";
      int count = Application.Settings.GetInt32(key + postfix, 0);
      for (int i = 0; i < count; i++) {
        IfcItem<FireProofStructure> item = new IfcItem<FireProofStructure>();
        postfix = "FireProofStructure.Group.";
        item.PsetName = Application.Settings.GetString(key + postfix + i, "");
        postfix = "FireProofStructure.Name.";
        item.PsetItem = Application.Settings.GetString(key + postfix + i, "");
        postfix = "FireProofStructure.Value.";
        item.PsetValue = Application.Settings.GetString(key + postfix + i, "");
        postfix = "FireProofStructure.FireProofStructure.";
        // The mapping is stored as the enum's name and converted back here; UpdateParameters
        // writes it with ToString.
        item.MappingValue = StringConvert.ToEnum<FireProofStructure>(Application.Settings.GetString(key + postfix + i, ""));
        this.fireProofStructureList.Add(item);
      }

      // Compartment mapping values are kept in a separate FireCompartmentTypes store under the
      // "FireCompartment" key, read before the rows that index into it.
      FireCompartmentTypes compartmentTypes = new FireCompartmentTypes();
      string baseKey = "FireCompartment";
      string valueListKey = "FireCompartmentDivisionType";
      compartmentTypes.Load(Application.ValueLists[valueListKey], Application.Settings, key + baseKey);

      this.fireCompartmentList = new IfcItemList<FireCompartmentType>();
      postfix = "FireCompartment.Count";
      count = Application.Settings.GetInt32(key + postfix, 0);

      for (int i = 0; i < count; i++) {
        IfcItem<FireCompartmentType> item = new IfcItem<FireCompartmentType>();
        postfix = "FireCompartment.Group.";
        item.PsetName = Application.Settings.GetString(key + postfix + i, "");
        postfix = "FireCompartment.Name.";
        item.PsetItem = Application.Settings.GetString(key + postfix + i, "");
        postfix = "FireCompartment.Value.";
        item.PsetValue = Application.Settings.GetString(key + postfix + i, "");
        // Pairs row i with the i-th saved type, so these rows and the saved FireCompartmentTypes
        // must keep the same order, as UpdateParameters writes them.
        item.MappingValue = compartmentTypes[i];
        this.fireCompartmentList.Add(item);
      }

      this.wallInfoList = new IfcItemList<string>();
      postfix = "WallInfo.Count";
      count = Application.Settings.GetInt32(key + postfix, 0);
      for (int i = 0; i < count; i++) {
        IfcItem<string> item = new IfcItem<string>();
        postfix = "WallInfo.Group.";
        item.PsetName = Application.Settings.GetString(key + postfix + i, "");
        postfix = "WallInfo.Name.";
        item.PsetItem = Application.Settings.GetString(key + postfix + i, "");
        postfix = "WallInfo.Value.";
        item.PsetValue = Application.Settings.GetString(key + postfix + i, "");
        postfix = "WallInfo.WallMaterialName.";
        item.MappingValue = Application.Settings.GetString(key + postfix + i, "");
        this.wallInfoList.Add(item);
      }

      this.floorMaterialInfoList = new IfcItemList<string>();
      postfix = "FloorMaterialInfo.Count";
      count = Application.Settings.GetInt32(key + postfix, 0);
      for (int i = 0; i < count; i++) {
        IfcItem<string> item = new IfcItem<string>();
        postfix = "FloorMaterialInfo.Group.";
        item.PsetName = Application.Settings.GetString(key + postfix + i, "");
        postfix = "FloorMaterialInfo.Name.";
        item.PsetItem = Application.Settings.GetString(key + postfix + i, "");
        postfix = "FloorMaterialInfo.Value.";
        item.PsetValue = Application.Settings.GetString(key + postfix + i, "");
        postfix = "FloorMaterialInfo.FloorMaterialName.";
        item.MappingValue = Application.Settings.GetString(key + postfix + i, "");
        this.floorMaterialInfoList.Add(item);
      }

      // Called directly so the mapping button, revise box and symbol group match the CEQ choice
      // even when setting LoadCEQShape changed nothing and raised no event.
      LoadCEQShapeRadioButton_CheckedChanged(this, null);

      postfix = "DebugEnabled";
      // Restores the debug toggle before the RGF workbook is chosen, because that choice depends
      // on DebugEnabled.
      DebugEnabled = Application.Parameters.GetBoolean(key + postfix, false);
      // デバッグ用情報を取得
      RevitImportSettingsDebugDialog debugDialog = new RevitImportSettingsDebugDialog();
      // Loads the saved debug options into a temporary dialog and copies them into debugSettings,
      // the only place get_DebugFlag and the indexer read.
      debugDialog.AcquireParameters(Application.Parameters, true);
      debugDialog.UpdateParameters(this.debugSettings);
      bool isSetupMEPRGF = false;
      // With debugging on and the user-workbook flag set, the RGF mappings come from the workbook
      // path in the debug settings; otherwise the default workbook is loaded.
      if (this.DebugEnabled && this.get_DebugFlag("UserRGFExcelBook")) {  // ユーザーのマッピングファイルを開くロジック
        isSetupMEPRGF = mepRgfMappings.LoadXlsx(this["UserRGFExcelBookPath"]);
      } else {
        isSetupMEPRGF = mepRgfMappings.LoadXlsx();
      }
      // A failed load only shows an error; the method carries on with whatever mepRgfMappings
      // holds.
      if (!isSetupMEPRGF) {
        Application.MessageBox.ShowError("RevitGenericFamilyマッピング情報の読み込み中にエラーが発生しました。");
      }

      // MEPMappingsを獲得
      this.mepMappings = new RevitMEPMappings(this.database, this.partsCache);
      // The MEP mappings are read from the local data file, adjusted for the RGF setting and
      // written straight back, so this method rewrites that file on every call.
      mepMappings.Load(Application.Directories.LocalDataFiles + "RevitMEPMappings.xml");
      // With RGF mapping on, the generic-family mappings are copied in; with it off, any RGF
      // family entries are removed, so the file matches the flag.
      if (this.useRgfMapping) {
        mepRgfMappings.FamilyMappingsCopyTo(mepMappings);
      } else {
        mepMappings.RemoveRGFFamilyMappingInfos();
      }
      mepMappings.Save(Application.Directories.LocalDataFiles + "RevitMEPMappings.xml");
    }

    /// <summary>
    /// Parameterをアップします
    /// </summary>
    public void UpdateParameters() {
      // Mirrors AcquireParameters with the same keys; UseRGFMapping is not written here but in the
      // FormClosed handler.
      string key = @"CmdPanel.RebroLink.RevitImportSettingsDialog.";
      string postfix = "LoadDirection";
      Application.Parameters.set_Boolean(key + postfix, this.LoadDirection);
      postfix = "LoadProjectLocation";
      Application.Parameters.set_Boolean(key + postfix, this.LoadProjectLocation);

      postfix = "CreateNewLayout";
      Application.Parameters.set_Boolean(key + postfix, this.CreateNewLayout);
      postfix = "CreateFloorLayout";
      Application.Parameters.set_Boolean(key + postfix, this.CreateFloorLayout);
      postfix = "IsLoadToLayoutGroup";
      Application.Parameters.set_Boolean(key + postfix, this.IsLoadToLayoutGroup);
      postfix = "LoadRoom";
      Application.Parameters.set_Boolean(key + postfix, this.LoadRoomNote);
      postfix = "LoadBaseLine";
      Application.Parameters.set_Boolean(key + postfix, this.LoadBaseLine);
      postfix = "LoadBaseLineRubber";
      Application.Parameters.set_Boolean(key + postfix, this.LoadBaseLineRubber);

      postfix = "LoadCEQShape";
      Application.Parameters.set_Boolean(key + postfix, this.LoadCEQShape);
      postfix = "SymbolScale";
      // SymbolScale is stored as an enum value so AcquireParameters can read it back with GetEnum.
      Application.Parameters.SetValue(key + postfix, this.SymbolScale);
      postfix = "ReviseCEQParts";
      Application.Parameters.set_Boolean(key + postfix, this.ReviseCEQParts);
      postfix = "OverwriteFamilyName";
      Application.Parameters.set_Boolean(key + postfix, this.OverwriteFamilyName);
      postfix = "ImportCoarseGeometriesOnlyFamily";
      Application.Parameters.set_Boolean(key + postfix, this.ImportCoarseGeometriesOnlyFamily);
      postfix = "IsRealistic";
      Application.Parameters.set_Boolean(key + postfix, this.IsRealistic);

      // The count is written before the rows; entries beyond the new count from an earlier, longer
      // list are left in settings but are never read, since reading stops at the count.
      postfix = "FireProofStructure.Count";
      Application.Settings.set_Int32(key + postfix, this.fireProofStructureList.Count);
      for (int i = 0; i < this.fireProofStructureList.Count; i++) {
        IfcItem<FireProofStructure> item = fireProofStructureList[i];
        string psetName = item.PsetName;
        postfix = "FireProofStructure.Group.";
        Application.Settings.set_String(key + postfix + i, psetName);
        string psetItem = item.PsetItem;
        postfix = "FireProofStructure.Name.";
        Application.Settings.set_String(key + postfix + i, psetItem);
        string psetValue = item.PsetValue;
        postfix = "FireProofStructure.Value.";
        Application.Settings.set_String(key + postfix + i, psetValue);
        // Saved as the enum's name, which StringConvert.ToEnum turns back into the value on the
        // next load.
        FireProofStructure mappingValue
          = (FireProofStructure)item.MappingValue;
        postfix = "FireProofStructure.FireProofStructure.";
        Application.Settings.set_String(key + postfix + i, mappingValue.ToString());
      }

      // Collects each row's mapping in list order so the saved types line up by index with the
      // FireCompartment rows that AcquireParameters reads back by that index.
      FireCompartmentTypes fireCompartmentType = new FireCompartmentTypes();
      postfix = "FireCompartment.Count";
      Application.Settings.set_Int32(key + postfix, this.fireCompartmentList.Count);
      for (int i = 0; i < this.fireCompartmentList.Count; i++) {
        IfcItem<FireCompartmentType> item = fireCompartmentList[i];
        string psetName = item.PsetName;
        postfix = "FireCompartment.Group.";
        Application.Settings.set_String(key + postfix + i, psetName);
        string psetItem = item.PsetItem;
        postfix = "FireCompartment.Name.";
        Application.Settings.set_String(key + postfix + i, psetItem);
        string psetValue = item.PsetValue;
        postfix = "FireCompartment.Value.";
        Application.Settings.set_String(key + postfix + i, psetValue);

        fireCompartmentType.Add(item.MappingValue);
      }
      string baseKey = "FireCompartment";
      // Saved under the same "FireCompartment" key that AcquireParameters passes to
      // FireCompartmentTypes.Load.
      fireCompartmentType.Save(Application.Settings, key + baseKey);

      postfix = "WallInfo.Count";
      Application.Settings.set_Int32(key + postfix, this.wallInfoList.Count);
      for (int i = 0; i < this.wallInfoList.Count; i++) {
        IfcItem<string> item = wallInfoList[i];
        string psetName = item.PsetName;
        postfix = "WallInfo.Group.";
        Application.Settings.set_String(key + postfix + i, psetName);
        string psetItem = item.PsetItem;
        postfix = "WallInfo.Name.";
        Application.Settings.set_String(key + postfix + i, psetItem);
        string psetValue = item.PsetValue;
        postfix = "WallInfo.Value.";
        Application.Settings.set_String(key + postfix + i, psetValue);
        string mappingValue = item.MappingValue;
        postfix = "WallInfo.WallMaterialName.";
        Application.Settings.set_String(key + postfix + i, mappingValue);
      }

      // Floor material rows use the same count-plus-index layout as the wall rows, with the
      // material name as the mapped value.
      postfix = "FloorMaterialInfo.Count";
      Application.Settings.set_Int32(key + postfix, this.floorMaterialInfoList.Count);
      for (int i = 0; i < this.floorMaterialInfoList.Count; i++) {
        IfcItem<string> item = floorMaterialInfoList[i];
        string psetName = item.PsetName;
        postfix = "FloorMaterialInfo.Group.";
        Application.Settings.set_String(key + postfix + i, psetName);
        string psetItem = item.PsetItem;
        postfix = "FloorMaterialInfo.Name.";
        Application.Settings.set_String(key + postfix + i, psetItem);
        string psetValue = item.PsetValue;
        postfix = "FloorMaterialInfo.Value.";
        Application.Settings.set_String(key + postfix + i, psetValue);
        string mappingValue = item.MappingValue;
        postfix = "FloorMaterialInfo.FloorMaterialName.";
        Application.Settings.set_String(key + postfix + i, mappingValue);
      }
      // デバッグ用情報を獲得
      UpdateDebugParameters();
    }

    /// <summary>
    /// 開発モードのParameterをアップします
    /// </summary>
    public void UpdateDebugParameters() {
      string key = @"CmdPanel.RebroLink.RevitImportSettingsDialog.";
      string postfix = "DebugEnabled";
      // Stores the button's own state, not DebugEnabled, so the choice survives a session where
      // Application.Debug is off.
      Application.Parameters.set_Boolean(key + postfix, this.debugButton.Checked);
      RevitImportSettingsDebugDialog debugDialog = new RevitImportSettingsDebugDialog();
      // The reverse of the transfer in AcquireParameters: debugSettings into a temporary dialog,
      // then from the dialog into Application.Parameters.
      debugDialog.AcquireParameters(this.debugSettings);
      debugDialog.UpdateParameters(Application.Parameters, true);
    }

    /// <summary>
    /// Importに指定されたClassを取得します
    /// </summary>
    public Dictionary<string, bool> GetImportClasses() {
      // Only second-level nodes are reported, keyed by node Name, which is the raw category name
      // or the room key; group nodes themselves are not included.
      Dictionary<string, bool> classes = new Dictionary<string, bool>();

      foreach (TreeNode groupNode in this.entitiyTreeView.Nodes) {
        foreach (TreeNode categoryNode in groupNode.Nodes) {
          // Empty before the Load handler has built the tree.
          classes[categoryNode.Name] = entitiyTreeView.IsCheckBoxChecked(categoryNode);
        }
      }
      return classes;
    }

    /// <summary>
    /// 初期表示される開始階レイアウトの候補を設定
    /// </summary>
    public void SetCandidateLayoutGroupNames(string[] groupNames) {
      // Adds without clearing, so calling it twice keeps both sets; LayoutGroupName falls back to
      // the first item.
      this.groupNameValueBox.Items.AddRange(groupNames);
    }

    #endregion

    #region FormEvent

    /// <summary>
    /// BuiltInCategory属性に応じた、カテゴリのグループ名を取得します
    /// </summary>
    private string GetCategoryGroup(string builtInCategory, ref int categoryNo) {
      // Returns the group key and, through categoryNo, the category's number in that group, or -1
      // when it falls into "2_Other".
      categoryNo = -1;
      // Lookup order is spatial, facility, then architecture; the first map that holds the
      // category decides.
      if (spatialCategoryGroups.TryGetValue(builtInCategory, out categoryNo)) {
        return "3_Spatial";
      } else if (facilityCategoryGroups.TryGetValue(builtInCategory, out categoryNo)) {
        return "0_Facility";
      } else if (architectureCategoryGroups.TryGetValue(builtInCategory, out categoryNo)) {
        return "1_Architecture";
      } else {
        // A failed TryGetValue writes 0 to its out argument, so -1 is set again here to mark the
        // unnumbered case.
        categoryNo = -1;
        return "2_Other";
      }
    }

    /// <summary>
    /// BuiltInCategory属性に応じた、カテゴリリストのグループ名を取得します
    /// </summary>
    private string GetCategoryGroup(RevitCategory category, ref int categoryNo) {
      return GetCategoryGroup(category.BuiltInCategory, ref categoryNo);
    }

    /// <summary>
    /// BuiltInCategory属性に応じた、カテゴリリストのグループ名を取得します
    /// </summary>
    private string GetCategoryGroup(RevitCategory category) {
      // Overload for callers that only need the group key.
      int categoryNo = -1;
      return GetCategoryGroup(category, ref categoryNo);
    }

    /// <summary>
    /// 設備の図形タイプフォルダを取得
    /// </summary>
    private void CreatePartsFolders(SpotPartsTree tree) {
      // A null tree is skipped, so a folder name the parts tree does not contain adds nothing.
      if (tree != null) {
        // Reads the items of every subtree at every depth; the items of the tree passed in are not
        // read here, only its descendants'.
        foreach (SpotPartsTree subtree in tree) {
          PartsFolder folder = null;
          if (subtree.TreeItemCount > 0) {
            for (int i = 0; i < subtree.TreeItemCount; i++) {
              SpotPartsTreeItem item = subtree.get_TreeItem(i);
              // Items whose folder the cache cannot resolve are skipped.
              folder = partsCache.GetPartsFolder(this.database, item);
              if (folder != null) {
                MappingPartsPanel.PartsFolderInfo partsFolderInfo =
                  new MappingPartsPanel.PartsFolderInfo();
                partsFolderInfo.ShapeType = folder.GetPropertyValue("形状タイプ");
                // Visible is false only when the hide property exists and converts to true; a
                // missing property keeps the folder visible.
                partsFolderInfo.Visible = !(folder.ContainsProperty("部材配置の非表示") &&
                  StringConvert.ToBoolean(folder.GetPropertyValue("部材配置の非表示")));
                // Keyed by folder full ID, so a folder reached twice keeps the info from the last
                // visit.
                partsFolderInfos[item.FolderFullID] = partsFolderInfo;
              }
            }
          }
          // Recurses after handling the subtree's own items, so deeper subtrees are processed
          // after their parents.
          CreatePartsFolders(subtree);
        }
      }
    }
    /// <summary>
    ///  壁・床のパラメータ一覧を取得する
    /// </summary>
    private IfcInformation GetParametersOfWallAndFloor() {
      // Gathers group, name and value of every parameter on wall and floor elements, type
      // parameters first, feeding the fire-safety, wall and floor sub-dialogs; rebuilt on each
      // button click.
      IfcInformation parameters = new IfcInformation();
      RevitBoardType type = null;

      foreach (RevitContents file in revitFile.Values) {
        foreach (RevitElement elem in file.Elements) {
          if ((elem.ElementType != ElementTypes.Wall)
                && (elem.ElementType != ElementTypes.Floor)) {
            continue;
          }
          // Walls and floors are read as RevitBoard so their board type can be looked up.
          RevitBoard elem_board = (RevitBoard)elem;
          type = null;
          int boardTypeID = elem_board.BoardTypeID;
          // Elements whose board type is missing from the file contribute no type parameters but
          // still give instance parameters in the second pass.
          if (file.BoardTypes.TryGetValue(boardTypeID, out type)) {
            foreach (RevitParameter par in type.Parameters) {
              string par_value = par.Value;
              string par_name = par.Name;
              string par_group = par.Group;
              parameters.PropertySet.Add(par_group, par_name, par_value);
            }
          }
        }
      }
      // Second pass over all files adds the instance parameters after every type parameter has
      // been added.
      foreach (RevitContents file in revitFile.Values) {
        foreach (RevitElement elem in file.Elements) {
          if ((elem.ElementType != ElementTypes.Wall)
              && (elem.ElementType != ElementTypes.Floor)) {
            continue;
          }
          foreach (RevitParameter par in elem.Parameters) {
            string par_value = par.Value;
            string par_name = par.Name;
            string par_group = par.Group;
            parameters.PropertySet.Add(par_group, par_name, par_value);
          }
        }
      }
      return parameters;
    }

    /// <summary>
    /// RouteElementのインタンス、またはタイプのParameter要素を取得する
    /// </summary>
    private void GetParametersByRouteElement() {
      // One dictionary per route element type maps parameter name to distinct non-empty values.
      // Example: two pipes sharing type parameter "Material" = "Steel" and "Copper" give
      // pipedic["Material"] = {"Steel","Copper"}.
      Dictionary<string, List<string>> pipedic = null;
      Dictionary<string, List<string>> flexpipedic = null;
      Dictionary<string, List<string>> ductdic = null;
      Dictionary<string, List<string>> flexductdic = null;
      Dictionary<string, List<string>> condictdic = null;
      Dictionary<string, List<string>> cabletraydic = null;
      // Replaces any earlier result, so the index always reflects the current revitFile.
      this.mepRouteElementParametersDic = new Dictionary<ElementTypes, Dictionary<string, List<string>>>();
      pipedic = new Dictionary<string, List<string>>();
      flexpipedic = new Dictionary<string, List<string>>();
      ductdic = new Dictionary<string, List<string>>();
      flexductdic = new Dictionary<string, List<string>>();
      condictdic = new Dictionary<string, List<string>>();
      cabletraydic = new Dictionary<string, List<string>>();
      foreach (RevitContents file in revitFile.Values) {
        foreach (RevitElement elem in file.Elements) {
          if (elem.ElementType == ElementTypes.Pipe) {
            RevitMEPPipe mep_pipe = (RevitMEPPipe)elem;
            RevitMEPRouteType mep_pipe_type = null;
            int pipeTypeID = mep_pipe.MEPTypeID;
            // Type parameters are added before the instance's own, so a type value comes first in
            // each list when both exist.
            if (file.MEPRouteTypes.TryGetValue(pipeTypeID, out mep_pipe_type)) {
              GetParametersByRouteElement_TypeParameters(mep_pipe_type, ref pipedic);
            }
            // Instance parameters are read even when the route type is not found.
            GetParametersByRouteElement_InstanceParameters(elem, ref pipedic);
          } else if (elem.ElementType == ElementTypes.FlexPipe) {
            RevitMEPFlexPipe mep_flexpipe = (RevitMEPFlexPipe)elem;
            RevitMEPRouteType mep_flexpipe_type = null;
            int flexpipeTypeID = mep_flexpipe.MEPTypeID;
            if (file.MEPRouteTypes.TryGetValue(flexpipeTypeID, out mep_flexpipe_type)) {
              GetParametersByRouteElement_TypeParameters(mep_flexpipe_type, ref flexpipedic);
            }
            GetParametersByRouteElement_InstanceParameters(elem, ref flexpipedic);
          } else if (elem.ElementType == ElementTypes.Duct) {
            RevitMEPDuct mep_duct = (RevitMEPDuct)elem;
            RevitMEPRouteType mep_duct_type = null;
            int ductTypeID = mep_duct.MEPTypeID;
            if (file.MEPRouteTypes.TryGetValue(ductTypeID, out mep_duct_type)) {
              GetParametersByRouteElement_TypeParameters(mep_duct_type, ref ductdic);
            }
            GetParametersByRouteElement_InstanceParameters(elem, ref ductdic);
          } else if (elem.ElementType == ElementTypes.FlexDuct) {
            RevitMEPFlexDuct mep_flexduct = (RevitMEPFlexDuct)elem;
            RevitMEPRouteType mep_flexduct_type = null;
            int flexductTypeID = mep_flexduct.MEPTypeID;
            if (file.MEPRouteTypes.TryGetValue(flexductTypeID, out mep_flexduct_type)) {
              GetParametersByRouteElement_TypeParameters(mep_flexduct_type, ref flexductdic);
            }
            GetParametersByRouteElement_InstanceParameters(elem, ref flexductdic);
          } else if (elem.ElementType == ElementTypes.CableTray) {
            RevitMEPCableTray mep_cabletray = (RevitMEPCableTray)elem;
            RevitMEPRouteType mep_cabletray_type = null;
            int cabletrayTypeID = mep_cabletray.MEPTypeID;
            if (file.MEPRouteTypes.TryGetValue(cabletrayTypeID, out mep_cabletray_type)) {
              GetParametersByRouteElement_TypeParameters(mep_cabletray_type, ref cabletraydic);
            }
            GetParametersByRouteElement_InstanceParameters(elem, ref cabletraydic);
          } else if (elem.ElementType == ElementTypes.Conduit) {
            RevitMEPConduit mep_conduit = (RevitMEPConduit)elem;
            RevitMEPRouteType mep_conduit_type = null;
            int conduitTypeID = mep_conduit.MEPTypeID;
            if (file.MEPRouteTypes.TryGetValue(conduitTypeID, out mep_conduit_type)) {
              GetParametersByRouteElement_TypeParameters(mep_conduit_type, ref condictdic);
            }
            GetParametersByRouteElement_InstanceParameters(elem, ref condictdic);
          }
        }
      }
      // Only element types with at least one parameter name get an entry, so a model without
      // conduits has no Conduit key.
      if (pipedic.Count > 0) {
        this.mepRouteElementParametersDic.Add(ElementTypes.Pipe, pipedic);
      }
      if (flexpipedic.Count > 0) {
        this.mepRouteElementParametersDic.Add(ElementTypes.FlexPipe, flexpipedic);
      }
      if (ductdic.Count > 0) {
        this.mepRouteElementParametersDic.Add(ElementTypes.Duct, ductdic);
      }
      if (flexductdic.Count > 0) {
        this.mepRouteElementParametersDic.Add(ElementTypes.FlexDuct, flexductdic);
      }
      if (condictdic.Count > 0) {
        this.mepRouteElementParametersDic.Add(ElementTypes.Conduit, condictdic);
      }
      if (cabletraydic.Count > 0) {
        this.mepRouteElementParametersDic.Add(ElementTypes.CableTray, cabletraydic);
      }
    }

    /// <summary>
    /// Typeパラメータを辞書に取得する
    /// </summary>
    private void GetParametersByRouteElement_TypeParameters(RevitMEPRouteType routeType, ref Dictionary<string, List<string>> dic) {
      // Adds routeType's parameters to dic without duplicate values; empty values never enter a
      // list.
      foreach (RevitParameter par in routeType.Parameters) {
        if (dic.ContainsKey(par.Name)) {
          // Once a name is known, empty values are ignored.
          if (string.IsNullOrEmpty(par.Value)) {
            continue;
          }
          bool exitValue = false;
          // Linear scan; the lists hold the distinct values of one parameter, so a repeat is
          // caught before adding.
          foreach (string value in dic[par.Name]) {
            if (par.Value == value) {
              exitValue = true;
              break;
            }
          }
          if (!exitValue) {
            string newParValue = par.Value;
            dic[par.Name].Add(newParValue);
          }
        } else {
          // The first sighting of a name always creates its entry, even with an empty value, so a
          // name can map to an empty list.
          List<string> addList = new List<string>();
          if (!string.IsNullOrEmpty(par.Value)) {
            addList.Add(par.Value);
          }
          dic.Add(par.Name, addList);
        }
      }
    }

    /// <summary>
    /// Instanceパラメータを辞書に取得する
    /// </summary>
    private void GetParametersByRouteElement_InstanceParameters(RevitElement revitElement, ref Dictionary<string, List<string>> dic) {
      // Same merge as the type version, fed from an element's instance parameters.
      foreach (RevitParameter par in revitElement.Parameters) {
        if (dic.ContainsKey(par.Name)) {
          if (string.IsNullOrEmpty(par.Value)) {
            continue;
          }
          bool exitValue = false;
          foreach (string value in dic[par.Name]) {
            if (par.Value == value) {
              exitValue = true;
              break;
            }
          }
          if (!exitValue) {
            string newParValue = par.Value;
            dic[par.Name].Add(newParValue);
          }
        } else {
          List<string> addList = new List<string>();
          if (!string.IsNullOrEmpty(par.Value)) {
            addList.Add(par.Value);
          }
          dic.Add(par.Name, addList);
        }
      }
    }

    /// <summary>
    /// フォームのロード
    /// </summary>
    private void RevitImportSettingsDialog_Load(object sender, EventArgs e) {
      // Reset on each load, then filled from the valve, instrument, plumbing-fitting, damper and
      // box folders of the parts tree.
      this.partsFolderInfos = new Dictionary<string, MappingPartsPanel.PartsFolderInfo>();
      // 配管、ダクト、ケーブルラック、配線管、、、のフォルダ名を取得
      string folderFullName = @"配管[部材]\弁類";
      CreatePartsFolders(Application.SpotPartsTreeSystem.FindTreeByFullName(folderFullName));
      folderFullName = @"配管[部材]\計器類";
      CreatePartsFolders(Application.SpotPartsTreeSystem.FindTreeByFullName(folderFullName));
      folderFullName = @"配管[部材]\給排水金具";
      CreatePartsFolders(Application.SpotPartsTreeSystem.FindTreeByFullName(folderFullName));
      folderFullName = @"ダクト[部材]\ダンパー";
      CreatePartsFolders(Application.SpotPartsTreeSystem.FindTreeByFullName(folderFullName));
      folderFullName = @"ダクト[部材]\ボックス・チャンバー";
      CreatePartsFolders(Application.SpotPartsTreeSystem.FindTreeByFullName(folderFullName));

      // Nodesの作成
      Dictionary<string, TreeNode> groupNodeMap = new Dictionary<string, TreeNode>();
      // Nodes are cached by group key and by category name so each category gets one node however
      // many elements share it.
      Dictionary<string, Dictionary<string, TreeNode>> categoryNodeMaps
        = new Dictionary<string, Dictionary<string, TreeNode>>();
      // Per category name, element count shown later in the node text; keys match each category
      // node's Name.
      Dictionary<string, int> elementCounts = new Dictionary<string, int>();
      foreach (RevitContents file in this.revitFile.Values) {
        foreach (RevitElement element in file.Elements) {
          RevitCategory category = null;
          // Elements whose category is not in this file's category table are skipped entirely and
          // counted nowhere.
          if (!file.Categories.TryGetValue(element.CategoryID, out category)) {
            continue;
          }

          // カテゴリーネームフォルダを取得
          int categoryNo = -1;
          // categoryNo receives the category's number in its group, or -1 for "2_Other".
          string categoryGroupName = GetCategoryGroup(category, ref categoryNo);
          TreeNode groupNode = null;
          // Group nodes are created on first use with Name and Text both set to the group key, so
          // sorting by Text orders the groups 0_Facility, 1_Architecture, 2_Other, 3_Spatial.
          if (!groupNodeMap.TryGetValue(categoryGroupName, out groupNode)) {
            groupNode = this.entitiyTreeView.Nodes.Add(categoryGroupName, categoryGroupName);
            entitiyTreeView.SetCheckBox(groupNode, true);
            groupNodeMap[categoryGroupName] = groupNode;
            categoryNodeMaps[categoryGroupName] = new Dictionary<string, TreeNode>();
          }

          // カテゴリーノードを取得
          string catName = category.Name;
          TreeNode categoryNode = null;
          if (!categoryNodeMaps[categoryGroupName].TryGetValue(catName, out categoryNode)) {
            categoryNode = groupNode.Nodes.Add(catName, catName);
            // Numbered categories get a zero-padded prefix so the sort follows the category maps:
            // walls, number 4, become "04_" plus the name. The prefix is removed after sorting.
            if (categoryNo != -1) {
              categoryNode.Text = String.Format("{0:D2}_", categoryNo) + category.Name;
            }
            categoryNodeMaps[categoryGroupName][catName] = categoryNode;
            entitiyTreeView.SetCheckBox(categoryNode, true);
          }

          // カテゴリーごとの総数をカウントする
          if (elementCounts.ContainsKey(catName)) {
            // Counts are per category name across all files, so the same category in two files
            // adds up.
            elementCounts[catName]++;
          } else {
            elementCounts[catName] = 1;
          }

          // 配管・ダクト・ケーブルトレイ・空調レイアウトのカウント
          if (element is RevitMEPRouteInstance) {
            // Counts route elements per system type name; elements whose system or system type is
            // not found are not counted.
            RevitMEPRouteInstance routeInstance = element as RevitMEPRouteInstance;
            if (routeInstance != null) {
              RevitMEPSystem system = null;
              int mepSystemID = routeInstance.MEPSystemID;
              if (file.MEPSystems.TryGetValue(mepSystemID, out system)) {
                RevitMEPSystemType systemType = null;
                int mepSystemTypeID = system.SystemTypeID;
                if (file.MEPSystemTypes.TryGetValue(mepSystemTypeID, out systemType)) {
                  if (elementCountOfSystems.ContainsKey(systemType.Name)) {
                    elementCountOfSystems[systemType.Name]++;
                  } else {
                    elementCountOfSystems[systemType.Name] = 1;
                  }
                }
              }
            }
          }
          // 設備・電器・衛生器具のカウント
          if (element is RevitMEPPartsInstance) {
            RevitMEPPartsInstance partsInstance = element as RevitMEPPartsInstance;
            RevitMEPFamily mepFamily = null;
            int mepFamilyID = partsInstance.MEPFamilyID;
            if (file.MEPFamilies.TryGetValue(mepFamilyID, out mepFamily)) {
              string mepTypeName = null;
              int mepTypeID = partsInstance.MEPTypeID;
              if (mepFamily.TypeNames.TryGetValue(mepTypeID, out mepTypeName)) {
                // The key separates mirrored and non-mirrored placements. Example: a family "AHU"
                // in OST_MechanicalEquipment gives "OST_MechanicalEquipment|AHU|Mirrored" or
                // "OST_MechanicalEquipment|AHU|".
                string mirrored = partsInstance.Mirrored ? "Mirrored" : "";
                // Under each family key, counts are kept per type name; instances whose type name
                // is unknown are not counted.
                string familyKey = category.BuiltInCategory + "|" + mepFamily.Name + "|" + mirrored;
                Dictionary<string, int> elementCountMap = null;
                if (!this.elementCountOfFamilies.TryGetValue(familyKey, out elementCountMap)) {
                  elementCountMap = new Dictionary<string, int>();
                  this.elementCountOfFamilies[familyKey] = elementCountMap;
                }
                if (elementCountMap.ContainsKey(mepTypeName)) {
                  elementCountMap[mepTypeName]++;
                } else {
                  elementCountMap[mepTypeName] = 1;
                }
              }
            }
          }
          // 設備のPSETパラメータだけを取得
          if (element is RevitMEPPartsInstance) {
            RevitMEPPartsInstance partsInstance = element as RevitMEPPartsInstance;

            RevitMEPFamily mepFamily = null;
            int mepFamilyID = partsInstance.MEPFamilyID;
            if (file.MEPFamilies.TryGetValue(mepFamilyID, out mepFamily)) {
              // Each parameter value is recorded both under the family-and-type key and under the
              // family-only key, so the family entry holds the union over all its types.
              List<Dictionary<string, StringCollection>> tmpPropertiesList = new List<Dictionary<string, StringCollection>>();

              string mepTypeName = null;
              int mepTypeID = partsInstance.MEPTypeID;
              if (mepFamily.TypeNames.TryGetValue(mepTypeID, out mepTypeName)) {
                Dictionary<string, StringCollection> typeProperties = null;
                // Example: family ID 42 with type "A" uses "42|A"; the family-only entry below
                // uses "42".
                string familyKey = mepFamily.ID.ToString() + "|" + mepTypeName;
                if (!this.valuesOfProperties.TryGetValue(familyKey, out typeProperties)) {
                  typeProperties = new Dictionary<string, StringCollection>();
                  this.valuesOfProperties[familyKey] = typeProperties;
                }
                tmpPropertiesList.Add(typeProperties);
              }

              Dictionary<string, StringCollection> familyProperties = null;
              // The family-only entry is added even when the type name is not found, so it exists
              // for every family seen.
              string key = mepFamily.ID.ToString();
              if (!this.valuesOfProperties.TryGetValue(key, out familyProperties)) {
                familyProperties = new Dictionary<string, StringCollection>();
                this.valuesOfProperties[key] = familyProperties;
              }
              tmpPropertiesList.Add(familyProperties);

              foreach (RevitParameter par in partsInstance.Parameters) {
                string name = par.Name;
                string value = par.Value;
                // Parameters with an empty name or value are ignored.
                if (!String.IsNullOrEmpty(name) && !String.IsNullOrEmpty(value)) {
                  foreach (Dictionary<string, StringCollection> properties in tmpPropertiesList) {
                    StringCollection values = null;
                    if (!properties.TryGetValue(name, out values)) {
                      values = new StringCollection();
                      properties[name] = values;
                    }
                    // StringCollection keeps insertion order; the Contains check keeps each value
                    // once per key.
                    if (!values.Contains(value)) {
                      values.Add(value);
                    }
                  }
                }
              }
            }
          }
          // ディティールカウントの取得
          if (element is RevitMEPPartsInstance) {
            RevitMEPPartsInstance partsInstance = element as RevitMEPPartsInstance;
            // Every family met gets an entry, starting at 0, even if its parts cannot be found.
            uint mepFamilyID = (uint)partsInstance.MEPFamilyID;
            if (!this.detailGeometryCountOfFamilies.ContainsKey(mepFamilyID)) {
              this.detailGeometryCountOfFamilies[mepFamilyID] = 0;
            }
            // The total adds up over all instances of the family, so two instances of a family
            // with three fine geometries count 6.
            RevitParts parts = file.GetParts(partsInstance.PartsID);
            if (parts != null) {
              foreach (RevitGeometry geometry in parts.Geometries) {
                RevitGeometryVisibility visibility = geometry.GetVisibility();
                // A geometry without visibility data counts; one with visibility data counts only
                // when shown at fine detail.
                if ((visibility != null) && !visibility.IsShownInFine) {
                  continue;
                }
                this.detailGeometryCountOfFamilies[mepFamilyID]++;
              }
            }
          }
        }   // foreach (RevitElement element in file.Elements)

        // 部屋
        if (file.RoomCompatibles.Count > 0) {
          int categoryNo = -1;
          // Rooms are not elements here; they get their own node whenever the file has
          // room-compatible objects, numbered as OST_Rooms.
          string categoryGroupName = GetCategoryGroup("OST_Rooms", ref categoryNo);
          TreeNode groupNode = null;
          if (!groupNodeMap.TryGetValue(categoryGroupName, out groupNode)) {
            groupNode = this.entitiyTreeView.Nodes.Add(categoryGroupName, categoryGroupName);
            entitiyTreeView.SetCheckBox(groupNode, true);
            groupNodeMap[categoryGroupName] = groupNode;
            categoryNodeMaps[categoryGroupName] = new Dictionary<string, TreeNode>();
          }
          // This literal is both the node Name and the key IsLoadRooms looks up. The count line
          // below sets rather than adds, so with several files the shown count is the last such
          // file's total.
          string catName = @"部屋";
          TreeNode categoryNode = null;
          if (!categoryNodeMaps[categoryGroupName].TryGetValue(catName, out categoryNode)) {
            categoryNode = groupNode.Nodes.Add(catName, catName);
            if (categoryNo != -1) {
              categoryNode.Text = String.Format("{0:D2}_", categoryNo) + catName;
            }
            categoryNodeMaps[categoryGroupName][catName] = categoryNode;
            entitiyTreeView.SetCheckBox(categoryNode, true);
          }
          // カテゴリーごとの総数をカウントする
          elementCounts[catName] = file.RoomCompatibles.Count;
        }
      }
      // ソート
      this.entitiyTreeView.Sort();

      // フォルダ名とアイテム数に表示
      foreach (TreeNode groupNode in this.entitiyTreeView.Nodes) {
        // Group keys are replaced by Japanese display labels after sorting, so the order set by
        // the numeric prefixes is kept.
        bool isSpatial = (groupNode.Name == "3_Spatial");
        bool isFacility = (groupNode.Name == "0_Facility");
        bool isArchitecture = (groupNode.Name == "1_Architecture");

        if (isSpatial) {
          groupNode.Text = "空間情報";
        } else if (isFacility) {
          groupNode.Text = "設備";
        } else if (isArchitecture) {
          groupNode.Text = "建築";
        } else {
          groupNode.Text = "その他";
        }

        foreach (TreeNode categoryNode in groupNode.Nodes) {
          // Only numbered groups carry a prefix; "2_Other" names are left whole, since their own
          // underscores are not prefixes.
          if (isSpatial || isArchitecture || isFacility) {
            string beforeStrings = "_";
            // Cuts through the first underscore: "04_" plus the name leaves the name. A text with
            // no underscore gives IndexOf −1 + 1 = 0 and stays unchanged.
            int index = categoryNode.Text.IndexOf(beforeStrings) + 1;
            categoryNode.Text = categoryNode.Text.Substring(index);
          }
          string afterStrings = @"点 ] ";
          string beforeStrings2 = @" [ ";
          // Looked up by node Name, the raw category name, so the count key matches however the
          // text was changed; for example "[ 12点 ]" is appended.
          categoryNode.Text += beforeStrings2 + elementCounts[categoryNode.Name] + afterStrings;
        }
      }
      // ツリー全体を展開
      this.entitiyTreeView.ExpandAll();
      // Scrolls to the first group; an empty tree, from a file with no categorised elements or
      // rooms, is skipped.
      if (this.entitiyTreeView.Nodes.Count != 0) {
        this.entitiyTreeView.Nodes[0].EnsureVisible();
      }
    }

    /// <summary>
    /// フォームがクローズされたときに呼び出されます
    /// </summary>
    private void RevitImportSettingsDialog_FormClosed(object sender, FormClosedEventArgs e) {

      // Runs on every close, OK or not, so the three mapping-dialog flags persist even when the
      // import is cancelled.
      string key = @"CmdPanel.RebroLink.RevitImportSettingsDialog.";
      string postfix = "UseRGFMapping";
      Application.Parameters.set_Boolean(key + postfix, this.useRgfMapping);
      postfix = "OverwriteFamilyName";
      Application.Parameters.set_Boolean(key + postfix, this.overwriteFamilyName);
      postfix = "ImportCoarseGeometriesOnlyFamily";
      Application.Parameters.set_Boolean(key + postfix, this.importCoarseGeometriesOnlyFamily);
    }

    /// <summary>
    /// ベースラインを座標軸に読込・表示する
    /// </summary>
    private void CheckBoxBaseLine_CheckedChanged(object sender, EventArgs e) {
      // The display option only applies to a loaded base line, so it is disabled otherwise while
      // keeping its check state.
      this.checkBoxBaseLineShow.Enabled = this.checkBoxBaseLine.Checked;
    }

    /// <summary>
    /// 床レイアウト
    /// </summary>
    private void CheckBoxFloorLayout_CheckedChanged(object sender, EventArgs e) {
      // The layout-group box is enabled while either floor-layout option is on; the new-layout
      // handler applies the same rule.
      this.checkBoxRoomNote.Enabled = this.checkBoxFloorLayout.Checked;

      if (!this.checkBoxFloorNewLayout.Checked && !this.checkBoxFloorLayout.Checked) {
        this.checkBoxLayoutGroupName.Enabled = false;
      } else {
        this.checkBoxLayoutGroupName.Enabled = true;
      }
    }

    /// <summary>
    /// CEQ形状のロード・RadioButton
    /// </summary>
    private void LoadCEQShapeRadioButton_CheckedChanged(object sender, EventArgs e) {
      // Mapping, revision and symbol scale only matter when CEQ shapes are loaded; both radio
      // buttons share this handler.
      this.facilityMappingButton.Enabled = (loadCEQShapeRadioButton.Checked);
      this.reviseCEQPartsCheckBox.Enabled = (loadCEQShapeRadioButton.Checked);
      this.symbolGroupBox.Enabled = (loadCEQShapeRadioButton.Checked);
    }

    /// <summary>
    /// 設備マッピング設定
    /// </summary>
    private void FacilityMappingButton_Click(object sender, EventArgs e) {
      // Hands over the shared caches, counts and flags; the dialog works on mepMappings through
      // the data-table methods below.
      RevitImportSettingsMappingDialog mappingDialog = new RevitImportSettingsMappingDialog(
        this.DebugEnabled,
        this.debugSettings,
        this.revitFile, this.command, database, partsCache, this.mepRgfMappings,
        this.useRgfMapping, this.overwriteFamilyName, this.importCoarseGeometriesOnlyFamily,
        this.partsFolderInfos,
        this.elementCountOfSystems, this.elementCountOfFamilies, this.valuesOfProperties,
        this.detailGeometryCountOfFamilies);

      mappingDialog.SetMEPMappingsToDataTable(this.mepMappings);
      mappingDialog.SetMEPRouteElementParameters(this.mepRouteElementParametersDic);
      // Cancel leaves mepMappings, the file and the three flags as they were.
      if (Application.ModalDialog.Show(mappingDialog) == DialogResult.OK) {
        // Entries under the keys the dialog reports are removed from all three mapping tables
        // before the dialog's rows are read back, so edited entries are replaced rather than
        // merged.
        foreach (string key in mappingDialog.GetSystemMappingKeys()) {
          this.mepMappings.SystemMappings.Remove(key);
        }
        foreach (string key in mappingDialog.GetRouteTypeMappingKeys()) {
          this.mepMappings.RouteTypeMappings.Remove(key);
        }
        foreach (string key in mappingDialog.GetFamilyMappingKeys()) {
          this.mepMappings.FamilyMappings.Remove(key);
        }
        mappingDialog.GetMEPMappingsFromDataTable(this.mepMappings);
        // The mapping file is written right away, not in UpdateParameters.
        this.mepMappings.Save(Application.Directories.LocalDataFiles + "RevitMEPMappings.xml");

        // The flags are copied only on OK and saved when this form closes.
        this.useRgfMapping = mappingDialog.UseRGFMapping;
        this.overwriteFamilyName = mappingDialog.OverwriteFamilyName;
        this.importCoarseGeometriesOnlyFamily = mappingDialog.ImportCoarseGeometriesOnlyFamily;
      }
    }

    /// <summary>
    /// ボタンクリック時イベント
    /// </summary>
    private void DebugButton_ButtonClick(object sender, EventArgs e) {
      // Toggles first, so the workbook choice below sees the new debug state.
      this.debugButton.Checked = !(this.debugButton.Checked);
      bool isSetupMEPRGF = false;
      // Same workbook choice as in AcquireParameters: a debug user workbook when enabled and
      // flagged, the default one otherwise.
      if (this.DebugEnabled && this.get_DebugFlag("UserRGFExcelBook")) {  // ユーザーのマッピングファイルを開くロジック
        isSetupMEPRGF = mepRgfMappings.LoadXlsx(this["UserRGFExcelBookPath"]);
      } else {
        isSetupMEPRGF = mepRgfMappings.LoadXlsx();
      }
      if (!isSetupMEPRGF) {
        Application.MessageBox.ShowError("RevitGenericFamilyマッピング情報の読み込み中にエラーが発生しました。");
      }
    }

    /// <summary>
    /// ドロップダウンボタンクリック時イベント
    /// </summary>
    private void DebugButton_DropDownButtonClick(object sender, EventArgs e) {
      // The drop-down starts from the in-memory debug settings, not from Application.Parameters.
      RevitImportSettingsDebugDialog debugDialog = new RevitImportSettingsDebugDialog();
      debugDialog.AcquireParameters(this.debugSettings);
      debugDialog.SetMEPRGFMappings(mepRgfMappings);

      System.Drawing.Size dialogSize = debugDialog.Size;
      System.Drawing.Rectangle buttonRect = debugButton.Bounds;
      // Places the drop-down against the button's screen rectangle, sized to the dialog's own
      // size.
      System.Drawing.Rectangle dropRect = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(buttonRect), dialogSize);
      debugDialog.Bounds = dropRect;

      // Shown modeless; the result is copied back in DropDown_Closed rather than here.
      debugDialog.Closed += new EventHandler(this.DropDown_Closed);
      debugDialog.Show(this);
    }

    /// <summary>
    /// ドロップダウンがすべてクローズされたとき発生するイベント
    /// </summary>
    private void DropDown_Closed(object sender, EventArgs e) {
      // Whatever the drop-down holds when it closes is copied into debugSettings; there is no
      // cancel path.
      RevitImportSettingsDebugDialog result = sender as RevitImportSettingsDebugDialog;
      if (result != null) {
        result.UpdateParameters(this.debugSettings);
      }
    }

    /// <summary>
    /// 床レイアウト（新規layoutシート）
    /// </summary>
    private void CheckBoxFloorNewLayout_CheckedChanged(object sender, EventArgs e) {
      // Same rule as the floor-layout handler; either option alone keeps the group box enabled.
      if (!this.checkBoxFloorNewLayout.Checked && !this.checkBoxFloorLayout.Checked) {
        this.checkBoxLayoutGroupName.Enabled = false;
      } else {
        this.checkBoxLayoutGroupName.Enabled = true;
      }
    }

    /// <summary>
    /// グループ名取込チェックボックスをクリック時イベント
    /// </summary>
    private void CheckBoxLayoutGroupName_CheckedChanged(object sender, EventArgs e) {
      // The name box follows the check only while the check box is enabled.
      if (this.checkBoxLayoutGroupName.Enabled) {
        this.groupNameValueBox.Enabled = this.checkBoxLayoutGroupName.Checked;
      } else {
        groupNameValueBox.Enabled = false;
      }
    }
    /// <summary>
    /// グループ名取込チェックボックスのEnable変更時イベント
    /// </summary>
    private void CheckBoxLayoutGroupName_EnabledChanged(object sender, EventArgs e) {
      // Needed besides the CheckedChanged handler, because disabling the check box does not change
      // its checked state and raises no CheckedChanged.
      if (this.checkBoxLayoutGroupName.Enabled) {
        this.groupNameValueBox.Enabled = this.checkBoxLayoutGroupName.Checked;
      } else {
        this.groupNameValueBox.Enabled = false;
      }
    }

    /// <summary>
    /// 防火構造設定ボタンクリック時イベント
    /// </summary>
    private void FireProofStructureSettingButton_Click(object sender, EventArgs e) {
      // Wall and floor parameters are gathered again on each click, offering the model's current
      // group, name and value triples.
      IfcInformation informationParameters = GetParametersOfWallAndFloor();
      // The same dialog class serves fire-proof structures (false, no compartment types) and fire
      // compartments (true, with types).
      IfcImportSettingsFireProofStructureDialog settingDialog
        = new IfcImportSettingsFireProofStructureDialog(false, informationParameters,
        null);
      // Restores the saved window size before showing; both fire-safety buttons share this size
      // key.
      string key = @"IfcImportSettingsFireProofStructureDialog.Size";
      Application.Parameters.GetWindowSize(key, settingDialog);
      settingDialog.SetFireProofStructureList(this.fireProofStructureList);
      // On OK the list is replaced by the dialog's result; otherwise the old list stays.
      if (Application.ModalDialog.Show(settingDialog, this) == DialogResult.OK) {
        this.fireProofStructureList = settingDialog.GetFireProofStructureList();
      }
      key = @"IfcImportSettingsFireProofStructureDialog.Size";
      // Size is saved on every close, OK or cancel.
      Application.Parameters.SetWindowSize(key, settingDialog);
    }

    /// <summary>
    /// 防火区画ボタンクリック時イベント
    /// </summary>
    private void FireCompartmentSettingButton_Click(object sender, EventArgs e) {
      // Compartment mode passes the loaded compartment types as the choices for each row.
      IfcInformation informationParameters = GetParametersOfWallAndFloor();
      IfcImportSettingsFireProofStructureDialog settingDialog
        = new IfcImportSettingsFireProofStructureDialog(true, informationParameters,
        this.fireCompartmentTypes);
      string key = @"IfcImportSettingsFireProofStructureDialog.Size";
      Application.Parameters.GetWindowSize(key, settingDialog);
      settingDialog.SetFireCompartmentList(this.fireCompartmentList);
      if (Application.ModalDialog.Show(settingDialog, this) == DialogResult.OK) {
        this.fireCompartmentList = settingDialog.GetFireCompartmentList();
      }
      key = @"IfcImportSettingsFireProofStructureDialog.Size";
      Application.Parameters.SetWindowSize(key, settingDialog);
    }

    /// <summary>
    /// 壁仕様ボタンクリック時イベント
    /// </summary>
    private void WallInfoSettingButton_Click(object sender, EventArgs e) {
      // Wall material choices come from wallInfos, loaded from settings in the constructor.
      IfcImportSettingsWallInfoDialog wallInformationDialog
        = new IfcImportSettingsWallInfoDialog(GetParametersOfWallAndFloor(), this.wallInfos);
      string key = @"IfcImportSettingsWallInfoDialog.Size";
      Application.Parameters.GetWindowSize(key, wallInformationDialog);
      wallInformationDialog.SetWallInfos(this.wallInfoList);
      if (Application.ModalDialog.Show(wallInformationDialog, this) == DialogResult.OK) {
        this.wallInfoList = wallInformationDialog.GetWallInfos();
      }
      key = @"IfcImportSettingsWallInfoDialog.Size";
      Application.Parameters.SetWindowSize(key, wallInformationDialog);
    }

    /// <summary>
    /// 床材料ボタンクリック時イベント
    /// </summary>
    private void FloorMaterialInfoButton_Click(object sender, EventArgs e) {
      // Floor material choices come from floorMaterialInfos, loaded in the constructor; the result
      // replaces the list only on OK.
      IfcImportSettingsFloorMaterialInfoDialog floorMaterialInfoDialog
        = new IfcImportSettingsFloorMaterialInfoDialog(GetParametersOfWallAndFloor(), this.floorMaterialInfos);
      string key = @"IfcImportSettingsFloorMaterialInfoDialog.Size";
      Application.Parameters.GetWindowSize(key, floorMaterialInfoDialog);
      floorMaterialInfoDialog.SetFloorMaterialInfos(this.floorMaterialInfoList);
      if (Application.ModalDialog.Show(floorMaterialInfoDialog, this) == DialogResult.OK) {
        this.floorMaterialInfoList = floorMaterialInfoDialog.GetFloorMaterialInfos();
      }
      key = @"IfcImportSettingsFloorMaterialInfoDialog.Size";
      Application.Parameters.SetWindowSize(key, floorMaterialInfoDialog);
    }

    #endregion

    /// <summary>
    /// Revit, the first member, is both the default read by AcquireParameters and the fallback when
    /// no radio button is checked.
    /// </summary>
    public enum SymbolScaleType { Revit, Model, Paper };
  }
}
