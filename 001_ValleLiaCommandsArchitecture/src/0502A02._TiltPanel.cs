/*
 * Lets the user choose how a tilt is given: as start and end heights against a base floor, as a
 * height difference, or as a grade with an up or down direction. The radio button that is checked,
 * read through RadioType, decides which inputs SetControlEnable turns on. AcquireParameters and
 * UpdateParameters load and save every value under fixed keys in Parameters, and AcquireBaseFloor
 * and UpdateBaseFloor pass the base floor name in and out, with roof mode adding a stored floor
 * offset. A copy set up with InitContextPanel keeps the source panel in contextRibbon, and its
 * value-change handlers write each change back to that source; on a panel without a source, the
 * same handlers call CommandOperation.RepeatTemp.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

#endregion

namespace ValleLia.Commands.Architecture
{
    /// <summary>
    /// Panel for TiltPanel
    /// </summary>
    public class TiltPanel : UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel, IMoveFocusByEnterKey
    {
        private FlatComboBox flatComboBoxBaseFloor;
        private Label label1;
        private TextBoxWithUnit textBoxWithEndHeight;
        private TextBoxWithUnit textBoxWithStartHeight;
        private TextBoxWithUnit textBoxWithUnitHeight;
        private ComboBoxWithUnit comboBoxWithUnitGrade;
        private Panel panel1;
        private RadioButton radioButtonDifferenceHeight;
        private RadioButton radioButtonAbsoluteHeight;
        private RadioButton radioButtonGrade;
        private Panel panel2;
        private RadioButton radioButtonDown;
        private RadioButton radioButtonUp;
        private IContainer components;

        /// <summary>
        /// Floor list and current floor from the caller; may be null, which SetFloorComboBox and
        /// the SelectedFloorName setter check for.
        /// </summary>
        private FloorHeightSetting floorHeightSetting;
        private SettingsProvider documentSettings;

        /// <summary>
        /// The panel this one mirrors, set only at the end of InitContextPanel; while it is
        /// non-null, change handlers forward values to it instead of calling
        /// CommandOperation.RepeatTemp.
        /// </summary>
        private TiltPanel contextRibbon;
        /// <summary>
        /// When true, the floor shown is the base floor moved by a stored offset, and
        /// UpdateBaseFloor leaves the caller's base floor unchanged.
        /// </summary>
        private bool roof;
        /// <summary>
        /// Filled only in roof mode by AcquireBaseFloor, and read back by the drop-down handler to
        /// work out the offset the user picked.
        /// </summary>
        private string baseFloor;

        /// <summary>
        /// Construction method
        /// </summary>
        public TiltPanel(FloorHeightSetting floorHeightSetting, SettingsProvider documentsettings, bool roof)
        {
            // Must run before anything else so that every control field exists before the font
            // setup and the grade list below touch them.
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);

            // Copy transferred data
            this.floorHeightSetting = floorHeightSetting;
            this.documentSettings = documentsettings;
            this.roof = roof;

            // Title setting
            Text = "Editing method";

            // Combo box
            // Grade, as a ratio to 1
            comboBoxWithUnitGrade.Items.Add("1/200");
            // Entries are kept as text; the Grade getter passes this text to
            // StringConvert.Calculate, so fractional entries are not parsed as plain numbers.
            comboBoxWithUnitGrade.Items.Add("1/100");
            comboBoxWithUnitGrade.Items.Add("1/50");
            comboBoxWithUnitGrade.Items.Add("1/30");
            comboBoxWithUnitGrade.Items.Add("0");
            comboBoxWithUnitGrade.Items.Add("1");
        }

        /// <summary>
        /// Releases the components container
        /// </summary>
        private void DisposeComponents()
        {
            // Release resources of manageable objects
            if (components != null)
            {
                // The container holds designer-created components; it is disposed only when
                // Dispose is called with disposing set to true.
                components.Dispose();
            }
        }

        /// <summary>
        /// Required method for designer support. The contents of this method are not changed by the source code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TiltPanel));
            this.flatComboBoxBaseFloor = new ValleLia.Forms.Controls.FlatComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxWithEndHeight = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.textBoxWithStartHeight = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.comboBoxWithUnitGrade = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.textBoxWithUnitHeight = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioButtonDifferenceHeight = new System.Windows.Forms.RadioButton();
            this.radioButtonAbsoluteHeight = new System.Windows.Forms.RadioButton();
            this.radioButtonGrade = new System.Windows.Forms.RadioButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.radioButtonDown = new System.Windows.Forms.RadioButton();
            this.radioButtonUp = new System.Windows.Forms.RadioButton();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // flatComboBoxBaseFloor
            // 
            resources.ApplyResources(this.flatComboBoxBaseFloor, "flatComboBoxBaseFloor");
            this.flatComboBoxBaseFloor.ItemImageKeyArray = new string[0];
            this.flatComboBoxBaseFloor.ItemWidth = 60;
            this.flatComboBoxBaseFloor.Name = "flatComboBoxBaseFloor";
            this.flatComboBoxBaseFloor.SelectedChanged += new System.EventHandler(this.flatComboBoxBaseFloor_SelectedChanged);
            this.flatComboBoxBaseFloor.DropDownSelected += new System.EventHandler(this.flatComboBoxBaseFloor_DropDownSelected);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBoxWithEndHeight
            // 
            resources.ApplyResources(this.textBoxWithEndHeight, "textBoxWithEndHeight");
            this.textBoxWithEndHeight.Name = "textBoxWithEndHeight";
            this.textBoxWithEndHeight.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWithEndHeight.TextChanged += new System.EventHandler(this.textBoxWithEndHeight_TextChanged);
            // 
            // textBoxWithStartHeight
            // 
            resources.ApplyResources(this.textBoxWithStartHeight, "textBoxWithStartHeight");
            this.textBoxWithStartHeight.Name = "textBoxWithStartHeight";
            this.textBoxWithStartHeight.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWithStartHeight.TextChanged += new System.EventHandler(this.textBoxWithStartHeight_TextChanged);
            // 
            // comboBoxWithUnitGrade
            // 
            resources.ApplyResources(this.comboBoxWithUnitGrade, "comboBoxWithUnitGrade");
            this.comboBoxWithUnitGrade.DropDownHeight = 300;
            this.comboBoxWithUnitGrade.Name = "comboBoxWithUnitGrade";
            this.comboBoxWithUnitGrade.TextChanged += new System.EventHandler(this.comboBoxWithUnitGrade_TextChanged);
            // 
            // textBoxWithUnitHeight
            // 
            resources.ApplyResources(this.textBoxWithUnitHeight, "textBoxWithUnitHeight");
            this.textBoxWithUnitHeight.Name = "textBoxWithUnitHeight";
            this.textBoxWithUnitHeight.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWithUnitHeight.TextChanged += new System.EventHandler(this.textBoxWithUnitHeight_TextChanged);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.radioButtonDifferenceHeight);
            this.panel1.Controls.Add(this.radioButtonAbsoluteHeight);
            this.panel1.Controls.Add(this.radioButtonGrade);
            this.panel1.Name = "panel1";
            // 
            // radioButtonDifferenceHeight
            // 
            resources.ApplyResources(this.radioButtonDifferenceHeight, "radioButtonDifferenceHeight");
            this.radioButtonDifferenceHeight.Name = "radioButtonDifferenceHeight";
            this.radioButtonDifferenceHeight.TabStop = true;
            this.radioButtonDifferenceHeight.UseVisualStyleBackColor = true;
            this.radioButtonDifferenceHeight.CheckedChanged += new System.EventHandler(this.radioButtonDifferenceHeight_CheckedChanged);
            // 
            // radioButtonAbsoluteHeight
            // 
            resources.ApplyResources(this.radioButtonAbsoluteHeight, "radioButtonAbsoluteHeight");
            this.radioButtonAbsoluteHeight.Name = "radioButtonAbsoluteHeight";
            this.radioButtonAbsoluteHeight.TabStop = true;
            this.radioButtonAbsoluteHeight.UseVisualStyleBackColor = true;
            this.radioButtonAbsoluteHeight.CheckedChanged += new System.EventHandler(this.radioButtonAbsoluteHeight_CheckedChanged);
            // 
            // radioButtonGrade
            // 
            resources.ApplyResources(this.radioButtonGrade, "radioButtonGrade");
            this.radioButtonGrade.Name = "radioButtonGrade";
            this.radioButtonGrade.TabStop = true;
            this.radioButtonGrade.UseVisualStyleBackColor = true;
            this.radioButtonGrade.CheckedChanged += new System.EventHandler(this.radioButtonGrade_CheckedChanged);
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.radioButtonDown);
            this.panel2.Controls.Add(this.radioButtonUp);
            this.panel2.Name = "panel2";
            // 
            // radioButtonDown
            // 
            resources.ApplyResources(this.radioButtonDown, "radioButtonDown");
            this.radioButtonDown.Name = "radioButtonDown";
            this.radioButtonDown.TabStop = true;
            this.radioButtonDown.UseVisualStyleBackColor = true;
            this.radioButtonDown.CheckedChanged += new System.EventHandler(this.radioButtonDown_CheckedChanged);
            // 
            // radioButtonUp
            // 
            resources.ApplyResources(this.radioButtonUp, "radioButtonUp");
            this.radioButtonUp.Name = "radioButtonUp";
            this.radioButtonUp.TabStop = true;
            this.radioButtonUp.UseVisualStyleBackColor = true;
            this.radioButtonUp.CheckedChanged += new System.EventHandler(this.radioButtonUp_CheckedChanged);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.textBoxWithUnitHeight);
            this.Controls.Add(this.flatComboBoxBaseFloor);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxWithEndHeight);
            this.Controls.Add(this.textBoxWithStartHeight);
            this.Controls.Add(this.comboBoxWithUnitGrade);
            this.Name = "TiltPanel";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Radio button change event
        /// </summary>
        public event EventHandler RadioChanged;

        /// <summary>
        /// Refills the base floor list and selects the current floor; AcquireParameters and
        /// InitContextPanel both call it before they set a floor selection.
        /// </summary>
        protected void SetFloorComboBox()
        {
            // Clearing first lets repeated calls rebuild the list without duplicate entries; with
            // no floor settings or zero floors the list stays empty.
            flatComboBoxBaseFloor.Items.Clear();

            if (floorHeightSetting != null &&
                floorHeightSetting.FloorCount > 0)
            {
                flatComboBoxBaseFloor.Items.
                    AddRange(floorHeightSetting.GetNamesArray());

                int currentFloor = floorHeightSetting.CurrentFloorNo;
                // A negative current floor number leaves the freshly cleared list with no
                // selection.
                if (currentFloor >= 0)
                {
                    // The combo index counts from the other end of the floor numbers: with 5
                    // floors and CurrentFloorNo 0 the index is 5 - 0 - 1 = 4; with CurrentFloorNo
                    // 4 it is 0.
                    int num = floorHeightSetting.FloorCount - currentFloor - 1;
                    flatComboBoxBaseFloor.Selected = num;
                }
            }
        }

        /// <summary>
        /// Enables for each control
        /// </summary>
        protected void SetControlEnable()
        {
            // For all radio buttons
            // Absolute height
            flatComboBoxBaseFloor.Enabled = false;
            // Every input starts disabled, and the switch below turns on only the group for the
            // checked mode, so exactly one group is enabled after each call.
            textBoxWithStartHeight.Enabled = false;
            textBoxWithEndHeight.Enabled = false;
            label1.Enabled = false;

            // Height difference
            textBoxWithUnitHeight.Enabled = false;

            // Grade
            comboBoxWithUnitGrade.Enabled = false;
            // panel2 holds the up and down radio buttons, so they are enabled only together with
            // the grade box.
            panel2.Enabled = false;

            // RadioType only returns 0, 1 or 2, so one of these cases always matches.
            switch (RadioType)
            {
                case 0:// Absolute height
                    flatComboBoxBaseFloor.Enabled = true;
                    textBoxWithStartHeight.Enabled = true;
                    textBoxWithEndHeight.Enabled = true;
                    label1.Enabled = true;
                    break;
                case 1:// Height difference
                    textBoxWithUnitHeight.Enabled = true;
                    break;
                case 2:// Grade
                    comboBoxWithUnitGrade.Enabled = true;
                    panel2.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Read panel the initial setting value 
        /// </summary>
        public virtual void AcquireParameters()
        {
            // Combo box
            SetFloorComboBox();

            // Type radio buttons
            RadioType =
                Parameters.GetInt32(
                    "CmdPanel.Architecture.TiltPanel.RadioType", 0);
            // Grade mode
            GradeMode =
                Parameters.GetBoolean(
                    "CmdPanel.Architecture.TiltPanel.GradeMode", true);
            // Grade
            comboBoxWithUnitGrade.Text =
                Parameters.GetString(
                    "CmdPanel.Architecture.TiltPanel.Grade", "1/100");
            // The beginning
            StartHeight =
                Parameters.GetDouble(
                    "CmdPanel.Architecture.TiltPanel.StartHeight", 0);
            // End
            EndHeight =
                Parameters.GetDouble(
                    "CmdPanel.Architecture.TiltPanel.EndHeight", 0);
            // Height difference
            UnitHeight =
                Parameters.GetDouble(
                    "CmdPanel.Architecture.TiltPanel.UnitHeight", 0);
        }

        /// <summary>
        /// Panel setting value saves
        /// </summary>
        public virtual void UpdateParameters()
        {
            // Type radio buttons
            Parameters.set_Int32(
                "CmdPanel.Architecture.TiltPanel.RadioType", RadioType);
            // Grade mode
            Parameters.set_Boolean(
                "CmdPanel.Architecture.TiltPanel.GradeMode", GradeMode);
            // Grade
            Parameters.set_String(
                "CmdPanel.Architecture.TiltPanel.Grade",
                comboBoxWithUnitGrade.Text);
            // The beginning
            Parameters.set_Double(
                "CmdPanel.Architecture.TiltPanel.StartHeight", StartHeight);
            // End
            Parameters.set_Double(
                "CmdPanel.Architecture.TiltPanel.EndHeight", EndHeight);
            // Height difference
            Parameters.set_Double(
                "CmdPanel.Architecture.TiltPanel.UnitHeight", UnitHeight);
        }

        /// <summary>
        /// Read The first floor of the panel's settings 
        /// </summary>
        /// <param name="baseFloor"></param>
        public virtual void AcquireBaseFloor(string baseFloor)
        {
            // If you are ON-Roof, read the first floor with offset
            if (roof)
            {
                // Kept so that flatComboBoxBaseFloor_DropDownSelected can later measure the user's
                // choice against this base floor.
                this.baseFloor = baseFloor;
                // Shows the floor that lies the stored offset (default 1) away from the given base
                // floor, using floorHeightSetting.GetFloorName.
                SelectedFloorName =
                    floorHeightSetting.GetFloorName(
                        baseFloor,
                        Parameters.GetInt32(
                            "RoofCreatePanel.OffsetBaseFloor", 1));
            }
            else
            {
                // An unknown name is handled by the SelectedFloorName setter, which falls back to
                // the current floor or the first item.
                SelectedFloorName = baseFloor;
            }
        }

        /// <summary>
        /// Panel setting values for the bottom of the (ground) was stored 
        /// </summary>
        /// <param name="baseFloor"></param>
        public virtual void UpdateBaseFloor(ref string baseFloor)
        {
            // In roof mode the selection is an offset floor and not the base floor, so the
            // caller's value is left untouched.
            if (!roof)
            {
                // May be null when nothing is selected, because the SelectedFloorName getter
                // returns null in that case.
                baseFloor = SelectedFloorName;
            }
        }

        /// <summary>
        /// Transmitted to the panel of the target control group ENTER key which operates 
        /// </summary>
        /// <param name="list">For the target control group</param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Only the two absolute-height boxes join the Enter key group 0; the other inputs are
            // left out of that chain.
            list.Add(textBoxWithStartHeight, 0);
            list.Add(textBoxWithEndHeight, 0);
        }

        /// <summary>
        /// Context panel of initial value setting 
        /// </summary>
        /// <param name="control">Original control for settings copies</param>
        public void InitContextPanel(TiltPanel control)
        {
            // Combo box
            SetFloorComboBox();

            // Copy the settings
            floorHeightSetting = control.floorHeightSetting;
            // The floor list was already filled above from this panel's own floorHeightSetting;
            // the values copied here affect only later calls.
            documentSettings = control.documentSettings;
            // Each setter here can fire this panel's change handlers, but contextRibbon is only
            // assigned at the end, so these copies are not written back to control.
            RadioType = control.RadioType;
            UnitHeight = control.UnitHeight;
            StartHeight = control.StartHeight;
            EndHeight = control.EndHeight;
            // If the index is past the end of this panel's list, it falls back to 0; the name set
            // on the next line then replaces it whenever it matches an item.
            SelectedFloor = control.SelectedFloor;
            SelectedFloorName = control.SelectedFloorName;
            GradeMode = control.GradeMode;
            // Copies the raw text and not Grade, so an entry such as a fraction stays exactly as
            // the user typed it.
            GradeText = control.GradeText;

            // Control enable setting
            SetControlEnable();

            // Size settings
            this.SuspendLayout();
            // Rearranges the controls into a compact 290 by 110 layout; each logical size and
            // position goes through DpiHelper.ToDevice so the spacing scales with the display DPI.
            this.Size = DpiHelper.ToDevice(new System.Drawing.Size(290, 110));
            panel1.Height = DpiHelper.ToDevice(110);
            radioButtonDifferenceHeight.Top = DpiHelper.ToDevice(47);
            radioButtonGrade.Top = DpiHelper.ToDevice(69);
            textBoxWithEndHeight.Location = DpiHelper.ToDevice(new System.Drawing.Point(137, 23));
            label1.Location = DpiHelper.ToDevice(new System.Drawing.Point(115, 26));
            flatComboBoxBaseFloor.Location = DpiHelper.ToDevice(new System.Drawing.Point(224, 22));
            textBoxWithUnitHeight.Location = DpiHelper.ToDevice(new System.Drawing.Point(120, 44));
            comboBoxWithUnitGrade.Location = DpiHelper.ToDevice(new System.Drawing.Point(120, 65));
            panel2.Location = DpiHelper.ToDevice(new System.Drawing.Point(113, 86));
            // ResumeLayout(false) resumes layout without forcing an immediate pass, so the
            // explicit positions set above stay as they are.
            this.ResumeLayout(false);

            // Context panel object save
            this.contextRibbon = control;
        }

        /// <summary>
        /// Radio button types
        /// </summary>
        public int RadioType
        {
            // Checks the buttons in a fixed order; if none is checked it reports 0, absolute
            // height, which is also the default used elsewhere.
            get
            {
                if (radioButtonAbsoluteHeight.Checked) return 0;
                if (radioButtonDifferenceHeight.Checked) return 1;
                if (radioButtonGrade.Checked) return 2;
                return 0;
            }
            set
            {
                // Values other than 0, 1 or 2 leave the buttons as they are, but SetControlEnable
                // still runs.
                switch (value)
                {
                    case 0:// Absolute height
                        radioButtonAbsoluteHeight.Checked = true;
                        radioButtonDifferenceHeight.Checked = false;
                        radioButtonGrade.Checked = false;
                        break;
                    case 1:// Height difference
                        radioButtonAbsoluteHeight.Checked = false;
                        radioButtonDifferenceHeight.Checked = true;
                        radioButtonGrade.Checked = false;
                        break;
                    case 2:// Grade
                        radioButtonAbsoluteHeight.Checked = false;
                        radioButtonDifferenceHeight.Checked = false;
                        radioButtonGrade.Checked = true;
                        break;
                }
                // Keeps the enabled inputs in step with the new mode even when no CheckedChanged
                // event fires, for example when the value is already set.
                SetControlEnable();
            }
        }

        /// <summary>
        /// Height difference
        /// </summary>
        public double UnitHeight
        {
            get
            {
                // No separate field backs these height properties; each one reads and writes the
                // unit text box directly.
                return textBoxWithUnitHeight.ValueDouble;
            }
            set
            {
                textBoxWithUnitHeight.ValueDouble = value;
            }
        }

        /// <summary>
        /// The beginning of the height
        /// </summary>
        public double StartHeight
        {
            get
            {
                return textBoxWithStartHeight.ValueDouble;
            }
            set
            {
                // The start and end heights are only used in absolute-height mode, together with
                // the selected base floor.
                textBoxWithStartHeight.ValueDouble = value;
            }
        }

        /// <summary>
        /// Ends with a high level
        /// </summary>
        public double EndHeight
        {
            get
            {
                return textBoxWithEndHeight.ValueDouble;
            }
            set
            {
                textBoxWithEndHeight.ValueDouble = value;
            }
        }

        /// <summary>
        /// Select the first floor
        /// </summary>
        public int SelectedFloor
        {
            get
            {
                // The index into the list from SetFloorComboBox, or a negative value when nothing
                // is selected.
                return flatComboBoxBaseFloor.Selected;
            }
            set
            {
                // An index past the end falls back to the first item: with 3 items, a value of 5
                // selects 0. Negative values are passed through unchanged.
                if (flatComboBoxBaseFloor.Items.Count <= value)
                {
                    flatComboBoxBaseFloor.Selected = 0;
                }
                else
                {
                    flatComboBoxBaseFloor.Selected = value;
                }
            }
        }

        /// <summary>
        /// Select the first floor
        /// </summary>

        public string SelectedFloorName
        {
            get
            {
                // Returns null when there is no selection or the index is out of range, such as
                // when the list is empty.
                if (SelectedFloor >= 0 &&
                    flatComboBoxBaseFloor.Items.Count > SelectedFloor)
                {
                    return flatComboBoxBaseFloor.Items[SelectedFloor];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Selects by text first; a Selected value below zero afterwards is taken to mean
                // that the name matched no item.
                flatComboBoxBaseFloor.SelectedText = value;
                // If it is not displayed by default select
                if (flatComboBoxBaseFloor.Selected < 0)
                {
                    // The first fallback is the document's current floor name; if that also
                    // matches nothing, the selection stays empty.
                    if (floorHeightSetting != null)
                    {
                        flatComboBoxBaseFloor.SelectedText =
                            floorHeightSetting.CurrentFloorName;
                    }
                    else
                    {
                        // Without floor settings, the first item is chosen if there is one; an
                        // empty list keeps no selection.
                        if (flatComboBoxBaseFloor.Items.Count > 0)
                        {
                            flatComboBoxBaseFloor.Selected = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Grade direction TRUE: up FALSE: down
        /// </summary>
        public bool GradeMode
        {
            get
            {
                // Only a checked Down button gives false, so having neither button checked reads
                // as up.
                if (radioButtonDown.Checked) return false;
                return true;
            }
            set
            {
                // Both buttons are set explicitly, so the pair is always consistent after a set.
                if (value)
                {
                    radioButtonDown.Checked = false;
                    radioButtonUp.Checked = true;
                }
                else
                {
                    radioButtonDown.Checked = true;
                    radioButtonUp.Checked = false;
                }
            }
        }

        /// <summary>
        /// Grade
        /// </summary>
        public double Grade
        {
            get
            {
                // Computed from the current text on each read; the setter below writes a numeric
                // value, so the text afterwards is whatever the unit combo box shows for that
                // number.
                return StringConvert.Calculate(comboBoxWithUnitGrade.Text);
            }
            set
            {
                comboBoxWithUnitGrade.ValueDouble = value;
            }
        }

        /// <summary>
        /// Grade (a string)
        /// </summary>
        public string GradeText
        {
            get
            {
                // The raw text, as saved by UpdateParameters and copied between panels.
                return comboBoxWithUnitGrade.Text;
            }
            set
            {
                comboBoxWithUnitGrade.Text = value;
            }
        }

        /// <summary>
        /// Absolute height selection change
        /// </summary>
        private void radioButtonAbsoluteHeight_CheckedChanged(
            object sender,
            EventArgs e)
        {
            // Switching modes changes Checked on two buttons, and WinForms raises CheckedChanged
            // for each one, so this handler pattern runs twice per switch and RadioChanged is
            // raised twice.
            if (contextRibbon != null)
            {
                contextRibbon.RadioType =
                    this.RadioType;
            }
            else
            {
                // On a panel without a source, RepeatTemp is called so the running command can
                // react to the change.
                CommandOperation.RepeatTemp();
            }

            // Notify
            RadioChanged?.Invoke(null, null);

            // Called after the notification so that the enabled inputs follow the newly checked
            // button.
            SetControlEnable();
        }

        /// <summary>
        /// Height difference selection change
        /// </summary>
        private void radioButtonDifferenceHeight_CheckedChanged(
            object sender,
            EventArgs e)
        {
            // Same forwarding as the absolute-height handler; RadioType is read after the change
            // and always shows the button that is now checked.
            if (contextRibbon != null)
            {
                contextRibbon.RadioType =
                    this.RadioType;
            }
            else
            {
                CommandOperation.RepeatTemp();
            }

            // Notify
            RadioChanged?.Invoke(null, null);

            SetControlEnable();
        }

        /// <summary>
        /// Grade selection change
        /// </summary>
        private void radioButtonGrade_CheckedChanged(
            object sender,
            EventArgs e)
        {
            // RadioType is forwarded as a whole, so the source panel also runs its own
            // SetControlEnable through the setter.
            if (contextRibbon != null)
            {
                contextRibbon.RadioType =
                    this.RadioType;
            }
            else
            {
                CommandOperation.RepeatTemp();
            }

            // Notify
            RadioChanged?.Invoke(null, null);

            SetControlEnable();
        }

        /// <summary>
        /// The height changes read the beginning of
        /// </summary>
        private void textBoxWithStartHeight_TextChanged(
            object sender,
            EventArgs e)
        {
            // Forwards the parsed height and not the text, so the source box shows its own
            // formatting of the same value.
            if (contextRibbon != null)
            {
                contextRibbon.StartHeight =
                    this.StartHeight;
            }
            else
            {
                CommandOperation.RepeatTemp();
            }
        }

        /// <summary>
        /// Read change of ends high
        /// </summary>
        private void textBoxWithEndHeight_TextChanged(
            object sender,
            EventArgs e)
        {
            // Mirrors the end height to the source panel in the same way as the start height.
            if (contextRibbon != null)
            {
                contextRibbon.EndHeight =
                    this.EndHeight;
            }
            else
            {
                CommandOperation.RepeatTemp();
            }
        }

        /// <summary>
        /// Selection change of relatively low first floor 
        /// </summary>
        private void flatComboBoxBaseFloor_SelectedChanged(
            object sender,
            EventArgs e)
        {
            // Writes the index straight into the source panel's combo box, which skips the range
            // fallback in SelectedFloor and relies on both lists having the same order.
            if (contextRibbon != null)
            {
                contextRibbon.flatComboBoxBaseFloor.Selected =
                    this.flatComboBoxBaseFloor.Selected;
            }
            else
            {
                CommandOperation.RepeatTemp();
            }
        }

        /// <summary>
        /// Readme to drop-down list of relatively low first floor 
        /// </summary>
        private void flatComboBoxBaseFloor_DropDownSelected(
            object sender,
            EventArgs e)
        {
            // If it is ON-Roof
            if (roof)
            {
                // Stores how far the picked floor is from the remembered base floor, so the next
                // AcquireBaseFloor shows the same relative floor; this runs only on a drop-down
                // pick.
                Parameters.set_Int32(
                    "RoofCreatePanel.OffsetBaseFloor",
                    floorHeightSetting.GetOffset(
                        baseFloor, SelectedFloorName));
            }
        }

        /// <summary>
        /// The height difference read text change
        /// </summary>
        private void textBoxWithUnitHeight_TextChanged(
            object sender,
            EventArgs e)
        {
            // Keeps the source panel's height difference in step with this one.
            if (contextRibbon != null)
            {
                contextRibbon.UnitHeight
                    = this.UnitHeight;
            }
            else
            {
                CommandOperation.RepeatTemp();
            }
        }

        /// <summary>
        /// Grade text change
        /// </summary>
        private void comboBoxWithUnitGrade_TextChanged(
            object sender,
            EventArgs e)
        {
            // Forwards the raw text rather than Grade, so fractional text reaches the source panel
            // unchanged.
            if (contextRibbon != null)
            {
                contextRibbon.GradeText
                    = this.GradeText;
            }
            else
            {
                CommandOperation.RepeatTemp();
            }
        }

        /// <summary>
        /// Down selection change
        /// </summary>
        private void radioButtonDown_CheckedChanged(object sender, EventArgs e)
        {
            // Toggling direction fires both this handler and the Up handler; each forwards the
            // same GradeMode, so the source panel ends up in the same state.
            if (contextRibbon != null)
            {
                contextRibbon.GradeMode
                    = this.GradeMode;
            }
            else
            {
                CommandOperation.RepeatTemp();
            }
        }

        /// <summary>
        /// Read the changes of the selection up
        /// </summary>
        private void radioButtonUp_CheckedChanged(object sender, EventArgs e)
        {
            // RepeatTemp can also run twice for one toggle, once from each direction handler.
            if (contextRibbon != null)
            {
                contextRibbon.GradeMode
                    = this.GradeMode;
            }
            else
            {
                CommandOperation.RepeatTemp();
            }
        }
        #region Freeing resources

        /// <summary>
        /// Resource release of a derived class 
        /// </summary>
        /// <param name="disposing">When this parameter is TRUE, you decide that it is called by the user code</param>
        protected override void Dispose(bool disposing)
        {
            // The base class cleanup is in the finally block, so it still runs if releasing the
            // components container throws.
            try
            {
                if (disposing)
                {
                    DisposeComponents();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
