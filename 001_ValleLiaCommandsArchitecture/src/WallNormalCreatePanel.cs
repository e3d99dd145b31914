/*
 * A WinForms user control that collects the parameters for drawing a wall: the creation method,
 * thickness, depth, interval from bottom, alignment position, base floor, fire-proof structure and
 * an optional wall material name. AcquireParameters fills the floor and material lists from the
 * public floorHeightSetting and documentSettings fields, then restores saved values from
 * Parameters. UpdateParameters writes those values back. The alignment position is not written to
 * Parameters; it lives in a static field for the life of the process. Changing the creation method
 * enables or disables the thickness box and alignment buttons and raises RadioChanged, and picking
 * a material copies its fire-proof type into the fire-proof box.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture {
    public class WallNormalCreatePanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel, IMoveFocusByEnterKey {
        /// <summary>
        /// Starts at 1, so the first panel opens with the center button checked. UpdateParameters
        /// saves the position here and AcquireParameters restores it, so later panel instances
        /// reuse the last choice.
        /// </summary>
        private static int positionBak = 1;	// Static variable held only when the application runs

        private ValueBox textBoxDepth;
        private FlatComboBox radioTypeComboBox;
        private ValueBox textBoxThickness;
        private ValueBox valueBoxFireProof;
        private ValueBox valueBoxWallMaterialName;
        private CheckBox wallMaterialNameCheckBox;
        private HelpIcon helpIcon1;
        /// <summary>
        /// Only ever read, in the material selection handler, where true would stop a material
        /// change from altering the fire-proof selection.
        /// </summary>
        bool isInitialize;

        private ValueBox textBoxIntervalFromBottom;
        private FlatComboBox flatComboBoxFL;
        private Label label2;
        private FlatButton buttonAlignmentRight;
        private FlatButton buttonAlignmentCenter;
        private FlatButton buttonAlignmentLeft;

        /// <summary>
        /// Read by SetFloorComboBox and by the SelectedFloorName setter's fallback, so assign it
        /// before AcquireParameters for the floor list to be filled.
        /// </summary>
        public FloorHeightSetting floorHeightSetting;
        /// <summary>
        /// Passed to WallInfos.Load when the material list is built, so assign it before
        /// AcquireParameters.
        /// </summary>
        public SettingsProvider documentSettings;

        public event EventHandler RadioChanged;
        public event EventHandler FireProofChanged;

        /// <summary>
        /// Maps the checked button to 0 for left, 1 for center and 2 for right; if no button is
        /// checked, it reads as 0.
        /// </summary>
        public int Position {
            get {
                if (this.buttonAlignmentLeft.Checked)
                    return 0;
                else if (this.buttonAlignmentCenter.Checked)
                    return 1;
                else if (this.buttonAlignmentRight.Checked)
                    return 2;
                else
                    return 0;
            }
            // Any value other than 0, 1 or 2 is ignored and leaves the buttons as they were.
            set {
                if (value == 0) {
                    this.buttonAlignmentLeft.Checked = true;
                    this.buttonAlignmentCenter.Checked = false;
                    this.buttonAlignmentRight.Checked = false;
                }
                else if (value == 1) {
                    this.buttonAlignmentLeft.Checked = false;
                    this.buttonAlignmentCenter.Checked = true;
                    this.buttonAlignmentRight.Checked = false;
                }
                else if (value == 2) {
                    this.buttonAlignmentLeft.Checked = false;
                    this.buttonAlignmentCenter.Checked = false;
                    this.buttonAlignmentRight.Checked = true;
                }
            }
        }
        public double Thickness
        {
            get { return this.textBoxThickness.ValueDouble; }
            set { this.textBoxThickness.ValueDouble = value; }
        }
        public double Depth
        {
            get { return this.textBoxDepth.ValueDouble; }
            set { this.textBoxDepth.ValueDouble = value; }
        }
        public double IntervalFromBottom {
            get { return this.textBoxIntervalFromBottom.ValueDouble; }
            set { this.textBoxIntervalFromBottom.ValueDouble = value; }
        }
        public int RadioType
        {
            get { return this.radioTypeComboBox.Selected; }
            set { this.radioTypeComboBox.Selected = value; }
        }
        public int SelectedFloor {
            get { return this.flatComboBoxFL.Selected; }
            // An index past the end falls back to the first item; for example, with 3 floors a
            // value of 5 selects 0. Negative values are passed through unchanged.
            set {
                if (flatComboBoxFL.Items.Count <= value) {
                    this.flatComboBoxFL.Selected = 0;
                }
                else {
                    this.flatComboBoxFL.Selected = value;
                }
            }
        }

        public string SelectedFloorName {
            get {
                // Returns null when nothing valid is selected, and UpdateBaseFloor passes that
                // null on.
                if (this.SelectedFloor >= 0 && flatComboBoxFL.Items.Count > this.SelectedFloor)
                    return flatComboBoxFL.Items[this.SelectedFloor];
                else
                    return null;
            }
            // Selects by text first. If no item matches, it falls back to the current floor name
            // from floorHeightSetting, or to the first item when there is no setting; if that name
            // is also missing, the selection stays negative.
            set {
                this.flatComboBoxFL.SelectedText = value;
                if (this.flatComboBoxFL.Selected < 0) {
                    FloorHeightSetting settings = floorHeightSetting;
                    if (settings != null)
                        this.flatComboBoxFL.SelectedText = settings.CurrentFloorName;
                    else {
                        if (this.flatComboBoxFL.Items.Count > 0)
                            this.flatComboBoxFL.Selected = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Get or set the selected wall material name
        /// </summary>
        /// <returns>If item does not exist or if it is not selected in the case of empty string</returns>
        public string SelectedWallMaterialName {
            get {
                if (valueBoxWallMaterialName.Items.Count == 0 || valueBoxWallMaterialName.SelectedIndex < 0) {
                    return string.Empty;
                } else {
                    // The box's Items hold fire-proof types, and DispleyTexts holds the material
                    // names at the same indexes, so the name is read from DispleyTexts.
                    return valueBoxWallMaterialName.DispleyTexts[valueBoxWallMaterialName.SelectedIndex];
                }
            }
            // An unknown name selects index 0. For example, with names A and B, setting C selects
            // A. With an empty list nothing changes.
            set {
                if (valueBoxWallMaterialName.Items.Count == 0) {
                    return;
                } else {
                    for (int i = 0; i < valueBoxWallMaterialName.DispleyTexts.Length; i++) {
                        if (value == valueBoxWallMaterialName.DispleyTexts[i]) {
                            valueBoxWallMaterialName.SelectedIndex = i;
                            return;
                        }
                    }
                    valueBoxWallMaterialName.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Turn ON or OFF wall material name selection set
        /// </summary>
        /// <returns>default is false</returns>
        public bool IsUseMaterialName {
            get {
                return wallMaterialNameCheckBox.Checked;
            }
            // Writes the check box only when the value differs.
            set {
                if (value == wallMaterialNameCheckBox.Checked) {
                    return;
                } else {
                    wallMaterialNameCheckBox.Checked = value;
                }
            }
        }

        public FireProofStructure FireProof
        {
            get {
                // Index 0 is fire-proof and 1 is semi-finished; any other index, including -1,
                // reads as non-fire-proof.
                if (valueBoxFireProof.SelectedIndex == 0) {
                    return FireProofStructure.FireProof;
                }
                else if (valueBoxFireProof.SelectedIndex == 1) {
                    return FireProofStructure.Semifinished;
                }
                else {
                    return FireProofStructure.NonFireProof;
                }
            }
            // Any value other than FireProof or Semifinished selects index 2.
            set {
                if (value == FireProofStructure.FireProof)
                    this.valueBoxFireProof.SelectedIndex = 0;
                else if (value == FireProofStructure.Semifinished)
                    this.valueBoxFireProof.SelectedIndex = 1;
                else
                    this.valueBoxFireProof.SelectedIndex = 2;
            }
        }

        /// <summary>
        /// Set the up height and depth
        /// </summary>
        /// <param name="intervalFromBottom">up height</param>
        /// <param name="depth">depth</param>
        public void SetIntervalFromBottomAndDepth(double intervalFromBottom, double depth)
        {
            this.IntervalFromBottom = intervalFromBottom;
            this.Depth = depth;
        }

        /// <summary>
        /// Set the items in the floor combo box
        /// </summary>
        public void SetFloorComboBox()
        {
            // Clearing first means the list ends up empty when floorHeightSetting is null or has
            // no floors.
            this.flatComboBoxFL.Items.Clear();
            FloorHeightSetting settings = floorHeightSetting;
            if (settings != null) {
                if (settings.FloorCount > 0) {
                    flatComboBoxFL.Items.AddRange(settings.GetNamesArray());
                }
            }
        }

        /// <summary>
        /// Set the items in the wall material name combo box
        /// </summary>
        public void SetWallMaterialNameComboBox()
        {
            this.valueBoxWallMaterialName.Items.Clear();

            // Material entries come from the document settings each time, so the list is rebuilt
            // on every call.
            WallInfos wi = new WallInfos();
            wi.Load(documentSettings);
            int cnt = wi.Infos.Count;
            // With no materials the check box is disabled and use is switched off, so a stored
            // material name cannot take effect.
            if (cnt == 0) {
                wallMaterialNameCheckBox.Enabled = false;
                IsUseMaterialName = false;
                return;
            } else {
                wallMaterialNameCheckBox.Enabled = true;
                string[] names = new string[cnt];
                for (int i = 0; i < cnt; i++) {
                    // Each entry's fire-proof type goes into Items and its name into the parallel
                    // names array at the same index; the selection handler relies on this to cast
                    // SelectedItem to FireProofStructure.
                    valueBoxWallMaterialName.Items.Add(wi.Infos[i].FireProofType);
                    names[i] = wi.Infos[i].WallMaterialName;
                }
                valueBoxWallMaterialName.DispleyTexts = names;
                // If the refilled list has no selection, the first material is picked so the
                // getter does not return empty.
                if (SelectedWallMaterialName == string.Empty) {
                    valueBoxWallMaterialName.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Returns the box's own collection, which holds fire-proof types parallel to the display
        /// texts.
        /// </summary>
        public ValueBoxItems GetWallMaterialNameItems()
        {
           return this.valueBoxWallMaterialName.Items;
        }

        public string[] GetWallMaterialNameDispleyTexts()
        {
            return this.valueBoxWallMaterialName.DispleyTexts;
        }

        public WallNormalCreatePanel() {
            InitializeComponent();
            // Set the font of the dialog
            DpiHelper.SetupDefaultFont(this);
            this.Text = "Drawing method";

            // Applies the enabled states for the method selected at design time, index 0, before
            // any saved value is loaded.
            RadioTypeComboBox_SelectedChanged(null, null);
        }

        /// <summary>
        /// Designer layout: sizes and texts come from resources, and the change handlers are wired
        /// here. The fire-proof box starts at index 1.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WallNormalCreatePanel));
            this.helpIcon1 = new HelpIcon();
            this.textBoxDepth = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxThickness = new ValleLia.Forms.Controls.ValueBox();
            this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.textBoxIntervalFromBottom = new ValleLia.Forms.Controls.ValueBox();
            this.flatComboBoxFL = new ValleLia.Forms.Controls.FlatComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonAlignmentRight = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignmentCenter = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignmentLeft = new ValleLia.Forms.Controls.FlatButton();
            this.valueBoxFireProof = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxWallMaterialName = new ValleLia.Forms.Controls.ValueBox();
            this.wallMaterialNameCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // helpIcon1
            // 
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "WallCreatePanel1";
            // 
            // textBoxDepth
            // 
            resources.ApplyResources(this.textBoxDepth, "textBoxDepth");
            this.textBoxDepth.Name = "textBoxDepth";
            this.textBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.SignedValue;
            // 
            // textBoxThickness
            // 
            resources.ApplyResources(this.textBoxThickness, "textBoxThickness");
            this.textBoxThickness.Name = "textBoxThickness";
            this.textBoxThickness.ValueType = ValleLia.Forms.Controls.ValueType.SignedValue;
            // 
            // radioTypeComboBox
            // 
            this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.Simple;
            this.radioTypeComboBox.FlatStyle = false;
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "RectangleTwoPoints",
        "LeftRightPoints",
        "RectangleFourPoints",
        "",
        "ContinuouslyPoints"};
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 0;
            this.radioTypeComboBox.ShowImage = true;
            this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox_SelectedChanged);
            // 
            // textBoxIntervalFromBottom
            // 
            resources.ApplyResources(this.textBoxIntervalFromBottom, "textBoxIntervalFromBottom");
            this.textBoxIntervalFromBottom.Name = "textBoxIntervalFromBottom";
            this.textBoxIntervalFromBottom.ValueType = ValleLia.Forms.Controls.ValueType.SignedValue;
            // 
            // flatComboBoxFL
            // 
            resources.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
            this.flatComboBoxFL.ItemImageKeyArray = new string[0];
            this.flatComboBoxFL.ItemWidth = 60;
            this.flatComboBoxFL.Name = "flatComboBoxFL";
            this.flatComboBoxFL.Selected = 0;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // buttonAlignmentRight
            // 
            this.buttonAlignmentRight.ButtonImageKey = "SteelAlignRight";
            resources.ApplyResources(this.buttonAlignmentRight, "buttonAlignmentRight");
            this.buttonAlignmentRight.Name = "buttonAlignmentRight";
            this.buttonAlignmentRight.ShowImage = true;
            this.buttonAlignmentRight.ShowText = false;
            this.buttonAlignmentRight.ButtonClick += new System.EventHandler(this.ButtonAlignmentRight_Click);
            // 
            // buttonAlignmentCenter
            // 
            this.buttonAlignmentCenter.ButtonImageKey = "SteelAlignCenter";
            resources.ApplyResources(this.buttonAlignmentCenter, "buttonAlignmentCenter");
            this.buttonAlignmentCenter.Name = "buttonAlignmentCenter";
            this.buttonAlignmentCenter.ShowImage = true;
            this.buttonAlignmentCenter.ShowText = false;
            this.buttonAlignmentCenter.ButtonClick += new System.EventHandler(this.ButtonAlignmentCenter_Click);
            // 
            // buttonAlignmentLeft
            // 
            this.buttonAlignmentLeft.ButtonImageKey = "SteelAlignLeft";
            resources.ApplyResources(this.buttonAlignmentLeft, "buttonAlignmentLeft");
            this.buttonAlignmentLeft.Name = "buttonAlignmentLeft";
            this.buttonAlignmentLeft.ShowImage = true;
            this.buttonAlignmentLeft.ShowText = false;
            this.buttonAlignmentLeft.ButtonClick += new System.EventHandler(this.ButtonAlignmentLeft_Click);
            // 
            // valueBoxFireProof
            // 
            resources.ApplyResources(this.valueBoxFireProof, "valueBoxFireProof");
            this.valueBoxFireProof.Items.Add(resources.GetString("valueBoxFireProof.Items"));
            this.valueBoxFireProof.Items.Add(resources.GetString("valueBoxFireProof.Items1"));
            this.valueBoxFireProof.Items.Add(resources.GetString("valueBoxFireProof.Items2"));
            this.valueBoxFireProof.Name = "valueBoxFireProof";
            this.valueBoxFireProof.SelectedIndex = 1;
            this.valueBoxFireProof.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.valueBoxFireProof.SelectedIndexChanged += new System.EventHandler(this.ValueBoxFireProof_SelectedIndexChanged);
            // 
            // valueBoxWallMaterialName
            // 
            resources.ApplyResources(this.valueBoxWallMaterialName, "valueBoxWallMaterialName");
            this.valueBoxWallMaterialName.Name = "valueBoxWallMaterialName";
            this.valueBoxWallMaterialName.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.valueBoxWallMaterialName.SelectedIndexChanged += new System.EventHandler(this.ValueBoxWallMaterialName_SelectedIndexChanged);
            // 
            // wallMaterialNameCheckBox
            // 
            resources.ApplyResources(this.wallMaterialNameCheckBox, "wallMaterialNameCheckBox");
            this.wallMaterialNameCheckBox.Name = "wallMaterialNameCheckBox";
            this.wallMaterialNameCheckBox.UseVisualStyleBackColor = true;
            this.wallMaterialNameCheckBox.CheckedChanged += new System.EventHandler(this.WallMaterialNameCheckBox_CheckedChanged);
            // 
            // WallNormalCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.wallMaterialNameCheckBox);
            this.Controls.Add(this.valueBoxWallMaterialName);
            this.Controls.Add(this.valueBoxFireProof);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.buttonAlignmentRight);
            this.Controls.Add(this.buttonAlignmentCenter);
            this.Controls.Add(this.buttonAlignmentLeft);
            this.Controls.Add(this.textBoxIntervalFromBottom);
            this.Controls.Add(this.flatComboBoxFL);
            this.Controls.Add(this.radioTypeComboBox);
            this.Controls.Add(this.textBoxDepth);
            this.Controls.Add(this.textBoxThickness);
            this.Controls.Add(this.helpIcon1);
            this.Name = "WallNormalCreatePanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #region Child Panel Members

        /// <summary>
        /// Order matters: both lists are filled before the saved material name is applied, because
        /// the SelectedWallMaterialName setter can only match names that are already loaded.
        /// Defaults are the continuous method, a thickness of 120 and a depth of 3200.
        /// </summary>
        public virtual void AcquireParameters() {
            // Select material ComboBox allows you to select the items initialization
            SetFloorComboBox();
            // If no materials exist, this also clears IsUseMaterialName, but the value restored a
            // few lines below can set it again.
            SetWallMaterialNameComboBox();
            // Set position
            this.Position = positionBak;
            // === The drawing method panel ===
            // Get drawing method from the application configuration
            this.RadioType = Parameters.GetInt32("CmdPanel.General.WallNormalCreatePanel.RadioType", (int)WallCreationMethod.SpecifiedThicknessContinuously);
            // Acquire the thickness of the wall of the initial value
            this.Thickness = Parameters.GetDouble("CmdPanel.General.WallNormalCreatePanel.Thickness", 120);
            // Acquire the cross section height of the wall of the initial value
            this.Depth = Parameters.GetDouble("CmdPanel.General.WallNormalCreatePanel.Depth", 3200);
            // Uses a key without the panel prefix, so this value is shared under the general
            // command-panel settings.
            this.IntervalFromBottom = Parameters.get_Double("CmdPanel.General.IntervalFromBottom");
            this.IsUseMaterialName = Parameters.GetBoolean("CmdPanel.General.WallNormalCreatePanel.IsUseMaterialName", false);
            string str;
            str = "";
            this.SelectedWallMaterialName = Parameters.GetString("CmdPanel.General.WallNormalCreatePanel.WallMaterialName", str);
            // Applied after the material name, so the saved fire-proof value wins over whatever
            // the material selection copied in.
            this.FireProof = Parameters.GetEnum<FireProofStructure>("CmdPanel.General.WallNormalCreatePanel.FireProof", FireProofStructure.NonFireProof);
            // Repeats the selection handler's enabling for the restored method; any method outside
            // these four cases leaves the enabled states as they were.
            switch (radioTypeComboBox.Selected)
            {
                case (int)WallCreationMethod.SpecifiedThicknessRectangleByLRPoints:
                case (int)WallCreationMethod.SpecifiedThicknessContinuously:
                    this.textBoxThickness.Enabled = true;
                    this.buttonAlignmentLeft.Enabled = true;
                    this.buttonAlignmentCenter.Enabled = true;
                    this.buttonAlignmentRight.Enabled = true;
                    break;
                case (int)WallCreationMethod.SpecifiedThicknessRectangleByTwoPoints:
                case (int)WallCreationMethod.SpecifiedThicknessRectangleByFourPoints:
                    this.textBoxThickness.Enabled = false;
                    this.buttonAlignmentLeft.Enabled = false;
                    this.buttonAlignmentCenter.Enabled = false;
                    this.buttonAlignmentRight.Enabled = false;
                    break;
            }
        }
        /// <summary>
        /// The position goes only to the static field, while every other value is persisted under
        /// its Parameters key.
        /// </summary>
        public virtual void UpdateParameters() {
            // Keep the position
            positionBak = this.Position;

            // Store the settings in the application configuration
            // Drawing method
            Parameters.set_Int32("CmdPanel.General.WallNormalCreatePanel.RadioType", this.RadioType);
            Parameters.set_Double("CmdPanel.General.WallNormalCreatePanel.Thickness", this.Thickness);
            Parameters.set_Double("CmdPanel.General.WallNormalCreatePanel.Depth", this.Depth);
            Parameters.set_Double("CmdPanel.General.IntervalFromBottom", this.IntervalFromBottom);
            Parameters.SetValue("CmdPanel.General.WallNormalCreatePanel.FireProof", this.FireProof);
            Parameters.set_Boolean("CmdPanel.General.WallNormalCreatePanel.IsUseMaterialName", this.IsUseMaterialName);
            // Stores the display name, or an empty string when nothing is selected; on the next
            // load, an empty or unknown name selects the first material.
            Parameters.set_String("CmdPanel.General.WallNormalCreatePanel.WallMaterialName", this.SelectedWallMaterialName);
        }

        public virtual void AcquireBaseFloor(string baseFloor) {
            // Goes through the SelectedFloorName fallback, so an unknown floor name resolves to
            // the current or first floor.
            this.SelectedFloorName = baseFloor;
        }

        public virtual void UpdateBaseFloor(ref string baseFloor) {
            baseFloor = this.SelectedFloorName;
        }
        #endregion

        /// <summary>
        /// Only the thickness and depth boxes join Enter-key focus movement, both in group 0.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
            // Group 0
            list.Add(textBoxThickness, 0);
            list.Add(textBoxDepth, 0);
        }

        private void RadioTypeComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // Left/right-point rectangles and continuous drawing use the typed thickness and the
            // alignment buttons; two- and four-point rectangles disable them.
            switch (radioTypeComboBox.Selected) { 
                case (int)WallCreationMethod.SpecifiedThicknessRectangleByLRPoints:
                case (int)WallCreationMethod.SpecifiedThicknessContinuously:
                    this.textBoxThickness.Enabled = true;
                    this.buttonAlignmentLeft.Enabled = true;
                    this.buttonAlignmentCenter.Enabled = true;
                    this.buttonAlignmentRight.Enabled = true;
                    break;
                case (int)WallCreationMethod.SpecifiedThicknessRectangleByTwoPoints:
                case (int)WallCreationMethod.SpecifiedThicknessRectangleByFourPoints:
                    this.textBoxThickness.Enabled = false;
                    this.buttonAlignmentLeft.Enabled = false;
                    this.buttonAlignmentCenter.Enabled = false;
                    this.buttonAlignmentRight.Enabled = false;
                    break;
            }
            if (RadioChanged != null)
                RadioChanged(this, e);
        }

        /// <summary>
        /// Each alignment handler checks its own button and clears the other two, keeping exactly
        /// one checked as the Position setter does.
        /// </summary>
        private void ButtonAlignmentCenter_Click(object sender, EventArgs e) {
            this.buttonAlignmentLeft.Checked = false;
            this.buttonAlignmentCenter.Checked = true;
            this.buttonAlignmentRight.Checked = false;
        }

        private void ButtonAlignmentLeft_Click(object sender, EventArgs e) {
            this.buttonAlignmentLeft.Checked = true;
            this.buttonAlignmentCenter.Checked = false;
            this.buttonAlignmentRight.Checked = false;
        }

        private void ButtonAlignmentRight_Click(object sender, EventArgs e) {
            this.buttonAlignmentLeft.Checked = false;
            this.buttonAlignmentCenter.Checked = false;
            this.buttonAlignmentRight.Checked = true;
        }
        /// <summary>
        /// Re-raises the change with the panel as sender.
        /// </summary>
        private void ValueBoxFireProof_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (FireProofChanged != null)
                FireProofChanged(this, e);
        }

        private void ValueBoxWallMaterialName_SelectedIndexChanged(object sender, EventArgs e) {
            if (!isInitialize) {
                // SelectedItem holds the fire-proof type stored for that material, and the
                // fire-proof box is set to the matching index.
                switch ((FireProofStructure)valueBoxWallMaterialName.SelectedItem) {
                    case FireProofStructure.FireProof:
                        this.valueBoxFireProof.SelectedIndex = 0;
                        break;
                    case FireProofStructure.Semifinished:
                        this.valueBoxFireProof.SelectedIndex = 1;
                        break;
                    case FireProofStructure.NonFireProof:
                        this.valueBoxFireProof.SelectedIndex = 2;
                        break;
                }
            }
        }

        private void WallMaterialNameCheckBox_CheckedChanged(object sender, EventArgs e) {
            // With an empty list the material box's enabled state is left unchanged.
            if (valueBoxWallMaterialName.Items.Count > 0) {
                valueBoxWallMaterialName.Enabled = wallMaterialNameCheckBox.Checked;
            }
        }
    }
}
