/*
 * A WinForms panel that collects how a facility's height is edited, in one of three modes chosen
 * by radio buttons: an absolute height given as an offset above a selected base floor, a single
 * relative height, or a stepwise relative height built from Up/Down clicks. Each property reads or
 * writes a control directly, and most control changes end in Panel_Changed so the host command can
 * react. Mode changes also re-enable the matching controls through SetPanelEnabled and clear the
 * accumulated step list. AcquireParameters and UpdateParameters load and save the panel state
 * under fixed parameter keys, and the host gets Enter, Loop_Enter, SpuitButtonClick and
 * RouteDivide events for actions that need its attention.
 */
using ValleLia.Forms.Controls;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using Message = System.Windows.Forms.Message;

namespace ValleLia.Commands.Facility
{
    public partial class AdjustHeightPanel :
        UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel
    {
        #region field

        /// <summary>
        /// Floor table used to turn a base floor plus an offset into an absolute height and back;
        /// may be null, in which case heights are taken as plain text-box values.
        /// </summary>
        FloorHeightSetting floorSetting;
        SettingsProvider documentSettings;

        #endregion field

        #region property

        /// <summary>
        /// Single relative offset, read straight from its text box.
        /// </summary>
        public double RelativeHeight
        {
            get
            {
                return this.RelativeHeightOfText;
            }
        }

        /// <summary>
        /// Sum of every Up/Down step recorded in wRelativeHeightList; for steps [50, 50, -50] it
        /// returns 50, and it is 0 when no step has been recorded.
        /// </summary>
        public double WRelativeHeight
        {
            get
            {
                double height = 0.0;
                for (int i = 0; i < this.wRelativeHeightList.Count; i++)
                {
                    height = this.wRelativeHeightList[i] + height;
                }

                return height;
            }
        }
        public double RelativeHeightOfText
        {
            get
            {
                return this.textBoxWithUnitRelativeHeight.ValueDouble;
            }
            set
            {
                this.textBoxWithUnitRelativeHeight.ValueDouble = value;
            }
        }

        public double WRelativeHeightOfText
        {
            get
            {
                return this.textBoxWithUnitWRelativeHeight.ValueDouble;
            }
            set
            {
                this.textBoxWithUnitWRelativeHeight.ValueDouble = value;
            }
        }

        /// <summary>
        /// The three mode setters keep at most one mode on: setting one true clears the other two,
        /// but setting one false checks nothing else, so all three can end up off. Each change
        /// fires the radio button's CheckedChanged handler, which clears the step list.
        /// </summary>
        public bool WRelativeMode
        {
            get
            {
                return this.radioButtonWRelative.Checked;
            }
            set
            {
                this.radioButtonWRelative.Checked = value;

                if (value)
                {
                    this.radioButtonRelative.Checked = false;
                    this.radioButtonHeight.Checked = false;
                }
            }
        }

        public bool RelativeMode
        {
            get
            {
                return this.radioButtonRelative.Checked;
            }
            set
            {
                this.radioButtonRelative.Checked = value;

                if (value)
                {
                    this.radioButtonWRelative.Checked = false;
                    this.radioButtonHeight.Checked = false;
                }
            }
        }

        public bool HeightMode
        {
            get
            {
                return this.radioButtonHeight.Checked;
            }
            set
            {
                this.radioButtonHeight.Checked = value;

                if (value)
                {
                    this.radioButtonWRelative.Checked = false;
                    this.radioButtonRelative.Checked = false;
                }
            }
        }

        /// <summary>
        /// Index of the selected entry in the height-base combo, whose seven entries are added in
        /// the constructor with a separator at index 1; the saved parameter stores this index, so
        /// reordering the entries changes what stored values mean.
        /// </summary>
        public int HeightBase
        {
            get
            {
                return this.flatComboBoxHeight.Selected;
            }
            set
            {
                this.flatComboBoxHeight.Selected = value;
            }
        }

        /// <summary>
        /// Gets or sets the height (abs value).
        /// </summary>
        public new double Height
        {
            // The absolute height is the text-box offset plus the level of the selected base
            // floor; for a floor at 3000 and an offset of 500 the result is 3500. Without a floor
            // table or a selected floor, the offset alone is returned.
            get
            {
                double baseHeight = 0.0;
                if ((this.floorSetting != null) && (this.flatComboBoxBaseFloor.Selected != -1))
                {
                    this.floorSetting.GetFloorLevel(this.flatComboBoxBaseFloor.Items[this.flatComboBoxBaseFloor.Selected],
                        ref baseHeight);
                }
                double height = this.textBoxWithUnitHeight.ValueDouble + baseHeight;

                return height;
            }
            // The incoming absolute value is split back into a floor name and an offset; a result
            // of zero or more counts as success, and the combo is then pointed at that floor by
            // name.
            set
            {
                if (this.floorSetting != null)
                {
                    string floorName = "";
                    double textHeight = 0;
                    if (this.floorSetting.GetReviceHeight(value, ref floorName, ref textHeight) >= 0)
                    {
                        this.textBoxWithUnitHeight.ValueDouble = textHeight;
                        this.flatComboBoxBaseFloor.Selected = this.flatComboBoxBaseFloor.Items.IndexOf(floorName);
                    }
                    else
                    {
                        // When the split fails, the whole value goes into the text box and the
                        // base floor selection is left unchanged.
                        this.textBoxWithUnitHeight.ValueDouble = value; // 他になっちゃうけどしょうがない
                    }
                }
                else
                {
                    this.textBoxWithUnitHeight.ValueDouble = value;
                }
            }
        }

        /// <summary>
        /// Raw combo index, -1 when nothing is selected.
        /// </summary>
        public int BaseFloorNo
        {
            get
            {
                return this.flatComboBoxBaseFloor.Selected;
            }
            set
            {
                this.flatComboBoxBaseFloor.Selected = value;
            }
        }

        /// <summary>
        /// Falls back to the first floor name when nothing is selected, and to an empty string when
        /// the combo holds no floors.
        /// </summary>
        public string BaseFloorName
        {
            get
            {
                if (this.flatComboBoxBaseFloor.Selected != -1)
                {
                    return this.flatComboBoxBaseFloor.Items[this.flatComboBoxBaseFloor.Selected];
                }
                else
                {
                    if (this.flatComboBoxBaseFloor.Items.Count > 0)
                    {
                        return this.flatComboBoxBaseFloor.Items[0];
                    }
                    else
                    {
                        return "";
                    }
                }
            }
        }

        /// <summary>
        /// The offset above the base floor as typed, without the floor level that Height adds.
        /// </summary>
        public double HeightValue
        {
            get
            {
                return this.textBoxWithUnitHeight.ValueDouble;
            }
            set
            {
                this.textBoxWithUnitHeight.ValueDouble = value;
            }
        }

        /// <summary>
        /// Gets the floor setting.
        /// </summary>
        public FloorHeightSetting FloorSetting
        {
            get
            {
                return floorSetting;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AdjustHeightPanel"/> has slope.
        /// </summary>
        public bool CheckSlope
        {
            // A hidden slope check box reports true, so callers see slope allowed whenever the
            // option is not offered.
            get
            {
                if (!this.checkSlope.Visible)
                {
                    return true;
                }
                else
                {
                    return checkSlope.Checked;
                }
            }
            set
            {
                checkSlope.Checked = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AdjustHeightPanel"/> has vertical.
        /// </summary>
        public bool CheckVertical
        {
            // Like CheckSlope, returns true while its check box is hidden; VisibleCheckSlope does
            // not hide this check box, so only its own Visible setting matters here.
            get
            {
                if (!this.checkBox1.Visible)
                {
                    return true;
                }
                else
                {
                    return checkBox1.Checked;
                }
            }
            set
            {
                checkBox1.Checked = value;
            }
        }

        /// <summary>
        /// 同じ高さにそろえているか
        /// </summary>
        public bool SameHeightMode
        {
            get
            {
                return this.checkBoxSameHeight.Checked;
            }
            set
            {
                this.checkBoxSameHeight.Checked = value;
            }
        }

        /// <summary>
        /// Persisted under a StaticSettings key rather than the panel's own CmdPanel keys.
        /// </summary>
        public bool IsSleeveExpand
        {
            get
            {
                return this.checkBoxSleeveExpand.Checked;
            }
            set
            {
                this.checkBoxSleeveExpand.Checked = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [is spuit entity hight].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is spuit entity hight]; otherwise, <c>false</c>.
        /// </value>
        public bool IsSpuitEntityHeight
        {
            // Reflects the dropper button's checked state, set from outside through
            // SetSpuitEntityHight.
            get
            {
                return this.spuitButton.Checked;
            }
        }

        public bool EnableFlatButtonRouteDivide
        {
            get
            {
                return flatButtonRouteDivide.Enabled;
            }
            set
            {
                flatButtonRouteDivide.Enabled = value;
            }
        }

        #endregion property

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AdjustHeightPanel"/> class.
        /// </summary>
        public AdjustHeightPanel(FloorHeightSetting floorSetting, SettingsProvider documentsettings)
        {
            // InitializeComponent must run first, since every later step touches the
            // designer-created controls.
            this.InitializeComponent();

            DpiHelper.SetupDefaultFont(this);

            this.Text = "編集方法";

            this.floorSetting = floorSetting;
            this.documentSettings = documentsettings;

            ValleLia.Application.ToolTip.Set(this.flatButtonUp, "", "上がる", 0);
            ValleLia.Application.ToolTip.Set(this.flatButtonDn, "", "下がる", 0);
            ValleLia.Application.ToolTip.Set(this.spuitButton, "AdjustHeightPanel.SpuitButton", 2);

            // Floors are loaded before the constructor returns so the base-floor combo already has
            // items when parameters are applied.
            this.SetFloorComboBox();

            // Entry order matters: HeightBase is saved and restored as an index into this list.
            string item;
            item = "自動";
            this.flatComboBoxHeight.Items.Add(item);
            item = "<Separator>";
            this.flatComboBoxHeight.Items.Add(item);
            item = "天端";
            this.flatComboBoxHeight.Items.Add(item);
            item = "中心";
            this.flatComboBoxHeight.Items.Add(item);
            item = "下端";
            this.flatComboBoxHeight.Items.Add(item);
            item = "天端(保温含む)";
            this.flatComboBoxHeight.Items.Add(item);
            item = "下端(保温含む)";
            this.flatComboBoxHeight.Items.Add(item);

            // The step list is created last; the mode handlers that clear it only run once the
            // mode setters or the user change a radio button.
            this.wRelativeHeightList = new List<double>();
        }

        #endregion constructor

        #region method

        /// <summary>
        /// Setups the floor combo box.
        /// </summary>
        protected void SetFloorComboBox()
        {
            // Rebuilds the floor list from scratch, so calling it again does not duplicate names.
            this.flatComboBoxBaseFloor.Items.Clear();

            FloorHeightSetting fhs = this.floorSetting;
            if ((fhs != null) && (fhs.FloorCount > 0))
            {
                this.flatComboBoxBaseFloor.Items.AddRange(
                    this.floorSetting.GetNamesArray());

                int currentFloorNo = this.floorSetting.CurrentFloorNo;
                if (currentFloorNo >= 0)
                {
                    // The current floor number is mapped to a combo index by counting from the
                    // end: with 5 floors, floor 0 selects item 4 and floor 4 selects item 0.
                    int selected = this.floorSetting.FloorCount - currentFloorNo - 1;
                    this.flatComboBoxBaseFloor.Selected = selected;
                }
            }
        }

        /// <summary>
        /// Sets the panel enabled.
        /// </summary>
        protected void SetPanelEnabled()
        {
            // Relative and stepwise modes enable the slope and vertical options and disable the
            // absolute-height inputs, same-height option and dropper; the Up/Down buttons and the
            // step box are on only in stepwise mode.
            if (this.RelativeMode || this.WRelativeMode)
            {
                this.checkSlope.Enabled = true;
                this.helpIcon.Enabled = true;
                this.helpIcon1.Enabled = true;
                this.checkBox1.Enabled = true;


                this.flatComboBoxHeight.Enabled = false;
                this.textBoxWithUnitHeight.Enabled = false;
                this.flatComboBoxBaseFloor.Enabled = false;

                this.checkBoxSameHeight.Enabled = false;

                // Only one of the two relative value boxes is editable at a time, matching the
                // active mode.
                if (this.WRelativeMode)
                {
                    this.textBoxWithUnitRelativeHeight.Enabled = false;
                    this.textBoxWithUnitWRelativeHeight.Enabled = true;
                    this.flatButtonDn.Enabled = true;
                    this.flatButtonUp.Enabled = true;
                }
                else
                {
                    this.textBoxWithUnitWRelativeHeight.Enabled = false;
                    this.flatButtonDn.Enabled = false;
                    this.flatButtonUp.Enabled = false;
                    this.textBoxWithUnitRelativeHeight.Enabled = true;
                }

                this.spuitButton.Enabled = false;

            }
            else
            {
                // In absolute mode the slope and vertical options, with their help icons, are
                // usable only while same-height mode is off.
                this.checkSlope.Enabled = !this.SameHeightMode;
                this.helpIcon.Enabled = !this.SameHeightMode;
                this.helpIcon1.Enabled = !this.SameHeightMode;
                this.checkBox1.Enabled = !this.SameHeightMode;


                this.textBoxWithUnitRelativeHeight.Enabled = false;
                this.textBoxWithUnitWRelativeHeight.Enabled = false;
                this.flatButtonDn.Enabled = false;
                this.flatButtonUp.Enabled = false;
                this.flatComboBoxHeight.Enabled = true;
                this.textBoxWithUnitHeight.Enabled = true;
                this.flatComboBoxBaseFloor.Enabled = true;

                this.checkBoxSameHeight.Enabled = true;

                this.spuitButton.Enabled = true;
            }
        }

        /// <summary>
        /// visibles the check slope.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void VisibleCheckSlope(bool value)
        {
            // Hides or shows the slope option together with both help icons; the vertical check
            // box keeps its own visibility.
            this.checkSlope.Visible = value;
            this.helpIcon.Visible = value;
            this.helpIcon1.Visible = value;
        }

        public bool IsVisibleCheckSlope()
        {
            return this.checkSlope.Visible;
        }

        /// <summary>
        /// Sets the spuit entity hight.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void SetSpuitEntityHight(bool value)
        {
            this.spuitButton.Checked = value;
        }

        /// <summary>
        /// Public triggers that let the host fire the same paths as pressing Enter, Up or Down; the
        /// Up and Down paths record a step from the current step box value before raising
        /// Loop_Enter.
        /// </summary>
        public void RiseEnterEvent()
        {
            this.raise_Enter(this, null);
        }
        public void RiseUpEvent()
        {
            this.flatButtonUp_ButtonClick(this,null);
        }
        public void RiseDnEvent()
        {
            this.flatButtonDn_ButtonClick(this,null);
        }
        #endregion method


        /// <summary>
        /// Undo for stepwise mode: drops the most recent Up/Down step and returns true. Returns
        /// false when not in stepwise mode or when no step is left, so the caller can handle the
        /// back action itself.
        /// </summary>
        public bool CallOnBack()
        {
            if (this.WRelativeMode && this.wRelativeHeightList.Count > 0)
            {
                int index = this.wRelativeHeightList.Count - 1;
                this.wRelativeHeightList.RemoveAt(index);
                return true;
            }
            return false;
        }

        #region ICommandChildPanel メンバ


        /// <summary>
        /// Restores state saved by UpdateParameters. Modes are applied in the order height,
        /// relative, stepwise; a later true wins because each true setter clears the others, while
        /// a stored false leaves the earlier choice in place.
        /// </summary>
        public virtual void AcquireParameters()
        {
            string paramName;

            paramName = "CmdPanel.Facility.AdjustHeightPanel.HeightBase";
            this.HeightBase = Parameters.get_Int32(paramName);

            paramName = "CmdPanel.Facility.AdjustHeightPanel.Height";
            this.textBoxWithUnitHeight.ValueDouble = Parameters.get_Double(paramName);
            // Stored offsets whose magnitude is 1000000 or more are reset to 0 instead of being
            // shown.
            if (System.Math.Abs(this.textBoxWithUnitHeight.ValueDouble) >= 1000000)
            {
                this.textBoxWithUnitHeight.ValueDouble = 0.0;
            }

            paramName = "CmdPanel.Facility.AdjustHeightPanel.RelativeHeightOfText";
            this.RelativeHeightOfText = Parameters.get_Double(paramName);
            if (System.Math.Abs(this.RelativeHeightOfText) >= 1000000)
            {
                this.RelativeHeightOfText = 0.0;
            }
            paramName = "CmdPanel.Facility.AdjustHeightPanel.WRelativeHeightOfText";
            this.WRelativeHeightOfText = Parameters.get_Double(paramName);
            // The step size also falls back to 50 when the stored value is 0, since a zero step
            // would record nothing on Up/Down.
            if (System.Math.Abs(this.WRelativeHeightOfText) >= 1000000||this.WRelativeHeightOfText==0.0)
            {
                this.WRelativeHeightOfText = 50;
            }
            paramName = "CmdPanel.Facility.AdjustHeightPanel.HeightMode";
            this.HeightMode = Parameters.GetBoolean(paramName, true);

            paramName = "CmdPanel.Facility.AdjustHeightPanel.RelativeMode";
            this.RelativeMode = Parameters.GetBoolean(paramName, false);
            paramName = "CmdPanel.Facility.AdjustHeightPanel.WRelativeMode";
            this.WRelativeMode = Parameters.GetBoolean(paramName, false);


            paramName = "CmdPanel.Facility.AdjustHeightPanel.CheckVertical";
            this.CheckVertical = Parameters.GetBoolean(paramName, false);

            paramName = "CmdPanel.Facility.AdjustHeightPanel.SameHeightMode";
            this.SameHeightMode = Parameters.GetBoolean(paramName, false);

            paramName = "StaticSettings.Facility.IsSleeveExpand";
            this.IsSleeveExpand = Parameters.GetBoolean(paramName, false);
        }

        /// <summary>
        /// Writes the same keys that AcquireParameters reads. The height saved is the raw offset,
        /// not the absolute Height, and CheckVertical is saved through its getter, so a hidden
        /// check box is stored as true; the slope option is not saved.
        /// </summary>
        public virtual void UpdateParameters()
        {
            string paramName;

            paramName = "CmdPanel.Facility.AdjustHeightPanel.HeightMode";
            Parameters.set_Boolean(paramName, this.HeightMode);
            paramName = "CmdPanel.Facility.AdjustHeightPanel.RelativeMode";
            Parameters.set_Boolean(paramName, this.RelativeMode);

            paramName = "CmdPanel.Facility.AdjustHeightPanel.WRelativeMode";
            Parameters.set_Boolean(paramName, this.WRelativeMode);

            paramName = "CmdPanel.Facility.AdjustHeightPanel.CheckVertical";
            Parameters.set_Boolean(paramName, this.CheckVertical);

            paramName = "CmdPanel.Facility.AdjustHeightPanel.HeightBase";
            Parameters.set_Int32(paramName, this.HeightBase);

            paramName = "CmdPanel.Facility.AdjustHeightPanel.Height";
            Parameters.set_Double(paramName, this.textBoxWithUnitHeight.ValueDouble);

            paramName = "CmdPanel.Facility.AdjustHeightPanel.RelativeHeightOfText";
            Parameters.set_Double(paramName, this.RelativeHeightOfText);

            paramName = "CmdPanel.Facility.AdjustHeightPanel.WRelativeHeightOfText";
            Parameters.set_Double(paramName, this.WRelativeHeightOfText);

            paramName = "CmdPanel.Facility.AdjustHeightPanel.SameHeightMode";
            Parameters.set_Boolean(paramName, this.SameHeightMode);

            paramName = "StaticSettings.Facility.IsSleeveExpand";
            Parameters.set_Boolean(paramName, this.IsSleeveExpand);
        }

        /// <summary>
        /// Acquires the base floor.
        /// </summary>
        /// <param name="baseFloor">The base floor.</param>
        public virtual void AcquireBaseFloor(string baseFloor)
        {
            // Selects the base floor by name; the combo's own SelectedItem handling decides what
            // happens with a name it does not hold.
            this.flatComboBoxBaseFloor.SelectedItem = baseFloor;
        }

        /// <summary>
        /// Updates the base floor.
        /// </summary>
        /// <param name="baseFloor">The base floor.</param>
        public virtual void UpdateBaseFloor(ref string baseFloor)
        {
            // Reports the selected floor name back to the caller through the ref argument.
            baseFloor = this.flatComboBoxBaseFloor.SelectedItem;
        }


        /// <summary>
        /// Occurs when [panel changed].
        /// </summary>
        public event EventHandler Panel_Changed;

        /// <summary>
        /// Common notification used by most control handlers so the host can re-read the panel;
        /// raised with the panel as sender.
        /// </summary>
        protected void raise_Panel_Changed(object sender, EventArgs e)
        {
            EventHandler handler = this.Panel_Changed;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        protected void flatComboBoxBaseFloor_SelectedChanged(object sender, EventArgs e)
        {
            this.raise_Panel_Changed(this, e);
        }

        /// <summary>
        /// Clicking the height-base combo switches relative mode off before notifying; this does
        /// not check another mode.
        /// </summary>
        protected void flatComboBoxHeight_ButtonClick(object sender, EventArgs e)
        {
            this.RelativeMode = false;
            this.raise_Panel_Changed(this, e);
        }
        protected void textBoxWithUnitHeight_TextChanged(object sender, EventArgs e)
        {
            this.raise_Panel_Changed(this, e);
        }
        protected void textBoxWithUnitRelativeHeight_TextChanged(object sender, EventArgs e)
        {
            this.raise_Panel_Changed(this, e);
        }

        protected void flatComboBoxBaseFloor_ButtonClick(object sender, EventArgs e)
        {
            this.raise_Panel_Changed(this, e);
        }

        protected void flatComboBox1_ButtonClick(object sender, EventArgs e)
        {
            this.raise_Panel_Changed(this, e);
        }
        /// <summary>
        /// Each mode change refreshes which controls are enabled and discards recorded steps, so a
        /// new stepwise session starts from zero.
        /// </summary>
        protected void radioButtonHeight_CheckedChanged(object sender, EventArgs e)
        {
            SetPanelEnabled();
            this.wRelativeHeightList.Clear();
            this.raise_Panel_Changed(this, e);
        }
        protected void radioButtonRelative_CheckedChanged(object sender, EventArgs e)
        {
            SetPanelEnabled();
            this.wRelativeHeightList.Clear();
            this.raise_Panel_Changed(this, e);
        }
        protected void OnEnter(object sender, EventArgs e)
        {
            this.raise_Enter(this, e);
        }
        protected void flatComboBoxHeight_SelectedChanged(object sender, EventArgs e)
        {
            this.raise_Panel_Changed(this, e);
        }
        protected void checkSlope_CheckedChanged(object sender, EventArgs e)
        {
            this.raise_Panel_Changed(this, e);
        }


        protected void checkBoxFlat_CheckedChanged(object sender, EventArgs e)
        {
            this.raise_Panel_Changed(this, e);
        }

        protected void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            this.raise_Panel_Changed(this, e);
        }

        protected void radioButtonWRelative_CheckedChanged(object sender, EventArgs e)
        {
            this.SetPanelEnabled();
            this.wRelativeHeightList.Clear();
            this.raise_Panel_Changed(this, e);
        }

        /// <summary>
        /// Same-height mode changes which slope and vertical controls are enabled in absolute mode,
        /// so the enabled state is refreshed before notifying.
        /// </summary>
        protected void checkBoxSameHeight_CheckedChanged(object sender, EventArgs e)
        {
            this.SetPanelEnabled();
            this.raise_Panel_Changed(this, e);
        }

        protected void CheckBoxSleeveExpand_CheckedChanged(object sender, EventArgs e)
        {
            this.raise_Panel_Changed(this, e);
        }



        /// <summary>
        /// Signed step heights recorded by Up (positive) and Down (negative) in stepwise mode;
        /// summed by WRelativeHeight, trimmed by CallOnBack and cleared on any mode change.
        /// </summary>
        private List<double> wRelativeHeightList;


        /// <summary>
        /// Pressing Enter while the relative or absolute height box has focus raises the panel's
        /// Enter event, except in stepwise mode, where Up/Down drive progress instead. The key is
        /// still passed to the base handler so normal processing continues.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Return && this.ContainsFocus)
            {
                if (this.textBoxWithUnitRelativeHeight.Focused || this.textBoxWithUnitHeight.Focused)
                {
                    if (!this.WRelativeMode)
                    {
                        this.raise_Enter(this, null);
                    }
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }


        /// <summary>
        /// Occurs when [loop enter].
        /// </summary>
        public event EventHandler Loop_Enter;

        /// <summary>
        /// Raised after each Up/Down click, whether or not a step was recorded.
        /// </summary>
        protected void raise_Loop_Enter(object sender, EventArgs e)
        {
            EventHandler handler = this.Loop_Enter;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Hides Control.Enter, so subscribers to this event get the panel's own confirm signal
        /// rather than focus entry.
        /// </summary>
        public new event EventHandler Enter;

        protected void raise_Enter(object sender, EventArgs e)
        {
            EventHandler handler = this.Enter;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// The dropper click is only forwarded; the host decides what to pick up.
        /// </summary>
        protected void SpuitButton_Click(object sender, EventArgs e)
        {
            this.raise_SpuitButtonClick(this, e);
        }

        /// <summary>
        /// Occurs when [spuit button click].
        /// </summary>
        public event EventHandler SpuitButtonClick;

        protected void raise_SpuitButtonClick(object sender, EventArgs e)
        {
            EventHandler handler = this.SpuitButtonClick;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Forwarded to the host, which does the route dividing; the button's enabled state is
        /// controlled through EnableFlatButtonRouteDivide.
        /// </summary>
        protected void FlatButtonRouteDivide_ButtonClick(object sender, EventArgs e)
        {
            this.raise_RouteDivide(this, e);
        }

        public event EventHandler RouteDivide;

        protected void raise_RouteDivide(object sender, EventArgs e)
        {
            EventHandler handler = this.RouteDivide;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Records the step box value as an upward step, skipping a zero value so the sum and the
        /// undo list are not padded; with the box at 50, one click adds 50.
        /// </summary>
        public void flatButtonUp_ButtonClick(object sender, EventArgs e)
        {
            if (this.textBoxWithUnitWRelativeHeight.ValueDouble != 0.0)
            {
                this.wRelativeHeightList.Add(this.textBoxWithUnitWRelativeHeight.ValueDouble);
            }
            this.raise_Loop_Enter(this, e);
        }

        /// <summary>
        /// Records the step box value negated as a downward step, so with the box at 50 one click
        /// adds -50; a zero value records nothing.
        /// </summary>
        public void flatButtonDn_ButtonClick(object sender, EventArgs e)
        {
            if (this.textBoxWithUnitWRelativeHeight.ValueDouble != 0.0)
            {
                this.wRelativeHeightList.Add(-this.textBoxWithUnitWRelativeHeight.ValueDouble);
            }
            this.raise_Loop_Enter(this, e);
        }

        #endregion
    }
}
