/*
 * Shows a form for adding or editing one fire-compartment penetration rule. The conditions are the
 * compartment type, the wall, floor or beam structure with its material and floor thickness, and
 * the route kind, purpose, material and size. The treatment is the parts, penetration material,
 * length, damper and damper length. The constructor records the designer layout, which
 * SetControlVisible later uses to hide rows and pack the groups whenever the kind or structure
 * changes. Initialize fills the lists and then pushes an existing item through the properties,
 * which convert between display text such as "All", "Nothing" or "More than t1.5" and stored
 * values. Pressing OK runs FormClosing, which checks the visible, enabled number boxes and keeps
 * the form open on the first bad value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValueType = ValleLia.Forms.Controls.ValueType;
using Point = System.Drawing.Point;


#nullable disable

namespace ValleLia.Commands.Architecture
{
  /// <summary>
  /// Supplies its Enter-key focus order through MoveFocusByEnterKey.
  /// </summary>
  public class OptionFireCompartmentPenetrationAddDialog : Form, IMoveFocusByEnterKey
  {
    private Button buttonOK;
    private Button buttonCancel;
    private ValueBox kindValueBox;
    private ValueBox purposeValueBox;
    private ValueBox materialValueBox;
    private ValueBox sizeValueBox;
    private ValueBox penetrationLengthValueBox;
    private ValueBox damperValueBox;
    private ValueBox damperLengthValueBox;
    private ObjectTreeComboBox penetrationMaterialComboBox;
    private Label label1;
    private RadioButton wallRadioButton;
    private RadioButton floorRadioButton;
    private FireCompartmentPartsTreeComboBox penetrationTreatmentValueBox;
    private GroupBox conditionGroupBox;
    private GroupBox processGroupBox;
    private GroupBox compartmentGroupBox;
    private GroupBox frameGroupBox;
    private GroupBox routeGroupBox;
    private ValueBox compartmentTypeValueBox;
    private ValueBox structureMaterialValueBox;
    private ValueBox floorThicknessValueBox;
    private RadioButton beamRadioButton;
    private Container components;
    public event OptionFireCompartmentPenetrationAddDialogClosingEventHandler DialogClosing;
    private bool isEditMode;
    /// <summary>
    /// Holds one of three category strings set by KindValueBox_SelectedIndexChanged from the chosen
    /// kind, and stays null until that handler first runs; the purpose, material,
    /// penetration-material and damper lists, and the rows shown, all depend on it.
    /// </summary>
    private string purposeKind;
    /// <summary>
    /// Designer Y positions of the purpose, material and size rows, used as slots into which
    /// SetControlVisible packs whichever of them are visible.
    /// </summary>
    private int[] conditionControlYList;
    /// <summary>
    /// Designer Y positions of the five treatment rows, used as packing slots in the same way.
    /// </summary>
    private int[] processControlYList;
    /// <summary>
    /// Form height with every row shown; SetControlVisible subtracts one row height per hidden row
    /// from it.
    /// </summary>
    private int originalHeight;
    /// <summary>
    /// Vertical gap between the bottom of the condition group and the top of the treatment group,
    /// reused as the gap below the frame group.
    /// </summary>
    private int offsetFromConditionGroupBox;
    private FireCompartmentPartsInfos partsInfos;
    private WallInfos wallInfos;
    private FloorMaterialInfos floorMaterialInfos;
    private FireCompartmentTypes fireCompartmentTypes;

    /// <summary>
    /// Positions and heights must be captured here, before SetControlVisible moves or resizes
    /// anything, because every later layout is computed from these designer values.
    /// </summary>
    public OptionFireCompartmentPenetrationAddDialog(
      bool isEditMode,
      FireCompartmentPartsInfos partsInfos,
      WallInfos wallInfos,
      FloorMaterialInfos floorMaterialInfos,
      FireCompartmentTypes fireCompartmentTypes)
    {
      // If any step below throws, the finally block disposes the half-built form so its components
      // are released before the exception leaves the constructor.
      bool initialized = false;
      try
      {
        InitializeComponent();
        ValleLia.Application.DpiHelper.SetupDefaultFont((ContainerControl) this);
        // InitializeComponent leaves the border as None; switching to Sizable with the designer
        // size as minimum lets the user widen the form, and SetControlVisible later fixes its
        // height.
        this.FormBorderStyle = FormBorderStyle.Sizable;
        this.MinimumSize = new Size(this.Width, this.Height);
        this.isEditMode = isEditMode;
        this.partsInfos = partsInfos;
        this.wallInfos = wallInfos;
        this.floorMaterialInfos = floorMaterialInfos;
        this.fireCompartmentTypes = fireCompartmentTypes;
        if (isEditMode)
          this.Text = "Editing fire protection compartment penetration";
        this.conditionControlYList = new int[3];
        this.conditionControlYList[0] = this.purposeValueBox.Location.Y;
        this.conditionControlYList[1] = this.materialValueBox.Location.Y;
        this.conditionControlYList[2] = this.sizeValueBox.Location.Y;
        this.processControlYList = new int[5];
        this.processControlYList[0] = ((ValueBox)this.penetrationTreatmentValueBox).Location.Y;
        this.processControlYList[1] = ((ValueBox)this.penetrationMaterialComboBox).Location.Y;
        this.processControlYList[2] = this.penetrationLengthValueBox.Location.Y;
        this.processControlYList[3] = this.damperValueBox.Location.Y;
        this.processControlYList[4] = this.damperLengthValueBox.Location.Y;
        this.originalHeight = this.Height;
        Point location = this.processGroupBox.Location;
        Point point = this.conditionGroupBox.Location;
        int height = this.conditionGroupBox.Height;
        // For example, a condition group at Y 10 with height 200 and a treatment group at Y 216
        // give a gap of 6.
        this.offsetFromConditionGroupBox = location.Y - height - point.Y;
        // Adds the "Nothing" treatment entry and selects it.
        this.SetToolTree();
        initialized = true;
      }
      finally
      {
        if (!initialized)
        {
          base.Dispose(true);
        }
      }
    }

    /// <summary>
    /// The "All" entry maps to null in both directions; a type not found in the list falls back to
    /// index 0, which SetCompartmentTypeValueBox always fills with "All".
    /// </summary>
    public FireCompartmentType CompartmentType
    {
      get
      {
        string str = "All";
        if (this.compartmentTypeValueBox.Value == str)
          return (FireCompartmentType) null;
        // Gives null if the selected item is not a FireCompartmentType.
        return this.compartmentTypeValueBox.SelectedItem as FireCompartmentType;
      }
      set
      {
        if (value == null)
        {
          this.compartmentTypeValueBox.Value = "All";
        }
        else
        {
          int typeIndex = this.compartmentTypeValueBox.IndexOf((object) value);
          this.compartmentTypeValueBox.SelectedIndex = typeIndex == -1 ? 0 : typeIndex;
        }
      }
    }

    /// <summary>
    /// Beam is the fallback in both directions: the getter returns it when neither wall nor floor
    /// is checked, and the setter checks it for any value other than Wall or Floor.
    /// </summary>
    public FireCompartmentPenetrationItem.TargetStructures TargetStructure
    {
      get
      {
        if (this.wallRadioButton.Checked)
          return FireCompartmentPenetrationItem.TargetStructures.Wall;
        return this.floorRadioButton.Checked ? FireCompartmentPenetrationItem.TargetStructures.Floor : FireCompartmentPenetrationItem.TargetStructures.Beam;
      }
      set
      {
        if (value == FireCompartmentPenetrationItem.TargetStructures.Wall)
          this.wallRadioButton.Checked = true;
        else if (value == FireCompartmentPenetrationItem.TargetStructures.Floor)
          this.floorRadioButton.Checked = true;
        else
          this.beamRadioButton.Checked = true;
      }
    }

    /// <summary>
    /// Converts between the "All" shown in the box and the "すべて" used in the stored item; any other
    /// material name passes through unchanged.
    /// </summary>
    public string StructureMaterial
    {
      get
      {
        if (this.structureMaterialValueBox.Value == "All")
          return "すべて";
        return this.structureMaterialValueBox.Value;
      }
      set
      {
        if (value == "すべて")
          this.structureMaterialValueBox.Value = "All";
        else
          this.structureMaterialValueBox.Value = value;
      }
    }

    /// <summary>
    /// Reads as 0 for walls and beams, even if the box still holds an earlier floor value; the
    /// setter writes the box whatever the structure.
    /// </summary>
    public double FloorThickness
    {
      get
      {
        return this.TargetStructure == FireCompartmentPenetrationItem.TargetStructures.Floor ? this.floorThicknessValueBox.ValueDouble : 0.0;
      }
      set => this.floorThicknessValueBox.ValueDouble = value;
    }

    /// <summary>
    /// Round-trips through the enum member name, so the kind list entries must be spelled like the
    /// TargetKinds members for ToEnum to parse them.
    /// </summary>
    public FireCompartmentPenetrationItem.TargetKinds TargetKind
    {
      get
      {
        return StringConvert.ToEnum<FireCompartmentPenetrationItem.TargetKinds>(this.kindValueBox.Value);
      }
      set => this.kindValueBox.Value = value.ToString();
    }

    /// <summary>
    /// The box holds display names; the getter finds the first purpose item with that display name
    /// in any category and returns its Name, or "" when none matches.
    /// </summary>
    public string Purpose
    {
      get
      {
        if (this.purposeValueBox.Value == "All")
          return "すべて";
        foreach (PurposeCategory purpose in ValleLia.Application.PurposeList)
        {
          PurposeItem purposeItem = purpose.GetPurposeItemToDisplayName(this.purposeValueBox.Value);
          if (purposeItem != null)
            return purposeItem.Name;
        }
        return "";
      }
      set
      {
        // The setter looks the stored name up by key and shows the first matching item's display
        // name; a name found in no category leaves the box as it was.
        if (value == "すべて")
          this.purposeValueBox.Value = "All";
        foreach (PurposeCategory purpose in ValleLia.Application.PurposeList)
        {
          PurposeItem purposeItem = purpose[value];
          if (purposeItem != null)
          {
            this.purposeValueBox.Value = purposeItem.DisplayName;
            break;
          }
        }
      }
    }

    /// <summary>
    /// Round-trips through the enum member name, as TargetKind does.
    /// </summary>
    public FireCompartmentPenetrationItem.TargetMaterials TargetMaterial
    {
      get
      {
        return StringConvert.ToEnum<FireCompartmentPenetrationItem.TargetMaterials>(this.materialValueBox.Value);
      }
      set => this.materialValueBox.Value = value.ToString();
    }

    public double Size
    {
      get => this.sizeValueBox.ValueDouble;
      set => this.sizeValueBox.ValueDouble = value;
    }

    /// <summary>
    /// "Nothing" means no treatment and reads as ""; otherwise backslashes become spaces, so a
    /// classification "A\B" reads as "A B".
    /// </summary>
    public string PartsClassification
    {
      get
      {
        if (((ValueBox) this.penetrationTreatmentValueBox).Value == "Nothing")
          return "";
        return this.penetrationTreatmentValueBox.Classification.Replace("\\", " ");
      }
      set => this.penetrationTreatmentValueBox.Classification = value;
    }

    /// <summary>
    /// An empty or null value selects the "Nothing" entry added by SetToolTree.
    /// </summary>
    public string Parts
    {
      get
      {
        return ((ValueBox) this.penetrationTreatmentValueBox).Value == "Nothing" ? "" : ((ValueBox) this.penetrationTreatmentValueBox).Value.Replace("\\", " ");
      }
      set
      {
        if (string.IsNullOrEmpty(value))
          ((ValueBox) this.penetrationTreatmentValueBox).Value = "Nothing";
        else
          ((ValueBox) this.penetrationTreatmentValueBox).Value = value;
      }
    }

    /// <summary>
    /// Reads as "" when no treatment is chosen, with backslashes replaced by spaces like the other
    /// treatment fields.
    /// </summary>
    public string PartsCertificationNumber
    {
      get
      {
        if (((ValueBox) this.penetrationTreatmentValueBox).Value == "Nothing")
          return "";
        return this.penetrationTreatmentValueBox.CertificationNumber.Replace("\\", " ");
      }
      set => this.penetrationTreatmentValueBox.CertificationNumber = value;
    }

    /// <summary>
    /// The getter returns the FolderFullID of the first item in a selected material tree, or the
    /// string stored for a plain entry. "More than t1.5" becomes "t1.6" and the "\Nothing" entry
    /// gives "". The setter reverses this: a value found in the parts tree selects its parent's
    /// path with "材料" removed, which matches the keys built by AddComboBoxTreeNode. Any other
    /// non-empty value is selected as "\" plus the value, with "t1.6" turned back into "More than
    /// t1.5". An empty value leaves the selection unchanged.
    /// </summary>
    public string MaterialPath
    {
      get
      {
        if (this.penetrationMaterialComboBox.SelectedObject is SpotPartsTree selectedObject && selectedObject.TreeItemCount > 0)
          return selectedObject.get_TreeItem(0).FolderFullID;
        if (!(this.penetrationMaterialComboBox.SelectedObject is string selectedObject1))
          return "";
        return !(selectedObject1 == "More than t1.5") ? selectedObject1 : "t1.6";
      }
      set
      {
        SpotPartsTreeItem spotPartsTreeItem = ValleLia.Application.SpotPartsTreeSystem.FindTreeItemAll(value);
        if (spotPartsTreeItem != null && spotPartsTreeItem.Parent != null)
          this.penetrationMaterialComboBox.SelectedPath = spotPartsTreeItem.Parent.FullPath.Replace("材料", "");
        else if (!string.IsNullOrEmpty(value))
          this.penetrationMaterialComboBox.SelectedPath = "\\" + (value == "t1.6" ? "More than t1.5" : value);
      }
    }

    /// <summary>
    /// Reads as 0 while the box is disabled, which happens for non-duct kinds until a penetration
    /// material is chosen.
    /// </summary>
    public double Length
    {
      get => this.penetrationLengthValueBox.Enabled ? this.penetrationLengthValueBox.ValueDouble : 0.0;
      set => this.penetrationLengthValueBox.ValueDouble = value;
    }

    public string Damper
    {
      get => this.damperValueBox.Value;
      set => this.damperValueBox.Value = value;
    }

    /// <summary>
    /// Reads as 0 while disabled, that is while no damper is chosen.
    /// </summary>
    public double DamperLength
    {
      get => this.damperLengthValueBox.Enabled ? this.damperLengthValueBox.ValueDouble : 0.0;
      set => this.damperLengthValueBox.ValueDouble = value;
    }

    private void DisposeComponents()
    {
      Container container = this.components;
      if (container != null)
        container.Dispose();
    }

    /// <summary>
    /// The components container is disposed before the base form, and the base call still runs in
    /// the finally block if that disposal throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          this.DisposeComponents();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }

    /// <summary>
    /// Builds the controls, applies their layout from the form's resources, nests them in the
    /// condition, compartment, frame, route and treatment groups, and wires the kind, damper,
    /// material, structure and form events. Only wallRadioButton and floorRadioButton get a
    /// CheckedChanged handler.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof (OptionFireCompartmentPenetrationAddDialog));
      this.buttonOK = new Button();
      this.buttonCancel = new Button();
      this.kindValueBox = new ValueBox();
      this.purposeValueBox = new ValueBox();
      this.materialValueBox = new ValueBox();
      this.sizeValueBox = new ValueBox();
      this.penetrationTreatmentValueBox = new FireCompartmentPartsTreeComboBox();
      this.penetrationLengthValueBox = new ValueBox();
      this.damperValueBox = new ValueBox();
      this.damperLengthValueBox = new ValueBox();
      this.penetrationMaterialComboBox = new ObjectTreeComboBox();
      this.label1 = new Label();
      this.wallRadioButton = new RadioButton();
      this.floorRadioButton = new RadioButton();
      this.conditionGroupBox = new GroupBox();
      this.compartmentGroupBox = new GroupBox();
      this.compartmentTypeValueBox = new ValueBox();
      this.frameGroupBox = new GroupBox();
      this.beamRadioButton = new RadioButton();
      this.floorThicknessValueBox = new ValueBox();
      this.structureMaterialValueBox = new ValueBox();
      this.routeGroupBox = new GroupBox();
      this.processGroupBox = new GroupBox();
      this.conditionGroupBox.SuspendLayout();
      this.compartmentGroupBox.SuspendLayout();
      this.frameGroupBox.SuspendLayout();
      this.routeGroupBox.SuspendLayout();
      this.processGroupBox.SuspendLayout();
      this.SuspendLayout();
      componentResourceManager.ApplyResources((object) this.buttonOK, "buttonOK");
      this.buttonOK.DialogResult = DialogResult.OK;
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources((object) this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources((object) this.kindValueBox, "kindValueBox");
      this.kindValueBox.Name = "kindValueBox";
      this.kindValueBox.Style = ValueBoxStyle.DropDownList;
      this.kindValueBox.SelectedIndexChanged += new EventHandler(this.KindValueBox_SelectedIndexChanged);
      componentResourceManager.ApplyResources((object) this.purposeValueBox, "purposeValueBox");
      this.purposeValueBox.Name = "purposeValueBox";
      this.purposeValueBox.Style = ValueBoxStyle.DropDownList;
      componentResourceManager.ApplyResources((object) this.materialValueBox, "materialValueBox");
      this.materialValueBox.Name = "materialValueBox";
      this.materialValueBox.Style = ValueBoxStyle.DropDownList;
      componentResourceManager.ApplyResources((object) this.sizeValueBox, "sizeValueBox");
      this.sizeValueBox.Name = "sizeValueBox";
      this.sizeValueBox.ValueType = ValueType.Float;
      componentResourceManager.ApplyResources((object) this.penetrationTreatmentValueBox, "penetrationTreatmentValueBox");
      this.penetrationTreatmentValueBox.CertificationNumber = "";
      this.penetrationTreatmentValueBox.Classification = "";
      this.penetrationTreatmentValueBox.CollapseNamesKey = "Cmd.Architecture.OptionFireCompartmentPenetrationAddDialog";
      this.penetrationTreatmentValueBox.DropSizeKey = "Cmd.Architecture.OptionFireCompartmentPenetrationAddDialog";
      ((ValueBox) this.penetrationTreatmentValueBox).Name = "penetrationTreatmentValueBox";
      componentResourceManager.ApplyResources((object) this.penetrationLengthValueBox, "penetrationLengthValueBox");
      this.penetrationLengthValueBox.Name = "penetrationLengthValueBox";
      this.penetrationLengthValueBox.ValueType = ValueType.Float;
      componentResourceManager.ApplyResources((object) this.damperValueBox, "damperValueBox");
      this.damperValueBox.Name = "damperValueBox";
      this.damperValueBox.Style = ValueBoxStyle.DropDown;
      this.damperValueBox.SelectedIndexChanged += new EventHandler(this.DamperValueBox_SelectedIndexChanged);
      this.damperValueBox.ValueChanged += new EventHandler(this.DamperValueBox_ValueChanged);
      componentResourceManager.ApplyResources((object) this.damperLengthValueBox, "damperLengthValueBox");
      this.damperLengthValueBox.Name = "damperLengthValueBox";
      this.damperLengthValueBox.ValueType = ValueType.Float;
      componentResourceManager.ApplyResources((object) this.penetrationMaterialComboBox, "penetrationMaterialComboBox");
      ((ValueBox) this.penetrationMaterialComboBox).Name = "penetrationMaterialComboBox";
      this.penetrationMaterialComboBox.SelectedChanged += new EventHandler(this.PenetrationMaterialComboBox_SelectedChanged);
      componentResourceManager.ApplyResources((object) this.label1, "label1");
      this.label1.Name = "label1";
      this.wallRadioButton.Checked = true;
      componentResourceManager.ApplyResources((object) this.wallRadioButton, "wallRadioButton");
      this.wallRadioButton.Name = "wallRadioButton";
      this.wallRadioButton.TabStop = true;
      this.wallRadioButton.UseVisualStyleBackColor = true;
      this.wallRadioButton.CheckedChanged += new EventHandler(this.StructureRadioButton_CheckedChanged);
      componentResourceManager.ApplyResources((object) this.floorRadioButton, "floorRadioButton");
      this.floorRadioButton.Name = "floorRadioButton";
      this.floorRadioButton.UseVisualStyleBackColor = true;
      this.floorRadioButton.CheckedChanged += new EventHandler(this.StructureRadioButton_CheckedChanged);
      componentResourceManager.ApplyResources((object) this.conditionGroupBox, "conditionGroupBox");
      this.conditionGroupBox.Controls.Add((Control) this.compartmentGroupBox);
      this.conditionGroupBox.Controls.Add((Control) this.frameGroupBox);
      this.conditionGroupBox.Controls.Add((Control) this.routeGroupBox);
      this.conditionGroupBox.Name = "conditionGroupBox";
      this.conditionGroupBox.TabStop = false;
      componentResourceManager.ApplyResources((object) this.compartmentGroupBox, "compartmentGroupBox");
      this.compartmentGroupBox.Controls.Add((Control) this.compartmentTypeValueBox);
      this.compartmentGroupBox.Name = "compartmentGroupBox";
      this.compartmentGroupBox.TabStop = false;
      componentResourceManager.ApplyResources((object) this.compartmentTypeValueBox, "compartmentTypeValueBox");
      this.compartmentTypeValueBox.Name = "compartmentTypeValueBox";
      this.compartmentTypeValueBox.Style = ValueBoxStyle.DropDownList;
      componentResourceManager.ApplyResources((object) this.frameGroupBox, "frameGroupBox");
      this.frameGroupBox.Controls.Add((Control) this.beamRadioButton);
      this.frameGroupBox.Controls.Add((Control) this.floorThicknessValueBox);
      this.frameGroupBox.Controls.Add((Control) this.structureMaterialValueBox);
      this.frameGroupBox.Controls.Add((Control) this.wallRadioButton);
      this.frameGroupBox.Controls.Add((Control) this.floorRadioButton);
      this.frameGroupBox.Controls.Add((Control) this.label1);
      this.frameGroupBox.Name = "frameGroupBox";
      this.frameGroupBox.TabStop = false;
      componentResourceManager.ApplyResources((object) this.beamRadioButton, "beamRadioButton");
      this.beamRadioButton.Name = "beamRadioButton";
      this.beamRadioButton.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources((object) this.floorThicknessValueBox, "floorThicknessValueBox");
      this.floorThicknessValueBox.Name = "floorThicknessValueBox";
      this.floorThicknessValueBox.ValueType = ValueType.Float;
      componentResourceManager.ApplyResources((object) this.structureMaterialValueBox, "structureMaterialValueBox");
      this.structureMaterialValueBox.Name = "structureMaterialValueBox";
      this.structureMaterialValueBox.Style = ValueBoxStyle.DropDownList;
      componentResourceManager.ApplyResources((object) this.routeGroupBox, "routeGroupBox");
      this.routeGroupBox.Controls.Add((Control) this.kindValueBox);
      this.routeGroupBox.Controls.Add((Control) this.sizeValueBox);
      this.routeGroupBox.Controls.Add((Control) this.purposeValueBox);
      this.routeGroupBox.Controls.Add((Control) this.materialValueBox);
      this.routeGroupBox.Name = "routeGroupBox";
      this.routeGroupBox.TabStop = false;
      componentResourceManager.ApplyResources((object) this.processGroupBox, "processGroupBox");
      this.processGroupBox.Controls.Add((Control) this.penetrationTreatmentValueBox);
      this.processGroupBox.Controls.Add((Control) this.damperValueBox);
      this.processGroupBox.Controls.Add((Control) this.penetrationMaterialComboBox);
      this.processGroupBox.Controls.Add((Control) this.penetrationLengthValueBox);
      this.processGroupBox.Controls.Add((Control) this.damperLengthValueBox);
      this.processGroupBox.Name = "processGroupBox";
      this.processGroupBox.TabStop = false;
      componentResourceManager.ApplyResources((object) this, "$this");
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.CancelButton = (IButtonControl) this.buttonCancel;
      this.Controls.Add((Control) this.processGroupBox);
      this.Controls.Add((Control) this.conditionGroupBox);
      this.Controls.Add((Control) this.buttonCancel);
      this.Controls.Add((Control) this.buttonOK);
      this.FormBorderStyle = FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "OptionFireCompartmentPenetrationAddDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.FormClosing += new FormClosingEventHandler(this.OptionFireCompartmentPenetrationAddDialog_FormClosing);
      this.FormClosed += new FormClosedEventHandler(this.OptionFireCompartmentPenetrationAddDialog_FormClosed);
      this.Shown += new EventHandler(this.OptionFireCompartmentPenetrationAddDialog_Shown);
      this.conditionGroupBox.ResumeLayout(false);
      this.compartmentGroupBox.ResumeLayout(false);
      this.frameGroupBox.ResumeLayout(false);
      this.routeGroupBox.ResumeLayout(false);
      this.processGroupBox.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Copying the delegate to a local first keeps it from becoming null between the check and the
    /// call if a handler is removed meanwhile.
    /// </summary>
    protected void raise_DialogClosing(object value0, OptionFireCompartmentPenetrationAddDialogClosingEventArgs value1)
    {
      OptionFireCompartmentPenetrationAddDialogClosingEventHandler dialogClosing = this.DialogClosing;
      if (dialogClosing == null)
        return;
      dialogClosing(value0, value1);
    }

    /// <summary>
    /// The compartment, structure-material and kind lists are filled first so the setters below can
    /// find their entries; a null item leaves those defaults. TargetStructure is assigned before
    /// StructureMaterial, and TargetKind before Purpose and TargetMaterial, because the structure
    /// and kind handlers rebuild those lists.
    /// </summary>
    public void Initialize(FireCompartmentPenetrationItem item)
    {
      this.SetCompartmentTypeValueBox();
      this.SetStructureMaterialValueBox();
      this.SetKindValueBox();
      if (item == null)
        return;
      this.CompartmentType = item.Target.CompartmentType;
      this.TargetStructure = item.Target.TargetStructure;
      this.StructureMaterial = item.Target.StructureMaterial;
      this.FloorThickness = item.Target.FloorThickness;
      this.TargetKind = item.Target.TargetKind;
      this.Purpose = item.Target.Purpose;
      this.TargetMaterial = item.Target.TargetMaterial;
      this.Size = item.Target.Size;
      this.PartsClassification = item.Penetration.Parts.Item1;
      this.Parts = item.Penetration.Parts.Item2;
      this.PartsCertificationNumber = item.Penetration.Parts.Item3;
      this.MaterialPath = item.Penetration.MaterialPath;
      this.Length = item.Penetration.Length;
      this.Damper = item.Penetration.Damper;
      this.DamperLength = item.Penetration.DamperLength;
    }

    /// <summary>
    /// The "Nothing" entry is inserted at the front of the caller's own PartsInfos list, so each
    /// call adds another one; the constructor calls it once. Without a partsInfos object, the
    /// treatment box stays empty.
    /// </summary>
    public void SetToolTree()
    {
      if (this.partsInfos == null)
        return;
      FireCompartmentPartsInfo nothingInfo = new FireCompartmentPartsInfo();
      nothingInfo.PartsType = "";
      nothingInfo.PartsName = "Nothing";
      nothingInfo.CertificationNumber = "";
      this.partsInfos.PartsInfos.Insert(0, nothingInfo);
      this.penetrationTreatmentValueBox.SetGroupItems(this.partsInfos);
      ((ValueBox) this.penetrationTreatmentValueBox).Value = "Nothing";
    }

    /// <summary>
    /// Registers every input, conditions first and then treatment, in one group with index 0, in
    /// the order Enter moves through them.
    /// </summary>
    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
    {
      list.Add((Control) this.compartmentTypeValueBox, 0);
      list.Add((Control) this.wallRadioButton, 0);
      list.Add((Control) this.beamRadioButton, 0);
      list.Add((Control) this.floorRadioButton, 0);
      list.Add((Control) this.structureMaterialValueBox, 0);
      list.Add((Control) this.floorThicknessValueBox, 0);
      list.Add((Control) this.kindValueBox, 0);
      list.Add((Control) this.purposeValueBox, 0);
      list.Add((Control) this.materialValueBox, 0);
      list.Add((Control) this.sizeValueBox, 0);
      list.Add((Control) this.penetrationTreatmentValueBox, 0);
      list.Add((Control) this.penetrationMaterialComboBox, 0);
      list.Add((Control) this.penetrationLengthValueBox, 0);
      list.Add((Control) this.damperValueBox, 0);
      list.Add((Control) this.damperLengthValueBox, 0);
    }

    /// <summary>
    /// "All" goes first so that index 0 means no filter, matching the fallback in the
    /// CompartmentType setter.
    /// </summary>
    private void SetCompartmentTypeValueBox()
    {
      this.compartmentTypeValueBox.Clear();
      this.compartmentTypeValueBox.Items.Clear();
      this.compartmentTypeValueBox.Items.Add((object) "All");
      if (this.fireCompartmentTypes != null)
        this.compartmentTypeValueBox.Items.AddRange((ICollection) this.fireCompartmentTypes.Types);
      this.compartmentTypeValueBox.SelectedIndex = 0;
    }

    /// <summary>
    /// The title and items follow the current TargetStructure. Walls and floors take names from
    /// wallInfos or floorMaterialInfos, and beams use two fixed names. A null source leaves only
    /// "All", and the selection is reset to "All" on every call.
    /// </summary>
    private void SetStructureMaterialValueBox()
    {
      this.structureMaterialValueBox.Clear();
      this.structureMaterialValueBox.Items.Clear();
      List<string> stringList = new List<string>();
      if (this.TargetStructure == FireCompartmentPenetrationItem.TargetStructures.Wall)
      {
        this.structureMaterialValueBox.Title = "Wall material";
        WallInfos wallInfos = this.wallInfos;
        if (wallInfos != null)
        {
          foreach (WallInfo info in wallInfos.Infos)
            stringList.Add(info.WallMaterialName);
        }
      }
      else if (this.TargetStructure == FireCompartmentPenetrationItem.TargetStructures.Floor)
      {
        this.structureMaterialValueBox.Title = "Floor material";
        FloorMaterialInfos materialInfos = this.floorMaterialInfos;
        if (materialInfos != null)
        {
          foreach (FloorMaterialInfo info in materialInfos.Infos)
            stringList.Add(info.FloorMaterialName);
        }
      }
      else
      {
        this.structureMaterialValueBox.Title = "Beam material";
        stringList.Add("RC Beam");
        stringList.Add("H steel beam");
      }
      this.structureMaterialValueBox.Items.Add((object) "All");
      if (stringList.Count > 0)
        this.structureMaterialValueBox.Items.AddRange((ICollection) stringList);
      this.structureMaterialValueBox.SelectedIndex = 0;
    }

    /// <summary>
    /// If the named value list is missing, the existing kind items and selection are left as they
    /// were.
    /// </summary>
    private void SetKindValueBox()
    {
      ValueList valueList = ValleLia.Application.ValueLists["FireCompartmentPenetrationItemKind"];
      if (valueList == null)
        return;
      this.kindValueBox.Items.Clear();
      this.kindValueBox.Items.AddRange((ICollection) valueList);
      this.kindValueBox.SelectedIndex = 0;
    }

    /// <summary>
    /// Lists "All" and then the display names from only those categories whose Kind equals
    /// purposeKind.
    /// </summary>
    private void SetPurposeValueBox()
    {
      this.purposeValueBox.Clear();
      this.purposeValueBox.Items.Clear();
      this.purposeValueBox.Items.Add((object) "All");
      foreach (PurposeCategory purpose in ValleLia.Application.PurposeList)
      {
        if (!(purpose.Kind != this.purposeKind))
        {
          foreach (PurposeItem purposeItem in purpose)
          {
            string displayName = purposeItem.DisplayName;
            this.purposeValueBox.Items.Add((object) displayName);
          }
        }
      }
      this.purposeValueBox.SelectedIndex = 0;
    }

    /// <summary>
    /// Only the pipe category has materials; for every other category the box is left empty, with
    /// no selection.
    /// </summary>
    private void SetMaterialValueBox()
    {
      this.materialValueBox.Clear();
      this.materialValueBox.Items.Clear();
      if (this.purposeKind != "配管")
        return;
      ValueList valueList = ValleLia.Application.ValueLists["FireCompartmentPipeMaterialKind"];
      if (valueList == null)
        return;
      this.materialValueBox.Items.AddRange((ICollection) valueList);
      this.materialValueBox.SelectedIndex = 0;
    }

    /// <summary>
    /// Keys are backslash paths shown as a tree, and values are either a parts tree or a plain
    /// string. "\Nothing" stores "", so MaterialPath reads it as "". Pipes add every material tree
    /// found under the pipe-material category. Ducts add the single fixed "More than t1.5" entry,
    /// and any other category gets only "Nothing".
    /// </summary>
    private void SetPenetrationMaterialComboBox()
    {
      ((ValueBox) this.penetrationMaterialComboBox).Clear();
      this.penetrationMaterialComboBox.Items.Clear();
      Dictionary<string, object> items = new Dictionary<string, object>();
      items.Add("\\Nothing", (object) "");
      if (this.purposeKind == "配管")
      {
        foreach (SpotPartsTree spotPartsTree in ValleLia.Application.SpotPartsTreeSystem.FindTreeByFullName("材料\\" + ValleLia.Application.ValueLists["PartsSubSetTreeCategory"].get_NameOfValue("PipeMaterial")))
          OptionFireCompartmentPenetrationAddDialog.AddComboBoxTreeNode(spotPartsTree, items);
      }
      else if (this.purposeKind == "ダクト")
      {
        items.Add("\\More than t1.5", (object) "More than t1.5");
        this.penetrationMaterialComboBox.SelectedPath = "\\Nothing";
      }
      this.penetrationMaterialComboBox.Sort = false;
      this.penetrationMaterialComboBox.Expand = false;
      this.penetrationMaterialComboBox.Items = items;
      this.penetrationMaterialComboBox.SelectFirstPath();
    }

    /// <summary>
    /// Walks the parts tree depth first. A tree that holds items becomes one entry keyed by its
    /// full path with "材料" removed, and its children are not visited; an empty tree is only a
    /// folder, so the walk descends into it. A repeated key overwrites the earlier entry.
    /// </summary>
    private static void AddComboBoxTreeNode(SpotPartsTree tree, Dictionary<string, object> items)
    {
      if (tree.TreeItemCount > 0)
      {
        items[tree.FullPath.Replace("材料", "")] = (object) tree;
      }
      else
      {
        foreach (SpotPartsTree childTree in tree)
          OptionFireCompartmentPenetrationAddDialog.AddComboBoxTreeNode(childTree, items);
      }
    }

    /// <summary>
    /// Only ducts get dampers. The blank first entry stands for no damper, so index 0 leaves
    /// damperLengthValueBox disabled through the damper handlers.
    /// </summary>
    private void SetDamperValueBox()
    {
      this.damperValueBox.Clear();
      this.damperValueBox.Items.Clear();
      if (this.purposeKind != "ダクト")
        return;
      this.damperValueBox.Items.Add((object) "");
      DuctCtrlDamperDataList ctrlDamperDataList = new DuctCtrlDamperDataList();
      ctrlDamperDataList.Load(ValleLia.Application.SpotPartsTreeDefaultLanguage);
      string[] nameList = ctrlDamperDataList.GetNameList();
      for (int index = 0; index < nameList.Length; ++index)
      {
        string str = nameList[index];
        this.damperValueBox.Items.Add((object) str);
      }
      this.damperValueBox.SelectedIndex = 0;
    }

    /// <summary>
    /// Shows or hides rows for the current structure and kind, then shrinks the groups and the form
    /// to fit. hiddenFrameRows, hiddenRouteRows and hiddenProcessRows count the hidden rows in the frame, route and process groups.
    /// Each row is 22 device-independent units, scaled for DPI. For example, a duct through a wall
    /// hides 1 + 2 + 0 rows, so at 96 DPI the form ends up 66 pixels shorter than originalHeight,
    /// the frame group is 3 × 22 = 66 high, the route group 66, and the process group 132.
    /// </summary>
    private void SetControlVisible()
    {
      // The frame group has four rows, and the floor-thickness row is hidden unless the structure
      // is a floor.
      int hiddenFrameRows = 0;
      if (this.TargetStructure == FireCompartmentPenetrationItem.TargetStructures.Floor)
      {
        this.floorThicknessValueBox.Visible = true;
      }
      else
      {
        this.floorThicknessValueBox.Visible = false;
        hiddenFrameRows = 1;
      }
      int hiddenRouteRows;
      int hiddenProcessRows;
      if (this.purposeKind == "配管")
      {
        this.purposeValueBox.Visible = true;
        this.materialValueBox.Visible = true;
        this.sizeValueBox.Visible = true;
        hiddenRouteRows = 0;
        ((ValueBox) this.penetrationMaterialComboBox).Visible = true;
        this.penetrationLengthValueBox.Visible = true;
        this.damperValueBox.Visible = false;
        this.damperLengthValueBox.Visible = false;
        hiddenProcessRows = 2;
      }
      else if (this.purposeKind == "ダクト")
      {
        this.purposeValueBox.Visible = true;
        this.materialValueBox.Visible = false;
        this.sizeValueBox.Visible = false;
        hiddenRouteRows = 2;
        ((ValueBox) this.penetrationMaterialComboBox).Visible = true;
        this.penetrationLengthValueBox.Visible = true;
        this.damperValueBox.Visible = true;
        this.damperLengthValueBox.Visible = true;
        hiddenProcessRows = 0;
      }
      else
      {
        this.purposeValueBox.Visible = false;
        this.materialValueBox.Visible = false;
        this.sizeValueBox.Visible = false;
        hiddenRouteRows = 3;
        ((ValueBox) this.penetrationMaterialComboBox).Visible = false;
        this.penetrationLengthValueBox.Visible = false;
        this.damperValueBox.Visible = false;
        this.damperLengthValueBox.Visible = false;
        hiddenProcessRows = 4;
      }
      // The 22-unit row height is converted to device pixels so every height below scales with
      // DPI.
      int rowHeight = ValleLia.Application.DpiHelper.ToDevice(22);
      this.frameGroupBox.Height = (4 - hiddenFrameRows) * rowHeight;
      Point location1 = this.frameGroupBox.Location;
      Point location2 = this.routeGroupBox.Location;
      // Places the route group below the resized frame group, using the same gap as between the
      // condition and treatment groups.
      int routeTop = this.frameGroupBox.Height + location1.Y + this.offsetFromConditionGroupBox;
      this.routeGroupBox.Location = new Point(location2.X, routeTop);
      this.routeGroupBox.Height = (5 - hiddenRouteRows) * rowHeight;
      // The condition group is stretched to end 3 scaled units below the route group, so the
      // treatment group can follow it with the stored gap.
      int conditionHeight = this.routeGroupBox.Location.Y + this.routeGroupBox.Height + ValleLia.Application.DpiHelper.ToDevice(3);
      this.conditionGroupBox.Height = conditionHeight;
      this.processGroupBox.Height = (6 - hiddenProcessRows) * rowHeight;
      Point location5 = this.processGroupBox.Location;
      int processTop = this.conditionGroupBox.Location.Y + this.conditionGroupBox.Height + this.offsetFromConditionGroupBox;
      this.processGroupBox.Location = new Point(location5.X, processTop);
      int formHeight = this.originalHeight - (hiddenProcessRows + hiddenRouteRows + hiddenFrameRows) * rowHeight;
      this.MinimumSize = new Size(this.MinimumSize.Width, formHeight);
      // The maximum and minimum heights are both set to the new height, so afterwards only the
      // width can change, up to 1280 scaled units.
      this.MaximumSize = new Size(ValleLia.Application.DpiHelper.ToDevice(1280), formHeight);
      this.Height = formHeight;
      // Visible condition rows move up into the first free slots. For a duct only purpose is
      // visible and takes slot 0; for a pipe purpose, material and size take slots 0, 1 and 2.
      int index1 = 0;
      if (this.purposeValueBox.Visible)
      {
        ++index1;
        this.purposeValueBox.Location = new Point(this.purposeValueBox.Location.X, this.conditionControlYList[0]);
      }
      if (this.materialValueBox.Visible)
      {
        this.materialValueBox.Location = new Point(this.materialValueBox.Location.X, this.conditionControlYList[index1]);
        ++index1;
      }
      if (this.sizeValueBox.Visible)
        this.sizeValueBox.Location = new Point(this.sizeValueBox.Location.X, this.conditionControlYList[index1]);
      // The treatment parts row is never hidden here, so it always takes slot 0. For a duct,
      // material, length, damper and damper length then take slots 1 to 4; for a pipe, material
      // and length take slots 1 and 2.
      int index2 = 0;
      if (((ValueBox) this.penetrationTreatmentValueBox).Visible)
      {
        ++index2;
        ((ValueBox) this.penetrationTreatmentValueBox).Location = new Point(((ValueBox) this.penetrationTreatmentValueBox).Location.X, this.processControlYList[0]);
      }
      if (((ValueBox) this.penetrationMaterialComboBox).Visible)
      {
        ((ValueBox) this.penetrationMaterialComboBox).Location = new Point(((ValueBox) this.penetrationMaterialComboBox).Location.X, this.processControlYList[index2]);
        ++index2;
      }
      if (this.penetrationLengthValueBox.Visible)
      {
        this.penetrationLengthValueBox.Location = new Point(this.penetrationLengthValueBox.Location.X, this.processControlYList[index2]);
        ++index2;
      }
      if (this.damperValueBox.Visible)
      {
        this.damperValueBox.Location = new Point(this.damperValueBox.Location.X, this.processControlYList[index2]);
        ++index2;
      }
      if (!this.damperLengthValueBox.Visible)
        return;
      this.damperLengthValueBox.Location = new Point(this.damperLengthValueBox.Location.X, this.processControlYList[index2]);
    }

    /// <summary>
    /// Collects the controls pre-order, each parent before its children, so FormClosing checks the
    /// boxes group by group in that order.
    /// </summary>
    private static List<Control> GetAllControls(Control topControl)
    {
      List<Control> allControls = new List<Control>();
      foreach (Control control in topControl.Controls)
      {
        allControls.Add(control);
        allControls.AddRange((IEnumerable<Control>) OptionFireCompartmentPenetrationAddDialog.GetAllControls(control));
      }
      return allControls;
    }

    /// <summary>
    /// The lists are rebuilt only when the category changes, so switching between two pipe kinds
    /// keeps the purpose, material and damper choices. The layout is redone every time.
    /// </summary>
    private void KindValueBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      FireCompartmentPenetrationItem.TargetKinds targetKind = this.TargetKind;
      string purposeKind = this.purposeKind;
      if (FireCompartmentPenetrationItem.IsPipe(targetKind))
        this.purposeKind = "配管";
      else if (FireCompartmentPenetrationItem.IsDuct(targetKind))
        this.purposeKind = "ダクト";
      else
        this.purposeKind = "電気";
      if (purposeKind != this.purposeKind)
      {
        this.SetPurposeValueBox();
        this.SetMaterialValueBox();
        this.SetPenetrationMaterialComboBox();
        this.SetDamperValueBox();
        // Ducts always have an editable length. Pipes and other kinds start disabled here, and the
        // material handler enables length once a material is chosen.
        this.penetrationLengthValueBox.Enabled = FireCompartmentPenetrationItem.IsDuct(targetKind);
      }
      this.SetControlVisible();
    }

    /// <summary>
    /// For non-duct kinds, length is editable only while a penetration material is selected, that
    /// is while MaterialPath is non-empty.
    /// </summary>
    private void PenetrationMaterialComboBox_SelectedChanged(object sender, EventArgs e)
    {
      if (!FireCompartmentPenetrationItem.IsDuct(this.TargetKind))
        this.penetrationLengthValueBox.Enabled = this.MaterialPath != "";
    }

    /// <summary>
    /// Index 0 is the blank "no damper" entry, so choosing it disables the damper length.
    /// </summary>
    private void DamperValueBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.damperLengthValueBox.Enabled = this.damperValueBox.SelectedIndex != 0;
    }

    /// <summary>
    /// Also follows typed text, since the damper box is editable: any non-empty text enables the
    /// damper length.
    /// </summary>
    private void DamperValueBox_ValueChanged(object sender, EventArgs e)
    {
      this.damperLengthValueBox.Enabled = !string.IsNullOrEmpty(this.damperValueBox.Value);
    }

    /// <summary>
    /// The first layout runs when the form is shown, after Initialize has set the kind and
    /// structure.
    /// </summary>
    private void OptionFireCompartmentPenetrationAddDialog_Shown(object sender, EventArgs e)
    {
      this.SetControlVisible();
    }

    /// <summary>
    /// Runs only when closing with OK. Hidden or disabled boxes are skipped, so a disabled length
    /// or damper length is never checked. The first failing box shows an error, cancels the close
    /// and stops the scan.
    /// </summary>
    private void OptionFireCompartmentPenetrationAddDialog_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (this.DialogResult != DialogResult.OK || e == null)
        return;
      foreach (Control allControl in OptionFireCompartmentPenetrationAddDialog.GetAllControls((Control) this))
      {
        if (allControl is ValueBox valueBox && valueBox.Visible && valueBox.Enabled)
        {
          // A negative floor thickness is rejected only when the target is a floor.
          if (this.TargetStructure == FireCompartmentPenetrationItem.TargetStructures.Floor && valueBox == this.floorThicknessValueBox && valueBox.ValueDouble < 0.0)
          {
            ValleLia.Application.MessageBox.ShowError(string.Format("A value less than 0 is set in {0}.", (object) valueBox.Title), this.Text);
            e.Cancel = true;
            break;
          }
          if (valueBox == this.penetrationLengthValueBox)
          {
            // A duct with no penetration material may have a length of 0 but not less. Every other
            // case needs a length above 0, so a pipe with a material and length 0 fails with the
            // "0 or less" message.
            if (FireCompartmentPenetrationItem.IsDuct(this.TargetKind) && string.IsNullOrEmpty(this.MaterialPath))
            {
              if (valueBox.ValueDouble < 0.0)
              {
                ValleLia.Application.MessageBox.ShowError(string.Format("A value less than 0 is set in {0}.", (object) valueBox.Title), this.Text);
                e.Cancel = true;
                break;
              }
            }
            else if (valueBox.ValueDouble <= 0.0)
            {
              ValleLia.Application.MessageBox.ShowError(string.Format("A value of 0 or less is set in {0}.", (object) valueBox.Title), this.Text);
              e.Cancel = true;
              break;
            }
          }
          else
          {
            // A chosen damper needs a length above 0, while a size of exactly 0 is allowed.
            if (valueBox == this.damperLengthValueBox && valueBox.ValueDouble <= 0.0)
            {
              ValleLia.Application.MessageBox.ShowError(string.Format("A value of 0 or less is set in {0}.", (object) valueBox.Title), this.Text);
              e.Cancel = true;
              break;
            }
            if (valueBox == this.sizeValueBox && valueBox.ValueDouble < 0.0)
            {
              ValleLia.Application.MessageBox.ShowError(string.Format("A value less than 0 is set in {0}.", (object) valueBox.Title), this.Text);
              e.Cancel = true;
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// When the selected combination of classification, name and certification number is not in
    /// partsInfos, the classification and certification number are cleared and only the name is
    /// kept.
    /// </summary>
    private void OptionFireCompartmentPenetrationAddDialog_FormClosed(object sender, FormClosedEventArgs e)
    {
      if (this.partsInfos != null && !this.partsInfos.Exists(new FireCompartmentPartsInfo(this.penetrationTreatmentValueBox.Classification, ((ValueBox) this.penetrationTreatmentValueBox).Value, this.penetrationTreatmentValueBox.CertificationNumber)))
      {
        this.penetrationTreatmentValueBox.Classification = "";
        this.penetrationTreatmentValueBox.CertificationNumber = "";
      }
    }

    /// <summary>
    /// beamRadioButton has no handler of its own; checking it unchecks wall or floor, whose event
    /// lands here.
    /// </summary>
    private void StructureRadioButton_CheckedChanged(object sender, EventArgs e)
    {
      // These two lines make floor the fallback when neither wall nor beam is checked, and beam
      // the fallback when neither wall nor floor is checked.
      this.floorRadioButton.Checked = !this.wallRadioButton.Checked && !this.beamRadioButton.Checked;
      this.beamRadioButton.Checked = !this.wallRadioButton.Checked && !this.floorRadioButton.Checked;
      // Rebuilding the material list for the new structure resets it to "All", and the layout then
      // shows or hides the floor-thickness row.
      this.SetStructureMaterialValueBox();
      this.SetControlVisible();
    }
  }
}
