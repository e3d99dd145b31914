/*
 * Edits the settings of a smoke diffuser part and, optionally, a box attached to it. The selected
 * parts item, the saved parameters and script calls fill the value boxes, and the part's settings
 * and the box's parts item are read back from them. The diffuser width and height drive the box
 * width and height through two stored margins that are whole multiples of 50. The check boxes, the
 * single/double choice and the material choice work together to enable or hide the box controls.
 * Air volume and aperture ratio are stored under a key built from the last parameter prefix and
 * the selected item, so AcquireParameters must run before those values are read or written.
 */
namespace ValleLia.Commands.Parts
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using ValleLia.Databases;
    using ValleLia.Forms;
    using ValleLia.Forms.Controls;
    using ValleLia.Math;
    using ValleLia.Tools;

    public partial class DuctCtrlSmoke : SpotPartsControl, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Box width minus diffuser width, cut to a multiple of 50 when the box width changes. It
        /// is added back when the diffuser width changes, so the box keeps the same margin.
        /// </summary>
        private double plusBoxWidthByDiffuserWidth;
        /// <summary>
        /// Box height minus diffuser height, worked out the same way as the width margin and used
        /// when the diffuser height changes.
        /// </summary>
        private double plusBoxWidthByDiffuserHeight;
        /// <summary>
        /// Parameter prefix from the last AcquireParameters call. It stays null until that call.
        /// </summary>
        private string previousKey;

        public DuctCtrlSmoke()
        {
            // The designer-built controls have to exist before the font, the label position and
            // the material list below can be applied to them.
            InitializeComponent();

            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            // Puts labelBox exactly where checkBoxBox sits, because checkBoxBox_CheckedChanged
            // shows one of the two and hides the other depending on the single/double choice.
            System.Drawing.Point labelBoxLocation = this.checkBoxBox.Location;
            this.labelBox.Location = labelBoxLocation;

            // If the value list is missing, the material combo box stays empty and no material
            // index can be chosen.
            var valueListBean = ValleLia.Application.ValueLists["DiffuserWithBox.Material"];
            if (valueListBean != null)
            {
                this.comboBoxWithHeadlineMaterial.Items.AddRange(valueListBean.GetNameArray());
            }
        }

        /// <summary>
        /// Combines previousKey with the selected parts item into the key prefix for the per-item
        /// simulation values. When the list selection changes, this prefix changes too.
        /// </summary>
        private string PreviousKeyEachItem
        {
            get
            {
                return SpotPartsCreateArg.GetParametersKeyWidthPartsItem(this.previousKey, this.GetPartsItem());
            }
        }

        /// <summary>
        /// Fills the item list, the discharge-type list, the insulation positions and the size
        /// lists. In edit mode it also hides the box and simulation groups.
        /// </summary>
        public override void OnInitializeCtrl()
        {
            try
            {
                PartsFolder pf = this.Arg.SelectPartsFolder;
                if (pf != null)
                {
                    // An ID whose item cannot be resolved is skipped, so the list can hold fewer
                    // entries than pf.ItemIDs.
                    foreach (string idx in pf.ItemIDs)
                    {
                        PartsItem pi = pf.GetPartsItem(idx);
                        if (pi == null)
                        {
                            continue;
                        }

                        this.listBox1.Items.Add(pi);
                    }

                    if (this.listBox1.Items.Count > 0)
                    {
                        // Selecting the first item raises listBox1_SelectedIndexChanged, which
                        // copies that item's sizes into the H and W boxes.
                        this.listBox1.SelectedIndex = 0;
                    }
                }

                var itemList = ValleLia.Application.ValueLists["DiffuserKindSmoke"];
                if (itemList != null)
                {
                    this.comboBoxPithType.Items.AddRange(itemList.ToArray());
                }

                // The order sets the meaning of the indexes: index 0 is inner lining and index 1
                // is outer lining. GetSpotPartsParameters and the material check rely on these
                // indexes.
                string[] insulations = new string[]
                {
                        "内貼り",
                        "外貼り"
                };
                this.comboBoxInsulationType.Items.AddRange(insulations);

                SetComboBoxItem(this.comboBoxWithHeadline1, "Smoke.Width");
                SetComboBoxItem(this.comboBoxWithHeadline2, "Smoke.Height");
                SetComboBoxItem(this.comboBoxWithHeadline3, "Smoke.FrameWidth");
                SetComboBoxItem(this.comboBoxWithHeadline4, "Smoke.FrameHeight");
                SetComboBoxItem(this.comboBoxWithHeadline5, "Smoke.FrameDepth");

                SetComboBoxItem(this.comboBoxWidth, "Smoke.BoxWidth");
                SetComboBoxItem(this.comboBoxHeight, "Smoke.BoxHeight");
                SetComboBoxItem(this.comboBoxDepth, "Smoke.BoxDepth");
                SetComboBoxItem(this.comboBoxInsulationThickness, "Smoke.BoxInsulation");
                SetComboBoxItem(this.comboBoxWithHeadlineBoxHeight, "Smoke.NeckLength");

                // When editing, no box can be added. The box and simulation groups are hidden and
                // the box flag is cleared, so GetImagePath and GetDiffuserBoxChecked report no
                // box.
                if (this.Arg.IsEdit)
                {
                    this.checkBoxBox.Checked = false;
                    this.checkBoxBox.Visible = false;
                    this.groupBox2.Visible = false;
                    this.groupBox4.Visible = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the part's stored settings. The Japanese keys hold the diffuser sizes and the
        /// English keys hold the box sizes and insulation.
        /// </summary>
        public override SettingsProvider GetSpotPartsParameters()
        {
            SettingsProvider ret = new SettingsProvider();
            {
                string key = "略号";
                ret.set_String(key, this.textBoxPartsSubSetCode.Text);
            }

            {
                string key = "縦サイズ";
                ret.set_Double(key, this.comboBoxWithHeadline1.ValueDouble);
            }

            {
                string key = "横サイズ";
                ret.set_Double(key, this.comboBoxWithHeadline2.ValueDouble);
            }

            {
                string key = "FW(外枠の横)";
                ret.set_Double(key, this.comboBoxWithHeadline3.ValueDouble);
            }

            {
                string key = "FH(外枠の縦)";
                ret.set_Double(key, this.comboBoxWithHeadline4.ValueDouble);
            }

            {
                string key = "FD(外枠の厚み)";
                ret.set_Double(key, this.comboBoxWithHeadline5.ValueDouble);
            }

            {
                string key = "給排の区別";
                ret.set_String(key, this.comboBoxPithType.Value);
            }

            {
                string key = "WidthSize";
                ret.set_Double(key, this.comboBoxWidth.ValueDouble);
            }

            {
                string key = "HeightSize";
                ret.set_Double(key, this.comboBoxHeight.ValueDouble);
            }

            {
                string key = "DepthSize";
                ret.set_Double(key, this.comboBoxDepth.ValueDouble);
            }

            {
                string key = "InsulationType";
                // Stored as a flag: index 0 (inner) gives false, and any other index, including -1
                // for no selection, gives true.
                ret.set_Boolean(key, this.comboBoxInsulationType.SelectedIndex != 0);
            }

            {
                string key = "InsulationThickness";
                // A thickness of 0 stands for no insulation. SetSpotPartsParameters turns the
                // check box back on only when the stored thickness is above 0.
                ret.set_Double(key, this.checkBoxInsulation.Checked ? this.comboBoxInsulationThickness.ValueDouble
                                                                    : 0.0);
            }

            return ret;
        }

        public override void SetSpotPartsParameters(SettingsProvider @params)
        {
            {
                string key = "略号";
                this.textBoxPartsSubSetCode.Text = @params.GetString(key, this.textBoxPartsSubSetCode.Text);
            }

            {
                string key = "縦サイズ";
                this.comboBoxWithHeadline1.ValueDouble = @params.GetDouble(key, this.comboBoxWithHeadline1.ValueDouble);
            }

            {
                string key = "横サイズ";
                this.comboBoxWithHeadline2.ValueDouble = @params.GetDouble(key, this.comboBoxWithHeadline2.ValueDouble);
            }

            {
                string key = "FW(外枠の横)";
                this.comboBoxWithHeadline3.ValueDouble = @params.GetDouble(key, this.comboBoxWithHeadline3.ValueDouble);
            }

            {
                string key = "FH(外枠の縦)";
                this.comboBoxWithHeadline4.ValueDouble = @params.GetDouble(key, this.comboBoxWithHeadline4.ValueDouble);
            }

            {
                string key = "FD(外枠の厚み)";
                this.comboBoxWithHeadline5.ValueDouble = @params.GetDouble(key, this.comboBoxWithHeadline5.ValueDouble);
            }

            // The single/double choice comes from Arg, not from @params. Both radio buttons share
            // one handler, so setting them also refreshes the box controls through
            // checkBoxBox_CheckedChanged.
            byte t = (this.Arg.SingleType == SpotPartsCommandArg.SingleTypes.Single) ? (byte)0x1 : (byte)0x0;
            this.radioButtonSingle.Checked = (t != 0);
            byte s = this.radioButtonSingle.Checked ? (byte)0x0 : (byte)0x1;
            this.radioButtonDouble.Checked = (s != 0);

            {
                string key = "給排の区別";
                this.comboBoxPithType.Value = @params.GetString(key, this.comboBoxPithType.Value);
            }

            {
                string key = "WidthSize";
                this.comboBoxWidth.ValueDouble = @params.GetDouble(key, this.comboBoxWidth.ValueDouble);
            }

            {
                string key = "HeightSize";
                this.comboBoxHeight.ValueDouble = @params.GetDouble(key, this.comboBoxHeight.ValueDouble);
            }

            {
                string key = "DepthSize";
                this.comboBoxDepth.ValueDouble = @params.GetDouble(key, this.comboBoxDepth.ValueDouble);
            }

            {
                string key = "InsulationType";
                // A missing key defaults to true, which selects index 1 (outer). A stored false
                // selects index 0 (inner).
                int setting = @params.GetBoolean(key, true) ? 1
                                                            : 0;
                this.comboBoxInsulationType.SelectedIndex = setting;
            }

            {
                string key = "InsulationThickness";
                this.comboBoxInsulationThickness.ValueDouble = @params.GetDouble(key, this.comboBoxInsulationThickness.ValueDouble);
                // For example, a stored thickness of 25 checks insulation, while 0 or a missing
                // key on a zero field leaves it unchecked.
                byte val = (this.comboBoxInsulationThickness.ValueDouble > 0.0) ? (byte)0x1 : (byte)0x0;
                this.checkBoxInsulation.Checked = (val != 0);
            }
        }

        /// <summary>
        /// The bool is marshaled as one byte. The method returns true only when the script value is
        /// accepted; IDs it does not handle go to the base class.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool SetRebroScriptParameter(string paramID, string value)
        {
            // "sd" chooses single or double. Only the exact strings "Double" and "Single" are
            // accepted.
            if (paramID == "sd")
            {
                if (value == "Double")
                {
                    this.radioButtonDouble.Checked = true;
                }
                else if (value == "Single")
                {
                    this.radioButtonSingle.Checked = true;
                }
                else
                {
                    return false;
                }

                return true;
            }

            // "se" chooses the discharge type by value. A value not found in the list is rejected
            // and leaves the selection as it is.
            if (paramID == "se")
            {
                int idx = this.comboBoxPithType.IndexOfValue(value);
                if (idx < 0)
                {
                    return false;
                }

                this.comboBoxPithType.SelectedIndex = idx;
                return true;
            }

            if (paramID == "w")
            {
                // "w" sets the diffuser width W after Calc.Round with 0 digits. A result below
                // 0.001, such as "0" or a negative number, is rejected.
                double val = global::ValleLia.Math.Calc.Round(StringConvert.ToDouble(value), 0);

                if (val < 0.001)
                {
                    return false;
                }

                this.comboBoxWithHeadline2.ValueDouble = val;

                return true;
            }

            // "h" sets the diffuser height H and goes through the same rounding and rejection as
            // "w".
            if (paramID == "h")
            {
                double val = global::ValleLia.Math.Calc.Round(StringConvert.ToDouble(value), 0);

                if (val < 0.001)
                {
                    return false;
                }

                this.comboBoxWithHeadline1.ValueDouble = val;

                return true;
            }

            // "box" accepts only "True" or "False", matched with case.
            if (paramID == "box")
            {
                if (value == "True")
                {
                    this.checkBoxBox.Checked = true;
                }
                else if (value == "False")
                {
                    this.checkBoxBox.Checked = false;
                }
                else
                {
                    return false;
                }

                return true;
            }

            return base.SetRebroScriptParameter(paramID, value);
        }

        public override PartsItem GetPartsItem()
        {
            // The result is null if nothing is selected or the selection is not a PartsItem.
            if (this.listBox1.SelectedItems.Count == 0)
            {
                return null;
            }

            // With several selected items, only the first one counts. A selected entry that is not
            // a PartsItem gives null.
            return this.listBox1.SelectedItems[0] as PartsItem;
        }

        /// <summary>
        /// Restores every control from the application parameters under prmKey, falling back to
        /// each control's current value. The prefix is stored first because SetSimulationDiffuser
        /// at the end builds its keys from it.
        /// </summary>
        public override void AcquireParameters(string prmKey)
        {
            this.previousKey = prmKey;
            {
                // 縦サイズ
                string key = "comboBoxWithHeadline1";
                this.comboBoxWithHeadline1.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + key, this.comboBoxWithHeadline1.ValueDouble);
            }

            {
                // 横サイズ
                string key = "comboBoxWithHeadline2";
                this.comboBoxWithHeadline2.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + key, this.comboBoxWithHeadline2.ValueDouble);
            }

            {
                string key = "comboBoxWithHeadline3";
                this.comboBoxWithHeadline3.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + key, this.comboBoxWithHeadline3.ValueDouble);
            }

            {
                string key = "comboBoxWithHeadline4";
                this.comboBoxWithHeadline4.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + key, this.comboBoxWithHeadline4.ValueDouble);
            }

            {
                string key = "comboBoxWithHeadline5";
                this.comboBoxWithHeadline5.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + key, this.comboBoxWithHeadline5.ValueDouble);
            }

            {
                // Only the single flag is stored. The double button is always set to the opposite,
                // so exactly one of the two ends up checked.
                string key = "Single";
                this.radioButtonSingle.Checked = ValleLia.Application.Parameters.GetBoolean(prmKey + key, false);
                byte val = this.radioButtonSingle.Checked ? (byte)0x0 : (byte)0x1;
                this.radioButtonDouble.Checked = (val != 0);
            }

            {
                string key = "PithType";
                this.comboBoxPithType.SelectedIndex = ValleLia.Application.Parameters.GetInt32(prmKey + key, 0);
            }

            {
                string key = "Width";
                this.comboBoxWidth.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + key, this.comboBoxWidth.ValueDouble);
            }

            {
                string key = "Height";
                this.comboBoxHeight.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + key, this.comboBoxHeight.ValueDouble);
            }

            {
                string key = "Depth";
                this.comboBoxDepth.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + key, this.comboBoxDepth.ValueDouble);
            }

            {
                string key = "Insulation";
                this.checkBoxInsulation.Checked = ValleLia.Application.Parameters.GetBoolean(prmKey + key, false);
            }

            {
                string key = "InsulationThickness";
                this.comboBoxInsulationThickness.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + key, this.comboBoxInsulationThickness.ValueDouble);
            }

            {
                string key = "BoxElevation";
                this.comboBoxWithHeadlineBoxHeight.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + key, this.comboBoxWithHeadlineBoxHeight.ValueDouble);
            }

            {
                string key = "InsulationType";
                this.comboBoxInsulationType.SelectedIndex = ValleLia.Application.Parameters.GetInt32(prmKey + key, 0);
            }

            {
                string key = "Box";
                this.checkBoxBox.Checked = ValleLia.Application.Parameters.GetBoolean(prmKey + key, false);
            }

            {
                string key = "BoxCardboard";
                this.comboBoxWithHeadlineMaterial.SelectedIndex = ValleLia.Application.Parameters.GetInt32(prmKey + key, 0);
            }

            // Runs after the box flag and the material index are loaded, so the enabled and
            // visible states match the restored values and not the earlier ones.
            this.checkBoxBox_CheckedChanged(this, null);

            {
                PartsItem p = this.GetPartsItem();
                {
                    // 略号
                    string subSetCode = (p != null) ? p.GetPropertyValue("略号") : this.textBoxPartsSubSetCode.Text;
                    string key = "SubSetCode";
                    this.textBoxPartsSubSetCode.Text = ValleLia.Application.Parameters.GetString(prmKey + key, subSetCode);
                }
            }
            {
                this.SetSimulationDiffuser();
            }
        }

        /// <summary>
        /// Saves the control values under prmKey, the keys AcquireParameters reads. The four
        /// simulation values go under the per-item prefix instead, so each parts item keeps its own
        /// air volume and aperture ratio.
        /// </summary>
        public override void UpdateParameters(string prmKey)
        {
            {
                // 縦サイズ
                string key = "comboBoxWithHeadline1";
                // The five diffuser sizes are written as the boxes' text, and AcquireParameters
                // reads them back with GetDouble.
                ValleLia.Application.Parameters.set_String(prmKey + key, this.comboBoxWithHeadline1.Text);
            }

            {
                // 横サイズ
                string key = "comboBoxWithHeadline2";
                ValleLia.Application.Parameters.set_String(prmKey + key, this.comboBoxWithHeadline2.Text);
            }

            {
                string key = "comboBoxWithHeadline3";
                ValleLia.Application.Parameters.set_String(prmKey + key, this.comboBoxWithHeadline3.Text);
            }

            {
                string key = "comboBoxWithHeadline4";
                ValleLia.Application.Parameters.set_String(prmKey + key, this.comboBoxWithHeadline4.Text);
            }

            {
                string key = "comboBoxWithHeadline5";
                ValleLia.Application.Parameters.set_String(prmKey + key, this.comboBoxWithHeadline5.Text);
            }

            {
                string key = "Single";
                ValleLia.Application.Parameters.set_Boolean(prmKey + key, this.radioButtonSingle.Checked);
            }

            {
                string key = "PithType";
                ValleLia.Application.Parameters.set_Int32(prmKey + key, this.comboBoxPithType.SelectedIndex);
            }

            {
                string key = "Height";
                ValleLia.Application.Parameters.set_Double(prmKey + key, this.comboBoxHeight.ValueDouble);
            }

            {
                string key = "Width";
                ValleLia.Application.Parameters.set_Double(prmKey + key, this.comboBoxWidth.ValueDouble);
            }

            {
                string key = "Depth";
                ValleLia.Application.Parameters.set_Double(prmKey + key, this.comboBoxDepth.ValueDouble);
            }

            {
                string key = "Insulation";
                ValleLia.Application.Parameters.set_Boolean(prmKey + key, this.checkBoxInsulation.Checked);
            }

            {
                string key = "InsulationThickness";
                ValleLia.Application.Parameters.set_Double(prmKey + key, this.comboBoxInsulationThickness.ValueDouble);
            }

            {
                string key = "InsulationType";
                ValleLia.Application.Parameters.set_Int32(prmKey + key, this.comboBoxInsulationType.SelectedIndex);
            }

            {
                string key = "Box";
                ValleLia.Application.Parameters.set_Boolean(prmKey + key, this.checkBoxBox.Checked);
            }

            {
                string key = "BoxCardboard";
                ValleLia.Application.Parameters.set_Int32(prmKey + key, this.comboBoxWithHeadlineMaterial.SelectedIndex);
            }

            {
                string key = "BoxElevation";
                ValleLia.Application.Parameters.set_Double(prmKey + key, this.comboBoxWithHeadlineBoxHeight.ValueDouble);
            }

            {
                // 略号
                string key = "SubSetCode";
                ValleLia.Application.Parameters.set_String(prmKey + key, this.textBoxPartsSubSetCode.Text);
            }

            {
                string key = "IsAirVolume";
                // PreviousKeyEachItem relies on previousKey, which is set by AcquireParameters.
                ValleLia.Application.Parameters.set_Boolean(this.PreviousKeyEachItem + key, this.checkBoxAirVolume.Checked);
            }

            {
                string key = "AirVolume";
                ValleLia.Application.Parameters.set_Double(this.PreviousKeyEachItem + key, StringConvert.ToDouble(this.valueBoxAirVolume.Value));
            }

            {
                string key = "SurfaceArea";
                ValleLia.Application.Parameters.set_String(this.PreviousKeyEachItem + key, this.labelSurfaceArea.Text);
            }

            {
                string key = "ApertureRatio";
                ValleLia.Application.Parameters.set_String(this.PreviousKeyEachItem + key, this.valueBoxApertureRatio.Value);
            }
        }

        public override SpotPartsCommandArg.SingleTypes GetSingleType()
        {
            // Double is returned whenever the single button is unchecked, including when neither
            // button is checked.
            return this.radioButtonSingle.Checked ? SpotPartsCommandArg.SingleTypes.Single
                                                  : SpotPartsCommandArg.SingleTypes.Double;
        }

        /// <summary>
        /// Returns the display names of the invalid inputs. An empty collection means every input
        /// is acceptable.
        /// </summary>
        public override StringCollection IsValid()
        {
            StringCollection ret = new StringCollection();

            // The five diffuser sizes must be non-empty and strictly positive.
            if (string.IsNullOrEmpty(this.comboBoxWithHeadline2.Text) || this.comboBoxWithHeadline2.ValueDouble <= 0.0)
            {
                ret.Add("W(幅)");
            }

            if (string.IsNullOrEmpty(this.comboBoxWithHeadline1.Text) || this.comboBoxWithHeadline1.ValueDouble <= 0.0)
            {
                ret.Add("H(縦)");
            }

            if (string.IsNullOrEmpty(this.comboBoxWithHeadline3.Text) || this.comboBoxWithHeadline3.ValueDouble <= 0.0)
            {
                ret.Add("FW(外枠の横)");
            }

            if (string.IsNullOrEmpty(this.comboBoxWithHeadline4.Text) || this.comboBoxWithHeadline4.ValueDouble <= 0.0)
            {
                ret.Add("FH(外枠の縦)");
            }

            if (string.IsNullOrEmpty(this.comboBoxWithHeadline5.Text) || this.comboBoxWithHeadline5.ValueDouble <= 0.0)
            {
                ret.Add("FD(外枠の厚み)");
            }

            // Air volume is checked only while its check box is on. The aperture ratio is always
            // checked.
            if (this.checkBoxAirVolume.Checked && !this.IsValidSimulationDiffuser(this.valueBoxAirVolume.Value))
            {
                ret.Add("風量");
            }

            if (!this.IsValidSimulationDiffuser(this.valueBoxApertureRatio.Value))
            {
                ret.Add("開口比");
            }

            // Box inputs are checked only when a box is wanted. BW, BL and BH must be at least 1,
            // so a value such as 0.5 fails. LH may be 0 but not negative.
            if (this.checkBoxBox.Checked)
            {
                if (string.IsNullOrEmpty(this.comboBoxHeight.Text) || this.comboBoxHeight.ValueDouble < 1.0)
                {
                    ret.Add("BW(幅)");
                }

                if (string.IsNullOrEmpty(this.comboBoxWidth.Text) || this.comboBoxWidth.ValueDouble < 1.0)
                {
                    ret.Add("BL(長さ)");
                }

                if (string.IsNullOrEmpty(this.comboBoxDepth.Text) || this.comboBoxDepth.ValueDouble < 1.0)
                {
                    ret.Add("BH(厚み)");
                }

                if (string.IsNullOrEmpty(this.comboBoxWithHeadlineBoxHeight.Text) || this.comboBoxWithHeadlineBoxHeight.ValueDouble < 0.0)
                {
                    ret.Add("LH(高さ)");
                }

                // The thickness counts only when insulation can be chosen, which needs the box on
                // and material index 0, and is turned on.
                if (this.checkBoxInsulation.Enabled && this.checkBoxInsulation.Checked)
                {
                    if (string.IsNullOrEmpty(this.comboBoxInsulationThickness.Text) || this.comboBoxInsulationThickness.ValueDouble <= 0.0)
                    {
                        ret.Add("保温");
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// For example, a base path P becomes "PWithBox" when a box is checked outside edit mode.
        /// checkBoxBox_CheckedChanged raises ImageChanged so this path is asked for again.
        /// </summary>
        public override string GetImagePath()
        {
            string ret = base.GetImagePath();

            if (this.checkBoxBox.Checked && this.Arg.IsEdit == false)
            {
                ret = ret + "WithBox";
            }

            return ret;
        }

        /// <summary>
        /// Sets the order in which the Enter key moves focus, with every control in group 0. The
        /// order runs from the diffuser inputs through simulation to the box inputs.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.comboBoxPithType, 0);            // 給排
            list.Add(this.textBoxPartsSubSetCode, 0);
            list.Add(this.comboBoxWithHeadline2, 0);       // W(幅)
            list.Add(this.comboBoxWithHeadline1, 0);       // H(縦)
            list.Add(this.comboBoxWithHeadline3, 0);       // FW(外枠の横)
            list.Add(this.comboBoxWithHeadline4, 0);       // FH(外枠の縦)
            list.Add(this.comboBoxWithHeadline5, 0);       // FD(外枠の厚み)
            list.Add(this.valueBoxAirVolume, 0);           // 風量
            list.Add(this.valueBoxApertureRatio, 0);       // 開口比
            list.Add(this.comboBoxWidth, 0);
            list.Add(this.comboBoxHeight, 0);
            list.Add(this.comboBoxDepth, 0);               // BH(厚み)
            list.Add(this.comboBoxWithHeadlineBoxHeight, 0);     // LH(高さ)
            list.Add(this.comboBoxInsulationType, 0);      // 保温位置
            list.Add(this.comboBoxInsulationThickness, 0); // IH(厚み)
            list.Add(this.comboBoxWithHeadlineMaterial, 0);      // 材質
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetDiffuserBoxChecked()
        {
            return this.checkBoxBox.Checked;
        }

        /// <summary>
        /// The values are passed in the order width, height, depth. Only material index 1 sets the
        /// flag; index 0 or no selection clears it.
        /// </summary>
        public override PartsItem GetDiffuserBoxPartsItem()
        {
            List<double> values = new List<double>();
            values.Add(this.comboBoxWidth.ValueDouble);
            values.Add(this.comboBoxHeight.ValueDouble);
            values.Add(this.comboBoxDepth.ValueDouble); // BH(厚み)
            byte cb = (byte)(this.comboBoxWithHeadlineMaterial.SelectedIndex == 1 ? 1 : 0);

            return this.GetDiffuserBoxPartsItem(cb != 0, values.ToArray());
        }

        /// <summary>
        /// The box is offset only along Z, by the LH value.
        /// </summary>
        public override ValleLia.Math.Point GetDiffuserBoxOffset()
        {
            var offset = new ValleLia.Math.Point(0.0, 0.0, this.comboBoxWithHeadlineBoxHeight.ValueDouble); // 吹き出し口からの距離
            return offset;
        }

        /// <summary>
        /// Loads the air volume settings for the selected item, filling in that item's defaults
        /// where nothing is stored. It then refreshes the surface area and the enabled state. This
        /// runs again whenever the list selection changes the per-item key.
        /// </summary>
        public override void SetSimulationDiffuser()
        {
            {
                string key = "IsAirVolume";
                // A missing key leaves air volume off.
                this.checkBoxAirVolume.Checked = ValleLia.Application.Parameters.GetBoolean(this.PreviousKeyEachItem + key, false);
            }

            {
                string key = "AirVolume";
                double airVolume = ValleLia.Application.Parameters.GetDouble(this.PreviousKeyEachItem + key, this.GetDefDiffuserAirVolume(this.GetPartsItem()));
                this.valueBoxAirVolume.Value = airVolume.ToString();
            }

            {
                string key = "ApertureRatio";
                this.valueBoxApertureRatio.Value = ValleLia.Application.Parameters.GetString(this.PreviousKeyEachItem + key, this.GetDefDiffuserApertureRatio(this.GetPartsItem()));
            }

            this.SetSurfaceArea();

            this.SetSimulationEnabled();
        }

        private void SetSimulationEnabled()
        {
            // The air volume box is editable only while its check box is on. The aperture ratio
            // box has no such switch.
            this.valueBoxAirVolume.Enabled = this.checkBoxAirVolume.Checked;
        }

        private void SetSurfaceArea()
        {
            // W (comboBoxWithHeadline2) is passed first and H (comboBoxWithHeadline1) second.
            this.labelSurfaceArea.Text = this.GetDiffuserSurfaceAreaText(this.comboBoxWithHeadline2.ValueDouble, this.comboBoxWithHeadline1.ValueDouble); // 縦:H, 横:W
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 comes from clearing the selection. Nothing is loaded then, and the
            // simulation values are left alone.
            if (this.listBox1.SelectedIndex == -1)
            {
                // 何もしない
            }
            else
            {
                PartsItem itm = this.listBox1.SelectedItems[0] as PartsItem;
                if (itm != null)
                {
                    {
                        string key = "縦サイズ";
                        // If the item has no size property, the current text is kept as the
                        // default.
                        this.comboBoxWithHeadline1.ValueDouble = StringConvert.ToDouble(itm.GetPropertyValue(key, this.comboBoxWithHeadline1.Text));

                        key = "横サイズ";
                        this.comboBoxWithHeadline2.ValueDouble = StringConvert.ToDouble(itm.GetPropertyValue(key, this.comboBoxWithHeadline2.Text));
                    }
                }

                // Runs even when the selected entry is not a PartsItem, so the simulation values
                // are reloaded under the key for the new selection.
                this.SetSimulationDiffuser();
            }
        }

        private void comboBoxPithType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // For example, index 0 shows the image "DiffuserMark3", and index -1 (no selection)
            // looks up "DiffuserMark2".
            int wk = this.comboBoxPithType.SelectedIndex + 3;
            string key = "DiffuserMark";
            this.pictureBox1.Image = ValleLia.Application.OtherImages[key + wk];
        }

        /// <summary>
        /// Applies the box rules. Single mode forces the box off and swaps the check box for
        /// labelBox. The box inputs follow the check box, and the insulation inputs also need
        /// material index 0. Nothing changes in edit mode.
        /// </summary>
        private void checkBoxBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.Arg.IsEdit)
            {
                return;
            }

            if (this.radioButtonSingle.Checked)
            {
                // Clearing the check box here raises this handler again. That second run finds the
                // same single state and leaves the result unchanged.
                this.checkBoxBox.Checked = false;
            }

            this.checkBoxBox.Visible = !this.radioButtonSingle.Checked;
            this.labelBox.Visible = this.radioButtonSingle.Checked;

            bool ch = this.checkBoxBox.Checked;
            this.comboBoxWithHeadlineBoxHeight.Enabled = ch;
            this.comboBoxWidth.Enabled = ch;
            this.checkBoxInsulation.Enabled = ch && this.comboBoxWithHeadlineMaterial.SelectedIndex == 0;
            this.comboBoxInsulationType.Enabled = (this.checkBoxInsulation.Checked & ch) && this.comboBoxWithHeadlineMaterial.SelectedIndex == 0;
            this.comboBoxInsulationThickness.Enabled = (this.checkBoxInsulation.Checked & ch) && this.comboBoxWithHeadlineMaterial.SelectedIndex == 0;
            this.comboBoxDepth.Enabled = ch;
            this.comboBoxHeight.Enabled = ch;
            this.comboBoxWithHeadlineMaterial.Enabled = ch;

            // The image path depends on the box flag, so listeners are told to fetch it again.
            this.raise_ImageChanged(this, null);
        }

        /// <summary>
        /// Stores the width margin as a multiple of 50, cut toward zero; both branches give that
        /// same multiple. For example, box 700 and diffuser 575 give 125, which is stored as 100. A
        /// margin of -30 is stored as 0.
        /// </summary>
        private void ComboBoxWidth_ValueChanged(object sender, EventArgs e)
        {
            double plusB = this.comboBoxWidth.ValueDouble;
            int pB = (int)(plusB - this.comboBoxWithHeadline2.ValueDouble);
            int kouho = (pB / 50) * 50;
            int plusB1 = pB - kouho == 0 ? pB : kouho;
            pB = plusB1;

            this.plusBoxWidthByDiffuserWidth = pB;
        }

        /// <summary>
        /// Works the same way for the height: box 480 and diffuser 400 give 80, which is stored as
        /// 50.
        /// </summary>
        private void ComboBoxHeight_ValueChanged(object sender, EventArgs e)
        {
            double plusB = this.comboBoxHeight.ValueDouble;
            int pB = (int)(plusB - this.comboBoxWithHeadline1.ValueDouble);
            int kouho = (pB / 50) * 50;
            int plusB1 = pB - kouho == 0 ? pB : kouho;
            pB = plusB1;

            this.plusBoxWidthByDiffuserHeight = pB;
        }

        private void checkBoxInsulation_CheckedChanged(object sender, EventArgs e)
        {
            // Unlike the material handler, this one does not look at the material index. It relies
            // on the insulation check box being enabled only for index 0.
            this.comboBoxInsulationThickness.Enabled = (this.checkBoxInsulation.Checked && this.checkBoxBox.Checked);
            this.comboBoxInsulationType.Enabled = (this.checkBoxInsulation.Checked && this.checkBoxBox.Checked);
        }

        private void ComboBoxWithHeadlineMaterial_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only material index 0 allows insulation. The thickness and position also need
            // insulation to be checked.
            bool enabled = this.checkBoxBox.Checked && this.comboBoxWithHeadlineMaterial.SelectedIndex == 0;
            this.checkBoxInsulation.Enabled = enabled;
            this.comboBoxInsulationType.Enabled = this.checkBoxInsulation.Checked && enabled;
            this.comboBoxInsulationThickness.Enabled = this.checkBoxInsulation.Checked && enabled;
        }

        private void comboBoxWithHeadline2_ValueChanged(object sender, EventArgs e)
        {
            // Rounds W plus the stored margin up to the next multiple of 50 to get the box width.
            // For example, 575 + 100 = 675 gives 700, while 600 + 100 = 700 stays 700.
            double w = this.comboBoxWithHeadline2.ValueDouble + this.plusBoxWidthByDiffuserWidth;
            int ww = (int)w;
            int kouho = (ww / 50) * 50;
            int ceil = (ww - kouho == 0) ? ww : kouho + 50;

            this.comboBoxWidth.ValueDouble = ceil;

            this.SetSurfaceArea();
        }

        private void comboBoxWithHeadline1_ValueChanged(object sender, EventArgs e)
        {
            // Rounds H plus the stored margin up to a multiple of 50 to get the box height. For
            // example, 400 + 50 = 450 stays 450, and 410 + 50 = 460 gives 500.
            double h = this.comboBoxWithHeadline1.ValueDouble + this.plusBoxWidthByDiffuserHeight;
            int hh = (int)h;
            int kouho = (hh / 50) * 50;
            int ceil = (hh - kouho == 0) ? hh : kouho + 50;

            this.comboBoxHeight.ValueDouble = ceil;

            this.SetSurfaceArea();
        }

        private void ComboBoxWithHeadline3_ValueChanged(object sender, EventArgs e)
        {
            this.SetSurfaceArea();
        }

        private void ComboBoxWithHeadline4_ValueChanged(object sender, EventArgs e)
        {
            this.SetSurfaceArea();
        }

        private void ValueBoxAirVolume_ValueChanged(object sender, EventArgs e)
        {
            // Saves each edit right away under the per-item key, so switching items keeps the
            // value typed for the previous one.
            ValleLia.Application.Parameters.set_Double(this.PreviousKeyEachItem + "AirVolume", StringConvert.ToDouble(this.valueBoxAirVolume.Value));
        }

        private void ValueBoxApertureRatio_ValueChanged(object sender, EventArgs e)
        {
            ValleLia.Application.Parameters.set_String(this.PreviousKeyEachItem + "ApertureRatio", this.valueBoxApertureRatio.Value);
        }

        private void CheckBoxAirVolume_CheckedChanged(object sender, EventArgs e)
        {
            // Saves the flag under the per-item key before updating whether the air volume box is
            // enabled.
            ValleLia.Application.Parameters.set_Boolean(this.PreviousKeyEachItem + "IsAirVolume", this.checkBoxAirVolume.Checked);
            this.SetSimulationEnabled();
        }

        /// <summary>
        /// Both radio buttons use this handler, so one switch runs it twice: once for the button
        /// that is cleared and once for the button that is checked.
        /// </summary>
        private void RadioButtonSingle_CheckedChanged(object sender, EventArgs e)
        {
            this.checkBoxBox_CheckedChanged(sender, e);
        }
    }
}
