/*
 * Hosts the input form for a rectangular duct air-volume part: duct W/H, an air-volume box (BW,
 * BD, BL) and optional control-device sizes (CW, CH, CL), with a parts property panel stacked
 * beneath. The values move between the boxes and three stores. GetSpotPartsParameters and
 * SetSpotPartsParameters use a SettingsProvider. AcquireParameters and UpdateParameters use
 * application Parameters under a caller-supplied key prefix. SetEditData loads the values shared
 * by the selected entities. The two check boxes enable or disable their groups of boxes, and the
 * control-device box also picks the preview image, so every path that sets them must leave the
 * enabled states matching the check boxes.
 */
namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// The base SpotPartsControl supplies Arg, GetPartsItem(double[]) and raise_ImageChanged.
    /// IMoveFocusByEnterKey lets the host build the Enter-key focus order from MoveFocusByEnterKey.
    /// </summary>
    public class DuctCtrlAirVolume : ValleLia.Commands.Parts.SpotPartsControl, ValleLia.Forms.IMoveFocusByEnterKey
    {
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox checkBoxAdjustAirVolumeSize;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox checkBoxControlDeviceSize;
        /// <summary>
        /// The duct cross-section boxes H and W sit in groupBox1. Every ValueBox here is set to
        /// Edit style and Length value type.
        /// </summary>
        private ValleLia.Forms.Controls.ValueBox comboBoxH;
        private ValleLia.Forms.Controls.ValueBox comboBoxW;
        /// <summary>
        /// The B-prefixed boxes sit in groupBox3 with the adjust check box. BL is always required
        /// outside edit mode, but BW and BD are disabled and skipped in validation while
        /// IsAdjustAirVolumeSize is set.
        /// </summary>
        private ValleLia.Forms.Controls.ValueBox comboBoxBL;
        private ValleLia.Forms.Controls.ValueBox comboBoxBD;
        private ValleLia.Forms.Controls.ValueBox comboBoxBW;
        /// <summary>
        /// The C-prefixed control-device boxes sit in groupBox2. They are enabled only while
        /// IsControlDeviceSize is set.
        /// </summary>
        private ValleLia.Forms.Controls.ValueBox comboBoxCL;
        private ValleLia.Forms.Controls.ValueBox comboBoxCH;
        private ValleLia.Forms.Controls.ValueBox comboBoxCW;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The panel is built in the constructor rather than by the designer, so it is not in
        /// components. As a child control it is disposed along with this control's Controls
        /// collection.
        /// </summary>
        private SpotPartsCreatePropertyInfoPanel propertyPanel;

        /// <summary>
        /// The layout must be final before the panel is placed, so the panel is added only after
        /// the designer layout and the DPI font setup. It goes directly under groupBox2's bottom
        /// edge, and the control grows by the panel height. For example, with groupBox2 at Y=120
        /// and height 80, the panel lands at Y=200; a 210-high control with a 150-high panel
        /// becomes 360 high.
        /// </summary>
        public DuctCtrlAirVolume()
        {
            InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            propertyPanel = new SpotPartsCreatePropertyInfoPanel();
            this.Controls.Add(propertyPanel);
            propertyPanel.Location = new System.Drawing.Point(0, groupBox2.Location.Y + groupBox2.Height);
            propertyPanel.Width = this.Width;
            this.Height = this.Height + propertyPanel.Height;
        }

        /// <summary>
        /// Releases the designer components container when disposing explicitly, then lets the base
        /// class release the control and its children.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This is designer-style layout. Text, positions and sizes come from the embedded
        /// resources for this type, and only styles, value types and the two CheckedChanged hooks
        /// are set in code. SuspendLayout/ResumeLayout brackets all the additions so layout runs
        /// once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlAirVolume));
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.comboBoxBL = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxBD = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxBW = new ValleLia.Forms.Controls.ValueBox();
            this.checkBoxAdjustAirVolumeSize = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxH = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxW = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.comboBoxCL = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxCH = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxCW = new ValleLia.Forms.Controls.ValueBox();
            this.checkBoxControlDeviceSize = new System.Windows.Forms.CheckBox();
            this.groupBox3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.comboBoxBL);
            this.groupBox3.Controls.Add(this.comboBoxBD);
            this.groupBox3.Controls.Add(this.comboBoxBW);
            this.groupBox3.Controls.Add(this.checkBoxAdjustAirVolumeSize);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // comboBoxBL
            // 
            resources.ApplyResources(this.comboBoxBL, "comboBoxBL");
            this.comboBoxBL.Name = "comboBoxBL";
            this.comboBoxBL.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
            this.comboBoxBL.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // comboBoxBD
            // 
            resources.ApplyResources(this.comboBoxBD, "comboBoxBD");
            this.comboBoxBD.Name = "comboBoxBD";
            this.comboBoxBD.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
            this.comboBoxBD.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // comboBoxBW
            // 
            resources.ApplyResources(this.comboBoxBW, "comboBoxBW");
            this.comboBoxBW.Name = "comboBoxBW";
            this.comboBoxBW.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
            this.comboBoxBW.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // checkBoxAdjustAirVolumeSize
            // 
            resources.ApplyResources(this.checkBoxAdjustAirVolumeSize, "checkBoxAdjustAirVolumeSize");
            this.checkBoxAdjustAirVolumeSize.Name = "checkBoxAdjustAirVolumeSize";
            this.checkBoxAdjustAirVolumeSize.UseVisualStyleBackColor = true;
            this.checkBoxAdjustAirVolumeSize.CheckedChanged += new System.EventHandler(this.CheckBoxAdjustAirVolumeSize_CheckedChanged);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.comboBoxH);
            this.groupBox1.Controls.Add(this.comboBoxW);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // comboBoxH
            // 
            resources.ApplyResources(this.comboBoxH, "comboBoxH");
            this.comboBoxH.Name = "comboBoxH";
            this.comboBoxH.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
            this.comboBoxH.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // comboBoxW
            // 
            resources.ApplyResources(this.comboBoxW, "comboBoxW");
            this.comboBoxW.Name = "comboBoxW";
            this.comboBoxW.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
            this.comboBoxW.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.comboBoxCL);
            this.groupBox2.Controls.Add(this.comboBoxCH);
            this.groupBox2.Controls.Add(this.comboBoxCW);
            this.groupBox2.Controls.Add(this.checkBoxControlDeviceSize);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // comboBoxCL
            // 
            resources.ApplyResources(this.comboBoxCL, "comboBoxCL");
            this.comboBoxCL.Name = "comboBoxCL";
            this.comboBoxCL.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
            this.comboBoxCL.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // comboBoxCH
            // 
            resources.ApplyResources(this.comboBoxCH, "comboBoxCH");
            this.comboBoxCH.Name = "comboBoxCH";
            this.comboBoxCH.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
            this.comboBoxCH.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // comboBoxCW
            // 
            resources.ApplyResources(this.comboBoxCW, "comboBoxCW");
            this.comboBoxCW.Name = "comboBoxCW";
            this.comboBoxCW.Style = ValleLia.Forms.Controls.ValueBoxStyle.Edit;
            this.comboBoxCW.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // checkBoxControlDeviceSize
            // 
            resources.ApplyResources(this.checkBoxControlDeviceSize, "checkBoxControlDeviceSize");
            this.checkBoxControlDeviceSize.Name = "checkBoxControlDeviceSize";
            this.checkBoxControlDeviceSize.UseVisualStyleBackColor = true;
            this.checkBoxControlDeviceSize.CheckedChanged += new System.EventHandler(this.CheckBoxControlDeviceSize_CheckedChanged);
            // 
            // DuctCtrlAirVolume
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox3);
            this.Name = "DuctCtrlAirVolume";
            this.groupBox3.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Setting this raises CheckedChanged only when the value actually changes. That event
        /// enables or disables BW and BD.
        /// </summary>
        public bool IsAdjustAirVolumeSize
        {
            get { return checkBoxAdjustAirVolumeSize.Checked; }
            set { checkBoxAdjustAirVolumeSize.Checked = value; }
        }

        /// <summary>
        /// Setting this to a new value raises CheckedChanged, which toggles the C boxes and also
        /// raises ImageChanged.
        /// </summary>
        public bool IsControlDeviceSize
        {
            get { return checkBoxControlDeviceSize.Checked; }
            set { checkBoxControlDeviceSize.Checked = value; }
        }

        /// <summary>
        /// Fills each box's drop-down list from a named entry through the base helper. Any
        /// exception is caught and discarded, so boxes after a failing call are left unfilled and
        /// no error reaches the caller.
        /// </summary>
        public override void OnInitializeCtrl()
        {
            try
            {
                SpotPartsControl.SetComboBoxItem(comboBoxW, "Duct.Width");
                SpotPartsControl.SetComboBoxItem(comboBoxH, "Duct.Height");
                SpotPartsControl.SetComboBoxItem(comboBoxBD, "AirVolume.Height");
                SpotPartsControl.SetComboBoxItem(comboBoxBW, "AirVolume.Width");
                SpotPartsControl.SetComboBoxItem(comboBoxBL, "AirVolume.Length");
                SpotPartsControl.SetComboBoxItem(comboBoxCW, "ControlDevice.Width");
                SpotPartsControl.SetComboBoxItem(comboBoxCH, "ControlDevice.Height");
                SpotPartsControl.SetComboBoxItem(comboBoxCL, "ControlDevice.Length");
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Packs the current input into a new SettingsProvider, with the string "Rect" stored under
        /// the fixed shape key. The keys used here (Length, Width, Thickness, Duct_W, ...) must
        /// match the ones read by SetSpotPartsParameters.
        /// </summary>
        public override ValleLia.Tools.SettingsProvider GetSpotPartsParameters()
        {
            ValleLia.Tools.SettingsProvider parameters = new ValleLia.Tools.SettingsProvider();
            parameters.set_String("形状", "Rect");
            parameters.set_Boolean("IsAdjustAirVolumeSize", IsAdjustAirVolumeSize);
            parameters.set_Double("Length", comboBoxBL.ValueDouble);
            parameters.set_Double("Width", comboBoxBW.ValueDouble);
            parameters.set_Double("Thickness", comboBoxBD.ValueDouble);
            parameters.set_Double("Duct_W", comboBoxW.ValueDouble);
            parameters.set_Double("Duct_H", comboBoxH.ValueDouble);
            parameters.set_Boolean("IsControlDeviceSize", IsControlDeviceSize);
            parameters.set_Double("ControlDevice_CW", comboBoxCW.ValueDouble);
            parameters.set_Double("ControlDevice_CH", comboBoxCH.ValueDouble);
            parameters.set_Double("ControlDevice_CL", comboBoxCL.ValueDouble);
            // In edit mode an empty box must be told apart from a zero value, because ValueDouble
            // alone cannot show it. Each empty box adds a *_Empty = true flag. Non-empty boxes add
            // no flag at all rather than false.
            if (Arg.IsEdit)
            {
                if (string.IsNullOrEmpty(comboBoxBL.Text))
                {
                    parameters.set_Boolean("Length_Empty", true);
                }
                if (string.IsNullOrEmpty(comboBoxBW.Text))
                {
                    parameters.set_Boolean("Width_Empty", true);
                }
                if (string.IsNullOrEmpty(comboBoxBD.Text))
                {
                    parameters.set_Boolean("Thickness_Empty", true);
                }
                if (string.IsNullOrEmpty(comboBoxW.Text))
                {
                    parameters.set_Boolean("Duct_W_Empty", true);
                }
                if (string.IsNullOrEmpty(comboBoxH.Text))
                {
                    parameters.set_Boolean("Duct_H_Empty", true);
                }
                if (string.IsNullOrEmpty(comboBoxCW.Text))
                {
                    parameters.set_Boolean("ControlDevice_CW_Empty", true);
                }
                if (string.IsNullOrEmpty(comboBoxCH.Text))
                {
                    parameters.set_Boolean("ControlDevice_CH_Empty", true);
                }
                if (string.IsNullOrEmpty(comboBoxCL.Text))
                {
                    parameters.set_Boolean("ControlDevice_CL_Empty", true);
                }
            }
            return parameters;
        }

        public override void SetSpotPartsParameters(ValleLia.Tools.SettingsProvider @params)
        {
            IsAdjustAirVolumeSize = @params.GetBoolean("IsAdjustAirVolumeSize", IsAdjustAirVolumeSize);
            comboBoxBL.ValueDouble = @params.GetDouble("Length", comboBoxBL.ValueDouble);
            comboBoxBW.ValueDouble = @params.GetDouble("Width", comboBoxBW.ValueDouble);
            comboBoxBD.ValueDouble = @params.GetDouble("Thickness", comboBoxBD.ValueDouble);
            comboBoxW.ValueDouble = @params.GetDouble("Duct_W", comboBoxW.ValueDouble);
            comboBoxH.ValueDouble = @params.GetDouble("Duct_H", comboBoxH.ValueDouble);
            IsControlDeviceSize = @params.GetBoolean("IsControlDeviceSize", IsControlDeviceSize);
            comboBoxCW.ValueDouble = @params.GetDouble("ControlDevice_CW", comboBoxCW.ValueDouble);
            comboBoxCH.ValueDouble = @params.GetDouble("ControlDevice_CH", comboBoxCH.ValueDouble);
            comboBoxCL.ValueDouble = @params.GetDouble("ControlDevice_CL", comboBoxCL.ValueDouble);
            // This runs after the numeric assignments so that a stored *_Empty flag wins. For
            // example, if Width holds 0 and Width_Empty is true, BW ends up blank rather than
            // showing 0. The flags are honoured only in edit mode.
            if (Arg.IsEdit)
            {
                if (@params.GetBoolean("Length_Empty", false))
                {
                    comboBoxBL.Text = "";
                }
                if (@params.GetBoolean("Width_Empty", false))
                {
                    comboBoxBW.Text = "";
                }
                if (@params.GetBoolean("Thickness_Empty", false))
                {
                    comboBoxBD.Text = "";
                }
                if (@params.GetBoolean("Duct_W_Empty", false))
                {
                    comboBoxW.Text = "";
                }
                if (@params.GetBoolean("Duct_H_Empty", false))
                {
                    comboBoxH.Text = "";
                }
                if (@params.GetBoolean("ControlDevice_CW_Empty", false))
                {
                    comboBoxCW.Text = "";
                }
                if (@params.GetBoolean("ControlDevice_CH_Empty", false))
                {
                    comboBoxCH.Text = "";
                }
                if (@params.GetBoolean("ControlDevice_CL_Empty", false))
                {
                    comboBoxCL.Text = "";
                }
            }
        }

        /// <summary>
        /// The order width, depth, length (BW, BD, BL) is what the base GetPartsItem(double[])
        /// receives. The duct and control-device sizes take no part in selecting the parts item.
        /// </summary>
        public override ValleLia.Databases.PartsItem GetPartsItem()
        {
            System.Collections.Generic.List<double> sizes = new System.Collections.Generic.List<double>();
            sizes.Add(comboBoxBW.ValueDouble);
            sizes.Add(comboBoxBD.ValueDouble);
            sizes.Add(comboBoxBL.ValueDouble);
            return GetPartsItem(sizes.ToArray());
        }

        /// <summary>
        /// Restores the last-used input from application Parameters under prmKey. The numeric keys
        /// differ from GetSpotPartsParameters: BD uses "Depth", and duct W/H use "W" and "H". Both
        /// check boxes default to true when no value has been stored.
        /// </summary>
        public override void AcquireParameters(string prmKey)
        {
            IsAdjustAirVolumeSize = ValleLia.Application.Parameters.GetBoolean(prmKey + "IsAdjustAirVolumeSize", true);
            comboBoxBL.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "Length", comboBoxBL.ValueDouble);
            comboBoxBW.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "Width", comboBoxBW.ValueDouble);
            comboBoxBD.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "Depth", comboBoxBD.ValueDouble);
            comboBoxW.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "W", comboBoxW.ValueDouble);
            comboBoxH.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "H", comboBoxH.ValueDouble);
            IsControlDeviceSize = ValleLia.Application.Parameters.GetBoolean(prmKey + "IsControlDeviceSize", true);
            comboBoxCW.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "ControlDevice_CW", comboBoxCW.ValueDouble);
            comboBoxCH.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "ControlDevice_CH", comboBoxCH.ValueDouble);
            comboBoxCL.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "ControlDevice_CL", comboBoxCL.ValueDouble);

            // The parts item is looked up from the box values just restored. Its name property
            // becomes the fallback for PartsName, used only when no name was saved under prmKey.
            // If no item is found, the fallback is an empty string and the panel's PartsItem is
            // not assigned.
            ValleLia.Databases.PartsItem partsItem = GetPartsItem();
            string partsName = "";
            if (partsItem != null)
            {
                partsName = partsItem.GetPropertyValue("名称");
                propertyPanel.PartsItem = partsItem;
            }
            propertyPanel.PartsName = ValleLia.Application.Parameters.GetString(prmKey + "PartsName", partsName);
            propertyPanel.PartsNo = ValleLia.Application.Parameters.GetString(prmKey + "PartsNo", "");
            propertyPanel.PartsCode = ValleLia.Application.Parameters.GetString(prmKey + "PartsCode", "");
            propertyPanel.PartsSubCode = ValleLia.Application.Parameters.GetString(prmKey + "PartsSubCode", "");

            // A stored count of -1, meaning nothing was saved, seeds two default rows with empty
            // value and stem code. A saved count of 0 gives an empty property list. Otherwise rows
            // 0..count-1 are read back as key/value/stem-code triples.
            int count = ValleLia.Application.Parameters.GetInt32(prmKey + "Pro.Count", -1);
            System.Collections.Generic.List<string[]> properties = new System.Collections.Generic.List<string[]>();
            if (count == -1)
            {
                properties.Add(new string[] { "メーカー名", "", "" });
                properties.Add(new string[] { "備考", "", "" });
            }
            else
            {
                for (int index = 0; index < count; index++)
                {
                    string key = ValleLia.Application.Parameters.GetString(prmKey + "Pro." + index + ".Key", "");
                    string value = ValleLia.Application.Parameters.GetString(prmKey + "Pro." + index + ".Value", "");
                    string stemCode = ValleLia.Application.Parameters.GetString(prmKey + "Pro." + index + ".StemCode", "");
                    properties.Add(new string[] { key, value, stemCode });
                }
            }
            propertyPanel.SetProperties(properties);
            // The handlers are called by hand because assigning Checked its current value raises
            // no CheckedChanged. Without these calls, the enabled states and the image would stay
            // out of step with the restored check boxes.
            CheckBoxAdjustAirVolumeSize_CheckedChanged(this, null);
            CheckBoxControlDeviceSize_CheckedChanged(this, null);
        }

        /// <summary>
        /// Saves the current input under prmKey so AcquireParameters can restore it later. Nothing
        /// is saved in edit mode, so editing existing entities never overwrites the remembered
        /// values for new placements.
        /// </summary>
        public override void UpdateParameters(string prmKey)
        {
            if (Arg.IsEdit)
            {
                return;
            }
            ValleLia.Application.Parameters.set_Boolean(prmKey + "IsAdjustAirVolumeSize", IsAdjustAirVolumeSize);
            ValleLia.Application.Parameters.set_Double(prmKey + "Length", comboBoxBL.ValueDouble);
            ValleLia.Application.Parameters.set_Double(prmKey + "Width", comboBoxBW.ValueDouble);
            ValleLia.Application.Parameters.set_Double(prmKey + "Depth", comboBoxBD.ValueDouble);
            ValleLia.Application.Parameters.set_Double(prmKey + "W", comboBoxW.ValueDouble);
            ValleLia.Application.Parameters.set_Double(prmKey + "H", comboBoxH.ValueDouble);
            ValleLia.Application.Parameters.set_Boolean(prmKey + "IsControlDeviceSize", IsControlDeviceSize);
            ValleLia.Application.Parameters.set_Double(prmKey + "ControlDevice_CW", comboBoxCW.ValueDouble);
            ValleLia.Application.Parameters.set_Double(prmKey + "ControlDevice_CH", comboBoxCH.ValueDouble);
            ValleLia.Application.Parameters.set_Double(prmKey + "ControlDevice_CL", comboBoxCL.ValueDouble);
            ValleLia.Application.Parameters.set_String(prmKey + "PartsName", propertyPanel.PartsName);
            ValleLia.Application.Parameters.set_String(prmKey + "PartsNo", propertyPanel.PartsNo);
            ValleLia.Application.Parameters.set_String(prmKey + "PartsCode", propertyPanel.PartsCode);
            ValleLia.Application.Parameters.set_String(prmKey + "PartsSubCode", propertyPanel.PartsSubCode);

            // Properties are written as indexed triples, and Pro.Count is stored last as the
            // number written. Entries with higher indexes from an earlier, longer save are left in
            // place but never read, because reading stops at Pro.Count.
            ValleLia.Databases.PartsDatas datas = propertyPanel.GetProperties();
            int index = 0;
            foreach (string key in datas.Keys)
            {
                ValleLia.Application.Parameters.set_String(prmKey + "Pro." + index + ".Key", key);
                ValleLia.Application.Parameters.set_String(prmKey + "Pro." + index + ".Value", datas.GetValue(key));
                ValleLia.Application.Parameters.set_String(prmKey + "Pro." + index + ".StemCode", datas.GetStemInfoCode(key));
                index++;
            }
            ValleLia.Application.Parameters.set_Int32(prmKey + "Pro.Count", index);
        }

        /// <summary>
        /// Returns the labels of the fields that fail; an empty collection means the input passed.
        /// BW and BD are checked only while IsAdjustAirVolumeSize is off, and the C boxes only
        /// while IsControlDeviceSize is on.
        /// </summary>
        public override ValleLia.Tools.StringCollection IsValid()
        {
            ValleLia.Tools.StringCollection errors = new ValleLia.Tools.StringCollection();
            if (Arg.IsEdit)
            {
                // In edit mode a blank box passes, and only a non-blank box holding zero or less
                // is reported. For example, blank W passes, but W = 0 adds "W(幅)".
                if (!string.IsNullOrEmpty(comboBoxW.Text) && comboBoxW.ValueDouble <= 0d)
                {
                    errors.Add("W(幅)");
                }
                if (!string.IsNullOrEmpty(comboBoxH.Text) && comboBoxH.ValueDouble <= 0d)
                {
                    errors.Add("H(厚み)");
                }
                if (!string.IsNullOrEmpty(comboBoxBL.Text) && comboBoxBL.ValueDouble <= 0d)
                {
                    errors.Add("BL(長さ)");
                }
                if (!IsAdjustAirVolumeSize)
                {
                    if (!string.IsNullOrEmpty(comboBoxBW.Text) && comboBoxBW.ValueDouble <= 0d)
                    {
                        errors.Add("BW(幅)");
                    }
                    if (!string.IsNullOrEmpty(comboBoxBD.Text) && comboBoxBD.ValueDouble <= 0d)
                    {
                        errors.Add("BH(厚み)");
                    }
                }
                if (IsControlDeviceSize)
                {
                    if (!string.IsNullOrEmpty(comboBoxCW.Text) && comboBoxCW.ValueDouble <= 0d)
                    {
                        errors.Add("CW(厚み)");
                    }
                    if (!string.IsNullOrEmpty(comboBoxCH.Text) && comboBoxCH.ValueDouble <= 0d)
                    {
                        errors.Add("CH(高さ)");
                    }
                    if (!string.IsNullOrEmpty(comboBoxCL.Text) && comboBoxCL.ValueDouble <= 0d)
                    {
                        errors.Add("CL(長さ)");
                    }
                }
            }
            else
            {
                // Outside edit mode, W, H, BL (and BW and BD when not adjusting) must be non-blank
                // and greater than zero. The control-device boxes below keep the edit-mode rule,
                // so they may be left blank.
                if (string.IsNullOrEmpty(comboBoxW.Text) || comboBoxW.ValueDouble <= 0d)
                {
                    errors.Add("W(幅)");
                }
                if (string.IsNullOrEmpty(comboBoxH.Text) || comboBoxH.ValueDouble <= 0d)
                {
                    errors.Add("H(厚み)");
                }
                if (string.IsNullOrEmpty(comboBoxBL.Text) || comboBoxBL.ValueDouble <= 0d)
                {
                    errors.Add("BL(長さ)");
                }
                if (!IsAdjustAirVolumeSize)
                {
                    if (string.IsNullOrEmpty(comboBoxBW.Text) || comboBoxBW.ValueDouble <= 0d)
                    {
                        errors.Add("BW(幅)");
                    }
                    if (string.IsNullOrEmpty(comboBoxBD.Text) || comboBoxBD.ValueDouble <= 0d)
                    {
                        errors.Add("BH(厚み)");
                    }
                }
                if (IsControlDeviceSize)
                {
                    if (!string.IsNullOrEmpty(comboBoxCW.Text) && comboBoxCW.ValueDouble <= 0d)
                    {
                        errors.Add("CW(厚み)");
                    }
                    if (!string.IsNullOrEmpty(comboBoxCH.Text) && comboBoxCH.ValueDouble <= 0d)
                    {
                        errors.Add("CH(高さ)");
                    }
                    if (!string.IsNullOrEmpty(comboBoxCL.Text) && comboBoxCL.ValueDouble <= 0d)
                    {
                        errors.Add("CL(長さ)");
                    }
                }
            }
            return errors;
        }

        /// <summary>
        /// Adds ".ControlDevice" to the base image path while the control-device sizes are enabled.
        /// This is why toggling that check box raises ImageChanged.
        /// </summary>
        public override string GetImagePath()
        {
            string path = base.GetImagePath();
            if (IsControlDeviceSize)
            {
                path = path + ".ControlDevice";
            }
            return path;
        }

        /// <summary>
        /// Enter moves focus in the order W, H, BW, BD, BL, CW, CH, CL, all in group 0.
        /// </summary>
        public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
        {
            list.Add(comboBoxW, 0);
            list.Add(comboBoxH, 0);
            list.Add(comboBoxBW, 0);
            list.Add(comboBoxBD, 0);
            list.Add(comboBoxBL, 0);
            list.Add(comboBoxCW, 0);
            list.Add(comboBoxCH, 0);
            list.Add(comboBoxCL, 0);
        }

        /// <summary>
        /// Returns the panel's property rows. UpdateParameters saves the same data under the Pro.*
        /// keys.
        /// </summary>
        public override ValleLia.Databases.PartsDatas GetProperties()
        {
            return propertyPanel.GetProperties();
        }

        /// <summary>
        /// Merges the selected entities into one view. The first entity fills the panel. Each later
        /// entity is compared with it, and any value that differs is blanked and its key added to
        /// Arg.EditCheckDataKeys. For example, with PartsCode A, B, A, the code is cleared at the
        /// second entity. The third is then skipped because "PartsCode" is already recorded, so the
        /// field stays blank.
        /// </summary>
        public override void SetEditData()
        {
            ValleLia.Tools.StringCollection firstKeys = null;
            for (int index = 0; index < Arg.EditSelectEntities.Count; index++)
            {
                ValleLia.Entities.Facility.FacilityEntity entity = Arg.EditSelectEntities[index];
                // Each selected entity is cast straight to PartsEntity, so a selection holding any
                // other FacilityEntity type throws InvalidCastException here.
                ValleLia.Entities.PartsEntity parts = (ValleLia.Entities.PartsEntity)entity;
                if (index == 0)
                {
                    // Only the first entity clears the panel and sets the code, sub-code, name and
                    // model number. firstKeys is kept so later entities can be checked for
                    // properties they lack.
                    propertyPanel.ClearProperties();
                    propertyPanel.PartsCode = parts.GetPartsCode(true);
                    propertyPanel.PartsSubCode = parts.GetPartsSubCode(true);
                    propertyPanel.PartsName = entity.GetAggregateMachineName(true);
                    propertyPanel.PartsNo = entity.GetAggregateModelNumber(true);
                    firstKeys = parts.GetPropertyKeys(true);
                    foreach (string key in firstKeys)
                    {
                        // These seven fixed keys, PartsCode and PartsSubCode among them, are kept
                        // out of the property grid. The code, sub-code, name and model number are
                        // shown in the panel's own fields instead.
                        if (key == "名称" || key == "型番" || key == "PartsCode" || key == "PartsSubCode" || key == "大分類" || key == "中分類" || key == "小分類")
                        {
                            continue;
                        }
                        string unit = parts.GetPropertyUnit(key);
                        string value = parts.GetPropertyValue(key, true);
                        string stemCode = parts.GetPropertyStemInfoCode(key, true);
                        string displayName = key;
                        if (!string.IsNullOrEmpty(unit))
                        {
                            // When a unit is present, the grid label becomes key[unit]. For
                            // example, a key with unit mm is shown with [mm] after it.
                            displayName = key + "[" + unit + "]";
                        }
                        // Only String-typed properties are added to the grid. Properties of any
                        // other type are not shown or compared.
                        if (parts.GetPropertyType(key, true) == ValleLia.Databases.PartsDataTypes.String)
                        {
                            propertyPanel.AddProperty(key, unit, displayName, value, stemCode);
                        }
                    }
                    continue;
                }

                // Each header field is compared only until its first mismatch. After that its key
                // stays in EditCheckDataKeys, so later entities leave the blank value alone.
                if (!Arg.EditCheckDataKeys.Contains("PartsCode") && propertyPanel.PartsCode != parts.GetPartsCode(true))
                {
                    propertyPanel.PartsCode = "";
                    Arg.EditCheckDataKeys.Add("PartsCode");
                }
                if (!Arg.EditCheckDataKeys.Contains("PartsSubCode") && propertyPanel.PartsSubCode != parts.GetPartsSubCode(true))
                {
                    propertyPanel.PartsSubCode = "";
                    Arg.EditCheckDataKeys.Add("PartsSubCode");
                }
                if (!Arg.EditCheckDataKeys.Contains("PartsName") && propertyPanel.PartsName != entity.GetAggregateMachineName(true))
                {
                    propertyPanel.PartsName = "";
                    Arg.EditCheckDataKeys.Add("PartsName");
                }
                if (!Arg.EditCheckDataKeys.Contains("PartsNo") && propertyPanel.PartsNo != entity.GetAggregateModelNumber(true))
                {
                    propertyPanel.PartsNo = "";
                    Arg.EditCheckDataKeys.Add("PartsNo");
                }

                ValleLia.Tools.StringCollection keys = parts.GetPropertyKeys(true);
                foreach (string key in keys)
                {
                    if (key == "名称" || key == "型番" || key == "PartsCode" || key == "PartsSubCode" || key == "大分類" || key == "中分類" || key == "小分類")
                    {
                        continue;
                    }
                    string unit = parts.GetPropertyUnit(key);
                    string value = parts.GetPropertyValue(key, true);
                    string stemCode = parts.GetPropertyStemInfoCode(key, true);
                    string displayName = key;
                    if (!string.IsNullOrEmpty(unit))
                    {
                        displayName = key + "[" + unit + "]";
                    }
                    if (parts.GetPropertyType(key, true) == ValleLia.Databases.PartsDataTypes.String)
                    {
                        // A key already recorded as differing stays blank, so further entities are
                        // not compared for it.
                        if (Arg.EditCheckDataKeys.Contains(key))
                        {
                            continue;
                        }
                        // A null result means the grid has no row for this key: the first entity
                        // lacked the property. The row is then added empty and greyed, and its key
                        // is marked as differing.
                        string currentValue = propertyPanel.GetDataGridPropertyValue(key);
                        if (currentValue != null)
                        {
                            if (currentValue != value)
                            {
                                propertyPanel.SetDataGridPropertyValue(key, "");
                                Arg.EditCheckDataKeys.Add(key);
                            }
                        }
                        else
                        {
                            propertyPanel.AddProperty(key, unit, displayName, "", stemCode);
                            propertyPanel.ToGray(key);
                            Arg.EditCheckDataKeys.Add(key);
                        }
                    }
                }

                // A property from the first entity that a later entity lacks is greyed and
                // blanked. The keys check skips any key already handled, so this happens at most
                // once per key.
                foreach (string key in firstKeys)
                {
                    if (!Arg.EditCheckDataKeys.Contains(key) && !keys.Contains(key))
                    {
                        propertyPanel.ToGray(key);
                        Arg.EditCheckDataKeys.Add(key);
                        propertyPanel.SetDataGridPropertyValue(key, "");
                    }
                }
            }
        }

        /// <summary>
        /// The part code and sub-code live only in the property panel, so these four accessors
        /// forward straight to it.
        /// </summary>
        public override string GetPartsCode()
        {
            return propertyPanel.PartsCode;
        }

        public override string GetPartsSubCode()
        {
            return propertyPanel.PartsSubCode;
        }

        public override void SetPartsCode(string value)
        {
            propertyPanel.PartsCode = value;
        }

        public override void SetPartsSubCode(string value)
        {
            propertyPanel.PartsSubCode = value;
        }

        /// <summary>
        /// Forwards the flag unchanged to the panel, which turns the code and sub-code fields on or
        /// off together.
        /// </summary>
        public override void SetPartsCodeAndPartsSubCodeDisabledForAirVolume(bool isDisnabled)
        {
            propertyPanel.SetPartsCodeAndPartsSubCodeDisabled(isDisnabled);
        }

        /// <summary>
        /// A checked "adjust air volume size" box disables BW and BD, and validation skips them
        /// too. BL stays editable either way.
        /// </summary>
        private void CheckBoxAdjustAirVolumeSize_CheckedChanged(object sender, System.EventArgs e)
        {
            if (IsAdjustAirVolumeSize)
            {
                comboBoxBW.Enabled = false;
                comboBoxBD.Enabled = false;
            }
            else
            {
                comboBoxBW.Enabled = true;
                comboBoxBD.Enabled = true;
            }
        }

        /// <summary>
        /// The C boxes follow the check box. ImageChanged is then raised because GetImagePath
        /// depends on this state. The explicit calls from AcquireParameters pass null event args.
        /// </summary>
        private void CheckBoxControlDeviceSize_CheckedChanged(object sender, System.EventArgs e)
        {
            if (IsControlDeviceSize)
            {
                comboBoxCW.Enabled = true;
                comboBoxCH.Enabled = true;
                comboBoxCL.Enabled = true;
            }
            else
            {
                comboBoxCW.Enabled = false;
                comboBoxCH.Enabled = false;
                comboBoxCL.Enabled = false;
            }
            raise_ImageChanged(this, null);
        }
    }
}
